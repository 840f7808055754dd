using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds the objects a level scene holds (inspector fields set before Awake), for the story,
/// end-level and end-adventure tests.
/// </summary>
public static class SceneBits
{
	public static void Settings()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		SingletonLoader.Clear();
	}

	public static T Make<T>(string name, Action<T> setFields) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		T c = go.AddComponent<T>();
		if (setFields != null)
			setFields(c);
		go.active = true;
		return c;
	}

	public static ParticleEmitter Emitter(string name) { return new GameObject(name).AddComponent<ParticleEmitter>(); }

	/// <summary>A text label as the scenes hold it: mesh filter, renderer and a text sheet with no fonts.</summary>
	public static SpriteText Text(string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		SpriteText t = go.AddComponent<SpriteText>();
		t.textSheet = go.AddComponent<TextSheet>();
		go.active = true;
		return t;
	}

	/// <summary>What a level scene holds for usable objects: level generator, sound, effects, map, hero.</summary>
	public static Hero Level(HeroType heroType)
	{
		Settings();
		Map.heroType = heroType;
		P31Prefs.SetInt("Options_Show_Damage_Texts", 0);
		Make<LevelGenerator>("LevelGenerator", null);
		Make<Sound>("Sound", null);
		Make<EffectsController>("EffectsController", e => {
			e.lineParticles = Emitter("line");
			e.sparkTwinkleParticles = Emitter("twinkle");
			e.sparkHolyParticles = Emitter("holy");
		});
		Make<Map>("Map", m => {
			m.heroLightGround = new GameObject("HeroLightGround").AddComponent<Light>();
			m.heroLightEnemies = new GameObject("HeroLightEnemies").AddComponent<Light>();
		});
		return Make<Hero>("Hero" + heroType, null);
	}
}

public class StoryTests : GameTest
{
	static StoryController Story(params string[] storyCodes)
	{
		return SceneBits.Make<StoryController>("StoryController", s => {
			s.storyCodes = storyCodes;
			s.NPCPrefab = new GameObject("KnightModel").AddComponent<Animation>();
		});
	}

	static WoundedKnight Knight(float x, float z, bool forceStory)
	{
		return SceneBits.Make<WoundedKnight>("Knight", k => {
			k.randomHealth = false;
			k.forceStory = forceStory;
			k.transform.position = new Vector3(x, 0, z);
		});
	}

	// J15: the first play of adventure 0 (no win yet) runs the three tutorial maps in order,
	// each through its loader, with the slime stories (GameController.cs:300-333).
	[Fact]
	public void FirstPlayOfAdventureZeroRunsTheThreeTutorialMaps()
	{
		SceneBits.Settings();
		Map.heroType = HeroType.BladeMaster;
		GameController.SetAdventure(0);

		GameController.LoadFirstLevel();
		EngineHost.Step();
		Assert.Equal("LevelTundra0_Tutorial0", Loader.nextScene);
		Assert.Equal("StorySlimes", StoryController.loadStoriesLevelName);
		Assert.Equal("Loader_iPhone_0_Tundra", Application.loadedLevelName);

		string[] next = { "LevelCrypt0_Tutorial1", "LevelCrypt0_TutorialBoss" };
		foreach (string level in next)
		{
			GameController.LoadScoringLevel(DoorType.ContinueDoor);
			EngineHost.Step();
			GameController.LoadNextLevel();
			EngineHost.Step();
			Assert.Equal(level, Loader.nextScene);
			Assert.Equal("Loader_iPhone_0_Crypt", Application.loadedLevelName);
		}
	}

	// J15 rule: once adventure 0 is won, a new play no longer starts with the tutorial map.
	[Fact]
	public void AfterAWinAdventureZeroNoLongerStartsWithTheTutorial()
	{
		SceneBits.Settings();
		Map.heroType = HeroType.BladeMaster;
		GameController.SetAdventure(0);
		GameController.AdventureCompleted(HeroType.BladeMaster, 0);

		GameController.LoadFirstLevel();

		Assert.DoesNotContain("Tutorial", Loader.nextScene);
		Assert.StartsWith("Level", Loader.nextScene);
	}

	// J15 rule (GameController.cs:108, 3547-3555): a new game resets the tooltip flags until a
	// quest has been won; after that they stay learnt.
	[Theory]
	[InlineData(false, -1)]
	[InlineData(true, 1)]
	public void NewGameResetsTooltipsUntilAQuestIsWon(bool wonAQuest, int openedInventoryAfter)
	{
		SceneBits.Settings();
		Map.heroType = HeroType.DarkRanger;
		GameController.SetAdventure(1);
		if (wonAQuest)
			GameController.SetPlayerHelp_HasWonAQuest();
		GameController.SetPlayerHelp_HasOpenedInventory();
		GameController.SetPlayerHelp_HasSoldItem();

		GameController.LoadFirstLevel();

		Assert.Equal(openedInventoryAfter, P31Prefs.GetInt("PlayerHelp_HasOpenedInventory", -1));
		Assert.Equal(openedInventoryAfter, P31Prefs.GetInt("PlayerHelp_HasSoldItem", -1));
	}

	// J15 rule (PrpgShop.cs:726-757): the first opening of the shop shows the intro tips and
	// records it; the next opening hides them, while the sell tip stays until an item is sold.
	[Fact]
	public void ShopIntroTipsShowOnlyOnTheFirstOpening_AtShowToolTips_NoInterfaceScene()
	{
		SceneBits.Settings();
		GameObject shopObject = new GameObject("Shop");
		shopObject.active = false;
		PrpgShop shop = shopObject.AddComponent<PrpgShop>();
		shop.helpSpriteExit = Tip("Exit");
		shop.helpSpritePlayerGold = Tip("Gold");
		shop.helpSpritePlayerItems = Tip("Items");
		shop.helpSpritePlayerEquipedItemsItems = Tip("Equipped");
		shop.helpSpriteDragEqupment = Tip("Drag");

		shop.ShowToolTips();
		Assert.True(shop.helpSpriteExit.gameObject.active);
		Assert.Equal(1, P31Prefs.GetInt("PlayerHelp_HasOpenedShop", -1));

		shop.ShowToolTips();
		Assert.False(shop.helpSpriteExit.gameObject.active);
		Assert.True(shop.helpSpriteDragEqupment.gameObject.active);

		GameController.SetPlayerHelp_HasSoldItem();
		shop.ShowToolTips();
		Assert.False(shop.helpSpriteDragEqupment.gameObject.active);
	}

	static ToolTip Tip(string name)
	{
		SpriteText text = SceneBits.Text(name);
		text.gameObject.active = false;
		ToolTip tip = text.gameObject.AddComponent<ToolTip>();
		tip.textCode = "TIP " + name;
		text.gameObject.active = true;
		tip.Hide();
		return tip;
	}

	// J15: talking to a resting knight (WoundedKnight.Use, :367) pays 5 + the treasure level in
	// gold on the first conversation only; the knight must be asleep and the hero within 4 units.
	[Fact]
	public void TalkingToARestingKnightPaysGoldOnlyTheFirstTime()
	{
		Hero hero = SceneBits.Level(HeroType.BladeMaster);
		Story();
		WoundedKnight knight = Knight(2, 1, false);
		GameController.SetTreasureLevel(4);
		Inventory.gold = 10;

		knight.Use();
		Assert.Equal(10, Inventory.gold);	// awake: it cannot talk yet

		EngineHost.Run(300);	// 2 s idle, then 2 s falling asleep
		knight.Use();
		Assert.Equal(10 + 5 + 4, Inventory.gold);

		EngineHost.Run(300);
		knight.Use();
		Assert.Equal(19, Inventory.gold);
	}

	// J15 rule: a knight out of the hero's reach (4 units on an axis) does not talk.
	[Fact]
	public void ARestingKnightOutOfReachDoesNotTalk()
	{
		SceneBits.Level(HeroType.DarkRanger);
		Story();
		WoundedKnight knight = Knight(4.5f, 0, false);
		Inventory.gold = 0;

		EngineHost.Run(300);
		knight.Use();

		Assert.Equal(0, Inventory.gold);
	}

	// J15 rule (StoryController.GetNextStory, :131-170): knights tell the level's stories in
	// turn, starting over after the last one.
	[Fact]
	public void KnightsTellTheLevelsStoriesInTurn()
	{
		SceneBits.Level(HeroType.BattleMage);
		StoryController story = Story("STORY ONE", "STORY TWO", "STORY THREE");

		string[] told = new string[4];
		for (int i = 0; i < told.Length; i++)
			told[i] = story.GetNextStory();

		Assert.Equal(new[] { "STORY ONE", "STORY TWO", "STORY THREE", "STORY ONE" }, told);
	}

	// J15 rule (StoryController.SetupKnights, :194): of knights closer than 20 units to each
	// other only one stays when two are allowed, but a knight with a forced story is kept.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void KnightsTooCloseTogetherAreThinnedOut(bool firstHasForcedStory)
	{
		SceneBits.Level(HeroType.BladeMaster);
		StoryController.maxKnights = 2;
		StoryController.Setup();
		StoryController story = Story("A", "B", "C");
		UnityEngine.Random.seed = 3;
		WoundedKnight first = Knight(10, 10, firstHasForcedStory);
		WoundedKnight second = Knight(15, 12, false);
		WoundedKnight far = Knight(60, 60, false);

		story.SetupKnights();
		EngineHost.Step();

		Assert.True(far != null, "a lone knight stays");
		if (firstHasForcedStory)
			Assert.True(first != null, "the forced story is kept");
		else
			Assert.True((first == null) != (second == null), "one of the close pair stays");
	}
}
