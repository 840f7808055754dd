// Directions for controling players, enemies, entities, etc..
public enum Direction
{
	/// <summary>
	/// None is 0, the default. The eight basic directions are 1 to 8, and the finer move and dash
	/// directions are 9 to 16.
	/// </summary>
	None,				// No actions
	Up, 				// Simple Up
	Down, 				// Simple Down
	Left,	 			// Simple Left
	Right, 				// Simple Right
	UpLeft, 			// Up-Left Diagonal
	UpRight,			// Up-Right Diagonal
	DownLeft,			// Down-Left Diagonal
	DownRight,			// Down-Right Diagonal
	UpUpLeft,			// Hero move direction (closer to Up)
	DownDownRight,		// Hero move direction (closer to Down)
	UpRightRight,		// Hero move direction (closer to Right)
	DownLeftLeft,		// Hero move direction (closer to Left)
	UpUpRight,			// Hero dash direction (closer to Up)
	DownDownLeft,		// Hero dash direction (closer to Down)
	UpLeftLeft,			// Hero dash direction (closer to Left)
	DownRightRight,		// Hero dash direction (closer to Right)
	/// <summary>
	/// Random takes 17, after all sixteen directions.
	/// </summary>
	Random
}
