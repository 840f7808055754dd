/*
 * Snake enemy with one melee swing and an acid spit used for both ranged attacks. Awake gets the
 * projectile controller, registers the spit prefab when one is assigned and builds the spit damage
 * object that each spit carries.
 */
using UnityEngine;

public class SnakeMan : GreaterEnemy
{
	public Projectile spitProjectilePrefab;
	
	public DamageObject spitDamageObject;
	public ProjectileInfo projectileInfo;
	
	
	#region Init
	protected override void Awake()
	{
		base.Awake();
		
		projectileController = SingletonLoader.GetProjectileController();
		
		if (spitProjectilePrefab != null)
		{
			projectileController.AddAcidSpitProjectile(spitProjectilePrefab);
		}
		
		SetupDamageObjects();
	}

	protected override void SetupDamageObjects()
	{
		// Spit damage is currentDamage + 3 at the time this runs, so later changes to
		// currentDamage do not reach it until it is called again.
		spitDamageObject = new DamageObject(currentDamage + 3);
	}
	
	protected override void AdjustAnimations()
	{
		base.AdjustAnimations();
		animationAttack1.speed = 1.4f;
		animationAttack2.speed = 1.4f;
		animationHurt.speed = 0.6f;
	}

	public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
	{
		bool success = base.Restart(p, heroPoint, sPoint, swarm);
		return success;
	}
	#endregion
	
	#region Attacking
	protected override void PerformAttackClose() /// Normal melee swing
	{		
		Vector2 v = Math.Point2OnCircle(attackAngle * Mathf.Deg2Rad, 15);
		// Melee hits for 1.5x damage, reach 3, over a 45-degree arc.
		if (map.EnemyAttack((int)(currentDamage * 1.5f), enemyAttackObject, 1.0f, x, z, 3, v.x, v.y, transform.eulerAngles.y, 45, EffectType.Smash, targetUnit))
		{
		}
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}

	protected override void AnimateAttack2()
	{
		// Both ranged attacks therefore play the Attack1 animation.
		base.AnimateAttack1();
	}
	
	protected override void PerformAttack1() /// Spit
	{
		// Point2OnCircle's 2D result fills x and y of this Vector3; y is used as the z offset,
		// placing the spit radius * 1.35 ahead at height 1.33 + radius * 0.8.
		Vector3 v = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, radius * 1.35f);
		Projectile projectile = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, spitDamageObject, 
		                                                             transform, new Vector3(x + v.x * 1, 1.33f + radius * 0.8f, z + v.y * 1), 
		                                                             transform.eulerAngles.y, true, 0);
		if (bezerk)
		{
			// When berserk, targetUnit is handed to the spit through MakeHitEnemy.
			projectile.MakeHitEnemy(targetUnit);
		}
		
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}
	
	protected override void PerformAttack2() /// Spit
	{
		Vector3 v = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, radius * 1.35f);
		Projectile projectile = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, spitDamageObject,
		                                                             transform, new Vector3(x + v.x * 1, 1.33f + radius * 0.8f, z + v.y * 1), 
		                                                             transform.eulerAngles.y, true, 0);
		if (bezerk)
		{
			projectile.MakeHitEnemy(targetUnit);
		}
		
		if (bezerk && targetUnit.health <= 0)
		{
			ResetMorale();
		}
	}
	#endregion
}
