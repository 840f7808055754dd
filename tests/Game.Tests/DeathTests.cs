using UnityEngine;
using Xunit;

public class DeathTests : GameTest
{
	const float SpikesX = 243.5f, SpikesZ = 63.5f;

	/// <summary>
	/// A level whose start holds spikes, with the Interface scene's root and HUD arriving after the
	/// level start (its HUD controls are not in this repo and stay asleep): the scene controller
	/// takes it through PrpgInterface.Awake, RegisterUIObject (SceneController.cs:474).
	/// </summary>
	internal static LevelScene LevelWithSpikes()
	{
		LevelScene level = new LevelScene { startPieceContent = piece => LevelScene.Spikes(piece, SpikesX, SpikesZ) }.Load();
		GameObject root = LevelBuild.Object("Interface_iPhone");
		LevelBuild.Add<PrpgInterface>(root, ui =>
		{
			ui.hud = LevelBuild.Add<PrpgHud>(LevelBuild.Object("Hud", root.transform), hud =>
			{
				hud.leftJoystick = LevelBuild.Add<Joystick>(LevelBuild.Object("LeftJoystick"));
				hud.rightJoystick = LevelBuild.Add<Joystick>(LevelBuild.Object("RightJoystick"));
				hud.attackButton = LevelBuild.Add<Button>(LevelBuild.Object("AttackButton"));
			});
			ui.inventory = LevelBuild.Add<PrpgInventory>(LevelBuild.Object("Inventory", root.transform));
			ui.shop = LevelBuild.Add<PrpgShop>(LevelBuild.Object("Shop", root.transform));
		});
		root.active = true;
		EngineHost.Step();
		Assert.NotNull(level.sceneController.uiInterface);
		return level;
	}

	static Item Ankh()
	{
		return LevelBuild.Scene<Item>("Ankh", i =>
		{
			i.itemType = ItemType.Ankh;
			i.unlockableType = UnlockableType.Ankh;
		});
	}

	internal static SoulShard RespawnShard(int charge)
	{
		SoulShard shard = LevelBuild.Scene<SoulShard>("Soul Shard", s =>
		{
			s.unlockableType = UnlockableType.SoulShard;
			s.shardType = SoulShardType.Respawn;
			s.maxCharge = 40;
		});
		shard.SetCharge(charge);
		return shard;
	}

	/// <summary>The hero at 1 health walks onto the spikes; their rise kills him.</summary>
	static void KillHeroOnSpikes(LevelScene level)
	{
		level.hero.health = 1;
		level.WalkHeroEastTo(SpikesX - 1.4f);
		LevelScene.RunFor(1.5f);
	}

	// J16: a hero with neither a full respawn shard nor an Ankh dies (Hero.Death, Hero.cs:1864-1899:
	// FadeToDeath); at 3.6 s of the fade SceneController.LateUpdate fails the level
	// (SceneController.cs:1600-1622: FailedLevel -> EndLevel(Defeated)), and after the teardown the
	// defeat screen is loaded through the scoring loader (GameController.LoadDefeatLevel).
	[Fact]
	public void HeroKilledWithoutAnkhOrShardLosesTheLevel_InterfaceWithoutHudControls()
	{
		LevelScene level = LevelWithSpikes();

		KillHeroOnSpikes(level);
		Assert.True(level.hero.health <= 0, "the spikes killed the hero");
		Assert.Equal(ActionType.Dying, level.hero.actionType);
		Assert.NotEqual(-1, P31Prefs.GetInt("PlayerProgress_HasFinishedLevel", 0));
		LevelScene.RunFor(3.6f);

		Assert.Equal(-1, P31Prefs.GetInt("PlayerProgress_HasFinishedLevel", 0));
		for (int frame = 0; frame < 200 && Application.loadedLevelName != Platform.LoadScoringScene; frame++)
			EngineHost.Step();
		Assert.Equal(Platform.LoadScoringScene, Application.loadedLevelName);
		Assert.Equal(Platform.DefeatScene, LoadScoring.loadLevel);
	}

	// J16 rule: Hero.Death checks in order: a respawn shard at 99% charge or more revives the hero
	// on the spot (Respawn: the shard's charge resets and its capacity grows by a third); otherwise
	// an Ankh is used up and the fade ends in Map.ReviveHero at full health; otherwise the level is
	// lost.
	[Theory]
	[InlineData(40, true, "respawn")]
	[InlineData(40, false, "respawn")]
	[InlineData(39, true, "revive")]
	[InlineData(0, false, "defeat")]
	public void DeathIsUndoneByAFullShardThenByAnAnkh_InterfaceWithoutHudControls(int shardCharge, bool ankh, string outcome)
	{
		LevelScene level = LevelWithSpikes();
		Inventory inventory = level.hero.GetInventory();
		SoulShard shard = RespawnShard(shardCharge);
		Assert.True(inventory.AddItem(shard, 0));
		if (ankh)
			Assert.True(inventory.AddItem(Ankh(), 1));

		KillHeroOnSpikes(level);
		LevelScene.RunFor(4f);

		Assert.Equal(outcome == "defeat", P31Prefs.GetInt("PlayerProgress_HasFinishedLevel", 0) == -1);
		if (outcome != "defeat")
		{
			Assert.Equal(level.hero.maxHealth, level.hero.health);
			Assert.NotEqual(ActionType.Dying, level.hero.actionType);
		}
		Assert.Equal(outcome == "respawn" ? 0 : shardCharge, shard.GetCharge());
		Assert.Equal(outcome == "respawn" ? 55 : 40, shard.GetMaxCharge());
		Assert.Equal(ankh && outcome == "respawn", inventory.HasAnkh());
	}
}
