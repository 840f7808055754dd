/*
 * Root-wave variant of IceWaveEvil. Setup only changes the effect rate to 0.207. Each wave object
 * damages an area, attacks targetUnit and spawns crack, root and grey spark effects.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Root Wave Evil")]
public class RootWaveEvil : IceWaveEvil
{
    protected override void Setup()
    {
        effectsRate = 0.207f;
    }
    protected override void MakeWaveObject()
    {
        map.DamageArea(damageInt, attackObject, x, z, 1.5f, 1.2f, false);
        map.EnemyAttack(damageInt, attackObject, 1f, x, z, 1.6f, 3f, EffectType.Smash, targetUnit);
        effectsController.MakeGroundCrack(x, z, Random.value * 360f, 0.9f, 0.25f);
        // The root size follows a sine of the charge ratio: 0.3 at zero or full charge, and 0.95
        // at half charge.
        effectsController.MakeRootWave(x, z, flyingAngle + (Random.value * 0.2f + 0.45f) * variation, 0.3f + Math.Sin((charge / maxCharge) * Mathf.PI) * 0.65f);
        effectsController.MakeSparkBlast(x, 0f, z, 0.2f, Vector3.up * 4f, 4f, 5, Color.gray);
    }
}
