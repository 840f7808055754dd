/*
 * Builds a two-element sword on top of the random sword's level-scaled helpers. SetupValues clears
 * the stats and runs AddElementValues for the primary and then the secondary element, so their
 * contributions mostly stack. It then calls ModifyValuesBy with 0.66 and rebuilds the name as
 * SPECIAL plus element-based prefix and suffix calls. Unlike the parent, it never calls
 * base.SetupValues.
 */
using UnityEngine;

public class ItemBladeMasterSwordSpecial: ItemBladeMasterSwordRandom {

	/// <summary>
	/// Element applied second in AddElementValues and passed to SetSuffix.
	/// </summary>
	public ElementType elementTypeSecondary;

	protected override void SetupValues() {
		ClearValues();

		AddElementValues(elementType);
		AddElementValues(elementTypeSecondary);

		ModifyValuesBy(0.66f);

		// The prefix is emptied and then set to SPECIAL, and itemSuffixNotSet is raised with an
		// empty suffix before the two-argument SetPrefix and SetSuffix run.
		itemPrefix = string.Empty;
		itemSuffix = string.Empty;
		itemSuffixNotSet = true;

		itemPrefix = "SPECIAL";
		SetPrefix(elementType, randomLevel);
		SetSuffix(elementTypeSecondary, randomLevel);

	}

	/// <summary>
	/// Mostly adds with +=, so the two calls sum. Fields set with plain = (auraVampirism,
	/// slowDownM, Chiller's damageIce and the default branch's criticalChance) keep whichever call
	/// wrote them last, so swapping the element order can change the result.
	/// </summary>
	protected void AddElementValues(ElementType eType) {

		float chanceControl = 1 - (randomVariation * 0.25f);
		float damageLevelControl = Mathf.Clamp(1 - (randomLevel * 0.05f), 0f, 1f);

		switch(eType) {

			case ElementType.Physical:
				// Physical adds no stats, only an error log.
				Debug.LogError("Why is the sword on Physical?");
				break;
			case ElementType.Criticals:

				switch(randomVariation % 2) {
					case 0:
						//Striker
						this.damage += 3;
						AddDamageValue(1.05f - (chanceControl * 0.1f));
						this.criticalChance = this.criticalChance + 0.05f + (chanceControl * 0.04f);
						AddCriticalChanceValue(0.005f +(chanceControl * 0.005f));

						SetCriticalsSuffix(randomLevel);
						break;
					default:
						//Cutter
						this.damage += 3;
						AddDamageValue(1.1f - (chanceControl * 0.2f));
						this.criticalChance = this.criticalChance + 0.05f + (chanceControl * 0.03f);
						AddCriticalChanceValue(0.005f +(chanceControl * 0.004f));

						SetCriticalsSuffix(randomLevel);
						break;
				};
				break;
			case ElementType.Fire:
				switch(randomVariation % 3) {
					case 0:
						//Flamer
						this.damage += 2;
						AddDamageValue(0.6f - (chanceControl * 0.2f));
						this.fireDOT += 1;
						AddFireDamageValue(0.48f +(chanceControl * 0.3f));
						this.attackSpeedMultiplier -= 0.05f;
						AddAttackSpeedMultiplierValue(-0.0011f);
						this.comboGainMultiplier += 0.05f;
						AddComboGainMultiplierValue(0.02f);
						break;
					case 1:
						//Ember
						this.damageFire += 1;
						// Ember adds no base damage; its value comes from fire damage and fire
						// damage over time.
						AddFireDamageValue(0.2f - (chanceControl * 0.1f));
						this.fireDOT += 2;
						AddFireDOTValue(0.9f + (chanceControl * 0.2f));
						this.comboGainMultiplier += 0.05f;
						AddComboGainMultiplierValue(0.03f);
						break;
					default:
						//Scalder
						this.damage += 1;
						AddDamageValue(0.4f - (chanceControl * 0.1f));
						this.fireDOT += 2;
						AddFireDOTValue(0.6f + (chanceControl * 0.2f));
						this.attackSpeedMultiplier -= 0.05f; 
						AddAttackSpeedMultiplierValue(-0.001f);
						this.comboGainMultiplier += 0.05f;
						AddComboGainMultiplierValue(0.024f);
						break;
				};
				break;
			// In the parent, AreaOfEffect falls to the default case. Here both variants add fire
			// damage over time and set fireyExplodingCorpses.
			case ElementType.AreaOfEffect:
				switch(randomVariation % 2) {
					case 0:
						//Firey
						this.damage += 1;
						AddDamageValue(0.6f - (chanceControl * 0.2f));
						this.fireDOT += 2;
						AddFireDamageValue(0.5f +(chanceControl * 0.2f));
						this.attackSpeedMultiplier -= 0.04f;
						AddAttackSpeedMultiplierValue(-0.0012f);

						this.fireyExplodingCorpses = true;

						break;
					default:
						//burnous
						this.damage += 1;
						AddDamageValue(0.2f - (chanceControl * 0.1f));
						this.fireDOT += 3;
						AddFireDOTValue(1f + (chanceControl * 0.2f));
						this.fireyExplodingCorpses = true;
						break;
					
				};
				break;
			case ElementType.Ice:
				switch(randomVariation % 3) {
					case 0:
						//Freezer
						this.damage += 1;
						AddDamageValue(0.35f - (chanceControl * 0.2f));
						this.damageIce += 2;
						AddIceDamageValue(0.4f +(chanceControl * 0.2f));
						this.slowDownM = 0.9f;
						AddSlowDownMultiplierValue(-0.01f);
						break;
					case 1:
						//Chiller
						this.damage += 1;
						AddDamageValue(0.4f - (chanceControl * 0.2f));
						this.damageIce = 2;
						AddIceDamageValue(0.6f +(chanceControl * 0.2f));
						this.slowDownM = 0.9f;
						AddSlowDownMultiplierValue(-0.005f);
						break;
					default:
						//Icicle
						this.damage += 1;
						AddDamageValue(0.2f);
						this.damageIce += 1;
						AddIceDamageValue(0.5f);
						this.slowDownM = 0.75f;
						AddSlowDownMultiplierValue(-0.01f);
						break;
				};
				break;
			case ElementType.Death:
				this.damage += 3;
				AddDamageValue(1f - (chanceControl * 0.2f));
				this.auraVampirism = 0.003f;
				AddVampirismValue(0.0004f + 0.002f * chanceControl);

				// Remainder 0 lowers the attack speed multiplier; any other remainder adds 0.002
				// to the 0.003 auraVampirism just set.
				if(randomVariation % 3 == 0) {
					this.attackSpeedMultiplier -= 0.04f;
					AddAttackSpeedMultiplierValue(-0.0015f);
				}
				else {
					this.auraVampirism += 0.002f;
				}
				break;
			case ElementType.Poison:
				this.damage += 1;
				AddDamageValue(0.5f - (chanceControl * 0.25f));
				this.poisonDOT += 2;
				AddPoisonDamageValue(0.64f + (chanceControl * 0.33f));
				// Even variations add a second poison damage roll. Odd ones lower the attack speed
				// multiplier further as chanceControl rises.
				if(randomVariation % 2 == 0) {
					AddPoisonDamageValue(0.3f);
				}
				else {
					this.attackSpeedMultiplier -= 0.04f;
					AddAttackSpeedMultiplierValue(-0.0015f - 0.001f * chanceControl);
				}
				break;
			case ElementType.Ethereal:
				switch(randomVariation % 2) {
					case 0:
						//Phaser
						this.damage += 1;
						AddDamageValue(0.5f - (chanceControl * 0.2f));
						this.damageEthereal += 1;
						AddEtherealDamageValue(0.65f + (chanceControl * 0.2f));
						this.weakenChance += 0.03f;
						AddWeakenChanceValue(0.0035f);
						break;
					default:
						//stricter
						this.damage += 1;
						AddDamageValue(0.5f - (chanceControl * 0.2f));
						this.damageEthereal += 1;
						AddEtherealDamageValue(0.55f + (chanceControl * 0.2f));
						this.weakenChance += 0.04f;
						AddWeakenChanceValue(0.004f);
						break;
				}
				break;
			case ElementType.Lightning:
				switch(randomVariation % 2) {
					case 0:
						//spirit
						this.damage += 2;
						AddDamageValue(0.8f - (chanceControl * 0.2f));
						AddStunValue(0.002f + (0.002f * chanceControl));
					break;
				default:
					//Shocker			  
					this.damage += 3;
					AddDamageValue(1.2f - (chanceControl * 0.2f));
					this.knockBack += 0.1f;
					AddKnockBackValue(0.01f + (0.025f * chanceControl));
					break;
				}
				// This parity check matches the switch above, so variant 0 also gets the attack
				// speed cut. Shocker gets 2 more base damage plus round(level * 0.2 * 0.9).
				if(randomVariation % 2 == 0) {
					this.attackSpeedMultiplier -= 0.04f;
					AddAttackSpeedMultiplierValue(-0.0008f);
				}
				else {
					this.damage += 2;
					AddDamageValue(0.2f);
				}
				break;
			default:
				// Unlike the parent, this default adds to damage, but criticalChance is still
				// overwritten. If this call runs second, it discards the crit chance the other
				// element added.
				this.damage = this.damage + 2 + (int)Mathf.Round(this.randomLevel * 0.87f);
				this.criticalChance = 0.0125f * this.randomLevel;
				break;
		}





	}


	/// <summary>
	/// Unlock state is checked with the primary element only; elementTypeSecondary plays no part.
	/// </summary>
	protected override bool LoadUnlocked() {
		return ContentController.IsUnlocked(unlockableType, elementType);
	}


}
