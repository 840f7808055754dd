using UnityEngine;

//
// button that calls GotoMain() on the character camera controller, when activated
//
public class ButtonBack : ButtonSimple {
	
	public CharacterCameraController cameraController = null;
	public ConfirmController confirmDialog;
	
	public override void Activate() {
		// Closing an open confirm dialog first keeps its fade and the disabled buttons from
		// outliving the move back to the main view.
		if (confirmDialog.isShowing) {
			confirmDialog.Show(false);
		}
		cameraController.GotoMain();
	}
}
