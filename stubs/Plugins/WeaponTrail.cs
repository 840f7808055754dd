// Stand-in of the weapon trail script (a swipe trail drawn behind a moving blade): it keeps the
// values set on it and builds and draws no trail.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	// How long a trail point lives, in seconds; 0 or less means no trail.
	public float time;
	// The trail's width along the blade.
	public float height;

	private Color trailColor;

	public void SetTrailColor(Color color)
	{
		trailColor = color;
	}

	// Adds a trail point stamped with itterateTime; no trail is built here.
	public void Itterate(float itterateTime)
	{
	}

	// Brings the trail up to currentTime; no trail is built here.
	public void UpdateTrail(float currentTime)
	{
	}

	public void ClearTrail()
	{
	}
}
