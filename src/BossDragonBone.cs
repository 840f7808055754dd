/*
 * Declares BossDragonBone as an empty subclass that behaves exactly like BossDragon.
 */
using UnityEngine;

public class BossDragonBone : BossDragon {
}
