/*
 * Starts play from the character screen: with no hero chosen it shows or bounces the character
 * label as a prompt, otherwise it moves the camera to the exit and hides the control tips.
 */
using UnityEngine;

public class ButtonBegin : ButtonSimple {
	
	public CharacterCameraController cameraController = null;
	public ButtonJump characterLabel;
	public ConfirmController confirmDialog;
	
	public override void Activate() {
		if (Map.heroType == HeroType.None) {
			if (characterLabel.visible == false) {
				characterLabel.transform.GetComponent<Sprite>().SetLowerLeftPixel(48, 1003);
				characterLabel.hilightLowerLeftPixel = new Vector2(48, 1003);
				characterLabel.Appear();
				characterLabel.Jump(0.33f);
			} else {
				characterLabel.Jump(0.33f);
			}
		} else {
			cameraController.GotoExit();
			XperiaControlTips.SetControlTipsVisible(false);
		}
	}
}
