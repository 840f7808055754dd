/*
 * Lobbed poison projectile. It is held by the caster until released, or launched at once with a
 * release sound. It flies along its angle with an upward start of 3 and gravity of -14. Reaching y
 * of 0 or below over ground makes it splash; over non-ground it keeps falling and fades out. It
 * can hit the hero unless falling, walls, and the targetUnit only when hitEnemies is set. After a
 * hit it stays alive for fadeTime and then deactivates.
 */
using UnityEngine;
[AddComponentMenu("Projectiles/Spit")]
public class Spit : Projectile
{
	// Vars -------------------------------------------------------
	public Color color;
	// Refs -------------------------------------------------------
	protected TrailRenderer trail;
	public float gravity = -14f;
	protected bool falling = false;
	protected bool fading = false;

    protected float trailTime = 1f;
	protected float fadeTime = 1f;
    public bool mustHitEnemies = false;
	// Processes --------------------------------------------------
	protected override void Setup()
	{
		trail = GetComponent<TrailRenderer>();
		trail.time = trailTime = 0.4f;
		radius = 0.25f;
        // Uses attack object -3 with the Poison element.
        attackObject = new AttackObject(-3, ElementType.Poison);
    }
    public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		if(!releaseImmediately)
		{
			transform.parent = castingObject;
			released = false;
		}
		else
		{
			transform.parent = null;
			// The angle arrives in degrees and is turned into radians here, so 90 becomes π/2.
			speedVector = Math.Point2OnCircle((angle/180f)*Mathf.PI, speed);
			xI = speedVector.x; zI = speedVector.y;
			released = true;
            PlaySoundRelease();
        }
        damageObject = dObject;
		info = projectileInfo;
		x = position.x;	z = position.z; y = position.y;
		effectsController.MakeSlimeParticles(x, y, z, 0.15f, new Vector3(speedVector.x*0.5f, 4f, speedVector.y*0.5f), 2f, 20, color);
		transform.position = new Vector3(x, y, z);
		transform.eulerAngles = new Vector3(90f, angle, 0f);
		gameObject.active = true;
		fading = false;
		// Reset for pooled reuse: the trail regrows from 0, yI starts upward at 3, and hitEnemies
		// and targetUnit are cleared.
		trail.time = 0f;
		yI = 3f;
		falling = false;
		hitEnemies = false;
		targetUnit = null;
	}
	public override void Release(float angle)
	{
		base.Release(angle);
		transform.eulerAngles = new Vector3(90f, angle, 0f);
	}
	protected override void RunEffects()
	{
		effectsCounter += t;
		// Spawns one slime particle every 0.0667 s of clamped time. Subtracting the interval keeps
		// the remainder.
		if(effectsCounter > 0.0667f)
		{
			effectsCounter -= 0.0667f;
		    effectsController.MakeSlimeParticles(x, y, z, 0.15f, Vector3.up*0.2f, 0.3f, 1, color);
		}
	}
	protected override void DeathEffect()
	{
		// DeathEffect sets the fade length for Update: trail length plus about one 30 fps frame.
		fadeTime = trail.time+0.0334f;
        // The splash height is clamped to at least 0.3, so a spit that hits below ground still
        // splashes above it.
        effectsController.MakeSplash(x, Mathf.Clamp(y, 0.3f, 1000f), z, 0.6f, 0f, 0.55f, color, EffectType.Splash);
		effectsController.MakeSlimeParticles(x, y, z, 0.15f, Vector3.up*6.5f, 2f, 20, color);
	}
    protected override bool CheckCollisionsWithEnemies()
    {
        if (map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject, damageObject.damageM))
        {
            PlaySoundHitTerrain();
            return true;
        }
        return false;
    }
    protected override bool CheckCollisionsWithWalls()
	{
		if(map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls))
		{
			PlaySoundHitTerrain();
			return true;
		}
		return false;
    }
    protected virtual bool CheckCollisionsWithHero()
    {
        if (map.CheckProjectileCollisionsWithHero(x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject))
		{
			PlaySoundHit();
			return true;
		}
		return false;
	}

	// Events -----------------------------------------------------
	protected override void Update()
	{
		// Frame time is capped at 0.05 s.
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.05f);
		if(released)
		{
			if(!fading)
			{
				// trail transparency
				if(!falling && trail.time < trailTime)
					trail.time += t;
					
				// fall down
				if(y <= 0 && !falling)
				{	
					if(map.IsTileGround(x, z))
					{
						PlaySoundHitTerrain();
						DeathEffect();
						fading = true;
					}
					else falling = true;
				}
				else
				{
					// yI 3 becomes 2.3 after one 0.05 s frame; the spit peaks about 0.21 s after
					// launch.
					yI += gravity*t;
					y += yI*t;
				}
				
				xIT = xI*t;
				zIT = zI*t;
                // A falling spit skips the hero test but can still hit walls. The target unit is
                // tested only while hitEnemies is set.
                if ((!falling && CheckCollisionsWithHero()) || CheckCollisionsWithWalls() || (hitEnemies && CheckProjectileCollisionsWithUnit(targetUnit)))
                {
					DeathEffect();
					fading = true;
                    // Position advances on the hit frame but the transform is not moved, so the
                    // splash stays where DeathEffect placed it.
                    x += xIT;
                    z += zIT;
                }
				else
				{
					x += xIT;
					z += zIT;
					transform.position = new Vector3(x, y, z);
					RunEffects();
				}
				
				if(falling)
				{
					// While falling, fadeTime counts down, and the trail is capped to it, so the
					// trail shrinks as the spit vanishes.
					fadeTime -= t;
					if(fadeTime <= 0)
						gameObject.active = false;
					if(trail.time > fadeTime)
						trail.time = fadeTime;
				}
			}
			else
			{
				fadeTime -= t;
				if(fadeTime <= 0)
					gameObject.active = false;
			}
		}
	}
}
