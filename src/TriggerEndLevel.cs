/*
 * On its first activation, asks the SceneController to end the level through its door type; later
 * activations do nothing. Activate always returns false.
 */
using UnityEngine;

public class TriggerEndLevel: Trigger {
	public bool triggered;
	public DoorType doorType;
	
	private SceneController sceneController;
	
	public TriggerEndLevel(DoorType doorType, SceneController sceneController){
		this.sceneController = sceneController;
		this.doorType = doorType;
	}
	
	public override bool Activate(Director director){
		if (!triggered){
			Debug.Log("Trigger End Level "+doorType);
			sceneController.EndLevel(doorType);
		}
		triggered = true;
		return false;
	}
	
public override void DestroySelf(){
// Drops the scene controller reference before the base cleanup.
sceneController = null;
base.DestroySelf();
}
}
