/// <summary>
/// Values count up from 0 in declaration order. Inserting or reordering a member shifts every
/// member after it, so any stored number would then mean a different achievement.
/// </summary>
public enum AchievementNames
{
	SMALL_FRY,				// Weakest Defeated

	FAT_CAT_I,				// Normal Fattened
	CHAOS_GOD,				// Chaos King Fattened
	HEALTH_FREAK_I,			// Normal all Heroes
	PIMPED_OUT,				// Boss all Heroes
	BAD_COMPANY_I,
	DOMINATION,				// Attack YOU 4 times
	COMPLETIONIST,			// Full Award

	/// <summary>
	/// Blank lines do not affect values: COMPLETIONIST is 7, so this is 8.
	/// </summary>
	TENTACLE_TERMINATOR_I,	// Tentacles Defeated (tutorial 1)
	DEATH_WISH_II,			// Orphan Killed (tutorial 2)
	DETERMINATION,			// 300 Kills
	FILLING_THE_MORGUES_I,	// Weakest Again
	SLAYER,					// 1000 Kills
	EXPRESS_DELIVERY,		// Skeletons Defeated
	FIFTEEN_MINUTES_OF_FAME,// Maggots Defeated
	PERFECT_PRECISION,		// Bosses Easy
	NOT_PLAYING_FAIR_I,
	THICK_SKINNED_I,		// Boss Normal Hurt 5 times in a row
	DONT_NEED_NO_HELP,		// 10 Items, 2 damage taken
	PRETTY_FAST,			// 20 items in two minutes
	SPEED_OF_LIGHT,			// 20 Items in one minute
	OVERACHIEVER,			// 40 Items
	EXPLORER,				// 9 Items
	LIGHTFOOTED,			// 10 Items only walking
	TREASURE_HUNTER,		// 15 Items
	HOARDER,				// 30 items
	DEATH_WISH_I,			// Weakest Killed

	WERE_SORRY,				// Hint
	DISEASE_CARRIER_I,		// Poison Defeated
	REIGN_OF_FIRE_I,		// Fire Ring
	CANT_TOUCH_THIS,		// 90 seconds of Chaos King
	ACCIDENTS_HAPPEN_I,		// Hit YOU with 4 different things
	GOOD_AIM_I,				// Hit YOU with ice
	UNTOUCHABLE,			// 285 seconds still moving(no standing)
	POWERFUL_PUNCH_I,		// Punches broke yellow item
	MIGHTY_MOUSE,
	NO_NONSENSE_I,			// Skull Warrior Killed (tutorial 3)
	PUMPED_UP_I,
	PUMPED_UP_II,
	HARD_WORKER,			// Used skills 25 times without leveling up yet
	POWERFUL_PUNCH_II,		// Hit Breakables with Punches
	REIGN_OF_FIRE_II,		// Hit YOU with Fire
	DISEASE_CARRIER_II,		// Hit Yuu with Poison
	ACCIDENTS_HAPPEN_II,
	GOOD_AIM_II,
	NOT_PLAYING_FAIR_II,
	PACIFIST,				// Beat an area without using attack skills
	YOU_BREAK_IT_YOU_BUY_IT,// Destroy 10 breakables
	ANTS_IN_PANTS,
	RESISTANT_TO_CHANGE,
	STUPID_BUT_BRAVE,
	OH_SNAP,
	THE_IRONY,				// Battle Mage - no Health Potions
	SUCKS_TO_BE_YOU,
	RUNNING_WITH_SCISSORS,  // Eat a Health Potion
	CONTAMINATED,			// Don't use weapons
	KAMEHAMEHA,
	ACROBATIC,
	SNIPER,
	TORNADO,
	SECOND_WIND_I,
	SECOND_WIND_II,
	NO_NONSENSE_II,			// 40 Items (Princess found)
	NIMBLE_NINJA,
	INVINCIBLE,
	DESTRUCTIVE_HABITS_I,
	DESTRUCTIVE_HABITS_II,
	GLADIATOR_I,
	GLADIATOR_II,			// Renamed "Iceman" (Freeze something)
	ULTIMATE_EXPLORER,
	THICK_SKINNED_II,		// Renamed "Pure Magic"
	EASY_GAME,
	BLOODTHIRSTY,
	GAMBLER,
	TASTY_POISON,
	PYROMANIAC,
	MUGGLE,
	ICEMAN,
	PURE_MAGIC,
	BLADEMASTER_AWARD,		// Blade Master Award
	BATTLEMAGE_AWARD,		// Battle Mage Award
	DARKRANGER_AWARD,		// Dark Ranger Award
	MULTITALENTED,
	DEDICATION_I,			// Fat Cat as Blade Master and Battle Mage
	DEDICATION_II,			// Fat Cat as Battle Mage and Dark Ranger
	BAD_COMPANY_II,			// 4 Skeleton Messages
	BAD_COMPANY_III,
	WE_MISSED_YOU,
	WELCOME_BACK,
	FAT_CAT_II,				// Fat Cat (Normal Difficulty)
	FAT_CAT_III,			// Fat Cat (Chaos King Difficulty)
	HEALTH_FREAK_II,
	CODENAME_GOKU,
	DESTRUCTIVE_HABITS_III,
	FILLING_THE_MORGUES_II,
	TENTACLE_TERMINATOR_II,
	SHREK_KILLER,
	SCHOOLYARD_BULLY_I,
	SCHOOLYARD_BULLY_II,
	CLUMSY,
	ARCTIC_WARRIOR,		
	PHYLACTERY_CRUSHER,		
	SLEDGEHAMMER,
	DRAGON_QUENCHER,		
	MONSTER_MELTER,		
	CHEATING_DEATH,		
	DRAGON_SLAYER,		
	ETERNAL_CHAMPION,
	/// <summary>
	/// As the last member, GOLD_MINER holds the highest value. New members added below it leave
	/// every existing value unchanged.
	/// </summary>
	GOLD_MINER
}
