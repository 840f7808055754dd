/*
 * A minion that scurries in a zigzag toward its target. Its body stretches as it moves and it
 * eases its yaw toward its velocity or its attack target. CalculateVelocity sets xI/zI and dist
 * from the target position. The animation methods then read those values, along with the per-frame
 * movement xIT/zIT, to shape, turn and land the bug.
 */
using UnityEngine;
using System;

[AddComponentMenu("Enemies/Minion Bug")]
public class MinionBug : Minion {
		
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		return base.Restart(p, heroPoint, sPoint, swarm);
	}
	protected override void AnimateMovement() {
		
		// The animation phase advances by the distance covered this frame, so a bug standing still
		// stops pulsing.
		animationCounter += (Mathf.Abs(xIT) + Mathf.Abs(zIT)) * animationRate;
		
		// Width and length oscillate half a cycle apart (offset PI), so the body lengthens while
		// it narrows.
		transform.localScale = new Vector3(xScale * 0.95f + xScale * 0.06f * Math.Sin(animationCounter), yScale, zScale + zScale * 0.08f * Math.Sin(animationCounter - Mathf.PI));
		
		// The y scale was just set to yScale, so the difference is zero and y becomes yHeightBase.
		yHeight = yHeightBase + yHeightBase * (transform.localScale.y - yScale) * 0.5f;
		y = yHeight;
	}
	
	protected override void AnimateAngle() {
		
		if(actionType == ActionType.Moving) {
			float angle = Math.GetAngle(-xIT, zIT) / Mathf.PI  * 180 - 90; 

			// The heading comes from xIT/zIT, this frame's movement, so the bug faces the way it
			// actually travels, easing at t*4.
			float z = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*4);
						
			transform.eulerAngles = new Vector3(0, z, 0);
		}
		else if(actionType == ActionType.Attacking) {
			if(actionCounter > 0) {
				float angle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI  * 180 - 90; 
				float z = Mathf.LerpAngle(transform.eulerAngles.y, angle, t*13);
				
				transform.eulerAngles = new Vector3(xEuler, z, zEuler);
			}
			else {
				transform.eulerAngles = new Vector3(xEuler, transform.eulerAngles.y, zEuler);
			}
		}
	}
	protected override void CalculateVelocity() {
		xDiff = xTarget - x;
		zDiff = zTarget - z;
		
		float angle = Math.GetAngle(-xDiff, zDiff) - Mathf.PI / 2;
		// Swings the heading by up to ±0.55 radians with the animation phase, which produces the
		// zigzag approach.
		float angle2 = angle + Math.Sin(animationCounter * 0.25f) * 0.55f;
		
		Vector2 point = Math.Point2OnCircle(angle2, movementSpeed);
		xI = point.x;
		zI = point.y;
		
		// Subtracts 0.3 × movementSpeed from the distance; with movementSpeed 5, a bug 6 units
		// away reports 4.5.
		dist = Mathf.Sqrt((xDiff * xDiff) + (zDiff * zDiff)) - (movementSpeed * 0.3f);
	}
	protected override void AnimateAttackCoolDown() {
		
		// Blends the stretched attack scale back toward the rest scale over the cooldown.
		transform.localScale = new Vector3(transform.localScale.x * (1 - t*5) + xScale * t*5, transform.localScale.y * (1 - t*5) + yScale * t*3, transform.localScale.z * (1 - t*5) + zScale * t*5);
		
		if(y > yHeight) {
			// Gravity of 80 applies here, stronger than the 60 used during normal air time.
			yI -= 80 * t;
			y += yI * t;
			
			if(y <= yHeight) {
				yI = 0;
				y = yHeight;
				// Landing restarts the attack delay and returns the bug to Moving. A bug still in
				// the air stays in cooldown.
				attackDelayCounter = attackDelay;
				actionType = ActionType.Moving;
			}
			
			// Pitch follows vertical speed: yI 0 gives -25 degrees and yI 10 gives -42.
			xEuler = -1.7f * yI - 25;
		}
	}
	public override void Birth(float ySpeed, Point point, Direction direction) {
		
		base.Birth(ySpeed, point, direction);
		
		// Starts born bugs pitched fully back and damps the spin the base birth gave them.
		xEuler = -90;
		xEulerI *= 0.6f;
	}
	
	public override void KnockBack(float knockBackM, float xSpeed, float zSpeed, float xDiff, float zDiff, float damageM, float pRadius, float ySpeed) {
		base.KnockBack(knockBackM, xSpeed, zSpeed, xDiff, zDiff, damageM, pRadius, ySpeed);
		
		// Knockback drops any squash or stretch immediately.
		transform.localScale = new Vector3(xScale, yScale, zScale);
	}
}
