using UnityEngine;

/// <summary>
/// Turns its object off one frame after LateUpdate has run once.
/// </summary>
public class ActiveOnlyOneFrame : MonoBehaviour {

	private bool isActive = false;

	// Update is called once per frame
	void Update () {

		if(isActive)
		{
			isActive = false;
			gameObject.active = false;
		}
	}

	void LateUpdate()
	{
		isActive = true;
	}
}
