using UnityEngine;
using Xunit;

public class ShopTests : ItemJobsTest
{
	/// <summary>
	/// The map's shop offers as Map.CollectItems leaves them: four cheap items and eight special ones,
	/// each a ring of the given cost.
	/// </summary>
	static void StockMap(Map map, int cost)
	{
		map.cheapItems = new Item[4];
		map.specialItems = new Item[8];
		foreach (Item[] offers in new[] { map.cheapItems, map.specialItems })
			for (int i = 0; i < offers.Length; i++)
			{
				offers[i] = MakeItem<Item>(ItemType.Ring, cost);
				offers[i].heroType = HeroType.All;
			}
	}

	static int ShopSlotOf(ShopKeeper keeper, Item item)
	{
		for (int slot = 0; slot < 16; slot++)
			if (keeper.GetItem(slot) == item)
				return slot;
		return -1;
	}

	/// <summary>The level's shop keeper NPC (an animated object) at the given place.</summary>
	static ShopKeeper MakeShopKeeper(float x, float z)
	{
		GameObject keeperObject = new GameObject("ShopKeeper", typeof(Animation));
		keeperObject.transform.position = new Vector3(x, 0f, z);
		ShopKeeper keeper = keeperObject.AddComponent<ShopKeeper>();
		keeper.x = x;
		keeper.z = z;
		return keeper;
	}

	/// <summary>A level with a stocked map, the hero at (20, 20) and the shop keeper beside him, started.</summary>
	ShopKeeper MakeShop(out BladeMaster hero, out Map map)
	{
		map = MakeLevel();
		StockMap(map, 100);
		hero = MakeHero();
		hero.x = hero.z = 20f;
		ShopKeeper keeper = MakeShopKeeper(21f, 20f);
		EngineHost.Step();
		return keeper;
	}

	// J14: the hero wakes the sleeping shop keeper (ShopKeeper.Use, :490-537); 1.5 s later the shop
	// opens (Interface.OpenShopInterface; PrpgInterface.SwitchToShop :211-223, SceneController.OpenShop
	// :292-321); a shop item dropped on an empty bag slot is bought at its full price
	// (PrpgShop.HandleDrop -> ShopKeeper.ExchangeItems/BuyItem). Back closes the shop (PrpgShop.cs:181-188)
	// and CloseShop saves the stock (SceneController.cs:323-369; ShopKeeper.SaveStock :369-404).
	[Fact]
	public void HeroWakesTheShopKeeperBuysAnItemAndClosingSavesTheStock()
	{
		// The catalogue's sword and amulet stock the shop (Map.CollectItems); the keeper stands in the
		// start piece beside the hero.
		LevelScene level = new LevelScene
		{
			contentItems = new Item[]
			{
				LevelBuild.Prefab<Item>("Sword", i => { i.itemType = ItemType.PrimaryWeapon; i.unlockableType = UnlockableType.Sword; i.heroType = HeroType.BladeMaster; i.itemDropChance = 2f; }),
				LevelBuild.Prefab<Item>("Amulet", i => { i.itemType = ItemType.Amulet; i.unlockableType = UnlockableType.Amulet; i.heroType = HeroType.BladeMaster; i.itemDropChance = 2f; })
			},
			startPieceContent = piece =>
			{
				GameObject go = LevelBuild.Object("ShopKeeper", piece);
				go.transform.localPosition = LevelScene.InPiece(242.5f, 63.5f);
				LevelBuild.Add<Animation>(go);
				LevelBuild.Add<ShopKeeper>(go);
			}
		}.Load();
		PrpgInterface ui = MakeInterface();
		ShopKeeper keeper = (ShopKeeper)Object.FindObjectOfType(typeof(ShopKeeper));
		Inventory.gold = 1000;
		LevelScene.RunFor(7.1f);

		keeper.Use();
		LevelScene.RunFor(1.6f);
		Assert.True(SceneController.isShopOpen);
		Item offer = keeper.GetItem(0);
		Assert.True(ui.shop.ValidateDrop(ItemSource.Inventory, 0, ItemSource.Shop, 0));
		ui.shop.HandleDrop(ItemSource.Inventory, 0, ItemSource.Shop, 0);

		Assert.Same(offer, level.hero.GetInventory().GetItem(0));
		Assert.Equal(1000 - offer.cost, Inventory.gold);
		EngineHost.SetKey(Platform.BackButton, true);
		EngineHost.Step();
		Assert.False(SceneController.isShopOpen);
		Assert.Equal(-1, P31Prefs.GetInt("Saved_ShopKeeperStock_BladeMaster_0"));
		Assert.Equal(keeper.GetItem(1).unlockableID, P31Prefs.GetInt("Saved_ShopKeeperStock_BladeMaster_1"));
	}

	// J14 rule (ShopKeeper.cs:669-710, 921-950): an item sells for its cost if it was bought in a shop
	// and for a quarter of it otherwise, and the shop sells it back at that same price.
	[Theory]
	[InlineData(false, 101, 25)]
	[InlineData(true, 101, 101)]
	public void ShopPaysAndAsksCostForShopItemsAndAQuarterOtherwise(bool boughtInShop, int cost, int price)
	{
		BladeMaster hero;
		Map map;
		ShopKeeper keeper = MakeShop(out hero, out map);
		Item ring = MakeItem<Item>(ItemType.Ring, cost);
		ring.isShopItem = boughtInShop;
		hero.GetInventory().AddItem(ring, 5);
		int freeShopSlot = 15;
		Assert.Null(keeper.GetItem(freeShopSlot));
		Inventory.gold = 10;

		Assert.True(keeper.ExchangeItems(freeShopSlot, 5, true));
		Assert.Equal(10 + price, Inventory.gold);
		Assert.Null(hero.GetInventory().GetItem(5));
		int shopSlot = ShopSlotOf(keeper, ring);
		Assert.InRange(shopSlot, 0, 14);

		Assert.True(keeper.ExchangeItems(shopSlot, 9, false));
		Assert.Equal(10, Inventory.gold);
		Assert.Same(ring, hero.GetInventory().GetItem(9));
	}

	// J14 rule (ShopKeeper.cs:809-851): a shop item dropped on a carried item, with the bag full,
	// swaps the two and the hero pays the price less what his item sells for (100 - 100/4); short of
	// that sum the trade is refused and nothing moves.
	[Theory]
	[InlineData(80, true, 5)]
	[InlineData(74, false, 74)]
	public void SwapWithAFullBagPaysTheDifference(int gold, bool trades, int goldAfter)
	{
		BladeMaster hero;
		Map map;
		ShopKeeper keeper = MakeShop(out hero, out map);
		for (int slot = 0; slot < 12; slot++)
			hero.GetInventory().AddItem(MakeItem<Item>(ItemType.Ring, 100), slot);
		Item carried = hero.GetInventory().GetItem(4);
		Item offer = keeper.GetItem(0);
		Inventory.gold = gold;

		bool traded = keeper.ExchangeItems(0, 4, false);

		Assert.Equal(trades, traded);
		Assert.Equal(goldAfter, Inventory.gold);
		Assert.Same(traded ? offer : carried, hero.GetInventory().GetItem(4));
		Assert.Same(traded ? carried : offer, keeper.GetItem(0));
	}

	// J14 rule (ShopKeeper.cs:369-404, 254-330): the stock is saved per hero type (id, level,
	// variation, bought flag, a soul shard's charge); a later shop keeper of the same hero loads it
	// from the content catalogue instead of rolling new stock.
	[Fact]
	public void SavedStockLoadsBackIntoTheNextShop()
	{
		ItemRingRandom ringTemplate = MakeItem<ItemRingRandom>(ItemType.Ring, 0);
		SoulShard shardTemplate = MakeItem<SoulShard>(ItemType.None, 1250);
		shardTemplate.unlockableType = UnlockableType.SoulShard;
		Map map = MakeLevel(ringTemplate, shardTemplate);
		StockMap(map, 100);
		ContentController content = SingletonLoader.GetContentController();
		Item ring = content.GetUnlockableItem(0);
		ring.heroType = HeroType.All;
		ring.SetupValuesAtLevelAndVariation(6, 3);
		ring.SetToShopItem();
		Item shard = content.GetUnlockableItem(1);
		shard.heroType = HeroType.All;
		shard.SetMaxCharge(55);
		shard.SetCharge(12);
		map.cheapItems[0] = map.cheapItems[2] = ring;
		map.cheapItems[1] = map.cheapItems[3] = shard;
		map.specialItems = new Item[0];
		MakeHero();
		ShopKeeper first = MakeShopKeeper(10f, 10f);
		EngineHost.Step();
		first.SaveStock();

		Assert.True(ShopKeeper.HasSavedItems);
		Assert.Equal(0, P31Prefs.GetInt("Saved_ShopKeeperStock_BladeMaster_0"));
		Assert.Equal(1, P31Prefs.GetInt("Saved_ShopKeeperStock_BladeMaster_1"));
		Assert.Equal(-1, P31Prefs.GetInt("Saved_ShopKeeperStock_BladeMaster_2"));
		Map.heroType = HeroType.DarkRanger;
		Assert.False(ShopKeeper.HasSavedItems);
		Map.heroType = HeroType.BladeMaster;

		ShopKeeper next = MakeShopKeeper(12f, 10f);
		EngineHost.Step();

		Item loadedRing = next.GetItem(0);
		Assert.IsType<ItemRingRandom>(loadedRing);
		Assert.NotSame(ring, loadedRing);
		Assert.Equal(6, loadedRing.randomLevel);
		Assert.Equal(3, loadedRing.randomVariation);
		Assert.True(loadedRing.isShopItem);
		Assert.Equal(ring.cost, loadedRing.cost);
		Assert.Equal(12, next.GetItem(1).GetCharge());
		Assert.Equal(55, next.GetItem(1).GetMaxCharge());
		Assert.False(next.HasItem(2));
	}

	// J14 rule (ShopKeeper.cs:456-460): a new shop offers the soul shard with chance
	// 0.1 + min(0.15 * map number, 0.4), never to a hero who carries one. Over 300 shops with a fixed
	// seed the share must be near that chance.
	[Theory]
	[InlineData(1, false, 0.25f)]
	[InlineData(5, false, 0.50f)]
	[InlineData(5, true, 0f)]
	public void SoulShardIsOfferedWithAChanceGrowingWithTheMapNumber(int mapNumber, bool heroHasShard, float chance)
	{
		Map map = MakeLevel();
		StockMap(map, 100);
		SoulShard shard = MakeItem<SoulShard>(ItemType.None, 1250);
		map.soulShardItem = shard;
		BladeMaster hero = MakeHero();
		if (heroHasShard)
			hero.GetInventory().AddItem(MakeItem<SoulShard>(ItemType.None, 1250));
		GameController.mapsCompleted = mapNumber;
		ShopKeeper[] keepers = new ShopKeeper[300];
		for (int i = 0; i < keepers.Length; i++)
			keepers[i] = MakeShopKeeper(i % 20 + 10f, 10f);
		Random.seed = 42;

		EngineHost.Step();

		int offered = 0;
		foreach (ShopKeeper keeper in keepers)
			if (keeper.HasItem(shard))
				offered++;
		Assert.InRange(offered / 300f, chance - 0.05f, chance + 0.05f);
	}
}
