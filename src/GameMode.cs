// Game Mode States
public enum GameMode
{
	/// <summary>
	/// FullGame is 0, the default, and Nothing is 2.
	/// </summary>
	FullGame,		// Full Story Mode
	QuickGame,				// Arcade Mode
	Nothing			// Nothing
}
