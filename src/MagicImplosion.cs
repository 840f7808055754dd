/*
 * Magic implosion projectile that adds nothing to Projectile beyond its Projectiles menu entry.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Magic Implosion")]
public class MagicImplosion : Projectile
{	
}
