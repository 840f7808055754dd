/*
 * A bug that lunges like the others but attacks by spitting an acid projectile along its yaw. The
 * projectile prefab is registered with the projectile controller in Awake. The damage object is
 * built in Start from damage, and ExecuteAttack spawns the projectile with it.
 */
using UnityEngine;
using System;

[AddComponentMenu("Enemies/Minion Bug")]
public class MinionBugSpitter : MinionBug {
	
	public Projectile acidSpitProjectile;
	public DamageObject spitDamageObject;
	public ProjectileInfo projectileInfo;
	
	public int damage = 4;
	
	protected override void Awake() {
		base.Awake();
		
		if(acidSpitProjectile != null) {
			// Registers the prefab only when one is assigned; SpawnProjectile later looks
			// projectiles up through projectileInfo.type.
			projectileController.AddAcidSpitProjectile(acidSpitProjectile);
		}
	}
	
	protected override void Start() {
		base.Start();
		
		// Built in Start from the public damage, so the damage field's value when Start runs is
		// what the spit deals.
		spitDamageObject = new DamageObject(damage, 0, 0, 0, 0, 0, 0.0f, 0, 1, 0, 0, 1, 1, false, 0, 0, 1, 1, 0, 0, 1, 1, false);
	}
	
	protected override void Attack() {
		actionType = ActionType.Attacking;
		actionCounter = attackTime;
	}
	
	
	protected override void AnimateAttack() {
		transform.localScale = new Vector3(xScale * 0.8f, yScale * 0.8f, zScale * 1.45f);
		
		Vector2 point = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, movementSpeed);
		xI = point.x * 0.2f;
		zI = point.y * 0.2f;
		
		yI = 13;
		y += yScale * 0.2f;
	}
	protected override void ExecuteAttack() {
		
		Vector3 p = Math.Point2OnCircle(transform.eulerAngles.y / 180 * Mathf.PI, radius * 0.6f);
		
        // The spawn point is 0.36 × radius ahead (0.6 of a 0.6 × radius offset) at height 1.1 +
        // radius/2, aimed along the current yaw.
        Projectile newProjectile = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, spitDamageObject, transform, new Vector3(x + p.x * 0.6f, 1.1f + radius * 0.5f, z + p.y * 0.6f), transform.eulerAngles.y, true, 0);
        
        if(newProjectile != null && bezerk) {
            // A berserk spitter's projectile is told to hit its target unit, and only when
            // spawning succeeded.
            newProjectile.MakeHitEnemy(targetUnit);
        }
	}
}
