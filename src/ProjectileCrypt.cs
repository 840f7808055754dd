/*
 * Trap projectile built on Spit, using attack object -5 and radius 0.5. For the first 0.2 s after
 * each Restart it skips wall tests. Hero hits use a separate damage object that had SplitDamage(2)
 * applied. The unit collision hook tests all enemies through the map.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Trap Crypt Projectile")]
public class ProjectileCrypt : Spit
{
    protected float ignoreWallsCounter = 0f;
    protected float ignoreWallsTime = 0.2f;

    protected override void Setup()
    {
        base.Setup();
        attackObject = new AttackObject(-5);
        radius = 0.5f;
    }
    public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
    {
        base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
        ignoreWallsCounter = ignoreWallsTime;
        // damageObjectHero is set from the base's damageObject and then split. Only
        // CheckCollisionsWithHero uses it.
        damageObjectHero = damageObject;
        damageObjectHero.SplitDamage(2);
    }
    protected override bool CheckProjectileCollisionsWithUnit(Unit unit)
    {
        // The unit argument is not consulted; the map tests every enemy along the path.
        if (map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject, damageObject.damageM))
        {
            PlaySoundHitTerrain();
            return true;
        }
        return false;
    }
    protected override bool CheckCollisionsWithHero()
    {
        if (map.CheckProjectileCollisionsWithHero(x, y, z, xI, zI, radius, flyingAngle, info, damageObjectHero, attackObject))
        {
            PlaySoundHit();
            return true;
        }
        return false;
    }

    protected override bool CheckCollisionsWithWalls()
    {
        if(ignoreWallsCounter > 0f)
        {
            // Decrements by this frame's clamped time, so with the 0.05 s cap the wall test stays
            // off for at least four frames.
            ignoreWallsCounter -= t;
        }
        else
        {
            if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls))
            {
                PlaySoundHitTerrain();
                return true;
            }
        }
        return false;
    }
}
