using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The hero's items: slots 0 to 11 are the bag, 12 the primary weapon, 13 the secondary weapon,
/// 14 the amulet and 15 the ring (Item.CanMoveTo decides what fits where). Gold is shared by every
/// inventory. The totals below add up the equipped items (slots 12 to 15) only: chances, flat
/// values and aura amounts are summed, and multipliers, which items store as factors around 1,
/// are multiplied.
/// </summary>
public class Inventory
{
	public static int gold = 0;
	
	/// <summary>
	/// Signed gold change from shop trades (AddGold and RemoveGold) since the last
	/// RegisterSpentGold.
	/// </summary>
	private static int shopGoldChange = 0;
	
	private const int SlotCount = 16;
	private const int BagSlots = 12;
	private const int PrimarySlot = 12;
	private const int SecondarySlot = 13;
	private const int AmuletSlot = 14;
	private const int RingSlot = 15;
	
	private Item[] items = new Item[SlotCount];
	private Hero hero;
	
	private PrpgInventory prpgInventory;
	private PrpgShop prpgShop;
	
	public Inventory(Hero owner)
	{
		hero = owner;
	}
	
	// ****************************************************************
	// Gold
	
	public static bool HasGold(int amount)
	{
		return gold >= amount;
	}
	
	/// <summary>
	/// Negative amounts take gold away; ShopKeeper pays a swap's difference this way.
	/// </summary>
	public static void AddGold(int amount)
	{
		gold += amount;
		shopGoldChange += amount;
	}
	
	public static bool RemoveGold(int amount)
	{
		if(!HasGold(amount))
		{
			return false;
		}
		gold -= amount;
		shopGoldChange -= amount;
		return true;
	}
	
	/// <summary>
	/// Hands the net gold change of the shop visit to Scoring, which counts a net loss as gold
	/// spent.
	/// </summary>
	public static void RegisterSpentGold()
	{
		Scoring.RegisterGoldSpent(shopGoldChange);
		shopGoldChange = 0;
	}
	
	/// <summary>
	/// All fits every hero. Ranged fits the two projectile heroes (as the split shot label in
	/// Item.Description reads it), Physical the two weapon heroes, and Inaccurate the two that do
	/// not aim a single shot.
	/// </summary>
	public static bool IsCompatible(HeroType itemHero, HeroType hero)
	{
		switch(itemHero)
		{
			case HeroType.All:
				return true;
			case HeroType.Ranged:
				return hero == HeroType.BattleMage || hero == HeroType.DarkRanger;
			case HeroType.Physical:
				return hero == HeroType.BladeMaster || hero == HeroType.DarkRanger;
			case HeroType.Inaccurate:
				return hero == HeroType.BladeMaster || hero == HeroType.BattleMage;
			default:
				return itemHero == hero;
		}
	}
	
	/// <summary>
	/// Gold plus what the shop would pay for every item that may be sold: the full cost for a
	/// bought item, a quarter otherwise.
	/// </summary>
	public int GetExpendableGold()
	{
		int total = gold;
		for(int i = 0; i < SlotCount; i++)
		{
			if(items[i] != null && !IsLockedWeaponSlot(i))
			{
				total += items[i].isShopItem ? items[i].cost : items[i].cost / 4;
			}
		}
		return total;
	}
	
	// ****************************************************************
	// Screens
	
	public void RegisterPRPGInventory(PrpgInventory screen)
	{
		prpgInventory = screen;
	}
	
	public void RegisterPRPGShop(PrpgShop screen)
	{
		prpgShop = screen;
	}
	
	/// <summary>
	/// Shows a status line on the open screen, as ShopKeeper does for trades.
	/// </summary>
	private void ChangeStatsText(string text)
	{
		if(SceneController.isShopOpen && prpgShop != null)
		{
			prpgShop.SetStatsText(text);
		}
		else if(prpgInventory != null)
		{
			prpgInventory.SetStatsText(text);
		}
	}
	
	// ****************************************************************
	// Slots
	
	private static bool IsSlot(int slotID)
	{
		return slotID >= 0 && slotID < SlotCount;
	}
	
	/// <summary>
	/// The weapon slots the hero may not empty, as in ShopKeeper.IsExchangeValid: slot 12 always,
	/// slot 13 unless the hero is a BattleMage.
	/// </summary>
	private static bool IsLockedWeaponSlot(int slotID)
	{
		return slotID == PrimarySlot || (slotID == SecondarySlot && Map.heroType != HeroType.BattleMage);
	}
	
	public void SetItems(Item[] newItems)
	{
		for(int i = 0; i < SlotCount; i++)
		{
			items[i] = (newItems != null && i < newItems.Length) ? newItems[i] : null;
		}
	}
	
	public void Clear()
	{
		for(int i = 0; i < SlotCount; i++)
		{
			items[i] = null;
		}
	}
	
	public Item GetItem(int slotID)
	{
		return IsSlot(slotID) ? items[slotID] : null;
	}
	
	public Item GetPrimaryWeapon()
	{
		return items[PrimarySlot];
	}
	
	public Item GetSecondaryWeapon()
	{
		return items[SecondarySlot];
	}
	
	public Item GetAmulet()
	{
		return items[AmuletSlot];
	}
	
	public Item GetRing()
	{
		return items[RingSlot];
	}
	
	public bool HasItem(int slotID)
	{
		return GetItem(slotID) != null;
	}
	
	public bool HasItem(Item item)
	{
		return item != null && System.Array.IndexOf(items, item) >= 0;
	}
	
	public Texture GetItemTexture(int slotID)
	{
		Item item = GetItem(slotID);
		return item != null ? item.itemIcon : null;
	}
	
	public ItemType GetItemType(int slotID)
	{
		Item item = GetItem(slotID);
		return item != null ? item.itemType : ItemType.None;
	}
	
	public string GetItemDescription(int slotID)
	{
		Item item = GetItem(slotID);
		return item != null ? item.Description : string.Empty;
	}
	
	public void NewDescriptions()
	{
		for(int i = 0; i < SlotCount; i++)
		{
			if(items[i] != null)
			{
				items[i].NewDescription();
			}
		}
	}
	
	/// <summary>
	/// The first empty bag slot, or -1 when the bag is full.
	/// </summary>
	public int GetEmptySlot()
	{
		for(int i = 0; i < BagSlots; i++)
		{
			if(items[i] == null)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Puts the item into the first empty bag slot; false when the bag is full.
	/// </summary>
	public bool AddItem(Item item)
	{
		return AddItem(item, GetEmptySlot());
	}
	
	/// <summary>
	/// Puts the item into an empty slot that takes it. An item put into an equipment slot is
	/// equipped on the hero at once.
	/// </summary>
	public bool AddItem(Item item, int slotID)
	{
		if(item == null || !IsSlot(slotID) || items[slotID] != null || !item.CanMoveTo(slotID))
		{
			return false;
		}
		items[slotID] = item;
		EquipSlot(slotID);
		return true;
	}
	
	/// <summary>
	/// Takes the item out of the slot without a check; ShopKeeper has checked the trade.
	/// </summary>
	public void RemoveItem(int slotID)
	{
		if(IsSlot(slotID) && items[slotID] != null)
		{
			items[slotID] = null;
			if(hero != null)
			{
				hero.ItemHasBeenRemoved();
			}
		}
	}
	
	/// <summary>
	/// Throws the item away, except a weapon the hero may not go without.
	/// </summary>
	public void DiscardItem(int slotID)
	{
		if(!IsSlot(slotID) || items[slotID] == null)
		{
			return;
		}
		if(IsLockedWeaponSlot(slotID))
		{
			ChangeStatsText("<hot>" + GetCannotUnequipText(slotID) + "<>");
			return;
		}
		RemoveItem(slotID);
	}
	
	/// <summary>
	/// The slot a swap of these two slots would leave empty although the hero may not empty it, or
	/// -1.
	/// </summary>
	private int GetEmptiedLockedSlot(int slotA, int slotB)
	{
		if(items[slotB] == null && IsLockedWeaponSlot(slotA))
		{
			return slotA;
		}
		if(items[slotA] == null && IsLockedWeaponSlot(slotB))
		{
			return slotB;
		}
		return -1;
	}
	
	/// <summary>
	/// A swap works both ways, so each item must fit the other's slot.
	/// </summary>
	public bool IsSwapValidQuiet(int slotA, int slotB)
	{
		if(!IsSlot(slotA) || !IsSlot(slotB) || slotA == slotB)
		{
			return false;
		}
		if(items[slotA] == null && items[slotB] == null)
		{
			return false;
		}
		if(items[slotA] != null && !items[slotA].CanMoveTo(slotB))
		{
			return false;
		}
		if(items[slotB] != null && !items[slotB].CanMoveTo(slotA))
		{
			return false;
		}
		return GetEmptiedLockedSlot(slotA, slotB) < 0;
	}
	
	/// <summary>
	/// Same answer as IsSwapValidQuiet, and tells the player on the open screen when equipment is
	/// involved, with ShopKeeper's texts.
	/// </summary>
	public bool IsSwapValid(int slotA, int slotB)
	{
		bool valid = IsSwapValidQuiet(slotA, slotB);
		if(IsSlot(slotA) && IsSlot(slotB) && slotA != slotB && (items[slotA] != null || items[slotB] != null))
		{
			int emptiedSlot = GetEmptiedLockedSlot(slotA, slotB);
			if(valid)
			{
				if(slotA >= BagSlots || slotB >= BagSlots)
				{
					ChangeStatsText("<ice>" + Language.Get("ITEM EQUIP") + "<>");
				}
			}
			else if(emptiedSlot >= 0)
			{
				ChangeStatsText("<hot>" + GetCannotUnequipText(emptiedSlot) + "<>");
			}
			else
			{
				ChangeStatsText("<hot>" + Language.Get("ITEM CANNOTEQUIP") + "<>");
			}
		}
		return valid;
	}
	
	/// <summary>
	/// Same texts per hero and slot as ShopKeeper.IsExchangeValid.
	/// </summary>
	private static string GetCannotUnequipText(int slotID)
	{
		if(Map.heroType == HeroType.BattleMage)
		{
			return Language.Get(slotID == PrimarySlot ? "ITEM CANNOTUNEQUIPSPELL" : "ITEM CANNOTUNEQUIPCRYSTAL");
		}
		if(Map.heroType == HeroType.DarkRanger)
		{
			return Language.Get(slotID == PrimarySlot ? "ITEM CANNOTUNEQUIPBOW" : "ITEM CANNOTUNEQUIPARROWS");
		}
		return Language.Get("ITEM CANNOTUNEQUIPWEAPON");
	}
	
	public void SwapItems(int slotA, int slotB)
	{
		if(!IsSwapValidQuiet(slotA, slotB))
		{
			return;
		}
		Item item = items[slotA];
		items[slotA] = items[slotB];
		items[slotB] = item;
		EquipSlot(slotA);
		EquipSlot(slotB);
		if(slotA == PrimarySlot || slotA == SecondarySlot || slotB == PrimarySlot || slotB == SecondarySlot)
		{
			Scoring.RegisterWeaponChanged();
		}
	}
	
	/// <summary>
	/// Tells the hero that an equipment slot has changed. Bag slots change no stats.
	/// </summary>
	private void EquipSlot(int slotID)
	{
		if(hero == null || slotID < BagSlots)
		{
			return;
		}
		Item item = items[slotID];
		if(item == null)
		{
			hero.ItemHasBeenRemoved();
		}
		else if(slotID == PrimarySlot)
		{
			hero.ReplacePrimaryWeapon(item);
		}
		else if(slotID == SecondarySlot)
		{
			hero.ReplaceSecondaryWeapon(item);
		}
		else if(slotID == AmuletSlot)
		{
			hero.ReplaceAmulet(item);
		}
		else
		{
			hero.ReplaceRing(item);
		}
	}
	
	/// <summary>
	/// The slots the item can be moved to: the swaps that are valid from its slot, or the slots
	/// that take it when it is not in the inventory.
	/// </summary>
	public int[] GetSuitableSlotIDs(Item item)
	{
		List<int> slotIDs = new List<int>();
		if(item != null)
		{
			int from = System.Array.IndexOf(items, item);
			for(int i = 0; i < SlotCount; i++)
			{
				if(from >= 0 ? IsSwapValidQuiet(from, i) : item.CanMoveTo(i))
				{
					slotIDs.Add(i);
				}
			}
		}
		return slotIDs.ToArray();
	}
	
	// ****************************************************************
	// Ankh and soul shards
	
	public bool HasAnkh()
	{
		for(int i = 0; i < SlotCount; i++)
		{
			if(items[i] != null && items[i].itemType == ItemType.Ankh)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Uses up one ankh; false when there is none.
	/// </summary>
	public bool RemoveAnkh()
	{
		for(int i = 0; i < SlotCount; i++)
		{
			if(items[i] != null && items[i].itemType == ItemType.Ankh)
			{
				items[i] = null;
				return true;
			}
		}
		return false;
	}
	
	public bool HasSoulShard()
	{
		return GetShard(SoulShardType.None, false) != null;
	}
	
	/// <summary>
	/// The first soul shard of the type (None: of any type), optionally only a full one, which
	/// is at 99% charge or more.
	/// </summary>
	private SoulShard GetShard(SoulShardType type, bool full)
	{
		for(int i = 0; i < SlotCount; i++)
		{
			SoulShard shard = items[i] as SoulShard;
			if(shard != null && (type == SoulShardType.None || shard.shardType == type) && (!full || shard.GetChargeM() >= 0.99f))
			{
				return shard;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The respawn shard that takes charge: the first one not yet full, otherwise the first one.
	/// </summary>
	public SoulShard GetRespawnShardActive()
	{
		for(int i = 0; i < SlotCount; i++)
		{
			SoulShard shard = items[i] as SoulShard;
			if(shard != null && shard.shardType == SoulShardType.Respawn && shard.GetChargeM() < 0.99f)
			{
				return shard;
			}
		}
		return GetShard(SoulShardType.Respawn, false);
	}
	
	public SoulShard GetRespawnShardFull()
	{
		return GetShard(SoulShardType.Respawn, true);
	}
	
	public SoulShard GetDamageShard()
	{
		return GetShard(SoulShardType.Damage, false);
	}
	
	public SoulShard GetLifeShard()
	{
		return GetShard(SoulShardType.Life, false);
	}
	
	public SoulShard GetCriticalsShard()
	{
		return GetShard(SoulShardType.Criticals, false);
	}
	
	// ****************************************************************
	// Totals of the equipped items
	
	/// <summary>
	/// Whether the item in an equipment slot counts: the primary weapon only with primary, the
	/// secondary weapon only with secondary, amulet and ring always.
	/// </summary>
	private bool Counts(int slotID, bool primary, bool secondary)
	{
		if(items[slotID] == null)
		{
			return false;
		}
		if(slotID == PrimarySlot)
		{
			return primary;
		}
		if(slotID == SecondarySlot)
		{
			return secondary;
		}
		return true;
	}
	
	private float Sum(System.Func<Item, float> stat, bool primary, bool secondary)
	{
		float total = 0f;
		for(int i = BagSlots; i < SlotCount; i++)
		{
			if(Counts(i, primary, secondary))
			{
				total += stat(items[i]);
			}
		}
		return total;
	}
	
	private float Sum(System.Func<Item, float> stat)
	{
		return Sum(stat, true, true);
	}
	
	private int SumInt(System.Func<Item, int> stat)
	{
		int total = 0;
		for(int i = BagSlots; i < SlotCount; i++)
		{
			if(Counts(i, true, true))
			{
				total += stat(items[i]);
			}
		}
		return total;
	}
	
	private float Product(System.Func<Item, float> stat, bool primary, bool secondary)
	{
		float total = 1f;
		for(int i = BagSlots; i < SlotCount; i++)
		{
			if(Counts(i, primary, secondary))
			{
				total *= stat(items[i]);
			}
		}
		return total;
	}
	
	private float Product(System.Func<Item, float> stat)
	{
		return Product(stat, true, true);
	}
	
	private bool Any(System.Func<Item, bool> stat, bool primary, bool secondary)
	{
		for(int i = BagSlots; i < SlotCount; i++)
		{
			if(Counts(i, primary, secondary) && stat(items[i]))
			{
				return true;
			}
		}
		return false;
	}
	
	private bool Any(System.Func<Item, bool> stat)
	{
		return Any(stat, true, true);
	}
	
	public int GetTotalHPBonus() { return SumInt(i => i.HPBonus); }
	public int GetTotalHPRegen() { return SumInt(i => i.HPRegen); }
	public int GetTotalManaRegen() { return SumInt(i => i.manaRegen); }
	public int GetTotalFireyExplodingCorpses() { return SumInt(i => i.fireyExplodingCorpses ? 1 : 0); }
	
	public float GetTotalHPMultiplier() { return Product(i => i.HPMultiplier); }
	public float GetTotalManaMultiplier() { return Product(i => i.manaMultiplier); }
	public float GetTotalAttackSpeedMultiplier() { return Product(i => i.attackSpeedMultiplier); }
	public float GetPrimaryAttackSpeedMultiplier() { return Product(i => i.attackSpeedMultiplier, true, false); }
	public float GetSecondaryAttackSpeedMultiplier() { return Product(i => i.attackSpeedMultiplier, false, true); }
	public float GetTotalComboGainMultiplier() { return Product(i => i.comboGainMultiplier); }
	public float GetTotalGhostArrowsMultiplier() { return Product(i => i.ghostArrowsM); }
	public float GetTotalAOEMultiplier() { return Product(i => i.aOEMultiplier); }
	public float GetTotalElementMultiplier() { return Product(i => i.elementMultiplier); }
	public float GetTotalCriticalsMultiplier() { return Product(i => i.criticalsMultiplier); }
	
	/// <summary>
	/// 1, plus 1 for each treasure aura, as the timed gold bonus adds 1 in Hero.CalculateAuras.
	/// </summary>
	public float GetTotalGoldMultiplier() { return 1f + SumInt(i => i.auraGold ? 1 : 0); }
	public float GetTotalExperienceMultiplier() { return 1f + SumInt(i => i.auraExperience ? 1 : 0); }
	
	public float GetTotalVampirism() { return Sum(i => i.auraVampirism); }
	public float GetTotalAuraShield() { return Sum(i => i.auraHPShield); }
	public float GetTotalReflectDamage() { return Sum(i => i.auraReflectDamage); }
	public float GetTotalKnockBack() { return Sum(i => i.knockBack); }
	public float GetTotalWeakenChance() { return Sum(i => i.weakenChance); }
	public float GetTotalCriticalChance() { return Sum(i => i.criticalChance); }
	public float GetTotalPanicChance() { return Sum(i => i.panicChance); }
	public float GetTotalTastyPoisonChance() { return Sum(i => i.tastyPoisonChance); }
	
	public float GetAuraFire() { return Sum(i => i.auraFireDOT); }
	public float GetAuraEnergySuck() { return Sum(i => i.auraEnergySuck); }
	public float GetAuraEthereal() { return Sum(i => i.auraEtherealDOT); }
	public float GetAuraIce() { return Sum(i => i.auraIceSlow); }
	public float GetAuraPoison() { return Sum(i => i.auraPoison); }
	
	public bool HasAuraDamageOverTime() { return GetAuraFire() > 0f; }
	public bool HasAuraEnergySuck() { return GetAuraEnergySuck() > 0f; }
	public bool HasAuraEthereal() { return GetAuraEthereal() > 0f; }
	public bool HasAuraGold() { return Any(i => i.auraGold); }
	public bool HasAuraExperience() { return Any(i => i.auraExperience); }
	public bool HasAuraShield() { return GetTotalAuraShield() > 0f; }
	public bool HasAuraIce() { return GetAuraIce() > 0f; }
	public bool HasAuraVampirism() { return GetTotalVampirism() > 0f; }
	public bool HasAuraPoison() { return GetAuraPoison() > 0f; }
	public bool HasAuraReflectDamage() { return GetTotalReflectDamage() > 0f; }
	public bool HasPlague() { return Any(i => i.plague); }
	
	/// <summary>
	/// Elemental damage is raised by the element multiplier and rounded up, as Hero does for the
	/// aura damage.
	/// </summary>
	private int GetElementDamage(System.Func<Item, float> stat, bool primary, bool secondary)
	{
		return (int)Mathf.Ceil(Sum(stat, primary, secondary) * Product(i => i.elementMultiplier, primary, secondary));
	}
	
	public int GetTotalDamageFire() { return GetElementDamage(i => i.damageFire, true, true); }
	public int GetTotalDamageFireDOT() { return GetElementDamage(i => i.fireDOT, true, true); }
	public int GetTotalDamageIce() { return GetElementDamage(i => i.damageIce, true, true); }
	public int GetTotalDamageEthereal() { return GetElementDamage(i => i.damageEthereal, true, true); }
	public int GetTotalDamagePoison() { return GetElementDamage(i => i.poisonDOT, true, true); }
	
	/// <summary>
	/// The hit of the equipped items; primary and secondary choose which weapons count (a
	/// BladeMaster builds one per hand). damageM is multiplied by the items' damage multipliers.
	/// Gold and experience follow Hero.CalculateAuras: a timed bonus adds 1. Items have no slow
	/// chance, so a slowing item always slows.
	/// </summary>
	public DamageObject GetDamageObject(float damageM, bool xpBonus, bool goldBonus, bool primary, bool secondary)
	{
		float slowM = Product(i => i.slowDownM, primary, secondary);
		DamageObject damageObject = new DamageObject(
			(int)Sum(i => i.damage, primary, secondary),
			GetElementDamage(i => i.damageFire, primary, secondary),
			GetElementDamage(i => i.damageIce, primary, secondary),
			GetElementDamage(i => i.damageEthereal, primary, secondary),
			GetElementDamage(i => i.poisonDOT, primary, secondary),
			GetElementDamage(i => i.fireDOT, primary, secondary),
			Sum(i => i.stun, primary, secondary),
			Sum(i => i.knockBack, primary, secondary),
			slowM,
			slowM != 1f ? 1f : 0f,
			Sum(i => i.weakenChance, primary, secondary),
			Sum(i => i.criticalChance, primary, secondary),
			Product(i => i.criticalsMultiplier, primary, secondary),
			Any(i => i.fireyExplodingCorpses, primary, secondary),
			GetTotalVampirism(),
			0f,
			Product(i => i.comboGainMultiplier, primary, secondary),
			Product(i => i.aOEMultiplier, primary, secondary),
			Sum(i => i.panicChance, primary, secondary),
			Sum(i => i.tastyPoisonChance, primary, secondary),
			GetTotalGoldMultiplier() + (goldBonus ? 1f : 0f),
			GetTotalExperienceMultiplier() + (xpBonus ? 1f : 0f),
			Any(i => i.plague, primary, secondary));
		damageObject.damageM = damageM * Product(i => i.damageMultiplier, primary, secondary);
		return damageObject;
	}
	
	/// <summary>
	/// Chains, splits and seeking add up over the equipped items; bouncing comes from bouncing
	/// arrows. The type is the BattleMage's spell or the DarkRanger's arrow.
	/// </summary>
	public ProjectileInfo GetProjectileInfo()
	{
		ProjectileInfo info = new ProjectileInfo(
			Sum(i => i.chain),
			Sum(i => i.splitShot),
			Sum(i => i.seeking ? 1f : 0f),
			GetTotalAOEMultiplier(),
			Any(i => i.unlockableType == UnlockableType.ArrowsBouncing));
		ItemBattleMage spell = items[PrimarySlot] as ItemBattleMage;
		ItemDarkRanger arrows = items[SecondarySlot] as ItemDarkRanger;
		if(spell != null)
		{
			info.type = spell.spellType;
		}
		else if(arrows != null)
		{
			info.type = arrows.arrowType;
		}
		return info;
	}
}
