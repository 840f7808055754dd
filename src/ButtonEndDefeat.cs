/*
 * A button that starts hidden and fully transparent, is shown again when Appear is called, and on
 * activation tells the linked end-of-adventure controller to continue.
 */
using UnityEngine;

public class ButtonEndDefeat : ButtonSimple 
{
	
	public EndAdventureController defeatController;
	
	
	protected override void Setup()
	{
		base.Setup();
		fadeIn = true;
		moveIn = true;
		enterCounter = -0.5f;
		enterTime = 0.5f;
		sprite.SetColor(new Color(colorR, colorG, colorB, 0));
		gameObject.SetActiveRecursively(false);
	}
	
	public override void Activate()
	{
		defeatController.Continue();
	}
	
	public override void Appear()
	{
		base.Appear();
		gameObject.SetActiveRecursively(true);
	}
}
