/// <summary>
/// Names soul shard kinds from None at 0 to Criticals at 4.
/// </summary>
public enum SoulShardType
{
	None = 0,
	Respawn = 1,
	Damage = 2,
	Life = 3,
	Criticals = 4
}
