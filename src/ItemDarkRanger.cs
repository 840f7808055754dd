/*
 * Dark Ranger item that names the projectile its arrows use, defaulting to Arrow.
 */
using UnityEngine;
 
[AddComponentMenu("Items/Dark Ranger Item")]
public class ItemDarkRanger : Item
{
	public ProjectileType arrowType = ProjectileType.Arrow;
	
	protected override void SetupValues()
	{
	}
}
