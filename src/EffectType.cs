// Types of Applied Immediate Hits
public enum EffectType
{
	/// <summary>
	/// None is 0, the default, and SmashColourless is 15.
	/// </summary>
	None,			// No Effect
	Claws,			// Animal Claws
	BashRing,		// Attacker is colored ring (Ethereal)
	Slash, 			// Slimes
	SlimeSplash,	// Slime
	Smash,			// Ogre
	Slice ,			// Skeleton
	Fire,			// Fire
	Smoke,			// Smoke
	Explosion,		// Explosion
	ExplosionTrail,	// Explosion Trail
	Spark,			// Lightning
	Splash,			// Water
	Foam,			// Foam
	SmokeDark,		// Dark Smoke,
	SmashColourless	// Colorless
}
