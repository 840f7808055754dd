/*
 * Keeps a catalogue of unlockable Item prefabs and the unlock state of each hero, saved as
 * integers in P31Prefs under keys built from Map.heroType, the unlockable or perk type and the
 * element. A stored value above 0 means unlocked, and -1 or a missing key means locked.
 * BuildUnlockables runs from Awake or after the catalogue is replaced; it first calls
 * CheckUnlockablesKey to make sure the base unlocks exist, then copies each item's unlock state
 * and array index onto the prefab. FindSuitableItems uses those flags to filter, shuffle and trim
 * candidates per category, then clones them and records the clones so DestroySelf can remove them
 * later. Most static members read, and some temporarily overwrite, the static Map.heroType, so
 * their results depend on which hero is current when they are called.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Unlockables/ContentController")]
public class ContentController : MonoBehaviour
{
    /// <summary>
    /// Clones made by this controller, kept so DestroySelf can remove them. The list is only
    /// created in Awake, so the methods that clone items must not run before Awake.
    /// </summary>
    private List<Item> instantiatedItems;

    /// <summary>
    /// Prefab catalogue. An item's index here becomes its unlockableID. Null slots are allowed and
    /// every lookup skips them.
    /// </summary>
    public Item[] items;

    /// <summary>
    /// Set to true the first time BuildUnlockables runs with a non-null catalogue, and never reset
    /// afterwards.
    /// </summary>
    private bool builtUnlockables;

    /// <summary>
    /// Compared with the saved "UnlockablesKey". A negative value on either side stops
    /// CheckUnlockablesKey from wiping the saved unlocks.
    /// </summary>
    private static int key = -1;

    public ContentController()
    {

    }

    /// <summary>
    /// Nulls every slot but keeps the array length, so the lookups below just find nothing. It
    /// throws if items was never assigned.
    /// </summary>
    public void ClearEverything()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = null;
        }
    }

    public void ClearEverythingStatic()
    {
        ClearEverything();
    }

    /// <summary>
    /// Stores the given array itself and rebuilds the state from it. If null is passed,
    /// BuildUnlockables does nothing and the old built flag stays as it was.
    /// </summary>
    public void OverwriteUnlockables(Item[] monos)
    {
        items = monos;
        BuildUnlockables();
    }

    protected void Awake()
    {
        // Flags are written onto the prefabs before the clone list exists. This works because
        // BuildUnlockables never touches instantiatedItems.
        BuildUnlockables();
        instantiatedItems = new List<Item>();
    }

    public bool IsBuilt()
    {
        return builtUnlockables;
    }

    /// <summary>
    /// Call this after Unlock or Lock so that each prefab's unlocked field reflects the saved flags
    /// again.
    /// </summary>
    public void Rebuild()
    {
        BuildUnlockables();
    }

    /// <summary>
    /// Uses one sentinel unlock per hero to detect whether the base set was ever written.
    /// Map.heroType is switched before each test because IsUnlocked reads it, and the original hero
    /// is restored at the end. Example on a fresh install: the BladeMaster sword flag is missing
    /// (-1), so SetBaseUnlocks writes the base set for all three heroes, and the BattleMage and
    /// DarkRanger checks then pass.
    /// </summary>
    public static void CheckUnlockablesKey()
    {
        // The wipe happens only when the stored key and the current key are both non-negative and
        // differ. A missing pref (-1) or a key of -1 skips it.
        if (P31Prefs.GetInt("UnlockablesKey", -1) != key && P31Prefs.GetInt("UnlockablesKey", -1) >= 0 && key >= 0)
        {
            ClearUnlockablePlayerPrefs();
        }
        // The current key is written on every call, even when it is -1.
        P31Prefs.SetInt("UnlockablesKey", key);
        HeroType original = Map.heroType;
        Map.heroType = HeroType.BladeMaster;
        if (!ContentController.IsUnlocked(UnlockableType.Sword, ElementType.Physical))
        {
            SetBaseUnlocks();
        }
        Map.heroType = HeroType.BattleMage;
        if (!ContentController.IsUnlocked(UnlockableType.Scroll, ElementType.Ethereal))
        {
            SetBaseUnlocks();
        }
        Map.heroType = HeroType.DarkRanger;
        if (!ContentController.IsUnlocked(UnlockableType.Bow, ElementType.Physical))
        {
            SetBaseUnlocks();
        }
        Map.heroType = original;
    }

    private void BuildUnlockables()
    {
        // With no catalogue nothing happens, and the base unlocks are not checked either.
        if (items != null)
        {
            builtUnlockables = true;
            // Runs before the flags are read so that a fresh or wiped save already holds the base
            // unlocks when the prefabs are marked.
            CheckUnlockablesKey();
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null)
                    {
                        Item monoUnlockable = items[i];
                        ElementType elementType = monoUnlockable.elementType;
                        UnlockableType _unlockableType = monoUnlockable.unlockableType;
                        // The result is for whichever hero Map.heroType holds at this moment.
                        // After a hero change, call Rebuild to refresh it.
                        monoUnlockable.unlocked = IsUnlocked(_unlockableType, elementType);
                        // The index recorded here is the id that GetUnlockableItem accepts, so a
                        // saved id maps back to the same prefab.
                        monoUnlockable.unlockableID = i;
                    }
                }
            }
        }
    }

    public static void ClearUnlockablePlayerPrefs()
    {
        Debug.Log("CLEAR UNLOCKABLES ");
        // Deletes the "Unlocked_UnlockableType_<hero>_<type>_ElementType_<element>" key that Unlock
        // writes (and the older key without the hero) for every enum combination, and each hero's
        // arrow variant flag, then resets Plenty_Arrows to -1 before regranting the base set.
        string[] names = System.Enum.GetNames(typeof(UnlockableType));
        string[] array = names;
        foreach (string unlockableType in array)
        {
            string[] names2 = System.Enum.GetNames(typeof(ElementType));
            string[] array2 = names2;
            foreach (string elementType in array2)
            {
                P31Prefs.DeleteKey("Unlocked_UnlockableType_" + unlockableType + "_ElementType_" + elementType);
                foreach (string hero in System.Enum.GetNames(typeof(HeroType)))
                    P31Prefs.DeleteKey("Unlocked_UnlockableType_" + hero + "_" + unlockableType + "_ElementType_" + elementType);
            }
            foreach (string hero in System.Enum.GetNames(typeof(HeroType)))
                P31Prefs.DeleteKey("Unlocked_UnlockableType_" + hero + "_" + unlockableType);
        }
        // A value of -1 is below both thresholds that IsAwesome checks, so arrows stop being
        // rejected as plentiful.
        P31Prefs.SetInt("Unlocked_UnlockableType_Plenty_Arrows", -1);
        // Regrants the base set right after the deletion, so no hero is left with zero unlocks.
        SetBaseUnlocks();
        // Saves the key after the wipe so that the next CheckUnlockablesKey sees matching values
        // and does not wipe again.
        P31Prefs.SetInt("UnlockablesKey", key);
    }

    /// <summary>
    /// Grants the base set to each of the three heroes in turn. The one-argument overload leaves
    /// Map.heroType changed, so the original hero is saved and restored here.
    /// </summary>
    protected static void SetBaseUnlocks()
    {
        HeroType original = Map.heroType;
        SetBaseUnlocks(HeroType.BattleMage);
        SetBaseUnlocks(HeroType.DarkRanger);
        SetBaseUnlocks(HeroType.BladeMaster);
        Map.heroType = original;
    }

    /// <summary>
    /// Writes the flags for the hero passed in by making it current. Every hero gets the same list.
    /// Arrows go through Unlock's general branch, because only the four arrow variants take the
    /// variant path, so this never calls CheckLockPhysicalArrows.
    /// </summary>
    protected static void SetBaseUnlocks(HeroType heroType)
    {
        Map.heroType = heroType;
        Unlock(PerkType.None);
        Unlock(UnlockableType.Basic, ElementType.Physical);
        Unlock(UnlockableType.Item, ElementType.Physical);
        Unlock(UnlockableType.Sword, ElementType.Physical);
        Unlock(UnlockableType.Axe, ElementType.Physical);
        Unlock(UnlockableType.Amulet, ElementType.Physical);
        Unlock(UnlockableType.Amulet, ElementType.Criticals);
        Unlock(UnlockableType.Ring, ElementType.Physical);
        Unlock(UnlockableType.Ring, ElementType.Life);
        Unlock(UnlockableType.Scroll, ElementType.Ethereal);
        Unlock(UnlockableType.Scroll, ElementType.Fire);
        Unlock(UnlockableType.Bow, ElementType.Physical);
        Unlock(UnlockableType.Crystal, ElementType.Ethereal);
        Unlock(UnlockableType.Arrows, ElementType.Physical);
        Unlock(UnlockableType.Arrows, ElementType.Poison);
    }

    /// <summary>
    /// The four arrow variants are stored per hero without an element. Once a variant's flag is
    /// set, the answer comes from the plain Arrows flag for that element. Example: a hero with
    /// ArrowsSeeking unlocked, asked about Poison, reads the base Arrows Poison flag, which is 1,
    /// and returns true. If the variant flag is not set, the code falls through to a key that
    /// includes the element, which neither Unlock nor Lock here writes for a variant.
    /// </summary>
    public static bool IsUnlocked(UnlockableType unlockableType, ElementType elementType)
    {
        if (unlockableType == UnlockableType.ArrowsBouncing && P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1) > 0)
        {
            return P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + UnlockableType.Arrows.ToString() + "_ElementType_" + elementType.ToString(), -1) > 0;
        }
        if (unlockableType == UnlockableType.ArrowsPenetrating && P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1) > 0)
        {
            return P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + UnlockableType.Arrows.ToString() + "_ElementType_" + elementType.ToString(), -1) > 0;
        }
        if (unlockableType == UnlockableType.ArrowsSeeking && P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1) > 0)
        {
            return P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + UnlockableType.Arrows.ToString() + "_ElementType_" + elementType.ToString(), -1) > 0;
        }
        if (unlockableType == UnlockableType.ArrowsSplitting && P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1) > 0)
        {
            return P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + UnlockableType.Arrows.ToString() + "_ElementType_" + elementType.ToString(), -1) > 0;
        }
        // A missing key reads as -1 and a stored 0 also counts as locked, because only values
        // above 0 pass.
        return (P31Prefs.GetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString() + "_ElementType_" + elementType.ToString(), -1) > 0) ? true : false;
    }

    /// <summary>
    /// Decides whether a candidate may stay when FindSuitableItems trims a category that is over
    /// its quota. Rare items are rejected if they are physical amulets or rings, or if they are
    /// arrows once Plenty_Arrows is 2; otherwise they pass a fresh random roll. Non-rare items are
    /// rejected if they are physical gear of the listed types, or if they are arrows once
    /// Plenty_Arrows is at least 1; everything else passes.
    /// </summary>
    public static bool IsAwesome(UnlockableType unlockableType, ElementType elementType, bool rare, float dropChance)
    {
        if (rare)
        {
            if (unlockableType == UnlockableType.Amulet && elementType == ElementType.Physical)
            {
                return false;
            }
            if (unlockableType == UnlockableType.Ring && elementType == ElementType.Physical)
            {
                return false;
            }
            if (P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows", -1) > 1 && unlockableType == UnlockableType.Arrows)
            {
                return false;
            }
            // Random.value lies in [0, 1]. A dropChance of 0.3 passes about 30% of calls, and 0 or
            // less never passes.
            return Random.value < dropChance;
        }
        if (unlockableType == UnlockableType.Bow && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.Sword && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.Axe && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.Arrows && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.ArrowsSeeking && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.ArrowsSplitting && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.ArrowsPenetrating && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.ArrowsBouncing && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.Amulet && elementType == ElementType.Physical)
        {
            return false;
        }
        if (unlockableType == UnlockableType.Ring && elementType == ElementType.Physical)
        {
            return false;
        }
        if (P31Prefs.GetInt("Unlocked_UnlockableType_Plenty_Arrows", -1) > 0 && unlockableType == UnlockableType.Arrows)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes -1 instead of deleting the key, so IsUnlocked reads the item as locked. For the arrow
    /// variants the element argument is ignored, because their flag has no element part.
    /// </summary>
    public static void Lock(UnlockableType unlockableType, ElementType elementType)
    {
        if (unlockableType == UnlockableType.ArrowsBouncing)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1);
        }
        else if (unlockableType == UnlockableType.ArrowsPenetrating)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1);
        }
        else if (unlockableType == UnlockableType.ArrowsSeeking)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1);
        }
        else if (unlockableType == UnlockableType.ArrowsSplitting)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), -1);
        }
        else
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString() + "_ElementType_" + elementType.ToString(), -1);
        }
    }

    /// <summary>
    /// Writes 1 under the same keys Lock uses. After each arrow-variant unlock the variant count is
    /// checked again, which may raise Plenty_Arrows.
    /// </summary>
    public static void Unlock(UnlockableType unlockableType, ElementType elementType)
    {
        if (unlockableType == UnlockableType.ArrowsBouncing)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), 1);
            CheckLockPhysicalArrows();
        }
        else if (unlockableType == UnlockableType.ArrowsPenetrating)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), 1);
            CheckLockPhysicalArrows();
        }
        else if (unlockableType == UnlockableType.ArrowsSeeking)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), 1);
            CheckLockPhysicalArrows();
        }
        else if (unlockableType == UnlockableType.ArrowsSplitting)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString(), 1);
            CheckLockPhysicalArrows();
        }
        else
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_" + Map.heroType.ToString() + "_" + unlockableType.ToString() + "_ElementType_" + elementType.ToString(), 1);
        }
    }

    /// <summary>
    /// Counts the arrow variants the current hero has unlocked. Because IsUnlocked answers a set
    /// variant from the Arrows Physical flag, a variant only counts if physical arrows are also
    /// unlocked. Three or four variants store 2, exactly two store 1, and fewer change nothing, so
    /// the value never goes down here. Example: Bouncing and Seeking unlocked, with physical arrows
    /// unlocked, gives extras 2, which stores 1. The key has no hero part, so one hero's count
    /// affects every hero.
    /// </summary>
    protected static void CheckLockPhysicalArrows()
    {
        int extras = 0;
        if (IsUnlocked(UnlockableType.ArrowsBouncing, ElementType.Physical))
        {
            extras++;
        }
        if (IsUnlocked(UnlockableType.ArrowsPenetrating, ElementType.Physical))
        {
            extras++;
        }
        if (IsUnlocked(UnlockableType.ArrowsSeeking, ElementType.Physical))
        {
            extras++;
        }
        if (IsUnlocked(UnlockableType.ArrowsSplitting, ElementType.Physical))
        {
            extras++;
        }
        if (extras > 2)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_Plenty_Arrows", 2);
        }
        else if (extras > 1)
        {
            P31Prefs.SetInt("Unlocked_UnlockableType_Plenty_Arrows", 1);
        }
    }

    /// <summary>
    /// The higher perk is checked first, so a hero with both perks gets 2.65. Without either perk
    /// the multiplier is 2.
    /// </summary>
    public static float GetCriticalsMultiplier()
    {
        if (IsUnlocked(PerkType.ImprovedCriticals2))
        {
            return 2.65f;
        }
        if (IsUnlocked(PerkType.ImprovedCriticals1))
        {
            return 2.25f;
        }
        return 2f;
    }

    /// <summary>
    /// Perk flags are stored per hero. The enum is turned into its name by the string
    /// concatenation.
    /// </summary>
    public static bool IsUnlocked(PerkType perkType)
    {
        return (P31Prefs.GetInt("Unlocked_PerkType_" + Map.heroType.ToString() + "_" + perkType, -1) > 0) ? true : false;
    }

    public static void Lock(PerkType perkType)
    {
        P31Prefs.SetInt("Unlocked_PerkType_" + Map.heroType.ToString() + "_" + perkType, -1);
    }

    public static void Unlock(PerkType perkType)
    {
        P31Prefs.SetInt("Unlocked_PerkType_" + Map.heroType.ToString() + "_" + perkType, 1);
    }

    /// <summary>
    /// The three standard skins always count as unlocked, even after Lock. The other skins use the
    /// perk prefix with no hero part, so they are shared by all heroes.
    /// </summary>
    public static bool IsUnlocked(SkinType skinType)
    {
        if (skinType == SkinType.SkinBattleMage_Standard || skinType == SkinType.SkinDarkRanger_Standard || skinType == SkinType.SkinBladeMaster_Standard)
        {
            return true;
        }
        return (P31Prefs.GetInt("Unlocked_PerkType_" + skinType, -1) > 0) ? true : false;
    }

    public static void Lock(SkinType skinType)
    {
        P31Prefs.SetInt("Unlocked_PerkType_" + skinType, -1);
    }

    public static void Unlock(SkinType skinType)
    {
        P31Prefs.SetInt("Unlocked_PerkType_" + skinType, 1);
    }

    /// <summary>
    /// Variations are stored per type and element with no hero, so every hero shares the last saved
    /// value.
    /// </summary>
    public static void SaveVariation(UnlockableType unlockableType, ElementType elementType, int variation)
    {
        P31Prefs.SetInt("Variation_UnlockableType_" + unlockableType.ToString() + "_ElementType_" + elementType.ToString(), variation);
    }

    /// <summary>
    /// Returns -1 when no variation has been saved.
    /// </summary>
    public static int GetLastVariation(UnlockableType unlockableType, ElementType elementType)
    {
        return P31Prefs.GetInt("Variation_UnlockableType_" + unlockableType.ToString() + "_ElementType_" + elementType.ToString(), -1);
    }

    /// <summary>
    /// An item marked useOnlyOnce must be an Unlockable, otherwise the cast throws. A null item
    /// throws before any check.
    /// </summary>
    public void DisableItem(Item item)
    {
        if (item.useOnlyOnce)
        {
            ((Unlockable)item).SetUsedAlready(true);
        }
    }

    public Item[] GetCheapItems(HeroType heroType)
    {
        // Targets six levels below the drop level, held within 1 to 100. Example: a drop level of
        // 4 gives -2, which becomes 1; a drop level of 20 gives 14.
        int maxLevel = Mathf.Clamp(GameController.GetItemDropsLevel() - 6, 1, 100);
        // Cheap offers cannot be rare, and only Iron or Silver quality passes the filter.
        return FindSuitableItems(heroType, maxLevel, 4, false, "Cheap");
    }

    public Item[] GetItems(HeroType heroType)
    {
        int maxLevel = GameController.GetItemDropsLevel();
        return FindSuitableItems(heroType, maxLevel, 10, true, "Quest");
    }

    public Item[] GetSpecialItems(HeroType heroType)
    {
        // Adds 3, scales by 1.2 and truncates. Example: a drop level of 10 gives 13 × 1.2 = 15.6,
        // which becomes 15.
        int maxLevel = (int)((GameController.GetItemDropsLevel() + 3) * 1.2f);
        return FindSuitableItems(heroType, maxLevel, 8, true, "Shop");
    }

    /// <summary>
    /// mid is half the width of the range, not its midpoint, and the result is |level − mid|
    /// divided by |mid − minLevel|. Example: min 2 and max 10 give mid 4 and diff 2, so level 7
    /// returns 1.5. It returns 0 whenever mid equals minLevel.
    /// </summary>
    protected float GetItemLevelDifference(int level, int minLevel, int maxLevel)
    {
        float mid = (maxLevel - minLevel) * 0.5f;
        float diff = Mathf.Abs(mid - minLevel);
        if (diff <= 0f)
        {
            return 0f;
        }
        float dist = Mathf.Abs(level - mid);
        return dist / diff;
    }

    /// <summary>
    /// Builds a set of offers: it filters the catalogue, sorts the survivors into four category
    /// lists, shuffles and trims each list to its quota, then merges, shuffles and clones them. The
    /// quotas come from count. For count 8 the limits are 5 weapons for BladeMaster, otherwise 3
    /// primary and 3 secondary (3 and 2 for BattleMage), plus 2 amulets or trinkets and 2 rings.
    /// The quotas can add up to more than count, so count is not a hard cap on the result.
    /// Map.heroType must be set, because the perk check reads it.
    /// </summary>
    public Item[] FindSuitableItems(HeroType heroType, int level, int count, bool canBeRare, string itemNamePrefix)
    {
        List<Item> amuletsAndTrinkets = new List<Item>();
        List<Item> rings = new List<Item>();
        List<Item> primaryWeapons = new List<Item>();
        List<Item> secondaryWeapons = new List<Item>();
        Hero player = SingletonLoader.GetHero();
        Map map = SingletonLoader.GetMap();
        int weaponRange = (int)Mathf.Ceil(count * 0.6f);
        int weaponMin = (int)Mathf.Ceil(count * 0.3f);
        int weaponMax = (int)Mathf.Ceil(count * 0.3f);
        if (heroType == HeroType.BattleMage)
        {
            weaponMin = (int)Mathf.Ceil(count * 0.375f);
            weaponMax = (int)Mathf.Ceil(count * 0.225f);
        }
        int armorRange = (int)Mathf.Ceil(count * 0.225f);
        int ringRange = (int)Mathf.Ceil(count * 0.225f);
        // The FindMoreItems perk scales every item's drop roll by 1.25; without it the roll is
        // scaled by 0.85.
        float chanceModifier = (IsUnlocked(PerkType.FindMoreItems) ? 1.25f : 0.85f);
        for (int i = 0; i < items.Length; i++)
        {
            // Only unlocked prefabs whose level window contains the target level go on.
            if (items[i] == null || !items[i].unlocked || level < items[i].GetMinLevel() || level > items[i].GetMaxLevel())
            {
                continue;
            }
            Item item = items[i];
            if (item != null)
            {
                // Each item must pass its own scaled drop roll, the rarity and quality limits when
                // rare items are not allowed, and the hero compatibility check. Item types outside
                // the four categories are dropped silently.
                if (!(UnityEngine.Random.value < item.itemDropChance * chanceModifier) || (item.rareItem && !canBeRare) || (!canBeRare && item.itemQuality != ItemQuality.Iron && item.itemQuality != ItemQuality.Silver) || !Inventory.IsCompatible(item.heroType, heroType))
                {
                    continue;
                }
                if (item.itemType == ItemType.Amulet || item.itemType == ItemType.Trinket)
                {
                    amuletsAndTrinkets.Add(item);
                }
                else if (item.itemType == ItemType.Ring)
                {
                    rings.Add(item);
                }
                else if (item.itemType == ItemType.PrimaryWeapon)
                {
                    primaryWeapons.Add(item);
                }
                else if (item.itemType == ItemType.SecondaryWeapon)
                {
                    secondaryWeapons.Add(item);
                }
            }
            else
            {
                Debug.LogError("LOLZ! WTF Did Morgan do?");
            }
        }
        // Swapping each position with a random index reorders the list, so the trimming below
        // keeps a random subset instead of catalogue order.
        for (int j = 0; j < primaryWeapons.Count; j++)
        {
            int rand = UnityEngine.Random.Range(0, primaryWeapons.Count);
            Item tempObject = primaryWeapons[rand];
            primaryWeapons[rand] = primaryWeapons[j];
            primaryWeapons[j] = tempObject;
        }
        for (int k = 0; k < secondaryWeapons.Count; k++)
        {
            int rand = UnityEngine.Random.Range(0, secondaryWeapons.Count);
            Item tempObject = secondaryWeapons[rand];
            secondaryWeapons[rand] = secondaryWeapons[k];
            secondaryWeapons[k] = tempObject;
        }
        for (int l = 0; l < amuletsAndTrinkets.Count; l++)
        {
            int rand = UnityEngine.Random.Range(0, amuletsAndTrinkets.Count);
            Item tempObject = amuletsAndTrinkets[rand];
            amuletsAndTrinkets[rand] = amuletsAndTrinkets[l];
            amuletsAndTrinkets[l] = tempObject;
        }
        // Trimming only starts when the list is over its quota. It first removes items the hero or
        // the map already holds, then items IsAwesome rejects, and finally cuts the list from the
        // end. Each removal checks the count again, so the passes never take the list below its
        // quota.
        if (amuletsAndTrinkets.Count > armorRange)
        {
            for (int m = 0; m < amuletsAndTrinkets.Count; m++)
            {
                // Without a hero both removal passes are skipped and only the final cut applies.
                // When a hero exists the map must exist too, because map.HasItem is called
                // whenever the hero does not hold the item.
                if (player != null && amuletsAndTrinkets.Count > armorRange && (player.HasItem(amuletsAndTrinkets[m]) || map.HasItem(amuletsAndTrinkets[m])))
                {
                    amuletsAndTrinkets.RemoveAt(m);
                    // Steps back because RemoveAt shifts the next item into the current index.
                    m--;
                }
            }
            for (int i = 0; i < amuletsAndTrinkets.Count; i++)
            {
                // IsAwesome rolls again for rare items, so whether a rare item survives changes
                // from one call to the next.
                if (player != null && amuletsAndTrinkets.Count > armorRange && !IsAwesome(amuletsAndTrinkets[i].unlockableType, amuletsAndTrinkets[i].elementType, amuletsAndTrinkets[i].rareItem, amuletsAndTrinkets[i].itemDropChance))
                {
                    amuletsAndTrinkets.RemoveAt(i);
                    i--;
                }
            }
        }
        if (amuletsAndTrinkets.Count > armorRange)
        {
            amuletsAndTrinkets.RemoveRange(armorRange, amuletsAndTrinkets.Count - armorRange);
        }
        for (int n = 0; n < rings.Count; n++)
        {
            int rand = UnityEngine.Random.Range(0, rings.Count);
            Item tempObject = rings[rand];
            rings[rand] = rings[n];
            rings[n] = tempObject;
        }
        if (rings.Count > ringRange)
        {
            for (int i = 0; i < rings.Count; i++)
            {
                if (player != null && rings.Count > ringRange && (player.HasItem(rings[i]) || map.HasItem(rings[i])))
                {
                    rings.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < rings.Count; i++)
            {
                if (player != null && rings.Count > ringRange && !IsAwesome(rings[i].unlockableType, rings[i].elementType, rings[i].rareItem, rings[i].itemDropChance))
                {
                    rings.RemoveAt(i);
                    i--;
                }
            }
        }
        if (rings.Count > ringRange)
        {
            rings.RemoveRange(ringRange, rings.Count - ringRange);
        }
        // BladeMaster merges secondary weapons into primaries under the single weaponRange quota.
        // Other heroes trim the two lists separately with weaponMin and weaponMax.
        if (heroType == HeroType.BladeMaster)
        {
            primaryWeapons.AddRange(secondaryWeapons);
            secondaryWeapons.Clear();
            if (primaryWeapons.Count > weaponRange)
            {
                for (int i = 0; i < primaryWeapons.Count; i++)
                {
                    if (player != null && primaryWeapons.Count > weaponRange && (player.HasItem(primaryWeapons[i]) || map.HasItem(primaryWeapons[i])))
                    {
                        primaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                for (int i = 0; i < primaryWeapons.Count; i++)
                {
                    if (player != null && primaryWeapons.Count > weaponRange && !IsAwesome(primaryWeapons[i].unlockableType, primaryWeapons[i].elementType, primaryWeapons[i].rareItem, primaryWeapons[i].itemDropChance))
                    {
                        primaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                if (primaryWeapons.Count > weaponRange)
                {
                    primaryWeapons.RemoveRange(weaponRange, primaryWeapons.Count - weaponRange);
                }
            }
        }
        else
        {
            if (primaryWeapons.Count > weaponMin)
            {
                for (int i = 0; i < primaryWeapons.Count; i++)
                {
                    if (player != null && primaryWeapons.Count > weaponMin && (player.HasItem(primaryWeapons[i]) || map.HasItem(primaryWeapons[i])))
                    {
                        primaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                for (int i = 0; i < primaryWeapons.Count; i++)
                {
                    if (player != null && primaryWeapons.Count > weaponMin && !IsAwesome(primaryWeapons[i].unlockableType, primaryWeapons[i].elementType, primaryWeapons[i].rareItem, primaryWeapons[i].itemDropChance))
                    {
                        primaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                if (primaryWeapons.Count > weaponMin)
                {
                    primaryWeapons.RemoveRange(weaponMin, primaryWeapons.Count - weaponMin);
                }
            }
            if (secondaryWeapons.Count > weaponMax)
            {
                for (int i = 0; i < secondaryWeapons.Count; i++)
                {
                    if (player != null && secondaryWeapons.Count > weaponMax && (player.HasItem(secondaryWeapons[i]) || map.HasItem(secondaryWeapons[i])))
                    {
                        secondaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                for (int i = 0; i < secondaryWeapons.Count; i++)
                {
                    if (player != null && secondaryWeapons.Count > weaponMax && !IsAwesome(secondaryWeapons[i].unlockableType, secondaryWeapons[i].elementType, secondaryWeapons[i].rareItem, secondaryWeapons[i].itemDropChance))
                    {
                        secondaryWeapons.RemoveAt(i);
                        i--;
                    }
                }
                if (secondaryWeapons.Count > weaponMax)
                {
                    secondaryWeapons.RemoveRange(weaponMax, secondaryWeapons.Count - weaponMax);
                }
            }
        }
        // Merges the trimmed lists and shuffles them together so categories are mixed before
        // cloning.
        List<Item> selected = new List<Item>();
        selected.AddRange(primaryWeapons);
        selected.AddRange(secondaryWeapons);
        selected.AddRange(amuletsAndTrinkets);
        selected.AddRange(rings);
        for (int i = 0; i < selected.Count; i++)
        {
            int rand = UnityEngine.Random.Range(0, selected.Count);
            Item tempObject = selected[rand];
            selected[rand] = selected[i];
            selected[i] = tempObject;
        }
        List<Item> offers = new List<Item>();
        int offset = 0;
        if (selected.Count > 0)
        {
            // offset starts at 0 and steps by one modulo the list size for exactly selected.Count
            // rounds, so it always equals created and each pick is cloned once.
            for (int created = 0; created < selected.Count; created++)
            {
                Item clone = UnityEngine.Object.Instantiate(selected[offset]) as Item;
                if (clone != null)
                {
                    // Example name: "Item Shop 8 0 " followed by the name Instantiate gave the
                    // clone.
                    clone.name = "Item " + itemNamePrefix + " " + count + " " + created + " " + clone.name;
                    offers.Add(clone);
                    // Every clone is tracked so DestroySelf can remove it along with the
                    // controller.
                    instantiatedItems.Add(clone);
                }
                offset = (offset + 1) % selected.Count;
            }
        }
        if (offers.Count > 0)
        {
            // Moves the first weapon to the front of the offers. For BattleMage only primary
            // weapons count. If the weapon is already first or there is none, swapWeapon stays 0
            // and the order is left as it is. This reads Map.heroType, not the heroType parameter.
            int swapWeapon = 0;
            for (int i = 0; i < offers.Count; i++)
            {
                if (offers[i].itemType == ItemType.PrimaryWeapon || (offers[i].itemType == ItemType.SecondaryWeapon && Map.heroType != HeroType.BattleMage))
                {
                    swapWeapon = i;
                    break;
                }
            }
            if (swapWeapon > 0)
            {
                Item tempObject = offers[swapWeapon];
                offers[swapWeapon] = offers[0];
                offers[0] = tempObject;
            }
        }
        return offers.ToArray();
    }

    /// <summary>
    /// Returns the absolute difference, for example 120 and 90 give 30.
    /// </summary>
    protected static int GetItemGoldDifference(int gold, int itemGold)
    {
        int diff = Mathf.Abs(gold - itemGold);
        return diff;
    }

    public Item GetUnlockableItem(int itemId)
    {
        // An id that is negative, out of range or points at an empty slot returns null without
        // cloning anything.
        if (itemId >= 0 && items != null && items.Length > itemId && items[itemId] != null)
        {
            Item item = UnityEngine.Object.Instantiate(items[itemId]) as Item;
            if (item != null)
            {
                item.name = "ItemCarried  " + itemId + " " + item.name;
                instantiatedItems.Add(item);
            }
            return item;
        }
        return null;
    }

    /// <summary>
    /// Returns the first Ankh prefab itself, not a clone, so it is not tracked for DestroySelf, and
    /// any change to it affects the shared prefab.
    /// </summary>
    public Item GetAnkh()
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].unlockableType == UnlockableType.Ankh)
            {
                return items[i];
            }
        }
        return null;
    }

    public Item GetRespawnShard()
    {
        Debug.Log("Get Shard ");
        // Clones the first Respawn soul shard. If the clone is not an Item, the search moves on to
        // later entries.
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].unlockableType == UnlockableType.SoulShard && items[i].shardType == SoulShardType.Respawn)
            {
                Item item = UnityEngine.Object.Instantiate(items[i]) as Item;
                if (item != null)
                {
                    item.name = "Item Respawn " + i + " " + item.name;
                    instantiatedItems.Add(item);
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Asks every tracked clone that still exists to destroy itself, then destroys this
    /// controller's GameObject. Unity's null check skips clones that were already destroyed, and
    /// the list itself is not cleared.
    /// </summary>
    public void DestroySelf()
    {
        for (int i = 0; i < instantiatedItems.Count; i++)
        {
            if (instantiatedItems[i] != null && instantiatedItems[i].gameObject != null)
            {
                instantiatedItems[i].DestroySelf();
            }
        }
        UnityEngine.Object.Destroy(gameObject);
    }
}
