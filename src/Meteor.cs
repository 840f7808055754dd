/*
 * Meteor projectile. While held, it follows its transform and keeps emitting effects. Once
 * released, it flies at speed 9 at a fixed height, spinning and leaving a flame trail. On its
 * first wall or enemy contact it does area damage, plays its explosion effects and deactivates at
 * once. SetCharge is overridden to do nothing.
 */
using UnityEngine;
[AddComponentMenu("Projectiles/Meteor")]
public class Meteor : Projectile
{
	// Processes --------------------------------------------------
	protected override void Setup()
	{
		radius = 0.65f;
		speed = 9f;
    }
    public override void Restart(ProjectileInfo projectileInfo, DamageObject damageObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		enemiesStruck.Clear();
		if(!releaseImmediately)
		{
			transform.parent = castingObject;
			released = false;
		}
		else
		{
			transform.parent = null;
			speedVector = Math.Point2OnCircle(angle, speed);
			xI = speedVector.x; zI = speedVector.y;
			released = true;
		}
		info = projectileInfo;
		// The meteor starts at height 0.8 but is drawn at 1.2 while flying.
		x = position.x;	z = position.z; y = 0.8f;
		transform.position = new UnityEngine.Vector3(x, y, z);
		transform.eulerAngles = new Vector3(90f, angle, 0f);
		gameObject.active = true;
	}
	public override void Release(float angle)
	{
		base.Release(angle);
		// flyingAngle sets the direction of the trail and explosion effects.
		flyingAngle = angle;
    }
    public override void SetCharge(float c)
    {}
    protected override void RunEffects()
	{
		// Spin rates are in degrees per second, scaled by the clamped frame time.
		transform.eulerAngles += new UnityEngine.Vector3(2500f, 700f, 213f)*t;
		effectsCounter += t;
        if (effectsCounter >= effectsRate)
        {
            effectsController.SpawnFireParticle(transform.position, 1);

            // Subtracting the rate keeps leftover time: with a rate of 0.1 and a counter of 0.13,
            // 0.03 carries over. At most one burst spawns per frame.
            effectsCounter -= effectsRate;
            // flame
            effectsController.MakeExplosionEffect(x + Random.value*0.2f - 0.1f, y, z + Random.value*0.2f - 0.1f, 0.5f, flyingAngle, 0.66f, Color.white, EffectType.ExplosionTrail);
        }
	}
    protected override void DeathEffect()
	{
		// light effect
        map.MakeLightEffect(x, z, 5f, new Color(1f, 0.4f, 0f));
		// enemy attack effect
        effectsController.MakeEnemyAttackEffect(x, y, z, 1.6f, flyingAngle, 0.73f, new Color(1f, 0.7f, 0.2f), EffectType.Smash);
		// effect
        map.DamageArea(damageObject, attackObject, x, z, 3f * damageObject.areaOfEffectM, true, true);
		// sparks around
        effectsController.MakeSparkTwirls(x, z, 23);
		// explosion
        effectsController.MakeExplosionEffect(x, y, z, 1.1f, flyingAngle, 1.66f, Color.white, EffectType.Explosion);
	}

    // Events -----------------------------------------------------
    protected override void Update()
	{
        // Frame time is capped at 0.066 s.
        t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		if(!released)
		{
			x = transform.position.x; z = transform.position.z; y = transform.position.y;
			RunEffects();
		}
		else
		{
			xIT = xI*t;
			zIT = zI*t;
			// The wall test uses a radius of -0.2 instead of radiusWalls. A wall hit
			// short-circuits, so the enemy test is skipped that frame.
			if(map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, -0.2f) ||
                map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject, charge))
			{
				DeathEffect();
				gameObject.active = false;
			}
			else
			{
				x += xIT; z += zIT;
				transform.position = new Vector3(x, 1.2f, z);
				RunEffects();
			}
		}
	}
}
