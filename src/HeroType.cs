/// <summary>
/// Hero kinds, with None at zero and All as the last value.
/// </summary>
public enum HeroType
{
	None,
	BattleMage,
	BladeMaster,
	DarkRanger,
	Ranged,
	Physical,
	Inaccurate,
	All
}
