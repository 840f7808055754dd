/*
 * A golem that stays hidden until activated. When Start runs, it faces its target, falls back to
 * the hero when none is set, and enters an invulnerable speech state. It also starts a cutscene
 * centred on its swarm.
 */
using UnityEngine;

public class MinionGolemBoss : MinionGolem {
	
	protected override void Awake() {
		base.Awake();
		gameObject.SetActiveRecursively(false);
	}
	public override void Retreat() {
	}
	public override void Idle(float time) {
	}
	protected override void Start() {
		base.Start();
		
		if(targetUnit == null) {
			targetUnit = hero;
		}
		
		xDiff = targetUnit.x - x;
		zDiff = targetUnit.z - z;
		// The yaw is set at once rather than eased, so the boss already faces its target when the
		// cutscene begins.
		yEuler = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
		
		transform.eulerAngles = new Vector3(0, yEuler, 0);
		
		actionType = ActionType.Speech;

		xI = zI = 0;
		actionCounter = 10;
		
		targetingUnit = true;
		
		SceneController sceneController = SingletonLoader.GetSceneController();
		
		// Dereferences swarm, so a boss started without a swarm fails here.
		sceneController.StartCutscene(10, 4, swarm.transform);
		
		// The speech speed is random, between 2 and 6.
		speechSpeed = 2 + Random.value * 4;
		counter = 2.5f;
		
		invulnerable = true;
	}
	
	protected override void CheckPosition() { }
}
