/*
 * Sky meteor variant whose impact uses muddy colours and a milder shake. When it ends within 1
 * unit of ground height, it also spawns a maggot enemy through the Director, with two slime
 * splatters nearby.
 */
using UnityEngine;

public class SkyMaggot : SkyMeteor
{
    protected Director director;

	// Processes --------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // Fetched after base.Awake and used only by DeathEffect.
        director = SingletonLoader.GetDirector();
    }
    protected override void DeathEffect()
    {
        // Impact effects play below height 5, as in SkyMeteor.
        if (y < 5f)
        {
            map.DamageArea(damageObject, attackObject, x, z, 3f, false, true);
            // The hero attack is 30% of damage, truncated, so 25 becomes 7.
            map.EnemyAttack((int)(damageObject.damage * 0.3f), attackObject, 0f, x, z, 3f, 3f, EffectType.Smash, hero);
            map.Shake(2f, 12f);
            effectsController.MakeExplosionEffect(x, y, z, 0.7f, flyingAngle, 0.75f + 0.25f * Random.value, new Color(0.5f, 0.5f, 0f, 0f), EffectType.Explosion);
            // Random.Range(0, 2) returns 0 or 1, so the spin is randomly +400 or -400.
            effectsController.MakeSpiralSmokeBlast(x, y, z, new Color(0.4f, 0.4f, 0.25f, 0.6f), new Color(0.2f, 0.2f, 0f, 0f), 2.6f, 2f, 1.6f, 400 * (Random.Range(0, 2) * 2 - 1));
            effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5f, 10f, 24, new Color(0.5f, 0.5f, 0.2f, 1f));
            sound.PlaySoundEffect(projectileSound.hitTerrain, 0.5f);
        }

        // Only a projectile that ends near ground height spawns a maggot; one ending higher, for
        // example on a wall hit in the air, does not.
        if (Mathf.Abs(y) < 1f)
        {
            // spawn maggot!
            director.SpawnMaggot(new Point((int)x, (int)z), EnemySpawnType.Maggots);

            // spawn slimes around spawnpoint
            float angle = Random.value * 360f;
            float angleR = angle * Mathf.PI / 180f;
            // The first splatter sits 1.5 units away at a random angle; the second is 1.315 rad
            // further round at 1.2 units and turned 180 degrees.
            Vector2 r = Math.Point2OnCircle(angleR, 1.5f);
            effectsController.MakeGroundSplatter(x + r.x, z + r.y, angle, 0.5f, new Color(0.36f, 0.36f, 0f, 0.8f));

            r = Math.Point2OnCircle(angleR + 1.315f, 1.2f);
            effectsController.MakeGroundSplatter(x + r.x, z + r.y, angle + 180f, 0.5f, new Color(0.36f, 0.36f, 0f, 0.8f));
        }
    }
}
