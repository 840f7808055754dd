/*
 * Builds a special axe that mixes two elements. It runs the parent's random-axe setup for the
 * primary element, then stacks one bonus pass for the primary and one for elementTypeSecondary,
 * hands the total to ModifyValuesBy with 0.66, and rebuilds the name. The primary element drives
 * the prefix and the secondary the suffix, and the item is reported unlocked only when both
 * elements are unlocked.
 */
using UnityEngine;

public class ItemBladeMasterAxeSpecial : ItemBladeMasterAxeRandom
{

	// Constructor
	public ItemBladeMasterAxeSpecial():base(){
	}
	/// <summary>
	/// Second element: it drives the second AddElementValues pass, the suffix and the unlock check.
	/// </summary>
	public ElementType elementTypeSecondary;
	
	/// <summary>
	/// The parent setup lays down the primary element's values, both passes stack on top, and
	/// ModifyValuesBy runs after all three layers. The names are reset afterwards, discarding any
	/// suffix the passes set, before prefix and suffix are rebuilt from the two elements.
	/// </summary>
	protected override void SetupValues()
	{
				
		ClearValues();
		base.SetupValues();
		AddElementValues(elementType);
		AddElementValues(elementTypeSecondary);
		ModifyValuesBy(0.66f);

		itemPrefix = string.Empty;
		itemSuffix = string.Empty;
		itemSuffixNotSet = true;
		
		itemPrefix = "SPECIAL";
		SetPrefix(elementType, randomLevel);
		
		SetSuffix(elementTypeSecondary, randomLevel);
	}
	
	/// <summary>
	/// Mostly adds to the current values so the two passes stack, but slowDownM and auraVampirism
	/// are assigned, as are damageIce in Ice case 1 and criticalChance in the default branch, so
	/// for those the later pass wins.
	/// </summary>
	protected void AddElementValues(ElementType eType)
	{
		float variationPer = 1f - (randomVariation*0.25f);

		switch (eType)
		{
			case ElementType.Physical:
				// Physical adds no bonus here; it only logs an error.
				Debug.LogError("Why is the axe on Physical?");
				break;
			case ElementType.Criticals:
						switch (randomVariation%2)
						{
							case 0:
										damage+=3;
										AddDamageValue(1.05f-(variationPer*0.1f));
										criticalChance+=0.06f+(variationPer*0.04f);
										AddCriticalChanceValue(0.0066f+(variationPer*0.005f));
										attackSpeedMultiplier+=0.05f;
										AddAttackSpeedMultiplierValue(-0.0016f);
										SetCriticalsSuffix(randomLevel);
										break;
							default:
										damage+=3;
										AddDamageValue(1.1f-(variationPer*0.2f));
										criticalChance+=0.06f+(variationPer*0.03f);
										AddCriticalChanceValue(0.0066f+(variationPer*0.004f));
										attackSpeedMultiplier+=0.05f;
										AddAttackSpeedMultiplierValue(-0.0016f);
										SetCriticalsSuffix(randomLevel);
										break;
							}
				break;


			case ElementType.Fire:
						switch (randomVariation%2)
						{
							case 0:
											damage+=2;
											AddDamageValue(0.6f-(variationPer*0.2f));
											fireDOT++;
											AddFireDamageValue(0.8f+(variationPer*0.2f));
											comboGainMultiplier+=0.1f;
											AddComboGainMultiplierValue(0.045f);
											attackSpeedMultiplier+=0.03f;
											AddAttackSpeedMultiplierValue(-0.0016f);
											break;
							default:
											damage+=2;
											AddDamageValue(0.4f-(variationPer*0.1f));
											fireDOT+=2;
											AddFireDOTValue(0.8f+(variationPer*0.2f));
											comboGainMultiplier+=0.05f;
											AddComboGainMultiplierValue(0.03f);
											break;
						}

				break;
			case ElementType.AreaOfEffect:
						switch (randomVariation%2)
						{
							case 0:
											damage+=1;
											AddDamageValue(0.6f-(variationPer*0.2f));
											fireDOT+=3;
											AddFireDamageValue(1F+(variationPer*0.3f));
											attackSpeedMultiplier+=0.03f;
											AddAttackSpeedMultiplierValue(-0.0016f);
											fireyExplodingCorpses = true;
											break;
							default:
											damage+=1;
											AddDamageValue(0.3f-(variationPer*0.1f));
											fireDOT+=3;
											AddFireDOTValue(0.8f+(variationPer*0.2f));
											fireyExplodingCorpses = true;
											break;
							
						}
				break;
			case ElementType.Ice:
						switch(randomVariation%3)
						{
							
							case 0:
										
											damage+=1;
											AddDamageValue(0.35f-(variationPer*0.2f));
											damageIce+=2;
											AddIceDamageValue(0.6f+(variationPer*0.2f));
											slowDownM = 0.9f;
											AddSlowDownMultiplierValue(-0.01f);
											attackSpeedMultiplier+=0.04f;
											AddAttackSpeedMultiplierValue(-0.0016f);
											break;
							case 1:
				
											damage+=1;
											AddDamageValue(0.4f-(variationPer*0.2f));
											damageIce=2;
											AddIceDamageValue(0.6f+(variationPer*0.2f));
											slowDownM =0.9f;
											AddSlowDownMultiplierValue(-0.005f);
											break;
							default:
											damage+=1;
											AddDamageValue(0.2f);
											damageIce+=1;
											AddIceDamageValue(0.5f);
											slowDownM = 0.75f;
											AddSlowDownMultiplierValue(-0.01f);
											break;
						}
				break;
			case ElementType.Death:
											damage+=3;
											AddDamageValue(1f-(variationPer*0.2f));
											auraVampirism = 0.003f;
											AddVampirismValue(0.0004f+(0.002f*variationPer));
						
											// Every third variation (0, 3, 6 and so on) gets extra
											// damage, attack speed and 0.004 more vampirism; the
											// others get 0.002.
											if (randomVariation%3==0){
													AddDamageValue(0.25f);
													attackSpeedMultiplier+=0.05f;
													AddAttackSpeedMultiplierValue(-0.0016f);
													auraVampirism+=0.004f;
							
											}
											else{
												auraVampirism+=0.002f;
							
											}
				break;
			case ElementType.Poison:
											damage+=1;
											AddDamageValue(0.5f-(variationPer*0.25f));
											poisonDOT+=2;
											AddPoisonDamageValue(0.8f+(variationPer*0.3f));
						
											if (randomVariation%2==0){
												AddPoisonDamageValue(0.3f);
							
											}
											else{
													attackSpeedMultiplier+=0.04f;
													AddAttackSpeedMultiplierValue(-0.0016f);
													plague = true;
												
											}
				break;
			case ElementType.Ethereal:
							switch (randomVariation%2)
							{
								case 0:
												damage+=1;
												AddDamageValue(0.5f-(variationPer*0.2f));
												damageEthereal++;
												AddEtherealDamageValue(0.65f+(variationPer*0.2f));
												weakenChance+=0.03f;
												AddWeakenChanceValue(0.0035f);
												break;
								default:
												damage+=1;
												AddDamageValue(0.5f-(variationPer*0.2f));
												damageEthereal++;
												AddEtherealDamageValue(0.55f+(variationPer*0.2f));
												weakenChance+=0.04f;
												AddWeakenChanceValue(0.004f);
												break;
							}
						break;
			case ElementType.Lightning:
								switch (randomVariation%4)
								{
									case 0:
												damage+=3;
												AddDamageValue(1.2f-(variationPer*0.2f));
												knockBack += 0.1f;
												AddKnockBackValue(0.01f+(0.025f*variationPer));
												break;
									default:
												damage+=4;
												AddDamageValue(1.4f-(variationPer*0.2f));
												knockBack += 0.13f;
												AddKnockBackValue(0.01f+(0.025f*variationPer));
												attackSpeedMultiplier += 0.04f;
												AddAttackSpeedMultiplierValue(-0.0008f);
												break;
								}
						break;
			
			default:
				// For an unlisted element at level 8, damage rises by 2 + RoundToInt(6.96) = 9 and
				// criticalChance is set to 0.1.
				damage+=2+Mathf.RoundToInt(randomLevel*0.87f);
				criticalChance = 0.0125f*randomLevel;
				break;
		}
	}

	/// <summary>
	/// Both the primary and the secondary element must be unlocked for this unlockable type.
	/// </summary>
	protected override bool LoadUnlocked(){
		return (ContentController.IsUnlocked(unlockableType, elementType)  &&  ContentController.IsUnlocked(unlockableType, elementTypeSecondary));
	}
}
