/*
 * Keeps the state of a run in static fields that survive scene loads, and stores it through
 * P31Prefs, mostly under keys that end with the hero type, with older unsuffixed keys read as
 * fallbacks. A new run starts in LoadFirstLevel, which resets progress and calls SetNextLevelName.
 * That method asks GetNextLevelName for the next scene, director, boss, story and level
 * increments, copies them into Loader, Director, StoryController and LevelGenerator, and
 * LoadLoader then opens a loader scene for the tileset. When a map ends, LoadScoringLevel,
 * LoadVictoryLevel or LoadDefeatLevel save progress and open the scoring scene; LoadNextLevel
 * later repeats the selection with the larger mapsCompleted, while ContinueFromSave rebuilds the
 * same state from saved keys. The door methods return random level increases that depend on
 * progress.shortGame, the perk bonuses and the shared randomState, and the PlayerHelp methods keep
 * tutorial flags.
 */
using UnityEngine;

/// <summary>
/// Every member apart from the empty Start is static, so there is one copy of this state for the
/// whole game and it outlives each scene load.
/// </summary>
public class GameController : MonoBehaviour {
	
	/// <summary>
	/// Written by each adventure branch 0 to 6 of GetNextLevelName, saved by SaveProgress as 2 for
	/// FullGame, 1 for QuickGame and 0 otherwise, and restored from those numbers by LoadProgress.
	/// </summary>
	public static GameMode gameMode = GameMode.Nothing;
	/// <summary>
	/// Set true by LoadFirstLevel and false by LoadNextLevel, LoadNewContinueLevel and
	/// ContinueFromSave, so it tells whether the run is starting fresh or carrying on.
	/// </summary>
	public static bool startNewInventory = true;
	public static bool _iCloudAvailable = false;
	/// <summary>
	/// ContinueFromSave is the one place in this class that sets this true; the level-advance paths
	/// reset it to false. It marks that the coming level is rebuilt from a saved game rather than
	/// freshly chosen.
	/// </summary>
	public static bool generateSavedLevel = false;
	/// <summary>
	/// Shared progress record, created lazily by several entry points including LoadFirstLevel,
	/// SetAdventure, LoadProgress and the level getters. SetNextLevelName, GetNextLevelName,
	/// SaveProgress, LoadScoringLevel, the level setters and the door-increase methods use it
	/// without a null check, so one of the creating paths must have run first.
	/// </summary>
	private static GameProgress progress = null;
	/// <summary>
	/// Recorded by LoadScoringLevel from the exit door the player used, and returned by
	/// GetLastDoorEntered.
	/// </summary>
	private static DoorType lastDoorEntered = DoorType.ContinueDoor;
	private static string lastLevelName = string.Empty; //used to record which level just finished
	/// <summary>
	/// SetNextLevelName draws this anew as 0 to 98, after its own GetNextLevelName call. The modulo
	/// picks inside GetNextLevelName therefore use the seed drawn when the previous level was set
	/// up, while the preview in SetFollowingLevelDescription already sees the new seed.
	/// </summary>
	protected static int levelRandomSeed = 0;
	/// <summary>
	/// Selects a row of the random-door tables, 0 to 4. Only GetRandomDoorMonsterIncrease rerolls
	/// it; the treasure and item versions read whatever value it left behind.
	/// </summary>
	private static int randomState = 0;
	/// <summary>
	/// Counts the maps finished in the current adventure. LoadScoringLevel and LoadVictoryLevel
	/// increment it and copy it into progress.mapNumber, and LoadFirstLevel, SetupInitialProgress
	/// and LoadProgress reset or restore it.
	/// </summary>
	public static int mapsCompleted = 0;//used to increment MapNumber between levels
	/// <summary>
	/// CheckPlayerPrefsKey compares this with the stored PlayerPrefsKey; with the initial -1 that
	/// method only stores -1.
	/// </summary>
	private static int playerPrefsKey = -1;
	protected static bool isSetup = false;
	
	/// <summary>
	/// Text for the map after the one being set up. SetFollowingLevelDescription replaces it with a
	/// localized string, ContinueFromSave replaces it from saved prefs, and
	/// GetFollowingLevelDescription returns it.
	/// </summary>
	protected static string followingLevelDescription = "The Dungeons of Adventure";

	/// <summary>
	/// Streamer of the current level, set by RegisterSceneStreamer. LoadScoringLevel and
	/// LoadVictoryLevel unload its assets and clear it before leaving the level.
	/// </summary>
	protected static StreamAdditiveScene lastSceneStreamer = null;
	
	// Bonus variables
	private static int gamblerDoorBonus = 0;
	/// <summary>
	/// Each bonus is 0 or 1, set by AdjustDoorPerks from unlocked perks.
	/// GetTreasureDoorTreasureIncrease adds the treasure bonus (twice in short games),
	/// GetNormalDoorItemsLevelIncrease adds the adventure bonus, and the random-door treasure and
	/// item methods add the gambler bonus.
	/// </summary>
	private static int treasureDoorBonus = 0;
	private static int adventureDoorBonus = 0;
	
	/// <summary>
	/// Cached copy of the PlayerHelp_HasPickedUpAnkh pref; it stays false until
	/// InitializeHelp_HasPickedUpAnkh or SetPlayerHelp_HasPickedUpAnkh runs.
	/// </summary>
	private static bool hasPickedUpAnkh = false;
	
	/// <summary>
	/// Each bonus is overwritten with 1 when its perk is unlocked and with 0 otherwise, so repeated
	/// calls refresh the values rather than add to them. LoadFirstLevel and ContinueFromSave call
	/// it.
	/// </summary>
	private static void AdjustDoorPerks()
	{
		//Treasure bonus (should add to the current total)
		if( ContentController.IsUnlocked( PerkType.ImprovedTreasureDoor ) )
			treasureDoorBonus = 1;
		else
			treasureDoorBonus = 0;
		if( ContentController.IsUnlocked( PerkType.ImprovedAdventurersDoor ) )
			adventureDoorBonus = 1;
		else
			adventureDoorBonus = 0;
		if( ContentController.IsUnlocked( PerkType.ImprovedGamblersDoor ) )
			gamblerDoorBonus = 1;
		else
			gamblerDoorBonus = 0;
	}
	
	#region Saving and Loading Progress
	
	
	/// <summary>
	/// True when this hero's saved flag is above 0; a missing key reads as 0 and gives false.
	/// Unlike hasSavedProgress, the legacy unsuffixed flag is not consulted.
	/// </summary>
	public static bool HasSavedProgress(HeroType heroType)
	{
		return P31Prefs.GetInt("Progress_Saved_" + heroType.ToString(), 0) > 0;
	}
	
	/// <summary>
	/// The getter accepts either the legacy Progress_Saved key or this hero's key when it is above
	/// 0. Setting true writes only the hero key. Setting false also writes -1 to the legacy key, so
	/// an old save cannot keep the getter returning true.
	/// </summary>
	public static bool hasSavedProgress
	{
		get
		{
			return P31Prefs.GetInt("Progress_Saved", 0) > 0 || P31Prefs.GetInt("Progress_Saved_" + Map.heroType.ToString(), 0 ) > 0;
		}
		set
		{
			if( value )
			{				
				P31Prefs.SetInt("Progress_Saved_" + Map.heroType.ToString(), 1);
			}
			else
			{
				P31Prefs.SetInt("Progress_Saved_" + Map.heroType.ToString(), 0);
				P31Prefs.SetInt("Progress_Saved", -1);
			}
		}
	}
	
	/// <summary>
	/// Writes the same per-hero value as setting hasSavedProgress to true.
	/// </summary>
	public static void SetHasFinishedLevel()
	{
		P31Prefs.SetInt("Progress_Saved_" + Map.heroType.ToString(), 1);	
	}
	
	/// <summary>
	/// Reads the stored key, with -1 when it is missing. If it differs from playerPrefsKey and
	/// playerPrefsKey is 0 or more, the new key is stored and ContentController clears the
	/// unlockables. If playerPrefsKey is negative, that value is stored and nothing is cleared.
	/// With the initial -1, the first test fails on playerPrefsKey &gt;= 0 and the second branch
	/// stores -1.
	/// </summary>
	public static void CheckPlayerPrefsKey()
	{
		int a = P31Prefs.GetInt("PlayerPrefsKey", -1);
		if(a != playerPrefsKey && playerPrefsKey >= 0 )
		{
			//Player prefs key has been updated, reset note that the player prefs are reset
			Debug.LogError("NEW PLAYER PREFS KEY " + playerPrefsKey + "  OLD  KEY WAS " + a);
			P31Prefs.SetInt("PlayerPrefsKey" , playerPrefsKey);
			ContentController.ClearUnlockablePlayerPrefs();
		}
		else if(playerPrefsKey < 0)
		{
			//If playerPrefs has been reset, clear unlocked but keep version number.
			P31Prefs.SetInt("PlayerPrefsKey" , playerPrefsKey);			
		}
	}
	
	//Sets up first level but doesnt load it. Shows XXX_story scene.
	public static void LoadFirstLevel()
	{
		// The tooltip flags start over for a player who has never won a quest; won and lost flags
		// are kept.
		if(!GetPlayerHelp_HasWonAQuest()) DeleteTooltipProgress(); 
		
		// SetNextLevelName below reads progress without a null check, so it must exist before that
		// call.
		if(progress == null) progress = new GameProgress();
		AchievementIcons.DestroySelf();
		Scoring.RemoveAchievementTextures();
		Scoring.ClearAchievementCache();
		LevelGenerator.ClearPreviousGeneration();//setup level from quest 0 so clear monsters etc that were carried over		
		ShopKeeper.HasSavedItems = false;
		Resources.UnloadUnusedAssets();
		Interface.ClearDelegates();
		generateSavedLevel = false;
		startNewInventory = true;	
		
		// Prefs refers to the saved games of the previous hero, we need to clear them
		P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString(), -1);
		P31Prefs.SetInt("Saved_Inventory", -1);
		
		Scoring.SetInitialLevelStats();
		Scoring.SetInitialGameStats();
		Scoring.ClearLevelTimes();
		LevelGenerator.exitRoomDoorType = DoorType.ContinueDoor;
		// Resets the progress levels to 1, zeroes this hero's saved map, gold, hero level and
		// experience keys, and clears the saved flags before the first map is chosen.
		SetupInitialProgress();
		mapsCompleted = 0;			
		// With mapsCompleted at 0, this picks the adventure's first map and sets its starting
		// monster, item and treasure levels.
		SetNextLevelName();				
		// SetupInitialProgress wrote 0 to this key, so this second write is what leaves it at -1.
		P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString(), -1);
        SaveHeroType();
		Hero.ClearProgress();
			
        SaveHeroType();
		// The door bonuses are set after the load request; they are static, so they still hold in
		// the scenes that follow.
		LoadLoader();
		
		//Perk unlockables
		AdjustDoorPerks();
	}
	
	/// <summary>
	/// Only the latest streamer is kept; a second registration replaces the first without unloading
	/// it.
	/// </summary>
	public static void RegisterSceneStreamer(StreamAdditiveScene sceneStreamer)
	{
		lastSceneStreamer = sceneStreamer;
	}
	
	//Used when a level is cleared and a new level is set up for LoadLevel to use. Default is to set up a default initial new inventory game
	public static void LoadNextLevel()
	{
		// Keeps progress, levels and inventory from the finished map. LoadScoringLevel increments
		// mapsCompleted when a map is left, so SetNextLevelName then picks the following map and
		// adds its increments.
		Debug.Log("Load Next Level");
		Resources.UnloadUnusedAssets();//Assets here are explicitly loaded even though they are not loaded into a scene (e.g. tiles for a new level);
		Scoring.SetInitialLevelStats();
		Scoring.RemoveAchievementTextures();
		generateSavedLevel = false;
		startNewInventory = false;
		Interface.ClearDelegates();
		SetNextLevelName();
		LoadLoader();
	}
	
	public static void LoadNewContinueLevel()
	{
		// ContinueFromSave takes this path when no level name was saved. The next map is chosen
		// again from the restored progress, without the level-stat and delegate resets that
		// LoadNextLevel performs.
		generateSavedLevel = false;
		startNewInventory = false;
		Scoring.RemoveAchievementTextures();
		SetNextLevelName();
		LoadLoader();
		
	}
	
	/// <summary>
	/// Chooses the next map for progress.adventureNumber and mapsCompleted and copies the chosen
	/// values into the static fields of Loader, Director, StoryController and LevelGenerator. It
	/// then updates the three progress levels, draws a new levelRandomSeed and refreshes the
	/// following-level description. It needs progress to be non-null.
	/// </summary>
	protected static void SetNextLevelName()
	{	
		Debug.Log("Set Level Adventure : " + progress.adventureNumber + "  maps Completed : " + mapsCompleted);
		// wins is how often this hero has already completed this adventure; demo builds use 0 and
		// so stay on the first-play route.
		int wins = Platform.isDemo ? 0 : GetAdventureCompletedCount(Map.heroType, progress.adventureNumber);
				
		string levelName = string.Empty;
		int itemLevelInc = 0;
		int monsterLevelInc = 0;
		int maxTentacles = 0;
		int maxKnights = 0;
		// Fallback values; branches that assign no director, boss or door leave these in place.
		string nextDirector = "Director_Crypt_Slimes";
		string nextBossName = string.Empty;
		DoorType exitRoomDoor = DoorType.ContinueDoor;
		
		string nextLevelName = GetNextLevelName(progress.adventureNumber, mapsCompleted, wins, 
			ref levelName, ref nextDirector, ref nextBossName, ref itemLevelInc, ref monsterLevelInc, ref maxTentacles, ref maxKnights, true, ref exitRoomDoor );
		
		// These caps are copied after the call, so they replace any cap that GetRandomDirectorName
		// set on Director.maxTenticles inside it.
		StoryController.maxKnights = maxKnights;
		Director.maxTenticles = maxTentacles;
		
		// GetLoadingLevelName reads Loader.nextScene to choose which loader scene to open.
		Loader.nextScene = nextLevelName;
		StoryController.loadStoriesLevelName = levelName;
		Director.nextBossName = nextBossName;
		LevelGenerator.exitRoomDoorType = exitRoomDoor;
		// "Broken" comes back when no branch matched, for example the default adventure after two
		// maps, and is redirected to the macro map scene.
		if(Loader.nextScene == "Broken")
		{
			Loader.nextScene = Platform.MacroMapScene;
		}
		Debug.Log("Next Level Is  " + nextLevelName + "  " + mapsCompleted + "  doortype " + exitRoomDoor);
		
		// The first map of an adventure sets absolute levels: 2 for adventures 4 and 5, and 1 for
		// every other number, negative ones included.
		if( mapsCompleted == 0 )
		{
			if( progress.adventureNumber < 4)
			{
				SetItemDropsLevel( 1 );
				SetMonsterLevel( 1 );
				SetTreasureLevel( 1 );
			}
			else if( progress.adventureNumber >= 4 && progress.adventureNumber <= 5)
			{
				SetItemDropsLevel( 2 );
				SetMonsterLevel( 2 );
				SetTreasureLevel( 2 );
			}
			else
			{
				SetItemDropsLevel( 1 );
				SetMonsterLevel( 1 );
				SetTreasureLevel( 1 );
			}
			
		}
		else
		{
			// Later maps add the increments chosen by GetNextLevelName to the current levels.
			// Where a branch also set a level inside GetNextLevelName, the increment is added on
			// top of that value.
			SetItemDropsLevel( GetItemDropsLevel() + itemLevelInc );
			SetMonsterLevel( GetMonsterLevel() + monsterLevelInc);
			// Treasure grows by 3 - (mapsCompleted + 1) % 2. After one map, (1+1)%2 is 0, so it
			// adds 3. After two maps, 3%2 is 1, so it adds 2. The two amounts alternate from then
			// on.
			SetTreasureLevel( GetTreasureLevel() + 3 - (mapsCompleted+1)%2 );	
		}
		
		// Random.Range with ints excludes the upper bound, so the seed is 0 to 98.
		levelRandomSeed = Random.Range(0,99);
		
		// An empty director name is logged, and Director.nextDirector keeps its previous value.
		if(nextDirector.Length > 0)Director.nextDirector = nextDirector;
		else Debug.LogError("No Director Assigned");
		
		// Runs GetNextLevelName again for mapsCompleted + 1 with the new seed. Its branches write
		// gameMode and progress.shortGame, and a few call the level setters or use
		// GetRandomDirectorName's Crypt pool. This preview can therefore change those values after
		// they were set above.
		SetFollowingLevelDescription();
		
		Debug.Log("Set loader next scene " + Loader.nextScene + " Director == " + Director.nextDirector + "     adventure " + progress.adventureNumber + "  maps Completed : " + mapsCompleted + "  Wins " + GetAdventureCompletedCount(Map.heroType, progress.adventureNumber) );
		
	}
	
	/// <summary>
	/// Maps the adventure number, earlier completions (wins) and maps already finished to a scene
	/// name, which it returns. The director, boss, story, increments, caps and exit door come back
	/// through the ref parameters. Each adventure has its own fixed sequence for the first play;
	/// repeats rotate the tileset with wins % 3 (wins % 2 in adventures 5 and 6) and pick directors
	/// with UnityEngine.Random or levelRandomSeed. When an adventure's maps are used up the victory
	/// scene is returned, and unmatched combinations return "Broken".
	/// </summary>
	protected static string GetNextLevelName(int adventureNumber, int completedLevelsNumber, int wins, 
		ref string storiesName, ref string nextDirector, ref string nextBossName, 
		ref int itemLevelInc, ref int intmonsterLevelInc, 
		ref int maxTentacles, ref int maxKnights,
		bool actuallySettingValues, ref DoorType exitDoorType )
	{
		string nextLevelName =  "Broken"; //There is no Level Scene Called this!
		
		if( completedLevelsNumber == 0  )
			exitDoorType = DoorType.ContinueDoor;

		// Default increments of 3, which several adventures override at the top of their case. A
		// ref parameter is only changed where a branch writes it, so nextBossName keeps the
		// caller's empty string on maps without a boss.
		itemLevelInc = 3;
		intmonsterLevelInc = 3;

		Debug.Log("Get Next Stufff  *****************************************************   Adventure " + adventureNumber);
		
		switch(adventureNumber)
		{
			// Adventure 0 has three maps, the third ending with a boss. The first play is the
			// fixed tutorial run. Later plays rotate with wins % 3: 1 gives Dungeon, 2 gives
			// Tundra and 3 gives Crypt again.
			case 0:
			{
				progress.shortGame = false;
				gameMode = GameMode.FullGame;
				maxTentacles = 3;
				maxKnights = 2;
				
				if(wins == 0)
				{
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						PrpgHud.neverOpenedInventory = true;
						PrpgHud.hasPickedUpItem = false;
						nextDirector = "Director_Crypt_Slimes";
						storiesName = "StorySlimes";
		
						nextLevelName = "LevelTundra0_Tutorial0";
					}
					else if(completedLevelsNumber == 1)
					{
						maxTentacles = 3;
						// These absolute values are set before SetNextLevelName adds its
						// increments. The second tutorial map therefore starts at monster level 1
						// + 3 = 4, items 2 + 3 = 5 and treasure 2 + 3 = 5. The preview made while
						// the first map is set up also reaches this branch and applies these
						// values.
						SetMonsterLevel(1);
						SetItemDropsLevel(2);
						SetTreasureLevel(2);
						nextBossName = "Boss_NestsSlimes1";
						nextDirector = "Director_Crypt_Slimes";
						storiesName = "StorySlimes";
						nextLevelName = "LevelCrypt0_Tutorial1";		
						
					}
					else if(completedLevelsNumber == 2)
					{
						maxTentacles = 0;
						nextBossName = "Boss_OgreBoss1";
						nextDirector = "Director_Crypt_OgreBoss";
						storiesName = "StorySlimes";
						nextLevelName = "LevelCrypt0_TutorialBoss";	
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					
				}				
				else if(wins % 3 == 0)
				{					
					storiesName = "StorySlimes";
					// The director is drawn with UnityEngine.Random rather than levelRandomSeed,
					// so each call, the preview included, picks one of the three with equal chance
					// independently.
					switch(Random.Range(0,3))
					{
					case 0:
						nextDirector = "Director_Crypt_Slimes";
						break;
					case 1:
						nextDirector = "Director_Crypt_Slimes_Ghosts";
						break;
					default:
						nextDirector = "Director_Crypt_Slimes_Bombs";
						break;
					}
					exitDoorType = DoorType.ContinueDoor;
					if(completedLevelsNumber == 0)
					{
						maxTentacles = 3;
						nextLevelName = "LevelCrypt0";
					}
					else if(completedLevelsNumber == 1)
					{
						maxTentacles = 3;
						nextLevelName = "LevelCrypt0_Miniboss";
					}
					//Final Victory for this Adventure!
					else if(completedLevelsNumber == 2)
					{
						// On repeat plays only the third map gets the FinalDoor exit; the earlier
						// maps use ContinueDoor.
						exitDoorType = DoorType.FinalDoor;
						maxTentacles = 3;
						nextBossName = "Boss_OgreBoss3";
						nextLevelName = "LevelCrypt2";
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
				}
				else if(wins % 3 == 1)
				{			
					storiesName = "StorySlimes";
					switch(Random.Range(0,3))
					{
					case 0:
						nextDirector = "Director_Dungeon_Slimes";
						break;
					case 1:
						nextDirector = "Director_Dungeon_Bugs";
						break;
					default:
						nextDirector = "Director_Dungeon_Ghosts";
						break;
					}
					
					exitDoorType = DoorType.ContinueDoor;
					if(completedLevelsNumber == 0)
					{
						maxTentacles = 3;
						nextLevelName = "LevelDungeon0";
					}
					else if(completedLevelsNumber == 1)
					{
						maxTentacles = 3;
						nextLevelName = "LevelDungeon0_Miniboss";
					}
					//Final Victory for this Adventure!
					else if(completedLevelsNumber == 2)
					{
						exitDoorType = DoorType.FinalDoor;
						maxTentacles = 3;
						nextBossName = "Boss_OgreBoss3_Dungeon";
						nextLevelName = "LevelDungeon2";
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
				}
				else if(wins % 3 == 2)
				{			
					maxTentacles = 0;
					storiesName = "StorySlimes";
					switch(Random.Range(0,3))
					{
					case 0:
						nextDirector = "Director_Tundra_Slimes";
						break;
					case 1:
						nextDirector = "Director_Tundra_Ghosts";
						break;
					default:
						nextDirector = "Director_Tundra_Bombs";
						break;
					}
					
					exitDoorType = DoorType.ContinueDoor;
					if(completedLevelsNumber == 0)
					{
						nextLevelName = "LevelTundra0";
					}
					else if(completedLevelsNumber == 1)
					{
						nextLevelName = "LevelTundra0_Miniboss";
					}
					//Final Victory for this Adventure!
					else if(completedLevelsNumber == 2)
					{
						exitDoorType = DoorType.FinalDoor;
						nextBossName = "Boss_OgreBoss3_Tundra";
						nextLevelName = "LevelTundra2";
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
				}	
				break;
			}
			// Adventure 1 has four maps ending with a yeti boss, and the default increments are 2.
			// The first play is a fixed sequence. Repeats rotate Tundra, Dungeon and Crypt with
			// wins % 3; the Dungeon and Crypt routes take their story from the drawn director
			// through SetStoryByDirectorName, while Tundra keeps StoryLogs.
			case 1:
			{

				maxTentacles = 0;
				progress.shortGame = false;
				gameMode = GameMode.FullGame;
				storiesName = "StoryLogs";
				maxKnights = 2;
				itemLevelInc = 2;
				intmonsterLevelInc = 2;
				if(wins == 0)
				{
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextDirector = "Director_Tundra_Logs_Start";
						nextLevelName = "LevelTundra0_Logs_Start";		
						// Eight knights appear only on the opening map of the first play.
						maxKnights = 8;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 2;
						nextBossName = "Boss_TreeentBoss1";
						nextDirector = "Director_Tundra_Logs_Ghosts_Ogres";
						nextLevelName = "LevelTundra0_Logs";
					}
					else if(completedLevelsNumber == 2)
					{
						// The third map raises the item level by 4 instead of the adventure's 2.
						itemLevelInc = 4;
						
						maxKnights = 2;
						nextDirector = "Director_Tundra_Logs_Ghosts";
						nextLevelName = "LevelTundra0_MiniBoss";					
					}
					else if(completedLevelsNumber == 3)
					{
						intmonsterLevelInc = 3;
						//Blade Master gets more items
						if( Map.heroType == HeroType.BladeMaster )
							itemLevelInc = 5;
						else
							itemLevelInc = 3;
						maxKnights = 2;
						nextBossName = "Boss_YetiTundra";
						nextDirector = "Director_Tundra_Logs_Ghosts";
						nextLevelName = "LevelTundra2_YetiBoss";						
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
				}				
				else if(wins % 3 == 0)
				{							
					storiesName = "StoryLogs";
					// Random.Range(0,4) gives 0 to 3, so each director has one chance in four.
					switch(Random.Range(0,4))
					{
					case 0:
						nextDirector = "Director_Tundra_Logs";
						break;
					case 1:
						nextDirector = "Director_Tundra_Logs_Ghosts_Ogres";
						break;
					case 2:
						nextDirector = "Director_Tundra_Bugs_Ghosts";
						break;
					default:
						nextDirector = "Director_Tundra_Logs_Ghosts";
						break;
					}
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelTundra0";
						maxKnights = 3;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 2;
						nextBossName = "Boss_TreeentBoss1";
						nextLevelName = "LevelTundra0_MiniBoss";
					}
					else if(completedLevelsNumber == 2)
					{
						itemLevelInc = 4;
						maxKnights = 2;
						nextDirector = "Director_Tundra_Logs_Ghosts";
						nextLevelName = "LevelTundra0";
						
					}
					else if(completedLevelsNumber == 3)
					{
						intmonsterLevelInc = 3;
						itemLevelInc = 3;
						maxKnights = 2;
						nextBossName = "Boss_YetiTundra";
						nextDirector = "Director_Tundra_Gremlins";
						nextLevelName = "LevelTundra2_YetiBoss";						
					}
					//Final Victory for this Adventure!
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}					
				}					
				else if(wins % 3 == 1)
				{					
					switch(Random.Range(0,4))
					{
					case 0:
						nextDirector = "Director_Dungeon_Bugs";
						break;
					case 1:
						nextDirector = "Director_Dungeon_Bombs_Ghosts";
						break;
					case 2:
						nextDirector = "Director_Dungeon_Slimes";
						break;
					default:
						nextDirector = "Director_Dungeon_Ghosts";
						break;
					}
					maxTentacles = 2;
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelDungeon0";
						maxKnights = 2;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 2;
						nextDirector = "Director_Dungeon_Snakemen";
						nextBossName = "Boss_SnakemenBoss2";
						nextLevelName = "LevelDungeon0_MiniBoss";
					}
					else if(completedLevelsNumber == 2)
					{
						itemLevelInc = 4;
						maxKnights = 2;
						maxTentacles = 1;
						nextLevelName = "LevelDungeon0_MiniBoss";
					}
					else if(completedLevelsNumber == 3)
					{
						intmonsterLevelInc = 3;
						itemLevelInc = 3;
						maxTentacles = 0;
						maxKnights = 2;
						nextBossName = "Boss_YetiDungeon";
						nextDirector = "Director_Dungeon_Snakemen";
						nextLevelName = "LevelDungeon2";						
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					
					// Replaces StoryLogs with the story that matches the drawn director; for
					// example "Director_Dungeon_Snakemen" gives StorySnakemen.
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}
				else if(wins % 3 == 2)
				{
					switch(Random.Range(0,5))
					{
					case 0:
						nextDirector = "Director_Crypt_Bugs";
						break;
					case 1:
						nextDirector = "Director_Crypt_Bombs_Ghosts";
						break;
					case 2:
						nextDirector = "Director_Crypt_Slimes";
						break;
					case 3:
						nextDirector = "Director_Crypt_Slimes_Ghosts";
						break;
					default:
						nextDirector = "Director_Crypt_Ghosts";
						break;
					}
					maxTentacles = 3;
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelCrypt0";
						maxKnights = 2;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 1;
						nextBossName = "Boss_OgreBoss1";
						nextLevelName = "LevelCrypt0_MiniBoss";
					}
					else if(completedLevelsNumber == 2)
					{
						itemLevelInc = 4;
						maxKnights = 2;
						maxTentacles = 1;
						nextLevelName = "LevelCrypt0";
					}
					else if(completedLevelsNumber == 3)
					{
						intmonsterLevelInc = 3;
						itemLevelInc = 3;
						maxKnights = 2;
						maxTentacles = 0;
						nextBossName = "Boss_YetiCrypt";
						nextLevelName = "LevelCrypt2";						
					}
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}
				break;
			}
			// Adventure 2 is a quick game of four maps ending with a lich lord. Directors are
			// picked with levelRandomSeed modulo the number of options; a seed of 57, for example,
			// gives 57 % 4 = 1 and the Slimes variant on the second map of the first play.
			case 2:
			{
				progress.shortGame = true;
				gameMode = GameMode.QuickGame;
				storiesName = "StoryMummies";
				maxKnights = 1;
				if(wins == 0)
				{
					if(completedLevelsNumber == 0)
					{
						nextBossName = "Boss_MummyKings_Start";
						maxKnights = 2;
						exitDoorType = DoorType.ContinueDoor;
						nextDirector = "Director_Crypt_Mummies_Start";
						maxTentacles = 2;
						nextLevelName = "LevelCrypt0_Mummies_Start";		
					}
					else if(completedLevelsNumber == 1)
					{
						switch(levelRandomSeed % 4 )
						{
						case 0:
							nextDirector = "Director_Crypt_Mummies_Ghosts";
							break;
						case 1:
							nextDirector = "Director_Crypt_Mummies_Slimes";
							break;
						case 2:
							nextDirector = "Director_Crypt_Mummies_Bugs";
							break;
						default:
							nextDirector = "Director_Crypt_Mummies_Bombs";
							break;
						}
						maxTentacles = 2;
						nextLevelName = "LevelCrypt0";
					}		
					else if(completedLevelsNumber == 2)
					{
						maxTentacles = 1;
						maxKnights = 1;
						switch(levelRandomSeed % 4 )
						{
						case 0:
							nextDirector = "Director_Crypt_Mummies_Ghosts";
							break;
						case 1:
							nextDirector = "Director_Crypt_Mummies_Slimes";
							break;
						case 2:
							nextDirector = "Director_Crypt_Mummies_Bugs";
							break;
						default:
							nextDirector = "Director_Crypt_Mummies_Bombs";
							break;
						}					
						nextBossName = "Boss_MummyKings1";
						nextLevelName = "LevelCrypt0_MiniBoss";						
					}			
					else if(completedLevelsNumber == 3)
					{
						// This branch only runs when wins is 0, so wins % 3 is 0 and the Crypt
						// lich lord is chosen. levelRandomSeed % 2 then picks Beholders for even
						// seeds and Bombs for odd ones.
						if(wins % 3 == 0)
						{
							maxKnights = 1;	
							switch(levelRandomSeed % 2 )
							{
							case 0:
								nextDirector = "Director_Crypt_Mummies_Beholders";
								break;
							default:
								nextDirector = "Director_Crypt_Mummies_Bombs";
								break;
							}
							nextLevelName = "LevelCrypt2_LichLordBoss";
							nextBossName = "Boss_LichLordCrypt";
						}
						else if(wins % 3 == 1)
						{
							maxKnights = 1;	
							switch(levelRandomSeed % 3 )
							{
							case 0:
								nextDirector = "Director_Tundra_Gremlins_Beholders";
								break;
							case 1:
								nextDirector = "Director_Tundra_Logs";
								break;
							default:
								nextDirector = "Director_Tundra_Ghosts_Beholders";
								break;
							}													
							nextLevelName = "LevelTundra2";
							nextBossName = "Boss_LichLordTundra";
						}
						else
						{
							maxKnights = 1;	
							switch(levelRandomSeed % 3 )
							{
							case 0:
								nextDirector = "Director_Dungeon_Gremlins_Beholders";
								break;
							case 1:
								nextDirector = "Director_Dungeon_Bugs_Snakemen";
								break;
							default:
								nextDirector = "Director_Dungeon_Gremlins_Ghosts";
								break;
							}
							nextLevelName = "LevelDungeon2";							
							nextBossName = "Boss_LichLordDungeon";
						}
					}
					//Final Victory for this Adventure!
					else
					{
						nextLevelName = Platform.VictoryScene;
					}							
				}				
				else if(wins % 3 == 0)
				{
					maxTentacles = 2;
					itemLevelInc = 3;
					intmonsterLevelInc = 4;
					switch(levelRandomSeed % 5)
					{
					case 0:
						nextDirector = "Director_Crypt_Mummies_Ghosts";
						break;
					case 1:
						nextDirector = "Director_Crypt_Mummies_Slimes";
						break;
					case 2:
						nextDirector = "Director_Crypt_Mummies_Bugs";
						break;
					case 3:
						nextDirector = "Director_Crypt_Mummies_Beholders";
						break;
					default:
						nextDirector = "Director_Crypt_Mummies_Bombs";
						break;
					}
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelCrypt0";
						maxKnights = 2;
						maxTentacles = 3;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 1;
						nextLevelName = "LevelCrypt0";
					}
					else if(completedLevelsNumber == 2)
					{
						itemLevelInc = 4;
						maxKnights = 1;
						nextBossName = "Boss_MummyKings1";
						nextLevelName = "LevelCrypt0_MiniBoss";
					}
					else if(completedLevelsNumber == 3)
					{
						maxTentacles = 0;
						intmonsterLevelInc = 5;
						itemLevelInc = 3;
						maxKnights = 1;
						nextDirector = "Director_Crypt_Mummies_Beholders";
						nextBossName = "Boss_LichLordCrypt";
						nextLevelName = "LevelCrypt2";						
					}
					//Final Victory for this Adventure!
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}	
				else if(wins % 3 == 1)
				{
					itemLevelInc = 3;
					intmonsterLevelInc = 4;
					maxTentacles = 2;
					switch(levelRandomSeed % 5)
					{
					case 0:
						nextDirector = "Director_Crypt_Mummies_Ghosts";
						break;
					case 1:
						nextDirector = "Director_Crypt_Mummies_Gremlins";
						break;
					case 2:
						nextDirector = "Director_Crypt_Mummies_Bugs";
						break;
					case 3:
						nextDirector = "Director_Crypt_Mummies_Beholders";
						break;
					default:
						nextDirector = "Director_Crypt_Mummies_Bombs";
						break;
					}
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelDungeon0";
						maxKnights = 2;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 1;
						nextDirector = "Director_Dungeon_Snakemen";
						nextBossName = "Boss_SnakemenBoss2";
						nextLevelName = "LevelDungeon0_MiniBoss";
					}
					else if(completedLevelsNumber == 2)
					{
						itemLevelInc = 4;
						maxKnights = 1;
						nextLevelName = "LevelDungeon0_MiniBoss";
					}
					else if(completedLevelsNumber == 3)
					{
						maxTentacles = 0;
						intmonsterLevelInc = 5;
						itemLevelInc = 3;
						maxKnights = 1;
						nextBossName = "Boss_LichLordDungeon";
						nextDirector = "Director_Crypt_Mummies_Beholders";
						nextLevelName = "LevelDungeon2";						
					}
					//Final Victory for this Adventure!
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}
				else if(wins % 3 == 2)
				{
					itemLevelInc = 3;
					intmonsterLevelInc = 4;
					switch(levelRandomSeed % 5)
					{
					case 0:
						nextDirector = "Director_Crypt_Mummies_Ghosts";
						break;
					case 1:
						nextDirector = "Director_Crypt_Mummies_Gremlins";
						break;
					case 2:
						nextDirector = "Director_Crypt_Mummies_Bugs";
						break;
					case 3:
						nextDirector = "Director_Crypt_Mummies_Beholders";
						break;
					default:
						nextDirector = "Director_Tundra_Ghosts";
						break;
					}
					if(completedLevelsNumber == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						nextLevelName = "LevelTundra0";
						maxKnights = 8;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 1;
						nextBossName = "Boss_TreeentBoss2";
						nextLevelName = "LevelTundra0_MiniBoss";
					}
					else if(completedLevelsNumber == 2)
					{
						intmonsterLevelInc = 5;
						itemLevelInc = 4;
						maxKnights = 1;
						nextLevelName = "LevelTundra0";
					}
					else if(completedLevelsNumber == 3)
					{
						itemLevelInc = 3;
						maxKnights = 1;
						nextBossName = "Boss_LichLordTundra";
						nextDirector = "Director_Tundra_Ghosts";
						nextLevelName = "LevelTundra2";						
					}		
					//Final Victory for this Adventure!
					else
					{
						nextLevelName = Platform.VictoryScene;	
					}
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}
				break;
			}
			// Adventure 3 has five maps and is selected first by the map count and then by wins %
			// 3. The first play (wins 0) therefore takes the Dungeon route, with the gremlin,
			// snakemen and golem bosses on the second, third and fifth maps.
			case 3:
			{
				progress.shortGame = false;
				gameMode = GameMode.FullGame;
				maxKnights = 1;
				itemLevelInc = 3;
				maxTentacles = 2;
				intmonsterLevelInc = 3;
				if(completedLevelsNumber == 0)
				{
					maxKnights = 2;
					exitDoorType = DoorType.ContinueDoor;
					if(wins % 3 == 0)
					{
						switch(levelRandomSeed % 2 )
						{
						case 0:
							nextDirector = "Director_Dungeon_Slimes";
							break;
						default:
							nextDirector = "Director_Dungeon_Bugs";
							break;
						}
						nextLevelName = "LevelDungeon0_Dungeon_Start";
					}			
					else if(wins % 3 == 1)
					{
						maxKnights = 1;
						switch(levelRandomSeed % 2 )
						{
						case 0:
							nextDirector = "Director_Crypt_Slimes";
							break;
						default:
							nextDirector = "Director_Crypt_Bugs";
							break;
						}
						nextLevelName = "LevelCrypt0";
					}			
					else if(wins % 3 == 2)
					{
						maxKnights = 1;
						switch(levelRandomSeed % 2 )
						{
						case 0:
							nextDirector = "Director_Tundra_Slimes";
							break;
						default:
							nextDirector = "Director_Tundra_Bugs";
							break;
						}
						nextLevelName = "LevelTundra0";		
					}
					// On the opening map the story follows the drawn director.
					SetStoryByDirectorName(nextDirector, ref storiesName);
				}	
				else if(completedLevelsNumber == 1)
				{
					maxKnights = 1;
					intmonsterLevelInc = 4;
					maxTentacles = 2;
					// This runs before the director below is assigned, so it reads the
					// nextDirector passed in. From SetNextLevelName that is
					// "Director_Crypt_Slimes", which gives StorySlimes; only the wins % 3 == 0
					// branch then replaces it with StoryGremlins.
					SetStoryByDirectorName(nextDirector, ref storiesName);
					if(wins % 3 == 0)
					{
						nextDirector = "Director_Dungeon_Gremlins";
						nextBossName = "Boss_Gremlins";
						nextLevelName = "LevelDungeon0_Gremlins";
						storiesName = "StoryGremlins";
					}
					else if(wins % 3 == 1)
					{
						switch(levelRandomSeed % 4 )
						{
						case 0:
							nextDirector = "Director_Tundra_Slimes";
							break;
						case 1:
							nextDirector = "Director_Tundra_Bugs";
							break;
						case 2:
							nextDirector = "Director_Tundra_Bombs";
							break;
						default:
							nextDirector = "Director_Tundra_Logs";
							break;
						}
						nextLevelName = "LevelTundra0";
					}
					else
					{
						switch(levelRandomSeed % 4 )
						{
						case 0:
							nextDirector = "Director_Crypt_Ghosts";
							break;
						case 1:
							nextDirector = "Director_Crypt_Bugs";
							break;
						case 2:
							nextDirector = "Director_Crypt_Bombs";
							break;
						default:
							nextDirector = "Director_Crypt_Slimes";
							break;
						}
						nextLevelName = "LevelCrypt0";			
					}
						
				}
				else if(completedLevelsNumber == 2)
				{
					itemLevelInc = 3;
					intmonsterLevelInc = 4;
					storiesName = "StorySnakemen";
					maxTentacles = 2;
					maxKnights = 1;
					
					if(wins % 3 == 0)
					{
						nextDirector = "Director_Dungeon_Bombs_Ghosts";
						nextLevelName = "LevelDungeon0_SnakemenBoss";
					}
					else if(wins % 3 == 1)
					{
						switch(levelRandomSeed % 4 )
						{
						case 0:
							nextDirector = "Director_Crypt_RockaRolls_Ghosts";
							break;
						case 1:
							nextDirector = "Director_Crypt_RockaRolls";
							break;
						case 2:
							nextDirector = "Director_Crypt_Bombs";
							break;
						default:
							nextDirector = "Director_Crypt_RockaRolls_Beholders";
							break;
						}
						nextLevelName = "LevelCrypt0_Miniboss";
					}
					else if(wins % 3 == 2)
					{
						switch(levelRandomSeed % 3  )
						{
						case 0:
							nextDirector = "Director_Tundra_Bombs";
							break;
						case 1:
							nextDirector = "Director_Tundra_RockaRolls";
							break;
						default:
							nextDirector = "Director_Tundra_RockaRolls_Beholders";
							break;
						}
						nextLevelName = "LevelTundra0_Miniboss";
					}
					
					// Set after the branches, so all three tilesets share the first snakemen boss
					// on this map.
					nextBossName = "Boss_SnakemenBoss1";
					
				}
				else if(completedLevelsNumber == 3)
				{
					
					itemLevelInc = 3;
					intmonsterLevelInc = 3;
					maxKnights = 0;
					if(wins % 3 == 0)
					{
						// Random.value lies between 0 and 1, so each of the two directors comes up
						// about half the time.
						if( Random.value > 0.5f)
						{
							nextDirector = "Director_Dungeon_Bombs_Ogres";					
						}
						else
						{
							nextDirector = "Director_Dungeon_Bombs";					
						}
						nextLevelName = "LevelDungeon0";
					}
					else if(wins % 3 == 1)
					{
						if( Random.value > 0.5f)
						{
							nextDirector = "Director_Tundra_RockaRolls";	
						}
						else
						{
							nextDirector = "Director_Tundra_RockaRolls_Beholders";	
						}
						nextLevelName = "LevelTundra0";
					}
					else if(wins % 3 == 2)
					{
						if( Random.value > 0.5f)
						{
							nextDirector = "Director_Crypt_RockaRolls_Ghosts";	
						}
						else
						{
							nextDirector = "Director_Crypt_RockaRolls";	
						}
						nextLevelName = "LevelCrypt0";
					}
					storiesName = "StoryBombs";
					
				}
				else if(completedLevelsNumber == 4)
				{
		
					itemLevelInc = 3;
					intmonsterLevelInc = 3;
					storiesName = "StoryGolem";
					if(wins % 3 == 0)
					{
						nextDirector = "Director_Dungeon_SnakeMen";
						nextLevelName = "LevelDungeon2_GolemBoss";
						nextBossName = "Boss_GolemDungeon";
					}
					else if(wins % 3 == 1)
					{
						nextDirector = "Director_Crypt_RockaRolls";
						nextLevelName = "LevelCrypt2";
						nextBossName = "Boss_GolemCrypt";
					}
					else if(wins % 3 == 2)
					{
						nextDirector = "Director_Tundra_RockaRolls";
						nextLevelName = "LevelTundra2";
						nextBossName = "Boss_GolemTundra";
					}
				}
				//Final Victory for this Adventure!
				else
				{
					nextLevelName = Platform.VictoryScene;	
				}
				break;
			}
			// Adventure 4 is a quick game of five maps ending with a dragon boss. The first play
			// is a fixed Tundra-to-Dungeon sequence whose last map has a FinalDoor. Repeats choose
			// the tileset per map with shifted wins % 3 formulas and build the first three scene
			// names through SetNextLevelValues.
			case 4:
			{
				progress.shortGame = true;
				gameMode = GameMode.QuickGame;
				exitDoorType = DoorType.ContinueDoor;			
				if(wins == 0)
				{
					if(completedLevelsNumber == 0)
					{
						maxKnights = 3;
						exitDoorType = DoorType.ContinueDoor;			
						nextDirector = "Director_Tundra_Bombs";
						nextLevelName = "LevelTundra0_Dragons_Start";		
						maxTentacles = 0;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 3;
						intmonsterLevelInc = 6;
						itemLevelInc = 6;
						if(levelRandomSeed %2==0)
						{
							nextDirector = "Director_Tundra_Bugs_Gremlins";
						}
						else
						{
							nextDirector = "Director_Tundra_Ghosts";
						}
						nextLevelName = "LevelTundra0_Dragons_Gaurd";		
						maxTentacles = 0;
					}
					else if(completedLevelsNumber == 2)
					{
						maxKnights = 2;
						intmonsterLevelInc = 3;
						itemLevelInc = 4;
						storiesName = "StoryDragon";
						// The Dungeon pool for this map count; Dungeon pools leave
						// Director.maxTenticles untouched.
						nextDirector = GetRandomDirectorName(LevelType.Dungeon, completedLevelsNumber );
						nextLevelName = "LevelDungeon0_MiniBoss";
						nextBossName = "Boss_OgreBoss3_Dungeon";
						maxTentacles = 2;
					}
					else if(completedLevelsNumber == 3)
					{
						maxKnights = 2;
						storiesName = "StoryDragon";
						intmonsterLevelInc = 4;
						itemLevelInc = 4;
						nextDirector = GetRandomDirectorName(LevelType.Dungeon, completedLevelsNumber );
						nextLevelName = "LevelDungeon0_Dragon_Lair";
						nextBossName = "Boss_OgreBoss3_Dungeon";
						maxTentacles = 2;
						
						exitDoorType = DoorType.ContinueDoor;
					}
					else if(completedLevelsNumber == 4)
					{		
						maxKnights = 2;
						intmonsterLevelInc = 3;
						itemLevelInc = 3;
						storiesName = "StoryDragon";
						maxTentacles = 3;
						nextDirector = "Director_Dungeon_Dragon";
						nextLevelName = "LevelDungeon2_DragonBoss";
						nextBossName = "Boss_DragonDungeon";
						exitDoorType = DoorType.FinalDoor;
						
					}
					//Final Victory for this Adventure!
					else
					{
						Debug.LogError("It should not get here ");
						// On the first play, anything after the fifth map returns "VictoryFinal",
						// the same scene LoadVictoryLevel opens for adventure 4.
						nextLevelName = "VictoryFinal";	
					}
				}			
				else
				{		
					maxTentacles = 2;
					if(completedLevelsNumber == 0)
					{
						maxKnights = 2;
						// (wins + 2) % 3 shifts the tileset: wins 1 gives 0 and Crypt, wins 2
						// gives Tundra, and wins 3 gives Dungeon. SetNextLevelValues is called
						// with no door and, on this map, no miniboss.
						switch((wins+2) % 3 )
						{
						case 0:
							SetNextLevelValues( LevelType.Crypt, completedLevelsNumber, false, false, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 1:
							SetNextLevelValues( LevelType.Tundra, completedLevelsNumber, false, false, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 2:
							SetNextLevelValues( LevelType.Dungeon, completedLevelsNumber, false, false, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						}
						maxTentacles = 3;
					}
					else if(completedLevelsNumber == 1)
					{
						maxKnights = 1;
						switch((wins+2) % 3 )
						{
						case 0:
							SetNextLevelValues( LevelType.Crypt, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 1:
							SetNextLevelValues( LevelType.Tundra, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 2:
							SetNextLevelValues( LevelType.Dungeon, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						}
						maxTentacles = 3;
					}
					else if(completedLevelsNumber == 2)
					{
						maxKnights = 0;
						// Shifted by one instead of two, so wins 1 gives (1+1)%3 = 2 and a Dungeon
						// miniboss map after the two Crypt maps.
						switch((wins+1) % 3 )
						{
						case 0:
							SetNextLevelValues( LevelType.Crypt, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 1:
							SetNextLevelValues( LevelType.Tundra, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						case 2:
							SetNextLevelValues( LevelType.Dungeon, completedLevelsNumber, false, true, ref nextLevelName, ref nextDirector, ref storiesName );
							break;
						}					
					}
					else if(completedLevelsNumber == 3)
					{
						maxTentacles = 0;
						storiesName = "StoryDragon";
						// Unshifted wins % 3, so wins 1 returns to a Crypt miniboss map, and the
						// dragon boss on the next map uses the same tileset.
						switch((wins) % 3 )
						{
						case 0:
							switch(levelRandomSeed%4)
							{
							case 0:
								nextDirector = "Director_Dungeon_Bombs_Beholders";
								break;
							case 1:
								nextDirector = "Director_Dungeon_Bombs_Ogres";
								break;
							case 2:
								nextDirector = "Director_Dungeon_RockaRolls_Beholders";
								break;
							default:
								nextDirector = "Director_Dungeon_RockaRolls_Ghosts";
								break;
							}
							nextLevelName = "LevelDungeon0_MiniBoss";
							break;
						case 1:
							switch(levelRandomSeed%3)
							{
							case 0:
								nextDirector = "Director_Crypt_Gremlins_Beholders";
								break;
							case 1:
								nextDirector = "Director_Crypt_Bombs_Ghosts";
								break;
							default:
								nextDirector = "Director_Crypt_RockaRolls_Beholders";
								break;
							}
							nextLevelName = "LevelCrypt0_MiniBoss";
							break;
						case 2:
							switch(levelRandomSeed%4)
							{
							case 0:
								nextDirector = "Director_Tundra_Logs_Ghosts_Ogres";
								break;
							case 1:
								nextDirector = "Director_Tundra_Logs_Beholders";
								break;
							case 2:
								nextDirector = "Director_Tundra_Ghosts";
								break;
							default:
								nextDirector = "Director_Tundra_RockaRolls_Beholders";
								break;
							}
							nextLevelName = "LevelTundra0_MiniBoss";
							break;
						}
					}
					else if(completedLevelsNumber == 4)
					{
						maxTentacles = 0;
						storiesName = "StoryDragon";
						maxKnights = 2;
						switch((wins) % 3 )
						{
						case 0:
							if(wins == 0)
							{
								nextDirector = "Director_Dungeon_Dragon";
							}
							else
							{
								switch(levelRandomSeed%5)
								{
								case 0:
									nextDirector = "Director_Dungeon_Bombs_Beholders";
									break;
								case 1:
									nextDirector = "Director_Dungeon_Bombs_Ogres";
									break;
								case 2:
									nextDirector = "Director_Dungeon_RockaRolls_Beholders";
									break;
								case 3:
									nextDirector = "Director_Dungeon_Dragon";
									break;
								default:
									nextDirector = "Director_Dungeon_RockaRolls_Ghosts";
									break;
								}
								
							}
							nextLevelName = "LevelDungeon2_DragonBoss";
							nextBossName = "Boss_DragonDungeon";
							break;
						case 1:
							switch(levelRandomSeed%3)
							{
							case 0:
								nextDirector = "Director_Crypt_Gremlins_Beholders";
								break;
							case 1:
								nextDirector = "Director_Crypt_Bombs_Ghosts";
								break;
							default:
								nextDirector = "Director_Crypt_RockaRolls_Beholders";
								break;
							}
							nextLevelName = "LevelCrypt2_DragonBoss";						
							nextBossName = "Boss_DragonCrypt";
							break;
						case 2:
							switch(levelRandomSeed%4)
							{
							case 0:
								nextDirector = "Director_Tundra_Logs_Ghosts_Ogres";
								break;
							case 1:
								nextDirector = "Director_Tundra_Logs_Beholders";
								break;
							case 2:
								nextDirector = "Director_Tundra_Ghosts";
								break;
							default:
								nextDirector = "Director_Tundra_RockaRolls_Beholders";
								break;
							}
							nextLevelName = "LevelTundra2_DragonBoss";												
							nextBossName = "Boss_DragonTundra";
							break;
						}
					}
					//Final Victory for this Adventure!
					else
					{
						Debug.LogError("It should not get here ");
						nextLevelName = "VictoryFinal";	
					}
				}
				break;
			}
			// Adventure 5 has three maps that alternate Crypt and Tundra with wins % 2 (0 gives
			// Crypt, 1 gives Tundra). Bug mothers appear throughout and a beholder boss waits on
			// the third map. Monster levels rise by 5, and on the boss map by 6 plus an extra 3.
			case 5:
			{
				progress.shortGame = false;
				gameMode = GameMode.FullGame;
				storiesName = "StoryBugs";
				maxKnights = 1;
				itemLevelInc = 4;
				intmonsterLevelInc = 5;
				
				
				if(completedLevelsNumber == 0)
				{
					maxKnights = 2;
					exitDoorType = DoorType.ContinueDoor;
					if(wins % 2 == 0)
					{
						nextDirector = "Director_Crypt_BugMother";
						nextLevelName = "LevelCrypt0";		
					}
					else
					{
						nextDirector = "Director_Tundra_BugMother";
						nextLevelName = "LevelTundra0";							
					}
					intmonsterLevelInc = 6;
				}	
				else if(completedLevelsNumber == 1)
				{
					// From wins 2 on, two Random.value draws split the pick. Above 0.7 on the
					// first draw gives the bug mother (about 30%); otherwise a second draw above
					// 0.5 gives Ghosts (about 35%), and the rest gives Bombs (about 35%).
					if(wins % 2 == 0)
					{
						//bug mothers and bug themed monsters
						if(wins < 2)
						{
							nextDirector = "Director_Crypt_BugMother";
						}
						else if(Random.value > 0.7f)
						{
							nextDirector = "Director_Crypt_BugMother";
						}
						else if(Random.value > 0.5f)
						{
							nextDirector = "Director_Crypt_Bugs_Ghosts";
						}
						else
						{						
							nextDirector = "Director_Crypt_Bugs_Bombs";					
						}
						nextLevelName = "LevelCrypt0";		
					}
					else
					{
						
						if(wins < 2)
						{
							nextDirector = "Director_Tundra_BugMother";
						}
						else if(Random.value > 0.7f)
						{
							nextDirector = "Director_Tundra_BugMother";
						}
						else if(Random.value > 0.5f)
						{
							nextDirector = "Director_Tundra_Bugs_Ghosts";
						}
						else
						{						
							nextDirector = "Director_Tundra_Bugs_Bombs";					
						}
						nextLevelName = "LevelTundra0";		
					}
				}				
				else if(completedLevelsNumber == 2)
				{
					itemLevelInc = 5;
					intmonsterLevelInc = 6;
					// Any call that reaches this branch raises the monster level by 3, including
					// the preview made one map earlier. SetNextLevelName then adds the increment
					// of 6.
					SetMonsterLevel( GetMonsterLevel() + 3 );
					if(wins % 2 == 0)
					{
						nextDirector = "Director_Crypt_BugMother_Beholders";
						nextLevelName = "LevelCrypt2_BugMother";		
						nextBossName = "Boss_Beholder_Crypt";
					}
					else
					{
						nextDirector = "Director_Tundra_BugMother_Beholders";
						nextLevelName = "LevelTundra2_BugMother";		
						nextBossName = "Boss_Beholder_Tundra";
					}
					
				}
				//Final Victory for this Adventure!
				else
				{
					nextLevelName = Platform.VictoryScene;	
				}
				break;
			}
			// Adventure 6 is a quick game of three maps that alternates Dungeon and Crypt with
			// wins % 2. Bomb directors are picked with levelRandomSeed % 3, and the third map has
			// a snakemen boss and raises monster levels by 8.
			case 6:
			{
				progress.shortGame = true;
				gameMode = GameMode.QuickGame;
				storiesName = "StoryBombs";
				itemLevelInc = 4;
				intmonsterLevelInc = 5;
				maxKnights = 1;
				if(completedLevelsNumber == 0)
				{
					if(wins % 2 == 0)
					{
						exitDoorType = DoorType.ContinueDoor;
						storiesName = "StoryBombs";
						nextDirector = "Director_Dungeon_Bombs_Start";
						nextLevelName = "LevelDungeon0_MiniBoss";		
						nextBossName = "Boss_BombsBoss1";
						maxKnights = 2;
					}
					else
					{
						switch(levelRandomSeed % 3 )
						{
						case 0:
							nextDirector = "Director_Crypt_Bombs";
							break;
						case 1:
							nextDirector = "Director_Crypt_Slimes_Bombs";
							break;
						default:
							nextDirector = "Director_Crypt_Bombs_Ghosts";
							break;
						}
						nextBossName = "Boss_BombsCrypt1";
						nextLevelName = "LevelCrypt0_MiniBoss";							
					}
				}	
				else if(completedLevelsNumber == 1)
				{
					if(wins % 2 == 0)
					{
						switch(levelRandomSeed % 3 )
						{
						case 0:
							nextDirector = "Director_Dungeon_Bombs";
							break;
						case 1:
							nextDirector = "Director_Dungeon_Bombs_Ogres";
							break;
						default:
							nextDirector = "Director_Dungeon_Bombs_Ghosts";
							break;
						}
						nextLevelName = "LevelDungeon0";		
						
					}
					else
					{
						switch(levelRandomSeed % 3 )
						{
						case 0:
							nextDirector = "Director_Crypt_Bombs";
							break;
						case 1:
							nextDirector = "Director_Crypt_Slimes_Bombs";
							break;
						default:
							nextDirector = "Director_Crypt_Bombs_Ghosts";
							break;
						}
						nextLevelName = "LevelCrypt0";							
					}
				}				
				else if(completedLevelsNumber == 2)
				{
					storiesName = "StoryBombs";
					maxKnights = 0;
					maxTentacles = 3;
					intmonsterLevelInc = 8;
					if(wins % 2 == 0)
					{
						switch(levelRandomSeed % 3 )
						{
						case 0:
							nextDirector = "Director_Dungeon_Bombs";
							break;
						case 1:
							nextDirector = "Director_Dungeon_Bugs_Bombs";
							break;
						default:
							nextDirector = "Director_Dungeon_Bombs_Ghosts";
							break;
						}
						nextBossName = "Boss_SnakemenBoss3_Bomb";
						nextLevelName = "LevelDungeon2_SnakeBoss";		
					}
					else
					{
						switch(levelRandomSeed % 3 )
						{
						case 0:
							nextDirector = "Director_Crypt_Bombs";
							break;
						case 1:
							nextDirector = "Director_Crypt_Slimes_Bombs";
							break;
						default:
							nextDirector = "Director_Crypt_Bombs_Ghosts";
							break;
						}
						nextBossName = "Boss_SnakemenBoss3_Crypt";
						nextLevelName = "LevelCrypt2_SnakeBoss";							
					}
				}
				//Final Victory for this Adventure!
				else
				{
					nextLevelName = Platform.VictoryScene;	
				}
				break;
			}			
		
		// Any other adventure number gets a Tundra map and then an ogre-boss Crypt map; after that
		// nothing matches and "Broken" is returned.
		default:
			if(completedLevelsNumber == 0)
			{
				exitDoorType = DoorType.ContinueDoor;
				nextLevelName = "LevelTundra0";
			}	
			else if(completedLevelsNumber == 1)
			{
				nextLevelName = "LevelCrypt0_OgreBoss";
			}			
			break;
		}	
		return nextLevelName;
	}
	
	/// <summary>
	/// Draws a director from the tileset's pool for this map count. The scene name is built from
	/// the tileset, "1" with a door or "0" without, and an optional "_MiniBoss" suffix; Dungeon
	/// with no door and a miniboss gives "LevelDungeon0_MiniBoss". The story is taken from the
	/// director only on the first two maps; later maps keep the caller's storiesName.
	/// </summary>
	protected static void SetNextLevelValues(LevelType levelType, int mapsProgress, bool hasDoor, bool hasMiniBoss, 
		ref string nextLevelName, ref string nextDirector, ref string storiesName )
	{
		nextDirector = GetRandomDirectorName(levelType, mapsProgress);
		switch(levelType)
		{
		case LevelType.Crypt:
			if(hasDoor)
			{
				if(hasMiniBoss)
				{
					nextLevelName = "LevelCrypt1_MiniBoss";
				}
				else
				{
					nextLevelName = "LevelCrypt1";
				}	
			}
			else if(hasMiniBoss)
			{
				nextLevelName = "LevelCrypt0_MiniBoss";
			}
			else
			{
				nextLevelName = "LevelCrypt0";
			}	
			if(mapsProgress <= 1)
			{
				SetStoryByDirectorName(nextDirector, ref storiesName );
			}
			break;
		case LevelType.Dungeon:
			if(hasDoor)
			{
				if(hasMiniBoss)
				{
					nextLevelName = "LevelDungeon1_MiniBoss";
				}
				else
				{
					nextLevelName = "LevelDungeon1";
				}	
			}
			else if(hasMiniBoss)
			{
				nextLevelName = "LevelDungeon0_MiniBoss";
			}
			else
			{
				nextLevelName = "LevelDungeon0";
			}		
			if(mapsProgress <= 1)
			{
				SetStoryByDirectorName(nextDirector, ref storiesName );
			}
			break;
		case LevelType.Tundra:
			if(hasDoor)
			{
				if(hasMiniBoss)
				{
					nextLevelName = "LevelTundra1_MiniBoss";
				}
				else
				{
					nextLevelName = "LevelTundra1";
				}	
			}
			else if(hasMiniBoss)
			{
				nextLevelName = "LevelTundra0_MiniBoss";
			}
			else
			{
				nextLevelName = "LevelTundra0";
			}			
			if(mapsProgress <= 1)
			{
				SetStoryByDirectorName(nextDirector, ref storiesName );
			}
			break;
		default:
			// An unknown level type leaves nextLevelName unchanged, but nextDirector has already
			// been set to "Error" by GetRandomDirectorName.
			Debug.LogError("Broken Level Type!");
			break;
		}
	}
	
	/// <summary>
	/// Picks a story from the first keyword found in the director name, so the order of the tests
	/// decides mixed names. "Director_Crypt_Mummies_Slimes" gives StoryMummies, and
	/// "Director_Tundra_RockaRolls_Beholders" also gives StoryMummies because Beholders is tested
	/// before RockaRolls. Contains is case-sensitive, and a name with none of the keywords, such as
	/// "Director_Dungeon_Dragon", leaves storiesName unchanged.
	/// </summary>
	protected static void SetStoryByDirectorName(string nextDirector, ref string storiesName )
	{
		if(nextDirector.Contains("Mummies"))
		{
			storiesName = "StoryMummies";
		}
		else if(nextDirector.Contains("Snakemen"))
		{
			storiesName = "StorySnakemen";
		}
		else if(nextDirector.Contains("Beholders"))
		{
			storiesName = "StoryMummies";
		}
		else if(nextDirector.Contains("RockaRolls"))
		{
			storiesName = "StoryRockaRolls";
		}
		else if(nextDirector.Contains("Gremlins"))
		{
			storiesName = "StoryGremlins";
		}
		else if(nextDirector.Contains("Slimes"))
		{
			storiesName = "StorySlimes";
		}
		else if(nextDirector.Contains("Ghosts"))
		{
			storiesName = "StoryGhosts";
		}
		else if(nextDirector.Contains("Bombs"))
		{
			storiesName = "StoryBombs";
		}
		else if(nextDirector.Contains("Bugs"))
		{
			storiesName = "StoryBugs";
		}
		else if(nextDirector.Contains("Logs"))
		{
			storiesName = "StoryLogs";
		}		
	}
	
	/// <summary>
	/// Returns a director from a pool that grows with mapsProgress. For Crypt it also sets the
	/// tentacle cap as a side effect.
	/// </summary>
	protected static string GetRandomDirectorName(LevelType levelType, int mapsProgress )
	{
		// Crypt pools lower the tentacle cap as maps progress: 3, 2 and 1 for counts 0 to 2, then
		// 0. Random.Range with ints excludes its upper bound, so Random.Range(0,6) gives six
		// equally likely cases, and the default label takes the last one.
		if(levelType == LevelType.Crypt)
		{
			switch(mapsProgress)
			{
			case 0:
				Director.maxTenticles = 3;
				switch(Random.Range(0,6))
				{
				case 0:
					return "Director_Crypt_Bugs";
				case 1:
					return "Director_Crypt_Mummies_Slimes";
				case 2:
					return "Director_Crypt_Mummies_Bugs";
				case 3:
					return "Director_Crypt_Slimes_Bugs";
				case 4:
					return "Director_Crypt_Slimes_Ghosts";
				default:
					return "Director_Crypt_Slimes";
				}	
			case 1:
				Director.maxTenticles = 2;
				switch(Random.Range(0,9))
				{
				case 0:
					return "Director_Crypt_Bugs";
				case 1:
					return "Director_Crypt_Ghosts";
				case 2:
					return "Director_Crypt_Gremlins";	
				case 3:
					return "Director_Crypt_Slimes_Bombs";	
				case 4:
					return "Director_Crypt_Mummies_Slimes";
				case 5:
					return "Director_Crypt_Mummies_Bombs";
				case 6:
					return "Director_Crypt_Slimes_Gremlins";
				case 7:
					return "Director_Crypt_Slimes_Ghosts";
				default:
					return "Director_Crypt_Slimes";					
				}	
			case 2:
				Director.maxTenticles = 1;
				switch(Random.Range(0,10))
				{
				case 0:
					return "Director_Crypt_Bugs";
				case 1:
					return "Director_Crypt_Ghosts";
				case 2:	
					return "Director_Crypt_Bugs_Ghosts";
				case 3:	
					return "Director_Crypt_Bugs_Bombs";
				case 4:
					return "Director_Crypt_Mummies_Ghosts";
				case 5:
					return "Director_Crypt_Mummies_Bombs";
				case 6:
					return "Director_Crypt_Mummies_Gremlins";
				case 7:
					return "Director_Crypt_Gremlins_Bombs";
				case 8:
					return "Director_Crypt_Slimes_Ghosts";
				default:
					return "Director_Crypt_Bombs";					
				}	
			case 3:
				Director.maxTenticles = 0;
				switch(Random.Range(0,8))
				{
				case 0:
					return "Director_Crypt_Bugs_Bombs";
				case 1:
					return "Director_Crypt_RockaRolls";	
				case 2:
					return "Director_Crypt_Mummies_Ghosts";	
				case 3:
					return "Director_Crypt_Mummies_Bombs";		
				case 4:
					return "Director_Crypt_Mummies_Slimes";
				case 5:
					return "Director_Crypt_Gremlins_Beholders";
				case 6:
					return "Director_Crypt_Mummies_Gremlins";
				default:
					return "Director_Crypt_Bombs_Beholders";					
				}
			case 4:
			case 5:
				// Counts 4 and 5 share one pool; higher counts fall to the default pool.
				Director.maxTenticles = 0;
				switch(Random.Range(0,9))
				{
				case 0:
					return "Director_Crypt_Bugs_Ghosts";
				case 1:
					return "Director_Crypt_RockaRolls";
				case 2:
					return "Director_Crypt_Bombs_Ghosts";
				case 3:
					return "Director_Crypt_Mummies_Slimes";
				case 4:
					return "Director_Crypt_Gremlins_Beholders";
				case 5:
					return "Director_Crypt_Mummies_Ghosts";
				case 6:
					return "Director_Crypt_Mummies_Beholders";
				case 7:
					return "Director_Crypt_Slimes_Beholders";
				default:
					return "Director_Crypt_RockaRolls_Beholders";
				}
			default:
				Director.maxTenticles = 0;
				switch(Random.Range(0,8))
				{
				case 0:
					return "Director_Crypt_Bugs_Ghosts";
				case 1:
					return "Director_Crypt_RockaRolls";	
				case 2:
					return "Director_Crypt_Bombs_Ghosts";
				case 3:
					return "Director_Crypt_RockaRolls_Ghosts";
				case 4:
					return "Director_Crypt_Mummies_Ghosts";
				case 5:
					return "Director_Crypt_Mummies_Beholders";											
				case 6:
					return "Director_Crypt_Bombs_Beholders";	
				default:
					return "Director_Crypt_RockaRolls_Beholders";					
				}			
			}		
		}
		else if(levelType == LevelType.Dungeon)
		{			
			// Dungeon and Tundra pools leave Director.maxTenticles as it was.
			switch((mapsProgress))
			{
			case 0:
				switch(Random.Range(0,5))
				{
				case 0:
					return "Director_Dungeon_Bugs";
				case 1:
					return "Director_Dungeon_Bombs";	
				case 2:
					return "Director_Dungeon_Gremlins";	
				case 3:
					return "Director_Dungeon_Bombs_Beholders";	
				default:				
					return "Director_Dungeon_Slimes";
				}
			case 1:
				switch(Random.Range(0,9))
				{
				case 0:
					return "Director_Dungeon_Bugs";
				case 1:
					return "Director_Dungeon_Bugs_Bombs";	
				case 2:
					return "Director_Dungeon_Gremlins";		
				case 3:
					return "Director_Dungeon_Gremlins_Ghosts";		
				case 4:
					return "Director_Dungeon_Slimes";
				case 5:
					return "Director_Dungeon_Bombs_Beholders";
				case 6:
					return "Director_Dungeon_Bugs_Snakemen";
				case 7:
					return "Director_Dungeon_Gremlins_Snakemen";
				default:
					return "Director_Dungeon_Bombs";			
				}
			case 2:
				switch(Random.Range(0,8))
				{
				case 0:
					return "Director_Dungeon_Gremlins_Ghosts";	
				case 1:
					return "Director_Dungeon_RockaRolls";	
				case 2:
					return "Director_Dungeon_Gremlins";
				case 3:
					return "Director_Dungeon_Bugs_Bombs";	
				case 4:
					return "Director_Dungeon_RockaRolls_Gremlins";
				case 5:
					return "Director_Dungeon_Gremlins_Snakemen";
				case 6:
					return "Director_Dungeon_Bugs_Snakemen";
				default:			
					return "Director_Dungeon_Bombs";
				}
			case 3:
				switch(Random.Range(0,8))
				{
				case 0:
					return "Director_Dungeon_Bugs_Bombs";
				case 1:
					return "Director_Dungeon_RockaRolls";
				case 2:
					return "Director_Dungeon_Gremlins_Ghosts";	
				case 3:
					return "Director_Dungeon_Gremlins_Beholders";		
				case 4:
					return "Director_Dungeon_Gremlins_Snakemen";
				case 5:
					return "Director_Dungeon_RockaRolls_Ghosts";	
				case 6:
					return "Director_Dungeon_Bugs_Snakemen";
				default:			
					return "Director_Dungeon_Bombs_Beholders";
				}
			case 4:
				switch(Random.Range(0,7))
				{
				case 0:
					return "Director_Dungeon_RockaRolls_Gremlins";
				case 1:
					return "Director_Dungeon_RockaRolls";
				case 2:
					return "Director_Dungeon_Bombs_Ghosts";
				case 3:
					return "Director_Dungeon_Gremlins_Beholders";
				case 4:
					return "Director_Dungeon_Gremlins_Snakemen";
				case 5:
					return "Director_Dungeon_RockaRolls_Ghosts";	
				default:			
					return "Director_Dungeon_RockaRolls_Beholders";
				}
			default:
				switch(Random.Range(0,7))
				{
				case 0:
					return "Director_Dungeon_RockaRolls_Gremlins";
				case 1:
					return "Director_Dungeon_RockaRolls";
				case 2:
					return "Director_Dungeon_Bombs_Ghosts";
				case 3:
					return "Director_Dungeon_Gremlins_Beholders";
				case 4:
					return "Director_Dungeon_Gremlins_Snakemen";
				case 5:
					return "Director_Dungeon_RockaRolls_Ghosts";
				default:			
					return "Director_Dungeon_RockaRolls_Beholders";
				}
			}	
		}
		else if(levelType == LevelType.Tundra)
		{
			switch((mapsProgress))
			{
			case 0:
				switch(Random.Range(0,3))
				{
				case 0:
					return "Director_Tundra_Bugs";
				case 1:
					return "Director_Tundra_Logs";
				default:
					return "Director_Tundra_Slimes";
				}
			case 1:
				switch(Random.Range(0,8))
				{
				case 0:
					return "Director_Tundra_Bugs";
				case 1:
					return "Director_Tundra_Logs";	
				case 2:
					return "Director_Tundra_Logs_Ghosts";	
				case 3:
					return "Director_Tundra_Gremlins";					
				case 4:
					return "Director_Tundra_Slimes";
				case 5:
					return "Director_Tundra_Bugs_Gremlins";
				case 6:
					return "Director_Tundra_Bugs_Bombs";
				default:
					return "Director_Tundra_Bombs";
				}
			case 2:
				switch(Random.Range(0,10))
				{
				case 0:
					return "Director_Tundra_Bugs";
				case 1:
					return "Director_Tundra_Logs_Ghosts";
				case 2:	
					return "Director_Tundra_Slimes";
				case 3:
					return "Director_Tundra_Ghosts";
				case 4:
					return "Director_Tundra_Gremlins";
				case 5:
					return "Director_Tundra_Bugs_Gremlins";
				case 6:
					return "Director_Tundra_Bugs_Ghosts";
				case 7:
					return "Director_Tundra_Bugs_Bombs";
				case 8:
					return "Director_Tundra_Logs";					
				default:
					return "Director_Tundra_Bombs";
				}
			case 3:
				switch(Random.Range(0,7))
				{
				case 0:
					return "Director_Tundra_Bugs_Bombs";
				case 1:
					return "Director_Tundra_Ghosts";
				case 2:	
					return "Director_Tundra_Logs_Beholders";	
				case 3:
					return "Director_Tundra_Bugs_Beholders";
				case 4:
					return "Director_Tundra_RockaRolls";
				case 5:
					return "Director_Tundra_Bombs";			
				default:
					return "Director_Tundra_Logs_Ghosts";
				}
			case 4:
			case 5:
				switch(Random.Range(0,6))
				{
				case 0:
					return "Director_Tundra_Logs_Ghosts";
				case 1:
					return "Director_Tundra_RockaRolls";
				case 2:	
					return "Director_Tundra_Bugs_Bombs";
				case 3:
					return "Director_Tundra_Logs_Beholders";
				case 4:
					return "Director_Tundra_RockaRolls_Gremlins";				
				default:
					return "Director_Tundra_RockaRolls_Beholders";
				}
			default:
				switch(Random.Range(0,6))
				{
				case 0:
					return "Director_Tundra_Bugs_Beholders";	
				case 1:
					return "Director_Tundra_RockaRolls";				
				case 2:	
					return "Director_Tundra_Bugs_Bombs";
				case 3:
					return "Director_Tundra_Logs_Beholders";
				case 4:
					return "Director_Tundra_RockaRolls_Gremlins";					
				default:
					return "Director_Tundra_RockaRolls_Beholders";
				}
			}			
		}
		// Reached only for a level type other than Crypt, Dungeon or Tundra.
		Debug.LogError("No level Type set in choosing Director!");
		return "Error";
	}
	
	/// <summary>
	/// Chooses a boss from the static mapsCompleted rather than from an argument, escalating per
	/// map and using the golem from 5 maps on. Where two bosses share a map count, Random.value
	/// above 0.5 picks the first, about half the time.
	/// </summary>
	public static string GetRandomBossSwarmName(LevelType mapType)
	{//Tentacles are "GetRandomBossTentacleName"
		switch(mapType)
		{
			case LevelType.Crypt:
			{
				switch(mapsCompleted)
				{
					case 0:
						return "SlimesBoss1";
					case 1:
						return "OgreBoss1";
					case 2:
						return "OgreBoss2";
					case 3:	
						if(Random.value > 0.5f)
						{
							return "OgreBoss3";
						}
						return "LichLordCrypt";					
					case 4:						
						return "YetiCrypt";					
					case 5:						
						return "GolemCrypt";
					default:
						return "GolemCrypt";					
				}						
			}
			case LevelType.Tundra:
			{
				switch(mapsCompleted)
				{
					case 0:
						return "GhostsTundra1";
					case 1:
						if(Random.value > 0.5f)
						{
							return "GhostsTundra2";
						}
						return "TreeentBoss1";
					case 2:
						return "TreeentBoss2";
					case 3:						
						if(Random.value > 0.5f)
						{
							return "TreeentBoss3";
						}
						return "LichLordTundra";
					case 4:
						return "YetiTundra";
					case 5:
						return "GolemTundra";	
					default:
						return "GolemTundra";								
				}
			}	
			case LevelType.Dungeon:
			{
				switch(mapsCompleted)
				{
					case 0:
						return "BombsBoss1";
					case 1:
						if(Random.value > 0.5f)
						{
							return "BombsBoss2";
						}
						return "SnakemenBoss1";
					case 2:
						if(Random.value > 0.5f)
						{
							return "BombsBoss3";
						}
						return "SnakemenBoss2";
					case 3:
						if(Random.value > 0.5f)
						{
							return "SnakemenBoss3";
						}
						return "LichLordDungeon";
					case 4:						
						return "YetiDungeon";
					case 5:						
						return "GolemDungeon";
					default:						
						return "GolemDungeon";
				}	
			}
		}	
		// Reached only for a map type outside the three handled cases.
		Debug.LogError("Error. Failed to Find Tileset Type ");
		return "Error";
	}
	
	
	/// <summary>
	/// Opens a loader scene chosen from Loader.nextScene rather than the level itself.
	/// </summary>
	public static void LoadLoader()
	{		
		Application.LoadLevel(GetLoadingLevelName());
	}
	
	/// <summary>
	/// Adventures 0 to 6 heading to a level get a loader for the tileset; adventure 2 with next
	/// scene "LevelCrypt0_MiniBoss" gives Platform.LoaderScene + "_2_Crypt". The tests ignore case
	/// and run in the order Crypt, Dungeon, Tundra. The macro map, the main menu, other adventure
	/// numbers and names without a tileset word use the plain loader.
	/// </summary>
	public static string GetLoadingLevelName()
	{			
		// Creates progress so the adventure test below works even before any setup.
		if(progress == null) progress = new GameProgress();
				
		if(Loader.nextScene != Platform.MacroMapScene && Loader.nextScene != Platform.MainMenuScene && progress.adventureNumber >= 0 && progress.adventureNumber <= 6)
		{	
			if(Loader.nextScene.ToUpper().Contains("CRYPT"))
			{			
				return Platform.LoaderScene + "_" + progress.adventureNumber + "_Crypt";
			}
			else if(Loader.nextScene.ToUpper().Contains("DUNGEON"))
			{
				return Platform.LoaderScene + "_" + progress.adventureNumber + "_Dungeon";
			}
			else if(Loader.nextScene.ToUpper().Contains("TUNDRA"))
			{
				return Platform.LoaderScene + "_" + progress.adventureNumber + "_Tundra";
			}
			return Platform.LoaderScene;
		}	
		else {
			 return Platform.LoaderScene;
		}

		
	}	
	

	
	
	public static string GetFollowingLevelDescription()
	{
		return followingLevelDescription;
	}
	
	/// <summary>
	/// Describes the map that follows the one just chosen, by calling GetNextLevelName with
	/// mapsCompleted + 1 and the same wins; unlike SetNextLevelName, wins is not zeroed for demo
	/// builds. The text index is (adventureNumber * 2 + mapsCompleted) % 11, so adventure 3 after 2
	/// maps gives 8 and, for a Crypt map, the key "LEVEL CRYPT 09".
	/// </summary>
	protected static void SetFollowingLevelDescription()
	{
		int wins = GetAdventureCompletedCount(Map.heroType, progress.adventureNumber);
		string levelName = string.Empty;
		int itemLevelInc = 0;
		int monsterLevelInc = 0;
		int maxTentacles = 0;
		int maxKnights = 0;
		string nextDirector = "Director_Crypt_Slimes";
		string nextBossName = string.Empty;
		DoorType exitRoomDoor = DoorType.ContinueDoor;

		string nextLevelName = GetNextLevelName(progress.adventureNumber, mapsCompleted+1, wins, 
			ref levelName, ref nextDirector, ref nextBossName, ref itemLevelInc, ref monsterLevelInc, ref maxTentacles, ref maxKnights, false, ref exitRoomDoor);
		
		// A name with none of the three tileset words keeps the previous description, which is
		// still saved below.
		if(nextLevelName.ToUpper().Contains("CRYPT"))
		{
			switch((progress.adventureNumber * 2 + mapsCompleted)%11)
			{
			case 0:
				followingLevelDescription = Language.Get("LEVEL CRYPT 01");
				break;
			case 1:
				followingLevelDescription = Language.Get("LEVEL CRYPT 02");
				break;
			case 2:
				followingLevelDescription = Language.Get("LEVEL CRYPT 03");
				break;
			case 3:
				followingLevelDescription = Language.Get("LEVEL CRYPT 04");
				break;
			case 4:
				followingLevelDescription = Language.Get("LEVEL CRYPT 05");
				break;
			case 5:
				followingLevelDescription = Language.Get("LEVEL CRYPT 06");
				break;
			case 6:
				followingLevelDescription = Language.Get("LEVEL CRYPT 07");
				break;
			case 7:
				followingLevelDescription = Language.Get("LEVEL CRYPT 08");
				break;
			case 8:
				followingLevelDescription = Language.Get("LEVEL CRYPT 09");
				break;
			case 9:
				followingLevelDescription = Language.Get("LEVEL CRYPT 10");
				break;
			default:
				followingLevelDescription = Language.Get("LEVEL CRYPT 11");
				break;
			}
		}
		else if(nextLevelName.ToUpper().Contains("TUNDRA"))
		{			
			switch((progress.adventureNumber * 2 + mapsCompleted)%11)
			{
			case 0:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 01");
				break;
			case 1:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 02");
				break;
			case 2:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 03");
				break;
			case 3:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 04");
				break;
			case 4:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 05");
				break;
			case 5:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 06");
				break;
			case 6:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 07");
				break;
			case 7:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 08");
				break;
			case 8:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 09");
				break;
			case 9:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 10");
				break;
			default:
				followingLevelDescription = Language.Get("LEVEL TUNDRA 11");
				break;
			}			
		}
		else if(nextLevelName.ToUpper().Contains("DUNGEON"))
		{
			switch((progress.adventureNumber *2 + mapsCompleted)%11)
			{
			case 0:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 01");
				break;
			case 1:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 02");
				break;
			case 2:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 03");
				break;
			case 3:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 04");
				break;
			case 4:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 05");
				break;
			case 5:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 06");
				break;
			case 6:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 07");
				break;
			case 7:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 08");
				break;
			case 8:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 09");
				break;
			case 9:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 10");
				break;
			default:
				followingLevelDescription = Language.Get("LEVEL DUNGEON 11");
				break;
			}			
		}
		
			// Saved per hero so that ContinueFromSave can restore it.
			P31Prefs.SetString("PlayerProgress_FollowingLevelDescription_" + Map.heroType.ToString(), followingLevelDescription);		
	}
	
	
	//Used when Continuing a game from the Game Modes Menu.
	public static bool CheckSavedQuestProgress()
	{
		// Only reads the property, which combines the legacy and per-hero saved flags.
		return hasSavedProgress;
	}
	
	
	/// <summary>
	/// Assigning the property writes prefs: true sets this hero's flag to 1, while false sets it to
	/// 0 and the legacy flag to -1, so this check can change stored values. When neither flag is
	/// set it still returns true if a positive hero type was saved.
	/// </summary>
	public static bool CheckSavedProgress()
	{
		hasSavedProgress = P31Prefs.GetInt("Progress_Saved", -1) > 0 || P31Prefs.GetInt("Progress_Saved_" + Map.heroType.ToString(), -1) > 0;
		
		if(!hasSavedProgress)
		{
			return P31Prefs.GetInt("Saved_Hero_Type", -1) > 0;
		}
		return true;
	}
	
	
	public static bool CheckSavedQuest()
	{
		return hasSavedProgress;
	}
	
	//Clear all persistent level vars and flags so that the general loader can load + generate new level
	public static void ContinueFromSave()
	{
		// Restores the run from prefs and reloads the saved level; without a saved flag it only
		// logs an error. LoadProgress ends with LoadHeroType, so the per-hero keys read below use
		// the restored hero.
		if(hasSavedProgress)
		{
			Scoring.SetInitialLevelStats();
			startNewInventory = false;
			//progress should have been saved!
			LoadProgress();
			AdjustDoorPerks();	// the loaded hero's door perks, as LoadFirstLevel sets them
			generateSavedLevel = true;		
			Interface.ClearDelegates();

			// The per-hero level name is tried first, then the legacy key; an empty result counts
			// as missing.
			string nextLevel = P31Prefs.GetString("LevelGenerator_LevelName_" + Map.heroType.ToString());
			
			if(nextLevel == string.Empty)
			{
				nextLevel = P31Prefs.GetString("LevelGenerator_LevelName");
			}
			
			// With no level name at all, the next map is chosen again from the restored progress.
			if(nextLevel == string.Empty)
			{
				
				LoadNewContinueLevel();
			}
			else
			{
				Director.nextDirector = P31Prefs.GetString("LevelSettings_DirectorName_" + Map.heroType.ToString(), string.Empty );
				
				// An empty per-hero director switches every setting below to the legacy unsuffixed
				// keys, not only the director.
				if(Director.nextDirector == string.Empty )
				{
					Director.nextDirector = P31Prefs.GetString("LevelSettings_DirectorName", string.Empty );	
					Director.nextBossName = P31Prefs.GetString("LevelSettings_BossName", string.Empty);
					Director.maxTenticles = P31Prefs.GetInt("LevelSettings_MaxTentacles", 0);
					StoryController.maxKnights = P31Prefs.GetInt("LevelSettings_MaxKnights", 0);
					StoryController.loadStoriesLevelName = P31Prefs.GetString("LevelSettings_StoriesName", string.Empty);
					followingLevelDescription = P31Prefs.GetString("PlayerProgress_FollowingLevelDescription", string.Empty );
				}
				else
				{
					Director.nextBossName = P31Prefs.GetString("LevelSettings_BossName_" + Map.heroType.ToString(), string.Empty);
					Director.maxTenticles = P31Prefs.GetInt("LevelSettings_MaxTentacles_" + Map.heroType.ToString(), 0);
					StoryController.maxKnights = P31Prefs.GetInt("LevelSettings_MaxKnights_" + Map.heroType.ToString(), 0);
					StoryController.loadStoriesLevelName = P31Prefs.GetString("LevelSettings_StoriesName_" + Map.heroType.ToString(), string.Empty);
					followingLevelDescription = P31Prefs.GetString("PlayerProgress_FollowingLevelDescription_" + Map.heroType.ToString(), string.Empty );	
				}
				
				Loader.nextScene = nextLevel;//Set level to play in store so it will load when Loader decides to
				LoadLoader();
			}		
		}
		else
		{
			Debug.LogError("Cannot continue, Dana, there is no saved game " );
		}
	}
	
	//Called from the level Exit Door. Loads a scene that waits until the scoring data is retrieved from the scoring server (via scoring controller) and then loads data via the doorpotal scene
	public static void LoadScoringLevel(DoorType doorType)
	{
		// The order matters. The streamer and generated level are released, the finished map is
		// counted, and SaveProgress runs, so the saved map number already includes this map.
		// LoadScoring.loadLevel is set after the LoadLevel call; it is static, so the value
		// survives the scene change.
		if(lastSceneStreamer != null)
		{
			lastSceneStreamer.UnloadAssets();	//If scene auto-loaded by streamer, editor manuall marks it as unloaded when Application.LoadLevel is called later
			lastSceneStreamer = null;
		}
		
		lastDoorEntered = doorType;
		Debug.Log("Load Scoring LEvel");
		LevelGenerator.ClearPreviousGeneration();//Clean up to allow memory to get garbage collected
		mapsCompleted++;
		progress.mapNumber = mapsCompleted;
		Debug.Log("Maps Completed Increase ");
		
		SaveProgress();		
		Application.LoadLevel( Platform.LoadScoringScene );
		
		// ContinueDoor exits go to the scoring scene; every other door type goes to "DoorPortal".
		if(doorType == DoorType.ContinueDoor)
		{
			LoadScoring.loadLevel = Platform.ScoringScene;
		}
		else
		{
			LoadScoring.loadLevel = "DoorPortal";
		}
		Interface.ClearDelegates();
	}
	
	/// <summary>
	/// Writes -1 to both saved flags. The property's false setter writes 0 to the hero flag
	/// instead, but both values read as no save.
	/// </summary>
	public static void ClearProgress()
	{
		P31Prefs.SetInt("Progress_Saved", -1);
		P31Prefs.SetInt("Progress_Saved_" + Map.heroType.ToString(), -1);
	}
	
	/// <summary>
	/// Follows the same sequence as LoadScoringLevel, but clears the saved flags right after
	/// saving, so the run can no longer be continued while its saved progress values stay.
	/// Adventure 4 ends on "VictoryFinal", the others on Platform.VictoryScene.
	/// </summary>
	public static void  LoadVictoryLevel()
	{
		if(lastSceneStreamer != null)
		{
			lastSceneStreamer.UnloadAssets();	//If scene auto-loaded by streamer, editor manuall marks it as unloaded when Application.LoadLevel is called later
			lastSceneStreamer = null;
		}
		
		LevelGenerator.ClearPreviousGeneration();//Clean up to allow memory to get garbage collected
		mapsCompleted++;
		progress.mapNumber = mapsCompleted;
		
		SaveProgress();									//just saves last level completed info
		hasSavedProgress = false;		
		
		//Stats are already available, need to send them to the Scoring server and load scoring from the response
		Application.LoadLevel( Platform.LoadScoringScene );
		if(progress.adventureNumber == 4)
		{
			LoadScoring.loadLevel = "VictoryFinal";
		}
		else
		{
			LoadScoring.loadLevel = Platform.VictoryScene;
		}
		Interface.ClearDelegates();
	}
	
	/// <summary>
	/// Unlike the victory path, mapsCompleted is not increased, so the saved map number is the one
	/// the hero reached.
	/// </summary>
	public static void  LoadDefeatLevel()
	{
		LevelGenerator.ClearPreviousGeneration();//Clean up to allow memory to get garbage collected
		SaveProgress();									//just saves last level completed info
		hasSavedProgress = false;		
		
		//Stats are already available, need to send them to the Scoring server and load scoring from the response
		Application.LoadLevel(Platform.LoadScoringScene);
		LoadScoring.loadLevel = Platform.DefeatScene;
		Interface.ClearDelegates();
	}
	
	/// <summary>
	/// When progress does not exist yet, it is created and a door is drawn at random: Normal,
	/// Random, Monster or Treasure, each with one chance in four. The drawn door is returned on
	/// later calls as well.
	/// </summary>
	public static DoorType GetLastDoorEntered()
	{
		if(progress == null)
		{
			progress = new GameProgress();
			
			switch(Random.Range(0,4))
			{
				case 0:
					lastDoorEntered = DoorType.NormalDoor;
					break;
				case 1:
					lastDoorEntered = DoorType.RandomDoor;
					break;
				case 2:
					lastDoorEntered = DoorType.MonsterDoor;
					break;
				default:
					lastDoorEntered = DoorType.TreasureDoor;
					break;
			}
		}
		return lastDoorEntered;
	}
	
	public static void SetupInitialProgress()
	{
		
		// A current language of 0 is switched to Platform.language before progress is reset.
		if(Language.CurrentLanguage() == 0 )
			Language.SwitchLanguage( Platform.language );
		
		if(progress == null)
		{
			progress = new GameProgress();
		}
		
		// Resets the in-memory progress, then zeroes this hero's saved map, gold, hero level and
		// experience and clears both saved flags.
		progress.mapNumber = mapsCompleted = 0;
		progress.monsterLevel = 1;
		progress.treasureLevel = 1;
		progress.itemDropsLevel = 1;
		
		P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString(), 0);
		P31Prefs.SetInt("Progress_MapNumber_" + Map.heroType.ToString(), 0);
		P31Prefs.SetInt("Progress_Gold_" + Map.heroType.ToString(), 0 );
		P31Prefs.SetInt("Progress_Hero_Level_" + Map.heroType.ToString(), 0);
		P31Prefs.SetInt("Progress_Hero_Experience_" + Map.heroType.ToString(), 0);
		
		hasSavedProgress = false;
		// The property setter just wrote 0 to the hero flag; these writes leave both flags at -1.
		P31Prefs.SetInt("Progress_Saved", -1);
		P31Prefs.SetInt("Progress_Saved_" + Map.heroType.ToString(), -1);
		
		Scoring.SetInitialLevelStats();
		// A fresh achievement table with three false entries for each achievement.
		bool[,] ach = new bool[Scoring.achievements.Length,3];
		Scoring.SetInitialAchievements(ach);
	}
	
	public static int GetCurrentAdventureNumber()
	{
		// Returns -1 when this hero has no saved adventure.
		return P31Prefs.GetInt("Progress_AdventureNumber_" + Map.heroType.ToString(), -1);
	}
	
	/// <summary>
	/// Reads saved progress into the shared record. The per-hero keys use the Map.heroType current
	/// on entry, and LoadHeroType only runs at the end, so the hero must already be set for the
	/// per-hero branch to find its keys. When the hero's adventure key is missing or negative, the
	/// legacy unsuffixed keys are read instead.
	/// </summary>
	public static void LoadProgress()
	{
		if(progress == null)
		{
			progress = new GameProgress();
		}
		
		// The local gameMode hides the static field, hence the qualified assignments below. A
		// missing or 0 value logs an error and leaves the mode unchanged.
		int gameMode = P31Prefs.GetInt("Progress_GameMode", -1);
		if(gameMode == 2)
		{
			GameController.gameMode = GameMode.FullGame;
		}
		else if(gameMode == 1)
		{
			GameController.gameMode = GameMode.QuickGame;	
		}
		else
		{
			Debug.LogError("No GameMode Saved!!!");	
		}
		
		if(P31Prefs.GetInt("Progress_AdventureNumber_" + Map.heroType.ToString(), -1) >= 0)
		{
			progress.adventureNumber = P31Prefs.GetInt("Progress_AdventureNumber_" + Map.heroType.ToString());	
			mapsCompleted = progress.mapNumber = P31Prefs.GetInt("Progress_MapNumber_" + Map.heroType.ToString());			
			progress.monsterLevel = P31Prefs.GetInt("Progress_Monster_Level_" + Map.heroType.ToString());
			progress.treasureLevel = P31Prefs.GetInt("Progress_Treasure_Level_" + Map.heroType.ToString());
			progress.itemDropsLevel = P31Prefs.GetInt("Progress_Item_Drops_Level_" + Map.heroType.ToString());
			Inventory.gold = P31Prefs.GetInt("Progress_Gold_" + Map.heroType.ToString());
			
		}
		else 
		{
			progress.adventureNumber = P31Prefs.GetInt("Progress_AdventureNumber");	
			mapsCompleted = progress.mapNumber = P31Prefs.GetInt("Progress_MapNumber");
			progress.monsterLevel = P31Prefs.GetInt("Progress_Monster_Level");
			progress.treasureLevel = P31Prefs.GetInt("Progress_Treasure_Level");
			progress.itemDropsLevel = P31Prefs.GetInt("Progress_Item_Drops_Level");
			Inventory.gold = P31Prefs.GetInt("Progress_Gold");
		}
		LoadHeroType();		
		
	}
	
	//Saves HeroType as BattleMage (unused option), BladeMaster, or DarkRanger. More can be added if heroes are added (or more custom heroes can be made)
	//No base class (P31Character) datatype saved
	public static void SaveHeroType()
	{
		//Saving hero type here, because after calling Play in Menu you cant do this at any time you like
		if(Map.heroType == HeroType.BladeMaster)
		{
			// The values 1, 2 and 3 encode the three heroes for LoadHeroType; any other hero type
			// writes nothing and leaves the old value in place.
			P31Prefs.SetInt("Saved_Hero_Type", 1);
		}
		else if(Map.heroType == HeroType.DarkRanger)
		{
			P31Prefs.SetInt("Saved_Hero_Type", 2);
		}
		else if(Map.heroType == HeroType.BattleMage)
		{
			P31Prefs.SetInt("Saved_Hero_Type", 3);
		}
	}
	
	/// <summary>
	/// Reverses SaveHeroType; a missing or unknown value gives HeroType.None.
	/// </summary>
	public static void LoadHeroType()
	{		
		//saved hero type
		int savedHeroTyhpe = P31Prefs.GetInt("Saved_Hero_Type", -1 );
		if(savedHeroTyhpe == 1)
		{
			Map.heroType = HeroType.BladeMaster;
		}
		else if(savedHeroTyhpe == 2)
		{
			Map.heroType = HeroType.DarkRanger;
		}
		else if(savedHeroTyhpe == 3)
		{
			Map.heroType = HeroType.BattleMage;	
		}
		else
		{
			Map.heroType = HeroType.None;
		}
	}
	
	/// <summary>
	/// Copies every legacy unsuffixed progress value to this hero's keys, then writes -1 to the
	/// legacy adventure key, the same value SaveProgress writes there.
	/// </summary>
	public static void CorrectOldSaves()
	{
		P31Prefs.SetInt("Progress_AdventureNumber_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_AdventureNumber"));
		P31Prefs.SetInt("Progress_MapNumber_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_MapNumber"));
		P31Prefs.SetInt("Progress_Monster_Level_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_Monster_Level"));
		P31Prefs.SetInt("Progress_Treasure_Level_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_Treasure_Level"));
		P31Prefs.SetInt("Progress_Item_Drops_Level_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_Item_Drops_Level"));	
		P31Prefs.SetInt("Progress_Gold_" + Map.heroType.ToString(), P31Prefs.GetInt("Progress_Gold"));
		P31Prefs.SetInt("Progress_AdventureNumber" , -1);
	}
	
	//Saves adventure/maps progress
	public static void SaveProgress()
	{
		// Needs progress to be non-null. It writes the game mode, then the adventure, map and
		// levels of progress plus the current gold under this hero's keys, sets the legacy
		// adventure key to -1 and saves the hero type. Setting hasSavedProgress true first marks
		// this hero's flag.
		Debug.Log("Save Progress ");
				
		//this is just saving progress last level, this is no longer a saved game!		
		hasSavedProgress = true; //just mark as saved for loader, has nothing to do with clearing saved progress this is persistent (if the game was ccleared, players would revert to level 1)
		
		if(gameMode == GameMode.FullGame)
		{
			P31Prefs.SetInt("Progress_GameMode", 2);
		}
		else if(gameMode == GameMode.QuickGame)
		{
			P31Prefs.SetInt("Progress_GameMode", 1);
		}
		else
		{
			P31Prefs.SetInt("Progress_GameMode", 0);
		}
		
		 Debug.Log(" Saving Progress " + (progress != null));
		
		
		P31Prefs.SetInt("Progress_AdventureNumber" , -1);
		P31Prefs.SetInt("Progress_AdventureNumber_" + Map.heroType.ToString(), progress.adventureNumber);
		P31Prefs.SetInt("Progress_MapNumber_" + Map.heroType.ToString(), progress.mapNumber);			
		P31Prefs.SetInt("Progress_Monster_Level_" + Map.heroType.ToString(), progress.monsterLevel);
		P31Prefs.SetInt("Progress_Treasure_Level_" + Map.heroType.ToString(), progress.treasureLevel);
		P31Prefs.SetInt("Progress_Item_Drops_Level_" + Map.heroType.ToString(), progress.itemDropsLevel);
		P31Prefs.SetInt("Progress_Gold_" + Map.heroType.ToString(), Inventory.gold);
			
		SaveHeroType();	
		
		Debug.Log("Finished Saving Progress ");		
	}
	
	// Use this for initialization
	void Start () 
	{//Unused
	}
	
	public static string GetBossName()
	{
		// A fixed display name, independent of adventure or map.
		return "AGAROT THE HORRIBLE";
	}
	
	/// <summary>
	/// The dragon type rotates with this hero's completions of the current adventure: wins % 3
	/// gives Ice for 0, Fire for 1 and Bone for 2, so wins 4 gives Fire. Without progress, a record
	/// for adventure 4 is created first.
	/// </summary>
	public static BossType GetDragonType()
	{
		if(progress == null)
		{
			progress = new GameProgress();
			progress.adventureNumber = 4;
		}
		int wins = GetAdventureCompletedCount( Map.heroType , progress.adventureNumber );
		if(wins % 3 == 1)
		{			
			return BossType.DragonFire;			
		}
		else if(wins % 3 == 2)
		{			
			return BossType.DragonBone;			
		}
		return BossType.DragonIce;		
	}
	
	//Monster Level: affects the class of monster that will appear on the level
	public static void SetMonsterLevel(int monsterLevel)
	{
		// Levels are clamped to at least 1, so SetMonsterLevel(-2) stores 1; progress must exist.
		progress.monsterLevel = Mathf.Max(1,monsterLevel);
	}
	
	//ItemDrops Level: affects the class of items that will appear on the level
	public static void SetItemDropsLevel(int itemDropsLevel)
	{
		progress.itemDropsLevel = Mathf.Max(1,itemDropsLevel);
	}
	
	//Treasure Level: affects the Amount of gold that will appear on the level
	public static void SetTreasureLevel(int treasureLevel)
	{
		progress.treasureLevel = Mathf.Max(1,treasureLevel);
	}	
	
	public static int GetMonsterLevel()
	{
		// These getters create progress when it is missing, so they can be called before any
		// setup.
		if(progress == null)
		{
			progress = new GameProgress();
		}
		return progress.monsterLevel;
	}
	
	public static int GetItemDropsLevel()
	{
		if(progress == null)
		{			
			progress = new GameProgress();
		}
		return progress.itemDropsLevel;
	}
	
	public static int GetTreasureLevel()
	{
		if(progress == null)
		{
			progress = new GameProgress();
		}
		return progress.treasureLevel;
	}
	
	/// <summary>
	/// Short games add 4. Long games return 2 - a*b + c*d with each factor 0 or 1, so each product
	/// is 1 one time in four: 1 and 3 each come up 3/16 of the time and 2 the other 10/16.
	/// </summary>
	public static int GetNormalDoorMonsterIncrease()
	{		
		if(progress.shortGame)
		{
			return 4;
		}
		return 2 - Random.Range(0,2)*Random.Range(0,2) + Random.Range(0,2)*Random.Range(0,2) ;
	}
	
	public static int GetMonsterDoorMonsterIncrease()
	{		
		if(progress.shortGame)
		{
			// The truncated square root of an integer in 36..74 gives 6, 7 or 8, weighted 13, 15
			// and 11 out of 39. Long games use 16..41 and give 4, 5 or 6, weighted 9, 11 and 6 out
			// of 26.
			return (int)Mathf.Sqrt(Random.Range(36,75));
		}
		return (int)Mathf.Sqrt(Random.Range(16,42));
	}
	
	/// <summary>
	/// Uses the same distribution as GetNormalDoorMonsterIncrease.
	/// </summary>
	public static int GetTreasureDoorMonsterIncrease()
	{		
		if(progress.shortGame)
		{
			return 4;
		}
		return 2 - Random.Range(0,2)*Random.Range(0,2) + Random.Range(0,2)*Random.Range(0,2) ;
	}
	
	public static int GetNormalDoorTreasureIncrease()
	{		
		if(progress.shortGame)
		{
			// Integer ranges exclude the upper bound: 2 to 4 in short games, 2 or 3 otherwise.
			return Random.Range(2,5);
		}
		return Random.Range(2,4);
	}
	
	public static int GetMonsterDoorTreasureIncrease()
	{		
		if(progress.shortGame)
		{
			// 2 to 7 in short games and 1 to 5 otherwise.
			return Random.Range(2,8);
		}
		return Random.Range(1,6);
	}
	
	public static int GetTreasureDoorTreasureIncrease()
	{		
		if(progress.shortGame)
		{
			// Short games give 4 to 9 (square roots of 22..99) plus twice the treasure perk bonus;
			// long games give 3 to 7 (of 13..56) plus the bonus once.
			return (int)Mathf.Sqrt(Random.Range(22,100)) + treasureDoorBonus*2;
		}
		return (int)Mathf.Sqrt(Random.Range(13,57)) + treasureDoorBonus;
	}

	public static int GetRandomDoorMonsterIncrease()
	{
		//Different for each state.
		if(Random.Range(0,12)==0)
		{
			// One call in twelve rerolls the state to 0..4; otherwise the previous state persists,
			// so consecutive random doors tend to share the same table.
			randomState = Random.Range(0,5);
		}
	
		int randomValue = 0;
		// In short games, states 0 and 1 give low values (0..3 and 0..2) and states 2 to 4 give
		// 3..6. Long games give 0..2 for states 0 and 1 and 2..4 otherwise.
		if(progress.shortGame)
		{
			switch(randomState)
			{
				case 0:			
					randomValue = Random.Range(0,4); //Light, Babe in arms, Slow stroll
					break;
				case 1:           			
					randomValue = Random.Range(0,3);//Light, Babe in arms, Slow stroll, quick...
					break;
				case 2:           			
					randomValue = Random.Range(3,7); //Greedy, Rush, Buffet
					break;
				case 3: 						
					randomValue = Random.Range(3,7);
					break;
				default: 						
					randomValue = Random.Range(3,7);
					break;
			}
		}
		else
		{
			switch(randomState)
			{
				case 0:			
					randomValue = Random.Range(0,3); //Light, Babe in arms, Slow stroll
					break;
				case 1:           			
					randomValue = Random.Range(0,3);//Light, Babe in arms, Slow stroll, quick...
					break;
				case 2:           			
					randomValue = Random.Range(2,5); //Greedy, Rush, Buffet
					break;
				case 3: 						
					randomValue = Random.Range(2,5);
					break;
				default: 						
					randomValue = Random.Range(2,5);
					break;
			}
			
		}
		return randomValue;
	}
	
	/// <summary>
	/// Reads randomState without rerolling it, so the table depends on the last
	/// GetRandomDoorMonsterIncrease call. Short games give 0..2 in state 0, 3..7 in states 1 to 3
	/// and -1..2 in state 4. Long games give -1..2 in states 0 and 4 and 2..4 otherwise. The
	/// gambler bonus is added each time, so -1 is possible without the perk.
	/// </summary>
	public static int GetRandomDoorTreasureIncrease()
	{
		int randomValue = 0;
		//Différent for each state.
		if(progress.shortGame)
		{
			switch(randomState)
			{
				case 0:
					randomValue = Random.Range(0,3) + gamblerDoorBonus; //rnd ||  Coin Flip, Downed on Luck, Easy Come Easy Go
					break;
				case 1:
					randomValue = Random.Range(3,8)+ gamblerDoorBonus; //rnd || Coin Flip, Downed on Luck, Easy Come Easy Go, Pay Day...
					break;
				case 2:
					randomValue = Random.Range(3,8)+ gamblerDoorBonus; //rnd || Bust, Jackpot, Feeling Lucky
					break;
				case 3:
					randomValue = Random.Range(3,8)+ gamblerDoorBonus; //rnd	
					break;
				default:	
					randomValue = 	Random.Range(-1,3)+ gamblerDoorBonus;	//Any State	
					break;
			}
		}
		else{
			switch(randomState)
			{
				case 0:
					randomValue = Random.Range(-1,3)+ gamblerDoorBonus; //rnd ||  Coin Flip, Downed on Luck, Easy Come Easy Go
					break;
				case 1:
					randomValue = Random.Range(2,5)+ gamblerDoorBonus; //rnd || Coin Flip, Downed on Luck, Easy Come Easy Go, Pay Day...
					break;
				case 2:
					randomValue = Random.Range(2,5)+ gamblerDoorBonus; //rnd || Bust, Jackpot, Feeling Lucky
					break;
				case 3:
					randomValue = Random.Range(2,5)+ gamblerDoorBonus; //rnd	
					break;
				default:	
					randomValue = 	Random.Range(-1,3)+ gamblerDoorBonus;	//Any State	
					break;
			}
		}
		return randomValue;
	}
	
	/// <summary>
	/// Reads the same shared state. Short games give 3..7 in state 0, 2..7 in states 1 and 2, and
	/// 0..2 in states 3 and 4. Long games give 2..4 in states 0 and 1, 1..4 in state 2 and 0..2 in
	/// states 3 and 4. The gambler bonus is added each time.
	/// </summary>
	public static int GetRandomDoorItemsLevelIncrease()
	{
		int randomValue = 0;
		//Différent for each state.
		if(progress.shortGame)
		{
			switch(randomState)
			{
				case 0:
					randomValue = Random.Range(3,8)+ gamblerDoorBonus; //rnd ||  Coin Flip, Downed on Luck, Easy Come Easy Go
					break;
				case 1:
					randomValue = Random.Range(2,8)+ gamblerDoorBonus; //rnd ||  Bust, Jackpot, Feeling Lucky
					break;
				case 2:
					randomValue = Random.Range(2,8)+ gamblerDoorBonus; //rnd ||  Bust, Jackpot, Feeling Lucky
					break;
				case 3:
					randomValue = Random.Range(0,3)+ gamblerDoorBonus; //rnd ||  Coin Flip, Downed on Luck, Easy Come Easy Go
					break;
				default:	
					randomValue = Random.Range(0,3)+ gamblerDoorBonus; //rnd	//Any State	
					break;
			}
		}
		else{
			switch(randomState)
			{
				case 0:
					randomValue = Random.Range(2,5)+ gamblerDoorBonus; //rnd ||  Coin Flip, Downed on Luck, Easy Come Easy Go
					break;
				case 1:
					randomValue = Random.Range(2,5)+ gamblerDoorBonus; //rnd ||  Bust, Jackpot, Feeling Lucky
					break;
				case 2:
					randomValue = Random.Range(1,5)+ gamblerDoorBonus; //rnd ||  Bust, Jackpot, Feeling Lucky
					break;
				case 3:
					randomValue = Random.Range(0,3)+ gamblerDoorBonus; //rnd ||  Bust, Jackpot, Feeling Lucky
					break;
				default:	
					randomValue = Random.Range(0,3)+ gamblerDoorBonus; //rnd	//Any State	
					break;
			}
		}
		
		return randomValue;
	}
	
	public static int GetNormalDoorItemsLevelIncrease()
	{
		if(progress.shortGame)
		{			
			// Short games take the truncated square root of 22..69, giving 4 to 8; long games use
			// 14..58, giving 3 to 7. The adventure door perk bonus is added in both cases.
			return (int)Mathf.Sqrt(Random.Range(22,70)) + adventureDoorBonus;		
		}
		return (int)Mathf.Sqrt(Random.Range(14,59)) + adventureDoorBonus;
	}
	
	public static int GetMonsterDoorItemsLevelIncrease()
	{
		// 2 to 7 in short games, 1 to 5 otherwise.
		if(progress.shortGame)
		{
			return Random.Range(2,8); //The more treasure to the player, the more monsters and treasure will be found			
		}
		return Random.Range(1,6); //The more treasure to the player, the more monsters and treasure will be found
	}
	
	public static int GetTreasureDoorItemsLevelIncrease()
	{
		// 1 to 4 in short games, 1 or 2 otherwise.
		if(progress.shortGame)
		{
			return Random.Range(1,5); //The more treasure to the player, the more monsters and treasure will be found
		}
		return Random.Range(1,3); //The more treasure to the player, the more monsters and treasure will be found
	}
	
	public static void SetAdventure(int adventureID)
	{
		if(progress == null)
		{
			//Check it is init
			progress = new GameProgress();
		}
		
		Debug.Log("Set Adventure " + adventureID );
		// Only the adventure number changes; mapsCompleted and the levels are left for
		// LoadFirstLevel or LoadProgress to set.
		progress.adventureNumber = adventureID;
	}
	
	public static int GetProgressAdventure()
	{
		// Unlike GetAdventureNumber, which returns 0 without creating anything, this creates
		// progress when it is missing and returns its adventure number.
		if(progress != null)
		{			
			return progress.adventureNumber;
		}
		else
		{
			progress = new GameProgress();
			return progress.adventureNumber;
		}
	}
	
	
	public static int GetMaxProgressLevel()
	{
		// A fixed value, not read from progress.
		return 3;
	}
	
	public static int GetAdventureNumber()
	{
		if(progress != null)
		{			
			return progress.adventureNumber;
		}
		else
		{
			return 0;
		}
	}
	
	
	public static int GetMapNumber()
	{
		return mapsCompleted;
	}
	
	protected static HeroType GetHeroType()
	{
		// A hero of None is filed under BattleMage for high scores.
		if(Map.heroType == HeroType.None) 
		{
			return HeroType.BattleMage;	
		}
		return Map.heroType;
	}
	
	public static int GetHighScore( int adventureNumber )
	{
		// Keys look like "HighScore_BladeMaster_2"; -1 means no score has been stored yet.
		int highScore = P31Prefs.GetInt("HighScore_" + GetHeroType().ToString() + "_" + adventureNumber, -1);
		return highScore;
	}
	
	public static int GetHighScore()
	{
		int highScore = P31Prefs.GetInt("HighScore_" + GetHeroType().ToString() + "_" + GetAdventureNumber(), -1 );
		return highScore;
	}
	
	public static bool SaveHighScore( int highScore )
	{
		// Only a strictly higher score is stored, so with nothing stored (-1) any score of 0 or
		// more counts. When Game Center is connected, Scoring.goldFound goes to the full-game
		// board and the new score to the hero's board, each name carrying the platform suffix.
		// True is returned whether or not anything was reported.
		int currentHighScore = GetHighScore();
		if(highScore > currentHighScore)
		{
			P31Prefs.SetInt("HighScore_" + GetHeroType().ToString() + "_" + GetAdventureNumber(), highScore);	
			//Report Score here!
			if(GameCenterController.connectedToGC)
			{
				string scoreLeaderboardKey = string.Empty;
				if(GetHeroType() == HeroType.BladeMaster)
				{
					scoreLeaderboardKey = "BLADE_MASTER_SCORES";
				}
				else if(GetHeroType() == HeroType.DarkRanger)
				{
					scoreLeaderboardKey = "DARK_RANGER_SCORES";
				}
				else if(GetHeroType() == HeroType.BattleMage)
				{
					scoreLeaderboardKey = "BATTLE_MAGE_SCORES";
				}
				GameCenterBinding.reportScore(Scoring.goldFound,"FULL_GAME_SCORES" + Platform.achievementSuffix );
				
				if(scoreLeaderboardKey.Length > 0)
				{
					GameCenterBinding.reportScore(highScore,scoreLeaderboardKey + Platform.achievementSuffix );
				}
			}
			return true;
		}
		return false;
	}
	
	
	public static bool IsAdventureCompleted(HeroType heroType, int i)
	{		
		// A count above 0 means the adventure was completed at least once; missing keys read as
		// -1.
		int adventureCompletedCount = P31Prefs.GetInt("Progress_" + heroType.ToString() + "_CompletedLevel_" + i, -1);
		if(adventureCompletedCount > 0)
		{
			return true;	
		}
		return false;
	}
	
	//Save count of completed adventures by number + hero
	public static int GetAdventureCompletedCount(HeroType heroType, int adventureNumber)
	{
		// Returns the stored count, with missing or non-positive values reported as 0; this is the
		// wins value that drives the map rotation.
		int adventureCompletedCount = P31Prefs.GetInt("Progress_" + heroType.ToString() + "_CompletedLevel_" + adventureNumber, -1);
		if(adventureCompletedCount > 0)
		{
			return adventureCompletedCount;
		}
		return 0;
	}
	
	//Get Count of Adventure Completions
	public static int GetAdventureCompletedCount(HeroType heroType)
	{
		// Returns the same count for the current adventure in progress, or 0 when progress is
		// null.
		if(progress != null)
		{				
			int adventureCompletedCount = P31Prefs.GetInt("Progress_" + heroType.ToString() + "_CompletedLevel_" + progress.adventureNumber, -1);
			if(adventureCompletedCount > 0)
			{
				return adventureCompletedCount;
			}
		}
		return 0;
	}
	
	public static void AdventureCompleted(HeroType heroType, int i)
	{		
		// A missing count (-1) is treated as 0, so the first completion stores 1, and later ones
		// store 2, 3 and so on.
		int adventureCompletedCount = P31Prefs.GetInt("Progress_" + heroType.ToString() + "_CompletedLevel_" + i, -1);
		if(adventureCompletedCount < 0)
		{
			adventureCompletedCount = 0;
		}
		P31Prefs.SetInt("Progress_" + heroType.ToString() + "_CompletedLevel_" + i, adventureCompletedCount + 1);
	}
	
	public static void AdventureCompleted()
	{			
		// Does nothing when progress is null.
		if(progress != null)		
		{		
			AdventureCompleted(Map.heroType, progress.adventureNumber);	
		}
	}
	
	public static int CompleteNextAdventure()
	{				
		int i = 0;
		// Scans adventures 0 to 9 for the first one this hero has not completed and marks it; with
		// 0 and 1 done, it completes 2 and returns 2. If all ten are done, the loop stops at 10
		// and adventure 10 gets the increment.
		for( ; i < 10 && IsAdventureCompleted(Map.heroType, i) ; i++)
		{
		}
			
		AdventureCompleted(Map.heroType, i );		
		
		return i;
	}
	
	public static void LockAllAdventures()
	{
		// Writes -1 to the counts of adventures 0 to 9 for the current hero only; both
		// IsAdventureCompleted and GetAdventureCompletedCount read that as never completed.
		for(int i = 0; i < 10; i++)
		{
			P31Prefs.SetInt("Progress_" + Map.heroType.ToString() + "_CompletedLevel_" + i, -1);			
		}
	}
	
	#endregion	
	
	public static void InitializeHelp_HasPickedUpAnkh()
	{		
		// Loads the cached flag from prefs; until this or the setter runs,
		// GetPlayerHelp_HasPickedUpAnkh returns false even when the pref is set.
		hasPickedUpAnkh = P31Prefs.GetInt("PlayerHelp_HasPickedUpAnkh", -1) > 0;
	}
	
	public static bool GetPlayerHelp_HasPickedUpAnkh()
	{
		return hasPickedUpAnkh;
	}
	
	public static void SetPlayerHelp_HasPickedUpAnkh()
	{
		// Writes the pref and the cache together so that the two agree.
		P31Prefs.SetInt("PlayerHelp_HasPickedUpAnkh", 1 );
		hasPickedUpAnkh = true;
	}
	
	public static bool GetPlayerHelp_HasWonAQuest()
	{
		// Each PlayerHelp flag is stored as 1 when set and read as true only above 0, with -1 for
		// a missing key.
		return P31Prefs.GetInt("PlayerHelp_HasWonAQuest", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasWonAQuest()
	{
		P31Prefs.SetInt("PlayerHelp_HasWonAQuest", 1 );
	}	
	
	public static bool GetPlayerHelp_HasLostAQuest()
	{
		return P31Prefs.GetInt("PlayerHelp_HasLostAQuest", -1) > 0;	
	}
	
	public static void SetPlayerHelp_HasLostAQuest()
	{
		P31Prefs.SetInt("PlayerHelp_HasLostAQuest", 1 );
	}
	
	public static bool GetPlayerHelp_HasEnteredASecondQuest()
	{
		return P31Prefs.GetInt("PlayerHelp_HasEnteredASecondQuest", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasEnteredASecondQuest()
	{
		P31Prefs.SetInt("PlayerHelp_HasEnteredASecondQuest", 1 );
	}
	
	public static bool GetPlayerHelp_HasOpenedInventory()
	{
		return P31Prefs.GetInt("PlayerHelp_HasOpenedInventory", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasOpenedInventory()
	{
		P31Prefs.SetInt("PlayerHelp_HasOpenedInventory", 1 );
	}
	
	public static bool GetPlayerHelp_HasOpenedShop()
	{
		return P31Prefs.GetInt("PlayerHelp_HasOpenedShop", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasOpenedShop()
	{
		P31Prefs.SetInt("PlayerHelp_HasOpenedShop", 1 );
	}
	
	public static bool GetPlayerHelp_HasDestroyedItem()
	{
		return P31Prefs.GetInt("PlayerHelp_HasDestroyedItem", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasDestroyedItem()
	{
		P31Prefs.SetInt("PlayerHelp_HasDestroyedItem", 1 );
	}
	
	public static bool GetPlayerHelp_HasEquippedItem()
	{
		return P31Prefs.GetInt("PlayerHelp_HasEquippedItem", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasEquippedItem()
	{
		P31Prefs.SetInt("PlayerHelp_HasEquippedItem", 1 );
	}
	
	public static bool GetPlayerHelp_HasSoldItem()
	{
		return P31Prefs.GetInt("PlayerHelp_HasSoldItem", -1) > 0;
	}
	
	public static void SetPlayerHelp_HasSoldItem()
	{
		P31Prefs.SetInt("PlayerHelp_HasSoldItem", 1 );
	}	
	
	public static void DeleteHelpProgress()
	{
		// Clears the won, lost and tooltip flags; the second-quest and ankh flags are kept.
		P31Prefs.DeleteKey("PlayerHelp_HasWonAQuest" );		
		P31Prefs.DeleteKey("PlayerHelp_HasLostAQuest");		
		P31Prefs.DeleteKey("PlayerHelp_HasOpenedInventory");		
		P31Prefs.DeleteKey("PlayerHelp_HasOpenedShop");		
		P31Prefs.DeleteKey("PlayerHelp_HasDestroyedItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasEquippedItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasSoldItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasSoldItem");		
	}
	
	public static void DeleteTooltipProgress()
	{
		// Clears only the tooltip flags and keeps won and lost; LoadFirstLevel uses this for
		// players who have not won a quest.
		P31Prefs.DeleteKey("PlayerHelp_HasOpenedInventory");		
		P31Prefs.DeleteKey("PlayerHelp_HasOpenedShop");		
		P31Prefs.DeleteKey("PlayerHelp_HasDestroyedItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasEquippedItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasSoldItem");		
		P31Prefs.DeleteKey("PlayerHelp_HasSoldItem");		
	}
	
	public static void CheckScreenOrientation()
	{
	}
	
	public static void ForceScreenOrientation()
	{
	}
	
	public static void CheckForNoniCloudSaves()
	{
		// Any of these four keys at 0 or above counts as existing local data. When iCloud is
		// available, a sync runs only if both the saved flag and iCloud_Used read negative, and
		// iCloud_Used is then set to 1, so later calls skip the sync.
		if(P31Prefs.GetInt("Progress_Saved", -1) >= 0 || 
			P31Prefs.GetInt("maxSpree", -1) >= 0 || 
			P31Prefs.GetInt("goldFound", -1) >= 0 || 
			P31Prefs.GetInt("year", -1) >= 0)
		{			
			if(P31Prefs.iCloudAvailable)
			{
				if(P31Prefs.GetInt("Progress_Saved") < 0 && P31Prefs.GetInt("iCloud_Used") < 0  )
				{
					P31Prefs.Synchronize();		
				}
				
				P31Prefs.SetInt("iCloud_Used", 1);
			}
		}		
	}
}
