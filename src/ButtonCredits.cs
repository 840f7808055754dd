/*
 * Shows the credits through the assigned controller, logging a checkpoint first in demo builds.
 */
using UnityEngine;

public class ButtonCredits : ButtonSimple
{	
	public OptionsController controller;
	
	public override void Activate()
	{
		if (Platform.isDemo) {
			TestFlight.PassCheckpoint("Watched credits");
		}
		
		controller.ShowCredits( true );
	}
	
}
