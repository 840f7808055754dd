/*
 * Stores game statistics, per-hero run state, achievements, currency and audio options in P31Prefs
 * key-value storage, and moves them to and from static fields on Scoring, OptionsController and
 * this class. LoadStats reads global totals under plain keys. It then reads per-run fields under
 * keys ending in "_" plus Map.heroType, and falls back to an older unsuffixed layout when the
 * suffixed level key is absent. If no totalTime is stored at all, LoadStats hands off to
 * LoadDefaultStats. SaveStats writes the suffixed layout, and CorrectOldSaves copies unsuffixed
 * keys into it. Map.heroType must be set before any load or save, because it selects which hero's
 * keys are read or written.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// All state is static, so every caller shares one copy of the gold, skill and sync values.
/// </summary>
public static class PlayerData
{
	/// <summary>
	/// LoadStats and LoadDefaultStats assign this, and SaveEarnings persists it under the key
	/// Map.heroType + "_playerGold".
	/// </summary>
	public static int playerGold;
	/// <summary>
	/// Set alongside playerGold, and persisted by SaveEarnings under Map.heroType +
	/// "_playerSkills".
	/// </summary>
	public static int playerSkills;
	/// <summary>
	/// Once true, Synchronize skips the store sync; nothing in this class sets it back to false.
	/// </summary>
	public static bool synchronized = false;

    /// <summary>
    /// Compared with the stored "goldBonusKey" in LoadStats. Because it is -1, the bonus branch
    /// runs whenever the stored value is 0 or more, and then writes -1 back so the branch stays off
    /// until that key is set non-negative again.
    /// </summary>
    private static int goldBonusKey = -1;

    /// <summary>
    /// Runs P31Prefs.Synchronize at most once per process; LoadStats calls it first, so the store
    /// is synced before the first read.
    /// </summary>
    public static void Synchronize()
    {
        if (synchronized == false)
        {
            bool success = P31Prefs.Synchronize();
            Debug.Log("SYNCRONIZED " + success + " IS TRUE");
            // The flag is set whatever success reports, so a failed sync is not tried again by
            // later calls.
            synchronized = true;
        }


    } 

	/// <summary>
	/// Fills Scoring from storage in a fixed order: global totals first, then per-run state for
	/// Map.heroType, then achievements, then currency. Any PlayerPrefsException or
	/// PlayerDoesNotExistException raised on the way discards the partial load and applies
	/// LoadDefaultStats instead.
	/// </summary>
	public static void LoadStats() 
	{
		try {
            Synchronize();

				// Reading with a default of -1 makes -1 the marker for "never saved". Because
				// SaveStats writes totalTime together with the other totals, its absence is taken
				// to mean no saved player exists.
				Scoring.totalTime = P31Prefs.GetFloat("totalTime", -1);
			if(Scoring.totalTime == -1) {
				throw new PlayerDoesNotExistException();
				}
			Scoring.totalKills = P31Prefs.GetInt("totalKills");
			Scoring.maxSpree = P31Prefs.GetInt("maxSpree");
			Scoring.goldFound = P31Prefs.GetInt("goldFound");
			Scoring.healthUsed = P31Prefs.GetInt("healthUsed");
			Scoring.goldSpent = P31Prefs.GetInt("goldSpent");
			Scoring.totalLevels = P31Prefs.GetInt("totalLevels");
			Scoring.totalDeaths = P31Prefs.GetInt("totalDeaths");
			Scoring.totalTrapsTriggered = P31Prefs.GetInt("totalTrapsTriggered");
			Scoring.gamesWon = P31Prefs.GetInt("gamesWon");
			Scoring.totalBroken = P31Prefs.GetInt("totalBroken");
			Scoring.enemiesKilledAtLowHealth = P31Prefs.GetInt("enemiesKilledAtLowHealth");
			
			// Year through second are written together by SaveStats from DateTime.Now, so a record
			// saved there rebuilds a valid date. A DateTime argument error is not among the caught
			// exceptions and would propagate.
			Scoring.lastGameEndTime = new DateTime(P31Prefs.GetInt("year"), P31Prefs.GetInt("month"), P31Prefs.GetInt("day"), P31Prefs.GetInt("hour"), P31Prefs.GetInt("minute"), P31Prefs.GetInt("second"));
			
			Scoring.waterCreaturesKilled = P31Prefs.GetInt("waterCreaturesKilled");
			Scoring.minionsKilled = P31Prefs.GetInt("minionsKilled");
			Scoring.ogresKilled = P31Prefs.GetInt("ogresKilled");
			// Boss and finish flags are stored as 1 or 0; any other stored value reads as false.
			Scoring.bossesKilled[0] = (P31Prefs.GetInt("iceDragon") == 1);
			Scoring.bossesKilled[1] = (P31Prefs.GetInt("fireDragon") == 1);
			Scoring.bossesKilled[2] = (P31Prefs.GetInt("undeadDragon") == 1);
			Scoring.bossesKilled[3] = (P31Prefs.GetInt("yeti") == 1);
			Scoring.bossesKilled[4] = (P31Prefs.GetInt("lich") == 1);
			Scoring.bossesKilled[5] = (P31Prefs.GetInt("golem") == 1);
			Scoring.finishedAsBladeMaster = (P31Prefs.GetInt("finishedAsBladeMaster") == 1);
			Scoring.finishedAsBattleMage = (P31Prefs.GetInt("finishedAsBattleMage") == 1);
			Scoring.finishedAsDarkRanger = (P31Prefs.GetInt("finishedAsDarkRanger") == 1);
			Scoring.maxTimeFullyCharged = P31Prefs.GetFloat("maxTimeFullyCharged");
			
            // Chooses the key layout. The suffixed level key reads -1 when it is absent, which
            // sends loading to the unsuffixed branch below. A stored level of 0 or more selects
            // this suffixed branch.
            if(P31Prefs.GetInt("levelInGame_"+Map.heroType, -1) >= 0)
            {
            Debug.LogError("Load Stats new ");
            Scoring.levelInGame = P31Prefs.GetInt("levelInGame_" + Map.heroType);
            Scoring.totalKillsInGame = P31Prefs.GetInt("totalKillsInGame_"+Map.heroType);
			Scoring.playerDeathsInGame = P31Prefs.GetInt("playerDeathsInGame_"+Map.heroType);
			Scoring.totalTimeInGame = P31Prefs.GetFloat("totalTimeInGame_"+Map.heroType);
			Scoring.soldItemInGame = (P31Prefs.GetInt("soldItemInGame_"+Map.heroType) == 1);
			Scoring.goldSpentInGame = P31Prefs.GetInt("goldSpentInGame_" + Map.heroType);
			Scoring.breakablesInGame = P31Prefs.GetInt("breakablesInGame_"+Map.heroType);
			Scoring.brokenInGame = P31Prefs.GetInt("brokenInGame_" + Map.heroType);
			Scoring.totalEnemiesInGame = P31Prefs.GetInt("totalEnemiesInGame_"+Map.heroType);
			Scoring.healthUsedInGame = P31Prefs.GetInt("healthUsedInGame_" + Map.heroType);
			Scoring.secretsInGame = P31Prefs.GetInt("secretsInGame_" + Map.heroType);
			Scoring.secretsFoundInGame = P31Prefs.GetInt("secretsFoundInGame_" + Map.heroType);
			Scoring.isDamagedInGame = (P31Prefs.GetInt("isDamagedInGame_"+Map.heroType) == 1);
			Scoring.alwaysMonsterDoor = (P31Prefs.GetInt("alwaysMonsterDoor_" + Map.heroType) == 1);
			Scoring.alwaysRandomDoor = (P31Prefs.GetInt("alwaysRandomDoor_" + Map.heroType) == 1);
			Scoring.alwaysTreasureDoor = (P31Prefs.GetInt("alwaysTreasureDoor_" + Map.heroType) == 1);
			Scoring.achievementPoints = P31Prefs.GetInt("achievementPoints_" + Map.heroType);
			Scoring.updatePoints = (P31Prefs.GetInt("updatePoints_" + Map.heroType) == 1);
			Scoring.jumpAttackDeaths = P31Prefs.GetInt("jumpAttackDeaths_" + Map.heroType);
			Scoring.snipeKills = P31Prefs.GetInt("snipeKills_" + Map.heroType);
            Scoring.goldFoundInGame = P31Prefs.GetInt("goldFoundInGame_" + Map.heroType);
            Scoring.currentGameScore = P31Prefs.GetInt("currentGameScore_" + Map.heroType);
				// The lists are replaced rather than cleared, so entries from an earlier load do
				// not carry over.
				Scoring.weaponStatsInGame = new List<WeaponStat>();
				Scoring.elementStatsInGame = new List<ElementStat>();
				int wIndex = 0;
				// Reads weapon entries at indices 0, 1, 2 and onward until a name reads back
				// empty. SaveStats writes an empty name after the last entry, so for two saved
				// weapons, index 2 ends the loop.
				while (true) {
					string wName = P31Prefs.GetString("weaponName_" + Map.heroType + "_" + wIndex);
					if (wName.Length == 0) {
						break;
					}
					int wAtt = P31Prefs.GetInt("weaponAttacks_" + Map.heroType + "_" + wIndex);
					WeaponStat thisWeaponStat = new WeaponStat(wName);
					thisWeaponStat.attacksWithWeapon = wAtt;
					Scoring.weaponStatsInGame.Add(thisWeaponStat);
					wIndex++;
				}
				wIndex = 0;
				while (true) {
					string eName = P31Prefs.GetString("elementName_" + Map.heroType + "_" + wIndex);
					if (eName.Length == 0) {
						break;
					}
					int eAtt = P31Prefs.GetInt("elementAttacks_" + Map.heroType + "_" + wIndex);
					// Enum.Parse throws ArgumentException for a name that is not an ElementType
					// member. That exception is not caught in this method.
					ElementStat thisElementStat = new ElementStat((ElementType)Enum.Parse(typeof(ElementType), eName));
					thisElementStat.attacksWithElement = eAtt;
					Scoring.elementStatsInGame.Add(thisElementStat);
					wIndex++;
				}
				// Builds one row per achievement with three columns: earned in this run, earned
				// globally, and still to be sent to Game Center.
				bool[,] achievedData = new bool[Scoring.achievements.Length, 3];
				// Length on a two-dimensional array counts every cell, so dividing by 3 gives the
				// row count. For example, 12 achievements give 36 cells, and the loop runs 12
				// times.
				for (int aIndex = 0; aIndex < (achievedData.Length / 3); aIndex++) {
                    achievedData[aIndex, 0] = P31Prefs.GetInt("achievedInGame_" + Map.heroType + "_" + aIndex) == 1;
                    // The global and Game Center keys carry no hero suffix, so every hero type
                    // shares them.
                    achievedData[aIndex, 1] = P31Prefs.GetInt("achievedGlobally" + aIndex) == 1;
                    achievedData[aIndex, 2] = P31Prefs.GetInt("updateInGameCenter" + aIndex) == 1;


                }
                // This loop's bound comes from Scoring.gameAchievementsCache itself, not from the
                // achievements array, and it reads the hero-suffixed "achievedInThisGame_" keys.
                for (int aIndex = 0; aIndex < Scoring.gameAchievementsCache.Length; aIndex++)
                {
                    Scoring.gameAchievementsCache[aIndex] = P31Prefs.GetInt("achievedInThisGame_" + Map.heroType + "_" + aIndex) == 1;
                }
                // Scoring receives the assembled table only after all rows are read.
                Scoring.SetInitialAchievements(achievedData);
            }
            else
            {

                // Older layout: the same fields under keys without the hero suffix, and list
                // indices joined straight onto the name with no separator, for example
                // "weaponName0".
                Debug.LogError("Load Stats Old ");
                Scoring.levelInGame = P31Prefs.GetInt("levelInGame");
                Scoring.totalKillsInGame = P31Prefs.GetInt("totalKillsInGame");
                Scoring.playerDeathsInGame = P31Prefs.GetInt("playerDeathsInGame");
                Scoring.totalTimeInGame = P31Prefs.GetFloat("totalTimeInGame");
                Scoring.soldItemInGame = (P31Prefs.GetInt("soldItemInGame") == 1);
                Scoring.goldSpentInGame = P31Prefs.GetInt("goldSpentInGame");
                Scoring.breakablesInGame = P31Prefs.GetInt("breakablesInGame");
                Scoring.brokenInGame = P31Prefs.GetInt("brokenInGame");
                Scoring.totalEnemiesInGame = P31Prefs.GetInt("totalEnemiesInGame");
                Scoring.healthUsedInGame = P31Prefs.GetInt("healthUsedInGame");
                Scoring.secretsInGame = P31Prefs.GetInt("secretsInGame");
                Scoring.secretsFoundInGame = P31Prefs.GetInt("secretsFoundInGame");
                Scoring.isDamagedInGame = (P31Prefs.GetInt("isDamagedInGame") == 1);
                Scoring.alwaysMonsterDoor = (P31Prefs.GetInt("alwaysMonsterDoor") == 1);
                Scoring.alwaysRandomDoor = (P31Prefs.GetInt("alwaysRandomDoor") == 1);
                Scoring.alwaysTreasureDoor = (P31Prefs.GetInt("alwaysTreasureDoor") == 1);
                Scoring.achievementPoints = P31Prefs.GetInt("achievementPoints");
                Scoring.updatePoints = (P31Prefs.GetInt("updatePoints") == 1);
                Scoring.jumpAttackDeaths = P31Prefs.GetInt("jumpAttackDeaths");
                Scoring.snipeKills = P31Prefs.GetInt("snipeKills");
                Scoring.goldFoundInGame = P31Prefs.GetInt("goldFoundInGame");
                Scoring.currentGameScore = P31Prefs.GetInt("currentGameScore");
                Scoring.weaponStatsInGame = new List<WeaponStat>();
                Scoring.elementStatsInGame = new List<ElementStat>();
                int wIndex = 0;
                while (true)
                {
                    string wName = P31Prefs.GetString("weaponName" + wIndex);
                    if (wName.Length == 0)
                    {
                        break;
                    }
                    int wAtt = P31Prefs.GetInt("weaponAttacks" + wIndex);
                    WeaponStat thisWeaponStat = new WeaponStat(wName);
                    thisWeaponStat.attacksWithWeapon = wAtt;
                    Scoring.weaponStatsInGame.Add(thisWeaponStat);
                    wIndex++;
                }
                wIndex = 0;
                while (true)
                {
                    string eName = P31Prefs.GetString("elementName" + wIndex);
                    if (eName.Length == 0)
                    {
                        break;
                    }
                    int eAtt = P31Prefs.GetInt("elementAttacks" + wIndex);
                    ElementStat thisElementStat = new ElementStat((ElementType)Enum.Parse(typeof(ElementType), eName));
                    thisElementStat.attacksWithElement = eAtt;
                    Scoring.elementStatsInGame.Add(thisElementStat);
                    wIndex++;
                }
                bool[,] achievedData = new bool[Scoring.achievements.Length, 3];
                for (int aIndex = 0; aIndex < (achievedData.Length / 3); aIndex++)
                {
                    // Only the in-game flag uses an unsuffixed key here; the global and Game
                    // Center keys are the same ones the suffixed branch reads.
                    achievedData[aIndex, 0] = P31Prefs.GetInt("achievedInGame" + aIndex) == 1;
                    achievedData[aIndex, 1] = P31Prefs.GetInt("achievedGlobally" + aIndex) == 1;
                    achievedData[aIndex, 2] = P31Prefs.GetInt("updateInGameCenter" + aIndex) == 1;


                }
                for (int aIndex = 0; aIndex < Scoring.gameAchievementsCache.Length; aIndex++)
                {
                    Scoring.gameAchievementsCache[aIndex] = P31Prefs.GetInt("achievedInThisGame" + aIndex) == 1;
                }
                Scoring.SetInitialAchievements(achievedData);
            }

				// Both currency fields are set to fixed values on every successful load, whatever
				// is stored under the hero-prefixed gold keys.
				playerGold = 999999999;
				playerSkills = 9999;
            // Worked case: with a stored key of 3, 3 differs from -1 and is non-negative. The
            // stored key becomes -1, gold becomes 999999999 + 5100 = 1000005099, skills become
            // 10009, and both are saved. On the next load the stored key reads -1, so the branch
            // is skipped.
            if (P31Prefs.GetInt("goldBonusKey", -1) != goldBonusKey && P31Prefs.GetInt("goldBonusKey",-1) >= 0)
            {
                P31Prefs.SetInt("goldBonusKey",goldBonusKey);
                playerGold += 5100;
                playerSkills += 10;
                P31Prefs.SetInt(Map.heroType + "_playerGold", playerGold);
                P31Prefs.SetInt(Map.heroType + "_playerSkills", playerSkills);
            }
			Debug.Log("Player data loaded");
        } catch(PlayerPrefsException e) {
			Debug.Log(e.Message);
			LoadDefaultStats();
        } catch(PlayerDoesNotExistException e) {
			Debug.Log(e.Message);
			LoadDefaultStats();
        }
	}
	
	/// <summary>
	/// Resets every Scoring field that LoadStats fills to a fresh-player state, without touching
	/// storage. Nothing is written until a later save.
	/// </summary>
	private static void LoadDefaultStats() 
	{
		Scoring.totalTime = 0;
		Scoring.totalKills = 0;
		Scoring.maxSpree = 0;
		Scoring.goldFound = 0;
		Scoring.healthUsed = 0;
		Scoring.goldSpent = 0;
		Scoring.totalLevels = 0;
		Scoring.totalDeaths = 0;
		Scoring.totalTrapsTriggered = 0;
		Scoring.gamesWon = 0;
		Scoring.totalBroken = 0;
		Scoring.enemiesKilledAtLowHealth = 0;
		
		// With no saved end time, the current time stands in as the last game's end.
		Scoring.lastGameEndTime = DateTime.Now;
		
		Scoring.waterCreaturesKilled = 0;
		Scoring.minionsKilled = 0;
		Scoring.ogresKilled = 0;
		Scoring.bossesKilled[0] = false;
		Scoring.bossesKilled[1] = false;
		Scoring.bossesKilled[2] = false;
		Scoring.bossesKilled[3] = false;
		Scoring.bossesKilled[4] = false;
		Scoring.bossesKilled[5] = false;
		Scoring.finishedAsBladeMaster = false;
		Scoring.finishedAsBattleMage = false;
		Scoring.finishedAsDarkRanger = false;
		Scoring.maxTimeFullyCharged = 0;
		
		Scoring.levelInGame = 0;
		Scoring.totalKillsInGame = 0;
		Scoring.playerDeathsInGame = 0;
		Scoring.totalTimeInGame = 0;
		Scoring.soldItemInGame = false;
		Scoring.goldSpentInGame = 0;
		Scoring.breakablesInGame = 0;
		Scoring.brokenInGame = 0;
		Scoring.totalEnemiesInGame = 0;
		Scoring.healthUsedInGame = 0;
		Scoring.secretsInGame = 0;
		Scoring.secretsFoundInGame = 0;
		Scoring.isDamagedInGame = false;
		// The three door flags and updatePoints start true for a new player, unlike the other
		// booleans here, which start false.
		Scoring.alwaysMonsterDoor = true;
		Scoring.alwaysRandomDoor = true;
		Scoring.alwaysTreasureDoor = true;
		Scoring.achievementPoints = 0;
		Scoring.updatePoints = true;
		Scoring.jumpAttackDeaths = 0;
		Scoring.snipeKills = 0;
        Scoring.goldFoundInGame = 0;
        Scoring.currentGameScore = 0;
		Scoring.weaponStatsInGame = new List<WeaponStat>();
		Scoring.elementStatsInGame = new List<ElementStat>();
		//Load achievements
		bool[,] achievedData = new bool[Scoring.achievements.Length, 3];
		Scoring.SetInitialAchievements(achievedData);
			//Reset global map data
			playerGold = 999999999;
			playerSkills = 9999;
			Debug.Log("Default player data loaded");
	}
	
	/// <summary>
	/// Reads audio and tutorial options, defaulting to full volume (1.0) and the tutorial on
	/// (stored as 1). Each volume is copied into Sound as soon as it is read, so playback matches
	/// the stored options, and PrpgHud then loads its own settings.
	/// </summary>
	public static void LoadSettings() 
	{
			OptionsController.musicVolume = P31Prefs.GetFloat("musicVolume", 1.0f);
			Sound.volumeMusic = OptionsController.musicVolume;
			OptionsController.effectsVolume = P31Prefs.GetFloat("effectsVolume", 1.0f);
			Sound.volumeEffects = OptionsController.effectsVolume;
			OptionsController.tutorialOn = (P31Prefs.GetInt("tutorialOn", 1) == 1);
			PrpgHud.LoadSettings();
	}
	
	/// <summary>
	/// Calls Unity's PlayerPrefs.DeleteAll, which removes every key in Unity's PlayerPrefs.
	/// </summary>
	public static void Clear() 
	{
		PlayerPrefs.DeleteAll();
	}        
	
	/// <summary>
	/// Writes the same fields LoadStats reads, always in the suffixed layout for the current
	/// Map.heroType. In the macOS editor it first writes a stats.txt copy, and a file-permission
	/// error there is logged and does not stop the save.
	/// </summary>
	public static void SaveStats() 
	{     
			if(Application.platform == RuntimePlatform.OSXEditor)
			{
				try {
					Scoring.SaveStatsToFile("stats.txt");
				} catch (UnauthorizedAccessException e) {
					Debug.Log(e.Message);
				}
			}
		try {
			P31Prefs.SetFloat("totalTime", Scoring.totalTime);
			P31Prefs.SetInt("totalKills", Scoring.totalKills);
			P31Prefs.SetInt("maxSpree", Scoring.maxSpree);
			P31Prefs.SetInt("goldFound", Scoring.goldFound);
			P31Prefs.SetInt("healthUsed", Scoring.healthUsed);
			P31Prefs.SetInt("goldSpent", Scoring.goldSpent);
			P31Prefs.SetInt("totalLevels", Scoring.totalLevels);
			P31Prefs.SetInt("totalDeaths", Scoring.totalDeaths);
			P31Prefs.SetInt("totalTrapsTriggered", Scoring.totalTrapsTriggered);
			P31Prefs.SetInt("gamesWon", Scoring.gamesWon);
			P31Prefs.SetInt("totalBroken", Scoring.totalBroken);
			P31Prefs.SetInt("enemiesKilledAtLowHealth", Scoring.enemiesKilledAtLowHealth);
			
			// The stored end time is the moment of saving, taken from the clock;
			// Scoring.lastGameEndTime is not written.
			P31Prefs.SetInt("year", DateTime.Now.Year);
			P31Prefs.SetInt("month", DateTime.Now.Month);
			P31Prefs.SetInt("day", DateTime.Now.Day);
			P31Prefs.SetInt("hour", DateTime.Now.Hour);
			P31Prefs.SetInt("minute", DateTime.Now.Minute);
			P31Prefs.SetInt("second", DateTime.Now.Second);
			
			P31Prefs.SetInt("waterCreaturesKilled", Scoring.waterCreaturesKilled);
			P31Prefs.SetInt("minionsKilled", Scoring.minionsKilled);
			P31Prefs.SetInt("ogresKilled", Scoring.ogresKilled);
			P31Prefs.SetInt("iceDragon", Scoring.bossesKilled[0] ? 1 : 0);
			P31Prefs.SetInt("fireDragon", Scoring.bossesKilled[1] ? 1 : 0);
			P31Prefs.SetInt("undeadDragon", Scoring.bossesKilled[2] ? 1 : 0);
			P31Prefs.SetInt("yeti", Scoring.bossesKilled[3] ? 1 : 0);
			P31Prefs.SetInt("lich", Scoring.bossesKilled[4] ? 1 : 0);
			P31Prefs.SetInt("golem", Scoring.bossesKilled[5] ? 1 : 0);
			P31Prefs.SetInt("finishedAsBladeMaster", Scoring.finishedAsBladeMaster ? 1 : 0);
			P31Prefs.SetInt("finishedAsBattleMage", Scoring.finishedAsBattleMage ? 1 : 0);
			P31Prefs.SetInt("finishedAsDarkRanger", Scoring.finishedAsDarkRanger ? 1 : 0);
			P31Prefs.SetFloat("maxTimeFullyCharged", Scoring.maxTimeFullyCharged);
			
            // The plain level key is overwritten with -1; only the suffixed key on the next line
            // carries the real level.
            P31Prefs.SetInt("levelInGame", -1);

            P31Prefs.SetInt("levelInGame_" + Map.heroType, Scoring.levelInGame);
            P31Prefs.SetInt("totalKillsInGame_" + Map.heroType, Scoring.totalKillsInGame);
            P31Prefs.SetInt("playerDeathsInGame_" + Map.heroType, Scoring.playerDeathsInGame);
            P31Prefs.SetFloat("totalTimeInGame_" + Map.heroType, Scoring.totalTimeInGame);
            P31Prefs.SetInt("soldItemInGame_" + Map.heroType, Scoring.soldItemInGame ? 1 : 0);
            P31Prefs.SetInt("goldSpentInGame_" + Map.heroType, Scoring.goldSpentInGame);
            P31Prefs.SetInt("breakablesInGame_" + Map.heroType, Scoring.breakablesInGame);
            P31Prefs.SetInt("brokenInGame_" + Map.heroType, Scoring.brokenInGame);
            P31Prefs.SetInt("totalEnemiesInGame_" + Map.heroType, Scoring.totalEnemiesInGame);
            P31Prefs.SetInt("healthUsedInGame_" + Map.heroType, Scoring.healthUsedInGame);
            P31Prefs.SetInt("secretsInGame_" + Map.heroType, Scoring.secretsInGame);
            P31Prefs.SetInt("secretsFoundInGame_" + Map.heroType, Scoring.secretsFoundInGame);
            P31Prefs.SetInt("isDamagedInGame_" + Map.heroType, Scoring.isDamagedInGame ? 1 : 0);
            P31Prefs.SetInt("alwaysMonsterDoor_" + Map.heroType, Scoring.alwaysMonsterDoor ? 1 : 0);
            P31Prefs.SetInt("alwaysRandomDoor_" + Map.heroType, Scoring.alwaysRandomDoor ? 1 : 0);
            P31Prefs.SetInt("alwaysTreasureDoor_" + Map.heroType, Scoring.alwaysTreasureDoor ? 1 : 0);
            P31Prefs.SetInt("achievementPoints_" + Map.heroType, Scoring.achievementPoints);
            P31Prefs.SetInt("updatePoints_" + Map.heroType, Scoring.updatePoints ? 1 : 0);
            P31Prefs.SetInt("jumpAttackDeaths_" + Map.heroType, Scoring.jumpAttackDeaths);
            P31Prefs.SetInt("snipeKills_" + Map.heroType, Scoring.snipeKills);
            P31Prefs.SetInt("goldFoundInGame_" + Map.heroType, Scoring.goldFoundInGame);
            P31Prefs.SetInt("currentGameScore_" + Map.heroType, Scoring.currentGameScore);
            // Count entries are written, from index 0 upward, then an empty name at index Count,
            // to match the load loops that stop at the first empty name.
            for (int wIndex = 0; wIndex < Scoring.weaponStatsInGame.Count; wIndex++)
            {
                P31Prefs.SetString("weaponName_" + Map.heroType + "_" + wIndex, Scoring.weaponStatsInGame[wIndex].weaponName);
                P31Prefs.SetInt("weaponAttacks_" + Map.heroType + "_" + wIndex, Scoring.weaponStatsInGame[wIndex].attacksWithWeapon);
            }
            P31Prefs.SetString("weaponName_" + Map.heroType + "_" + Scoring.weaponStatsInGame.Count, "");
            for (int eIndex = 0; eIndex < Scoring.elementStatsInGame.Count; eIndex++)
            {
                P31Prefs.SetString("elementName_" + Map.heroType + "_" + eIndex, Scoring.elementStatsInGame[eIndex].elementType.ToString());
                P31Prefs.SetInt("elementAttacks_" + Map.heroType + "_" + eIndex, Scoring.elementStatsInGame[eIndex].attacksWithElement);
            }
            P31Prefs.SetString("elementName_" + Map.heroType + "_" + Scoring.elementStatsInGame.Count, "");
            // This loop's length comes from Scoring.achieved, while LoadStats sizes its read by
            // Scoring.achievements.Length; saved and loaded indices match only while the two have
            // the same length.
            for (int aIndex = 0; aIndex < Scoring.achieved.Length; aIndex++)
            {
                P31Prefs.SetInt("achievedInGame_" + Map.heroType + "_" + aIndex, Scoring.achieved[aIndex].hasAchievedInGame == true ? 1 : 0);
                // The global and Game Center flags are written without a hero suffix, so saving as
                // one hero overwrites the values every hero type reads.
                P31Prefs.SetInt("achievedGlobally" + aIndex, Scoring.achieved[aIndex].hasAchievedGlobally == true ? 1 : 0);
                P31Prefs.SetInt("updateInGameCenter" + aIndex, Scoring.achieved[aIndex].updateInGameCenter == true ? 1 : 0);

            }
            Debug.Log("Save Achievements !! ");
            for (int aIndex = 0; aIndex < Scoring.gameAchievementsCache.Length; aIndex++)
            {
                P31Prefs.SetInt("achievedInThisGame_" + Map.heroType + "_" + aIndex, Scoring.gameAchievementsCache[aIndex] ? 1 : 0);
            }

            // Fixed currency values are written here, not the current playerGold and playerSkills;
            // SaveEarnings is the method that stores the live fields.
            P31Prefs.SetInt(Map.heroType + "_playerGold", 999999999);
            P31Prefs.SetInt(Map.heroType + "_playerSkills", 9999);
			
			Debug.Log("Player data saved");
			
        } catch(PlayerPrefsException e) {
			// A failed write is only logged, so keys written before the failure stay updated and
			// the rest keep their older values.
			Debug.Log(e.Message);
        }
	}

    /// <summary>
    /// Copies each unsuffixed per-run key into its suffixed counterpart for the current
    /// Map.heroType, moving a save from the older layout to the one SaveStats writes. The originals
    /// are left in place.
    /// </summary>
    public static void CorrectOldSaves()
    {
        Debug.LogError("Correct Player Data Saves");
        P31Prefs.SetInt("levelInGame_"+Map.heroType, P31Prefs.GetInt("levelInGame"));
        P31Prefs.SetInt("totalKillsInGame_" + Map.heroType, P31Prefs.GetInt("totalKillsInGame"));
        P31Prefs.SetInt("playerDeathsInGame_" + Map.heroType, P31Prefs.GetInt("playerDeathsInGame"));
        P31Prefs.SetFloat("totalTimeInGame_" + Map.heroType, P31Prefs.GetFloat("totalTimeInGame"));
        P31Prefs.SetInt("soldItemInGame_" + Map.heroType, P31Prefs.GetInt("soldItemInGame"));
        P31Prefs.SetInt("goldSpentInGame_" + Map.heroType, P31Prefs.GetInt("goldSpentInGame"));
        P31Prefs.SetInt("breakablesInGame_" + Map.heroType, P31Prefs.GetInt("breakablesInGame"));
        P31Prefs.SetInt("brokenInGame_" + Map.heroType, P31Prefs.GetInt("brokenInGame"));
        P31Prefs.SetInt("totalEnemiesInGame_" + Map.heroType, P31Prefs.GetInt("totalEnemiesInGame"));
        P31Prefs.SetInt("healthUsedInGame_" + Map.heroType, P31Prefs.GetInt("healthUsedInGame"));
        P31Prefs.SetInt("secretsInGame_" + Map.heroType, P31Prefs.GetInt("secretsInGame"));
        P31Prefs.SetInt("secretsFoundInGame_" + Map.heroType, P31Prefs.GetInt("secretsFoundInGame"));
        P31Prefs.SetInt("isDamagedInGame_" + Map.heroType, P31Prefs.GetInt("isDamagedInGame"));
        P31Prefs.SetInt("alwaysMonsterDoor_" + Map.heroType, P31Prefs.GetInt("alwaysMonsterDoor"));
        P31Prefs.SetInt("alwaysRandomDoor_" + Map.heroType, P31Prefs.GetInt("alwaysRandomDoor"));
        P31Prefs.SetInt("alwaysTreasureDoor_" + Map.heroType, P31Prefs.GetInt("alwaysTreasureDoor"));
        P31Prefs.SetInt("achievementPoints_" + Map.heroType, P31Prefs.GetInt("achievementPoints"));
        P31Prefs.SetInt("updatePoints_" + Map.heroType, P31Prefs.GetInt("updatePoints"));
        P31Prefs.SetInt("jumpAttackDeaths_" + Map.heroType, P31Prefs.GetInt("jumpAttackDeaths"));
        P31Prefs.SetInt("snipeKills_" + Map.heroType, P31Prefs.GetInt("snipeKills"));
        P31Prefs.SetInt("goldFoundInGame_" + Map.heroType, P31Prefs.GetInt("goldFoundInGame"));
        P31Prefs.SetInt("currentGameScore_" + Map.heroType, P31Prefs.GetInt("currentGameScore"));
        // The weapon and element loop counts come from the in-memory Scoring lists, not from
        // storage, so they match the stored entries only when LoadStats has just filled those
        // lists from the same unsuffixed keys.
        for (int wIndex = 0; wIndex < Scoring.weaponStatsInGame.Count; wIndex++)
        {
            P31Prefs.SetString("weaponName_" + Map.heroType + "_" + wIndex, P31Prefs.GetString("weaponName" + wIndex));
            P31Prefs.SetInt("weaponAttacks_" + Map.heroType + "_" + wIndex, P31Prefs.GetInt("weaponAttacks" + wIndex));
        }
        for (int eIndex = 0; eIndex < Scoring.elementStatsInGame.Count; eIndex++)
        {
            P31Prefs.SetString("elementName_" + Map.heroType + "_" + eIndex, P31Prefs.GetString("elementName" + eIndex));
            P31Prefs.SetInt("elementAttacks_" + Map.heroType + "_" + eIndex, P31Prefs.GetInt("elementAttacks" + eIndex));
        }
        // Only the in-game achievement flag is copied, because the global and Game Center keys
        // already have no suffix and are shared.
        for (int aIndex = 0; aIndex < Scoring.achieved.Length; aIndex++)
        {
            P31Prefs.SetInt("achievedInGame_" + Map.heroType + "_" + aIndex, P31Prefs.GetInt("achievedInGame" + aIndex));

        }
    }
	
	/// <summary>
	/// Persists the live gold and skill values under the current hero's prefixed keys.
	/// </summary>
	public static void SaveEarnings()
	{
        P31Prefs.SetInt(Map.heroType + "_playerGold",playerGold);
        P31Prefs.SetInt(Map.heroType + "_playerSkills", playerSkills);
    }
    /// <summary>
    /// Writes the same fixed currency values that SaveStats writes, for the current hero.
    /// </summary>
    public static void SaveMacroMap()
	{
        P31Prefs.SetInt(Map.heroType + "_playerGold", 999999999);
        P31Prefs.SetInt(Map.heroType + "_playerSkills", 9999);
    }
	
	/// <summary>
	/// Stores volume and tutorial options. If a write throws PlayerPrefsException, it writes the
	/// LoadSettings defaults instead.
	/// </summary>
	public static void SaveSettings() 
	{
		try 
		{
			P31Prefs.SetFloat("musicVolume", OptionsController.musicVolume);
			P31Prefs.SetFloat("effectsVolume", OptionsController.effectsVolume);
			P31Prefs.SetInt("tutorialOn", OptionsController.tutorialOn ? 1 : 0);
		} 
		catch(PlayerPrefsException e) 
		{
			Debug.Log(e.Message);
			// These fallback writes sit outside any try block, so a second PlayerPrefsException
			// here propagates to the caller.
			P31Prefs.SetFloat("musicVolume", 1.0f);
			P31Prefs.SetFloat("effectsVolume", 1.0f);
			P31Prefs.SetInt("tutorialOn", 1);
		}
	}
	
}
