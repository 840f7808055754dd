using UnityEngine;

/// <summary>
/// Empty behaviour; coin drops are made by MenuEffectsController.
/// </summary>
public class VictoryCoinDrop : MonoBehaviour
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
