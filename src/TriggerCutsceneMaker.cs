/*
 * On its first CallBack, starts a cutscene of cutsceneLength seconds focused on focusObject and
 * shows the notification text as an alert for the same time. Start resolves that text from
 * notificationCode through Language. The protected used, counter and delay fields are also driven
 * by the Update in TriggerCutsceneMakerMummies.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker Cutscene")]
public class TriggerCutsceneMaker: TriggerMakerController {
	public Transform focusObject;
	public float cutsceneLength = 6;
		
	protected bool used;
	
	protected float counter;
	protected float delay = 1;
	
	public string notificationText = string.Empty;
	public string notificationCode = string.Empty;
	
	protected SceneController sceneController;
	
	protected override void Start(){
		base.Start();
		sceneController = SingletonLoader.GetSceneController();
		// A code needs more than one character; text without a usable code is kept as typed and an
		// error is logged.
		if (notificationCode.Length > 1){
			notificationText = Language.Get(notificationCode);
		} else if (notificationText.Length > 1){
			Debug.LogError("Does not have a notification code");
		}
	}
	
	public override bool CallBack(){
		if (used == false){
			enabled = true;
			// used is set even when the cutscene cannot start, so later calls never retry; the
			// method always returns true.
			used = true;
			if (sceneController != null && focusObject != null){
				sceneController.StartCutscene(cutsceneLength, 3.2f,   focusObject);
				if (notificationText.Length > 0){
					Interface.ShowNotification(NotificationType.Alert, notificationText, cutsceneLength, true);
				}
			} else {
				Debug.LogError("Cannot go to cutscene");
			}
		}	
		return true;
	}
}
