/*
 * Bobs a wave sprite sideways on a sine wave from a random phase, moving up to 5 units each way
 * (reversed when direction is -1) around its starting position. Its x scale also varies between
 * 0.8 and 1.0.
 */
using UnityEngine;

public class MacroMapWaves : MonoBehaviour
{
	float counter;
	Vector3 pos = Vector3.zero;
	public int direction = 1;
	
	void Awake ()
	{
		counter = Random.value * 5;
		pos = transform.position;
	}
	
	void Update ()
	{
		counter += Time.deltaTime;
		
		float m = Math.Sin(counter);
		
		transform.localScale = new Vector3(0.9F - m * 0.1F, 1F, 1F);
		
		transform.position = pos + Vector3.right * m * 5F * direction;
	}
}
