/*
 * Rolls a crystal item's stats from its element, randomVariation, randomLevel and rareItem flag,
 * and builds its displayed name from level-tiered words. SetupValues clears values, runs the
 * inherited setup, then takes one branch per element. Each branch changes stat fields directly and
 * through the Add...Value, AddChainShot and AddSplitShot helpers, adds extra gains when rareItem
 * is set, and may call a Set...Suffix helper keyed by randomLevel. The suffix overrides here
 * append a word to itemPrefix and clear itemSuffixNotSet, while SetPrefix replaces itemPrefix with
 * a word picked by level tier and randomVariation. GetUnlockableDestription builds its text once
 * from the language table and then returns the cached copy.
 */
using UnityEngine;

public class ItemBattleMageCrystalRandom : Item
{
	/// <summary>
	/// Most elements pick their branch from randomVariation, but Death and Life key on randomLevel
	/// instead. So two Death or Life crystals of the same level take the same branch whatever their
	/// randomVariation. Fields changed with += build on what ClearValues and base.SetupValues left,
	/// while fields changed with = discard it.
	/// </summary>
	protected override void SetupValues()
	{
		// ClearValues runs first and base.SetupValues second, so the element branches below run
		// last and their plain assignments win over anything the inherited setup wrote.
		ClearValues();
		base.SetupValues();
		switch (elementType)
		{
			case ElementType.Physical:
				// Cases 0 to 3 are explicit here and in the other randomVariation switches; every
				// other value, including negatives, falls to default.
				switch (randomVariation)
				{
					case 0:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.25f);
						criticalChance += 0.02f;
						AddCriticalChanceValue(0.002f);
						if (rareItem)
						{
							criticalChance += 0.01f;
							AddCriticalChanceValue(0.002f);
						}
						SetCriticalsSuffix(randomLevel);
						break;
					case 1:
						knockBack += 0.03f;
						AddKnockBackValue(0.007f);
						if (rareItem)
						{
							AddKnockBackValue(0.008f);
						}
						SetKnockBackSuffix(randomLevel);
						break;
					case 2:
						// Assigned rather than added, so this branch starts the shield at 0.02
						// whatever came before; the rare bonus then adds 0.01 to reach 0.03.
						auraHPShield = 0.02f;
						AddHPShieldValue(0.004f);
						if (rareItem)
						{
							auraHPShield += 0.01f;
							AddHPShieldValue(0.002f);
						}
						SetShieldSuffix(randomLevel);
						break;
					case 3:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						stun += 0.02f;
						AddStunValue(0.003f);
						if (rareItem)
						{
							AddStunValue(0.003f);
						}
						SetStunSuffix(randomLevel);
						break;
					default:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.25f);
						knockBack += 0.03f;
						AddKnockBackValue(0.0052f);
						if (rareItem)
						{
							AddKnockBackValue(0.0062f);
						}
						SetKnockBackSuffix(randomLevel);
						break;
				}
				break;
			case ElementType.Fire:
				switch (randomVariation)
				{
					case 0:
						// The DOT grows with level and is truncated toward zero: randomLevel 3
						// gives 1 + (int)3.6 = 4.
						auraFireDOT = 1 + (int)((float)randomLevel * 1.2f);
						AddDamageMultiplierValue(0.007f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						if (rareItem)
						{
							AddEnergyRegenerationValue(0.33f);
							AddDamageMultiplierValue(0.012f);
						}
						SetDamageSuffix(randomLevel);
						break;
					case 1:
						auraFireDOT = 1 + (int)((float)randomLevel * 2f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.4f);
						if (rareItem)
						{
							manaRegen += 2;
							AddEnergyRegenerationValue(0.27f);
							fireyExplodingCorpses = true;
							// The rare bonus adds a further truncated share. With randomLevel 4
							// the base is 1 + 8 = 9, this adds (int)2.8 = 2, and the total is 11.
							auraFireDOT += (int)((float)randomLevel * 0.7f);
						}
						break;
					case 2:
						auraFireDOT = 1 + (int)((float)randomLevel * 1.5f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.2f);
						knockBack += 0.04f;
						AddKnockBackValue(0.01f);
						if (rareItem)
						{
							AddKnockBackValue(0.01f);
							AddEnergyRegenerationValue(0.4f);
						}
						SetKnockbackFireSuffix(randomLevel);
						break;
					case 3:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.5f);
						auraFireDOT = 1 + (int)((float)randomLevel * 1.4f);
						if (rareItem)
						{
							knockBack += 0.1f;
							manaRegen++;
							AddEnergyRegenerationValue(0.25f);
							AddKnockBackValue(0.01f);
							AddEnergyRegenerationValue(0.6f);
						}
						break;
					default:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.25f);
						auraFireDOT = 1 + (int)((float)randomLevel * 1.8f);
						if (rareItem)
						{
							AddFireAuraValue(0.8f);
							manaRegen += 2;
							AddEnergyRegenerationValue(0.25f);
						}
						break;
				}
				break;
			case ElementType.Ice:
				switch (randomVariation)
				{
					case 0:
						AddIceAuraValue(0.01f);
						// Unlike the other Ice branches, this sets manaRegen to exactly 3,
						// replacing any regeneration from the inherited setup before the rare +1.
						manaRegen = 3;
						AddEnergyRegenerationValue(0.6f);
						if (rareItem)
						{
							manaRegen++;
							AddIceAuraValue(0.006f);
							AddEnergyRegenerationValue(0.33f);
						}
						break;
					case 1:
						AddIceAuraValue(0.0125f);
						criticalChance += 0.03f;
						AddCriticalChanceValue(0.01f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.6f);
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.33f);
							AddCriticalChanceValue(0.01f);
						}
						break;
					case 2:
						AddIceAuraValue(0.0155f);
						manaMultiplier = 1.1f;
						AddEnergyMultiplierValue(0.055f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						if (rareItem)
						{
							damageMultiplier += 0.1f;
							AddDamageMultiplierValue(0.02f);
							AddEnergyRegenerationValue(0.2f);
						}
						break;
					case 3:
						AddIceAuraValue(0.008f);
						manaRegen += 4;
						AddEnergyRegenerationValue(0.8f);
						if (rareItem)
						{
							manaRegen += 2;
							AddEnergyRegenerationValue(0.5f);
						}
						break;
					default:
						AddIceAuraValue(0.01f);
						auraEnergySuck = 0.05f;
						AddEnergySuckAuraValue(0.004f);
						if (rareItem)
						{
							AddEnergySuckAuraValue(0.001f);
							AddIceAuraValue(0.01f);
						}
						SetEnergySuffix(randomLevel);
						break;
				}
				break;
			case ElementType.Death:
				// The branch comes from randomLevel, not randomVariation, and the pattern repeats
				// every three levels. randomLevel 0 gives 1 (hero-dependent), 1 gives 2 (damage
				// via default), and 2 gives 0 (vampirism).
				switch ((randomLevel+1) % 3)
				{
					case 0:
						AddVampirismValue(0.003f);
						if (rareItem)
						{
							// The rare bonus raises auraVampirism directly on top of the
							// AddVampirismValue call above.
							auraVampirism += 0.01f;
						}
						break;
					case 1:
						// The current map's hero type decides the bonus. Heroes other than the
						// Battle Mage get combo gain and the rage suffix. The Battle Mage gets the
						// damage bonus, with the same rare and suffix handling as the default
						// branch.
						if (Map.heroType != HeroType.BattleMage)
						{
							AddComboGainMultiplierValue(0.02f);
							if (rareItem)
							{
								AddComboGainMultiplierValue(0.02f);
							}
							SetRageSuffix(randomLevel);
						}
						else
						{
							AddDamageMultiplierValue(0.01f);
							if (rareItem)
							{
								AddVampirismValue(0.002f);
							}
							else
							{
								SetDamageSuffix(randomLevel);
							}
							break;
						}
						break;
					default:
						AddDamageMultiplierValue(0.01f);
						if (rareItem)
						{
							AddVampirismValue(0.002f);
						}
						else
						{
							SetDamageSuffix(randomLevel);
						}
						break;
				}
				break;
			case ElementType.Poison:
				switch (randomVariation)
				{
					case 0:
						panicChance += 0.04f;
						AddPanicChanceValue(0.004f);
						if (rareItem)
						{
							AddPanicChanceValue(0.002f);
						}
						manaRegen += 3;
						AddEnergyRegenerationValue(0.6f);
						SetPanicSuffix(randomLevel);
						break;
					case 1:
						auraEnergySuck = 0.04f;
						AddEnergySuckAuraValue(0.004f);
						panicChance += 0.02f;
						AddPanicChanceValue(0.002f);
						if (rareItem)
						{
							manaRegen += 3;
							AddEnergyRegenerationValue(0.5f);
						}
						SetPanicSuffix(randomLevel);
						break;
					case 2:
						AddPoisonAuraValue(0.7f);
						plague = true;
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						if (rareItem)
						{
							AddPoisonAuraValue(0.3f);
						}
						SetPlagueSuffix(randomLevel);
						break;
					case 3:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.6f);
						AddPoisonAuraValue(0.7f);
						if (rareItem)
						{
							manaRegen++;
							AddPoisonAuraValue(0.2f);
							AddEnergyRegenerationValue(0.3f);
						}
						break;
					default:
						AddPoisonAuraValue(1f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.3f);
							AddPoisonAuraValue(0.25f);
						}
						break;
				}
				break;
			case ElementType.Ethereal:
				switch (randomVariation)
				{
					case 0:
						// Every Ethereal branch sets manaRegen to exactly 3 before any rare bonus,
						// so earlier regeneration is replaced rather than stacked.
						manaRegen = 3;
						AddEnergyRegenerationValue(0.4f);
						if (rareItem)
						{
							manaRegen += 2;
							AddEnergyRegenerationValue(0.25f);
						}
						SetEnergySuffix(randomLevel);
						break;
					case 1:
						manaRegen = 3;
						AddEnergyRegenerationValue(0.25f);
						manaMultiplier += 0.15f;
						AddEnergyMultiplierValue(0.06f);
						if (rareItem)
						{
							manaRegen += 2;
							AddEnergyMultiplierValue(0.05f);
						}
						SetEnergySuffix(randomLevel);
						break;
					case 2:
						auraEnergySuck = 0.07f;
						AddEnergySuckAuraValue(0.004f);
						manaRegen = 3;
						AddEnergyRegenerationValue(0.2f);
						if (rareItem)
						{
							manaRegen += 2;
							AddEnergySuckAuraValue(0.001f);
							AddEnergyMultiplierValue(0.05f);
						}
						SetElementalSuffix(randomLevel);
						break;
					case 3:
						manaRegen = 3;
						AddEnergyRegenerationValue(0.3f);
						AddEtherealAuraValue(0.55f);
						if (rareItem)
						{
							AddEnergyRegenerationValue(0.35f);
						}
						break;
					default:
						manaRegen = 3;
						AddEnergyRegenerationValue(0.33f);
						manaMultiplier += 0.12f;
						AddEnergyMultiplierValue(0.075f);
						if (rareItem)
						{
							manaRegen += 3;
							AddEtherealAuraValue(0.5f);
							AddEnergyMultiplierValue(0.04f);
						}
						break;
				}
				break;
			case ElementType.Seeking:
				// The remainder by 4 leaves cases 0 to 2 and default; default takes remainder 3
				// and any negative remainder.
				switch (randomVariation % 4)
				{
					case 0:
						seeking = true;
						// The base regeneration only appears from randomLevel 2 up; below that
						// this branch gives seeking plus the rare bonus alone.
						if (randomLevel > 1)
						{
							manaRegen = 3;
							AddEnergyRegenerationValue(0.45f);
						}
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.3f);
						}
						break;
					case 1:
						seeking = true;
						manaRegen = 2;
						if (randomLevel > 1)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.33f);
							criticalChance += 0.02f;
							AddCriticalChanceValue(0.007f);
						}
						if (rareItem)
						{
							criticalChance += 0.02f;
							AddCriticalChanceValue(0.003f);
						}
						break;
					case 2:
						seeking = true;
						manaRegen = 2;
						// This branch grants its extra stats from randomLevel 1, one level earlier
						// than the other Seeking branches, which test for randomLevel above 1.
						if (randomLevel > 0)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.2f);
							chain += 0.1f;
							AddChainShot(0.03f);
						}
						if (rareItem)
						{
							manaRegen += 3;
							AddEnergyRegenerationValue(0.2f);
							chain += 0.1f;
							AddChainShot(0.015f);
						}
						break;
					default:
						seeking = true;
						manaRegen = 3;
						if (randomLevel > 1)
						{
							AddEnergyRegenerationValue(0.33f);
							AddDamageMultiplierValue(0.007f);
						}
						if (rareItem)
						{
							manaRegen += 3;
							AddEnergyRegenerationValue(0.25f);
							AddDamageMultiplierValue(0.012f);
						}
						break;
				}
				break;
			case ElementType.Splitting:
				// The remainder by 3 leaves cases 0 and 1; default takes remainder 2 and any
				// negative remainder.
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
						splitShot = 0.5f;
						AddSplitShot(0.02f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.15f);
						if (rareItem)
						{
							AddSplitShot(0.007f);
							criticalChance += 0.07f;
							AddCriticalChanceValue(0.005f);
							manaRegen += 3;
							AddEnergyRegenerationValue(0.12f);
						}
						break;
					default:
						splitShot = 0.7f;
						AddSplitShot(0.03f);
						// This replaces any earlier damageMultiplier with 0.82, in the branch that
						// also sets the largest base splitShot, 0.7.
						damageMultiplier = 0.82f;
						AddDamageMultiplierValue(0.0025f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.14f);
						if (rareItem)
						{
							AddSplitShot(0.03f);
						}
						break;
				}
				// Every Splitting crystal costs 20 percent more, truncated toward zero: a cost of
				// 7 becomes (int)8.4 = 8.
				cost = (int)((float)cost * 1.2f);
				break;
			case ElementType.Life:
				// Like Death, Life keys on randomLevel, cycling every four levels. randomLevel 3
				// gives case 0, 0 gives case 1, 1 gives case 2, and 2 falls to default.
				switch ((randomLevel+1) % 4)
				{
					case 0:
						SetShieldSuffix(randomLevel);
						auraHPShield = 0.03f;
						AddHPShieldValue(0.004f);
						HPRegen = 1;
						AddHPRegenerationValue(0.16f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.14f);
						if (rareItem)
						{
							auraHPShield += 0.02f;
							AddEnergyRegenerationValue(0.33f);
							AddHPShieldValue(0.0025f);
						}
						break;
					case 1:
						auraEnergySuck = 0.06f;
						AddEnergySuckAuraValue(0.0055f);
						HPRegen = 1;
						AddHPRegenerationValue(0.16f);
						manaRegen += 2;
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.2f);
							HPMultiplier += 0.05f;
							AddHPMultiplierValue(0.042f);
						}
						break;
					case 2:
						SetVitalitySuffix(randomLevel);
						HPBonus++;
						AddHPBonusValue(1.4f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.45f);
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.2f);
							HPRegen = 2;
							AddHPRegenerationValue(0.1f);
						}
						break;
					default:
						SetShieldSuffix(randomLevel);
						// Default starts the shield from an assigned 0.004, well below the 0.03
						// that case 0 assigns.
						auraHPShield = 0.004f;
						AddHPShieldValue(0.005f);
						manaRegen += 2;
						AddEnergyRegenerationValue(0.14f);
						if (rareItem)
						{
							manaRegen++;
							AddEnergyRegenerationValue(0.33f);
							AddHPBonusValue(1.2f);
						}
						break;
				}
				break;
			case ElementType.Lightning:
				switch (randomVariation)
				{
					case 0:
						auraReflectDamage = 0.55f;
						AddReflectDamageValue(0.34f);
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						if (rareItem)
						{
							AddStunValue(0.002f);
						}
						SetReflectSuffix(randomLevel);
						break;
					case 1:
						auraReflectDamage = 0.6f;
						AddReflectDamageValue(0.33f);
						criticalChance += 0.02f;
						AddCriticalChanceValue(0.003f);
						if (rareItem)
						{
							criticalChance += 0.02f;
							AddCriticalsMultiplierValue(0.045f);
						}
						SetReflectSuffix(randomLevel);
						break;
					case 2:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.3f);
						chain += 0.25f;
						AddChainShot(0.02f);
						if (rareItem)
						{
							chain += 0.2f;
							AddChainShot(0.015f);
						}
						SetPenetratingSuffix(randomLevel);
						break;
					default:
						manaRegen += 3;
						AddEnergyRegenerationValue(0.4f);
						AddStunValue(0.003f);
						if (rareItem)
						{
							chain += 0.5f;
							AddChainShot(0.025f);
						}
						SetStunSuffix(randomLevel);
						break;
				}
				break;
		}
	}
	/// <summary>
	/// Appends one of six words to itemPrefix, with a leading space, chosen by level tier: level 8
	/// fails the first two tests and appends GOSSAMER. Because SetPrefix assigns itemPrefix
	/// outright, a suffix word appended before SetPrefix runs would be lost.
	/// </summary>
	protected override void SetIceSuffix(int level)
	{
		if (level <= 3)
		{
			itemPrefix += " WISPY";
		}
		else if (level <= 6)
		{
			itemPrefix += " FLAKY";
		}
		else if (level <= 10)
		{
			itemPrefix += " GOSSAMER";
		}
		else if (level <= 15)
		{
			itemPrefix += " PHANTOM";
		}
		else if (level <= 19)
		{
			itemPrefix += " METAPHYSICAL";
		}
		else
		{
			itemPrefix += " SUPERNATURAL";
		}
		// Each suffix override in this class ends by setting itemSuffixNotSet to false, whichever
		// tier matched.
		itemSuffixNotSet = false;
	}
	/// <summary>
	/// There are four tiers: level 12 is above 6 and 11 but at most 19, so it appends VOLATILE.
	/// </summary>
	protected override void SetFireSuffix(int level)
	{
		if (level <= 6)
		{
			itemPrefix += " FLAMMABLE";
		}
		else if (level <= 11)
		{
			itemPrefix += " UNSTABLE";
		}
		else if (level <= 19)
		{
			itemPrefix += " VOLATILE";
		}
		else
		{
			itemPrefix += " VOLCANIC";
		}
		itemSuffixNotSet = false;
	}
	/// <summary>
	/// This uses the same tier bounds as SetFireSuffix, so level 20 and above appends PRIMORDIAL.
	/// </summary>
	protected override void SetElementalSuffix(int level)
	{
		if (level <= 6)
		{
			itemPrefix += " NATURAL";
		}
		else if (level <= 11)
		{
			itemPrefix += " EARTHLY";
		}
		else if (level <= 19)
		{
			itemPrefix += " COSMIC";
		}
		else
		{
			itemPrefix += " PRIMORDIAL";
		}
		itemSuffixNotSet = false;
	}
	/// <summary>
	/// The level picks one of eight tiers and randomVariation % 5 picks the word within it. For
	/// level 9 and randomVariation 7, the tier is 8 to 11, and 7 % 5 = 2 gives SHINY. A negative
	/// remainder falls to default.
	/// </summary>
	protected override void SetPrefix(int level)
	{
		if (level <= 1)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "FLAWED";
					break;
				case 1:
					itemPrefix = "CHIPPED";
					break;
				case 2:
					itemPrefix = "CRACKED";
					break;
				case 3:
					itemPrefix = "RUBBISH";
					break;
				default:
					itemPrefix = "WORTHLESS";
					break;
			}
		}
		else if (level <= 4)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "TARNISHED";
					break;
				case 1:
					itemPrefix = "ROUGH";
					break;
				case 2:
					itemPrefix = "SCRATCHED";
					break;
				case 3:
					itemPrefix = "DIRTY";
					break;
				default:
					itemPrefix = "MURKY";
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
					itemPrefix = "SMOOTH";
					break;
				case 3:
					itemPrefix = "UNCUT";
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
					itemPrefix = "REFINED";
					break;
				case 1:
					itemPrefix = "BRIGHT";
					break;
				case 2:
					itemPrefix = "SHINY";
					break;
				case 3:
					itemPrefix = "PRETTY";
					break;
				default:
					itemPrefix = "GLOWING";
					break;
			}
		}
		else if (level <= 15)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "GLEAMING";
					break;
				case 1:
					itemPrefix = "RADIANT";
					break;
				case 2:
					itemPrefix = "INCANDESCENT";
					break;
				case 3:
					itemPrefix = "BEAUTIFUL";
					break;
				default:
					itemPrefix = "BRILLIANT";
					break;
			}
		}
		else if (level <= 19)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "DAZZLING";
					break;
				case 1:
					itemPrefix = "EXCELLENT";
					break;
				case 2:
					itemPrefix = "GRAND";
					break;
				case 3:
					itemPrefix = "FLAWLESS";
					break;
				default:
					itemPrefix = "PERFECT";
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
	/// Builds the description once and caches it behind unlockableDescriptionSet. The text is the
	/// language entry for unlockableName, a newline, then the entry for unlockableName with " D"
	/// appended.
	/// </summary>
	protected override string GetUnlockableDestription()
	{
		if (!unlockableDescriptionSet)
		{
			// A name of zero or one character counts as having no description code: an error is
			// logged and unlockableDescription is returned as it stands.
			if (unlockableName.Length > 1)
			{
				unlockableDescription = Language.Get(unlockableName) + "\n";
				unlockableDescription += Language.Get(unlockableName + " D");
			}
			else
			{
				Debug.LogError("Crystal " + base.name + " does not have a description code!");
			}
			// The flag is set on both paths, so while it stays set, later calls skip both the
			// lookup and the error log.
			unlockableDescriptionSet = true;
		}
		return unlockableDescription;
	}
}
