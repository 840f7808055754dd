using UnityEngine;

/// <summary>
/// Player progress: the current adventure and map, game length, difficulty levels and the hero's
/// inventory.
/// </summary>
public class GameProgress {

	public int adventureNumber;
	public int mapNumber;
	public bool shortGame;
	public Inventory heroInventory;
	public int monsterLevel = 1;
	public int treasureLevel = 1;
	public int itemDropsLevel = 1;

	/// <summary>
	/// Initializes a new instance of the <see cref="GameProgress"/> class.
	/// </summary>
	public GameProgress() {
		monsterLevel = 1;
		treasureLevel = 1;
		itemDropsLevel = 1;
		// Every new game starts at the first adventure and map with all levels at 1 and an empty
		// inventory.
		heroInventory = new Inventory(null);
		mapNumber = 0;
		adventureNumber = 0;
	}

}
