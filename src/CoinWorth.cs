public enum CoinWorth 
{
	Nothing = 0,		// No Coins
	/// <summary>
	/// Penny and Quarter get 1 and 2 by counting on from Nothing.
	/// </summary>
	Penny,				// Penny
	Quarter,			// Quarter
	Shilling = 5,			// Shilling
	Pound = 10, 			// Pound
	Guinea = 25,		// Guinea
	Gem  = 50		// Gem
}
