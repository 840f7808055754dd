/*
 * Builds a crystal that blends two elements. SetupValues clears values, adds the primary element's
 * contributions and then the secondary's through AddElementValues, and calls ModifyValuesBy with
 * 0.66 once both are in. It does not call the parent SetupValues, so the single-element table and
 * its rare bonuses do not apply. The name is rebuilt as SPECIAL plus words from the two-argument
 * SetPrefix for the primary element and SetSuffix for the secondary. LoadUnlocked reports the
 * crystal unlocked only when both elements are.
 */
using UnityEngine;

public class ItemBattleMageCrystalSpecial : ItemBattleMageCrystalRandom
{
	/// <summary>
	/// The second element: its contributions are added after elementType's, and it supplies the
	/// name suffix and the second unlock check.
	/// </summary>
	public ElementType elementTypeSecondary;
	protected override void SetupValues()
	{
		ClearValues();
		AddElementValues(elementType);
		AddElementValues(elementTypeSecondary);
		// Called after both AddElementValues calls, so it works on the combined totals rather than
		// on either element alone.
		ModifyValuesBy(0.66f);
		// The name parts are cleared and rebuilt from both elements.
		itemPrefix = string.Empty;
		itemSuffix = string.Empty;
		// The parent's suffix overrides set itemSuffixNotSet to false, so it is reset to true
		// before the new name is built.
		itemSuffixNotSet = true;
		itemPrefix = "SPECIAL";
		SetPrefix(elementType, randomLevel);
		SetSuffix(elementTypeSecondary, randomLevel);
	}
	/// <summary>
	/// Fields changed with += stack across the two calls, so the same element twice doubles them.
	/// Splitting case 0 and Life case 0 assign splitShot and auraHPShield instead, overwriting
	/// rather than stacking. Physical, Death, Poison and Lightning only log an error and add
	/// nothing, and only Splitting case 0 checks rareItem.
	/// </summary>
	protected void AddElementValues(ElementType eType)
	{
		switch (eType)
		{
			case ElementType.Physical:
				Debug.LogError("No physical settings ");
				break;
			case ElementType.Fire:
				switch (randomVariation)
				{
					case 0:
						damageMultiplier += 0.05f;
						AddDamageMultiplierValue(0.01f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						break;
					case 1:
						// This uses += where the parent assigns, so each Fire call adds again:
						// randomLevel 3 adds 1 + 6 = 7.
						auraFireDOT += 1 + (int)((float)randomLevel * 2f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.4f);
						break;
					case 2:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.2f);
						knockBack += 0.04f;
						AddKnockBackValue(0.01f);
						break;
					case 3:
						manaRegen += 2;
						AddEnergyRegenerationValue(0.33f);
						auraFireDOT += 1 + (int)((float)randomLevel * 1.4f);
						fireyExplodingCorpses = true;
						break;
					default:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.5f);
						auraFireDOT += 1 + (int)((float)randomLevel * 1.8f);
						break;
				}
				break;
			case ElementType.Ice:
				switch (randomVariation)
				{
					case 0:
						AddIceAuraValue(0.01f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.6f);
						break;
					case 1:
						AddIceAuraValue(0.0125f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.45f);
						break;
					case 2:
						AddIceAuraValue(0.0155f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						break;
					case 3:
						AddIceAuraValue(0.007f);
						manaRegen += 4;
						AddEnergyRegenerationValue(0.8f);
						break;
					default:
						AddIceAuraValue(0.011f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.55f);
						break;
				}
				break;
			case ElementType.Death:
				Debug.LogError("No Death settings ");
				break;
			case ElementType.Poison:
				Debug.LogError("No Poison settings ");
				break;
			case ElementType.Ethereal:
				switch (randomVariation)
				{
					case 0:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.4f);
						auraEnergySuck += 0.05f;
						AddEnergySuckAuraValue(0.0033f);
						break;
					case 1:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.25f);
						manaMultiplier += 0.15f;
						AddEnergyMultiplierValue(0.06f);
						break;
					case 2:
						auraEnergySuck += 0.06f;
						AddEnergySuckAuraValue(0.005f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.2f);
						break;
					case 3:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						AddEtherealAuraValue(0.55f);
						break;
					default:
						manaRegen++;
						AddEnergyRegenerationValue(0.4f);
						manaMultiplier += 0.12f;
						AddEnergyMultiplierValue(0.075f);
						break;
				}
				break;
			case ElementType.Seeking:
				switch (randomVariation % 4)
				{
					case 0:
						seeking = true;
						if (randomLevel > 1)
						{
							manaRegen += 3;
							AddEnergyRegenerationValue(0.45f);
						}
						break;
					case 1:
						seeking = true;
						manaRegen += 2;
						if (randomLevel > 1)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.33f);
							criticalChance += 0.02f;
							AddCriticalChanceValue(0.007f);
						}
						break;
					case 2:
						seeking = true;
						manaRegen += 2;
						if (randomLevel > 0)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.2f);
							chain += 0.1f;
							AddChainShot(0.03f);
						}
						break;
					default:
						seeking = true;
						manaRegen += 3;
						if (randomLevel > 1)
						{
							AddEnergyRegenerationValue(0.33f);
							AddDamageMultiplierValue(0.007f);
						}
						break;
				}
				break;
			case ElementType.Splitting:
				switch (randomVariation % 3)
				{
					case 0:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						splitShot = 0.3f;
						AddSplitShot(0.01f);
						if (rareItem)
						{
							AddSplitShot(0.02f);
						}
						break;
					case 1:
						splitShot += 0.5f;
						AddSplitShot(0.02f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.2f);
						break;
					default:
						splitShot += 0.7f;
						AddSplitShot(0.03f);
						manaRegen += 2;
						AddEnergyRegenerationValue(0.14f);
						break;
				}
				break;
			case ElementType.Life:
				// Keyed by randomLevel, so Life takes the same branch whatever randomVariation the
				// crystal has.
				switch ((randomLevel+1) % 4)
				{
					case 0:
						auraHPShield = 0.03f;
						AddHPShieldValue(0.004f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.14f);
						break;
					case 1:
						HPRegen++;
						AddHPRegenerationValue(0.16f);
						manaRegen += 2;
						AddEnergyRegenerationValue(0.3f);
						break;
					case 2:
						HPBonus += 2;
						AddHPBonusValue(3f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.45f);
						break;
					default:
						auraHPShield += 0.004f;
						AddHPShieldValue(0.005f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.14f);
						break;
				}
				break;
			case ElementType.Lightning:
				Debug.LogError("No Lightning settings ");
				break;
		}
	}
	protected override bool LoadUnlocked()
	{
		// Both elements must be unlocked; if the primary is not, the && skips the secondary check.
		return ContentController.IsUnlocked(unlockableType, elementType) && ContentController.IsUnlocked(unlockableType, elementTypeSecondary);
	}
}
