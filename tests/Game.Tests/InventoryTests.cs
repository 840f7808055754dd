using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The base of the pickup, inventory, item and shop tests: builds what the level scenes hold for these
/// jobs (map with ground tiles, level generator, effects and content controllers, the BladeMaster hero)
/// and resets the static state they read.
/// </summary>
public abstract class ItemJobsTest : GameTest
{
	protected ItemJobsTest()
	{
		// Statics that would still point into a previous test's scene (EngineHost.Reset forgets the
		// objects without destroying them); the map keeps its hero in a private static (Map.cs:223).
		SingletonLoader.Clear();
		typeof(Map).GetField("hero", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Interface.ClearDelegates();
		ShopKeeper.activeKeeper = false;
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.BladeMaster;
		GameController.mapsCompleted = 0;
		GameController.GetTreasureLevel();
		GameController.SetTreasureLevel(1);
		GameController.SetItemDropsLevel(1);
		Inventory.gold = 0;
	}

	/// <summary>
	/// The level: map (40 by 40 tiles, ground from 5 to 34), level generator, effects controller with
	/// its particle emitters, the content controller with the given catalogue, and the first scene's
	/// scoring reset.
	/// </summary>
	protected static Map MakeLevel(params Item[] catalogue)
	{
		new GameObject("ScoringClearOnAwake").AddComponent<ScoringClearOnAwake>();
		new GameObject("LevelGenerator").AddComponent<LevelGenerator>();

		GameObject contentObject = new GameObject("ContentController");
		contentObject.active = false;
		contentObject.AddComponent<ContentController>().items = catalogue;
		contentObject.active = true;

		GameObject effectsObject = new GameObject("EffectsController");
		effectsObject.active = false;
		EffectsController effects = effectsObject.AddComponent<EffectsController>();
		foreach (FieldInfo field in typeof(EffectsController).GetFields())
			if (field.FieldType == typeof(ParticleEmitter))
			{
				GameObject emitter = new GameObject(field.Name, typeof(ParticleAnimator));
				field.SetValue(effects, emitter.AddComponent<ParticleEmitter>());
			}
			else if (field.FieldType.IsArray)
				field.SetValue(effects, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
		effectsObject.active = true;

		GameObject mapObject = new GameObject("Map");
		mapObject.active = false;
		Map map = mapObject.AddComponent<Map>();
		map.heroLightGround = new GameObject("HeroLightGround").AddComponent<Light>();
		map.heroLightEnemies = new GameObject("HeroLightEnemies").AddComponent<Light>();
		map.damageTexts = new DamageText[0];
		map.coinsBronze = map.coinsGreen = map.coinsSilver = map.coinsGold = map.coinsBlue = new Coin[0];
		map.swagSacks = new SwagSack[0];
		map.ankhs = new Ankh[0];
		mapObject.active = true;
		map.SetupTiles(40, 40);
		for (int row = 5; row < 35; row++)
			for (int col = 5; col < 35; col++)
				map.MakeTileGround(row, col);
		return map;
	}

	/// <summary>
	/// The hero scene's BladeMaster at level 1 with its two weapon objects; its inventory is loaded
	/// from the prefs.
	/// </summary>
	protected static BladeMaster MakeHero()
	{
		GameObject heroObject = new GameObject("HeroBladeMaster");
		heroObject.active = false;
		BladeMaster hero = heroObject.AddComponent<BladeMaster>();
		hero.primaryWeapon = new GameObject("PrimaryWeapon", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Weapon>();
		hero.secondaryWeapon = new GameObject("SecondaryWeapon", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Weapon>();
		heroObject.active = true;
		hero.SetLevel(1);
		hero.GetInventory();
		return hero;
	}

	/// <summary>An item object as the content scene holds it.</summary>
	protected static T MakeItem<T>(ItemType type, int cost) where T : Item
	{
		T item = new GameObject(typeof(T).Name + " " + type).AddComponent<T>();
		item.itemType = type;
		item.cost = cost;
		return item;
	}

	/// <summary>
	/// Gives an inventory or shop screen its tool tips (hidden objects) and its item stats text (a
	/// sprite text with no text sheet, so it keeps the text without drawing it).
	/// </summary>
	protected static void WireScreen(InterfaceInventory screen)
	{
		foreach (FieldInfo field in screen.GetType().GetFields())
			if (field.FieldType == typeof(ToolTip))
			{
				GameObject tip = new GameObject(field.Name);
				tip.active = false;
				field.SetValue(screen, tip.AddComponent<ToolTip>());
			}
		GameObject stats = new GameObject("ItemStats", typeof(MeshFilter), typeof(MeshRenderer));
		stats.active = false;
		SpriteTextControl control = stats.AddComponent<SpriteTextControl>();
		control.spriteText = stats.AddComponent<SpriteText>();
		screen.GetType().GetField("itemStats").SetValue(screen, control);
	}
}

public class InventoryTests : ItemJobsTest
{
	static PrpgInventory MakeInventoryScreen()
	{
		GameObject screenObject = new GameObject("PrpgInventory");
		screenObject.active = false;
		PrpgInventory screen = screenObject.AddComponent<PrpgInventory>();
		screen.slots = new InventorySlot[0];
		WireScreen(screen);
		screenObject.active = true;
		return screen;
	}

	static Item MakeAmulet(int hpBonus, float hpMultiplier)
	{
		Item amulet = MakeItem<Item>(ItemType.Amulet, 100);
		amulet.HPBonus = hpBonus;
		amulet.HPMultiplier = hpMultiplier;
		return amulet;
	}

	// J13: the inventory screen equips an amulet dropped from the bag on the amulet slot (the slot
	// passes itself first, the dragged slot second: InventorySlot.cs:93-97), and the discard area
	// throws it away (PrpgInventory.cs:349-376). The BladeMaster's health follows the gear:
	// (35 + 4.2L + sqrt(10L) + HP bonus) * HP multiplier (BladeMaster.cs:300).
	[Fact]
	public void InventoryScreenEquipsAndDiscardsAnAmulet()
	{
		MakeLevel();
		BladeMaster hero = MakeHero();
		Item amulet = MakeAmulet(10, 1.5f);
		hero.GetInventory().AddItem(amulet, 3);
		PrpgInventory screen = MakeInventoryScreen();

		screen.HandleDrop(ItemSource.Inventory, 14, ItemSource.Inventory, 3);

		Assert.Same(amulet, hero.GetInventory().GetAmulet());
		Assert.Null(hero.GetInventory().GetItem(3));
		Assert.Equal(78, hero.maxHealth);
		Assert.Equal(1, P31Prefs.GetInt("PlayerHelp_HasEquippedItem"));

		screen.HandleDiscard(14);

		Assert.Null(hero.GetInventory().GetAmulet());
		Assert.False(hero.GetInventory().HasItem(amulet));
		Assert.Equal(42, hero.maxHealth);
	}

	// J13 rule (Item.cs:581-614): which slot takes which item type. 0-11 bag, 12 primary, 13
	// secondary (a BladeMaster's weapons fit both), 14 amulet, 15 ring, trinkets in 14 or 15.
	[Theory]
	[InlineData(ItemType.PrimaryWeapon, HeroType.DarkRanger, 12, true)]
	[InlineData(ItemType.PrimaryWeapon, HeroType.DarkRanger, 13, false)]
	[InlineData(ItemType.SecondaryWeapon, HeroType.BladeMaster, 12, true)]
	[InlineData(ItemType.SecondaryWeapon, HeroType.BattleMage, 12, false)]
	[InlineData(ItemType.Amulet, HeroType.All, 14, true)]
	[InlineData(ItemType.Amulet, HeroType.All, 15, false)]
	[InlineData(ItemType.Ring, HeroType.All, 14, false)]
	[InlineData(ItemType.Trinket, HeroType.All, 15, true)]
	[InlineData(ItemType.Ankh, HeroType.All, 11, true)]
	[InlineData(ItemType.Ankh, HeroType.All, 12, false)]
	public void ItemsFitOnlyTheirSlots(ItemType type, HeroType heroType, int slot, bool fits)
	{
		Item item = MakeItem<Item>(type, 0);
		item.heroType = heroType;

		Assert.Equal(fits, item.CanMoveTo(slot));
	}

	// J13 rule (Inventory.SwapItems): a swap moves both items, so each must fit the other's slot, and
	// the hero may not be left without a weapon (slot 12; slot 13 unless a BattleMage, as in
	// ShopKeeper.IsExchangeValid).
	[Theory]
	[InlineData(15, 2, ItemType.Ring, ItemType.Amulet, HeroType.BladeMaster, false)]
	[InlineData(15, 2, ItemType.Ring, ItemType.Trinket, HeroType.BladeMaster, true)]
	[InlineData(12, 2, ItemType.PrimaryWeapon, ItemType.None, HeroType.BladeMaster, false)]
	[InlineData(13, 2, ItemType.SecondaryWeapon, ItemType.None, HeroType.DarkRanger, false)]
	[InlineData(13, 2, ItemType.SecondaryWeapon, ItemType.None, HeroType.BattleMage, true)]
	[InlineData(12, 13, ItemType.PrimaryWeapon, ItemType.SecondaryWeapon, HeroType.BladeMaster, true)]
	public void SwapsNeedBothItemsToFitAndKeepTheWeapons(int slotA, int slotB, ItemType typeA, ItemType typeB, HeroType heroType, bool swaps)
	{
		Map.heroType = heroType;
		Inventory inventory = new Inventory(null);
		Item a = MakeItem<Item>(typeA, 0);
		a.heroType = heroType;
		Item b = typeB == ItemType.None ? null : MakeItem<Item>(typeB, 0);
		if (b != null)
			b.heroType = heroType;
		inventory.SetItems(new Item[16]);
		Assert.True(inventory.AddItem(a, slotA));
		if (b != null)
			Assert.True(inventory.AddItem(b, slotB));

		Assert.Equal(swaps, inventory.IsSwapValidQuiet(slotA, slotB));
		inventory.SwapItems(slotA, slotB);

		Assert.Same(swaps ? b : a, inventory.GetItem(slotA));
		Assert.Same(swaps ? a : b, inventory.GetItem(slotB));
	}

	// J13/J19 rule (Scoring.RegisterWeaponChanged, CheckResistantToChange): a weapon swapped in the
	// inventory costs RESISTANT TO CHANGE ("fight through a map without ever changing your weapons")
	// for that map only; a swap within the bag does not count.
	[Fact]
	public void SwappingAWeaponCostsResistantToChangeForThatMapOnly()
	{
		const int RESISTANT_TO_CHANGE = 49;
		AchievementTests.FreshPlayer();
		Map.heroType = HeroType.BladeMaster;
		Inventory inventory = new Inventory(null);
		inventory.SetItems(new Item[16]);
		foreach (ItemType type in new[] { ItemType.PrimaryWeapon, ItemType.SecondaryWeapon, ItemType.Ring, ItemType.Ring })
			MakeItem<Item>(type, 0).heroType = HeroType.BladeMaster;
		Item[] made = (Item[])Object.FindObjectsOfType(typeof(Item));
		inventory.AddItem(made[0], 12);
		inventory.AddItem(made[1], 13);
		inventory.AddItem(made[2], 0);
		inventory.AddItem(made[3], 1);

		inventory.SwapItems(0, 1);
		inventory.SwapItems(12, 13);
		Scoring.perMapKills = 1;
		Scoring.RegisterEndLevel(DoorType.ContinueDoor);
		Assert.False(Scoring.gameAchievementsCache[RESISTANT_TO_CHANGE]);

		Scoring.SetInitialLevelStats();
		inventory.SwapItems(0, 1);
		Scoring.perMapKills = 1;
		Scoring.RegisterEndLevel(DoorType.ContinueDoor);
		Assert.True(Scoring.gameAchievementsCache[RESISTANT_TO_CHANGE]);
	}

	// J13 rule (Inventory.cs header): totals come from the equipped slots 12-15 only; flat values and
	// chances add up, multipliers (factors around 1) multiply; the primary-only hit leaves out the
	// secondary weapon.
	[Fact]
	public void TotalsAddAndMultiplyTheEquippedItemsOnly()
	{
		Inventory inventory = new Inventory(null);
		Item sword = MakeItem<Item>(ItemType.PrimaryWeapon, 0);
		sword.damage = 10; sword.criticalChance = 0.1f; sword.damageMultiplier = 1.2f; sword.HPBonus = 1;
		Item axe = MakeItem<Item>(ItemType.SecondaryWeapon, 0);
		axe.damage = 7; axe.damageMultiplier = 1.5f;
		Item amulet = MakeAmulet(10, 1.5f);
		amulet.criticalChance = 0.05f;
		Item ring = MakeItem<Item>(ItemType.Ring, 0);
		ring.HPMultiplier = 1.2f; ring.HPRegen = 2;
		Item carried = MakeAmulet(100, 3f);
		carried.HPRegen = 5; carried.damage = 50;
		inventory.SetItems(new Item[16]);
		inventory.AddItem(sword, 12); inventory.AddItem(axe, 13); inventory.AddItem(amulet, 14);
		inventory.AddItem(ring, 15); inventory.AddItem(carried, 0);

		Assert.Equal(11, inventory.GetTotalHPBonus());
		Assert.Equal(1.8f, inventory.GetTotalHPMultiplier(), 4);
		Assert.Equal(2, inventory.GetTotalHPRegen());
		Assert.Equal(0.15f, inventory.GetTotalCriticalChance(), 4);
		DamageObject both = inventory.GetDamageObject(1f, false, false, true, true);
		Assert.Equal(17, both.damageNormal);
		Assert.Equal(1.8f, both.damageM, 4);
		DamageObject primary = inventory.GetDamageObject(2f, false, false, true, false);
		Assert.Equal(10, primary.damageNormal);
		Assert.Equal(2.4f, primary.damageM, 4);
		Assert.Equal(0.15f, primary.criticalChance, 4);
	}

	// J13 rule (Inventory.GetExpendableGold, used for the shop budget in Map.CollectItems): gold plus
	// what the shop pays for each item the hero may sell, the full cost for a bought item, a quarter
	// otherwise; the weapons the hero cannot give up do not count.
	[Fact]
	public void ExpendableGoldCountsWhatTheShopWouldPay()
	{
		Map.heroType = HeroType.BladeMaster;
		Inventory.gold = 50;
		Inventory inventory = new Inventory(null);
		Item bought = MakeItem<Item>(ItemType.Ring, 200);
		bought.isShopItem = true;
		inventory.SetItems(new Item[16]);
		inventory.AddItem(bought, 0);
		inventory.AddItem(MakeItem<Item>(ItemType.Amulet, 101), 14);
		inventory.AddItem(MakeItem<Item>(ItemType.PrimaryWeapon, 1000), 12);
		inventory.AddItem(MakeItem<Item>(ItemType.SecondaryWeapon, 1000), 13);

		Assert.Equal(50 + 200 + 25, inventory.GetExpendableGold());
	}

	// J13/J20 rule (Hero.SaveInventory/GetInventoryItems, Hero.cs:1281-1350): every slot is saved as
	// the catalogue id with level and variation (and a soul shard's charge), and loading rebuilds the
	// items from the content controller's catalogue at that level and variation.
	[Fact]
	public void SavedInventoryLoadsBackFromTheCatalogue()
	{
		ItemRingRandom ringTemplate = MakeItem<ItemRingRandom>(ItemType.Ring, 0);
		SoulShard shardTemplate = MakeItem<SoulShard>(ItemType.None, 1250);
		shardTemplate.unlockableType = UnlockableType.SoulShard;
		MakeLevel(ringTemplate, shardTemplate);
		BladeMaster hero = MakeHero();
		ContentController content = SingletonLoader.GetContentController();
		Item ring = content.GetUnlockableItem(0);
		ring.SetupValuesAtLevelAndVariation(7, 2);
		Item shard = content.GetUnlockableItem(1);
		shard.SetMaxCharge(55);
		shard.SetCharge(30);
		hero.GetInventory().AddItem(ring, 15);
		hero.GetInventory().AddItem(shard, 4);

		hero.SaveInventory();
		Item[] loaded = hero.GetInventoryItems();

		Assert.Null(loaded[0]);
		Assert.IsType<ItemRingRandom>(loaded[15]);
		Assert.NotSame(ring, loaded[15]);
		Assert.Equal(7, loaded[15].randomLevel);
		Assert.Equal(2, loaded[15].randomVariation);
		Assert.Equal(ring.cost, loaded[15].cost);
		Assert.Equal(30, loaded[4].GetCharge());
		Assert.Equal(55, loaded[4].GetMaxCharge());
	}
}
