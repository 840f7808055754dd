/*
 * Dragon boss that fights on foot with two melee swings and a close smash, and cycles two special
 * moves picked in ConsiderAttacking: a flight that lifts off, rains projectiles around the hero,
 * then dives onto the target, and a charged fire breath fired from the nose. Both run as staged
 * state machines keyed on how far actionCounter has fallen below zero. specialMoveVariation cycles
 * through 0, 1 and 2, and only 0 picks the flight. Death starts a fire rain, kills the swarm and
 * opens a cutscene, and RunDying then plays slow motion, scatters coins and shrinks the body until
 * it deactivates.
 */
using UnityEngine;
using Point2 = UnityEngine.Vector2;

[AddComponentMenu("Enemies/Boss Dragon")]
public class BossDragon : Boss
{
	protected bool rolling;
	public Projectile bossProjectilePrefab;
	
	public DamageObject projectileDamageObject;
	protected DamageObject projectileRainDamageObject;
	public ProjectileInfo projectileInfo;
	public int specialMoveVariation;
	public int rollingDamageBase = 4;
	protected int currentRollingDamage = 4;
	
	public bool hitPlayer;
	
	public Transform shadow;
	private Projectile projectile;
	public Transform noseTransform;
	public AudioSource flappingSound;
	public AudioClip airDropSound;
	protected float lastFootStepTime;
	
	
	protected float minionsCounter = 1;
	public Projectile projectileRainDeathPrefab;
	public Projectile projectileRainPrefab;
	protected ProjectileRainMachine rainMachine;
	protected float projectileRainCounter;
	protected float projectileRainMinionsCounter;
	
	protected AnimationState animationFlyUp;
	protected AnimationState animationFlyDown;
	protected AnimationState animationLand;
	protected AnimationState animationBreatheFire;
	protected AnimationState animationBreatheFireAnticipation;
	protected AnimationState animationBreatheFireCooldown;
	protected AnimationState animationLaugh;
	
	
	protected override void Awake()
	{
		base.Awake();
		// The shadow sits 0.07 above the dragon's base, and RunSpecialMove1 keeps it on the ground
		// while the dragon flies.
		shadow.position = new Vector3(transform.position.x, transform.position.y+0.07f, transform.position.z);
		
		SetupProjectiles();
		SetupDamageObjects();
	}
	
	protected virtual void SetupProjectiles()
	{
		// This damage object is only used for the rain spawned in RunRainingProjectiles.
		projectileRainDamageObject = new DamageObject(0, 5, 0, 0, 0, 15, 0, 1.1f, 1, 0, 0, 0, 1, false, 0, 0, 0, 1, 0, 0, 1, 1, false);
		
		projectileController.AddBossProjectile(bossProjectilePrefab);
		projectileController.AddSpecialProjectile(projectileRainPrefab);
	}
	
	
	protected override void SetupDamageObjects()
	{
		// Only the first argument scales with currentDamage, e.g. 10 gives 4 + 7 = 11.
		projectileDamageObject = new DamageObject (4+(int)(currentDamage*0.7f), 0, 0, 0, 0, 0, 0, 1f, 1, 0, 0, 0.2f, 1, false, 0, 0, 1, 1, 0, 0, 1, 1, false);
	}
	
	
	public override void Weaken (float time)
	{
		base.Weaken (time);
		// Integer division, so a base of 5 gives 2 while weakened.
		currentRollingDamage = rollingDamageBase/2;
	}

	protected override void Unweaken ()
	{
		base.Unweaken ();
		currentRollingDamage = rollingDamageBase;
	}
	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		// Starting at 1 means the first special from the wide or distant branch is the fire
		// breath.
		specialMoveVariation = 1;
		attackDelayCounter = 22f;
		return base.Restart (p, heroPoint, sPoint, swarm);
		
	}

	protected override void RestoreHealth()
	{
	
		maxDeathHealth = Mathf.Min(maxDeathHealth, health / 2 + maxHealth/4 + maxDeathHealth / 4);
		health = maxDeathHealth;
	}

	protected override void Start()
	{
		base.Start();
		StartSpeech();
		Debug.Log("Try Speech !! " + actionType);
	}	
	protected override void AdjustAnimations()
	{
		base.AdjustAnimations();
		animationAttack1.speed = 1.5f;
		animationAttack2.speed = 1.5f;
		
		// The extra states are looked up by name, so the Animation component needs clips named
		// exactly like these.
		animationFlyUp = animation["FlyUp"];
		animationFlyDown = animation["FlyDown"];
		animationLand = animation["Land"];
		animationLand.speed = 1.6f;
		
		animationBreatheFire = animation["BreatheFire"];
		animationBreatheFireAnticipation = animation["BreatheFireAnticipation"];
		animationBreatheFireAnticipation.speed = 0.35f;
		animationBreatheFireCooldown = animation["BreatheFireCooldown"];	
		animationMove.speed = 1.5f;
		animationLaugh = animation["Laugh"];
		animationLaugh.speed = 0.8f;
		animationSpeech = animation["Speech"];
		animationSpeech.speed = 0.6f;
		
		//Hurt
		animationHurt.speed = 0.75f;
		
	}

	protected override void PerformAttackClose()
	{
		Point2 attackDir = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15);
		
		
		// Damage is 6 plus one and a half times currentDamage, truncated, e.g. 10 gives 21.
		if(map.EnemyAttack(6+(int)(currentDamage*1.5f), enemyAttackObject,1f, x,z, 3f, attackDir.x, attackDir.y, transform.eulerAngles.y, 45, EffectType.Smash, targetUnit))
		{
		}
	}
	
	protected override void PerformAttack1()
	{
		Point2 attackDir = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15);
		
		
		if(map.EnemyAttack(8+currentDamage*1, enemyAttackObject, 1f, x,z, attackRange*1.25f, attackDir.x, attackDir.y, transform.eulerAngles.y, 30, EffectType.Smash, targetUnit))
		{
		}
		if(bezerk && targetUnit.health <= 0)
		{
			
			ResetMorale();
		}
		
		// let's just check backwards as well!
		Point2 relative = Math.Point2OnCircle((transform.eulerAngles.y) /180*Mathf.PI, attackRange*0.75f);
		effectsController.MakeRockChunks(x+relative.x, z+relative.y, 0.1f, 3);
			
		map.DamageArea(8+currentDamage*1, enemyAttackObject, x+relative.x, z+relative.y, 1.5f, weight-0.1f, true);
		map.ShakeY(10, 10);
		map.ShakeX(5, 10);
	}
	
	protected override void PerformAttack2()
	{
		Point2 attackDir = Math.Point2OnCircle(attackAngle*Mathf.PI/180, 15);
		if(map.EnemyAttack(8+currentDamage*1, enemyAttackObject, 1f, x,z, attackRange*1.25f, attackDir.x, attackDir.y, transform.eulerAngles.y, 30, EffectType.Smash, targetUnit))
		{
		}
		if(bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
			
		// let's just check backwards as well!
		Point2 relative = Math.Point2OnCircle((transform.eulerAngles.y) /180*Mathf.PI, attackRange*0.75f);
		effectsController.MakeRockChunks(x+relative.x, z+relative.y, 0.1f, 3);
		
		
		map.DamageArea(8+currentDamage*1, enemyAttackObject, x+relative.x, z+relative.y, 1.5f, weight-0.1f, true);
		map.ShakeY(10, 10);
		map.ShakeX(5, 10);
	}
	
	protected override void ConsiderAttacking()
	{
		// The minion timer is checked first. On a successful call it resets to 10 and skips
		// attacking this frame. With no room it retries after 3.
		if(minionsCounter > 0)
		{
			minionsCounter -= t;
			if(minionsCounter <= 0)
			{
				if(swarm.HasRoomForMinions())
				{
					CallMoreMinions();
					minionsCounter = 10;
					return;
				}
				else
				{
					minionsCounter = 3;
				}
			}
				
		}
		if(dist < attackRange *2)
		{
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff =  xTarget - x;
			zDiff = zTarget - z;
			dist = Mathf.Sqrt(xDiff*xDiff + zDiff*zDiff);
			
			if(dist < attackRange)
			{
				
				if(dist < attackRange *0.85f)
				{
					xI *= 1-(t*6);
					zI *= 1-(t*6);
					
					// Shifting facingAngle by 360 keeps the difference within 180 degrees, so the
					// 20-degree facing test is not fooled by wrap-around.
					if (facingAngle-targetAngle < -180) facingAngle += 360;
					if (facingAngle-targetAngle > 180) facingAngle -=360;
					if(Mathf.Abs (targetAngle - facingAngle) < 20)
					{
						
						if(attackDelayCounter <= 0)
						{
							// Inside radius plus 0.75 the close smash is used instead of the
							// normal attack.
							if(dist < radius +0.75f)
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
							CrossfadeAnimation(animationIdle, 0.3f);
						}
					}
					else
					{
						if(attackDelayCounter<-4)
						{
							// Here the variation is advanced before use, so from 1 it goes to 2
							// (breath) and from 2 to 0 (flight).
							specialMoveVariation = (specialMoveVariation+1)%3;
							if(specialMoveVariation == 0)
							{
								SpecialAttack1();
								attackDelayCounter = 2;
							}
							else
							{
								SpecialAttack2();
								attackDelayCounter = -2;
							}
						}
						else
							thinkCounterMovement = 0;
						
					}
				}
			}
			else
			{
				if(attackDelayCounter<-5)
				{
					if(specialMoveVariation == 0)
					{
						SpecialAttack1();
						attackDelayCounter = 2;
					}
					else
					{
						
						SpecialAttack2();
						
						attackDelayCounter = -1 + Random.value*2.5f;
					}
					specialMoveVariation = (specialMoveVariation+1)%3;
				}
			}
		}
		else if(attackDelayCounter < -3  ||(specialMoveVariation == 1 && attackDelayCounter < -1)) 
		{
			if(dist<attackRange *4)
			{
				if(specialMoveVariation == 0)
				{
					SpecialAttack1();
					attackDelayCounter = 2 + Random.value*6;
				}
				else
				{
					SpecialAttack2();
					attackDelayCounter = -1.7f + Random.value*2;
				}
				specialMoveVariation = (specialMoveVariation+1)%3;
			}
		}
		
	}
	protected override void PlayHurtAnimation()
	{
		if(currentState!=animationHurt)
		{
			CrossfadeAnimation(animationHurt, 0.1f);
		}
	}
	protected override void CallMoreMinions()
	{
		PlaySound(SoundType.Speech, 0.7f);
		swarm.CallMoreMinions(6, 11);
		attackDelayCounter +=1.1f;
		actionCounter = 1.1f;
		actionType = ActionType.CallMinions;
		CrossfadeAnimation(animationLaugh, 0.4f);
	}
	
	protected virtual void SpecialAttack1()
	{
		actionType = ActionType.SpecialMove1;
		actionCounter = 0.4f;
		CrossfadeAnimation (animationFlyUp, 0.4f);
		// Setting damageResist to maxHealth at takeoff, alongside the invulnerable flag set at
		// liftoff, leaves the dragon effectively untouchable until it lands.
		damageResist = maxHealth;
		hitPlayer  = false;
		flappingSound.Play();
		if(projectile!=null)
		{
			CancelProjectile();
		}
	}
	protected virtual void SpecialAttack2()
	{
		xTarget = targetUnit.x;
		zTarget = targetUnit.z;
		xDiff = xTarget -x;
		zDiff = zTarget -z;
		// Aim at the target's current position before the charge starts. RunSpecialMove2 then
		// turns toward it.
		targetAngle = Math.GetAngle(-xDiff, zDiff)/Mathf.PI * 180 - 90;
		
		
		
		if(projectile!=null)
		{
			CancelProjectile();
		}
		// The projectile is parented to the nose and offset locally, so it follows the head while
		// charging.
		projectile =projectileController.SpawnProjectile (projectileInfo.type, projectileInfo, projectileDamageObject, noseTransform, noseTransform.position, transform.eulerAngles.y, false, 0);
		
		if(projectile!=null)
		{
			projectile.transform.localPosition = new Vector3(0, -1, 0.62f);
			
			actionType = ActionType.SpecialMove2;
			actionCounter = 0.8f;
			CrossfadeAnimation(animationBreatheFireAnticipation, 0.4f);
			
		}
		else
		{
			// Without a projectile the move is dropped for a short idle, yet invulnerable is still
			// set below.
			Debug.LogError("No Projectile, Fail!");
			actionType = ActionType.Idle;
			actionCounter = 0.1f;
			CrossfadeAnimation(animationIdle, 0.4f);
		}
		invulnerable = true;
		PlaySound(SoundType.SpecialMove2);
	}
	
	protected override void CancelProjectile()
	{
		base.CancelProjectile ();
		if(projectile!=null)
		{
			projectile.Cancel();
			projectile = null;
		}
	}
	
	protected override void RunIdle ()
	{
		animationIncrement = t;
		// Speed decays by t*8 each frame while idle.
		xI *= 1-(t*8);
		zI *= 1-(t*8);
		actionCounter -= t;
		if(actionCounter <= 0)
		{
			// When the idle ends there is a 30% chance to call minions if the swarm has room;
			// otherwise the dragon moves toward its target.
			if(Random.value<0.3f && swarm.HasRoomForMinions())
			{
				CallMoreMinions();
			}
			else
				MoveTowardsTarget();
		}
	}
	protected override void RunCallMinions()
	{
		actionCounter -= t;
		if(actionCounter <= 0)
		{
			actionCounter=0.2f;
			actionType = ActionType.Idle;
			CrossfadeAnimation(animationIdle, 0.4f);
		}
	}
	protected override void RunSpecialMove1()
	{
		// Stage 1, from 0.4 down to 0: turn and brake, then lift off and leave the map's enemy
		// lists so nothing targets it in the air.
		if(actionCounter > 0)
		{
			facingAngle = Mathf.Lerp(facingAngle, targetAngle, t*8);
			actionCounter -= t;
			xI *= 1-(t*12);
			zI *= 1-(t*12);
			xIT = xI*t;
			zIT = zI*t;
			x+=xIT;
			z+=zIT;
			if(actionCounter <= 0)
			{
				invulnerable= true;
				yI = 6;
				Debug.Log("Lift Off ");
				map.RemoveGreaterEnemy(this);
				map.RemoveEnemy(this);
			}
		}
		else if(actionCounter > -1.5f)
		{
			actionCounter -= t;
			// Stage 2, to -1.5: climb, with vertical speed growing by t and clamped between 2 and
			// 12.
			yI =  Mathf.Clamp(yI + t , 2, 12);
			y+= yI*t;
		}
		else if(actionCounter > -13)
		{
			
			// Stage 3, to -13: steer toward the target at 1.7 times movementSpeed and rain
			// projectiles.
			actionCounter -= t;
			targetPoint = new Point((int)targetUnit.x, (int)targetUnit.z);
			map.ConstrainPointToGround(ref targetPoint, radius+0.3f);
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff = xTarget-x;
			zDiff = zTarget-z;
			targetAngle = Math.GetAngle(-xDiff, zDiff)/Mathf.PI * 180 - 90;
			
			facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t*8);
			dist = Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);
			
			Point2 add = Math.Point2OnCircle(targetAngle*Mathf.PI/180, movementSpeed*1.7f);
			xI = xI*(1-t*3) + add.x*t*3;
			zI = zI*(1-t*3) +add.y*t*3;
			xIT = xI*t;
			zIT = zI*t;
			x+=xIT;
			z+=zIT;
			
			RunRainingProjectiles();
			// The dive starts at -10, or from -5 once within 0.4 of the target on both axes, but
			// only over ground tile. Jumping the counter to -18.1 moves the next frame into the
			// fall stage.
			if((actionCounter <= -10 || (actionCounter <= -5 && Mathf.Abs(xDiff) <= 0.4f && Mathf.Abs(zDiff) <= 0.4f)) && map.IsTileGround(x, z))
			{
				flappingSound.Stop();
				flappingSound.PlayOneShot(airDropSound, 1f);
				PlayAnimation(animationFlyDown);
				actionCounter = -18.1f;
				yI = -22;
			}
			else if(actionCounter <= -13)
			{
				// At -13 without a ground tile the dragon snaps onto the target's position and
				// dives anyway.
				actionCounter = -18.1f;
				x = xTarget;
				z = zTarget;
				yI=-22;
				PlayAnimation(animationFlyDown);
				flappingSound.Stop();
				flappingSound.PlayOneShot(airDropSound, 1f);
			}
		}
		else if(actionCounter > -22)
		{
			actionCounter -= t;
			// Stage 4, from -18.1 to -22: fall, with speed dropping by 4t and clamped between -40
			// and 10.
			yI = Mathf.Clamp(yI-t*4, -40, 10);
			y+= yI*t;
			
			if(y<=0)
			{
				xI = 0;
				zI = 0;
					y = 0;
	
				PlaySound(SoundType.SpecialMove1, 1f);
				effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.7f, 0.55f, 0.4f, 0.6f), new Color(0.2f, 0f, 0f, 0f),3.3f, 2f, 1.3f, 400*(Random.Range(0, 2)*2-1));
				// Landing deals a direct hit, an area hit based on rolling damage, and a push. It
				// then rejoins the map's lists and clears invulnerable.
				map.EnemyAttack(currentDamage*2, enemyAttackObject, 16, x, z, 2.6f, 1, EffectType.None, targetUnit);
				map.DamageArea(currentRollingDamage*3, enemyAttackObject, x+xI*0.07f, z+zI*0.07f, 3f, 1.8f, 0.7f, true);
				map.PushHero(x, z, 3f, 5);
				actionType = ActionType.Idle;
				PlayAnimation(animationLand);
				actionCounter = 0.6f;
				// Raises damageResist by 2.5 times minDamageRestist.
				damageResist += this.minDamageRestist*2.5f;
				map.AddGreaterEnemy(this);
				map.AddEnemy(this);
				invulnerable= false;
				attackDelayCounter =0.4f;
			}
			
		}
		else
		{
			
			// If the fall stage runs out without touching y 0, the dragon is put straight back on
			// the ground as Idle.
			actionType = ActionType.Idle;
			CrossfadeAnimation(animationIdle, 0.3f);
			actionCounter = 0.4f;
			y = 0;
			
			
		}
		transform.position = new Vector3(x, y, z);
		shadow.position = new Vector3(x, 0.07f, z);
		// The shadow shrinks by 0.04 per unit of height, e.g. 2 on the ground and 1.6 at y 10.
		shadow.localScale = new Vector3(2-y*0.04f, 2-y*0.04f, 2-y*0.04f);
	}
	protected void RunRainingProjectiles()
	{	
		
		if(!SceneController.isPaused)
		{
			projectileRainCounter += t;
			if(projectileRainCounter > 0.8f)
			{
				// Subtracting 0.8 plus up to 0.6 pushes the counter below zero, so drops come
				// roughly every 0.8 to 1.4. Each drop lands within 6 of the hero on both axes from
				// height 8.
				projectileRainCounter -= 0.8f+Random.value*0.6f;
				projectileController.SpawnProjectile (ProjectileType.SpecialProjectile, projectileInfo, projectileRainDamageObject, null, new Vector3(hero.x+6-Random.value*12, 8, hero.z+6-Random.value*12), 0, true, 1);
				
				
			}
			projectileRainMinionsCounter += t;
			if(projectileRainMinionsCounter > 1.7f)
			{
				// Minions are requested every 1.7 while flying, only if the swarm has room.
				projectileRainMinionsCounter -= 1.7f;
				if(swarm.HasRoomForMinions())
				{
					swarm.CallMoreMinions(5, 9);
				}
				
				
			}
		}
	}
	protected override void RunSpecialMove2()
	{
		if(actionCounter > 0)
		{
			facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t*8);
			
			actionCounter -= t;
			map.AdjustAmbientColor(Color.black, t*3);
			
			
			if(actionCounter <= 0)
			{
				PlayAnimation (animationBreatheFire);
				actionCounter = 0f;
			}
			
			// Charge follows the countdown: at 0.4 left it is 1 - 0.4/0.8 = 0.5. The counter is
			// clamped to 0 above, so the last value is exactly 1.
			projectile.SetCharge(1-(actionCounter/0.8f));
		}
		else if(actionCounter > -0.25f)
		{
			
			map.AdjustAmbientColor(Color.black, t*3);
			actionCounter -= t;
			
			if(actionCounter <= -0.25f)
			{
				// At -0.25 the ambient colour starts returning, time slows, and the breath is
				// released along the current yaw.
				map.AdjustAmbientColor(map.ambientColorOriginal, 0.4f);
				if(projectile!=null)
				{
					sceneController.SlowTime(0.6f);
					
					invulnerable = true;
					projectile.Release(transform.eulerAngles.y);
				}
				else
				{
					actionType = ActionType.Idle;
					actionCounter = 0.2f;
					Debug.LogError("No Projectile Error");
				}
			}
		}
		else if(actionCounter > -1.3f)
		{
			actionCounter -= t;
			// The dragon stays invulnerable until -1.3, then plays the cooldown animation.
			if(actionCounter <= -1.3f)
			{
				invulnerable = false;
				CrossfadeAnimation(animationBreatheFireCooldown, 0.3f);
			}
		}
		else
		{
			actionCounter -= t;
			
			// Idle resumes only after the full cooldown clip has played past -1.3, and the
			// projectile is cancelled then.
			if(actionCounter < -1.3f - animationBreatheFireCooldown.length)
			{
				actionType = ActionType.Idle;
				CrossfadeAnimation(animationIdle, 0.3f);
				actionCounter = 0.4f;
				invulnerable = false;
				
				CancelProjectile();
			}
		}
		transform.position = new Vector3(x, y, z);
	}
	
	public override void Deactivate()
	{
		base.Deactivate ();
		
		if(projectile!=null)
		{
			projectile.Cancel();
		}
	}
	
	protected override void RunMovement ()
	{
		base.RunMovement ();
		if(animationMove.enabled)
		{
			float percent = animationMove.normalizedTime;
			// Footsteps fall on quarters of the walk cycle. When normalizedTime drops below the
			// marker it resyncs: 0.3 gives ceil(1.2)*0.25 - 0.07 = 0.43, and a step sounds once
			// time reaches 0.61.
			if(percent < lastFootStepTime)
			{
				lastFootStepTime = Mathf.Ceil(percent/0.25f)*0.25f-0.07f;
			}
			else if(percent >= lastFootStepTime+0.18f)
			{
				lastFootStepTime+=0.25f;
				PlaySound (SoundType.Move, 0.5f);
			}
		}
	}
	
	protected override void RunDying()
	{
		xI *=1-(t*8);
		zI *=1-(t*8);
		if(dyingCounter > 0)
		{
			if(dyingCounter <0.5f)
			{
				// Time slows as the counter nears 0.1, e.g. 0.4 gives 0.03 + 0.68 = 0.71.
				sceneController.SlowTime(0.03f+dyingCounter*1.7f);
			}
			if(dyingCounter > 0.1f)
			{
				dyingCounter -= t;
				// The death notification, asset unload and garbage collection run once, on the
				// frame the counter crosses 0.1.
				if(dyingCounter <= 0.1f)
				{
					Interface.ShowNotification(NotificationType.Story, Language.Get("NOTIFICATION DRAGONDEATH"));
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
			}
			else
			
			{
				dyingCounter -= t;
			}
			// Clearing swarm after removal makes this run only once.
			if(dyingCounter <= 0 && swarm!=null)
			{
				swarm.RemoveEnemy(this);
				swarm = null;
			}
		}
		else if(dyingCounter > -15.4f)
		{
			if(dyingCounter > -0.3f)
			{
				// After zero, the slowdown eases back with the square of the counter, reaching
				// about 0.29 at -0.3, where the two smoke spirals fire.
				sceneController.SlowTime(0.02f+Mathf.Abs(dyingCounter)*Mathf.Abs(dyingCounter)*3);
				dyingCounter -= t;
				if(dyingCounter <= -0.3f)
				{
					
					effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.7f, 0.55f, 0.4f, 0.6f), new Color(0.2f, 0f, 0f, 0f),4.3f, 2f, 1.3f, -400f);
	
					effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.7f, 0.55f, 0.4f, 0.6f), new Color(0.2f, 0f, 0f, 0f),3.3f, 3f, 1.8f, 400f);
	
					PlaySound (SoundType.Move, 0.6f);
				}
			}
			else if(dyingCounter > -1.1f)
			{
				dyingCounter -= t;
				if(dyingCounter <= -1.1f)
				{
					sceneController.TransitionOutOfCutscne();
				}
			}
			else
			{
				dyingCounter -= t;
			}
			
			// From -3.9 to -15.4, coins burst out at random angles. Guinea and Gem each take 3 of
			// the 11 cases, Pound 2, and Penny, Quarter and Shilling 1 each.
			if(dyingCounter < -3.9f)
			{
				effectsCounter += t;
				if(effectsCounter > 0.15f)
				{
					
					// The subtraction is larger than the 0.15 trigger, so the counter goes
					// negative and bursts come about every 0.24 to 0.3.
					effectsCounter -= 0.3f-Random.value*0.06f;
					
					Point2 dir = Math.Point2OnCircle(Random.value*Mathf.PI*2, 5.5f+Random.value);
					switch(Random.Range(0, 11))
					{
					case 0:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Guinea);
						break;
					case 1:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Gem);
						break;
					case 2:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Penny);
						break;
					case 3:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Pound);
						break;
					case 4:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Quarter);
						break;
					case 5:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Shilling);
						break;
					case 6:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Gem);
						break;
					case 7:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Guinea);
						break;
					case 8:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Gem);
						break;
					case 9:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Guinea);
						break;
					case 10:
						map.MakeCoin(x, z, dir.x, dir.y, CoinWorth.Pound);
						break;
						
					}
				}
			}
			
		}
		counter -= t;
		
		// This counter is separate from dyingCounter: below -4 the body sinks and shrinks by 0.03
		// per t, and deactivates under 30% of yScale.
		if(counter <= -4)
		{
			y-=0.3f*t;
			
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y-t*0.03f, transform.localScale.z);
			
			if(transform.localScale.y < yScale*0.3f)
			{
				Deactivate ();
				gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			
			RunMovementIgnoreOthers();
		}
		
		
	}
	protected override void MakeBurningFlame ()
	{
		effectsController.MakeFireEffect(x, y+2.3f, z, 0.4f, 0, 0.4f, Color.white, EffectType.Fire);
	}
	
	public override bool Death()
	{
	
		if(swarm !=null)
		{
			// The rain machine is created at most once, centred on the swarm, and only when a
			// death prefab is set.
			if(projectileRainDeathPrefab != null && rainMachine == null)
			{
				GameObject go = new GameObject("Projectile Rain Object");
				rainMachine = go.gameObject.AddComponent<ProjectileRainMachine>();
				rainMachine.Setup(swarm.transform.position, ElementType.Fire, projectileRainDeathPrefab, true, true, 11, 0.5f, 1.3f, true);
				
			}
			
			swarm.KillAll();
		}
		// Hero is healed to the hero's own maxHealth.
		hero.health = hero.maxHealth;
		CancelProjectile();
		
		sceneController.StartCutscene(6, 4, transform);
		
		return base.Death();
	}
	protected override void PlaySound(SoundType soundType)
	{
		if(soundType == SoundType.Death)
		{
			sound.PlaySoundCreature(enemySounds.deaths, 0.9f);
				
		}
		else
			base.PlaySound(soundType);
	}
	
	protected override void GivePlayerExperience()
	{
	}
	
	public override void DestroySelf ()
	{
		base.DestroySelf ();
		
		if(rainMachine!=null)
		{
			GameObject.Destroy(rainMachine.gameObject);
			GameObject.Destroy(rainMachine);
			rainMachine = null;
		}
	}
	protected override void RunOverTimeEffects ()
	{
		base.RunOverTimeEffects ();
		
		// The morale counter runs down while bezerk or positive; at zero, bezerk ends and morale
		// resets.
		if(bezerk || moralCheckCounter > 0)
		{
			moralCheckCounter -= t*1;
			if(moralCheckCounter <= 0)
			{
				bezerk = false;
				ResetMorale();
			}
		}
	}
	public override void Resume ()
	{
		base.Resume ();
		
		// A breath paused past its charge goes back to counter 0, the start of the 0.25 stage
		// before Release.
		if(actionType==ActionType.SpecialMove2 && actionCounter <0)
		{
			actionCounter = 0;
		}
	}
	
	protected override void Update()
	{
		// While the scene is paused, none of the base update runs.
		if(!SceneController.isPaused)
		{
			base.Update ();
		}
	}
}
