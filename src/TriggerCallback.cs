/*
 * A Trigger that hands activation to its TriggerMakerController and reports success exactly when
 * that controller's CallBack returns true.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker Lighting")]
public class TriggerCallback : Trigger {
	protected TriggerMakerController controller;
	
	public TriggerCallback(TriggerMakerController c) {
		controller = c;
	}

	public override bool Activate(Director director)
	{
		if (controller.CallBack()) {
			return true;
		}
		return false;
	}
}
