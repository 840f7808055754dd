/// <summary>
/// Blade Master attack kinds, from two basic attacks to spin, slam and dash.
/// </summary>
public enum BladeMasterAttackType
{
	Attack1,
	Attack2,
	SpinAttack1,
	SpinAttack2,
	Somersault,
	GroundSlam,
	Whirlwind,
	PowerStrike,
	Dash
}
