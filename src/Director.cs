/*
 * Builds and runs enemy spawning for a level. Initialise picks four swarm prefabs and turns their
 * minion and leader types into up to four minion pools and four leader pools of inactive,
 * pre-instantiated enemies. It also builds maggot, mummy and tentacle pools. AddSwarm and AddBoss
 * then instantiate swarms that draw enemies from those pools through GetEnemy and the SpawnEnemy
 * variants; a pooled enemy counts as free while its GameObject is inactive. Update polls one
 * trigger per interval in round-robin against the area the map reports. Static fields carry boss
 * health, spawn chances and the next scene names across director instances.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs an enemy prefab with how many instances its pool needs and which pool it belongs to;
/// AddChoice merges entries that share a prefab name.
/// </summary>
public class EnemyChoice
{
	public Enemy enemyPrefab;
	public int enemyCount;
	public EnemySpawnType enemySpawnPool;
	/// <summary>
	/// AddChoice matches entries by this cached name, not by reference, so two prefabs with the
	/// same name share one entry and one pool.
	/// </summary>
	public string enemyPrefabName;
	
	public EnemyChoice(Enemy enemyPrefab, int enemyCount, EnemySpawnType enemySpawnPool)
	{
		this.enemyPrefab = enemyPrefab;
		this.enemyCount = enemyCount;
		this.enemySpawnPool = enemySpawnPool;
		// Caches the name. enemyPrefab must not be null.
		this.enemyPrefabName = enemyPrefab.name;
	}
}

public class Director : MonoBehaviour
{
	/// <summary>
	/// Polled by Update one entry per check; an entry is removed once its Activate returns true.
	/// </summary>
	private List<Trigger> triggers;
	/// <summary>
	/// Every swarm instance this director created or was handed; Activate, Pause, Unpause and
	/// DestroyEverything loop over it.
	/// </summary>
	private List<Swarm> swarms;
	
	/// <summary>
	/// Scratch lists filled by ChooseEnemies and cleared at its end, after the pools have been
	/// instantiated from them.
	/// </summary>
	protected List<EnemyChoice> minionChoices;
	protected List<EnemyChoice> leaderChoices;
	
	/** Size of the maggot pool */
	public int maxMaggotsCount = 3;
	/** Chance for a maggot spawn */
	public float maggotChance = 0.2f;
	/** Chance for a mummy spawn */
	public float mummyChance = 0.4f;
	/** Size of the mummy pool */
	public int maxMummiesCount = 2;
	
	/// <summary>
	/// Accumulates clamped frame time in Update until it exceeds checkRate, then resets to zero.
	/// </summary>
	private float counter;
	/// <summary>
	/// Round-robin position into triggers; advanced before each check.
	/// </summary>
	private int triggerIndex;
	
	private Map map;
	private Hero hero;
	/// <summary>
	/// Makes Initialise run its setup once; later calls do nothing.
	/// </summary>
	private bool initialised = false;

	/// <summary>
	/// Four slots picked by ChooseEnemies; AddSwarm and SpawnSwarm index slots 0 to 3 directly, and
	/// a slot can be null when no usable map swarm was found.
	/// </summary>
	protected Swarm[] swarmPrefabs;
	/// <summary>
	/// Candidate swarms for GetSwarms and GetTentaclePrefab; ChooseEnemies replaces this with an
	/// empty array after use, so those lookups find nothing on later calls.
	/// </summary>
	public Swarm[] mapSwarmPrefabs;
	/** Enemies that wander around the map and not in swarms */
	public Enemy[] wanderingMonsterPrefabs;
	/** Optional: If assigned, the prefab will be used to replace the swarm randomly generated with a prefab swarm */
	public Swarm swarmBossPrefab;
	/** Optional: If true, the testing swarm prefab is used instead of the map swarms */
	public bool forceSwarmPrefabs = false;
	/** For testing purposes; uses the prefab asigned as swarm */
	public Swarm testingSwarmPrefab;
	/// <summary>
	/// The maggot and mummy pools are filled only when the prefab is set and its chance is above
	/// zero.
	/// </summary>
	public Enemy maggotPrefab;
	public Enemy mummyPrefab;
	
	/** Current chance for a maggot spawn */
	protected static float currentMaggotChance = 0f;
	/** Current chance for a mummy spawn */
	protected static float currentMummyChance = 0f;
	/** Update the conditions and spawn details for the next director to load */
	public static string nextDirector = string.Empty;
	/// <summary>
	/// Scene name read by LoadRandomBossSwarm when longer than one character, then cleared;
	/// LoadDirector also saves it under a hero-type key.
	/// </summary>
	public static string nextBossName = string.Empty;
	
	/** Determines how often the triggers are checked */
	private static float checkRate = 0.5f;
	/** How many tentacles a director can spawn */
	public static int maxTenticles = 3;
	
	/** If any type of boss should be active */
	protected static bool bossesActive = false;
	/** If a special boss outside of the swarms is active */
	protected static bool specialBossActive = false;
	/** If there is more than one special boss; usefull for last boss that has multiple phases */
	protected static bool multipleSpecialBosses = false;
	/// <summary>
	/// The tracked special boss while multipleSpecialBosses is false; GetBossLife reads its health
	/// against its own maxHealth.
	/// </summary>
	protected Unit specialBossUnit = null;
	/// <summary>
	/// Used once multipleSpecialBosses is set; GetBossLife sums the health of the active entries.
	/// </summary>
	protected Unit[] specialBossUnits = new Unit[0];
	/** Picks which swarms from the map will be used to spawn */
	protected int poolChoice = 0;
	/** Used to determine wich enemy pools will the minions use */
	protected  int minionPoolsUsed = 0;
	/** Used to determine wich enemy pools will the minion bosses use */
	protected  int leaderPoolsUsed = 0;
	/** Multiple enemy pools been generated, can only spawn allocated enemies */
	private Enemy[] enemiesPool1;
	private Enemy[] enemiesPool2;
	private Enemy[] enemiesPool3;
	private Enemy[] enemiesPool4;
	/** Leader pools, filled from the swarm leaders */
	private Enemy[] enemyMiniBoss1;
	private Enemy[] enemyMiniBoss2;
	private Enemy[] enemyMiniBoss3;
	private Enemy[] enemyMiniBoss4;
	/** Maggots are their own pool */
	private Enemy[] enemyMaggots;
	/** Mummies are their own pool */
	private Enemy[] enemyMummies;
	/** Boss minions are their own pool, for the boss scripting, up to 2 boss minion prefabs are be allowed */
	private Enemy[] enemyBossMinions1;
	private Enemy[] enemyBossMinions2;
	/** Tentacles are their own pool */
	private Enemy[] enemyTentacles;
	/** Boss are their own pool, used by swarm bosses, but can be also used for boss triggers */
	private Enemy[] enemyBosses;

	/** Caches the pool sizes */
	private int enemiesPool1Length;
	private int enemiesPool2Length;
	private int enemiesPool3Length;
	/// <summary>
	/// ChooseEnemies overwrites all four cached lengths with the real array lengths; GetEnemy's
	/// minion-pool loops run to these cached values.
	/// </summary>
	private int enemiesPool4Length = 10;
	/// <summary>
	/// Recomputed from scratch on each GetBossLife call.
	/// </summary>
	protected static int totalBossLife;
	/// <summary>
	/// Number of boss instances GetBossLife sums; set by AddBoss and zeroed by Awake.
	/// </summary>
	protected static int enemyBossLength = 1;
	/// <summary>
	/// Denominator of the GetBossLife ratio; Awake puts it back to 1 so the ratio has a nonzero
	/// denominator until AddBoss or AddSpecialBoss sets it.
	/// </summary>
	protected static int maxBossLife = 1;
	
	/// <summary>
	/// Output slot of GetEnemy, read right after by the spawn methods.
	/// </summary>
	private Enemy currentEnemy;
	/// <summary>
	/// Last prefab picked by AddSwarm, or the last instance made by SpawnSwarm; AddBoss falls back
	/// to it when swarmBossPrefab is null.
	/// </summary>
	private Swarm currentSwarm;
	private Point max = new Point(0, 0);
	private Point min = new Point(0, 0);
	/// <summary>
	/// min, max and heroPoint are filled by map.GetTriggerArea in Update; heroPoint is also passed
	/// to every spawned enemy's Restart, so spawns use the hero position from the last trigger
	/// check.
	/// </summary>
	private Point heroPoint = new Point(0, 0);

	/// <summary>
	/// Gives fresh swarm and trigger lists and clears special boss units without touching any pool.
	/// </summary>
	public void Setup()
	{
		triggers = new List<Trigger>();
		swarms = new List<Swarm>();
		specialBossUnits = new Unit[0];
	}
	
	/// <summary>
	/// Falls back to a default scene name when nextDirector is empty or a single space. Records the
	/// director name, boss name and tentacle cap under keys suffixed with the hero type, and blanks
	/// the unsuffixed keys. It then loads the scene additively and empties nextDirector, so the
	/// next call falls back again unless a name is set.
	/// </summary>
	public static void LoadDirector()
	{
		if(nextDirector.Length <= 0 || nextDirector == " ")
		{
			nextDirector = "Director_Crypt_Slimes";
		}
		Debug.Log("Load Director "+nextDirector);
		
		P31Prefs.SetString("LevelSettings_DirectorName", string.Empty);
		P31Prefs.SetString("LevelSettings_DirectorName_"+Map.heroType, nextDirector);
		
		P31Prefs.SetString("LevelSettings_BossName_"+Map.heroType, nextBossName);
		P31Prefs.SetInt("LevelSettings_MaxTentacles_"+Map.heroType, maxTenticles);
		
		P31Prefs.SetString("LevelSettings_DirectorName", string.Empty);
		P31Prefs.SetString("LevelSettings_DirectorName_", string.Empty);
		
		P31Prefs.SetString("LevelSettings_BossName_", string.Empty);
		P31Prefs.SetInt("LevelSettings_MaxTentacles_", 0);
		
		// Additive loading adds the director scene to the current one rather than replacing it.
		Application.LoadLevelAdditive(nextDirector);
		nextDirector = string.Empty;
	}
	
	/// <summary>
	/// Static boss state outlives each director, so each new instance clears the swarm-boss flag,
	/// count and maximum life before anything registers a boss.
	/// </summary>
	private void Awake()
	{
		bossesActive = false;
		enemyBossLength = 0;
		maxBossLife = 1;
	}
	
	/// <summary>
	/// Runs once: fetches hero and map, and requests a boss swarm scene on boss and mini-boss level
	/// types when no boss prefab is assigned. It then seeds poolChoice and builds every pool, and
	/// disables the component so Update stays off until Activate.
	/// </summary>
	public void Initialise()
	{
		if(initialised == false)
		{
			initialised = true;
			
			hero = SingletonLoader.GetHero();
			
			Debug.Log("Initialize director + Triggers cleared ");
			triggers = new List<Trigger>();
			swarms = new List<Swarm>();
			
			map = SingletonLoader.GetMap();
			
			bool isBoss = 
			map.levelType == LevelType.TestBoss || 
			map.levelType == LevelType.RandomBoss || map.levelType == LevelType.RandomBossShopless || map.levelType == LevelType.RandomBossTJunction 
			|| map.levelType == LevelType.RandomMiniBoss0 || map.levelType == LevelType.RandomMiniBoss1 
			|| map.levelType == LevelType.DungeonMiniBoss0 || map.levelType == LevelType.DungeonMiniBoss2 
			|| map.levelType == LevelType.RandomMiniBossShop || map.levelType == LevelType.RandomMiniBossSmallShopless || map.levelType == LevelType.RandomMiniBoss1 
			|| map.levelType == LevelType.RandomBossShopless || map.levelType == LevelType.RandomBoss || map.levelType == LevelType.RandomMiniBoss0;
			

			if(swarmBossPrefab == null && isBoss)
			{
				LoadRandomBossSwarm();
			}
			
			// The integer overload excludes its upper bound, so poolChoice starts at 0 to 11;
			// AddSwarm increments it and takes it modulo 4, so the first swarm slot used is
			// random.
			poolChoice = UnityEngine.Random.Range(0, 12);

			minionChoices = new List<EnemyChoice>();
			leaderChoices = new List<EnemyChoice>();

			ChooseEnemies();
			
			// Stops Update from polling triggers until Activate turns the component back on.
			enabled = false;
		}
	}
	
	/// <summary>
	/// Registers with Scoring, re-enables the component and object, and wakes every swarm, which
	/// AddSwarm left inactive.
	/// </summary>
	public void Activate()
	{
		Scoring.RegisterDirector(this);
		
		enabled = true;
		gameObject.active = true;
		
		if(swarms != null)
		{
			for(int i = 0; i < swarms.Count; i++)
			{
				swarms[i].gameObject.SetActiveRecursively(true);
			}
		}
		else
		{
			Debug.LogError("Activate Director, No Swarms");
		}
	}
	
	/// <summary>
	/// Skips null entries, so destroyed or missing swarms are passed over.
	/// </summary>
	public void AllSwarmsAttack()
	{
		Debug.LogError("All swarms attacking.");
		if(swarms != null)
		{
			for(int i = 0; i < swarms.Count; i++)
			{
				if( swarms[i] != null )
				{
					swarms[i].Attack();
				}
			}
		}
	}
	
	public void ReplenishSwarms()
	{
		Debug.LogError("All swarms replenished.");
		if(swarms != null)
		{
			for(int i = 0; i < swarms.Count; i++)
			{
				if( swarms[i] != null )
				{
					swarms[i].Replenish();
				}
			}
		}
	}
	
	/// <summary>
	/// Each non-null swarm gets 15 more leader reinforcements and 50 more reinforcements added to
	/// whatever it already had.
	/// </summary>
	public void ReinforceSwarms()
	{
		Debug.LogError("All swarms reinforced.");
		if(swarms != null)
		{
			for(int i = 0; i < swarms.Count; i++)
			{
				if( swarms[i] != null )
				{
					swarms[i].reinforceLeaders += 15;
					swarms[i].reinforcementsCount += 50;
				}

			}
		}
	}
	
	/// <summary>
	/// Does nothing without a map. Prefers the queued nextBossName and clears it after loading.
	/// Otherwise it asks GameController for a boss name matching the level generator's tileset
	/// level type and loads the scene "Boss_" plus that name. No scene is loaded when there is no
	/// level generator.
	/// </summary>
	public void LoadRandomBossSwarm()
	{
		Map map = SingletonLoader.GetMap();
		
		if(map != null)
		{
			if(nextBossName.Length > 1)
			{
				Debug.Log("NEXT BOSS name  ********************* "+nextBossName);
				Application.LoadLevelAdditive(nextBossName);
				nextBossName = string.Empty;
			}
			else
			{
				LevelGenerator lg = 	SingletonLoader.GetLevelGenerator();
				if(lg != null)
				{
					LevelType levetType = lg.tilesetLevelType;
					
					string bossName = GameController.GetRandomBossSwarmName(levetType);
					
					Debug.Log("RANDOM NEXT BOSS name  ********************* "+bossName+"  RADNOM !!");
					
					Application.LoadLevelAdditive("Boss_"+bossName);	
				}
			}
		}
	}
	
	void Start()
	{
	}
	
	/// <summary>
	/// Unlike ReplenishSwarms, this indexes every entry without a null check, so swarms must exist
	/// and hold no nulls; it also clears the swarm-boss health flag.
	/// </summary>
	public void RestartSwarms()
	{
		for(int i = 0; i < swarms.Count; i++)
		{
			swarms[i].Replenish();
		}
		bossesActive = false;
	}

	/// <summary>
	/// Returns true only when a new entry was added, which tells ChooseEnemies to advance its pool
	/// counter. A repeated prefab keeps the pool it first got, and the given swarm prefab is
	/// pointed at that pool instead of currentPool. Both branches write the pool onto the swarm
	/// prefab and the found branch also writes it onto the enemy prefab, so these are changes to
	/// shared prefab objects.
	/// </summary>
	private bool AddChoice(ref List<EnemyChoice> choices, Enemy enemyPrefab, int count, bool hasSpawner, bool isMinion, EnemySpawnType currentPool, ref Swarm swarmPrefab)
	{
		bool foundChoice = false;
		string enemyPrefabName = enemyPrefab.name;
		for(int i=0; i < choices.Count; i++)
		{
			if(choices[i].enemyPrefabName == enemyPrefabName)
			{
				foundChoice = true;
				// An existing entry's count only grows. For example, with an entry at 16 and a
				// later minion swarm of 12 without spawners, the result is Max(16, 12+0+3) = 16;
				// with a spawner it becomes Max(16, 12+8+3) = 23.
				choices[i].enemyCount = Mathf.Max(choices[i].enemyCount, count + ( hasSpawner ? 8 : 0 ) + ( isMinion ? 3 : 1 ));
				choices[i].enemyPrefab.enemySpawnType = choices[i].enemySpawnPool;
				
				if(isMinion)
					swarmPrefab.minionSpawnPool = choices[i].enemySpawnPool;
				else
					swarmPrefab.leaderSpawnPool = choices[i].enemySpawnPool;
					
				return false;
			}
		}
		if(!foundChoice)
		{
			// New entries get the swarm's count plus 6 when a spawner is involved, e.g. 10 minions
			// with a spawner start at 16.
			choices.Add(new EnemyChoice(enemyPrefab, count + ( hasSpawner ? 6 : 0 ), currentPool));
			
			if(isMinion)
				swarmPrefab.minionSpawnPool = currentPool;
			else
				swarmPrefab.leaderSpawnPool = currentPool;
			
			return true;
		}
		return false;
	}

	//there are 4 enemy pools, these are derived from enemy choices generated 
	//by the swarm prefabs. these pools are PREPOPULATED.
	private void ChooseEnemies()
	{
		// The hero's level is needed below to average the swarm level, so it is fetched here if
		// Initialise has not done so.
		if(hero == null)
		{
			hero = SingletonLoader.GetHero();
		}
		if(!forceSwarmPrefabs)
		{
			// Integer average of world and hero level, rounded down: monster level 6 and hero
			// level 3 give 9/2 = 4.
			int monsterLevel = (GameController.GetMonsterLevel() + hero.GetLevel())/2;
			swarmPrefabs = GetSwarms(monsterLevel);
		}
		else
		{
			// Forced mode fills all four slots with the testing prefab, which may itself be null.
			swarmPrefabs = new Swarm[4];
			for(int i=0; i < swarmPrefabs.Length; i++)
			{
				swarmPrefabs[i] = testingSwarmPrefab;
			}
		}
		
		// Every pool starts as an empty array so GetEnemy and GetSizeOfPool see zero length rather
		// than null for pools this pass does not fill.
		enemiesPool1 = new Enemy[0];
		enemiesPool2 = new Enemy[0];
		enemiesPool3 = new Enemy[0];
		enemiesPool4 = new Enemy[0];
		
		enemyMaggots = new Enemy[0];
		enemyMummies = new Enemy[0];
		
		enemyMiniBoss1 = new Enemy[0];
		enemyMiniBoss2 = new Enemy[0];
		enemyMiniBoss3 = new Enemy[0];
		enemyMiniBoss4 = new Enemy[0];
		
		enemyTentacles = new Enemy[0];
		
		if(swarmPrefabs != null && swarmPrefabs.Length > 0)
		{
			// Cached lengths are zeroed here and set from the built arrays once the minion pools
			// exist.
			enemiesPool1Length = enemiesPool2Length = enemiesPool3Length = enemiesPool4Length = 0;
			
			EnemySpawnType spawnType = EnemySpawnType.None;
			
			//choosing enemy spawn type based on the pools used so far
			for(int i=0; i < swarmPrefabs.Length; i++)
			{
				// The count of distinct minion prefabs seen so far picks the pool: 0 gives Pool1,
				// 1 gives Pool2, 2 gives Pool3, more gives Pool4. Slots A, B, A, C give A to
				// Pool1, B to Pool2 and C to Pool3, and leave Pool4 empty.
				switch(minionPoolsUsed)
				{
				case 0:
					spawnType = EnemySpawnType.Pool1;
					break;
				case 1:
					spawnType = EnemySpawnType.Pool2;
					break;
				case 2:
					spawnType = EnemySpawnType.Pool3;
					break;
				default:
					spawnType = EnemySpawnType.Pool4;
					break;
				}
				//populate the minion pool
				if(swarmPrefabs[i] != null)
				{
					// The spawner bonus applies when either the minion or the leader can spawn
					// other enemies, so both prefabs of a non-null slot must be set.
					if(AddChoice(ref minionChoices, swarmPrefabs[i].minionPrefab, swarmPrefabs[i].minionsCount, (swarmPrefabs[i].minionPrefab.canSpawnOtherEnemies || swarmPrefabs[i].leaderPrefab.canSpawnOtherEnemies), true, spawnType, ref swarmPrefabs[i]))
						minionPoolsUsed++;
				}
			}
			for(int i=0; i < swarmPrefabs.Length; i++)
			{
				// Same mapping for leaders, using the separate leader counter and the four
				// mini-boss pools.
				switch(leaderPoolsUsed)
				{
				case 0:
					spawnType = EnemySpawnType.MiniBossPool1;
					break;
				case 1:
					spawnType = EnemySpawnType.MiniBossPool2;
					break;
				case 2:
					spawnType = EnemySpawnType.MiniBossPool3;
					break;
				default:
					spawnType = EnemySpawnType.MiniBossPool4;
					break;
				}
				
				//poplulate the leader pool
				if(swarmPrefabs[i] != null && AddChoice(ref leaderChoices, swarmPrefabs[i].leaderPrefab, swarmPrefabs[i].leadersCount, false, false, spawnType, ref swarmPrefabs[i]))
					leaderPoolsUsed++;

			}

			// Every slot list from GetSwarms or forced mode holds four entries, so there are at
			// most four choices and each lands in its own pool; FillPool replaces the pool array
			// outright.
			for(int i=0; i < minionChoices.Count; i++)
			{
				switch(minionChoices[i].enemySpawnPool)
				{
				case EnemySpawnType.Pool1:
					FillPool(ref enemiesPool1, EnemySpawnType.Pool1, minionChoices[i].enemyPrefab, minionChoices[i].enemyCount);
						break;
				case EnemySpawnType.Pool2:
					FillPool(ref enemiesPool2, EnemySpawnType.Pool2, minionChoices[i].enemyPrefab, minionChoices[i].enemyCount);
						break;
				case EnemySpawnType.Pool3:
					FillPool(ref enemiesPool3, EnemySpawnType.Pool3, minionChoices[i].enemyPrefab, minionChoices[i].enemyCount);
						break;
				case EnemySpawnType.Pool4:
					FillPool(ref enemiesPool4, EnemySpawnType.Pool4, minionChoices[i].enemyPrefab, minionChoices[i].enemyCount);
						break;
				}
			}
			// GetEnemy and GetSizeOfPool read these cached lengths for the minion pools, so they
			// must follow the fills.
			enemiesPool1Length = enemiesPool1.Length;
			enemiesPool2Length = enemiesPool2.Length;
			enemiesPool3Length = enemiesPool3.Length;
			enemiesPool4Length = enemiesPool4.Length;
			
			for(int i=0; i < leaderChoices.Count; i++)
			{
				switch(leaderChoices[i].enemySpawnPool)
				{
				case EnemySpawnType.MiniBossPool1:
					FillPool(ref enemyMiniBoss1, EnemySpawnType.MiniBossPool1, leaderChoices[i].enemyPrefab, leaderChoices[i].enemyCount);
						break;
				case EnemySpawnType.MiniBossPool2:
					FillPool(ref enemyMiniBoss2, EnemySpawnType.MiniBossPool2, leaderChoices[i].enemyPrefab, leaderChoices[i].enemyCount);
						break;
				case EnemySpawnType.MiniBossPool3:
					FillPool(ref enemyMiniBoss3, EnemySpawnType.MiniBossPool3, leaderChoices[i].enemyPrefab, leaderChoices[i].enemyCount);
						break;
				case EnemySpawnType.MiniBossPool4:
					FillPool(ref enemyMiniBoss4, EnemySpawnType.MiniBossPool4, leaderChoices[i].enemyPrefab, leaderChoices[i].enemyCount);
						break;
				}
			}
		}
		else
		{
			Debug.LogError("No Swarms could be found!");
		}
		
		// The static chance is set to zero when there is no maggot pool, so GetMaggotChance
		// reports zero instead of a chance with nothing to spawn.
		if(maggotPrefab != null && maggotChance > 0)
		{
			currentMaggotChance = maggotChance;
			FillPool(ref enemyMaggots, EnemySpawnType.Maggots, maggotPrefab, maxMaggotsCount);
		}
		else
		{
			currentMaggotChance = 0f;
		}

		if(mummyPrefab != null && mummyChance > 0)
		{
			currentMummyChance = mummyChance;
			FillPool(ref enemyMummies, EnemySpawnType.Mummies, mummyPrefab, maxMummiesCount);
		}
		else 
		{
			currentMummyChance = 0f;
		}
		
		// Uses the raw world monster level, not the hero-averaged level used for the swarms.
		Enemy tentaclePrefab = GetTentaclePrefab(GameController.GetMonsterLevel());
		
		if(tentaclePrefab != null)
		{
			// The tentacle pool size is the static cap that LoadDirector also saves.
			FillPool(ref enemyTentacles, EnemySpawnType.Tentacles, tentaclePrefab, maxTenticles);
		}
		
		// The inspector candidates are emptied after use; the pools already hold their own
		// instances.
		for(int i = 0; i < mapSwarmPrefabs.Length; i++)
		{
			mapSwarmPrefabs[i] = null;
		}
		
		minionChoices.Clear();
		leaderChoices.Clear();
		
		mapSwarmPrefabs = new Swarm[0];
		return;
	}
	
	/// <summary>
	/// With at least four candidates, builds a list of swarms that do not need water, ordered by
	/// level distance from level with the nearest first. The four nearest are kept and the list is
	/// padded to four by repeating from the front. For target 5 and swarms of level 4, 7, 5, the
	/// list builds [4], then [4,7], then [5,4,7], and is padded to [5,4,7,5].
	/// </summary>
	protected Swarm[] GetSwarms(int level)
	{
		if(mapSwarmPrefabs != null && mapSwarmPrefabs.Length >= 4)
		{
			List<Swarm> monsterPool = new List<Swarm>();
			for(int i = 0; i < mapSwarmPrefabs.Length; i++)
			{
				if(mapSwarmPrefabs[i] != null && !mapSwarmPrefabs[i].requiresWater)
				{
					bool swarmGreaterThanCount = false;
					for(int j = 0; j < monsterPool.Count; j++)
					{
						// A new swarm goes ahead of the first entry that is no nearer, so on equal
						// distance the later map entry comes first.
						if(Mathf.Abs(mapSwarmPrefabs[i].level - level) <= Mathf.Abs(monsterPool[j].level - level))
						{
							monsterPool.Insert(j, mapSwarmPrefabs[i]);
							swarmGreaterThanCount = true;
							break;
						}
					}
					if(!swarmGreaterThanCount)
					{
						monsterPool.Add(mapSwarmPrefabs[i]);
					}
				}
			}
			if(monsterPool.Count > 4)
			{
				monsterPool.RemoveRange(4, monsterPool.Count - 4);
			}
			// Fewer than four dry swarms are repeated in order to fill the four slots.
			for(int i = 0; monsterPool.Count > 0 && monsterPool.Count < 4; i++)
			{
				monsterPool.Add(monsterPool[i]);
			}
			// No dry candidates at all gives four null slots.
			if(monsterPool.Count == 0)
			{
				return new Swarm[4];
			}
			return monsterPool.ToArray();	
		}
		else
		{
			// Fewer than four candidates: four copies of the testing prefab, or four null slots
			// when it is unset.
			Debug.LogError("Not Enough Swarms Jerk Face!");
			if(testingSwarmPrefab != null)
			{
				List<Swarm> testingSwarms = new List<Swarm>();
				for(int i = 0; i < 4; i++)
				{
					testingSwarms.Add(testingSwarmPrefab);
				}
				return testingSwarms.ToArray();
			}

			return new Swarm[4];
		}
	}

	/// <summary>
	/// Same nearest-level ordering as GetSwarms but over water swarms only; returns the leader
	/// prefab of the nearest one, or null when there is none or the candidate array is null.
	/// </summary>
	protected Enemy GetTentaclePrefab(int level)
	{
		if(mapSwarmPrefabs != null)
		{
			List<Swarm> monsterPool = new List<Swarm>();
			for(int i = 0; i < mapSwarmPrefabs.Length; i++)
			{
				if(mapSwarmPrefabs[i] != null && mapSwarmPrefabs[i].requiresWater)
				{
					bool swarmGreaterThanCount = false;
					for(int j = 0; j < monsterPool.Count; j++)
					{
						if(Mathf.Abs(mapSwarmPrefabs[i].level - level) <= Mathf.Abs(monsterPool[j].level - level))
						{
							monsterPool.Insert(j, mapSwarmPrefabs[i]);
							swarmGreaterThanCount = true;
							break;
						}
					}
					if(!swarmGreaterThanCount)
					{
						monsterPool.Add(mapSwarmPrefabs[i]);
					}
				}
			}
			if(monsterPool.Count > 0)
			{
				return monsterPool[0].leaderPrefab;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Replaces the pool array with count fresh instances that start inactive, and so free for
	/// GetEnemy. Each is named after its pool type and index and put on the Enemies layer. The
	/// spawn type is also stamped on the prefab itself. A null prefab yields an empty pool instead.
	/// </summary>
	private void FillPool(ref Enemy[] pool, EnemySpawnType spawnType, Enemy enemyPrefab, int count)
	{
		pool = new Enemy[count];
		if(enemyPrefab != null)
		{
			enemyPrefab.enemySpawnType = spawnType;
			
			for(int i = 0; i < pool.Length; i++)
			{
				pool[i] = UnityEngine.Object.Instantiate(enemyPrefab) as Enemy;
				// An inactive GameObject is what GetEnemy treats as a free slot.
				pool[i].gameObject.SetActiveRecursively(false);
				pool[i].gameObject.name = "Pool "+spawnType +" "+pool[i].gameObject.name+" "+i;
				pool[i].enemySpawnType = spawnType;
				
				LayerMask layer = (LayerMask)LayerMask.NameToLayer("Enemies");
				// The renderer's object is moved to the Enemies layer, not the enemy's root
				// object.
				pool[i].unitRenderer.gameObject.layer = layer;
			}
		}
		else
		{
			Debug.Log("Pool with 0 length ");
			pool = new Enemy[0];
		}
	}

	/**
	 * Checks if there are tentacles in the pool
	 */
	public bool HasTentacles()
	{
		if(enemyTentacles != null && enemyTentacles.Length > 0)
		{
			return true;
		}
		return false;
	}
	
	/** Allows enemies to refuse attack if they are too close to the hero and they detect tentacles nearby */
	public bool IsTentaclesNearby(Point p)
	{
		// The test is a square, not a circle: a tentacle at x 3, z 3 counts for a point at x 4.5,
		// z 4.9, because both differences are under 2.
		if(enemyTentacles != null && enemyTentacles.Length > 0)
		{
			for(int i = 0; i < enemyTentacles.Length; i++)
			{
				if(enemyTentacles[i].gameObject.active && Mathf.Abs(enemyTentacles[i].x - p.x) < 2f && Mathf.Abs(enemyTentacles[i].z - p.z) < 2f)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/** Allows enemies to refuse attack if there are big enemies nearby */
	public bool IsGreaterEnemyNearby(Point p)
	{
		// The first leader pool uses a tighter 1.5-unit square; the other three use 2 units.
		if(enemyMiniBoss1 != null && enemyMiniBoss1.Length > 0)
		{
			for(int i = 0; i < enemyMiniBoss1.Length; i++)
			{
				if(enemyMiniBoss1[i].gameObject.active && Mathf.Abs(enemyMiniBoss1[i].x - p.x) < 1.5f && Mathf.Abs(enemyMiniBoss1[i].z - p.z) < 1.5f)
				{
					return true;
				}
			}
		}
		if(enemyMiniBoss2 != null && enemyMiniBoss2.Length > 0)
		{
			for(int i = 0; i < enemyMiniBoss2.Length; i++)
			{
				if(enemyMiniBoss2[i].gameObject.active && Mathf.Abs(enemyMiniBoss2[i].x - p.x) < 2f && Mathf.Abs(enemyMiniBoss2[i].z - p.z) < 2f)
				{
					return true;
				}
			}
		}
		if(enemyMiniBoss3 != null && enemyMiniBoss3.Length > 0)
		{
			for(int i = 0; i < enemyMiniBoss3.Length; i++)
			{
				if(enemyMiniBoss3[i].gameObject.active && Mathf.Abs(enemyMiniBoss3[i].x - p.x) < 2f && Mathf.Abs(enemyMiniBoss3[i].z - p.z) < 2f)
				{
					return true;
				}
			}
		}
		if(enemyMiniBoss4 != null && enemyMiniBoss4.Length > 0)
		{
			for(int i = 0; i < enemyMiniBoss4.Length; i++)
			{
				if(enemyMiniBoss4[i].gameObject.active && Mathf.Abs(enemyMiniBoss4[i].x - p.x) < 2f && Mathf.Abs(enemyMiniBoss4[i].z - p.z) < 2f)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Turns on the swarm-boss branch of GetBossLife, which clears the flag again when the summed
	/// boss health reaches zero.
	/// </summary>
	public void ActivateBosses()
	{
		bossesActive = true;
	}
	
	/// <summary>
	/// Skips null swarms, then disables the director object itself.
	/// </summary>
	public void Pause()
	{
		for(int i = 0; i < swarms.Count; i++)
		{
			if( swarms[i] != null )
			{
				swarms[i].gameObject.SetActiveRecursively(false);
			}
		}
		gameObject.active = false;
	}
	
	/// <summary>
	/// Same as Pause but indexes every swarm without a null check.
	/// </summary>
	public void DeactivateSwarms()
	{
		for(int i = 0; i < swarms.Count; i++)
		{
			swarms[i].gameObject.SetActiveRecursively(false);	
		}
		gameObject.active = false;
	}
	
	/// <summary>
	/// Reverses Pause; entries must be non-null.
	/// </summary>
	public void Unpause()
	{
		for(int i = 0; i < swarms.Count; i++)
		{
			swarms[i].gameObject.SetActiveRecursively(true);	
		}
		gameObject.active = true;
	}

	/// <summary>
	/// Registers a swarm made elsewhere so activation, pausing and teardown include it.
	/// </summary>
	public void AddSwarm(Swarm swarm)
	{
		swarms.Add(swarm);
	}

	/// <summary>
	/// Picks one of the four prefab slots, makes an instance at the given tile and scales its
	/// counts by the multipliers. It then restarts the instance with the total enemy count,
	/// registers it, and leaves it inactive until Activate. Returns null when no slot is accepted.
	/// </summary>
	public Swarm AddSwarm(int row, int collumn, int swarmRange, LevelSetpiece setpiece, float minionsMultiplier, float leadersMultiplier, UsableObject useUponDeath, 
	                      bool hasWater, bool canLurk, float retreatRangeMultiplier)
	{
		bool foundPrefab = false;
		
		//if spawnning in water use only water prefabs
		if(hasWater)
		{
			// On water the first slot that needs water wins: slot 0 outright, later slots only
			// with a random roll. All four slots are read, so they must be non-null here.
			if(swarmPrefabs[0].requiresWater)
			{
				currentSwarm = swarmPrefabs[0];
				foundPrefab = true;
			}
			else if(swarmPrefabs[1].requiresWater)
			{
				currentSwarm = swarmPrefabs[1];
				// Random.value lies in 0 to 1, so passing 0.15 accepts about 85 percent of the
				// time; slots 2 and 3 accept about 75 and 65 percent.
				foundPrefab = (UnityEngine.Random.value > 0.15f);
			}
			else if(swarmPrefabs[2].requiresWater)
			{
				currentSwarm = swarmPrefabs[2];
				foundPrefab = (UnityEngine.Random.value > 0.25f);
			}
			else if(swarmPrefabs[3].requiresWater)
			{
				currentSwarm = swarmPrefabs[3];
				foundPrefab = (UnityEngine.Random.value > 0.35f);
			}
		}

		// Each pass advances poolChoice, so successive swarms cycle through the slots. With
		// poolChoice at 5 it becomes 6, and 6 % 4 picks slot 2. A water prefab on dry ground is
		// rejected and the next slot is tried, for at most six passes.
		for(int i = 6; foundPrefab == false && i > 0; i--)
		{
			poolChoice++;
			switch(poolChoice % 4)
			{
			case 0:
				currentSwarm = swarmPrefabs[0];
				foundPrefab = true;
				break;
			case 1:
				currentSwarm = swarmPrefabs[1];
				foundPrefab = true;
				break;
			case 2:
				currentSwarm = swarmPrefabs[2];
				foundPrefab = true;
				break;
			default:
				currentSwarm = swarmPrefabs[3];
				foundPrefab = true;
				break;
			}
			if(currentSwarm != null && currentSwarm.requiresWater && !hasWater)
			{
				foundPrefab = false;
			}
		}
		
		if(!foundPrefab)
		{
			Debug.LogError("Did not find a swarm !!");
			return null;
		}
		else
		{
			Swarm newSwarm = UnityEngine.Object.Instantiate(currentSwarm) as Swarm;
			newSwarm.row = row;
			newSwarm.collumn = collumn;
			
			if(!canLurk)
			{
				newSwarm.canLurk = false;
			}
			
			if(minionsMultiplier >= 0)
			{
				// Minion count is scaled by a multiplier clamped to 0 to 1.4 and rounded up: 7
				// minions at 1.2 gives ceil(8.4) = 9; at 2 the clamp gives ceil(9.8) = 10. A
				// negative multiplier leaves the count as it was.
				newSwarm.minionsCount = (int)Mathf.Ceil(newSwarm.minionsCount * Mathf.Clamp(minionsMultiplier, 0f, 1.4f));
			}
			if(minionsMultiplier >= 0)
			{
				// Reinforcements use the same multiplier unclamped, e.g. 20 at 2 gives 40.
				newSwarm.reinforcementsCount = (int)Mathf.Ceil(newSwarm.reinforcementsCount * minionsMultiplier);
			}
			if(leadersMultiplier >= 0)
			{
				newSwarm.leadersCount = (int)Mathf.Ceil(newSwarm.leadersCount * leadersMultiplier);
			}
			
			// With no leaders left after scaling, no leader reinforcements are kept either.
			if(newSwarm.leadersCount == 0)
			{
				newSwarm.reinforceLeaders = 0;
			}

			// The initial minion count is not part of this total: 40 reinforcements, 2 leaders and
			// 3 leader reinforcements pass 45 to Restart.
			int totalEnemyCount = newSwarm.reinforcementsCount + newSwarm.leadersCount + newSwarm.reinforceLeaders;
			newSwarm.range = swarmRange;
			// Scales the prefab's own retreat multiplier instead of replacing it.
			newSwarm.retreatRangeMultiplier *= retreatRangeMultiplier;

			newSwarm.Restart(new Point(row, collumn), setpiece, totalEnemyCount, useUponDeath);
			swarms.Add(newSwarm);
			newSwarm.gameObject.SetActiveRecursively(false);
			return newSwarm;
		}
	}
	
	/// <summary>
	/// AddBoss prefers this prefab over currentSwarm.
	/// </summary>
	public void AddBossSwarmPrefab(Swarm bossSwarmPrefab)
	{
		swarmBossPrefab = bossSwarmPrefab;
	}
	
	/// <summary>
	/// Instantiates the boss swarm at the tile centre and builds a boss pool of one instance per
	/// leader. Maximum boss life is maxHealth times leadersCount, e.g. 500 times 2 gives 1000. It
	/// then decides where the boss swarm's minions come from. Logs and returns early when there is
	/// neither a boss prefab nor a current swarm.
	/// </summary>
	public void AddBoss(int row, int collumn, int swarmRange, LevelSetpiece setpiece, UsableObject useUponDeath)
	{
		if(swarmBossPrefab != null)
		{
			currentSwarm = swarmBossPrefab;
		}
		
		if(currentSwarm == null)
		{
			Debug.LogError("Error! There is no boss swarm prefab!");
			return;
		}
		
		Swarm newSwarm = UnityEngine.Object.Instantiate(currentSwarm) as Swarm;
		newSwarm.isBossSwarm = true;
		newSwarm.row = row;
		newSwarm.collumn = collumn;
		
		// Adding 0.5 places the swarm at the centre of its tile rather than its corner.
		newSwarm.transform.position = new Vector3(row + 0.5f, 0f, collumn + 0.5f);
		
		newSwarm.range = swarmRange;
		newSwarm.Restart(new Point(row, collumn), setpiece, newSwarm.leadersCount, useUponDeath);
		newSwarm.leaderPrefab.enemySpawnType = EnemySpawnType.Boss;
			
		maxBossLife = newSwarm.leaderPrefab.maxHealth * newSwarm.leadersCount;
		enemyBossLength = newSwarm.leadersCount;
		// Replaces any earlier boss pool; GetBossLife sums the first enemyBossLength entries of
		// it.
		FillPool(ref enemyBosses, EnemySpawnType.Boss, newSwarm.leaderPrefab, newSwarm.leadersCount);
		
		newSwarm.leaderSpawnPool = EnemySpawnType.Boss;
			
		//deactivate the bosses until the level's built
		for(int i=0; i < enemyBosses.Length; i++)
		{
			Enemy enemy = enemyBosses[i];
			
			/** So that prisoner king will not free himself when he is reactivated */
			if(enemy != null)
			{
				enemy.canDeactivateWhenOutsideView = false;
			}
			
			enemyBosses[i].gameObject.SetActiveRecursively(false);
		}
	
		Enemy minionBossPrefab = null;
		
		// A Boss leader supplies up to two minion prefabs, each pooled nine times.
		Boss boss = newSwarm.leaderPrefab as Boss;
			
		if(boss != null)
		{
			minionBossPrefab = boss.minionPrefab1;
				
			if(minionBossPrefab != null)
			{
				FillPool(ref enemyBossMinions1, EnemySpawnType.BossMinions1, minionBossPrefab, 9);			
				newSwarm.minionSpawnPool = EnemySpawnType.BossMinions1;
			}
			minionBossPrefab = boss.minionPrefab2;
				
			if(minionBossPrefab != null)
			{
				FillPool(ref enemyBossMinions2, EnemySpawnType.BossMinions2, minionBossPrefab, 9);
				// When both minion prefabs exist this second assignment wins, so the swarm draws
				// from BossMinions2 while BossMinions1 stays filled and reachable through
				// GetEnemy.
				newSwarm.minionSpawnPool = EnemySpawnType.BossMinions2;
			}
				
		}
		else
		{
			if(newSwarm.minionPrefab != null)
			{
				bool alreadyGenerated = false;
				// Reuses a pool already built for the same prefab name, from a slot's minion or
				// leader pool, when it is large enough. Slots must be non-null, and a later match
				// overrides an earlier one.
				for(int i = 0; i < swarmPrefabs.Length; i++)
				{
					if(swarmPrefabs[i].minionPrefab.name == newSwarm.minionPrefab.name)
					{
						// The pool must exceed the swarm's minion count by five: 10 boss-swarm
						// minions need a pool of at least 15.
						if(GetSizeOfPool(swarmPrefabs[i].minionSpawnPool) >= newSwarm.minionsCount + 5)
						{
							newSwarm.minionSpawnPool = swarmPrefabs[i].minionSpawnPool;
							newSwarm.minionPrefab.enemySpawnType = swarmPrefabs[i].minionSpawnPool;
							alreadyGenerated = true;
						}
					}
					if(swarmPrefabs[i].leaderPrefab.name == newSwarm.minionPrefab.name)
					{
						if(GetSizeOfPool(swarmPrefabs[i].leaderSpawnPool) >= newSwarm.minionsCount + 5)
						{
							newSwarm.minionSpawnPool = swarmPrefabs[i].leaderSpawnPool;
							newSwarm.minionPrefab.enemySpawnType = swarmPrefabs[i].leaderSpawnPool;
							alreadyGenerated = true;
						}
					}
				}
				if(!alreadyGenerated)
				{
					// No existing pool fits, so a dedicated pool of 12 is made.
					FillPool(ref enemyBossMinions1, EnemySpawnType.BossMinions1, newSwarm.minionPrefab, 12);
					newSwarm.minionSpawnPool = EnemySpawnType.BossMinions1;
					newSwarm.minionPrefab.enemySpawnType = EnemySpawnType.BossMinions1;
				}
			}
		}

		swarms.Add(newSwarm);

	}
	
	/// <summary>
	/// Each addition shortens the check interval; see CalculateTriggerRate.
	/// </summary>
	public void AddTrigger(Trigger trigger)
	{
		triggers.Add(trigger);
		CalculateTriggerRate();
	}
	
	/// <summary>
	/// Wraps the enemy in a TriggerEnemy before queueing it.
	/// </summary>
	public void AddTrigger(Enemy enemy)
	{
		triggers.Add(new TriggerEnemy(enemy));
		CalculateTriggerRate();
	}

	/// <summary>
	/// Returns remaining boss health as a fraction of maxBossLife, or 0 when no boss is tracked.
	/// For swarm bosses it sums the health of active instances only: maximum 1000 with one active
	/// boss at 300 and one inactive gives 0.3. A sum of zero or less clears the flag so later calls
	/// fall through.
	/// </summary>
	public float GetBossLife()
	{
		if(bossesActive)
		{
			totalBossLife = 0;
			
			for(int i = 0; i < enemyBossLength; i++)
			{
				if(enemyBosses[i].gameObject.active)
				{
					totalBossLife += enemyBosses[i].health;
				}
			}
			
			if(totalBossLife <= 0)
			{
				//reset
				bossesActive = false;
			}
			
			return (float)totalBossLife / (float)maxBossLife;
		}
		else if(specialBossActive)
		{
			// The maximum here is the summed health AddSpecialBoss recorded when the units were
			// added.
			if(multipleSpecialBosses)
			{
				totalBossLife = 0;
				
				for(int i = 0; i < specialBossUnits.Length; i++)
				{
					if(specialBossUnits[i].gameObject.active)
					{
						totalBossLife += specialBossUnits[i].health;
					}
				}
				
				if(totalBossLife <= 0)
				{
					//reset
					specialBossActive = false;
				}
				
				return (float)totalBossLife / (float)maxBossLife;
			}
			else if(specialBossUnit != null)
			{
				// A single special boss is measured against its own maximum health, not
				// maxBossLife.
				return (float)specialBossUnit.health / (float)specialBossUnit.maxHealth;
			}
			else
			{
				//reset
				specialBossActive = false;
			}
			
		}
		
		return 0f;
		
	}
	
	
	/// <summary>
	/// The first unit becomes the single special boss. A second one, added while the first is still
	/// alive, turns tracking into an array of both. Any further unit is appended. maxBossLife is
	/// recomputed from current health at each step: 400 health left on the first and 600 on the new
	/// one gives 1000.
	/// </summary>
	public void AddSpecialBoss(Unit bossUnit)
	{
		if(bossUnit != null)
		{
			
			if(multipleSpecialBosses)
			{
				Unit[] oldList = specialBossUnits;
				specialBossUnits = new Unit[oldList.Length + 1];
				for(int i = 0; i < oldList.Length; i++)
				{
					specialBossUnits[i] = oldList[i];
				}
				
				specialBossUnits[specialBossUnits.Length - 1] = bossUnit;
				
				maxBossLife = 0;
				
				for(int i = 0; i < specialBossUnits.Length; i++)
				{
					maxBossLife += specialBossUnits[i].health;
				}
			}
			else if(specialBossActive && specialBossUnit != null && specialBossUnit.health > 0)
			{
				multipleSpecialBosses = true;
				
				specialBossUnits = new Unit[2];
				specialBossUnits[0] = specialBossUnit;
				specialBossUnits[1] = bossUnit;
				
				maxBossLife = 0;
				
				for(int i = 0; i < specialBossUnits.Length; i++)
				{
					maxBossLife += specialBossUnits[i].health;
				}
				
			}
			else
			{
				//set this special boss as default
				specialBossActive = true;
				specialBossUnit = bossUnit;
			}
		}
	}
	
	/// <summary>
	/// With more than two tracked units, removes the given one from the array. With exactly two,
	/// the remaining one becomes the single special boss. With one, tracking is cleared only when
	/// it is that unit.
	/// </summary>
	public void RemoveSpecialBoss(Unit bossUnit)
	{
		if(bossUnit != null)
		{
			if(multipleSpecialBosses && specialBossUnits.Length > 2)
			{
				Unit[] newList = new Unit[specialBossUnits.Length - 1];
				int j = 0;
				for(int i = 0; i < specialBossUnits.Length; i++)
				{
					// The bound on j keeps the copy inside the shorter array; if the unit is not
					// in the list, the last entry is the one left out.
					if(specialBossUnits[i] != bossUnit && newList.Length > j)
					{
						newList[j] = specialBossUnits[i];
						j++;
					}
				}
				
				specialBossUnits = newList;
				
				if(specialBossUnits.Length <= 1)
				{
					multipleSpecialBosses = false;
					specialBossActive = true;
					specialBossUnit = specialBossUnits[0];
				}
			}
			else if(multipleSpecialBosses)
			{
				for(int i = 0; i < specialBossUnits.Length; i++)
				{
					// Every entry that is not the removed unit is assigned in turn, so with two
					// entries the survivor becomes the single boss.
					if(specialBossUnits[i] != bossUnit)
					{
						specialBossUnit = specialBossUnits[i];
						specialBossActive = true;
						multipleSpecialBosses = false;
					}
				}
			}
			else if(bossUnit == specialBossUnit)
			{
				specialBossUnit = null;
				specialBossActive = false;
			}
		}
	}
	
	/// <summary>
	/// Fails if the map cannot place the point, no pooled enemy is free, or Restart or map.AddEnemy
	/// refuses; the map may move spawnPoint before use.
	/// </summary>
	public bool SpawnEnemy(EnemySpawnType poolType, Point spawnPoint, Point startPoint)
	{
		if(map.AdjustSpawnLocation(ref spawnPoint) && GetEnemy(poolType))
		{
			if(currentEnemy.Restart(spawnPoint, heroPoint, startPoint, null) && map.AddEnemy(currentEnemy))
			{
				return true;
			}			
		}
		return false;	
	}
	
	/// <summary>
	/// Skips location adjustment, pops the enemy out with a first argument between 14 and 16, keeps
	/// it active off screen, and counts the spawn in Scoring.
	/// </summary>
	public bool SpawnMaggot(Point spawnPoint, EnemySpawnType poolType)
	{
		if(GetEnemy(poolType))
		{
			if(currentEnemy.Restart(spawnPoint, heroPoint, spawnPoint, null) && map.AddEnemy(currentEnemy))
			{
				Direction popDir = (Direction)UnityEngine.Random.Range(0, 9);
				currentEnemy.PopOut(14f + UnityEngine.Random.value * 2f, spawnPoint, Direction.None);
				currentEnemy.canDeactivateWhenOutsideView = false;
				Scoring.RegisterEnemySpawn();
				return true;
			}
		}
		return false;	
	}
	
	/// <summary>
	/// Like SpawnMaggot without the pop-out: stays active off screen and counts the spawn in
	/// Scoring.
	/// </summary>
	public bool SpawnMummy(Point spawnPoint, EnemySpawnType poolType)
	{
		if(GetEnemy(poolType))
		{
			if(currentEnemy.Restart(spawnPoint, heroPoint, spawnPoint, null) && map.AddEnemy(currentEnemy))
			{
				currentEnemy.canDeactivateWhenOutsideView = false;
				Scoring.RegisterEnemySpawn();
				return true;
			}
		}
		return false;	
	}	
	
	/// <summary>
	/// Instantiates a random slot among 0 to 3 and restarts it. The new swarm is not added to
	/// swarms, so Activate, Pause and DestroyEverything leave it alone.
	/// </summary>
	public bool SpawnSwarm(EnemySpawnType poolType, Point spawnPoint, Point startPoint, LevelSetpiece setPiece, int enemiesCount)
	{
		currentSwarm = UnityEngine.Object.Instantiate(swarmPrefabs[UnityEngine.Random.Range(0, 4)]) as Swarm;
		
		if(currentSwarm != null)
		{
			currentSwarm.Restart(spawnPoint, setPiece, enemiesCount, null);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// forcePosition skips the map's location adjustment; returns the enemy so the swarm can hold
	/// it, or null on any failure.
	/// </summary>
	public Enemy SpawnEnemy(EnemySpawnType poolType, Point spawnPoint, Point territoryPoint, Swarm swarm, bool forcePosition)
	{
		if((forcePosition || map.AdjustSpawnLocation(ref spawnPoint)) && GetEnemy(poolType))
		{
			if(currentEnemy.Restart(spawnPoint, heroPoint, territoryPoint, swarm) && map.AddEnemy(currentEnemy))
			{
				return currentEnemy;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Unregisters from Scoring, destroys every pool, then each swarm, and drops prefab references
	/// before destroying the director object. swarms ends up null, so the list-based methods cannot
	/// be called afterwards.
	/// </summary>
	public void DestroyEverything()
	{
		Scoring.ClearDirector();
		
		DestroyPool(ref enemiesPool1);
		DestroyPool(ref enemiesPool2);
		DestroyPool(ref enemiesPool3);
		DestroyPool(ref enemiesPool4);
		
		DestroyPool(ref enemyBosses);
		DestroyPool(ref enemyBossMinions1);
		DestroyPool(ref enemyBossMinions2);
		
		
		DestroyPool(ref enemyMiniBoss1);
		DestroyPool(ref enemyMiniBoss2);
		DestroyPool(ref enemyMiniBoss3);
		DestroyPool(ref enemyMiniBoss4);
		
		DestroyPool(ref enemyTentacles);
		
		DestroyPool(ref enemyMaggots);
		DestroyPool(ref enemyMummies);
		
		if( swarms != null )
		{
			for(int i = 0; i < swarms.Count; i++)
			{
				if( swarms[i] != null )
				{
					swarms[i].DestroySelf();
					if( swarms[i] != null )
					{
						UnityEngine.Object.Destroy(swarms[i].gameObject);
					}
				}
			}
			swarms.Clear();
		}
		
		if(swarmPrefabs != null)
		{
			for(int i=0; i < swarmPrefabs.Length; i++)
			{
				swarmPrefabs[i] = null;
			}
			
			swarmPrefabs = null;
		}
		
		swarmBossPrefab = null;
		testingSwarmPrefab = null;	
		swarmPrefabs = null;
		
		swarms = null;
		
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// Calls DestroySelf on each instance before destroying its GameObject; the array itself stays
	/// assigned.
	/// </summary>
	protected void DestroyPool(ref Enemy[] pool)
	{
		if(pool != null)
		{
			for(int i = 0; i < pool.Length; i++)
			{
				if( pool[i] != null )
				{
					pool[i].DestroySelf();	
					UnityEngine.Object.Destroy(pool[i].gameObject);
				}
			}
		}
	}

	/// <summary>
	/// The maggot and mummy chances hold the values set by the most recent ChooseEnemies, shared by
	/// all directors.
	/// </summary>
	public static float GetMaggotChance()
	{
		return currentMaggotChance;
	}
	
	public static float GetMummyChance()
	{
		return currentMummyChance;
	}

	public int GetSizeOfPool(EnemySpawnType poolType)
	{
		// Minion pools report cached lengths; the others read live arrays. The Boss and
		// BossMinions arrays are assigned only in AddBoss, and Tentacles falls to the default of
		// zero.
		switch(poolType)
		{
		case EnemySpawnType.Pool1:
			return enemiesPool1Length;
		case EnemySpawnType.Pool2:
			return enemiesPool2Length;
		case EnemySpawnType.Pool3:
			return enemiesPool3Length;
		case EnemySpawnType.Pool4:
			return enemiesPool4Length;
		case EnemySpawnType.MiniBossPool1:
			return enemyMiniBoss1.Length;
		case EnemySpawnType.MiniBossPool2:
			return enemyMiniBoss2.Length;
		case EnemySpawnType.MiniBossPool3:
			return enemyMiniBoss3.Length;
		case EnemySpawnType.MiniBossPool4:
			return enemyMiniBoss4.Length;
		case EnemySpawnType.BossMinions1:
			return enemyBossMinions1.Length;
		case EnemySpawnType.BossMinions2:
			return enemyBossMinions2.Length;
		case EnemySpawnType.Maggots:
			return enemyMaggots.Length;
		case EnemySpawnType.Mummies:
			return enemyMummies.Length;
		case EnemySpawnType.Boss:
			return enemyBosses.Length;
		default:
			return 0;
		}
	}	

	/** Checks the pool and gets the first available enemy to spawn */
	public bool GetEnemy(EnemySpawnType poolType)
	{
		// A linear scan returns the first inactive instance in currentEnemy. Nothing here marks it
		// taken, so until the caller's spawn activates it, a second call returns the same
		// instance. Returns false when the pool is exhausted or the type has no pool.
		switch(poolType)
		{
		case EnemySpawnType.Pool1:
			for(int i = 0; i < enemiesPool1Length; i++)
			{
				if(!enemiesPool1[i].gameObject.active)
				{
					currentEnemy = enemiesPool1[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Pool2:
			for(int i = 0; i < enemiesPool2Length; i++)
			{
				if(!enemiesPool2[i].gameObject.active)
				{
					currentEnemy = enemiesPool2[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Pool3:
			for(int i = 0; i < enemiesPool3Length; i++)
			{
				if(!enemiesPool3[i].gameObject.active)
				{
					currentEnemy = enemiesPool3[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Pool4:
			for(int i = 0; i < enemiesPool4Length; i++)
			{
				if(!enemiesPool4[i].gameObject.active)
				{
					currentEnemy = enemiesPool4[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.MiniBossPool1:
			for(int i = 0; i < enemyMiniBoss1.Length; i++)
			{
				if(!enemyMiniBoss1[i].gameObject.active)
				{
					currentEnemy = enemyMiniBoss1[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.MiniBossPool2:
			for(int i = 0; i < enemyMiniBoss2.Length; i++)
			{
				if(!enemyMiniBoss2[i].gameObject.active)
				{
					currentEnemy = enemyMiniBoss2[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.MiniBossPool3:
			for(int i = 0; i < enemyMiniBoss3.Length; i++)
			{
				if(!enemyMiniBoss3[i].gameObject.active)
				{
					currentEnemy = enemyMiniBoss3[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.MiniBossPool4:
			for(int i = 0; i < enemyMiniBoss4.Length; i++)
			{
				if(!enemyMiniBoss4[i].gameObject.active)
				{
					currentEnemy = enemyMiniBoss4[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.BossMinions1:
			for(int i = 0; i < enemyBossMinions1.Length; i++)
			{
				if(!enemyBossMinions1[i].gameObject.active)
				{
					currentEnemy = enemyBossMinions1[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.BossMinions2:
			for(int i = 0; i < enemyBossMinions2.Length; i++)
			{
				if(!enemyBossMinions2[i].gameObject.active)
				{
					currentEnemy = enemyBossMinions2[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Boss:
			for(int i = 0; i < enemyBosses.Length; i++)
			{
				if(!enemyBosses[i].gameObject.active)
				{
					currentEnemy = enemyBosses[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Tentacles:
			for(int i = 0; i < enemyTentacles.Length; i++)
			{
				if(!enemyTentacles[i].gameObject.active)
				{
					currentEnemy = enemyTentacles[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Maggots:
			for(int i = 0; i < enemyMaggots.Length; i++)
			{
				if(!enemyMaggots[i].gameObject.active)
				{
					currentEnemy = enemyMaggots[i];
					return true;
				}
			}
			break;
		case EnemySpawnType.Mummies:
			for(int i = 0; i < enemyMummies.Length; i++)
			{
				if(!enemyMummies[i].gameObject.active)
				{
					currentEnemy = enemyMummies[i];
					return true;
				}
			}
			break;
		default:
			return false;
		}
		return false;	
	}
	
	private void CalculateTriggerRate()
	{
		// The interval in seconds is (1 + 0.05n) / n, so a full sweep of n triggers takes about 1
		// + 0.05n seconds. Ten triggers give 0.15 s each. With none left the float division gives
		// infinity and Update stops checking.
		checkRate = (1f + triggers.Count * 0.05f) / triggers.Count;
	}
	
	void Update()
	{
		//Trigger Logic
		counter += Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		if(counter > checkRate)
		{ 
			counter = 0;
			if(triggers != null && triggers.Count > 0)
			{
				// The index advances before the check, so with several triggers the first one
				// checked is index 1.
				triggerIndex = (triggerIndex + 1) % triggers.Count;
				map.GetTriggerArea(ref min, ref max, ref heroPoint);
				// The trigger must lie strictly inside the map's trigger area and within its range
				// in Manhattan distance of the hero. Activate runs only after all the position
				// tests pass.
				if(triggers[triggerIndex].row > min.row 
					&& triggers[triggerIndex].row < max.row 
					&& triggers[triggerIndex].collumn > min.collumn 
					&& triggers[triggerIndex].collumn < max.collumn
					&& triggers[triggerIndex].range > Mathf.Abs(triggers[triggerIndex].row - heroPoint.row) + Mathf.Abs(triggers[triggerIndex].collumn - heroPoint.collumn)
					&& triggers[triggerIndex].Activate(this))
				{
					triggers.RemoveAt(triggerIndex);
					CalculateTriggerRate();
					
					// Stepping back makes the next advance land on the entry that slid into the
					// removed slot. With 5 triggers and index 2 removed, the index becomes 1 and
					// the next check hits the old index 3. Removing index 0 clamps to 0, so the
					// shifted entry waits a round.
					triggerIndex = Mathf.Clamp(triggerIndex - 1, 0, triggers.Count);
				}
			}
		}
	}
}
