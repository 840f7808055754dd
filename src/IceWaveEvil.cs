/*
 * Hostile ice wave that steers toward the hero and, on every effect tick, deals damageNormal as
 * area damage and as an enemy attack at its own position. It never damages enemies through
 * collision. Each tick also turns flyingAngle to follow the wall-constrained velocity and flips
 * which side the visual wave leans to.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Ice Wave Evil")]
public class IceWaveEvil : IceWave
{
	protected int damageInt = 8;

	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		base.Restart (projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		damageInt = damageObject.damageNormal;
		// Keeps the starting charge so MakeWaveObject can scale the wave width by the remaining
		// fraction.
		maxCharge = charge;
	}

	protected override void FindTargetUnit()
	{
		targetUnit = hero;
		if (targetUnit == null)
		{
			seeking = false;
		}
	}

	protected override void Setup()
	{
		effectsRate = 0.137f;
	}

	protected override bool CheckCollisionsWithEnemies()
	{
		return false;
	}
	
	protected override void RunEffects ()
	{
		effectsCounter += t;
		if (effectsCounter >= effectsRate)
		{
			
			xIT = xI * t;
			zIT = zI * t;
			
			// The heading is taken from the velocity after it is constrained by the walls, so the
			// waves follow the surface they slide along.
			map.ConstrainVelocityToWalls (ref xIT, ref zIT, x, z, 0.4f);

			flyingAngle = Math.GetAngle(-xIT, zIT) - Mathf.PI/2;

			MakeWaveObject ();

			effectsCounter -= effectsRate;
			variation *= -1;
		}
	}

	protected override void MakeWaveObject()
	{
		map.DamageAreaAvoidHovering (damageInt, attackObject, x, z, 1.5f, false);
		map.EnemyAttack (damageInt, attackObject, 1f, x, z, 1.6f, 3, EffectType.Smash, targetUnit);

		// The width follows sin(charge/maxCharge*π): a ratio of 1 gives 0.4 and a ratio of 0.5
		// gives 0.85.
		if (charge > 0) effectsController.MakeIceWave (x, z, flyingAngle + (Random.value * 0.2f + 0.45f) * variation, 0.4f + Math.Sin (charge / maxCharge * Mathf.PI) * 0.45f);
		
		effectsController.MakeSparkBlast (x, 0, z, 0.2f, Vector3.up * 4, 4, 5, Color.blue);
	}
}
