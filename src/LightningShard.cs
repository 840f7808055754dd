/*
 * Lightning arrow projectile. It is either held on the caster at a fixed local pose until
 * released, or launched at once. While flying, each frame grows its trail, moves it, and tests
 * enemies, then walls, then usable objects. A hit may chain the shard onward with reduced damage;
 * otherwise it plays its death effect, hides its mesh and waits for the trail to drain before
 * deactivating. Restart and SplitRestart both reset fading, trail length and mesh visibility so a
 * pooled shard can be reused.
 */
using UnityEngine;
[AddComponentMenu("Projectiles/Lightning Arrow")]
public class LightningShard : Projectile
{
    protected TrailRenderer trail;
    protected MeshRenderer meshRenderer;
	protected bool fading = false;
	protected float trailTime = 1f;
	protected float fadeTime = 1f;

	// Processes --------------------------------------------------
	protected override void Setup()
	{
        meshRenderer = GetComponent<MeshRenderer>();
		trail = GetComponent<TrailRenderer>();
		// trailTime (0.4) is the full trail length. Restart sets trail.time to 0, and Update grows
		// it back to this value.
		trail.time = trailTime = 0.4f;
		radius = 0.25f;
    }
    public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
        // damage
        damageObject = dObject;
		// prepare hit targets
		enemiesStruck.Clear();
        // xHit and zHit are filled in by the enemy collision test and decide in Update whether the
        // shard may chain, so they must start at zero.
        xHit = zHit = 0f;
		// projectile state
        if(!releaseImmediately)
		{
			transform.parent = castingObject;
			released = false;
			// While held, the shard keeps this fixed pose relative to the casting transform.
			transform.localEulerAngles = new Vector3(-12f, 55f, 0f);
            transform.localPosition = new Vector3(1.84979f, 0.0577f, 1.295234f);
		}
		else
		{
			transform.parent = null;
            speedVector = Math.Point2OnCircle(angle, speed);
			xI = speedVector.x;
            zI = speedVector.y;
			released = true;
			SetCharge(chargeAmount);
			transform.eulerAngles = new Vector3(90f, angle, 0f);
			transform.position = new Vector3(position.x, position.y, position.z);
		}
		info = projectileInfo;
        chains = info.chains;
		x = position.x;
		z = position.z;
		y = position.y;
		gameObject.active = true;
		fading = false;
		trail.time = 0f;
		meshRenderer.enabled = true;
		flyingAngle = angle;
        // Runs last, after info and chains have been assigned for this shot.
        AdjustProjectileInfo();
	}
	public override void Release(float angle)
	{
		base.Release(angle);
		// Once released, the shard is turned flat with yaw flyingAngle, unlike the 90 degree pitch
		// set by an immediate release.
		transform.eulerAngles = new Vector3(0f, flyingAngle, 0f);
	}
	public override void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.SplitRestart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		gameObject.active = true;
		fading = false;
		trail.time = 0f;
		meshRenderer.enabled = true;
		flyingAngle = angle;
        AdjustProjectileInfo();
	}
	public override void SplitRelease(float angle)
	{
		base.SplitRelease(angle);
        transform.eulerAngles = new Vector3(0f, flyingAngle, 0f);
	}
	protected override void RunEffects()
	{}
    protected override void DeathEffect()
	{
        effectsController.MakeSparkElectricParticles(transform.position.x, transform.position.y, transform.position.z, 10);
        effectsController.MakeSpark(x, z, 0.6f, flyingAngle, 0.45f, Color.white, EffectType.Spark);
		// Only the mesh is hidden; the trail stays visible while Death's fade countdown runs.
		meshRenderer.enabled = false;
	}
    protected override bool CheckCollisionsWithEnemies()
	{
        // enemiesStruck is passed by ref and only cleared in Restart, so the list carries over
        // across chain bounces. A hit also grants energyBonus to the hero.
        if(map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM))
		{
            // bonus energy
            hero.AddEnergy(energyBonus);
			
			PlaySoundHit();
			return true;
		}
		return false;
	}
    protected override bool CheckCollisionsWithWalls()
    {
        if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls))
		{
			// A wall hit counts as a miss in Scoring.
			Scoring.RegisterMiss();
			
			PlaySoundHitTerrain();
			return true;
		}
		 return false;
    }
    protected virtual bool CheckCollisionsWithUsableObjects()
    {
        if (map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f))
        {
            hero.AddEnergy(0f);

            PlaySoundHitTerrain();
            return true;
        }
        return false;
    }
    protected override void Death()
	{
		// The shard stays alive for its current trail length plus about one 30 fps frame, so a 0.4
		// s trail gives 0.4334 s before deactivation.
		fadeTime = trail.time + 0.0334f;
		fading = true;
	
	}
	protected override void Update()
	{
        // Frame time is capped at 0.05 s, so one long frame cannot move the shard past a thin
        // wall.
        t = Mathf.Clamp(Time.deltaTime, 0f, 0.05f);
		if(released)
		{
			if(!fading)
			{
				// trail transparency
				if(trail.time < trailTime)
					trail.time += t;
				
				// This frame's displacement is computed before the tests, because the wall test
				// may shorten xIT and zIT by ref.
				xIT = xI*t;
				zIT = zI*t;
				// The tests short-circuit: an enemy hit skips the wall and usable tests for this
				// frame.
				if (CheckCollisionsWithEnemies() || CheckCollisionsWithWalls() || CheckCollisionsWithUsableObjects())
				{
                    // chains works as a count and, below 1, as a probability: 1 or more always
                    // chains, 0.5 chains half the time. A chain also needs a recorded hit
                    // position, so hits that leave xHit and zHit at zero end the shard.
                    if (chains > Random.value && (xHit != 0f || zHit != 0f))
					{
                        xHit = zHit = 0f;
                        // Damage is built with the factor 1 - 1/(chains + 1): 2 chains give 2/3,
                        // and 1 chain gives 1/2. chains then drops, so each later bounce gets a
                        // smaller factor.
                        damageObject = new DamageObject(damageObject, 1f - 1f / (chains + 1f));
                        chains--;
                        RunMovement();
                    }
                    else
					{
                        DeathEffect();
                        Death();
                    }
                }
				else
				{
					RunMovement();
					RunEffects();
                    RunSeeking();
                    // Seeking may change flyingAngle, so the yaw is refreshed to match.
                    if(seeking) transform.eulerAngles = new Vector3(0f, flyingAngle, 0f);
                    CheckVisible();
                }
			}
            else
            {
                // Counts down the fade length set by Death, then deactivates the object.
                fadeTime -= t;
                if (fadeTime <= 0f)
                    gameObject.active = false;
            }
		}
	
	}
}
