using UnityEngine;
using Xunit;

public class UnlockTests : GameTest
{
	public UnlockTests()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.BladeMaster;
	}

	static T Child<T>(T component, GameObject parent) where T : Component
	{
		component.transform.parent = parent.transform;
		return component;
	}

	/// <summary>A tile prefab of the unlock screens: name and cost texts, icon, overlays and the unlock button.</summary>
	static T TilePrefab<T>() where T : UnlockableObject
	{
		GameObject go = WorldMapScene.Inactive("UnlockableTile");
		T tile = go.AddComponent<T>();
		tile.descriptionText = Child(WorldMapScene.NewText("TileName"), go);
		tile.costText = Child(WorldMapScene.NewText("TileCost"), go);
		tile.icon = Child(WorldMapScene.NewSprite("TileIcon"), go);
		tile.icon.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		tile.lockedOverlay = Child(new GameObject("Locked").transform, go).gameObject;
		tile.selectedOverlay = Child(new GameObject("Selected").transform, go).gameObject;
		tile.unlockButton = Child(WorldMapScene.NewButton<ButtonUnlock>("TileUnlock"), go);
		tile.unlockButton.unlockableObject = tile;
		EngineHost.MakePrefab(go);
		return tile;
	}

	static Item Weapon(UnlockableType type, ElementType element, int cost, int requiredAdventure)
	{
		Item item = new GameObject(type + "_" + element).AddComponent<Item>();
		item.unlockableType = type;
		item.elementType = element;
		item.unlockCost = cost;
		item.requiredAdventure = requiredAdventure;
		item.itemIcon = new Texture2D(64, 64);
		return item;
	}

	/// <summary>The map with the hero's armoury loaded beside it, selling one item; started.</summary>
	static WorldMapScene MapWithArmoury(Item item)
	{
		WorldMapScene scene = WorldMapScene.Load(false);
		scene.map.perkController = WorldMapScene.NewUnlockController<UnlockController>("Perks", new MonoBehaviour[0], null);
		scene.armoury = WorldMapScene.NewUnlockController<UnlockController>("Armoury", new MonoBehaviour[] { item }, TilePrefab<UnlockableObject>());
		EngineHost.Run(2);
		return scene;
	}

	/// <summary>The map's armoury button, then the info fade that opens the armoury (MacroMapController.cs:708-713).</summary>
	static UnlockableObject OpenArmoury(WorldMapScene scene)
	{
		WorldMapScene.Press(scene.armouryButton);
		EngineHost.Run(3);
		Assert.True(scene.armoury.isShowing, "the armoury is open");
		return scene.armoury.scroller.transform.GetChild(0).GetComponent<UnlockableObject>();
	}

	// J6: in the armoury the player presses a weapon tile's unlock button: the weapon is unlocked for
	// the hero (and saved under the hero's key), its price is taken from the gold, and the armoury
	// tip is marked shown (ButtonUnlock.Activate -> UnlockableObject.Unlock -> Item Unlock(true),
	// UnlockController.UnlockCurrent, UnlockController.cs:383-393).
	[Fact]
	public void BuyingAWeaponInTheArmouryUnlocksItForTheHero()
	{
		Item sword = Weapon(UnlockableType.Sword, ElementType.Fire, 300, -1);
		WorldMapScene scene = MapWithArmoury(sword);
		int gold = PlayerData.playerGold;
		Assert.False(((Unlockable)sword).Unlocked());
		UnlockableObject tile = OpenArmoury(scene);

		WorldMapScene.Press(tile.unlockButton);

		Assert.True(((Unlockable)sword).Unlocked());
		Assert.True(ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Fire));
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_UnlockableType_BladeMaster_Sword_ElementType_Fire"));
		Assert.Equal(gold - 300, PlayerData.playerGold);
		Assert.Equal(1, P31Prefs.GetInt("PlayerHelp_HasShownArmouryTip"));
	}

	// J6: the map loads the hero's unlock scene beside it (MacroMapController.cs:198-207); on its perk
	// screen the player presses a perk's and a skin's unlock buttons: the perk is unlocked for the
	// hero, the skin for all and worn, and both prices are taken from the skill points
	// (MacroPerksButton -> OpenPerks :469-479; ButtonUnlock -> UnlockableObject.Unlock or
	// UnlockableSkinObject.cs:10-38 -> PerkController.cs:346-385 AssignHeroTexture;
	// UnlockController.cs:383 UnlockCurrent -> PerkController.cs:446-461 AlterGold).
	[Fact]
	public void BuyingAPerkAndASkinOnThePerkScreenSpendsSkillPoints()
	{
		Perk perk = new GameObject("PerkCriticals").AddComponent<Perk>();
		perk.perkType = PerkType.ImprovedCriticals1;
		perk.unlockCost = 3;
		perk.perkIcon = new Texture2D(64, 64);
		Skin skin = new GameObject("SkinArmour1").AddComponent<Skin>();
		skin.skinType = SkinType.SkinBladeMaster_Armour1;
		skin.unlockCost = 5;
		skin.skinIcon = skin.skinTexture = new Texture2D(64, 64);
		PerkController perks = null;
		EngineHost.levelLoaded = name =>
		{
			Assert.Equal("UnlockController_iPhone_BladeMaster", name);
			perks = WorldMapScene.NewUnlockController<PerkController>("Perks", new MonoBehaviour[0], TilePrefab<UnlockableObject>());
			perks.unlockablePerks = new MonoBehaviour[] { perk, skin };
			perks.unlockableSkinPrefab = TilePrefab<UnlockableSkinObject>();
			perks.hero = new GameObject("HeroBladeMaster", typeof(MeshRenderer)).AddComponent<Hero>();
			perks.hero.unitRenderer = perks.hero.renderer;
			perks.hero.renderer.sharedMaterial = new Material((Shader)null);
			perks.heroParticles = new GameObject("HeroParticles").AddComponent<ParticleEmitter>();
			MeshRenderer fade = new GameObject("HeroFade").AddComponent<MeshRenderer>();
			fade.sharedMaterial = new Material((Shader)null);
			perks.heroFader = fade.gameObject.AddComponent<Fader>();
			WorldMapScene.NewUnlockController<UnlockController>("Armoury", new MonoBehaviour[0], null);
		};
		WorldMapScene scene = WorldMapScene.Load(false);
		EngineHost.Run(3);
		int skills = PlayerData.playerSkills;

		WorldMapScene.Press(scene.perksButton);
		EngineHost.Run(3);
		Assert.True(perks.isShowing, "the perk screen is open");
		using (LogCapture log = new LogCapture())
		{
			for (int i = 0; i < 2; i++)
				WorldMapScene.Press(perks.scroller.transform.GetChild(i).GetComponent<UnlockableObject>().unlockButton);
			EngineHost.Run(60);
			Assert.DoesNotContain("Exception", log.Text);
		}

		Assert.Equal(1, P31Prefs.GetInt("Unlocked_PerkType_BladeMaster_ImprovedCriticals1"));
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_PerkType_SkinBladeMaster_Armour1"));
		Assert.Equal(1, P31Prefs.GetInt("Saved_Hero_Skin_BladeMaster"));
		Assert.Equal("SkinBladeMaster_Armour1", P31Prefs.GetString("Hero_Skin_BladeMaster"));
		Assert.Same(skin.skinTexture, perks.hero.renderer.material.mainTexture);
		Assert.Equal(skills - 8, PlayerData.playerSkills);
	}

	// J6 rule: an item is bought only when the gold covers its price (CanAfford, UnlockController.cs:354),
	// and a bought item is not charged again (UnlockableObject.cs:169-173).
	[Theory]
	[InlineData(300, true, 0)]
	[InlineData(299, false, 299)]
	public void AnItemIsBoughtOnceAndOnlyWithEnoughGold(int gold, bool bought, int goldLeft)
	{
		Item sword = Weapon(UnlockableType.Sword, ElementType.Ice, 300, -1);
		WorldMapScene scene = MapWithArmoury(sword);
		PlayerData.playerGold = gold;
		UnlockableObject tile = OpenArmoury(scene);

		WorldMapScene.Press(tile.unlockButton);
		WorldMapScene.Press(tile.unlockButton);

		Assert.Equal(bought, ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Ice));
		Assert.Equal(goldLeft, PlayerData.playerGold);
	}

	// J6 rule: starting a quest first offers the unlock screens (the confirm dialog, icons held) when
	// an item is locked, affordable and not waiting for an uncompleted quest
	// (UnlockController.HasLockedUnlockables :301-314, MacroMapController.Advance :334-342).
	[Theory]
	[InlineData(-1, false, 1000, true)]
	[InlineData(-1, false, 299, false)]
	[InlineData(2, false, 1000, false)]
	[InlineData(2, true, 1000, true)]
	public void StartingAQuestOffersTheArmouryWhileSomethingCanBeBought(int requiredAdventure, bool questDone, int gold, bool offered)
	{
		if (questDone)
			GameController.AdventureCompleted(HeroType.BladeMaster, requiredAdventure);
		WorldMapScene scene = MapWithArmoury(Weapon(UnlockableType.Axe, ElementType.Poison, 300, requiredAdventure));
		PlayerData.playerGold = gold;

		WorldMapScene.Press(scene.icons[0]);
		EngineHost.Run(2);
		WorldMapScene.Press(scene.start);

		Assert.Equal(offered, scene.map.confirmDialog.isShowing);
		Assert.Equal(!offered, scene.icons[1].isUsable);
	}

	// J6 rule (MacroMapButtonCancel): cancelling the offer of the unlock screens closes the confirm
	// dialog and frees the icons; no quest starts.
	[Fact]
	public void CancellingTheArmouryOfferClosesTheDialogWithoutStartingTheQuest()
	{
		WorldMapScene scene = MapWithArmoury(Weapon(UnlockableType.Axe, ElementType.Poison, 300, -1));
		PlayerData.playerGold = 1000;
		MacroMapButtonCancel cancel = WorldMapScene.NewButton<MacroMapButtonCancel>("CancelButton");
		cancel.macroMap = scene.map;
		cancel.confirmDialog = scene.map.confirmDialog;
		WorldMapScene.Press(scene.icons[0]);
		EngineHost.Run(2);
		WorldMapScene.Press(scene.start);

		WorldMapScene.Press(cancel);
		EngineHost.Run(240);

		Assert.False(scene.map.confirmDialog.isShowing);
		Assert.True(scene.icons[1].isUsable);
		Assert.NotEqual("Loader_iPhone_0_Tundra", Application.loadedLevelName);
	}

	// J6 rule: unlock keys carry the hero for items and perks, not for skins; standard skins are always
	// open; Lock writes -1 (ContentController.cs:177-198, 276-298, 304-330, 382-418).
	[Fact]
	public void UnlocksAreKeptPerHeroExceptSkins()
	{
		Map.heroType = HeroType.BattleMage;
		ContentController.Unlock(UnlockableType.Scroll, ElementType.Ice);
		ContentController.Unlock(PerkType.ImprovedCriticals1);
		ContentController.Unlock(SkinType.SkinBladeMaster_Armour1);

		Assert.Equal(1, P31Prefs.GetInt("Unlocked_UnlockableType_BattleMage_Scroll_ElementType_Ice"));
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_PerkType_BattleMage_ImprovedCriticals1"));
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_PerkType_" + (SkinType.SkinBladeMaster_Armour1)));
		Map.heroType = HeroType.DarkRanger;
		Assert.False(ContentController.IsUnlocked(UnlockableType.Scroll, ElementType.Ice));
		Assert.False(ContentController.IsUnlocked(PerkType.ImprovedCriticals1));
		Assert.True(ContentController.IsUnlocked(SkinType.SkinBladeMaster_Armour1));
		Assert.True(ContentController.IsUnlocked(SkinType.SkinDarkRanger_Standard));

		Map.heroType = HeroType.BattleMage;
		ContentController.Lock(UnlockableType.Scroll, ElementType.Ice);
		ContentController.Lock(PerkType.ImprovedCriticals1);
		Assert.Equal(-1, P31Prefs.GetInt("Unlocked_UnlockableType_BattleMage_Scroll_ElementType_Ice"));
		Assert.False(ContentController.IsUnlocked(UnlockableType.Scroll, ElementType.Ice));
		Assert.False(ContentController.IsUnlocked(PerkType.ImprovedCriticals1));
	}

	// J6 rule: an arrow variant needs its own (element-less) flag and the plain arrows of the element;
	// two variants set Plenty_Arrows to 1, three to 2; locking a variant clears only its flag
	// (ContentController.cs:179-196, 276-293, 336-363).
	[Fact]
	public void ArrowVariantsNeedTheirFlagAndThePlainArrowsOfTheElement()
	{
		Map.heroType = HeroType.DarkRanger;
		ContentController.Unlock(UnlockableType.ArrowsBouncing, ElementType.Fire);
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_UnlockableType_DarkRanger_ArrowsBouncing"));
		Assert.False(ContentController.IsUnlocked(UnlockableType.ArrowsBouncing, ElementType.Fire));
		ContentController.Unlock(UnlockableType.Arrows, ElementType.Fire);
		ContentController.Unlock(UnlockableType.Arrows, ElementType.Physical);
		Assert.True(ContentController.IsUnlocked(UnlockableType.ArrowsBouncing, ElementType.Fire));
		Assert.False(ContentController.IsUnlocked(UnlockableType.ArrowsSeeking, ElementType.Fire));

		Assert.Equal(-1, P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows", -1));
		ContentController.Unlock(UnlockableType.ArrowsSeeking, ElementType.Physical);
		Assert.Equal(1, P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows"));
		ContentController.Unlock(UnlockableType.ArrowsSplitting, ElementType.Physical);
		Assert.Equal(2, P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows"));

		ContentController.Lock(UnlockableType.ArrowsBouncing, ElementType.Fire);
		Assert.False(ContentController.IsUnlocked(UnlockableType.ArrowsBouncing, ElementType.Fire));
		Assert.True(ContentController.IsUnlocked(UnlockableType.Arrows, ElementType.Fire));
	}

	// J6 rule: the unlockables check (run by the map's and the first scene's Awake) grants every hero
	// the base set when the hero's starting weapon is missing, keeps what was bought, and leaves the
	// chosen hero as it was (ContentController.CheckUnlockablesKey :68-92, SetBaseUnlocks :150-180).
	[Fact]
	public void EveryHeroGetsTheBaseUnlocks()
	{
		Map.heroType = HeroType.BattleMage;
		ContentController.Unlock(UnlockableType.Axe, ElementType.Fire);

		ContentController.CheckUnlockablesKey();

		Assert.Equal(HeroType.BattleMage, Map.heroType);
		Assert.True(ContentController.IsUnlocked(UnlockableType.Scroll, ElementType.Ethereal));
		Assert.True(ContentController.IsUnlocked(UnlockableType.Arrows, ElementType.Poison));
		Assert.True(ContentController.IsUnlocked(PerkType.None));
		Assert.True(ContentController.IsUnlocked(UnlockableType.Axe, ElementType.Fire));
		Assert.False(ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Fire));
	}
}
