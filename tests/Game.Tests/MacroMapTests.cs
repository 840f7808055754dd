using UnityEngine;
using Xunit;

/// <summary>
/// The world-map scene (MacroMap) as the editor holds it, built for the tests: MacroMapController with
/// its seven quest icons, the buttons, dialogs, arrows, fade and transition it is wired to, the sound
/// and menu effects it finds, and (optionally) an armoury UnlockController with nothing to sell.
/// </summary>
internal sealed class WorldMapScene
{
	public MacroMapController map;
	public MacroMapSprite[] icons = new MacroMapSprite[7];
	public MacroStartLevelButton start;
	public MacroContinueLevelButton resume;
	public ButtonSimple startOver;
	public MacroMainMenuButton mainMenu;
	public MacroUnlockablesButton armouryButton;
	public MacroPerksButton perksButton;
	public UnlockController armoury;

	static TextSheet textSheet;

	public static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		return go;
	}

	public static Sprite NewSprite(string name)
	{
		GameObject go = new GameObject(name, typeof(MeshRenderer));
		return go.AddComponent<Sprite>();
	}

	public static SpriteText NewText(string name)
	{
		if (textSheet == null)
			textSheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		GameObject go = Inactive(name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		SpriteText text = go.AddComponent<SpriteText>();
		text.textSheet = textSheet;
		go.active = true;
		return text;
	}

	public static T NewButton<T>(string name) where T : ButtonSimple
	{
		GameObject go = new GameObject(name, typeof(MeshRenderer));
		go.AddComponent<Sprite>();
		return go.AddComponent<T>();
	}

	public static TipPanel NewTipPanel()
	{
		GameObject go = Inactive("TipPanel");
		TipPanel tip = go.AddComponent<TipPanel>();
		tip.sprite = NewSprite("TipSprite");
		tip.spriteText = NewText("TipText");
		go.active = true;
		return tip;
	}

	public static VictoryGoldText NewGoldText()
	{
		SpriteText text = NewText("GoldText");
		return text.gameObject.AddComponent<VictoryGoldText>();
	}

	/// <summary>The menu effects the icons and armoury tiles find: emitters and a coin prefab.</summary>
	public static MenuEffectsController NewMenuEffects()
	{
		GameObject go = Inactive("MenuEffects");
		MenuEffectsController effects = go.AddComponent<MenuEffectsController>();
		effects.sparklParticles = new GameObject("Sparkles").AddComponent<ParticleEmitter>();
		effects.skillParticles = new GameObject("Skills").AddComponent<ParticleEmitter>();
		effects.specialParticles = new GameObject("Special").AddComponent<ParticleEmitter>();
		effects.coinFallPrefab = Inactive("CoinPrefab").AddComponent<VictoryCoinFall>();
		EngineHost.MakePrefab(effects.coinFallPrefab.gameObject);
		go.active = true;
		return effects;
	}

	MacroMapConfirmController NewDialog(string name)
	{
		GameObject go = Inactive(name);
		MacroMapConfirmController dialog = go.AddComponent<MacroMapConfirmController>();
		dialog.frame = NewSprite(name + "Frame");
		dialog.question = NewText(name + "Question");
		dialog.confirm = NewButton<ButtonSimple>(name + "Confirm");
		dialog.buttonBack = NewButton<ButtonSimple>(name + "Back");
		dialog.toBeDeactivated = new GameObject[0];
		dialog.otherSprites = new Sprite[0];
		dialog.otherSpriteTexts = new SpriteText[0];
		dialog.otherButtons = new ButtonSimple[0];
		return dialog;
	}

	MacroMapSprite NewIcon(int i)
	{
		GameObject go = Inactive("MapIcon" + i);
		go.transform.position = new Vector3(i * 100f, 0f, 0f);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Sprite>();
		go.AddComponent<BoxCollider>();
		MacroMapSprite icon = go.AddComponent<MacroMapSprite>();
		icon.prefabLockedObject = Inactive("LockedMarker");
		icon.prefabUnlockedObject = Inactive("FlagUnlocked").AddComponent<MacroMapFlagWave>();
		icon.prefabCompletedObject = Inactive("FlagCompleted").AddComponent<MacroMapFlagWave>();
		go.active = true;
		return icon;
	}

	/// <summary>
	/// An armoury (or, as T, a perk screen) as its additive scene holds it (UnlockController.cs:52-70),
	/// selling the given unlockables on tiles made from the given prefab; with none, nothing is left to buy.
	/// </summary>
	public static T NewUnlockController<T>(string name, MonoBehaviour[] weapons, UnlockableObject tilePrefab) where T : UnlockController
	{
		GameObject go = Inactive(name);
		T shop = go.AddComponent<T>();
		shop.goldText = NewGoldText();
		shop.tipPanelInitial = NewTipPanel();
		shop.description = NewText(name + "Description");
		shop.scroller = new GameObject(name + "Scroller");
		shop.toBeActivated = new GameObject[] { shop.scroller };
		shop.toBeDeactivated = new GameObject[0];
		shop.unlockableWeapons = weapons;
		shop.unlockableTrinkets = new MonoBehaviour[0];
		shop.unlockablePerks = new MonoBehaviour[0];
		shop.unlockableObjectPrefab = tilePrefab;
		go.active = true;
		return shop;
	}

	/// <summary>Builds the scene; its objects wake now and start on the first EngineHost.Step.</summary>
	public static WorldMapScene Load(bool withUnlockControllers)
	{
		WorldMapScene scene = new WorldMapScene();
		new GameObject("Sound").AddComponent<Sound>();
		NewMenuEffects();

		GameObject go = Inactive("MacroMapController");
		MacroMapController map = go.AddComponent<MacroMapController>();
		scene.map = map;
		map.infoBackground = NewSprite("InfoBackground");
		map.infoTitle = NewText("InfoTitle");
		map.infoText = NewText("InfoText");
		map.infoScoreText = NewText("InfoScore");
		map.confirmDialog = scene.NewDialog("ConfirmDialog");
		map.reviewDialog = scene.NewDialog("ReviewDialog");
		map.bouncingArrowArmoury = NewSprite("ArrowArmoury").gameObject.AddComponent<ArrowBounce>();
		map.bouncingArrowPerks = NewSprite("ArrowPerks").gameObject.AddComponent<ArrowBounce>();
		scene.start = NewButton<MacroStartLevelButton>("StartButton");
		scene.start.mapController = map;
		scene.resume = NewButton<MacroContinueLevelButton>("ContinueButton");
		scene.resume.mapController = map;
		MacroStartLevelButton startOver = NewButton<MacroStartLevelButton>("StartOverButton");
		startOver.mapController = map;
		scene.startOver = startOver;
		scene.mainMenu = NewButton<MacroMainMenuButton>("MainMenuButton");
		scene.mainMenu.mapController = map;
		map.startButton = scene.start;
		map.continueButton = scene.resume;
		map.startOverButton = scene.startOver;
		map.buttonMainMenu = scene.mainMenu;
		scene.armouryButton = NewButton<MacroUnlockablesButton>("ArmouryButton");
		scene.perksButton = NewButton<MacroPerksButton>("PerksButton");
		MeshRenderer fade = new GameObject("Fade").AddComponent<MeshRenderer>();
		fade.sharedMaterial = new Material((Shader)null);
		map.fadeRenderer = fade;
		GameObject transition = Inactive("Transition");
		map.transition = transition.AddComponent<TransitionDirtySwipe>();
		map.transition.dirtParticlePrefab = Inactive("DirtParticle").transform;
		transition.active = true;
		for (int i = 0; i < scene.icons.Length; i++)
			scene.icons[i] = scene.NewIcon(i);
		map.mapIcons = scene.icons;
		map.lineMaterial = new Material((Shader)null);
		// The dialogs and the additively loaded armoury find the map when they wake.
		go.active = true;
		map.confirmDialog.gameObject.active = true;
		map.reviewDialog.gameObject.active = true;
		if (withUnlockControllers)
		{
			// The perk screen first, so the armoury's Start registers last as the map's unlock controller.
			map.perkController = NewUnlockController<UnlockController>("Perks", new MonoBehaviour[0], null);
			scene.armoury = NewUnlockController<UnlockController>("Armoury", new MonoBehaviour[0], null);
		}
		return scene;
	}

	/// <summary>A touch released on the button, as FingerManager delivers it (ButtonSimple.cs:160-172).</summary>
	public static void Press(ButtonSimple button)
	{
		button.FingerEnd();
	}
}

public class MacroMapTests : GameTest
{
	// Frames for the fade in on entry and the fade out before a level load (MacroMapController.cs:726-797).
	const int FadeFrames = 240;

	public MacroMapTests()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.BladeMaster;
	}

	static void Complete(HeroType hero, params int[] adventures)
	{
		foreach (int a in adventures)
			GameController.AdventureCompleted(hero, a);
	}

	// J5: on the world map the player taps the first quest's flag and the start button; after the
	// fade the first stage of adventure 0 is set up and its loader scene is loaded
	// (MacroMapSprite.Pressed -> MacroMapController.Select, MacroStartLevelButton -> Advance -> GotoLevel,
	// Update -> GameController.LoadFirstLevel).
	[Fact]
	public void StartingTheFirstQuestFromTheMapLoadsItsFirstStage()
	{
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(5);

		WorldMapScene.Press(scene.icons[0]);
		EngineHost.Run(5);
		Assert.True(scene.start.visible, "the start button is offered for an unplayed quest");
		WorldMapScene.Press(scene.start);
		EngineHost.Run(FadeFrames);

		Assert.Equal(0, GameController.GetProgressAdventure());
		Assert.Equal("LevelTundra0_Tutorial0", Loader.nextScene);
		Assert.Equal("Loader_iPhone_0_Tundra", Application.loadedLevelName);
		Assert.Equal(1, P31Prefs.GetInt("Saved_Hero_Type"));
	}

	// J5 rule: the icon graph 0-1-2-3-4 with branches 2-5 and 3-6; an icon is open when its parent
	// quest is completed, icon 0 always (MacroMapController.cs:216-229). An open icon has a flag; a
	// completed one the completed flag.
	[Theory]
	[InlineData(new int[0], "0")]
	[InlineData(new[] { 0 }, "0c 1")]
	[InlineData(new[] { 0, 1 }, "0c 1c 2")]
	[InlineData(new[] { 0, 1, 2 }, "0c 1c 2c 3 5")]
	[InlineData(new[] { 0, 1, 2, 3 }, "0c 1c 2c 3c 4 5 6")]
	public void IconsOpenWhenTheirParentQuestIsCompleted(int[] completed, string expected)
	{
		Complete(HeroType.BladeMaster, completed);
		Complete(HeroType.DarkRanger, 4, 5, 6);
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(2);

		string open = "";
		for (int i = 0; i < scene.icons.Length; i++)
		{
			MacroMapFlagWave flag = scene.icons[i].flagObject;
			if (flag != null)
				open += (open.Length > 0 ? " " : "") + i + (flag.name.StartsWith("FlagCompleted") ? "c" : "");
		}
		Assert.Equal(expected, open);
	}

	// J5 rule: the buttons Select offers (MacroMapController.cs:276-294): continue and start over for
	// the unfinished quest the save belongs to; start for any other unfinished quest; a finished
	// quest is replayable only once quest 3 is finished.
	[Theory]
	[InlineData(1, 1, false, "continue startover start-")]
	[InlineData(2, 1, false, "continue- startover- start")]
	[InlineData(-1, 1, false, "continue- startover- start")]
	[InlineData(-1, 0, false, "continue- startover- start-")]
	[InlineData(-1, 0, true, "continue- startover- start")]
	public void SelectOffersTheButtonsForTheQuestsState(int savedAdventure, int icon, bool questThreeDone, string expected)
	{
		Complete(HeroType.BladeMaster, 0);
		if (questThreeDone)
			Complete(HeroType.BladeMaster, 1, 2, 3);
		if (savedAdventure >= 0)
		{
			P31Prefs.SetInt("Progress_Saved_BladeMaster", 1);
			P31Prefs.SetInt("Progress_AdventureNumber_BladeMaster", savedAdventure);
		}
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(2);

		scene.map.Select(icon);

		Assert.Equal(expected, "continue" + (scene.resume.visible ? "" : "-") + " startover" + (scene.startOver.visible ? "" : "-")
			+ " start" + (scene.start.visible ? "" : "-"));
		Assert.Equal(icon, GameController.GetProgressAdventure());
	}

	// J5: Continue on the map resumes the hero's saved quest: after the fade the saved stage and its
	// director are set and the stage's loader is loaded (MacroContinueLevelButton -> Continue ->
	// ContinueToLevel, Update -> SaveHeroType, GameController.ContinueFromSave, GameController.cs:2573-2627).
	[Fact]
	public void ContinueOnTheMapResumesTheSavedStage()
	{
		Complete(HeroType.BladeMaster, 0, 1);
		P31Prefs.SetInt("Progress_Saved_BladeMaster", 1);
		P31Prefs.SetInt("Progress_GameMode", 1);
		P31Prefs.SetInt("Progress_AdventureNumber_BladeMaster", 2);
		P31Prefs.SetInt("Progress_MapNumber_BladeMaster", 1);
		P31Prefs.SetString("LevelGenerator_LevelName_BladeMaster", "LevelCrypt0");
		P31Prefs.SetString("LevelSettings_DirectorName_BladeMaster", "Director_Crypt_Mummies_Ghosts");
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(5);

		WorldMapScene.Press(scene.icons[2]);
		EngineHost.Run(5);
		Assert.True(scene.resume.visible, "continue is offered for the saved quest");
		WorldMapScene.Press(scene.resume);
		EngineHost.Run(FadeFrames);

		Assert.Equal("Loader_iPhone_2_Crypt", Application.loadedLevelName);
		Assert.Equal("LevelCrypt0", Loader.nextScene);
		Assert.Equal("Director_Crypt_Mummies_Ghosts", Director.nextDirector);
		Assert.Equal(1, GameController.GetMapNumber());
		Assert.True(GameController.generateSavedLevel);
		Assert.Equal(HeroType.BladeMaster, Map.heroType);
	}

	// J5: the map's main-menu button fades out and loads the platform's main menu
	// (MacroMainMenuButton -> OpenMainMenu, MacroMapController.cs:417-423, 783-786).
	[Fact]
	public void MainMenuButtonLoadsTheMainMenu()
	{
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(5);

		WorldMapScene.Press(scene.mainMenu);
		EngineHost.Run(FadeFrames);

		Assert.Equal("MainMenu_iPhone", Application.loadedLevelName);
	}

	// J5 rule: the first start of a quest above 0 shows the second-quest story scene once; later
	// starts go straight to the stage (MacroMapController.cs:768-777).
	[Theory]
	[InlineData(false, "StartSecondAdventure_iPhone")]
	[InlineData(true, "Loader_iPhone_1_Tundra")]
	public void SecondQuestStoryIsShownOnlyOnTheFirstStartOfALaterQuest(bool seenBefore, string expectedLevel)
	{
		Complete(HeroType.BladeMaster, 0);
		if (seenBefore)
			GameController.SetPlayerHelp_HasEnteredASecondQuest();
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(5);

		WorldMapScene.Press(scene.icons[1]);
		EngineHost.Run(5);
		WorldMapScene.Press(scene.start);
		EngineHost.Run(FadeFrames);

		Assert.Equal(expectedLevel, Application.loadedLevelName);
		Assert.True(GameController.GetPlayerHelp_HasEnteredASecondQuest());
	}

	// J5 rule: completions are counted per hero and quest from the stored -1 ("never"); 0 or less
	// reads as not completed; the map's debug key completes the first quest not yet completed
	// (GameController.cs:3396-3446).
	[Fact]
	public void QuestCompletionsAreCountedPerHeroAndQuest()
	{
		Assert.False(GameController.IsAdventureCompleted(HeroType.BladeMaster, 1));
		GameController.AdventureCompleted(HeroType.BladeMaster, 1);
		GameController.AdventureCompleted(HeroType.BladeMaster, 1);
		P31Prefs.SetInt("Progress_BladeMaster_CompletedLevel_2", 0);

		Assert.True(GameController.IsAdventureCompleted(HeroType.BladeMaster, 1));
		Assert.Equal(2, GameController.GetAdventureCompletedCount(HeroType.BladeMaster, 1));
		Assert.Equal(2, P31Prefs.GetInt("Progress_BladeMaster_CompletedLevel_1"));
		Assert.False(GameController.IsAdventureCompleted(HeroType.DarkRanger, 1));
		Assert.False(GameController.IsAdventureCompleted(HeroType.BladeMaster, 2));
		Assert.Equal(0, GameController.GetAdventureCompletedCount(HeroType.BladeMaster, 2));

		Map.heroType = HeroType.BladeMaster;
		Assert.Equal(0, GameController.CompleteNextAdventure());
		Assert.Equal(2, GameController.CompleteNextAdventure());
		GameController.LockAllAdventures();
		Assert.False(GameController.IsAdventureCompleted(HeroType.BladeMaster, 1));
	}
}
