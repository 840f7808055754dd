using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	// The menu camera that a slider maps the mouse through: orthographic, size 1, so 320 screen
	// pixels (of 640) are one world unit.
	static Camera UICamera()
	{
		Camera cam = new GameObject("UICamera", typeof(Camera)).camera;
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 1f;
		return cam;
	}

	/// <summary>A volume slider of the options panel: the track from minX 0 to maxX 1 and its knob.</summary>
	static Slider VolumeSlider(SliderType type, Transform panel)
	{
		Camera cam = UICamera();
		GameObject go = new GameObject(type.ToString());
		go.active = false;
		go.transform.parent = panel;
		Slider slider = go.AddComponent<Slider>();
		slider.sliderType = type;
		slider.minX = 0f;
		slider.maxX = 1f;
		slider.cam = cam;
		slider.dragButton = MenuScene.Button<ButtonDrag>("Knob");
		slider.dragButton.transform.parent = go.transform;
		slider.dragButton.transform.position = new Vector3(0, 0, 5);
		go.active = true;
		return slider;
	}

	// Presses the knob where the mouse is, moves the mouse by dx pixels over one frame, releases.
	static void Drag(ButtonDrag knob, float dx)
	{
		Input.mousePosition = new Vector3(480, 320, 0);
		knob.FingerBegin();
		Input.mousePosition = new Vector3(480 + dx, 320, 0);
		EngineHost.Step();
		knob.FingerEnd();
	}

	static AudioSource Source(Sound sound, int i) { return (AudioSource)sound.GetComponents(typeof(AudioSource))[i]; }

	static void Settings()
	{
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
	}

	// J21: Options opens the panel; dragging the music slider sets the volume and the playing music
	// follows at once (Slider.cs:44-61, Sound.SetMusicVolume); closing the options saves it
	// (OptionsController.ShowOptions, OptionsController.cs:71-90) where PlayerData.LoadSettings reads it.
	[Fact]
	public void Options_MusicSliderAppliesTheVolumeAndClosingSavesIt()
	{
		Settings();
		PlayerData.LoadSettings();
		MenuScene menu = MenuScene.Build();
		Slider slider = VolumeSlider(SliderType.MusicSlider, menu.optionsPanel.transform);
		EngineHost.Run(200);
		AudioSource music = Source(menu.sound, 0);
		Assert.Equal(1f, music.volume, 3);

		menu.toOptions.Activate();
		Assert.True(menu.optionsPanel.active);
		Assert.False(menu.toCharacters.gameObject.active);
		EngineHost.Step();
		Assert.Equal(1f, slider.dragButton.transform.localPosition.x, 3);
		Drag(slider.dragButton, -192);

		Assert.Equal(0.4f, OptionsController.musicVolume, 3);
		Assert.Equal(0.4f, Sound.volumeMusic, 3);
		Assert.Equal(0.4f, music.volume, 3);

		menu.options.ShowOptions(false);
		Assert.False(menu.optionsPanel.active);
		Assert.Equal(0.4f, P31Prefs.GetFloat("musicVolume"), 3);
		OptionsController.musicVolume = Sound.volumeMusic = 1f;
		PlayerData.LoadSettings();
		Assert.Equal(0.4f, OptionsController.musicVolume, 3);
		Assert.Equal(0.4f, Sound.volumeMusic, 3);
	}

	// Rule (Slider.cs:18-61, ButtonDrag.ModifyValue): the knob stops at the ends of the track, and the
	// volume it sets stays within 0..1 however far the finger goes.
	[Theory]
	[InlineData(640f, 1f)]
	[InlineData(-640f, 0f)]
	public void Options_SliderDraggedPastTheEndSetsAVolumeWithin0To1(float dx, float expected)
	{
		Settings();
		OptionsController.effectsVolume = Sound.volumeEffects = 0.5f;
		new GameObject("Sound").AddComponent<Sound>();
		SingletonLoader.Clear();
		Slider slider = VolumeSlider(SliderType.EffectsSlider, null);
		EngineHost.Step();

		Drag(slider.dragButton, dx);

		Assert.Equal(expected, slider.dragButton.transform.localPosition.x, 3);
		Assert.Equal(expected, OptionsController.effectsVolume, 3);
		Assert.Equal(expected, Sound.volumeEffects, 3);
	}

	// Rule "Sound's volume save and apply" (Sound.SetMusicVolume, Update, StartMusic: Sound.cs:243-248,
	// 72-83, 227-238): the music volume applies at once at the music's current fade level, to the
	// rest of the fade, and to music started later.
	[Fact]
	public void Sound_MusicVolumeAppliesToThePlayingFadeAndLaterMusic()
	{
		Settings();
		Sound.volumeMusic = 1f;
		Sound sound = new GameObject("Sound").AddComponent<Sound>();
		sound.mainMusic = new AudioClip();
		sound.deathMusic = new AudioClip();
		AudioSource music = Source(sound, 0);
		sound.FadeInMusic(1f);
		EngineHost.Run(30);
		float level = music.volume;
		Assert.InRange(level, 0.3f, 0.7f);

		sound.SetMusicVolume(0.5f);
		Assert.Equal(level * 0.5f, music.volume, 3);
		Assert.Equal(0.5f, OptionsController.musicVolume);
		EngineHost.Run(60);
		Assert.Equal(0.5f, music.volume, 3);

		sound.PlayDeathMusic();
		Assert.Same(sound.deathMusic, music.clip);
		Assert.Equal(0.5f, music.volume, 3);
	}

	// Rule "Sound's volume save and apply" (Sound.SetEffectsVolume, Sound.cs:254-261): the effects volume applies to the
	// effects and to the speech and charge sounds already playing, each at its own level.
	[Fact]
	public void Sound_EffectsVolumeAppliesToPlayingSpeechAndCharge()
	{
		Settings();
		Sound.volumeEffects = 1f;
		Sound sound = new GameObject("Sound").AddComponent<Sound>();
		sound.PlaySoundSpeech(new AudioClip[] { new AudioClip() }, 0.8f, 1.2f, 5f);
		sound.StartCharge(new AudioClip(), 0.6f);

		sound.SetEffectsVolume(0.5f);

		Assert.Equal(0.5f, OptionsController.effectsVolume);
		Assert.Equal(0.5f, Source(sound, 1).volume, 3);
		Assert.Equal(0.4f, Source(sound, 2).volume, 3);
		Assert.Equal(0.3f, Source(sound, 3).volume, 3);
		Assert.True(Source(sound, 2).isPlaying && Source(sound, 3).isPlaying);
	}

	// J21 rule (ButtonToggle.cs:16-23, OptionsController.cs:52-57, 36-44, PrpgHud.LoadSettings):
	// the control-mode pair writes Options_Advanced_Controls, which picks the HUD and which toggle the
	// options show selected next time.
	[Theory]
	[InlineData(ButtonType.AdvancedControls, 1, true)]
	[InlineData(ButtonType.StandardControls, 0, false)]
	public void Options_ControlModeToggleIsSavedAndShownNextTime(ButtonType pressed, int flag, bool advanced)
	{
		Settings();
		MenuScene menu = MenuScene.Build();
		EngineHost.Step();
		ButtonToggle toggle = pressed == ButtonType.AdvancedControls ? menu.advancedControls : menu.standardControls;

		toggle.Activate();

		Assert.Equal(flag, P31Prefs.GetInt("Options_Advanced_Controls"));
		PrpgHud.LoadSettings();
		Assert.Equal(advanced, PrpgHud.advancedControls);

		MenuScene next = MenuScene.Build();
		EngineHost.Step();
		ButtonToggle shown = advanced ? next.advancedControls : next.standardControls;
		Assert.Equal(new Vector2(64, 0), shown.GetComponent<Sprite>().lowerLeftPixel);
		Assert.Equal(flag, P31Prefs.GetInt("Options_Advanced_Controls"));
	}

	// J21 rule (ButtonDamageText.cs:27-37, OptionsController.cs:59-69): damage texts are on until
	// switched off; each release flips and saves the setting, the highlight marking "off".
	[Fact]
	public void Options_DamageTextButtonFlipsAndSavesTheSetting()
	{
		Settings();
		new GameObject("Sound").AddComponent<Sound>();
		SingletonLoader.Clear();
		ButtonDamageText button = MenuScene.Button<ButtonDamageText>("DamageTexts");
		button.hilightLowerLeftPixel = new Vector2(64, 0);
		Sprite sprite = button.GetComponent<Sprite>();
		Assert.True(OptionsController.GetDamageTextsOn());

		button.FingerEnd();
		Assert.False(OptionsController.GetDamageTextsOn());
		Assert.Equal(0, P31Prefs.GetInt("Options_Show_Damage_Texts"));
		Assert.Equal(new Vector2(64, 0), sprite.lowerLeftPixel);

		button.FingerEnd();
		Assert.True(OptionsController.GetDamageTextsOn());
		Assert.Equal(Vector2.zero, sprite.lowerLeftPixel);
	}

	// J21 rule (ButtonTutorial.cs:26-33, PlayerData.SaveSettings): the tutorial switch flips on
	// release and is saved when the options close.
	[Fact]
	public void Options_TutorialSwitchIsSavedOnClose()
	{
		Settings();
		OptionsController.tutorialOn = true;
		MenuScene menu = MenuScene.Build();
		ButtonTutorial button = MenuScene.Button<ButtonTutorial>("Tutorial");
		menu.toOptions.Activate();

		button.FingerEnd();
		Assert.False(OptionsController.tutorialOn);
		menu.options.ShowOptions(false);

		Assert.Equal(0, P31Prefs.GetInt("tutorialOn"));
	}

	// Rule "Sound's volume save and apply" (PlayerData.LoadSettings, Sound.cs:12-14, 227-238): the
	// settings the options saved are read back when the program starts, on the Android platforms
	// too (not only in the iOS GameCenter scene, GameCenterController.cs:81), so the menu's Sound
	// plays at the saved volumes.
	[Fact]
	public void Options_SavedSettingsApplyWhenTheProgramStarts()
	{
		P31Prefs.SetFloat("musicVolume", 0.3f);
		P31Prefs.SetFloat("effectsVolume", 0.6f);
		P31Prefs.SetInt("tutorialOn", 0);
		OptionsController.musicVolume = OptionsController.effectsVolume = Sound.volumeMusic = Sound.volumeEffects = 1f;
		OptionsController.tutorialOn = true;
		MenuScene menu = null;
		EngineHost.levelLoaded = name => { menu = MenuScene.Build(); };
		FirstScene.Load();

		EngineHost.Run(FirstScene.DefaultFrames);

		Assert.Equal("MainMenu_iPhone", Application.loadedLevelName);
		Assert.Equal(0.3f, OptionsController.musicVolume, 3);
		Assert.Equal(0.3f, Sound.volumeMusic, 3);
		Assert.Equal(0.6f, OptionsController.effectsVolume, 3);
		Assert.False(OptionsController.tutorialOn);
		Assert.Equal(0.6f, Source(menu.sound, 1).volume, 3);
	}
}
