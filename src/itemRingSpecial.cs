/*
 * Builds a two-element ring: the primary element goes through the full ItemRingRandom setup, then
 * both elements add a reduced stat table, and ModifyValuesBy(0.63f) acts on the combined result.
 * The same randomVariation picks the branch for both elements. Masteries are applied for both, and
 * the ring counts as unlocked only when both elements are.
 */
using UnityEngine;

public class ItemRingSpecial : ItemRingRandom
{
	public ElementType elementTypeSecondary;	// The sub-element

	protected override void SetupValues()
	{
		// Runs first, ahead of the inherited setup, so every stat pass below starts from what
		// ClearValues leaves.
		ClearValues();
		// Runs ItemRingRandom's switch on elementType, including rare bonuses and suffixes, so the
		// primary element contributes twice: here and through AddElementValues.
		base.SetupValues();
		
		// Primary goes before secondary; where both assign the same field rather than adding, such
		// as criticalChance, the secondary's value wins.
		AddElementValues(elementType);
		AddElementValues(elementTypeSecondary);
		// Called last, after both elements, so it acts on the combined values.
		ModifyValuesBy(0.63f);
	}

	protected override void ApplyAllMasteries()
	{
		// Masteries for the primary element first, then the secondary.
		ApplyMasteries(elementType);
		ApplyMasteries(elementTypeSecondary);
	}


	/// <summary>
	/// A smaller per-element table: no rare checks except the Piercing default, no suffixes, and
	/// Fire has no case so it adds nothing.
	/// </summary>
	protected void AddElementValues(ElementType eType)
	{

		switch (eType)
		{
		case ElementType.Physical:
			
			// Physical has no ring stats here and only logs an error.
			UnityEngine.Debug.LogError("No physical properties for ring");
			break;
		case ElementType.Criticals:
			
			// The variation is shared between elements: randomVariation 4 takes this default (4 %
			// 5) for Criticals and Ice case 1 (4 % 3) if Ice is the other element.
			switch (randomVariation % 5)	
			{
				
			case 0:
				this.criticalChance = 0.03f;	AddCriticalChanceValue(0.007f);
				this.damageMultiplier += 0.04f;	AddDamageMultiplierValue(0.006f);
				
				break;
				
			case 1:
				this.criticalChance = 0.08f;	AddCriticalChanceValue(0.010f);
				break;
				
			case 2:
				this.criticalChance = 0.06f;	AddCriticalChanceValue(0.011f);	
				break;
				
			case 3:
				this.criticalChance = 0.03f;		AddCriticalChanceValue(0.002f);
				this.criticalsMultiplier = 1.35f; 	AddCriticalsMultiplierValue(0.035f);
				break;
				
			default:
				this.criticalChance = 0.05f;		AddCriticalChanceValue(0.0045f);
				this.criticalsMultiplier = 1.25f; 	AddCriticalsMultiplierValue(0.020f);
				break;
			}
			
			break;
		case ElementType.Ice:
			
			switch (randomVariation % 3)	
			{
				
			case 0:
				AddIceAuraValue(0.009f);
				this.manaRegen += 2;					AddEnergyRegenerationValue(0.25f);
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
			
			// Variations 0 and 1 give identical values.
			switch (randomVariation % 3)
			{
				
			case 0:
				auraVampirism = 0.005f;					AddVampirismValue(0.0008f);
				break;
				
			case 1:
				auraVampirism = 0.005f;					AddVampirismValue(0.0008f);
				break;
				
			default:
				damageMultiplier += 0.02f;				AddDamageMultiplierValue(0.01f);
				auraVampirism = 0.005f;					AddVampirismValue(0.0005f);
				break;
			}
			
			break;
		case ElementType.Poison:
			
			// No modulo: only 0 to 2 have cases, and every other value falls to the hero-dependent
			// default.
			switch (randomVariation)
			{
				
			case 0:
				AddPoisonAuraValue(1.2f);
				break;
				
			case 1:
				AddPoisonAuraValue(1f);
				damageMultiplier += 0.03f;		AddDamageMultiplierValue(0.004f);
				break;
				
			case 2:
				AddPoisonAuraValue(0.85f);
				this.plague = true;
				break;
			
			default:
				if (Map.heroType != HeroType.BattleMage)
				{
					AddPoisonAuraValue(0.9f);
					attackSpeedMultiplier -= 0.03f;		AddAttackSpeedMultiplierValue(-0.004f);
				}
				else
				{
					AddPoisonAuraValue(1.2f);
				}
				break;
				
			}
			
			break;
		case ElementType.Fear:
			
			// Five fear variations here against four in ItemRingRandom, so randomVariation 4 takes
			// this default but case 0 there.
			switch (randomVariation % 5)
			{
				
			case 0:
				this.panicChance += 0.04f;		AddPanicChanceValue(0.004f);
				break;
				
			case 1:
				this.tastyPoisonChance += 0.02f;	AddTastyPoisonChanceValue(0.004f);
				break;
				
			case 2:
				this.panicChance += 0.03f;		AddPanicChanceValue(0.0025f);
				if (Map.heroType != HeroType.BattleMage)
				{	this.attackSpeedMultiplier -= 0.05f;	AddAttackSpeedMultiplierValue(-0.003f);	}
				else
				{	this.elementMultiplier += 0.30f;		AddElementMultiplierValue(0.008f); }
				break;
				
			case 3:
				this.tastyPoisonChance += 0.03f;	AddTastyPoisonChanceValue(0.0015f);
				if (Map.heroType != HeroType.BattleMage)
				{	this.attackSpeedMultiplier -= 0.05f;	AddAttackSpeedMultiplierValue(-0.003f);	}
				else
				{	this.elementMultiplier += 0.30f;		AddElementMultiplierValue(0.008f); }
				break;
				
			default:
				this.tastyPoisonChance = 0.03f;		AddTastyPoisonChanceValue(0.002f);
				AddPoisonAuraValue(0.8f);
				break;
			}
			break;
		case ElementType.Ethereal:
			
			switch (randomVariation % 4)	
			{
				
			case 0:
				this.manaRegen += 1; 	AddEnergyRegenerationValue(0.22f);
				break;
				
			case 1:
				this.weakenChance += 0.04f;		AddWeakenChanceValue(0.006f);
				break;
				
			case 2:
				this.auraEnergySuck += 0.02f;	AddEnergySuckAuraValue(0.005f);
				
				break;
				
			default:
				this.auraEtherealDOT += 2f;		AddEtherealAuraValue(0.33f);
				break;
			}
			
			break;
		case ElementType.Life:
			
			// Variations 2 and 3 both give HPRegen 1 with a 0.3 value.
			switch (randomVariation % 5)	
			{
				
			case 0:
				auraHPShield = 0.02f;	AddHPShieldValue(0.004f);
				break;
				
			case 1:
				HPMultiplier = 1.1f; 	AddHPMultiplierValue(0.04f);
				break;
				
			case 2:
				this.HPRegen = 1;	AddHPRegenerationValue(0.3f);
				break;
				
			case 3:
				this.HPRegen = 1;	AddHPRegenerationValue(0.3f);
				break;
				
			default:
				HPBonus = 5; 	AddHPBonusValue(1.5f);
				auraHPShield = 0.02f;	AddHPShieldValue(0.0025f);
				break;
			}
			
			break;
		case ElementType.Lightning:
			
			switch (randomVariation % 3)	
			{
				
			case 0:
				this.stun = 0.04f; AddStunValue(0.003f);
				break;
				
			case 1:
				this.knockBack += 0.04f; AddKnockBackValue(0.016f);
				break;
				
			default:
				this.auraReflectDamage = 0.5f; AddReflectDamageValue(0.3f);
				break;
				
			}
			
			break;
		
		case ElementType.Seeking:
			
			// Three seeking variations here against four in ItemRingRandom; every branch sets
			// seeking.
			switch (randomVariation % 3)
			{
				
			case 0:
				this.seeking = true;
				this.criticalChance += 0.03f; AddCriticalChanceValue(0.002f);
				break;
				
			case 1:
				this.seeking = true;
				this.damageMultiplier += 0.02f; AddDamageMultiplierValue(0.007f);
				break;
				
			default:
				this.seeking = true;
				if (Map.heroType != HeroType.BattleMage)
				{ this.attackSpeedMultiplier -= 0.04f;	AddAttackSpeedMultiplierValue(-0.004f); }
				else
				{ this.damageMultiplier += 0.02f;		AddDamageMultiplierValue(0.007f); }
				break;
			}
			
			break;
		case ElementType.Splitting:
			
			switch (randomVariation % 3)
			{
				
			case 0:
				this.splitShot = 0.2f;			AddSplitShot(0.012f);
				if (Map.heroType != HeroType.BattleMage)
				{ this.attackSpeedMultiplier -= 0.02f;	AddAttackSpeedMultiplierValue(-0.004f); }
				else
				{ this.damageMultiplier += 0.02f;		AddDamageMultiplierValue(0.008f); }
				break;
				
			case 1:
				this.splitShot = 0.35f;			AddSplitShot(0.03f);
				break;
				
			default:
				this.splitShot = 0.3f;			AddSplitShot(0.015f);
				this.damageMultiplier += 0.02f;	AddDamageMultiplierValue(0.008f);
				break;
			}
			
			break;
		case ElementType.Piercing:
			
			switch (randomVariation % 3)
			{
				
			case 0:
				this.chain += 0.55f;		AddChainShot(0.025f);
				break;
				
			case 1:
				this.chain += 0.3f;		AddChainShot(0.015f);
				if (Map.heroType != HeroType.BattleMage)
				{ this.attackSpeedMultiplier -= 0.02f;	AddAttackSpeedMultiplierValue(-0.004f); }
				else
				{ this.damageMultiplier += 0.02f;		AddDamageMultiplierValue(0.008f); }
				break;
				
			default:
				this.chain += 0.5f;		AddChainShot(0.020f);
				this.criticalChance += 0.02f;	AddCriticalChanceValue(0.003f);
				// The only rare check in this method.
				if ( rareItem ) 	{ AddChainShot(0.015f); }
				break;
			}
			
			break;
		case ElementType.AreaOfEffect:
			
			switch (randomVariation % 3)
			{
				
			case 0:
				this.aOEMultiplier += 0.08f;		AddAOEMultiplierValue(0.03f);
				break;
				
			case 1:
				this.aOEMultiplier = 1.04f;		AddAOEMultiplierValue(0.02f);
				this.knockBack += 0.03f;		AddKnockBackValue(0.012f);
				break;
				
			default:
				this.aOEMultiplier = 1.03f;		AddAOEMultiplierValue(0.012f);
				this.knockBack += 0.03f;		AddKnockBackValue(0.02f);
				break;
			}
			
			break;
			
		default:
			break;
			
			
		}
	}

	
	protected override bool LoadUnlocked()
	{
		// Both elements must be unlocked for this unlockable type.
		return ContentController.IsUnlocked(unlockableType, elementType)
			&& ContentController.IsUnlocked(unlockableType, elementTypeSecondary);
	}
	
}
