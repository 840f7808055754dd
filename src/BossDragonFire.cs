/*
 * Declares BossDragonFire as an empty subclass that behaves exactly like BossDragon.
 */
using UnityEngine;

public class BossDragonFire : BossDragon {
}
