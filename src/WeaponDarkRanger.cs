/*
 * Dark Ranger weapon component that adds nothing to the base Weapon and is listed in the component
 * menu.
 */
using UnityEngine;
 
[AddComponentMenu("Weapons/Weapon Dark Ranger")]
public class WeaponDarkRanger : Weapon
{
}
