/*
 * Opens the unlockables screen with camera oscillation turned off.
 */
using UnityEngine;

public class ButtonUnlockables : ButtonSimple {
	public UnlockController controller;
	
	public override void Activate() {
		CharacterCameraController.mustOscillate = false;
		controller.ShowUnlockables(true);
	}
}
