using System;
using UnityEngine;
using Xunit;

public class EndAdventureTests : GameTest
{
	const int StartGold = 999999999;	// what PlayerData.LoadStats sets (PlayerData.cs:229)
	const int ScoringFrames = 1200;

	EndAdventureController controller;
	ButtonEndDefeat continueButton;
	Item[] catalogue = new Item[0];

	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		return go;
	}

	static T Child<T>(T c, GameObject parent) where T : Component
	{
		c.transform.parent = parent.transform;
		return c;
	}

	static VictoryGoldText GoldText()
	{
		return SceneBits.Text("GoldText").gameObject.AddComponent<VictoryGoldText>();
	}

	static T Button<T>(string name) where T : ButtonSimple
	{
		GameObject go = new GameObject(name, typeof(MeshRenderer));
		go.AddComponent<Sprite>();
		return go.AddComponent<T>();
	}

	static VictoryStat StatRowPrefab()
	{
		GameObject go = Inactive("VictoryStat");
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Sprite>();
		VictoryStat row = go.AddComponent<VictoryStat>();
		row.titleText = Child(SceneBits.Text("Title"), go);
		row.worthText = Child(SceneBits.Text("Worth"), go);
		EngineHost.MakePrefab(go);
		return row;
	}

	static VictoryAchievement AchievementRowPrefab()
	{
		GameObject go = Inactive("VictoryAchievement");
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Sprite>();
		VictoryAchievement row = go.AddComponent<VictoryAchievement>();
		row.selectionOverlay = Child(new GameObject("Selection").transform, go).gameObject;
		EngineHost.MakePrefab(go);
		return row;
	}

	static VictoryBonusText BonusTextPrefab()
	{
		SpriteText text = SceneBits.Text("BonusText");
		text.gameObject.active = false;
		VictoryBonusText bonus = text.gameObject.AddComponent<VictoryBonusText>();
		EngineHost.MakePrefab(text.gameObject);
		return bonus;
	}

	/// <summary>
	/// The Victory/Defeat scene as the editor holds it (EndAdventureController and what it is wired
	/// to), and the hero's content scene that its Awake loads (:143-145) with the given catalogue.
	/// </summary>
	void BuildScenesAsTheyLoad(bool defeatScreen)
	{
		EngineHost.levelLoaded = level => {
			if (level == "LoadScoring_iPhone")
				new GameObject("LoadScoring").AddComponent<LoadScoring>();
			else if (level == "Victory_iPhone" || level == "Defeat_iPhone")
				BuildEndScreen(defeatScreen);
			else if (level.StartsWith("ContentController"))
				SceneBits.Make<ContentController>(level, c => c.items = catalogue);
		};
	}

	void BuildEndScreen(bool defeatScreen)
	{
		new GameObject("Sound").AddComponent<Sound>();
		GameObject effects = Inactive("MenuEffects");
		MenuEffectsController menuEffects = effects.AddComponent<MenuEffectsController>();
		GameObject coin = Inactive("Coin");
		menuEffects.coinFallPrefab = coin.AddComponent<VictoryCoinFall>();
		EngineHost.MakePrefab(coin);
		effects.active = true;
		GameObject go = Inactive("EndAdventureController");
		controller = go.AddComponent<EndAdventureController>();
		controller.defeated = defeatScreen;
		MeshRenderer fade = new GameObject("Fade").AddComponent<MeshRenderer>();
		fade.sharedMaterial = new Material((Shader)null);
		controller.fadeRenderer = fade;
		continueButton = Button<ButtonEndDefeat>("Continue");
		continueButton.defeatController = controller;
		controller.continueButton = continueButton;
		controller.continueText = SceneBits.Text("ContinueText");
		controller.goldText = GoldText();
		controller.skillsText = GoldText();
		SpriteText description = SceneBits.Text("Description");
		controller.descriptionText = description.gameObject.AddComponent<VictoryDescriptionText>();
		controller.descriptionText.spriteText = description;
		controller.achievementScroller = new GameObject("AchievementScroller").transform;
		controller.victoryAchievementsHolder = Child(new GameObject("Achievements").transform, controller.achievementScroller.gameObject);
		controller.victoryStatsHolder = new GameObject("Stats").transform;
		controller.victoryAchievementPrefab = AchievementRowPrefab();
		controller.victoryStatPrefab = StatRowPrefab();
		controller.bonusTextPrefab = BonusTextPrefab();
		ButtonAchievements achievements = Button<ButtonAchievements>("Achievements");
		achievements.defeatController = controller;
		controller.achievementsButton = achievements;
		controller.toBeActivated = new GameObject[0];
		go.active = true;
	}

	static ItemAmuletRandom Amulet()
	{
		ItemAmuletRandom amulet = Inactive("Amulet").AddComponent<ItemAmuletRandom>();
		amulet.itemType = ItemType.Amulet;
		amulet.unlockableType = UnlockableType.Amulet;
		amulet.elementType = ElementType.Physical;
		amulet.itemQuality = ItemQuality.Iron;
		amulet.heroType = HeroType.All;
		return amulet;
	}

	static Item AmuletPrefab()
	{
		Item amulet = Amulet();
		EngineHost.MakePrefab(amulet.gameObject);
		return amulet;
	}

	/// <summary>What the amulet at this level and variation is worth, set up as the game sets up a carried item.</summary>
	static int AmuletCost(int level, int variation)
	{
		ItemAmuletRandom amulet = Amulet();
		amulet.SetupValuesAtLevelAndVariation(level, variation);
		return amulet.cost;
	}

	/// <summary>Hero.SaveInventory's record: item ids by slot, -1 for the empty ones.</summary>
	static void SaveCarried(params int[][] idLevelVariation)
	{
		for (int i = 0; i < 16; i++)
			P31Prefs.SetInt("Saved_Inventory_BladeMaster_" + i, -1);
		for (int i = 0; i < idLevelVariation.Length; i++)
		{
			P31Prefs.SetInt("Saved_Inventory_BladeMaster_" + i, idLevelVariation[i][0]);
			P31Prefs.SetInt("Saved_Inventory_ItemLevel_BladeMaster_" + i, idLevelVariation[i][1]);
			P31Prefs.SetInt("Saved_Inventory_ItemVariation_BladeMaster_" + i, idLevelVariation[i][2]);
		}
	}

	/// <summary>A BladeMaster's game of this adventure with the maps' times and pars recorded (seconds, minutes).</summary>
	static void Played(int adventure, params float[] timeAndPar)
	{
		AchievementTests.FreshPlayer();
		Map.heroType = HeroType.BladeMaster;
		GameController.SetAdventure(adventure);
		GameController.LoadFirstLevel();
		EngineHost.Step();
		for (int map = 0; map < timeAndPar.Length / 2; map++)
		{
			GameController.mapsCompleted = map;
			Scoring.RegisterLevelTimePar(timeAndPar[map * 2 + 1]);	// LevelGenerator.cs:1038-1077
			Scoring.RegisterLevelTime(timeAndPar[map * 2]);			// SceneController.EndLevel :1104
		}
		SaveCarried();
	}

	/// <summary>
	/// The final door's EndLevel and teardown (SceneController.cs:1089-1113, 1218-1220, 1526-1529):
	/// the level scene itself is not in this repo.
	/// </summary>
	static void WinTheLastMap()
	{
		GameController.AdventureCompleted();
		Scoring.RegisterGameEnd();
		GameController.LoadVictoryLevel();
	}

	/// <summary>
	/// The hero, at 1 health with no soul shard or ankh, walks onto the spikes of DeathTests' level
	/// played as the given map: Hero.Death fades to death (Hero.cs:1865-1899), at the fade's end
	/// FailedLevel ends the level as Defeated (SceneController.cs:1600-1622, 1065-1069), and the
	/// teardown loads the defeat screen.
	/// </summary>
	void LoseTheMap(int map)
	{
		LevelScene level = DeathTests.LevelWithSpikes();
		GameController.mapsCompleted = map;
		BuildScenesAsTheyLoad(true);
		level.hero.health = 1;
		level.WalkHeroEastTo(242.1f);
		for (int frame = 0; frame < 1000 && Application.loadedLevelName != "Defeat_iPhone"; frame++)
			EngineHost.Step();
	}

	/// <summary>The achievements of the game just ended, each shown as a row worth 100 (LoadAchievements, EndAdventureController.cs:711-729).</summary>
	static int AchievementRowsWorth()
	{
		int rows = 0;
		foreach (bool won in Scoring.gameAchievementsCache)
			if (won)
				rows++;
		return rows * 100;
	}

	int RunScoring()
	{
		int frames = 0;
		while ((continueButton == null || !continueButton.gameObject.active) && frames < ScoringFrames)
		{
			EngineHost.Step();
			frames++;
		}
		Assert.True(continueButton != null && continueButton.gameObject.active, "scoring ended");
		return PlayerData.playerGold - StartGold;
	}

	string ContinueToNextScene()
	{
		EngineHost.Run(5);
		continueButton.FingerEnd();
		EngineHost.Run(120);
		return Application.loadedLevelName;
	}

	// J18: the first win of an adventure: the victory screen counts the carried items (a quarter
	// of their cost), the maps won under par, the kills, the secrets, the first win and the new high
	// score into the player's gold, the hero level into skill points, saves them and the high
	// score, and Continue shows the first-adventure-complete scene (EndAdventureController.cs:96-513,
	// 526-578, 1036-1054).
	[Fact]
	public void TheFirstWinPaysTheBonusesSavesThemAndShowsTheFirstWinScene_FromTheFinalDoorsCalls_NoLevelScene()
	{
		catalogue = new Item[] { AmuletPrefab(), AmuletPrefab() };
		Played(0, 130f, 3f, 200f, 3f, 100f, 2f);
		SaveCarried(new[] { 0, 5, 2 }, new[] { 1, 9, 0 });
		P31Prefs.SetInt("Progress_Hero_Level_BladeMaster", 6);
		Scoring.totalKillsInGame = 37;
		Scoring.secretsFoundInGame = 3;
		int items = AmuletCost(5, 2) / 4 + AmuletCost(9, 0) / 4;
		Assert.True(items > 0);
		BuildScenesAsTheyLoad(false);

		WinTheLastMap();
		int achievements = AchievementRowsWorth();
		int earned = RunScoring();

		int timeBonus = 700 + 0 + 400;	// 130 s of 3 min, 200 s of 3 min, 100 s of 2 min
		Assert.True(achievements > 0);
		Assert.Equal(items + achievements + timeBonus + 37 + 3 * 50 + 500 + 250, earned);
		Assert.Equal(9999 + 6, PlayerData.playerSkills);
		Assert.Equal(StartGold + earned, P31Prefs.GetInt("BladeMaster_playerGold"));
		Assert.Equal(9999 + 6, P31Prefs.GetInt("BladeMaster_playerSkills"));
		Assert.Equal(earned - 250, P31Prefs.GetInt("HighScore_BladeMaster_0"));

		Assert.Equal("FirstAdventureComplete_iPhone", ContinueToNextScene());
		Assert.Equal(earned, P31Prefs.GetInt("HighScore_BladeMaster_0"));
		Assert.True(GameController.GetPlayerHelp_HasWonAQuest());
		Assert.False(GameController.hasSavedProgress);
	}

	// J18 rule (EndAdventureController.cs:711-739): when the game just ended earned achievements, their
	// rows are shown and the achievements button stays to open them.
	[Fact]
	public void TheAchievementsButtonStaysWhenAchievementRowsAreShown()
	{
		catalogue = new Item[0];
		Played(2, 130f, 3f);
		BuildScenesAsTheyLoad(false);

		WinTheLastMap();
		Assert.True(AchievementRowsWorth() > 0);
		RunScoring();

		Assert.True(controller.achievementsButton.gameObject.active);
	}

	// J18: the final victory screen: once the camera has climbed and paused, the results come up
	// with a row for each achievement the game earned (VictoryController.cs:235-238, 273-318).
	[Fact]
	public void TheVictoryScreenShowsARowForEachAchievementEarned()
	{
		AchievementTests.FreshPlayer();
		Map.heroType = HeroType.BladeMaster;
		Scoring.ClearAchievementCache();
		Scoring.gameAchievementsCache[0] = true;
		GameObject results = Inactive("Results");
		Transform scroller = Child(new GameObject("AchievementScroller").transform, results);
		GameObject row = Inactive("AchievementVicSprite");
		AchievementVicSprite rowPrefab = row.AddComponent<AchievementVicSprite>();
		rowPrefab.title = Child(SceneBits.Text("Title"), row);
		rowPrefab.description = Child(SceneBits.Text("Description"), row);
		rowPrefab.tick = Child(Button<ButtonSimple>("Tick").GetComponent<Sprite>(), row);
		rowPrefab.frame = Child(Button<ButtonSimple>("Frame").GetComponent<Sprite>(), row);
		EngineHost.MakePrefab(row);
		SceneBits.Make<VictoryController>("VictoryController", v => {
			v.camTransform = new GameObject("Camera", typeof(Camera)).transform;
			v.camTransform.position = new Vector3(10f, 0f, 0f);
			v.endY = 0.5f;
			v.startLookAt = v.endLookAtTransform = new GameObject("LookAt").transform;
			v.bladeMaster = Inactive("BladeMaster").AddComponent<BladeMasterInventory>();
			v.bladeMaster.gameObject.AddComponent<Animation>();
			v.bladeMaster.unitRenderer = v.bladeMaster.gameObject.AddComponent<MeshRenderer>();
			v.bladeMaster.unitRenderer.sharedMaterial = new Material((Shader)null);
			v.dragon = new GameObject("Dragon", typeof(MeshRenderer));
			v.dragon.renderer.sharedMaterial = new Material((Shader)null);
			v.particles = SceneBits.Emitter("Particles");
			v.lateParticles = SceneBits.Emitter("LateParticles");
			v.toBeActivated = new[] { results };
			v.achievementScroller = scroller;
			v.achievementPrefab = rowPrefab;
			v.storyText = SceneBits.Text("Story");
			v.continueText = SceneBits.Text("ContinueText");
			v.buttonContinue = Button<ButtonSimple>("Continue");
		});

		EngineHost.Run(240);

		Assert.Equal(1, scroller.childCount);
		Assert.True(scroller.GetChild(0).gameObject.active);
	}

	// J18 rule (EndAdventureController.cs:293-316, 298-310): a map won under par earns 100 plus 150 for
	// each started 15 seconds under par; at or over par it earns nothing.
	[Theory]
	[InlineData(130f, 3f, 700)]
	[InlineData(180f, 3f, 0)]
	public void AMapWonUnderParEarnsATimeBonus(float seconds, float parMinutes, int bonus)
	{
		catalogue = new Item[0];
		Played(2, seconds, parMinutes);
		GameController.AdventureCompleted(HeroType.BladeMaster, 2);	// not the first win
		P31Prefs.SetInt("HighScore_BladeMaster_2", 100000);
		BuildScenesAsTheyLoad(false);

		WinTheLastMap();

		Assert.Equal(bonus + AchievementRowsWorth(), RunScoring());
	}

	// J18 rule (EndAdventureController.cs:298, 321): on a defeat the map lost earns no time row, and
	// there is no first-win row.
	[Fact]
	public void ADefeatPaysNoBonusForTheMapLostNorAFirstWin()
	{
		catalogue = new Item[0];
		Played(1, 100f, 3f, 60f, 3f);	// the level replaces the second map's time
		P31Prefs.SetInt("HighScore_BladeMaster_1", 100000);

		LoseTheMap(1);

		Assert.Equal(100 + 6 * 150 + AchievementRowsWorth(), RunScoring());
	}

	// J18 rule (EndAdventureController.cs:526-551, GameController.SaveHighScore :3336-3368): the 250 high-score row is
	// paid only when the game's earnings beat the hero's best for that adventure (none saved reads
	// -1), and the new best is saved.
	[Theory]
	[InlineData(false, 0, true)]
	[InlineData(true, -1, true)]
	[InlineData(true, 0, false)]
	public void BeatingTheHighScorePaysAHighScoreRow(bool saved, int bestAboveEarnings, bool paid)
	{
		catalogue = new Item[0];
		Played(2, 130f, 3f);	// 700
		GameController.AdventureCompleted(HeroType.BladeMaster, 2);
		BuildScenesAsTheyLoad(false);
		WinTheLastMap();
		int earnings = 700 + AchievementRowsWorth();
		if (saved)
			P31Prefs.SetInt("HighScore_BladeMaster_2", earnings + bestAboveEarnings);

		Assert.Equal(earnings + (paid ? 250 : 0), RunScoring());
		Assert.Equal(paid ? earnings : earnings + bestAboveEarnings, GameController.GetHighScore(2));
	}

	// J18 rule (EndAdventureController.cs:369-411): where Continue leads. A demo build always goes to the buy scene; a
	// first loss to the first-loss scene, later losses to the map; the first completion of
	// adventure 3 after an earlier win to the dungeon-complete scene; other wins to the map.
	[Theory]
	[InlineData("demo", 1, "Buy_iPhone")]
	[InlineData("first loss", 1, "FirstAdventureLost_iPhone")]
	[InlineData("loss", 1, "MacroMap_iPhone")]
	[InlineData("win", 3, "CompletedDungeonAdventure_iPhone")]
	[InlineData("win again", 3, "MacroMap_iPhone")]
	[InlineData("win", 2, "MacroMap_iPhone")]
	public void ContinueLeadsToTheSceneTheResultCallsFor(string result, int adventure, string scene)
	{
		catalogue = new Item[0];
		Played(adventure, 100f, 3f);
		if (result == "loss")
			GameController.SetPlayerHelp_HasLostAQuest();
		if (result.StartsWith("win"))
		{
			GameController.AdventureCompleted(HeroType.BladeMaster, 0);
			GameController.SetPlayerHelp_HasWonAQuest();
		}
		if (result == "win again")
			GameController.AdventureCompleted(HeroType.BladeMaster, adventure);
		try
		{
			if (result.StartsWith("win"))
			{
				BuildScenesAsTheyLoad(false);
				WinTheLastMap();
			}
			else
				LoseTheMap(0);
			if (result == "demo")	// after the level, which sets its own settings
			{
				PlatformSettings demo = ScriptableObject.CreateInstance<PlatformSettings>();
				demo.isDemo = true;
				Platform.SetPlatformSettings(demo);
			}
			RunScoring();

			Assert.Equal(scene, ContinueToNextScene());
		}
		finally
		{
			SceneBits.Settings();	// no demo settings left for the tests that follow
		}
	}
}
