// Associated Elements for player and enemy statistics
public enum ElementType
{
	/// <summary>
	/// None is 0, the default, and Speed is the highest at 16.
	/// </summary>
	None,			// Nothing
	Physical,		// Physical
	Fire,			// Fire
	Lightning,		// Lightning
	Ice,			// Ice
	Ethereal,		// Ethereal
	Poison,			// Poison
	Life,			// Life
	Death,			// Death
	Criticals,		// Criticals
	Fear,			// Fear
	TastyPoison,	// Fine
	Seeking,		// Seeking
	Splitting,		// Spltting
	Piercing,		// Piercing
	AreaOfEffect,	// Area of Effect
	Speed			// Speed
}
