/*
 * A button that asks the end-of-adventure controller to show achievements, then deactivates itself
 * and its children.
 */
using UnityEngine;

[AddComponentMenu("Adventure UI/Button Controls/Button Achievements")]
public class ButtonAchievements : ButtonSimple {

	public EndAdventureController defeatController;

	public override void Activate() {
		defeatController.ShowAchievements();
		gameObject.SetActiveRecursively(false);
	}
}
