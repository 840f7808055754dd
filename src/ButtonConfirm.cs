/*
 * Confirms the overwrite dialog: closes it, turns camera oscillation on and moves the camera to
 * the exit.
 */
using UnityEngine;

public class ButtonConfirm : ButtonSimple {

	public CharacterCameraController cameraController = null;
	public ConfirmController confirmDialog;

    public override void Activate() {
		confirmDialog.Show(false);
		CharacterCameraController.mustOscillate = true;
		cameraController.GotoExit();
    }
}
