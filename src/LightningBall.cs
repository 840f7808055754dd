/*
 * A projectile component that adds nothing to its Projectile base.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Lightning Ball")]
public class LightningBall : Projectile
{
}
