/*
 * Tentacle enemy that lives below the water line and is driven by an ActionType state machine in
 * Update. In Hiding it sinks toward -11.5 and watches its target, and rises when the target comes
 * within squared distance 20. EnteringFromPit springs it up to rest at -3.1 and then hands off to
 * Idle. Idle either starts a timed slam or retreats when the target is far. Hurt and Dying are
 * countdown and fall states, and Dying ends with experience and Deactivate. Invulnerability
 * switches as y crosses -4, and splashes fire as it crosses -5.
 */
using UnityEngine;
using System;

[AddComponentMenu("Enemies/Tentacle")]
public class Tentacle : Enemy
{
	protected float groundAngle;
	protected float foamCounter;
	protected float foamRate = 0.35f;
	/// <summary>
	/// Restart sets this to 0.05, and Update only ever decreases it.
	/// </summary>
	protected float enteringDelay = 2f;
	protected float sqrDist;
	protected float attackedAngle;
	protected float attackRadian;
	/// <summary>
	/// Used to turn the angle from Math.GetAngle by a quarter turn before it is converted to
	/// degrees.
	/// </summary>
	protected const float HALF_PI = Mathf.PI / 2;
	protected float facingAngle;
	/// <summary>
	/// This is the yaw actually shown, eased toward facingAngle at the end of every Update.
	/// </summary>
	protected float yEuler;
	protected bool rising;
	protected DamageObject damageObject;
	public int damage = 9;
	public float dist;

	protected override void Awake()
	{
		base.Awake();

		// The damage value is passed in at Awake, so changing the public damage field afterwards
		// does not change this object. It is used for the area hit in the attack.
		damageObject = new DamageObject(
			damage,
			0,//statusCounter,
			0,//statusType,
			0,//heroType,
			0,//growWeb,
			0,//poison,
			0f,//poisonRate,
			0f,//poisonIntensity,
			1f,//damageMultipler
			0f,//projectileSpeed,
			0f,//raySpeed,
			0f,//knockPower,
			0f,//plusPower,
			false,//instantKill,
			0,//burstPower,
			0,//burstRange,
			1f,//scaleLastDistance
			1f,//statusMultiplier
			0,
			0f,
			0f,
			1f,//force ratio
			false);
	}

	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		base.Restart(p, heroPoint, sPoint, swarm);

		if (map == null)
		{
			map = SingletonLoader.GetMap();
		}


		enteringDelay = 0.05f;

		// Every restart begins hidden at y -11.05 with the renderer off and no vertical speed.
		actionType = ActionType.Hiding;

		y = -11.05f;
		yI = 0;

		unitRenderer.enabled = false;
		invulnerable = false;

		// Ground is tested two tiles away in the order -x, +x, -z, +z, using x and z as
		// base.Restart left them. The first match sets the facing and the offset from p. For
		// example, ground at x-2 gives -90 degrees and position (p.row+1, p.collumn+0.5). If
		// nothing matches, the rotation and the position stay unchanged.
		if (map.IsTileGround(x-2, z))
		{
			RotateTenticle(-90f);
			x = p.row+1;
			z = p.collumn+0.5f;
		}
		else if (map.IsTileGround(x+2, z))
		{
			RotateTenticle(90f);
			x = p.row-0.5f;
			z = p.collumn+0.5f;
		}
		else if (map.IsTileGround(x, z-2))
		{
			RotateTenticle(180f);
			x = p.row+0.5f;
			z = p.collumn+1f;
		}
		else if (map.IsTileGround(x, z+2))
		{
			RotateTenticle(0f);
			x = p.row+0.5f;
			z = p.collumn-0.5f;
		}

		// The tentacle starts invulnerable because it begins below -4. Update clears the flag once
		// the rising tentacle crosses that line.
		invulnerable = true;

		animation.Play("Entering");

		transform.position = new Vector3(x, y, z);

		targetUnit = hero;

		animation["Attack1Anticipation"].speed = 1.45f;
		animation["Attack1"].speed = 0.8f;
		animation["Entering"].speed = 0.3f;
		animation["Idle"].speed = 0.7f;

		return true;
	}

	/// <summary>
	/// Setting the ground, facing and displayed angles together stops the end-of-Update easing from
	/// spinning it after placement.
	/// </summary>
	public void RotateTenticle(float eulerY)
	{
		groundAngle = eulerY;
		facingAngle = groundAngle;
		yEuler = groundAngle;

		transform.eulerAngles = new Vector3(0f, groundAngle, 0f);
	}


	/// <summary>
	/// The tentacle only turns to face the hit (angle + 180) when it is not mid-attack. All three
	/// hit handlers return false.
	/// </summary>
	public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM)
	{
		if (health > 0)
		{
			lastAttackObject = attackObject;
		
			ReduceHealth(damageObject, damageM, true);

			if (actionType != ActionType.Attacking)
			{
				attackedAngle = facingAngle = angle + 180f;
			}

			if (health <= 0)
			{
				Death();
			}
			else
			{
				Hurt(0.4f, (int)damageObject.damage);
			}
		}

		return false;
	}

	public override bool Knock(DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
	{
		if (health > 0)
		{
			lastAttackObject = attackObject;
			
			ReduceHealth(damageObject, force, true);

			if (actionType != ActionType.Attacking)
			{
				attackedAngle = facingAngle = angle + 180f;
			}
			
			if (health <= 0)
			{
				Death();
			}
			else
			{
				Hurt(0.4f, (int)damageObject.damage);
			}
		}

		return false;
	}

	/// <summary>
	/// This overload subtracts health directly instead of calling ReduceHealth. It turns the force
	/// direction into degrees with radian/π×180, so π/2 gives 90.
	/// </summary>
	public override bool Damage(int damage, AttackObject attackObject, float xForce, float zForce)
	{
		if (health > 0)
		{
			lastAttackObject = attackObject;

			health -= damage;

			if (actionType != ActionType.Attacking)
			{
				attackRadian = Math.GetAngle(-xForce, zForce)-HALF_PI;
				facingAngle = attackRadian/3.14159265f*180;
			}

			attackedAngle = facingAngle = facingAngle + 180f;

			if (health <= 0)
			{
				Death();
			}
			else
			{
				Hurt(0.4f, damage);
			}
		}
		
		return false;
	}

	protected override void Hurt(float stun, int damage)
	{
		// Each stagger raises the threshold by 1.5× the damage. For example, with resist 0, a
		// 10-damage hit staggers and sets resist to 15, so a second 10-damage hit does not
		// stagger. Resist then drains by half the current health per second in Update. The stagger
		// lasts 0.4 s.
		if (damage > damageResist && actionType != ActionType.Attacking)
		{
			damageResist += damage*1.5f;
			damageResistLoss = health*0.5f;

			animation["Hurt"].weight = 1;
			animation["Hurt"].speed = 1;

			actionType = ActionType.Hurt;
			animation.CrossFade("Hurt", 0.1f);

			actionCounter = 0.4f;
		}
	}

	public override bool Death()
	{
		// The upward kick of 1 is quickly overcome by the Dying branch, which lowers yI by 5 per
		// second.
		yI = 1;

		invulnerable = true;
		
		actionType = ActionType.Dying;

		GivePlayerExperience();

		animation.CrossFade("Entering", 0.4f);

		return base.Death();
	}

	public override void Deactivate()
	{
		// A living tentacle is handed to swarm.TentacleDeactivates, or to director.AddTrigger when
		// it has no swarm. A dead one is removed from its swarm.
		if (health > 0)
		{
			if (swarm != null)
			{
				swarm.TentacleDeactivates(this);
			}
			else
			{
				director.AddTrigger(this);
			}
		}
		else
		{
			if (swarm != null)
			{
				swarm.RemoveTentacle(this);
			}
		}

		map.RemoveEnemy(this);

		gameObject.SetActiveRecursively(false);
	}

	public override int CalculateExperience(Swarm enemySwarm)
	{
		if (enemySwarm != null)
		{
			// This uses integer division. For example, level 5 and maxHealth 20 give 1+2+10 = 13
			// before ClampExperience.
			return enemySwarm.ClampExperience(1+(enemySwarm.level/2)+(maxHealth/2));
		}
		else
		{
			return 1+(maxHealth/2);
		}
	}

	protected override void GivePlayerExperience()
	{
		// Death and the end of the Dying fall both call this, and the flag makes sure experience
		// is awarded and taken from the swarm pool only once.
		if (!experienceGiven)
		{
			int exp = CalculateExperience(swarm);

			hero.AddExperience(exp);

			if (swarm != null)
			{
				swarm.RemoveExperience(exp);
			}

			experienceGiven = true;
		}
	}

	public override void Retreat()
	{
		if (actionType != ActionType.Hiding)
		{
			animation.CrossFade("Entering", 0.4f);

			actionType = ActionType.Hiding;

			PlaySound(SoundType.Panic);
			
			yI = -1;

			// The flag is set here only if the tentacle is already at or below -4. Otherwise the
			// Hiding branch sets it when the tentacle sinks past -4.
			if (y <= -4f)
			{
				invulnerable = true;
			}
		}
	}

	protected override void Update()
	{
		// Clamping the step to 0.0667 keeps the spring motion and the timers from jumping after a
		// long frame.
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);

		if (damageResist > 0f)
		{
			damageResist -= damageResistLoss*t;
		}

		RunOverTimeEffects();

		// Foam and spray fire every 0.35 s at the water line. Subtracting keeps the leftover time.
		foamCounter += t;
		if (foamCounter > foamRate)
		{
			foamCounter -= foamRate;

			effectsController.MakePoofSplashEffect(
				x,
				-2.95f,
				z,
				4f,
				UnityEngine.Random.value*360f,
				0.9f,
				map.foamColor,
				EffectType.Foam);

			effectsController.MakeSlimeParticlesSpray(x, -4f, z, 1f, Vector3.up*9f, 2, map.waterSprayColor);
		}

		if (actionType == ActionType.EnteringFromPit)
		{
			if (enteringDelay > 0f)
			{
				enteringDelay -= t;
			}
			else
			{
				// This is a damped spring toward -3.1. For example, at y -11 and t 0.033 the gap
				// of 7.9 adds about 1.04 to yI.
				float sg = -3.1f-y;

				yI += sg*t*4;
				yI *= 1-t*1;

				if (y < -5)
				{
					y += yI*t;

					if (y >= -5)
					{
						effectsController.MakeSlimeParticlesSpray(x, -4f, z, 1f, Vector3.up*13f, 16, map.waterSprayColor);
						effectsController.MakeSplash(x, -2.94f, z, 1f, map.waterColor);
					}
				}
				else if (y < -4)
				{
					y += yI*t;

					if (y >= -4)
					{
						invulnerable = false;
					}
				}
				else
				{
					y += yI*t;
				}

				// y is capped at -3 so the spring cannot overshoot above the water.
				if (y > -3)
				{
					y = -3;
					yI = 0;
				}

				// The tentacle settles into Idle once it is within 0.06 of rest and moving at 0.3
				// or less.
				if (Mathf.Abs(sg) < 0.06f && Mathf.Abs(yI) <= 0.3f)
				{
					y = -3.1f;

					actionType = ActionType.Idle;
					animation.CrossFade("Idle", 0.6f);
				}
			}

			transform.position = new Vector3(x, y, z);
		}
		else if (actionType == ActionType.Idle)
		{
			thinkCounter += t;

			if (thinkCounter > thinkRate)
			{
				thinkRate -= thinkCounter;

				xDiff = targetUnit.x - x;
				zDiff = targetUnit.z - z;

				attackRadian = Math.GetAngle(-xDiff, zDiff)-HALF_PI;
				facingAngle = attackRadian/3.14159265f*180f;

				sqrDist = xDiff*xDiff+zDiff*zDiff;

				// A squared distance under 20 (about 4.47 units) attacks, and over 30 (about 5.48
				// units) retreats. In between, the tentacle only turns to face the target.
				if (sqrDist < 20f)
				{
					actionType = ActionType.Attacking;

					// The anticipation lasts 0.8 s, and then Attack1 plays and counter runs from
					// 0.31 down.
					counter = 0.31f;
					actionCounter = 0.8f;

					animation.CrossFade("Attack1Anticipation", 0.24f);

					attackRadian = Math.GetAngle(-xDiff, zDiff)-HALF_PI;
					facingAngle = attackRadian/3.14159265f*180f;
				}
				else if (sqrDist > 30f)
				{
					Retreat();
				}
			}
		}
		else if (actionType == ActionType.Hiding)
		{
			// This is the same spring as when rising, but aimed at -11.5 with gain 3. Crossing -4
			// makes it invulnerable, -5 splashes, and -10.5 hides the renderer.
			float sg = -11.5f-y;

			yI += sg*t*3;
			yI *= 1-t*1;
			
			if (y > -4f)
			{
				y += yI*t;

				if (y <= -4f)
				{
					invulnerable = true;
				}
			}
			else if (y > -5f)
			{
				y += yI*t;

				if (y <= -5f)
				{
					effectsController.MakeSlimeParticlesSpray(x, -4f, z, 1f, Vector3.up*13f, 16, map.waterSprayColor);
					effectsController.MakeSplash(x, -2.94f, z, 1f, map.waterColor);
				}
			}
			else if (y > -10.5)
			{
				y += yI*t;

				if (y <= -10.5f)
				{
					unitRenderer.enabled = false;
				}
			}
			else
			{
				y += yI*t;
			}
			


			transform.position = new Vector3(x, y, z);

			thinkCounter += t;

			if (thinkCounter > thinkRate)
			{
				thinkRate -= thinkCounter*2f;

				xDiff = targetUnit.x - x;
				zDiff = targetUnit.z - z;

				attackRadian = Math.GetAngle(-xDiff, zDiff)-HALF_PI;
				facingAngle = attackRadian/3.14159265f*180f;

				sqrDist = xDiff*xDiff+zDiff*zDiff;
				
				if (sqrDist < 20)
				{
					unitRenderer.enabled = true;
					
					actionType = ActionType.EnteringFromPit;

					// The small upward kick starts the rise. It becomes vulnerable immediately if
					// it is still above -4.
					yI += 0.5f;

					PlaySound(SoundType.Greeting);

					if (y >= -4f)
					{
						invulnerable = false;
					}
				}

				CheckPosition();
			}
		}
		else if (actionType == ActionType.Attacking)
		{
			if (actionCounter > 0)
			{
				actionCounter -= t;
			
				if (actionCounter <= 0)
				{
					animation.Play("Attack1");
					counter = 0.31f;
				}
			}
			else if (counter > 0.14f)
			{
				counter -= t;

				// The hit lands when counter passes 0.14, which is 0.17 s after Attack1 starts.
				// Recovery then runs until counter reaches 0.
				if (counter <= 0.14f)
				{
					soundDelay = 0f;
					PlaySound(SoundType.Attack);

					Vector2 v = Math.Point2OnCircle(attackRadian, 15);
					if (map.EnemyAttack(8, enemyAttackObject, 1f, x, z, 5f, v.x, v.y, transform.eulerAngles.y, 25f, EffectType.Smash, targetUnit))
					{
					
					}

					// The damage circle (radius 1.3) is centred ahead of the tentacle, offset by
					// 0.22 of v from Math.Point2OnCircle(attackRadian, 15).
					map.DamageArea(damageObject, enemyAttackObject, x+v.x*0.22f, z+v.y*0.22f, 1.3f, true, true);

					map.ShakeY(7f, 12f);
				}
			}
			else
			{
				counter -= t;

				if (counter <= 0)
				{
					actionType = ActionType.Idle;
					animation.CrossFade("Idle", 0.4f);
				}
			}
		}
		else if (actionType == ActionType.Hurt)
		{
			actionCounter -= t;

			// The 0.4 s set in Hurt counts down here before the tentacle returns to Idle.
			if (actionCounter < 0)
			{
				actionType = ActionType.Idle;
				animation.CrossFade("Idle", 0.4f);
			}
		}
		else if (actionType == ActionType.Dying)
		{
			yI -= t*5f;

			if (y > -5f)
			{
				y += yI*t;

				if (y <= -5)
				{
					effectsController.MakeSlimeParticlesSpray(x, -4f, z, 1f, Vector3.up*13f, 16, map.waterSprayColor);
					effectsController.MakeSplash(x, -2.94f, z, 1f, map.waterColor);
				}
			}
			else
			{
				y += yI*t;

				// The tentacle falls under a constant 5 per second² pull, and below -13 it awards
				// experience and deactivates.
				if (y < -13)
				{
					GivePlayerExperience();
					
					Deactivate();
				}
			}

			transform.position = new Vector3(x, y, z);
		}

		// Turning at a rate of t×3 makes every facing change, including those from hits, turn
		// smoothly.
		yEuler = Mathf.LerpAngle(yEuler, facingAngle, t*3f);
		transform.eulerAngles = new Vector3(0f, yEuler, 0f);
	}
}
