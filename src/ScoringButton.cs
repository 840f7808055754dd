/*
 * When pressed, this button calls Advance on the assigned stats screen.
 */
using UnityEngine;

public class ScoringButton : ButtonSimple
{
	public StatsScreen statsScreen;
	
	public void Awake()
	{
		base.ActivationMethod += Pressed;
		base.Awake();
	}
	
	void Pressed()
	{
		statsScreen.Advance();
	}
}
