/*
 * A hopping minion that can also tumble or curl into a spiked ball and roll at its target. Hop
 * chooses between a ball roll (gated by spikeBallChance minus ballTime and by a dist between 2 and
 * 5), a tumbling flip, and the base hop. RunSpecialMove1 runs the ball attack in three phases
 * driven by counter: airborne while the ball grows, rolling on the ground while it can hit, then a
 * hop out as it shrinks. ballTime ticks down in Update and is raised after every roll or wall hit,
 * so it briefly blocks another roll. Panic, Attack, Hurt and Hop all hide the ball first.
 */
using UnityEngine;

public class MinionGremlin : MinionLog {
	
	protected bool tumbling;
	protected bool specialConstrained = false;
	
	protected float tumbleChance = 0.45f;
	
	protected bool spikeAttackExecuting;
	public Transform spikeBall;
	public bool canTurnToBall;
	
	protected float ballTime = 1;
	protected float ballScale = 0.5f;
	
	public float spikeBallChance = 0.4f;
	
	protected override void Awake() {
		base.Awake();
		
		if(spikeBall == null) {
			// A gremlin with no spike ball cannot roll, so Hop never chooses the ball move.
			canTurnToBall = false;
		}
	}
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		
		bool restart = base.Restart(p, heroPoint, sPoint, swarm);
		
		if(canTurnToBall || spikeBall != null) {
			// Hides the ball and resets its half size so that a reused gremlin starts out of ball
			// form.
			spikeBall.gameObject.active = false;
			ballScale = 0.5f;
			spikeBall.localScale = Vector3.one * 0.5f;
		}
		
		return restart;
	}
	protected override void SpecialMove1() {
		actionType = ActionType.SpecialMove1;
		
		PlaySound(SoundType.SpecialMove1);
		
		spikeAttackExecuting = true;
		
		spikeBall.gameObject.active = true;
		
		// counter starts at 2 and drives the phases in RunSpecialMove1: above 1 the gremlin is
		// rolling, and at 1 or below it is winding down.
		counter = 2;
		actionCounter = 3;

		xDiff = targetUnit.x - x;
		zDiff = targetUnit.z - z;
		
		// With ballTime 3 and the default spikeBallChance of 0.4, the Hop roll test cannot pass
		// until ballTime drops below 0.4.
		ballTime = 3;
		
		targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
	}
	protected override void RunSpecialMove1() {
		
		// First phase: still in the air from the launch hop, so the ball grows and the yaw turns
		// toward targetAngle.
		if(counter > 1 && (y > yHeight || yI > 0)) {
			
			xEuler += xEulerI * t;
			
			if(ballScale < 1) {
				ballScale = Mathf.Clamp(ballScale + t*5, 0, 1);
			}
			
			yEuler = Mathf.LerpAngle(yEuler, targetAngle, t*10);
			
			spikeBall.localScale = Vector3.one * ballScale;
			
			y += yI * t;
			yI -= 60 * t;
			
			xI *= 1 - t;
			zI *= 1 - t;
			
			xEulerI = Mathf.Lerp(xEulerI, 700, t*3);
			
			// Touching down launches the roll along yEuler at 3.7 × movementSpeed.
			if(y < yHeight && yI < 0) {
				
				y = yHeight;
				yI = 0;
				
				ballScale = 1;
				spikeBall.localScale = Vector3.one;
				
				Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed * 3.7f);
				
				xI = point.x;
				zI = point.y;
				
				xEulerI = 750;
				
				PlaySound(SoundType.SpecialMove2);
			}
		}
		else if(counter > 1) {
			xI *= 1 - t;
			zI *= 1 - t;
			
			xEuler += xEulerI * t;
			xEulerI *= 1 - t;
			
			counter -= t;
			
			// Hits are only possible while counter is above 1.3, the first 0.7 of the roll.
			// spikeAttackExecuting limits the roll to one hit.
			if(spikeAttackExecuting && counter > 1.3f) {
				if(map.EnemyAttack(currentDamage, enemyAttackObject, 0, x, z, 1.25f, xI, zI, transform.eulerAngles.y, 45, EffectType.SlimeSplash, targetUnit)) {
					
					Vector2 point = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, radius + attackRange * 0.33f);
					
					effectsController.MakeEnemyAttackEffect(x + point.x, 1.2f, z + point.y, 0.6f, transform.eulerAngles.y, 0.6f, bloodColor * 2, EffectType.SlimeSplash);
					
					spikeAttackExecuting = false;
					
					// A berserk gremlin that kills its target resets its morale.
					if(bezerk && targetUnit.health <= 0) {
						ResetMorale();
					}
				}
			}
			
			// The roll ends with a hop out of the ball.
			if(counter <= 1) {
				yI = 13;
			}
		}
		else if(counter <= 1) {
			y += yI * t;
			
			if(y > yHeight) {
				yI -= 60 * t;
				
				if(yI > 0) {
					xEuler += xEulerI * t;
					xEulerI *= 1 - t*3;
				}
				else {
					xEuler = Mathf.LerpAngle(xEuler, 0, t*2);
				}
			}
			else {
				y = yHeight;
				
				xI *= 1 - t*4;
				zI *= 1 - t*4;
				
				// On the ground, counter falls by an extra 2t on top of the t below, so the
				// wind-down ends faster once landed.
				counter -= t*2;
				
				xEuler = Mathf.LerpAngle(xEuler, 0, t*5);
			}
			
			if(ballScale > 0.3f) {
				ballScale = Mathf.Clamp(ballScale - t*2, 0, 1);
				spikeBall.localScale = Vector3.one * ballScale;
			}
	
			
			counter -= t;
			
			// Ending the move restores normal movement with a tumble hop, and ballTime 2 delays
			// the next roll.
			if(counter < 0) {
				spikeBall.gameObject.active = false;
				actionType = ActionType.Moving;
				
				ballScale = 0.5f;
				
				tumbling = true;
				yI = 14;
				xEulerI = 535;
				yScaleI = 3;
				Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed * 1.1f);
				
				dist = Mathf.Sqrt((xDiff * xDiff) + (zDiff * zDiff)) - (movementSpeed * 0.3f);
				
				xI = point.x;
				zI = point.y;
				
				ballTime = 2;
			}
		}
		
		// Movement runs every frame in every phase, and only walls constrain it.
		RunSpecialMovementIgnoreOthers();
		
		float angle = Math.GetAngle(-xIT, zIT) / Mathf.PI  * 180 - 90; 
		yEuler = Mathf.LerpAngle(yEuler, angle, t*7);
		
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
	}
	protected virtual void RunSpecialMovementIgnoreOthers() {
		xIT = xI * t * speedM;	
		
		zIT = zI * t * speedM;
		
		specialConstrained = false;
		
		// Only walls are checked here; other units do not block the roll.
		map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref specialConstrained);
		
		if(specialConstrained) {
			xI = 0;
			zI = 0;
			
			// A wall hit stops the ball and jumps counter to 1, which skips straight to the
			// wind-down phase.
			if(counter > 1) {
				counter = 1;
			}
			
			ballTime = 3;
		}
		
		x += xIT;
		z += zIT;
	}
	protected override void AnimateAirTime() {
		if(!tumbling) {
			
			if(yI > 0) {
				yI -= 60 * t;
				y += yI * t;
				
				// In a plain hop, pitch follows the vertical speed, 3 degrees per unit.
				xEuler = yI * 3;
			}
			else if(y > yHeight) {
				yI -= 60 * t;
				y += yI * t;
				
				if(y <= yHeight) {
					PlaySound(SoundType.Move, 0.2f);
					
					yI = 0;
					y = yHeight;
					
					xEulerI = 180;
					// Landing plays a quiet move sound and sets a squash through a negative
					// yScaleI.
					yScaleI = -2;
				}
				else {
					xEuler = yI * 3;
				}
			}
			
		}
		else {
			
			if(yI > 0) {
				yI -= 58 * t;
				y += yI * t;
				
				xEuler += xEulerI * t;
				
				// Keeps the forward flip in range by moving pitch past 90 down by 360.
				if(xEuler > 90) {
					xEuler -= 360;
				}
			}
			else if(y > yHeight) {
				yI -= 60 * t;
				y += yI * t;
				
				if(y <= yHeight) {
					yI = 0;
					y = yHeight;
					xEulerI = 180;
					yScaleI = -2;
					tumbling = false;
				}
				else {
					xEuler = Mathf.Lerp(xEuler, -40, t*7);
				}
			}
			
		}
	}
	public override void Panic() {
		if(spikeBall != null) {
			spikeBall.gameObject.active = false;
		}
		
		base.Panic();
	}
	protected override void Attack() {
		if(spikeBall != null) {
			spikeBall.gameObject.active = false;
		}
		
		base.Attack();
	}
	protected override void Hurt(float stun, int damage) {
		if(spikeBall != null) {
			spikeBall.gameObject.active = false;
		}
		
		// During the ball move, only a hit worth more than half the current health goes to the
		// base hurt; with health 10, damage must be at least 6.
		if(actionType != ActionType.SpecialMove1 || damage > health / 2) {
			base.Hurt(stun, damage);
		}
	}
	protected override void Update() {
		if(ballTime > 0) {
			ballTime -= t;
		}
		
		base.Update();
	}
	protected override void Hop() {
		
		if(spikeBall != null) {
			spikeBall.gameObject.active = false;
		}
		
		// The roll chance falls as ballTime rises, and dist must be between 2 and 5.
		if(canTurnToBall && Random.value < spikeBallChance - ballTime && dist > 2 && dist < 5) {
			
			yI = 14;
			Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed * 0.7f);
			xI = point.x;
			zI = point.y;
			xEulerI = 135;
			SpecialMove1();
		}
		else {
			// With tumbleChance 0.45, about 55% of the remaining hops use the base hop and the
			// rest are tumbling flips at 1.9 × movementSpeed.
			if(Random.value > tumbleChance) {
				tumbling = false;
				base.Hop();
			}
			else {
				tumbling = true;
				yI = 14;
				xEulerI = 535;
				yScaleI = 3;
				Vector2 point = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed * 1.9f);
				
				dist = Mathf.Sqrt((xDiff * xDiff) + (zDiff * zDiff)) - (movementSpeed * 0.3f);
					
				xI = point.x;
				zI = point.y;
			}
		}
	}
}
