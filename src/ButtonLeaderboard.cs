/*
 * Deactivates its object on Awake and again after each Appear, so it stays hidden; Activate opens
 * achievements with camera oscillation off.
 */
using UnityEngine;

public class ButtonLeaderboard : ButtonSimple {
	
	public LeaderboardController controller;
	
	public override void Awake() {
		base.Awake();
		gameObject.active = false;
	}
	
	public override void Appear() {
		base.Appear();
		gameObject.active = false;
	}
	
	public override void Activate() {
		CharacterCameraController.mustOscillate = false;
		controller.ShowAchievements(true);
	}
}
