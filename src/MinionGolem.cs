/*
 * A minion that rolls along the ground, pitching forward as it moves. It turns its yaw toward the
 * target and drives along that yaw, so it has to turn before it closes in. Its attack is a
 * spinning leap: the anticipation leans it back, the attack launches it along yEuler with a fast
 * spin, and the cooldown lands it and resets the attack delay. With hopFromFar set, it can also
 * start that leap from within hopDistance.
 */
using UnityEngine;
using System;


public class MinionGolem : Minion {
	
	/// <summary>
	/// Scratch value that subclasses also assign in their anticipation animations.
	/// </summary>
	protected float m = 0; // general purpose
	
	public bool hopFromFar = false;
	public float hopDistance = 5;
	
	
	protected override void Awake() {
		base.Awake();
				
		moveSoundVolume = 0.33f;
	}
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		
		// Yaw is zeroed before the base restart, so each reused golem starts facing the same way.
		yEuler = 0;
		
		return base.Restart(p, heroPoint, sPoint, swarm);
	}
	protected override void AnimateMovement() {
		
		animationCounter += (Mathf.Abs(xIT) + Mathf.Abs(zIT)) * animationRate;
		
		// Pitch (rolling) only advances while the golem is on the ground.
		if (y <= yHeight) {
			xEuler += (Mathf.Abs(xIT) + Mathf.Abs(zIT)) * animationRate * 15;
		}
	}
	protected override void AnimateAngle() {
		
		if(actionType == ActionType.Attacking) {
		
			if(actionCounter > 0) {
				xEuler += xEulerI * t;
				
				// Wraps xEuler back into 0 to 360 after large spin steps (xEulerI can be 1000).
				if(xEuler > 360) {
					xEuler -= 360;
				}
				if(xEuler < 0) {
					xEuler += 360;
				}
				 
				zEuler = Mathf.LerpAngle(zEuler, 0, t*15);
				if(Mathf.Abs(zEuler) < 0.4f) {
					zEuler = 0;
				}
				
				float angle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI  * 180 - 90; 
				// Yaw chases the target during the attack and stops once actionCounter has run
				// out.
				yEuler = Mathf.LerpAngle(yEuler, angle, t*13);
				
				transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
			}
			else {
				transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
			}
			
		}
		else if(y <= yHeight) {
			
			// Moves yEuler by 360 so that it lies within 180 of targetAngle before the lerp. For
			// example, yEuler 10 and targetAngle 350 give a difference of -340, so yEuler becomes
			// 370.
			if(yEuler - targetAngle < -180) {
				yEuler += 360;
			}
			if(yEuler - targetAngle > 180) {
				yEuler -= 360;
			}
			if(xEuler > 360) {
				xEuler -= 360;
			}
			if(xEuler < 0) {
				xEuler += 360;
			}
			
			yEuler = Mathf.LerpAngle(yEuler, targetAngle, t*5);
		
			// Banks 25 degrees into a turn sharper than 10 degrees and levels out otherwise.
			if(Mathf.Abs(targetAngle - yEuler) > 10) {
				if(targetAngle > yEuler) {
					zEuler = Mathf.LerpAngle(zEuler, 25, t*10);
				}
				else {
					zEuler = Mathf.LerpAngle(zEuler, -25, t*10);
				}
			}
			else {
				zEuler = Mathf.LerpAngle(zEuler, 0, t*10);
			}
			
			transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
		}
		else {
			transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
		}
	}
	protected override void AnimatePanicAngle() {
		AnimateAngle();
	}
	protected override void AnimateAngleLurk() {
		AnimateAngle();
	}
	protected override void CalculateVelocity() {
		xDiff = xTarget - x;
		zDiff = zTarget - z;
		
		targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI  * 180 - 90; 
				
		
		// dist is updated only when both signed differences are below attackRange; otherwise it
		// keeps its previous value.
		if(xDiff < attackRange && zDiff < attackRange) {
			
			dist = Mathf.Sqrt((xDiff * xDiff) + (zDiff * zDiff)) - (movementSpeed * 0.1f);
		}
		
		// Velocity follows the current yaw rather than the target direction.
		Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed);
		
		// With small t, the speed settles at 8/9 of movementSpeed, because xI = xI(1 - 9t) + 8t·p
		// is stable at xI = 8p/9.
		xI = xI * (1 - t*9) + point.x * t*8;
		zI = zI * (1 - t*9) + point.y * t*8;
		
		transform.localScale = new Vector3(xScale, yScale, zScale);
	}
	protected override void AnimateAirTime() {
	
		if(yI > 0) {
			yI -= 60 * t;
			y += yI * t;
			
			xEuler += yI * t * 5;
		}
		else if(y > yHeight) {
			yI -= 60 * t;
			y += yI * t;
			
			if(y <= yHeight) {
				yI = 0;
				y = yHeight;
			}
			
			xEuler = Mathf.LerpAngle(xEuler, -20, t*13);
		}
		else if(hopFromFar && actionType == ActionType.Moving && attackDelayCounter < -1 && dist < hopDistance) {
			
			Attack();
		}
	}
	protected override void AnimateAttackAnticipation() {
		
		// m falls from 1 to 0 as actionCounter runs down, so the backward lean deepens toward -95
		// degrees.
		m = actionCounter / attackTime;
		
		xEuler = Mathf.LerpAngle(xEuler, -95 * (1 - m), t*15);
		xEulerI = 0;
	}
	protected override void AnimateAttack() {
		xEulerI = 1000;
		
		Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, 9);
		xI = point.x;
		zI = point.y;
		yI = 16;
		y += yScale * 0.2f;
	}
	protected override void AnimateAttackCoolDown() {
		
		if(y > yHeight) {
			yI -= 80 * t;
			y += yI * t;
			
			// Spin in the air combines the residual xEulerI with five times the vertical speed.
			xEuler += (xEulerI + yI * 5) * t;
			
			if(y <= yHeight) {
				yI = 0;
				y = yHeight;
				attackDelayCounter = attackDelay;
				actionType = ActionType.Moving;
				// Landing keeps 60% of the spin, which the grounded branch below then decays.
				xEulerI *= 0.6f;
			}
		}
		else {
			xEulerI *= 1 - t*5;
			xEuler += xEulerI * t;
			xEuler = Mathf.LerpAngle(xEuler, -20, t*13);
		}
	}
}
