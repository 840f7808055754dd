/*
 * A fiery infested minion: its gib makes an explosion and sparks, deals fire-tagged area damage
 * from currentDamage under the last attacker's id, pushes the hero, shakes the map, then runs the
 * inherited gib. That inherited gib calls the SpawnBroodlings override here, which births 3 or 4
 * burning minions instead of plain ones.
 */
using UnityEngine;

public class MinionInfestedFlaming : MinionInfested {
	
	protected override void SpawnBroodlings () {
		if (swarm!=null) {
			point = new Point((int)x, (int)z);
			point.x = x;
			point.z = z;
			swarm.BirthMinionsOnFire(point, 16, 3 + Random.Range(0, 2), true);
			
			effectsController.MakeSlimeParticles(x, 0.5f, z, 0.8f, Vector3.up*9.5f, 3, 9, bloodColor);
		}
	}
	
	protected override void Gib () {
		effectsController.MakeExplosionEffect(x, 1, z, 1, 0, 2, Color.white, EffectType.Explosion);
		effectsController.MakeSparkTwirls(x, z, 8);
		map.DamageArea(new DamageObject(0, currentDamage/2, 0, 0, 0, currentDamage, 0, 1.2f, 0.5f + 0.5f*1, 1, 0, 0, 0, true, 0, 0, 1, 1, 0, 0, 0, (1)*1, false), new AttackObject(lastAttackObject.id, ElementType.Fire, 0), x, z, 3, true, true);			
		map.PushHero(x, z, 3, 6);
		map.Shake(4, 4);
		base.Gib();
	}
}
