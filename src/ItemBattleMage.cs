/*
 * An item carrying a spell projectile type, Fireball by default, with no extra value setup.
 */
using UnityEngine;

[AddComponentMenu("Items/Battle Mage Item")]
public class ItemBattleMage : Item {
	
	public ProjectileType spellType = ProjectileType.Fireball;
	

	protected override void SetupValues () {
		
	}

}
