/*
 * Keeps the game's scoring state as static counters at three lifetimes (lifetime totals, per-game
 * totals and per-map totals) and tests 109 achievements against them. Gameplay code reports events
 * through the Register methods; most of them raise counters and then call CheckAchievement for the
 * achievements that event could complete. RegisterEndLevel and RegisterGameEnd fold each map's
 * counters into the game and lifetime totals through CalculateGlobalStats, copy what was earned
 * into gameAchievementsCache and save through PlayerData. SetInitialAchievements must run once
 * before anything reads achievements or achieved; SetInitialGameStats resets the per-game values
 * and SetInitialLevelStats resets the per-map ones. Level times, par times and the best game times
 * and scores are stored in P31Prefs.
 */
using UnityEngine;
/// <summary>
/// Collects achievement data and enters rankings.
/// </summary>
using System.Collections.Generic;
using System;

/// <summary>
/// Static class, so the whole program shares one scoring state; every counter and flag below is
/// reached as a Scoring member.
/// </summary>
public static class Scoring {

    /// <summary>
    /// Fixed at 109 slots, indexed by the numbers passed to CheckAchievement. Each slot stays null
    /// until SetInitialAchievements fills indices 0 to 108, so AquireAchievementTextures,
    /// SaveStatsToFile and CheckAchievementConsistency, which dereference entries without a null
    /// test, need it to have run first.
    /// </summary>
    public static Achievement[] achievements = new Achievement[109];
    /// <summary>
    /// Static field initializers run in textual order, so achievements already exists when its
    /// Length sizes this array. Entry i holds the in-map, in-game and global earned flags for
    /// achievements[i] and is filled from the unlocked table in SetInitialAchievements.
    /// </summary>
    public static Achieved[] achieved = new Achieved[achievements.Length];
    /// <summary>
    /// Set by RegisterHero and cleared by ClearHero. RegisterEnemyDeath records nothing while it is
    /// null, and several condition methods read its health, level, position, type or last attack.
    /// </summary>
    private static Hero hero;
    /// <summary>
    /// Set through RegisterDirector; CheckWereSorry and CheckSucksForYou read the boss life from it
    /// when the player dies.
    /// </summary>
    private static Director director;

    /// <summary>
    /// Lifetime totals from here through snipeKills are reset by neither SetInitialLevelStats nor
    /// SetInitialGameStats, so they accumulate across games. totalTime grows by each map's level
    /// time in CalculateGlobalStats.
    /// </summary>
    public static float totalTime = 0.0f;
    public static int totalKills = 0;
    /// <summary>
    /// Longest chain of kills ever seen in which each kill came within 3 seconds of the one before;
    /// RegisterEnemyDeath raises it only when the current map's record is beaten as well.
    /// </summary>
    public static int maxSpree = 0;
    public static int goldFound = 0;
    public static int healthUsed = 0;
    /// <summary>
    /// Grows only from negative shop amounts passed to RegisterGoldSpent, by their magnitude.
    /// </summary>
    public static int goldSpent = 0;
    public static int totalLevels = 0;
    public static int totalDeaths = 0;
    public static int totalTrapsTriggered = 0;
    public static int gamesWon = 0;
    public static int totalBroken = 0;
    public static int enemiesKilledAtLowHealth = 0;
    /// <summary>
    /// Holds the moment the class was first initialized unless reassigned; CheckWelcomeBack and
    /// CheckWeMissedYou measure the days elapsed since this value.
    /// </summary>
    public static DateTime lastGameEndTime = DateTime.Now;
    public static int waterCreaturesKilled = 0;
    public static int minionsKilled = 0;
    public static int ogresKilled = 0;
    /// <summary>
    /// Indexed in BossName order: 0 ice dragon, 1 fire dragon, 2 undead dragon, 3 yeti, 4 lich, 5
    /// golem. This matches the writes in RegisterBossDeath and the labels written by
    /// SaveStatsToFile.
    /// </summary>
    public static bool[] bossesKilled = new bool[6];
    /// <summary>
    /// Used only to turn boss names into bossesKilled indices, so its member order must match that
    /// array's layout.
    /// </summary>
    private enum BossName { ICE_DRAGON, FIRE_DRAGON, UNDEAD_DRAGON, YETI, LICH, GOLEM };
    public static bool finishedAsBladeMaster = false;
    public static bool finishedAsBattleMage = false;
    public static bool finishedAsDarkRanger = false;
    /// <summary>
    /// Longest single stretch, in level-time seconds, between a full-charge start and its end as
    /// reported to RegisterFullyCharged; startTimeOfCharge holds the start of the stretch in
    /// progress.
    /// </summary>
    public static float maxTimeFullyCharged = 0.0f;
    public static float startTimeOfCharge = 0.0f;
    /// <summary>
    /// Sum of the points of overall achievements on their first global earn; updatePoints is set to
    /// true whenever this total grows.
    /// </summary>
    public static int achievementPoints = 0;
    public static bool updatePoints = false;
    /// <summary>
    /// Kills by ground-slam attacks, and kills by a DarkRanger whose attack was made without
    /// moving; CheckMasterJumper and CheckSniper compare them over the whole lifetime.
    /// </summary>
    public static int jumpAttackDeaths = 0;
    public static int snipeKills = 0;


    /// <summary>
    /// Per-game values from here to goldFoundInGame, reset by SetInitialGameStats; initializedOnce
    /// is the exception and is only ever set to true, by SetInitialLevelStats.
    /// </summary>
    public static bool initializedOnce = false;
    /// <summary>
    /// Starts at 1 on class load, but SetInitialGameStats resets it to 0. RegisterLevelUp
    /// increments it and CheckDomination passes when it reaches exactly 20.
    /// </summary>
    public static int levelInGame = 1;
    public static int totalKillsInGame = 0;
    public static int playerDeathsInGame = 0;
    public static float totalTimeInGame = 0.0f;
    public static bool soldItemInGame = false;
    public static int goldSpentInGame = 0;
    public static int breakablesInGame = 0;
    public static int brokenInGame = 0;

    public static int totalEnemiesInGame = 0;
    public static int healthUsedInGame = 0;
    public static int secretsInGame = 0;
    public static int secretsFoundInGame = 0;
    public static bool isDamagedInGame = false;

    /// <summary>
    /// Filled by CalculateGlobalStats, which merges the per-map lists into these. It stays sorted
    /// by the stats' CompareTo order, and the merge depends on that.
    /// </summary>
    public static List<WeaponStat> weaponStatsInGame = new List<WeaponStat>();
    public static List<ElementStat> elementStatsInGame = new List<ElementStat>();

    /// <summary>
    /// Start true for each game. RegisterEndLevel clears one of them whenever a door of that kind
    /// was spawned in a map but the player left through another door.
    /// </summary>
    public static bool alwaysMonsterDoor = true;
    public static bool alwaysRandomDoor = true;
    public static bool alwaysTreasureDoor = true;
    public static int goldFoundInGame = 0;
    /// <summary>
    /// Adds up each map's CalculateMapScore result in CalculateGlobalStats; RegisterGameEnd
    /// compares it with the stored best score.
    /// </summary>
    public static int currentGameScore = 0;
    /// <summary>
    /// Per-map values from here to lastAttackType are reset by SetInitialLevelStats at the start of
    /// each map.
    /// </summary>
    public static bool hasKilled = false;
    public static int spreeKills = 0;
    public static int perMapBreakables = 0;
    public static int numBroken = 0;
    /// <summary>
    /// A value of -3 makes the first kill of a map start a new spree. For a kill at level time 0.5,
    /// 0.5 - (-3) = 3.5 is not under the 3-second window, so spreeKills becomes 1.
    /// </summary>
    public static float lastKillTime = -3f;
    /// <summary>
    /// A float, but only ever raised by whole deaths, so the exact comparisons with 5 and 10 in the
    /// death-wish checks still hold.
    /// </summary>
    public static float perMapDeaths = 0.0f;
    public static int perMapGold = 0;
    public static int perMapKills = 0;
    public static int perMapMaxSpree = 0;
    /// <summary>
    /// Counts enemies spawned through RegisterEnemySpawn and drops by one for each killed enemy
    /// whose experienceEmpty is true. Such enemies therefore drop out of both sides of the kill-all
    /// comparisons.
    /// </summary>
    public static int perMapEnemies = 0;
    public static int perMapTraps = 0;
    public static int perMapTrapsTriggered = 0;
    public static int perMapSecrets = 0;
    public static int perMapSecretsFound = 0;
    public static List<WeaponStat> perMapWeaponStats = new List<WeaponStat>();
    public static List<ElementStat> perMapElementStats = new List<ElementStat>();
    /// <summary>
    /// Cleared by RegisterMiss. CheckPerfectPrecision also requires at least one kill in the map.
    /// </summary>
    public static bool alwaysHit = true;
    /// <summary>
    /// Kills of enemies that were still in the EnteringFromPit action when they died.
    /// </summary>
    public static int prematureKills = 0;
    public static int perMapHealthUsed = 0;
    public static int perMapPotionsUsed = 0;
    public static int perMapLevelsGained = 0;
    public static bool perMapIsDamaged = false;
    public static bool perMapHasStopped = false;
    public static int enemiesKilledByFire = 0;
    public static int enemiesKilledByPlague = 0;
    public static int enemiesKilledByCritical = 0;
    public static int enemiesKilledByTraps = 0;
    public static int enemiesKilledByAura = 0;
    public static int perMapAttacks = 0;
    /// <summary>
    /// One slot per DoorType value, indexed by the enum's integer value, so those values must run
    /// from 0 without gaps. RegisterDoorSpawn marks the doors present and SetInitialLevelStats
    /// clears them.
    /// </summary>
    public static bool[] doorsInLevel = new bool[Enum.GetValues(typeof(DoorType)).Length];
    /// <summary>
    /// Cleared by any BattleMage attack made while the hero's energy glow is not exactly 1.
    /// </summary>
    public static bool alwaysCharged = true;
    public static bool perMapDetected = false;
    /// <summary>
    /// Number of consecutive kills credited to the same attack id, and that id. A value of -1 means
    /// no strike has killed anything yet in this map.
    /// </summary>
    public static int deathsPerStrike = 0;
    public static int lastAttackID = -1;
    /// <summary>
    /// Consecutive kills by whirlwind attacks; any other kill by a positive attack id resets it to
    /// 0.
    /// </summary>
    public static int whirlwindDeathStreak = 0;
    /// <summary>
    /// Score of the last finished map, as computed in CalculateGlobalStats.
    /// </summary>
    public static int mapScore = 0;
    public static BladeMasterAttackType lastAttackType = BladeMasterAttackType.Attack1;

    /// <summary>
    /// Achievements earned since the map started, in the order earned. Tiered checks remove the
    /// lower tier when the higher one passes, and SetInitialLevelStats empties the list.
    /// </summary>
    public static List<Achievement> achievementCache = new List<Achievement>();
    /// <summary>
    /// Per-game marks by achievement index. They are set from achievementCache at each level end
    /// and at game end, and cleared by SetInitialGameStats and ClearAchievementCache.
    /// </summary>
    public static bool[] gameAchievementsCache = new bool[achieved.Length];

    public static void RegisterHero(Hero newHero) {
        hero = newHero;
    }

    public static void ClearHero() {
        hero = null;
    }

    public static void RegisterDirector(Director newDirector) {
        director = newDirector;
    }

    public static void ClearDirector() {
        director = null;
    }

    //This function should be called every time the player visits the menu, goes back from an adventure to a map,
    //and on every level transition.
    public static void ClearAchievementCache() {
        // Only the per-game marks are cleared; achievementCache and the achieved flags are left as
        // they are.
        if (gameAchievementsCache != null) {
            for (int i = 0; i < gameAchievementsCache.Length; i++) {
                gameAchievementsCache[i] = false;
            }
        }
    }

    /// <summary>
    /// Evaluates one achievement's condition. Points are added and the platform-update flag is set
    /// only the first time an overall achievement is earned; per-map ones never add points. Every
    /// success is appended to achievementCache. Achievement.Check fails once the achievement is held in
    /// its scope (map, game or overall), so a condition that stays true succeeds once in that scope.
    /// </summary>
    private static bool CheckAchievement(int achievementIndex, bool display) {
        if (achievements[achievementIndex].Check()) {
            if (!achieved[achievementIndex].hasAchievedGlobally && !(achievements[achievementIndex].perMap)) {
                achieved[achievementIndex].updateInGameCenter = true;
                achievementPoints += achievements[achievementIndex].achievementPoints;
                updatePoints = true;
            }
            // All three flags are set whatever the achievement's scope, so per-map ones are also
            // marked as earned in the game and globally. SetInitialLevelStats and
            // SetInitialGameStats clear only the in-map and in-game flags, so a per-map
            // achievement can pass again on a later map.
            achieved[achievementIndex].hasAchievedGlobally = true;
            achieved[achievementIndex].hasAchievedInGame = true;
            achieved[achievementIndex].hasAchievedInMap = true;
            // The end-of-level, game-end and most boss checks pass false here. They still record
            // the achievement and add it to achievementCache, just without a popup or sound.
            if (display) {
				Interface.ShowNotification(NotificationType.Achievement, achievements[achievementIndex].ToString(), 3f);
                Sound.PlaySound(SoundType.Achievement);
            }
            achievementCache.Add(achievements[achievementIndex]);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Guards SetInitialAchievements so the table is built once. Later calls, and the unlocked
    /// tables they pass, are ignored.
    /// </summary>
    private static bool achievementsSet = false;
    /// <summary>
    /// Sets default values for the static achievement array as well as the input achievement values
    /// </summary>
    public static void SetInitialAchievements(bool[,] unlocked) {
        if (!achievementsSet) {
            // Player data is synchronized and the language matched to the platform language before
            // any achievement is constructed, and only on the first call.
            PlayerData.Synchronize();
            if(Language.CurrentLanguage() != Platform.language){
                Language.SwitchLanguage(Platform.language);
            }
            // Each entry gets a title, a description, four flags, a condition delegate, an
            // optional progress delegate (null where no fraction is tracked) and two integers. The
            // array slot is the index every CheckAchievement call uses, so moving an entry means
            // changing those calls too.
            achievements[0] = new Achievement("SMALL FRY", "LEVEL UP FOR THE FIRST TIME",
                                              false,false,false,true,
                                              new Achievement.Condition(CheckSmallFry),null,
                                              0, 1);
            achievements[1] = new Achievement("FAT CAT I", "FIND 1000 GOLD",
                                              false,false,false,true,
                                              new Achievement.Condition(CheckFatCatI), new Achievement.Progress(ProgressFatCatI),
                                              5, 1);
            achievements[2] = new Achievement("CHAOS GOD", "KILLING SPREE OF 50 ENEMIES",
                                              false,false,false,true,
                                              new Achievement.Condition(CheckChaosGod), new Achievement.Progress(ProgressChaosGod),
                                              37, 5);
            achievements[3] = new Achievement("HEALTH FREAK I", "USE 100 HEALTH POTIONS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckHealthFreakI), new Achievement.Progress(ProgressHealthFreakI),
                                              46, 1);
            achievements[4] = new Achievement("PIMPED OUT", "SPEND 10000 GOLD AT SHOPKEEPER", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckPimpedOut), new Achievement.Progress(ProgressPimpedOut), 
                                              48, 5);
            achievements[5] = new Achievement("BAD COMPANY I", "KILL 500 ENEMIES",
                                              false,false,false,true,
                                              new Achievement.Condition(CheckBadCompanyI), new Achievement.Progress(ProgressBadCompanyI),
                                              2, 1);
            achievements[6] = new Achievement("DOMINATION", "REACH LEVEL 20",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDomination), null,
                                              1, 10);
            // Slot 7 pairs this title with CheckHomeWrecker, which compares broken loot with
            // spawned loot; RegisterLootFound checks it.
            achievements[7] = new Achievement("COMPLETIONIST", "FIND ALL THE TREASURE ON THE MAP",
                                              false, true, false, false, 
                                              new Achievement.Condition(CheckHomeWrecker), null,
                                              8, 0);
            achievements[8] = new Achievement("TENTACLE TERMINATOR I", "KILL 50 WATER CREATURES",
                                              false,false,false,true,
                                              new Achievement.Condition(CheckTentacleTerminatorI), new Achievement.Progress(ProgressTentacleTerminatorI),
                                              38, 5);
            achievements[9] = new Achievement("DEATH WISH II", "DIE 10 TIMES IN A SINGLE MAP",
                                              true,true,false,false,
                                              new Achievement.Condition(CheckDeathWishII), null,
                                              94, 0);
            achievements[10] = new Achievement("DETERMINATION", "SPEND 50 HOURS IN-GAME",
                                              true,false,false,true,
                                              new Achievement.Condition(CheckDetermination), new Achievement.Progress(ProgressDetermination), 
                                              93, 5);
            // The condition and progress methods here are named CheckThumblessPlayerI and
            // ProgressThumblessPlayerI; the test is totalDeaths equal to exactly 100.
            achievements[11] = new Achievement("FILLING THE MORGUES I", "DIE 100 TIMES", 
                                              true,false,false,true, 
                                              new Achievement.Condition(CheckThumblessPlayerI), new Achievement.Progress(ProgressThumblessPlayerI),
                                              95, 1);
            achievements[12] = new Achievement("SLAYER", "KILL ALL THE ENEMIES IN A MAP",
                                              false,true,false,false,
                                              new Achievement.Condition(CheckSlayer), null,
                                              11, 0);
            achievements[13] = new Achievement("EXPRESS DELIVERY", "FOUGHT YOUR WAY TO THE END OF A MAP IN UNDER 2 MINUTES",        
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckExpressDelivery), null,
                                              15, 0);
            // The game-time achievements are checked only in RegisterGameEnd, against
            // totalTimeInGame, which is the sum of the level times of the game's maps.
            achievements[14] = new Achievement("15 MINUTES OF FAME", "COMPLETE ENTIRE GAME IN LESS THAN 15 MINUTES",
                                              false,false,true,true, 
                                              new Achievement.Condition(Check15MinutesOfFame), null,
                                              16, 5);
            achievements[15] = new Achievement("PERFECT PRECISION", "NEVER MISS AN ENEMY IN A MAP", 
                                              false,true,false,false,  
                                              new Achievement.Condition(CheckPerfectPrecision), null,
                                              36, 0);
            achievements[16] = new Achievement("NOT PLAYING FAIR I","KILL 15 ENEMIES IN A MAP BEFORE THEY REACH THE GROUND", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckNotPlayingFairI), null,
                                              34, 0);
            achievements[17] = new Achievement("THICK SKINNED I", "DON'T USE A SINGLE HEALTH POTION IN A MAP", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckThickSkinnedI), null,
                                              31, 0);
            achievements[18] = new Achievement("DON'T NEED NO HELP", "DON'T USE A SINGLE POTION IN A MAP",
                                              false,true,false,false,
                                              new Achievement.Condition(CheckDontNeedNoHelp), null,
                                              33, 0);
            achievements[19] = new Achievement("PRETTY FAST", "FOUGHT YOUR WAY TO THE END OF A MAP IN UNDER 5 MINUTES",
                                              false,true,false,false,
                                              new Achievement.Condition(CheckPrettyFast), null,
                                              14, 0);
            achievements[20] = new Achievement("SPEED OF LIGHT", "COMPLETE ENTIRE GAME IN LESS THAN 10 MINUTES",
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckSpeedOfLight), null,
                                              17, 10);
            achievements[21] = new Achievement("OVERACHIEVER", "LEVEL UP 10 TIMES IN A SINGLE MAP", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckOverachiever), null,
                                              45, 0);
            achievements[22] = new Achievement("EXPLORER", "FIND EVERY SECRET IN A MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckExplorer), null,
                                              18, 0);
            achievements[23] = new Achievement("LIGHTFOOTED", "AVOID EVERY TRAP IN A MAP", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckLightfooted), null,
                                              20, 0);
            // TREASURE HUNTER is checked from both RegisterLootFound and RegisterGameEnd, each
            // time against the current map's loot counts.
            achievements[24] = new Achievement("TREASURE HUNTER", "FIND MORE THAN 50% OF ALL THE TREASURE ON THE MAP", 
                                               false,false,true,true, 
                                              new Achievement.Condition(CheckTreasureHunter), null,
                                              88, 0);
            achievements[25] = new Achievement("HOARDER", "DON'T SELL ANY OF YOUR POSSESSIONS IN AN ENTIRE GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckHoarder), null,
                                              89, 5);
            achievements[26] = new Achievement("DEATH WISH I", "DIE 5 TIMES IN A SINGLE MAP",
                                               false,true,false,false,
                                              new Achievement.Condition(CheckDeathWishI), null,
                                              92, 0);
            achievements[27] = new Achievement("WE'RE SORRY", "DIE NEAR THE MAP END", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckWereSorry), null,
                                              97, 0);
            achievements[28] = new Achievement("DISEASE CARRIER I", "KILL 10 ENEMIES IN A MAP BY SPREADING PLAGUE",
                                              false,true,false,false,
                                              new Achievement.Condition(CheckDiseaseCarrierI), null,
                                              21, 0);
            achievements[29] = new Achievement("REIGN OF FIRE I", "KILL 15 ENEMIES IN A MAP BY SPREADING FIRE", 
                                               false,true,false,false,
                                              new Achievement.Condition(CheckReignOfFireI), null,
                                              23, 0);
            achievements[30] = new Achievement("CAN'T TOUCH THIS", "KILL 10 ENEMIES IN A MAP WITHOUT TOUCHING THEM", 
                                               false,true,false,false,
                                              new Achievement.Condition(CheckCantTouchThis), null,
                                              29, 0);
            achievements[31] = new Achievement("ACCIDENTS HAPPEN I", "KILL 10 ENEMIES IN A MAP WITH TRAPS", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckAccidentsHappenI), null,
                                              25, 0);
            achievements[32] = new Achievement("GOOD AIM I", "KILL 15 ENEMIES IN A MAP WITH CRITICAL STRIKES",
                                              false,true,false,false,
                                              new Achievement.Condition(CheckGoodAimI), null,
                                              27, 0);
            achievements[33] = new Achievement("UNTOUCHABLE", "DON'T GET HIT ONCE IN A MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckUntouchable), null, 
                                              30, 0);
            achievements[34] = new Achievement("POWERFUL PUNCH I", "KILL MORE THAN ONE ENEMY WITH A SINGLE STRIKE", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckPowerfulPunchI), null,
                                              40, 1);
            achievements[35] = new Achievement("MIGHTY MOUSE", "BEAT A BOSS WHEN YOU'RE BELOW LEVEL 9",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckMightyMouse), null,
                                              64, 5);
            achievements[36] = new Achievement("NO NONSENSE I", "BEAT A BOSS IN UNDER 2 MINUTES",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckNoNonsenseI), null,
                                              62, 10);
            achievements[37] = new Achievement("PUMPED UP I", "SPEND 30 SECONDS FULLY CHARGED", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckPumpedUpI), new Achievement.Progress(ProgressPumpedUpI),
                                              42, 1);
            achievements[38] = new Achievement("PUMPED UP II", "SPEND 90 SECONDS FULLY CHARGED", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckPumpedUpII), new Achievement.Progress(ProgressPumpedUpII),
                                              43, 5);
            achievements[39] = new Achievement("HARD WORKER", "LEVEL UP 5 TIMES IN A SINGLE MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckHardWorker), null,
                                              44, 0);
            achievements[40] = new Achievement("POWERFUL PUNCH II", "KILL MORE THAN 5 ENEMIES WITH A SINGLE STRIKE", 
                                              false,false,false,true,
                                              new Achievement.Condition(CheckPowerfulPunchII), null,
                                              41, 5);
            achievements[41] = new Achievement("REIGN OF FIRE II", "KILL 30 ENEMIES IN A MAP BY SPREADING FIRE", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckReignOfFireII), null,
                                              24, 0);
            achievements[42] = new Achievement("DISEASE CARRIER II", "KILL 20 ENEMIES IN A MAP BY SPREADING PLAGUE", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckDiseaseCarrierII), null,
                                              22, 0);
            achievements[43] = new Achievement("ACCIDENTS HAPPEN II", "KILL 20 ENEMIES IN A MAP WITH TRAPS", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckAccidentsHappenII), null,
                                              26, 0);
            achievements[44] = new Achievement("GOOD AIM II", "KILL 30 ENEMIES IN A MAP WITH CRITICAL STRIKES", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckGoodAimII), null,
                                              28, 0);
            achievements[45] = new Achievement("NOT PLAYING FAIR II", "KILL 30 ENEMIES IN A MAP BEFORE THEY REACH THE GROUND", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckNotPlayingFairII), null,
                                              35, 0);
            achievements[46] = new Achievement("PACIFIST", "DON'T ATTACK ONCE IN AN ENTIRE MAP", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckPacifist), null, 
                                              104, 0);
            // Slot 47 uses CheckScaredToTouch, which needs breakables in the map and none of them
            // broken when the map ends.
            achievements[47] = new Achievement("YOU BREAK IT YOU BUY IT", "DON'T DESTROY A SINGLE OBJECT IN A MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckScaredToTouch), null,
                                              105, 0);
            achievements[48] = new Achievement("ANTS IN PANTS", "NEVER STAND STILL IN AN ENTIRE MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckAntsInPants), null,
                                              106, 0);
            achievements[49] = new Achievement("RESISTANT TO CHANGE", "FIGHT THROUGH A MAP WITHOUT EVER CHANGING YOUR WEAPONS",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckResistantToChange), null,
                                              49, 0);
            achievements[50] = new Achievement("STUPID BUT BRAVE", "COMPLETE A GAME USING ONLY YOUR BASE WEAPONS",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckStupidButBrave), null,
                                              50, 10);
            achievements[51] = new Achievement("OH SNAP", "DIE IN THE FIRST 20 SECONDS ON A NEW MAP",
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckOhSnap), null, 
                                              98, 0);
            achievements[52] = new Achievement("THE IRONY", "DIE NEXT TO A HEALTH POTION",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckTheIrony), null, 
                                              99, 1);
            achievements[53] = new Achievement("SUCKS TO BE YOU", "DIE WITH A BOSS AT LESS THAN 10% HEALTH",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSucksForYou), null,
                                              102, 1);
            achievements[54] = new Achievement("RUNNING WITH SCISSORS", "DIE DUE TO A TRAP AFTER BEATING ALL ENEMIES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckRunningWithScissors), null,
                                              100, 1);
            achievements[55] = new Achievement("CONTAMINATED", "DIE OF POISON AFTER BEATING ALL ENEMIES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckContaminated), null,
                                              101, 1);
            achievements[56] = new Achievement("KAMEHAMEHA", "FULLY CHARGE EVERY SHOT IN A MAP", 
                                              false,true,false,false, 
                                              new Achievement.Condition(CheckKamehameha), null,
                                              51, 0);
            achievements[57] = new Achievement("ACROBATIC", "KILL MORE THAN 50 ENEMIES WITH GROUND SLAM ATTACKS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckMasterJumper), null, 
                                              52, 5);
            achievements[58] = new Achievement("SNIPER", "KILL 30 ENEMIES WHILE STANDING STILL AND SHOOTING", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSniper), null, 
                                              53, 5);
            achievements[59] = new Achievement("TORNADO", "KILL MORE THAN 10 ENEMIES WITH ONE WHIRLWIND", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckTornado), null,
                                              54, 10);
            achievements[60] = new Achievement("SECOND WIND I", "KILL 20 ENEMIES AT LESS THAN 20% HEALTH", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSecondWindI), new Achievement.Progress(ProgressSecondWindI), 
                                              55, 5);
            achievements[61] = new Achievement("SECOND WIND II", "KILL 50 ENEMIES AT LESS THAN 20% HEALTH",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSecondWindII), new Achievement.Progress(ProgressSecondWindII), 
                                              56, 10);
            achievements[62] = new Achievement("NO NONSENSE II", "BEAT A BOSS IN UNDER 1 MINUTE", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckNoNonsenseII), null,
                                              63, 20);
            achievements[63] = new Achievement("NIMBLE NINJA", "BEAT A BOSS WITHOUT BEING HIT",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckNimbleNinja), null,
                                              65, 5);
            achievements[64] = new Achievement("INVINCIBLE", "DON'T TAKE ANY DAMAGE IN AN ENTIRE GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckInvincible), null, 
                                              87, 10);
            achievements[65] = new Achievement("DESTRUCTIVE HABITS I", "BREAK 50% OF ALL THE OBJECTS IN A QUEST",
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckDestructiveHabitsI), null,
                                              9, 1);
            achievements[66] = new Achievement("DESTRUCTIVE HABITS II", "BREAK 90% OF ALL THE OBJECTS IN A QUEST",
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckDestructiveHabitsII), null,
                                              10, 5);
            achievements[67] = new Achievement("GLADIATOR I", "KILL 80% OF MONSTERS IN A GAME",
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckGenocidalI), null,
                                              12, 5);
            achievements[68] = new Achievement("GLADIATOR II", "KILL ALL MONSTERS IN A GAME",
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckGenocidalII), null,
                                              13, 10);
            achievements[69] = new Achievement("ULTIMATE EXPLORER", "FIND ALL THE SECRETS IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckUltimateExplorer), null,
                                              19, 10);
            achievements[70] = new Achievement("THICK SKINNED II", "DON'T USE A SINGLE HEALTH POTION IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckThickSkinnedII), null,
                                              32, 10);
            achievements[71] = new Achievement("EASY GAME", "BEAT A BOSS WITHOUT USING A SINGLE HEALTH POTION", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckEasyGame), null, 
                                              66, 5);
            achievements[72] = new Achievement("BLOODTHIRSTY", "ALWAYS CHOOSE THE MONSTER DOOR IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckBloodthirsty), null, 
                                              79, 5);
            achievements[73] = new Achievement("GAMBLER", "ALWAYS CHOOSE THE GAMBLING DOOR IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckGambler), null, 
                                              80, 5);
            achievements[74] = new Achievement("TASTY POISON", "USE ONLY THE POISON ELEMENT IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckTastyPoison), null, 
                                              82, 5);
            achievements[75] = new Achievement("PYROMANIAC", "USE ONLY THE FIRE ELEMENT IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckPyromaniac), null, 
                                              83, 5);
            achievements[76] = new Achievement("MUGGLE", "NEVER USE AN ELEMENTAL ATTACK IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckMuggle), null, 
                                              86, 5);
            achievements[77] = new Achievement("ICEMAN", "USE ONLY THE ICE ELEMENT IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckSnowman), null, 
                                              84, 5);
            achievements[78] = new Achievement("PURE MAGIC", "USE ONLY THE ETHEREAL ELEMENT IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckPureMagic), null, 
                                              85, 5);
            achievements[79] = new Achievement("BLADEMASTER AWARD", "COMPLETE THE GAME AS A BLADEMASTER",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckBladermasterAward), null, 
                                              75, 5);
            achievements[80] = new Achievement("BATTLEMAGE AWARD", "COMPLETE THE GAME AS A BATTLEMAGE", 
                                              false,false,false,true,
                                              new Achievement.Condition(CheckBattlemageAward), null, 
                                              76, 5);
            achievements[81] = new Achievement("DARKRANGER AWARD", "COMPLETE THE GAME AS A DARKRANGER",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDarkrangerAward), null, 
                                              77, 5);
            achievements[82] = new Achievement("MULTITALENTED", "COMPLETE A GAME WITH EACH HERO CLASS",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckMultitalented), null,
                                              78, 15);
            achievements[83] = new Achievement("DEDICATION I", "WIN 5 GAMES",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDedicationI), new Achievement.Progress(ProgressDedicationI), 
                                              90, 5);
            achievements[84] = new Achievement("DEDICATION II", "WIN 25 GAMES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDedicationII), new Achievement.Progress(ProgressDedicationII), 
                                              91, 10);
            achievements[85] = new Achievement("BAD COMPANY II", "KILL 1000 ENEMIES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckBadCompanyII), new Achievement.Progress(ProgressBadCompanyII),
                                              3, 5);
            achievements[86] = new Achievement("BAD COMPANY III", "KILL 5000 ENEMIES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckBadCompanyIII), new Achievement.Progress(ProgressBadCompanyIII),
                                              4, 10);
            achievements[87] = new Achievement("WE MISSED YOU", "PLAY POCKETRPG FOR THE FIRST TIME IN A MONTH",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckWeMissedYou), null, 
                                              108, 1);
            achievements[88] = new Achievement("WELCOME BACK", "PLAY POCKETRPG FOR THE FIRST TIME IN A WEEK", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckWelcomeBack), null, 
                                              107, 1);
            achievements[89] = new Achievement("FAT CAT II", "FIND 5000 GOLD", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckFatCatII), new Achievement.Progress(ProgressFatCatII),
                                              6, 5);
            achievements[90] = new Achievement("FAT CAT III", "FIND 25 000 GOLD", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckFatCatIII), new Achievement.Progress(ProgressFatCatIII),
                                              7, 10);
            achievements[91] = new Achievement("HEALTH FREAK II", "USE 500 HEALTH POTIONS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckHealthFreakII), new Achievement.Progress(ProgressHealthFreakII),
                                              47, 5);
            achievements[92] = new Achievement("CODENAME GOKU", "LEVEL UP 100 TIMES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckCodenameGoku), new Achievement.Progress(ProgressCodenameGoku), 
                                              60, 10);
            // The progress delegate here is ProgressDestructiveHabitsII, which divides totalBroken
            // by 500, the same target as the condition.
            achievements[93] = new Achievement("DESTRUCTIVE HABITS III", "BREAK 500 OBJECTS",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDestructiveHabitsIII), new Achievement.Progress(ProgressDestructiveHabitsII), 
                                              61, 10);
            achievements[94] = new Achievement("FILLING THE MORGUES II", "DIE 500 TIMES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckThumblessPlayerII), new Achievement.Progress(ProgressThumblessPlayerII),
                                              96, 1);
            achievements[95] = new Achievement("TENTACLE TERMINATOR II", "KILL 100 WATER CREATURES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckTentacleTerminatorII), new Achievement.Progress(ProgressTentacleTerminatorII),
                                              39, 10);
            achievements[96] = new Achievement("SHREK KILLER", "KILL 25 OGRES",
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckShrekKiller), new Achievement.Progress(ProgressShrekKiller),
                                              59, 5);
            achievements[97] = new Achievement("SCHOOLYARD BULLY I", "KILL 100 MINIONS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSchoolyardBullyI), new Achievement.Progress(ProgressSchoolyardBullyI), 
                                              57, 1);
            achievements[98] = new Achievement("SCHOOLYARD BULLY II", "KILL 2000 MINIONS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSchoolyardBullyII), new Achievement.Progress(ProgressSchoolyardBullyII), 
                                              58, 5);
            achievements[99] = new Achievement("CLUMSY", "SET OFF 100 TRAPS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckClumsy), new Achievement.Progress(ProgressClumsy), 
                                              103, 1);
            achievements[100] = new Achievement("ARCTIC WARRIOR", "BEAT THE YETI BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckAbominableSnowman), null,
                                              67,5);
            achievements[101] = new Achievement("PHYLACTERY CRUSHER", "BEAT THE LICH KING BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckPhylacteryCrusher), null,
                                              68,5);
            achievements[102] = new Achievement("SLEDGEHAMMER", "BEAT THE GOLEM BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckSledgehammer), null,
                                              69,5);
            achievements[103] = new Achievement("DRAGON QUENCHER", "BEATH THE FIRE DRAGON BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckDragonQuencher), null,
                                              70, 10);
            achievements[104] = new Achievement("MONSTER MELTER", "BEAT THE ICE DRAGON BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckMonsterMelter), null,
                                              71,10);
            achievements[105] = new Achievement("CHEATING DEATH", "BEAT THE UNDEAD DRAGON BOSS", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckBeatingDeath), null,
                                              72,10);
            // The two boss-set achievements report progress as the share of the three dragons, or
            // of all six bosses, marked in bossesKilled.
            achievements[106] = new Achievement("DRAGON SLAYER", "BEAT ALL THE DRAGON BOSSES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckHowToKillYourDragon), new Achievement.Progress(ProgressHowToKillYourDragon),
                                              73,15);
            achievements[107] = new Achievement("ETERNAL CHAMPION", "BEAT ALL THE BOSSES", 
                                              false,false,false,true, 
                                              new Achievement.Condition(CheckEternalChampion), new Achievement.Progress(ProgressEternalChampion), 
                                              74, 20);
            achievements[108] = new Achievement("GOLD MINER", "ALWAYS CHOOSE THE TREASURE DOOR IN A GAME", 
                                              false,false,true,true, 
                                              new Achievement.Condition(CheckGoldMiner), null, 
                                              81, 5);

            // The rank check only writes log lines and is skipped on iPhone builds. It reads every
            // slot, so it has to come after all 109 assignments.
            if (Application.platform != RuntimePlatform.IPhonePlayer) {
                CheckAchievementConsistency();
            }

            // unlocked needs at least achieved.Length rows and three columns, or this loop throws
            // IndexOutOfRangeException. The three values in row c are passed, in column order, to
            // the Achieved constructor for slot c.
            for (int c = 0; c < achieved.Length; c++) {
                achieved[c] = new Achieved(unlocked[c,0],unlocked[c,1],unlocked[c,2]);
            }
            achievementsSet = true;
        }
    }

    /// <summary>
    /// Drops each icon's texture but keeps its material, so AquireAchievementTextures can assign
    /// the texture again later. Null entries and entries without an icon are skipped.
    /// </summary>
    public static void RemoveAchievementTextures() {
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i] != null && achievements[i].icon != null) {
                achievements[i].icon.mainTexture = null;
            }
        }
    }

    /// <summary>
    /// Creates the material through SetupMaterial when an achievement has none yet, and otherwise
    /// fetches its texture again by enumName. Entries are not tested for null, so
    /// SetInitialAchievements must have run.
    /// </summary>
    public static void AquireAchievementTextures() {
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i].icon == null) {
                achievements[i].SetupMaterial();
            }
            else {
                achievements[i].icon.mainTexture = AchievementIcons.GetAcheivementIcon(achievements[i].enumName);
            }
        }
    }

    /// <summary>
    /// Resets the per-map counters, replaces the per-map stat lists with new empty ones, clears
    /// door presence and every in-map earned flag, and empties achievementCache. Call it at the
    /// start of each map, after SetInitialAchievements has filled achieved.
    /// </summary>
    public static void SetInitialLevelStats() {
        initializedOnce = true;
        hasKilled = false;
        spreeKills = 0;
        perMapBreakables = 0;
        numBroken = 0;
        lastKillTime = -3f;
        perMapDeaths = 0f;
        perMapGold = 0;
        perMapKills = 0;
        perMapMaxSpree = 0;
        perMapEnemies = 0;
        perMapSecrets = 0;
        perMapTraps = 0;
        perMapSecretsFound = 0;
        perMapTrapsTriggered = 0;
        alwaysHit = true;
        prematureKills = 0;
        perMapHealthUsed = 0;
        perMapPotionsUsed = 0;
        // changedWeapon is declared further down, next to RegisterWeaponChanged, and is reset here
        // along with the other per-map values.
        changedWeapon = false;
        perMapLevelsGained = 0;
        alwaysCharged = true;
        perMapDetected = false;
        deathsPerStrike = 0;
        lastAttackID = -1;
        whirlwindDeathStreak = 0;
        lastAttackType = BladeMasterAttackType.Attack1;
        perMapIsDamaged = false;
        perMapHasStopped = false;

        enemiesKilledByFire = 0;
        enemiesKilledByPlague = 0;
        enemiesKilledByCritical = 0;
        enemiesKilledByTraps = 0;
        enemiesKilledByAura = 0;
        perMapAttacks = 0;
        // New lists are created rather than cleared, so a reference to the previous map's list
        // keeps its contents.
        perMapWeaponStats = new List<WeaponStat>();
        perMapElementStats = new List<ElementStat>();
        foreach (DoorType d in Enum.GetValues(typeof(DoorType))) {
            doorsInLevel[(int)d] = false;
        }
        // Only the in-map flags are cleared; per-game and global flags keep their values across
        // maps.
        for (int c = 0; c < achieved.Length; c++) {
            achieved[c].hasAchievedInMap = false;
        }
		achievementCache.Clear();
        UnityEngine.Debug.Log("set initial level stats");
    }

    /// <summary>
    /// Resets the per-game totals, the in-game earned flags and the per-game marks, then saves
    /// stats through PlayerData. Lifetime totals and per-map values are not touched, so each map
    /// still needs SetInitialLevelStats.
    /// </summary>
    public static void SetInitialGameStats() {
        levelInGame = 0;
        totalKillsInGame = 0;
        playerDeathsInGame = 0;
        totalTimeInGame = 0f;
        soldItemInGame = false;
        goldSpentInGame = 0;
        breakablesInGame = 0;
        brokenInGame = 0;
        totalEnemiesInGame = 0;
        healthUsedInGame = 0;
        secretsInGame = 0;
        secretsFoundInGame = 0;
        isDamagedInGame = false;
        weaponStatsInGame = new List<WeaponStat>();
        elementStatsInGame = new List<ElementStat>();

        alwaysMonsterDoor = true;
        alwaysRandomDoor = true;
        alwaysTreasureDoor = true;
        goldFoundInGame = 0;

        // gameAchievementsCache is cleared in the same loop; its initializer sizes it from
        // achieved.Length, so the indices line up.
        for (int c = 0; c < achieved.Length; c++) {
            achieved[c].hasAchievedInGame = false;
            gameAchievementsCache[c] = false;
        }
        PlayerData.SaveStats();
    }

    /// <summary>
    /// Updates the kill counters and runs the kill checks for one enemy death, in this order:
    /// attack source, spread element, pit kill, enemy kind, low health, spree, lifetime totals,
    /// kill-all and sniper. Nothing is recorded while no hero is registered. The enemy's
    /// lastAttackObject is read without a null test.
    /// </summary>
    public static void RegisterEnemyDeath(Enemy enemy) {
        if (hero != null) {
            totalKills++;
            // Enemies with experienceEmpty are removed from the map's enemy count instead of being
            // added to its kills, so they never block the kill-all checks; totalKills still counts
            // them.
            if (enemy.experienceEmpty == false) {
                perMapKills++;
            }
            else {
                perMapEnemies--;
            }

            AttackObject atk = enemy.lastAttackObject;
            lastAttackType = atk.bladeMasterAttackType;
            // A positive attack id is a hero strike that can be followed across kills. Other ids
            // are cast to AttackID to recognise aura and trap kills.
            if (atk.id > 0) {
                if (atk.criticalStrike) {
                    enemiesKilledByCritical++;
                    if (!CheckAchievement(44, true)) {
                        CheckAchievement(32, true);
                    }
                    else {
                        achievementCache.Remove(achievements[32]);
                    }
                }
                
                // Whirlwind kills build their own streak and leave deathsPerStrike and
                // lastAttackID alone. For example, 11 whirlwind kills in a row give a streak of
                // 11, which meets CheckTornado's test of more than 10.
                if (atk.bladeMasterAttackType == BladeMasterAttackType.Whirlwind) {
                    whirlwindDeathStreak++;
                    CheckAchievement(59, true);
                }
                else {
                    whirlwindDeathStreak = 0;
                    // Kills that share one attack id count as one strike. With id 7 killing three
                    // enemies, the first kill sets lastAttackID to 7 and deathsPerStrike to 1, the
                    // second raises it to 2 and meets POWERFUL PUNCH I, and the third raises it to
                    // 3. A kill by a different id restarts the count at 1.
                    if (atk.id == lastAttackID) {
                        deathsPerStrike++;
                        if (!CheckAchievement(40, true)) {
                            CheckAchievement(34, true);
                        }
                        else {
                            achievementCache.Remove(achievements[34]);
                        }
                    }
                    else {
                        lastAttackID = atk.id;
                        deathsPerStrike = 1;
                    }
                }

                // Ground-slam kills are counted after the strike logic, so they also take part in
                // the per-strike count.
                if (atk.bladeMasterAttackType == BladeMasterAttackType.GroundSlam) {
                    jumpAttackDeaths++;
                    CheckAchievement(57, true);
                }
            }
            else {
                AttackID id = (AttackID)atk.id;
                if (id == AttackID.Aura) {
                    enemiesKilledByAura++;
                    CheckAchievement(30, true);
                }
                else if (id == AttackID.Trap) {
                    enemiesKilledByTraps++;
                    if (!CheckAchievement(43, true)) {
                        CheckAchievement(31, true);
                    }
                    else {
                        achievementCache.Remove(achievements[31]);
                    }
                }
            }
            // Only fire or poison kills from an attack that has chained (chains above 0) count as
            // spread kills, and each kill counts toward one element at most.
            if (atk.type == ElementType.Fire && atk.chains > 0) {
                enemiesKilledByFire++;
                if (!CheckAchievement(41, true)) {
                    CheckAchievement(29, true);
                }
                else {
                    achievementCache.Remove(achievements[29]);
                }
            }
            else if(atk.type == ElementType.Poison && atk.chains > 0){
                enemiesKilledByPlague++;
                if (!CheckAchievement(42, true)) {
                    CheckAchievement(28, true);
                }
                else {
                    achievementCache.Remove(achievements[28]);
                }
            }

            if (enemy.actionType == ActionType.EnteringFromPit) {
                prematureKills++;
                if (CheckAchievement(45, true)) {
                    achievementCache.Remove(achievements[16]);
                }
                else {
                    CheckAchievement(16, true);
                }
            }

            // For enemy kinds the lower tier is tried first, and the higher one only when the
            // lower one does not pass. For example, the 100th water creature fails TENTACLE
            // TERMINATOR I (exactly 50) and then passes tier II. No cache entries are removed
            // here.
            if (enemy is Tentacle) {
                waterCreaturesKilled++;

                if (!CheckAchievement(8, true)) {
                    CheckAchievement(95, true);
                }
            }
            else if (enemy is Minion) {
                minionsKilled++;
                if (!CheckAchievement(97, true)) {
                    CheckAchievement(98, true);
                }
            }
            else if (enemy is Ogre) {
                ogresKilled++;
                CheckAchievement(96, true);
            }

            // Uses the hero's health after the kill, as a float ratio. 19 of 100 gives 0.19 and
            // counts, while 20 of 100 gives 0.2 and does not. SECOND WIND I (exactly 20) is tried
            // before II (exactly 50).
            if (((float)hero.health / (float)hero.maxHealth) < 0.2f) {
                enemiesKilledAtLowHealth++;
                if (!CheckAchievement(60, true)) {
                    CheckAchievement(61, true);
                }
            }
            // Kills at 10.0, 11.5 and 14.4 seconds make a spree of 3, since each gap is under 3
            // seconds; a fourth kill at 18.0 (a gap of 3.6) restarts the spree at 1. CHAOS GOD
            // needs the spree to equal exactly 50.
            float time = SceneController.levelTime;
            if (time - lastKillTime < 3f) {
                spreeKills++;
                if (spreeKills > perMapMaxSpree) {
                    perMapMaxSpree = spreeKills;
                    if (spreeKills > maxSpree) {
                        maxSpree = spreeKills;
                    }
                }
                CheckAchievement(2, true);
            }
            else {
                spreeKills = 1;
            }
            lastKillTime = time;
            if (!hasKilled) {
                hasKilled = true;
            }
            // Lifetime kill tiers at 500, 1000 and 5000 are exact matches, so only the kill on
            // which totalKills reaches a threshold can pass that tier. Each tier is tried only
            // when the one before it does not pass.
            if (!CheckAchievement(5, true)) {
                if (!CheckAchievement(85, true)){
                    CheckAchievement(86, true);
                }
            }
            
            // SLAYER is tested after every kill and passes once perMapKills catches up with
            // perMapEnemies.
            CheckAchievement(12, true);
            // A sniper kill needs a DarkRanger hero and an attack flagged as made without moving.
            if (hero.GetHeroType() == HeroType.DarkRanger) {
                if (!atk.hasMoved) {
                    snipeKills++;
                    CheckAchievement(58, true);
                }
            }
        }
    }

    /// <summary>
    /// Deletes the stored time and par keys for adventures 0 to 10 and levels 0 to 24, both ends
    /// included: 11 × 25 = 275 pairs, or 550 keys. Keys outside those ranges are left in place.
    /// </summary>
    public static void ClearLevelTimes() {
        for (int i = 0; i <= 10; i++) {
            for (int j = 0; j <= 24; j++) {
                P31Prefs.DeleteKey("Progress_Adventure_" + i + "_Level_" + j + "_Time");
                P31Prefs.DeleteKey("Progress_Adventure_" + i + "_Level_" + j + "_Time_Par");
            }
        }
    }

    /// <summary>
    /// The key is built from the current adventure and map numbers; GetLevelTime reads the same key
    /// format.
    /// </summary>
    public static void RegisterLevelTime(float time) {
        P31Prefs.SetFloat("Progress_Adventure_" + GameController.GetAdventureNumber() + "_Level_" + GameController.GetMapNumber() + "_Time", time);
    }

    /// <summary>
    /// Returns -1 when no time has been stored for that adventure and level.
    /// </summary>
    public static float GetLevelTime(int adventureNumber, int levelNumber) {
        return P31Prefs.GetFloat("Progress_Adventure_" + adventureNumber + "_Level_" + levelNumber + "_Time", -1);
    }

    /// <summary>
    /// Same key format as the time, with "_Time_Par" at the end; GetLevelTimePar also returns -1
    /// when nothing is stored.
    /// </summary>
    public static void RegisterLevelTimePar(float par) {
        P31Prefs.SetFloat("Progress_Adventure_" + GameController.GetAdventureNumber() + "_Level_" + GameController.GetMapNumber() + "_Time_Par", par);
    }

    public static float GetLevelTimePar(int adventureNumber, int levelNumber) {
        return P31Prefs.GetFloat("Progress_Adventure_" + adventureNumber + "_Level_" + levelNumber + "_Time_Par", -1);
    }

    /// <summary>
    /// Marks the defeated boss in bossesKilled and checks that boss's own achievement. Its
    /// condition always passes, so it is earned on the first kill of that boss. The shared checks
    /// after the type test run for every boss, including one that matches none of the six types;
    /// only DRAGON SLAYER and ETERNAL CHAMPION show a notification.
    /// </summary>
    public static void RegisterBossDeath(GreaterEnemy boss) {
        if (boss is BossDragonBone) {
            bossesKilled[2] = true;
            CheckAchievement(105, false);
        }
        else if (boss is BossDragonFire) {
            bossesKilled[1] = true;
            CheckAchievement(103, false);
        }
        else if (boss is BossDragonIce) {
            bossesKilled[0] = true;
            CheckAchievement(104, false);
        }
        else if (boss is BossYeti) {
            bossesKilled[3] = true;
            CheckAchievement(100, false);
        }
        else if (boss is BossGolem) {
            bossesKilled[5] = true;
            CheckAchievement(102, false);
        }
        else if (boss is BossLich) {
            bossesKilled[4] = true;
            CheckAchievement(101, false);
        }
        // The time checks read the level time at the moment of the kill. A boss killed 90 seconds
        // into the level passes NO NONSENSE I (120 or less) but not II (60 or less).
        CheckAchievement(62, false);
        CheckAchievement(36, false);
        CheckAchievement(106, true);
        CheckAchievement(107, true);
        // EASY GAME and NIMBLE NINJA read the per-map potion and damage values, so they cover the
        // whole map rather than just the boss fight. MIGHTY MOUSE reads the hero's level, so a
        // hero must be registered.
        CheckAchievement(71, false);
        CheckAchievement(63, false);
        CheckAchievement(35, false);
    }

    /// <summary>
    /// Adds one level to the game, lifetime and map counts, then runs the level checks. The map
    /// tiers are exact matches: 5 for HARD WORKER and 10 for OVERACHIEVER; when OVERACHIEVER
    /// passes, HARD WORKER is removed from the cache.
    /// </summary>
    public static void RegisterLevelUp()
    {
        levelInGame++;
        totalLevels++;
        perMapLevelsGained++;
        if (CheckAchievement(21, true)) {
            achievementCache.Remove(achievements[39]);
        }
        else {
            CheckAchievement(39, true);
        }
        // SMALL FRY passes when the lifetime count is exactly 1; CODENAME GOKU (exactly 100) is
        // tried only when SMALL FRY does not pass.
        if (!CheckAchievement(0, true)) {
            CheckAchievement(92, true);
        }
        // DOMINATION reads levelInGame, which SetInitialGameStats sets to 0, so it passes on the
        // 20th level-up of a game.
        CheckAchievement(6, true);
    }

	public static void RegisterMiss(){
		alwaysHit = false;
	}

    /// <summary>
    /// Counts one attack, tracks BattleMage charge, and adds the primary weapon, the optional
    /// secondary weapon and the element to the per-map lists. Weapon names are matched with
    /// string.Equals, so letter case matters. A hero must be registered, since its type is read.
    /// </summary>
    public static void RegisterPlayerAttack(string primary, string secondary, ElementType elementType)
    {
        perMapAttacks++;
        bool primaryFound = false;
        bool secondaryFound = false;
        // An empty secondary name counts as already found, so no entry is made for it. secondary
        // must not be null, because Equals is called on it.
        if(secondary.Equals(string.Empty)){
            secondaryFound = true;
        }
        
        if (hero.heroType == HeroType.BattleMage) {
            if (hero.GetEnergyGlow() != 1f) {
                alwaysCharged = false;
            }
        }
        WeaponStat tempWeaponStat;
        // The scan stops as soon as both names have been found; after the first match, the
        // secondary branch is only tried while the secondary is still missing.
        foreach (WeaponStat weaponStat in perMapWeaponStats) {
            tempWeaponStat = weaponStat;
            if (weaponStat.weaponName.Equals(primary)) {
                primaryFound = true;
                tempWeaponStat.attacksWithWeapon++;
            }
            else if(!secondaryFound && weaponStat.weaponName.Equals(secondary)){
                secondaryFound = true;
                tempWeaponStat.attacksWithWeapon++;
            }

            if(secondaryFound && primaryFound){
                break;
            }
        }
        // Names not seen before are appended, so the list stays in first-use order until
        // CalculateGlobalStats sorts it.
        if (!primaryFound) {
            perMapWeaponStats.Add(new WeaponStat(primary));
        }

        if (!secondaryFound) {
            perMapWeaponStats.Add(new WeaponStat(secondary));
        }

        ElementStat tempElementStat;
        bool elementFound = false;
        // Only the first entry with a matching element type is counted; an element type not seen
        // before is appended.
        foreach (ElementStat elementStat in perMapElementStats) {
            tempElementStat = elementStat;
            if (elementStat.elementType == elementType) {
                elementFound = true;
                tempElementStat.attacksWithElement++;
                break;
            }
        }
        if (!elementFound) {
            perMapElementStats.Add(new ElementStat(elementType));
        }
    }

    /// <summary>
    /// Overload for attacks that carry only an element. It counts the attack and the element the
    /// same way, without weapon names or charge tracking.
    /// </summary>
    public static void RegisterPlayerAttack(ElementType elementType) {
        perMapAttacks++;
        ElementStat tempElementStat;
        bool elementFound = false;
        foreach (ElementStat elementStat in perMapElementStats) {
            tempElementStat = elementStat;
            if (elementStat.elementType == elementType) {
                elementFound = true;
                tempElementStat.attacksWithElement++;
                break;
            }
        }
        if (!elementFound) {
            perMapElementStats.Add(new ElementStat(elementType));
        }
    }

    /// <summary>
    /// EXPLORER needs every spawned secret found. Spawn and disable calls move perMapSecrets, so
    /// the test uses the counts at the moment of this find.
    /// </summary>
    public static void RegisterSecretFound() {
        perMapSecretsFound++;
        CheckAchievement(22, true);
    }

    /// <summary>
    /// CLUMSY needs exactly 100 lifetime triggers; the per-map count decides LIGHTFOOTED at level
    /// end.
    /// </summary>
    public static void RegisterTrapTriggered() {
        perMapTrapsTriggered++;
        totalTrapsTriggered++;
        CheckAchievement(99, true);
    }

    /// <summary>
    /// Only negative values count as spending, and their magnitude is added: -250 raises goldSpent
    /// by 250. Zero and positive values change nothing. PIMPED OUT needs 10000 or more.
    /// </summary>
    public static void RegisterGoldSpent(int goldGainedInShop) {
        if (goldGainedInShop < 0) {
            goldSpent -= goldGainedInShop;
            CheckAchievement(4, true);
        }
    }

    /// <summary>
    /// Marks the game as having a sale, which makes HOARDER fail at game end.
    /// </summary>
    public static void RegisterShopkeeperSale() {
        soldItemInGame = true;
    }

    /// <summary>
    /// Receives information about each shopkeeper transcaction. Because players can trade back and forth to
    /// buy and sell at a profit, each transaction should be heavily scrutinized before logging
    /// </summary>
    public static void RegisterShopkeeperTransaction(int goldValue) {
        // Negative and zero values leave the flag alone. Any positive value marks that something
        // was sold this game, just as RegisterShopkeeperSale does.
        if (goldValue < 0) {
            return;
        }
        else {
            if (!soldItemInGame && goldValue > 0) {
                soldItemInGame = true;
            }
        }
    }

    /// <summary>
    /// true records when the current full charge began; false measures the stretch since the last
    /// stored start. Charging at 10 s and releasing at 45 s gives 35 s. That beats a previous best
    /// of 20, so the best becomes 35, PUMPED UP I (30 or more) passes and II (90 or more) does not.
    /// </summary>
    public static void RegisterFullyCharged(bool fullCharge) {
        if (fullCharge) {
            startTimeOfCharge = SceneController.levelTime;
        }
        else {
            float fullyChargedTime = SceneController.levelTime - startTimeOfCharge;
            if (fullyChargedTime > maxTimeFullyCharged) {
                maxTimeFullyCharged = fullyChargedTime;
                CheckAchievement(37, true);
                CheckAchievement(38, true);
            }
        }
    }

    /// <summary>
    /// Coins add their worth to the lifetime and per-map gold; the per-map amount reaches
    /// PlayerData.playerGold only in CalculateGlobalStats. obj must be a Coin for coin pickups, or
    /// the cast throws InvalidCastException.
    /// </summary>
    public static void RegisterPickup(PickupableType pickupType, int specificPickup, MonoBehaviour obj) {
        switch (pickupType) {
            case PickupableType.Coin: {
                    goldFound += ((Coin)obj).worth;
                    perMapGold += ((Coin)obj).worth;
                    // The FAT CAT tiers (1000, 5000, 25000) are tried in order and stop at the
                    // first that passes, so one coin earns at most one tier. A tier skipped this
                    // way is tried again on the next coin.
                    if (!CheckAchievement(1, true) && !CheckAchievement(89, true)) {
                        CheckAchievement(90, true);
                    }
                    break;
                }
            case PickupableType.Potion: {
                    // Every potion counts toward DON'T NEED NO HELP; only health potions also
                    // raise the health counts and the HEALTH FREAK tiers (exactly 100, then
                    // exactly 500).
                    perMapPotionsUsed++;
                    if (specificPickup == (int)PotionType.Health) {
                        perMapHealthUsed++;
                        healthUsed++;
                        if (!CheckAchievement(3, true)) {
                            CheckAchievement(91, true);
                        }
                    }
                    break;
                }
        }
    }

    public static void RegisterPlayerHurt() {
        // Once set, the map counts as damaged; CalculateGlobalStats copies this into
        // isDamagedInGame.
        perMapIsDamaged = true;
    }

    /// <summary>
    /// Counts the death at the map, lifetime and game levels, then runs the death checks. Several
    /// of them read the hero, the map or the director, so these should be registered when a death
    /// is reported.
    /// </summary>
    public static void RegisterPlayerDeath() {
        perMapDeaths++;
        totalDeaths++;
        playerDeathsInGame++;
        if (CheckAchievement(9, true)) {
            achievementCache.Remove(achievements[26]);
        }
        else {
            CheckAchievement(26, true);
        }
        // OH SNAP passes for a death at a level time of 20 seconds or less.
        CheckAchievement(51, true);
        if (!CheckAchievement(11, true)) {
            CheckAchievement(94, true);
        }
        CheckAchievement(52, true);
        // CONTAMINATED is tried first and RUNNING WITH SCISSORS only when it does not pass; both
        // need every counted enemy in the map to be dead.
        if (!CheckAchievement(55, true)) {
            CheckAchievement(54, true);
        }
        // WE'RE SORRY and SUCKS TO BE YOU read the boss life from the director at the moment of
        // death.
        CheckAchievement(27, true);
        CheckAchievement(53, true);
    }

    public static void RegisterPlayerHalt() {
        // Stops during the first 2 seconds of level time are ignored. After that, the first stop
        // marks the map, which makes ANTS IN PANTS fail at level end.
        if (SceneController.levelTime > 2f && !perMapHasStopped) {
            perMapHasStopped = true;
        }
    }

    /// <summary>
    /// Returns the weapon with the strictly highest count in the current map. On a tie the earlier
    /// entry is kept, and an empty list, or one where every count is 0, gives string.Empty.
    /// </summary>
    public static string GetMostAttackWeapon() {
        string mostAttackWeapon = string.Empty;
        int mostAttacks = 0;
        foreach (WeaponStat stat in perMapWeaponStats) {
            if (stat.attacksWithWeapon > mostAttacks) {
                mostAttacks = stat.attacksWithWeapon;
                mostAttackWeapon = stat.weaponName;
            }
        }
        return mostAttackWeapon;
    }

    public static void RegisterSeenByEnemy() {
        // Marks the map as one where an enemy saw the player.
        perMapDetected = true;
    }

    /// <summary>
    /// Same scan for elements; when no element has a count above 0, the name of ElementType.None is
    /// returned.
    /// </summary>
    public static string GetMostAttackElement() {
        ElementType mostAttackElement = ElementType.None;
        int mostAttacks = 0;
        foreach (ElementStat stat in perMapElementStats) {
            if (stat.attacksWithElement > mostAttacks) {
                mostAttacks = stat.attacksWithElement;
                mostAttackElement = stat.elementType;
            }
        }
        return mostAttackElement.ToString();
    }

    /// <summary>
    /// Folds the finished map's counters into the per-game and lifetime totals, works out the map
    /// score, merges the per-map weapon and element stats into the per-game lists, and carries the
    /// damage flag forward. RegisterEndLevel and RegisterGameEnd both call it, before their checks
    /// read the totals.
    /// </summary>
    private static void CalculateGlobalStats(){
        totalTimeInGame += SceneController.levelTime;
        totalTime += SceneController.levelTime;
        breakablesInGame += perMapBreakables;
        brokenInGame += numBroken;
        totalEnemiesInGame += perMapEnemies;
        totalKillsInGame += perMapKills;
        healthUsedInGame += perMapHealthUsed;
        secretsInGame += perMapSecrets;
        secretsFoundInGame += perMapSecretsFound;
        // Coins collected during the map are credited to the player's gold only here.
        PlayerData.playerGold += perMapGold;
        goldFoundInGame += perMapGold;
        // The map score is computed from this map's kills, level time and gold before the per-map
        // values are reset elsewhere.
        mapScore = CalculateMapScore();
        currentGameScore += mapScore;

        // Both merges below need sorted inputs. The per-map lists are sorted here; the per-game
        // lists are already sorted because each is either the result of an earlier merge or a new
        // empty list.
        perMapWeaponStats.Sort();
        perMapElementStats.Sort();
        
        // With entries ordered by CompareTo, per-map [A:3, B:2] and game [B:5, C:1] merge to [A:3,
        // B:7, C:1]. Matching entries are summed, and the result is a new list that replaces
        // weaponStatsInGame.
        List<WeaponStat>.Enumerator first = perMapWeaponStats.GetEnumerator();
        List<WeaponStat>.Enumerator second = weaponStatsInGame.GetEnumerator();
        List<WeaponStat> result = new List<WeaponStat>();
        bool xValid = first.MoveNext(), yValid = second.MoveNext();
        while (xValid && yValid){
            //compareTo function allows us to merge alphabetically like mergesort
            int compare = first.Current.CompareTo(second.Current);
            //first < second
            if(compare < 0){
                //add the current "first" value to result and move on to the next "first" value
                result.Add(first.Current);
                xValid = first.MoveNext();
            }
            //first > second
            else if(compare > 0){
                //add the current "second" value to result and move on to the next "second" value
                result.Add(second.Current);
                yValid = second.MoveNext();
            }
            //first == second
            else{
                //weapon exists in both lists, so add the stats from each list together and add to the result
                WeaponStat temp = first.Current;
                temp.attacksWithWeapon += second.Current.attacksWithWeapon;
                result.Add(temp);
                xValid = first.MoveNext();
                yValid = second.MoveNext();
            }
        }

        //add the remaining valid values to result
        if(xValid){
            // At most one list still has entries, because the loop ends as soon as either
            // enumerator runs out. The do-while adds Current before calling MoveNext, because the
            // last MoveNext already succeeded for it.
            do{
                result.Add(first.Current);
            }while(first.MoveNext());
        }else if(yValid){
            do{
                result.Add(second.Current);
            }while(second.MoveNext());
        }
        weaponStatsInGame = result;

        // Same merge for element stats; entries with the same element are summed into one.
        List<ElementStat>.Enumerator temp1 = perMapElementStats.GetEnumerator();
        List<ElementStat>.Enumerator temp2 = elementStatsInGame.GetEnumerator();
        List<ElementStat> temp3 = new List<ElementStat>();
        xValid = temp1.MoveNext(); yValid = temp2.MoveNext();
        while (xValid && yValid)
        {
            int compare = temp1.Current.CompareTo(temp2.Current);
            if (compare < 0)
            {
                temp3.Add(temp1.Current);
                xValid = temp1.MoveNext();
            }
            else if (compare > 0)
            {
                temp3.Add(temp2.Current);
                yValid = temp2.MoveNext();
            }
            else
            {
                ElementStat temp = temp1.Current;
                temp.attacksWithElement += temp2.Current.attacksWithElement;
                temp3.Add(temp);
                xValid = temp1.MoveNext();
                yValid = temp2.MoveNext();
            }
        }
        if (xValid)
        {
            do
            {
                temp3.Add(temp1.Current);
            } while (temp1.MoveNext());
        }
        else if (yValid)
        {
            do
            {
                temp3.Add(temp2.Current);
            } while (temp2.MoveNext());
        }
        elementStatsInGame = temp3;
        // Once set, isDamagedInGame stays true for the rest of the game.
        if (perMapIsDamaged && !isDamagedInGame) {
            isDamagedInGame = true;
        }
    }

    /// <summary>
    /// Closes a map. It folds the map's stats into the game totals and updates the door-choice
    /// flags from the door taken. Unless the player was defeated, it runs the end-of-map checks
    /// without popups. It then marks this map's earned achievements in gameAchievementsCache and
    /// saves stats.
    /// </summary>
    public static void RegisterEndLevel(DoorType doorType) {
        CalculateGlobalStats();
        // Suppose a map spawned a monster door and a treasure door and the player left by the
        // monster door: alwaysTreasureDoor becomes false and alwaysMonsterDoor stays true. Door
        // types that were not spawned, and the door taken, leave the flags alone.
        foreach (DoorType d in Enum.GetValues(typeof(DoorType))) {
            if (d != doorType) {
                if (doorsInLevel[(int)d]) {
                    switch (d) {
                        case DoorType.MonsterDoor: {
                                alwaysMonsterDoor = false;
                                break;
                            }
                        case DoorType.RandomDoor: {
                                alwaysRandomDoor = false;
                                break;
                            }
                        case DoorType.TreasureDoor: {
                                alwaysTreasureDoor = false;
                                break;
                            }
                    }
                }
            }
        }
        // A defeat skips every map-completion check; the stats were still folded in above.
        if (doorType != DoorType.Defeated) {
            CheckAchievement(18, false);
            // PRETTY FAST (under 300 s) is tested before EXPRESS DELIVERY (under 120 s), so a
            // passing EXPRESS DELIVERY can then remove it from the cache. Both also need at least
            // one kill in the map.
            CheckAchievement(19, false);
            if (CheckAchievement(13, false)) {
                achievementCache.Remove(achievements[19]);
            }
            CheckAchievement(23, false);
            // WELCOME BACK (7 days since lastGameEndTime) is tried before WE MISSED YOU (28 days);
            // the longer gap is checked only when the shorter one does not pass.
            if (!CheckAchievement(88, false)) {
                CheckAchievement(87, false);
            }
            CheckAchievement(47, false);
            CheckAchievement(17, false);
            CheckAchievement(33, false);
            // The DEDICATION tiers and DETERMINATION are lifetime values and are checked here as
            // well as at game end.
            if (!CheckAchievement(83, false)) {
                CheckAchievement(84, false);
            }
            CheckAchievement(10, false);
            CheckAchievement(15, false);
            CheckAchievement(48, false);
            CheckAchievement(49, false);
            CheckAchievement(46, false);
            CheckAchievement(56, false);
        }
        UnityEngine.Debug.Log("Register end level");
        // Marks every achievement earned during this map as earned in the game; each achievement's
        // index must lie within gameAchievementsCache.
        foreach (Achievement achievement in achievementCache) {
            gameAchievementsCache[achievement.index] = true;
        }
        PlayerData.SaveStats();
    }
	
    /// <summary>
    /// Counts a won game and folds in the last map's stats, then runs the per-game and lifetime
    /// checks without popups. It records the hero class's completion, marks earned achievements in
    /// gameAchievementsCache, saves stats, and updates the best time and score for the game mode.
    /// </summary>
    public static void RegisterGameEnd(){
        gamesWon++;
        UnityEngine.Debug.Log("Register Game End");
        CalculateGlobalStats();
        // SPEED OF LIGHT (600 s or less) removes 15 MINUTES OF FAME (900 s or less) from the cache
        // when it passes. A 540 s game passes both checks, but only SPEED OF LIGHT stays in the
        // cache.
        CheckAchievement(14, false);
        if (CheckAchievement(20, false)) {
            achievementCache.Remove(achievements[14]);
        }
        // DESTRUCTIVE HABITS II (90%) is tried before I (50%), and GLADIATOR II (all kills) before
        // I (80%). The lower tier runs only when the higher one does not pass.
        if (!CheckAchievement(66, false)) {
            CheckAchievement(65, false);
        }
        if (!CheckAchievement(68, false)) {
            CheckAchievement(67, false);
        }
        CheckAchievement(25, false);
        CheckAchievement(24, false);

        // THICK SKINNED II for the whole game removes EASY GAME from this cache when it passes,
        // and INVINCIBLE removes NIMBLE NINJA the same way.
        if (CheckAchievement(70, false)) {
            achievementCache.Remove(achievements[71]);
        }
        CheckAchievement(69, false);
        if (CheckAchievement(64, false)) {
            achievementCache.Remove(achievements[63]);
        }
        if (!CheckAchievement(83, false)) {
            CheckAchievement(84, false);
        }
        CheckAchievement(10, false);
        // Class awards are given only when the game ended on adventure number 4. The finished
        // flags persist, and MULTITALENTED needs all three.
        if (hero != null && GameController.GetAdventureNumber() == 4) {
            switch (hero.GetHeroType()) {
                case HeroType.BattleMage: {
                        finishedAsBattleMage = true;
                        CheckAchievement(80, false);
                        break;
                    }
                case HeroType.BladeMaster: {
                        finishedAsBladeMaster = true;
                        CheckAchievement(79, false);
                        break;
                    }
                case HeroType.DarkRanger: {
                        finishedAsDarkRanger = true;
                        CheckAchievement(81, false);
                        break;
                    }
            }
        }
        CheckAchievement(82, false);
        // The element-only checks are tried in this order and stop at the first that passes:
        // MUGGLE, ICEMAN, PURE MAGIC, TASTY POISON, then PYROMANIAC.
        if (!CheckAchievement(76, false) && !CheckAchievement(77, false) && !CheckAchievement(78, false)
            && !CheckAchievement(74, false)) {
            CheckAchievement(75, false);
        }
        // STUPID BUT BRAVE counts the distinct weapon names merged into the game's list.
        CheckAchievement(50, false);
        CheckAchievement(72, false);
        CheckAchievement(73, false);
        CheckAchievement(108, false);

        foreach (Achievement achievement in achievementCache) {
            gameAchievementsCache[achievement.index] = true;
        }
        PlayerData.SaveStats();

        // Best results are kept per mode under separate keys, with a lower time and a higher score
        // counting as better. The defaults of positive infinity and int.MinValue mean the first
        // finished game of a mode stores both.
        if (GameController.gameMode == GameMode.FullGame) {
            float bestTime = P31Prefs.GetFloat("bestFullGameTime", float.PositiveInfinity);
            if (totalTimeInGame < bestTime) {
                P31Prefs.SetFloat("bestFullGameTime", totalTimeInGame);
            }
            int bestScore = P31Prefs.GetInt("bestFullGameScore", int.MinValue);
            if (currentGameScore > bestScore) {
                P31Prefs.SetInt("bestFullGameScore", currentGameScore);
            }
        }
        else {
            float bestTime = P31Prefs.GetFloat("bestQuickGameTime", float.PositiveInfinity);
            if (totalTimeInGame < bestTime) {
                P31Prefs.SetFloat("bestQuickGameTime", totalTimeInGame);
            }
            int bestScore = P31Prefs.GetInt("bestQuickGameScore", int.MinValue);
            if (currentGameScore > bestScore) {
                P31Prefs.SetInt("bestQuickGameScore", currentGameScore);
            }
        }        
    }

    public static void RegisterEnemySpawn() {
        // The spawn counters give the denominators for the per-map checks; the matching disable
        // methods subtract from them again.
        perMapEnemies++;
    }

    public static void RegisterSecretSpawn() {
        perMapSecrets++;
    }

    public static void RegisterLootSpawn() {
        perMapBreakables++;
    }

    /// <summary>
    /// Checks the lifetime DESTRUCTIVE HABITS III (exactly 500 broken), COMPLETIONIST (every
    /// spawned breakable broken) and, without a popup, TREASURE HUNTER, which is checked again at
    /// game end.
    /// </summary>
    public static void RegisterLootFound() {
        numBroken++;
        totalBroken++;
        UnityEngine.Debug.Log("Loot Found " + numBroken + "  map loot " + perMapBreakables);
        CheckAchievement(93, true);
        CheckAchievement(7, true);
        CheckAchievement(24, false);
    }

    public static void RegisterLootDisable()
    {
        // Removes a breakable from the map's count, so it no longer has to be broken for
        // COMPLETIONIST or TREASURE HUNTER.
        perMapBreakables--;
    }

    public static void RegisterSecretDisable() {
        // Removes a secret from the map's count, so EXPLORER no longer waits for it.
        perMapSecrets--;
    }

    public static void RegisterTrapSpawn()
    {
        // LIGHTFOOTED passes only in maps where at least one trap was spawned.
        perMapTraps++;
    }

    public static void RegisterDoorSpawn(DoorType doorType) {
        // Marks that a door of this type exists in the current map; RegisterEndLevel reads this.
        doorsInLevel[(int)doorType] = true;
    }

    #region CheckAchievement Functions

    private static bool CheckDeathWishI() {
        return (perMapDeaths == 5);
    }

    private static bool CheckDeathWishII() {
        return (perMapDeaths == 10);
    }

    private static bool CheckDontNeedNoHelp() {
        return (perMapPotionsUsed == 0);
    }

    /// <summary>
    /// Needs at least one spawned secret, so a map without secrets never passes.
    /// </summary>
    private static bool CheckExplorer() {
        return (perMapSecrets == perMapSecretsFound && perMapSecrets > 0);
    }

    /// <summary>
    /// Reads the level time at the call in RegisterEndLevel and needs at least one kill.
    /// </summary>
    private static bool CheckExpressDelivery() {
        return (SceneController.levelTime < 120f && perMapKills > 0);
    }

    private static bool CheckHardWorker() {
        return (perMapLevelsGained == 5);
    }

    /// <summary>
    /// Called only from RegisterLootFound, after numBroken has been raised. With 4 breakables it
    /// passes on the fourth find; a map whose loot is never broken never reaches this test.
    /// </summary>
    private static bool CheckHomeWrecker() {
        return perMapBreakables == numBroken;
    }

    /// <summary>
    /// Broken loot must exceed half: with 10 breakables, 6 broken passes (5 &lt; 6) and 5 broken
    /// does not.
    /// </summary>
    private static bool CheckTreasureHunter() {
        return ((float)perMapBreakables * 0.5f) < numBroken;
    }

    private static bool CheckLightfooted() {
        return (perMapTrapsTriggered == 0 && perMapTraps > 0);
    }

    /// <summary>
    /// Inclusive: a death at exactly 20.0 seconds still passes.
    /// </summary>
    private static bool CheckOhSnap() {
        return (SceneController.levelTime <= 20f);
    }

    private static bool CheckOverachiever() {
        return (perMapLevelsGained == 10);
    }

    private static bool CheckPrettyFast() {
        return (SceneController.levelTime < 300f && perMapKills > 0);
    }

    /// <summary>
    /// Needs breakables in the map and none broken when the map ends.
    /// </summary>
    private static bool CheckScaredToTouch() {
        return (numBroken == 0 && perMapBreakables > 0);
    }

    /// <summary>
    /// Needs at least one counted enemy, so an empty map does not pass.
    /// </summary>
    private static bool CheckSlayer() {
        return (perMapEnemies == perMapKills && perMapEnemies > 0);
    }

    private static bool CheckThickSkinnedI(){
        return (perMapHealthUsed == 0);
    }

    private static bool CheckNotPlayingFairI() {
        return (prematureKills == 15);
    }

    private static bool CheckNotPlayingFairII() {
        return (prematureKills == 30);
    }

    /// <summary>
    /// 900 seconds is 15 minutes, and 600 seconds is 10 minutes; both tests include the limit.
    /// </summary>
    private static bool Check15MinutesOfFame() {
        return (totalTimeInGame <= 900f);
    }

    private static bool CheckSpeedOfLight() {
        return (totalTimeInGame <= 600f);
    }

    /// <summary>
    /// Float division: 45 of 90 broken gives 0.5 and passes tier I, and 81 of 90 gives 0.9 and
    /// passes tier II. With no breakables in the game, 0/0 is NaN and the comparison is false.
    /// </summary>
    private static bool CheckDestructiveHabitsI() {
        return (((float)brokenInGame / (float)breakablesInGame) >= 0.5f);
    }

    private static bool CheckDestructiveHabitsII() {
        return (((float)brokenInGame / (float)breakablesInGame) >= 0.9f);
    }

    /// <summary>
    /// 80 kills of 100 enemies gives exactly 0.8 and passes. A game with no counted enemies gives
    /// NaN and fails here, while CheckGenocidalII passes it because 0 equals 0.
    /// </summary>
    private static bool CheckGenocidalI() {
        return (((float)totalKillsInGame / (float)totalEnemiesInGame) >= 0.8f);
    }

    private static bool CheckGenocidalII() {
        return (totalKillsInGame == totalEnemiesInGame);
    }

    private static bool CheckHoarder(){
        return (!soldItemInGame);
    }

    private static bool CheckPennyPincher() {
        return (goldSpentInGame == 0);
    }

    private static bool CheckThickSkinnedII() {
        return (healthUsedInGame == 0);
    }

    /// <summary>
    /// Passes when the game spawned no secrets, because 0 equals 0.
    /// </summary>
    private static bool CheckUltimateExplorer() {
        return (secretsFoundInGame == secretsInGame);
    }

    private static bool CheckInvincible(){
        return (!isDamagedInGame);
    }

    private static bool CheckUntouchable() {
        return (!perMapIsDamaged);
    }

    /// <summary>
    /// Most lifetime thresholds in this region use exact equality, so they pass only on the call
    /// where the counter lands on the number. The progress functions return the fraction of the
    /// target, which goes above 1 once the counter passes it.
    /// </summary>
    private static bool CheckBadCompanyI()
    {
        return (totalKills == 500);
    }

    private static float ProgressBadCompanyI() {
        return (((float)totalKills) / 500);
    }

    private static bool CheckBadCompanyII()
    {
        return (totalKills == 1000);
    }

    private static float ProgressBadCompanyII() {
        return (((float)totalKills) / 1000);
    }

    private static bool CheckBadCompanyIII()
    {
        return (totalKills == 5000);
    }

    private static float ProgressBadCompanyIII() {
        return (((float)totalKills) / 5000);
    }

    /// <summary>
    /// spreeKills is reset per map, so the 50-kill spree must happen within one map.
    /// </summary>
    private static bool CheckChaosGod()
    {
        return (spreeKills == 50);
    }

    private static float ProgressChaosGod() {
        return (((float)spreeKills) / 50);
    }

    private static bool CheckClumsy()
    {
        return (totalTrapsTriggered == 100);
    }

    private static float ProgressClumsy() {
        return (((float)totalTrapsTriggered) / 100);
    }

    private static bool CheckCodenameGoku()
    {
        return totalLevels == 100;
    }

    private static float ProgressCodenameGoku() {
        return (((float)totalLevels) / 100);
    }

    private static bool CheckDedicationI() {
        return (gamesWon == 5);
    }

    private static float ProgressDedicationI() {
        return (((float)gamesWon) / 5);
    }

    private static bool CheckDedicationII() {
        return (gamesWon == 25);
    }

    private static float ProgressDedicationII() {
        return (((float)gamesWon) / 25);
    }

    private static bool CheckDestructiveHabitsIII()
    {
        return totalBroken == 500;
    }

    private static float ProgressDestructiveHabitsII() {
        return (((float)totalBroken) / 500);
    }

    /// <summary>
    /// 180000 seconds is 50 hours; totalTime is the sum of the level times of finished maps.
    /// </summary>
    private static bool CheckDetermination()
    {
        return totalTime >= 180000;
    }

    private static float ProgressDetermination() {
        return (totalTime / 180000);
    }

    /// <summary>
    /// Reads the per-game level count, not the lifetime one.
    /// </summary>
    private static bool CheckDomination(){
        return (levelInGame == 20);
    }

    /// <summary>
    /// The FAT CAT tiers use "at least", so a large coin that jumps past a threshold still passes.
    /// </summary>
    private static bool CheckFatCatI()
    {
        return goldFound >= 1000;
    }

    private static float ProgressFatCatI() {
        return (((float)goldFound) / 1000);
    }

    private static bool CheckFatCatII()
    {
        return goldFound >= 5000;
    }

    private static float ProgressFatCatII() {
        return (((float)goldFound) / 5000);
    }

    private static bool CheckFatCatIII()
    {
        return goldFound >= 25000;
    }

    private static float ProgressFatCatIII() {
        return (((float)goldFound) / 25000);
    }

    private static bool CheckHealthFreakI()
    {
        return healthUsed == 100;
    }

    private static float ProgressHealthFreakI() {
        return (((float)healthUsed) / 100);
    }

    private static bool CheckHealthFreakII()
    {
        return healthUsed == 500;
    }

    private static float ProgressHealthFreakII() {
        return (((float)healthUsed) / 500);
    }

    /// <summary>
    /// Level time at the boss kill: 120 seconds or less for tier I, 60 or less for tier II.
    /// </summary>
    private static bool CheckNoNonsenseI()
    {
        return SceneController.levelTime <= 120f;
    }

    private static bool CheckNoNonsenseII()
    {
        return SceneController.levelTime <= 60f;
    }

    /// <summary>
    /// Uses "at least", unlike most lifetime counters, so a large purchase that crosses 10000
    /// passes.
    /// </summary>
    private static bool CheckPimpedOut()
    {
        return goldSpent >= 10000;
    }

    private static float ProgressPimpedOut() {
        return (((float)goldSpent) / 10000);
    }

    private static bool CheckSecondWindI()
    {
        return enemiesKilledAtLowHealth == 20;
    }

    private static float ProgressSecondWindI() {
        return (((float)enemiesKilledAtLowHealth) / 20);
    }

    private static bool CheckSecondWindII()
    {
        return enemiesKilledAtLowHealth == 50;
    }

    private static float ProgressSecondWindII() {
        return (((float)enemiesKilledAtLowHealth) / 50);
    }

    /// <summary>
    /// Passes only on the first level-up ever, when totalLevels is exactly 1.
    /// </summary>
    private static bool CheckSmallFry()
    {
        return totalLevels == 1;
    }

    private static bool CheckThumblessPlayerI()
    {
        return totalDeaths == 100;
    }

    private static float ProgressThumblessPlayerI() {
        return (((float)totalDeaths) / 100);
    }

    private static bool CheckThumblessPlayerII()
    {
        return totalDeaths == 500;
    }

    private static float ProgressThumblessPlayerII() {
        return (((float)totalDeaths) / 500);
    }

    /// <summary>
    /// TotalDays is fractional, so 27 days and 23 hours gives about 27.96 and fails the 28-day
    /// test.
    /// </summary>
    private static bool CheckWeMissedYou()
    {
        return (DateTime.Now - lastGameEndTime).TotalDays >= 28.0;
    }

    private static bool CheckWelcomeBack()
    {
        return (DateTime.Now - lastGameEndTime).TotalDays >= 7.0;
    }

    private static bool CheckTentacleTerminatorI()
    {
        return waterCreaturesKilled == 50;
    }

    private static float ProgressTentacleTerminatorI() {
        return (((float)waterCreaturesKilled) / 50);
    }

    private static bool CheckTentacleTerminatorII()
    {
        return waterCreaturesKilled == 100;
    }

    private static float ProgressTentacleTerminatorII() {
        return (((float)waterCreaturesKilled) / 100);
    }

    /// <summary>
    /// The boss-specific conditions always pass. RegisterBossDeath calls each one only after
    /// identifying that boss, so the held-scope test in Check is what limits them to the first
    /// kill.
    /// </summary>
    private static bool CheckDragonQuencher() {
        return true;
    }

    private static bool CheckMonsterMelter()
    {
        return true;
    }

    private static bool CheckSledgehammer()
    {
        return true;
    }

    private static bool CheckPhylacteryCrusher()
    {
        return true;
    }

    private static bool CheckAbominableSnowman()
    {
        return true;
    }

    private static bool CheckBeatingDeath()
    {
        return true;
    }

    /// <summary>
    /// Reads the three dragon slots through BossName, so the enum order must match bossesKilled.
    /// </summary>
    private static bool CheckHowToKillYourDragon()
    {
        return bossesKilled[(int)BossName.FIRE_DRAGON] &&
            bossesKilled[(int)BossName.ICE_DRAGON] &&
            bossesKilled[(int)BossName.UNDEAD_DRAGON];
    }

    /// <summary>
    /// Two of the three dragons killed gives 2 / 3, about 0.667.
    /// </summary>
    private static float ProgressHowToKillYourDragon() {
        int progress = 0;
        if (bossesKilled[(int)BossName.FIRE_DRAGON]) {
            progress++;
        }
        if (bossesKilled[(int)BossName.ICE_DRAGON]) {
            progress++;
        }
        if (bossesKilled[(int)BossName.UNDEAD_DRAGON]) {
            progress++;
        }
        return ((float)progress) / 3f;
    }

    /// <summary>
    /// Needs all six bosses; the loop bound matches the length of bossesKilled.
    /// </summary>
    private static bool CheckEternalChampion()
    {
        for (int i = 0; i < 6; i++)
        {
            if (bossesKilled[i] == false)
            {
                return false;
            }
        }
        return true;
    }

    private static float ProgressEternalChampion() {
        int progress = 0;
        for (int i = 0; i < 6; i++) {
            if (bossesKilled[i]) {
                progress++;
            }
        }
        return (((float)progress) / 6f);
    }

    /// <summary>
    /// The class awards always pass; RegisterGameEnd checks each only for the matching hero type on
    /// adventure 4.
    /// </summary>
    private static bool CheckBattlemageAward()
    {
        return true;
    }

    private static bool CheckDarkrangerAward()
    {
        return true;
    }

    private static bool CheckBladermasterAward()
    {
        return true;
    }

    /// <summary>
    /// The three flags are lifetime values set in RegisterGameEnd, so the classes can be finished
    /// in separate games.
    /// </summary>
    private static bool CheckMultitalented(){
        return finishedAsBattleMage && finishedAsBladeMaster && finishedAsDarkRanger;
    }

    private static float ProgressMultitalented() {
        int progress = 0;
        if (finishedAsBattleMage) {
            progress++;
        }
        if (finishedAsBladeMaster) {
            progress++;
        }
        if (finishedAsDarkRanger) {
            progress++;
        }
        return ((float)progress) / 3f;
    }

    private static bool CheckSchoolyardBullyI()
    {
        return minionsKilled >= 100;
    }

    private static float ProgressSchoolyardBullyI() {
        return (((float)minionsKilled) / 100);
    }

    private static bool CheckSchoolyardBullyII()
    {
        return minionsKilled >= 2000;
    }

    private static float ProgressSchoolyardBullyII() {
        return (((float)minionsKilled) / 2000);
    }

    /// <summary>
    /// Reads the per-map health-potion count when the boss dies.
    /// </summary>
    private static bool CheckEasyGame()
    {
        return (perMapHealthUsed == 0);
    }

    /// <summary>
    /// Asks the map, with the value 4 and the health potion type, and passes on whatever it
    /// answers.
    /// </summary>
    private static bool CheckTheIrony()
    {
        return Map.CheckForPotionStatic(4f, PotionType.Health);
    }

    private static bool CheckShrekKiller()
    {
        return ogresKilled == 25;
    }

    private static float ProgressShrekKiller() {
        return (((float)ogresKilled) / 25);
    }

    /// <summary>
    /// Needs no recorded miss and at least one kill in the map.
    /// </summary>
    private static bool CheckPerfectPrecision()
    {
        return alwaysHit && perMapKills > 0;
    }

    private static bool CheckNimbleNinja()
    {
        return !(perMapIsDamaged);
    }

    private static bool CheckAntsInPants()
    {
        return !(perMapHasStopped);
    }

    /// <summary>
    /// Passes only when the game's merged element list holds a single Physical entry.
    /// </summary>
    private static bool CheckMuggle() {
        return elementStatsInGame.Count == 1 && elementStatsInGame[0].elementType == ElementType.Physical;
    }

    /// <summary>
    /// Also accepts Physical followed by Ethereal, which depends on the merged list's CompareTo
    /// order putting Physical first; any third element fails. The three tests below follow the same
    /// pattern for their elements.
    /// </summary>
    private static bool CheckPureMagic() {
        return (elementStatsInGame.Count == 1 && elementStatsInGame[0].elementType == ElementType.Ethereal) || 
            (elementStatsInGame.Count == 2 && elementStatsInGame[0].elementType == ElementType.Physical && 
            elementStatsInGame[1].elementType == ElementType.Ethereal);
    }

    private static bool CheckSnowman() {
        return (elementStatsInGame.Count == 1 && elementStatsInGame[0].elementType == ElementType.Ice) ||
            (elementStatsInGame.Count == 2 && elementStatsInGame[0].elementType == ElementType.Physical &&
            elementStatsInGame[1].elementType == ElementType.Ice);
    }

    private static bool CheckTastyPoison() {
        return (elementStatsInGame.Count == 1 && elementStatsInGame[0].elementType == ElementType.Poison) ||
            (elementStatsInGame.Count == 2 && elementStatsInGame[0].elementType == ElementType.Physical &&
            elementStatsInGame[1].elementType == ElementType.Poison);
    }

    private static bool CheckPyromaniac() {
        return (elementStatsInGame.Count == 1 && elementStatsInGame[0].elementType == ElementType.Fire) ||
            (elementStatsInGame.Count == 2 && elementStatsInGame[0].elementType == ElementType.Physical &&
            elementStatsInGame[1].elementType == ElementType.Fire);
    }

    /// <summary>
    /// Exact counts of kills per map: 10 and 20 for traps, 15 and 30 for critical strikes and fire,
    /// 10 and 20 for plague, and 10 for aura.
    /// </summary>
    private static bool CheckAccidentsHappenI() {
        return enemiesKilledByTraps == 10;
    }

    private static bool CheckAccidentsHappenII() {
        return enemiesKilledByTraps == 20;
    }

    private static bool CheckGoodAimI() {
        return enemiesKilledByCritical == 15;
    }

    private static bool CheckGoodAimII() {
        return enemiesKilledByCritical == 30;
    }

    private static bool CheckReignOfFireI() {
        return enemiesKilledByFire == 15;
    }

    private static bool CheckReignOfFireII() {
        return enemiesKilledByFire == 30;
    }

    private static bool CheckDiseaseCarrierI() {
        return enemiesKilledByPlague == 10;
    }

    private static bool CheckDiseaseCarrierII() {
        return enemiesKilledByPlague == 20;
    }

    private static bool CheckCantTouchThis() {
        return enemiesKilledByAura == 10;
    }

    /// <summary>
    /// Reads the hero's last attack object at the time of death. With 12 enemies counted and 12
    /// killed, a poison last attack passes.
    /// </summary>
    private static bool CheckContaminated() {
        return hero != null && hero.lastAttackObject.type == ElementType.Poison && 
            perMapKills == perMapEnemies;
    }

    /// <summary>
    /// Compares the hero's last attack id with -5 and needs every counted enemy in the map killed.
    /// </summary>
    private static bool CheckRunningWithScissors() {
        return hero.lastAttackObject.id == -5 && perMapKills == perMapEnemies;
    }

    /// <summary>
    /// Per-map flag reset by SetInitialLevelStats and set by RegisterWeaponChanged.
    /// </summary>
    private static bool changedWeapon = false;

    public static void RegisterWeaponChanged() {
        changedWeapon = true;
    }

    public static bool ChangedWeapon() {
        return changedWeapon;
    }

    private static bool CheckResistantToChange() {
		// Needs no weapon change in the map and at least one kill.
		return !ChangedWeapon () && perMapKills > 0;
    }

    private static bool CheckStupidButBrave() {
        // Passes only when the game's merged list holds exactly two distinct weapon names.
        return weaponStatsInGame.Count == 2;
    }

    private static bool CheckPumpedUpI(){
        return maxTimeFullyCharged >= 30;
    }

    private static float ProgressPumpedUpI() {
        return maxTimeFullyCharged / 30f;
    }

    private static bool CheckPumpedUpII() {
        return maxTimeFullyCharged >= 90;
    }

    private static float ProgressPumpedUpII() {
        return maxTimeFullyCharged / 90f;
    }

    private static bool CheckPacifist() {
        // perMapAttacks is raised by both RegisterPlayerAttack overloads.
        return perMapAttacks == 0;
    }

    private static bool CheckKamehameha(){
        // Also passes for a BattleMage that made no attacks in the map, since alwaysCharged starts
        // each map as true.
        return alwaysCharged && hero != null && hero.heroType == HeroType.BattleMage;
    }

    private static bool CheckGambler() {
        return false;
    }

    private static bool CheckBloodthirsty() {
        return false;
    }

    private static bool CheckGoldMiner() {
        return false;
    }

    private static bool CheckMightyMouse() {
        // Reads the hero's level at the moment the boss dies; level 8 passes and level 9 does not.
        return hero.GetLevel() < 9;
    }

    private static bool CheckPowerfulPunchI() {
        return deathsPerStrike > 1;
    }

    private static bool CheckPowerfulPunchII() {
        return deathsPerStrike > 5;
    }

    private static bool CheckWereSorry() {
        // Needs the boss life to be exactly 0 and a hero instance to exist. The distance test
        // compares squares: a player 10 units off on x and 12 on z gives 100 + 144 = 244, which is
        // under 16 × 16 = 256, so it passes.
        if (director.GetBossLife() == 0 && Hero.hasInstance) {
            Vector3 mapEnd = Map.GetEndRoomPositionStatic();
            Vector3 playerPos = new Vector3(hero.x, hero.y, hero.z);
            if ((mapEnd - playerPos).sqrMagnitude < 16f * 16f) {
                return true;
            }
            return false;
        }
        return false;
    }

    private static bool CheckSucksForYou()
    {
        // Passes only for a boss life strictly between 0 and 0.1, so a dead boss or one at exactly
        // 0.1 does not count.
        float bossHealth = director.GetBossLife();
        if (bossHealth < 0.1f && bossHealth > 0)
        {
            return true;
        }
        return false;
    }

    private static bool CheckMasterJumper() {
        // Strictly more than 50 lifetime ground-slam kills, and strictly more than 10 whirlwind
        // kills in a row.
        return jumpAttackDeaths > 50;
    }

    private static bool CheckTornado() {
        return whirlwindDeathStreak > 10;
    }

    private static bool CheckSniper() {
        // At least 30 lifetime kills made while standing still.
        return snipeKills >= 30;
    }

    #endregion

    /// <summary>
    /// Writes a plain-text list of the achievements whose scope flags match any of the three
    /// requested. The list is sorted by Achievement's own comparison on a copy, leaving the static
    /// array's order unchanged. FileMode.Create replaces any existing file.
    /// </summary>
    public static void SaveAchievementsToFile(string filename, bool perMap, bool perGame, bool overall) {
        Achievement[] temp = new Achievement[achievements.Length];
        achievements.CopyTo(temp, 0);
        Array.Sort(temp);
        System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Create);
        foreach (Achievement a in temp) {
            if (a != null) {
                // An achievement is listed if any requested scope matches: asking for per-game
                // only lists every per-game achievement, including those that are also overall.
                if ((a.perMap && perMap) || (a.perGame && perGame) || (a.overall && overall)) {
                    string toWrite = "Name: " + a.name;
                    toWrite += "\nID: " + a.enumName;
                    toWrite += "\nDescription: " + a.description;
                    toWrite += "\nPoints: " + a.achievementPoints;
                    toWrite += "\nHidden: " + a.hidden + "\n\n";
                    string wrt = toWrite;
                    // Each character is cast to a byte, so only the low 8 bits of each UTF-16 code
                    // unit are written.
                    for (int i = 0; i < wrt.Length; i++) {
                        file.WriteByte((byte)wrt[i]);
                    }
                }
            }
        }
        file.Close();
    }

    /// <summary>
    /// Writes the counters as name, tab, value lines, with booleans as 1 or 0 and the current local
    /// date and time field by field. It then adds a pair of lines per weapon and element stat and
    /// three flag lines per achievement, followed by a numbered list of achievements that are not
    /// per-map and are per-game or overall.
    /// </summary>
    public static void SaveStatsToFile(string filename) {
        System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Create);
        string toWrite = string.Empty;

        toWrite += "totalTime:\t" + totalTime + "\n";
        toWrite += "totalKills:\t" + totalKills + "\n";
        toWrite += "maxSpree:\t" + maxSpree + "\n";
        toWrite += "goldFound:\t" + goldFound + "\n";
        toWrite += "healthUsed:\t" + healthUsed + "\n";
        toWrite += "goldSpent:\t" + goldSpent + "\n";
        toWrite += "totalLevels:\t" + totalLevels + "\n";
        toWrite += "totalDeaths:\t" + totalDeaths + "\n";
        toWrite += "totalTrapsTriggered:\t" + totalTrapsTriggered + "\n";
        toWrite += "gamesWon:\t" + gamesWon + "\n";
        toWrite += "totalBroken:\t" + totalBroken + "\n";
        toWrite += "enemiesKilledAtLowHealth:\t" + enemiesKilledAtLowHealth + "\n";
        // Each DateTime.Now is a separate read of the clock.
        toWrite += "year:\t" + System.DateTime.Now.Year + "\n";
        toWrite += "month:\t" + System.DateTime.Now.Month + "\n";
        toWrite += "day:\t" + System.DateTime.Now.Day + "\n";
        toWrite += "hour:\t" + System.DateTime.Now.Hour + "\n";
        toWrite += "minute:\t" + System.DateTime.Now.Minute + "\n";
        toWrite += "second:\t" + System.DateTime.Now.Second + "\n";
        toWrite += "waterCreaturesKilled:\t" + waterCreaturesKilled + "\n";
        toWrite += "minionsKilled:\t" + minionsKilled + "\n";
        toWrite += "ogresKilled:\t" + ogresKilled + "\n";
        toWrite += "iceDragon:\t" + (bossesKilled[0] ? 1 : 0) + "\n";
        toWrite += "fireDragon:\t" + (bossesKilled[1] ? 1 : 0) + "\n";
        toWrite += "undeadDragon:\t" + (bossesKilled[2] ? 1 : 0) + "\n";
        toWrite += "yeti:\t" + (bossesKilled[3] ? 1 : 0) + "\n";
        toWrite += "lich:\t" + (bossesKilled[4] ? 1 : 0) + "\n";
        toWrite += "golem:\t" + (bossesKilled[5] ? 1 : 0) + "\n";
        toWrite += "finishedAsBladeMaster:\t" + (finishedAsBladeMaster ? 1 : 0) + "\n";
        toWrite += "finishedAsBattleMage:\t" + (finishedAsBattleMage ? 1 : 0) + "\n";
        toWrite += "finishedAsDarkRanger:\t" + (finishedAsDarkRanger ? 1 : 0) + "\n";
        toWrite += "maxTimeFullyCharged:\t" + maxTimeFullyCharged + "\n";
        toWrite += "levelInGame:\t" + levelInGame + "\n";
        toWrite += "totalKillsInGame:\t" + totalKillsInGame + "\n";
        toWrite += "playerDeathsInGame:\t" + playerDeathsInGame + "\n";
        toWrite += "totalTimeInGame:\t" + totalTimeInGame + "\n";
        toWrite += "soldItemInGame:\t" + (soldItemInGame ? 1 : 0) + "\n";
        toWrite += "goldSpentInGame:\t" + goldSpentInGame + "\n";
        toWrite += "breakablesInGame:\t" + breakablesInGame + "\n";
        toWrite += "brokenInGame:\t" + brokenInGame + "\n";
        toWrite += "totalEnemiesInGame:\t" + totalEnemiesInGame + "\n";
        toWrite += "healthUsedInGame:\t" + healthUsedInGame + "\n";
        toWrite += "secretsInGame:\t" + secretsInGame + "\n";
        toWrite += "secretsFoundInGame:\t" + secretsFoundInGame + "\n";
        toWrite += "isDamagedInGame:\t" + (isDamagedInGame ? 1 : 0) + "\n";
        toWrite += "alwaysMonsterDoor:\t" + (alwaysMonsterDoor ? 1 : 0) + "\n";
        toWrite += "alwaysRandomDoor:\t" + (alwaysRandomDoor ? 1 : 0) + "\n";
        toWrite += "alwaysTreasureDoor:\t" + (alwaysTreasureDoor ? 1 : 0) + "\n";
        toWrite += "achievementPoints:\t" + achievementPoints + "\n";
        toWrite += "updatePoints:\t" + (updatePoints ? 1 : 0) + "\n";

        for (int i = 0; i < weaponStatsInGame.Count; i++) {
            toWrite += "weaponName" + i + ":\t" + weaponStatsInGame[i].weaponName + "\n";
            toWrite += "weaponAttacks" + i + ":\t" + weaponStatsInGame[i].attacksWithWeapon + "\n";
        }
        for (int i = 0; i < elementStatsInGame.Count; i++) {
            toWrite += "elementName" + i + ":\t" + elementStatsInGame[i].elementType.ToString() + "\n";
            toWrite += "elementAttacks" + i + ":\t" + elementStatsInGame[i].attacksWithElement + "\n";
        }
        for (int i = 0; i < achieved.Length; i++) {
            toWrite += "achievedInGame" + i + ":\t" + (achieved[i].hasAchievedInGame ? 1 : 0) + "\n";
            toWrite += "achievedGlobally" + i + ":\t" + (achieved[i].hasAchievedGlobally ? 1 : 0) + "\n";
            toWrite += "updateInGameCenter" + i + ":\t" + (achieved[i].updateInGameCenter ? 1 : 0) + "\n";
        }

        toWrite += "\n\n\n";
        toWrite += "\n\n\n";

        // Numbering starts at 1 and counts only the achievements listed.
        int j = 0;
        for (int i = 0; i < achievements.Length; i++) {
            if (achievements[i].perMap == false && (achievements[i].perGame || achievements[i].overall)) {
                j++;
                toWrite += j + ". \n" + achievements[i].name + "\n" + achievements[i].enumName + "\n";
                toWrite += "" + achievements[i].description + "\n";
                toWrite += "        points  " + achievements[i].achievementPoints + "\n";
            }
        }
        string wrt = toWrite;
        // Same byte-per-character output as SaveAchievementsToFile, into a file that
        // FileMode.Create replaces.
        for (int i = 0; i < wrt.Length; i++) {
            file.WriteByte((byte)wrt[i]);
        }
        file.Close();
    }

    /// <summary>
    /// Counts how many achievements claim each rank and logs ranks that are out of range, unset
    /// (-1), missing or used more than once; it changes nothing. Every slot is read without a null
    /// test, so all 109 must be filled.
    /// </summary>
    private static void CheckAchievementConsistency() {
        int[] achievementRanks = new int[achievements.Length];

        foreach (Achievement a in achievements) {
            if (a.rank >= achievements.Length) {
                UnityEngine.Debug.Log(a.name + ": rank larger than number of achievements");
            }
            else if (a.rank == -1) {
                UnityEngine.Debug.Log(a.name + ": rank has not been set");
            }
            else {
                achievementRanks[a.rank]++;
            }
        }

        // A rank counted 0 times is missing and one counted more than once is shared, so valid
        // ranks run from 0 to 108, each used once.
        for (int i = 0; i < achievements.Length; i++) {
            if (achievementRanks[i] == 0) {
                UnityEngine.Debug.Log("rank " + i + " is missing");
            }
            else if (achievementRanks[i] > 1) {
                UnityEngine.Debug.Log("rank " + i + " is used more than once");
            }
        }
    }

    /// <summary>
    /// Kills per second of level time, times 1000, plus the map's gold, truncated to an int. 30
    /// kills in 120 seconds with 80 gold gives 0.25 × 1000 + 80 = 330.
    /// </summary>
    public static int CalculateMapScore() {
        int value = (int)(((float)(perMapKills) / SceneController.levelTime) * 1000f + (float)perMapGold);
        return value;
    }
}
