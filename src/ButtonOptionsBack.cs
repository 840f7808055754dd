/*
 * Closes the current overlay. Screen 1 closes options and restarts camera oscillation, and any
 * other screen is treated as credits.
 */
using UnityEngine;

public class ButtonOptionsBack : ButtonSimple
{
	public OptionsController controller;
	
	public override void Activate ()
	{
		int curScreen = controller.GetCurrentScreen();
		
		if (curScreen == 1) { // options
			CharacterCameraController.mustOscillate = true;
			controller.ShowOptions( false );
		} else { // credits
			controller.ShowCredits( false );	
		}
	}
	
}
