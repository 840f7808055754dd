/*
 * Spins its object around the local Y axis at 100 degrees per second.
 */
using UnityEngine;
 
public class VictoryCoinSpin : MonoBehaviour
{
	private Transform coinTransform;
	
	void Awake()
	{
		coinTransform = transform;
	}
	
	void Update()
	{
		coinTransform.Rotate(0, 100*Time.deltaTime, 0, Space.Self);	
	}
}
