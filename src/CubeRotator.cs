using UnityEngine;

public class CubeRotator : MonoBehaviour 
{
	private	Transform	cube;
	public	float		speed = 15;
	bool	shouldRotate = true;
	
	void Start ()
	{
		cube = GetComponent< Transform >();	// Must do stuff in Start since the objects are being cloned and things aren't defined in the constructor
	}
	void Update ()
	{
		if( shouldRotate == true )
		{
			// Turns about the local forward axis at speed degrees per second, so 15 gives one full
			// turn every 24 seconds.
			cube.Rotate( Vector3.forward, Time.deltaTime * speed );
		}
	}
	public void togglePauseRotation(){
		Debug.Log("toggle pause");
		// Calling this twice restores the previous state.
		shouldRotate = !shouldRotate;
	}
}
