using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds in a test what the scenes and prefabs of a level hold; they are not in this repo. An
/// object is made inactive, its inspector fields are set (Unity's serializer gives every array,
/// list and string field an empty value first), then it wakes as a scene load wakes it.
/// </summary>
static class LevelBuild
{
	public static GameObject Object(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> fields = null) where T : Component
	{
		T c = go.AddComponent<T>();
		SerializedDefaults(c);
		if (fields != null)
			fields(c);
		return c;
	}

	/// <summary>An object of a loaded scene with one component, awake.</summary>
	public static T Scene<T>(string name, Action<T> fields = null, Transform parent = null) where T : Component
	{
		GameObject go = Object(name, parent);
		T c = Add(go, fields);
		go.SetActiveRecursively(true);
		return c;
	}

	/// <summary>A prefab asset with one component: outside the scene, never awake itself.</summary>
	public static T Prefab<T>(string name, Action<T> fields = null) where T : Component
	{
		GameObject go = Object(name);
		T c = Add(go, fields);
		EngineHost.MakePrefab(go);
		return c;
	}

	public static void SerializedDefaults(Component c)
	{
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null)
					continue;
				if (f.FieldType.IsArray)
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(string))
					f.SetValue(c, "");
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
				else if (f.FieldType.IsClass && f.FieldType.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)
					&& !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
	}
}

/// <summary>
/// A Crypt level scene as the level scenes hold it (SceneController, Map, LevelGenerator with its
/// setpiece manager, ContentController, Sound, EffectsController, AuraManager, CameraController),
/// with the scenes it loads supplied when the game loads them: the projectile controller, the
/// director, the hero (a BladeMaster) and the setpieces of a test room (two start pieces, one
/// finish). The Interface, InventoryWindow and story scenes are left empty: the game reaches them
/// without their content. Fields set before Load add content to the scenes.
/// </summary>
sealed class LevelScene
{
	// The hero starts on tile (240, 63), section (80, 21); the first piece sits at section (100, 50),
	// world (300, 0, 150).
	public static readonly Vector3 HeroStart = new Vector3(240f, 0f, 63f);
	public static readonly Vector3 StartPiecePosition = new Vector3(300f, 0f, 150f);
	public const string StartPiece = "Setpiece_TestStart", OtherStartPiece = "Setpiece_TestStartB", FinishPiece = "Setpiece_TestFinish";

	public SceneController sceneController;
	public Map map;
	public Director director;
	public BladeMaster hero;
	public readonly List<string> loads = new List<string>();

	/// <summary>Settings and links of the level's objects and the scenes it loads, set before they wake.</summary>
	public Action<Director> directorFields;
	public Item[] contentItems = new Item[0];
	/// <summary>Children added to both start pieces (built inactive; see InPiece for positions).</summary>
	public Action<Transform> startPieceContent;

	/// <summary>The local position in a start piece of a world position in the level.</summary>
	public static Vector3 InPiece(float x, float z) { return new Vector3(x, 0f, z) - StartPiecePosition; }

	readonly Dictionary<string, LevelSetpiece> setpieces = new Dictionary<string, LevelSetpiece>();

	/// <summary>
	/// Sets what the menus set before a level: a new game (GameController.LoadFirstLevel), or with
	/// continued the saved one (GameController.ContinueFromSave).
	/// </summary>
	public LevelScene(bool continued = false)
	{
		UnityEngine.Random.seed = 8;
		Platform.SetPlatformSettings(ScriptableObject.CreateInstance<PlatformSettings>());
		Map.heroType = HeroType.BladeMaster;
		if (!continued)
		{
			GameController.SetupInitialProgress();
			LevelGenerator.ClearPreviousGeneration();
			Inventory.gold = 0;
		}
		GameController.generateSavedLevel = continued;
		LevelGenerator.exitRoomDoorType = DoorType.ContinueDoor;
		Interface.ClearDelegates();
		SingletonLoader.Clear();
		// The hero's level and StartWithExperience flag are statics that a new run starts with 1
		// and false; nothing else resets them (Hero.cs:180, 361).
		typeof(Hero).GetField("experienceBonus", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(Hero).GetField("levelInternal", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
	}

	/// <summary>Builds the level scene and runs its staged load until the game is unpaused.</summary>
	public LevelScene Load()
	{
		setpieces[StartPiece] = Setpiece(StartPiece, SetpieceType.StartUp);
		setpieces[OtherStartPiece] = Setpiece(OtherStartPiece, SetpieceType.StartUp);
		setpieces[FinishPiece] = Setpiece(FinishPiece, SetpieceType.FinishContinueDown);
		EngineHost.levelLoaded += SceneLoaded;

		sceneController = LevelBuild.Scene<SceneController>("SceneController", s =>
		{
			GameObject text = LevelBuild.Object("ScoringLoaderText");
			LevelBuild.Add<MeshFilter>(text);
			LevelBuild.Add<MeshRenderer>(text, r => r.material = new Material(Shader.Find("Text")));
			Camera camera = LevelBuild.Add<Camera>(LevelBuild.Object("LoaderCamera", text.transform));
			LevelBuild.Add<Sprite>(text, sprite => sprite.renderCamera = camera);
			s.scoringLoaderText = LevelBuild.Add<LoaderText>(text);
		});
		LevelBuild.Scene<LevelGenerator>("LevelGenerator", g =>
		{
			g.tilesetLevelType = LevelType.Crypt;
			g.combineChildrenUtility = LevelBuild.Add<CombineChildren>(LevelBuild.Object("Combine", g.transform));
			g.combineChildrenNoLights = LevelBuild.Add<CombineChildren>(LevelBuild.Object("CombineNoLights", g.transform));
		});
		LevelBuild.Scene<LevelSetpiecesManager>("LevelSetPieceManager", m =>
		{
			m.setpieceInfos = new SetpieceInfo[]
			{
				new SetpieceInfo(FinishPiece, SetpieceType.FinishContinueDown),
				new SetpieceInfo(StartPiece, SetpieceType.StartUp),
				new SetpieceInfo(OtherStartPiece, SetpieceType.StartUp)
			};
		});
		LevelBuild.Scene<ContentController>("ContentController", c => c.items = contentItems);
		LevelBuild.Scene<Sound>("Sound");
		LevelBuild.Scene<EffectsController>("EffectsController", e =>
		{
			foreach (FieldInfo f in typeof(EffectsController).GetFields())
				if (f.FieldType == typeof(ParticleEmitter))
					f.SetValue(e, LevelBuild.Add<ParticleEmitter>(LevelBuild.Object(f.Name, e.transform)));
			e.gibHolders = new GibHolder[] { LevelBuild.Add<GibHolder>(LevelBuild.Object("GibHolder", e.transform)) };
			// The one pool that must not be empty: an explosion takes over a busy one.
			GameObject explosion = LevelBuild.Object("Explosion", e.transform);
			Material sheet = new Material(Shader.Find("Explosion"));
			sheet.mainTexture = new Texture2D(512, 512);
			LevelBuild.Add<MeshRenderer>(explosion, r => r.material = sheet);
			LevelBuild.Add<Sprite>(explosion);
			e.explosionEffects = new Explosion[] { LevelBuild.Add<Explosion>(explosion) };
		});
		LevelBuild.Scene<AuraManager>("AuraManager", a =>
		{
			foreach (FieldInfo f in typeof(AuraManager).GetFields())
				if (f.FieldType == typeof(Aura))
				{
					GameObject aura = LevelBuild.Object(f.Name, a.transform);
					LevelBuild.Add<MeshRenderer>(aura, r => r.material = new Material(Shader.Find("Aura")));
					f.SetValue(a, LevelBuild.Add<Aura>(aura));
				}
		});
		map = LevelBuild.Scene<Map>("Map", m =>
		{
			m.levelType = LevelType.TestRoom;
			m.heroLightEnemies = LevelBuild.Add<Light>(LevelBuild.Object("HeroLightEnemies", m.transform));
			m.heroLightGround = LevelBuild.Add<Light>(LevelBuild.Object("HeroLightGround", m.transform));
			m.shadow = LevelBuild.Object("Shadow", m.transform).transform;
			GameObject flash = LevelBuild.Object("FlashOfLight", m.transform);
			LevelBuild.Add<Light>(flash);
			m.lightEffect = LevelBuild.Add<FlashOfLight>(flash);
		});
		// Made after the map, which its Awake looks up.
		LevelBuild.Scene<CameraController>("Camera", c =>
		{
			LevelBuild.Add<Camera>(c.gameObject);
			c.fadeRenderer = LevelBuild.Add<MeshRenderer>(LevelBuild.Object("Fade", c.transform), r => r.material = new Material(Shader.Find("Fade")));
		});

		for (int frame = 0; frame < 400 && (SceneController.isPaused || hero == null); frame++)
			EngineHost.Step();
		Assert.False(SceneController.isPaused, "the level finished loading");
		return this;
	}

	void SceneLoaded(string level)
	{
		loads.Add(level);
		if (level == "HeroBladeMaster")
			hero = Hero();
		else if (level.StartsWith("Director_"))
			director = LevelBuild.Scene<Director>(level, directorFields);
		else if (level == "ProjectileController_BladeMaster")
			LevelBuild.Scene<ProjectileController>(level, p => p.bladeWavePrefab = LevelBuild.Prefab<BladeWave>("BladeWave"));
		else if (setpieces.ContainsKey(level))
			LevelBuild.Scene<SetpieceHolder>(level, h => h.setpiece = setpieces[level]);
	}

	BladeMaster Hero()
	{
		GameObject go = LevelBuild.Object("HeroBladeMaster");
		LevelBuild.Add<Animation>(go);
		LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Hero")));
		BladeMaster hero = LevelBuild.Add<BladeMaster>(go, h =>
		{
			h.lastAttackObject = new AttackObject(0);
			h.unitRenderer = go.GetComponent<MeshRenderer>();
			h.leftSwipe = LevelBuild.Add<WeaponTrail>(LevelBuild.Object("LeftSwipe", go.transform));
			h.rightSwipe = LevelBuild.Add<WeaponTrail>(LevelBuild.Object("RightSwipe", go.transform));
			h.primaryWeapon = Weapon("PrimaryWeapon", go.transform);
			h.secondaryWeapon = Weapon("SecondaryWeapon", go.transform);
			h.bladeMasterSound = LevelBuild.Add<BladeMasterSound>(LevelBuild.Object("Sounds", go.transform), s => s.footsteps = new AudioClip[1]);
			h.baseWeaponItem = LevelBuild.Prefab<ItemBladeMaster>("Sword", i =>
			{
				i.itemType = ItemType.PrimaryWeapon;
				i.unlockableType = UnlockableType.Sword;
				i.heroType = HeroType.BladeMaster;
				i.damage = 3;
			});
		});
		go.SetActiveRecursively(true);
		return hero;
	}

	static Weapon Weapon(string name, Transform parent)
	{
		GameObject go = LevelBuild.Object(name, parent);
		LevelBuild.Add<MeshFilter>(go);
		LevelBuild.Add<MeshRenderer>(go);
		return LevelBuild.Add<Weapon>(go);
	}

	/// <summary>
	/// A setpiece prefab. A start piece holds a 7 by 7 block of ground sections around the hero's
	/// start (sections 78 to 84, 19 to 25; tiles 234 to 254, 57 to 77) and an exit upwards; the
	/// finish piece one section entered from below.
	/// </summary>
	LevelSetpiece Setpiece(string name, SetpieceType type)
	{
		GameObject go = LevelBuild.Object(name);
		LevelSetpiece piece = LevelBuild.Add<LevelSetpiece>(go, p => p.type = type);
		if (type == SetpieceType.StartUp)
		{
			for (int r = -22; r <= -16; r++)
				for (int c = -31; c <= -25; c++)
					Segment(go.transform, r, c);
			LevelSegment exit = Segment(go.transform, 0, 0);
			exit.isLevelEntrance = true;
			exit.levelEntranceAlignment = Direction.Up;
			if (startPieceContent != null)
				startPieceContent(go.transform);
		}
		else
			piece.entranceBottom = Segment(go.transform, 0, 0);
		EngineHost.MakePrefab(go);
		return piece;
	}

	/// <summary>Spikes (a TrapSpikes) in a start piece at a level position; they trigger on 3 by 3 tiles.</summary>
	public static TrapSpikes Spikes(Transform piece, float x, float z)
	{
		GameObject go = LevelBuild.Object("Spikes", piece);
		go.transform.localPosition = InPiece(x, z);
		Transform spikes = LevelBuild.Object("SpikesMesh", go.transform).transform;
		UsableSound sounds = LevelBuild.Add<UsableSound>(go);
		return LevelBuild.Add<TrapSpikes>(go, t =>
		{
			t.spikes = spikes;
			t.usableSound = sounds;
		});
	}

	/// <summary>Holds the stick towards +x until the hero passes x, then lets go.</summary>
	public void WalkHeroEastTo(float x)
	{
		for (int frame = 0; frame < 300 && hero.x < x; frame++)
		{
			hero.Move(true, 1f, 0f);
			EngineHost.Step();
		}
		hero.Move(false, 0f, 0f);
	}

	/// <summary>Runs frames for the given seconds of game time (which slows and speeds up).</summary>
	public static void RunFor(float seconds)
	{
		float end = Time.time + seconds;
		for (int frame = 0; frame < 5000 && Time.time < end; frame++)
			EngineHost.Step();
	}

	static LevelSegment Segment(Transform piece, int row, int collumn)
	{
		GameObject go = new GameObject("Segment " + row + " " + collumn);
		go.transform.parent = piece;
		LevelSegment s = go.AddComponent<LevelSegment>();
		s.rowX = row;
		s.collumnZ = collumn;
		return s;
	}
}

public class LevelTests : GameTest
{
	// J8: the level scene's SceneController runs the staged load (SceneController.cs:549-1028):
	// the hero scene, the director, the shop items, LevelGenerator.GenerateLevel chaining the
	// setpiece scenes (LevelGenerator.cs:188-264), population, then activation. The setpiece
	// indexes are saved for a continue (LevelGenerator.Save, :1653-1664). The Interface scene is not
	// in this repo: the level-start fade-in stops at its missing HUD (SceneController.cs:1549).
	[Fact]
	public void LevelSceneLoadsHeroGeneratesSetpiecesAndStartsPlay_NoInterfaceScene()
	{
		LevelScene level = new LevelScene().Load();

		Assert.Contains("HeroBladeMaster", level.loads);
		Assert.Contains("Setpiece_TestStart", level.loads);
		Assert.Contains("Setpiece_TestFinish", level.loads);
		Assert.Equal(2, P31Prefs.GetInt("LevelGenerator_SetpiecesCount_BladeMaster"));
		Assert.Equal(1, P31Prefs.GetInt("LevelGenerator_Setpiece_BladeMaster_0"));
		Assert.Equal(0, P31Prefs.GetInt("LevelGenerator_Setpiece_BladeMaster_1"));
		Assert.Equal(LevelScene.HeroStart, level.hero.transform.position);
		// A test room's par time is 3 minutes (LevelGenerator.CombineLevel, :1034-1080).
		Assert.Equal(3f, Scoring.GetLevelTimePar(GameController.GetAdventureNumber(), GameController.GetMapNumber()));
		Assert.True(level.hero.enabled);
		Assert.Equal(level.hero.maxHealth, level.hero.health);
		Assert.True(level.director.enabled);
	}

	// J8 rule: a new level takes, of each setpiece type, the piece used least often so far (tie:
	// the first listed) and counts the use (LevelSetpiecesManager.GetSetpieceInfoOfType,
	// LevelInformation.cs:239-312).
	[Fact]
	public void NewLevelTakesTheLeastUsedSetpieceOfTheType()
	{
		P31Prefs.SetInt("LevelGeneration_Count_" + LevelScene.StartPiece, 3);
		P31Prefs.SetInt("LevelGeneration_Count_" + LevelScene.OtherStartPiece, 2);

		LevelScene level = new LevelScene().Load();

		Assert.Contains(LevelScene.OtherStartPiece, level.loads);
		Assert.DoesNotContain(LevelScene.StartPiece, level.loads);
		Assert.Equal(3, P31Prefs.GetInt("LevelGeneration_Count_" + LevelScene.OtherStartPiece));
		Assert.Equal(2, P31Prefs.GetInt("LevelGenerator_Setpiece_BladeMaster_0"));
	}

	// J8 rule: a continued level replays the saved setpiece indexes (LevelGenerator.Save :1653-1664,
	// LoadPreviousGeneration :1533-1573, AddNewSetpiece); a save from before per-hero keys is read
	// from the shared keys, and the layout is saved again under the hero's keys.
	[Theory]
	[InlineData("_BladeMaster")]
	[InlineData("")]
	public void ContinuedLevelReplaysTheSavedSetpieces(string heroKey)
	{
		if (heroKey == "")
			P31Prefs.SetInt("LevelGenerator_SetpiecesCount_BladeMaster", -1);
		P31Prefs.SetInt("LevelGenerator_SetpiecesCount" + heroKey, 2);
		P31Prefs.SetInt("LevelGenerator_Setpiece" + heroKey + "_0", 2);
		P31Prefs.SetInt("LevelGenerator_Setpiece" + heroKey + "_1", 0);

		LevelScene level = new LevelScene(continued: true).Load();

		Assert.Contains(LevelScene.OtherStartPiece, level.loads);
		Assert.DoesNotContain(LevelScene.StartPiece, level.loads);
		Assert.Equal(2, P31Prefs.GetInt("LevelGenerator_SetpiecesCount_BladeMaster"));
		Assert.Equal(2, P31Prefs.GetInt("LevelGenerator_Setpiece_BladeMaster_0"));
		Assert.Equal(0, P31Prefs.GetInt("LevelGenerator_Setpiece_BladeMaster_1"));
	}

	static void Chest(Transform piece, string name, float x, float z, bool secret)
	{
		GameObject go = LevelBuild.Object(name, piece);
		go.transform.localPosition = LevelScene.InPiece(x, z);
		LevelBuild.Add<MeshFilter>(go);
		LevelBuild.Add<Chest>(go, c => c.secret = secret);
	}

	static Chest FindChest(string name)
	{
		foreach (Chest c in UnityEngine.Object.FindObjectsOfType(typeof(Chest)))
			if (c.name.StartsWith(name))
				return c;
		return null;
	}

	// J8 rule: opened chests are counted by kind, normal and secret (Chest.Use; LevelGenerator
	// IncreaseChestsOpen, IncreaseSecretChestsOpen, SaveChestsOpen :1633-1651, saved when the
	// inventory or shop closes), and a continued level opens that many of each kind again
	// (CalculateChests :1813-1900).
	[Fact]
	public void ContinuedLevelOpensAgainTheChestsOpenedBeforeByKind()
	{
		System.Action<Transform> chests = piece =>
		{
			Chest(piece, "ChestA", 244.5f, 60.5f, false);
			Chest(piece, "ChestB", 247.5f, 60.5f, false);
			Chest(piece, "ChestSecret", 250.5f, 60.5f, true);
		};
		new LevelScene { startPieceContent = chests }.Load();
		FindChest("ChestSecret").Use();
		FindChest("ChestA").Use();
		LevelGenerator.SaveChestsOpen();
		P31Prefs.Synchronize();

		ReloadPrefs(prefsFolder);
		new LevelScene(continued: true) { startPieceContent = chests }.Load();

		Assert.True(FindChest("ChestA").IsUsed());
		Assert.False(FindChest("ChestB").IsUsed());
		Assert.True(FindChest("ChestSecret").IsUsed());
	}

	/// <summary>A catalogue item that keeps the price and level the level asks of it.</summary>
	public class BudgetItem : ItemBladeMaster
	{
		public int askedCost = -1, askedLevel = -1;

		public override void SetupValuesAtCost(int atCost, int startLevel)
		{
			askedCost = atCost;
			askedLevel = startLevel;
			base.SetupValuesAtCost(atCost, startLevel);
		}

		public override void SetupValuesAtLevel(int level)
		{
			if (askedLevel < 0)
				askedLevel = level;
			base.SetupValuesAtLevel(level);
		}
	}

	// J8 rule: Map.CollectItems (Map.SetupAndCollisions.cs:37-95) prices the shop from the budget g = expendable
	// gold (gold + 25 per treasure level T, the inventory not yet built) + 8 L^2 (L: item drop
	// level): cheap items at g and level min(1 + (int)(g - 30)^0.35, L) + 1; quest items at level L;
	// special item i of n at (g + 50)(8 - i)/n + (g' + 5T^2 + 250) i/n with g' = g + 7 L^2, level
	// L + 1 + i. The catalogue holds one sword and one amulet.
	[Theory]
	[InlineData(0, 1, 1, 33, 2, 332, 2, 438, 3)]
	[InlineData(500, 4, 3, 703, 5, 3012, 5, 3190, 6)]
	[InlineData(100, 10, 2, 950, 11, 4000, 11, 4460, 12)]
	public void ShopItemsArePricedFromTheHerosBudget(int gold, int dropsLevel, int treasureLevel,
		int cheapCost, int cheapLevel, int weaponCost, int weaponLevel, int amuletCost, int amuletLevel)
	{
		LevelScene level = new LevelScene();
		Inventory.gold = gold;
		GameController.SetItemDropsLevel(dropsLevel);
		GameController.SetTreasureLevel(treasureLevel);
		level.contentItems = new Item[]
		{
			LevelBuild.Prefab<BudgetItem>("Sword", i => { i.itemType = ItemType.PrimaryWeapon; i.unlockableType = UnlockableType.Sword; i.heroType = HeroType.BladeMaster; i.itemDropChance = 2f; }),
			LevelBuild.Prefab<BudgetItem>("Amulet", i => { i.itemType = ItemType.Amulet; i.unlockableType = UnlockableType.Amulet; i.heroType = HeroType.BladeMaster; i.itemDropChance = 2f; })
		};
		level.Load();

		Assert.Equal(2, level.map.cheapItems.Length);
		foreach (Item cheap in level.map.cheapItems)
		{
			Assert.Equal(cheapCost, ((BudgetItem)cheap).askedCost);
			Assert.Equal(cheapLevel, ((BudgetItem)cheap).askedLevel);
		}
		foreach (Item quest in level.map.items)
			Assert.Equal(dropsLevel, ((BudgetItem)quest).askedLevel);
		Assert.Equal(2, level.map.specialItems.Length);
		Assert.Equal(ItemType.PrimaryWeapon, level.map.specialItems[0].itemType);
		Assert.Equal(weaponCost, ((BudgetItem)level.map.specialItems[0]).askedCost);
		Assert.Equal(weaponLevel, ((BudgetItem)level.map.specialItems[0]).askedLevel);
		Assert.Equal(amuletCost, ((BudgetItem)level.map.specialItems[1]).askedCost);
		Assert.Equal(amuletLevel, ((BudgetItem)level.map.specialItems[1]).askedLevel);
	}

	// J11: spikes register a trigger on the map's tile grid when their setpiece is placed
	// (TrapSpikes.Restart; Map.AddTrigger); the hero walking onto it fires the trap
	// (Map.ConstrainHeroVelocity, TriggerTrap.Activate, TrapSpikes.Use), and 1.2 s later the spikes
	// rise and hurt him for 4 + 60% of his level (Map.DamageTiles; TrapSpikes.cs:56-60, 90-104).
	[Fact]
	public void SpikesTheHeroWalksOntoHurtHimWhenTheyRise_AtHeroMove_NoInterfaceScene()
	{
		LevelScene level = new LevelScene { startPieceContent = piece => LevelScene.Spikes(piece, 243.5f, 63.5f) }.Load();
		Hero hero = level.hero;
		int full = hero.health;
		Assert.Equal(hero.maxHealth, full);

		level.WalkHeroEastTo(242.1f);
		LevelScene.RunFor(1f);
		Assert.Equal(full, hero.health);
		LevelScene.RunFor(0.5f);

		Assert.Equal(full - 4, hero.health);
	}

	static void Boulder(Transform piece, float x, float z)
	{
		GameObject go = LevelBuild.Object("Boulder", piece);
		go.transform.localPosition = LevelScene.InPiece(x, z);
		LevelBuild.Add<MeshRenderer>(go);
		Transform trigger = LevelBuild.Object("Switch", go.transform).transform;
		trigger.localPosition = new Vector3(-3f, 0f, 0f);
		BoulderSound sounds = LevelBuild.Add<BoulderSound>(go);
		LevelBuild.Add<BoulderTrap>(go, b => { b.tiggerObject = trigger; b.sound = sounds; });
	}

	// J11 rule: a released boulder rolls to a wall and, with no open way on, stops and walls off a
	// 7 by 7 square around itself (BoulderTrap.CallBack, Stop :244-261); when the hero revives
	// (Map.ReviveHero) the trap resets and that square is ground again (BoulderTrap.Reset :118-146).
	[Fact]
	public void BoulderWallsAreClearedWhereItStoppedWhenTheHeroRevives()
	{
		LevelScene level = new LevelScene { startPieceContent = piece => Boulder(piece, 246.5f, 74.5f) }.Load();
		BoulderTrap boulder = (BoulderTrap)UnityEngine.Object.FindObjectOfType(typeof(BoulderTrap));
		// Rolls +x to the room's edge; this wall closes the way back along -z there.
		level.map.MakeTileWall(251, 72);

		boulder.CallBack();
		LevelScene.RunFor(2.5f);
		Assert.True(level.map.IsTileWall(253, 74), "the boulder stopped at the edge and walled its square");
		level.map.ReviveHero();

		for (int row = 248; row <= 254; row++)
			Assert.False(level.map.IsTileWall(row, 74), "row " + row);
	}

	static ExplodingBarrel Barrel(Transform piece, float x, float z, ElementType type)
	{
		GameObject go = LevelBuild.Object("Barrel", piece);
		go.transform.localPosition = LevelScene.InPiece(x, z);
		LevelBuild.Add<MeshFilter>(go);
		LevelBuild.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Barrel")));
		UsableSound sounds = LevelBuild.Add<UsableSound>(go);
		return LevelBuild.Add<ExplodingBarrel>(go, b =>
		{
			b.barrelType = type;
			b.usableSound = sounds;
		});
	}

	// J11 rule: a used barrel swells for 0.9 s, then explodes and is gone (ExplodingBarrel.Use,
	// Animate): a fire barrel hits units within 3 for 5 + 4 x monster level fire damage times the
	// area falloff (R - d)/R (ExplodingBarrel.cs:43-52; Map.DamageArea); a barrel of another element
	// harms no one.
	[Theory]
	[InlineData(ElementType.Fire, 13)]
	[InlineData(ElementType.Physical, 0)]
	public void UsedBarrelExplodesAfterItsFuse(ElementType type, int blast)
	{
		ExplodingBarrel barrel = null;
		LevelScene level = EnemyTests.LevelWithMinions(60, 0f, piece => Barrel(piece, 246.5f, 66.5f, type), 2);
		foreach (ExplodingBarrel b in UnityEngine.Object.FindObjectsOfType(typeof(ExplodingBarrel)))
			barrel = b;
		Enemy enemy = EnemyTests.SpawnLeader(level, 248, 66);
		float reach = 3f + enemy.radius;
		float falloff = (reach - Mathf.Sqrt((enemy.x - barrel.x) * (enemy.x - barrel.x) + (enemy.z - barrel.z) * (enemy.z - barrel.z))) / reach;
		Assert.InRange(falloff, 0.1f, 0.9f);

		barrel.Use();
		LevelScene.RunFor(0.8f);
		Assert.Equal(60, enemy.health);
		Assert.True(barrel.gameObject.active);
		LevelScene.RunFor(0.15f);

		Assert.False(barrel.gameObject.active);
		Assert.Equal(60 - (int)Mathf.Round(blast * falloff), enemy.health);
	}
}
