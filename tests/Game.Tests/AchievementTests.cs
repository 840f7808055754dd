using System;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	// Indexes into Scoring.achievements (Scoring.cs:177-611).
	const int FAT_CAT_I = 1, CHAOS_GOD = 2, HEALTH_FREAK_I = 3, PRETTY_FAST = 19, EXPRESS_DELIVERY = 13,
		FIFTEEN_MINUTES = 14, SPEED_OF_LIGHT = 20, DONT_NEED_NO_HELP = 18, EXPLORER = 22, LIGHTFOOTED = 23,
		THICK_SKINNED_I = 17, POWERFUL_PUNCH_I = 34, POWERFUL_PUNCH_II = 40, SNIPER = 58, BATTLEMAGE_AWARD = 80,
		PYROMANIAC = 75, MUGGLE = 76, ICEMAN = 77, PURE_MAGIC = 78, TASTY_POISON = 74, DRAGON_SLAYER = 106;

	/// <summary>
	/// A fresh player as the main menu loads one (PlayerData.LoadStats with no save), then a new
	/// game and map; the achievement flags left by earlier tests in this process are cleared.
	/// </summary>
	internal static void FreshPlayer()
	{
		SceneBits.Settings();
		PlayerData.LoadStats();
		Scoring.ClearHero();
		Scoring.ClearDirector();
		for (int i = 0; i < Scoring.achieved.Length; i++)
			Scoring.achieved[i] = new Achieved(false, false, false);
		Scoring.SetInitialLevelStats();
		Scoring.SetInitialGameStats();
		Scoring.achievementPoints = 0;
		SceneController.levelTime = 0f;
	}

	static Hero RegisteredHero(HeroType type)
	{
		Hero hero = new GameObject("Hero").AddComponent<Hero>();
		hero.heroType = type;
		hero.health = hero.maxHealth = 100;
		return hero;
	}

	static Enemy Foe(AttackObject killedBy)
	{
		GameObject go = new GameObject("Foe");
		go.active = false;
		Enemy e = go.AddComponent<Enemy>();
		e.lastAttackObject = killedBy;
		return e;
	}

	static void Kill(int strikeId, float atTime)
	{
		SceneController.levelTime = atTime;
		Scoring.RegisterEnemySpawn();
		Scoring.RegisterEnemyDeath(Foe(new AttackObject(strikeId)));
	}

	static bool InGame(int index) { return Scoring.gameAchievementsCache[index]; }
	static bool Cached(int index) { return Scoring.achievementCache.Contains(Scoring.achievements[index]); }

	// J19: the end of a map (RegisterEndLevel, Scoring.cs:1309-1366) checks the map's
	// achievements, marks them for the game's list and saves them with the stats.
	[Fact]
	public void EndOfAMapAwardsTheMapsAchievementsAndSavesThem()
	{
		FreshPlayer();
		Map.heroType = HeroType.BladeMaster;
		Scoring.RegisterSecretSpawn();
		Scoring.RegisterSecretSpawn();
		Scoring.RegisterTrapSpawn();
		Scoring.RegisterSecretFound();
		Assert.False(Scoring.achieved[EXPLORER].hasAchievedInMap);
		Scoring.RegisterSecretFound();
		SceneController.levelTime = 400f;

		Scoring.RegisterEndLevel(DoorType.NormalDoor);

		foreach (int a in new[] { EXPLORER, LIGHTFOOTED, DONT_NEED_NO_HELP, THICK_SKINNED_I })
			Assert.True(InGame(a), Scoring.achievements[a].enumName);
		Assert.False(InGame(PRETTY_FAST));
		Assert.Equal(1, P31Prefs.GetInt("achievedInThisGame_BladeMaster_" + EXPLORER));
		Assert.Equal(400f, P31Prefs.GetFloat("totalTime"));
	}

	// J19 rule: a map that ends in defeat earns none of the map-completion achievements.
	[Fact]
	public void ADefeatEarnsNoMapCompletionAchievements()
	{
		FreshPlayer();
		Scoring.RegisterTrapSpawn();
		Scoring.perMapKills = 3;
		SceneController.levelTime = 60f;

		Scoring.RegisterEndLevel(DoorType.Defeated);

		foreach (int a in new[] { LIGHTFOOTED, DONT_NEED_NO_HELP, THICK_SKINNED_I, EXPRESS_DELIVERY, PRETTY_FAST })
			Assert.False(InGame(a), Scoring.achievements[a].enumName);
	}

	// J19 rule (CheckExpressDelivery/CheckPrettyFast, RegisterEndLevel, Scoring.cs:1334-1341): a map fought
	// through under 2 minutes earns EXPRESS DELIVERY in place of PRETTY FAST (under 5 minutes);
	// both need a kill.
	[Theory]
	[InlineData(119f, 1, true, false)]
	[InlineData(120f, 1, false, true)]
	[InlineData(299f, 4, false, true)]
	[InlineData(300f, 4, false, false)]
	[InlineData(60f, 0, false, false)]
	public void FastMapsEarnTheTimeAwards(float seconds, int kills, bool express, bool prettyFast)
	{
		FreshPlayer();
		Scoring.perMapKills = kills;
		SceneController.levelTime = seconds;

		Scoring.RegisterEndLevel(DoorType.ContinueDoor);

		Assert.Equal(express, InGame(EXPRESS_DELIVERY));
		Assert.Equal(prettyFast, InGame(PRETTY_FAST));
	}

	// J19 rule (RegisterEndLevel, Scoring.cs:1311-1332): a door offered but not taken clears that door's
	// "always" flag for the rest of the game.
	[Fact]
	public void ADoorOfferedButNotTakenEndsItsAlwaysStreak()
	{
		FreshPlayer();
		Scoring.RegisterDoorSpawn(DoorType.MonsterDoor);
		Scoring.RegisterDoorSpawn(DoorType.TreasureDoor);
		SceneController.levelTime = 100f;

		Scoring.RegisterEndLevel(DoorType.TreasureDoor);

		Assert.False(Scoring.alwaysMonsterDoor);
		Assert.True(Scoring.alwaysTreasureDoor);
		Assert.True(Scoring.alwaysRandomDoor);
	}

	// J19 rule (CheckAchievement, Scoring.cs:141-162, CheckHealthFreakI): an overall achievement is earned at
	// its count, pays its points once, and shows its progress before that.
	[Fact]
	public void HealthFreakIsEarnedAtTheHundredthPotionAndPaysOnce()
	{
		FreshPlayer();
		for (int i = 0; i < 99; i++)
			Scoring.RegisterPickup(PickupableType.Potion, (int)PotionType.Health, null);
		Assert.False(Scoring.achieved[HEALTH_FREAK_I].hasAchievedGlobally);
		Assert.Equal(0.99f, Scoring.achievements[HEALTH_FREAK_I].GetProgress(), 3);

		Scoring.RegisterPickup(PickupableType.Potion, (int)PotionType.Health, null);
		Scoring.RegisterPickup(PickupableType.Potion, (int)PotionType.Health, null);

		Assert.True(Scoring.achieved[HEALTH_FREAK_I].hasAchievedGlobally);
		Assert.True(Scoring.achieved[HEALTH_FREAK_I].updateInGameCenter);
		Assert.Equal(Scoring.achievements[HEALTH_FREAK_I].achievementPoints, Scoring.achievementPoints);
		Assert.Equal(1f, Scoring.achievements[HEALTH_FREAK_I].GetProgress());
	}

	// J19 rule (RegisterEnemyDeath, Scoring.cs:855-868): kills less than 3 s apart make a spree; the 50th
	// kill of one spree earns CHAOS GOD, and a gap of 3 s starts the count again.
	[Fact]
	public void FiftyKillsInOneSpreeEarnChaosGod()
	{
		FreshPlayer();
		RegisteredHero(HeroType.BladeMaster);
		float t = 10f;
		for (int i = 1; i <= 49; i++, t += 2.9f)
			Kill(i, t);
		Kill(50, t + 3f);	// the gap ends the spree
		t += 3f;
		for (int i = 51; i <= 98; i++)
		{
			t += 2.5f;
			Kill(i, t);
			Assert.False(Scoring.achieved[CHAOS_GOD].hasAchievedGlobally, "kill " + i);
		}
		Kill(99, t + 1f);	// the 50th of this spree

		Assert.True(Scoring.achieved[CHAOS_GOD].hasAchievedGlobally);
		Assert.Equal(50, Scoring.perMapMaxSpree);
	}

	// J19 rule (RegisterEnemyDeath, Scoring.cs:760-775, CheckPowerfulPunchI/II): kills from one strike
	// count together; two make POWERFUL PUNCH I, more than five make II, which replaces I in the
	// map's list.
	[Fact]
	public void KillsFromOneStrikeEarnPowerfulPunch()
	{
		FreshPlayer();
		RegisteredHero(HeroType.BladeMaster);
		Kill(7, 1f);
		Assert.False(Scoring.achieved[POWERFUL_PUNCH_I].hasAchievedGlobally);
		Kill(7, 1f);
		Assert.True(Cached(POWERFUL_PUNCH_I));
		for (int i = 0; i < 3; i++)
			Kill(7, 1f);
		Assert.False(Scoring.achieved[POWERFUL_PUNCH_II].hasAchievedGlobally);

		Kill(7, 1f);

		Assert.True(Cached(POWERFUL_PUNCH_II));
		Assert.False(Cached(POWERFUL_PUNCH_I));
	}

	// J19 rule (CheckSniper, Scoring.cs:2189, described "KILL 30 ENEMIES WHILE STANDING STILL AND SHOOTING"): a
	// dark ranger's 30th kill made without moving earns SNIPER.
	[Theory]
	[InlineData(29, false)]
	[InlineData(30, true)]
	public void ThirtyStandingKillsEarnSniper(int kills, bool earned)
	{
		FreshPlayer();
		RegisteredHero(HeroType.DarkRanger);
		for (int i = 1; i <= kills; i++)
			Kill(i, i * 5f);

		Assert.Equal(earned, Scoring.achieved[SNIPER].hasAchievedGlobally);
	}

	// J19 rule (RegisterGameEnd, Scoring.cs:1372-1376): a whole game in 10 minutes earns SPEED OF LIGHT in
	// place of 15 MINUTES OF FAME; 15 minutes earn only the latter.
	[Theory]
	[InlineData(590f, true, false)]
	[InlineData(890f, false, true)]
	[InlineData(910f, false, false)]
	public void FastGamesEarnTheSpeedAwards(float gameSeconds, bool speedOfLight, bool fifteenMinutes)
	{
		FreshPlayer();
		Scoring.totalTimeInGame = gameSeconds - 10f;
		SceneController.levelTime = 10f;

		Scoring.RegisterGameEnd();

		Assert.Equal(speedOfLight, InGame(SPEED_OF_LIGHT));
		Assert.Equal(fifteenMinutes, InGame(FIFTEEN_MINUTES));
	}

	// J19 rule (RegisterGameEnd, Scoring.cs:1418-1423, CheckMuggle/CheckPyromaniac/...): the elements used
	// over the whole game decide at most one element award; physical attacks alongside one
	// element still count for that element.
	[Theory]
	[InlineData(MUGGLE, ElementType.Physical)]
	[InlineData(PYROMANIAC, ElementType.Physical, ElementType.Fire)]
	[InlineData(ICEMAN, ElementType.Ice, ElementType.Physical)]
	[InlineData(PURE_MAGIC, ElementType.Ethereal)]
	[InlineData(TASTY_POISON, ElementType.Poison, ElementType.Physical)]
	[InlineData(-1, ElementType.Fire, ElementType.Ice)]
	public void TheElementsUsedInAGameDecideTheElementAward(int award, params ElementType[] used)
	{
		FreshPlayer();
		SceneController.levelTime = 100f;
		foreach (ElementType e in used)
			Scoring.RegisterPlayerAttack(e);
		Scoring.RegisterEndLevel(DoorType.NormalDoor);
		Scoring.SetInitialLevelStats();
		Scoring.RegisterPlayerAttack(used[0]);

		Scoring.RegisterGameEnd();

		foreach (int a in new[] { MUGGLE, ICEMAN, PURE_MAGIC, TASTY_POISON, PYROMANIAC })
			Assert.Equal(a == award, InGame(a));
	}

	// J19 rule (RegisterGameEnd, Scoring.cs:1397-1417): the class award is given for a game won in
	// adventure 4 only.
	[Theory]
	[InlineData(4, true)]
	[InlineData(3, false)]
	public void TheClassAwardNeedsTheLastAdventure(int adventure, bool awarded)
	{
		FreshPlayer();
		Scoring.finishedAsBattleMage = false;
		RegisteredHero(HeroType.BattleMage);
		GameController.SetAdventure(adventure);
		SceneController.levelTime = 100f;

		Scoring.RegisterGameEnd();

		Assert.Equal(awarded, InGame(BATTLEMAGE_AWARD));
		Assert.Equal(awarded, Scoring.finishedAsBattleMage);
	}

	// J19 rule (RegisterGameEnd, Scoring.cs:1434-1445): the best time and score of full games are kept.
	[Fact]
	public void AFullGameKeepsTheBestTimeAndScore()
	{
		FreshPlayer();
		GameController.gameMode = GameMode.FullGame;
		P31Prefs.SetFloat("bestFullGameTime", 1000f);
		P31Prefs.SetInt("bestFullGameScore", 5000);
		Scoring.totalTimeInGame = 700f;
		Scoring.currentGameScore = 100;
		Scoring.perMapKills = 0;
		Scoring.perMapGold = 200;
		SceneController.levelTime = 100f;

		Scoring.RegisterGameEnd();

		Assert.Equal(800f, P31Prefs.GetFloat("bestFullGameTime"));
		Assert.Equal(5000, P31Prefs.GetInt("bestFullGameScore"));
		Assert.Equal(300, Scoring.currentGameScore);
	}

	// J19 rule (RegisterBossDeath, Scoring.cs:919-950, CheckHowToKillYourDragon): DRAGON SLAYER needs all
	// three dragons; before that it shows how many are beaten.
	[Fact]
	public void DragonSlayerNeedsAllThreeDragons()
	{
		FreshPlayer();
		RegisteredHero(HeroType.BladeMaster);
		for (int i = 0; i < Scoring.bossesKilled.Length; i++)
			Scoring.bossesKilled[i] = false;
		SceneController.levelTime = 300f;

		Scoring.RegisterBossDeath(Boss<BossDragonFire>());
		Scoring.RegisterBossDeath(Boss<BossDragonIce>());
		Assert.False(Scoring.achieved[DRAGON_SLAYER].hasAchievedGlobally);
		Assert.Equal(2f / 3f, Scoring.achievements[DRAGON_SLAYER].GetProgress(), 3);

		Scoring.RegisterBossDeath(Boss<BossDragonBone>());

		Assert.True(Scoring.achieved[DRAGON_SLAYER].hasAchievedGlobally);
	}

	static T Boss<T>() where T : GreaterEnemy
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.active = false;
		return go.AddComponent<T>();
	}

	// J19: the main menu's achievement list (LeaderboardController.ShowAchievements with one
	// AchievementSprite a row) shows each achievement won or not, with its progress.
	[Fact]
	public void TheAchievementListShowsWhatIsWonAndTheProgress()
	{
		FreshPlayer();
		Scoring.goldFound = 500;
		Scoring.achieved[HEALTH_FREAK_I].hasAchievedGlobally = true;
		LeaderboardController list = SceneBits.Make<LeaderboardController>("Leaderboard", l => {
			l.prefab = Row();
			l.scroller = new GameObject("Scroller");
			l.toBeActivated = new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") };
			l.toBeDeactivated = new[] { new GameObject("Menu") };
			l.score = SceneBits.Text("Score"); l.rank = SceneBits.Text("Rank");
			l.kills = SceneBits.Text("Kills"); l.gold = SceneBits.Text("Gold"); l.time = SceneBits.Text("Time");
			l.quickGameTime = SceneBits.Text("QT"); l.fullGameTime = SceneBits.Text("FT");
			l.quickGameScore = SceneBits.Text("QS"); l.fullGameScore = SceneBits.Text("FS");
		});
		EngineHost.Step();

		list.ShowAchievements(true);

		AchievementSprite fatCat = RowAt(list, FAT_CAT_I);
		AchievementSprite healthFreak = RowAt(list, HEALTH_FREAK_I);
		Assert.True(fatCat.gameObject.active);
		Assert.Equal(Scoring.achievements[FAT_CAT_I].name, fatCat.title.Text);
		Assert.Equal("50%", fatCat.progress.Text);
		Assert.Equal(Color.grey, fatCat.tick.color);
		Assert.Equal(string.Empty, healthFreak.progress.Text);
		Assert.Equal(Color.white, healthFreak.tick.color);
		Assert.Equal("500", list.gold.Text);
	}

	static AchievementSprite Row()
	{
		GameObject go = new GameObject("AchievementRow");
		go.active = false;
		AchievementSprite row = go.AddComponent<AchievementSprite>();
		row.title = Child(SceneBits.Text("Title"), go);
		row.description = Child(SceneBits.Text("Description"), go);
		row.progress = Child(SceneBits.Text("Progress"), go);
		row.tick = Child(new GameObject("Tick").AddComponent<Sprite>(), go);
		EngineHost.MakePrefab(go);
		return row;
	}

	static T Child<T>(T c, GameObject parent) where T : Component
	{
		c.transform.parent = parent.transform;
		return c;
	}

	static AchievementSprite RowAt(LeaderboardController list, int index)
	{
		return list.scroller.transform.GetChild(index).GetComponent<AchievementSprite>();
	}
}
