// Doorway State Labels
public enum DoorType
{
	/// <summary>
	/// NormalDoor is 0, the default, and Defeated is 6.
	/// </summary>
	NormalDoor,				// Normal Door
	MonsterDoor, 			// Monster Door
	RandomDoor, 				// Random
	TreasureDoor, 				// Treasure Door
	FinalDoor,	 			// Final
	ContinueDoor,			// Continue
	Defeated			// Defeated
}
