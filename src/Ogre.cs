/*
 * Ogre melee behaviour: three attacks that differ in damage, reach and arc width. The swing also
 * damages an area in front, throws rock chunks and shakes the map, and a berserk Ogre resets
 * morale when its target dies.
 */
using UnityEngine;

[AddComponentMenu("Enemies/Ogre")]
public class Ogre : GreaterEnemy
{
	protected override void PerformAttackClose()
	{
		// A 15-unit vector along attackAngle; the close hit uses 80% damage, reach 3 and a
		// 45-degree arc.
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 15);
		if (map.EnemyAttack((int)(currentDamage * 0.8f), enemyAttackObject, 1.0f, x, z, 3, v.x, v.y, transform.eulerAngles.y, 45, EffectType.Smash, targetUnit))
		{
			// Unlike the other two attacks, morale is reset here only when the hit lands.
			if (bezerk && targetUnit.health <= 0)
			{
				ResetMorale();
			}
		}
	}

	protected override void PerformAttack1() /// Swing
	{
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 15);
		if (map.EnemyAttack(currentDamage, enemyAttackObject, 1.0f, x, z, 4, v.x, v.y, transform.eulerAngles.y, 25, EffectType.Smash, targetUnit))
		{
		}
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
		// The heading is converted from degrees to radians; the point lies attackRange ahead,
		// where the rocks and area damage are placed.
		Vector2 v2 = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, attackRange);
		
		effectsController.MakeRockChunks(x + v2.x, z + v2.y, 0.1f, 3);
		map.DamageArea(currentDamage, enemyAttackObject, x + v2.x, z + v2.y, 1.5f, weight - 0.1f, true);
		PlaySound(SoundType.SpecialMove1, 0.6f);
		map.ShakeY(10, 10);
		map.ShakeX(5, 10);
	}

	protected override void PerformAttack2() // Clap-up
	{
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 15);
		if (map.EnemyAttack(currentDamage, enemyAttackObject, 1.0f, x, z, 5, v.x, v.y, transform.eulerAngles.y, 60, EffectType.Smash, targetUnit))
		{
		}
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}

	protected override void MakeBurningFlame()
	{
		effectsController.MakeFireEffect(x, y + 1.75f, z, 0.4f, 0, 0.4f, Color.white, EffectType.Fire);
	}
}
