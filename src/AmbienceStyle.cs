/// <summary>
/// Ambience styles; None is the first value, so it is the zero default.
/// </summary>
public enum AmbienceStyle
{
	None,
	Normal,
	Dark,
	Creepy,
	Firey,
	Ethereal
}
