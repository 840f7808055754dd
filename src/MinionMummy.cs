/*
 * A minion that rises from a pit when it spawns on ground during a cutscene or in view.
 * SetupStartPosition buries it below yHeight and makes it invulnerable, and RunEnteringFromPit
 * lifts it while spinning, throws rock chunks as it breaks the surface, then lets it settle and
 * switch to nextActionType. Normal and panic walking shamble with sine-driven sway, bob, pitch and
 * roll from animationCounter. The damage and knock overrides skip the hurt reaction while it is
 * emerging, and KnockBack sends it Falling and invulnerable.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Minion Mummy")]
public class MinionMummy : Minion {
	
	float windingCounter;
	/// <summary>
	/// A sway offset in degrees, added to the heading and recomputed from animationCounter by the
	/// velocity methods.
	/// </summary>
	float yEulerAdd;
    /// <summary>
    /// Either +1 or -1, chosen per pit entry, and sets which way it spins while emerging.
    /// </summary>
    int windingDirectionClockwise = 1;
	
	protected override void Awake () {
		base.Awake ();
	}
	
	public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		return base.Restart (p, heroPoint, sPoint, swarm);
	}
	
	protected override bool SetupStartPosition () {
		if (map.IsTileGround ((int)x, (int)z)) {
				// Only spawns seen by the player or in a cutscene play the pit entrance; others
				// start moving at once.
				if (sceneController.IsInCutscene () || map.IsEnemyVisible (x, z)) {
					// The margin passed is radius*1.3+0.1, for example 0.75 for radius 0.5; the
					// unit then sinks 2 below yHeight.
					map.ConstrainPointToGround (ref x, ref z, radius * 1.3f + 0.1f);
					y = yHeight - 2f;
					actionType = ActionType.EnteringFromPit;
					// Random.Range(0, 2) gives 0 or 1, which maps to -1 or +1.
					windingDirectionClockwise = Random.Range (0, 2) * 2 - 1;
					transform.position = new Vector3 (x, y, z);
					yI = 5;
					xEulerI = 0;
					xEuler = 0;
					// Stays invulnerable until it breaks the surface in RunEnteringFromPit.
					invulnerable = true;
					effectsController.MakeGroundCrack (x + Random.value * 0.4f - 0.2f, z + Random.value * 0.4f - 0.2f, Random.value * 360, 0.9f, 5.5f);
				} else {
					invulnerable = false;
					actionType = ActionType.Moving;
				}

				return true;
		} else {
			// An off-ground spawn is dropped: health is set to 1 before Deactivate, and false
			// reports that the spawn failed.
			invulnerable = false;
			actionType = ActionType.Moving;
			health = 1;
			Deactivate ();
			return false;
		}
	}
	
	public override void Panic () {
		base.Panic ();
		invulnerable = false;
		yI = 0;
		// Panic clears pit invulnerability and vertical speed. panicAngleM, between 0.9 and 1.0,
		// weights circling against fleeing in CalculatePanicMovement.
		panicAngleM = 0.9f + Random.value * 0.1f;
	}
	
	protected override void AnimateMovement() {
		animationCounter += (Mathf.Abs (xIT) + Mathf.Abs (zIT))*animationRate;
		
		// Height bobs between 0.89 and 1.01 of yScale, and length changes by 6 percent in opposite
		// phase.
		transform.localScale = new Vector3 (xScale, yScale * 0.95f + yScale*0.06f*Math.Sin(animationCounter), zScale + zScale*0.06f*Math.Sin(animationCounter-Mathf.PI));
	}
	
	protected override void AnimateAngle() {
		// Lerps from transform.eulerAngles.y rather than yEuler, so yEuler is left untouched. When
		// attacking with actionCounter left it turns to the target at rate 13; otherwise it turns
		// toward its velocity plus yEulerAdd at rate 4.
		if (actionType == ActionType.Attacking) {
			//turn to target;
			if (actionCounter>0) {
				float enemyAngle = Math.GetAngle (-xDiff, zDiff) / Mathf.PI * 180 - 90;
				float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, enemyAngle, t*13);
				transform.eulerAngles = new Vector3 (xEuler, newAngle, zEuler);
			} else {
				transform.eulerAngles = new Vector3 (xEuler, transform.eulerAngles.y, zEuler);
			}
		} else {
			float enemyAngle = Math.GetAngle (-xIT, zIT) / Mathf.PI * 180 - 90;
			float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, enemyAngle + yEulerAdd, t*4);
			transform.eulerAngles = new Vector3 (xEuler, newAngle, zEuler);
		}
	}
	
	protected override void AnimateAngleLurk() {
		float enemyAngle = Math.GetAngle(-xIT, zIT)/Mathf.PI * 180 - 90;
		float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, enemyAngle + yEulerAdd, t*4);
		transform.eulerAngles = new Vector3(xEuler, newAngle, zEuler);
	}
	
	protected override  void AnimatePanicAngle() {
		float enemyAngle = Math.GetAngle (-xIT, zIT) / Mathf.PI * 180 - 90;
		float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, enemyAngle + yEulerAdd, t*4);
		transform.eulerAngles = new Vector3 (xEuler, newAngle, zEuler);
	}
	
	protected override void AnimateAirTime() {
		// Ground here is y = 0, not yHeight, and the method only runs with nonzero vertical speed.
		// Pitch is -0.5 times vertical speed; for example, yI 10 gives -5.
		if (y > 0 && yI!=0) {
			yI -= 40*t;
			y += yI*t;
			if (y <= 0) {
				yI = 0;
				y = 0;
			}
			xEuler = -0.5f*yI;
		}
	}
	
	protected override void CalculatePanicMovement() {
		// Counts as grounded at or below 0, or when resting under 0.3, which covers the 0 to 0.2
		// bob set below.
		if (y <= 0 || (yI == 0 && y < 0.3f)) {
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff = xTarget-x;
			zDiff = zTarget-z;
			
			dist = Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
			
			yEulerAdd = Math.Sin(animationCounter*0.65f)*1;
			xEuler = Math.Sin(animationCounter*2f)*7 - 2;
			y = 0.1f + Math.Sin(animationCounter*2 - Mathf.PI/2)*0.1f;
			zEuler = Math.Sin(animationCounter*1f - Mathf.PI*0.9f)*14;
			yI = 0;
			// panicAngle advances by panicAngleI per second and supplies the circling direction.
			panicAngle += t*panicAngleI;
			Vector2 panicTarget = Math.Point2OnCircle(panicAngle/180*Mathf.PI, movementSpeed);
			// Velocity eases at rate t*3 toward a circling term weighted panicAngleM+0.1 plus a
			// term away from the target weighted 1.1-panicAngleM. For example, panicAngleM 0.95
			// gives weights of 1.05 and 0.15.
			xI = xI*(1-t*3) + (panicTarget.x*(panicAngleM + 0.1f) + -xDiff/dist*movementSpeed*(1.1f-panicAngleM))*t*3;
			zI = zI*(1-t*3) + (panicTarget.y*(panicAngleM + 0.1f) + -zDiff/dist*movementSpeed*(1.1f-panicAngleM))*t*3;
		} else {
			// In the air, horizontal speed decays and AnimateAirTime handles the fall.
			xI *= 1-t;
			zI *= 1-t;
			AnimateAirTime ();
		}
	}
	
	
	protected override void CalculateVelocity() {
		xDiff = xTarget-x;
		zDiff = zTarget-z;
		float angle = Math.GetAngle (-xDiff, zDiff) - Mathf.PI/2;
		
		// The heading wanders up to 1.44 radians either side of the direction to the target, at
		// 0.65 of animationCounter, while pitch, bob and roll run on related sines.
		float yAngle = angle + Math.Sin(animationCounter*0.65f)*1.44f;
		yEulerAdd = Math.Sin(animationCounter*0.65f)*1;
		xEuler = Math.Sin(animationCounter*1.3f)*10 - 2;
		// y is driven directly, bobbing between 0 and 0.2 twice per sway cycle.
		y = 0.1f + Math.Sin(animationCounter*1.3f - Mathf.PI/2)*0.1f;
		zEuler = Math.Sin(animationCounter*0.65f - Mathf.PI*0.9f)*11;
		Vector2 target = Math.Point2OnCircle(yAngle, movementSpeed);
		// Velocity eases toward the wander direction at rate t*2, and dist is the target distance
		// less 0.3 of movementSpeed.
		xI = xI*(1-t*2) + target.x*t*2;
		zI = zI*(1-t*2) + target.y*t*2;
		dist = Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff) - movementSpeed*0.3f;
	}
	
	protected override void AnimateAttackCoolDown () {
		// Scale eases back toward the rest size at rate 5 per second.
		transform.localScale = new Vector3 (transform.localScale.x*(1-t*5) + xScale*t*5, transform.localScale.y*(1-t*5) + yScale*t*3, transform.localScale.z*(1-t*5) + zScale*t*5);
		// After an attack leap, gravity is 80. Landing resets attackDelayCounter and returns to
		// Moving, so the next attack waits a full attackDelay. Pitch is -1.7 times vertical speed
		// minus 25.
		if (y > 0) {
			yI -= 80*t;
			y += yI*t;
			if (y <= 0) {
				yI = 0;
				y = 0;
				attackDelayCounter = attackDelay;	
				actionType = ActionType.Moving;
			}
			xEuler = -1.7f*yI-25;
		}
	}
	
	protected override void RunEnteringFromPit () {
		// The enterDelay counts down first; when it ends, the launch values are re-armed.
		if (enterDelay > 0) {
			enterDelay -= t;
			if (enterDelay <= 0) {
				yI = 5;
				xEulerI = 0;
				xEuler = 0;
			}
		} else {
			// Rising phase: yI accelerates at 10 per second. Crossing 1.25 below yHeight breaks
			// the surface, and the unit keeps rising past yHeight while gravity of 50 turns it
			// back.
			if (yI >= 0) {
				if (y <= -1.25f + yHeight) {
					y += t*yI;
					yI += 10*t;
					if (y > -1.25f + yHeight){
						// This pitch speed grows during the overshoot and later drives the pitch
						// swing of the falling phase.
						xEulerI = -220;
						PlaySound(SoundType.SpecialMove1);
						invulnerable = false;
						
						
						// ra is a random angle from 0 to 4 radians. The chunks sit at ra, ra+2.07
						// and ra+4.20, about a third of a turn apart, the first at 0.6 radius and
						// the others at distance 1, each thrown outward along its offset.
						float ra = Random.value*4;
						
						Vector3 rockX = (Vector3)Math.Point2OnCircle(ra, radius*0.6f);
						effectsController.MakeRockChunkMummy(x+ rockX.x, z+ rockX.y, rockX.x, rockX.y, 0.1f);
						rockX = (Vector3)Math.Point2OnCircle(ra + 2.07f, 1);
						effectsController.MakeRockChunkMummy(x+ rockX.x, z+ rockX.y, rockX.x, rockX.y, 0.1f);
						rockX = (Vector3)Math.Point2OnCircle(ra + 4.20f, 1);
						effectsController.MakeRockChunkMummy(x+ rockX.x, z+ rockX.y, rockX.x, rockX.y, 0.1f);
						effectsController.MakeSparkEvilParticles(x, 0.002f, z, 0, 7, 0, radius, 0.25f, 0.4f, 0.25f, 8);
					}
				} else if (y <= yHeight) {
					y += t*yI;
					yI += 10*t;
				} else {
					xEulerI += xEulerI*t;
					yI -= 50*t;
					y += t*yI;
				} 
			} else {
				yI -= 50*t;
				if (y > yHeight) {
					y += t*yI;
					// A spring pulls pitch back to 0, with stiffness 150 and damping 4 per second.
					xEulerI += -xEuler*t*150;
					xEulerI *= 1-t*4;
					xEuler += xEulerI*t;
					if (y <= yHeight) {
						// On landing it hands over to nextActionType with a small push of 0.2 of
						// movementSpeed.
						y = yHeight;
						actionType = nextActionType;
						Vector2 target = Math.Point2OnCircle(yEuler, movementSpeed*0.2f) ;
						xI = target.x;
						zI = target.y;
						xEuler = 0;
					}
				}
			}
			
			// Spins at 75 degrees per second in the chosen direction for the whole emergence and
			// writes the transform itself.
			yEuler += windingDirectionClockwise*75*t;
			transform.eulerAngles = new Vector3 (xEuler, yEuler, 0);
			transform.position = new Vector3 (x, y, z);
		}
	}
	
	public override bool Damage (int damage, AttackObject attackObject, float xForce, float zForce) {
		// A lethal hit returns Death's result. A non-lethal hit stronger than damageResist
		// triggers sound, particles and a push of force/weight/weight, unless the unit is
		// emerging; for example, weight 2 divides the force by 4. It then raises damageResist and
		// sets damageResistLoss to half the remaining health.
		if (health > 0) {
			lastAttackObject = attackObject;
			ReduceHealth (damage, true);
			if (health <= 0) {
				health = 0;
				return Death ();
			} else {
				if (damageResist < damage) {
					if (actionType != ActionType.EnteringFromPit) {
							PlaySound(SoundType.Hurt);
							effectsController.MakeSlimeParticles(x, 0.4f, z, 0.4f, Vector3.up*6.5f, 2, 8, bloodColor);
							actionCounter = 0.4f;
							counter = 0.4f;
							// A falling unit stays Falling instead of switching to Hurt.
							if (actionType != ActionType.Falling) actionType = ActionType.Hurt;
							
							xI += xForce/weight/weight;
							zI += zForce/weight/weight;
						damageResist += damage;
						damageResistLoss = health*0.5f;
					}
				}
				
			}	
		}
		return false;
	}
	
	public override bool Knock (DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle) {
		if (health > 0) {
			lastAttackObject = attackObject;
			// Speed is scaled by 1-resistKnockBack and by 0.03+0.05 per knockBack point; for
			// example, knockBack 2 with no resistance keeps 0.13 of xSpeed.
			xI = xSpeed*(1-resistKnockBack)*(0.03f + damageObject.knockBack*0.05f);
			zI = zSpeed*(1-resistKnockBack)*(0.03f + damageObject.knockBack*0.05f);
			ReduceHealth (damageObject, damageObject.damageM, true);
			attackedAngle = angle;
			if (health <= 0) {
				health = 0;
				// Lethal ice damage turns it to ice before Death.
				if (damageObject.damageIce > 0) {
					TurnToIce();
				}
				return Death ();
			} else {
				// Knockback always happens above 1; otherwise its chance is knockBack minus
				// resistKnockBack, for example 40 percent for 0.6 and 0.2.
				if (damageObject.knockBack > 1 || damageObject.knockBack > Random.value + resistKnockBack) {
					float knockBackM = damageObject.knockBack;
					KnockBack (knockBackM, xSpeed, zSpeed, 0, 0, damageObject.damageM, force, ySpeed);
				} 
				return false;
			}	
		}
		return false;
	}
	
	public override bool Knock (int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle) {
		lastAttackObject = attackObject;
		// Unlike the DamageObject overload, this sets velocity to the raw speeds and builds
		// damageResist by the Damage rules.
		xI = xSpeed;
		zI = zSpeed;
		actionCounter = 1;
		ReduceHealth (damage, true);
		attackedAngle = angle;
		if (health <= 0) {
			health = 0;
			return Death ();
		} else {
			if (damageResist < damage) {
				if (actionType != ActionType.EnteringFromPit) {
					PlaySound(SoundType.Hurt);
					if (actionType != ActionType.Falling) actionType = ActionType.Hurt;
					damageResist += damage;
					damageResistLoss = health*0.5f;
				}
			}
			return false;
		}
	}
	
	public override bool Damage (float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed,  float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM) {
		// Returns true on a kill whatever Death returns. A non-lethal hit shows particles, then
		// applies knockback by the same odds as Knock, or else a small push.
		if (health > 0) {
			lastAttackObject = attackObject;
			actionCounter = 0.2f;
			ReduceHealth (damageObject, damageM, true);
			attackedAngle = angle;
			if (health <= 0) {
				if (damageObject.damageIce > 0) {
					TurnToIce();
				}
				Death ();
				return true;
			} else {
				effectsController.MakeSlimeParticles(x, 0.4f, z, 0.4f, Vector3.up*6.5f, 2, 8, bloodColor);
				if (damageObject.knockBack > 1 || damageObject.knockBack > Random.value + resistKnockBack) {
					float knockBackM = damageObject.knockBack;
					KnockBack (knockBackM, xSpeed, zSpeed, xDiff, zDiff, damageM, pRadius, 0);
				} else {
					// The push is the contact offset over the summed radii plus a tiny share of
					// speed; for example, an offset of 0.5 with radii 0.5 and 0.5 adds 0.5.
					xI += (xDiff + xSpeed*0.0001f)/(pRadius+radius);
					zI += (zDiff + zSpeed*0.0001f)/(pRadius+radius);
					
				}
				return false;
			}	
		}
		return false;
		
	}
	
	public override void KnockBack (float knockBackM, float xSpeed,  float zSpeed, float xDiff, float zDiff, float damageM, float pRadius, float ySpeed) {
			// Always leaves the unit Falling and invulnerable. For example, knockBackM 2 with
			// damageM 0.5 launches at 4 + 5 + 4 = 13 upward.
			actionType = ActionType.Falling;
			if (knockBackM <= 1) {
				yI = 7.5f + knockBackM*2;
			} else {
				yI	= 4 + 10* UnityEngine.Mathf.Clamp(damageM, 0, 1) + knockBackM*2;
			}
			xI += (xDiff + xSpeed*0.012f)/(pRadius+radius);
			zI += (zDiff + zSpeed*0.012f)/(pRadius+radius);
			// Below 1 it tips to 55 degrees with pitch speed -120; from 1 up, to 45 with -90. A
			// knockBackM of exactly 1 therefore gets the light launch but the 45-degree tilt.
			if (knockBackM < 1) {
				xEuler = 55;
				xEulerI	= UnityEngine.Mathf.Clamp(-120, -800,800);
			} else {
				xEuler = 45;
				xEulerI	= UnityEngine.Mathf.Clamp(-90, -800,800);
			}
			invulnerable = true;
	}
}
