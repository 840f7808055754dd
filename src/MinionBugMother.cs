/*
 * A bug that, instead of striking, lunges forward and spews a new minion through its swarm when
 * the attack executes.
 */
using UnityEngine;
using System;

[AddComponentMenu("Enemies/Minion Bug")]
public class MinionBugMother : MinionBug {
	
	protected override void Start() {
		base.Start();
	}
	protected override void Attack() {
		actionType = ActionType.Attacking;
		actionCounter = attackTime;
	}
	
	
	protected override void AnimateAttack() {
		transform.localScale = new Vector3(xScale * 0.8f, yScale * 0.8f, zScale * 1.45f);
		
		// The lunge follows the current yaw at 0.2 × movementSpeed, not straight at the target.
		Vector2 point = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, movementSpeed);
		xI = point.x * 0.2f;
		zI = point.y * 0.2f;
		
		yI = 13;
		y += yScale * 0.2f;
	}
	protected override void ExecuteAttack() {
		
		Vector3 point = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, 1.5f);
	
		effectsController.MakeSlimeParticles(x + point.x, 1.7f, z + point.y, 0.3f, new Vector3(point.x * 3, 6, point.y * 3), 2, 1, 2, 16, bloodColor);
		
		if(swarm != null) {
			// The minion appears 0.825 units ahead (0.55 of the 1.5 offset) and is thrown forward
			// and up. Nothing spawns when the bug has no swarm.
			swarm.SpewMinion(x + point.x * 0.55f, z + point.y * 0.55f, 1.7f, point.x * 4, 8, point.y * 4);
		}
	}
}
