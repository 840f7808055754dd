using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// J1: the first scene's PlatformStarter binds the settings, synchronises the prefs and loads the
	// main menu that the game chooses for the detected platform.
	[Fact]
	public void FirstSceneLoadsTheMainMenuForTheDetectedPlatform()
	{
		PlatformStarter starter = FirstScene.Load();
		P31Prefs.SetInt("Boot_Test", 7);

		EngineHost.Run(FirstScene.DefaultFrames);

		Assert.Equal(PlatformType.AndroidPhone, Platform.currentPlatform);
		Assert.Equal("MainMenu_iPhone", Platform.MainMenuScene);
		Assert.Equal(Platform.MainMenuScene, Application.loadedLevelName);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.True(starter == null, "the boot scene is unloaded with the level load");
		ReloadPrefs(prefsFolder);
		Assert.Equal(7, P31Prefs.GetInt("Boot_Test"));
	}
}
