/*
 * Lightning shard aimed at the hero. The enemy test becomes a hero test that records no hit
 * position and grants no energy, so a hit never chains.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Lightning Arrow Evil")]
public class LightningShardEvil : LightningShard
{
	// Events -----------------------------------------------------
    protected override bool CheckCollisionsWithEnemies()
    {
        if (map.CheckProjectileCollisionsWithHero(x, y, z, xI, zI, radius, flyingAngle, info, damageObject, attackObject))
		{
			PlaySoundHit();
			return true;
		}
		return false;
	}
}
