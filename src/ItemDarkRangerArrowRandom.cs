/*
 * Rolls the stats and names of a random arrow item from its element, randomLevel, randomVariation
 * and rare flag. SetupValues clears the values and takes the base values. It then sets per-element
 * stats, applies the unlockable type's modifiers, and last rounds stun. An element branch can turn
 * plain Arrows into ArrowsBouncing, and that change counts because the unlockable stage reads the
 * type afterwards. The Add…Value overrides turn a per-level amount into a rounded integer
 * increase, so most stats grow linearly with randomLevel. ApplyMasteries adds poison bonuses when
 * a perk is unlocked, and the naming methods build prefix, suffix and unlockable text, caching the
 * description after the first call.
 */
using UnityEngine;

/// <summary>
/// Extends ItemDarkRanger by overriding its stat, mastery and naming hooks; it declares no fields
/// of its own and works only on inherited state.
/// </summary>
public class ItemDarkRangerArrowRandom : ItemDarkRanger
{
    public ItemDarkRangerArrowRandom()
    {

    }

    /// <summary>
    /// Only the three poison-family elements get a bonus, and only while the IncreasedPoisonEffects
    /// perk is unlocked; other element types pass through unchanged. Example at randomLevel 10 on a
    /// rare Poison arrow: 0.15 adds round(0.96) = 1 and 0.3 adds round(1.92) = 2 to poisonDOT, so
    /// +3 in all, and plague is set.
    /// </summary>
    protected override void ApplyMasteries(ElementType eType)
    {
        switch (eType)
        {
            case ElementType.Poison:
            case ElementType.Fear:
            case ElementType.TastyPoison:
                if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                {
                    if (rareItem)
                    {
                        AddPoisonDamageValue(0.15f);
                        plague = true;
                    }
                    // Non-rare items can still get plague here, but only pure Poison above level
                    // 5; Fear and TastyPoison need the rare flag.
                    if (randomLevel > 5 && eType == ElementType.Poison)
                    {
                        plague = true;
                    }
                    // This per-level bonus goes to every poison-family item while the perk is
                    // unlocked, rare or not.
                    AddPoisonDamageValue(0.3f);
                }
                break;
        }
    }
    protected override void SetupValues()
    {
        // ClearValues runs before base.SetupValues. The branches below either assign fields with =
        // (replacing what came before) or add with += and the Add…Value helpers (building on it),
        // so switching a = to += or the reverse changes the result.
        ClearValues();
        base.SetupValues();

        // av drops by 0.25 per step of randomVariation: 0 gives 1.0, 2 gives 0.5, 4 gives 0.0.
        // Many amounts below mix it in, so items of the same element and level differ slightly.
        float av = 1.0f - randomVariation * 0.25f;
        // Level factor capped at 1: level 10 gives 0.5, level 20 and above give 1. It only appears
        // as a small subtraction in a few formulas, trimming growth at high levels.
        float levelBonusOther = Mathf.Clamp(randomLevel * 0.05f, 0, 1);

        // First stage, per-element base stats. Sub-variants are picked by randomVariation modulo
        // that element's variant count, so the same randomVariation also drives av, the unlockable
        // variant and the prefix word.
        switch (elementType)
        {
            case ElementType.Physical:
                switch (randomVariation % 3)
                {
                    case 0:
                        // Trace at randomLevel 10: 0.95 adds round(10 × 0.95 × 0.52) = round(4.94)
                        // = 5, so damage is 8 before rare bonuses.
                        damage = 3;
                        AddDamageValue(0.95f);
                        attackSpeedMultiplier = 0.96f;
                        AddAttackSpeedMultiplierValue(-0.003f);

                        if (rareItem)
                        {
                            AddAttackSpeedMultiplierValue(-0.002f);
                            AddDamageValue(0.15f);
                        }
                        SetSpeedSuffix(randomLevel);
                        break;
                    case 1:
                        damage = 4;
                        // At randomLevel 10 this adds round(7.02) = 7, giving damage 11.
                        AddDamageValue(1.35f);
                        attackSpeedMultiplier = 1.30f;
                        AddAttackSpeedMultiplierValue(-0.005f);
                        SetDamageSuffix(randomLevel);
                        if (rareItem)
                        {
                            // A flat cut, unlike the helper calls, so it does not scale with
                            // level.
                            attackSpeedMultiplier -= 0.2f;
                            AddDamageValue(0.15f);
                        }
                        break;
                    default:
                        damage = 3;
                        AddDamageValue(0.6f);
                        attackSpeedMultiplier = 0.95f;
                        AddAttackSpeedMultiplierValue(-0.003f);
                        SetSpeedSuffix(randomLevel);
                        if (rareItem)
                        {
                            // Rare bonus picked by randomLevel modulo 3; the same 0/1/2 split
                            // (bounce or damage, seeking, a third bonus) recurs in many branches
                            // below.
                            if (randomLevel % 3 == 0)
                            {
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    // The unlockable switch further down reads unlockableType
                                    // after this stage, so the item then also gets the
                                    // ArrowsBouncing bonuses and the 10% cost increase, and
                                    // GetUnlockableName returns the bouncing name.
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    // Items that already hold another unlockable type keep it and
                                    // take extra damage instead.
                                    AddDamageValue(0.2f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                // Seeking is set directly here, without the MultiplyDamage(0.9)
                                // that the ArrowsSeeking unlockable applies.
                                seeking = true;
                            }
                            else
                            {
                                // A flat 0.03 plus a level-scaled amount through the helper.
                                criticalChance += 0.03f;
                                AddCriticalChanceValue(0.003f);
                            }
                        }
                        break;
                }
                break;
            case ElementType.Criticals:
                switch (randomVariation % 2)
                {
                    case 0:
                        damage = 3;
                        // Trace at randomLevel 10, randomVariation 2 (av 0.5, levelBonusOther
                        // 0.5): (0.035 + 0.001) × 0.5 = 0.018, amount 0.982, so damage gains
                        // round(5.106) = 5 and ends at 8.
                        AddDamageValue(1.0f  - (0.035f + 0.002f * av) * levelBonusOther);

                        criticalChance = 0.02f;
                        AddCriticalChanceValue(0.0055f + 0.003f * av);

                        SetCriticalsSuffix(randomLevel);

                        if (rareItem)
                        {
                            criticalChance += 0.02f;
                            criticalsMultiplier += 0.10f;
                            // Grows with level: at randomLevel 10 a rare item gets 0.10 + 0.40 =
                            // +0.50 on criticalsMultiplier.
                            criticalsMultiplier += 0.04f * randomLevel;
                        }
                        break;
                    case 1:
                        damage = 4;
                        AddDamageValue(1.3f - (0.002f * av + 0.003f) * levelBonusOther);

                        criticalChance = 0.04f;
                        AddCriticalChanceValue(0.0045f+0.003f * av);

                        attackSpeedMultiplier = 1.22f;
                        AddAttackSpeedMultiplierValue(-0.005f);

                        SetCriticalsSuffix(randomLevel);

                        if (rareItem)
                        {
                            if (randomLevel % 3 == 0)
                            {
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.25f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                criticalChance += 0.01f;
                                seeking = true;
                            }
                            else
                            {
                                criticalChance += 0.04f;
                                AddDamageValue(0.25f);
                            }
                        }
                        break;
                }
                break;
            case ElementType.Fire:
                switch (randomVariation % 3)
                {
                    case 0:
                        // Fire variants set direct damage to 0 and put their strength into fireDOT
                        // or damageFire.
                        damage = 0;

                        fireDOT = 4;
                        // Trace at randomLevel 10, av 0.5, levelBonusOther 0.5: amount 1.2 − 0.05
                        // − 0.01 = 1.14, and AddFireDOTValue adds round(10 × 1.14 × 0.6) =
                        // round(6.84) = 7, so fireDOT is 11.
                        AddFireDOTValue(1.2f - av * 0.1f - 0.02f * levelBonusOther);

                        // Uses +=, so this adds to whatever criticalChance holds after the base
                        // setup rather than replacing it.
                        criticalChance += 0.01f;
                        AddCriticalChanceValue(0.0015f+av * 0.0015f);

                        attackSpeedMultiplier = 1.34f;
                        AddAttackSpeedMultiplierValue(-0.006f);

                        if (rareItem)
                        {
                            criticalChance += 0.01f;
                            AddCriticalChanceValue(0.002f);
                            fireyExplodingCorpses = true;
                        }
                        break;
                    case 1:
                        damage = 0;

                        damageFire = 3;
                        // Here av shifts weight between direct fire damage and fireDOT: av 1 gives
                        // amounts 0.575 and 0.55, av 0 gives 0.475 and 0.75.
                        AddFireDamageValue(0.475f + av * 0.1f);

                        fireDOT = 3;
                        AddFireDOTValue(0.75f - av * 0.2f);

                        attackSpeedMultiplier = 1.2f;
                        AddAttackSpeedMultiplierValue(-0.004f);

                        if (rareItem)
                        {
                            AddFireDOTValue(0.20f);
                            fireyExplodingCorpses = true;
                            SetExplodingSuffix(randomLevel);
                        }
                        break;
                    default:
                        damage = 0;

                        damageFire = 3;
                        AddFireDamageValue(0.6f - av * 0.1f);

                        fireDOT = 3;
                        AddFireDOTValue(0.6f + av * 0.1f);

                        attackSpeedMultiplier = 1.30f;
                        AddAttackSpeedMultiplierValue(-0.0045f);

                        if (rareItem)
                        {
                            if (randomLevel % 3 == 0)
                            {
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    AddFireDOTValue(0.15f);
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.3f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                AddFireDOTValue(0.3f);
                                seeking = true;
                            }
                            else
                            {
                                AddFireDOTValue(0.2f);
                                fireyExplodingCorpses = true;
                                SetExplodingSuffix(randomLevel);
                            }
                        }
                        break;
                }
                break;
            case ElementType.Ice:
                switch (randomVariation % 3)
                {
                    case 0:
                        damage = 0;
                        // This amount can be small: with av 1 and levelBonusOther 1 it is 0.35 −
                        // 0.2 − 0.02 = 0.13, which adds round(0.676) = 1 damage at level 10.
                        AddDamageValue(0.35f - av * 0.2f - 0.02f * levelBonusOther);

                        damageIce = 3;
                        AddIceDamageValue(0.4f + av * 0.2f);

                        slowDownM = 0.90f;
                        AddSlowDownMultiplierValue(-0.01f);

                        criticalChance += 0.01f;
                        AddCriticalChanceValue(0.002f);

                        if (rareItem)
                        {
                            AddIceDamageValue(0.1f);
                            criticalChance += 0.01f;
                            AddCriticalChanceValue(0.002f);
                        }
                        break;
                    case 1:
                        // This variant never assigns damage, so direct damage keeps whatever the
                        // earlier setup left.
                        damageIce = 3;
                        AddIceDamageValue(0.75f + av * 0.2f);

                        slowDownM = 0.90f;
                        AddSlowDownMultiplierValue(-0.005f);

                        if (rareItem)
                        {
                            AddIceDamageValue(0.1f);
                            AddSlowDownMultiplierValue(-0.01f);
                            SetSlowingSuffix(randomLevel);
                        }
                        break;
                    default:
                        damage = 0;

                        damageIce = 3;
                        AddIceDamageValue(0.7f);

                        attackSpeedMultiplier = 0.9f;
                        AddAttackSpeedMultiplierValue(-0.003f);

                        slowDownM = 0.80f;
                        AddSlowDownMultiplierValue(-0.01f);
                        if (rareItem)
                        {
                            if (randomLevel % 3 == 0)
                            {
                                AddIceDamageValue(0.33f);
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.2f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                AddIceDamageValue(0.33f);
                                seeking = true;
                            }
                            else
                            {
                                // splitShot is added to here, but the ArrowsSplitting branch below
                                // assigns splitShot outright and would replace this bonus.
                                splitShot += 0.2f;
                                AddSplitShot(0.025f);
                            }
                        }
                        break;
                }
                break;
            case ElementType.Death:
                // Death has one base profile for all variations; randomVariation only chooses
                // which rare bonus applies.
                damage = 3;
                AddDamageValue(0.6f - av * 0.1f);

                AddVampirismValue(0.01f + 0.002f*av);

                if (rareItem)
                {
                    switch (randomVariation % 3)
                    {
                        case 0:
                            attackSpeedMultiplier = 0.94f;
                            AddAttackSpeedMultiplierValue(-0.002f);
                            break;
                        case 1:
                            AddDamageValue(0.25f);
                            break;
                        default:
                            criticalChance += 0.02f;
                            AddCriticalChanceValue(0.003f);
                            SetCriticalsSuffix(randomLevel);
                            break;
                    }
                }
                break;
            case ElementType.Poison:
                // Poison has five variants, chosen by randomVariation modulo 5.
                switch (randomVariation % 5)
                {
                    case 0:
                        damage = 2;
                        AddDamageValue(0.25f - av * 0.2f);

                        poisonDOT = 3;
                        AddPoisonDamageValue(0.8f + av * 0.2f);

                        if (rareItem)
                        {
                            // Raises the base by one before the scaled bonus, so a rare item gains
                            // 1 plus round(randomLevel × 0.25 × 0.64) on poisonDOT.
                            poisonDOT++;
                            AddPoisonDamageValue(0.25f);
                            // stun is raised both directly and through AddStunValue; the rounding
                            // at the end of SetupValues applies to the total.
                            stun += 0.04f;
                            AddStunValue(0.002f);
                        }
                        break;
                    case 1:
                        poisonDOT = 4;
                        AddPoisonDamageValue(1.1f + av * 0.2f);

                        criticalChance += 0.04f;
                        AddCriticalChanceValue(0.002f);

                        if (rareItem)
                        {
                            AddPoisonDamageValue(0.25f);
                            criticalChance += 0.02f;
                            AddCriticalChanceValue(0.003f);
                        }
                        break;
                    case 2:
                        poisonDOT = 6;
                        AddPoisonDamageValue(1.33f + av * 0.1f);

                        // The attack speed base depends on av: av 1 gives 1.25, av 0 gives 1.2.
                        attackSpeedMultiplier = 1.2f + av * 0.05f;
                        AddAttackSpeedMultiplierValue(-0.003f);

                        if (rareItem)
                        {
                            AddPoisonDamageValue(0.25f);
                            attackSpeedMultiplier -= 0.15f;
                            AddAttackSpeedMultiplierValue(-0.001f);
                        }
                        break;
                    case 3:
                        damage = 2;
                        AddDamageValue(0.25f);

                        poisonDOT = 3;
                        AddPoisonDamageValue(0.8f);

                        if (rareItem)
                        {
                            AddPoisonDamageValue(0.3f);
                            if (randomLevel % 3 == 0)
                            {
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.2f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                seeking = true;
                            }
                            else
                            {
                                // This rare option trades damage for split shots: at level 10 the
                                // −0.2 adds round(−1.04) = −1 damage, and splitShot is assigned
                                // 0.25 rather than added.
                                AddDamageValue(-0.2f);
                                splitShot = 0.25f;
                                AddSplitShot(0.015f);
                            }
                        }
                        break;
                    case 4:
                        damage = 2;
                        AddDamageValue(0.25f - av*0.2f);

                        poisonDOT = 2;
                        AddPoisonDamageValue(0.82f + av * 0.2f);

                        if (rareItem)
                        {
                            AddPoisonDamageValue(0.25f);
                            // A flat cut to the multiplier, independent of level.
                            attackSpeedMultiplier -= 0.06f;
                            AddAttackSpeedMultiplierValue(-0.003f);
                        }
                        break;
                }
                break;
            case ElementType.Fear:
                switch (randomVariation % 3)
                {
                    case 0:
                        poisonDOT = 5;
                        AddPoisonDamageValue(1.1f - av * 0.2f);

                        panicChance = 0.03f;
                        AddPanicChanceValue(0.0015f + av * 0.002f);
                        SetPanicSuffix(randomLevel);
                        if (rareItem)
                        {
                            // This perk check is separate from ApplyMasteries and gives extra
                            // panic chance to rare items only.
                            if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                            {
                                panicChance += 0.02f;
                            }

                            if (randomLevel % 3 == 0)
                            {
                                panicChance += 0.01f;
                                AddPanicChanceValue(0.0015f);
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.2f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                panicChance += 0.01f;
                                AddPanicChanceValue(0.0015f);
                                seeking = true;
                            }
                            else
                            {
                                splitShot += 0.16f;
                                AddSplitShot(0.025f);
                            }
                        }
                        break;
                    case 1:
                        damage = 1;
                        AddDamageValue(0.23f - av * 0.2f);

                        poisonDOT = 4;
                        AddPoisonDamageValue(0.5f - av * 0.2f);

                        panicChance = 0.03f;
                        AddPanicChanceValue(0.002f);

                        SetPanicSuffix(randomLevel);
                        if (rareItem)
                        {
                            if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                            {
                                panicChance += 0.02f;
                            }
                            attackSpeedMultiplier -= 0.06f;
                            AddPoisonDamageValue(0.33f);
                        }
                        break;
                    default:
                        poisonDOT = 3;
                        AddPoisonDamageValue(1.0f);

                        panicChance = 0.04f;
                        AddPanicChanceValue(0.003f);

                        SetPanicSuffix(randomLevel);
                        if (rareItem)
                        {
                            if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                            {
                                // The default Fear variant uses the perk for plague instead of
                                // panic chance.
                                plague = true;
                            }
                            AddPoisonDamageValue(0.33f);
                        }
                        break;
                }
                break;
            case ElementType.TastyPoison:
                switch (randomVariation % 2)
                {
                    case 0:
                        poisonDOT = 4;
                        AddPoisonDamageValue(1.1f - av * 0.2f);

                        tastyPoisonChance = 0.03f;
                        AddTastyPoisonChanceValue(0.0015f + av * 0.002f);

                        if (rareItem)
                        {
                            AddTastyPoisonChanceValue(0.0015f);

                            if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                            {
                                plague = true;
                            }
                        }
                        // Both TastyPoison variants set their suffix after the rare block, while
                        // the Fear variants set theirs before it.
                        SetTastySuffix(randomLevel);
                        break;
                    case 1:
                        damage = 1;
                        AddDamageValue(0.3f - av * 0.2f);

                        poisonDOT = 4;
                        AddPoisonDamageValue(0.5f - av * 0.2f);

                        tastyPoisonChance = 0.03f;
                        AddTastyPoisonChanceValue(0.004f);

                        if (rareItem)
                        {
                            if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects))
                            {
                                tastyPoisonChance += 0.02f;
                            }
                            if (randomLevel % 3 == 0)
                            {
                                AddPoisonDamageValue(0.25f);
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    AddDamageValue(0.2f);
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                AddPoisonDamageValue(0.25f);
                                seeking = true;
                            }
                            else
                            {
                                splitShot += 0.2f;
                                AddSplitShot(0.025f);
                            }
                        }
                        SetTastySuffix(randomLevel);
                        break;
                }
                break;
            case ElementType.Ethereal:
                switch (randomVariation % 4)
                {
                    case 0:
                        damageEthereal = 3;
                        AddEtherealDamageValue(1.1f - av * 0.1f);

                        weakenChance += 0.03f;
                        AddWeakenChanceValue(0.007f + 0.035f * av);
                        if (rareItem)
                        {
                            AddEtherealDamageValue(0.2f);
                            if (randomLevel % 3 == 0)
                            {
                                if (unlockableType == UnlockableType.Arrows)
                                {
                                    unlockableType = UnlockableType.ArrowsBouncing;
                                }
                                else
                                {
                                    // Only items whose type is not plain Arrows get ghost-arrow
                                    // growth here: 0.07 plus 0.033 per level, e.g. 0.07 + 0.33 =
                                    // 0.40 at level 10.
                                    ghostArrowsM += 0.07f;
                                    ghostArrowsM += 0.033f * randomLevel;
                                }
                            }
                            else if (randomLevel % 3 == 1)
                            {
                                seeking = true;
                            }
                            else
                            {
                                criticalChance += 0.05f;
                                AddCriticalChanceValue(0.003f);
                            }
                        }
                        break;
                    case 1:
                        damage = 0;
                        AddDamageValue(0.5f - av * 0.3f);

                        damageEthereal = 4;
                        AddEtherealDamageValue(0.5f + av * 0.2f);

                        ghostArrowsM += 0.10f;
                        // Trace at randomLevel 10, av 0.5: adds 0.10 + 0.33 + 0.08 = 0.51 to
                        // ghostArrowsM, plus a further 0.08 if rare.
                        ghostArrowsM += 0.033f * randomLevel + 0.016f * randomLevel * av;
                        if (rareItem)
                        {
                            ghostArrowsM += 0.08f;
                            AddEtherealDamageValue(0.4f);
                        }
                        break;
                    case 2:
                        damageEthereal = 3;
                        AddEtherealDamageValue(1.0f - av*0.1f);

                        weakenChance += 0.03f;
                        AddWeakenChanceValue(0.012f + 0.035f * av);
                        if (rareItem)
                        {
                            // Even levels get more weaken chance and ethereal damage, odd levels
                            // get seeking and ethereal damage.
                            if (randomLevel % 2 == 0)
                            {
                                AddEtherealDamageValue(0.2f);
                                weakenChance += 0.03f;
                                AddWeakenChanceValue(0.012f + 0.035f * av);
                            }
                            else if (randomLevel % 2 == 1)
                            {
                                seeking = true;
                                AddEtherealDamageValue(0.2f);
                            }
                        }
                        break;
                    default:
                        damage = 0;
                        AddDamageValue(0.40f + av * 0.2f);

                        damageEthereal = 4;
                        AddEtherealDamageValue(0.8f - av * 0.3f);

                        ghostArrowsM += 0.08f;
                        ghostArrowsM += 0.033f * randomLevel + 0.016f * randomLevel * av;

                        if (rareItem)
                        {
                            ghostArrowsM += 0.10f;
                            ghostArrowsM += 0.02f * randomLevel;
                            AddEtherealDamageValue(0.1f);
                        }
                        break;
                }
                // Runs after every Ethereal variant and rounds ghostArrowsM up to two decimals,
                // e.g. 0.5133 → ceil(51.33) = 52 → 0.52.
                ghostArrowsM = Mathf.Ceil(ghostArrowsM * 100) * 0.01f;
                break;
            case ElementType.Lightning:
                // Lightning has one profile for all variations; rare adds level-scaled speed and
                // damage.
                damage = 3;
                AddDamageValue(0.85f - av*0.1f);

                AddStunValue(0.002f + 0.002f * av);
                attackSpeedMultiplier = 0.92f;
                AddAttackSpeedMultiplierValue(-0.005f);

                if (rareItem)
                {
                    AddAttackSpeedMultiplierValue(-0.003f);
                    AddDamageValue(0.15f);
                }
                // Lightning calls SetStunSuffix, not the SetLightningSuffix override below.
                SetStunSuffix(randomLevel);
                break;
            default:
                // Elements not listed above get a plain level formula, assigned rather than added:
                // at randomLevel 10 damage is 7 + round(8.7) = 16 and criticalChance is 0.10.
                damage = 7 + (int)Mathf.Round(randomLevel * 0.87f);
                criticalChance = 0.01f * randomLevel;
                break;
        }

        // Unlockables
        switch (unlockableType)
        {
            // Second stage. It runs after the element stage so it sees any switch to
            // ArrowsBouncing made there; plain Arrows get no change.
            case UnlockableType.Arrows:
                break;
            case UnlockableType.ArrowsBouncing:
                // Variant chosen by randomVariation modulo 3. Only the default variant gives chain
                // to non-rare items, and chain is only added to here, so element-stage values are
                // kept.
                switch (randomVariation % 3)
                {
                    case 0:
                        if (rareItem)
                        {
                            chain += 0.5f;
                        }
                        break;
                    case 1:
                        if (rareItem)
                        {
                            criticalChance += 0.07f;
                            AddCriticalChanceValue(0.004f);
                        }
                        break;
                    default:
                        chain += 0.4f;

                        if (rareItem)
                        {
                            chain += 0.2f;
                            AddChainShot(0.015f);
                        }
                        break;
                }
                // Cost rises 10% and the cast truncates toward zero: cost 95 gives 104.5 → 104.
                cost = (int)(cost * 1.1f);
                break;
            case UnlockableType.ArrowsSeeking:
                // Passes 0.9 to MultiplyDamage, sets seeking, and raises cost by 20%, e.g. 100 →
                // 120.
                MultiplyDamage(0.9f);
                seeking = true;
                cost = (int)(cost * 1.2f);
                break;
            case UnlockableType.ArrowsSplitting:
                switch (randomVariation % 3)
                {
                    case 0:
                        // Each splitting variant assigns splitShot, replacing any element-stage
                        // split bonus, and pairs it with its own MultiplyDamage factor; the third
                        // variant also adds 0.22 to the attack speed multiplier.
                        splitShot = 0.5f;
                        AddSplitShot(0.02f);
                        MultiplyDamage(0.6f);
                        if (rareItem)
                        {
                            AddSplitShot(0.015f);
                        }
                        break;
                    case 1:
                        splitShot = 0.4f;
                        AddSplitShot(0.015f);
                        MultiplyDamage(0.72f);

                        if (rareItem)
                        {
                            AddSplitShot(0.015f);
                        }
                        break;
                    default:
                        splitShot = 0.65f;
                        AddSplitShot(0.02f);
                        MultiplyDamage(0.85f);
                        // Added, not assigned, so it raises whatever multiplier the element stage
                        // set.
                        attackSpeedMultiplier += 0.22f;
                        AddAttackSpeedMultiplierValue(-0.004f);

                        if (rareItem)
                        {
                            attackSpeedMultiplier -= 0.14f;
                            AddAttackSpeedMultiplierValue(-0.0015f);
                        }
                        break;
                }
                break;
            case UnlockableType.ArrowsPenetrating:
                // Both variants assign chain, replacing any element-stage chain. Non-rare items
                // pass a factor below 1 to MultiplyDamage, while rare variant 0 passes 1.1 and
                // rare variant 1 passes none.
                switch (randomVariation % 2)
                {
                    case 1:
                        chain = 0.8f;
                        AddChainShot(0.07f);

                        if (rareItem)
                        {
                            chain += 0.6f;
                        }
                        else
                        {
                            MultiplyDamage(0.74f);
                        }
                        break;
                    case 0:
                        chain = 0.5f;
                        AddChainShot(0.05f);
                        if (rareItem)
                        {
                            chain += 0.8f;
                            MultiplyDamage(1.1f);
                        }
                        else
                        {
                            MultiplyDamage(0.9f);
                        }
                        break;
                }
                break;
            default:
                break;
        }

        // Rounds stun up to two decimals after both stages, e.g. 0.0415 → ceil(4.15) = 5 → 0.05,
        // so any positive stun becomes at least 0.01.
        stun = Mathf.Ceil(stun * 100) * 0.01f;

    }

    /// <summary>
    /// The first switch returns fixed names for the four special types and a generic "&lt;type&gt;s
    /// of &lt;element&gt;" text for other types. Only plain Arrows falls through to the second
    /// switch, which builds names such as "Arrows of Fire" from the enum names and substitutes
    /// PRECISION, FORCE or INTIMIDATION for Criticals, Lightning and Fear.
    /// </summary>
    protected override string GetUnlockableName()
    {
        switch (unlockableType)
        {
            case UnlockableType.ArrowsBouncing:
                return "BOUNCING ARROWS";
            case UnlockableType.Arrows:
                break;
            case UnlockableType.ArrowsPenetrating:
                return "PIERCING ARROWS";
            case UnlockableType.ArrowsSeeking:
                return "SEEKING ARROWS";
            case UnlockableType.ArrowsSplitting:
                return "SPLITTING ARROWS";
            default:
                return unlockableType + "s of " + elementType;
        }

        switch (elementType)
        {
            case ElementType.Physical:
                return unlockableType + " of " + elementType;
            case ElementType.Fire:
                return unlockableType + " of " + elementType;
            case ElementType.Ethereal:
                return unlockableType + " of " + elementType;
            case ElementType.Criticals:
                return unlockableType + " of PRECISION";
            case ElementType.Lightning:
                return unlockableType + " of FORCE";
            case ElementType.Ice:
                return unlockableType + " of " + elementType;
            case ElementType.Poison:
                return unlockableType + " of " + elementType;
            case ElementType.Fear:
                return unlockableType + " of INTIMIDATION";
            case ElementType.TastyPoison:
                return unlockableType + " of " + elementType;
            default:
                return unlockableType + "s of " + elementType;
        }
    }

    /// <summary>
    /// Each level-scaled helper rounds randomLevel × amount × factor to an int and adds it: 0.52
    /// for direct, fire and ice damage, 0.57 for ethereal, 0.64 for poison and 0.6 for fire DOT.
    /// Rounding happens per call, so splitting a bonus changes totals: at level 1,
    /// AddDamageValue(0.95) and AddDamageValue(0.15) each add 0, while one call with 1.1 adds
    /// round(0.572) = 1. Negative amounts lower the stat.
    /// </summary>
    protected override void AddDamageValue(float amount)
    {
        damage += (int)Mathf.Round(randomLevel * amount * 0.52f);
    }

    protected override void AddFireDamageValue(float amount)
    {
        damageFire += (int)Mathf.Round(randomLevel * amount * 0.52f);
    }
    protected override void AddIceDamageValue(float amount)
    {
        damageIce += (int)Mathf.Round(randomLevel * amount * 0.52f);
    }
    protected override void AddEtherealDamageValue(float amount)
    {
        // Uses the larger 0.57 factor: at level 10 an amount of 1.05 adds round(5.985) = 6.
        damageEthereal += (int)Mathf.Round(randomLevel * amount * 0.57f);
    }
    protected override void AddPoisonDamageValue(float amount)
    {
        // Every AddPoisonDamageValue call, including those in ApplyMasteries, lands on poisonDOT.
        poisonDOT += (int)Mathf.Round(randomLevel * amount * 0.64f);
    }
    protected override void AddFireDOTValue(float amount)
    {
        fireDOT += (int)Mathf.Round(randomLevel * amount * 0.6f);
    }
    /// <summary>
    /// Bands are checked in order, so each level takes the first band it fits: up to 2, 3–6, 7–11,
    /// 12–15, 16–19. From level 20 the suffix is left as it was and " JUGGERNAUT" is appended to
    /// the current itemPrefix, so the result depends on the prefix already set, and each further
    /// call appends again.
    /// </summary>
    protected override void SetLightningSuffix(int level)
    {
        if      (level <=  2) { itemSuffix = "OF CLOUT"; }
        else if (level <=  6) { itemSuffix = "OF DIRECTNESS"; }
        else if (level <= 11) { itemSuffix = "OF MOMENTUM"; }
        else if (level <= 15) { itemSuffix = "OF FORCE"; }
        else if (level <= 19) { itemSuffix = "OF VIOLENCE"; }
        else { itemPrefix = itemPrefix + " JUGGERNAUT"; }
        // Marked as set in every band, including the one that only changes the prefix.
        itemSuffixNotSet = false;
    }

    /// <summary>
    /// Picks a quality band by level (up to 1, 2–4, 5–7, 8–11, 12–15, 16–19, 20–23, 24 and above)
    /// and a word in it by randomVariation modulo 5. Example: level 9 with randomVariation 7 falls
    /// in band 8–11, and 7 % 5 = 2 gives SHARP. Because randomVariation also picks the element and
    /// unlockable variants, the prefix word is tied to those choices.
    /// </summary>
    protected override void SetPrefix(int level)
    {
        if (level <= 1)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "ROTTEN";
                    break;
                case 1:
                    itemPrefix = "CRACKED";
                    break;
                case 2:
                    itemPrefix = "BRITTLE";
                    break;
                case 3:
                    itemPrefix = "DAMAGED";
                    break;
                default:
                    itemPrefix = "FLETCHLESS";
                    break;
            }
        }
        else if (level <= 4)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "CROOKED";
                    break;
                case 1:
                    itemPrefix = "DULL";
                    break;
                case 2:
                    itemPrefix = "BENT";
                    break;
                case 3:
                    itemPrefix = "BLUNT";
                    break;
                default:
                    itemPrefix = "SKEW";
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
                    itemPrefix = "FINE";
                    break;
                case 1:
                    itemPrefix = "STRAIGHT";
                    break;
                case 2:
                    itemPrefix = "SHARP";
                    break;
                case 3:
                    itemPrefix = "SOLID";
                    break;
                default:
                    itemPrefix = "KEEN";
                    break;
            }
        }
        else if (level <= 15)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "TRUE";
                    break;
                case 1:
                    itemPrefix = "SPECIAL";
                    break;
                case 2:
                    itemPrefix = "SHARP-EYED";
                    break;
                case 3:
                    itemPrefix = "EAGLE-EYED";
                    break;
                default:
                    itemPrefix = "FIERCE";
                    break;
            }
        }
        else if (level <= 19)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    itemPrefix = "BANEFUL";
                    break;
                case 1:
                    itemPrefix = "MURDEROUS";
                    break;
                case 2:
                    itemPrefix = "FATAL";
                    break;
                case 3:
                    itemPrefix = "DEADLY";
                    break;
                default:
                    itemPrefix = "LETHAL";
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
                    itemPrefix = "MARVELOUS";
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
    /// Builds the description once and caches it: the localized unlockable name, a newline, then
    /// the text stored under the name plus " D". Names of one character or fewer log an error
    /// instead. The flag is raised in both cases, so the error is logged once and later calls
    /// return whatever unlockableDescription holds.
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
                Debug.LogError("Ring " + this.name + " does not have a description code!");
            }

            unlockableDescriptionSet = true;
        }
        return unlockableDescription;
    }
}
