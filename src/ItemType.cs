// Item Descriptions
public enum ItemType
{
	/// <summary>
	/// None is 0, the default, and Trinket is 8.
	/// </summary>
	None,			// Nothing
	PrimaryWeapon,	// Attack Box
	SecondaryWeapon,//	Secondary Attack Box
	Amulet,			// Boot Ups
	Ring,			//	Shields
	Rune,			// Status Effect
	Food,			// Calories/Points, Regen
	Ankh,			// Nothing
	Trinket			// Nothing
}
