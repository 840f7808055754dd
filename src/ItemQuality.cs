/// <summary>
/// Four item qualities, from Iron at 0 through Crystal at 3.
/// </summary>
public enum ItemQuality
{
	Iron,
	Silver,
	Gold,
	Crystal
}
