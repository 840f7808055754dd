/*
 * A variant of the hero-seeking missile with a longer life, a fixed seek amount of 100 and a
 * random speed of 6 to 9. Walls never end it: for the first two seconds it passes them, and after
 * that its velocity is constrained to slide along them.
 */
using UnityEngine;

public class EvilMissileStatue : EvilMissile
{
    protected float invulnerabilityTime = 2;
    
	public override void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
	    base.Restart(projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
        invulnerabilityTime = 2;

        life = 17;

        if (hero != null)
        {
            targetUnit = hero;
        }
        
        seekAmount = 100;

        speed = 6 + Random.value * 3;
	}

	protected override bool CheckCollisionsWithWalls()
	{
        if (invulnerabilityTime < 0)
        {
            map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, 0.4f);
        }
        else
        {
            invulnerabilityTime -= t;
        }
        return false;
	}
}
