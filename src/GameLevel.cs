/// <summary>
/// Game levels numbered 0 to 9 in order, with None set to -1 outside that range.
/// </summary>
public enum GameLevel
{
	Slimes,
	Forest,
	Snakes,
	Mummies,
	Bombs,
	LichLord,
	Yeti,
	Golem,
	Dragon,
	Endless,
	None = -1
}
