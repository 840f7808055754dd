/*
 * Holds one equipment item's stats and turns them into gear that is scaled by level, priced, named
 * and described, and exposes the item to unlock tracking through the Unlockable interface.
 * Generation runs through SetupValuesAtLevel: it picks a naming variation and writes a quality
 * prefix, then lets the virtual SetupValues fill stats and scales them by itemQuality. It then
 * adds a suffix if none was set, applies masteries and finally derives cost from the worth
 * formulas. SetupValuesAtCost repeats that pass at other levels, qualities or variations until the
 * cost lands near a target. The Description property renders the same stat fields into tagged,
 * localized text and caches it until NewDescription or SetToShopItem clears the cache. Several
 * paths read the static Map.heroType, so results depend on the current hero as well as on the
 * item's own heroType.
 */
using UnityEngine;

/// <summary>
/// Unity component whose Unlockable members are implemented explicitly, so they are reachable only
/// through an Unlockable reference. Most of them forward to the protected virtual methods below,
/// which a derived class can override to change stats, naming or pricing.
/// </summary>
public class Item : MonoBehaviour, Unlockable
{
    /// <summary>
    /// Base noun of the shown name; GetItemName and the description header put itemPrefix before it
    /// and itemSuffix after it.
    /// </summary>
    public string itemName = "ITEM";
    public Texture itemIcon;
    public ItemType itemType;
    public HeroType heroType;
	
	public Mesh mesh;
	public Material material;
    /// <summary>
    /// Read by ModifyValuesByQuality to scale the stats; SetupValuesAtCost may lower it to Iron
    /// when an item is still too expensive.
    /// </summary>
    public ItemQuality itemQuality;
    public UnlockableType unlockableType;
    public SoulShardType shardType;
    /// <summary>
    /// Picks the suffix wording in SetSuffix, and together with unlockableType forms the key passed
    /// to ContentController for unlock state and saved variations.
    /// </summary>
    public ElementType elementType = ElementType.Physical;
    /// <summary>
    /// Only its damageMultiplier is read here, to annotate the physical damage entry of the
    /// description; DestroySelf drops the reference.
    /// </summary>
    public Item socketedItem;
    /// <summary>
    /// Rewritten by SetCost at the end of every SetupValuesAtLevel call; the description shows it
    /// as worth and as price, the full amount for shop items and a quarter otherwise.
    /// </summary>
    public int cost = 0;
    public float itemDropChance = 1f;
    /// <summary>
    /// Rare items get the localized RARE word in front of their prefix and have their computed cost
    /// cut to 80% in SetCost.
    /// </summary>
    public bool rareItem = false;
    /// <summary>
    /// Level bounds stored for unlock handling; both GetMinLevel and the interface getters return
    /// them unchanged.
    /// </summary>
    public int requiredAdventure = -1;
    public int minLevel = 0;
    public int maxLevel = 900;
    public string itemPrefix = "STANDARD";
    public string itemSuffix = "OF THE ORDINARY";
    /// <summary>
    /// Cleared by every suffix helper, including those that only append an adjective to itemPrefix.
    /// SetupValuesAtLevel adds the element suffix only while itemSuffix is empty and this is still
    /// true, so a helper that already named the element is not followed by a second word.
    /// </summary>
    protected bool itemSuffixNotSet = true;
    /// <summary>
    /// Flat damage per element. GetDamageAmount weighs the fire, ice and ethereal amounts by
    /// elementMultiplier but takes physical damage as it is.
    /// </summary>
    public int damage = 0;
    public int damageFire = 0;
    public int damageIce = 0;
    public int damageEthereal = 0;
    /// <summary>
    /// Neutral value is 1. ClearValues restores it, ModifyValuesBy scales only its distance from 1,
    /// and the description prints it as a signed percent, so 1.15 shows as +15% and 0.9 as -10%.
    /// </summary>
    public float damageMultiplier = 1f;
    /// <summary>
    /// Treated as an inverse rate: GetDamageAmount uses 1 divided by it as the speed factor, and
    /// the description shows 0.8 as +25% and 1.25 as -25%. Values below 1 therefore count as
    /// faster, and AddAttackSpeedMultiplierValue keeps each single change within -0.9.
    /// </summary>
    public float attackSpeedMultiplier = 1f;
    public float criticalChance = 0f;
    public float criticalsMultiplier = 1f;
    /// <summary>
    /// Neutral value is 1 and values below 1 count as a slow: 0.7 is shown as +30% and adds to the
    /// disabling worth, while values above 1 show as a negative percent.
    /// </summary>
    public float slowDownM = 1f;
    public float stun = 0f;
    public float knockBack = 0f;
    public float comboGainMultiplier = 1f;
    public int poisonDOT = 0;
    public bool plague = false;
    public bool seeking = false;
    public float panicChance = 0f;
    public float tastyPoisonChance = 0f;
    public int fireDOT = 0;
    public bool fireyExplodingCorpses = false;
    public int HPBonus = 0;
    public int HPRegen = 0;
    public int manaBonus = 0;
    public int manaRegen = 0;
    public float HPMultiplier = 1f;
    public float manaMultiplier = 1f;
    public float auraHPShield = 0f;
    public float auraFireDOT = 0f;
    public float auraIceSlow = 0f;
    public float auraEtherealDOT = 0f;
    public float auraReflectDamage = 0f;
    public float auraEnergySuck = 0f;
    public float auraPoison = 0f;
    public float auraVampirism = 0f;
    public bool auraGold = false;
    public bool auraExperience = false;
    /// <summary>
    /// Stored as fractions and shown as percentages for the matching hero types; both raise the
    /// damage estimate in GetDamageAmount and the worth in GetExtraWorth.
    /// </summary>
    public float chain = 0;
    public float splitShot = 0;
    
    /// <summary>
    /// Scales only the elemental and damage-over-time terms of GetDamageAmount; physical damage
    /// ignores it.
    /// </summary>
    public float elementMultiplier = 1f;
    public float aOEMultiplier = 1f;
    public float weakenChance = 0f;
    
    /// <summary>
    /// Number of stat entries appended since the last ResetDescription; AddToDescription uses it to
    /// choose the separator placed before the next entry.
    /// </summary>
    private int descriptionProperties;
    /// <summary>
    /// Cache flag for Description; while it is true the stored text is returned without being
    /// rebuilt.
    /// </summary>
    protected bool descriptionWritten;
    protected string description = string.Empty;
    public bool isShopItem = false;
    protected bool inUse;
    
    /// <summary>
    /// Naming variation. Only its value modulo 5 picks a prefix word, and Awake sets it to -1 so
    /// that the first SetupValuesAtLevel call draws the next one from ContentController.
    /// </summary>
    public int randomVariation = 0;
    /// <summary>
    /// Level used by every Add*Value helper as the factor for its per-level amount, so it must hold
    /// the target level before SetupValues runs; SetupValuesAtLevel sets it first for that reason.
    /// </summary>
    public int randomLevel = 0;
    /// <summary>
    /// Only read and written through the Unlockable interface; nothing else in this class looks at
    /// it.
    /// </summary>
    private bool alreadyUsed = false;
    public bool useOnlyOnce = false;
    
    
    public bool unlocked = true;
    /// <summary>
    /// Neutral value is 1. It appears in the description only for DarkRanger items and counts
    /// toward worth only while Map.heroType is DarkRanger.
    /// </summary>
    public float ghostArrowsM = 1f;
    /// <summary>
    /// Stays -1 until SetUnlockableID assigns an id through the interface.
    /// </summary>
    public int unlockableID = -1;
    public int unlockCost = 150;
    /// <summary>
    /// Set after the first GetUnlockableDestription call, so the language lookup, or the
    /// missing-code error, happens only once per item.
    /// </summary>
    protected bool unlockableDescriptionSet;
    public string unlockableName = string.Empty;
    public string unlockableDescription = string.Empty;

    void Unlockable.LoadUnlocked()
    {
        // Refreshes the local flag from the virtual LoadUnlocked, which in this class asks
        // ContentController about the unlockableType and elementType pair.
        unlocked = LoadUnlocked();
    }
    
    bool Unlockable.Unlocked()
    {
        return unlocked;
    }
    
    void Unlockable.Unlock()
    {
        // Records the unlock with ContentController first, then sets the local flag so that
        // Unlocked() agrees without another lookup.
        ContentController.Unlock(unlockableType, elementType);
        unlocked = true;
    }

    void Unlockable.Unlock(bool u)
    {
        // Passing false locks the pair in ContentController and clears the flag, so this single
        // call can both grant and revoke.
        if (u)
            ContentController.Unlock(unlockableType, elementType);
        else
            ContentController.Lock(unlockableType, elementType);
        unlocked = u;
    }

    MonoBehaviour Unlockable.GetObject()
    {
        return this;
    }
    
    UnlockableType Unlockable.GetUnlockableType()
    {
        return unlockableType;
    }
    
    ElementType Unlockable.GetElementType()
    {
        return elementType;
    }
    
    string Unlockable.GetName()
    {
        // Returns the Unity object name, not itemName or GetItemName, so it does not change when a
        // prefix or suffix is rolled.
        return name;
    }
    
    string Unlockable.GetUnlockableName()
    {
        return GetUnlockableName();
    }

    string Unlockable.GetUnlockableDescription()
    {
        // Goes through the lazily cached lookup in GetUnlockableDestription, so the text is
        // fetched once per item.
        return GetUnlockableDestription();
    }
    
    int Unlockable.GetMinLevel()
    {
        return minLevel;
    }

    int Unlockable.GetMaxLevel()
    {
        return maxLevel;
    }
    
    int Unlockable.GetRequiredAdventure()
    {
        return requiredAdventure;
    }
    
    int Unlockable.GetUnlockableID()
    {
        return unlockableID;
    }
    
    void Unlockable.SetUnlockableID(int id)
    {
        unlockableID = id;
    }
    
    Texture Unlockable.GetTexture()
    {
        return itemIcon;
    }
    
    bool Unlockable.AlreadyUsed()
    {
        return alreadyUsed;
    }
    
    void Unlockable.SetUsedAlready(bool used)
    {
        alreadyUsed = used;
    }

    bool Unlockable.UseOnlyOnce()
    {
        return useOnlyOnce;
        
    }

    int Unlockable.GetUnlockCost()
    {
        return unlockCost;
    }
    
    int Unlockable.GetUnlockTypeIndex()
    {
        // The interface's type index is the naming variation, which drives the prefix word picked
        // in SetPrefix.
        return randomVariation;
    }
    
    void Unlockable.SetUnlockTypeIndex(int id)
    {
        randomVariation = id;
    }
    
    int Unlockable.GetLevel()
    {
        // The interface's level is randomLevel, the factor used by every Add*Value helper.
        return randomLevel;
    }
    
    void Unlockable.SetLevel(int level)
    {
        randomLevel = level;
    }
    
    void Unlockable.SetupItem(int variationId, int level)
    {
        randomVariation = variationId;
        randomLevel = level;
        // Calls SetupValues directly instead of SetupValuesAtLevel, so no variation draw, prefix,
        // quality scaling, suffix, mastery or cost pass runs here. With this class's SetupValues,
        // the stats are only reset.
        SetupValues();
    }
    
    void Unlockable.SetupItemAtCost(int cost)
    {
        // Starts the cost search from the current randomLevel. An item still at level 0 keeps that
        // level, because the level-changing steps of SetupValuesAtCost need randomLevel above 2 or
        // above 1; only the quality and variation steps can act on it.
        SetupValuesAtCost(cost, this.randomLevel);
        
    }
    
    void Unlockable.SetupItemAtLevel(int level)
    {
        randomLevel = level;
        SetupValuesAtLevel(level);
        
    }
    
    bool Unlockable.IsInUse()
    {
        return inUse;
    }
    
    void Unlockable.SetInUse(bool isInUse)
    {
        inUse = isInUse;
    }
    
    Unlockable Unlockable.GetUpgrade()
    {
        // This class gives items no upgrade and no skin: the upgrade and skin members return null,
        // an empty string or SkinType.None.
        return null;
    }
    
    Texture Unlockable.GetSkinTexture()
    {
        return null;
    }
    
    string Unlockable.GetSkinName()
    {
        return string.Empty;
    }
    
    SkinType Unlockable.GetSkinType()
    {
        return SkinType.None;
    }
    
    /// <summary>
    /// Marks the variation as unassigned so that SetupValuesAtLevel draws one. This overwrites any
    /// value set in the inspector before Awake runs.
    /// </summary>
    void Awake()
    {
        randomVariation = -1;
    }
    
    /// <summary>
    /// Joins only the non-empty parts with single spaces: prefix FINE, name SWORD and suffix OF
    /// MIGHT give FINE SWORD OF MIGHT, and an empty prefix gives SWORD OF MIGHT. Both prefix and
    /// suffix must be non-null, since their Length is read.
    /// </summary>
    public string GetItemName()
    {
        if (itemSuffix.Length > 0)
        {
            if (itemPrefix.Length > 0)
                return itemPrefix + " " + itemName + " " + itemSuffix;
            else
                return itemName + " " + itemSuffix;
        }
        else
        {
            if (itemPrefix.Length > 0)
                return itemPrefix + " " + itemName;
            else
                return itemName;
        }
    }


    public int GetItemCost()
    {
        return cost;
    }

	public Mesh GetMesh()
	{
        return mesh;
	}
	
	public Material GetMaterial()
	{
        return material;
	}
    
    /// <summary>
    /// Starts the text with a header line of prefix, name and suffix. Unlike GetItemName, it keeps
    /// the separating spaces when a part is empty, so an empty prefix yields a leading space.
    /// </summary>
    private void ResetDescription()
    {
        descriptionProperties = 0;
        description = string.Empty + itemPrefix + " " + itemName + " " + itemSuffix + "\n";
    }
    
    /// <summary>
    /// Lays out entries two to a line for the first line and then all on a second line: the first
    /// entry has no separator, the second gets two spaces, the third a newline and every later one
    /// two spaces again. Entries A, B, C, D therefore render as "A  B" then "C  D".
    /// </summary>
    private void AddToDescription(string str)
    {
        if (descriptionProperties == 0)
            description += str;
        else if (descriptionProperties < 2)
            description += "  " + str;
        else if (descriptionProperties == 2)
            description += "\n" + str;
        else
            description += "  " + str;
        descriptionProperties++;
    }
    
    /// <summary>
    /// Appends raw text without a separator and without counting it, so the cost line does not
    /// shift the layout of the stat entries that follow.
    /// </summary>
    private void AddToDescriptionEndline(string str)
    {
        description += str;
    }
    
    /// <summary>
    /// Forces the next Description read to rebuild. The setup methods in this class do not clear
    /// the cache, so call this after re-rolling stats to get matching text.
    /// </summary>
    public void NewDescription()
    {
        descriptionWritten = false;
        ResetDescription();
    }
    
    /// <summary>
    /// Switching to shop pricing clears the cache, because the price shown in the text depends on
    /// isShopItem.
    /// </summary>
    public void SetToShopItem()
    {
        isShopItem = true;
        descriptionWritten = false;
    }
    
    public void SetToInventoryItem()
    {
    }

    /// <summary>
    /// Builds the text on first read and then returns the cached copy. Entries appear in a fixed
    /// order and, for most stats, only when the value differs from its neutral value. Each entry is
    /// wrapped in a style tag such as &lt;fire&gt; closed by &lt;&gt;, and its label is fetched
    /// through Language.Get with an upper-case key.
    /// </summary>
    public virtual string Description
    {
        get
        {
            if (descriptionWritten == true)
                return description;

            
            descriptionWritten = true;
            ResetDescription();
            if (cost > 0)
            {
                // Shop items show the full cost as the price; other items show cost / 4 in integer
                // division, so a cost of 150 shows a price of 37.
                if (isShopItem == true)
                    AddToDescriptionEndline(Language.Get("WORTH") + " " + cost + " <gold>" + Language.Get("PRICE") + " " + cost + "<>\n");
                else
                    AddToDescriptionEndline(Language.Get("WORTH") + " " + cost + " <gold>" + Language.Get("PRICE") + " " + (cost / 4) + "<>\n");
            }
            if (damage > 0)
            {
                AddToDescription("<physical>" + Language.Get("PHYSICAL") + " " + (damage) + "<>");
                // The socketed item's multiplier becomes its own entry right after physical
                // damage. It is printed without Mathf.Round, unlike the item's own damage
                // multiplier below.
                if (socketedItem != null && socketedItem.damageMultiplier != 1f)
                {
                    if (socketedItem.damageMultiplier > 1f)
                        AddToDescription("+" + ((socketedItem.damageMultiplier * 100f) - 100f) + "%");
                    if (socketedItem.damageMultiplier < 1f)
                        AddToDescription("" + ((socketedItem.damageMultiplier * 100f) - 100f) + "%");
                }
            }
            if (damageFire > 0)
                AddToDescription("<fire>" + Language.Get("FIRE") + " " + damageFire + "<>");
            if (damageIce > 0)
                AddToDescription("<ice>" + Language.Get("ICE") + " " + damageIce + "<>");
            if (damageEthereal > 0)
                AddToDescription("<ethereal>" + Language.Get("ETHEREAL") + " " + damageEthereal + "<>");
            if (poisonDOT > 0)
                AddToDescription("<poison>" + Language.Get("POISON") + " " + poisonDOT + "<>");
            if (plague == true)
                AddToDescription("<poison>" + Language.Get("PLAGUES ENEMIES") + "<>");            
            if (fireDOT > 0)
                AddToDescription("<fire>" + Language.Get("BURNING") + " " + fireDOT + "<>");
            // Multipliers are shown as the rounded percent change from 1: 1.15 prints +15%, and
            // 0.9 prints -10%, with the minus sign coming from the number itself.
            if (damageMultiplier > 1f)
                AddToDescription("<physical>" + Language.Get("DAMAGE") + " +" + (Mathf.Round(damageMultiplier * 100f) - 100f) + "%<>");
            if (damageMultiplier < 1f)
                AddToDescription("<physical>" + Language.Get("DAMAGE") + " " + (Mathf.Round(damageMultiplier * 100f) - 100f) + "%<>");
            // A value above 1 prints 100 - 100×value, so 1.25 shows -25%. A value between 0 and 1
            // prints 100 / value - 100, so 0.8 shows +25%. Zero or negative values print nothing.
            if (attackSpeedMultiplier > 1f)
                AddToDescription("" + Language.Get("ATTACK SPEED") + " " + Mathf.Round((100 - (attackSpeedMultiplier * 100f))) + "%");
            else if (attackSpeedMultiplier < 1f && attackSpeedMultiplier > 0f)
                AddToDescription("" + Language.Get("ATTACK SPEED") + " +" + Mathf.Round((100 / (attackSpeedMultiplier)) - 100) + "%");
            // The chance is shown as a rounded percent: 0.15 prints 15%, and a negative chance
            // carries its own minus sign.
            if (criticalChance != 0f)
            {
                if (criticalChance > 0f)
                    AddToDescription("<critical>" + Language.Get("CRITICALS") + " " + (Mathf.Round(criticalChance * 100f)) + "%<>");
                else
                    AddToDescription("<critical>" + Language.Get("CRITICALS") + " " + (Mathf.Round(criticalChance * 100f)) + "%<>");
            }
            if (criticalsMultiplier > 1f)
                AddToDescription("" + Language.Get("DEADLIER CRITICALS") + " +" + (Mathf.Round(criticalsMultiplier * 100f) - 100f) + "%");
            else if (criticalsMultiplier < 1f)
                AddToDescription("" + Language.Get("DEADLIER CRITICALS") + " " + (Mathf.Round(criticalsMultiplier * 100f) - 100f) + "%");
            // With ice damage the entry is labelled FREEZE and rounded; otherwise it is labelled
            // SLOW and printed unrounded. In both cases 0.7 shows +30% and 1.2 shows -20%.
            if (damageIce > 0)
            {
                if (slowDownM > 1f)
                    AddToDescription("<ice>" + Language.Get("FREEZE") + " " + (Mathf.Round(-slowDownM * 100f) + 100f) + "%<>");
                else if (slowDownM < 1f)
                    AddToDescription("<ice>" + Language.Get("FREEZE") + " +" + (Mathf.Round(-slowDownM * 100f) + 100f) + "%<>");
            }
            else if (slowDownM > 1f)
                AddToDescription("" + Language.Get("SLOW") + " " + (-slowDownM * 100f + 100f) + "%");
            else if (slowDownM < 1f)
                AddToDescription("" + Language.Get("SLOW") + " +" + (-slowDownM * 100f + 100f) + "%");
            if (stun > 0f)
                AddToDescription("" + Language.Get("STUN") + " +" + (Mathf.Round(stun * 100f)) + "%");
            if (knockBack > 0f)
                AddToDescription("" + Language.Get("KNOCKBACK") + " +" + (Mathf.Round(knockBack * 100f)) + "%");
            // The resource label depends on the hero, checking the item's heroType or Map.heroType
            // in the order BattleMage, BladeMaster, DarkRanger. A BladeMaster item read while
            // Map.heroType is BattleMage is therefore labelled ENERGY. Cached text does not follow
            // later changes of Map.heroType.
            if (comboGainMultiplier != 1f)
            {
                if (heroType == HeroType.BattleMage || Map.heroType == HeroType.BattleMage)
                    AddToDescription("<mana>" + Language.Get("ENERGY") + " +" + (Mathf.Round(comboGainMultiplier * 100f) - 100f) + "%<>");
                else if (heroType == HeroType.BladeMaster || Map.heroType == HeroType.BladeMaster)
                    AddToDescription("<mana>" + Language.Get("RAGE") + " +" + (Mathf.Round(comboGainMultiplier * 100f) - 100f) + "%<>");
                else if (heroType == HeroType.DarkRanger || Map.heroType == HeroType.DarkRanger)
                    AddToDescription("<mana>" + Language.Get("FOCUS") + " +" + (Mathf.Round(comboGainMultiplier * 100f) - 100f) + "%<>");
                else
                    AddToDescription("<mana>" + Language.Get("COMBO") + " +" + (Mathf.Round(comboGainMultiplier * 100f) - 100f) + "%<>");
            }
            if (seeking == true)
                AddToDescription("" + Language.Get("SEEKING") + "" +"");
            if (panicChance > 0)
                AddToDescription("<psychic>" + Language.Get("PANIC CHANCE") + " +" + Mathf.Round(panicChance * 100f) + "%<>");
            if (tastyPoisonChance > 0)
                AddToDescription("<psychic>" + Language.Get("TASTY POISON") + " +" + Mathf.Round(tastyPoisonChance * 100f) + "%<>");
            if (weakenChance > 0)
                AddToDescription("<ethereal>" + Language.Get("WEAKEN CHANCE") + " +" + Mathf.Round(weakenChance * 100f) + "%<>");
            
            if (fireyExplodingCorpses == true)
                AddToDescription("<fire>" + Language.Get("EXPLODING CORPSES") + "<>");
            
            // Flat bonuses of exactly 1, 0 or -1 are not listed. AddHPBonusValue yields 1 when the
            // rounded level term is 0, so such an item shows no health entry.
            if (HPBonus > 1)
                AddToDescription("<health>" + Language.Get("HEALTH") + " +" + HPBonus + "<>");
            else if (HPBonus < -1)
                AddToDescription("<health>" + Language.Get("HEALTH") + " " + HPBonus + "<>");
            if (HPMultiplier > 1f)
                AddToDescription("<health>" + Language.Get("HEALTH") + " +" + (Mathf.Round(HPMultiplier * 100f) - 100f) + "%<>");
            else if (HPMultiplier < 1f)
                AddToDescription("<health>" + Language.Get("HEALTH") + " " + (Mathf.Round(HPMultiplier * 100f) - 100f) + "%<>");
            if (HPRegen > 0)
                AddToDescription("<health>" + Language.Get("HEALTH REGEN") + " +" + HPRegen + "<>");
            if (manaBonus > 1)
                AddToDescription("<mana>" + Language.Get("MANA BONUS") + " +" + manaBonus + "<>");
            else if (manaBonus < -1)
                AddToDescription("<mana>" + Language.Get("MANA BONUS") + " " + manaBonus + "<>");
            if (manaMultiplier > 1f)
                AddToDescription("<mana>" + Language.Get("MANA BONUS") + " +" + (Mathf.Round(manaMultiplier * 100f) - 100f) + "%<>");
            else if (manaMultiplier < 1f)
                AddToDescription("<mana>" + Language.Get("MANA BONUS") + " " + (Mathf.Round(manaMultiplier * 100f) - 100f) + "%<>");
            if (manaRegen > 0)
                AddToDescription("<mana>" + Language.Get("MANA REGEN") + " +" + manaRegen + "<>");

            if (elementMultiplier > 1f)
                AddToDescription("<mana>" + Language.Get("ELEMENTAL DAMAGE") + " +" + (Mathf.Round(elementMultiplier * 100f) - 100f) + "%<>");
            else if (elementMultiplier < 1f)
                AddToDescription("<mana>" + Language.Get("ELEMENTAL DAMAGE") + " " + (Mathf.Round(elementMultiplier * 100f) - 100f) + "%<>");
            
            if (auraHPShield > 0f)
                AddToDescription("<gold>" + Language.Get("SHIELD AURA") + " " + (Mathf.Round(auraHPShield * 100f)) + "%<>");
            
            // Damage-over-time auras are shown as rounded DPS numbers, while the shield and slow
            // auras are fractions shown as percentages.
            if (auraFireDOT > 0f)
                AddToDescription("<fire>" + Language.Get("IMMOLATION") + " " + (Mathf.Round(auraFireDOT)) + " DPS<>");
            
            if (auraIceSlow > 0f)
                AddToDescription("<ice>" + Language.Get("FROZEN AURA") + " " + (Mathf.Round(auraIceSlow * 100f)) + "%<>");
            
            if (auraEtherealDOT > 0f)
                AddToDescription("<ethereal>" + Language.Get("EMANATING MAGIC") + " " + (Mathf.Round(auraEtherealDOT)) + " DPS<>");
            
            // The int cast truncates instead of rounding, so 0.257 prints 25%.
            if (auraReflectDamage > 0f)
                AddToDescription("<hot>" + Language.Get("THORNS AURA") + " " + (int)(auraReflectDamage * 100f) + "%<>");
            
            // Keeps one decimal: 0.0123 becomes round(12.3) = 12, times 0.1, which prints 1.2%.
            if (auraVampirism > 0f)
                AddToDescription("<vampiric>" + Language.Get("VAMPIRIC AURA") + " " + (Mathf.Round(auraVampirism * 1000f) * 0.1f) + "%<>");
            
            if (auraPoison > 0f)
                AddToDescription("<poison>" + Language.Get("POISON AURA") + " " + (Mathf.Round(auraPoison)) + " DPS<>");
            
            // The drain label and colour follow the same hero checks as the combo entry above;
            // heroes outside those three get the plain label without a number.
            if (auraEnergySuck > 0f)
            {
                if (heroType == HeroType.BattleMage || Map.heroType == HeroType.BattleMage)
                    AddToDescription("<mana>" + Language.Get("MANA DRAIN AURA") + " " + (Mathf.Round(auraEnergySuck * 100f)) + "%<>");
                else if (heroType == HeroType.DarkRanger || Map.heroType == HeroType.DarkRanger)
                    AddToDescription("<psychic>" + Language.Get("FOCUS DRAIN AURA") + " " + (Mathf.Round(auraEnergySuck * 100f)) + "%<>");
                else if (heroType == HeroType.BladeMaster || Map.heroType == HeroType.BladeMaster)
                    AddToDescription("<hot>" + Language.Get("RAGE DRAIN AURA") + " " + (Mathf.Round(auraEnergySuck * 100f)) + "%<>");
                else
                    AddToDescription("" + Language.Get("ENERGY DRAIN AURA") + "" + "");
            }
            if (auraGold == true)
                AddToDescription("" + Language.Get("TREASURE AURA") + "" + "");
            if (auraExperience == true)
                AddToDescription("" + Language.Get("EXPERIENCE AURA") + "" + "");
            // The three named hero types get their own label and a percent; for any other hero the
            // raw value is printed, so 2 shows as +2.
            if (chain > 0f)
            {
                if (heroType == HeroType.BattleMage || Map.heroType == HeroType.BattleMage)
                    AddToDescription("" + Language.Get("CHAIN SHOT") + " " + (Mathf.Round(chain * 100f)) + "%");
                else if (heroType == HeroType.BladeMaster || Map.heroType == HeroType.BladeMaster)
                    AddToDescription("" + Language.Get("CLEAVING SHOT") + " " + (Mathf.Round(chain * 100f)) + "%");
                else if (heroType == HeroType.DarkRanger || Map.heroType == HeroType.DarkRanger)
                    AddToDescription("" + Language.Get("PENETRATION") + " " + (Mathf.Round(chain * 100f)) + "%");
                else
                    AddToDescription("" + Language.Get("CHAINING") + " +" + (chain));
            }
            if (splitShot > 0f)
            {
                if (heroType == HeroType.Ranged || heroType == HeroType.DarkRanger || heroType == HeroType.BattleMage)
                    AddToDescription("" + Language.Get("SPLIT SHOT") + " " + (Mathf.Round(splitShot * 100f)) + "%");
                else
                    AddToDescription("HUH SPLIT SHOT");
            }
            // Bouncing-arrow items get a BOUNCING entry unless their itemName is exactly BOUNCERS.
            if (unlockableType == UnlockableType.ArrowsBouncing && itemName != "BOUNCERS")
            {
                AddToDescription("<physical>" + Language.Get("BOUNCING") + "<>");
            }
            if (aOEMultiplier > 1f)
            {
                AddToDescription(""+Language.Get("AREA OF EFFECT")+" +" + (Mathf.Round(aOEMultiplier * 100f) - 100f) + "%");
            }
            else if (aOEMultiplier < 1f)
            {
                AddToDescription(""+Language.Get("AREA OF EFFECT")+" " + (Mathf.Round(aOEMultiplier * 100f) - 100f) + "%");
            }
            
            // The ghost-arrow percent is listed only when the item itself is a DarkRanger item.
            if (heroType == HeroType.DarkRanger)
            {
                if (ghostArrowsM > 1f)
                    AddToDescription(""+Language.Get("GHOST ARROWS")+" +" + (Mathf.Round(ghostArrowsM * 100f) - 100f) + "%");
                else if (ghostArrowsM < 1f)
                    AddToDescription(""+Language.Get("GHOST ARROWS")+" " + (Mathf.Round(ghostArrowsM * 100f) - 100f) + "%");
            }
            else if(ghostArrowsM > 1f)
                AddToDescription("HUH GHOST ARROWS");

            return description;
        }
        set
        {
        }
    }
    
    /// <summary>
    /// Slots 12 to 15 take only certain item types, any slot id below 12 (negative ids included)
    /// takes everything, and ids above 15 take nothing. A Trinket fits 14 or 15, a Ring only 15 and
    /// an Amulet only 14. BladeMaster items may put either weapon type into 12 or 13; other heroes
    /// need primary in 12 and secondary in 13.
    /// </summary>
    public bool CanMoveTo(int slotID)
    {
        if (heroType == HeroType.BladeMaster)
        {
            if ((slotID == 12 || slotID == 13) && (itemType == ItemType.SecondaryWeapon || itemType == ItemType.PrimaryWeapon))
            {
                return true;
            }
        }
        if (slotID == 12 && itemType == ItemType.PrimaryWeapon)
        {
            return true;
        }
        else if (slotID == 13 && itemType == ItemType.SecondaryWeapon)
        {
            return true;
        }
        else if (slotID == 14 && (itemType == ItemType.Amulet || itemType == ItemType.Trinket))
        {
            return true;
        }
        else if (slotID == 15 && (itemType == ItemType.Ring || itemType == ItemType.Trinket))
        {
            return true;
        }
        else if (slotID < 12)
        {
            return true;
        }
        return false;
    }
    
    public int GetMinLevel()
    {
        return minLevel;
    }

    public int GetMaxLevel()
    {
        return maxLevel;
    }
    
    /// <summary>
    /// Returns every stat to its neutral value: 0 for flat amounts and chances, 1 for multipliers,
    /// false for flags. Cost, name parts, quality, rarity and element stay untouched, so each
    /// re-roll rebuilds the stats from scratch without changing the item's identity.
    /// </summary>
    protected virtual void ClearValues()
    {
        damage = 0;
        damageFire = 0;
        damageIce = 0;
        damageEthereal = 0;
        damageMultiplier = 1f;
        attackSpeedMultiplier = 1f;
        criticalChance = 0f;
        criticalsMultiplier = 1f;
        slowDownM = 1f;
        stun = 0f;
        knockBack = 0f;
        comboGainMultiplier = 1f;
        poisonDOT = 0;
        plague = false;
        seeking = false;
        panicChance = 0f;
        tastyPoisonChance = 0f;
        fireDOT = 0;
        fireyExplodingCorpses = false;
        HPBonus = 0;
        HPMultiplier = 1f;
        HPRegen = 0;
        manaBonus = 0;
        manaMultiplier = 1f;
        manaRegen = 0;
        auraHPShield = 0f;
        auraFireDOT = 0f;
        auraIceSlow = 0f;
        auraEtherealDOT = 0f;
        auraReflectDamage = 0f;
        auraEnergySuck = 0f;
        auraPoison = 0f;
        auraVampirism = 0f;
        auraGold = false;
        auraExperience = false;
        chain = 0;
        splitShot = 0;
        
        elementMultiplier = 1f;
        aOEMultiplier = 1f;
        weakenChance = 0f;
        ghostArrowsM = 1f;
    }
    
    /// <summary>
    /// The base version only clears stats. SetupValuesAtLevel calls it after the quality prefix is
    /// written and before quality scaling, so anything an override adds here is then scaled by
    /// ModifyValuesByQuality.
    /// </summary>
    protected virtual void SetupValues()
    {
        ClearValues();
    }
    
    /// <summary>
    /// Estimates the item's damage output as one number for pricing: flat and weighted elemental
    /// damage, then factors for effects, shot count, speed and hero. For example, damage 10 and
    /// fire 5 with elementMultiplier 1.2 sum to 16; a criticalChance of 0.25 makes that 20, and
    /// with every other stat neutral and no special hero the result stays 20.
    /// </summary>
    protected virtual float GetDamageAmount()
    {
        float againstFor = 0;
        
        againstFor += damage;
        againstFor += damageEthereal * elementMultiplier;
        againstFor += damageFire * elementMultiplier;
        againstFor += damageIce * elementMultiplier;
        
        // Damage-over-time counts at reduced weight: each point of burning is worth 0.8 and each
        // point of poison 0.74 of a direct point, before the element factor.
        againstFor += fireDOT * 0.8f * elementMultiplier;
        againstFor += poisonDOT * 0.74f * elementMultiplier;
        
        if (fireyExplodingCorpses == true)
            againstFor += fireDOT * 0.33f;
        // Plague adds a third of the running total, including the damage-over-time and
        // exploding-corpse terms already summed, so it must come after them.
        if (plague == true)
            againstFor += againstFor * 0.33f;
        
        // Critical and weaken chances act as linear bonuses: a 0.2 critical chance multiplies by
        // 1.2, and a 0.2 weaken chance by 1.1.
        againstFor *= (1f + criticalChance);
        
        againstFor *= (1f + weakenChance * 0.5f);
        
        // Split shot below 1 multiplies by 1 + 0.45s, and from 1 upward by 1.2 + 0.25s; both give
        // 1.45 at s = 1, so the curve has no jump. A BattleMage's ethereal item uses 1 + 0.6s
        // instead, so 0.5 gives 1.3.
        if (Map.heroType != HeroType.BattleMage || elementType != ElementType.Ethereal)
        {
            if (splitShot < 1f)
                againstFor *= (1f + splitShot * 0.45f);
            else
                againstFor *= (1.2f + splitShot * (0.25f));
        }
        else
            againstFor *= (1f + splitShot * 0.6f);
        
        againstFor *= (1f + chain * 0.4f);
        
        if (seeking == true)
            againstFor *= 1.1f;
        
        // Speed factor from the inverse rate: 0.8 gives 1.25. DarkRanger items use (2a + a²) ×
        // 0.334, so 1.25 gives about 1.357. BladeMaster items use (0.5 + a) / 1.5, so 1.25 gives
        // about 1.167. At a = 1 both factors are close to 1, and other heroes skip the speed
        // factor.
        float attackSpeedM = 1f / attackSpeedMultiplier;
        
        if (heroType == HeroType.DarkRanger)
        {
            againstFor *= ((attackSpeedM * 2f + attackSpeedM * attackSpeedM) * 0.334f);   
        }
        else if (heroType == HeroType.BladeMaster)
        {
           againstFor *= (0.5f + attackSpeedM) / 1.5f; 
        }
        
        // While a BattleMage is active, items with more than 1 ethereal damage are scaled by 0.53,
        // or by 0.742 if their area multiplier is above 1; every other item is scaled by 0.75.
        if (Map.heroType == HeroType.BattleMage && damageEthereal > 1)
        {
            againstFor *= 0.53f;
            if (aOEMultiplier > 1f)
                againstFor *= 1.4f;
        }
        else if (Map.heroType == HeroType.BattleMage)
        {
            againstFor *= 0.75f;
        }
        
        againstFor *= damageMultiplier;
        return againstFor;
    }

    /// <summary>
    /// Worth grows with the square of the damage estimate: an estimate of 20 is worth 1680 by
    /// default, 1120 while a BattleMage is active and 4000 while a DarkRanger is active.
    /// </summary>
    protected virtual float GetDamageWorth()
    {
        float digit = GetDamageAmount();
        if (Map.heroType == HeroType.BattleMage)
            return (digit * digit * 2.8f);
        else if (Map.heroType == HeroType.DarkRanger)
            return (digit * digit * (10f));
        return (digit * digit * 4.2f);
    }
    
    /// <summary>
    /// Scales the small disabling sum onto the same range as the other worth parts; a value of 0.14
    /// becomes 1400.
    /// </summary>
    protected virtual float GetDisablingWorth()
    {
        return (GetDisablingValue() * 10000);
    }
    
    /// <summary>
    /// Each control effect adds a term that grows faster than linearly, of the form c × (0.5 + c)
    /// with its own weights. A stun of 0.2 adds 0.2 × 0.7 = 0.14, and a weaken chance of 0.2 adds
    /// 0.2 × 0.7 × 0.33 ≈ 0.046.
    /// </summary>
    protected virtual float GetDisablingValue()
    {
        float disabling = 0f;
        
        disabling += weakenChance * (0.5f + weakenChance) * 0.33f;
        disabling += stun * (0.5f + stun);
        disabling += knockBack * (0.5f + knockBack) * 0.40f + knockBack * 0.30f;
        disabling += panicChance * (0.5f + panicChance) * 0.9f;
        disabling += tastyPoisonChance * (0.5f + tastyPoisonChance * 1.3f);
        // Slow worth is (1 - s) × (1.5 - s) with weight 0.3, or 0.1 for scrolls and books. A
        // slowDownM of 0.7 on other items adds 0.3 × 0.8 × 0.3 = 0.072; a value of exactly 1 adds
        // nothing, and values just above 1 subtract.
        if (unlockableType != UnlockableType.Scroll && unlockableType != UnlockableType.Book)
            disabling += ((1f - slowDownM) * (1.5f - slowDownM) * 0.3f);
        else
            disabling += ((1f - slowDownM) * (1.5f - slowDownM) * 0.10f);
        
        return disabling;
    }

    /// <summary>
    /// Prices secondary stats, mostly with linear-plus-square terms. The offensive multipliers
    /// inside the first block count only for rings, amulets, trinkets, crystals and bows; energy
    /// drain, ghost arrows, area, mana, combo gain and vampirism count for every item.
    /// </summary>
    protected virtual float GetExtraWorth()
    {
        float worth = 0f;

        // An energy drain of 0.1 adds 30 + 6 = 36.
        worth += auraEnergySuck * 300f + auraEnergySuck * auraEnergySuck * 600f;

        if (itemType == ItemType.Ring || itemType == ItemType.Amulet || itemType == ItemType.Trinket || unlockableType == UnlockableType.Crystal || unlockableType == UnlockableType.Bow)
        {
            // Split shot 0.5 adds 0.25 × 2050 = 512.5, and chain 0.5 adds 225.
            worth += (splitShot) * splitShot * 2050f;
            worth += (chain) * chain * 900f;
            if (plague == true)
                worth += 500f;
            if (fireyExplodingCorpses == true)
                worth += 250f;
            // A critical chance of 0.1 adds 120 + 120 = 240.
            worth += criticalChance * 1200f + criticalChance * criticalChance * 12000f;
            if (criticalsMultiplier > 1f)
                worth += (criticalsMultiplier - 1f) * 800f + (criticalsMultiplier - 1f) * (criticalsMultiplier - 1f) * 2000f;
            // Bows price the damage multiplier lower: 1.1 adds 70 + 80 = 150 on a bow and 200 +
            // 230 = 430 on the other listed types.
            if (unlockableType == UnlockableType.Bow)
                worth += (damageMultiplier - 1f) * 700f + (damageMultiplier - 1f) * (damageMultiplier - 1f) * 8000f;
            else
                worth += (damageMultiplier - 1f) * 2000f + (damageMultiplier - 1f) * (damageMultiplier - 1f) * 23000f;
            // Faster speed (below 1) adds worth and slower speed subtracts it, with a square term
            // only for DarkRanger and BladeMaster. For a DarkRanger, 0.9 adds 300 + 400 = 700 and
            // 1.1 subtracts the same 700. Heroes outside the three get nothing for speed.
            if (attackSpeedMultiplier < 1f)
            {
                if (Map.heroType == HeroType.DarkRanger)
                    worth += (1f - attackSpeedMultiplier) * 3000f + (1f - attackSpeedMultiplier) * (1f - attackSpeedMultiplier) * 40000f;
                else if(Map.heroType == HeroType.BattleMage)
                        worth += (1f - attackSpeedMultiplier) * 2000f;
                else if(Map.heroType == HeroType.BladeMaster)
                        worth += (1f - attackSpeedMultiplier) * 2000f + (1f - attackSpeedMultiplier) * (1f - attackSpeedMultiplier) * 28000f;
            }
            else if (attackSpeedMultiplier > 1f)
            {
                if (Map.heroType == HeroType.DarkRanger)
                    worth += (1f - attackSpeedMultiplier) * 3000f + (1f - attackSpeedMultiplier) * (1f - attackSpeedMultiplier) * -40000f;
                else if(Map.heroType == HeroType.BattleMage)
                        worth += (1f - attackSpeedMultiplier) * 2000f;
                else if(Map.heroType == HeroType.BladeMaster)
                        worth += (1f - attackSpeedMultiplier) * 2000f + (1f - attackSpeedMultiplier) * (1f - attackSpeedMultiplier) * -28000f;
            }
            worth += (elementMultiplier - 1f) * 1300f + (elementMultiplier - 1f) * (elementMultiplier - 1f) * 22000f;
            if (seeking == true)
                worth += 250f;
        }
        if (Map.heroType == HeroType.DarkRanger && ghostArrowsM > 1f)
            worth += (ghostArrowsM - 1f) * 800f + (ghostArrowsM - 1f) * (ghostArrowsM - 1f) * 2000f;
        // Any positive area multiplier adds a flat 300, so an unmodified value of 1 contributes
        // 300, and 1.2 contributes 300 + 180 + 242 = 722.
        if (aOEMultiplier > 0f)
            worth += 300f + (aOEMultiplier - 1f) * 900f + (aOEMultiplier - 1f) * (aOEMultiplier - 1f) * 6050f;

        // Crystals used by a BattleMage value regen nearly linearly: 4 adds 320 + 3 × 2 × 15 =
        // 410, 2 adds 60 + 15 = 75, and even 0 adds 15. Other items use 20r², so 4 adds 320.
        if (Map.heroType == HeroType.BattleMage && unlockableType == UnlockableType.Crystal)
        {
            if (manaRegen > 2)
                worth += manaRegen * 80 + ((manaRegen - 1) * (manaRegen - 2) * 15);
            else
                worth += manaRegen * 30 + ((manaRegen - 1) * (manaRegen - 1) * 15);
        }
        else
            worth += manaRegen * manaRegen * 20;

        if (manaMultiplier > 1f)
            worth += (manaMultiplier - 1f) * 600f + (manaMultiplier - 1f) * (manaMultiplier - 1f) * 2000f;

        // A BattleMage gains no worth from combo gain; for other heroes 1.2 adds 80 + 28 = 108.
        if (Map.heroType != HeroType.BattleMage)
            worth += 400f * (comboGainMultiplier - 1f) + 700f * (comboGainMultiplier - 1f) * (comboGainMultiplier - 1f);

        // Vampirism has very steep weights because its values are tiny fractions: 0.01 adds 130 +
        // 43 = 173.
        worth += auraVampirism * 13000f + auraVampirism * auraVampirism * 430000f;

        return worth;
    }

    /// <summary>
    /// Health stats priced with square terms: 10 bonus health adds 200, a 1.1 health multiplier
    /// adds 110, 5 regen adds 3² × 360 = 3240, and a 0.1 shield aura adds 1000 + 280 = 1280.
    /// </summary>
    protected virtual float GetProtectionWorth()
    {
        float worth = 0;
        worth += (HPBonus * HPBonus * 2);
        worth += (HPMultiplier - 1f) * 1000f + (HPMultiplier - 1f) * (HPMultiplier - 1f) * 1000f;
        worth += (HPRegen * 0.6f) * (HPRegen * 0.6f) * 360f;
        worth += auraHPShield * 10000f + auraHPShield * auraHPShield * 28000f;

        return worth;
    }

    /// <summary>
    /// Sums the auras into one strength figure: damage auras by their DPS with per-type weights,
    /// the slow aura at 100 per whole unit, and reflection as a flat 1 plus 1.8 × its fraction once
    /// it is above 0.
    /// </summary>
    protected virtual float GetAurasAmount()
    {
        float worth = 0;
        worth += (auraPoison);
        worth += (auraFireDOT * 0.6f);
        worth += (auraEtherealDOT * 1.1f);
        worth += auraIceSlow * 100f;
        if(auraReflectDamage > 0f)
            worth += 1f;
        worth += auraReflectDamage * 1.8f;

        return worth;
    }

    /// <summary>
    /// Worth is 6t + 6t², so a strength of 11 (poison 5 plus fire 10 × 0.6) is worth 66 + 726 =
    /// 792.
    /// </summary>
    protected virtual float GetAurasWorth()
    {
        float targets = GetAurasAmount();
        return (targets * 6 + targets * targets * 6);
    }


    /// <summary>
    /// Sums the five worth parts and truncates to int, then cuts rare items to 80%. The level
    /// argument is not read. Cost is assigned here rather than added to, so this must run last in
    /// setup and replaces any cost value set earlier in the same pass.
    /// </summary>
    protected virtual void SetCost(int level)
    {
        float damageWorth = GetDamageWorth();
        float disabling = GetDisablingWorth();
        float protection = GetProtectionWorth();
        float extra = GetExtraWorth();
        float aura = GetAurasWorth();

        cost = (int)(damageWorth + disabling + protection + extra + aura);
        if (rareItem == true)
            cost = (int)(cost * 0.8f);
    }

    /// <summary>
    /// A level curve rounded to the nearest multiple of 5. Level 1 gives 7.385 / 5 ≈ 1.48, rounded
    /// to 1, so a cost of 5; level 10 gives 410 and level 20 gives 3600. The fourth power is formed
    /// in int arithmetic, so only levels up to 215 fit.
    /// </summary>
    protected virtual int GetCostAtLevel(int level)
    {
        return ((int)(Mathf.Round((float)(level * level * level * level * 0.015f + level * level * level * 0.07f + level * level * 1.3f + level * 6) / 5f) * 5f));
    }

    /// <summary>
    /// Walks levels 1 to 30 and stops at the first level whose curve cost is no closer to atCost
    /// than the best so far; because the curve rises, this returns the nearest level. For 400,
    /// level 9 costs 310 and level 10 costs 410, while level 11 at 535 is further away, so the
    /// result is 10. Ties keep the lower level, and any very large target returns 30.
    /// </summary>
    protected virtual int GetLevelAtCost(int atCost)
    {
        int level = 1;
        int diff = 990000;
        for (int l = 1; l <= 30; l++)
        {
            var lc = GetCostAtLevel(l);

            if (Mathf.Abs(lc - atCost) < diff)
            {
                level = l;
                diff = Mathf.Abs(lc - atCost);
            }
            else break;
        }
        return level;
    }

    /// <summary>
    /// Rebuilds the item so that its cost lands near atCost. It first builds at startLevel and
    /// rescales the level in proportion when the cost is outside 60% to 120% of the target. It then
    /// steps the level down while the cost exceeds 125%, and finally tries Iron quality or the next
    /// variation if the cost is still above 133%. Each step is a full SetupValuesAtLevel pass.
    /// </summary>
    public virtual void SetupValuesAtCost(int atCost, int startLevel)
    {
        cost = 10000000;

        SetupValuesAtLevel(startLevel);

        // Proportional jump in both directions: with a target of 1000, a level-20 build costing
        // 4000 moves to level 20 × 0.25 = 5, and a level-10 build costing 400 moves to level 25.
        // Items at level 2 or below skip this, and a result of 1 or less is ignored.
        if (cost > atCost * 1.2f && randomLevel > 2)
        {
            float weaker = (float)atCost / (float)cost;
            int level = (int)(randomLevel * weaker);
            if (level > 1)
                SetupValuesAtLevel(level);
        }
        else if (cost < atCost * 0.6f && randomLevel > 2)
        {
            float weaker = (float)atCost / (float)cost;
            int level = (int)(randomLevel * weaker);
            if (level > 1)
                SetupValuesAtLevel(level);
        }
        
        // Coarse-to-fine stepping: above 8 the level drops by 3, above 4 by 2, otherwise by 1, so
        // from 12 it visits 9, 6, 4, 3, 2, 1. The loop ends because every pass lowers randomLevel
        // and stops at 1.
        while (cost > atCost * 1.25f && randomLevel > 1)
        {
            if (randomLevel > 8)
                randomLevel-=3;
            else if (randomLevel > 4)
                randomLevel-=2;
            else randomLevel--;
            SetupValuesAtLevel(randomLevel);
        }

        // An item that is still too expensive drops to Iron quality, which removes quality
        // scaling. An item already made of Iron instead moves to the next of the five variations.
        if (cost > atCost * 1.33f)
        {
            if (itemQuality != ItemQuality.Iron)
            {
                itemQuality = ItemQuality.Iron;
                SetupValuesAtLevel(randomLevel);
                
            }
            else
            {
                randomVariation = (randomVariation + 1) % 5;
                SetupValuesAtLevel(randomLevel);
            }
        }

        // A last variation step, taken if the item is still above 133% of the target after the
        // previous adjustment.
        if (cost > atCost * 1.33f)
        {
            randomVariation = (randomVariation + 1) % 5;
            SetupValuesAtLevel(randomLevel);
        }
    }

    public virtual void SetupValuesAtLevelAndVariation(int level, int variation)
    {
        // A negative variation is replaced by a fresh draw inside SetupValuesAtLevel.
        randomVariation = variation;
        SetupValuesAtLevel(level);
    }

    /// <summary>
    /// Full generation pass. The order matters: the prefix is written before stats so that element
    /// helpers can append to it, quality scaling follows the stats it scales, the suffix comes
    /// after the rare word, and the cost is computed last from the final stats.
    /// </summary>
    public virtual void SetupValuesAtLevel(int level)
    {
        randomLevel = level;
        if (randomVariation < 0)
        {
            // Draws the next of five variations after the last one saved for this type and
            // element, and saves it, so fresh items rotate their prefix words: a saved 4 gives 0.
            randomVariation = (ContentController.GetLastVariation(unlockableType, elementType) + 1) % 5;
            ContentController.SaveVariation(unlockableType, elementType, randomVariation);
        }

        cost = 100;
        itemPrefix = string.Empty;
        itemSuffix = string.Empty;
        itemSuffixNotSet = true;

        // SetPrefix overwrites itemPrefix with the quality word for this level band, so adjectives
        // that helpers append later build on it.
        SetPrefix(level);
       
        SetupValues();

        // Scales the stats that SetupValues produced; Iron and any other unlisted quality leave
        // them as they are.
        ModifyValuesByQuality();

        if (rareItem == true)
        {
            cost += (int)(cost * 0.20f);
            // The rare word goes in front of the whole prefix, including any element adjectives
            // already appended.
            itemPrefix = Language.Get("RARE") + " " + itemPrefix; 
        }

        // Adds the element suffix only when nothing has named the element yet; any helper that ran
        // during SetupValues has already cleared itemSuffixNotSet.
        if (itemSuffix == string.Empty && itemSuffixNotSet == true)
            SetSuffix(level);

       ApplyAllMasteries();

        SetCost(randomLevel);
    }

    protected virtual void ApplyAllMasteries()
    {
        ApplyMasteries(elementType);
    }
    
    /// <summary>
    /// The base version changes nothing; ApplyAllMasteries reaches it with the item's own element
    /// type.
    /// </summary>
    protected virtual void ApplyMasteries(ElementType eType)
    {
    }

    /// <summary>
    /// Scales stats by a quality factor and keeps two decimals. Flat amounts round up, so damage 10
    /// at 1.15 becomes 12. Multipliers scale only their distance from 1, so damageMultiplier 1.1
    /// becomes 1.12. Attack speed below 1 moves further down (0.9 becomes 0.88) and above 1 moves
    /// toward 1 (1.2 becomes 1.17). A slow of 0.7 becomes floor(0.7 × 0.85 × 100) / 100 = 0.59.
    /// </summary>
    protected virtual void ModifyValuesBy(float multiplier)
    {
        if (slowDownM < 1f)
            slowDownM = Mathf.Floor((slowDownM) * (2 - multiplier) * 100f)*0.01f;

        if (attackSpeedMultiplier < 1f)
            attackSpeedMultiplier = (1+Mathf.Floor((attackSpeedMultiplier-1f) * multiplier * 100f)*0.01f);
        if (attackSpeedMultiplier > 1f)
            attackSpeedMultiplier = (1+Mathf.Floor((attackSpeedMultiplier-1f) / multiplier * 100f)*0.01f);


        if (damage > 0)
            damage = (int)Mathf.Ceil(damage * multiplier);
        if (damageFire > 0)
            damageFire = (int)Mathf.Ceil(damageFire * multiplier);
        if (damageIce > 1)
            damageIce = (int)Mathf.Ceil(damageIce * multiplier);
        if (damageEthereal > 0)
            damageEthereal = (int)Mathf.Ceil((damageEthereal * multiplier));
        if (damageMultiplier >= 1f)
            damageMultiplier = (1+Mathf.Ceil((damageMultiplier-1f) * multiplier * 100f)*0.01f);
        if (damageMultiplier < 1f)
            damageMultiplier = (1+Mathf.Ceil((damageMultiplier-1f) / multiplier * 100f)*0.01f);

        if (criticalChance > 0f)
            criticalChance = Mathf.Ceil(criticalChance * multiplier*100f)*0.01f;
        if (criticalsMultiplier > 1f)
            criticalsMultiplier = (1+Mathf.Ceil((criticalsMultiplier-1f) * multiplier * 100f)*0.01f);

        if (comboGainMultiplier > 1f)
            comboGainMultiplier = (1+Mathf.Ceil((comboGainMultiplier-1f) * multiplier * 100f)*0.01f);

        if (ghostArrowsM > 1f)
            ghostArrowsM = (1+Mathf.Ceil((ghostArrowsM-1f) * multiplier * 100f)*0.01f);

        // Damage-over-time values get an extra 0.05 on the factor, so poison 7 at 1.15 becomes
        // ceil(8.4) = 9.
        if (poisonDOT > 0)
            poisonDOT = (int)Mathf.Ceil(poisonDOT * (multiplier + 0.05f));
        if (fireDOT > 0)
            fireDOT = (int)Mathf.Ceil(fireDOT * (multiplier + 0.05f));
        
        if (panicChance > 0f)
            panicChance = (Mathf.Ceil(panicChance * multiplier*100f)*0.01f);
        if (tastyPoisonChance > 0f)
            tastyPoisonChance = (Mathf.Ceil(tastyPoisonChance * multiplier*100f)*0.01f);
        if (weakenChance > 0f)
            weakenChance = (Mathf.Ceil(weakenChance * multiplier*100f)*0.01f);
        
        
        
        if (stun > 0f)
            stun = (Mathf.Ceil(stun * multiplier*100f)*0.01f);
        if (knockBack > 0f)
            knockBack = (Mathf.Ceil(knockBack * multiplier*100f)*0.01f);

        // Burning on exploding-corpse items is scaled a second time by m × 0.5 + 0.5: burning 7 at
        // 1.15 becomes 9, then ceil(9 × 1.075) = 10.
        if (fireyExplodingCorpses == true && fireDOT > 0)
            fireDOT = (int)Mathf.Ceil(fireDOT * (multiplier * 0.5f + 0.5f));

        if (HPBonus > 0)
            HPBonus = (int)Mathf.Ceil(HPBonus * multiplier);
        if (HPRegen > 0)
            HPRegen = (int)Mathf.Ceil(HPRegen * multiplier);
        if (manaBonus > 0)
            manaBonus = (int)Mathf.Ceil(manaBonus * multiplier);
        if (manaRegen > 0)
            manaRegen = (int)Mathf.Ceil(manaRegen * multiplier);

        if (HPMultiplier > 1f)
            HPMultiplier = (1+Mathf.Ceil((HPMultiplier-1f) * multiplier * 100f)*0.01f);
        if (manaMultiplier > 1f)
            manaMultiplier = (1+Mathf.Ceil((manaMultiplier-1f) * multiplier * 100f)*0.01f);

        if (auraHPShield > 0f)
            auraHPShield = Mathf.Ceil(auraHPShield * multiplier*100f)*0.01f;
        if (auraFireDOT > 0f)
            auraFireDOT = (Mathf.Ceil(auraFireDOT * multiplier*100f)*0.01f);
        if (auraIceSlow > 0f)
            auraIceSlow = Mathf.Ceil(auraIceSlow * multiplier*100f)*0.01f;
        if (auraEtherealDOT > 0f)
            auraEtherealDOT = Mathf.Ceil((auraEtherealDOT * multiplier)*100f)*0.01f;
        if (auraReflectDamage > 0f)
            auraReflectDamage = Mathf.Ceil(auraReflectDamage * multiplier*100f)*0.01f;
        if (auraEnergySuck > 0f)
            auraEnergySuck = Mathf.Ceil(auraEnergySuck * multiplier*100f)*0.01f;
        if (auraPoison > 0f)
            auraPoison = Mathf.Ceil(auraPoison * multiplier*100f)*0.01f;
        if (auraVampirism > 0f)
            auraVampirism = Mathf.Ceil(auraVampirism * multiplier*1000f)*0.001f;
        
        if (chain > 0f)
            chain = Mathf.Ceil(chain * multiplier*100f)*0.01f;
        
        if (splitShot > 0f)
            splitShot = Mathf.Ceil(splitShot * multiplier*100f)*0.01f;
        
        if (elementMultiplier > 1f)
            elementMultiplier = (1+Mathf.Ceil((elementMultiplier-1f) * multiplier * 100f)*0.01f);

        if (aOEMultiplier > 1f)
            aOEMultiplier = (1+Mathf.Ceil((aOEMultiplier-1f) * multiplier * 100f)*0.01f);

        if (cost > 0)
            cost = (int)Mathf.Ceil(cost * multiplier);
    }

    protected virtual void ModifyValuesByQuality()
    {
        // Silver, Gold and Crystal scale stats by 1.05, 1.15 and 1.25; any other quality applies
        // no scaling.
        if (itemQuality == ItemQuality.Silver)
            ModifyValuesBy(1.05f);
        else if (itemQuality == ItemQuality.Gold)
            ModifyValuesBy(1.15f);
        else if (itemQuality == ItemQuality.Crystal)
            ModifyValuesBy(1.25f);
    }
    
    /// <summary>
    /// The integer helpers add round(randomLevel × amount). Mathf.Round sends halves to the even
    /// integer, so level 5 with 0.5 adds 2, and level 7 with 0.5 adds 4.
    /// </summary>
    protected virtual void AddDamageValue(float amount)
    {
        damage += (int)Mathf.Round(randomLevel * amount);
    }
    
    protected virtual void AddFireDamageValue(float amount)
    {
        damageFire += (int)Mathf.Round(randomLevel * amount);
    }
    
    protected virtual void AddIceDamageValue(float amount)
    {
        damageIce += (int)Mathf.Round(randomLevel * amount);
    }

    protected virtual void AddEtherealDamageValue(float amount)
    {
        damageEthereal += (int)Mathf.Round(randomLevel * amount);
    }
    
    protected virtual void AddPoisonDamageValue(float amount)
    {
        poisonDOT += (int)Mathf.Round(randomLevel * amount);
    }
    
    protected virtual void AddFireDOTValue(float amount)
    {
        fireDOT += (int)Mathf.Round(randomLevel * amount);
    }
    
    /// <summary>
    /// The damage-over-time aura helpers round up to whole DPS; poison gets an extra 1.4 and
    /// ethereal 1.3, so 0.5 at level 10 adds 7 to poison and 5 to fire.
    /// </summary>
    protected virtual void AddFireAuraValue(float amount)
    {
        auraFireDOT += (Mathf.Ceil(amount * randomLevel));
    }
    
    protected virtual void AddPoisonAuraValue(float amount)
    {
        auraPoison += (Mathf.Ceil(amount * randomLevel * 1.4f));
    }

    protected virtual void AddIceAuraValue(float amount)
    {
        // Slow and drain auras round up to hundredths rather than to whole numbers, since they are
        // fractions.
        auraIceSlow += (Mathf.Ceil(amount * randomLevel * 100f) / 100f);
    }
    
    protected virtual void AddEtherealAuraValue(float amount)
    {
        auraEtherealDOT += (Mathf.Ceil(amount * randomLevel * 1.3f));
    }
    
    protected virtual void AddEnergySuckAuraValue(float amount)
    {
        auraEnergySuck += (Mathf.Ceil(amount * randomLevel * 100f) / 100f);
    }
    
    /// <summary>
    /// A negative amount reduces the area by 0.01 to 0.4 per call; a positive amount adds at least
    /// 0.01. Level 10 with -0.05 gives -0.4.
    /// </summary>
    protected virtual void AddAOEMultiplierValue(float amount)
    {
        if (amount < 0)
            aOEMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.4f, -0.01f) * 100f) / 100f);
        else 
            aOEMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    /// <summary>
    /// A negative amount lowers the slow multiplier by 0.01 to 0.97 per call, so -0.03 at level 10
    /// turns 1 into 0.7. The result is never left below 0.1.
    /// </summary>
    protected virtual void AddSlowDownMultiplierValue(float amount)
    {
        if (amount < 0)
            slowDownM += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.97f, -0.01f) * 100f) / 100f);
        else 
            slowDownM += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        if (slowDownM < 0.1f)
            slowDownM = 0.1f;
    }

    /// <summary>
    /// The clamp range is positive only, so even a negative amount or level 0 adds 0.01; this
    /// helper can only raise the chance. The same holds for the other chance, multiplier and shot
    /// helpers that clamp between 0.01 and 100.
    /// </summary>
    protected virtual void AddCriticalChanceValue(float amount)
    {
        criticalChance += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }
    
    protected virtual void AddPanicChanceValue(float amount)
    {
        // While a DarkRanger is active and ContentController reports the TimidMinions perk as
        // unlocked, positive panic amounts count 1.5 times.
        if (amount > 0 && Map.heroType == HeroType.DarkRanger && ContentController.IsUnlocked(PerkType.TimidMinions))
            amount *= 1.5f;
        panicChance += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddTastyPoisonChanceValue(float amount)
    {
        // The same 1.5 times boost for tasty poison, tied to the DeliciousEnemies perk and a
        // DarkRanger.
        if (amount > 0 && Map.heroType == HeroType.DarkRanger && ContentController.IsUnlocked(PerkType.DeliciousEnemies))
            amount *= 1.5f;
        tastyPoisonChance += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }
    
    protected virtual void AddWeakenChanceValue(float amount)
    {
        // Weaken chance gets the 1.5 times boost while a BattleMage is active and the
        // EtherealMastery perk is unlocked.
        if (amount > 0 && Map.heroType == HeroType.BattleMage && ContentController.IsUnlocked(PerkType.EtherealMastery))
            amount *= 1.5f;
        weakenChance += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddCriticalsMultiplierValue(float amount)
    {
        criticalsMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddStunValue(float amount)
    {
        // Unlike the other helpers this assigns: the existing stun is included inside the clamp,
        // and the result is rounded to hundredths and never below 0.01.
        stun = (Mathf.Round(Mathf.Clamp(stun + amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddKnockBackValue(float amount)
    {
        knockBack += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddAttackSpeedMultiplierValue(float amount)
    {
        // Positive amounts raise the multiplier (slower, by the inverse-rate reading) by at least
        // 0.01; negative amounts lower it by 0.01 to 0.9 per call, so one call from 1 cannot go
        // below 0.1.
        if (amount > 0)
            attackSpeedMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            attackSpeedMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }

    protected virtual void AddDamageMultiplierValue(float amount)
    {
        if (amount > 0)
            damageMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            damageMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }
    
    protected virtual void AddElementMultiplierValue(float amount)
    {
        if (amount > 0)
            elementMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            elementMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }

    protected virtual void AddVampirismValue(float amount)
    {
        // Keeps four decimals and adds at least 0.0002, matching the tiny fractions the worth and
        // description code expect.
        auraVampirism += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.0002f, 100f) * 10000f) / 10000f);
    }
    
    protected virtual void AddSplitShot(float amount)
    {
        splitShot += (Mathf.Round(Mathf.Clamp(amount*randomLevel, 0.01f, 100f)*100f)/100f);
    }

    protected virtual void AddChainShot(float amount)
    {
        chain += (Mathf.Round(Mathf.Clamp(amount*randomLevel, 0.01f, 100f)*100f)/100f);
    }

    protected virtual void AddComboGainMultiplierValue(float amount)
    {
        if (amount > 0)
            comboGainMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            comboGainMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }
    
    protected virtual void AddHPRegenerationValue(float amount)
    {
        HPRegen += (int)Mathf.Round(randomLevel * amount);
    }
    
    protected virtual void AddHPMultiplierValue(float amount)
    {
        if (amount > 0)
            HPMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            HPMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }

    protected virtual void AddHPShieldValue(float amount)
    {
        auraHPShield += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddReflectDamageValue(float amount)
    {
        // Reflection is added at half the per-level amount: 0.02 at level 10 adds 0.1.
        auraReflectDamage += (Mathf.Round(Mathf.Clamp(amount * randomLevel * 0.5f, 0.01f, 100f) * 100f) / 100f);
    }

    protected virtual void AddHPBonusValue(float amount)
    {
        // Assigns instead of adding and always includes a base of 1, so level 10 with 2 sets
        // HPBonus to 21 whatever it held before.
        HPBonus = 1+(int)Mathf.Round(randomLevel * amount);
    }

    protected virtual void AddEnergyMultiplierValue(float amount)
    {
        if (amount > 0)
            manaMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, 0.01f, 100f) * 100f) / 100f);
        else 
            manaMultiplier += (Mathf.Round(Mathf.Clamp(amount * randomLevel, -0.9f, -0.01f) * 100f) / 100f);
    }

    protected virtual void AddEnergyRegenerationValue(float amount)
    {
        manaRegen += (int)Mathf.Round(randomLevel * amount);
    }
    
    /// <summary>
    /// The base version does nothing.
    /// </summary>
    protected virtual void SetPrefixAndSuffix(ElementType prefixType, ElementType suffixType)
    {
        
    }
    
    /// <summary>
    /// Writes the quality word for the level band, replacing itemPrefix completely; variation
    /// modulo 5 picks one of five words per band. Level 1 or below uses the lowest band, and 24 or
    /// above the highest, so every level gets a word.
    /// </summary>
    protected virtual void SetPrefix(int level)
    {
        if (level <= 1)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "BROKEN";break;
                case 1: itemPrefix = "CHIPPED";break;
                case 2: itemPrefix = "CRACKED";break;
                case 3: itemPrefix = "PUNY";break;
                default: itemPrefix = "WORTHLESS";break;
            }
        else if (level <= 4)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "WEAK";break;
                case 1: itemPrefix = "MEAGER";break;
                case 2: itemPrefix = "FEEBLE";break;
                case 3: itemPrefix = "LAME";break;
                default: itemPrefix = "CHEAP";break;
            }
        else if (level <= 7)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "COMMON";break;
                case 1: itemPrefix = "AVERAGE";break;
                case 2: itemPrefix = "ORDINARY";break;
                case 3: itemPrefix = "STANDARD";break;
                default: itemPrefix = "MEDIOCRE";break;
            }
        else if (level <= 11)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "FINE";break;
                case 1: itemPrefix = "NICE";break;
                case 2: itemPrefix = "SHINY";break;
                case 3: itemPrefix = "RESPECTABLE";break;
                default: itemPrefix = "DECENT";break;
            }
        else if (level <= 15)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "GREAT";break;
                case 1: itemPrefix = "EXCEPTIONAL";break;
                case 2: itemPrefix = "SUPERIOR";break;
                case 3: itemPrefix = "SUPERB";break;
                default: itemPrefix = "BRILLIANT";break;
            }
        else if (level <= 19)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "AWESOME";break;
                case 1: itemPrefix = "EXCELLENT";break;
                case 2: itemPrefix = "AMAZING";break;
                case 3: itemPrefix = "HEROIC";break;
                default: itemPrefix = "POWERFUL";break;
            }
        else if (level <= 23)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "EPIC";break;
                case 1: itemPrefix = "MAJESTIC";break;
                case 2: itemPrefix = "MAGNIFICENT";break;
                case 3: itemPrefix = "LEGENDARY";break;
                default: itemPrefix = "MYTHIC";break;
            }
        else if (level >= 24)
            switch (randomVariation%5)
            {
                case 0: itemPrefix = "ULTIMATE";break;
                case 1: itemPrefix = "UNTHINNKABLE";break;
                case 2: itemPrefix = "INCREDIBLE";break;
                case 3: itemPrefix = "SUPER";break;
                default: itemPrefix = "GODLY";break;
            }
    }

    /// <summary>
    /// Sets a suffix for four level bands: 6 or below, 7 to 11, 12 to 19, then 20 and above.
    /// </summary>
    protected virtual void SetPhysicalSuffix(int level)
    {
        if (level <= 6)
            itemSuffix = "OF STRENGTH";
        else if (level <= 11)
            itemSuffix = "OF MIGHT";
        else if (level <= 19)
            itemSuffix = "OF POWER";
        else
            itemSuffix = "OF AWESOMENESS";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Maps an element to its prefix helper. Types without a case log an error and leave the name
    /// unchanged.
    /// </summary>
    protected virtual void SetPrefix(ElementType eType, int level)
    {
        
        switch (eType)
        {
            case ElementType.AreaOfEffect:
                SetAreaFirePrefix(level);
                break;
            case ElementType.Criticals:
                SetCriticalsSuffix(level);
                break;
            case ElementType.Death:
                SetDeathPrefix(level);
                break;
            case ElementType.Ethereal:
                SetEtherealPrefix(level);
                break;
            case ElementType.Fear:
                SetPsychicPrefix(level);
                break;
            case ElementType.TastyPoison:
                SetTastyPrefix(level);
                break;
            case ElementType.Fire:
                SetFirePrefix(level);
                break;
            case ElementType.Ice:
                SetIcePrefix(level);
                break;
            case ElementType.Life:
                SetLifePrefix(level);
                break;
            case ElementType.Lightning:
                SetForcePrefix(level);
                break;
            case ElementType.Piercing:
                SetPenetratingPrefix(level);
                break;
            case ElementType.Poison:
                SetPoisonPrefix(level);
                break;
            case ElementType.Seeking:
                SetSeekingPrefix(level);
                break;
            case ElementType.Splitting:
                SetSplittingPrefix(level);
                break;
            default:
                Debug.LogError("Cannot prefix item " + eType);
                break;
        }
    }

    /// <summary>
    /// Maps an element to its suffix helper; unlisted types log an error instead.
    /// </summary>
    protected virtual void SetSuffix(ElementType eType, int level)
    {
        switch (eType)
        {
            case ElementType.AreaOfEffect:
                SetAreaFireSuffix(level);
                break;
            case ElementType.Criticals:
                SetCriticalsSuffix(level);
                break;
            case ElementType.Death:
                SetDeathSuffix(level);
                break;
            case ElementType.Ethereal:
                SetEtherealSuffix(level);
                break;
            case ElementType.Fear:
                SetPsychicSuffix(level);
                break;
            case ElementType.TastyPoison:
                SetTastySuffix(level);
                break;
            case ElementType.Fire:
                SetFireSuffix(level);
                break;
            case ElementType.Ice:
                SetIceSuffix( level);
                break;
            case ElementType.Life:
                SetLifeSuffix(level);
                break;
            case ElementType.Lightning:
                SetForceSuffix(level);
                break;
            case ElementType.Piercing:
                SetPenetratingSuffix(level);
                break;
            case ElementType.Poison:
                SetPoisonSuffix(level);
                break;
            case ElementType.Seeking:
                SetSeekingSuffix(level);
                break;
            case ElementType.Splitting:
                SetSplittingSuffix(level);
                break;
            default:
                Debug.LogError("Cannot suffix item " + eType);
                break;
        }
    }
    
    /// <summary>
    /// Appends one adjective to the existing prefix and leaves the suffix flag alone.
    /// </summary>
    protected virtual void SetPhysicalPrefix(int level)
    {
        if (level <= 6)
            itemPrefix = itemPrefix + " STRONG";
        else if (level <= 11)
            itemPrefix = itemPrefix + " MIGHTY";
        else if (level <= 19)
            itemPrefix = itemPrefix + " POWERFUL";
        else
            itemPrefix = itemPrefix + " DEADLY";
    }

    /// <summary>
    /// Up to level 16 this names the element with a prefix adjective; from 17 it writes a true
    /// suffix. Either way the flag is cleared, so SetupValuesAtLevel adds no second element word.
    /// </summary>
    protected virtual void SetFireSuffix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " WARM";
        else if (level <= 7)
            itemPrefix = itemPrefix + " SMOULDERING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " BLISTERING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " BLAZING";
        else if (level <= 19)
            itemSuffix = "OF INCINERATION";
        else
            itemSuffix = "OF THE INFERNO";
        itemSuffixNotSet = false;
    }
    
    /// <summary>
    /// Prefix-only variant; unlike SetFireSuffix it keeps itemSuffixNotSet, so SetupValuesAtLevel
    /// may still add a suffix afterwards.
    /// </summary>
    protected virtual void SetFirePrefix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " WARM";
        else if (level <= 7)
            itemPrefix = itemPrefix + " SMOULDERING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " BLISTERING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " SCORCHING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " BLAZING";
        else
            itemPrefix = itemPrefix + " INCINERATING";
    }

    /// <summary>
    /// Uses a prefix adjective through level 19 and a suffix only from level 20.
    /// </summary>
    protected virtual void SetAreaFireSuffix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " SEARING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " ROASTING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " SEETHING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " SCORCHING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " CONSUMING";
        else
            itemSuffix = "OF CREMATION";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetAreaFirePrefix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " SEARING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " ROASTING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " SEETHING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " SCORCHING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " CONSUMING";
        else
            itemPrefix = itemPrefix + " CREMATING";
        itemSuffixNotSet = false;
    }
    
    /// <summary>
    /// Prefix adjectives through level 16, then a suffix from level 17.
    /// </summary>
    protected virtual void SetKnockbackFireSuffix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " BLASTING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " ERRUPTING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " EXPLODING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " DETONATION";
        else if (level <= 19)
            itemSuffix = "OF DESTRUCTION";
        else
            itemSuffix = "OF ANNHILATION";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetExplodingPrefix(int level)
    {
        if (level <= 2)
            itemPrefix = itemPrefix + " BLASTING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " ERRUPTING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " EXPLODING";
        else if (level <= 16)
            itemPrefix = itemPrefix + " DETONATION";
        else if (level <= 19)
            itemSuffix = " DESTROYING";
        else
            itemSuffix = " ANNIHILATING";
    }

    /// <summary>
    /// Every band appends a prefix adjective, so the suffix stays empty while the flag is cleared.
    /// </summary>
    protected virtual void SetIceSuffix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " CHILLY";
        else if (level <= 7)
            itemPrefix = itemPrefix + " COLD";
        else if (level <= 11)
            itemPrefix = itemPrefix + " ICY";
        else if (level <= 15)
            itemPrefix = itemPrefix + " FROZEN";
        else if (level <= 19)
            itemPrefix = itemPrefix + " GLACIAL";
        else
            itemPrefix = itemPrefix + " ZERO DEGREE";
        itemSuffixNotSet = false;
    }

    protected virtual void SetIcePrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " CHILLY";
        else if (level <= 7)
            itemPrefix = itemPrefix + " COLD";
        else if (level <= 11)
            itemPrefix = itemPrefix + " ICY";
        else if (level <= 15)
            itemPrefix = itemPrefix + " FROZEN";
        else if (level <= 19)
            itemPrefix = itemPrefix + " GLACIAL";
        else
            itemPrefix = itemPrefix + " ZERO DEGREE";
    }
    
    protected virtual void SetEtherealSuffix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " ODD";
        else if (level <= 6)
            itemPrefix = itemPrefix + " STRANGE";
        else if (level <= 9)
            itemPrefix = itemPrefix + " ETHEREAL";
        else if (level <= 13)
            itemPrefix = itemPrefix + " SPECTRAL";
        else if (level <= 16)
            itemPrefix = itemPrefix + " GHOSTLY";
        else if (level <= 19)
            itemPrefix = itemPrefix + " OTHERWORLDLY";
        else
            itemPrefix = itemPrefix + " UNFATHOMABLE";
        itemSuffixNotSet = false;
    }
    
    /// <summary>
    /// Unlike most prefix helpers, this one also clears the suffix flag, so no suffix follows it.
    /// </summary>
    protected virtual void SetEtherealPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " ODD";
        else if (level <= 6)
            itemPrefix = itemPrefix + " STRANGE";
        else if (level <= 9)
            itemPrefix = itemPrefix + " ETHEREAL";
        else if (level <= 13)
            itemPrefix = itemPrefix + " SPECTRAL";
        else if (level <= 16)
            itemPrefix = itemPrefix + " GHOSTLY";
        else if (level <= 19)
            itemPrefix = itemPrefix + " OTHERWORLDLY";
        else
            itemPrefix = itemPrefix + " UNFATHOMABLE";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Every band appends a prefix adjective; the bands differ from SetPoisonPrefix, which splits
    /// at 3, 7, 11, 15 and 19.
    /// </summary>
    protected virtual void SetPoisonSuffix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SLIMY";
        else if (level <= 8)
            itemPrefix = itemPrefix + " TAINTED";
        else if (level <= 13)
            itemPrefix = itemPrefix + " PUTRID";
        else if (level <= 19)
            itemPrefix = itemPrefix + " POISONOUS";
        else
            itemPrefix = itemPrefix + " TOXIC";
        itemSuffixNotSet = false;
    }

    protected virtual void SetPoisonPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SLIMY";
        else if (level <= 7)
            itemPrefix = itemPrefix + " TAINTED";
        else if (level <= 11)
            itemPrefix = itemPrefix + " PUTRID";
        else if (level <= 15)
            itemPrefix = itemPrefix + " POLLUTED";
        else if (level <= 19)
            itemPrefix = itemPrefix + " POISONOUS";
        else
            itemPrefix = itemPrefix + " TOXIC";
    }

    /// <summary>
    /// Sets a suffix for six level bands.
    /// </summary>
    protected virtual void SetPlagueSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF FILTH";
        else if (level <= 8)
            itemSuffix = "OF SICKNESS";
        else if (level <= 12)
            itemSuffix = "OF INFECTION";
        else if (level <= 17)
            itemSuffix = "OF DESEASE";
        else if (level <= 19)
            itemSuffix = "OF BLIGHT";
        else
            itemSuffix = "OF PESTILENCE";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Every band appends a prefix adjective and the flag is cleared.
    /// </summary>
    protected virtual void SetDeathSuffix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SUCKING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " LEECHING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " PARASITIC";
        else if (level <= 19)
            itemPrefix = itemPrefix + " VAMPIRIC";
        else
            itemPrefix = itemPrefix + " BLOODTHIRSTY";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetDeathPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SUCKING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " LEECHING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " PARASITIC";
        else if (level <= 19)
            itemPrefix = itemPrefix + " VAMPIRIC";
        else
            itemPrefix = itemPrefix + " BLOODTHIRSTY";
    }

    /// <summary>
    /// Alternates between prefix adjectives and suffixes by band: level 6 to 8 and 16 and above get
    /// a suffix, the others an adjective.
    /// </summary>
    protected virtual void SetLightningSuffix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " CHARGED";
        else if (level <= 8)
            itemSuffix = "OF SHOCK";
        else if (level <= 15)
            itemPrefix = itemPrefix + " ELECTRIC";
        else if (level <= 19)
            itemSuffix = "OF LIGHTNING";
        else
            itemSuffix = "OF ELECTRIC DEATH";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Only level 5 and below uses a prefix adjective; higher levels get a suffix.
    /// </summary>
    protected virtual void SetLifeSuffix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " REFRESHING";
        else if (level <= 10)
            itemSuffix = "OF RESTORING";
        else if (level <= 15)
            itemSuffix = "OF HEALING";
        else if (level <= 19)
            itemSuffix = "OF REGENERATION";
        else
            itemSuffix = "OF LIFE";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetLifePrefix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " REFRESHING";
        else if (level <= 10)
            itemPrefix = itemPrefix + " RESTORING";
        else if (level <= 15)
            itemPrefix = itemPrefix + " HEALING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " REGENERATING";
        else
            itemPrefix = itemPrefix + " LIVING";
    }

    protected virtual void SetVitalitySuffix(int level)
    {
        if (level <= 4)
            itemSuffix = "OF CONSTITUTION";
        else if (level <= 9)
            itemSuffix = "OF VITALITY";
        else if (level <= 13)
            itemSuffix = "OF STAMINA";
        else if (level <= 19)
            itemSuffix = "OF HEALTH";
        else
            itemSuffix = "OF INDESTRUCTIBILITY";
        itemSuffixNotSet = false;
    }

    protected virtual void SetSeekingSuffix(int level)
    {
        if (level <= 5)
            itemSuffix = "OF SEARCHING";
        else if (level <= 10)
            itemSuffix = "OF SEEKING";
        else if (level <= 15)
            itemSuffix = "OF TRACKING";
        else if (level <= 19)
            itemSuffix = "OF STALKING";
        else
            itemSuffix = "OF HUNTING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetSeekingPrefix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " SEARCHING";
        else if (level <= 10)
            itemPrefix = itemPrefix + " SEEKING";
        else if (level <= 15)
            itemPrefix = itemPrefix + " TRACKING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " STALKING";
        else
            itemPrefix = itemPrefix + " HUNTING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetSplittingPrefix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " COPYING";
        else if (level <= 10)
            itemPrefix = itemPrefix + " SPLITTING";
        else if (level <= 15)
            itemPrefix = itemPrefix + " DUPLICATING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " MULTIPLYING";
        else
            itemPrefix = itemPrefix + " REPLICATING";
    }

    protected virtual void SetSplittingSuffix(int level)
    {
        if (level <= 5)
            itemSuffix = "OF COPYING";
        else if (level <= 10)
            itemSuffix = "OF SPLITTING";
        else if (level <= 15)
            itemSuffix = "OF DUPLICATION";
        else if (level <= 19)
            itemSuffix = "OF MULTIPLICATION";
        else
            itemSuffix = "OF REPLICATION";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Only DarkRanger (suffixes) and BattleMage (prefix adjectives) get wording; for any other
    /// hero nothing is written, but the flag is still cleared.
    /// </summary>
    protected virtual void SetPenetratingSuffix(int level)
    {
        
        if (Map.heroType == HeroType.DarkRanger)
        {
            if (level <= 5)
                itemSuffix = "OF PIERCING";
            else if (level <= 10)
                itemSuffix = "OF PUNCTURING";
            else if (level <= 15)
                itemSuffix = "OF GAUGING";
            else if (level <= 19)
                itemSuffix = "OF TUNNELING";
            else
                itemSuffix = "OF PERFORATING";
        }
        else if (Map.heroType == HeroType.BattleMage)
        {
            if (level <= 5)
                itemPrefix = itemPrefix + " TENACIOUS";
            else if (level <= 10)
                itemPrefix = itemPrefix + " UNYIELDING";
            else if (level <= 15)
                itemPrefix = itemPrefix + " UNQUENCHABLE";
            else if (level <= 19)
                itemPrefix = itemPrefix + " RELENTLESS";
            else
                itemPrefix = itemPrefix + " UNSTOPPABLE";
        }
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Same hero split as SetPenetratingSuffix, but with prefix adjectives for both heroes.
    /// </summary>
    protected virtual void SetPenetratingPrefix(int level)
    {
        if (Map.heroType == HeroType.DarkRanger)
        {
            if (level <= 5)
                itemPrefix += " PIERCING";
            else if (level <= 10)
                itemPrefix = itemPrefix + " PUNCTURING";
            else if (level <= 15)
                itemPrefix = itemPrefix + " GAUGING";
            else if (level <= 19)
                itemPrefix = itemPrefix + " TUNNELING";
            else
                itemPrefix = itemPrefix + " PERFORATING";
        }
        else if (Map.heroType == HeroType.BattleMage)
        {
            if (level <= 5)
                itemPrefix = itemPrefix + " TENACIOUS";
            else if (level <= 10)
                itemPrefix = itemPrefix + " UNYIELDING";
            else if (level <= 15)
                itemPrefix = itemPrefix + " UNQUENCHABLE";
            else if (level <= 19)
                itemPrefix = itemPrefix + " RELENTLESS";
            else
                itemPrefix = itemPrefix + " UNSTOPPABLE";
        }
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Prefix adjectives up to level 10, suffixes from 11.
    /// </summary>
    protected virtual void SetSpeedSuffix(int level)
    {
        if (level <= 5)
            itemPrefix = itemPrefix + " QUICK";
        else if (level <= 10)
            itemPrefix = itemPrefix + " SWIFT";
        else if (level <= 15)
            itemSuffix = "OF SPEED";
        else if (level <= 19)
            itemSuffix = "OF HASTE";
        else
            itemSuffix = "OF VELOCITY";
        itemSuffixNotSet = false;
    }

    protected virtual void SetEnergySuffix(int level)
    {
        if (level <= 4)
            itemPrefix = itemPrefix + " STIMULATING";
        else if (level <= 9)
            itemPrefix = itemPrefix + " INVIGORATING";
        else if (level <= 13)
            itemPrefix = itemPrefix + " EXCITING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " ENERGIZING";
        else
            itemPrefix = itemPrefix + " INFINITE";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Prefix adjectives up to level 14, suffixes from 15.
    /// </summary>
    protected virtual void SetBouncingSuffix(int level)
    {
        if (level <= 8)
            itemPrefix = itemPrefix + " JIGGLY";
        else if (level <= 14)
            itemPrefix = itemPrefix + " BOUNCY";
        else if (level <= 19)
            itemSuffix = "OF REBOUND";
        else
            itemSuffix = "OF RICHOCHET";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetCriticalsSuffix(int level)
    {
        if (level <= 6)
            itemSuffix = "OF CUNNING";
        else if (level <= 11)
            itemSuffix = "OF SKILL";
        else if (level <= 19)
            itemSuffix = "OF ACCURACY";
        else
            itemSuffix = "OF PRECISION";
        itemSuffixNotSet = false;
    }
    
    protected virtual void SetCriticalsPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " CUNNING";
        else if (level <= 7)
            itemPrefix = itemPrefix + " SKILLFUL";
        else if (level <= 11)
            itemPrefix = itemPrefix + " ACCURATE";
        else if (level <= 15)
            itemPrefix = itemPrefix + " PRECISE";
        else if (level <= 19)
            itemPrefix = itemPrefix + " DEADLY";
        else
            itemPrefix = itemPrefix + " PERFECT";
    }

    protected virtual void SetWeakenSuffix(int level)
    {
        if (level <= 4)
            itemPrefix = itemPrefix + " HUMBLING";
        else if (level <= 9)
            itemPrefix = itemPrefix + " WEAKENING";
        else if (level <= 14)
            itemPrefix = itemPrefix + " ENFEEBLING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " DEBILITATING";
        else
            itemPrefix = itemPrefix + " CRIPPLING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetKnockBackSuffix(int level)
    {
        if (level <= 6)
            itemPrefix = itemPrefix + " HEAVY";
        else if (level <= 11)
            itemPrefix = itemPrefix + " HUGE";
        else if (level <= 19)
            itemPrefix = itemPrefix + " GIGANTIC";
        else
            itemPrefix = itemPrefix + " EARTH-SHATTERING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetStunSuffix(int level)
    {
        if (level <= 6)
            itemSuffix = "OF IMPACT";
        else if (level <= 11)
            itemSuffix = "OF SHOCK";
        else if (level <= 19)
            itemSuffix = "OF CONCUSSION";
        else
            itemSuffix = "OF TRAUMA";
        itemSuffixNotSet = false;
    }

    protected virtual void SetForceSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF IMPACT";
        else if (level <= 8)
            itemSuffix = "OF FORCE";
        else if (level <= 14)
            itemSuffix = "OF MOMENTUM";
        else if (level <= 19)
            itemSuffix = "OF MIGHT";
        else
            itemSuffix = "OF POWER";
        itemSuffixNotSet = false;
    }

    protected virtual void SetForcePrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " COLLIDING";
        else if (level <= 8)
            itemPrefix = itemPrefix + " FORCEFUL";
        else if (level <= 13)
            itemPrefix = itemPrefix + " VEHEMENT";
        else if (level <= 16)
            itemPrefix = itemPrefix + " MIGHTY";
        else if (level <= 19)
            itemPrefix = itemPrefix + " POWERFUL";
        else
            itemPrefix = itemPrefix + " VIOLENT";
    }

    protected virtual void SetShieldSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF DEFENCE";
        else if (level <= 7)
            itemSuffix = "OF SAFETY";
        else if (level <= 12)
            itemSuffix = "OF SHIELDING";
        else if (level <= 19)
            itemSuffix = "OF PROTECTION";
        else
            itemSuffix = "OF INVULNERABILITY";
        itemSuffixNotSet = false;
    }

    protected virtual void SetReflectSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF THISTLES";
        else if (level <= 7)
            itemSuffix = "OF PRICKLES";
        else if (level <= 12)
            itemSuffix = "OF THORNS";
        else if (level <= 19)
            itemSuffix = "OF SPINES";
        else
            itemSuffix = "OF SPIKES";
        itemSuffixNotSet = false;
    }

    protected virtual void SetDamageSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF BICKERING";
        else if (level <= 7)
            itemSuffix = "OF SCUFFLING";
        else if (level <= 12)
            itemSuffix = "OF SKIRMISHING";
        else if (level <= 19)
            itemSuffix = "OF BATTLE";
        else
            itemSuffix = "OF WAR";
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// The BladeMaster gets anger wording and every other hero gets focus wording, both as suffixes
    /// in five bands.
    /// </summary>
    protected virtual void SetRageSuffix(int level)
    {
        if (Map.heroType == HeroType.BladeMaster)
        {
            if (level <= 3)
                itemSuffix = "OF IRRITATION";
            else if (level <= 7)
                itemSuffix = "OF DISDAIN";
            else if (level <= 12)
                itemSuffix = "OF AGRESSION";
            else if (level <= 19)
                itemSuffix = "OF ANGER";
            else
                itemSuffix = "OF FURY";
        }
        else
        {
            if (level <= 3)
                itemSuffix = "OF NERVE";
            else if (level <= 7)
                itemSuffix = "OF HONING";
            else if (level <= 12)
                itemSuffix = "OF PURPOSE";
            else if (level <= 19)
                itemSuffix = "OF CONCENTRATION";
            else
                itemSuffix = "OF FOCUS";
        }
        itemSuffixNotSet = false;
    }

    protected virtual void SetElementalSuffix(int level)
    {
        if (level <= 6)
            itemPrefix = itemPrefix + " NATURAL";
        else if (level <= 11)
            itemPrefix = itemPrefix + " EARTHLY";
        else if (level <= 19)
            itemPrefix = itemPrefix + " COSMIC";
        else
            itemPrefix = itemPrefix + " PRIMORDIAL";
        itemSuffixNotSet = false;
    }

    protected virtual void SetSlowingSuffix(int level)
    {
        if (level <= 6)
            itemPrefix = itemPrefix + " HINDERING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " SLOWING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " CRIPPLING";
        else
            itemPrefix = itemPrefix + " PARALYZING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetMaimingSuffix(int level)
    {
        if (level <= 6)
            itemPrefix = itemPrefix + " WEAKENING";
        else if (level <= 11)
            itemPrefix = itemPrefix + " DEBILITATING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " MAIMING";
        else
            itemPrefix = itemPrefix + " MUTILATING";
        itemSuffixNotSet = false;
    }

    protected virtual void SetPanicSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF WORRY";
        else if (level <= 7)
            itemSuffix = "OF CONCERN";
        else if (level <= 12)
            itemSuffix = "OF PANIC";
        else if (level <= 19)
            itemSuffix = "OF MADNESS";
        else
            itemSuffix = "OF INSANITY";
        itemSuffixNotSet = false;
    }

    protected virtual void SetPsychicSuffix(int level)
    {
        if (level <= 3)
            itemSuffix = "OF FOOLISHNESS";
        else if (level <= 7)
            itemSuffix = "OF DELUSION";
        else if (level <= 11)
            itemSuffix = "OF MADNESS";
        else if (level <= 15)
            itemSuffix = "OF DEMENTIA";
        else if (level <= 19)
            itemSuffix = "OF LUNACY";
        else
            itemSuffix = "OF INSANITY";
        itemSuffixNotSet = false;
    }

    protected virtual void SetPsychicPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " FOOLISH";
        else if (level <= 7)
            itemPrefix = itemPrefix + " DELUSIONAL";
        else if (level <= 11)
            itemPrefix = itemPrefix + " MAD";
        else if (level <= 15)
            itemPrefix = itemPrefix + " DEMENTED";
        else if (level <= 19)
            itemPrefix = itemPrefix + " LUNATIC";
        else
            itemPrefix = itemPrefix + " INSANE";
    }
    
    protected virtual void SetExplodingSuffix(int level)
    {
        if (level <= 4)
            itemSuffix = "OF POPPING";
        else if (level <= 10)
            itemSuffix = "OF BURSTING";
        else if (level <= 16)
            itemSuffix = "OF EXPLODING";
        else
            itemSuffix = "OF DETONATION";
        itemSuffixNotSet = false;
    }

    protected virtual void SetTastySuffix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SWEET";
        else if (level <= 7)
            itemPrefix = itemPrefix + " TASTY";
        else if (level <= 12)
            itemPrefix = itemPrefix + " APPETIZING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " MOUTHWATERING";
        else
            itemPrefix = itemPrefix + " DELICIOUS";
        itemSuffixNotSet = false;
    }

    protected virtual void SetTastyPrefix(int level)
    {
        if (level <= 3)
            itemPrefix = itemPrefix + " SWEET";
        else if (level <= 7)
            itemPrefix = itemPrefix + " TASTY";
        else if (level <= 12)
            itemPrefix = itemPrefix + " APPETIZING";
        else if (level <= 19)
            itemPrefix = itemPrefix + " MOUTHWATERING";
        else
            itemPrefix = itemPrefix + " DELICIOUS";
    }
    
    /// <summary>
    /// Picks the suffix helper from elementType; Physical level 8 gives OF MIGHT. Element types
    /// without a branch write nothing, yet the flag is still cleared at the end.
    /// </summary>
    protected virtual void SetSuffix(int level)
    {
        if (elementType == ElementType.Physical)
            SetPhysicalSuffix(level);
        else if (elementType == ElementType.Fire)
            SetFireSuffix(level);
        else if (elementType == ElementType.Ice)
            SetIceSuffix(level);
        else if (elementType == ElementType.Ethereal)
            SetEtherealSuffix(level);
        else if (elementType == ElementType.Poison)
            SetPoisonSuffix(level);
        else if (elementType == ElementType.Death)
            SetDeathSuffix(level);
        else if (elementType == ElementType.Lightning)
            SetLightningSuffix(level);
        else if (elementType == ElementType.Life)
            SetLifeSuffix(level);
        else if (elementType == ElementType.Seeking)
            SetSeekingSuffix(level);
        else if (elementType == ElementType.Piercing)
            SetPenetratingSuffix(level);
        else if (elementType == ElementType.Splitting)
            SetSplittingSuffix(level);
        else if (elementType == ElementType.AreaOfEffect)
            SetExplodingSuffix(level);
        itemSuffixNotSet = false;
    }
    
    /// <summary>
    /// Grows the six damage fields by one factor while keeping their proportions. With damage 6,
    /// fire 4 and a factor of 1.5, the total becomes ceil(10.001) = 11 and the extra is 5.5, so
    /// damage gains 3 and fire 2. When all fields are 0 the total is 1 and nothing changes. The
    /// parameter hides the damageMultiplier field, which is not touched.
    /// </summary>
    protected void MultiplyDamage(float damageMultiplier)
    {
        float totalDamage = Mathf.Abs(Mathf.Ceil(0.001f + damage + fireDOT + damageFire + poisonDOT + damageIce + damageEthereal));
        if (totalDamage != 0)
        {
            float d = damage / totalDamage;
            float pd = fireDOT / totalDamage;
            float fd = damageFire / totalDamage;
            float id = damageIce / totalDamage;
            float ed = damageEthereal / totalDamage;
            float po = poisonDOT / totalDamage;

            float multi = totalDamage * (damageMultiplier - 1f);
            damage += Mathf.RoundToInt(multi * d);
            fireDOT += Mathf.RoundToInt(multi * pd);
            damageFire += Mathf.RoundToInt(multi * fd);
            damageIce += Mathf.RoundToInt(multi * id);
            damageEthereal += Mathf.RoundToInt(multi * ed);
            poisonDOT += Mathf.RoundToInt(multi * po);
        }
    }

    /// <summary>
    /// Base charge values: no charge, a maximum of 1, and setters that ignore their argument.
    /// </summary>
    public virtual int GetCharge()
    {
        return 0;
    }

    public virtual float GetChargeM()
    {
        return 0;
    }

    public virtual int GetMaxCharge()
    {
        return 1;
    }

    public virtual void SetCharge(int amount)
    {

    }

    public virtual void SetMaxCharge(int amount)
    {

    }

    /// <summary>
    /// Reads the stored unlock state for the type and element pair; Unlockable.LoadUnlocked copies
    /// the result into the unlocked field.
    /// </summary>
    protected virtual bool LoadUnlocked()
    {
        return ContentController.IsUnlocked(unlockableType, elementType);
    }
    
    protected virtual string GetUnlockableName()
    {
        return unlockableName;
    }
    
    /// <summary>
    /// Logs on every call, but the language lookup runs only the first time. Names of one character
    /// or fewer log an error and keep the current description, which is empty by default, and the
    /// flag is set either way.
    /// </summary>
    protected virtual string GetUnlockableDestription()
    {  
        Debug.Log("Get Item Description " + unlockableName);
        if (unlockableDescriptionSet == false)
        {
            if (unlockableName.Length > 1)
                unlockableDescription = Language.Get(unlockableName);
            else
                Debug.LogError("Item "+name + " does not have a description code!");
            unlockableDescriptionSet = true;
        }
        return unlockableDescription;
    }
    
    /// <summary>
    /// Drops the mesh, material and socket references, then asks Unity to destroy the whole
    /// GameObject, which happens at the end of the frame rather than at once.
    /// </summary>
    public void DestroySelf()
    {
        mesh = null;
        material = null;
        socketedItem = null;
        Destroy(this.gameObject);
    }
}
