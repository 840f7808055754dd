/*
 * Numbers unlockable categories from None at 0 to SoulShard at 21 without gaps, mixing broad kinds
 * like Item and Enemy with specific gear such as Sword, Bow, and Arrows with its four variants.
 */
using UnityEngine;

public enum UnlockableType
{
	None = 0,
	Item = 1,
	Enemy = 2,
	Bonus = 3,
	Swarm = 4,
	Perk = 5,
	Amulet = 6,
	Ring = 7,
	Sword = 8,
	Axe = 9,
	Arrows = 10,
	ArrowsSeeking = 11,
	ArrowsSplitting = 12,
	ArrowsPenetrating = 13,
	ArrowsBouncing = 14,
	Bow = 15,
	Scroll = 16,
	Crystal = 17,
	Book = 18,
	Ankh = 19,
	Basic = 20,
	SoulShard = 21
}
