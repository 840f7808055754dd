/*
 * Opens character selection, and in full builds without saved progress sits 0.15 units higher,
 * where the continue button is hidden.
 */
using UnityEngine;

public class ButtonCharacter : ButtonSimple {
	
	public CharacterCameraController cameraController = null;
	
	override public void Awake() {
    	base.Awake();
		if(!Platform.isDemo && !GameController.CheckSavedProgress()){
          transform.position += Vector3.up * 0.15f;
          position += Vector3.up * 0.15f;
        }
    }
	
	public override void Activate() {
	    cameraController.GotoCharacters();
		// Gamepad platforms preselect a hero; touch platforms clear it, so ButtonBegin prompts for
		// a choice before leaving.
		if (Platform.usesGamepad)
            Map.heroType = HeroType.BladeMaster;
        else
            Map.heroType = HeroType.None;
        GameController.gameMode = GameMode.Nothing;
    }
}
