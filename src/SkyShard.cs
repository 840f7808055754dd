/*
 * Sky meteor whose impact colours are set in the inspector and which uses one fire spiral instead
 * of two. It can add small ice gibs, plus shard gibs from a pooled GibHolder when one is free.
 */
using UnityEngine;
public class SkyShard : SkyMeteor
{
    public GibHolder shardGibs;
    public Color explosionColor1 = new Color(0.2f, 0.33f, 0.6f, 0.7f);
    public Color explosionColor2 = new Color(0f, 0f, 0.4f, 0.7f);
    public Color smokeColor1 = new Color(0.36f, 0.4f, 0.5f, 0.75f);
    public Color smokeColor2 = new Color(0.2f, 0.2f, 0.5f, 0.7f);
    public bool icy = true;
    protected override void DeathEffect()
    {
        if (y < 5f)
        {
            map.DamageArea(damageObject, attackObject, x, z, 3f, false, true);
            // The hero attack is 30% of damage, truncated to int.
            map.EnemyAttack((int)(damageObject.damage * 0.3f), attackObject, 0f, x, z, 3f, 4f, EffectType.Smash, hero);
            map.Shake(4f, 12f);
            effectsController.MakeExplosionEffect(x, y, z, 0.7f, flyingAngle, 0.75f + 0.25f * Random.value, smokeColor1, EffectType.Explosion);
            effectsController.MakeSpiralFireBlast(x, 0.7f, z, explosionColor1, explosionColor2, 1.4f, 4f, 1.2f, -400f);
            // The spin direction is randomly +400 or -400.
            effectsController.MakeSpiralSmokeBlast(x, y, z, smokeColor1, smokeColor2, 2.6f, 2f, 1.6f, 400 * (Random.Range(0, 2) * 2 - 1));
            effectsController.MakeSparkBlast(x, 0.7f, z, 0.3f, Vector3.up * 5f, 10f, 24, explosionColor1);
            sound.PlaySoundEffect(projectileSound.hitTerrain, 0.5f);
            // When icy is false, only the ice gibs are skipped; the shard gibs still spawn.
            if (icy)
            effectsController.MakeIceGibsSmall(transform.position, transform.localScale, transform.rotation, 1f, 0f, 0f);
            // Returns null when no holder is free, and then no shard gibs are shown.
            GibHolder gh = effectsController.FindInactiveGibHolder();
            if (gh != null)
            {
                // The gibs take the meteor's current position, scale, rotation and shared
                // material.
                gh.Restart(shardGibs, transform.position, transform.localScale, transform.rotation, renderer.sharedMaterial, 1f, 0f, 0f, 100f);
            }
        }
    }
}
