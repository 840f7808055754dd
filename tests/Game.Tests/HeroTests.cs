using UnityEngine;
using Xunit;

public class HeroTests : GameTest
{
	static void Walk(Hero hero, float x, float z, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			hero.Move(true, x, z);
			EngineHost.Step();
		}
	}

	// J9 rule: walking, BladeMaster.Update moves the hero along the stick and the map's walls stop
	// him (BladeMaster.cs:501-545, 2345-2380; Map.ConstrainHeroVelocity).
	[Fact]
	public void TheMapsWallStopsTheWalkingHero()
	{
		LevelScene level = new LevelScene().Load();
		Hero hero = level.hero;

		Walk(hero, 1f, 0f, 130);

		// The ground block ends at tile 255 (section 84): the wall stops the hero.
		Assert.InRange(hero.transform.position.x, 253f, 255f);
		Assert.Equal(LevelScene.HeroStart.z, hero.transform.position.z, 2);
		Assert.Equal(ActionType.Moving, hero.actionType);
	}

	// J9 rule: the level-L requirement is 30 + 10L + (L*L/10)*20 with integer division
	// (Hero.SetMaxExperience, Hero.cs:438-443); AddExperience raises the level when it is met.
	[Theory]
	[InlineData(3, 60)]
	[InlineData(5, 120)]
	public void LevelRisesWhenTheCurvesExperienceIsReached(int level, int needed)
	{
		Hero hero = new LevelScene().Load().hero;
		hero.SetLevel(level);

		hero.AddExperience(needed - 1);
		Assert.Equal(level, hero.GetLevel());
		hero.AddExperience(1);

		Assert.Equal(level + 1, hero.GetLevel());
		Assert.Equal(0f, hero.experience);
	}

	/// <summary>On the handheld, the hero walks east along the stick, a minion appears just ahead and
	/// Cross swings at it; the minion is returned 0.4 s later.</summary>
	static Enemy SwingAtAMinionAhead(LevelScene level)
	{
		Hero hero = level.hero;
		EngineHost.SetAxis("Horizontal", 1f);
		for (int frame = 0; frame < 300 && hero.x < 241f; frame++)
			EngineHost.Step();
		Enemy minion = EnemyTests.SpawnMinion(level, (int)hero.x + 1, (int)hero.z);

		EngineHost.SetKey(XperiaPlay.Cross, true);
		EngineHost.Step();
		EngineHost.SetKey(XperiaPlay.Cross, false);
		EngineHost.SetAxis("Horizontal", 0f);
		LevelScene.RunFor(0.4f);
		return minion;
	}

	// J9 rule: a level-up recalculates the hero's attacks, and the new level is added to the
	// weapon's damage, shared out by its elements (BladeMaster.CalculateStats :337-339,
	// DamageObject.AddDamage :210-232): at level 5 the base sword's 3 becomes 8.
	[Fact]
	public void ALevelUpAddsTheNewLevelToTheWeaponsDamage()
	{
		Platform._currentPlatform = PlatformType.XperiaPlay;
		LevelScene level = EnemyTests.LevelWithMinions(50, 0f);
		Hero hero = level.hero;
		hero.SetLevel(4);
		hero.AddExperience(90);
		Assert.Equal(5, hero.GetLevel());
		Enemy minion = SwingAtAMinionAhead(level);

		Assert.Equal(50 - 8, minion.health);
	}

	// J9 rule: surplus experience carries over into further levels, each at its own requirement
	// (Hero.experience setter); a level-up refills health at the new level's maximum and saves
	// the new level (Hero.level setter, Hero.cs:388-425; BladeMaster max health 35 + 4.2L +
	// sqrt(10L), BladeMaster.cs:322).
	[Fact]
	public void LargeGainRaisesSeveralLevelsEachAtItsOwnRequirement()
	{
		Hero hero = new LevelScene().Load().hero;
		hero.SetLevel(1);

		hero.AddExperience(40 + 50 + 7);

		Assert.Equal(3, hero.GetLevel());
		Assert.Equal(7f, hero.experience, 3);
		Assert.Equal(7f / 60f, hero.GetExperience(), 3);
		int maxAtLevel3 = (int)(35f + 3 * 4.2f + Mathf.Sqrt(30));
		Assert.Equal(maxAtLevel3, hero.maxHealth);
		Assert.Equal(maxAtLevel3, hero.health);
		Assert.Equal(3, P31Prefs.GetInt("Progress_Hero_Level_BladeMaster"));
	}

	// J9 rule: AddExperience (Hero.cs:1122-1141): a timed experience bonus (potion, doubling per
	// pickup) takes precedence over the StartWithExperience perk's x1.25; a dead hero gains none.
	[Theory]
	[InlineData(false, 0, true, 20f)]
	[InlineData(false, 1, true, 40f)]
	[InlineData(false, 2, true, 80f)]
	[InlineData(true, 0, true, 25f)]
	[InlineData(true, 1, true, 40f)]
	[InlineData(false, 1, false, 0f)]
	public void ExperienceGainFollowsTheBonusRules(bool startPerk, int potions, bool alive, float gained)
	{
		LevelScene level = new LevelScene();
		if (startPerk)
			ContentController.Unlock(PerkType.StartWithExperience);
		Hero hero = level.Load().hero;
		hero.SetLevel(10);
		for (int i = 0; i < potions; i++)
			hero.PickupPotion(PotionType.Experience, 1f);
		if (!alive)
			hero.health = 0;

		hero.AddExperience(20);

		Assert.Equal(gained, hero.experience, 3);
	}

	// J9 rule: GetExpendableGold (Hero.cs:1439-1451) is gold plus what the bag would sell for
	// (a bought item its cost, another a quarter; the weapons the hero keeps do not count) plus
	// 20 per treasure level.
	[Theory]
	[InlineData(false, 100 + 10 + 60)]
	[InlineData(true, 100 + 40 + 60)]
	public void ExpendableGoldCountsGoldSellableItemsAndTreasureLevel(bool bought, int expected)
	{
		Hero hero = new LevelScene().Load().hero;
		Inventory.gold = 100;
		GameController.SetTreasureLevel(3);
		ItemBladeMaster ring = LevelBuild.Scene<ItemBladeMaster>("Ring", i =>
		{
			i.itemType = ItemType.Ring;
			i.heroType = HeroType.BladeMaster;
		});
		Assert.True(hero.GetInventory().AddItem(ring, 0));
		ring.cost = 40;
		ring.isShopItem = bought;

		Assert.Equal(expected, hero.GetExpendableGold());
	}

	// J9: on the handheld with a gamepad, the hero's Update reads the left stick and the Cross button
	// (BladeMaster.cs:1332-1335, Hero.CheckXperiaControls :2424-2458; off Android the stick is the
	// "Horizontal"/"Vertical" axes, XperiaPlay.cs:193-197). The hero walks east along the stick; a tap
	// of Cross swings the primary weapon at the enemy ahead (BladeMaster.Attack :547-717,
	// Map.BladeMasterAttack): the enemy takes the weapon's damage plus the hero's level, and the hit
	// gains 0.075 energy.
	[Fact]
	public void TheHeroWalksAlongTheStickAndCrossHitsTheEnemyAhead_FromTheGamepad()
	{
		Platform._currentPlatform = PlatformType.XperiaPlay;
		LevelScene level = EnemyTests.LevelWithMinions(50, 0f);
		Hero hero = level.hero;

		EngineHost.SetAxis("Horizontal", 1f);
		for (int frame = 0; frame < 300 && hero.x < 241f; frame++)
			EngineHost.Step();
		Assert.InRange(hero.x, 241f, 242f);
		Assert.Equal(LevelScene.HeroStart.z, hero.transform.position.z, 2);
		Enemy minion = EnemyTests.SpawnMinion(level, (int)hero.x + 1, (int)hero.z);
		Assert.Equal(0f, hero.energy);

		EngineHost.SetKey(XperiaPlay.Cross, true);
		EngineHost.Step();
		EngineHost.SetKey(XperiaPlay.Cross, false);
		EngineHost.SetAxis("Horizontal", 0f);
		LevelScene.RunFor(0.4f);

		// The base sword deals 3, plus 0 for the new hero's level 0.
		Assert.Equal(50 - 3, minion.health);
		// Energy then drains slowly once 0.2 s have passed since the hit.
		Assert.InRange(hero.energy, 0.07f, 0.0751f);
	}

	// J9 rule (Hero.FindShards :614-625; BladeMaster.CalculateDamageShardEffect :394-402): a level
	// begun with a fully charged damage shard in the bag multiplies the sword's swing by the shard's
	// extra damage.
	[Fact]
	public void AChargedDamageShardDoublesTheSwordsSwing()
	{
		Platform._currentPlatform = PlatformType.XperiaPlay;
		LevelScene level = EnemyTests.LevelWithMinions(50, 0f);
		Hero hero = level.hero;
		SoulShard shard = LevelBuild.Scene<SoulShard>("Soul Shard", s =>
		{
			s.unlockableType = UnlockableType.SoulShard;
			s.shardType = SoulShardType.Damage;
			s.extraDamageMultiplier = 2f;
			s.maxCharge = 40;
		});
		shard.SetCharge(40);
		hero.GetInventory().AddItem(shard, 0);
		hero.BeginLevel();
		Enemy minion = SwingAtAMinionAhead(level);

		Assert.Equal(50 - 3 * 2, minion.health);
	}

	// J9: an ice shard with a chain left keeps flying after a hit (IceShard.Update :325-341) and
	// strikes the next enemy in line: charge 1 deals 10 x 2.15 to the first, the chain drops it to
	// 0.5, and the second takes 10 x 1.15.
	[Fact]
	public void AnIceShardWithAChainLeftHitsTheNextEnemyToo()
	{
		LevelScene level = EnemyTests.LevelWithMinions(50, 0f);
		Enemy first = EnemyTests.SpawnMinion(level, 244, 63);
		Enemy second = EnemyTests.SpawnMinion(level, 248, 63);
		GameObject go = LevelBuild.Object("IceShard");
		LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("IceShard")));
		IceShard shard = LevelBuild.Add<IceShard>(go, s =>
		{
			s.trail1 = LevelBuild.Add<TrailRenderer>(LevelBuild.Object("Trail1", go.transform));
			s.trail2 = LevelBuild.Add<TrailRenderer>(LevelBuild.Object("Trail2", go.transform));
			s.trail3 = LevelBuild.Add<TrailRenderer>(LevelBuild.Object("Trail3", go.transform));
			s.projectileSound = LevelBuild.Add<ProjectileSound>(go);
		});
		go.SetActiveRecursively(true);

		shard.Restart(new ProjectileInfo(1f, 0f, 0f, 1f, false), new DamageObject(10, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false),
			level.hero.transform, new Vector3(241f, 0f, first.z), 90f, true, 1f);
		LevelScene.RunFor(1f);

		Assert.Equal(50 - 22, first.health);
		Assert.Equal(50 - 12, second.health);
	}
}
