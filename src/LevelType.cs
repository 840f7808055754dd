/*
 * Numbers every level layout from None at 0 to RandomIncrediblyLong at 36 without gaps, covering
 * crypt, tundra and dungeon layouts, test rooms, bosses and Random variants; because the values
 * are explicit, each keeps its number if entries are reordered.
 */
using UnityEngine;

public enum LevelType
{
	None = 0,
	Crypt = 1,
	Tundra = 2,
	Dungeon = 3,
	TestRoom = 4,
	TestRoomWithEnemies = 5,
	TestRoomWithPassage = 6,
	TestBoss = 7,
	Any = 8,
	Misc = 9,
	DungeonLevel0 = 10,
	DungeonLevel1 = 11,
	DungeonLevel2 = 12,
	DungeonLevel3 = 13,
	DungeonLevelBoss = 14,
	DungeonLevelSCurve = 15,
	DungeonMiniBoss0 = 16,
	RandomBossTJunction = 17,
	DungeonMiniBoss2 = 18,
	DungeonLevelSCurveSCurve = 19,
	DungeonLevelSCurveBoss = 20,
	DungeonLevel0Small = 21,
	DungeonLevelBendLeftUp = 22,
	DungeonLevelBendRightUp = 23,
	RandomSmall = 24,
	RandomMedium = 25,
	DungeonLevelHorizontal = 26,
	RandomMiniBoss0 = 27,
	RandomBoss = 28,
	RandomTiny = 29,
	RandomBossShopless = 30,
	RandomMiniBoss1 = 31,
	RandomTinyShop = 32,
	RandomMiniBossShop = 33,
	RandomMiniBossSmallShopless = 34,
	RandomSmaller = 35,
	RandomIncrediblyLong = 36,
}
