/// <summary>
/// Argument values for new ProjectileInfo(int), which leaves every field at its default.
/// </summary>
public static class Projectiles
{
	public const int NORMAL = 0;
}
