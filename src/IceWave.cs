/*
 * A travelling wave that pulses every 0.137 seconds. Each pulse damages an area around the current
 * position and draws an ice wave on alternating sides. SetCharge sets both the damage multiplier
 * and the lifetime. Restart records the starting charge as maxCharge, which sizes the drawn waves.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Ice Wave")]
public class IceWave : BladeWave
{
	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
        base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
        maxCharge = charge;
	}

	protected override void FindTargetUnit()
	{
	    // Searches with 40 first and widens to 65; finding nothing turns seeking off.
	    targetUnit = map.FindEnemy(x, z, flyingAngle, 40, enemiesStruck);
	    if (targetUnit == null)
	    {
	        targetUnit = map.FindEnemy(x, z, flyingAngle, 65, enemiesStruck);
	        
	    	if (targetUnit == null)
	    	{
	    		seeking = false;
	    	}
        }
	}
	
	protected override void Setup()
	{
		effectsRate = 0.137f;
	}
		
	public override void SetCharge(float chargeAmount)
	{
        charge = chargeAmount;
        damageObject.damageM = 0.6f + 1.5f * charge;
        
        // Charge 1 gives a life of 2.4 and a damage multiplier of 2.1.
        life = 1 + charge * 1.4f;
    }
    
	protected override void RunEffects()
	{
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
		    Debug.Log("Run effecsts   Ice Good");
		    xIT = xI * t;
		    zIT = zI * t;
		    map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, 0.4f);
		    flyingAngle = Math.GetAngle(-xIT, zIT) - Mathf.PI / 2;

		    MakeWaveObject();
		    effectsCounter -= effectsRate;
		    
		    // Flipping the sign puts each pulse's drawn wave on the other side of the flight
		    // angle.
		    variation *= -1;
		}
	}
	
	protected override void MakeWaveObject()
	{	
	    map.DamageArea(damageObject, attackObject, x, z,  1.6f, false, true);
		
		effectsController.MakeIceWave(x, z, flyingAngle + (Random.value * 0.2f + 0.45f) * variation, 0.3f + Math.Sin(charge / maxCharge * Mathf.PI) * 0.75f);
		effectsController.MakeSparkBlast(x, 0, z, 0.2f, Vector3.up * 4, 4, 5, Color.blue);
	}
}
