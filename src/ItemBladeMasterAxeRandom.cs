/*
 * Rolls the stats of a randomly generated axe from its element type, its randomVariation index,
 * its randomLevel and the rareItem flag, and gives it name words. SetupValues clears the fields
 * and runs the base setup first. It then picks a branch by element and variation that assigns flat
 * starting values and adds level-scaled parts through the Add...Value helpers, several of which
 * this class overrides with its own multipliers. Rare rolls get extra bonuses, and many branches
 * pick a suffix from randomLevel. SetPrefix and SetPhysicalSuffix turn the level into name words,
 * and GetUnlockableDestription builds a localized description once and caches it.
 */
using UnityEngine;

public class ItemBladeMasterAxeRandom : ItemBladeMaster
{
	// Constructor
	public ItemBladeMasterAxeRandom()
	{
	}

	/// <summary>
	/// Order matters here: ClearValues and the base setup run first, so the plain assignments below
	/// replace base values and the += lines build on them.
	/// </summary>
	protected override void SetupValues()
	{
		ClearValues();
		base.SetupValues();

		// variationPer falls by 0.25 per variation step: 1 at variation 0, 0.75 at 1, 0.5 at 2, 0
		// at 4, and negative past 4, which flips the sign of every term it scales.
		float variationPer = 1f - (randomVariation*0.25f);
		// levelPer falls by 0.05 per level, e.g. 0.5 at level 10; only Poison case 1 reads it.
		float levelPer = 1f - (randomLevel*0.05f);

		// Each element branch sets flat starting values and then adds level-scaled parts; element
		// kinds without a case fall to the plain axe at the end.
		switch (elementType)
		{
			case ElementType.Physical:
				// Physical picks one of five profiles by exact variation: 0 is plain damage, 1
				// adds knockback, 2 adds crit, 3 is knockback-heavy, and anything else is a
				// weaker, faster crit build.
				switch(randomVariation)
				{
					case 0:
						// With randomLevel 10, damage becomes 3 + RoundToInt(10 × 1 × 1.3) = 16,
						// and a rare roll adds 1 more plus RoundToInt(10 × 0.25 × 1.3) = 3, for
						// 20.
						damage = 3;
						AddDamageValue(1f);
						if (rareItem)
						{
							damage++;
							AddDamageValue(0.25f);
							SetDamageSuffix(randomLevel);
						}
						break;
					case 1:
						damage = 3;
						AddDamageValue(1.15f);
						knockBack += 0.05f;
						AddKnockBackValue(0.0075f);
						// attackSpeedMultiplier is assigned, not added, so it replaces whatever
						// the base setup left there before the level-scaled adjustment.
						attackSpeedMultiplier = 1.2f;
						AddAttackSpeedMultiplierValue(-0.006f);
						if (rareItem)
						{
							AddDamageMultiplierValue(0.009f);
						}
						break;
					case 2:
						damage = 3;
						AddDamageValue(1.25f);
						criticalChance += 0.02f;
						AddCriticalChanceValue(0.0025f);
						attackSpeedMultiplier = 1.25f;
						AddAttackSpeedMultiplierValue(-0.002f);
						if (rareItem)
						{
							AddCriticalsMultiplierValue(0.025f);
						}
						break;
					case 3:
						damage = 3;
						AddDamageValue(1f);
						knockBack += 0.04f;
						AddKnockBackValue(0.0065f);
						if (rareItem)
						{
							AddKnockBackValue(0.0125f);
							SetKnockBackSuffix(randomLevel);
						}
						break;
					default:
						damage = 1;
						AddDamageValue(0.9f);
						criticalChance += 0.04f;
						AddCriticalChanceValue(0.002f);
						attackSpeedMultiplier = 1.06f;
						AddAttackSpeedMultiplierValue(-0.002f);
						if (rareItem)
						{
							criticalChance += 0.03f;
							AddCriticalChanceValue(0.009f);
							SetCriticalsSuffix(randomLevel);
						}
						break;
				}

				break;
			case ElementType.Criticals:
						// At variation 0 the crit chance rises by 0.07 + 0.07 = 0.14 and attack
						// speed is set to 1.29; at variation 4 the variationPer terms vanish,
						// giving 0.07 and 1.22.
						damage = 4;
						AddDamageValue(1.4f);
						criticalChance += 0.07f + (variationPer*0.07f);
						AddCriticalChanceValue(0.011f);
						attackSpeedMultiplier = 1.22f + (variationPer*0.07f);
						if (rareItem)
						{
							// Rare rolls split on even or odd variation: even ones stack more crit
							// chance and crit multiplier, odd ones get a damage multiplier, extra
							// damage and the damage suffix instead.
							if (randomVariation % 2 == 0)
							{
								criticalChance += 0.05f;
								AddCriticalsMultiplierValue(0.03f);
							}
							else
							{
								damageMultiplier += 0.1f+(0.08f*variationPer);
								AddDamageValue(0.2f*variationPer);
								AddDamageMultiplierValue(0.025f);
								SetDamageSuffix(randomLevel);
							}
						}
						// Runs after the rare block in every case, so for odd rare rolls it
						// follows SetDamageSuffix; which suffix remains depends on those base
						// setters.
						SetCriticalsSuffix(randomLevel);
				break;


			case ElementType.Fire:
						// Even variations lean on direct fire damage and set attack speed; odd
						// ones lean on fire over time. At variation 0 the even branch adds damage
						// with 0.3 - 0.2 = 0.1 per level, so at level 10 that is RoundToInt(1.3) =
						// 1.
						if (randomVariation % 2 == 0)
						{
							damage = 1;
							AddDamageValue(0.3f-(variationPer*0.2f));
							damageFire = 2;
							AddFireDamageValue(0.5f+(variationPer*0.1f));
							fireDOT = 1;
							AddFireDOTValue(0.4f+(variationPer*0.1f));
							attackSpeedMultiplier = 1.2f;
							AddAttackSpeedMultiplierValue(-0.004f);
						}
						else
						{
							damage = 1;
							AddDamageValue(0.4f-(variationPer*0.1f));
							damageFire = 1;
							AddFireDamageValue(0.23f-(variationPer*0.1f));
							fireDOT = 1;
							AddFireDOTValue(0.5f+(variationPer*0.2f));
						}

						// Rare fire axes lower attackSpeedMultiplier by 0.04 whichever branch ran.
						if (rareItem)
						{
							attackSpeedMultiplier -= 0.04f;
							AddAttackSpeedMultiplierValue(-0.005f);
						}
				break;
			case ElementType.AreaOfEffect:
						// Both halves turn on fireyExplodingCorpses and start fireDOT at 3; the
						// even half favours fire damage, the odd half knockback, whose flat part
						// is 0.03 + 0.03 × 0.75 = 0.0525 at variation 1.
						if (randomVariation % 2 == 0)
						{
							damageFire = 1;
							AddFireDamageValue(0.25f-(variationPer*0.1f));
							fireDOT = 3;
							AddFireDOTValue(1.25f+(variationPer*0.1f));
							fireyExplodingCorpses=true;
							knockBack += 0.03f;
							knockBack += 0.02f*variationPer;
							AddKnockBackValue(0.009f+(0.04f*variationPer));

							if (rareItem)
							{
								AddFireDOTValue(0.3f);
								AddFireDamageValue(0.2f);
							}
						}
						else
						{
							damageFire = 1;
							AddFireDamageValue(0.1f-(variationPer*0.1f));
							fireDOT = 3;
							AddFireDOTValue(1.4f-(variationPer*0.15f));
							fireyExplodingCorpses=true;
							knockBack += 0.03f;
							knockBack += 0.03f*variationPer;
							AddKnockBackValue(0.009f+(0.07f*variationPer));
							if (rareItem)
							{
								AddKnockBackValue(0.01f);
								AddFireDamageValue(0.2f);
							}
						}
				break;
			case ElementType.Ice:
						// The % 3 cycles three profiles as variation grows; the default one trades
						// damage for a stronger slow (0.6 instead of 0.9) and sets the slowing
						// suffix.
						switch(randomVariation % 3)
						{
							case 0:
								damage = 1;
								AddDamageValue(0.35f);
								damageIce = 1;
								AddIceDamageValue(0.5f);
								slowDownM = 0.9f;
								AddSlowDownMultiplierValue(-0.01f);
								break;
							case 1:
								damage = 1;
								AddDamageValue(0.35f);
								damageIce = 1;
								AddIceDamageValue(0.6f);
								slowDownM = 0.9f;
								AddSlowDownMultiplierValue(-0.005f);
								break;
							default:
								damage = 1;
								AddDamageValue(0.2f);
								damageIce = 1;
								AddIceDamageValue(0.5f);
								attackSpeedMultiplier = 1.2f;
								slowDownM = 0.6f;
								AddSlowDownMultiplierValue(-0.01f);
								SetSlowingSuffix(randomLevel);
								break;
						}
						if (rareItem)
						{
							AddSlowDownMultiplierValue(-0.01f);
						}
				break;
			// Damage rises with the profile index but falls as variationPer rises, e.g. case 0 at
			// variation 0 adds 1.1 - 0.2 = 0.9 per level before the 1.3 factor.
			case ElementType.Death:
						switch (randomVariation % 3)
						{
							case 0:
								damage = 4;
								AddDamageValue(1.1f-(variationPer*0.2f));
								auraVampirism = 0.004f;
								AddVampirismValue(0.0004f+(variationPer*0.0003f));
								break;
							case 1:
								damage = 4;
								AddDamageValue(1.3f-(variationPer*0.3f));
								attackSpeedMultiplier = 1.15f;
								AddAttackSpeedMultiplierValue(-0.007f);
								auraVampirism = 0.006f;
								AddVampirismValue(0.0008f+(variationPer*0.0003f));
								break;
							default:
								damage = 5;
								AddDamageValue(1.4f-(variationPer*0.3f));
								attackSpeedMultiplier = 1.25f;
								AddAttackSpeedMultiplierValue(-0.007f);
								auraVampirism = 0.007f;
								AddVampirismValue(0.0006f+(variationPer*0.0003f));
								break;

						}
						if (rareItem)
						{
							// Rare death axes cap attackSpeedMultiplier at 1, undoing the 1.15 or
							// 1.25 set in cases 1 and default, and add 0.004 flat aura vampirism.
							if (attackSpeedMultiplier>1f)
							{
								attackSpeedMultiplier=1f;
							}
							auraVampirism+=0.004f;
							AddVampirismValue(0.0003f);
						}
				break;
			case ElementType.Poison:
						// The % 4 cycles four profiles; poisonDOT starts at 2 or 3 and takes its
						// level part from the overridden AddPoisonDamageValue with its 1.6 factor.
						switch (randomVariation % 4)
						{
							case 0:
								damage = 1;
								AddDamageValue(0.5f-(variationPer*0.2f));
								poisonDOT = 2;
								AddPoisonDamageValue(1f+(variationPer*0.2f));
								if (rareItem)
								{
										panicChance = 0.02f;
										AddPanicChanceValue(0.007f);
								}
								break;
							case 1:
								damage = 1;
								// Only this case also subtracts levelPer × 0.05, e.g. 0.025 at
								// level 10, so its per-level damage term shrinks less as the level
								// rises.
								AddDamageValue(0.50f-(variationPer*0.2f)-(levelPer*0.05f));
								poisonDOT = 2;
								AddPoisonDamageValue(1f+(variationPer*0.2f));
								criticalChance += 0.02f;
								AddCriticalChanceValue(0.003f);
								if (rareItem)
								{
									panicChance = 0.05f;
									AddPanicChanceValue(0.002f);
									AddCriticalChanceValue(0.008f);
								}
								break;
							case 2:
								damage = 2;
								AddDamageValue(0.38f-(variationPer*0.2f));
								poisonDOT = 3;
								AddPoisonDamageValue(1.4f+(variationPer*0.2f));
								attackSpeedMultiplier = 1.23f;
								AddAttackSpeedMultiplierValue(-0.003f);
								if (rareItem)
								{
									AddAttackSpeedMultiplierValue(-0.003f);
									// plague is set only on rare rolls of cases 2 and 3, together
									// with the plague suffix.
									plague = true;
									SetPlagueSuffix(randomLevel);
								}
								break;
							case 3:
								damage = 1;
								AddDamageValue(0.38f-(variationPer*0.2f));
								poisonDOT = 2;
								AddPoisonDamageValue(1.2f+(variationPer*0.2f));
								if (rareItem)
								{
									plague = true;
									SetPlagueSuffix(randomLevel);
								}
								break;

							default:
								damage = 1;
								AddDamageValue(0.4f-(variationPer*0.2f));
								poisonDOT = 2;
								AddPoisonDamageValue(0.8f+(variationPer*0.2f));
								panicChance = 0.01f;
								AddPanicChanceValue(0.0015f);
								SetPanicSuffix(randomLevel);
								if (rareItem)
								{
									AddPanicChanceValue(0.0015f);
								}
								break;

						}
				break;
			case ElementType.Ethereal:
						switch (randomVariation % 3)
						{
							case 0:
								damage = 1;
								AddDamageValue(0.5f-(variationPer*0.2f));
								// damageEthereal is computed straight from randomLevel here: at
								// level 10 and variation 0 it is 2 + RoundToInt(8 + 0.2) = 10,
								// while case 1 gives 2 + RoundToInt(5.2) = 7.
								damageEthereal = 2 + Mathf.RoundToInt((randomLevel*0.8f)+(variationPer*0.2f));
								weakenChance+=0.01f;
								AddWeakenChanceValue(0.003f);
								if (rareItem)
								{
									AddEtherealAuraValue(0.4f);
									AddEtherealDamageValue(0.2f);
								}
								break;
							case 1:
								damage = 1;
								AddDamageValue(0.5f-(variationPer*0.2f));
								damageEthereal = 2 + Mathf.RoundToInt((randomLevel*0.5f)+(variationPer*0.2f));
								weakenChance+=0.02f;
								AddWeakenChanceValue(0.004f);
								if (rareItem)
								{
									criticalChance += 0.05f;
									AddCriticalChanceValue(0.004f);
								}
								break;
							default:
								damage = 1;
								AddDamageValue(0.5f);
								damageEthereal = 2;
								AddEtherealDamageValue(0.6f);
								// This case sets attackSpeedMultiplier to 1.33, starts with the
								// largest weaken chance of the three (0.06) and sets the weaken
								// suffix whether rare or not.
								attackSpeedMultiplier = 1.33f;
								weakenChance+=0.06f;
								AddWeakenChanceValue(0.005f);
								if (rareItem)
								{
									weakenChance+=0.05f;
									AddWeakenChanceValue(0.002f);
									AddEtherealDamageValue(0.2f);
								}
								SetWeakenSuffix(randomLevel);
								break;

						}
				break;
			case ElementType.Lightning:
							// Even variations add stun and the stun suffix, odd ones knockback and
							// the knockback suffix; attack speed is 1.1 plus a variationPer term,
							// e.g. 1.14 at variation 0 and 1.1 + 0.75 × 0.14 = 1.205 at variation
							// 1.
							switch (randomVariation % 2)
							{
								case 0:
										damage = 4;
										AddDamageValue(1.2f-(variationPer*0.2f));
										AddStunValue(0.005f+((0.005f)*variationPer));
										attackSpeedMultiplier = 1.1f +(variationPer*0.04f);
										AddAttackSpeedMultiplierValue(-0.009f);
										if (rareItem)
										{
											AddDamageValue(0.25f);
										}
										SetStunSuffix(randomLevel);
										break;
								default:
										damage = 4;
										AddDamageValue(1.2f-(variationPer*0.2f));
										knockBack += 0.1f;
										AddKnockBackValue(0.01f+(0.025f*variationPer));
										attackSpeedMultiplier = 1.1f +(variationPer*0.14f);
										AddAttackSpeedMultiplierValue(-0.009f);
										if (rareItem)
										{
											AddKnockBackValue(0.01f);
											attackSpeedMultiplier -= 0.05f;
										}
										SetKnockBackSuffix(randomLevel);
										break;
								}
						break;

			default:
				// An element type with no case gets a plain damage axe and a fixed suffix.
				damage = 3;
				AddDamageValue(1f);
				itemSuffix = "OF UNKNOWNESS";
				break;
		}
	}

	/// <summary>
	/// Maps level to a suffix: up to 6 gives OF CHIPPING, 7 to 11 OF SPLITTING, 12 to 19 OF
	/// HACKING, and 20 or more OF DISMEMBERMENT, so level 15 gives OF HACKING.
	/// </summary>
	protected override void SetPhysicalSuffix(int level)
	{
		if (level <= 6)
		{
			itemSuffix = "OF CHIPPING";
		}
		else if (level <= 6)
		{
			itemSuffix = "OF CHOPPING";
		}
		else if (level <= 11)
		{
			itemSuffix = "OF SPLITTING";
		}
		else if (level <= 19)
		{
			itemSuffix = "OF HACKING";
		}
		else
		{
			itemSuffix = "OF DISMEMBERMENT";
		}
	}

	/// <summary>
	/// Adds the level-scaled part of damage: randomLevel × amount × 1.3, rounded to an int. At
	/// level 10 an amount of 1.15 adds RoundToInt(14.95) = 15; level 0 adds nothing, and a negative
	/// amount subtracts.
	/// </summary>
	protected override void AddDamageValue (float amount){
				
		damage += Mathf.RoundToInt(randomLevel*amount*1.3f);

	}

	/// <summary>
	/// Same pattern as AddDamageValue for fire damage; the ice helper also uses 1.3, while the
	/// ethereal, fire-over-time and poison helpers use 1.4, 1.5 and 1.6.
	/// </summary>
	protected override void AddFireDamageValue (float amount){
		
		damageFire += Mathf.RoundToInt(randomLevel*amount*1.3f);

	}

	protected override void AddIceDamageValue (float amount){
		
		damageIce += Mathf.RoundToInt(randomLevel*amount*1.3f);

	}

	protected override void AddEtherealDamageValue (float amount){
		damageEthereal += Mathf.RoundToInt(randomLevel*amount*1.4f);

	}

	/// <summary>
	/// Poison has the steepest factor: amount 1.2 at level 10 adds RoundToInt(19.2) = 19.
	/// </summary>
	protected override void AddPoisonDamageValue (float amount){
		
		poisonDOT += Mathf.RoundToInt(randomLevel*amount*1.6f);

	}

	protected override void AddFireDOTValue (float amount){
		
		fireDOT += Mathf.RoundToInt(randomLevel*amount*1.5f);

	}

	/// <summary>
	/// The level picks a band (up to 1, 2 to 4, 5 to 7, 8 to 11, 12 to 15, 16 to 19, 20 to 23, 24
	/// and up), then randomVariation % 5 picks one of five words in it, e.g. level 9 with variation
	/// 2 gives SHARP.
	/// </summary>
	protected override void SetPrefix (int level){
		if (level <= 1)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "CRUSTY";
					break;
				case 1:
					itemPrefix = "RUSTY";
					break;
				case 2:
					itemPrefix = "DAINTY";
					break;
				case 3:
					itemPrefix = "FLIMSY";
					break;
				default:
					itemPrefix = "HARMLESS";
					break;
			}
		}
		else if (level <= 4)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "BLUNT";
					break;
				case 1:
					itemPrefix = "DULL";
					break;
				case 2:
					itemPrefix = "POINTLESS";
					break;
				case 3:
					itemPrefix = "DAMAGED";
					break;
				default:
					itemPrefix = "SOFT";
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
					itemPrefix = "STANDARD";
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
					itemPrefix = "NICE";
					break;
				case 2:
					itemPrefix = "SHARP";
					break;
				case 3:
					itemPrefix = "KEEN";
					break;
				default:
					itemPrefix = "DECENT";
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
					itemPrefix = "CRUEL";
					break;
				case 2:
					itemPrefix = "SUPERIOR";
					break;
				case 3:
					itemPrefix = "INJUROUS";
					break;
				default:
					itemPrefix = "DANGEROUS";
					break;
			}
		}
		else if (level <= 19)
		{
			switch (randomVariation % 5)
			{
				case 0:
					itemPrefix = "CHAMPION";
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
		else if (level>=24)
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
	/// Scales amount by randomLevel, clamps it to 0.01..100, multiplies by 1.35 and rounds to two
	/// decimals. At level 10, 0.0025 gives 0.025 × 135 = 3.375, rounded to 3, so 0.03 is added; at
	/// level 0 the clamp still adds 0.01.
	/// </summary>
	protected override void AddCriticalChanceValue(float amount)
	{
		criticalChance += Mathf.Round(Mathf.Clamp(amount*randomLevel, 0.01f, 100f)*135f)/100f;
	}
	
	/// <summary>
	/// Builds the text once from the localized name line plus the entry under the name with " D"
	/// appended, then caches it. A name of length 0 or 1 only logs an error, but the flag is still
	/// set, so later calls return the stored value without retrying.
	/// </summary>
	protected override string GetUnlockableDestription()
	{ 
		
		if (!unlockableDescriptionSet)
		{
			if (unlockableName.Length>1)
			{
				unlockableDescription = Language.Get(unlockableName)+"\n";
				unlockableDescription += Language.Get(unlockableName+" D");
			}
			else
			{
				Debug.LogError("Axe "+name+" does not have a description code!");
				
			}
			unlockableDescriptionSet = true;
		}
		return unlockableDescription;
	}
}
