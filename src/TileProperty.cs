/// <summary>
/// Names tile kinds such as Walkable, Wall, Chasm and Water, with Unaffected at 0 as default.
/// </summary>
public enum TileProperty
{
	Unaffected = 0,
	Walkable = 1,
	Wall = 2,
	Unwalkable = 3,
	Chasm = 4,
	Water = 5
}
