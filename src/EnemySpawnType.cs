public enum EnemySpawnType
{
	None,
	/// <summary>
	/// Pools come in groups of four: SwarmPool1 is 5 and MiniBossPool1 is 9.
	/// </summary>
	Pool1, 
	Pool2,
	Pool3,
	Pool4,
	SwarmPool1,
	SwarmPool2,
	SwarmPool3,
	SwarmPool4,
	MiniBossPool1,
	MiniBossPool2,
	MiniBossPool3,
	MiniBossPool4,
	WanderingMonster1,
	WanderingMonster2,
	Boss,	// Excludes Lurker
	BossMinions1, // Uses two minion slots
	BossMinions2, // Uses two minion slots
	Tentacles,
	Maggots,
	Mummies
}
