/*
 * Declares BossDragonIce as an empty subclass that behaves exactly like BossDragon.
 */
using UnityEngine;

public class BossDragonIce : BossDragon {
}
