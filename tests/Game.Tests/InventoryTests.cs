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
	/// The Interface scene (not in this repo) as it arrives after the level start: the PrpgInterface
	/// root (its UI camera) over the HUD, whose one processed control is the inventory button, and
	/// the inventory and shop screens; also the inventory window scene that OpenInventory shows.
	/// </summary>
	internal static PrpgInterface MakeInterface()
	{
		PrpgInterface ui = LevelBuild.Add<PrpgInterface>(LevelBuild.Object("Interface_iPhone"));
		ui.hud = (PrpgHud)Part(typeof(PrpgHud), "Hud", ui);
		ui.hud.children = new Control[] { ui.hud.inventoryButton };
		ui.inventory = (PrpgInventory)Part(typeof(PrpgInventory), "Inventory", ui);
		ui.shop = (PrpgShop)Part(typeof(PrpgShop), "Shop", ui);
		ui.notificationBar = ui.hud.notificationBar;
		ui.children = new Control[] { ui.hud, ui.inventory, ui.shop };
		ui.gameObject.active = true;
		Part(typeof(InventoryWindow), "InventoryWindow_Crypt", ui);
		return ui;
	}

	/// <summary>
	/// An object of those scenes, with a mesh (a tool tip with its sprite text): each control, tool
	/// tip, particle emitter, sprite text or text sheet its scripts link to is an object of its own,
	/// made the same way before they wake. A plain Control link takes a Panel, a margin is zero, a
	/// link to the interface takes ui; the screens are linked above.
	/// </summary>
	static Component Part(System.Type type, string name, PrpgInterface ui)
	{
		GameObject go = LevelBuild.Object(name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		if (type == typeof(ToolTip))
			go.AddComponent<SpriteText>();
		go.AddComponent(type);
		foreach (Component script in go.GetComponents(typeof(MonoBehaviour)))
		{
			LevelBuild.SerializedDefaults(script);
			foreach (FieldInfo field in script.GetType().GetFields())
			{
				System.Type link = field.FieldType == typeof(Control) ? typeof(Panel) : field.FieldType;
				if (link == typeof(PrpgInterface))
					field.SetValue(script, ui);
				else if (link == typeof(Margin))
					field.SetValue(script, new Margin(0f));
				else if (field.GetValue(script) == null && !link.IsSubclassOf(typeof(InterfaceInventory)) && (link.IsSubclassOf(typeof(Control))
					|| link == typeof(ToolTip) || link == typeof(ParticleEmitter) || link == typeof(SpriteText) || link == typeof(TextSheet)))
					field.SetValue(script, Part(link, field.Name, ui));
			}
		}
		go.active = true;
		return go.GetComponent(type);
	}
}

public class InventoryTests : ItemJobsTest
{
	static Item MakeAmulet(int hpBonus, float hpMultiplier)
	{
		Item amulet = MakeItem<Item>(ItemType.Amulet, 100);
		amulet.HPBonus = hpBonus;
		amulet.HPMultiplier = hpMultiplier;
		return amulet;
	}

	// J13: the HUD's inventory button opens the inventory (PrpgHud.cs:516-519; PrpgInterface.cs:183-197,
	// SceneController.OpenInventory :197-237). There an amulet dropped from the bag on the amulet slot
	// is equipped (the slot passes itself first, the dragged slot second: InventorySlot.cs:93-97) and
	// the discard area throws a ring away (PrpgInventory.cs:349-376); the BladeMaster's health follows
	// the gear: (35 + 4.2L + sqrt(10L) + HP bonus) * HP multiplier (BladeMaster.cs:300), at level 0
	// (35 + 10) * 1.5. Back closes it (PrpgInventory.cs:183-189) and CloseInventory saves the bag
	// (SceneController.cs:243-286).
	[Fact]
	public void HudButtonOpensTheInventoryWhereAnAmuletIsEquippedAndClosingSavesTheBag()
	{
		LevelScene level = new LevelScene().Load();
		PrpgInterface ui = MakeInterface();
		Item amulet = MakeAmulet(10, 1.5f);
		amulet.unlockableID = 4;
		Inventory bag = level.hero.GetInventory();
		bag.AddItem(amulet, 3);
		bag.AddItem(MakeItem<Item>(ItemType.Ring, 0), 5);
		EngineHost.Step();

		ui.hud.inventoryButton.SimulatePress(true);
		ui.hud.inventoryButton.SimulatePress(false);
		EngineHost.Step();
		Assert.True(SceneController.isPaused);
		ui.inventory.HandleDrop(ItemSource.Inventory, 14, ItemSource.Inventory, 3);
		ui.inventory.HandleDiscard(5);

		Assert.Same(amulet, bag.GetAmulet());
		Assert.Null(bag.GetItem(5));
		Assert.Equal(67, level.hero.maxHealth);
		Assert.Equal(1, P31Prefs.GetInt("PlayerHelp_HasEquippedItem"));
		EngineHost.SetKey(Platform.BackButton, true);
		EngineHost.Step();
		Assert.False(SceneController.isPaused);
		Assert.Equal(4, P31Prefs.GetInt("Saved_Inventory_BladeMaster_14"));
		Assert.Equal(-1, P31Prefs.GetInt("Saved_Inventory_BladeMaster_3"));
		Assert.Equal(-1, P31Prefs.GetInt("Saved_Inventory_BladeMaster_5"));
	}

	// J13 rule (Item.cs:581-614): which slot takes which item type. 0-11 bag, 12 primary, 13
	// secondary (a BladeMaster's weapons fit both), 14 amulet, 15 ring, trinkets in 14 or 15.
	[Theory]
	[InlineData(ItemType.SecondaryWeapon, HeroType.BladeMaster, 12, true)]
	[InlineData(ItemType.PrimaryWeapon, HeroType.DarkRanger, 12, true)]
	[InlineData(ItemType.Amulet, HeroType.All, 14, true)]
	[InlineData(ItemType.Trinket, HeroType.All, 15, true)]
	[InlineData(ItemType.Ankh, HeroType.All, 11, true)]
	[InlineData(ItemType.SecondaryWeapon, HeroType.BattleMage, 12, false)]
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

	// J13 rule (PrpgInterface.SwitchToInventory :183-201; SceneController.OpenInventory :197-237): while
	// a full respawn shard revives the hero (Hero.Death :1865-1875, Respawn :1767-1790), his health is
	// spent, so the inventory does not open, and the HUD stays shown.
	[Fact]
	public void InventoryButtonWhileTheHeroRespawnsLeavesTheHudShown()
	{
		LevelScene level = new LevelScene { startPieceContent = piece => LevelScene.Spikes(piece, 243.5f, 63.5f) }.Load();
		PrpgInterface ui = MakeInterface();
		level.hero.GetInventory().AddItem(DeathTests.RespawnShard(40), 0);
		EngineHost.Step();
		level.hero.health = 1;
		level.WalkHeroEastTo(243.5f - 1.4f);
		for (int frame = 0; frame < 300 && level.hero.health > 0; frame++)
			EngineHost.Step();
		Assert.True(level.hero.health <= 0, "the spikes hit the hero");

		ui.hud.inventoryButton.SimulatePress(true);
		ui.hud.inventoryButton.SimulatePress(false);
		EngineHost.Step();

		Assert.Equal(InterfaceMode.Hud, ui.mode);
		Assert.True(ui.hud.IsVisible);
	}

	// J13 rule (CroppingBars.Enable, as the inventory opens, PrpgInterface.SwitchToInventory): the
	// bars fill only a screen wider than the platform's view; on a screen of the platform's own
	// aspect (960 by 640 here, as AndroidPhone) they stay off.
	[Fact]
	public void CroppingBarsStayOffOnAScreenOfThePlatformsAspect()
	{
		Platform._currentPlatform = PlatformType.AndroidPhone;
		GameObject bars = new GameObject("CroppingBars");
		bars.AddComponent<CroppingBars>();
		try
		{
			CroppingBars.Enable();

			Assert.Equal(2, bars.transform.childCount);
			Assert.False(bars.transform.GetChild(0).gameObject.active);
			Assert.False(bars.transform.GetChild(1).gameObject.active);
		}
		finally
		{
			Object.DestroyImmediate(bars);
		}
	}
}
