/*
 * Holds the per-level state of the game map: the hero type and hero placement, the hero lights and
 * ambience, prefab pools for coins, potions and texts, lists of enemies and usable objects, and a
 * tile grid. Awake calls Initialise, which runs once per instance. When no hero type has been
 * chosen yet, it first seeds progress prefs, applies any forced levels and picks a hero type. It
 * then builds the collections, copies the starting values of the two hero lights, rolls an
 * ambience style from the map number and applies it through SetAmbienceStyle. AddSavedTexture and
 * AddSharedMaterial use lists created in Initialise, and GenerateLevel passes this map to the
 * level generator.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Map : MonoBehaviour
{
	/// <summary>
	/// Static, so the value carries over between Map instances. Initialise takes its first-time
	/// setup branch only while this is None, and that branch always ends by setting it to
	/// setHeroType or DarkRanger.
	/// </summary>
	public static HeroType heroType = HeroType.None;

	/// <summary>
	/// Static default that Initialise overrides from the stored option whenever a value of 0 or
	/// more has been saved: 1 gives true, and any other non-negative value gives false.
	/// </summary>
	public static bool showDamageTexts = true;

	private static Vector3 heroStart = Vector3.zero;

	private static float heroYEuler = 0;

	/// <summary>
	/// Initialise sets this static flag back to false on each instance's first run, so one map's
	/// setting does not carry into the next.
	/// </summary>
	private static bool setHeroPosition = false; 
	

	/// <summary>
	/// Passed to the level generator by GenerateLevel.
	/// </summary>
	public LevelType levelType = LevelType.Crypt;

	/// <summary>
	/// Inspector override that is read only while the static heroType is still None; it wins over
	/// the DarkRanger default.
	/// </summary>
	public HeroType setHeroType = HeroType.None;

	/// <summary>
	/// Copied to Director.nextDirector only in the first-time branch of Initialise, together with
	/// bossName.
	/// </summary>
	public string directorName = "Director_Crypt_Slimes";

	public string bossName = "Boss_SnakeMenBoss1";

	/// <summary>
	/// Starting style for this map. Only a starting value of Normal is rerolled at random in
	/// Initialise, so any other value set here is applied as it is.
	/// </summary>
	public AmbienceStyle ambienceStyle = AmbienceStyle.Normal;

	


	/// <summary>
	/// Both hero lights must be assigned, because Initialise reads their range, intensity and color
	/// without a null check.
	/// </summary>
	public Light heroLightEnemies;

	public Light heroLightGround;

	/// <summary>
	/// Cached copies of the light settings, taken from the lights in Initialise and then partly
	/// overwritten by SetAmbienceStyle. Only the values a style sets change; the rest keep the
	/// lights' own values.
	/// </summary>
	private float heroLightEnemiesRange;

	private float heroLightGroundRange;

	private float heroLightEnemiesIntensity;

	/// <summary>
	/// Set to true by SetAmbienceStyle for the Crypt, Tundra and Dungeon tilesets, and never set to
	/// true for any other tileset.
	/// </summary>
	private bool heroLightCorrecting;

	public Transform shadow;

	public FlashOfLight lightEffect;

	/// <summary>
	/// Some Tundra styles raise this to 4 or lower it to 2.2.
	/// </summary>
	private float heroGroundHeight = 2.0F;

	private float heroLightGroundIntensity = 1.0f;

	private Color heroLightEnemiesColor = Color.white;

	private Color heroLightGroundColor = Color.white;

	/// <summary>
	/// Filled from SingletonLoader in Initialise only when still null. It must be non-null before
	/// SetAmbienceStyle runs, because that method reads its tilesetLevelType.
	/// </summary>
	protected LevelGenerator levelGenerator;

	public Coin[] coinsGold;

	public Coin[] coinsBronze;

	public Coin[] coinsSilver;

	public Coin[] coinsGreen;

	public Coin[] coinsBlue;

	public Potion[] potionsHealth;

	public Potion[] potionsEnergy;

	public Potion[] potionsExperience;

	public Potion[] potionsDamage;

	public Potion[] potionsCrazy;

	public SwagSack[] swagSacks;

	public Ankh[] ankhs;

	public MagicRing[] magicRings;

	public DarkRangerDummy darkRangerDummy;

	public DamageText[] damageTexts;

	public TextSheet textSheet;

	public Projectile trapProjectilePrefab;

	/// <summary>
	/// De-duplicated lists, created empty in Initialise and filled by AddSavedTexture and
	/// AddSharedMaterial.
	/// </summary>
	private List<Texture> savedTextures;

	private List<Material> savedMaterials;

	private List<Point> spawnPoints;

	private Vector3 endRoomPosition = Vector3.zero;

	protected float enemyRadius = 1.0f;

	private Vector3 emitterPoint = Vector3.zero;

	/// <summary>
	/// Starts at -1, which lies outside every valid index of the tile grid.
	/// </summary>
	private int heroRow = -1;

	private int heroCollumn = -1;

	public Material waterSharedMaterial;

	protected float waterSharedMaterialOffsetx = 0;

	protected float waterSharedMaterialOffsety = 0;

	public Color waterColor = new Color(0.2F, 0.28F, 0.33F, 0.4F);

	public Color foamColor = new Color(0.3F, 0.3F, 0.3F, 0.55F);

	public Color waterSprayColor = new Color(0.3F, 0.55F, 0.65F, 1.0F);

	/// <summary>
	/// Each status text has a last-shown time, a localized string and a DamageText slot. Initialise
	/// fills the six strings through Language.Get and backdates lastCriticalTime by 0.55 seconds;
	/// the other times start at 0.
	/// </summary>
	protected float lastCriticalTime = 0;

	protected string criticalString = string.Empty;

	protected DamageText criticalText;

	protected float lastPanicTime = 0;

	protected string panicString = string.Empty;

	protected DamageText panicText;

	protected DamageText shatterText;

	protected string shatterString = string.Empty;

	protected float lastShatterTime;

	protected float lastTastyTime = 0;

	protected string tastyString = string.Empty;

	protected DamageText tastyText;

	protected float lastStunTime = 0;

	protected string stunString = string.Empty;

	protected DamageText stunText;

	protected float lastWeakenTime = 0;

	protected string weakenString = string.Empty;

	protected DamageText weakenText;

	protected float lastPickupTime;

	protected DamageText pickupText;

	protected float lastVampirismTime = 0;

	protected DamageText vampirismText;

	/// <summary>
	/// Set to true in Initialise when the ClumsyMinions perk is unlocked.
	/// </summary>
	protected bool increasedTrapDamage = false;

	
	public Item soulShardItem;

	public Item[] cheapItems;

	public Item[] items;

	public Item[] specialItems;

	private int itemIndex = 0;

	protected bool canDropAnkh = false;

	protected bool mustDropAnkh = false;

	/// <summary>
	/// Death and ankh counters. Initialise resets deathsSinceAnkh and ankhsFound to 0 and leaves
	/// the others at their current values.
	/// </summary>
	protected int deathsSinceAnkh;

	protected int deathsSinceRespawn;

	protected int deathsSinceSave;

	protected int ankhsFound;

	protected int minDeathsToAnkh;

	public int deaths;

	/// <summary>
	/// Forced progression values. They are applied only in the first-time branch of Initialise, and
	/// only when this flag is set. When a hero type already exists, Initialise clears this flag and
	/// sets forceHeroLevel to -1.
	/// </summary>
	public bool forceProgressLevels = false;

	public int forceMonsterLevel = 1;

	public int forceTreasureLevel = 1;

	public int forceItemDropLevel = 1;

	public int forceHeroLevel = 1;

	public int forceStoryMaxKnights = 2;

	public bool forceNewChests = false;

	protected SceneController sceneController;

	protected CameraController cameraController;

	protected ProjectileController projectileController;

	/// <summary>
	/// Guard that makes Initialise run its body only once per instance.
	/// </summary>
	protected bool isInitialized = false;

	private ContentController contentController;

	private List<Enemy> stoppedEnemies;

	private List<Enemy> disabledEnemies;

	/// <summary>
	/// 136 fixed offsets filled by SetupSpawnPositions, stepped through by spawnPositionIndex.
	/// </summary>
	private Point[] spawnPositions;

	private int spawnPositionIndex;

	/// <summary>
	/// Static references shared by every Map. hero is set by TryRegisterHero, or in Initialise's
	/// forced-level path.
	/// </summary>
	private static Hero hero;

	private static Hero heroInventory;

	private List<Enemy> enemies;

	private List<Enemy> greaterEnemies;

	private List<UsableObject> usableObjects;

	/// <summary>
	/// Reset to 0 whenever usableObjects is recreated.
	/// </summary>
	private int usableObjectsLength = 0;

	private List<Pickupable> pickupables;

	private List<UsableObject> traps;

	private List<BoulderTrap> boulderTraps;

	private List<UsableObject> lairDestroyables;

	private int enemiesWithBonesCount;

	private int enemiesWithoutBonesCount;

	/// <summary>
	/// Caps of 3 enemies with bones and 20 without, kept next to their running counts.
	/// </summary>
	private int maxEnemiesWithBones = 3;

	private int maxEnemiesWithoutBones = 20;

	protected float suckCounter = 0;

	private List<Trigger> triggers;

	

	private Color ambientColor;

	public Color ambientColorOriginal;

	private bool ambientColorCorrecting = false;

	private bool ambientColorCorrectingDelay = false;

	/// <summary>
	/// Allocated in Initialise as 600 by 600, which is 360,000 tile references per map.
	/// </summary>
	private Tile[,] tiles;

	/// <summary>
	/// Shared scratch fields for grid and distance arithmetic, kept as members instead of locals.
	/// </summary>
	protected int row, collumn, rowNew, collumnNew, rowOther, collumnOther;

	protected float xNew, zNew, xDiff, zDiff, radius, dist, sqrDist;

	protected float xAdjusted, zAdjusted;

	protected int tileRows, tileCollumns;

	protected float xSwarmDiff, zSwarmDiff;

	private UsableObject currentUsableObject;

	protected int frame;

	protected int heroX;

	protected int heroZ;

	protected float diffX;

	protected float diffZ;

	

	protected Point currentPoint;

	protected Point heroPoint;

	protected int attempts;

	protected Vector2 circlePoint;

	private bool bounced;

	private float xInc, zInc, t;

	private Enemy otherGreaterEnemy;

	private int potionsCount;

	private int potionsEnergyCount;

	private Director director;

	private EffectsController effectsController;

	private bool hasHit = false;

	private float sqrRange;

	private float angle;

	

	/// <summary>
	/// Runs Initialise as soon as Unity loads the component, so the collections and light settings
	/// exist before any Start method runs.
	/// </summary>
	void Awake() {
		Initialise();
	}

	/// <summary>
	/// Fills a fixed table of 136 point offsets in groups of four, alternating between the two
	/// sides along the first component and the two sides along the second. The first component
	/// ranges from -13 to 13 and the second from -11 to 14. Several offsets repeat; for example,
	/// indices 0, 52 and 96 all hold (-11,0), so stepping through the array visits them more than
	/// once.
	/// </summary>
	void SetupSpawnPositions()
	{
		spawnPositions = new  Point[136];
		spawnPositions[ 0]=new Point(-11,0);
		spawnPositions[ 1]=new Point(11,0);
		spawnPositions[ 2]=new Point(0,13);
		spawnPositions[ 3]=new Point(0,-11);
		spawnPositions[ 4]=new Point(-11,1);
		spawnPositions[ 5]=new Point(11,-1);
		spawnPositions[ 6]=new Point(-11,-1);
		spawnPositions[ 7]=new Point(11,1);
		spawnPositions[ 8]=new Point(1,13);
		spawnPositions[ 9]=new Point(1,-11);
		spawnPositions[10]=new Point(-1,13);
		spawnPositions[11]=new Point(-1,-11);
		spawnPositions[12]=new Point(-12,2);
		spawnPositions[13]=new Point(12,-2);
		spawnPositions[14]=new Point(-12,-2);
		spawnPositions[15]=new Point(12,2);
		spawnPositions[16]=new Point(2,14);
		spawnPositions[17]=new Point(2,-11);
		spawnPositions[18]=new Point(-2,14);
		spawnPositions[19]=new Point(-2,-11);
		spawnPositions[20]=new Point(-12,3);
		spawnPositions[21]=new Point(12,-3);
		spawnPositions[22]=new Point(-12,-3);
		spawnPositions[23]=new Point(12,3);
		spawnPositions[24]=new Point(3,14);
		spawnPositions[25]=new Point(3,-11);
		spawnPositions[26]=new Point(-3,14);
		spawnPositions[27]=new Point(-3,-11);
		spawnPositions[28]=new Point(-12,4);
		spawnPositions[29]=new Point(11,-4);
		spawnPositions[30]=new Point(-11,-4);
		spawnPositions[31]=new Point(12,4);
		spawnPositions[32]=new Point(4,14);
		spawnPositions[33]=new Point(4,-11);
		spawnPositions[34]=new Point(-4,14);
		spawnPositions[35]=new Point(-4,-11);
		spawnPositions[36]=new Point(-12,5);
		spawnPositions[37]=new Point(11,-5);
		spawnPositions[38]=new Point(-11,-5);
		spawnPositions[39]=new Point(12,5);
		spawnPositions[40]=new Point(5,14);
		spawnPositions[41]=new Point(5,-11);
		spawnPositions[42]=new Point(-5,14);
		spawnPositions[43]=new Point(-5,-11);
		spawnPositions[44]=new Point(-12,6);
		spawnPositions[45]=new Point(11,-6);
		spawnPositions[46]=new Point(-11,-6);
		spawnPositions[47]=new Point(12,6);
		spawnPositions[48]=new Point(6,14);
		spawnPositions[49]=new Point(6,-11);
		spawnPositions[50]=new Point(-6,14);
		spawnPositions[51]=new Point(-6,-11);
		spawnPositions[52]=new Point(-11,0);
		spawnPositions[53]=new Point(11,0);
		spawnPositions[54]=new Point(0,14);
		spawnPositions[55]=new Point(0,-11);
		spawnPositions[56]=new Point(-11,1);
		spawnPositions[57]=new Point(11,-1);
		spawnPositions[58]=new Point(-11,-1);
		spawnPositions[59]=new Point(11,1);
		spawnPositions[60]=new Point(1,14);
		spawnPositions[61]=new Point(1,-11);
		spawnPositions[62]=new Point(-1,14);
		spawnPositions[63]=new Point(-1,-11);
		spawnPositions[64]=new Point(-11,2);
		spawnPositions[65]=new Point(11,-2);
		spawnPositions[66]=new Point(-11,-2);
		spawnPositions[67]=new Point(11,2);
		spawnPositions[68]=new Point(2,14);
		spawnPositions[69]=new Point(2,-11);
		spawnPositions[70]=new Point(-2,14);
		spawnPositions[71]=new Point(-2,-11);
		spawnPositions[72]=new Point(-11,3);
		spawnPositions[73]=new Point(11,-3);
		spawnPositions[74]=new Point(-11,-3);
		spawnPositions[75]=new Point(11,3);
		spawnPositions[76]=new Point(3,14);
		spawnPositions[77]=new Point(3,-11);
		spawnPositions[78]=new Point(-3,14);
		spawnPositions[79]=new Point(-3,-11);
		spawnPositions[80]=new Point(-13,7);
		spawnPositions[81]=new Point(11,-7);
		spawnPositions[82]=new Point(-11,-7);
		spawnPositions[83]=new Point(13,7);
		spawnPositions[84]=new Point(7,14);
		spawnPositions[85]=new Point(7,-11);
		spawnPositions[86]=new Point(-7,14);
		spawnPositions[87]=new Point(-7,-11);
		spawnPositions[88]=new Point(-13,8);
		spawnPositions[89]=new Point(11,-8);
		spawnPositions[90]=new Point(-11,-8);
		spawnPositions[91]=new Point(13,8);
		spawnPositions[92]=new Point(8,14);
		spawnPositions[93]=new Point(8,-11);
		spawnPositions[94]=new Point(-8,14);
		spawnPositions[95]=new Point(-8,-11);
		spawnPositions[96]=new Point(-11,0);
		spawnPositions[97]=new Point(11,0);
		spawnPositions[98]=new Point(0,14);
		spawnPositions[99]=new Point(0,-11);
		spawnPositions[100]=new Point(-11,1);
		spawnPositions[101]=new Point(11,-1);
		spawnPositions[102]=new Point(-11,-1);
		spawnPositions[103]=new Point(11,1);
		spawnPositions[104]=new Point(1,14);
		spawnPositions[105]=new Point(1,-11);
		spawnPositions[106]=new Point(-1,14);
		spawnPositions[107]=new Point(-1,-11);
		spawnPositions[108]=new Point(-13,9);
		spawnPositions[109]=new Point(11,-9);
		spawnPositions[110]=new Point(-11,-9);
		spawnPositions[111]=new Point(13,9);
		spawnPositions[112]=new Point(9,14);
		spawnPositions[113]=new Point(9,-11);
		spawnPositions[114]=new Point(-9,14);
		spawnPositions[115]=new Point(-9,-11);
		spawnPositions[116]=new Point(-11,2);
		spawnPositions[117]=new Point(11,-2);
		spawnPositions[118]=new Point(-11,-2);
		spawnPositions[119]=new Point(11,2);
		spawnPositions[120]=new Point(2,14);
		spawnPositions[121]=new Point(2,-11);
		spawnPositions[122]=new Point(-2,14);
		spawnPositions[123]=new Point(-2,-11);
		spawnPositions[124]=new Point(-13,10);
		spawnPositions[125]=new Point(11,-10);
		spawnPositions[126]=new Point(-11,-10);
		spawnPositions[127]=new Point(13,10);
		spawnPositions[128]=new Point(10,14);
		spawnPositions[129]=new Point(10,-11);
		spawnPositions[130]=new Point(-10,14);
		spawnPositions[131]=new Point(-10,-11);
		spawnPositions[132]=new Point(-13,11);
		spawnPositions[133]=new Point(11,-11);
		spawnPositions[134]=new Point(-11,-11);
		spawnPositions[135]=new Point(13,11);
	}
	
	/// <summary>
	/// Left empty; all setup happens in Awake through Initialise.
	/// </summary>
	void Start() {
		
	}
	
	public void Initialise() {
        
		// Later calls return at once, so a second call never rebuilds the lists, rerolls the
		// ambience or reallocates the tiles.
		if (!isInitialized) {
			isInitialized = true;
			setHeroPosition = false;
			tiles = new Tile[600,600];
		
			// First-time setup for a run with no hero chosen yet. The hero type changes only at
			// the end of this branch, so the pref keys written here end in "None", for example
			// "Saved_Inventory_None".
			if (heroType == HeroType.None)
			{
				GameController.SetupInitialProgress();
				P31Prefs.SetInt("Saved_Inventory_" + heroType.ToString(), -1);
				P31Prefs.SetInt("Progress_Hero_Level_" + heroType.ToString(), 0);

				if (forceProgressLevels) {
					GameController.SetMonsterLevel(forceMonsterLevel);
					GameController.SetTreasureLevel(forceTreasureLevel);
					GameController.SetItemDropsLevel(forceItemDropLevel);
					// The hero is fetched only when the static field is empty, and its level is
					// set only if a hero was found.
					if(hero == null) {
						hero = SingletonLoader.GetHero();
					}

					if(hero != null) {
						hero.SetLevel(forceHeroLevel);
					}

					StoryController.maxKnights = forceStoryMaxKnights;

					if (forceNewChests) {
						LevelGenerator.ClearPreviousGeneration();
						P31Prefs.SetInt("LevelGenerator_ChestsOpened_" + heroType.ToString(), 0);
						P31Prefs.SetInt("LevelGenerator_ChestsOpenedSecret_" + heroType.ToString(), 0);
					}
				}

				StoryController.loadStoriesLevelName = "StorySlimes";	
				// heroType is still None inside this branch, so when setHeroType is also None the
				// hero defaults to DarkRanger.
				if(setHeroType != HeroType.None)
				{
					heroType = setHeroType;
				} else if(heroType == HeroType.None) 
				{
					heroType = HeroType.DarkRanger;
				}
				
				Director.nextDirector = directorName;
				Director.nextBossName = bossName;
			} else {
				forceHeroLevel = -1;
				forceProgressLevels = false;
				
			}
			
			contentController = SingletonLoader.GetContentController();
			
			// When no ContentController is found, the scene named after the hero type is loaded
			// additively, for example "ContentControllerDarkRanger". The field is not fetched
			// again here, so it stays null for the rest of this method.
			if(contentController == null) {
				Application.LoadLevelAdditive("ContentController" + heroType);
			}
			Math.SetupLookupTables();
			// Backdated by 0.55 seconds relative to the current time, unlike the other last-shown
			// times, which start at 0.
			lastCriticalTime = Time.time - 0.55f;
			criticalString = Language.Get("DAMAGE CRITICAL");
			stunString = Language.Get("DAMAGE STUN");
			weakenString = Language.Get("DAMAGE WEAKEN");
			panicString = Language.Get("DAMAGE PANIC");
			tastyString = Language.Get("DAMAGE TASTY");
			shatterString = Language.Get("DAMAGE SHATTER");
			// Every list is recreated empty, which drops any entries from before this first run.
			savedTextures = new List<Texture>();
			savedMaterials = new List<Material>();
			stoppedEnemies = new List<Enemy>();
			disabledEnemies = new List<Enemy>();
			enemies = new  List<Enemy>();
			greaterEnemies = new List<Enemy>();
			usableObjects = new List<UsableObject>();
			usableObjectsLength = 0;
			pickupables = new List<Pickupable>();
			traps = new List<UsableObject>();
			boulderTraps = new List<BoulderTrap>();
			lairDestroyables = new List<UsableObject>();
			
			triggers = new List<Trigger>();
			spawnPoints = new List<Point>();
			
			// This must come before SetAmbienceStyle below, because that method dereferences
			// levelGenerator.
			if(levelGenerator == null) {
				levelGenerator = SingletonLoader.GetLevelGenerator();
			}
			SetupSpawnPositions();
			// Copies the lights' Inspector values first, so that SetAmbienceStyle overwrites only
			// the fields a style names.
			heroLightGroundRange = heroLightGround.range;
			heroLightEnemiesRange = heroLightEnemies.range;
			heroLightGroundIntensity = heroLightGround.intensity;
			heroLightEnemiesIntensity = heroLightEnemies.intensity;
			heroLightGroundColor = heroLightGround.color;
			heroLightEnemiesColor = heroLightEnemies.color;
			// Default skin and emissive colors, which a style may replace. Crypt Dark, for
			// example, sets only the emissive color, so the white skin stays.
			Hero.AssignSkinColor(Color.white);
			Hero.AssignEmissiveColor(new Color(0.1F, 0.067F, 0.03F));

			int adventureCount = GameController.GetAdventureNumber();
			int mapNumber = GameController.GetMapNumber();
			// Four independent checks, each drawing a fresh Random.value, with later matches
			// overwriting earlier ones. For map 5 or above: Firey wins 50% of the time, Ethereal
			// 0.5 × 0.4 = 20%, Dark 0.5 × 0.6 × 0.2 = 6%, and Normal remains in the other 24%. On
			// map 0 only Dark can be rolled.
			if(ambienceStyle == AmbienceStyle.Normal) {
				if( (GameController.GetMapNumber() == 0 && Random.value > 0.7F) ||
				    (GameController.GetMapNumber() == 1 && Random.value > 0.9F) ||
				    (GameController.GetMapNumber() == 2 && Random.value > 0.5F) ||
				    (GameController.GetMapNumber() == 3 && Random.value > 0.6F)) {
					ambienceStyle = AmbienceStyle.Dark;
				}
				if( (GameController.GetMapNumber() == 0 && Random.value > 0.9F) ||
				    (GameController.GetMapNumber() == 1 && Random.value > 0.7F) ||
				    (GameController.GetMapNumber() == 3 && Random.value > 0.8F) ||
				    (GameController.GetMapNumber() == 4 && Random.value > 0.8F) ||
				    (GameController.GetMapNumber() >= 5 && Random.value > 0.8F)) {
					ambienceStyle = AmbienceStyle.Dark;
				}
				if( (GameController.GetMapNumber() == 1 && Random.value > 0.9F) ||
				    (GameController.GetMapNumber() == 2 && Random.value > 0.75F) ||
				    (GameController.GetMapNumber() == 4 && Random.value > 0.8F) ||
				    (GameController.GetMapNumber() >= 5 && Random.value > 0.6F)) {
					ambienceStyle = AmbienceStyle.Ethereal;
				}
				if( (GameController.GetMapNumber() == 2 && Random.value > 0.8F) ||
				    (GameController.GetMapNumber() == 3 && Random.value > 0.8F) ||
				    (GameController.GetMapNumber() == 4 && Random.value > 0.9F) ||
				    (GameController.GetMapNumber() >= 5 && Random.value > 0.5F)) {
					ambienceStyle = AmbienceStyle.Firey;
				}
			}
			
			// Applied after the roll and after the light values are cached, so the style's values
			// replace the cached ones.
			SetAmbienceStyle(ambienceStyle);
			
			
			// Uses ambientColorOriginal as SetAmbienceStyle left it. For a Dungeon Normal map no
			// color is assigned there, so the Inspector value is used.
			RenderSettings.ambientLight = ambientColor = ambientColorOriginal;
			GameController.InitializeHelp_HasPickedUpAnkh();
			deathsSinceAnkh = 0;
			ankhsFound = 0;

			if (ContentController.IsUnlocked(PerkType.ClumsyMinions)) {
				increasedTrapDamage = true;
			}

			// -1 is the default when no option has been saved, and it leaves the static
			// showDamageTexts as it is.
			int showDamageTextsPlayerPref = P31Prefs.GetInt("Options_Show_Damage_Texts", -1);
			if (showDamageTextsPlayerPref >= 0) {
				showDamageTexts = (showDamageTextsPlayerPref == 1);
			}
			
			// The material is shared, so its parameters are written only while it still has a
			// different shader. Once it uses Custom/Water, later maps leave its parameters
			// untouched.
			if (waterSharedMaterial != null)
			{
				Shader waterShader = Shader.Find("Custom/Water");
				if(waterSharedMaterial.shader != waterShader)
				{
					waterSharedMaterial.shader = waterShader;
					waterSharedMaterial.SetFloat("_Frequency", 0.3f);
					waterSharedMaterial.SetFloat("_Amplitude", 0.3f);
					waterSharedMaterial.SetFloat("_Speed", 7);
					waterSharedMaterial.SetFloat("_Zoom", 0.3f);
					waterSharedMaterial.SetVector("_Motion",new Vector4(-0.17f,0,0,0));

				}
			}
		}
	}
	
	/// <summary>
	/// Stores the style, treating None as Normal, then branches on the generator's tilesetLevelType
	/// rather than on the levelType field. Only the cached light values, ambientColorOriginal and
	/// the hero colors are written; the Light components themselves are not touched here. A tileset
	/// other than Crypt, Tundra or Dungeon changes nothing but ambienceStyle.
	/// </summary>
	protected void SetAmbienceStyle(AmbienceStyle style) {
		ambienceStyle = style;
		if (ambienceStyle == AmbienceStyle.None) {
			ambienceStyle = AmbienceStyle.Normal;
		}
		// Crypt Normal sets only the ambient color, so the lights keep the values cached from the
		// Inspector.
		if (levelGenerator.tilesetLevelType == LevelType.Crypt) {
			heroLightCorrecting = true;
			if (ambienceStyle == AmbienceStyle.Normal) {
				ambientColorOriginal = new Color(0.79F, 0.82F, 1, 1);
			}
			if (ambienceStyle == AmbienceStyle.Ethereal) {
				ambientColorOriginal = new Color(0.627451F, 0.41960785F, 0.80784315F, 1);
				heroLightEnemiesIntensity = 2.3F;
				heroLightEnemiesColor = new Color(0.7921569F, 0.9098039F, 0.41960785F);
				heroLightGroundIntensity = 2.5F;
				heroLightGroundRange = 14;
				heroLightGroundColor = new Color(0.6F, 1, 0.4F);
				Hero.AssignSkinColor(new Color(0.61960787F, 0.6784314F, 0.60784316F));
				Hero.AssignEmissiveColor(new Color(0.3019608F, 0.4627451F, 0.4392157F));
			}
			else if (ambienceStyle == AmbienceStyle.Firey) {
				ambientColorOriginal = new Color(0.85882354F, 0.5764706F, 0.3254902F, 1);
				heroLightEnemiesIntensity = 2.3F;
				heroLightEnemiesColor = new Color(0.36078432F, 0.83137256F, 0.8509804F);
				heroLightGroundIntensity = 2.5F;
				heroLightGroundRange = 12;
				heroLightGroundColor = new Color(0.4F, 0.75F, 1);
				Hero.AssignSkinColor(new Color(0.6666667F, 0.74509805F, 0.9098039F));
				Hero.AssignEmissiveColor(new Color(0.14901961F, 0.3372549F, 0.6039216F));
			}
			else if (ambienceStyle == AmbienceStyle.Dark) {
				ambientColorOriginal = new Color(0.6F, 0.7F, 1, 1);
				heroLightEnemiesIntensity = 1.5F;
				heroLightEnemiesColor = new Color(1, 0.75F, 0.33F);
				heroLightGroundIntensity = 3;
				heroLightGroundColor = new Color(1, 0.75F, 0.33F);
				Hero.AssignEmissiveColor(new Color(0.19607843F, 0.20784314F, 0.05490196F));
			}
			else if (ambienceStyle == AmbienceStyle.Creepy) {
				ambientColorOriginal = new Color(0.87F, 0.55F, 0.78F, 1);
				heroLightEnemiesIntensity = 2.5F;
				heroLightEnemiesColor = new Color(0.7F, 0.8F, 0.7F);
				heroLightGroundRange = 14;
				heroLightGroundIntensity = 3.2F;
				heroLightGroundColor = new Color(0.6F, 0.72F, 0.6F);
				Hero.AssignSkinColor(new Color(0.75F, 1, 0.9F));
				Hero.AssignEmissiveColor(new Color(0.086F, 0.12F, 0.100F));
			}
		} else if (levelGenerator.tilesetLevelType == LevelType.Tundra) {
			heroLightGroundIntensity = 0.6F;
			ambientColorOriginal = new Color(0.7F, 0.8F, 0.9F, 1);
			heroLightCorrecting = true;
			if (ambienceStyle == AmbienceStyle.Normal) {
				ambientColorOriginal = new Color(0.7F, 0.8F, 0.9F, 1);
			}
			else if (ambienceStyle == AmbienceStyle.Dark) {
				ambientColorOriginal = new Color(0.41F, 0.55F, 0.82F, 1);
				heroLightGroundIntensity = 0.73F;
				heroLightEnemiesIntensity = 2;
				Hero.AssignEmissiveColor(new Color(0.21F, 0.15F, 0.07F));
			}
			else if (ambienceStyle == AmbienceStyle.Firey) {
				ambientColorOriginal = new Color(0.75F, 0.5058824F, 0.4F, 1);
				heroLightGroundColor = new Color(0.55F, 1, 0.76F);
				heroLightEnemiesColor = new Color(1, 0.87F, 0.5F);
				heroLightGroundRange = 11;
				heroLightEnemiesRange = 11;
				heroGroundHeight = 4;
				heroLightGroundIntensity = 0.9F;
				heroLightEnemiesIntensity = 2;
				Hero.AssignEmissiveColor(new Color(0.21F, 0.26F, 0.3F));
			}
			else if (ambienceStyle == AmbienceStyle.Ethereal) {
				ambientColorOriginal = new Color(0.49803922F, 0.41F, 0.82F, 1);
				heroLightGroundColor = new Color(0.55F, 1, 0.76F);
				heroLightEnemiesColor = new Color(0.7F, 1, 0.6F);
				heroLightGroundRange = 11;
				heroLightEnemiesRange = 11;
				heroGroundHeight = 4;
				heroLightGroundIntensity = 1.3F;
				heroLightEnemiesIntensity = 2;
				Hero.AssignEmissiveColor(new Color(0.12156863F, 0.24705882F, 0.27450982F));
			}
			else if (ambienceStyle == AmbienceStyle.Creepy) {
				ambientColorOriginal = new Color(0.26F, 0.34F, 0.3F, 1);
				heroLightGroundColor = new Color(0.55F, 0.7F, 0.76F);
				heroLightEnemiesColor = new Color(1, 0.87F, 0.5F);
				heroLightGroundRange = 9;
				heroLightEnemiesRange = 11;
				heroGroundHeight = 2.2F;
				heroLightGroundIntensity = 1;
				heroLightEnemiesIntensity = 2;
				Hero.AssignEmissiveColor(new Color(0.29F, 0.31F, 0.4F));
			}
		} else if (levelGenerator.tilesetLevelType == LevelType.Dungeon) {
			heroLightEnemiesRange = 11;
			heroLightCorrecting = true;
			if (ambienceStyle == AmbienceStyle.Normal) {
				heroLightGroundIntensity = 1.7F;
				heroLightGroundRange = 16;
			}
			else if (ambienceStyle == AmbienceStyle.Ethereal) {
				ambientColorOriginal = new Color(0.60784316F, 0.5686275F, 0.8862745F, 1);
				heroLightEnemiesIntensity = 2.2F;
				heroLightEnemiesColor = new Color(0.7921569F, 0.9098039F, 0.41960785F);
				heroLightGroundIntensity = 1.35F;
				heroLightGroundRange = 17;
				heroLightGroundColor = new Color(0.6F, 1, 0.4F);
				heroLightCorrecting = true;
				Hero.AssignSkinColor(new Color(0.69803923F, 0.6784314F, 0.60784316F));
				Hero.AssignEmissiveColor(new Color(0.3019608F, 0.4627451F, 0.4392157F));
			}
			else if (ambienceStyle == AmbienceStyle.Firey) {
				ambientColorOriginal = new Color(0.85882354F, 0.5764706F, 0.3254902F, 1);
				heroLightEnemiesIntensity = 2.4F;
				heroLightEnemiesRange = 14;
				heroLightEnemiesColor = new Color(0.36078432F, 0.83137256F, 0.8509804F);
				heroLightGroundIntensity = 1.5F;
				heroLightGroundRange = 18;
				heroLightGroundColor = new Color(0.4F, 0.75F, 1);
				heroLightCorrecting = true;
				Hero.AssignSkinColor(new Color(0.81960785F, 0.92941177F, 0.627451F, 1));
				Hero.AssignEmissiveColor(new Color(0.14901961F, 0.3372549F, 0.6039216F));
			}
			else if (ambienceStyle == AmbienceStyle.Dark) {
				ambientColorOriginal = new Color(0.6F, 0.7F, 1, 1);
				heroLightEnemiesIntensity = 2.4F;
				heroLightEnemiesRange = 14;
				heroLightEnemiesColor = new Color(1, 0.75F, 0.33F);
				heroLightGroundIntensity = 1.7F;
				heroLightGroundRange = 14;
				heroLightGroundColor = new Color(1, 0.75F, 0.33F);
				heroLightCorrecting = true;
				Hero.AssignEmissiveColor(new Color(0.26666668F, 0.22352941F, 0.20784314F));
			}
			else if (ambienceStyle == AmbienceStyle.Creepy) {
				ambientColorOriginal = new Color(0.5647059F, 0.60784316F, 0.41568628F);
				heroLightEnemiesIntensity = 2.5F;
				heroLightEnemiesColor = new Color(0.72156864F, 0.6F, 0.70980394F, 1);
				heroLightGroundIntensity = 1.4F;
				heroLightGroundRange = 20;
				heroLightGroundColor = new Color(0.72156864F, 0.6F, 0.70980394F, 1);
				heroLightCorrecting = true;
				Hero.AssignSkinColor(new Color(1, 0.6862745F, 0.91764706F, 1));
				Hero.AssignEmissiveColor(new Color(0.24313726F, 0.40784314F, 0.49411765F));
			}
		}
	}
	
	/// <summary>
	/// Adds the texture only if it is not already in the list; the Contains check scans the whole
	/// list.
	/// </summary>
	public void AddSavedTexture(Texture texture) {
		if (!savedTextures.Contains(texture)) {
			savedTextures.Add(texture);
		}
	}
	
	/// <summary>
	/// Adds the material if it is absent and returns it. Otherwise it returns the stored entry that
	/// compares equal under ==, which for a UnityEngine.Object is the same instance, so the caller
	/// gets back the material it passed in.
	/// </summary>
	public Material AddSharedMaterial(Material sharedMaterial) {
		if (!savedMaterials.Contains(sharedMaterial)) {
			savedMaterials.Add(sharedMaterial);
			return sharedMaterial;
		}
		for (int i = 0; i < savedMaterials.Count; i++) {
			if (savedMaterials[i] == sharedMaterial) {
				return savedMaterials[i];
			}
		}
		return sharedMaterial;
	}
	
	/// <summary>
	/// Fetches the generator from SingletonLoader instead of using the cached levelGenerator field,
	/// and passes this map, levelType and 0.
	/// </summary>
	public void GenerateLevel() {
		LevelGenerator generator = SingletonLoader.GetLevelGenerator();
		generator.GenerateLevel( this, levelType,0 );
	}
	
	/// <summary>
	/// The static hero is set only while it is empty, so the first hero registered by any Map stays
	/// in place; Initialise's forced-level path may already have filled it.
	/// </summary>
	public void TryRegisterHero(Hero h) {
		if (hero == null) {
			Debug.Log ("Register Map Hero ");
			hero = h;
		}
	}
}
