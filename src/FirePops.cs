/*
 * Adds nothing to Projectile beyond listing it under Projectiles in the component menu.
 */
using UnityEngine;

[AddComponentMenu("Projectiles/Fire Pops")]
public class FirePops : Projectile
{

}
