using UnityEngine;
using Xunit;

public class CheatTests : GameTest
{
	public CheatTests()
	{
		SceneBits.Settings();
		Map.heroType = HeroType.BladeMaster;
	}

	static void Press(KeyCode key)
	{
		EngineHost.SetKey(key, true);
		EngineHost.Step();
		EngineHost.SetKey(key, false);
		EngineHost.Step();
	}

	// J24: the macro map's M key is not gated by platform (MacroMapController.cs:822-832): on
	// this Linux player it completes the next adventure and opens the icon after it.
	[Fact]
	public void OnTheMacroMapTheMKeyCompletesTheNextAdventure()
	{
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(30);
		Assert.Null(scene.icons[1].flagObject);

		Press(KeyCode.M);

		Assert.True(GameController.IsAdventureCompleted(HeroType.BladeMaster, 0));
		Assert.False(GameController.IsAdventureCompleted(HeroType.BladeMaster, 1));
		Assert.NotNull(scene.icons[1].flagObject);
		Press(KeyCode.M);
		Assert.True(GameController.IsAdventureCompleted(HeroType.BladeMaster, 1));
	}

	// J24 rule (MacroMapController.cs:833-837): the N key locks every adventure again.
	[Fact]
	public void OnTheMacroMapTheNKeyLocksAllAdventures()
	{
		GameController.AdventureCompleted(HeroType.BladeMaster, 0);
		GameController.AdventureCompleted(HeroType.BladeMaster, 1);
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(30);

		Press(KeyCode.N);

		for (int i = 0; i < 10; i++)
			Assert.Equal(-1, P31Prefs.GetInt("Progress_BladeMaster_CompletedLevel_" + i));
	}

	// J24: the hero's test keys (Hero.CheckKeyboard, Hero.cs:2499-2795) are read in the editor and
	// the Windows player (BladeMaster.cs:1321): H heals a third of the full health, L gives the
	// experience of a level, K kills the hero (Hero.Death counts the death and fades to the defeat).
	[Fact]
	public void OnTheWindowsPlayerTheHerosTestKeysHealLevelAndKill()
	{
		EngineHost.SetPlatform(RuntimePlatform.WindowsPlayer);
		Hero hero = new LevelScene().Load().hero;
		hero.health = 10;
		int level = hero.GetLevel();

		Press(KeyCode.H);
		Assert.Equal(10 + hero.maxHealth / 3, hero.health);
		Press(KeyCode.L);
		Assert.Equal(level + 1, hero.GetLevel());
		Press(KeyCode.K);
		Assert.Equal(1f, Scoring.perMapDeaths);
	}
}
