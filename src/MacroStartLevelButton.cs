/*
 * Advances the map controller when pressed. Setup skips base.Setup and sets its own fade-in entry
 * instead.
 */
using UnityEngine;

public class MacroStartLevelButton : ButtonSimple
{	
	public MacroMapController mapController;

	public void Awake()
	{
		ActivationMethod += Pressed;
		base.Awake();
	}
	
	protected override void Setup()
	{
		fadeIn = true;
		moveIn = false;
		entering = false;
		enterCounter = 0.01f;
		enterTime = 0.4f;
	}
	
	void Pressed()
	{
		Debug.Log("Press Start Button");
		mapController.Advance();
	}
}
