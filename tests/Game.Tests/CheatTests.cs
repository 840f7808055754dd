using System;
using System.IO;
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

	// J24 rule (XperiaPlay.CheatCombination, XperiaPlay.cs:316-318): the handheld's cheat
	// combinations are off, so holding the pad's buttons does nothing on the macro map.
	[Fact]
	public void TheHandheldCheatCombinationsAreOff()
	{
		WorldMapScene scene = WorldMapScene.Load(true);
		EngineHost.Run(30);

		foreach (KeyCode key in new[] { XperiaPlay.Select, XperiaPlay.Start, XperiaPlay.LeftShoulder, XperiaPlay.RightShoulder })
			EngineHost.SetKey(key, true);
		EngineHost.SetKey(XperiaPlay.DPadLeft, true);
		EngineHost.Run(5);

		Assert.False(XperiaPlay.CheatCombination(XperiaPlay.DPadLeft));
		Assert.False(GameController.IsAdventureCompleted(HeroType.BladeMaster, 0));
	}

	// J24: the hero's test keys (Hero.CheckKeyboard, Hero.cs:2499-2795) are read only in the
	// editor and the Windows player (BladeMaster.cs:1321, DarkRanger.cs:1570, BattleMage.cs:1287).
	// On this Linux player K (kill), L (level up), H (heal) and E (energy) do nothing, while the
	// hero's Update runs through to its end.
	[Theory]
	[InlineData(typeof(BladeMaster))]
	[InlineData(typeof(DarkRanger))]
	[InlineData(typeof(BattleMage))]
	public void OnThisLinuxPlayerTheHerosTestKeysDoNothing(Type heroClass)
	{
		Assert.Equal(RuntimePlatform.LinuxPlayer, Application.platform);
		Hero hero = PlayableHero(heroClass);
		hero.health = 10;
		int level = hero.GetLevel();

		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			foreach (KeyCode key in new[] { KeyCode.K, KeyCode.L, KeyCode.H, KeyCode.E, KeyCode.U, KeyCode.N })
				Press(key);
		}
		finally
		{
			Console.SetOut(stdout);
		}

		Assert.NotEqual(ActionType.Dying, hero.actionType);
		Assert.Equal(level, hero.GetLevel());
		Assert.Equal(10, hero.health);
		Assert.True(hero.enabled);
		Assert.DoesNotContain(heroClass.Name + ".Update()", log.ToString());
	}

	/// <summary>A hero in a level, switched on as the level's last loading step does (Hero.Activate).</summary>
	static Hero PlayableHero(Type heroClass)
	{
		SceneBits.Level(HeroType.BladeMaster);
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType(typeof(Hero)));
		EngineHost.Step();
		GameObject go = new GameObject("Hero" + heroClass.Name);
		go.active = false;
		Hero hero = (Hero)go.AddComponent(heroClass);
		hero.unitRenderer = go.AddComponent<MeshRenderer>();
		go.AddComponent<Animation>();
		go.active = true;
		hero.enabled = true;
		EngineHost.Run(3);
		return hero;
	}
}
