/*
 * Ice shard projectile that, once released, sheds a fan of smaller split shards before flying on
 * itself, then can carry on through hits until its chain count or charge runs out. Release works
 * out how many splits to make and how much charge each one takes. Update then spawns one split per
 * tick through CreateSplit, shrinking this shard with SetCharge each time, and finally gives the
 * shard its own heading and velocity. In flight, a hit on an enemy, usable or wall plays
 * DeathEffect and then either calls Death or continues with less charge. Death starts a fade that
 * shortens all three trails together until the object is deactivated.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Ice Shard")]
public class IceShard : FireBall
{
	public TrailRenderer trail1;
	public TrailRenderer trail2;
	public TrailRenderer trail3;
	/// <summary>
	/// While this is true on a released shard, Update only shrinks the trails toward fadeTime.
	/// Restart and SplitRelease clear it, and DeathEffect sets it.
	/// </summary>
	protected bool fading = true;
	/// <summary>
	/// Length in seconds that the trail times grow toward while the shard flies.
	/// </summary>
	protected float trailTime = 0f;
	protected float fadeTime;
	/// <summary>
	/// Roll around the flight axis in degrees, advanced at 600 per second by RunEffects; a 0.02 s
	/// frame adds 12 degrees.
	/// </summary>
	protected float turnAngle = 0f;
	/// <summary>
	/// Set from Release until the last split is spawned; while it is set, Update spawns splits
	/// instead of moving the shard.
	/// </summary>
	protected bool releasing = false;
	protected float splitCharge;
	protected float releaseCounter;
	/// <summary>
	/// Offset in degrees from flyingAngle for the next split. Its sign flips on every split and its
	/// size grows with splitsMade.
	/// </summary>
	protected float splitAngle;
	protected int splitsMade;
	protected float fullCharge = 1.0f;
	/// <summary>
	/// Target scale that RunEffects eases toward; SetCharge sets it.
	/// </summary>
	protected float xScale;
	protected float yScale;
	protected float zScale = 1.0f;

	protected override void Setup ()
	{
		this.radius = 0.65f;
		this.speed = 8;
		this.radiusWalls = -0.2f;
		trail1.enabled = true;
		trail2.enabled = false;
		trail3.enabled = false;
	}

	protected override void RunEffects ()
	{
		turnAngle += t * 600;
		if (released)
		{
			transform.eulerAngles = new Vector3 (0, flyingAngle, turnAngle);
		}
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
			effectsController.MakeSparkElectricParticles (x, y, z, 1);

			effectsCounter -= effectsRate;
			effectsController.MakeSmokeEffect (x + Random.value * 0.3f - 0.15f, y + 0.3f, z + Random.value * 0.3f - 0.15f, 0.2f + 0.2f*charge + Random.value * 0.1f, flyingAngle, 0.12f + 0.2f*charge + Random.value * 0.12f, new Color (0.5f, 0.8f, 0.8f, 0.1f), EffectType.Smoke);

		}
		// A Lerp factor of t*4 eases the scale toward the target over several frames, so splits
		// that start at 0.01 grow into size.
		transform.localScale = Vector3.Lerp (transform.localScale, new Vector3(xScale, yScale, zScale), t * 4);
	}

	protected virtual void DeathEffectMinor ()
	{
		map.MakeLightEffect (x, z, 5, new Color (0, 0.4f, 1f));
		effectsController.MakeEnemyAttackEffect (x, y, z, 1.6f, transform.eulerAngles.y, 0.73f, new Color (0.2f, 0.7f, 0.8f, 1), EffectType.SmashColourless);

		{
			// Hit damage follows a flatter curve than flight damage: charge 0.5 gives 0.12 + 0.55
			// = 0.67 times baseDamageM, and the result is capped at 2.
			float damageM = Mathf.Clamp(0.12f + charge * 1.1f, 0, 2);
			damageObject.damageM = baseDamageM * damageM;
			if (damageObject.areaOfEffectM > 1)
			{
				// Area damage only applies when areaOfEffectM exceeds 1, and the radius grows more
				// slowly with it than in DeathEffect.
				map.DamageArea (damageObject, attackObject, x, z, 0.8f + 1.3f * (damageObject.areaOfEffectM - 1) + 0.66f * charge * (damageObject.areaOfEffectM - 1), true, true);
			}
		}
		effectsController.MakeSparkElectricParticles (x, y, z, 4);
		effectsController.MakeIceGibsSmallest(new Vector3 (x, y - 0.2f, z), new Vector3 (1.5f + charge,1.5f + charge, 1.5f + charge), transform.rotation, 0.5f, 0, 0);
		effectsController.MakeSmokeEffect (x, y + 0.3f, z, 0.4f + 0.8f*charge + Random.value * 0.8f, flyingAngle, 0.2f + 0.3f*charge + Random.value * 0.3f, new Color (0.4f, 0.8f, 1f, 0.1f), EffectType.Smoke);
	}

	protected override void DeathEffect ()
	{
		map.MakeLightEffect (x, z, 5, new Color (0, 0.4f, 1f));
		effectsController.MakeEnemyAttackEffect (x, y, z, 1.6f, transform.eulerAngles.y, 0.73f, new Color (0.2f, 0.7f, 0.8f, 1), EffectType.SmashColourless);

		{
			float damageM = Mathf.Clamp(0.12f + charge * 1.1f, 0, 2);
			damageObject.damageM = baseDamageM * damageM;
			if (damageObject.areaOfEffectM > 1)
			{
				// Example: areaOfEffectM 1.5 and charge 0.5 give a radius of 0.8 + 1.0 + 0.2 =
				// 2.0.
				map.DamageArea (damageObject, attackObject, x, z, 0.8f + 2 * (damageObject.areaOfEffectM - 1) + 0.8f  * charge * (damageObject.areaOfEffectM - 1), true, true);
			}
		}
		effectsController.MakeSparkElectricParticles (x, y, z, 4);
		// Hides the shard and marks it as fading. If the shard chains on, Update clears both
		// again.
		fading = true;
		this.renderer.enabled = false;
		// About a 30% chance of the larger gibs.
		if (Random.value > 0.7f)
		{
			effectsController.MakeIceGibsSmall(new Vector3 (x, y - 0.2f, z), new Vector3 (1.5f + charge,1.5f + charge, 1.5f + charge), transform.rotation, 0.5f, 0, 0);
		}
		else
		{
			effectsController.MakeIceGibsSmallest(new Vector3 (x, y - 0.2f, z), new Vector3 (1.5f + charge,1.5f + charge, 1.5f + charge), transform.rotation, 0.5f, 0, 0);
		}
		effectsController.MakeSmokeEffect (x + 0.4f, y + 0.3f, z, 0.4f + 0.8f*charge + Random.value * 0.8f, flyingAngle, 0.2f + 0.3f*charge + Random.value * 0.3f, new Color (0.4f, 0.8f, 1f, 0.1f), EffectType.Smoke);
		effectsController.MakeSmokeEffect (x, y + 0.3f, z + 0.4f, 0.4f + 0.8f*charge + Random.value * 0.8f, flyingAngle, 0.2f + 0.3f*charge + Random.value * 0.3f, new Color (0.5f, 0.8f, 0.8f, 0.1f), EffectType.Smoke);
	}

	public override void Restart (ProjectileInfo projectileInfo, DamageObject damageObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.Restart (projectileInfo, damageObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		// After a restart the trails grow back toward 0.6 s, and the fade length resets to match.
		this.trailTime = 0.6f;
		fadeTime = 0.6f;
		this.fading = false;
		this.renderer.enabled = true;
	}

	protected override void AdjustProjectileInfo ()
	{
		base.AdjustProjectileInfo ();
		if (damageObject.areaOfEffectM > 1)
		{
		
			// Lowers the damage multiplier to 60% when the area of effect is enlarged.
			damageObject.damageM *= 0.6f;
		}
	}

	public override void Release (float angle)
	{
		ReleaseEffects ();
		released = true;
		fullCharge = charge;
		// The whole part of info.splits is always used, and the fractional part becomes the chance
		// of one extra wave; 1.4 gives 1 wave, or 2 with 40% odds.
		int waveAmount = (int)Mathf.Floor (info.splits);
		if (info.splits - waveAmount > Random.value)
		{
			waveAmount += 1;
		}
		// Example: 1 wave at charge 1 gives 2 + 2 + (int)(0.74 * 3.1) = 6 splits. At charge 0 the
		// negative product truncates to 0, giving 4.
		splits = (int)(waveAmount * 2 + 2 + (int)((charge - 0.26f) * (1.6f + (2 + waveAmount) * 0.5f)));
		// Every split receives an equal share, so the shard's own charge reaches about zero after
		// the last one.
		splitCharge = fullCharge / splits;
		releasing = true;
		releaseCounter = 0;
		// Starts at +1 or -1 at random, so the first split goes to -2 or +2 degrees.
		splitAngle = Random.Range (0, 2) * 2 - 1;
		splitsMade = 0;
		
		// Detaches from the caster so the shard's position no longer follows it.
		transform.parent = null;

		SetProjectileAngle (angle);
		transform.eulerAngles = new Vector3(0, flyingAngle, 0);
		speedVector = Math.Point2OnCircle(flyingAngle / 180 * Mathf.PI, speed);
		x = transform.position.x;
		z = transform.position.z;
		xI = speedVector.x;
		zI = speedVector.y;
		
		seekAmountCurrent = 0;
		if (seeking)
		{
			FindTargetUnit ();
		}
		
		StopSoundCharge ();
		
		PlaySoundRelease();
		
		IgnoreWallCollisions ();
	}

	public override void SetAttackObject (AttackObject heroAttackObject)
	{
		base.SetAttackObject (heroAttackObject);
		attackObject.type = ElementType.Ice;
	}

	public override void SetProjectileAngle (float angle)
	{
		flyingAngle = angle;
		
		transform.eulerAngles = new Vector3(0, angle, turnAngle);
	}

	public override void SetCharge (float chargeAmount)
	{
		charge = chargeAmount;
		// A higher charge spawns effects more often: 0.099 s between effects at charge 0 and 0.066
		// s at charge 1.
		effectsRate = 0.033f * (1f + (2 - charge * 1));
		// Charge 0.5 gives a width and height of 1.2 and a length of 1.4125.
		float scale = 0.6f + charge * 1.2f;
		xScale = scale;
		yScale = scale;
		zScale = 1.2f + charge * 0.425f;
		transform.localScale = new Vector3 (xScale, yScale, zScale);

		damageObject.damageM = baseDamageM * Mathf.Clamp(0.15f + charge * 2, 0, 5);
	}

	protected override void Death ()
	{
		// The fade starts one frame longer than the current trail, so Update shortens every trail
		// to zero before deactivating.
		fadeTime = trail1.time + 0.0334f;
		fading = true;
	}

	protected void CreateSplit()
	{
		float thisAngle = flyingAngle + splitAngle;
		// The split is spawned unreleased at this shard's position and parent. It is then charged
		// and released along its own angle, and it shares this shard's attack object.
		Projectile newShot = projectileController.SpawnSplitProjectile (projectileType, info, damageObject, transform.parent, transform.position, thisAngle, false, splitCharge);

		if (newShot != null)
		{
			newShot.SetCharge (splitCharge);
			newShot.SplitRelease (thisAngle);
			newShot.SetAttackObject (attackObject);
		}
	}

	public override void SplitRelease (float angle)
	{
		base.SplitRelease (angle);
		fading = false;
		fadeTime = 1f;
		this.gameObject.SetActiveRecursively(true);
		this.renderer.enabled = true;
		// Starts tiny so that RunEffects grows the split to its charge scale.
		transform.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
		
		enemiesStruck.Clear();
		seekAmountCurrent = 0;
		if (seeking)
		{
			FindTargetUnit ();
		}
	}

	protected override void Update ()
	{
		// Caps each step at 0.05 s so that one long frame cannot move the shard more than 0.05 s
		// of travel.
		t = Mathf.Clamp (Time.deltaTime, 0.0f, 0.05f);

		if (!released)
		{
			x = transform.position.x;
			z = transform.position.z; 
			y = transform.position.y;
			RunEffects ();
		}
		else
		{
			if (releasing)
			{		
				releaseCounter += t;
				// The first released frame crosses 0 at once. Subtracting 0.0967 then spaces later
				// splits about 0.0967 s apart, and a long frame still yields only one split.
				if (releaseCounter > 0)
				{
					releaseCounter -= 0.0967f;
					// The angles alternate sides and widen: a start of +1 gives -2, +3, -4 and so
					// on for successive splits.
					splitAngle = -Mathf.Sign(splitAngle) * (2 + (splitsMade));
					CreateSplit ();
					splitsMade += 1;
					splits -= 1;
					SetCharge (charge - splitCharge);
					if (splits <= 0)
					{
						// The shard itself takes the next angle in the fan and only now gets its
						// flight velocity.
						splitAngle = -Mathf.Sign(splitAngle) * (2 + (splitsMade));
						flyingAngle = flyingAngle + splitAngle;
						speedVector = Math.Point2OnCircle(flyingAngle / 180 * Mathf.PI, speed);
						x = transform.position.x;
						z = transform.position.z;
						xI = speedVector.x;
						zI = speedVector.y;

						releasing = false;
					}
				}
				RunEffects();
			}
			else
			{
				if (!fading)
				{
					if (trail1.time < trailTime)
					{
						trail1.time += t;
						trail2.time += t;
						trail3.time += t;
					}
					xIT = xI * t;
					zIT = zI * t;
					
					// The checks stop at the first hit, so usables and walls are not tested on a
					// frame when an enemy is struck.
					if (map.CheckProjectileCollisionsWithEnemiesIcy (x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM)
						|| map.CheckProjectileCollisionsWithUsables (x, z, xIT, zIT, 0.1f)
						|| CheckCollisionsWithWalls())
					{
						if (projectileSound.hitTerrain != null && Random.value > 0.5f)
						{
							sound.PlaySoundEffect(projectileSound.hitTerrain, 0.4f);
						}
						else
						{
							PlaySoundHit();
						}
						DeathEffect ();
						// A chains value of 1 or more almost always continues, but any charge
						// below 0.14 ends the shard.
						if (chains <= Random.value || charge < 0.14f)
						{
							Death ();
						}
						else
						{
							if (seeking)
							{
								FindTargetUnit ();
							}
							// SetCharge also resets damageM, which replaces the hit multiplier
							// that DeathEffect wrote.
							SetCharge (charge * 1 - 1/((chains + 1)));
							chains -= 1;
							fading = false;
							this.renderer.enabled = true;
						}
					}
					else
					{
						x += xIT;
						z += zIT;
						transform.position = new Vector3(x, 1.2f, z);
						
						RunSeeking();
						RunEffects();
						
						RunSeeking();
						
						CheckVisible();
					}

					RunIgnoreWalls();
				}
				else
				{
					// The trails are clamped down as fadeTime falls, so they shrink smoothly; at
					// zero the object is deactivated.
					fadeTime -= t;
					if (trail1.time > fadeTime)
					{
						trail1.time = fadeTime;
						trail2.time = fadeTime;
						trail3.time = fadeTime;
					}
					if (fadeTime <= 0)
					{
						gameObject.active = false;
					}
				}
			}
		}
	}
}
