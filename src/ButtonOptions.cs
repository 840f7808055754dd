/*
 * Opens the options screen with camera oscillation off, and sits 0.12 units higher in full builds
 * without saved progress, where the continue button is hidden.
 */
using UnityEngine;

public class ButtonOptions : ButtonSimple {
	
	public OptionsController controller;
	
	override public void Awake() {
    	base.Awake();
		if(!Platform.isDemo && !GameController.CheckSavedProgress()){
          transform.position += Vector3.up * 0.12f;
          position += Vector3.up * 0.12f;
        }
    }
	
	public override void Activate() {
		CharacterCameraController.mustOscillate = false;
		controller.ShowOptions(true);
    }
}
