/*
 * Fire version of IceWave: each pulse damages a 1.6 radius area as the ice wave does, but draws a
 * fire wave and orange sparks.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Fire Wave")]
public class FireWave : IceWave
{
    protected Color sparkColor = new Color(1, 0.7f, 0, 0.9f);

	protected override void MakeWaveObject()
	{	
	    map.DamageArea(damageObject, attackObject, x, z,  1.6f, false, true);
		
		effectsController.MakeFireWave(x, z, flyingAngle + (Random.value * 0.2f + 0.45f) * variation, 0.3f + Math.Sin(charge / maxCharge * Mathf.PI) * 0.75f);
		effectsController.MakeSparkBlast(x, 0, z, 0.2f, Vector3.up * 4, 4, 5, sparkColor);
	}
}
