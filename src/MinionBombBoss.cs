/*
 * A bomb minion with no retreat, idle or position check that starts hidden and begins speaking
 * when it starts.
 */
using UnityEngine;

public class MinionBombBoss : MinionBomb {
	
	protected override void Awake() {
		base.Awake();
		// Deactivates the whole hierarchy right after setup, so the boss stays hidden until
		// something else activates it.
		gameObject.SetActiveRecursively(false);
	}
	public override void Retreat() {
	}
	public override void Idle(float time) {
	}
	protected override void Start() {
		base.Start();
		
		StartSpeech();
	}
	
	protected override void CheckPosition() { }
}
