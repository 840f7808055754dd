/*
 * Numbers character skins for three classes, each with a Standard skin followed by four armour
 * skins in consecutive values.
 */
using UnityEngine;

public enum SkinType
{
	None= 0,
	/// <summary>
	/// Each class takes five values starting at 5k+1 for class index k, so BattleMage (k=1) Armour2
	/// is 6+2 = 8.
	/// </summary>
	SkinBladeMaster_Standard = 1,
	SkinBladeMaster_Armour1 = 2,
	SkinBladeMaster_Armour2 = 3,
	SkinBladeMaster_Armour3 = 4,
	SkinBladeMaster_Armour4 = 5,
	SkinBattleMage_Standard = 6,
	SkinBattleMage_Armour1 = 7,
	SkinBattleMage_Armour2 = 8,
	SkinBattleMage_Armour3 = 9,
	SkinBattleMage_Armour4 = 10,
	SkinDarkRanger_Standard = 11,
	SkinDarkRanger_Armour1 = 12,
	SkinDarkRanger_Armour2 = 13,
	SkinDarkRanger_Armour3 = 14,
	SkinDarkRanger_Armour4 = 15
}
