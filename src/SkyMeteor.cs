/*
 * Meteor dropped from the sky with a small random horizontal drift and gravity. Restart pushes the
 * fall point onto ground and discards the meteor if it lands on a wall tile. Update does nothing
 * while the scene is paused. Otherwise it moves the meteor until it hits a wall or usable, or
 * reaches y of 0 or below, where it explodes over ground or keeps falling through a gap to -5.
 * Death below height 5 hides the renderer and stops the emitters, then waits fadingTime before
 * deactivating; higher up it deactivates at once.
 */
using UnityEngine;

public class SkyMeteor : Projectile {
	
	// Vars -------------------------------------------------------
	protected bool fallingPastGround = false;
    protected bool fading = false;
    protected float fadingTime = 2f;
    public ParticleEmitter[] emitters;

    protected override void RunMovement()
    {
        x += xIT;
        z += zIT;
        // Gravity is 6 units/s²: starting from yI -3, after 1 s yI is -9.
        yI -= t*6f;
        // Velocity is updated before position, so each step moves by the new velocity.
        y += yI * t;
        transform.Rotate(240f * t, 0f * t, 88f * t);
        transform.position = new Vector3(x, y, z);
    }

    public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
    {
        base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
        fallingPastGround = false;

        // if fall position is on wall, eradicate
        map.ConstrainPointToGround(ref x, ref z, 2f);
        if (map.IsTileWall((int)x, (int)z))
        {
            // An early return leaves the rest of Restart undone, so this shot is not reset.
            gameObject.SetActiveRecursively(false);
            return;
        }

        // death
        fadingTime = 2.5f;
        fading = false;
        if(emitters != null)
        {
            for(int i = 0; i < emitters.Length; i++)
            {
                emitters[i].emit = true;
                emitters[i].gameObject.active = true;
            }
        }

        // position
        y = position.y;
        // Drift is up to ±0.5 units/s on each axis.
        xI = Random.value*1f - 0.5f; zI = Random.value*1f - 0.5f;
        transform.position = new Vector3(x, y, z);
        renderer.enabled = true;

        yI = -3f;

    }
    protected override void Death()
    {
        // Below height 5 the meteor fades: emitters stop spawning, the renderer hides and Update
        // counts down fadingTime.
        if (y < 5f)
        {
            fading = true;
            if (emitters != null)
            {
                for (int i = 0; i < emitters.Length; i++)
                {
                    emitters[i].emit = false;
                }
            }
            renderer.enabled = false;
        }
        else gameObject.SetActiveRecursively(false);
    }
    protected override void DeathEffect()
    {
        if (y < 5f)
        {
            map.DamageArea(damageObject, attackObject, x, z, 3f, false, true);
            // The hero attack is 30% of damage, truncated to int, so 25 becomes 7.
            map.EnemyAttack((int)(damageObject.damage * 0.3f), attackObject, 0f, x, z, 3f, 4f, EffectType.Smash, hero);
            map.Shake(4f, 12f);
            effectsController.MakeExplosionEffect(x, y, z, 0.7f, flyingAngle, 0.75f + 0.25f * Random.value, Color.white, EffectType.Explosion);
            effectsController.MakeSpiralFireBlast(x, 0.7f, z, new Color(0.6f, 0.4f, 0.1f, 0.6f), new Color(0.5f, 0f, 0f, 0f), 1.4f, 4f, 1.2f, -400f);
            effectsController.MakeSpiralFireBlast(x, 0.5f, z, new Color(0.6f, 0.4f, 0.1f, 0.6f), new Color(0.5f, 0f, 0f, 0f), 1.65f, 3f, 0.8f, 600f);
            // The spin direction is randomly +400 or -400.
            effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.6f, 0.4f, 0.1f, 0.6f), new Color(0.2f, 0f, 0f, 0f), 2.6f, 2f, 1.6f, 400 * (Random.Range(0, 2) * 2 - 1));
            effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5f, 10f, 24, new Color(1f, 0.5f, 0f, 1f));
            sound.PlaySoundEffect(projectileSound.hitTerrain, 0.5f);
        }
    }
	
	// Events -----------------------------------------------------
	protected override void Update()
	{
        // Frame time is capped at 0.03334 s.
        t = Mathf.Clamp(Time.deltaTime, 0f, 0.03334f);
        if (!SceneController.isPaused)
        {
            if (!fading)
            {
                if (!fallingPastGround)
                {
                    xIT = xI * t;
                    zIT = zI * t;
                    // A wall hit short-circuits the usables test.
                    if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radius) ||
                        map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f))
                    {
                        DeathEffect();
                        Death();
                    }
                    else
                    {
                        RunMovement();
                        // fallingpastground
                        if (!fallingPastGround)
                        {
                            if (y <= 0)
                            {
                                // Landing over ground within a 0.3 margin explodes the meteor;
                                // otherwise it is over a gap and keeps falling.
                                if (map.IsPointOnGround(x, z, 0.3f))
                                {
                                    DeathEffect();
                                    Death();
                                }
                                else fallingPastGround = true;
                            }
                        }
                        else
                        {
                            RunMovement();
                            if (y <= -5f) Death();
                        }
                    }
                }
                else
                {
                    // Past ground there are no collision tests. At -5, Death runs without
                    // DeathEffect, and because y is below 5 it takes the fade path.
                    RunMovement();
                    if (y <= -5f) Death();
                }
            }
            else
            {
                // The countdown runs whether the meteor exploded or fell past ground.
                fadingTime -= t;
                if (fadingTime <= 0) gameObject.SetActiveRecursively(false);
            }
        }
	}
}
