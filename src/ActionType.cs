/// <summary>
/// Action states: idle and moving, the attack states, hurt and dying, speech, stunned and respawn.
/// </summary>
public enum ActionType
{
	Idle,
	Moving,
	MoveAttacking,
	Attacking,
	Hurt,
	Dying,
	EnteringFromPit,
	Birthing,
	Panicking,
	Retreating,
	Lurking,
	SpecialMove1,
	SpecialMove2,
	Falling,
	Hiding,
	Spewing,
	Speech,
	CallMinions,
	CastSpell,
	IdleInventory,
	Stunned,
	Respawn
}
