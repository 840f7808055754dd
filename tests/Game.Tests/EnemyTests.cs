using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	/// <summary>An enemy prefab of a director scene.</summary>
	static Enemy EnemyPrefab(string name, int health)
	{
		GameObject go = LevelBuild.Object(name);
		MeshRenderer body = LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find(name)));
		Enemy enemy = LevelBuild.Add<Enemy>(go, e =>
		{
			e.unitRenderer = body;
			e.health = e.maxHealth = health;
		});
		EngineHost.MakePrefab(go);
		return enemy;
	}

	/// <summary>A swarm prefab of a director scene: minions of the level's name, leaders "Leader L".</summary>
	static Swarm SwarmPrefab(int level, int minions, int leaders)
	{
		return LevelBuild.Prefab<Swarm>("Swarm " + level, s =>
		{
			s.level = level;
			s.minionPrefab = EnemyPrefab("Minion " + level, 20);
			s.leaderPrefab = EnemyPrefab("Leader " + level, 60);
			s.minionsCount = minions;
			s.leadersCount = leaders;
		});
	}

	static LevelScene LevelWithSwarms(int monsterLevel, params Swarm[] swarms)
	{
		LevelScene level = new LevelScene();
		GameController.SetMonsterLevel(monsterLevel);
		level.directorFields = d => d.mapSwarmPrefabs = swarms;
		return level;
	}

	// J10: the director scene's Director is set up and initialised by the level's staged load
	// (SceneController.cs:700-730; Director.Setup/Initialise :122-197): ChooseEnemies takes the four
	// map swarms nearest in level to (monster level + hero level)/2 (GetSwarms :547, nearest first,
	// a tie to the later prefab) and fills a minion pool and a leader pool for each, in that order
	// (GetSizeOfPool :1339).
	[Fact]
	public void DirectorPoolsTheFourSwarmsNearestInLevel()
	{
		// Target level (7 + 1) / 2 = 4: swarms 5 and 3 (1 away), 2, then 1; 8 and 9 are left out.
		LevelScene level = LevelWithSwarms(7,
			SwarmPrefab(1, 11, 1), SwarmPrefab(2, 12, 2), SwarmPrefab(3, 13, 3),
			SwarmPrefab(5, 15, 5), SwarmPrefab(8, 18, 8), SwarmPrefab(9, 19, 9)).Load();
		Director director = level.director;

		Assert.True(director.enabled);
		Assert.Equal(new int[] { 15, 13, 12, 11 }, new int[] {
			director.GetSizeOfPool(EnemySpawnType.Pool1), director.GetSizeOfPool(EnemySpawnType.Pool2),
			director.GetSizeOfPool(EnemySpawnType.Pool3), director.GetSizeOfPool(EnemySpawnType.Pool4) });
		Assert.Equal(new int[] { 5, 3, 2, 1 }, new int[] {
			director.GetSizeOfPool(EnemySpawnType.MiniBossPool1), director.GetSizeOfPool(EnemySpawnType.MiniBossPool2),
			director.GetSizeOfPool(EnemySpawnType.MiniBossPool3), director.GetSizeOfPool(EnemySpawnType.MiniBossPool4) });
	}

	// J10 rule: a map swarm that needs water is not one of the four dry swarms (GetSwarms :548);
	// fewer than four dry ones are repeated to fill the four slots that AddSwarm takes in turn for
	// the swarm markers of a level (Director.AddSwarm :791-902).
	[Fact]
	public void DrySwarmsFillTheFourSlotsWhenAMapSwarmNeedsWater()
	{
		Swarm water = SwarmPrefab(4, 14, 4);
		water.requiresWater = true;
		LevelScene level = LevelWithSwarms(7, SwarmPrefab(1, 11, 1), SwarmPrefab(2, 12, 2), SwarmPrefab(3, 13, 3), water).Load();
		LevelSetpiece piece = (LevelSetpiece)Object.FindObjectOfType(typeof(LevelSetpiece));

		for (int i = 0; i < 4; i++)
			Assert.False(level.director.AddSwarm(246, 63, 10, piece, -1f, -1f, null, false, true, 1f).requiresWater);
	}

	/// <summary>The effects' gib pool of a level: one piece with a mesh and a renderer, awake (so free).</summary>
	static Gib PoolGib()
	{
		GameObject go = LevelBuild.Object("Gib");
		MeshFilter mesh = LevelBuild.Add<MeshFilter>(go);
		LevelBuild.Add<MeshRenderer>(go);
		Gib gib = LevelBuild.Add<Gib>(go, g => g.meshF = mesh);
		go.SetActiveRecursively(true);
		return gib;
	}

	// J10 rule: a frozen enemy shatters into the pieces of the ice gibs prefab, which a pooled
	// holder takes (EffectsController.MakeIceGibs :1401-1410, GibHolder.Restart :31-70); the level's
	// end destroys the holder (EffectsController.DestroySelf, SceneController.cs:1331) and the next
	// level's ice gibs still find every piece of the prefab.
	[Fact]
	public void IceGibsOfTheNextLevelStillFindThePrefabsPieces()
	{
		GameObject iceGibs = LevelBuild.Object("IceGibs");
		Gib piece = LevelBuild.Add<Gib>(LevelBuild.Object("Piece", iceGibs.transform));
		GibHolder prefab = LevelBuild.Add<GibHolder>(iceGibs, h => h.gibs = new Gib[] { piece });
		EngineHost.MakePrefab(iceGibs);
		for (int map = 0; map < 2; map++)
		{
			LevelScene level = new LevelScene().Load();
			EffectsController effects = (EffectsController)Object.FindObjectOfType(typeof(EffectsController));
			effects.prefabGibsIce = prefab;
			effects.gibs = new Gib[] { PoolGib() };

			effects.MakeIceGibs(level.hero.transform.position, Vector3.one, Quaternion.identity, 1f, 0f, 0f);

			Assert.True(effects.gibs[0].gameObject.active);
			effects.DestroySelf();
			Application.LoadLevel("LoadScoring_iPhone");
			EngineHost.Step();
		}
	}

	// J10 rule: the maggot and mummy chances that barrels and urns roll against are the director's
	// own when it has that prefab, else 0, with pools of maxMaggotsCount and maxMummiesCount
	// (Director.ChooseEnemies :470-490; GetMaggotChance/GetMummyChance :1329-1337).
	[Theory]
	[InlineData(true, 0.3f, 0.3f, 3)]
	[InlineData(false, 0.3f, 0f, 0)]
	[InlineData(true, 0f, 0f, 0)]
	public void MaggotAndMummyChancesNeedTheirPrefab(bool prefabs, float chance, float expected, int pool)
	{
		LevelScene level = new LevelScene();
		level.directorFields = d =>
		{
			d.maggotChance = chance;
			d.mummyChance = chance;
			d.maxMaggotsCount = 3;
			d.maxMummiesCount = 3;
			if (prefabs)
			{
				d.maggotPrefab = EnemyPrefab("Maggot", 5);
				d.mummyPrefab = EnemyPrefab("Mummy", 30);
			}
		};
		level.Load();

		Assert.Equal(expected, Director.GetMaggotChance());
		Assert.Equal(expected, Director.GetMummyChance());
		Assert.Equal(pool, level.director.GetSizeOfPool(EnemySpawnType.Maggots));
		Assert.Equal(pool, level.director.GetSizeOfPool(EnemySpawnType.Mummies));
	}

	/// <summary>A level whose director's test swarm has minions with this health and fire resistance.</summary>
	internal static LevelScene LevelWithMinions(int health, float resistFire, System.Action<Transform> startPieceContent = null, int monsterLevel = 1)
	{
		LevelScene level = new LevelScene { startPieceContent = startPieceContent };
		GameController.SetMonsterLevel(monsterLevel);
		level.directorFields = d => d.testingSwarmPrefab = LevelBuild.Prefab<Swarm>("Test Swarm", s =>
		{
			GameObject go = LevelBuild.Object("Minion");
			LevelBuild.Add<Animation>(go);
			MeshRenderer body = LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Minion")));
			s.minionPrefab = LevelBuild.Add<Minion>(go, m =>
			{
				m.unitRenderer = body;
				m.health = m.maxHealth = health;
				m.resistFire = resistFire;
			});
			EngineHost.MakePrefab(go);
			s.leaderPrefab = EnemyPrefab("Leader", 60);
			s.minionsCount = 4;
			s.leadersCount = 1;
		});
		return level.Load();
	}

	/// <summary>Spawns a minion (first pool) on a tile, as a swarm does (Director.SpawnEnemy).</summary>
	internal static Enemy SpawnMinion(LevelScene level, int row, int collumn)
	{
		return Spawn(level, EnemySpawnType.Pool1, row, collumn);
	}

	/// <summary>Spawns the test swarm's leader, a plain Enemy with 60 health that stands still.</summary>
	internal static Enemy SpawnLeader(LevelScene level, int row, int collumn)
	{
		return Spawn(level, EnemySpawnType.MiniBossPool1, row, collumn);
	}

	static Enemy Spawn(LevelScene level, EnemySpawnType pool, int row, int collumn)
	{
		Enemy enemy = level.director.SpawnEnemy(pool, new Point(row, collumn), new Point(row, collumn), null, true);
		Assert.NotNull(enemy);
		return enemy;
	}

	// J10 rule: a unit hit by an area attack (Map.DamageArea, Map.SetupAndCollisions.cs:618) takes each element's
	// damage times the falloff (R - d)/R, where R is the area's radius plus the unit's, less its
	// resistance to that element, rounded and summed (Enemy.ReduceHealth, Enemy.cs:282-330).
	[Theory]
	[InlineData(0f, 1f, 10 + 6)]
	[InlineData(0.5f, 1f, 10 + 3)]
	[InlineData(0f, 1.7f, 3 + 2)]
	public void AreaDamageFallsOffWithDistanceLessResistance(float resistFire, float distance, int damage)
	{
		LevelScene level = LevelWithMinions(50, resistFire);
		Enemy minion = SpawnMinion(level, 246, 63);
		// R = 2: falloff 0.5 at distance 1, 0.15 at 1.7, on 20 physical and 12 fire damage.
		float radius = 2f - minion.radius;

		level.map.DamageArea(new DamageObject(20, 12, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false),
			new AttackObject(1), minion.x - distance, minion.z, radius, false, false);

		Assert.Equal(50 - damage, minion.health);
	}

	// J10 and J9 rule: a killing hit ends the minion and pays the hero experience of
	// 1 + maxHealth/13 when it belongs to no swarm (Minion.Death, Enemy.CalculateExperience
	// :679-688), and the kill is counted (Scoring.RegisterEnemyDeath).
	[Fact]
	public void KilledMinionPaysTheHeroExperience()
	{
		LevelScene level = LevelWithMinions(26, 0f);
		level.hero.SetLevel(5);
		Enemy minion = SpawnMinion(level, 246, 63);
		int kills = Scoring.perMapKills;

		level.map.DamageArea(new DamageObject(100, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, false, 0, 0, 1, 1, 0, 0, 1, 1, false),
			new AttackObject(1), minion.x - 1f, minion.z, 2f, false, false);

		Assert.True(minion.health <= 0);
		Assert.Equal(ActionType.Dying, minion.actionType);
		Assert.Equal(1f + 26 / 13, level.hero.experience);
		Assert.Equal(kills + 1, Scoring.perMapKills);
	}

	// J10 boss rule (BossDragon.Death): the dragon's death heals the hero to the hero's own full
	// health, not to the dragon's. The dragon comes as a level's boss (Director.AddBoss, as
	// BossAdder hands on its swarm), spawned when its swarm attacks.
	[Fact]
	public void TheDragonsDeathHealsTheHeroToTheHerosFullHealth()
	{
		LevelScene level = new LevelScene().Load();
		ItemJobsTest.MakeInterface();
		level.director.AddBossSwarmPrefab(LevelBuild.Prefab<Swarm>("Dragon Swarm", s =>
		{
			GameObject go = LevelBuild.Object("BossDragonFire");
			LevelBuild.Add<Animation>(go);
			MeshRenderer body = LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Dragon")));
			s.leaderPrefab = LevelBuild.Add<BossDragonFire>(go, b =>
			{
				b.unitRenderer = body;
				b.health = b.maxHealth = 3000;
				b.shadow = LevelBuild.Object("Shadow", go.transform).transform;
				b.bossProjectilePrefab = LevelBuild.Prefab<Projectile>("DragonFire");
				b.projectileRainPrefab = LevelBuild.Prefab<Projectile>("FireRain");
				b.enemySounds = LevelBuild.Add<EnemySound>(go);
			});
			EngineHost.MakePrefab(go);
			s.leadersCount = 1;
		}));
		level.director.AddBoss(246, 63, 10, (LevelSetpiece)Object.FindObjectOfType(typeof(LevelSetpiece)), null);
		level.director.AllSwarmsAttack();
		EngineHost.Run(2);
		BossDragonFire dragon = (BossDragonFire)Object.FindObjectOfType(typeof(BossDragonFire));
		level.hero.health = 10;

		dragon.Death();

		Assert.Equal(level.hero.maxHealth, level.hero.health);
	}
}
