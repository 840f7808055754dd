/*
 * Needs a uint base because 0xFFFF0000 exceeds int's range; the two values share no bits.
 */
using UnityEngine;

public enum PlayerAttributes : uint
{
	Alien = 0xFFFF0000,
	Predator = 0x0000FFFF,
}
