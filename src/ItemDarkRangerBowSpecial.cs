/*
 * Defines a bow whose stats combine two element types. SetupValues clears the item and, without
 * calling the parent's per-element setup, runs AddElementValues for elementType and then for
 * elementTypeSecondary, so both contributions stack on the same fields. It then calls
 * ModifyValuesBy(0.66) once on the combined result. The name gets a SPECIAL prefix, a prefix from
 * the primary element and a suffix from the secondary one. The parent's level-scaling helpers,
 * such as AddDamageMultiplierValue, do the scaling, and LoadUnlocked requires both elements to be
 * unlocked.
 */
using UnityEngine;

public class ItemDarkRangerBowSpecial : ItemDarkRangerBowRandom
{
    /// <summary>
    /// Second element: it is fed to AddElementValues after the primary, picks the suffix, and must
    /// also be unlocked for LoadUnlocked to return true.
    /// </summary>
    public ElementType elementTypeSecondary;

    public ItemDarkRangerBowSpecial()
    {
    }

    /// <summary>
    /// Unlike the parent override, this one never calls base.SetupValues and has no rareItem
    /// handling, so stats come from ClearValues, the two AddElementValues calls and ModifyValuesBy.
    /// </summary>
    protected override void SetupValues()
    {
        ClearValues();

        AddElementValues(elementType);
        // If both element fields hold the same type, that element's += and helper additions are
        // applied twice.
        AddElementValues(elementTypeSecondary);
        // Runs once, after both elements have contributed.
        ModifyValuesBy(0.66f);

        // The prefix and suffix are reset and itemSuffixNotSet raised before naming; the prefix is
        // then set to SPECIAL before SetPrefix(elementType, randomLevel), a two-argument overload
        // distinct from the level-only SetPrefix in the parent.
        this.itemPrefix = string.Empty;
        this.itemSuffix = string.Empty;
        this.itemSuffixNotSet = true;
        
        this.itemPrefix = "SPECIAL";
        SetPrefix(this.elementType, this.randomLevel);
        SetSuffix(this.elementTypeSecondary, this.randomLevel);
    }

    /// <summary>
    /// Mirrors the parent's element branches but only adds to fields, through +=, -= and the Add
    /// helpers, instead of assigning bases such as damageMultiplier = 1, so two calls accumulate.
    /// It sets no suffix and ignores rareItem. The exceptions are the Ethereal rounding step and
    /// the default branch, which assign their fields outright.
    /// </summary>
    protected void AddElementValues(ElementType eType)
    {
        // Uses the same formula as the parent: 1 at variation 0, 0.5 at variation 2.
        float penaltyModifier = 1f - (float)randomVariation * 0.25f;
        switch (eType)
        {
            case ElementType.Physical:
                switch (randomVariation)
                {
                    case 0:
                        AddDamageMultiplierValue(0.03f);
                        break;

                    case 1:
                        AddDamageMultiplierValue(0.021f);
                        attackSpeedMultiplier -= 0.02f - (float)randomVariation * 0.03f;
                        AddAttackSpeedMultiplierValue(-0.001f);
                        break;

                    case 2:
                        AddDamageMultiplierValue(0.03f);
                        break;

                    case 3:
                        AddDamageMultiplierValue(0.028f);
                        attackSpeedMultiplier -= 0.02f;
                        AddAttackSpeedMultiplierValue(-0.001f);
                        break;

                    default:
                        AddDamageMultiplierValue(0.027f);
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.0015f);
                        break;
                }
                break;

            case ElementType.Fire:
                switch (randomVariation % 2)
                {
                    case 0:
                        AddDamageMultiplierValue(0.032f);
                        attackSpeedMultiplier -= 0.02f;
                        AddAttackSpeedMultiplierValue(-0.004f);
                        break;

                    case 1:
                        AddDamageMultiplierValue(0.032f);
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.0045f);
                        break;

                    default:
                        AddDamageMultiplierValue(0.0315f);
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.0035f);
                        break;
                }
                break;

            case ElementType.Ice:
                switch (randomVariation % 2)
                {
                    case 0:
                        // war
                        attackSpeedMultiplier += 0.02f;
                        AddDamageMultiplierValue(0.033f - 0.002f * penaltyModifier);
                        // Added rather than assigned, and without the parent's 1.05 starting
                        // value: level 10 at variation 0 adds 0.05 + 0.2 + 0.3 = 0.55.
                        comboGainMultiplier += 0.05f + (float)randomLevel * 0.02f + 0.03f * (float)randomLevel * penaltyModifier;
                        break;

                    default:
                        // mage
                        damageMultiplier += 0.02f;
                        AddDamageMultiplierValue(0.034f - 0.002f * penaltyModifier);
                        manaRegen += (int)(1f + (float)randomLevel * 0.2f + 0.09f * (float)randomLevel * penaltyModifier);
                        break;
                }
                break;

            case ElementType.Death:
                // Death variants write to auraVampirism directly and also call AddVampirismValue;
                // only the vampirism arm lowers damageMultiplier.
                switch (randomVariation % 3)
                {
                    case 0:
                        // speed
                        auraVampirism += 0.004f;
                        AddVampirismValue(0.0015f);
                        attackSpeedMultiplier -= 0.02f;
                        AddAttackSpeedMultiplierValue(-0.0025f);
                        break;
                    case 1:
                        // vampirism
                        damageMultiplier -= 0.1f;
                        AddDamageMultiplierValue(0.036f - 0.01f * penaltyModifier);
                        auraVampirism += 0.005f;
                        AddVampirismValue(0.0015f + 0.001f * penaltyModifier);
                        break;
                    default:
                        auraVampirism += 0.003f;
                        AddVampirismValue(0.0011f);
                        break;
                }
                break;

            case ElementType.Poison:
            case ElementType.Fear:
                // Poison and Fear use modulo 3 here; remainder 2 gives panic chance only, with no
                // damage or speed change.
                switch (randomVariation % 3)
                {
                    case 0:
                        AddDamageMultiplierValue(0.034f);
                        panicChance += 0.02f;
                        AddPanicChanceValue(0.002f + 0.0015f * penaltyModifier);
                        break;

                    case 1:
                        AddDamageMultiplierValue(0.033f);
                        attackSpeedMultiplier -= 0.02f;
                        AddAttackSpeedMultiplierValue(-0.002f);
                        panicChance += 0.01f;
                        AddPanicChanceValue(0.002f + 0.0015f * penaltyModifier);
                        break;
                    case 2:
                        panicChance += 0.04f;
                        AddPanicChanceValue(0.002f + 0.0015f * penaltyModifier);
                        break;
                }
                break;

            case ElementType.Ethereal:
                switch (randomVariation % 3)
                {
                    case 0:
                        AddDamageMultiplierValue(0.034f - 0.0075f * penaltyModifier);
                        ghostArrowsM += 0.10f;
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        break;
                    case 1:
                        // speed
                        AddDamageMultiplierValue(0.037f - 0.008f * penaltyModifier);
                        ghostArrowsM += 0.10f;
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        attackSpeedMultiplier -= 0.02f;
                        AddAttackSpeedMultiplierValue(-0.0025f);
                        break;
                    default:
                        // weaken
                        damageMultiplier += 0.02f;
                        AddDamageMultiplierValue(0.034f - 0.01f * penaltyModifier);
                        ghostArrowsM += 0.10f;
                        ghostArrowsM += 0.04f * (float)randomLevel + 0.02f * (float)randomLevel * penaltyModifier;
                        weakenChance += 0.05f;
                        AddWeakenChanceValue(0.007f);
                        break;
                }
                // Rounds ghostArrowsM up to a hundredth after this element's additions; when both
                // elements are Ethereal, the second call rounds the combined total again.
                ghostArrowsM = Mathf.Ceil(ghostArrowsM * 100f) * 0.01f;
                break;

            case ElementType.Criticals:
                switch (randomVariation % 3)
                {
                    case 0:
                        // crit
                        AddDamageMultiplierValue(0.033f - 0.005f * penaltyModifier);
                        criticalChance += 0.04f;
                        AddCriticalChanceValue(0.0025f + 0.001f * penaltyModifier);
                        break;
                    case 1:
                        AddDamageMultiplierValue(0.033f - 0.005f * penaltyModifier);
                        AddCriticalChanceValue(0.0025f + 0.002f * penaltyModifier);
                        criticalChance += 0.04f;
                        break;
                    case 2:
                        // speed
                        AddDamageMultiplierValue(0.032f - 0.005f * penaltyModifier);
                        criticalChance += 0.1f;
                        AddCriticalChanceValue(0.0035f + 0.002f * penaltyModifier);
                        attackSpeedMultiplier -= 0.05f;
                        AddAttackSpeedMultiplierValue(-0.0015f);
                        break;
                }
                break;

            case ElementType.Lightning:
                switch (randomVariation)
                {
                    case 0:
                        // War: Knockback
                        AddDamageMultiplierValue(0.032f);
                        knockBack += 0.03f;
                        AddKnockBackValue(0.012f);
                        break;

                    case 1:
                        // Major Stun, Mid Speed
                        AddDamageMultiplierValue(0.031f);
                        stun += 0.02f;
                        AddStunValue(0.005f);
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.003f);
                        break;

                    case 2:
                        // Mid Kback, Speed
                        AddDamageMultiplierValue(0.031f);
                        knockBack += 0.02f;
                        AddKnockBackValue(0.008f);
                        attackSpeedMultiplier -= 0.03f;
                        AddAttackSpeedMultiplierValue(-0.004f);
                        break;

                    case 3:
                        // Hunter: Stun
                        AddDamageMultiplierValue(0.033f);
                        stun += 0.02f;
                        AddStunValue(0.008f);
                        break;

                    default:
                        // Minor Kback, Major Dmg
                        AddDamageMultiplierValue(0.028f);
                        knockBack += 0.02f;
                        AddKnockBackValue(0.007f);
                        break;
                }
                break;
            default:
                // These are assignments. If the unlisted element is the secondary, criticalChance
                // from a Criticals primary is overwritten; if it is the primary, the secondary's
                // additions stack on top.
                damage = 1 + (int)Mathf.Round((float)randomLevel * 0.87f);
                criticalChance = 0.01f * (float)randomLevel;
                break;
        }
    }

    /// <summary>
    /// Requires both element types to be unlocked for this unlockableType; if either one is locked,
    /// the item stays locked.
    /// </summary>
    protected override bool LoadUnlocked()
    {
        return ContentController.IsUnlocked(this.unlockableType, elementType) && ContentController.IsUnlocked(this.unlockableType, elementTypeSecondary);
    }
}
