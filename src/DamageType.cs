/// <summary>
/// The first argument of the placeholder DamageObjects a Projectile starts with (Projectile.cs);
/// Restart replaces them with the caster's before any hit.
/// </summary>
public static class DamageType
{
	public const int NORMAL = 0;
	public const int HERO = 1;
}
