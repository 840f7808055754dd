using UnityEngine;

/// <summary>
/// Empty behaviour; nothing is shown by it.
/// </summary>
public class HighScorePopup : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
