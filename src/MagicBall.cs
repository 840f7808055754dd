/*
 * Magic ball projectile that adds nothing to Projectile beyond its Projectiles menu entry.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Magic Ball")]
public class MagicBall : Projectile
{	
}
