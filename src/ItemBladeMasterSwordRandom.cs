/*
 * Rolls a sword's stats from its element, a variation number and a level. SetupValues clears the
 * fields and lets the parent set its values. It then picks an archetype from elementType and
 * randomVariation (or its remainder), fixes base values with plain assignments and adds
 * level-scaled amounts through Add helpers. Many archetypes add a bonus when rareItem is set, and
 * several also choose a name suffix. The overridden helpers below give the level scaling, and the
 * prefix and description methods build the displayed name and text.
 */
using UnityEngine;

public class ItemBladeMasterSwordRandom: ItemBladeMaster {

	/// <summary>
	/// ClearValues runs before base.SetupValues, and the element switch runs last. Fields set here
	/// with = replace what the parent set, while += and the Add helpers build on it.
	/// </summary>
	protected override void SetupValues() {
		ClearValues();
		base.SetupValues();

		// chanceControl falls by 0.25 per variation step: 0 gives 1, 1 gives 0.75, 2 gives 0.5 and
		// 4 gives 0. Anything above 4 goes negative, so terms multiplied by it shrink and can turn
		// into deductions.
		float chanceControl = 1 - (randomVariation * 0.25f);
		// Clamped to 0..1 and shrinking with level: level 4 gives 0.8, and level 20 or more gives
		// 0. The small 0.03 and 0.02 deductions in the Physical and Fire damage rolls therefore
		// fade out on high-level swords.
		float damageLevelControl = Mathf.Clamp(1 - (randomLevel * 0.05f), 0f, 1f);

		switch(elementType) {
			case ElementType.Physical:
				Debug.Log("Sword Random Variation !! " + randomVariation + " " + unlockableType + " " + elementType);
				// Physical switches on the raw variation, so only 0 to 3 get their own archetype
				// and every other value, negatives included, lands on the default one.
				switch(randomVariation) {
					case 0:
						//Poker
						this.damage = 2;
						AddDamageValue(1f - 0.03f * damageLevelControl);
						AddCriticalChanceValue(0.003f);
						this.criticalChance += 0.02f;
								
						//rare
						if(this.rareItem) {
							this.stun = 0.03f;
							// At randomLevel 5, (0.005 + 0.025) * 100 = 3, which is rounded and
							// divided back to 0.03, giving a rare stun of 0.06. Rounding keeps the
							// stun to two decimals.
							this.stun += Mathf.Round( (0.005f + (0.005f * randomLevel)) * 100f ) / 100f;
						}
						break;
					case 1:
						//Dagger
						this.damage = 2;
						AddDamageValue(0.85f - 0.03f * damageLevelControl);
						this.attackSpeedMultiplier = 0.94f;
						AddAttackSpeedMultiplierValue(-0.002f);

						//rare
						if(this.rareItem) {
							this.attackSpeedMultiplier -= 0.02f;
							AddAttackSpeedMultiplierValue(-0.002f);
						}
						SetSpeedSuffix(randomLevel);
						break;
					case 2:
						//Needler
						this.damage = 2;
						AddDamageValue(0.9f - 0.03f * damageLevelControl);
						AddCriticalChanceValue(0.003f);
						this.criticalChance += 0.02f;

						//rare
						if(this.rareItem) {
							this.criticalsMultiplier += 0.025f * randomLevel;
						}
						break;
					case 3:
						//Pommel
						this.damage = 3;
						AddDamageValue(0.93f);
						// Combo gain grows 0.05 per level on top of 1.05, so level 4 gives 1.25.
						this.comboGainMultiplier = 1.05f + (randomLevel * 0.05f);
						
						//New Naming
						SetRageSuffix(randomLevel);
						//Rares
						if(this.rareItem) {
							this.knockBack += 0.0125f * randomLevel;
						}
						break;
					default:
						//Slayer
						this.damage = 2;
						AddDamageValue(0.82f);
						this.attackSpeedMultiplier = 0.94f;
						AddAttackSpeedMultiplierValue(-0.005f);
						SetSpeedSuffix(randomLevel);
						//rare
						if(this.rareItem) {
							this.criticalChance += 0.01f;
							AddCriticalChanceValue(0.0037f);
						}
						break;
				};
				break;
			case ElementType.Criticals:

				// The archetype comes from parity, but chanceControl uses the full variation.
				// Variations 0 and 2 are both Striker with chanceControl 1 and 0.5, and at 2 crit
				// chance gains 0.05 + 0.035.
				switch(randomVariation % 2) {
					case 0:
						//Striker
						this.damage = 3;
						AddDamageValue(1.05f);
						this.criticalChance = this.criticalChance + 0.05f + (chanceControl * 0.07f);
						AddCriticalChanceValue(0.005f + (chanceControl * 0.005f));
						this.attackSpeedMultiplier = 1.09f + (chanceControl * 0.1f);
						//rare
						if(this.rareItem) {
							if(randomVariation %2 == 0) {
								this.criticalChance += 0.05f;
								AddCriticalsMultiplierValue(0.03f);
							}
							else {
								this.damageMultiplier += 0.15f;
								AddDamageMultiplierValue(0.02f);
							}
						}
						SetCriticalsSuffix(randomLevel);
						break;
					default:
						//Cutter
						this.damage = 3;
						AddDamageValue(1.1f - (chanceControl * 0.2f));
						this.criticalChance = this.criticalChance + 0.05f + (chanceControl * 0.1f);
						AddCriticalChanceValue(0.005f + (chanceControl * 0.005f));
						//rare
						if(this.rareItem) {
							if(randomVariation %2 == 0) {
								this.criticalChance += 0.05f;
								AddCriticalChanceValue(0.007f);
							}
							else {
								this.damageMultiplier += 0.15f;
								AddDamageMultiplierValue(0.02f);
							}
						}
						SetCriticalsSuffix(randomLevel);
						break;
				};
				break;
			case ElementType.Fire:
				switch(randomVariation % 3) {
					case 0:
						//Flamer
						this.damage = 1;
						// At variation 0 and level 10, chanceControl is 1 and damageLevelControl
						// is 0.5, giving 0.55 - 0.2 - 0.01 = 0.34. AddDamageValue then adds
						// round(10 * 0.34 * 0.9) = 3 to the base 1.
						AddDamageValue(0.55f - (chanceControl * 0.2f) - (0.02f * damageLevelControl));
						this.damageFire = 1;
						AddFireDamageValue(0.48f + (chanceControl * 0.2f));
						this.criticalChance += 0.02f;
						AddCriticalChanceValue(0.003f);
						//rare
						if(this.rareItem) {
							AddFireDOTValue(0.3f);
						}
						break;
					case 1:
						//Ember
						this.damage = 1;
						AddDamageValue(0.25f - (chanceControl * 0.1f));
						this.damageFire = 1;
						AddFireDamageValue(0.275f + (chanceControl * 0.1f));
						AddFireDOTValue(0.4f + (chanceControl * 0.2f));
						//rare
						if(this.rareItem) {
							this.fireyExplodingCorpses = true;
						}
						break;
					default:
						//Scalder
						this.damage = 1;
						AddDamageValue(0.4f - (chanceControl * 0.1f));
						this.damageFire = 1;
						AddFireDamageValue(0.4f + (chanceControl * 0.1f));
						this.attackSpeedMultiplier = 0.87f; 
						AddAttackSpeedMultiplierValue(-0.002f);
						//rare
						if(this.rareItem) {
							AddFireDOTValue(0.25f);
						}
						break;
				};
				break;
			case ElementType.Ice:
				switch(randomVariation % 3) {
					case 0:
						//Freezer
						this.damage = 1;
						AddDamageValue(0.35f - (chanceControl * 0.2f));
						this.damageIce = 1;
						AddIceDamageValue(0.4f + (chanceControl * 0.2f));
						this.slowDownM = 0.9f;
						AddSlowDownMultiplierValue(-0.01f);
						AddCriticalChanceValue(0.0025f);
						this.criticalChance += 0.02f;
						break;
					case 1:
						//Chiller
						this.damage = 1;
						AddDamageValue(0.35f - (chanceControl * 0.2f));
						this.damageIce = 1;
						AddIceDamageValue(0.6f + (chanceControl * 0.2f));
						this.slowDownM = 0.9f;
						AddSlowDownMultiplierValue(-0.005f);
						break;
					default:
						//Icicle
						this.damage = 1;
						AddDamageValue(0.2f);
						this.damageIce = 1;
						AddIceDamageValue(0.5f);
						this.attackSpeedMultiplier = 0.8f;
						this.slowDownM = 0.8f;
						AddSlowDownMultiplierValue(-0.01f);
						break;
				};
				//rare
				if(this.rareItem) {
					AddSlowDownMultiplierValue(-0.01f);
				}
				break;
			case ElementType.Death:
				// The side bonus depends on randomVariation % 3: remainder 1 adds crit chance,
				// remainder 0 lowers the attack speed multiplier, and any other remainder raises
				// auraVampirism.
				this.damage = 4;
				AddDamageValue(1f - (chanceControl * 0.2f));
				this.auraVampirism = 0.003f;
				AddVampirismValue(0.0004f + 0.002f * chanceControl);

				if(randomVariation % 3 == 1) {
					AddCriticalChanceValue(0.005f);
					this.criticalChance += 0.02f;
					if(this.rareItem) {
						this.criticalChance += 0.02f;
						AddCriticalChanceValue(0.005f);
					}
				}
				else if(randomVariation % 3 == 0) {
					this.attackSpeedMultiplier -= 0.08f;
					AddAttackSpeedMultiplierValue(-0.002f);
					if(this.rareItem) {
						this.attackSpeedMultiplier -= 0.08f;
						AddAttackSpeedMultiplierValue(-0.003f);
					}
				}
				else {
					this.auraVampirism += 0.002f;
					if(!this.rareItem) {
						this.auraVampirism += 0.004f;
						AddVampirismValue(0.0003f);
					}
				}
				break;
			case ElementType.Poison:
				this.damage = 1;
				AddDamageValue(0.5f - (chanceControl * 0.25f));
				this.poisonDOT = 2;
				AddPoisonDamageValue(0.84f - (chanceControl * 0.15f));
				this.attackSpeedMultiplier = 0.92f - (0.03f * chanceControl);
				AddAttackSpeedMultiplierValue(-0.003f * chanceControl);

				// Poison's variation only matters for rare items, where randomVariation % 3 picks
				// faster attacks, extra poison damage with plague, or panic chance with its
				// suffix.
				if(this.rareItem) {
					switch(randomVariation % 3) {
						case 0:
							this.attackSpeedMultiplier += -0.02f;
							AddAttackSpeedMultiplierValue(-0.003f);
							break;
						case 1:
							AddPoisonDamageValue(0.4f);
							this.plague = true;
							break;
						default:
							this.panicChance = 0.02f;
							AddPanicChanceValue(0.0018f);
							SetPanicSuffix(randomLevel);
							break;
					}
				}
				break;
			case ElementType.Ethereal:
				switch(randomVariation % 2) {
					case 0:
						//Phaselorn

						this.damage = 1;
						AddDamageValue(0.5f - (chanceControl * 0.2f));
						this.damageEthereal = 1;
						AddEtherealDamageValue(0.65f + (chanceControl * 0.2f));
						this.weakenChance += 0.03f;
						AddWeakenChanceValue(0.0035f);

						if(this.rareItem) {
							AddWeakenChanceValue(0.0015f);
							AddEtherealDamageValue(0.4f);
						}
						break;
					default:
						//spirit
						this.damage = 1;
						AddDamageValue(0.5f - (chanceControl * 0.2f));
						this.damageEthereal = 1;
						AddEtherealDamageValue(0.55f  + (chanceControl * 0.2f));
						this.weakenChance += 0.04f;
						AddWeakenChanceValue(0.004f);
						if(this.rareItem) {
							this.weakenChance += 0.03f;
							AddWeakenChanceValue(0.002f);
							AddEtherealDamageValue(0.3f);
						}
						SetWeakenSuffix(randomLevel);
						break;
				}
				break;
			case ElementType.Lightning:
			switch(randomVariation % 2) {
				case 0:
						//spirit
						this.damage = 2;
						AddDamageValue(0.8f - (chanceControl * 0.2f));
						AddStunValue(0.002f + (0.002f * chanceControl));

						// Variant 0 lowers attackSpeedMultiplier from whatever value the parent
						// left. The other variant overwrites it with 1.1 + chanceControl * 0.14.
						this.attackSpeedMultiplier -= 0.05f + (0.05f * chanceControl);
						if(this.rareItem) {
							this.attackSpeedMultiplier -= 0.1f;
						}
						SetStunSuffix(randomLevel);
						
						break;
				default:
					//Shocker			  
					this.damage = 3;
					AddDamageValue(1.2f - (chanceControl * 0.2f));
					this.knockBack += 0.1f;
					AddKnockBackValue(0.01f + (0.025f * chanceControl));

					this.attackSpeedMultiplier = 1.1f + (chanceControl * 0.14f);
					AddAttackSpeedMultiplierValue(-0.01f);
					if (this.rareItem) {
						AddKnockBackValue(0.05f);
						this.attackSpeedMultiplier -= 0.05f;
					}
					SetKnockBackSuffix(randomLevel);
					

					break;
				}
				break;
			default:
				// Any other element ignores the variation: damage is 2 + round(level * 0.87), and
				// criticalChance is overwritten rather than added to. At level 10 that gives 2 + 9
				// = 11 damage and 0.125 crit chance.
				this.damage = 2 + (int)Mathf.Round(this.randomLevel * 0.87f);
				this.criticalChance = 0.0125f * this.randomLevel;
				break;
		}

	}

	/// <summary>
	/// Maps level to a suffix by bands: up to 6 gives POKING, 7 to 11 SEVERING, 12 to 19 CLEAVING,
	/// and 20 or more KILLING.
	/// </summary>
	protected override void SetPhysicalSuffix(int level) {
		if(level <= 6) {
			itemSuffix = "OF POKING"; 
		}
		else if(level <= 6) {
			itemSuffix = "OF CUTTING"; 
		}
		else if(level <= 11) {
			itemSuffix = "OF SEVERING"; 
		}
		else if(level <= 19) {
			itemSuffix = "OF CLEAVING"; 
		}
		else {
			itemSuffix = "OF KILLING"; 
		}
	}

	/// <summary>
	/// Adds round(randomLevel * amount * 0.9) cast to int, so level 10 and amount 0.97 adds
	/// round(8.73) = 9. Mathf.Round sends halves to the even number, and a negative amount lowers
	/// the total.
	/// </summary>
	protected override void AddDamageValue(float amount) {
		this.damage += (int) Mathf.Round( this.randomLevel * amount * 0.9f);
	}
	protected override void AddFireDamageValue(float amount) {
		this.damageFire += (int) Mathf.Round( this.randomLevel * amount * 0.9f);
	}
	protected override void AddIceDamageValue(float amount) {
		this.damageIce += (int) Mathf.Round( this.randomLevel * amount * 0.9f);
	}
	/// <summary>
	/// Ethereal, poison and fire damage over time use the same rounding with factors 1.06, 1.2 and
	/// 1.25, so at level 10 an ethereal amount of 0.65 adds round(6.89) = 7.
	/// </summary>
	protected override void AddEtherealDamageValue(float amount){
			this.damageEthereal += (int) Mathf.Round( this.randomLevel * amount * 1.06f);
	}
	protected override void AddPoisonDamageValue(float amount) {
		this.poisonDOT += (int) Mathf.Round( this.randomLevel * amount * 1.2f);
	}
	protected override void AddFireDOTValue(float amount) {
		this.fireDOT += (int) Mathf.Round( this.randomLevel * amount * 1.25f);
	}
	/// <summary>
	/// The level picks a band (up to 1, 4, 7, 11, 15, 19, 23, then 24 and above), and
	/// randomVariation % 5 picks one of five words in it. The same variation therefore keeps its
	/// slot as the level climbs, and a negative variation gives a negative remainder that lands on
	/// the default word.
	/// </summary>
	protected override void SetPrefix(int level) {
		if(level <= 1) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "CRUSTY";
							break;
						case 1:
							this.itemPrefix = "RUSTY";
							break;
						case 2:
							this.itemPrefix = "DAINTY";
							break;
						case 3:
							this.itemPrefix = "FLIMSY";
							break;
						default:
							this.itemPrefix = "HARMLESS";
							break;
			}
		}
		else if(level <= 4) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "BLUNT";
							break;
						case 1:
							this.itemPrefix = "DULL";
							break;
						case 2:
							this.itemPrefix = "POINTLESS";
							break;
						case 3:
							this.itemPrefix = "DAMAGED";
							break;
						default:
							this.itemPrefix = "SOFT";
							break;
			}
		}
		else if(level <= 7) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "COMMON";
							break;
						case 1:
							this.itemPrefix = "AVERAGE";
							break;
						case 2:
							this.itemPrefix = "ORDINARY";
							break;
						case 3:
							this.itemPrefix = "ADEQUATE";
							break;
						default:
							this.itemPrefix = "MEDIOCRE";
							break;
			}
		}
		else if(level <= 11) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "FINE";
							break;
						case 1:
							this.itemPrefix = "NICE";
							break;
						case 2:
							this.itemPrefix = "SHARP";
							break;
						case 3:
							this.itemPrefix = "KEEN";
							break;
						default:
							this.itemPrefix = "DECENT";
							break;
			}
		}
		else if(level <= 15) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "GREAT";
							break;
						case 1:
							this.itemPrefix = "CRUEL";
							break;
						case 2:
							this.itemPrefix = "SUPERIOR";
							break;
						case 3:
							this.itemPrefix = "INJUROUS";
							break;
						default:
							this.itemPrefix = "DANGEROUS";
							break;
			}
		}
		else if(level <= 19) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "CHAMPION";
							break;
						case 1:
							this.itemPrefix = "MURDEROUS";
							break;
						case 2:
							this.itemPrefix = "FATAL";
							break;
						case 3:
							this.itemPrefix = "DEADLY";
							break;
						default:
							this.itemPrefix = "LETHAL";
							break;
			}
		}
		else if(level <= 23) {
			switch (this.randomVariation % 5) {
						case 0:
							this.itemPrefix = "EPIC";
							break;
						case 1:
							this.itemPrefix = "MAJESTIC";
							break;
						case 2:
							this.itemPrefix = "MAGNIFICENT";
							break;
						case 3:
							this.itemPrefix = "LEGENDARY";
							break;
						default:
							this.itemPrefix = "MYTHIC";
							break;
			}
		}
		else if(level >= 24) {
			switch (this.randomVariation % 5) {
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
							this.itemPrefix = "SUPER";
							break;
						default:
							this.itemPrefix = "GODLY";
							break;
			}
		}
	}
	/// <summary>
	/// The scaled amount is clamped to at least 0.01, then multiplied by 1.35 and rounded to
	/// hundredths. Level 10 with 0.003 adds round(4.05)/100 = 0.04, and level 0 or a negative
	/// amount still adds 0.01.
	/// </summary>
	protected override void AddCriticalChanceValue(float amount) {
		this.criticalChance += Mathf.Round(Mathf.Clamp(amount * this.randomLevel, 0.01f, 100) * 135f) / 100f;
	}
	/// <summary>
	/// Builds the description once and caches it: the localized name, a newline, then the text
	/// stored under the name plus " D". The flag is raised even when the name is too short, so the
	/// error logs once and later calls return the cached value unchanged.
	/// </summary>
	protected override string GetUnlockableDestription() {
		if(!unlockableDescriptionSet) {
			if(unlockableName.Length > 1) {
				unlockableDescription = Language.Get(unlockableName) + "\n";
				unlockableDescription += Language.Get(unlockableName + " D");
			}
			else {
				Debug.LogError("Sword " + this.name + " does not have a description code!");
			}

			unlockableDescriptionSet = true;
		}

		return unlockableDescription;
	}
}
