/*
 * Numbers sound cues from None at 0 to Respawn at 19 without gaps, covering creature reactions,
 * item actions, special moves, speech and level events.
 */
using UnityEngine;

public enum SoundType
{
	None = 0,
	Greeting = 1,
	Attack = 2,
	Hurt = 3,
	Death = 4,
	Idle = 5,
	Panic = 6,
	Move = 7,
	Jump = 8,
	Drop = 9,
	Use = 10,
	Pickup = 11,
	Achievement = 12,
	SpecialMove1 = 13,
	SpecialMove2 = 14,
	SpecialMove3 = 15,
	Speech = 16,
	CallMinions = 17,
	LevelUp = 18,
	Respawn = 19
}
