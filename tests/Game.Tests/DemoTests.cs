using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Catches what the game logs to standard output, where the plug-in stand-ins (ads, beta reports)
/// and Application.OpenURL report their calls.
/// </summary>
internal sealed class LogCapture : IDisposable
{
	readonly TextWriter previous = Console.Out;
	readonly StringWriter log = new StringWriter();

	public LogCapture() { Console.SetOut(log); }

	public string Text { get { return log.ToString(); } }

	public void Dispose() { Console.SetOut(previous); }
}

// J23: what PlatformSettings.isDemo gates (Platform.isDemo, read across src/). Each test builds its own settings.
public class DemoTests : GameTest
{
	static void Settings(bool demo)
	{
		PlatformSettings settings = ScriptableObject.CreateInstance<PlatformSettings>();
		settings.isDemo = demo;
		Platform.SetPlatformSettings(settings);
	}

	// J23: on an iPhone a demo boot starts the ad plug-in and goes straight to the main menu, where a
	// full build goes to the GameCenter scene (PlatformStarter.cs:97-99, 133-140).
	[Theory]
	[InlineData(true, "MainMenu_iPhone")]
	[InlineData(false, "GameCenter_iPhone")]
	public void DemoBoot_StartsAdsAndSkipsGameCenter(bool demo, string scene)
	{
		PlatformStarter starter = FirstScene.Load();
		starter.platformSettings.isDemo = demo;
		Platform._currentPlatform = PlatformType.iPhone;

		using (LogCapture log = new LogCapture())
		{
			EngineHost.Run(FirstScene.DefaultFrames);
			Assert.Equal(demo, log.Text.Contains("OpenClik initialize"));
		}

		Assert.Equal(scene, Application.loadedLevelName);
	}

	// J23 (ButtonContinue.cs:10, ButtonBuy.cs:7-45, ButtonLogoDemo.cs, CharacterCameraController.cs:147-152):
	// the demo menu hides Continue even with a saved game, shows Buy and the demo logo (also on the
	// way back from the heroes), and Buy opens the store and reloads the menu.
	[Fact]
	public void DemoMainMenu_HidesContinueAndBuyOpensTheStore()
	{
		Settings(true);
		Map.heroType = HeroType.None;
		P31Prefs.SetInt("Saved_Hero_Type", 2);
		P31Prefs.SetInt("Progress_Saved_DarkRanger", 1);
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);
		Assert.False(menu.toContinue.gameObject.active);
		Assert.True(menu.toBuy.gameObject.active && menu.logoDemo.gameObject.active);

		menu.toCharacters.Activate();
		EngineHost.Run(60);
		menu.cameraController.GotoMain();
		EngineHost.Run(60);
		Assert.False(menu.toContinue.gameObject.active);
		Assert.True(menu.toBuy.visible && menu.toBuy.gameObject.active);

		using (LogCapture log = new LogCapture())
		{
			menu.toBuy.Activate();
			EngineHost.Step();
			Assert.Contains("Application.OpenURL " + Platform.appStoreURL, log.Text);
		}
		Assert.Equal("MainMenu_iPhone", Application.loadedLevelName);
	}

	// J23/J4 (CharacterCameraController.cs:312-315, GameController.cs:182): Begin in a demo skips the
	// macro map and starts adventure 0 through its loader; the demo counts no wins, so it plays the
	// tutorial even for a hero who has won that adventure.
	[Fact]
	public void DemoCharacterSelect_BeginStartsTheTutorialLevel()
	{
		Settings(true);
		Map.heroType = HeroType.None;
		GameController.SetAdventure(0);
		GameController.AdventureCompleted(HeroType.DarkRanger, 0);
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);

		menu.toCharacters.Activate();
		MenuScene.Tap(menu.darkRanger);
		menu.toExit.Activate();
		using (LogCapture log = new LogCapture())
		{
			EngineHost.Run(240);
			Assert.Contains("TestFlight checkpoint: Started adventure as DarkRanger", log.Text);
		}

		Assert.Equal("Loader_iPhone_0_Tundra", Application.loadedLevelName);
		Assert.Equal("LevelTundra0_Tutorial0", Loader.nextScene);
		Assert.Equal(HeroType.DarkRanger, Map.heroType);
	}

	// J23 rule (Loader.cs:52-57, 215-220): a demo's loading screen shows a banner ad while it is up.
	[Theory]
	[InlineData(true, OpenClikPlugin.AdType.Banner)]
	[InlineData(false, OpenClikPlugin.AdType.NONE)]
	public void DemoLoader_ShowsABannerWhileLoading(bool demo, OpenClikPlugin.AdType shown)
	{
		Settings(demo);
		OpenClikPlugin.Hide();
		Loader.nextScene = "LevelCrypt0";
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		GameObject go = new GameObject("Loader");
		go.active = false;
		Loader loader = go.AddComponent<Loader>();
		GameObject spriteObject = new GameObject("LoadingSprite");
		spriteObject.transform.parent = go.transform;
		LoadingSprite loading = spriteObject.AddComponent<LoadingSprite>();
		loading.loadingText = MenuTests.Text(sheet, "LoadingText");
		go.active = true;

		EngineHost.Step();
		Assert.Equal(shown, OpenClikPlugin.currentBanner);

		loader.ResumeGame();
		EngineHost.Step();
		Assert.Equal(OpenClikPlugin.AdType.NONE, OpenClikPlugin.currentBanner);
	}

	// J23 rule (ButtonCredits.cs:10-12, Credits.cs:29-33): the demo's credits report a checkpoint
	// and mark the version LITE.
	[Theory]
	[InlineData(true, "Version LITE  V1.10")]
	[InlineData(false, "Version V1.10")]
	public void DemoCredits_MarkTheVersionLite(bool demo, string version)
	{
		Settings(demo);
		MenuScene menu = MenuScene.Build();
		EngineHost.Step();
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		Credits credits = menu.credits.AddComponent<Credits>();
		credits.developmentNames = MenuTests.Text(sheet, "Names");
		credits.developmentDescriptions = MenuTests.Text(sheet, "Descriptions");
		credits.publisherNames = MenuTests.Text(sheet, "Publisher");
		credits.specialThanksNames = MenuTests.Text(sheet, "Thanks");
		credits.playerThanks = MenuTests.Text(sheet, "PlayerThanks");
		credits.version = MenuTests.Text(sheet, "Version");
		credits.version.text = "Version";
		ButtonCredits button = MenuScene.Button<ButtonCredits>("ButtonCredits");
		button.controller = menu.options;

		using (LogCapture log = new LogCapture())
		{
			button.Activate();
			EngineHost.Step();
			Assert.Equal(demo, log.Text.Contains("TestFlight checkpoint: Watched credits"));
		}

		Assert.Equal(2, menu.options.GetCurrentScreen());
		Assert.Equal(version, credits.version.Text);
	}

	/// <summary>
	/// The parts of a Victory/Defeat scene (not in this repo) that EndAdventureController uses
	/// (EndAdventureController.cs:43-92), with an empty ContentController in place of the hero's.
	/// </summary>
	static EndAdventureController VictoryScene(bool defeated)
	{
		SingletonLoader.Clear();
		new GameObject("Sound").AddComponent<Sound>();
		new GameObject("ContentController").AddComponent<ContentController>();
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		GameObject go = new GameObject("EndAdventureController");
		go.active = false;
		EndAdventureController c = go.AddComponent<EndAdventureController>();
		c.defeated = defeated;
		c.toBeActivated = new GameObject[0];
		c.achievementScroller = new GameObject("Achievements").transform;
		c.bonusScroller = new GameObject("Bonuses").transform;
		c.victoryStatsHolder = new GameObject("Stats").transform;
		c.victoryAchievementsHolder = new GameObject("AchievementRows").transform;
		c.fadeRenderer = new GameObject("Fade", typeof(MeshRenderer)).renderer;
		c.fadeRenderer.sharedMaterial = new Material((Shader)null);
		c.continueText = MenuTests.Text(sheet, "ContinueText");
		ButtonEndDefeat button = MenuScene.Button<ButtonEndDefeat>("Continue");
		button.defeatController = c;
		c.continueButton = button;
		c.achievementsButton = MenuScene.Button<ButtonAchievements>("Achievements");
		c.goldText = MenuTests.Text(sheet, "Gold").gameObject.AddComponent<VictoryGoldText>();
		c.skillsText = MenuTests.Text(sheet, "Skills").gameObject.AddComponent<VictoryGoldText>();
		c.descriptionText = MenuTests.Text(sheet, "Description").gameObject.AddComponent<VictoryDescriptionText>();
		c.bonusTextPrefab = MenuTests.Text(sheet, "BonusText").gameObject.AddComponent<VictoryBonusText>();
		GameObject stat = new GameObject("VictoryStat", typeof(Sprite));
		stat.active = false;
		VictoryStat statScript = stat.AddComponent<VictoryStat>();
		statScript.titleText = MenuTests.Text(sheet, "Title");
		statScript.worthText = MenuTests.Text(sheet, "Worth");
		statScript.titleText.transform.parent = stat.transform;
		statScript.worthText.transform.parent = stat.transform;
		c.victoryStatPrefab = statScript;
		go.active = true;
		return c;
	}

	// J23 rule (EndAdventureController.cs:369-380): at the end of an adventure a demo always goes to
	// the buy scene of its device and reports whether the demo was won, where a full build goes on
	// to the map.
	[Theory]
	[InlineData(true, PlatformType.iPad, true, "Buy_iPad", "Completed demo as DarkRanger")]
	[InlineData(true, PlatformType.AndroidPhone, false, "Buy_iPhone", "Failed demo as DarkRanger")]
	[InlineData(false, PlatformType.AndroidPhone, false, "MacroMap_iPhone", null)]
	public void DemoEndOfAdventure_GoesToTheBuyScene(bool demo, PlatformType platform, bool won, string scene, string checkpoint)
	{
		Settings(demo);
		Platform._currentPlatform = platform;
		Map.heroType = HeroType.DarkRanger;
		GameController.SetAdventure(0);
		if (won)
			GameController.AdventureCompleted(HeroType.DarkRanger, 0);
		GameController.SetPlayerHelp_HasLostAQuest();
		Scoring.ClearAchievementCache();
		EndAdventureController end = VictoryScene(!won);
		EngineHost.Run(6);

		using (LogCapture log = new LogCapture())
		{
			end.continueButton.Activate();
			EngineHost.Run(20);
			if (checkpoint != null)
				Assert.Contains("TestFlight checkpoint: " + checkpoint, log.Text);
		}

		Assert.Equal(scene, Application.loadedLevelName);
	}
}
