/*
 * Works out the stats and display name of a randomly rolled bow from its elementType,
 * randomVariation, randomLevel and rareItem flag. SetupValues calls ClearValues, then
 * base.SetupValues, then branches on elementType and on randomVariation (often taken modulo 2 or
 * 3). Each branch assigns base multipliers, adds level-scaled amounts through the Add...Value
 * helpers, stacks extra bonuses when rareItem is set, and picks a suffix. The helpers overridden
 * here scale each small constant by randomLevel and round it, so the same numbers grow with the
 * item's level. SetPrefix and SetLightningSuffix turn the level into name words, and the two
 * unlockable methods build the unlock title and a cached description.
 */
using UnityEngine;

public class ItemDarkRangerBowRandom : Item
{
    public ItemDarkRangerBowRandom()
    {
    }

    /// <summary>
    /// Each element branch writes damageMultiplier, and in some branches attackSpeedMultiplier or
    /// comboGainMultiplier, with a plain assignment before adding level-scaled amounts. Those
    /// fields therefore end up independent of what base.SetupValues left in them. Fields changed
    /// only with += or an Add helper keep building on their earlier value.
    /// </summary>
    protected override void SetupValues()
    {
        // ClearValues runs first, ahead of base.SetupValues and every element branch; fields
        // adjusted below with += start from whatever these two calls leave.
        ClearValues();

        base.SetupValues();

        // Falls by 0.25 per variation step: variation 0 gives 1, 1 gives 0.75, 2 gives 0.5 and 4
        // gives 0. Any variation above 4 makes it negative, so terms multiplied by it shrink and
        // then change sign as the variation rises.
        float penaltyModifier = 1f - (float)randomVariation * 0.25f;

        // Flat damage starts at zero for every element; only the rare Physical variation 3 arm
        // (through AddDamageValue) and the default element branch give this bow flat damage.
        damage = 0;

        switch (elementType)
        {
            case ElementType.Physical:
                // Physical switches on the raw randomVariation, so every variation other than 0 to
                // 3 shares the default arm.
                switch (randomVariation)
                {
                    case 0:
                        // At randomLevel 0 or 1, variation 0 keeps damageMultiplier at exactly 1
                        // with no level bonus.
                        if (randomLevel <= 1)
                        {
                            damageMultiplier = 1f;
                        }
                        else
                        {
                            damageMultiplier = 1f;
                            // With randomLevel 10 this adds 0.026 × 10 × 0.85 = 0.221, rounded to
                            // 0.22, giving damageMultiplier 1.22.
                            AddDamageMultiplierValue(0.026f);
                        }
                        break;

                    case 1:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.021f);
                        // randomVariation is always 1 inside this arm, so this assigns 0.98 − 0.03
                        // = 0.95.
                        attackSpeedMultiplier = 0.98f - (float)randomVariation * 0.03f;
                        AddAttackSpeedMultiplierValue(-0.001f);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.02f;
                            AddAttackSpeedMultiplierValue(-0.003f);
                        }
                        SetCriticalsSuffix(randomLevel);
                        break;

                    case 2:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.032f);
                        if (rareItem)
                        {
                            AddDamageMultiplierValue(0.012f);
                            // Knockback is touched only by rare items in this arm, and the
                            // knockback suffix is set inside the rare block, so common items of
                            // this variation get no suffix call here.
                            SetKnockBackSuffix(randomLevel);
                            knockBack += 0.02f;
                            AddKnockBackValue(0.007f);
                        }
                        break;

                    case 3:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.028f);
                        attackSpeedMultiplier = 0.98f;
                        AddAttackSpeedMultiplierValue(-0.001f);
                        if (rareItem)
                        {
                            AddAttackSpeedMultiplierValue(-0.003f);
                            AddDamageValue(0.15f);
                        }
                        break;

                    default:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.027f);
                        attackSpeedMultiplier = 0.97f;
                        AddAttackSpeedMultiplierValue(-0.0015f);
                        if (rareItem)
                        {
                            damageMultiplier += 0.14f;
                            AddDamageMultiplierValue(0.012f);
                        }
                        break;
                }
                break;

            case ElementType.Fire:
                // Fire only tells even from odd variations; the default arm is reached only when
                // the remainder is neither 0 nor 1.
                switch (randomVariation % 2)
                {
                    case 0:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.032f);
                        attackSpeedMultiplier = 0.98f;
                        AddAttackSpeedMultiplierValue(-0.004f);
                        // Every Fire arm calls SetSpeedSuffix before its rare block, so rarity
                        // changes only the numbers and never the suffix choice.
                        SetSpeedSuffix(randomLevel);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.02f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }
                        break;

                    case 1:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.032f);
                        attackSpeedMultiplier = 0.97f;
                        AddAttackSpeedMultiplierValue(-0.0045f);
                        SetSpeedSuffix(randomLevel);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.02f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }
                        break;

                    default:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.0315f);
                        attackSpeedMultiplier = 0.97f;
                        AddAttackSpeedMultiplierValue(-0.0035f);
                        SetSpeedSuffix(randomLevel);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.02f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }
                        break;
                }
                break;

            case ElementType.Ice:
                switch (randomVariation % 2)
                {
                    case 0:
                        // war
                        damageMultiplier = 1.02f;
                        // The subtracted term shrinks as penaltyModifier falls, so higher
                        // variations keep more of the base: variation 0 adds from 0.031, variation
                        // 2 from 0.032.
                        AddDamageMultiplierValue(0.033f - 0.002f * penaltyModifier);
                        // Assigned, not added. With randomLevel 10 and variation 0
                        // (penaltyModifier 1) it is 1.05 + 0.2 + 0.3 = 1.55, and a rare item then
                        // adds 0.33 plus the helper's scaled amount.
                        comboGainMultiplier = 1.05f + (float)randomLevel * 0.02f + 0.03f * (float)randomLevel * penaltyModifier;
                        SetRageSuffix(randomLevel);
                        if (rareItem)
                        {
                            comboGainMultiplier += 0.33f;
                            AddComboGainMultiplierValue(0.005f);
                        }
                        break;

                    default:
                        // mage
                        damageMultiplier = 1.02f;
                        AddDamageMultiplierValue(0.034f - 0.002f * penaltyModifier);
                        // The int cast truncates. randomLevel 10 at variation 1 (penaltyModifier
                        // 0.75) gives 1 + 2 + 0.675 = 3.675, stored as 3.
                        manaRegen = (int)(1f + (float)randomLevel * 0.2f + 0.09f * (float)randomLevel * penaltyModifier);
                        if (rareItem)
                        {
                            // Rare adds 1 plus the truncated fifth of the level, so level 10 adds
                            // 3 more, giving 6 in the example above.
                            manaRegen += 1 + (int)((float)randomLevel * 0.2f);
                        }
                        SetEnergySuffix(randomLevel);
                        break;
                }
                break;

            case ElementType.Death:
                // Death lowers the base damageMultiplier to 0.9 and adds vampirism for every
                // variation.
                damageMultiplier = 0.9f;
                AddDamageMultiplierValue(0.036f);
                AddVampirismValue(0.01f + 0.002f * penaltyModifier);
                if (rareItem)
                {
                    // Only rare Death bows reach this switch; common ones get just the 0.9 base,
                    // the damage helper amount and the vampirism.
                    switch (randomVariation % 3)
                    {
                        case 0:
                            // speed
                            attackSpeedMultiplier = 0.98f;
                            AddAttackSpeedMultiplierValue(-0.0025f);
                            break;
                        case 1:
                            // vampirism
                            AddVampirismValue(0.005f);
                            break;
                        default:
                            // crits
                            criticalChance += 0.02f;
                            AddCriticalChanceValue(0.003f);
                            SetCriticalsSuffix(randomLevel);
                            break;
                    }
                }
                // The death suffix is set after the rare switch, so in the crit arm
                // SetCriticalsSuffix runs first and SetDeathSuffix runs last.
                SetDeathSuffix(randomLevel);
                break;

            case ElementType.Poison:
            case ElementType.Fear:
                // Poison and Fear share this code. The switch has no default, so a remainder other
                // than 0 or 1 adds no damage or panic here, though the panic suffix is still set
                // below.
                switch (randomVariation % 2)
                {
                    case 0:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.034f);
                        AddPanicChanceValue(0.002f + 0.0015f * penaltyModifier);
                        if (rareItem)
                        {
                            AddPanicChanceValue(0.0015f);
                        }
                        break;

                    case 1:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.033f);
                        attackSpeedMultiplier = 0.98f;

                        AddAttackSpeedMultiplierValue(-0.002f);
                        AddPanicChanceValue(0.002f + 0.0015f * penaltyModifier);
                        if (rareItem)
                        {
                            AddPanicChanceValue(0.0015f);
                        }
                        break;
                }
                SetPanicSuffix(randomLevel);
                break;

            case ElementType.Ethereal:
                switch (randomVariation % 3)
                {
                    case 0:
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.034f - 0.0075f * penaltyModifier);
                        // ghostArrowsM is only added to, never assigned, in every Ethereal arm, so
                        // the total builds on the value it held before this switch.
                        ghostArrowsM += 0.10f;
                        // At randomLevel 5 and variation 0 the additions come to 0.10 + 0.20 +
                        // 0.10 = 0.40 before any rare bonus.
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        if (rareItem)
                        {
                            ghostArrowsM += 0.05f;
                            ghostArrowsM += 0.03f * (float)randomLevel;
                        }
                        break;
                    case 1:
                        // speed
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.037f - 0.008f * penaltyModifier);
                        ghostArrowsM += 0.10f;
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        // Here attackSpeedMultiplier is lowered from its current value rather than
                        // given a fresh base.
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.003f);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.03f;
                            AddAttackSpeedMultiplierValue(-0.003f);
                            ghostArrowsM += 0.10f;
                        }
                        break;
                    default:
                        // weaken
                        damageMultiplier = 1f + 0.02f;
                        AddDamageMultiplierValue(0.034f - 0.01f * penaltyModifier);
                        ghostArrowsM += 0.10f;
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        // Weaken chance is built only in this arm; a rare item adds another flat
                        // 0.03, the helper amount and a further 0.10 ghost arrows.
                        weakenChance += 0.05f;
                        AddWeakenChanceValue(0.007f);
                        if (rareItem)
                        {
                            weakenChance += 0.03f;
                            AddWeakenChanceValue(0.009f);
                            ghostArrowsM += 0.10f;
                        }
                        break;
                }
                // Rounds the total up to the next hundredth, so 0.403 becomes 0.41; it runs after
                // the rare bonuses, so they are included.
                ghostArrowsM = Mathf.Ceil(ghostArrowsM * 100f) * 0.01f;
                SetEtherealSuffix(randomLevel);
                break;

            case ElementType.Criticals:
                // Criticals handles only remainders 0, 1 and 2, with no default arm; every arm
                // adds a flat criticalChance bump plus a level-scaled helper amount.
                switch (randomVariation % 3)
                {
                    case 0:
                        // crit
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.033f - 0.005f * penaltyModifier);
                        criticalChance += 0.04f;
                        AddCriticalChanceValue(0.0025f + 0.001f * penaltyModifier);
                        if (rareItem)
                        {
                            criticalChance += 0.01f;
                            AddCriticalChanceValue(0.002f);
                        }
                        break;
                    case 1:
                        // multiplier
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.033f - 0.005f * penaltyModifier);
                        AddCriticalChanceValue(0.0025f + 0.002f * penaltyModifier);
                        criticalChance += 0.04f;
                        if (rareItem)
                        {
                            criticalChance += 0.01f;
                            AddCriticalsMultiplierValue(0.025f);
                        }
                        break;
                    case 2:
                        // speed
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.032f - 0.005f * penaltyModifier);
                        // This speed arm's flat crit bump is 0.1, against 0.04 in the other two
                        // arms.
                        criticalChance += 0.1f;
                        AddCriticalChanceValue(0.0035f + 0.002f * penaltyModifier);
                        // This flat step lowers attackSpeedMultiplier. The scaled call on the next
                        // line lowers it further.
                        attackSpeedMultiplier -= 0.05f;
                        AddAttackSpeedMultiplierValue(-0.0015f);
                        if (rareItem)
                        {
                            criticalChance += 0.01f;
                            AddCriticalChanceValue(0.002f);
                        }
                        break;
                }
                // The criticals suffix is set once after the switch, for every variation and
                // rarity.
                SetCriticalsSuffix(randomLevel);
                break;

            case ElementType.Lightning:
                // Lightning, like Physical, uses the raw randomVariation, so every variation other
                // than 0 to 3 gets the default arm.
                switch (randomVariation)
                {
                    case 0:
                        // War: Knockback
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.032f);
                        knockBack += 0.03f;
                        AddKnockBackValue(0.012f);
                        SetKnockBackSuffix(randomLevel);
                        if (rareItem)
                        {
                            knockBack += 0.02f;
                            AddKnockBackValue(0.007f);
                        }
                        break;

                    case 1:
                        // Major Stun, Mid Speed
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.031f);
                        stun += 0.02f;
                        AddStunValue(0.005f);

                        attackSpeedMultiplier = 0.97f;
                        AddAttackSpeedMultiplierValue(-0.003f);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.05f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }

                        // The stun suffix is set after the rare speed bonus here, while the
                        // knockback arms set their suffix before their rare block.
                        SetStunSuffix(randomLevel);
                        break;

                    case 2:
                        // Mid Kback, Speed
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.031f);
                        knockBack += 0.02f;
                        AddKnockBackValue(0.008f);
                        SetKnockBackSuffix(randomLevel);

                        attackSpeedMultiplier = 0.97f;
                        AddAttackSpeedMultiplierValue(-0.004f);
                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.05f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }
                        
                        break;

                    case 3:
                        // Hunter: Stun
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.033f);
                        stun += 0.02f;
                        AddStunValue(0.008f);
                        if (rareItem)
                        {
                            stun += 0.03f;
                            AddStunValue(0.007f);
                        }
                        SetStunSuffix(randomLevel);
                        break;

                    default:
                        // Minor Kback, Major Dmg
                        damageMultiplier = 1f;
                        AddDamageMultiplierValue(0.028f);
                        knockBack += 0.02f;
                        AddKnockBackValue(0.007f);
                        SetKnockBackSuffix(randomLevel);
                        if (rareItem)
                        {
                            AddDamageMultiplierValue(0.01f);
                            knockBack += 0.02f;
                            AddKnockBackValue(0.006f);
                        }
                        break;
                }
                break;
            default:
                // Elements without a case here get flat damage and crit from the level alone.
                // randomLevel 10 gives damage 1 + Round(8.7) = 10 and criticalChance 0.10, and
                // damageMultiplier is not assigned.
                damage = 1 + (int)Mathf.Round((float)randomLevel * 0.87f);
                criticalChance = 0.01f * (float)randomLevel;
                break;
        }
    }

    /// <summary>
    /// Builds the unlock title by appending "s of" and a theme word to unlockableType. Poison and
    /// Fear share one word, while Physical and every unlisted element use the element's own name.
    /// </summary>
    protected override string GetUnlockableName()
    {
        switch (this.elementType)
        {
            case ElementType.Physical:
                return unlockableType + "s of " + this.elementType;
            case ElementType.Fire:
                return unlockableType + "s of HASTE";
            case ElementType.Ethereal:
                return unlockableType + "s OF THE VOID";
            case ElementType.Criticals:
                return unlockableType + "s of PRECISION";
            case ElementType.Lightning:
                return unlockableType + "s of FORCE";
            case ElementType.Ice:
                return unlockableType + "s of FOCUS";
            case ElementType.Poison:
            case ElementType.Fear:
                return unlockableType + "s of INTIMIDATION";
            default:
                return unlockableType + "s of " + this.elementType;
        }
    }

    /// <summary>
    /// Scales the amount by randomLevel × 0.85, clamps it, rounds it to two decimals and adds it.
    /// Positive amounts always add at least 0.01, even at randomLevel 0, and at most 100. Zero or
    /// negative amounts take the second branch and subtract between 0.01 and 0.4; for example,
    /// −0.05 at level 10 gives −0.425, clamped to −0.4.
    /// </summary>
    protected override void AddDamageMultiplierValue(float amount)
    {
        if (amount > 0)
        {
            damageMultiplier += Mathf.Round(Mathf.Clamp(amount * randomLevel * 0.85f, 0.01f, 100f) * 100f) / 100f;
        }
        else
        {
            damageMultiplier += Mathf.Round(Mathf.Clamp(amount * randomLevel * 0.85f, -0.4f, -0.01f) * 100f) / 100f;
        }
    }

    /// <summary>
    /// The flat-damage helpers scale by a third of randomLevel and round to an int, so small
    /// amounts vanish at low levels: AddDamageValue(0.15) adds Round(0.495) = 0 at level 10 and
    /// Round(0.99) = 1 at level 20.
    /// </summary>
    protected override void AddDamageValue(float amount)
    {
        damage += (int)Mathf.Round(randomLevel * amount * 0.33f);
    }

    /// <summary>
    /// Uses the same level × amount × 0.33 scaling and rounding as AddDamageValue, applied to fire
    /// damage.
    /// </summary>
    protected override void AddFireDamageValue(float amount)
    {
        damageFire += (int)Mathf.Round((float)randomLevel * amount * 0.33f);
    }

    protected override void AddIceDamageValue(float amount)
    {
        damageIce += (int)Mathf.Round((float)randomLevel * amount * 0.33f);
    }

    protected override void AddEtherealDamageValue(float amount)
    {
        damageEthereal += (int)Mathf.Round((float)randomLevel * amount * 0.33f);
    }

    /// <summary>
    /// Poison damage amounts go into poisonDOT here, not into a direct damage field.
    /// </summary>
    protected override void AddPoisonDamageValue(float amount)
    {
        poisonDOT += (int)Mathf.Round((float)randomLevel * amount * 0.33f);
    }

    protected override void AddFireDOTValue(float amount)
    {
        fireDOT += (int)Mathf.Round((float)randomLevel * amount * 0.33f);
    }

    /// <summary>
    /// Maps levels up to 2, then 3–6, 7–11, 12–15 and 16–19 to suffix words. Above 19 it appends
    /// JUGGERNAUT to the existing prefix and leaves itemSuffix unchanged.
    /// </summary>
    protected override void SetLightningSuffix(int level)
    {
        if (level <= 2)
        {
            itemSuffix = "OF CLOUT";
        }
        else if (level <= 6)
        {
            itemSuffix = "OF DIRECTNESS";
        }
        else if (level <= 11)
        {
            itemSuffix = "OF MOMENTUM";
        }
        else if (level <= 15)
        {
            itemSuffix = "OF FORCE";

        }
        else if (level <= 19)
        {
            itemSuffix = "OF VIOLENCE";

        }
        else
        {
            itemPrefix = itemPrefix + " JUGGERNAUT";
        }
        // The flag is cleared on every path, including the JUGGERNAUT one, where no suffix text
        // was written.
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Picks a quality word by level tier (up to 1, 2–4, 5–7, 8–11, 12–15, 16–19, 20–23, 24 and
    /// above), and randomVariation modulo 5 chooses among the tier's five words; level 9 with
    /// variation 7 (remainder 2) gives STURDY. It assigns itemPrefix outright, so a JUGGERNAUT
    /// appended earlier by SetLightningSuffix would be replaced.
    /// </summary>
    protected override void SetPrefix(int level)
    {
        if (level <= 1)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "BRITTLE";
                    break;
                case 1:
                    itemPrefix = "DECREPIT";
                    break;
                case 2:
                    itemPrefix = "FLIMSY";
                    break;
                case 3:
                    itemPrefix = "ROTTEN";
                    break;
                default:
                    itemPrefix = "FRAGILE";
                    break;
            }
        }
        else if (level <= 4)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "WEAK";
                    break;
                case 1:
                    itemPrefix = "RICKETY";
                    break;
                case 2:
                    itemPrefix = "FEEBLE";
                    break;
                case 3:
                    itemPrefix = "SKEW";
                    break;
                default:
                    itemPrefix = "SHODDY";
                    break;
            }
            
        }
        else if (level <= 7)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "COMMON";
                    break;
                case 1:
                    itemPrefix = "AVERAGE";
                    break;
                case 2:
                    itemPrefix = "ORDINARY";
                    break;
                case 3:
                    itemPrefix = "ADEQUATE";
                    break;
                default:
                    itemPrefix = "MEDIOCRE";
                    break;
            }
        }
        else if (level <= 11)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "HARDY";
                    break;
                case 1:
                    itemPrefix = "QUALITY";
                    break;
                case 2:
                    itemPrefix = "STURDY";
                    break;
                case 3:
                    itemPrefix = "STRONG";
                    break;
                default:
                    itemPrefix = "ROBUST";
                    break;
            }
        }
        else if (level <= 15)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "GREAT";
                    break;
                case 1:
                    itemPrefix = "PRECISE";
                    break;
                case 2:
                    itemPrefix = "ELEGANT";
                    break;
                case 3:
                    itemPrefix = "SPLENDID";
                    break;
                default:
                    itemPrefix = "PRISTINE";
                    break;
            }
            
        }
        else if (level <= 19)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "UNEQUALED";
                    break;
                case 1:
                    itemPrefix = "IMMACULATE";
                    break;
                case 2:
                    itemPrefix = "PERFECT";
                    break;
                case 3:
                    itemPrefix = "FLAWLESS";
                    break;
                default:
                    itemPrefix = "MATCHLESS";
                    break;
            }
        }
        else if (level <= 23)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "EPIC";
                    break;
                case 1:
                    itemPrefix = "MAJESTIC";
                    break;
                case 2:
                    itemPrefix = "MAGNIFICENT";
                    break;
                case 3:
                    itemPrefix = "LEGENDARY";
                    break;
                default:
                    itemPrefix = "MYTHIC";
                    break;
            }
        }
        else if (level >= 24)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "ULTIMATE";
                    break;
                case 1:
                    itemPrefix = "UNTHINNKABLE";
                    break;
                case 2:
                    itemPrefix = "INCREDIBLE";
                    break;
                case 3:
                    itemPrefix = "SUPER";
                    break;
                default:
                    itemPrefix = "GODLY";
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the description once and caches it: the translated name, a newline, then the
    /// translation of the name plus " D". A name of one character or less logs an error, but the
    /// flag is still set, so later calls return the stored description without retrying.
    /// </summary>
    protected override string GetUnlockableDestription()
    {
        if (!unlockableDescriptionSet)
        {

            if (unlockableName.Length > 1)
            {
                unlockableDescription = Language.Get(unlockableName) + "\n";
                unlockableDescription += Language.Get(unlockableName + " D");
            }
            else
            {
                UnityEngine.Debug.LogError("Bow " + name + " does not have a description code!");
            }
            unlockableDescriptionSet = true;
        }
        return unlockableDescription;
    }
}
