/// <summary>
/// Attack source IDs, where Hero is zero and every other source is negative.
/// </summary>
public enum AttackID
{
	Null = -10,
	FallingGround = -6,
	Trap = -5,
	Enemy = -3,
	EnemyMeal = -2,
	Aura = -1,
	Hero = 0
}
