using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The objects of the main-menu scene (MainMenu(_x), not in this repo) that the menu code looks up or
/// has wired in the inspector (CharacterCameraController.cs:42-56, OptionsController, AuraSelection),
/// built as the engine loads a scene: fields are set before each object wakes.
/// </summary>
internal class MenuScene
{
	public Sound sound;
	public GameObject gameWorld;
	public CharacterCameraController cameraController;
	public ButtonCharacter toCharacters;
	public ButtonBegin toExit;
	public ButtonSimple toMain;
	public ButtonSimple toAchievements;
	public ButtonOptions toOptions;
	public ButtonBuy toBuy;
	public ButtonContinue toContinue;
	public ButtonJump characterLabel;
	public ButtonSimple logo;
	public ButtonLogoDemo logoDemo;
	public OptionsController options;
	public GameObject optionsPanel;
	public GameObject credits;
	public ButtonToggle standardControls;
	public ButtonToggle advancedControls;
	public AuraSelection bladeMaster, darkRanger, battleMage;

	public static readonly Vector3 MainMenuPosition = new Vector3(0, 0, 0);
	public static readonly Vector3 CharacterPosition = new Vector3(0, 0, 10);
	public static readonly Vector3 ExitPosition = new Vector3(0, 4, 20);

	/// <summary>Builds the main menu; the platform settings must be bound first.</summary>
	public static MenuScene Build()
	{
		MenuScene s = new MenuScene();
		SingletonLoader.Clear();
		GameObject soundObject = new GameObject("Sound");
		s.sound = soundObject.AddComponent<Sound>();
		s.sound.mainMusic = new AudioClip();
		s.gameWorld = new GameObject("GameWorld");

		s.toCharacters = Button<ButtonCharacter>("ButtonCharacters");
		s.toExit = Button<ButtonBegin>("ButtonBegin");
		s.toMain = Button<ButtonSimple>("ButtonBack");
		s.toAchievements = Button<ButtonSimple>("ButtonAchievements");
		s.toOptions = Button<ButtonOptions>("ButtonOptions");
		s.toBuy = Button<ButtonBuy>("ButtonBuy");
		s.toContinue = Button<ButtonContinue>("ButtonContinue");
		s.characterLabel = Button<ButtonJump>("CharacterLabel");
		s.logo = Button<ButtonSimple>("Logo");
		s.logoDemo = Button<ButtonLogoDemo>("LogoDemo");

		// Options: the panel shown by ShowOptions, the credits, and the control-mode radio pair.
		s.optionsPanel = new GameObject("OptionsPanel");
		s.credits = new GameObject("Credits");
		s.standardControls = Button<ButtonToggle>("ToggleStandard");
		s.advancedControls = Button<ButtonToggle>("ToggleAdvanced");
		s.standardControls.buttonType = ButtonType.StandardControls;
		s.advancedControls.buttonType = ButtonType.AdvancedControls;
		s.standardControls.hilightLowerLeftPixel = s.advancedControls.hilightLowerLeftPixel = new Vector2(64, 0);
		s.standardControls.otherToggle = s.advancedControls;
		s.advancedControls.otherToggle = s.standardControls;
		s.standardControls.transform.parent = s.optionsPanel.transform;
		s.advancedControls.transform.parent = s.optionsPanel.transform;
		GameObject optionsObject = new GameObject("OptionsController");
		optionsObject.active = false;
		s.options = optionsObject.AddComponent<OptionsController>();
		s.options.toBeActivated = new GameObject[] { s.optionsPanel };
		s.options.toBeDeactivated = new GameObject[] { s.toCharacters.gameObject, s.toOptions.gameObject };
		s.options.credits = s.credits;
		s.options.toggleControlModeStandard = s.standardControls;
		s.options.toggleControlModeAdvanced = s.advancedControls;
		optionsObject.active = true;
		s.toOptions.controller = s.options;

		GameObject gate = new GameObject("Gate");
		GameObject light1 = new GameObject("Light1", typeof(Light));
		GameObject light2 = new GameObject("Light2", typeof(Light));
		GameObject swipe = new GameObject("DirtSwipe");
		swipe.active = false;
		TransitionDirtySwipe dirtSwipe = swipe.AddComponent<TransitionDirtySwipe>();
		dirtSwipe.dirtParticlePrefab = new GameObject("Dirt").transform;

		GameObject cameraObject = new GameObject("MenuCamera");
		cameraObject.active = false;
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();
		CharacterCameraController c = cameraObject.AddComponent<CharacterCameraController>();
		c.mainMenuPosition = MainMenuPosition;
		c.characterPosition = CharacterPosition;
		c.exitPosition = ExitPosition;
		c.gameWorld = s.gameWorld;
		c.toBeActivated = new GameObject[0];
		c.toBeDeactivated = new GameObject[0];
		c.buttonToCharacters = s.toCharacters;
		c.buttonToExit = s.toExit;
		c.buttonToMain = s.toMain;
		c.buttonToAchievements = s.toAchievements;
		c.buttonToOptions = s.toOptions;
		c.buttonToBuy = s.toBuy;
		c.buttonToContinue = s.toContinue;
		c.characterLabel = s.characterLabel;
		c.logo = s.logo;
		c.logoDemo = s.logoDemo;
		c.gate = gate.AddComponent<CharacterGate>();
		c.cLight1 = light1.AddComponent<CharacterLight>();
		c.cLight2 = light2.AddComponent<CharacterLight>();
		c.dirtSwipe = dirtSwipe;
		cameraObject.active = true;
		s.cameraController = c;

		s.toCharacters.cameraController = c;
		s.toExit.cameraController = c;
		s.toExit.characterLabel = s.characterLabel;
		s.toContinue.characterCamera = c;

		s.bladeMaster = Aura(HeroType.BladeMaster);
		s.darkRanger = Aura(HeroType.DarkRanger);
		s.battleMage = Aura(HeroType.BattleMage);
		Pair(s.bladeMaster, s.darkRanger, s.battleMage);
		Pair(s.darkRanger, s.bladeMaster, s.battleMage);
		Pair(s.battleMage, s.bladeMaster, s.darkRanger);
		return s;
	}

	/// <summary>A menu button: a Sprite and the button script on one object.</summary>
	public static T Button<T>(string name) where T : ButtonSimple
	{
		GameObject go = new GameObject(name, typeof(Sprite));
		return go.AddComponent<T>();
	}

	static AuraSelection Aura(HeroType type)
	{
		GameObject go = new GameObject("Aura" + type, typeof(MeshRenderer), typeof(ParticleEmitter), typeof(SphereCollider));
		go.active = false;
		// In front of the menu camera, apart. The stand-in knows no "Hero" layer, so the code's mask
		// (AuraSelection.cs:32-34) is 1 << -1, layer 31.
		go.transform.position = new Vector3((int)type * 2 - 4, 0, 14);
		go.layer = 31;
		go.renderer.sharedMaterial = new Material((Shader)null);
		GameObject cone = new GameObject("Cone" + type, typeof(MeshRenderer));
		cone.renderer.sharedMaterial = new Material((Shader)null);
		AuraSelection a = go.AddComponent<AuraSelection>();
		a.type = type;
		a.emitter = go.GetComponent<ParticleEmitter>();
		a.coneTransform = cone.transform;
		a.coneRenderer = cone.renderer;
		a.title = Button<ButtonSimple>("Title" + type);
		a.selectionSound = new AudioClip();
		go.active = true;
		return a;
	}

	static void Pair(AuraSelection a, AuraSelection other1, AuraSelection other2)
	{
		a.other1 = other1;
		a.other2 = other2;
	}

	public Vector3 CameraPosition { get { return cameraController.transform.position; } }

	public static void Tap()
	{
		EngineHost.SetMouseButton(true);
		EngineHost.Step();
		EngineHost.SetMouseButton(false);
		EngineHost.Step();
	}

	/// <summary>A tap where the main camera shows the hero's aura.</summary>
	public static void Tap(AuraSelection hero)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(hero.transform.position);
		Tap();
	}
}

public class MenuTests : GameTest
{
	static PlatformSettings Settings(bool demo)
	{
		PlatformSettings settings = ScriptableObject.CreateInstance<PlatformSettings>();
		settings.isDemo = demo;
		Platform.SetPlatformSettings(settings);
		return settings;
	}

	static void ClearSave()
	{
		Map.heroType = HeroType.None;
		PlayerPrefs.DeleteAll();
	}

	// ---- J2: sign in to the online game service (GameCenterController.cs:56-221) ----

	class GameCenterScene
	{
		public GameCenterController controller;
		public SpriteText text;
		public GameObject signInObjects;
		public GameObject menuObjects;
	}

	static GameCenterScene BuildGameCenterScene()
	{
		// The sign-in runs once per program run (static hasBeenToMainMenu, :33); a new run starts with it false.
		typeof(GameCenterController).GetField("hasBeenToMainMenu", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// The service stand-in keeps its subscribers in statics: start with none, as a new run does.
		GameCenterManager.playerAuthenticated = null;
		GameCenterManager.playerFailedToAuthenticate = null;
		GameCenterScene s = new GameCenterScene();
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		GameObject go = new GameObject("GameCenterController");
		go.active = false;
		GameCenterController c = go.AddComponent<GameCenterController>();
		c.crystal = new GameObject("Crystal").transform;
		c.pulseLight = new GameObject("PulseLight", typeof(Light)).light;
		c.text = Text(sheet, "StatusText");
		c.proceedText = Text(sheet, "ProceedText");
		c.proceedText.gameObject.active = false;
		c.gameCenterForgroundCamera = new GameObject("ForegroundCamera", typeof(Camera)).camera;
		c.gameCenterBackgroundCamera = new GameObject("BackgroundCamera", typeof(Camera)).camera;
		s.signInObjects = new GameObject("SignInScreen");
		s.menuObjects = new GameObject("MenuRoot");
		s.menuObjects.active = false;
		c.toBeActivated = new GameObject[] { s.menuObjects };
		c.toBeDeactivated = new GameObject[] { s.signInObjects };
		go.active = true;
		s.controller = c;
		s.text = c.text;
		return s;
	}

	internal static SpriteText Text(TextSheet sheet, string name)
	{
		GameObject go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
		go.active = false;
		SpriteText t = go.AddComponent<SpriteText>();
		t.textSheet = sheet;
		t.text = "";
		go.active = true;
		return t;
	}

	// J2: on an iOS full build the GameCenter scene marks the service unavailable at once, loads the
	// main menu additively at the third Update (:170), takes a sign-in that the service reports later
	// (:228-237), and a tap once the menu has reported in switches to the menu (:182-204).
	[Fact]
	public void GameCenterScene_SignsInLoadsMenuAdditivelyAndTapActivatesIt()
	{
		Settings(false);
		Platform._currentPlatform = PlatformType.iPhone;
		ClearSave();
		string additiveLoad = null;
		MenuScene menu = null;
		EngineHost.levelLoaded = name => { additiveLoad = name; menu = MenuScene.Build(); };
		GameCenterScene gc = BuildGameCenterScene();

		Assert.False(GameCenterController.connectedToGC);
		Assert.Equal(Language.Get("GAME CENTER UNAVAILABLE"), gc.text.Text);

		GameCenterManager.playerAuthenticated();
		Assert.True(GameCenterController.connectedToGC);
		Assert.Equal(Language.Get("CONNECTED TO GAME CENTER"), gc.text.Text);

		EngineHost.Run(3);
		Assert.Equal("MainMenu_iPhone", additiveLoad);
		Assert.Equal("", Application.loadedLevelName);
		Assert.False(menu.cameraController.enabled, "the menu waits, switched off, for the tap");
		Assert.False(menu.gameWorld.active);

		MenuScene.Tap();
		Assert.True(menu.cameraController.enabled);
		Assert.True(menu.cameraController.camera.enabled);
		Assert.True(menu.gameWorld.active);
		Assert.True(gc.menuObjects.active);
		Assert.False(gc.signInObjects.active);
	}

	// J2 rule (:242-262): a cancelled sign-in tells the player and lets them on; any other failure
	// shows the error and asks the service to sign in again, without letting them on as signed in.
	[Theory]
	[InlineData("The requested operation has been cancelled.", "NOT CONNECTED TO GAME CENTER")]
	[InlineData("The network is down.", null)]
	public void GameCenterScene_SignInFailure(string error, string expectedKey)
	{
		Settings(false);
		Platform._currentPlatform = PlatformType.iPhone;
		GameCenterScene gc = BuildGameCenterScene();

		using (LogCapture log = new LogCapture())
		{
			GameCenterManager.playerFailedToAuthenticate(error);
			Assert.Equal(expectedKey == null, log.Text.Contains("GameCenter authenticateLocalPlayer"));
		}

		Assert.False(GameCenterController.connectedToGC);
		Assert.Equal(expectedKey == null ? error : Language.Get(expectedKey), gc.text.Text);
	}

	// J2 rule (:89-92, 273-277): a controller that is switched off no longer takes sign-in results.
	[Fact]
	public void GameCenterScene_SwitchedOffControllerIgnoresSignIn()
	{
		Settings(false);
		Platform._currentPlatform = PlatformType.iPhone;
		GameCenterScene gc = BuildGameCenterScene();

		gc.controller.gameObject.active = false;
		if (GameCenterManager.playerAuthenticated != null)
			GameCenterManager.playerAuthenticated();

		Assert.False(GameCenterController.connectedToGC);
	}

	// J2 rule (:298-316 -> GameController/LevelGenerator/Hero/PlayerData.CorrectOldSaves): a save
	// from an older version (keys without a hero) is copied to the saved hero's keys, marked as that
	// hero's save, and the hero choice is cleared afterwards.
	[Fact]
	public void GameCenterScene_MovesAnOldSaveToTheSavedHero()
	{
		Settings(false);
		Platform._currentPlatform = PlatformType.iPhone;
		ClearSave();
		P31Prefs.SetInt("Progress_Saved", 1);
		P31Prefs.SetInt("Saved_Hero_Type", 2);
		P31Prefs.SetInt("Progress_AdventureNumber", 3);
		P31Prefs.SetInt("Progress_MapNumber", 2);
		P31Prefs.SetInt("Progress_Gold", 450);
		P31Prefs.SetString("LevelGenerator_LevelName", "LevelDungeon1");
		P31Prefs.SetInt("Progress_Hero_Level", 7);
		P31Prefs.SetInt("Saved_Inventory_4", 12);
		P31Prefs.SetInt("totalKillsInGame", 81);

		BuildGameCenterScene();

		Assert.Equal(HeroType.None, Map.heroType);
		Assert.True(GameController.HasSavedProgress(HeroType.DarkRanger));
		Assert.Equal(3, P31Prefs.GetInt("Progress_AdventureNumber_DarkRanger"));
		Assert.Equal(2, P31Prefs.GetInt("Progress_MapNumber_DarkRanger"));
		Assert.Equal(450, P31Prefs.GetInt("Progress_Gold_DarkRanger"));
		Assert.Equal("LevelDungeon1", P31Prefs.GetString("LevelGenerator_LevelName_DarkRanger"));
		Assert.Equal(7, P31Prefs.GetInt("Progress_Hero_Level_DarkRanger"));
		Assert.Equal(12, P31Prefs.GetInt("Saved_Inventory_DarkRanger_4"));
		Assert.Equal(81, P31Prefs.GetInt("totalKillsInGame_DarkRanger"));
		Assert.Equal(-1, P31Prefs.GetInt("Progress_AdventureNumber"));
	}

	// ---- J3: main menu (ButtonSimple.Activate overrides, CharacterCameraController.cs:64-303) ----

	static bool Near(Vector3 a, Vector3 b, float tolerance) { return (a - b).magnitude < tolerance; }

	static void PressBack()
	{
		EngineHost.SetKey(Platform.BackButton, true);
		EngineHost.Step();
		EngineHost.SetKey(Platform.BackButton, false);
	}

	// J3: the Characters button moves the camera to the hero selection and swaps the buttons; the
	// Back key there returns to the main menu (CharacterCameraController.cs:64-94, 128-161, 284-286).
	[Fact]
	public void MainMenu_CharactersButtonGoesToHeroesAndBackKeyReturns()
	{
		Settings(false);
		ClearSave();
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);

		menu.toCharacters.Activate();
		EngineHost.Run(300);
		Assert.True(Near(menu.CameraPosition, MenuScene.CharacterPosition, 0.5f), "camera at " + menu.CameraPosition);
		Assert.True(menu.toMain.visible && menu.toExit.visible);
		Assert.False(menu.toCharacters.visible || menu.toOptions.visible);

		PressBack();
		EngineHost.Run(300);
		Assert.True(Near(menu.CameraPosition, MenuScene.MainMenuPosition, 0.5f), "camera at " + menu.CameraPosition);
		Assert.True(menu.toCharacters.visible && menu.toOptions.visible);
		Assert.False(menu.toMain.visible || menu.toExit.visible);
	}

	// J3 rule (:262-283): on the main menu the Back key closes the open panel (options 1, credits 2,
	// which returns to the options), and quits when none is open (0). Closing the options saves the
	// settings (OptionsController.ShowOptions, OptionsController.cs:71-90).
	[Theory]
	[InlineData(0, 0, true)]
	[InlineData(1, 0, false)]
	[InlineData(2, 1, false)]
	public void MainMenu_BackKeyClosesTheOpenPanelOrQuits(int open, int screenAfter, bool quits)
	{
		Settings(false);
		ClearSave();
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);
		if (open >= 1)
			menu.toOptions.Activate();
		if (open == 2)
			menu.options.ShowCredits(true);
		OptionsController.musicVolume = 0.25f;

		PressBack();

		Assert.Equal(screenAfter, menu.options.GetCurrentScreen());
		Assert.Equal(quits, EngineHost.quitRequested);
		Assert.Equal(open == 2, menu.optionsPanel.active);
		if (open == 1)
			Assert.Equal(0.25f, P31Prefs.GetFloat("musicVolume"));
	}

	// J3 rule (Credits.cs:19-41): a credits screen with no publisher names (a build without a
	// publisher) still fills in the thanks and the version when the options show it.
	[Fact]
	public void Credits_WithoutPublisherNamesStillShowTheThanksAndVersion()
	{
		Settings(false);
		MenuScene menu = MenuScene.Build();
		EngineHost.Step();
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		Credits credits = menu.credits.AddComponent<Credits>();
		credits.developmentNames = Text(sheet, "Names");
		credits.developmentDescriptions = Text(sheet, "Descriptions");
		credits.specialThanksNames = Text(sheet, "Thanks");
		credits.playerThanks = Text(sheet, "PlayerThanks");
		credits.version = Text(sheet, "Version");
		credits.version.text = "Version";

		menu.options.ShowCredits(true);
		EngineHost.Step();

		Assert.EndsWith("All of our families and loved ones", credits.specialThanksNames.Text);
		Assert.Equal("Version V1.10", credits.version.Text);
	}

	// J3 rule (:289-303): on its second frame the menu fades the main music in and, on a first run,
	// sets up the achievement list.
	[Fact]
	public void MainMenu_SecondFrameStartsMusicAndSetsUpAchievements()
	{
		Settings(false);
		ClearSave();
		Scoring.initializedOnce = false;
		Sound.volumeMusic = 1f;
		MenuScene menu = MenuScene.Build();
		AudioSource music = (AudioSource)menu.sound.GetComponents(typeof(AudioSource))[0];

		EngineHost.Run(2);

		Assert.True(music.isPlaying);
		Assert.Same(menu.sound.mainMusic, music.clip);
		Assert.True(Scoring.initializedOnce);
		Assert.NotNull(Scoring.achievements[0]);
		EngineHost.Run(60);
		Assert.InRange(music.volume, 0.3f, 0.5f);
	}

	// J3 rule (ButtonSimple.cs:85-114): a menu button placed by screen margins, with its unset
	// sides NaN as the layout's margins are (Control.cs:51-86), sits at the margin that is set: here
	// 40 pixels from the right edge, at its own height.
	[Fact]
	public void MainMenu_ButtonPinnedToTheRightEdgeSitsAtItsMargin()
	{
		Settings(false);
		Camera ui = new GameObject("UICamera").AddComponent<Camera>();
		ui.isOrthoGraphic = true;
		ui.transform.position = new Vector3(0, 0, -10);
		GameObject go = new GameObject("ButtonOptions", typeof(Sprite));
		go.active = false;
		ButtonSimple button = go.AddComponent<ButtonSimple>();
		button.forceScreenPosition = true;
		button.screenMargin = new Margin(float.NaN, float.NaN, 40, float.NaN);
		button.uiCamera = ui;
		go.active = true;

		Vector3 onScreen = ui.WorldToScreenPoint(button.transform.position);
		Assert.Equal(Screen.width - 40, onScreen.x, 3);
		Assert.Equal(Screen.height / 2, onScreen.y, 3);
	}

	// J3 rule (ButtonContinue.cs:10-17, GameController.CheckSavedProgress): a full build offers
	// Continue only when there is a saved game.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MainMenu_ContinueShownOnlyWithASave(bool saved)
	{
		Settings(false);
		ClearSave();
		if (saved)
			P31Prefs.SetInt("Saved_Hero_Type", 3);

		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);

		Assert.Equal(saved, menu.toContinue.gameObject.active);
		Assert.False(menu.toBuy.gameObject.active);
	}

	// J3 rule (ButtonLorriTec.cs:6-15, CharacterCameraController.cs:76-78): the publisher's
	// "other games" button is kept only in that publisher's builds, where it opens the publisher's
	// page; without it the menu still moves to the heroes.
	[Theory]
	[InlineData(Platform.Publisher.LorriTec, true)]
	[InlineData(Platform.Publisher.None, false)]
	public void MainMenu_PublisherButtonOnlyInThePublishersBuilds(Platform.Publisher publisher, bool kept)
	{
		Settings(false).publisher = publisher;
		ClearSave();
		MenuScene menu = MenuScene.Build();
		ButtonLorriTec button = MenuScene.Button<ButtonLorriTec>("ButtonOtherGames");
		menu.cameraController.buttonToLorriTec = button;
		EngineHost.Step();

		Assert.Equal(kept, button != null);
		using (LogCapture log = new LogCapture())
		{
			if (kept)
				button.Activate();
			Assert.Equal(kept, log.Text.Contains("Application.OpenURL http://publisher.example/"));
		}
		menu.toCharacters.Activate();
		Assert.False(menu.toCharacters.visible);
	}

	// ---- J4: character select (ButtonCharacter -> AuraSelection -> ButtonBegin -> GotoExit) ----

	// J4: tap a hero, then another: the last one tapped is chosen and the other auras go off
	// (AuraSelection.Update ray cast :93-131 -> Appear :47-86); Begin then, at the end of the exit
	// move, has a full build load the macro map (CharacterCameraController.cs:305-321).
	[Fact]
	public void CharacterSelect_TapAHeroAndBeginLoadsTheMacroMap()
	{
		Settings(false);
		ClearSave();
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);

		menu.toCharacters.Activate();
		Assert.Equal(HeroType.None, Map.heroType);
		EngineHost.Run(60);
		MenuScene.Tap(menu.bladeMaster);
		Assert.Equal(HeroType.BladeMaster, Map.heroType);
		MenuScene.Tap(menu.darkRanger);
		Assert.Equal(HeroType.DarkRanger, Map.heroType);
		Assert.Same(menu.darkRanger, CharacterCameraController.selectedHero);
		Assert.True(menu.darkRanger.emitter.emit);
		Assert.False(menu.bladeMaster.emitter.emit || menu.battleMage.emitter.emit);
		menu.toExit.Activate();
		EngineHost.Run(200);
		Assert.Equal("", Application.loadedLevelName);
		EngineHost.Run(30);

		Assert.Equal("MacroMap_iPhone", Application.loadedLevelName);
		Assert.Equal(HeroType.DarkRanger, Map.heroType);
	}

	// J4 rule (ButtonBegin.cs:9-20): Begin with no hero chosen only bounces the character label.
	[Fact]
	public void CharacterSelect_BeginWithoutAHeroStays()
	{
		Settings(false);
		ClearSave();
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);
		menu.toCharacters.Activate();
		EngineHost.Run(60);

		menu.toExit.Activate();
		EngineHost.Run(300);

		Assert.True(menu.characterLabel.visible);
		Assert.Equal("", Application.loadedLevelName);
		Assert.True(Near(menu.CameraPosition, MenuScene.CharacterPosition, 0.5f), "camera at " + menu.CameraPosition);
	}

	// J4 rule (ButtonCharacter.cs:18-27): gamepad platforms start with the BladeMaster chosen, touch
	// platforms with no hero.
	[Theory]
	[InlineData(PlatformType.AndroidPhone, HeroType.None)]
	[InlineData(PlatformType.XperiaPlay, HeroType.BladeMaster)]
	[InlineData(PlatformType.OUYA, HeroType.BladeMaster)]
	public void CharacterSelect_GamepadPlatformsStartWithBladeMaster(PlatformType platform, HeroType expected)
	{
		Settings(false);
		Platform._currentPlatform = platform;
		Map.heroType = HeroType.DarkRanger;
		MenuScene menu = MenuScene.Build();

		menu.toCharacters.Activate();

		Assert.Equal(expected, Map.heroType);
	}

	// J4 rule (:310): a tap once the exit move is under way skips the rest of it.
	[Fact]
	public void CharacterSelect_TapSkipsTheExitMove()
	{
		Settings(false);
		ClearSave();
		MenuScene menu = MenuScene.Build();
		menu.toCharacters.Activate();
		MenuScene.Tap(menu.bladeMaster);
		menu.toExit.Activate();
		EngineHost.Run(20);

		MenuScene.Tap();
		EngineHost.Step();

		Assert.Equal("MacroMap_iPhone", Application.loadedLevelName);
	}

	// J4 resume (ButtonContinue.Activate -> GotoResume, :96-126, 383-394): Continue drops the camera to
	// the resume spot and then continues the saved hero's game from its saved level.
	[Fact]
	public void MainMenu_ContinueResumesTheSavedLevel()
	{
		Settings(false);
		ClearSave();
		P31Prefs.SetInt("Saved_Hero_Type", 2);
		P31Prefs.SetInt("Progress_Saved_DarkRanger", 1);
		P31Prefs.SetInt("Progress_AdventureNumber_DarkRanger", 1);
		P31Prefs.SetInt("Progress_MapNumber_DarkRanger", 2);
		P31Prefs.SetString("LevelGenerator_LevelName_DarkRanger", "LevelCrypt1_MiniBoss");
		P31Prefs.SetString("LevelSettings_DirectorName_DarkRanger", "Director_Crypt_Mummies");
		MenuScene menu = MenuScene.Build();
		EngineHost.Run(2);

		menu.toContinue.Activate();
		EngineHost.Run(150);
		Assert.Equal("", Application.loadedLevelName);
		EngineHost.Run(60);

		Assert.Equal(HeroType.DarkRanger, Map.heroType);
		Assert.Equal("LevelCrypt1_MiniBoss", Loader.nextScene);
		Assert.Equal("Director_Crypt_Mummies", Director.nextDirector);
		Assert.Equal("Loader_iPhone_1_Crypt", Application.loadedLevelName);
	}
}
