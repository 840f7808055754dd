/*
 * Rolls the stat bonuses and name fragments of a randomly generated amulet. SetupValues first lets
 * the base Item set up. It then branches on elementType and picks one variant from
 * randomVariation, which some elements offset or mix with randomLevel. Within a variant it may
 * branch again on rareItem and on the current Map.heroType. Each variant either assigns stat
 * fields directly or adjusts them and passes amounts to the inherited Add...Value helpers, then
 * usually picks a suffix from randomLevel. The three suffix overrides turn a level band into a
 * name word, and the description getter builds its localized text once and caches it.
 */
using UnityEngine;

public class ItemAmuletRandom : Item
{
	/// <summary>
	/// base.SetupValues must run before the switch. Several branches add to the current
	/// damageMultiplier, elementMultiplier, attackSpeedMultiplier, auraVampirism, chain or
	/// knockBack, so they build on whatever the base left there, while branches that use plain
	/// assignment replace it. An elementType with no case here, such as Fear, gets only the base
	/// setup.
	/// </summary>
	protected override void SetupValues ()
	{
		base.SetupValues();

		switch(elementType)
		{
		case ElementType.Physical:
			// The cast applies to randomVariation before the modulo, so a variation of 7 gives 7 %
			// 5 = 2 and takes case 2. A negative result matches no case and lands in default.
			switch ((int) randomVariation % 5)
			{
				case 0:
					// Plain assignments like the criticalChance below overwrite any earlier value,
					// while additions keep it. A rare roll then adds 0.04 on top of the 0.03 just
					// set, giving 0.07.
					damageMultiplier = damageMultiplier + 0.05f;
					AddDamageMultiplierValue(0.004f);
					criticalChance = 0.03f;
					AddCriticalChanceValue(0.004f);
					
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						AddDamageMultiplierValue(0.004f);
					}
					break;
				case 1:
					// BattleMage gets an element bonus here and every other hero gets a lower
					// attackSpeedMultiplier, each with its own rare extra and suffix.
					if(Map.heroType == HeroType.BattleMage)
					{
						elementMultiplier = elementMultiplier + 0.07f;
						AddElementMultiplierValue(0.015f);
						SetElementalSuffix(randomLevel);
						if(rareItem)
						{
							AddElementMultiplierValue(0.015f);
						}
					} 
					else 
					{
						attackSpeedMultiplier = attackSpeedMultiplier - 0.04f;
						AddAttackSpeedMultiplierValue(-0.0015f);
						SetSpeedSuffix(randomLevel);
						if(rareItem)
						{
							AddAttackSpeedMultiplierValue(0.002f);
						}
					}
					break;
				case 2:
					elementMultiplier = 1.05f;
					AddElementMultiplierValue(0.016f);
					if(rareItem)
					{
						AddElementMultiplierValue(0.017f);
					}
					SetElementalSuffix(randomLevel);
					break;
				case 3:
					auraReflectDamage = 0.5f;
					AddReflectDamageValue(0.34f);
					if(rareItem)
					{
						AddReflectDamageValue(0.3f);
					}
					SetReflectSuffix(randomLevel);
					break;
				default:
					AddDamageMultiplierValue(0.008f);
					if(rareItem)
					{
						AddDamageMultiplierValue(0.01f);
					}
					SetDamageSuffix(randomLevel);
					break;
			}
			break;
		case ElementType.Criticals:
			switch ((int) randomVariation % 5)
			{
				case 0:
					criticalChance = 0.06f;
					AddCriticalChanceValue(0.012f);
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						criticalsMultiplier = 1.7f;
						AddCriticalsMultiplierValue(0.03f);
					}
					break;
				case 1:
					criticalChance = 0.08f;
					AddCriticalChanceValue(0.014f);
					// BattleMage gives up damage instead of attack speed. A rare roll reverses the
					// direct change for either hero and moves the bonus into an Add call, so a
					// rare non-BattleMage ends with attackSpeedMultiplier back where it started
					// (+0.15 then -0.15) plus the -0.006 passed on.
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = attackSpeedMultiplier + 0.15f;
					}
					else
					{
						damageMultiplier = damageMultiplier - 0.05f;
					}
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						if(Map.heroType != HeroType.BattleMage)
						{
							attackSpeedMultiplier = attackSpeedMultiplier - 0.15f;
							AddAttackSpeedMultiplierValue(-0.006f);
						}
						else
						{
							damageMultiplier = damageMultiplier + 0.05f;
							AddDamageMultiplierValue(0.01f);
						}
					}
					break;
				case 2:
					criticalChance = 0.07f;
					AddCriticalChanceValue(0.013f);
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						stun = stun + 0.03f;
						AddStunValue(0.005f);
						AddCriticalChanceValue(0.002f);
					}
					break;
				case 3:
					criticalChance = 0.04f;
					AddCriticalChanceValue(0.005f);
					criticalsMultiplier = 1.55f;
					AddCriticalsMultiplierValue(0.03f);
					if(rareItem)
					{
						criticalsMultiplier = criticalsMultiplier + 0.45f;
						AddCriticalsMultiplierValue(0.03f);
					}
					break;
				default:
					criticalChance = 0.05f;
					AddCriticalChanceValue(0.0065f);
					criticalsMultiplier = 1.25f;
					AddCriticalsMultiplierValue(0.02f);
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						AddCriticalChanceValue(0.0015f);
						criticalsMultiplier = criticalsMultiplier + 0.5f;
						AddCriticalsMultiplierValue(0.02f);
					}
					break;
			}
			// This runs after the inner switch, so every Criticals variant gets the criticals
			// suffix, unlike other elements where each variant picks its own suffix or none.
			SetCriticalsSuffix(randomLevel);
			break;
		case ElementType.Fire:
			// Fire has four variants, so the modulo is 4; three of them fork on whether the hero
			// is a BattleMage.
			switch ((int) randomVariation % 4)
			{
				case 0:
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = 0.95f;
						AddAttackSpeedMultiplierValue(-0.002f);
						if(rareItem)
						{
							AddAttackSpeedMultiplierValue(-0.002f);
						}
						SetSpeedSuffix(randomLevel);
					}
					else
					{
						// The BattleMage path adds a fire aura and damage instead of the speed
						// change and sets no suffix.
						AddFireAuraValue(1.2f);
						damageMultiplier = damageMultiplier + 0.03f;
						AddDamageMultiplierValue(0.007f);
						if(rareItem)
						{
							AddDamageMultiplierValue(0.01f);
						}
					}
					break;
				case 1:
					if(Map.heroType != HeroType.BattleMage) 
					{
						comboGainMultiplier = 1.05f;
						AddComboGainMultiplierValue(0.02f);
						if(rareItem)
						{
							AddComboGainMultiplierValue(0.01f);
						}
						SetRageSuffix(randomLevel);
						auraFireDOT = auraFireDOT + 3f;
						AddFireAuraValue(1.5f);
					}
					else
					{
						AddFireAuraValue(1.6f);
						AddElementMultiplierValue(0.01f);
						if(rareItem)
						{
							AddElementMultiplierValue(0.01f);
						}
					}
					break;
				case 2:
					AddFireAuraValue(1.6f);
					if(rareItem)
					{
						damageMultiplier = damageMultiplier + 0.02f;
						AddDamageMultiplierValue(0.012f);
					}
					break;
				default:
					if(Map.heroType != HeroType.BattleMage)
					{
						attackSpeedMultiplier = 0.97f;
						AddAttackSpeedMultiplierValue(-0.003f);
						if(rareItem)
						{
							AddDamageMultiplierValue(0.01f);
						}
					}
					else
					{
						AddFireAuraValue(1.6f);
						if(rareItem)
						{
							AddFireAuraValue(1.1f);
							fireyExplodingCorpses = true;
						}
					}
					break;
			}
			break;
		case ElementType.Ice:
			// The offset shifts which variant a given roll lands on. Variation 0 gives (0+1) % 2 =
			// 1 and takes default, while variation 1 gives 0 and takes the slowing variant.
			switch((int)((randomVariation+1)%2))
			{
			case 0:
				AddIceAuraValue(0.007f);
				slowDownM = 0.9f;
				AddSlowDownMultiplierValue(-0.02f);
				if(rareItem)
				{
					AddSlowDownMultiplierValue(-0.02f);
				}
				SetSlowingSuffix(randomLevel);
				// Only this Ice variant raises cost, by 20% of whatever cost holds at this point,
				// truncated toward zero: 25 becomes 30 and 7 becomes 8.
				cost = (int) (cost * 1.2f);
				break;
			default:
				AddIceAuraValue(0.01f);
				if(rareItem)
				{
					AddIceAuraValue(0.005f);
				}
				break;
			}
			break;
		case ElementType.Death:
			// Death offsets by 1 over three variants. Variation 2 gives 3 % 3 = 0 and takes the
			// first case, whose plain assignment resets auraVampirism, while the other two cases
			// add to it.
			switch((int)((randomVariation+1)%3))
			{
			case 0:
				auraVampirism =  0.005f;
				AddVampirismValue(0.0007f);
				if(rareItem)
				{
					auraVampirism = auraVampirism + 0.003f;
					AddVampirismValue(0.0003f);
				}
				break;
			case 1:
				auraVampirism = auraVampirism + 0.005f;
				AddVampirismValue(0.0005f);
				damageMultiplier = 1.05f;
				AddDamageMultiplierValue(0.008f);
				if(rareItem)
				{
					auraVampirism = auraVampirism + 0.0004f;
					AddVampirismValue(0.0003f);
				}
				break;
			default:
				auraVampirism = auraVampirism + 0.005f;
				AddVampirismValue(0.0005f);
				if(Map.heroType == HeroType.BattleMage)
				{
					elementMultiplier = elementMultiplier + 0.1f;
					AddElementMultiplierValue(0.025f);
				}
				else
				{
					attackSpeedMultiplier = 0.96f;
					AddAttackSpeedMultiplierValue(-0.005f);
				}
				if(rareItem)
				{
					auraVampirism = auraVampirism + 0.004f;
					AddVampirismValue(0.0003f);
				}
				break;
			}
			break;
		case ElementType.Poison:
			// Poison and Ethereal both offset by 2 over four variants, so variation 0 lands in
			// case 2 and variation 2 lands in case 0.
			switch ((int)((randomVariation+2)%4))
			{
			case 0:
				panicChance = 0.03f;
				AddPanicChanceValue(0.0015f);
				if(rareItem)
				{
					panicChance = panicChance + 0.02f;
					AddPanicChanceValue(0.0015f);
				}
				if(Map.heroType != HeroType.BattleMage)
				{
					attackSpeedMultiplier = 0.97f;
					AddAttackSpeedMultiplierValue(-0.0014f);
				}
				else
				{
					manaMultiplier = 1.07f;
					AddEnergyMultiplierValue(0.02f);
				}
				break;
			case 1:
				tastyPoisonChance = 0.02f;
				AddTastyPoisonChanceValue(0.002f);
				if(rareItem)
				{
					AddTastyPoisonChanceValue(0.0015f);
				}
				SetTastySuffix(randomLevel);
				damageMultiplier = 1.01f;
				AddDamageMultiplierValue(0.003f);
				break;
			case 2:
				AddPoisonAuraValue(0.8f);
				plague = true;
				if(rareItem)
				{
					AddPoisonAuraValue(0.25f);
				}
				SetPlagueSuffix(randomLevel);
				break;
			default:
				AddPoisonAuraValue(1.2f);
				if(rareItem)
				{
					panicChance = 0.01f;
					AddPanicChanceValue(0.002f);
					SetPanicSuffix(randomLevel);
				}
				break;
			}
			break;
		case ElementType.Ethereal:
			switch ((int)((randomVariation+2)%4))
			{
			case 0:
				manaRegen = 1;
				AddEnergyRegenerationValue(0.23f);
				if(rareItem)
				{
					AddEnergyRegenerationValue(0.15f);
				}
				SetEnergySuffix(randomLevel);
				break;
			case 1:
				manaRegen = 1;
				AddEnergyRegenerationValue(0.17f);
				damageMultiplier = damageMultiplier + 0.05f;
				AddDamageMultiplierValue(0.007f);
				SetEnergySuffix(randomLevel);
				if(rareItem)
				{
					AddDamageMultiplierValue(0.03f);
				}
				break;
			case 2:
				AddEnergySuckAuraValue(0.002f);
				AddEnergyRegenerationValue(0.33f);
				SetEnergySuffix(randomLevel);
				if(rareItem)
				{
					AddElementMultiplierValue(0.01f);
				}
				break;
			default:
				manaRegen = 1;
				AddEnergyRegenerationValue(0.24f);
				AddEtherealAuraValue(1f);
				if(rareItem)
				{
					AddEtherealAuraValue(0.4f);
					AddEnergyRegenerationValue(0.15f);
				}
				SetEnergySuffix(randomLevel);
				break;
			}
			break;
		case ElementType.Life:
			switch ((int)((randomVariation+1)%3))
			{
			case 0:
				HPMultiplier = 1.1f;
				AddHPMultiplierValue(0.03f);
				if(rareItem)
				{
					// A rare roll here starts HPRegen at 1, the same rare extra as the vitality
					// variant below.
					HPRegen = 1;
					AddHPRegenerationValue(0.2f);
				}
				break;
			case 1:
				auraHPShield = 0.01f;
				AddHPShieldValue(0.004f);
				if(rareItem)
				{
					auraHPShield = auraHPShield + 0.02f;
					AddHPShieldValue(0.003f);
				}
				SetShieldSuffix(randomLevel);
				break;
			default:
				SetVitalitySuffix(randomLevel);
				HPBonus = 4;
				AddHPBonusValue(1.6f);
				if(rareItem)
				{
					HPRegen = 1;
					AddHPRegenerationValue(0.2f);
				}
				break;
			}
			break;
		case ElementType.Lightning:
			// Lightning, Seeking, Splitting, Piercing and AreaOfEffect mix the level into the
			// choice, so the same variation can give a different variant at another level.
			// Variation 1 at level 4 gives 5 % 3 = 2 and takes default, while at level 5 it gives
			// 0.
			switch ( (int) (randomVariation + randomLevel)%3)
			{
				case 0:
					stun = 0.04f;
					AddStunValue(0.008f);
					if(rareItem)
					{
						AddStunValue(0.003f);
					}
					SetStunSuffix(randomLevel);
				break;
				case 1:
					knockBack = 0.06f;
					AddKnockBackValue(0.02f);
					if(rareItem)
					{
						AddKnockBackValue(0.01f);
					}
					SetKnockBackSuffix(randomLevel);
				break;
				default:
					stun = 0.04f;
					AddStunValue(0.005f);
					if(rareItem)
					{
						AddAttackSpeedMultiplierValue(-0.005f);
					}
					SetStunSuffix(randomLevel);
				break;
			}
			break;
		case ElementType.Seeking:
			switch ( (int) (randomVariation + randomLevel)%3)
			{
				case 0:
					seeking = true;
					// The critical bonus needs randomLevel above 2. At lower levels a rare roll
					// adds its 0.04 to whatever criticalChance already held.
					if(randomLevel > 2)
					{
						criticalChance = 0.02f;
						AddCriticalChanceValue(0.002f);
					}
					if(rareItem)
					{
						criticalChance = criticalChance + 0.04f;
						AddCriticalChanceValue(0.002f);
					}
				break;
				case 1:
					seeking = true;
					if(randomLevel > 7)
					{
						AddStunValue(0.00334f);
					}
					if(rareItem)
					{
						AddStunValue(0.0016677f);
					}
				break;
				default:
					seeking = true;
					// This Seeking variant checks for DarkRanger, not BattleMage. Every other hero
					// gets damageMultiplier cut to 0.9 and receives the Add bonus only from level
					// 1 up.
					if(Map.heroType == HeroType.DarkRanger)
					{
						attackSpeedMultiplier = 1.2f;
						AddAttackSpeedMultiplierValue(-0.01f);
						if(rareItem)
						{
							AddAttackSpeedMultiplierValue(-0.005f);
						}
					}
					else
					{
						damageMultiplier = 0.9f;
						if(randomLevel > 0)
						{
							AddDamageMultiplierValue(0.012f);
						}
						if(rareItem)
						{
							damageMultiplier = damageMultiplier + 0.1f;
							AddDamageMultiplierValue(0.01f);
						}
					}
					break;
			}
			break;
		case ElementType.Splitting:
			switch ( (int) (randomVariation + randomLevel)%3)
			{
				case 0:
					splitShot = 0.3f;
					AddSplitShot(0.015f);
					if(rareItem)
					{
						AddSplitShot(0.015f);
					}
				break;
				case 1:
					splitShot = 0.32f;
					AddSplitShot(0.014f);
					if(rareItem)
					{
						criticalChance = criticalChance + 0.05f;
						AddCriticalChanceValue(0.003f);
					}
				break;
				default:
					splitShot = 0.5f;
					AddSplitShot(0.015f);
					damageMultiplier = 0.8f;
					AddDamageMultiplierValue(0.007f);
					if(rareItem)
					{
						AddSplitShot(0.015f);
					}
					break;
			}
			break;
		case ElementType.Piercing:
			switch ( (int) (randomVariation + randomLevel)%3)
			{
				case 0:
					chain = chain + 0.52f;
					AddChainShot(0.023f);
					if(rareItem)
					{
						AddDamageMultiplierValue(0.007f);
					}
				break;
				case 1:
					chain = chain + 0.5f;
					AddChainShot(0.025f);
					if(rareItem)
					{
						AddChainShot(0.025f);
					}
				break;
				default:
					chain = chain + 0.8f;
					AddChainShot(0.025f);
					damageMultiplier = 0.8f;
					AddDamageMultiplierValue(0.01f);
					if(rareItem)
					{
						AddDamageMultiplierValue(0.01f);
						AddChainShot(0.005f);
					}
					break;
			}
			break;
		case ElementType.AreaOfEffect:
			switch ( (int) (randomVariation + randomLevel)%3)
			{
				case 0:
					aOEMultiplier = 1.03f;
					AddAOEMultiplierValue(0.013f);
					AddKnockBackValue(0.012f);
					if(rareItem)
					{
						AddAOEMultiplierValue(0.005f);
						AddKnockBackValue(0.01f);
					}
				break;
				case 1:
					aOEMultiplier = 1.03f;
					AddAOEMultiplierValue(0.01f);
					knockBack = knockBack + 0.04f;
					AddKnockBackValue(0.022f);
					if(rareItem)
					{
						AddDamageMultiplierValue(0.0178f);
					}
				break;
				default:
					aOEMultiplier = 1.03f;
					AddAOEMultiplierValue(0.03f);
					if(rareItem)
					{
						AddKnockBackValue(0.02f);
					}
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Maps a level band to a name word. Levels up to 2, 3 to 6, 7 to 11, 12 to 15 and 16 to 19
	/// each set itemSuffix; for example, level 14 gives OF FORCE. From 20 up, a word is appended to
	/// itemPrefix and itemSuffix is left as it was.
	/// </summary>
	protected override void SetLightningSuffix(int level)
	{
		if(level <= 2)
		{
			itemSuffix = "OF BUMPING";
		}
		else if(level <= 6)
		{
			itemSuffix = "OF DIRECTNESS";
		}
		else if(level <= 11)
		{
			itemSuffix = "OF MOMENTUM";
		}
		else if(level <= 15)
		{
			itemSuffix = "OF FORCE";
		}
		else if(level <= 19)
		{
			itemSuffix = "OF VIOLENCE";
		}
		else 
		{
			itemPrefix = itemPrefix + " JUGGERNAUT";
		}
		// Every band clears itemSuffixNotSet, including the one that only changes the prefix.
		itemSuffixNotSet = false;
	}

	/// <summary>
	/// Only levels 10 to 13 set itemSuffix; every other band appends a word to itemPrefix. The same
	/// element therefore yields either a prefix or a suffix depending on level.
	/// </summary>
	protected override void SetFireSuffix(int level)
	{
		if(level <= 4)
		{
			itemPrefix = itemPrefix + " QUICK";
		}
		else if(level <= 9)
		{
			itemPrefix = itemPrefix + " SPEEDY";
		}
		else if(level <= 13)
		{
			itemSuffix = "OF HASTE";
		}
		else if(level <= 19)
		{
			itemPrefix = itemPrefix + " FIERCE";
		}
		else 
		{
			itemPrefix = itemPrefix + " FURIOUS";
		}
		itemSuffixNotSet = false;
	}

	/// <summary>
	/// Every band here appends to itemPrefix and none touches itemSuffix, yet itemSuffixNotSet is
	/// still cleared at the end.
	/// </summary>
	protected override void SetEtherealSuffix(int level)
	{
		if(level <= 4)
		{
			itemPrefix = itemPrefix + " STIMULATING";
		}
		else if(level <= 9)
		{
			itemPrefix = itemPrefix + " INVIGORATING";
		}
		else if(level <= 13)
		{
			itemPrefix = itemPrefix + " EXCITING";
		}
		else if(level <= 19)
		{
			itemPrefix = itemPrefix + " ENERGIZING";
		}
		else 
		{
			itemPrefix = itemPrefix + " INFINITE ";
		}
		itemSuffixNotSet = false;
	}
	
	/// <summary>
	/// Builds the unlock text on the first call and caches it behind unlockableDescriptionSet;
	/// later calls return the stored string.
	/// </summary>
	protected override string GetUnlockableDestription()
	{
		if(!unlockableDescriptionSet)
		{
			// A key of one character or none is treated as missing. The error is logged but the
			// flag is still set, so the getter never retries and returns whatever
			// unlockableDescription already held.
			if(unlockableName.Length > 1)
			{
				// The text has two localized lines: the one stored under unlockableName, then the
				// one stored under that same key followed by a space and D.
				unlockableDescription = Language.Get(unlockableName) + "\n";
				unlockableDescription += Language.Get(unlockableName+" D");
			}
			else
			{
				Debug.LogError("Amulet " + name + " does not have a description code!");
			}
			unlockableDescriptionSet = true;
		}
		return unlockableDescription;
	}
}
