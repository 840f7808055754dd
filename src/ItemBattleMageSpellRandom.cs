/*
 * Works out the stats, name prefix and damage estimate of a randomly rolled mage spell item from
 * its element, variation, level, rarity and unlockable type. SetupValues clears the values and
 * lets the base class set up its part. It then assigns per-element base stats and scales them
 * through the Add*Value overrides, each of which multiplies an amount by randomLevel and a
 * per-stat factor. ApplyMasteries adds element bonuses that depend on whether the matching mastery
 * perk is unlocked. GetDamageAmount folds the resulting fields into one number, and SetPrefix
 * picks a name word from the level tier and variation.
 */
using UnityEngine;

[System.Serializable]
public class ItemBattleMageSpellRandom : ItemBattleMage
{

    /// <summary>
    /// Adds element bonuses on top of the current stats, and every branch builds on the values
    /// already there, so a second call compounds them. The perk state is read from
    /// ContentController at call time. Elements other than Ethereal, Fire and Ice fall to default
    /// and are left unchanged.
    /// </summary>
    protected override void ApplyMasteries(ElementType eType)
    {
        // Five percent per level, so level 10 gives 0.5 and level 20 gives 1. Above level 20 the
        // (1 - randomLevelBonus) terms below turn negative.
        float randomLevelBonus = (float) this.randomLevel * 0.05f;

        switch (eType)
        {
            case ElementType.Ethereal:
                if (ContentController.IsUnlocked(PerkType.EtherealMastery))
                {
                    this.splitShot += 1;				
                    this.AddSplitShot(0.01f);
                    this.damageEthereal += 2;
                    
                    if (this.rareItem)
                    {
                        this.splitShot += 0.3f;
                    }
					this.AddEtherealDamageValue(0.3f);

                    if (this.unlockableType == UnlockableType.Book)
                    {
                        this.splitShot += 0.16f;
                        // Even variations trade part of the split-shot bonus for weaken chance,
                        // and odd ones take a larger level-scaled split shot instead. A negative
                        // randomVariation gives a remainder of -1 and lands in the odd branch.
                        if(this.randomVariation % 2 == 0)
                        {
                            this.weakenChance += 0.02f;
							this.AddWeakenChanceValue(0.005f);
                        }
                        else
                        {
                            this.AddSplitShot(0.025f);
                        }
                    }
                    else
                    {
						// Non-Book items get a second ethereal boost that shrinks with level. At
						// level 10 the amount is 0.3 + 0.5 * 0.5 = 0.55, so damageEthereal grows
						// by round(10 * 0.55 * 2.3) = round(12.65) = 13.
						this.AddEtherealDamageValue(0.3f + 0.5f * (1f - randomLevelBonus));
                    }
                }
                else
                {
                    // Without the mastery, Books get more split shot but no flat ethereal damage.
                    // Ethereal damage comes only from the rare bonus, while other items get less
                    // split shot plus ethereal damage.
                    if (this.unlockableType == UnlockableType.Book)
                    {
                        this.splitShot += 0.75f;				
                        this.AddSplitShot(0.01f);
                        
                        if (this.rareItem)
                        {
                            this.splitShot += 0.3f;
							this.AddEtherealDamageValue(0.5f);
                        }
                    }
                    else
                    {
                        this.splitShot += 0.55f;				
                        this.AddSplitShot(0.013f);
                        this.damageEthereal += 1;
                        
                        this.AddEtherealDamageValue(0.2f + 0.5f * (1f - randomLevelBonus));

                        if (this.rareItem)
                        {
                            this.splitShot += 0.7f;
                        }
                    }
                }
                break;
            case ElementType.Fire:
                if (ContentController.IsUnlocked(PerkType.FireMastery))
                {
                    // Books take the 1.4 scaling and also gain exploding corpses and a fire DOT
                    // bonus before the scaling.
                    if(this.unlockableType == UnlockableType.Book)
                    {
                        this.fireyExplodingCorpses = true;
                        this.AddFireDOTValue(0.4f);

                        // Only the first matching stat is boosted. An item with any knockback
                        // never reaches the area branch, even if its aOEMultiplier is above 1, and
                        // only items with neither get the larger fire DOT multiplier.
                        if(this.knockBack > 0.00f)
                        {
                            this.knockBack += 0.05f;
                            // Ceil(x * 140) / 100 scales by 1.4 and rounds up to the hundredth.
                            // For example, knockBack 0.08 becomes 0.13, then Ceil(18.2) = 19,
                            // giving 0.19.
                            this.knockBack = (Mathf.Ceil(this.knockBack * 140f)) / 100;
                            // The product is rounded up before the int cast, so any positive
                            // fireDOT gains at least 1: 10 becomes 11 and 3 becomes Ceil(3.3) = 4.
                            this.fireDOT = (int) (Mathf.Ceil((float)this.fireDOT * 1.1f));
                        }
                        else if(this.aOEMultiplier > 1.00f)
                        {
                            this.aOEMultiplier += 0.02f;
                            this.aOEMultiplier = (Mathf.Ceil(this.aOEMultiplier * 140f)) / 100;
                            this.fireDOT = (int)(Mathf.Ceil((float)this.fireDOT * 1.1f));
                        }
                        else
                        {
                            this.fireDOT = (int) (Mathf.Ceil((float)this.fireDOT * 1.4f));
                        }
                    }
                    else
                    {
                        // Non-Book items follow the same priority as Books but with the smaller
                        // 1.3 scale and smaller flat increments.
                        if (this.knockBack > 0.00f)
                        {
                            this.knockBack += 0.03f;
                            this.knockBack = (Mathf.Ceil(this.knockBack * 130f)) / 100;
                            this.fireDOT = (int)(Mathf.Ceil((float)this.fireDOT * 1.1f));
                        }
                        else if (this.aOEMultiplier > 1.00f)
                        {
                            this.aOEMultiplier += 0.02f;
                            this.aOEMultiplier = (Mathf.Ceil(this.aOEMultiplier * 130f)) / 100;
                            this.fireDOT = (int)(Mathf.Ceil((float)this.fireDOT * 1.1f));
                        }
                        else
                        {
                            // The level-scaled DOT is added before the multiply, so the 1.33
                            // factor applies to it as well.
                            this.AddFireDOTValue(0.1f);
                            this.fireDOT = (int) (Mathf.Ceil((float)this.fireDOT * 1.33f));
                        }
                    }
                }
                else
                {
                    // Without the mastery only Books change, and the variation's parity picks
                    // exploding corpses or extra fire DOT.
                    if(this.unlockableType == UnlockableType.Book)
                    {
                        if(this.randomVariation % 2 == 0)
                        {
                            this.fireyExplodingCorpses = true;
                        }
                        else
                        {
                            this.AddFireDOTValue(0.4f);
                        }
                    }
                }

                break;
            case ElementType.Ice:
                if (ContentController.IsUnlocked(PerkType.IceMastery))
                {
                    // Every item gets the flat ice damage under the mastery. Books also get larger
                    // level-scaled ice damage and slow-down values plus an ice aura.
                    this.damageIce += 2;
                    if (this.unlockableType == UnlockableType.Book)
                    {
                        this.AddIceDamageValue(0.3f);
                        // Slow-down adjustments are passed as negative amounts everywhere in this
                        // class.
                        this.AddSlowDownMultiplierValue(-0.009f);
						this.AddIceAuraValue(0.008f);
                    }
                    else
                    {
                        this.AddIceDamageValue(0.15f);
                        this.AddSlowDownMultiplierValue(-0.005f);
                    }
                }
                else
                {
                    if (this.unlockableType == UnlockableType.Book)
                    {
                        this.AddIceDamageValue(0.15f);
                        this.AddSlowDownMultiplierValue(-0.005f);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Order matters: ClearValues runs first, then base.SetupValues, then the element switch. Plain
    /// assignments such as damage = 9 replace whatever the base left, while += lines and Add*Value
    /// calls build on it. The damage and DOT Add calls reach the overrides at the end of this
    /// class, so they use its per-stat factors.
    /// </summary>
    protected override void SetupValues()
    {
        this.ClearValues();

        base.SetupValues();

        // Falls by 0.25 per variation: 0 gives 1, 1 gives 0.75, 3 gives 0.25 and 4 gives 0, and
        // above 4 it is negative. Death, Poison and Ethereal switch on a remainder but use this
        // full-variation bonus. For example, Death variations 0 and 3 pick the same case with
        // bonuses 1 and 0.25.
        float randomVariationBonus = 1f - ((float)this.randomVariation * 0.25f);
        // Same formula as in ApplyMasteries. Here only Poison's second case uses it.
        float randomLevelBonus = (float) this.randomLevel * 0.05f;

        switch (this.elementType)
        {
            case ElementType.Physical:
                // Variation 0 and the default case (4 and above, or negative) produce identical
                // stats.
                switch(this.randomVariation)
                {
                    case 0:
                        this.damage = 9;
                        AddDamageValue(1f);
                        this.criticalChance = 0.1f;
						AddCriticalChanceValue(0.006f);
                        if(this.rareItem)
                        {
                            this.criticalChance = 0.10f;
							AddCriticalChanceValue(0.006f);
                        }
                        break;
                    case 1:
                        this.damage = 10;
                        AddDamageValue(1.2f);
                        if(this.rareItem)
                        {
                            AddDamageValue(0.4f);
                        }
                        break;
                    case 2:
                        this.damage = 9;
                        AddDamageValue(1f);
                        this.knockBack += 0.03f;
						AddKnockBackValue(0.025f);
                        if (this.rareItem)
                        {
                            this.damage += 2;
							AddDamageValue(0.4f);
                        }
                        break;
                    case 3:
                        this.damage = 10;
                        AddDamageValue(1.1f);
                        if (this.rareItem)
                        {
                            this.chain += 0.60f;
							AddChainShot(0.02f);
                        }
                        break;
                    default:
                        this.damage = 9;
                        AddDamageValue(1f);
                        this.criticalChance = 0.1f;
						AddCriticalChanceValue(0.006f);
                        if (this.rareItem)
                        {
                            this.criticalChance = 0.10f;
							AddCriticalChanceValue(0.006f);
                        }
                        break;
                }
                break;
            case ElementType.Fire:
                switch(this.randomVariation)
                {
                    case 0:
                        // Worked at level 10: AddFireDOTValue(0.61) adds round(10 * 0.61 * 2.67) =
                        // round(16.287) = 16, so fireDOT ends at 19.
                        this.fireDOT = 3;
                        AddFireDOTValue(0.61f);
                        this.damageFire = 6;	
                        AddFireDamageValue(0.5f);
                        
                        if(this.unlockableType == UnlockableType.Book)
                        {
                            // Book items of this variation become area spells with a 1.1
                            // multiplier and the area suffix. Rare Books extend both the DOT and
                            // the area.
                            SetAreaFireSuffix(this.randomLevel);
                            this.aOEMultiplier = 1.1f;
							AddAOEMultiplierValue(0.015f);
                            
                            if (this.rareItem)
                            {
                                AddFireDOTValue(0.4f);
                                AddAOEMultiplierValue(0.015f);
                            }
                        }
                        else
                        {
                            if (this.rareItem)
                            {
                                AddFireDOTValue(0.4f);
                            }
                        }
                        break;
                    case 1:
                        this.damage = 3;	
                        AddDamageValue(0.4f);
                        this.damageFire = 3;	
                        AddFireDamageValue(0.23f);
                        this.fireDOT = 4;		
                        AddFireDOTValue(0.5f);
                        
                        // Knockback goes to rare items and to Books. Rare Books get both
                        // increments, and the knockback suffix is set in either branch.
                        if (this.rareItem)
                        {
                            SetKnockbackFireSuffix(this.randomLevel);
                            this.knockBack += 0.05f;
							AddKnockBackValue(0.012f);

                            if (this.unlockableType == UnlockableType.Book)
                            {
                                this.knockBack += 0.03f;
								AddKnockBackValue(0.015f);
                            }
                        }
                        else if (this.unlockableType == UnlockableType.Book)
                        {
                            SetKnockbackFireSuffix(this.randomLevel);
                            this.knockBack += 0.03f;
							AddKnockBackValue(0.015f);
                        }
                        break;
                    case 2:
                        this.damage = 3;		
                        AddDamageValue(0.3f);
                        this.damageFire = 3;	
                        AddFireDamageValue(0.23f);
                        this.fireDOT = 4;		
                        AddFireDOTValue(0.6f);

                        if (this.unlockableType == UnlockableType.Book)
                        {
                            // Unlike variation 1, Books here gain knockback only through the
                            // level-scaled call, with no flat amount added.
                            AddKnockBackValue(0.012f);
                            SetKnockbackFireSuffix(this.randomLevel);
                            if (this.rareItem)
                            {
								AddKnockBackValue(0.017f);
                            }
                        }
                        else
                        {
                            AddFireDOTValue(0.2f);
                            if (this.rareItem)
                            {
                                AddFireDOTValue(0.4f);
                            }
                        }
                        break;
                    case 3:
                        this.damageFire = 3;	
                        AddFireDamageValue(0.3f);
                        this.fireDOT = 7;		
                        AddFireDOTValue(0.7f);
                        if (this.rareItem)
                        {
                            AddFireDOTValue(0.5f);
                        }
                        
                        // Book items of this variation get the area setup whether or not they are
                        // rare. Rarity only adds a small extra area bonus.
                        if(this.unlockableType == UnlockableType.Book)
                        {
                            this.aOEMultiplier = 1.1f;
							AddAOEMultiplierValue(0.015f);
                            SetAreaFireSuffix(this.randomLevel);
                            
                            
                            if (this.rareItem)
                            {
                                AddAOEMultiplierValue(0.005f);
                            }
                        }
                        break;
                    default:
                        this.damageFire = 3;	
                        AddFireDamageValue(0.23f);
                        this.fireDOT = 7;		
                        AddFireDOTValue(0.95f);

                        // Books get knockback with its suffix, while non-Book items get an area
                        // multiplier only when rare.
                        if (this.unlockableType == UnlockableType.Book)
                        {
                            SetKnockbackFireSuffix(this.randomLevel);
                            this.knockBack += 0.04f;
							AddKnockBackValue(0.012f);
                            if (this.rareItem)
                            {
								AddKnockBackValue(0.015f);
                            }
                        }
                        else if (this.rareItem)
                        {
                            this.aOEMultiplier = 1.1f;
							AddAOEMultiplierValue(0.015f);
                        }

                        break;
                }
                break;
            case ElementType.Ice:
                // Each Ice variation sets slowDownM outright and then applies the level-scaled
                // negative adjustment. Rare items deepen that adjustment, except variation 3,
                // which gains chain instead.
                switch(this.randomVariation)
                {
                    case 0:
                        this.damage = 1;		
                        AddDamageValue(0.2f);
                        this.damageIce = 8;		
                        AddIceDamageValue(0.86f);
                        this.slowDownM = 0.9f;	
                        AddSlowDownMultiplierValue(-0.01f);
                        this.criticalChance = 0.1f;
						AddCriticalChanceValue(0.006f);
                        if (this.rareItem)
                        {
                            AddSlowDownMultiplierValue(-0.01f);
                        }
                        break;
                    case 1:
                        this.damageIce = 8;		
                        AddIceDamageValue(0.9f);
                        this.slowDownM = 0.8f;	
                        AddSlowDownMultiplierValue(-0.002f);
                        if (this.rareItem)
                        {
                            AddSlowDownMultiplierValue(-0.012f);
                        }
                        break;
                    case 2:
                        this.damage = 4;
                        AddDamageValue(0.3f);
                        this.damageIce = 5;		
                        AddIceDamageValue(0.7f);
                        this.slowDownM = 0.9f;	
                        AddSlowDownMultiplierValue(-0.0015f);
                        if (this.rareItem)
                        {
                            AddSlowDownMultiplierValue(-0.01f);
                        }
                        break;
                    case 3:
                        this.damage = 5;	
                        AddDamageValue(0.25f);
                        this.damageIce = 3;		
                        AddIceDamageValue(0.7f);
                        this.slowDownM = 0.8f;	
                        AddSlowDownMultiplierValue(-0.003f);
                        if (this.rareItem)
                        {
                            this.chain += 0.60f;
							AddChainShot(0.02f);
                        }
                        break;
                    default:
                        // Sets damage to 0 explicitly, discarding any plain damage the base left.
                        this.damage = 0;		
                        this.damageIce = 8;		
                        AddIceDamageValue(0.92f);
                        this.slowDownM = 0.8f;	
                        AddSlowDownMultiplierValue(-0.006f);
                        if (this.rareItem)
                        {
                            AddSlowDownMultiplierValue(-0.008f);
                        }
                        break;
                }
                break;
            case ElementType.Death:
                // With remainder 3, variation 3 reuses case 0 and variation 4 reuses case 1, but
                // with lower randomVariationBonus values. Default covers remainder 2 and negative
                // variations.
                switch(this.randomVariation % 3)
                {
                    case 0:
                        this.damage = 2;
                        AddDamageValue(0.8f - (randomVariationBonus * 0.3f));
						AddVampirismValue(0.001f + (randomVariationBonus * 0.0015f));
                        break;
                    case 1:
                        this.damage = 3;			
                        // Worked at variation 1, level 10: the bonus is 0.75, so the amount is 1 -
                        // 0.225 = 0.775. That adds round(10 * 0.775 * 2.3) = round(17.825) = 18,
                        // giving damage 21.
                        AddDamageValue(1f - (randomVariationBonus * 0.3f));
                        this.attackSpeedMultiplier = 1.25f;
						AddVampirismValue(0.001f + (randomVariationBonus * 0.002f));
                        break;
                    default:
                        this.damage = 3;			
                        AddDamageValue(1f - (randomVariationBonus * 0.4f));
                        this.attackSpeedMultiplier = 1.33f;
						AddVampirismValue(0.001f + (randomVariationBonus * 0.002f));
                        break;
                }
                
                // The rare vampirism bonus is applied after whichever case ran.
                if(this.rareItem)
                {
					AddVampirismValue(0.001f);
                }
                break;
            case ElementType.Poison:
                // For a non-negative variation the remainder is 0 to 3, all handled by explicit
                // cases. Only a negative randomVariation reaches default.
                switch(this.randomVariation % 4)
                {
                    case 0:
                        this.damage = 2;
                        AddDamageValue(0.5f - (randomVariationBonus * 0.20f));
                        this.poisonDOT = 5;
                        AddPoisonDamageValue(1.0f + (randomVariationBonus * 0.2f));
                        this.attackSpeedMultiplier = 1.26f;	
                        AddAttackSpeedMultiplierValue(-0.002f);
                        if (this.rareItem)
                        {
                            AddStunValue(0.04f);
                        }
                        break;
                    case 1:
                        this.damage = 2;
                        // Only this case also subtracts a level term. At level 10, variation 1,
                        // the amount is 0.5 - 0.15 - 0.025 = 0.325, which adds round(7.475) = 7,
                        // giving damage 9.
                        AddDamageValue(0.5f - (randomVariationBonus * 0.20f) - (randomLevelBonus * 0.05f));
                        this.poisonDOT = 5;
                        AddPoisonDamageValue(0.8f + (randomVariationBonus * 0.2f));
                        this.criticalChance += 0.02f;
						AddCriticalChanceValue(0.004f);
                        if (this.rareItem)
                        {
                            AddStunValue(0.04f);
                        }
                        break;
                    case 2:
                        this.damage = 2;
                        AddDamageValue(0.38f - (randomVariationBonus * 0.2f));
                        this.poisonDOT = 5;
                        AddPoisonDamageValue(0.7f + (randomVariationBonus * 0.2f));
                        this.attackSpeedMultiplier = 0.95f;
                        AddAttackSpeedMultiplierValue(-0.002f);
                        if (this.rareItem)
                        {
                            AddAttackSpeedMultiplierValue(-0.003f);
                        }
                        break;
                    case 3:
                        this.damage = 2;
                        AddDamageValue(0.38f - (randomVariationBonus * 0.2f));
                        this.poisonDOT = 5;
                        AddPoisonDamageValue(0.9f + (randomVariationBonus * 0.2f));
                        if (this.rareItem)
                        {
                            // Plague makes GetDamageAmount count an extra 15% of poisonDOT.
                            this.plague = true;
                            SetPlagueSuffix(this.randomLevel);
                        }
                        break;
                    default:
                        this.damage = 2;
                        AddDamageValue(0.4f - (randomVariationBonus * 0.2f));
                        this.poisonDOT = 5;
                        AddPoisonDamageValue(0.8f + (randomVariationBonus * 0.2f));
                        this.panicChance = 0.01f;
						AddPanicChanceValue(0.002f);
                        SetPanicSuffix(this.randomLevel);
                        if (this.rareItem)
                        {
                            AddPanicChanceValue(0.002f);
                        }
                        break;
                }
                break;
            case ElementType.Ethereal:
                // Remainder 2 and any negative variation fall to default, which uses a flat 0.33
                // ethereal amount and a near-zero variation term on damage.
                switch(this.randomVariation % 3)
                {
                    case 0:
                        this.damage = 3;
                        AddDamageValue(0.5f - (randomVariationBonus * 0.2f));
                        this.damageEthereal = 8;
                        AddEtherealDamageValue(0.5f + (randomVariationBonus * 0.2f));
                        break;
                    case 1:
                        this.damage = 7;
                        AddDamageValue(0.5f - (randomVariationBonus * 0.2f));
                        this.damageEthereal = 4;
                        AddEtherealDamageValue(0.5f + (randomVariationBonus * 0.2f));
                        
                        this.weakenChance += 0.03f;
						AddWeakenChanceValue(0.005f);
                        SetWeakenSuffix(this.randomLevel);
                        break;
                    default:
                        this.damage = 5;
                        AddDamageValue(0.67f - (randomVariationBonus * 0.0045f));
                        this.damageEthereal = 6;
                        AddEtherealDamageValue(0.33f);
						
                        this.criticalChance += 0.02f;
						AddCriticalChanceValue(0.0035f);
                        break;
                }
                break;
            case ElementType.Lightning:
                switch(this.randomVariation % 3)
                {
                    case 0:
                        this.damage = 5;	
                        AddDamageValue(0.95f);
                        this.chain += 1.40f;
						AddChainShot(0.035f);
                        
                        if (this.rareItem)
                        {
                            this.chain += 0.50f;
							AddChainShot(0.025f);
                        }
                        break;
                    case 1:
                        this.damage = 4;
                        AddDamageValue(0.85f);
                        this.chain += 2.00f;
						AddChainShot(0.06f);
						
                        if (this.rareItem)
                        {
                            this.chain += 0.30f;
							AddChainShot(0.025f);
							this.criticalChance += 0.05f;
							AddCriticalChanceValue(0.002f);
                        }
                        break;
                    default:
						this.damage = 6;
                        AddDamageValue(1.05f);
                        this.criticalChance += 0.05f;
						AddCriticalChanceValue(0.005f);
                        this.chain += 0.97f;
						AddChainShot(0.025f);
						if (this.rareItem)
                        {
                            this.chain += 0.30f;
							AddChainShot(0.016f);
                        }
                        break;
                }
                // The lightning suffix is set for every variation. The Book bonuses below then key
                // on the same remainder the switch used.
                this.SetLightningSuffix(this.randomLevel);
                if(this.unlockableType == UnlockableType.Book)
                {
                    this.chain += 1f;
                    if(this.randomVariation % 3 == 0)
                    {
                        // Converts crit into stun: the crit gathered so far plus 0.05 becomes
                        // stun, replacing any earlier stun value. Crit then drops to 0, so
                        // GetDamageAmount's (1 + criticalChance) factor becomes 1 for this item.
                        this.stun = this.criticalChance + 0.05f;
                        this.criticalChance = 0f;
                        AddDamageValue(0.3f);
                    }
                    else if(this.randomVariation % 3 == 1)
                    {
                        this.knockBack += 0.03f;
						AddKnockBackValue(0.0044f);
                    }
                    else
                    {
                        this.criticalChance += 0.06f;
						AddCriticalChanceValue(0.004f);
                    }
                }
                break;
            default:
				// Fallback for any element without its own case: level-scaled plain damage and a
				// fixed suffix.
				this.damage = 3;
                AddDamageValue(1.0f);
                this.itemSuffix = "OF UNKNOWNESS";
                break;
        }
    }
	
	/// <summary>
	/// Adds round(randomLevel * amount * 2.3), so level 10 with amount 1 adds 23. Level 0 adds
	/// nothing, and negative amounts subtract.
	/// </summary>
	protected override void AddDamageValue(float amount)
	{
		this.damage += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.3f);
	}
	
	/// <summary>
	/// Fire damage uses 2.6, so the same amount grows it faster per level than the 2.3 used for
	/// plain, ice and ethereal damage.
	/// </summary>
	protected override void AddFireDamageValue(float amount)
	{
		this.damageFire += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.6f);
	}
	
	protected override void AddIceDamageValue(float amount)
	{
		this.damageIce += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.3f);
	}
	
	protected override void AddEtherealDamageValue(float amount)
	{
		this.damageEthereal += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.3f);
	}
	
	/// <summary>
	/// Poison DOT uses a 2.5 factor.
	/// </summary>
	protected override void AddPoisonDamageValue(float amount)
	{
		this.poisonDOT += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.5f);
	}
	
	/// <summary>
	/// Fire DOT uses 2.67, the largest of the rounded factors.
	/// </summary>
	protected override void AddFireDOTValue(float amount)
	{
		this.fireDOT += (int)Mathf.Round((float)(this.randomLevel) * amount * 2.67f);
	}

	/// <summary>
	/// Uses Ceil instead of Round, so any positive product gives at least 1. For example, level 1
	/// with amount 0.1 gives Ceil(0.29) = 1.
	/// </summary>
	protected override void AddFireAuraValue(float amount)
	{
		this.auraFireDOT += (int)(Mathf.Ceil(amount * (float)this.randomLevel * 2.9f));
	}
	
	protected override void AddPoisonAuraValue(float amount)
	{
		this.auraPoison += (int)(Mathf.Ceil(amount * (float)this.randomLevel * 2.9f));
	}
    
    /// <summary>
    /// The level argument picks a tier, and randomVariation % 5 picks one of five words within it.
    /// For example, level 9 with variation 7 falls in the ≤11 tier, 7 % 5 = 2, giving RELIABLE.
    /// Levels of 1 or less, including negatives, use the first tier, and the last tier takes every
    /// level of 24 and up. A negative randomVariation gives a negative remainder and lands on each
    /// tier's default word.
    /// </summary>
    protected override void SetPrefix(int level)
    {
        if (level <= 1)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "TORN";
                    break;
                case 1:
                    this.itemPrefix = "STAINED";
                    break;
                case 2:
                    this.itemPrefix = "SPOILT";
                    break;
                case 3:
                    this.itemPrefix = "USELESS";
                    break;
                default:
                    this.itemPrefix = "ILLEGIBLE";
                    break;
            }
        }
        else if (level <= 4)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "FADED";
                    break;
                case 1:
                    this.itemPrefix = "SCAWLED";
                    break;
                case 2:
                    this.itemPrefix = "RUMPLED";
                    break;
                case 3:
                    this.itemPrefix = "SCRUMPLED";
                    break;
                default:
                    this.itemPrefix = "FICKLE";
                    break;
            }
        }
        else if (level <= 7)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "COMMON";
                    break;
                case 1:
                    this.itemPrefix = "AVERAGE";
                    break;
                case 2:
                    this.itemPrefix = "MINOR";
                    break;
                case 3:
                    this.itemPrefix = "LESSER";
                    break;
                default:
                    this.itemPrefix = "MEDIOCRE";
                    break;
            }
        }
        else if (level <= 11)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "MAGICAL";
                    break;
                case 1:
                    this.itemPrefix = "UNDERRATED";
                    break;
                case 2:
                    this.itemPrefix = "RELIABLE";
                    break;
                case 3:
                    this.itemPrefix = "DEPENDABLE";
                    break;
                default:
                    this.itemPrefix = "COMPETENT";
                    break;
            }
        }
        else if (level <= 15)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "GRAND";
                    break;
                case 1:
                    this.itemPrefix = "GREATER";
                    break;
                case 2:
                    this.itemPrefix = "MIGHTY";
                    break;
                case 3:
                    this.itemPrefix = "GREAT";
                    break;
                default:
                    this.itemPrefix = "BRILLIANT";
                    break;
            }
        }
        else if (level <= 19)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "EXALTED";
                    break;
                case 1:
                    this.itemPrefix = "ASTONISHING";
                    break;
                case 2:
                    this.itemPrefix = "FANTASTIC";
                    break;
                case 3:
                    this.itemPrefix = "WONDROUS";
                    break;
                default:
                    this.itemPrefix = "FORMIDIBLE";
                    break;
            }
        }
        else if (level <= 23)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "EPIC";
                    break;
                case 1:
                    this.itemPrefix = "UNBELIEVABLE";
                    break;
                case 2:
                    this.itemPrefix = "STUPIFYING";
                    break;
                case 3:
                    this.itemPrefix = "LEGENDARY";
                    break;
                default:
                    this.itemPrefix = "MYTHIC";
                    break;
            }
        }
        else if (level >= 24)
        {
            switch (randomVariation % 5)
            {
                case 0:
                    this.itemPrefix = "ULTIMATE";
                    break;
                case 1:
                    this.itemPrefix = "UNTHINNKABLE";
                    break;
                case 2:
                    this.itemPrefix = "INCREDIBLE";
                    break;
                case 3:
                    this.itemPrefix = "MIND-BENDING";
                    break;
                default:
                    this.itemPrefix = "GODLY";
                    break;
            }
        }

    }

    /// <summary>
    /// Combines the stats into one figure. It starts from plain damage plus the element damages
    /// scaled by elementMultiplier, with DOTs counted at 80%. It then multiplies by crit, weaken,
    /// split-shot, chain, seeking and damageMultiplier factors. Worked for Physical with damage 20,
    /// crit 0.1, damageMultiplier 1 and all else zero: 20 × 1.1 = 22, then × 0.6 = 13.2.
    /// </summary>
    protected override float GetDamageAmount()
    {
        float returnValue = 0f;
        returnValue += this.damage;
        returnValue += (float)this.damageEthereal * this.elementMultiplier;
        returnValue += (float)this.damageFire * this.elementMultiplier;
        returnValue += (float)this.damageIce * this.elementMultiplier;
        returnValue += (float)this.fireDOT * 0.8f * this.elementMultiplier;
        returnValue += (float)this.poisonDOT * 0.8f * this.elementMultiplier;
        // These extra 15% terms are not scaled by elementMultiplier.
        if (this.fireyExplodingCorpses)
        {
            returnValue += (float)this.fireDOT * 0.15f;
        }
        if (this.plague)
        {
            returnValue += (float)this.poisonDOT * 0.15f;
        }
        returnValue *= 1.00f + this.criticalChance;
        returnValue *= 1.00f + (this.weakenChance * 0.5f);
        
        // The flat offsets are applied before the split-shot factor, so they are scaled by it.
        // Fire with 10 and no split shot becomes (10 − 4) × 0.6 = 3.6, and small totals can go
        // negative.
        if (this.elementType == ElementType.Ethereal)
        {
            returnValue -= 2;
            // Ethereal with less than one split shot and no mastery weighs each split shot at
            // 0.12, and all other Ethereal cases at 0.14.
            if (this.splitShot < 1f && !ContentController.IsUnlocked(PerkType.EtherealMastery))
            {
                returnValue *= 0.18f + (this.splitShot * 0.12f);
            }
            else
            {
                returnValue *= 0.18f + (this.splitShot * 0.14f);
            }
        }
        else if (this.elementType == ElementType.Ice)
        {
            returnValue -= 2;
            returnValue *= 0.64f + (this.splitShot * 0.4f);
        }
        else if (this.elementType == ElementType.Fire)
        {
            returnValue -= 4;
            returnValue *= 0.6f + (this.splitShot * 0.5f);
        }
        else if (this.elementType == ElementType.Lightning)
        {
            returnValue += 2;
            returnValue *= 0.6f + (this.splitShot * 0.35f);
        }
        else
        {
            returnValue *= 0.6f + (this.splitShot * 0.6f);
        }
        
        // Lightning counts chain far less: chain 2 gives × 1.12, against × 1.7 for other elements.
        if (this.elementType == ElementType.Lightning)
        {
            returnValue *= 1.00f + (this.chain * 0.06f);
        }
        else
        {
            returnValue *= 1.00f + (this.chain * 0.35f);
        }
        
        // The 20% seeking bonus is skipped for Ethereal and Lightning.
        if (this.elementType != ElementType.Ethereal && this.elementType != ElementType.Lightning && this.seeking)
        {
            returnValue *= 1.20f;
        }

        returnValue *= this.damageMultiplier;
        return returnValue;
    }

    /// <summary>
    /// Builds the description once and caches it behind unlockableDescriptionSet: the localized
    /// name, a newline, then the localized text for the name plus " D". The flag is set even when
    /// the name has fewer than two characters. The error is therefore logged once, and later calls
    /// return whatever unlockableDescription already held. The Debug.Log at the top runs on every
    /// call.
    /// </summary>
    protected override string GetUnlockableDestription()
    {
        Debug.Log( "Select "+Language.Get(this.unlockableName)+" unlockable name " + this.unlockableName);
        if(!this.unlockableDescriptionSet)
        {
            if ( this.unlockableName.Length > 1)
            {
                this.unlockableDescription = Language.Get(this.unlockableName) + "\n";
                this.unlockableDescription += Language.Get(this.unlockableName + " D");
            }
			else 
			{
				Debug.LogError("Spell " + this.name + " does not have a description code!");
			}
            this.unlockableDescriptionSet = true;
        }

        return this.unlockableDescription;
    }
}
