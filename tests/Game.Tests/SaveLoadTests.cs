using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveLoadTests : GameTest
{
	public SaveLoadTests()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.DarkRanger;
	}

	/// <summary>Writes the prefs to disk (P31Prefs.Synchronize, as the next scene's Loader or LoadScoring does) and reads them back as a later run.</summary>
	void Restart()
	{
		P31Prefs.Synchronize();
		ReloadPrefs(prefsFolder);
	}

	static void SetLevels(int monster, int treasure, int items)
	{
		GameController.SetMonsterLevel(monster);
		GameController.SetTreasureLevel(treasure);
		GameController.SetItemDropsLevel(items);
	}

	// J20: leaving a level through its exit door saves the quest's progress (LoadScoringLevel ->
	// SaveProgress, GameController.cs:2632-2660, 2905-2939); on a later run the main menu's continue
	// reads the hero and the progress back (LoadHeroType, hasSavedProgress, LoadProgress :2789-2886).
	[Fact]
	public void ProgressSavedAtALevelExitIsLoadedOnALaterRun()
	{
		GameController.SetAdventure(2);
		GameController.LoadFirstLevel();
		EngineHost.Step();
		SetLevels(6, 5, 4);
		Inventory.gold = 250;
		GameController.LoadScoringLevel(DoorType.ContinueDoor);
		EngineHost.Step();
		Assert.Equal("LoadScoring_iPhone", Application.loadedLevelName);

		Restart();
		Map.heroType = HeroType.None;
		GameController.SetAdventure(0);
		GameController.mapsCompleted = 0;
		GameController.gameMode = GameMode.Nothing;
		SetLevels(1, 1, 1);
		Inventory.gold = 0;
		GameController.LoadHeroType();
		Assert.True(GameController.hasSavedProgress);
		GameController.LoadProgress();

		Assert.Equal(HeroType.DarkRanger, Map.heroType);
		Assert.Equal(2, GameController.GetProgressAdventure());
		Assert.Equal(1, GameController.GetMapNumber());
		Assert.Equal(GameMode.QuickGame, GameController.gameMode);
		Assert.Equal(6, GameController.GetMonsterLevel());
		Assert.Equal(5, GameController.GetTreasureLevel());
		Assert.Equal(4, GameController.GetItemDropsLevel());
		Assert.Equal(250, Inventory.gold);
	}

	// J20 rule: the saved hero is coded 1 blade master, 2 dark ranger, 3 battle mage; no code reads as
	// no hero (SaveHeroType/LoadHeroType, GameController.cs:2845-2886).
	[Theory]
	[InlineData(HeroType.BladeMaster, 1)]
	[InlineData(HeroType.DarkRanger, 2)]
	[InlineData(HeroType.BattleMage, 3)]
	[InlineData(HeroType.None, -1)]
	public void TheSavedHeroIsCodedOneToThree(HeroType hero, int code)
	{
		Map.heroType = hero;
		GameController.SaveHeroType();
		Map.heroType = HeroType.BladeMaster;

		GameController.LoadHeroType();

		Assert.Equal(code, P31Prefs.GetInt("Saved_Hero_Type", -1));
		Assert.Equal(hero, Map.heroType);
	}

	// J20 rule: a won or lost quest can no longer be continued, but its progress stays saved
	// (LoadVictoryLevel/LoadDefeatLevel, GameController.cs:2667-2705).
	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 0)]
	public void AFinishedQuestIsNotContinuableButItsProgressStays(bool won, int maps)
	{
		GameController.SetAdventure(1);
		GameController.LoadFirstLevel();

		if (won)
			GameController.LoadVictoryLevel();
		else
			GameController.LoadDefeatLevel();

		Assert.False(GameController.hasSavedProgress);
		Assert.False(GameController.HasSavedProgress(HeroType.DarkRanger));
		Assert.Equal(1, P31Prefs.GetInt("Progress_AdventureNumber_DarkRanger"));
		Assert.Equal(maps, P31Prefs.GetInt("Progress_MapNumber_DarkRanger"));
	}

	// J20 rule: a save from before the per-hero keys is moved to its hero's keys when the game
	// starts (GameCenterController.Awake -> CorrectOldSaves :298-316: GameController, LevelGenerator,
	// Hero and PlayerData CorrectOldSaves), so that hero's continue finds it; the hero is then
	// cleared for the menu's choice.
	[Fact]
	public void ALegacySaveIsMovedToItsHerosKeysAtStart()
	{
		P31Prefs.SetInt("Progress_Saved", 1);
		P31Prefs.SetInt("Saved_Hero_Type", 2);
		P31Prefs.SetInt("Progress_AdventureNumber", 3);
		P31Prefs.SetInt("Progress_MapNumber", 2);
		P31Prefs.SetInt("Progress_Monster_Level", 7);
		P31Prefs.SetInt("Progress_Gold", 90);
		P31Prefs.SetInt("Progress_Hero_Level", 4);
		P31Prefs.SetInt("Saved_Inventory", 1);
		P31Prefs.SetInt("Saved_Inventory_0", 12);
		P31Prefs.SetString("LevelGenerator_LevelName", "LevelCrypt0");
		P31Prefs.SetInt("totalKillsInGame", 33);

		GameObject go = WorldMapScene.Inactive("GameCenter");
		GameCenterController start = go.AddComponent<GameCenterController>();
		start.crystal = new GameObject("Crystal").transform;
		start.pulseLight = new GameObject("PulseLight").AddComponent<Light>();
		start.text = WorldMapScene.NewText("Status");
		start.proceedText = WorldMapScene.NewText("Proceed");
		start.toBeActivated = new GameObject[0];
		start.toBeDeactivated = new GameObject[0];
		start.gameCenterForgroundCamera = new GameObject("Foreground").AddComponent<Camera>();
		start.gameCenterBackgroundCamera = new GameObject("Background").AddComponent<Camera>();
		go.active = true;

		Assert.Equal(HeroType.None, Map.heroType);
		Assert.Equal(1, P31Prefs.GetInt("Progress_Saved_DarkRanger"));
		Assert.Equal(3, P31Prefs.GetInt("Progress_AdventureNumber_DarkRanger"));
		Assert.Equal(-1, P31Prefs.GetInt("Progress_AdventureNumber"));
		Assert.Equal(4, P31Prefs.GetInt("Progress_Hero_Level_DarkRanger"));
		Assert.Equal(12, P31Prefs.GetInt("Saved_Inventory_DarkRanger_0"));
		Assert.Equal(-1, P31Prefs.GetInt("Saved_Inventory"));
		Assert.Equal("LevelCrypt0", P31Prefs.GetString("LevelGenerator_LevelName_DarkRanger"));
		Assert.Equal(33, P31Prefs.GetInt("totalKillsInGame_DarkRanger"));

		GameController.LoadHeroType();
		Assert.True(GameController.hasSavedProgress);
		GameController.LoadProgress();
		Assert.Equal(3, GameController.GetProgressAdventure());
		Assert.Equal(2, GameController.GetMapNumber());
		Assert.Equal(7, GameController.GetMonsterLevel());
		Assert.Equal(90, Inventory.gold);
	}

	// J20 rule: lifetime statistics are shared by the heroes, the statistics of the game in progress
	// are kept per hero, with its weapon and element lists (PlayerData.SaveStats/LoadStats :35-255, 347-454).
	[Fact]
	public void StatisticsOfTheGameInProgressAreKeptPerHero()
	{
		Scoring.SetInitialAchievements(new bool[Scoring.achievements.Length, 3]);
		Map.heroType = HeroType.BladeMaster;
		Scoring.totalTime = 100f;
		Scoring.totalKills = 42;
		Scoring.totalKillsInGame = 7;
		WeaponStat sword = new WeaponStat("Sword");
		sword.attacksWithWeapon = 3;
		ElementStat fire = new ElementStat(ElementType.Fire);
		fire.attacksWithElement = 2;
		Scoring.weaponStatsInGame = new List<WeaponStat> { sword };
		Scoring.elementStatsInGame = new List<ElementStat> { fire };
		PlayerData.SaveStats();
		Map.heroType = HeroType.DarkRanger;
		Scoring.totalKills = 50;
		Scoring.totalKillsInGame = 1;
		Scoring.weaponStatsInGame = new List<WeaponStat>();
		Scoring.elementStatsInGame = new List<ElementStat>();
		PlayerData.SaveStats();

		Restart();
		Map.heroType = HeroType.BladeMaster;
		Scoring.totalTime = 0f;
		Scoring.totalKills = 0;
		Scoring.totalKillsInGame = 0;
		PlayerData.LoadStats();

		Assert.Equal(100f, Scoring.totalTime);
		Assert.Equal(50, Scoring.totalKills);
		Assert.Equal(7, Scoring.totalKillsInGame);
		Assert.Equal("Sword", Assert.Single(Scoring.weaponStatsInGame).weaponName);
		Assert.Equal(3, Scoring.weaponStatsInGame[0].attacksWithWeapon);
		Assert.Equal(ElementType.Fire, Assert.Single(Scoring.elementStatsInGame).elementType);
		Assert.Equal(2, Scoring.elementStatsInGame[0].attacksWithElement);
	}

	// J20 rule: the hero's level and experience are saved per hero, experience in hundredths; a hero
	// with no keys of its own reads the older shared keys (Hero.SaveProgress/LoadProgress :1273-1281, 1411-1427).
	[Fact]
	public void TheHerosLevelAndExperienceAreSavedPerHero()
	{
		Map.heroType = HeroType.BattleMage;
		Hero hero = WorldMapScene.Inactive("Hero").AddComponent<Hero>();
		hero.SetLevel(3);
		hero.experience = 12.345f;
		hero.SaveProgress();
		Assert.Equal(1234, P31Prefs.GetInt("Progress_Hero_Experience_BattleMage"));

		Map.heroType = HeroType.BladeMaster;
		hero.SetLevel(1);
		hero.experience = 0f;
		Map.heroType = HeroType.BattleMage;
		hero.LoadProgress();
		Assert.Equal(3, hero.GetLevel());
		Assert.Equal(12.34f, hero.experience, 3);

		P31Prefs.SetInt("Progress_Hero_Level", 5);
		P31Prefs.SetInt("Progress_Hero_Experience", 250);
		Map.heroType = HeroType.DarkRanger;
		hero.LoadProgress();
		Assert.Equal(5, hero.GetLevel());
		Assert.Equal(2.5f, hero.experience, 3);
	}

	static Item CatalogueItem(UnlockableType type, ElementType element)
	{
		Item item = WorldMapScene.Inactive(type + "_" + element).AddComponent<Item>();
		item.unlockableType = type;
		item.elementType = element;
		return item;
	}

	// J20 rule: the hero's bag is saved per hero, slot by slot (catalogue id, level, variation), and
	// rebuilt from the content catalogue on the next level (Hero.SaveInventory :1283-1309,
	// ResetInventory/GetInventoryItems :1311-1409, 1453-1489).
	[Fact]
	public void TheHerosBagIsSavedAndRebuiltFromTheCatalogue()
	{
		Map.heroType = HeroType.BladeMaster;
		GameObject catalogue = WorldMapScene.Inactive("ContentController");
		ContentController content = catalogue.AddComponent<ContentController>();
		Item axe = CatalogueItem(UnlockableType.Axe, ElementType.Fire);
		content.items = new Item[] { CatalogueItem(UnlockableType.Sword, ElementType.Ice), axe };
		catalogue.active = true;
		Hero hero = WorldMapScene.Inactive("Hero").AddComponent<Hero>();
		Item carried = (Item)Object.Instantiate(axe);
		carried.randomLevel = 7;
		carried.randomVariation = 2;
		Item[] bag = new Item[16];
		bag[3] = carried;
		hero.GetInventory().SetItems(bag);

		hero.SaveInventory();
		Assert.Equal(1, P31Prefs.GetInt("Saved_Inventory_BladeMaster"));
		Assert.Equal(1, P31Prefs.GetInt("Saved_Inventory_BladeMaster_3"));
		Assert.Equal(-1, P31Prefs.GetInt("Saved_Inventory_BladeMaster_0"));
		hero.ResetInventory();

		Item loaded = hero.GetInventory().GetItem(3);
		Assert.NotSame(carried, loaded);
		Assert.Equal(UnlockableType.Axe, loaded.unlockableType);
		Assert.Equal(ElementType.Fire, loaded.elementType);
		Assert.Equal(7, loaded.randomLevel);
		Assert.Equal(2, loaded.randomVariation);
		Assert.Null(hero.GetInventory().GetItem(0));
	}

	// J20 rule: clearing the unlockables (on a new unlockables key, ContentController.cs:68-73, 121-140)
	// removes what every hero bought, in the keys Unlock writes (hero segment, :304-330), and grants
	// the base set again.
	[Fact]
	public void ClearingTheUnlockablesLeavesOnlyTheBaseSet()
	{
		Map.heroType = HeroType.BladeMaster;
		ContentController.Unlock(UnlockableType.Sword, ElementType.Fire);
		Map.heroType = HeroType.DarkRanger;
		ContentController.Unlock(UnlockableType.ArrowsBouncing, ElementType.Physical);
		ContentController.Unlock(UnlockableType.Arrows, ElementType.Physical);

		ContentController.ClearUnlockablePlayerPrefs();

		Assert.Equal(HeroType.DarkRanger, Map.heroType);
		Assert.False(ContentController.IsUnlocked(UnlockableType.ArrowsBouncing, ElementType.Physical));
		Assert.True(ContentController.IsUnlocked(UnlockableType.Bow, ElementType.Physical));
		Map.heroType = HeroType.BladeMaster;
		Assert.False(ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Fire));
		Assert.True(ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Physical));
		Assert.Equal(-1, P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows"));
	}

	// J20 rule (Scoring.SetInitialGameStats; PlayerData.SaveStats :421-434, LoadStats :107-137): a new
	// game saves its empty weapon and element lists over the last game's, so none of those load back.
	[Fact]
	public void ANewGameLoadsNoWeaponsOrElementsOfTheLastGame()
	{
		Scoring.SetInitialAchievements(new bool[Scoring.achievements.Length, 3]);
		Scoring.totalTime = 100f;
		Scoring.weaponStatsInGame = new List<WeaponStat> { new WeaponStat("Sword") };
		Scoring.elementStatsInGame = new List<ElementStat> { new ElementStat(ElementType.Fire) };
		PlayerData.SaveStats();
		Scoring.SetInitialGameStats();

		Restart();
		PlayerData.LoadStats();

		Assert.Empty(Scoring.weaponStatsInGame);
		Assert.Empty(Scoring.elementStatsInGame);
	}
}
