using System;
using UnityEngine;
using Xunit;

public class EndLevelTests : GameTest
{
	StatsScreen stats;
	ScoringButton continueButton;
	CameraDoorPortal portal;

	/// <summary>
	/// Builds the objects of the scenes that follow a level as each one loads: the holding screen,
	/// the stats screen (added to the door portal's scene or loaded on its own) and the door portal.
	/// </summary>
	void BuildScenesAsTheyLoad()
	{
		EngineHost.levelLoaded = level => {
			if (level == "LoadScoring_iPhone")
				new GameObject("LoadScoring").AddComponent<LoadScoring>();
			else if (level == "Scoring_iPhone")
				BuildStatsScreen();
			else if (level == "DoorPortal")
				BuildDoorPortal();
		};
	}

	void BuildStatsScreen()
	{
		stats = SceneBits.Make<StatsScreen>("StatsScreen", s => {
			s.stats1_1 = SceneBits.Text("Stats1_1");
			s.stats1_2 = SceneBits.Text("Stats1_2");
			s.stats2_1 = SceneBits.Text("Stats2_1");
			s.stats2_2 = SceneBits.Text("Stats2_2");
			s.description = SceneBits.Text("Description");
			s.statsScroller = new GameObject("StatsScroller");
			s.awardScroller = new GameObject("AwardScroller");
			s.fadeRenderer = Shown("Fade");
			s.lerpSpeed = 3f;
			for (int i = 0; i < s.awards.Length; i++)
				s.awards[i] = SceneBits.Make<AwardSprite>("Award" + i, a => {
					a.overlay = new GameObject("Overlay").AddComponent<Sprite>();
					a.emitter = SceneBits.Emitter("Burst");
					a.lerpSpeed = 6f;
				});
			s.gameObject.AddComponent<AudioSource>();
		});
		stats.fadeRenderer.transform.parent = stats.transform;
		continueButton = SceneBits.Make<ScoringButton>("Continue", b => {
			b.gameObject.AddComponent<Sprite>();
			b.statsScreen = stats;
		});
		continueButton.transform.parent = stats.transform;
	}

	void BuildDoorPortal()
	{
		portal = SceneBits.Make<CameraDoorPortal>("DoorPortal", p => {
			p.doorGlowRenderer = Shown("Glow");
			p.doorCamera = new GameObject("DoorCamera").AddComponent<Camera>();
			p.particlesNormalDoor = SceneBits.Emitter("Normal");
			p.particlesMonsterDoor = SceneBits.Emitter("Monster");
			p.particlesRandomDoor = SceneBits.Emitter("Random");
			p.particlesTreasureDoor = SceneBits.Emitter("Treasure");
			p.textMonsterLevelIncrease = SceneBits.Text("MonsterIncrease");
			p.textTreasureLevelIncrease = SceneBits.Text("TreasureIncrease");
			p.textItemsLevelIncrease = SceneBits.Text("ItemsIncrease");
			p.textMonsterLevel = SceneBits.Text("MonsterLevel");
			p.textTreasureLevel = SceneBits.Text("TreasureLevel");
			p.textItemsLevel = SceneBits.Text("ItemsLevel");
			p.continueText = SceneBits.Text("ContinueText");
			p.doorTitle = new GameObject("DoorTitle").AddComponent<Sprite>();
		});
		SceneBits.Make<Sound>("Sound", null);
	}

	static Renderer Shown(string name)
	{
		MeshRenderer r = new GameObject(name).AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		return r;
	}

	/// <summary>A game of the given adventure on its first map, as the macro map's Start button begins it.</summary>
	static void FirstMapOf(int adventure)
	{
		AchievementTests.FreshPlayer();
		Map.heroType = HeroType.BladeMaster;
		GameController.SetAdventure(adventure);
		GameController.LoadFirstLevel();
		EngineHost.Step();
	}

	/// <summary>
	/// The first map of adventure 1 with a level-end TriggerMaker for the door on tiles 242 to 245 of
	/// the hero's row (TriggerMaker.cs:26-29), and the hero walked into it (Map.Movement.cs:124-133) after
	/// 95.4 s of play.
	/// </summary>
	void WalkIntoTheLevelEnd(DoorType door)
	{
		AchievementTests.FreshPlayer();
		GameController.SetAdventure(1);
		LevelScene level = new LevelScene { startPieceContent = piece => LevelBuild.Add<TriggerMaker>(LevelBuild.Object("LevelEnd", piece), t => {
			t.transform.localPosition = LevelScene.InPiece(244f, 63f);
			t.isLevelEnd = true;
			t.triggerSize = 4;
			t.doorType = door;
		}) }.Load();
		BuildScenesAsTheyLoad();
		SceneController.levelTime = 95.4f;
		level.WalkHeroEastTo(242f);
	}

	/// <summary>A player's tap: a moment after the last one, press and release.</summary>
	static void Tap()
	{
		EngineHost.Run(10);
		EngineHost.SetMouseButton(true);
		EngineHost.Step();
		EngineHost.SetMouseButton(false);
		EngineHost.Step();
	}

	static int RunUntilLoaded(string levelPrefix, int maxFrames)
	{
		int frames = 0;
		while (!Application.loadedLevelName.StartsWith(levelPrefix) && frames < maxFrames)
		{
			EngineHost.Step();
			frames++;
		}
		return frames;
	}

	// J17: the hero walks into the continue door (TriggerEndLevel.cs:17-24 -> SceneController.EndLevel,
	// SceneController.cs:1075-1140): the progress and the map's time are saved, the teardown
	// (:1177-1534) loads the holding screen, then the map's stats (StatsScreen.Awake), and the stats
	// screen's continue button loads the next map of the adventure through its loader.
	[Fact]
	public void TheContinueDoorShowsTheMapsStatsThenLoadsTheNextMap()
	{
		WalkIntoTheLevelEnd(DoorType.ContinueDoor);
		RunUntilLoaded("Scoring_iPhone", 200);

		Assert.Equal(1, P31Prefs.GetInt("Progress_MapNumber_BladeMaster"));
		Assert.InRange(Scoring.GetLevelTime(1, 0), 95.4f, 96f);
		Assert.Contains("00:01:35", stats.stats1_1.Text);

		EngineHost.Run(10);
		continueButton.FingerEnd();
		RunUntilLoaded("Loader_iPhone", 120);

		Assert.StartsWith("Loader_iPhone_1_", Application.loadedLevelName);
		Assert.StartsWith("Level", Loader.nextScene);
		Assert.Equal(1, GameController.GetMapNumber());
	}

	// J17: after the hero walks into another door, the door portal rolls the monster, treasure and
	// item level changes for that door; each tap locks one roll, and the last tap shows the stats
	// screen that loaded behind it (CameraDoorPortal.cs:147-362).
	[Fact]
	public void TheDoorPortalRollsTheDoorsLevelChangesAndEachTapLocksOne()
	{
		WalkIntoTheLevelEnd(DoorType.TreasureDoor);
		int monster = GameController.GetMonsterLevel(), treasure = GameController.GetTreasureLevel(), items = GameController.GetItemDropsLevel();
		RunUntilLoaded("DoorPortal", 200);
		UnityEngine.Random.seed = 11;
		EngineHost.Run(5);
		Assert.False(stats.gameObject.active, "the stats wait behind the portal");

		Tap();
		int monsterRise = GameController.GetMonsterLevel() - monster;
		Assert.InRange(monsterRise, 1, 3);
		Assert.Equal(treasure, GameController.GetTreasureLevel());
		Tap();
		Assert.InRange(GameController.GetTreasureLevel() - treasure, 3, 7);
		Assert.Equal("" + GameController.GetTreasureLevel(), portal.textTreasureLevel.Text);
		EngineHost.Run(10);
		EngineHost.SetMouseButton(true);	// the item roll locks on the press
		EngineHost.Step();
		Assert.InRange(GameController.GetItemDropsLevel() - items, 1, 2);
		EngineHost.SetMouseButton(false);	// and the release continues
		EngineHost.Step();
		EngineHost.Step();

		Assert.True(stats.gameObject.active);
		Assert.True(portal == null, "the portal is gone");
		Assert.Equal(monster + monsterRise, GameController.GetMonsterLevel());
	}

	// J17 rule (GameController.LoadScoringLevel/LoadVictoryLevel/LoadDefeatLevel :2637-2722):
	// the level's end picks the screen that follows the holding screen.
	[Theory]
	[InlineData("continue", 1, "Scoring_iPhone")]
	[InlineData("monster door", 1, "DoorPortal")]
	[InlineData("victory", 2, "Victory_iPhone")]
	[InlineData("victory", 4, "VictoryFinal")]
	[InlineData("defeat", 3, "Defeat_iPhone")]
	public void TheLevelsEndPicksTheNextScreen(string end, int adventure, string screen)
	{
		FirstMapOf(adventure);

		if (end == "continue")
			GameController.LoadScoringLevel(DoorType.ContinueDoor);
		else if (end == "monster door")
			GameController.LoadScoringLevel(DoorType.MonsterDoor);
		else if (end == "victory")
			GameController.LoadVictoryLevel();
		else
			GameController.LoadDefeatLevel();
		EngineHost.Step();

		Assert.Equal("LoadScoring_iPhone", Application.loadedLevelName);
		Assert.Equal(screen, LoadScoring.loadLevel);
		Assert.Equal(end == "victory" || end == "defeat", !GameController.hasSavedProgress);
	}

	// J17 rule (GameController.AdjustDoorPerks :32-46, GetTreasureDoorTreasureIncrease): the
	// treasure door's treasure roll is 3 to 7 in the long game; the improved-treasure-door perk
	// adds one.
	[Theory]
	[InlineData(false, 3, 7)]
	[InlineData(true, 4, 8)]
	public void TheTreasureDoorPerkRaisesTheTreasureRoll(bool perk, int lowest, int highest)
	{
		SceneBits.Settings();
		Map.heroType = HeroType.DarkRanger;
		if (perk)
			ContentController.Unlock(PerkType.ImprovedTreasureDoor);
		else
			ContentController.Lock(PerkType.ImprovedTreasureDoor);
		GameController.SetAdventure(1);
		GameController.LoadFirstLevel();
		UnityEngine.Random.seed = 5;

		int min = int.MaxValue, max = int.MinValue;
		for (int i = 0; i < 2000; i++)
		{
			int roll = GameController.GetTreasureDoorTreasureIncrease();
			min = System.Math.Min(min, roll);
			max = System.Math.Max(max, roll);
		}
		ContentController.Lock(PerkType.ImprovedTreasureDoor);
		GameController.LoadFirstLevel();	// no perk bonus left in the statics for later tests

		Assert.Equal(lowest, min);
		Assert.Equal(highest, max);
	}

	// J17 rule (StatsScreen.FormatTime :333-369): whole seconds as HH:MM:SS, a part under 10 padded
	// with a 0, hours not wrapped.
	[Theory]
	[InlineData(3725.9f, "01:02:05")]
	[InlineData(360671f, "100:11:11")]
	public void StatsTimesReadAsHoursMinutesSeconds(float seconds, string shown)
	{
		Assert.Equal(shown, StatsScreen.FormatTime(seconds));
	}

	// J17 rule (Scoring.CalculateMapScore :2334-2339, CalculateGlobalStats): a map scores its
	// kills per second times 1000 plus its gold, and the game's score adds up the maps.
	[Fact]
	public void AMapScoresItsKillRateAndGold()
	{
		AchievementTests.FreshPlayer();
		Scoring.currentGameScore = 50;
		Scoring.perMapKills = 10;
		Scoring.perMapGold = 200;
		SceneController.levelTime = 50f;

		Scoring.RegisterEndLevel(DoorType.NormalDoor);

		Assert.Equal(400, Scoring.mapScore);
		Assert.Equal(450, Scoring.currentGameScore);
	}

	// J17 rule (Scoring.GetMostAttackWeapon/Element :1165-1191, RegisterPlayerAttack): the stats
	// screen names the weapon and the element used in the most attacks of the map.
	[Fact]
	public void TheStatsScreenNamesTheMostUsedWeaponAndElement()
	{
		AchievementTests.FreshPlayer();
		Hero hero = new GameObject("Hero").AddComponent<Hero>();
		hero.heroType = HeroType.BladeMaster;
		Scoring.RegisterPlayerAttack("SWORD", "SHIELD", ElementType.Fire);
		Scoring.RegisterPlayerAttack("SWORD", "SHIELD", ElementType.Fire);
		Scoring.RegisterPlayerAttack("AXE", "SHIELD", ElementType.Ice);
		Scoring.RegisterPlayerAttack("AXE", string.Empty, ElementType.Ice);
		Scoring.RegisterPlayerAttack("AXE", string.Empty, ElementType.Ice);

		BuildStatsScreen();

		Assert.Equal("SHIELD", Scoring.GetMostAttackWeapon());
		Assert.Equal("Ice", Scoring.GetMostAttackElement());
		Assert.Contains("Preferred weapon: SHIELD", stats.stats2_2.Text);
		Assert.Contains("Preferred element: Ice", stats.stats2_2.Text);
	}
}
