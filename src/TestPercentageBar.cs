using UnityEngine;

public class TestPercentageBar : MonoBehaviour 
{
	public PercentageBar bar;

	// Update is called once per frame
	void Update () 
	{
		// Sweeps the bar 0→1→0, a full cycle every two seconds.
		bar.Value = Mathf.PingPong(Time.time, 1);
	}
}
