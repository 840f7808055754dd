/*
 * Drives an arrow projectile from being held at the caster, through flight and hits, to a fading
 * end. Restart either parents the arrow to the caster at a fixed held pose or launches it at once,
 * and Release later sends a held arrow off. While the arrow flies and is not fading, each Update
 * runs the enemy, wall and usable-object checks in that order, then ends the arrow, chains it on
 * with weaker damage, or moves it. Death only starts a fade that lasts as long as the trail, after
 * which the object is deactivated.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Arrow")]
public class Arrow : Projectile
{
	protected TrailRenderer trail = null;
	protected MeshRenderer meshRenderer = null;
	protected bool fading = false;
	/// <summary>
	/// Full trail length in seconds, set to 0.4 in Setup; Update grows the trail's time back toward
	/// it after each restart sets it to zero.
	/// </summary>
	protected float trailTime = 1;
	/// <summary>
	/// Seconds left before deactivation once fading; Death seeds it and Update counts it down.
	/// </summary>
	protected float fadeTime = 1;
	
	public Color sparkColor = Color.white;
	
	/// <summary>
	/// Shared by every arrow: once any arrow has played a hit or terrain sound it stays true, and
	/// nothing in this class clears it.
	/// </summary>
	public static bool playedSound = false;
	
	/// <summary>
	/// Caches the mesh and trail renderers that Restart and Update use; both must be on this
	/// object, or the later calls fail on null.
	/// </summary>
	protected override void Setup()
	{
		meshRenderer = this.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		trail = this.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
		trail.time = trailTime = 0.4f;
		radius = 0.25f;
	}
	
	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		// Reads the new damage object before storing it; a damage-over-time payload
		// is split in two.
		if ( dObject.damageDOT > 0 )
		{
			damageObject = dObject;
			damageObject.SplitDamage(2);
		}
		else
		{
			damageObject = dObject;
		}
		// Clearing earlier victims lets a reused arrow strike enemies it hit in a previous flight;
		// zeroing the hit point gives Update's chain test a clean start.
		enemiesStruck.Clear();
		xHit = zHit = 0;
		
		if(!releaseImmediately)
		{
			// Held case: the arrow rides on the caster at a fixed local pose and stays unreleased
			// until Release is called.
			transform.parent = castingObject;
			released = false;
			transform.localEulerAngles = new Vector3(-12, 55, 0);
			transform.localPosition = new Vector3(1.84979f, 0.0577f, 1.295234f);
		}
		else
		{
			transform.parent = null;
			// Launch case: angle arrives in radians, and a velocity of length speed is split into
			// per-second x and z rates.
			speedVector = Math.Point2OnCircle(angle, speed);
			xI = speedVector.x; zI = speedVector.y;
			released = true;
			// Passes the chargeAmount argument.
			SetCharge(chargeAmount);
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180f, 0);
			// Converted to degrees for the transform and heading, e.g. π/2 becomes 90.
			angle = flyingAngle = angle/Mathf.PI*180f;
			transform.position = new Vector3(position.x, position.y, position.z);
		}
		
		info = projectileInfo;
		chains = info.chains;
		x = position.x; z = position.z; y = position.y;
		
		gameObject.active = true;
		fading = false;
		
		// Starting the trail at zero keeps it from streaking back to the arrow's previous
		// position; Update lengthens it by frame time up to trailTime.
		trail.time = 0;
		
		meshRenderer.enabled = true;
		
		// Takes angle as it stands here: degrees after the launch branch, the raw argument after
		// the held branch.
		flyingAngle = angle;
		AdjustProjectileInfo();
		
		// Bouncing arrows get six seconds of life, which CheckCollisionsWithWalls drains by frame
		// time and by one per bounce.
		if ( bouncing ) { life = 6; }
	}
	
	public override void Release(float angle)
	{
		base.Release(angle);
		// After the base class releases the arrow, its yaw is set from flyingAngle so the mesh
		// points along the flight.
		transform.eulerAngles = new Vector3(0, flyingAngle, 0);
	}
	
	public override void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		// Here the base class does the setup; this override only shows the arrow again, resets its
		// trail and fading state and records the heading.
		base.SplitRestart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		
		gameObject.active = true;
		fading = false;
		
		trail.time = 0;
		
		meshRenderer.enabled = true;
		
		flyingAngle = angle;
		AdjustProjectileInfo();
	}
	
	public override void SplitRelease(float angle)
	{
		base.SplitRelease(angle);
		transform.eulerAngles = new Vector3(0, flyingAngle, 0);
	}
	
	protected override void RunEffects()
	{
	}
	
	protected override void DeathEffect()
	{
		// Damage-over-time arrows burst on death and deal area damage with radius 1.3 + 1.7 ×
		// areaOfEffectM, e.g. 3.0 when the multiplier is 1; other arrows only spark.
		if ( damageObject.damageDOT > 0 )
		{
			effectsController.MakeSparkRing(x, y, z, Color.grey, sparkColor, 0.18f, 0.45f);
			map.DamageArea(damageObject, attackObject, x, z, 1.3f + 1.7f*damageObject.areaOfEffectM, false, true);
			effectsController.MakeExplosionEffect(x, y, z, 0.7f, flyingAngle, 0.75f + 0.25f * Random.value, Color.white, EffectType.Explosion);
			effectsController.MakeGroundDamage(x, z, Random.value*360, 1.5f, new Color(1f, 0.3f, 0f, 0.5f));
			effectsController.MakeSparkRing(x, 0, z, new Color(1f, 0.5f, 0f, 0.5f), new Color(1f, 0f, 0f, 0.5f), 0.33f, 1);
			// Random.Range(0, 2) gives 0 or 1, so the spin factor is −1 or 1 and the smoke turns
			// at 400 in a random direction.
			effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.6f, 0.4f, 0.1f, 0.6f), new Color(0.2f, 0f, 0f, 0), 1.7f, 1.5f, 0.5f, 400f * (Random.Range(0, 2)*2-1));
		}
		else
		{
			effectsController.MakeSparkBlast(x, y, z, 0, Vector3.up * 2, 2, 4, new Color(1f, 0.7f, 0f, 1f));
			effectsController.MakeSparkRingBroken(x, y, z, Color.grey, sparkColor, 0.18f, 0.25f);
		}
		
		// Hides the mesh while the trail keeps fading after Death.
		meshRenderer.enabled = false;
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{
		// The map check updates xHit, zHit and the struck-enemy list by reference; Update reads
		// the hit point to decide whether to chain.
		if ( map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, 1f) )
		{
			hero.AddEnergy(energyBonus);
			
			PlaySoundHit();
			
			return true;
		}
		return false;
	}
	
	protected override void PlaySoundHit()
	{
		// While the shared flag stays set, no further hit sound plays from any arrow.
		if (!playedSound)
		{
			base.PlaySoundHit();
			playedSound = true;
		}
	}
	
	protected override void PlaySoundHitTerrain()
	{
		if (!playedSound)
		{
			base.PlaySoundHitTerrain();
			playedSound = true;
		}
	}
	
	protected override bool CheckCollisionsWithWalls()
	{
		// Non-bouncing arrows stop at the first wall and count as a miss for scoring.
		if ( !bouncing )
		{
			if ( map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls) )
			{
				Scoring.RegisterMiss();
				
				PlaySoundHitTerrain();
				return true;
			}
		}
		else
		{
			// Bouncing arrows never report a wall hit; they reflect their velocity and keep flying
			// until their life runs out.
			if ( map.BounceOffOfTheWalls(ref xIT, ref xI, ref zIT, ref zI, x, z, 0.05f) )
			{
				PlaySoundHitTerrain();
				
				effectsController.MakeSparkRingBroken(x, y, z, Color.grey, sparkColor, 0.18f, 0.25f);
				
				// The heading is rebuilt from the reflected velocity, and the velocity is rescaled
				// to exactly speed so bounces cannot change the arrow's pace.
				flyingAngle = (Math.GetAngle(-xI, zI)*180f/Mathf.PI) - 90;
				Vector2 speedVector = Math.Point2OnCircle(flyingAngle*Mathf.PI/180f, speed);
				xI = speedVector.x; zI = speedVector.y;
				// Each bounce costs one second of life, clears the struck list so the same enemies
				// can be hit again, and adds 0.2 to the damage multiplier; three bounces add 0.6.
				life --;
				transform.eulerAngles = new Vector3(0, flyingAngle, 0);
				enemiesStruck.Clear();
				damageObject.damageM += 0.2f;
			}
			// Life also drains by frame time, so an arrow with 6 seconds and two bounces expires
			// after about 4 seconds of flight; dying here skips DeathEffect.
			life -= t;
			if ( life <= 0 ) 
			{
				meshRenderer.enabled = false;
				Death(); 
			}
		}
		return false;
	}
	
	protected virtual bool CheckCollisionsWithUsableObjects()
	{
		// Tests the path covered this frame, xIT and zIT, against usable objects with a 0.1
		// radius.
		if ( map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f) )
		{
			hero.AddEnergy(0f);
			PlaySoundHitTerrain();
			return true;
		}
		return false;
	}
	
	protected override void Death()
	{		
		// The object is not disabled at once: it lives for the trail's current time plus 0.0334 s
		// so the trail can fade out.
		fadeTime = trail.time + 0.0334f;
		fading = true;
	}
	
	protected override void Update()
	{
		// Frame time is capped at 0.05 s so one long frame cannot carry the arrow far past what
		// the collision checks see.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.05f);
		
		if ( !released )
		{
			// A held arrow only runs effects and neither moves nor collides until it is released.
			RunEffects();
		}
		else 
		{
			if ( !fading )
			{
				if ( trail.time < trailTime )
				{
					trail.time += t;
				}
					
				// Per-frame displacement, used by the wall and usable checks.
				xIT = xI*t;
				zIT = zI*t;
				
				// The checks short-circuit: walls are tested only when no enemy was hit, and
				// usables only when neither was.
				if ( CheckCollisionsWithEnemies() || CheckCollisionsWithWalls() || CheckCollisionsWithUsableObjects() )
				{
					// The arrow ends when chains fails to beat a Random.value roll or no hit point
					// was recorded; otherwise it chains on.
					if ( chains <= Random.value || (xHit == 0 && zHit == 0) )
					{
						DeathEffect();
						Death();
					}
					else
					{
						xHit = zHit = 0;
						// Chaining passes a factor of 1 − 1/(chains + 1): chains 2 gives 2/3 and
						// drops to 1, then 1/2 and 0, after which the roll at 0 always ends the
						// arrow.
						damageObject = new DamageObject(damageObject, 1f - 1f/(chains + 1f));
						chains--;
						RunMovement();
					}
				}
				else
				{
					RunMovement();
					RunEffects();
					RunSeeking();
					
					// Seeking can turn flyingAngle, so the mesh yaw is refreshed to match.
					if ( seeking ) { transform.eulerAngles = new Vector3(0, flyingAngle, 0); }
					CheckVisible();
				}
			
			}
			else
			{
				// Counts down the time Death set; deactivating the object ends the fade.
				fadeTime -= t;
				if ( fadeTime <= 0 ) { gameObject.active = false; }
			}
		}
	}
}
