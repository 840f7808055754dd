using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageChoiceTests : GameTest
{
	public StageChoiceTests()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.DarkRanger;
	}

	static void SetWins(HeroType hero, int adventure, int wins)
	{
		P31Prefs.SetInt("Progress_" + hero + "_CompletedLevel_" + adventure, wins > 0 ? wins : -1);
	}

	static void SetLevels(int level)
	{
		GameController.SetItemDropsLevel(level);
		GameController.SetMonsterLevel(level);
		GameController.SetTreasureLevel(level);
	}

	// J7: the loader scene chosen for the stage (Loader.cs:24-95) shows its loading screen for
	// delayFrames renders of its camera, then loads the stage additively on top of itself.
	[Fact]
	public void LoaderScreenLoadsTheStageAfterItsRenders()
	{
		Loader.nextScene = "LevelDungeon0_Dungeon_Start";
		GameObject go = new GameObject("Loader", typeof(Camera));
		go.active = false;
		Loader loader = go.AddComponent<Loader>();
		GameObject spriteObject = new GameObject("LoadingSprite");
		spriteObject.transform.parent = go.transform;
		spriteObject.AddComponent<LoadingSprite>().loadingText = SceneBits.Text("LoadingText");
		go.active = true;
		List<string> loaded = new List<string>();
		EngineHost.levelLoaded = name => loaded.Add(name);

		EngineHost.Step();
		Assert.Empty(loaded);
		EngineHost.Run(loader.delayFrames + 1);

		Assert.Equal(new[] { "LevelDungeon0_Dungeon_Start" }, loaded);
		Assert.Equal("LevelDungeon0_Dungeon_Start", Loader.currentScene);
		Assert.True(loader != null, "the loader stays until the level resumes the game");
	}

	// J7: a quest is started (GameController.LoadFirstLevel, as the map's start and
	// ContinueToAdventureButton call it), the first stage is played, the level exit saves, and the
	// stats screen's Advance picks the next stage (LoadNextLevel): adventure 3 without wins goes on to
	// the gremlin dungeon with its director, boss and story, and the levels rise by the stage's steps
	// (GameController.cs:105-201, 228-1204).
	[Fact]
	public void StartingAQuestAndAdvancingChoosesItsStages()
	{
		Random.seed = 7;
		GameController.SetAdventure(3);
		GameController.LoadFirstLevel();
		EngineHost.Step();

		Assert.Equal("Loader_iPhone_3_Dungeon", Application.loadedLevelName);
		Assert.Equal("LevelDungeon0_Dungeon_Start", Loader.nextScene);
		Assert.Equal(0, GameController.GetMapNumber());
		Assert.Equal(GameMode.FullGame, GameController.gameMode);
		Assert.Equal(1, GameController.GetMonsterLevel());
		Assert.Equal(-1, P31Prefs.GetInt("Progress_Saved_DarkRanger"));
		Assert.Equal(2, P31Prefs.GetInt("Saved_Hero_Type"));

		GameController.LoadScoringLevel(DoorType.ContinueDoor);
		EngineHost.Step();
		GameController.LoadNextLevel();
		EngineHost.Step();

		Assert.Equal(1, GameController.GetMapNumber());
		Assert.Equal("LevelDungeon0_Gremlins", Loader.nextScene);
		Assert.Equal("Loader_iPhone_3_Dungeon", Application.loadedLevelName);
		Assert.Equal("Director_Dungeon_Gremlins", Director.nextDirector);
		Assert.Equal("Boss_Gremlins", Director.nextBossName);
		Assert.Equal("StoryGremlins", StoryController.loadStoriesLevelName);
		Assert.Equal(1 + 3, GameController.GetItemDropsLevel());
		Assert.Equal(1 + 4, GameController.GetMonsterLevel());
		Assert.Equal(1 + 3, GameController.GetTreasureLevel());
	}

	// J7 rule: the stage scene follows the quest, its win count and the maps completed
	// (GameController.GetNextLevelName): the tutorial on the first play of quest 0, the wins % 3
	// tileset rotation after that, quest 4's (wins+2) % 3 and (wins+1) % 3 rotations, quests 5 and
	// 6's wins % 2, the victory scene after the last stage, and the macro map for a stage with no scene
	// ("Broken", :201-205); the loader is the one of the stage's tileset (:2366-2392).
	[Theory]
	[InlineData(0, 0, 0, "LevelTundra0_Tutorial0", "Loader_iPhone_0_Tundra")]
	[InlineData(0, 0, 2, "LevelCrypt0_TutorialBoss", "Loader_iPhone_0_Crypt")]
	[InlineData(0, 0, 3, "Victory_iPhone", "Loader_iPhone")]
	[InlineData(0, 3, 0, "LevelCrypt0", "Loader_iPhone_0_Crypt")]
	[InlineData(0, 4, 1, "LevelDungeon0_Miniboss", "Loader_iPhone_0_Dungeon")]
	[InlineData(0, 5, 2, "LevelTundra2", "Loader_iPhone_0_Tundra")]
	[InlineData(1, 0, 3, "LevelTundra2_YetiBoss", "Loader_iPhone_1_Tundra")]
	[InlineData(2, 2, 3, "LevelTundra2", "Loader_iPhone_2_Tundra")]
	[InlineData(4, 0, 4, "LevelDungeon2_DragonBoss", "Loader_iPhone_4_Dungeon")]
	[InlineData(4, 1, 0, "LevelCrypt0", "Loader_iPhone_4_Crypt")]
	[InlineData(4, 1, 2, "LevelDungeon0_MiniBoss", "Loader_iPhone_4_Dungeon")]
	[InlineData(5, 1, 0, "LevelTundra0", "Loader_iPhone_5_Tundra")]
	[InlineData(6, 0, 2, "LevelDungeon2_SnakeBoss", "Loader_iPhone_6_Dungeon")]
	[InlineData(7, 0, 2, "MacroMap_iPhone", "Loader_iPhone")]
	public void TheStageFollowsTheQuestItsWinsAndTheMapsCompleted(int adventure, int wins, int mapsCompleted, string scene, string loader)
	{
		SetWins(HeroType.DarkRanger, adventure, wins);
		GameController.SetAdventure(adventure);
		GameController.mapsCompleted = mapsCompleted;

		GameController.LoadNextLevel();
		EngineHost.Step();

		Assert.Equal(scene, Loader.nextScene);
		Assert.Equal(loader, Application.loadedLevelName);
	}

	// J7 rule: a demo build counts no wins, so quest 0 is always the tutorial
	// (GameController.cs:181-182). The test makes its own demo settings.
	[Fact]
	public void DemoBuildAlwaysPlaysTheTutorial()
	{
		PlatformSettings demo = ScriptableObject.CreateInstance<PlatformSettings>();
		demo.isDemo = true;
		Platform.SetPlatformSettings(demo);
		SetWins(HeroType.DarkRanger, 0, 3);
		GameController.SetAdventure(0);

		GameController.LoadFirstLevel();

		Assert.Equal("LevelTundra0_Tutorial0", Loader.nextScene);
	}

	// J7 rule: the first map of a quest starts the item, monster and treasure levels at 2 for quests
	// 4 and 5 and at 1 otherwise (GameController.cs:211-234).
	[Theory]
	[InlineData(3, 1)]
	[InlineData(4, 2)]
	[InlineData(5, 2)]
	[InlineData(6, 1)]
	public void TheFirstMapStartsTheLevelsAfresh(int adventure, int start)
	{
		GameController.SetAdventure(adventure);
		GameController.mapsCompleted = 0;
		SetLevels(9);

		GameController.LoadNextLevel();

		Assert.Equal(start, GameController.GetItemDropsLevel());
		Assert.Equal(start, GameController.GetMonsterLevel());
		Assert.Equal(start, GameController.GetTreasureLevel());
	}

	// J7 rule: later maps add the stage's item and monster steps (the blade master gets more items
	// before quest 1's yeti, :491-496) and treasure +3 after an odd count of maps, +2 after an even
	// one (:235-242).
	[Theory]
	[InlineData(3, 1, HeroType.DarkRanger, 3, 4, 3)]
	[InlineData(3, 2, HeroType.DarkRanger, 3, 4, 2)]
	[InlineData(1, 3, HeroType.DarkRanger, 3, 3, 3)]
	[InlineData(1, 3, HeroType.BladeMaster, 5, 3, 3)]
	public void LaterMapsRaiseTheLevelsByTheStagesSteps(int adventure, int mapsCompleted, HeroType hero, int items, int monsters, int treasure)
	{
		Map.heroType = hero;
		GameController.SetAdventure(adventure);
		GameController.mapsCompleted = mapsCompleted;
		SetLevels(10);

		GameController.LoadNextLevel();

		Assert.Equal(10 + items, GameController.GetItemDropsLevel());
		Assert.Equal(10 + monsters, GameController.GetMonsterLevel());
		Assert.Equal(10 + treasure, GameController.GetTreasureLevel());
	}

	// J7 rule: every director a stage lists can be drawn. Quest 4's later Tundra stages (wins % 3 == 2)
	// draw from four by the stage seed (GameController.cs:1392-1408, 1467-1483); the Crypt draw for a
	// fourth stage (GetRandomDirectorName, GameController.cs:1952-1973) from eight by Random.Range.
	[Fact]
	public void EveryDirectorOfAStageCanBeDrawn()
	{
		SetWins(HeroType.DarkRanger, 4, 2);
		GameController.SetAdventure(4);
		foreach (int stage in new[] { 3, 4 })
		{
			HashSet<string> drawn = new HashSet<string>();
			for (int seed = 0; seed < 100; seed++)
			{
				Random.seed = seed;
				GameController.mapsCompleted = stage - 1;
				GameController.LoadNextLevel();
				GameController.mapsCompleted = stage;
				GameController.LoadNextLevel();
				drawn.Add(Director.nextDirector);
			}
			Assert.Equal(new[] { "Director_Tundra_Ghosts", "Director_Tundra_Logs_Beholders", "Director_Tundra_Logs_Ghosts_Ogres",
				"Director_Tundra_RockaRolls_Beholders" }, drawn.OrderBy(d => d, System.StringComparer.Ordinal));
		}

		System.Reflection.MethodInfo draw = typeof(GameController).GetMethod("GetRandomDirectorName",
			System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		HashSet<string> crypt = new HashSet<string>();
		for (int seed = 0; seed < 200; seed++)
		{
			Random.seed = seed;
			crypt.Add((string)draw.Invoke(null, new object[] { LevelType.Crypt, 3 }));
		}
		Assert.Equal(8, crypt.Count);
		Assert.Contains("Director_Crypt_Bombs_Beholders", crypt);
	}

	// J7 rule: each door's level increases stay in the ranges the code draws, for the long and the
	// short (quests 2, 4, 6) game, with no perks (GameController.cs:3012-3253); Random.Range with ints
	// excludes its maximum.
	[Theory]
	[InlineData("GetNormalDoorMonsterIncrease", 3, 1, 3)]
	[InlineData("GetNormalDoorMonsterIncrease", 2, 4, 4)]
	[InlineData("GetMonsterDoorMonsterIncrease", 3, 4, 6)]
	[InlineData("GetMonsterDoorMonsterIncrease", 2, 6, 8)]
	[InlineData("GetNormalDoorTreasureIncrease", 3, 2, 3)]
	[InlineData("GetMonsterDoorTreasureIncrease", 2, 2, 7)]
	[InlineData("GetTreasureDoorTreasureIncrease", 3, 3, 7)]
	[InlineData("GetTreasureDoorTreasureIncrease", 2, 4, 9)]
	[InlineData("GetNormalDoorItemsLevelIncrease", 3, 3, 7)]
	[InlineData("GetNormalDoorItemsLevelIncrease", 2, 4, 8)]
	[InlineData("GetTreasureDoorItemsLevelIncrease", 3, 1, 2)]
	[InlineData("GetTreasureDoorItemsLevelIncrease", 2, 1, 4)]
	public void DoorIncreasesStayInTheirRanges(string increase, int adventure, int min, int max)
	{
		GameController.SetAdventure(adventure);
		GameController.LoadFirstLevel();
		System.Reflection.MethodInfo roll = typeof(GameController).GetMethod(increase);

		int low = int.MaxValue, high = int.MinValue;
		for (int seed = 0; seed < 500; seed++)
		{
			Random.seed = seed;
			int value = (int)roll.Invoke(null, null);
			low = Mathf.Min(low, value);
			high = Mathf.Max(high, value);
		}

		Assert.Equal(min, low);
		Assert.Equal(max, high);
	}

	static int[] DoorRolls(int seed)
	{
		int[] rolls = new int[4];
		Random.seed = seed;
		rolls[0] = GameController.GetTreasureDoorTreasureIncrease();
		Random.seed = seed;
		rolls[1] = GameController.GetNormalDoorItemsLevelIncrease();
		Random.seed = seed;
		rolls[2] = GameController.GetRandomDoorTreasureIncrease();
		Random.seed = seed;
		rolls[3] = GameController.GetRandomDoorItemsLevelIncrease();
		return rolls;
	}

	static void SetDoorPerks(bool unlocked)
	{
		PerkType[] perks = { PerkType.ImprovedTreasureDoor, PerkType.ImprovedAdventurersDoor, PerkType.ImprovedGamblersDoor };
		foreach (PerkType perk in perks)
		{
			if (unlocked)
				ContentController.Unlock(perk);
			else
				ContentController.Lock(perk);
		}
	}

	// J7 rule: the hero's door perks, read when a quest starts (AdjustDoorPerks, GameController.cs:32-46),
	// add to the same rolls: the treasure door +1 (+2 in the short game), the adventurer's (normal)
	// door's items +1, the gambler's (random) door's treasure and items +1.
	[Theory]
	[InlineData(3, 1)]
	[InlineData(2, 2)]
	public void DoorPerksAddTheirBonusToTheRolls(int adventure, int treasureBonus)
	{
		GameController.SetAdventure(adventure);
		SetDoorPerks(true);
		GameController.LoadFirstLevel();
		int[][] withPerks = new int[20][];
		for (int seed = 0; seed < 20; seed++)
			withPerks[seed] = DoorRolls(seed);

		SetDoorPerks(false);
		GameController.LoadFirstLevel();
		for (int seed = 0; seed < 20; seed++)
		{
			int[] plain = DoorRolls(seed);
			Assert.Equal(new[] { plain[0] + treasureBonus, plain[1] + 1, plain[2] + 1, plain[3] + 1 }, withPerks[seed]);
		}
	}

	// J7 rule: a quest continued from a save keeps its hero's door perks, as a quest started afresh
	// does (ContinueFromSave then the door portal's rolls): here the previous quest of this run was a
	// hero's without perks.
	[Fact]
	public void AContinuedQuestKeepsTheHerosDoorPerks()
	{
		GameController.SetAdventure(3);
		GameController.LoadFirstLevel();
		Random.seed = 3;
		int withoutPerk = GameController.GetTreasureDoorTreasureIncrease();

		Map.heroType = HeroType.BladeMaster;
		ContentController.Unlock(PerkType.ImprovedTreasureDoor);
		P31Prefs.SetInt("Progress_Saved_BladeMaster", 1);
		P31Prefs.SetInt("Saved_Hero_Type", 1);
		P31Prefs.SetInt("Progress_AdventureNumber_BladeMaster", 3);
		P31Prefs.SetInt("Progress_MapNumber_BladeMaster", 1);
		GameController.ContinueFromSave();
		Random.seed = 3;

		Assert.Equal(withoutPerk + 1, GameController.GetTreasureDoorTreasureIncrease());
	}
}
