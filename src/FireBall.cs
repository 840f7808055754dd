/*
 * A fire projectile that is either held by its caster while charging or launched at once. It
 * bursts with splash damage on impact and may bounce while chains remain. Restart and SplitRestart
 * copy the damage object's multiplier into baseDamageM, so later SetCharge calls scale from it
 * rather than compounding. Each launch path calls IgnoreWallCollisions, opening a 0.2 second
 * window that RunIgnoreWalls closes from Update.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Fire Ball")]
public class FireBall : Projectile
{
	/// <summary>
	/// Countdown for the post-launch window in which walls only bend the velocity instead of ending
	/// the flight.
	/// </summary>
	protected float ignoreWallsTime;
	protected bool ignoreWalls;
	
	protected float scale = 0.3f;
	protected float baseDamageM = 1;
	
	protected override void Setup()
	{	
		projectileController = SingletonLoader.GetProjectileController();
		radius = 0.75f;
		speed = 8;
		radiusWalls = -0.2f;
		
		splitDeviation = 22;
	}

	protected virtual void IgnoreWallCollisions()
	{
	    ignoreWalls = true;
	    ignoreWallsTime = 0.2f;
	    map.ConstrainPointToWalls(ref x, ref z, xI, zI, 0.2f);
	}

	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
	    gameObject.SetActiveRecursively(true);
	    damageObject = dObject;
	    enemiesStruck.Clear();

	    baseDamageM = dObject.damageM;

		x = position.x;
		z = position.z;

	    // An unreleased projectile is parented to the caster and sits at zero charge until
	    // Release. An immediate release converts the angle from degrees to radians for the
	    // velocity and applies the requested charge.
	    if (!releaseImmediately)
	    {
			transform.parent = castingObject;
			released = false;
            SetCharge(0);
            
            PlaySoundCharge();
	    }
	    else
	    {
	        speedVector = Math.Point2OnCircle(angle * Mathf.PI / 180, speed);
			xI = speedVector.x;
			zI = speedVector.y;
			
			released = true;

            if (seeking)
            {
			    FindTargetUnit();
			}

            PlaySoundRelease();

            SetCharge(chargeAmount);
			
			IgnoreWallCollisions();
	    }

        info = projectileInfo;
        chains = info.chains;
        
        y = 1.2f;
        transform.position = new Vector3(x, y, z);
	    gameObject.active = true;
        SetProjectileAngle(angle);
	    
	    AdjustProjectileInfo();
	}

	public override void SetAttackObject(AttackObject heroAttackObject)
	{
	    base.SetAttackObject(heroAttackObject);
	    attackObject.type = ElementType.Fire;
	}

	/// <summary>
	/// Always leaves the projectile parented and unreleased at height 0.8 without touching charge;
	/// in MagicMissile the spawner follows with SetCharge and SplitRelease.
	/// </summary>
	public override void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
	    gameObject.SetActiveRecursively(true);
	    damageObject = dObject;
	    enemiesStruck.Clear();
	    baseDamageM = dObject.damageM;

	    transform.parent = castingObject;
	    released = false;

        info = projectileInfo;
        
		x = position.x;
		z = position.z;
		
        chains = info.chains;
        
        y = 0.8f;
        transform.position = new Vector3(x, y, z);
	    gameObject.active = true;
	    
	    AdjustProjectileInfo();
	}
	
	public override void SplitRelease(float angle)
	{	
		base.SplitRelease(angle);
		IgnoreWallCollisions();
	}
	
	public override void SetProjectileAngle(float angle)
	{
		transform.eulerAngles = new Vector3(90, angle, 0);
		flyingAngle = angle;
	}
	
	public override void Release(float angle)
	{
		base.Release(angle);
		IgnoreWallCollisions();
	}
	
	public override void SetCharge(float chargeAmount)
	{
	    charge = chargeAmount;
        	
        // Charge 1 gives 0.2 + 1.88 = 2.08 times the base; charge 2 would give 3.96 and is clamped
        // to 3.9.
        damageObject.damageM = baseDamageM * Mathf.Clamp(0.2f + charge * 1.88f, 0, 3.9f);
        effectsRate = 0.0334f;
        
        transform.localScale = Vector3.one * (3.4f + chargeAmount * 1.8f);
	}


	protected override void RunEffects()
	{
		// Subtracting the rate rather than zeroing keeps the leftover time, so the average spawn
		// rate holds even when frames are uneven.
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
		    effectsController.SpawnFireParticle(transform.position, 1);
		    effectsCounter -= effectsRate;
		    effectsController.MakeFireEffect(x + Random.value * 0.2f - 0.1f, y, z + Random.value * 0.2f - 0.1f, 0.25f + charge * 0.05f, transform.eulerAngles.y, 0.28f + charge * 0.35f, Color.white, EffectType.Fire);
		}
		
		transform.eulerAngles += Vector3.one * 200 * t;
	}

	protected override void DeathEffect()
	{
    	map.MakeLightEffect(x, z, 5, new Color(1, 0.4f, 0));

		effectsController.MakeEnemyAttackEffect(x, y, z, 1.6f, transform.eulerAngles.y, 0.73f, new Color(1.0f, 0.7f, 0.2f), EffectType.Smash);
		
		if (charge > 0.4f)
		{
		    map.Shake(charge * 4, charge * 9);
		}
        // The multiplier is recomputed with a steeper curve before the splash, so charge 1 gives
        // 2.2 times the base. For charge 1 and an area multiplier of 1, the splash radius is 2 +
        // 1.4 = 3.4.
        damageObject.damageM = baseDamageM * Mathf.Clamp(0.2f + charge * 2, 0, 5);
		map.DamageAreaSplash(damageObject, attackObject, x, z, 2 + 1.4f * charge * damageObject.areaOfEffectM, radius * damageObject.areaOfEffectM + 0.1f, true, true);
		
    	effectsController.MakeFireEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, transform.eulerAngles.y, 0.7f + charge * 0.8f, Color.white, EffectType.Fire);
		effectsController.MakeSparkFireParticles(x, z, 23);
    	effectsController.MakeFireEffect(x + Random.value * 0.7f - 0.35f, y, z + Random.value * 0.7f - 0.35f, 1.1f, transform.eulerAngles.y, 0.4f + charge * 0.6f, Color.white, EffectType.Fire);
    }

    protected virtual void RunIgnoreWalls()
    {
        if (ignoreWallsTime > 0)
        {
            ignoreWallsTime -= t;
            if (ignoreWallsTime <= 0)
            {
                ignoreWalls = false;
            }
        }
    }

	protected override bool CheckCollisionsWithWalls()
	{
        if (ignoreWalls)
        {
            map.ConstrainVelocityToAir(ref xIT, ref zIT, x, z, 0.2f, ref hitEnemies);
            return false;
        }
        else
		if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls))
		{	
		    // Zeroing chains makes Update's chain test pass, so a wall hit always ends the
		    // fireball rather than bouncing it.
		    Scoring.RegisterMiss();
		    chains = 0;
			return true;
		}

		return false;
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{
	    if (map.CheckProjectileCollisionsWithEnemiesSplash(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM))
	    {
	    	return true;
	    }
	    return false;
	}	
	
    protected override void Update()
    {
	    // Capping the step at 0.066 seconds keeps a slow frame from carrying the fireball far past
	    // a wall or enemy in one move.
	    t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);

        if (!released)
        {
            y = transform.position.y;

			x = transform.position.x;
			z = transform.position.z;

			RunEffects();
	    }
	    else
        {
        
			xIT = xI * t;
			zIT = zI * t;
				
            if (CheckCollisionsWithEnemies()
            	|| map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f)
			    || CheckCollisionsWithWalls())
			{
			    // Random.value is in 0..1, so chains of 0 always end the flight, chains above 1
			    // always bounce, and values in between act as the chance of bouncing.
			    if (chains <= Random.value)
			    {
			        DeathEffect();
    			    if (projectileSound.hitTerrain != null && Random.value > 0.5f)
				    {
					    sound.PlaySoundEffect(projectileSound.hitTerrain, 0.4f);
				    }
				    else
				    {
				        PlaySoundHit();
				    }
			        
			        Death();
			    }
			    else
			    {
			        DeathEffect();
			    	// The charge loss is 1 / (chains + 1.3). Charge 1 with chains 1 drops to about
			    	// 0.57. Charge 0.3 would fall to about -0.13, which SetCharge clamps to a zero
			    	// damage multiplier.
			    	SetCharge(charge * 1 - (1 / (chains + 1.3f)));
			    	chains -= 1;
			    	
                    RunMovement();
			    }
			}
			else
			{
                RunMovement();		
		        RunEffects();
			    RunSeeking();			

		        CheckVisible();
			}
			
		    RunIgnoreWalls();

        }
	}
}
