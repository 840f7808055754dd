/*
 * A button whose activation turns camera oscillation on and calls ShowAchievements(false) on its
 * controller.
 */
using UnityEngine;

public class ButtonLeaderboardBack : ButtonSimple
{
	public LeaderboardController controller;
	public override void Activate ()
	{
		CharacterCameraController.mustOscillate = true;
		controller.ShowAchievements(false);
	}
}
