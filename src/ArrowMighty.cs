/*
 * A heavy arrow whose behaviour depends on the charge passed to Restart. Above 0.5 it sets
 * knockback to 0.99, trails paired smoke puffs in flight and bursts two more at death. Enemy hits
 * use a wide 1.8 radius, give the hero energy and play a sound, and every shot gets a stun boost.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Arrow")]
public class ArrowMighty : Arrow
{
	protected override void Setup ()
	{
		base.Setup ();
		trail.time = trailTime = 1.4f;
		
		sparkColor = new Color(0.6f, 0.4f, 0f, 0.7f);
	}
	
	public override void Restart (ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount)
	{
		// Charge is stored before base.Restart, so any override reached during it reads this
		// shot's charge rather than the previous one.
		charge = chargeAmount;
		base.Restart (projectileInfo, dObject, castingObject, position, angle, releaseImmediately, chargeAmount);
		renderer.enabled = true;
	}
	
	protected override bool CheckCollisionsWithEnemies()
	{
		if (map.CheckMightyArrowCollisionsWithEnemies(
				x, y, z, xI, zI, 
				1.8f, 
				flyingAngle, 
				ref enemiesStruck, 
				info, 
				damageObject, attackObject, 1, sparkColor))
		{
			hero.AddEnergy(energyBonus);
			PlaySoundHit();
			return false;
		}
		return false;
	}
	
	protected override void AdjustProjectileInfo ()
	{
		base.AdjustProjectileInfo ();
		
		// Stun becomes 1.5 times itself plus 0.2, so a stun of 1 becomes 1.7.
		damageObject.stun *= 1.5f;
		damageObject.stun += 0.2f;
		if (charge > 0.5f) {
			damageObject.knockBack = 0.99f;
		} else {
			damageObject.knockBack += 0.2f;
		}
	}
	
	protected override void DeathEffect ()
	{
		renderer.enabled = false;
		if (charge > 0.5f) {
			// Distance is |xI| + |zI|, and dividing the swapped velocity by it gives a sideways
			// offset. With xI 10 and zI 0, the puffs land at z + 0.3 and z - 0.3.
			float distance = Mathf.Abs(xI) + Mathf.Abs(zI);
			effectsController.MakePuff(x - zI/distance * 0.3f,
									   0,
									   z + xI/distance * 0.3f,
									   new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.6f, 1.2f, 1.5f, 
									   flyingAngle - 180, -1.0f);
			
			effectsController.MakePuff(x + zI/distance * 0.3f,
									   0,
									   z - xI/distance * 0.3f,
									   new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.6f, 1.2f, 1.5f, 
									   flyingAngle - 180, 1.0f);
		}
		
		effectsController.MakeSparkFireParticles( new Vector3(x, y, z), 20 );
		effectsController.MakeLineParticles( x, y, z, 0.3f, Vector3.up * 6, 15, 0.4f, 0.6f, 15, new Color(0.6f, 0.4f, 0.1f));
	}
	
	public override void Release (float angle)
	{
		base.Release (angle);
		
		effectsController.MakeSparkRing(x, y, z, new Color(0, 0.6f, 1, 0.5f), new Color(1.0f, 0.8f, 0.25f, 0.5f), transform.position + new Vector3(xI, 0, zI), 0.33f, 0.6f);
		// These particles are thrown backward at 0.7 of the launch velocity.
		effectsController.MakeSparkColorParticles(x, y, z, -xI * 0.7f, 0, -zI * 0.7f, 0.2f, 7, 0.2f, 0.3f, 8, new Color(0.9f, 0.8f, 0.1f, 0.9f));
		effectsController.MakeSparkColorParticles(x, y, z, -xI * 0.7f, 0, -zI * 0.7f, 0.2f, 4, 0.2f, 0.5f, 8, new Color(0.9f, 0.8f, 0.1f, 0.9f));
	}
	
	protected override void RunEffects ()
	{
		if (released && charge > 0.5f) {
			effectsCounter += t;
			// Puffs come about fifteen times a second, and subtracting the interval keeps the
			// leftover time for the next pair.
			if (effectsCounter > 0.0667f) {
				effectsCounter -= 0.0667f;
				float distance = Mathf.Abs(xI) + Mathf.Abs(zI);
				effectsController.MakePuff(x - zI/distance * 0.7f,
									   0,
									   z + xI/distance * 0.5f,
									   new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.6f, 1.2f, 1.5f, 
									   flyingAngle - 180, -0.56f);
			
				effectsController.MakePuff(x + zI/distance * 0.7f,
									   0,
									   z - xI/distance * 0.5f,
									   new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.6f, 1.2f, 1.5f, 
									   flyingAngle - 180, 0.56f);
			}
		}
	}
}
