/*
 * An enemy built on GreaterEnemy that fights with melee smashes, a rolling charge and a thrown
 * boulder. ConsiderAttacking picks the move from distance, facing and attackDelayCounter. A
 * special move sets actionType and a positive actionCounter, and RunSpecialMove1 or
 * RunSpecialMove2 then advances it each frame through phases that run the counter below zero.
 * Weaken halves the rolling damage, and Unweaken and Restart restore it. While a roll runs,
 * projectiles rain around the golem and minions are called in.
 */
using UnityEngine;

//Golem - greater enemy type. Resistant to damage, always hits hard, can deflect arrows by rolling.
public class Golem : GreaterEnemy {
	
	protected bool rolling;

	/// <summary>
	/// A separate AudioSource for the roll, so stun, panic and the end of a roll can stop it
	/// without touching other sounds.
	/// </summary>
	protected AudioSource rollSound;
	
	/// <summary>
	/// Full roll damage. The single direct hit of a roll always uses this value, while the area
	/// damage uses currentRollingDamage / 2.
	/// </summary>
	public int rollingDamageBase = 4;
	
	/// <summary>
	/// Equals rollingDamageBase, except while weakened, when it is half by integer division (4
	/// becomes 2).
	/// </summary>
	protected int currentRollingDamage = 4;
	
	/// <summary>
	/// Switches between 0 and 1 to choose the special move in the mid-range branch of
	/// ConsiderAttacking. A close-range roll sets it to 1, so the next mid-range choice is the
	/// boulder throw.
	/// </summary>
	public int specialMoveVariation;

	/// <summary>
	/// Cleared when a roll starts. Once the direct hit succeeds it stays true, so that hit is not
	/// tried again in the same roll.
	/// </summary>
	public bool hitPlayer;
	
	public Projectile bossProjectilePrefab;

	public DamageObject boulderDamageObject;
	
	public ProjectileInfo projectileInfo;
	
	// Use this for initialization
	protected override void Awake() {
		base.Awake();
		
		rollSound = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		rollSound.volume = Sound.volumeEffects;
		rollSound.rolloffMode = AudioRolloffMode.Linear;
		rollSound.maxDistance = 1000;
		
		
		// Needs enemySounds.special1 to hold at least one clip, because element 0 is the roll
		// sound.
		rollSound.clip = enemySounds.special1[0];
		
		currentRollingDamage = rollingDamageBase;
		
		// Damage objects and projectile prefabs are prepared once, after the base setup has run.
		SetupDamageObjects();
		SetupProjectiles();
	}
	
	protected virtual void SetupProjectiles() {
		// Damage applied by each projectile that RunRainingProjectiles drops during a roll.
		projectileRainDamageObject = new DamageObject(5, 5, 0, 0, 0, 0, 
								0.0f, 1.1f, 1f, 0f, 0f, 0f, 1f, false,
								0.0f, 0.0f, 0.0f, 1f, 0f, 0f, 
								1f, 1f, false
							);
		
		// Registers the boulder and rain prefabs with the projectile controller before any
		// SpawnProjectile call here needs them.
		projectileController.AddBossProjectile(bossProjectilePrefab);
		projectileController.AddSpecialProjectile(projectileRainPrefab);
	}
	
	protected override void SetupDamageObjects() {
		// Boulder damage grows with currentDamage: for 10 it is 7 + (int)12.0 = 19. It is computed
		// only when this method runs, so it does not follow later changes to currentDamage.
		boulderDamageObject = new DamageObject(7+(int)(currentDamage*1.2f), 0, 0, 0, 0, 0, 
								0.0f, 1f, 1f, 0f, 0f, 0.2f, 1f, false,
								0.0f, 0.0f, 1f, 1f, 0f, 0f, 
								1f, 1f, false
							);
	}
	
	public override void Weaken(float time) {
		base.Weaken(time);
		currentRollingDamage = rollingDamageBase / 2;
	}
	
	protected override void Unweaken() {
		base.Unweaken();
		currentRollingDamage = rollingDamageBase;
	}
	
	/// <summary>
	/// Restores full roll damage before the base restart, so a golem that was weakened starts again
	/// at full strength.
	/// </summary>
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm) {
		currentRollingDamage = rollingDamageBase;
		return base.Restart(p, heroPoint, sPoint, swarm);
	}
	
	protected override void AdjustAnimations() {
		base.AdjustAnimations();
		
		animationAttack1.speed = 1.5f;
		animationAttack2.speed = 1.5f;
		
		// Looks the roll clips up by name, so the model needs animations called "Roll" and
		// "RollAnticipation".
		animationRoll = animation["Roll"];
		animationRollAnticipation = animation["RollAnticipation"];
	}
	
	protected override void AttackClose() {
		base.Attack();
	}
	
	protected override void PerformAttackClose() {
		// Attack direction as a vector of length 15; attackAngle is in degrees and is converted to
		// radians first.
		Vector2 attackVec = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15.0f);

		// Damage is 6 + (int)(currentDamage * 1.5), which is 21 for currentDamage 10. It uses a
		// fixed 3.0 where the other attacks pass attackRange * 1.25, and 45 where they pass 30.
		if (map.EnemyAttack(6+(int)(currentDamage*1.5f), enemyAttackObject, 1.0f, x, z, 3.0f, attackVec.x, attackVec.y, transform.eulerAngles.y, 45.0f, EffectType.Smash, targetUnit)) {
		}
	}
	
	protected override void PerformAttack1() {
		Vector2 attackVec = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15.0f);

		// Damage is 8 + (int)(currentDamage * 1.5), which is 23 for currentDamage 10, out to
		// attackRange * 1.25.
		if (map.EnemyAttack(8+(int)(currentDamage*1.5f), enemyAttackObject, 1.0f, x, z, attackRange*1.25f, attackVec.x, attackVec.y, transform.eulerAngles.y, 30.0f, 
			EffectType.Smash, targetUnit)
			) {
			//DealDamage
		}
		
		// When berserk and the target has just died, morale is reset.
		if (bezerk && targetUnit.health <= 0) {
			ResetMorale();
		}
		
		// Impact point three quarters of attackRange ahead along the golem's own rotation. Rock
		// chunks and the area damage are both placed there.
		Vector2 d = Math.Point2OnCircle(transform.eulerAngles.y/180*Mathf.PI, attackRange*0.75f);
		effectsController.MakeRockChunks(x + d.x, z+d.y, 0.1f, 3);
		
		map.DamageArea(8+(int)(currentDamage*1.5f), enemyAttackObject, x + d.x, z + d.y, 1.5f, weight-0.1f, true);
		
		PlaySound(SoundType.Move, 0.6f);
		
		// Shakes the map on both axes for the impact.
		map.ShakeY(10.0f, 10.0f);
		map.ShakeX(5.0f, 10.0f);

		PlaySound(SoundType.Move, 0.7f);
	}
	
	protected override void PerformAttack2() {
		Vector2 attackVec = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15.0f);
		
		if (map.EnemyAttack(8+(int)(currentDamage*1.5f), enemyAttackObject, 1.0f, x, z, attackRange*1.25f, attackVec.x, attackVec.y, transform.eulerAngles.y, 30.0f, 
			EffectType.Smash, targetUnit)
			) {
			//DealDamage
		}
		
		if (bezerk && targetUnit.health <= 0) {
			ResetMorale();
		}

		Vector2 d = Math.Point2OnCircle(transform.eulerAngles.y/180*Mathf.PI, attackRange*0.75f);
		effectsController.MakeRockChunks(x + d.x, z+d.y, 0.1f, 3);
		
		// Unlike PerformAttack1, the area damage here is a flat 8 that does not scale with
		// currentDamage, and only one move sound is played.
		map.DamageArea(8, enemyAttackObject, x + d.x, z + d.y, 1.5f, weight-0.1f, true);

		map.ShakeY(10.0f, 10.0f);
		map.ShakeX(5.0f, 10.0f);
		
		PlaySound(SoundType.Move, 0.7f);
	}
	
	
	/// <summary>
	/// Works in range bands. Inside 2 * attackRange it refreshes the target position and distance.
	/// Inside 0.85 * attackRange it brakes and attacks when facing within 20 degrees. If it is
	/// facing badly, or the target is between attackRange and 2 * attackRange, it rolls. Between 2
	/// and 3 times attackRange it alternates between the two special moves.
	/// </summary>
	protected override void ConsiderAttacking() {
		if (dist < attackRange*2.0f) {
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;

			xDiff = xTarget-x;
			zDiff = zTarget-z;
			
			// dist is recomputed from the target position just copied, and the checks below use
			// this new value.
			dist = Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);

			if (dist < attackRange) {
				if (dist < attackRange*0.85f) {
					// Brakes while in reach: at t = 0.02 the velocity is multiplied by 0.88 each
					// frame.
					xI *= 1.0f-t*6.0f;
					zI *= 1.0f-t*6.0f;
					
					// Shifts facingAngle by 360 so its gap to targetAngle lies within ±180 before
					// the 20-degree test. For example, facing 355 and target 10 gives 345, which
					// shifts to -5; the gap is then 15, so the golem attacks.
					if (facingAngle-targetAngle < -180.0f)
						facingAngle += 360.0f;
					
					if (facingAngle-targetAngle > 180.0f)
						facingAngle -= 360.0f;
					
					if (Mathf.Abs(targetAngle-facingAngle) < 20.0f) {
						if (attackDelayCounter <= 0.0f) {
							// Inside radius + 0.75 the golem uses the close attack instead. With
							// radius 1.5 that means closer than 2.25.
							if (dist < radius+0.75f) {
								AttackClose();
								//DealDamage
							} else {
								Attack();
							}
						} else {
							// While the attack delay is still running, the golem idles for
							// attackDelay instead of attacking.
							actionType = ActionType.Idle;
							actionCounter = attackDelay;
							CrossfadeAnimation(animationIdle, 0.3f);
						}
					} else {
						// When not facing the target, it rolls only if attackDelayCounter is below
						// -2. Otherwise thinkCounterMovement is zeroed.
						if (attackDelayCounter < -2.0f) {
							SpecialAttack1();
							
							specialMoveVariation = 1;
							attackDelayCounter = 1.0f;
						}
						else
							thinkCounterMovement = 0.0f;
					}
				}
			} else {
				// The target is between attackRange and 2 * attackRange: the golem rolls under the
				// same counter condition.
				if (attackDelayCounter < -2.0f) {
					SpecialAttack1();
					
					specialMoveVariation = 1;
					attackDelayCounter = 1.0f;
				}
			}
		} else if (attackDelayCounter < -2.0f && dist < attackRange*3.0f) {
			// Mid range alternates between the roll and the boulder; (v + 1) % 2 flips 0 and 1
			// after each use.
			if (specialMoveVariation == 0) {
				SpecialAttack1();
			} else {
				SpecialAttack2();
			}

			attackDelayCounter = 1.0f;
			specialMoveVariation = (specialMoveVariation + 1) % 2;
		}
	}
	
	public override void Stun(float stun) {
		base.Stun(stun);
		// Stops the roll sound, which the base stun does not touch.
		rollSound.Stop();
	}
	
	public override void Stun(float stun, string text) {
		base.Stun(stun, text);
		rollSound.Stop();
	}
	
	public override void Panic() {
		base.Panic();
		rollSound.Stop();
	}
	
	protected float lastFootStepTime;
	protected override void RunMovement() {
		base.RunMovement();
		
		// Plays a step sound every half cycle of the move animation. After a reset with ani = 0.2,
		// lastFootStepTime becomes ceil(0.4) * 0.5 - 0.05 = 0.45. Steps then sound at 0.9, 1.4,
		// 1.9 and so on.
		if (animationMove.enabled) {
			float ani = animationMove.normalizedTime;
			if (ani < lastFootStepTime) {
				lastFootStepTime = Mathf.Ceil(ani / 0.5f)*0.5f - 0.05f;
			} else if (ani >= lastFootStepTime + 0.45f) {
				lastFootStepTime += 0.5f;
				PlaySound(SoundType.Move, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Starts the roll with a 0.6 s wind-up. damageResist is raised to maxHealth for the whole roll
	/// and lowered to minDamageRestist * 1.5 when the roll ends on a wall or at its time limit.
	/// </summary>
	protected virtual void SpecialAttack1() {
		actionType = ActionType.SpecialMove1;
		actionCounter = 0.6f;
		CrossfadeAnimation(animationRollAnticipation, 0.4f);
		damageResist = maxHealth;
		hitPlayer = false;
	}
	
	/// <summary>
	/// Starts the boulder throw: a 0.6 s wind-up with the attack-anticipation clip and its sound.
	/// </summary>
	protected virtual void SpecialAttack2() {
		actionType = ActionType.SpecialMove2;
		actionCounter = 0.6f;
		CrossfadeAnimation(animationAttack1Anticipation, 0.4f);
		PlaySound(SoundType.SpecialMove2);
	}
	
	/// <summary>
	/// Phases by actionCounter: from 0.6 down to 0 the golem turns toward the target and brakes; at
	/// 0 the roll starts at speed 14; from 0 down to -2 it rolls. The roll ends at -2, or on any
	/// wall contact once the counter is below -0.7.
	/// </summary>
	protected override void RunSpecialMove1() {
		RunRainingProjectiles();
		
		if (actionCounter > 0.0f) {
			facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t*8);
			
			actionCounter -= t;
			// Brakes harder on z than on x: at t = 0.02 the factors are 0.8 for x and 0.7 for z.
			xI *= 1.0f-t*10.0f;
			zI *= 1.0f-t*15.0f;
			
			xIT = xI*t;
			zIT = zI*t;
			
			xConstrained = false;
			zConstrained = false;
			
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
		
			if (xConstrained && !zConstrained) {
				// Slides along a wall: if only one axis is blocked, 30% of the blocked amount is
				// added to the other axis in its current direction.
				zIT += Mathf.Sign(zIT)*Mathf.Abs(xConstrainedAmount)*0.3f;
			} else if (zConstrained && !xConstrained) {
				xIT += Mathf.Sign(xIT)*Mathf.Abs(zConstrainedAmount)*0.3f;
			}
			x+=xIT;
			z+=zIT;
					
			if (actionCounter <= 0.0f) {
				PlayAnimation(animationRoll);
				rollSound.Play();
				// Roll velocity of 14 per unit of t along facingAngle, converted from degrees to
				// radians.
				Vector2 v = Math.Point2OnCircle(facingAngle/180*Mathf.PI, 14);
				xI = v.x;
				zI = v.y;
			}
		} else if (actionCounter > -2.0f) {
			actionCounter -= t;
							
			map.Shake(2.0f*t, 10.0f);

			// Area damage is half the current roll damage, centred 0.07 of the velocity ahead,
			// which is about 1 unit at speed 14.
			map.DamageArea((currentRollingDamage/2), enemyAttackObject, x + xI*0.07f, z+ zI*0.07f, 2.0f, 1.8f, 0.7f, false);
			if (!hitPlayer)
				hitPlayer = map.EnemyAttackFull((rollingDamageBase), enemyAttackObject, 0.0f, x + xI*0.07f, z+ zI*0.07f, 1.2f, 2.0f, EffectType.Smash, targetUnit);
				
			// Facing and target angle are both locked to the direction of travel, so the golem no
			// longer turns toward the target mid-roll.
			facingAngle = targetAngle = Math.GetAngle(-xI, zI)/Mathf.PI*180-90;
			
			// Time limit reached: stop the sound, restore the lower damageResist and idle for 0.4
			// s.
			if (actionCounter <= -2.0f) {
				rollSound.Stop();
				actionType = ActionType.Idle;
				CrossfadeAnimation(animationIdle, 0.3f);
				actionCounter = 0.4f;
				damageResist = minDamageRestist*1.5f;
			} else {
				xIT = xI*t;
				zIT = zI*t;
				
				xConstrained = false;
				zConstrained = false;
				
				map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
			
				// After 0.7 s of rolling, any wall contact ends the roll. Before that, a wall on a
				// single axis reverses velocity on that axis, so the golem bounces.
				if (actionCounter < -0.7f && (xConstrained || zConstrained)) {
					rollSound.Stop();
					damageResist = minDamageRestist*1.5f;
					actionType = ActionType.Idle;
					CrossfadeAnimation(animationIdle, 0.3f);
					actionCounter = 0.4f;
				} else if (xConstrained && !zConstrained) {
					zIT += Mathf.Sign(zIT)*Mathf.Abs(xConstrainedAmount)*0.3f;
					xI *= -1.0f;
				} else if (zConstrained && !xConstrained) {
					xIT += Mathf.Sign(xIT)*Mathf.Abs(zConstrainedAmount)*0.3f;
					zI *= -1.0f;
				}
				
				x+=xIT;
				z+=zIT;
			}
		} else {
			// Reached only if the counter was already at or below -2 when this frame began.
			invulnerable = false;
			actionType = ActionType.Idle;
			CrossfadeAnimation(animationIdle, 0.3f);
			actionCounter = 0.4f;
		}
		
		transform.position = new Vector3(x, y, z);
	}
	
	protected float projectileRainCounter;
	public Projectile projectileRainPrefab;
	protected DamageObject projectileRainDamageObject;
	protected float projectileRainMinionsCounter;
	
	/// <summary>
	/// Runs on every frame of the roll move, the wind-up included. After passing 0.3 the counter
	/// drops by 0.4 to 0.7, to roughly -0.1 to -0.4, so a drop falls about every 0.4 to 0.7 s.
	/// </summary>
	protected void RunRainingProjectiles() {
		projectileRainCounter += t;
		if (projectileRainCounter > 0.3f) {
			projectileRainCounter -= 0.4f + UnityEngine.Random.value*0.3f;
			// Spawns at height 8 at a random point in a 12 by 12 square centred on the golem.
			projectileController.SpawnProjectile(ProjectileType.SpecialProjectile, projectileInfo, projectileRainDamageObject, null, 
					new Vector3(x + 6.0f - UnityEngine.Random.value*12.0f, 8.0f, z + 6.0f - UnityEngine.Random.value*12.0f),
					0f, true, 1f);
		}
		
		projectileRainMinionsCounter += t;
		// Tries to call minions every 0.7 s, but only while the swarm has room.
		if (projectileRainMinionsCounter > 0.7f) {
			projectileRainMinionsCounter -= 0.7f;
			if (swarm.HasRoomForMinions()) {
				swarm.CallMoreMinions(2, 9);
			}
		}
	}
	
	/// <summary>
	/// Phases by actionCounter: a 0.6 s wind-up turning toward the target, then the attack clip, a
	/// 0.15 s release, and recovery until -0.6 before idling. The boulder is spawned once, on the
	/// frame the counter crosses -0.15.
	/// </summary>
	protected override void RunSpecialMove2() {
		if (actionCounter > 0.0f) {
			facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t*8);
			
			actionCounter -= t;
			
			if (actionCounter <= 0.0f) {
				PlayAnimation(animationAttack1);
			}
		} else if (actionCounter > -0.15f) {
			actionCounter -= t;
			
			if (actionCounter <= -0.15f) {
				// Launch point is ahead along facingAngle at radius * 0.6 * 0.6, at height 1.1 +
				// radius / 2; the vector's y component is used as z.
				Vector3 v = (Vector3)Math.Point2OnCircle(facingAngle/180*Mathf.PI, radius*0.6f);
				//DealDamage
				Projectile p = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, boulderDamageObject, transform, 
					new Vector3(x + v.x*0.6f, 1.1f + radius*0.5f, z + v.y*0.6f), transform.eulerAngles.y, true, 0f);
			}
		} else if (actionCounter > -0.6f) {
			actionCounter -= t;
		} else {
			invulnerable = false;
			actionType = ActionType.Idle;
			CrossfadeAnimation(animationIdle, 0.3f);
			actionCounter = 0.4f;
		}
		
		transform.position = new Vector3(x, y, z);
	}
	
	protected override void MoveTowardsTarget() {
		base.MoveTowardsTarget();
	
		// Clears invulnerable after every walking step.
		invulnerable = false;
	}
	
	protected AnimationState animationRollAnticipation;
	protected AnimationState animationRoll;
	
	override protected void MakeBurningFlame() {
		// Flame sits 1.9 above the golem's position.
		effectsController.MakeFireEffect(x, y + 1.9f, z, 0.4f, 0.0f, 0.4f, Color.white, EffectType.Fire);
	}
}
