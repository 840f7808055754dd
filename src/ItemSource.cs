public enum ItemSource
{
	/// <summary>
	/// Inventory is 0, the default for an unassigned field.
	/// </summary>
	Inventory, 	// User Inventory
	Shop		// Shop Selections
}
