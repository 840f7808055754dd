/*
 * Names potion effects, with Nothing at 0 as the default and Chaos last at 5.
 */
using UnityEngine;

public enum PotionType
{
	Nothing = 0,
	Health = 1,
	Energy = 2,
	Damage = 3,
	Experience = 4,
	Chaos = 5,
}
