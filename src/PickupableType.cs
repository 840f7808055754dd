/*
 * Names pickup kinds Coin, Item and Potion, with None at 0 as default.
 */
using UnityEngine;

public enum PickupableType
{
	None = 0,
	Coin = 1,
	Item = 2,
	Potion = 3,
}
