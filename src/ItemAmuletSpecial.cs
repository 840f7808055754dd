/*
 * Builds a special amulet that carries two element types. SetupValues clears the stats and runs
 * the random amulet roll for the primary element. It then adds a second table of bonuses for the
 * primary and for elementTypeSecondary before calling ModifyValuesBy on the combined result. The
 * name is rebuilt from scratch, with SPECIAL as the prefix, the primary element driving SetPrefix
 * and the secondary driving SetSuffix. The item counts as unlocked only when both of its elements
 * are.
 */
using UnityEngine;

public class ItemAmuletSpecial : ItemAmuletRandom
{
	/// <summary>
	/// The second element, whose bonuses are stacked on the primary's and which chooses the name
	/// suffix.
	/// </summary>
	public ElementType elementTypeSecondary;

	protected override void SetupValues()
	{
		ClearValues();
		// Order matters here: the inherited random roll comes first, then the primary and
		// secondary tables, then ModifyValuesBy, so that call sees all three contributions.
		base.SetupValues();
		
		AddElementValues(elementType);
		// Both calls use the same randomVariation, so equal primary and secondary elements take
		// the same row twice. Fields set by plain assignment, such as criticalChance, end with the
		// secondary's value, while += fields stack.
		AddElementValues(elementTypeSecondary);
		
		ModifyValuesBy(0.66f);

		// The naming done by the inherited roll is discarded, and itemSuffixNotSet goes back to
		// true before SetPrefix and SetSuffix rebuild the name.
		itemPrefix = string.Empty;
		itemSuffix = string.Empty;
		itemSuffixNotSet = true;
		
		itemPrefix = "SPECIAL";
		SetPrefix(elementType, randomLevel);
		SetSuffix(elementTypeSecondary, randomLevel);
	}
	
	/// <summary>
	/// Adds one element's fixed-table bonuses, with randomVariation selecting the row. Unlike the
	/// inherited roll there are no rare extras, except in Piercing's default row. Physical logs an
	/// error and adds nothing, and elements without a case here, such as Fire, add nothing without
	/// any message.
	/// </summary>
	protected void AddElementValues(ElementType eType)
	{
		switch(eType)
		{
		case ElementType.Physical:
			Debug.LogError("No physical properties for ring");
			break;
		case ElementType.Criticals:
			switch ((int) randomVariation % 5)
			{
				case 0:
					criticalChance = 0.03f;
					AddCriticalChanceValue(0.007f);
					damageMultiplier += 0.04f;
					AddDamageMultiplierValue(0.006f);
					break;
				case 1:
					criticalChance = 0.08f;
					AddCriticalChanceValue(0.01f);
					break;
				case 2:
					criticalChance = 0.06f;
					AddCriticalChanceValue(0.011f);
					break;
				case 3:
					criticalChance = 0.03f;
					AddCriticalChanceValue(0.002f);
					criticalsMultiplier = 1.35f;
					AddCriticalsMultiplierValue(0.035f);
					break;
				default:
					criticalChance = 0.05f;
					AddCriticalChanceValue(0.0045f);
					criticalsMultiplier = 1.25f;
					AddCriticalsMultiplierValue(0.02f);
					break;
			}
			break;
		case ElementType.Ice:
			switch ((int) randomVariation % 3)
			{
				case 0:
					AddIceAuraValue(0.009f);
					manaRegen = manaRegen + 2;
					AddEnergyRegenerationValue(0.25f);
				break;
				case 1:
					AddIceAuraValue(0.015f);
				break;
				default:
					AddIceAuraValue(0.014f);
				break;
			}
			break;
		case ElementType.Death:
			switch ((int) randomVariation % 3)
			{
				// Rows 0 and 1 are identical, so two of the three variants give the same vampirism
				// bonus.
				case 0:
					auraVampirism =  0.005f;
					AddVampirismValue(0.0008f);
				break;
				case 1:
					auraVampirism =  0.005f;
					AddVampirismValue(0.0008f);
				break;
				default:
					damageMultiplier += 0.02f;
					AddDamageMultiplierValue(0.01f);
					auraVampirism =  0.005f;
					AddVampirismValue(0.0005f);
				break;
			}
			break;
		case ElementType.Poison:
			// Poison switches on the raw variation with no modulo, so only 0, 1 and 2 pick their
			// own rows and any other value, such as 5, takes default.
			switch (randomVariation)
			{
				case 0:
					AddPoisonAuraValue(1.2f);
				break;
				case 1:
					AddPoisonAuraValue(1f);
					damageMultiplier = damageMultiplier + 0.03f;
					AddDamageMultiplierValue(0.004f);
				break;
				case 2:
					AddPoisonAuraValue(0.85f);
					plague = true;
				break;
				default:
					if(Map.heroType != HeroType.BattleMage)
					{
						AddPoisonAuraValue(0.9f);
						attackSpeedMultiplier = attackSpeedMultiplier - 0.03f;
						AddAttackSpeedMultiplierValue(-0.004f);
					} 
					else
					{
						AddPoisonAuraValue(1.2f);
					}
				break;
			}
			break;
		case ElementType.Fear:
			// Fear has a table here but no case in the inherited roll, so a Fear primary gets its
			// bonuses only from this method.
			switch ((int) randomVariation % 5)
			{
				case 0:
					panicChance += 0.04f;
					AddPanicChanceValue(0.004f);
				break;
				case 1:
					tastyPoisonChance = tastyPoisonChance + 0.02f;
					AddTastyPoisonChanceValue(0.004f);
				break;
				case 2:
					panicChance = panicChance + 0.03f;
					AddPanicChanceValue(0.0025f);
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.05f;
						AddAttackSpeedMultiplierValue(-0.003f);
					}
					else
					{
						elementMultiplier = elementMultiplier + 0.3f;
						AddElementMultiplierValue(0.008f);
					}
				break;
				case 3:
					tastyPoisonChance = tastyPoisonChance + 0.03f;
					AddTastyPoisonChanceValue(0.0015f);
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.05f;
						AddAttackSpeedMultiplierValue(-0.003f);
					}
					else
					{
						elementMultiplier = elementMultiplier + 0.3f;
						AddElementMultiplierValue(0.008f);
					}
				break;
				default:
					tastyPoisonChance = 0.03f;
					AddTastyPoisonChanceValue(0.002f);
					AddPoisonAuraValue(0.8f);
				break;
			}
			break;
		case ElementType.Ethereal:
			switch ((int) randomVariation % 4)
			{
				case 0:
					manaRegen++;
					AddEnergyRegenerationValue(0.22f);
				break;
				case 1:
					weakenChance = weakenChance + 0.04f;
					AddWeakenChanceValue(0.006f);
				break;
				case 2:
					auraEnergySuck = auraEnergySuck + 0.02f;
					AddEnergySuckAuraValue(0.005f);
				break;
				default:
					auraEtherealDOT = auraEtherealDOT + 2f;
					AddEtherealAuraValue(0.33f);
				break;
			}
			break;
		case ElementType.Life:
			switch ((int) randomVariation % 5)
			{
				case 0:
					auraHPShield = 0.02f;
					AddHPShieldValue(0.004f);
				break;
				case 1:
					HPMultiplier = 1.1f;
					AddHPMultiplierValue(0.04f);
				break;
				case 2:
					HPRegen = 1;
					AddHPRegenerationValue(0.3f);
				break;
				case 3:
					HPRegen = 1;
					AddHPRegenerationValue(0.3f);
				break;
				default:
					HPBonus = 5;
					AddHPBonusValue(1.5f);
					auraHPShield = 0.02f;
					AddHPShieldValue(0.0025f);
				break;
			}
			break;
		case ElementType.Lightning:
			switch ((int) randomVariation % 3)
			{
				case 0:
					stun = 0.04f;
					AddStunValue(0.003f);
				break;
				case 1:
					knockBack = knockBack + 0.04f;
					AddKnockBackValue(0.016f);
				break;
				default:
					auraReflectDamage = 0.5f;
					AddReflectDamageValue(0.3f);
				break;
			}
			break;
		case ElementType.Seeking:
			switch ((int) randomVariation % 3)
			{
				case 0:
					seeking = true;
					criticalChance = criticalChance + 0.03f;
					AddCriticalChanceValue(0.002f);
				break;
				case 1:
					seeking = true;
					damageMultiplier = damageMultiplier + 0.02f;
					AddDamageMultiplierValue(0.007f);
				break;
				default:
					seeking = true;
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.04f;
						AddAttackSpeedMultiplierValue(-0.004f);
					}
					else
					{
						damageMultiplier = damageMultiplier + 0.02f;
						AddDamageMultiplierValue(0.007f);
					}
					break;
			}
			break;
		case ElementType.Splitting:
			switch ((int) randomVariation % 3)
			{
				case 0:
					splitShot = 0.2f;
					AddSplitShot(0.012f);
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.02f;
						AddAttackSpeedMultiplierValue(-0.004f);
					}
					else
					{
						damageMultiplier = damageMultiplier + 0.02f;
						AddDamageMultiplierValue(0.008f);
					}
				break;
				case 1:
					splitShot = 0.35f;
					AddSplitShot(0.03f);
				break;
				default:
					splitShot = 0.3f;
					AddSplitShot(0.015f);
					damageMultiplier = damageMultiplier + 0.02f;
					AddDamageMultiplierValue(0.008f);
					break;
			}
			break;
		case ElementType.Piercing:
			switch ((int) randomVariation % 3)
			{
				case 0:
					chain = chain + 0.55f;
					AddChainShot(0.025f);
				break;
				case 1:
					chain = chain + 0.3f;
					AddChainShot(0.015f);
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.02f;
						AddAttackSpeedMultiplierValue(-0.004f);
					}
					else
					{
						damageMultiplier = damageMultiplier + 0.02f;
						AddDamageMultiplierValue(0.008f);
					}
				break;
				default:
					chain = chain + 0.5f;
					AddChainShot(0.02f);
					criticalChance = criticalChance + 0.02f;
					AddCriticalChanceValue(0.003f);
					if(rareItem)
					{
						AddChainShot(0.015f);
					}
				break;
			}
			break;
		case ElementType.AreaOfEffect:
			switch ((int) randomVariation % 3)
			{
				case 0:
					aOEMultiplier = aOEMultiplier + 0.08f;
					AddAOEMultiplierValue(0.03f);
				break;
				case 1:
					aOEMultiplier = 1.04f;
					AddAOEMultiplierValue(0.02f);
					knockBack = knockBack + 0.03f;
					AddKnockBackValue(0.012f);
				break;
				default:
					aOEMultiplier = 1.03f;
					AddAOEMultiplierValue(0.012f);
					knockBack = knockBack + 0.03f;
					AddKnockBackValue(0.02f);
				break;
			}
			break;
		}
	}

	protected override bool LoadUnlocked()
	{
		// Both lookups must succeed, and && skips the secondary check when the primary is locked.
		return (ContentController.IsUnlocked(unlockableType, elementType) && ContentController.IsUnlocked(unlockableType, elementTypeSecondary));
	}
}
