using UnityEngine;
using Xunit;

public class PickupTests : ItemJobsTest
{
	static T MakePickup<T>(string name) where T : Pickupable
	{
		return new GameObject(name).AddComponent<T>();
	}

	// J12: a coin thrown by the map lands, is registered as a pickupable, and the hero's pickup check
	// (Map.CheckPickupables, called from the hero's Update) adds its worth to the gold (Coin.cs:60-67).
	[Fact]
	public void CoinLandsAndItsWorthGoesIntoTheGold()
	{
		Map map = MakeLevel();
		Coin coin = MakePickup<Coin>("CoinBlue");
		map.coinsBlue = new Coin[] { coin };
		Inventory.gold = 7;

		map.MakeCoin(20.5f, 20.5f, 0f, 0f, CoinWorth.Guinea);
		EngineHost.Run(90);
		map.CheckPickupables(coin.x, coin.z, 1f, 3f);

		Assert.Equal(32, Inventory.gold);
		Assert.False(coin.gameObject.active);
	}

	// J12 rule (Chest.cs:241-263): an opened chest throws 7T + U[0,8]*T gold in coins, T the treasure
	// level. With T = 2 every amount from 14 to 30 breaks into coins without loss (Map.MakeCoinsNearby).
	// The direction is drawn before the amount; seed 3 draws U = 0, seed 11 draws U = 6.
	[Theory]
	[InlineData(3)]
	[InlineData(11)]
	public void OpenedChestThrowsSevenTimesTreasurePlusARandomMultiple(int seed)
	{
		Map map = MakeLevel();
		MakeHero();
		GameController.SetTreasureLevel(2);
		map.coinsBlue = CoinPool(3); map.coinsGreen = CoinPool(4); map.coinsGold = CoinPool(4);
		map.coinsSilver = CoinPool(4); map.coinsBronze = CoinPool(4);
		GameObject chestObject = new GameObject("Chest", typeof(MeshFilter));
		chestObject.transform.position = new Vector3(20f, 0f, 20.5f);
		Chest chest = chestObject.AddComponent<Chest>();
		chest.Restart();

		Random.seed = seed;
		Random.Range(1, 9);
		int expected = 7 * 2 + Random.Range(0, 9) * 2;
		Random.seed = seed;
		chest.Use();
		EngineHost.Run(40);

		Assert.Equal(expected, ThrownGold(map));
	}

	// J12 rule (Map.MakeCoins, as a chest throws its gold): a pooled coin is thrown at the worth of
	// the tier it was drawn for, also when it last flew as the other tier of its pool (Guinea and
	// Gem share the blue coins).
	[Fact]
	public void APooledCoinTakesTheWorthOfTheTierItIsDrawnFor()
	{
		Map map = MakeLevel();
		map.coinsBlue = CoinPool(1);
		map.coinsBlue[0].SetCoinWorth(CoinWorth.Gem);

		map.MakeCoins(20.5f, 20.5f, 30, 0f);

		Assert.Equal(25, ThrownGold(map));
	}

	// J12 rule (Potion.Pickup, Scoring.RegisterPickup): a potion is counted by its own type, so only a
	// health potion adds to the health-potions-used counts that achievements 3 and 91 read.
	[Theory]
	[InlineData(PotionType.Health, 1)]
	[InlineData(PotionType.Energy, 0)]
	public void PotionCountsAsAHealthPotionOnlyWhenItIsOne(PotionType type, int healthCounted)
	{
		Map map = MakeLevel();
		MakeHero();
		Potion potion = MakePickup<Potion>("Potion");
		potion.potionType = type;
		potion.Restart(20.5f, 20.5f, 0f, 0f, 0f);
		Scoring.perMapPotionsUsed = Scoring.perMapHealthUsed = 0;

		potion.Pickup();

		Assert.Equal(1, Scoring.perMapPotionsUsed);
		Assert.Equal(healthCounted, Scoring.perMapHealthUsed);
	}

	// J11/J12 rule (Map.MakeCoinsAround, Map.AttacksAndDrops.cs:626-659, called when a statue breaks): each open tile
	// around gets a coin that starts most of the way to the tile and flies on out toward it (the
	// statue's own tile, at no distance, has no direction to check).
	[Fact]
	public void CoinsAroundABrokenStatueFlyOutTowardTheirTiles()
	{
		Map map = MakeLevel();
		map.coinsBlue = CoinPool(0); map.coinsGreen = CoinPool(0); map.coinsGold = CoinPool(0);
		map.coinsSilver = CoinPool(0); map.coinsBronze = CoinPool(9);

		map.MakeCoinsAround(20.5f, 20.5f, 3, 3, 0);

		int checkedCoins = 0;
		foreach (Coin coin in map.coinsBronze)
		{
			Vector2 velocity = new Vector2(Field(coin, "xI"), Field(coin, "zI"));
			Vector2 toTile = new Vector2(coin.x - 20.5f - velocity.x * .06f, coin.z - 20.5f - velocity.y * .06f);
			if (!coin.gameObject.active || toTile.magnitude < 0.1f)
				continue;
			checkedCoins++;
			Assert.Equal(0f, velocity.x * toTile.y - velocity.y * toTile.x, 3);
			Assert.True(velocity.x * toTile.x + velocity.y * toTile.y > 0f, "the coin flies away from the statue");
		}
		Assert.Equal(8, checkedCoins);
	}

	static float Field(Pickupable pickup, string name)
	{
		return (float)typeof(Pickupable).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pickup);
	}

	Coin[] CoinPool(int count)
	{
		Coin[] pool = new Coin[count];
		for (int i = 0; i < count; i++)
			pool[i] = MakePickup<Coin>("Coin" + i);
		return pool;
	}

	static int ThrownGold(Map map)
	{
		int gold = 0;
		foreach (Coin[] pool in new[] { map.coinsBlue, map.coinsGreen, map.coinsGold, map.coinsSilver, map.coinsBronze })
			foreach (Coin coin in pool)
				if (coin.gameObject.active)
					gold += coin.worth;
		return gold;
	}

	// J12 rule (SoulShard.cs:25-45, Hero.ChargeShards): charge adds up to maxCharge, the fill is
	// charge/maxCharge, the cost is baseCost + floor(baseCost*charge/50*0.6)*5; a full shard is what
	// the hero's death looks for; a reset raises the cap by a third, rounded up to 5.
	[Fact]
	public void SoulShardChargesUpToItsCapAndPricesItsCharge()
	{
		MakeLevel();
		Hero hero = MakeHero();
		SoulShard shard = MakeItem<SoulShard>(ItemType.None, 1250);
		shard.unlockableType = UnlockableType.SoulShard;
		shard.shardType = SoulShardType.Respawn;
		Assert.True(hero.PickupItem(shard));
		hero.GearHasChanged();

		hero.ChargeShards(25);
		Assert.Equal(25, shard.GetCharge());
		Assert.Equal(0.625f, shard.GetChargeM());
		Assert.Equal(1250 + 375 * 5, shard.cost);
		Assert.Null(hero.GetInventory().GetRespawnShardFull());

		hero.ChargeShards(25);
		Assert.Equal(40, shard.GetCharge());
		Assert.Equal(1f, shard.GetChargeM());
		Assert.Equal(1250 + 600 * 5, shard.cost);
		Assert.Same(shard, hero.GetInventory().GetRespawnShardFull());

		shard.ResetCharge();
		Assert.Equal(0, shard.GetCharge());
		Assert.Equal(55, shard.GetMaxCharge());
	}

	// J12 with J13 (SwagSack.cs:43-68, Hero.PickupItem): a picked-up sack puts its item into the
	// first free bag slot and saves the inventory; with the bag full the sack stays on the map.
	[Fact]
	public void SwagSackItemGoesIntoTheBagUnlessTheBagIsFull()
	{
		Map map = MakeLevel();
		Hero hero = MakeHero();
		Item ring = MakeItem<Item>(ItemType.Ring, 100);
		ring.unlockableID = 4;
		hero.GetInventory().AddItem(MakeItem<Item>(ItemType.Ring, 100), 1);
		SwagSack sack = MakePickup<SwagSack>("SwagSack");
		sack.Setup();

		sack.Restart(20.5f, 20.5f, 0f, 0f, 10.23f);
		sack.SetItem(ring);
		EngineHost.Run(90);
		map.CheckPickupables(sack.x, sack.z, 1f, 3f);

		Assert.Same(ring, hero.GetInventory().GetItem(0));
		Assert.False(sack.gameObject.active);
		Assert.Equal(4, P31Prefs.GetInt("Saved_Inventory_BladeMaster_0"));

		for (int slot = 2; slot < 12; slot++)
			hero.GetInventory().AddItem(MakeItem<Item>(ItemType.Ring, 100), slot);
		Item amulet = MakeItem<Item>(ItemType.Amulet, 100);
		sack.Restart(20.5f, 20.5f, 0f, 0f, 10.23f);
		sack.SetItem(amulet);
		EngineHost.Run(90);
		map.CheckPickupables(sack.x, sack.z, 1f, 3f);

		Assert.True(sack.gameObject.active);
		Assert.False(hero.GetInventory().HasItem(amulet));
	}
}
