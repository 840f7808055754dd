/*
 * Tree enemy with a five-swing melee combo, a single long swipe, an optional charged or instant
 * spell projectile and optional minion calls. ConsiderAttacking chooses among these; AttackClose
 * and FinishAttacking chain the combo, with attacksInARow picking left or right swings and trails.
 * Movement steers only in part of the walk cycle, and death plays an animation before RunDying
 * drops a reward and Gib scatters the body.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Tree Ent")]
public class TreeEnt : GreaterEnemy
{
	public GibHolder gibs;
	
	protected float hoverCounter;
	public Aura evilAura;
	
	/// <summary>
	/// Counts swings in the current close combo; its parity picks the left or right swing and the
	/// matching trail.
	/// </summary>
	protected int attacksInARow = 0;
	
	public bool canRaiseMinions = false;
	
	/// <summary>
	/// Walk-cycle phase in [0, 1] kept by RunMovement; it scales the spacing radius used against
	/// other greater enemies.
	/// </summary>
	protected float aniT;
	
	#region AnimationStates
	protected AnimationState animationLaugh;
	#endregion
	
	#region SpellCasting
	public bool chargeSpell = false;
	public Transform spellCastingTransform;
	
	public Projectile greaterEnemyProjectile;
	protected Projectile projectile;
	public ProjectileInfo projectileInfo;
	
	protected DamageObject projectileDamageObject;
	#endregion
	
	/// <summary>
	/// Seconds until the next minion call when canRaiseMinions is set.
	/// </summary>
	protected float minionsCounter = 1f;

	#region Init
	protected override void Awake()
	{
		base.Awake();
		
		SetupDamageObjects();

		if (canCastSpell)
			if (greaterEnemyProjectile != null)
				projectileController.AddGreaterEnemyProjectile(greaterEnemyProjectile);
	}

	protected override void SetupDamageObjects()
	{
		// Spell projectiles hit for 1.7x currentDamage, fixed when this runs.
		projectileDamageObject = new DamageObject((int)(currentDamage * 1.7f), 0, 0, 0, 0, 0, 0f, 1, 1, 0, 0, 0.2f);
	}
	
	protected override void AssignAnimations()
	{
		base.AssignAnimations();
		animationLaugh = animation["Speech"];
		animationLaugh.speed = 0.7f;
		
		animationDeath.speed = 1.4f;
	}
	
	protected override void AdjustAnimations()
	{
		animationAttack1Anticipation.speed = 1.3f;
		animationAttack1.speed = 1.5f;
		animationAttack2Anticipation.speed = 1.3f;
		animationAttack2.speed = 1f;
		animationMove.speed = 1.5f;
	}
	
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		if (evilAura != null)
		{
			evilAura.Restart(transform, 0.7f);
		}
		return base.Restart(p, heroPoint, sPoint, swarm);
	}
	#endregion
	
	#region Attacking
	protected override void Attack()
	{
		PlaySound(SoundType.Attack);
		actionType = ActionType.Attacking;
		// The single long swipe: attackCount 1 marks it as outside the combo, and it faces the
		// target's current position.
		actionCounter = attackTime * 0.2f;
		counter = attackTime + 0.1f;
		xDiff = targetUnit.x - x;
		zDiff = targetUnit.z - z;
		attackAngle = (Math.GetAngle(-xDiff, zDiff) / Mathf.PI) * 180f - 90;
		attackCount = 1;
		CrossfadeAnimation(animationAttackCloseAnticipation, 0.35f);
		anticipationDelay = attackTime * 0.4f;
	}

	protected override void AnimateAttack1() 
	{ 
		// Both trails restart at 0.1267, and animationAttackClose plays for either ranged attack.
		if (swipeRight != null)
		{
			swipeRight.time = 0.1267f;
		}
		if (swipeLeft != null)
		{
			swipeLeft.time = 0.1267f;
		}
		PlayAnimation(animationAttackClose); 
	}
	protected override void AnimateAttack2() 
	{
		if (swipeRight != null)
		{
			swipeRight.time = 0.1267f;
		}
		if (swipeLeft != null)
		{
			swipeLeft.time = 0.1267f;
		}
		PlayAnimation(animationAttackClose); 
	}
	
	protected override void AttackClose()
	{
		PlaySound(SoundType.Attack);
		actionType = ActionType.Attacking;
		// Uses xDiff and zDiff as last set, normally by ConsiderAttacking; attackCount 3 is what
		// FinishAttacking checks to chain the combo.
		actionCounter = attackTime * 0.15f;
		counter = attackTime;
		attackAngle = (Math.GetAngle(-xDiff, zDiff) / Mathf.PI) * 180f - 90;
		// Even counts use the Attack1 wind-up, odd counts Attack2.
		if (attacksInARow % 2 == 0)
		{
			CrossfadeAnimation(animationAttack1Anticipation, attackTime * 0.2f);
		}
		else
		{
			CrossfadeAnimation(animationAttack2Anticipation, attackTime * 0.2f);
		}
		attackCount = 3;
		anticipationDelay = attackTime * 0.33f;
	}
	
	protected override void AnimateAttackClose()
	{
		// Even: left trail and Attack1; odd: right trail and Attack2, matching RunAttackingSwipes.
		if (attacksInARow % 2 == 0)
		{
			if (swipeLeft != null)
			{
				swipeLeft.time = 0.1267f;
			}
			PlayAnimation(animationAttack1);
		}
		else
		{
			if (swipeRight != null)
			{
				swipeRight.time = 0.1267f;
			}
			PlayAnimation(animationAttack2);
		}
	}
	
	protected override void CallMoreMinions()
	{
		PlaySound(SoundType.Speech, 0.7f);
		// attackDelayCounter grows by 1, holding off the next attack while the laugh plays for
		// actionCounter 1.
		swarm.CallMoreMinions(5, 9);
		attackDelayCounter ++;
		actionCounter = 1;
		actionType = ActionType.CallMinions;
		CrossfadeAnimation(animationLaugh, 0.4f);
	}
	
	protected override void PerformAttackClose() /// Normal melee swing
	{
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 4);
		// 1.5x damage within attackRange over a 60-degree arc; counter 0.12 then shortens the rest
		// of the swing.
		if (map.EnemyAttack((int)(currentDamage * 1.5f), enemyAttackObject, 0.3f, x, z, attackRange * 1, v.x, v.y, transform.eulerAngles.y, 60, EffectType.Smash, targetUnit))
		{
		}
		counter = 0.12f;
		
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}
	
	protected override void FinishAttacking()
	{
		if (attackCount == 3) /////Keeps going until we have done 5 attacks
		{
			attacksInARow ++;
			// Trace: the combo starts at 0; each finish adds 1 and chains while the count is 4 or
			// less, so the fifth finish gives 5, resets to 0 and ends. Swings alternate Attack1,
			// 2, 1, 2, 1.
			if (attacksInARow <= 4)
			{
				AttackClose();
			}
			else
			{
				attacksInARow = 0;
				base.FinishAttacking();
			}
		}
		else
		{
			base.FinishAttacking();
		}
	}
	
	protected override void PerformAttack1() /// Forward Swipe
	{
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 4);
		// Full damage, 1.1x attackRange, 60-degree arc; the map shakes only on a hit.
		if (map.EnemyAttack(currentDamage * 1, enemyAttackObject, 0.3f, x, z, attackRange * 1.1f, v.x, v.y, transform.eulerAngles.y, 60, EffectType.Smash, targetUnit))
		{
			map.ShakeX(5, 9f);
		}
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
		// Short recovery and attack delay after the swipe.
		counter = 0.25f;
		attackDelayCounter = 0.1f;
	}
	
	protected override void PerformAttack2()  /// Backward Swipe
	{
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 4);
		if (map.EnemyAttack(currentDamage * 1, enemyAttackObject, 0.3f, x, z, attackRange * 1.1f, v.x, v.y, transform.eulerAngles.y, 60, EffectType.Smash, targetUnit))
		{
			map.ShakeX(5, 9f);
		}
		
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
		
		counter = 0.25f;
		attackDelayCounter = 0.1f;
	}
	
	protected override void RunAttackingSwipes()
	{
		// attackCount below 3 is the single long swipe, so both trails animate.
		if (attackCount < 3)
		{
			if (swipeRight != null)
			{
				if (actionCounter < 0.2f)
				{
					// Near the end of the wind-up (actionCounter under 0.2) the trail time eases
					// toward actionCounter by t*5 each frame; earlier it runs forward at 0.8
					// speed.
					swipeRight.time = swipeRight.time * (1-t* 5) + actionCounter * t * 5;
				}	
				else
				{
					swipeRight.time += t * 0.8f;
				}
			}
			if (swipeLeft != null)
			{
				if (actionCounter < 0.2f)
				{
					swipeLeft.time = swipeLeft.time  * (1-t* 5) + actionCounter * t * 5;
				}
				else
				{
					swipeLeft.time += t * 0.8f;
				}
			}	
		}
		else if (attackCount >= 3)
		{
			// In the combo only the side of the current swing animates; the other trail winds back
			// by t.
			if (attacksInARow % 2 != 0)
			{
				if (swipeRight != null)
				{
					if (actionCounter < 0.2f)
					{
						swipeRight.time = swipeRight.time * (1-t* 5) + actionCounter * t * 5;
					}	
					else
					{
						swipeRight.time += t * 0.8f;
					}
				}
				if (swipeLeft != null)
				{
					swipeLeft.time -= t;
				}	
			}
			else
			{
				if (swipeRight != null)
				{
					swipeRight.time -= t;
				}
				if (swipeLeft != null)
				{
					if (actionCounter < 0.2f)
					{
						swipeLeft.time = swipeLeft.time * (1-t* 5) + actionCounter * t * 5;
					}
					else
					{
						swipeLeft.time += t * 0.8f;
					}
				}	
			}
		}
	}
	
	protected override void RunMovement()
	{
		// Per-frame displacement; the constraints below adjust it before it is added to x and z.
		xIT = xI * t;
		zIT = zI * t;
		if (map != null)
		{
			if (actionType == ActionType.Moving)
			{
				// While moving, aniT follows the walk cycle; otherwise it eases toward 0 or 1,
				// whichever is nearer, at rate t*2.
				aniT = Mathf.Repeat(currentState.normalizedTime, 1);
			}
			else
			{
				if (aniT < 0.5f) 
				{
					aniT = Mathf.Lerp(aniT, 0.0f, t * 2);
				}
				else
				{
					aniT = Mathf.Lerp(aniT, 1.0f, t * 2);
				}
			}
			
			if (Mathf.Abs(xI) > 0.4f | Mathf.Abs(zI) > 0.4f)
			{
				// Spacing radius: aniT 0.5 gives radius*0.6, aniT 0 or 1 gives radius*0.9. It is
				// only applied when |xI| or |zI| exceeds 0.4.
				map.ConstrainGreaterEnemyVelocityToOthers(ref xIT, ref zIT, x, z, radius * (0.6f + Mathf.Abs(aniT - 0.5f) * 0.6f), this);
			}
			xSwarmMotion *= (1 - t * 4);
			zSwarmMotion *= (1 - t * 4);

			xConstrained = false;
			zConstrained = false;
			map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, 
			                             ref xConstrainedAmount, ref zConstrainedAmount);
			// Blocked on one axis only: 30% of the blocked amount is added along the other axis in
			// its current direction, sliding along the wall; Mathf.Sign(0) is 1, so a zero
			// component is pushed positive.
			if (xConstrained && !zConstrained)
			{
				zIT += Mathf.Sign(zIT) * Mathf.Abs(xConstrainedAmount) * 0.3f;
			}
			else if (zConstrained && !xConstrained)
			{
				xIT += Mathf.Sign(xIT) * Mathf.Abs(zConstrainedAmount) * 0.3f;
			}	
		}
		else
		{
			// Without a map, the step is applied unconstrained this frame.
			map = SingletonLoader.GetMap();
		}
		x += xIT;
		z += zIT;
	}
	
	protected override void Move()
	{
		CrossfadeAnimation(animationMove, 0.1f);
		actionType = ActionType.Moving;
		// Starting at half the cycle puts the walk inside CalculateMovement's 0.2-0.6 steering
		// window.
		animationMove.normalizedTime = 0.5f;
	}
	
	protected override void CalculateMovement()
	{
		xDiff = xTarget - x;
		zDiff = zTarget - z;

		targetAngle = (Math.GetAngle(-xDiff, zDiff) / Mathf.PI) * 180f - 90;
		float aniTime = Mathf.Repeat(animationMove.normalizedTime, 1);
		// Steering only happens between 0.2 and 0.6 of the walk cycle; outside it the tree moves
		// at full speed along facingAngle.
		if (aniTime > 0.2f && aniTime < 0.6f)
		{
			// Wrap so the difference stays within 180: movementAngle 350 with target 10 becomes
			// -10 and then turns up toward 10.
			if (movementAngle - targetAngle < -180)
			{
				movementAngle += 360;
			}
			if (movementAngle - targetAngle > 180)
			{
				movementAngle -= 360;
			}
			// Advance at 0.8 speed only when still beyond 0.85 attackRange and heading within 45
			// degrees of the target.
			if (dist > attackRange * 0.85f && Mathf.Abs(targetAngle - movementAngle) < 45)
			{
				Vector2 v = Math.Point2OnCircle(movementAngle * Mathf.Deg2Rad, movementSpeed * speedM * 0.8f);
				xI = v.x;
				zI = v.y;
				
				// Closer in, facing turns at turnSpeed toward the heading; farther out it snaps to
				// the velocity direction.
				if (dist < attackRange * 2)
				{
					if (facingAngle - movementAngle < -180)
					{
						facingAngle += 360;
					}
					if (facingAngle - movementAngle > 180)
					{
						facingAngle -= 360;
					}
					if (movementAngle > facingAngle + turnSpeed * t)
					{
						facingAngle += turnSpeed * t;
					}
					else if (movementAngle < facingAngle - turnSpeed * t)
					{
						facingAngle -= turnSpeed * t;
					}
					else
					{
						facingAngle = movementAngle;
					}
				}
				else
				{
					facingAngle = (Math.GetAngle(-xI, zI) / Mathf.PI) * 180f - 90;
				}
			}
			else
			{
				// Otherwise brake, and turn facing toward the target.
				xI *= (1 - t * 5);
				zI *= (1 - t * 5);
				if (facingAngle - targetAngle < -180)
				{
					facingAngle += 360;
				}
				if (facingAngle - targetAngle > 180)
				{
					facingAngle -= 360;
				}
				
				if (targetAngle > facingAngle + turnSpeed * t)
				{
					facingAngle += turnSpeed * t;
				}
				else if (targetAngle < facingAngle - turnSpeed * t)
				{
					facingAngle -= turnSpeed * t;
				}
				else
				{
					facingAngle = targetAngle;
				}
			}
			// The heading turns toward the target at turnSpeed, snapping once it is within one
			// step.
			if (targetAngle > movementAngle + turnSpeed * t)
			{
				movementAngle += turnSpeed * t;
			}
			else if (targetAngle < movementAngle - turnSpeed * t)
			{
				movementAngle -= turnSpeed * t;
			}
			else
			{
				movementAngle = targetAngle;
			}
		}
		else
		{
			Vector2 v = Math.Point2OnCircle(facingAngle * Mathf.Deg2Rad, movementSpeed * speedM);
			xI = v.x;
			zI = v.y;
		}
	}
	
	protected override void CastSpell()
	{
		if (greaterEnemyProjectile != null)
		{
			// Charged spells spawn the projectile now, on spellCastingTransform at local origin,
			// and charge it during the wind-up; uncharged ones spawn at release.
			if (chargeSpell)
			{
				xTarget = targetUnit.x;
				zTarget = targetUnit.z;
				xDiff = xTarget - x;
				zDiff = zTarget - z;
				targetAngle = (Math.GetAngle(-xDiff, zDiff) / Mathf.PI) * 180f - 90;
				
				
				projectile = (Projectile)projectileController.SpawnProjectile(ProjectileType.GreaterEnemyProjectile, projectileInfo, 
					projectileDamageObject,  spellCastingTransform, spellCastingTransform.position, 
				                                             transform.eulerAngles.y, false, 0);
				if (projectile != null)
				{
					PlaySound(SoundType.SpecialMove1);
					projectile.transform.localPosition = new Vector3(0, 0, 0);
					actionType = ActionType.CastSpell;
					actionCounter = 0.4f;
					CrossfadeAnimation(animationCastSpellAnticipation, 0.4f);
				}
				else
				{
					Debug.LogError("No Projectile, Fail!");
					actionType = ActionType.Idle;
					actionCounter = 0.1f;
					CrossfadeAnimation(animationIdle, 0.4f);
					magicCounter = 0.9f;
				}
			}
			else
			{
				actionType = ActionType.CastSpell;
				actionCounter = 0.4f;
			}
		}
	}
	
	protected override void RunCastSpell()
	{
		// Three phases: wind-up above 0.1, release from 0.1 down to 0, then recovery until -0.3.
		if (actionCounter > 0.1f)
		{
			actionCounter -= t;
			facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t * 8.0f);
			if (chargeSpell)
			{
				// Charge rises from about 0.5 at actionCounter 0.4 to 0.875 at 0.1.
				projectile.SetCharge(1 - actionCounter/0.8f);
			}
			if (actionCounter <= 0.1f)
			{
				PlayAnimation(animationCastSpell);
				actionCounter = 0.1f;
			}
		}
		else if (actionCounter > 0)
		{
			actionCounter -= t;
			if (actionCounter <= 0)
			{
				// A charged projectile is released and the tree turns invulnerable; otherwise an
				// uncharged one is spawned one unit ahead.
				if (projectile != null)
				{
					invulnerable = true;
					projectile.Release(transform.eulerAngles.y);
				}
				else
				{
					float facingAngleRad = transform.eulerAngles.y  * Mathf.Deg2Rad;
					Vector3 v = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, 1);
					
					projectile = (Projectile)projectileController.SpawnProjectile(
						ProjectileType.GreaterEnemyProjectile, projectileInfo, projectileDamageObject, transform, 
						new Vector3(x + v.x, 1.1f + radius * 0.5f, z + v.y), facingAngleRad,
						true, 3.0f);
				}
				// Cleared so the next cast starts without a projectile.
				projectile = null;
				actionCounter = 0;
			}
		}
		else
		{
			actionCounter -= t;
			if (actionCounter <= -0.3f)
			{
				CrossfadeAnimation(animationIdle, 0.3f);
				actionCounter = 0.3f;
				actionType = ActionType.Idle;
			}
		}	
	}
	
	protected override void ConsiderAttacking()
	{
		if (canRaiseMinions)
		{
			// A successful minion call returns, skipping the rest of this call; with no room it
			// retries after 5.
			if (minionsCounter > 0)
			{
				minionsCounter -= t;
				if (minionsCounter <= 0)
				{
					if (swarm.HasRoomForMinions())
					{
						CallMoreMinions();
						minionsCounter = 4;
						return;
					}
					else
					{
						minionsCounter =  5;
					}
                }
			}
		}
		
		if (canCastSpell)
		{
			if (dist < 9 && dist > attackRange) // this is an extra range check to determine if it is a good idea to cast a spell
			{
				// Time accumulates only within that band; subtracting spellRate keeps the
				// remainder for the next cast.
				magicCounter += t;
				if (magicCounter > spellRate)
				{
					magicCounter -= spellRate;
					CastSpell();	
				}
			}	
		}
		
		if (dist < attackRange * 1.7f) 
		{
			// Within 1.7x attackRange, the target's exact position is taken and dist recomputed.
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff = xTarget - x;
			zDiff = zTarget - z;
			dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
			
			if (dist < attackRange)
			{
				// Attacks start only inside 0.85 attackRange, while braking, and with facing
				// within 25 degrees of targetAngle.
				if (dist < attackRange * 0.85f)
				{
					xI *= (1 - t * 6);
					zI *= (1 - t * 6);
					
					if (facingAngle - targetAngle < -180)
					{
						facingAngle += 360;
					}
					if (facingAngle - targetAngle > 180)
					{
						facingAngle -= 360;
					}
					if (Mathf.Abs(targetAngle - facingAngle) < 25)
					{	
						if (attackDelayCounter <= 0)
						{
							// Within radius + 0.75 the close combo is used, otherwise the long
							// swipe.
							if (dist < radius + 0.75f)
							{
								AttackClose();
							}
							else
							{
								Attack();
							}
						}
						else
						{
							actionType = ActionType.Idle;
							actionCounter = attackDelay;
						}
					}
					else
					{
						thinkCounterMovement = 0;
					}
				}
			}
		}
		else
		{
			 // Farther out, aim 5 units short of the target along the line from the tree, using
			 // xDiff, zDiff and dist as they were last set.
			 xTarget = targetUnit.x - xDiff / dist * 5;
			 zTarget = targetUnit.z - zDiff / dist * 5;
		}
	}
	
	public override bool Death()
	{
		if (evilAura != null)
		{
			evilAura.gameObject.active = false;
		}
		bool toReturn = base.Death();
		actionCounter = 0;
		// RunDying counts this 0.75 down before gibbing.
		counter = 0.75f;
		CrossfadeAnimation(animationDeath, 0.3f);
		return toReturn;
	}
	
	protected override void RunDying()
	{
		xI *= (1 - t * 8);
		zI *= (1 - t * 8);
		counter -= t;
		if (counter <= 0)
		{
			// Random.Range(1, 9) on ints gives 1 to 8 for the reward direction.
			MakeDeathReward((Direction)(Random.Range(1, 9)));
			Gib();
		}
		else
		{
			RunMovementIgnoreOthers();
		}
	}
	#endregion
	
	#region Misc
	protected override void Gib()
	{
		health = 0;
		effectsController.MakeSlimeParticles(x, y + 0.4f, z, 0.4f, Vector3.up * 6.5f, 6, 24, bloodColor);
		if (frozen)
		{
			TurnToIce();
			effectsController.MakeIceGibsSmall(transform.position, transform.localScale, transform.rotation, 1, 0, 0);
		}
		
		// Smoke is the blood colour lightened by 0.3; the spin is 400 with a random sign, since
		// Range(0, 2) gives 0 or 1.
		effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, new Color(bloodColor.r + 0.3f, bloodColor.g + 0.3f, bloodColor.b + 0.3f, 0.45f), bloodColor * 0.5f, 
													0.6f + radius, 3, 2, 400 * (Random.Range(0, 2) * 2 - 1));
		
		GibHolder gibHolder = effectsController.FindInactiveGibHolder(); 
		// Gibs appear only if a free holder is found; they are given 20% of xI and zI.
		if (gibHolder != null)
		{
			gibHolder.Restart(gibs, transform.position, transform.localScale, transform.rotation,
			                  unitRenderer.sharedMaterial, 0.3f, xI * 0.2f, zI * 0.2f, 80);
		}
		if (targetUnit != null)
		{
			// A health potion drops when the target is below a quarter of its max health.
			if (targetUnit.health <  targetUnit.maxHealth/4)
			{
				map.MakePotion(x, 0.5f, z, PotionType.Health);
			}
		}
		
		Deactivate();
		map.MakeEnemiesPanic(x, z, 2.5f);
	}
	#endregion
}
