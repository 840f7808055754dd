/*
 * Flips the shared tutorial flag on finger release. The highlight flips on press and flips back on
 * cancel, so a finished tap leaves it showing the new state.
 */
using UnityEngine;

public class ButtonTutorial : ButtonSimple
{	
	bool isOn;
	
	protected override void Setup()
	{
		base.Setup ();
		
		isOn = OptionsController.tutorialOn;
			
		if (isOn) 
			Hilight();
	}
		
	public override void FingerBegin ()
	{
		if (hilighted)
			Unhilight();
		else Hilight();
	}
	
	public override void FingerEnd ()
	{
		isOn = !isOn;
		OptionsController.tutorialOn = isOn;
		
		Debug.Log("tutorial: " + OptionsController.tutorialOn);
	}
	
	public override void FingerCancel ()
	{
		if (hilighted) 
			Unhilight();
		else Hilight();
	}
}
