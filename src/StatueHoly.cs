/*
 * Runs a statue that, each time it calls or affects enemies, also has the map turn enemies around
 * its unit berserk, with a stronger version on calls. On completion it gives the hero a full level
 * of experience. It shows within box distance 10 of the hero and hides beyond 42 or while the hero
 * is dead.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Statue Holy")]
public class StatueHoly : Statue {
	
	protected override void CallEnemies () {
		base.CallEnemies();
		
		if (statueUnit != null) {
			map.MakeEnemiesBezerkStrong(statueUnit, x, z);
		} else {
			Debug.LogError("Statue Unit is Null!!!! ");
		}
		
		
	}
	
	protected override void AffectEnemies () {
		base.AffectEnemies();
		
		if (statueUnit != null) {
			
			map.MakeEnemiesBezerk(statueUnit, x, z);
		
		} else {
			Debug.LogError("Statue Unit is Null!!!! ");
		}
		
	}
	
	protected override void StatueEffect () {
		
		base.StatueEffect();
		hero.experience += hero.maxExperience;
		
	}
	
	protected override bool CheckIsVisible() {
		return (map.GetHeroMaxBoxDistance(x,z) < 10);
	}
	
	protected override bool CheckIsInvisible() {
		if (hero.health <= 0 && hero.actionType != ActionType.Respawn) {
			return true;
		}
		
		return (map.GetHeroMaxBoxDistance(x,z) > 42);
	}
}
