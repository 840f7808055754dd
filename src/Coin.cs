/*
 * A collectible coin that has a gold value. SetCoinWorth sets the size, resting height and worth
 * for one denomination. Pickup records the pickup, hides the coin, plays effects, shows the amount
 * as floating text and adds the worth to the inventory's gold.
 */
using UnityEngine;

[AddComponentMenu("Pickupable/Coin")]
public class Coin : Pickupable {

	public int worth = 1;
	
	/// <summary>
	/// A value outside the six handled here leaves the previous scale, ground and worth unchanged.
	/// </summary>
	public void SetCoinWorth(CoinWorth w) {
		// The map is fetched here because Pickup later uses it to spawn the floating worth text.
		if(map == null) {
			map = SingletonLoader.GetMap();
		}
		if(w == CoinWorth.Penny) {
			xScale = 1;
			yScale = 1; 
			zScale = 1;
			ground = 0.21f;
			worth = 1;
		}
		else if(w == CoinWorth.Quarter) {
			xScale = 1.05f;
			yScale = 1.05f;
			zScale = 1.05f;
			ground = 0.210f;
			worth = 2;
		}
		else if(w == CoinWorth.Shilling) {
			xScale = 1.08f;
			yScale = 1.08f;
			zScale = 1.05f;
			ground = 0.216f;
			worth = 5;
		}
		else if(w == CoinWorth.Pound) {
			xScale = 1.1f;
			yScale = 1.1f;
			zScale = 1.08f;
			ground = 0.220f;
			worth = 10;
		}
		else if(w == CoinWorth.Guinea) {
			xScale = 1.14f;
			yScale = 1.14f;
			zScale = 1.1f;
			ground = 0.228f;
			worth = 25;
		}
		else if(w == CoinWorth.Gem) {
			xScale = 1.2f;
			yScale = 1.2f;
			zScale = 1.15f;
			ground = 0.240f;
			worth = 50;
		}
	}
	
	public override void Pickup() {
		Scoring.RegisterPickup(PickupableType.Coin, -1, this);
		Deactivate();
		effectsController.MakeTwinkleParticles(x, y, z, 1, 2f, 1f, 14);
		Inventory.gold += worth;
		map.MakePickupText(worth, x, y+1.3f, z, new Color(0.5f, 0.35f, 0.2f, 1f));
		PlaySound(SoundType.Pickup);
	}
}
