/// <summary>
/// Two attack kinds: Melee, which is the zero default, and Aura.
/// </summary>
public enum AttackType
{
	Melee,
	Aura
}
