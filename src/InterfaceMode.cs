// What items are currently openned in the HUD for player control
public enum InterfaceMode
{
	/// <summary>
	/// Hud is 0, the default for an unassigned field.
	/// </summary>
	Hud,		// Playing
	Inventory, 	// Equipment
	Shop,		// Buying
	Options		// Map
}
