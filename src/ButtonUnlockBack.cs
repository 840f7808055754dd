/*
 * Leaves the unlock screen by turning camera oscillation back on and telling the assigned
 * controller to hide the unlockables.
 */
using UnityEngine;

public class ButtonUnlockBack : ButtonSimple
{
	public UnlockController controller;
	
	
	public override void Activate()
	{
		CharacterCameraController.mustOscillate = true;
		controller.ShowUnlockables(false);
	}
}
