/*
 * Rolls a ring's bonus stats from its element type, a random variation index, the rare flag and
 * sometimes the current hero type. SetupValues runs the base Item setup, then picks a branch by
 * elementType and, inside it, by randomVariation modulo that element's branch count. Each branch
 * assigns or adds to stat fields, calls matching Add...Value methods and often picks a name suffix
 * from randomLevel. Three suffix overrides supply ring-specific name words by level, and the
 * unlockable description is built once and cached.
 */
using UnityEngine;

public class ItemRingRandom : Item
{	
	protected override void SetupValues()
	{
		// Base setup runs first, so in the branches below plain assignments replace what it set
		// while += lines build on it.
		base.SetupValues();
		
		
		// Element types without a case reach the final default and keep only the base values.
		switch (elementType)
		{
		case ElementType.Physical:
			
			// Five physical variations; randomVariation 13 gives 13 % 5 = 3, the reflect-damage
			// branch. A negative randomVariation gives a negative remainder in C# and lands in
			// default.
			switch (randomVariation % 5)	
			{
				
			case 0:
				damageMultiplier += 0.05f;		AddDamageMultiplierValue(0.006f);
				criticalChance = 0.03f;			
                AddCriticalChanceValue(0.003f);
				// Rare rings add 0.03 on top of the 0.03 just assigned, ending at criticalChance
				// 0.06.
				if (rareItem)
				{
					criticalChance += 0.03f;			AddDamageMultiplierValue(0.006f);
				}
				
				break;
				
			case 1:
				AddStunValue(0.005f);
				if (rareItem)
				{
					AddStunValue(0.005f);
				}
				
				// Stun rings get the stun suffix whether rare or not.
				SetStunSuffix(randomLevel);
				
				break;
				
			case 2:
				criticalChance += 0.02f;	AddCriticalChanceValue(0.003f);
				stun += 0.01f;				AddStunValue(0.004f);
				
				// Only rare rings of this variation get the criticals suffix; common ones set no
				// suffix here.
				if (rareItem)
				{
					criticalChance += 0.01f;	AddCriticalsMultiplierValue(0.01f);
					SetCriticalsSuffix(randomLevel);
				}
				
				break;
				
			case 3:
				// Assigned rather than added, so any base reflect value is replaced by 0.5.
				auraReflectDamage = 0.5f; 	AddReflectDamageValue(0.34f);
				if (rareItem)
				{
					AddReflectDamageValue(0.3f);
				}
				
				SetReflectSuffix(randomLevel);
				
				break;
				
			default:
				AddDamageMultiplierValue(0.01f);
				if (rareItem)
				{
					AddDamageMultiplierValue(0.015f);
				}
				SetDamageSuffix(randomLevel);
				
				break;
			}
			
			break;
		case ElementType.Fire:
			
			// Adding one before % 2 sends odd variations to case 0 and even ones to default:
			// randomVariation 7 gives 8 % 2 = 0, the attack-speed branch, while 4 gives 5 % 2 = 1,
			// default.
			switch ((randomVariation + 1) % 2)
			{
				
			case 0:
				
				auraFireDOT+=1; 	AddFireAuraValue(1.5f);
				// Assigned rather than added, so this branch discards any base attack speed
				// multiplier.
				attackSpeedMultiplier = 0.97f; 	AddAttackSpeedMultiplierValue(-0.003f);
				if (rareItem)
				{	fireyExplodingCorpses = true; AddAttackSpeedMultiplierValue(-0.002f); }
				
				SetSpeedSuffix(randomLevel);
				break;
				
			default:
				
				// Map.heroType is static, so the same variation rolls different stats by hero:
				// BattleMage gets damage and a stronger fire aura instead of combo gain and the
				// rage suffix.
				if (Map.heroType != HeroType.BattleMage)
				{
					this.comboGainMultiplier = 1.05f;    AddComboGainMultiplierValue(0.04f);
					if (rareItem)
					{ AddComboGainMultiplierValue(0.01f); }
					
					SetRageSuffix(randomLevel);
					
					this.auraFireDOT+=1; 		AddFireAuraValue(1.0f);
				}
				else
				{
					// The BattleMage path sets no suffix in this method.
					this.damageMultiplier = 1.02f; AddDamageMultiplierValue(0.012f);
					
					this.auraFireDOT+=1; 		AddFireAuraValue(1.5f);
					if (rareItem)
					{ this.fireyExplodingCorpses = true; AddFireAuraValue(0.7f); }
				}
				
				break;
			}
			
			break;
		case ElementType.Criticals:
			
			// Every criticals variation assigns criticalChance outright before any rare bonus, and
			// the shared SetCriticalsSuffix after the switch names all of them the same way.
			switch (randomVariation % 5)	
			{
				
			case 0:
				this.criticalChance = 0.06f;	AddCriticalChanceValue(0.008f);
				
				if (rareItem)
				{ this.criticalChance += 0.04f; 	this.criticalsMultiplier = 1.7f; AddCriticalsMultiplierValue(0.03f); }
				break;
				
			case 1:
				this.criticalChance = 0.08f;	AddCriticalChanceValue(0.01f);
				// For common rings the hero type picks the trade-off: +0.15 attack speed
				// multiplier, or -0.05 damage multiplier for BattleMage.
				if (Map.heroType != HeroType.BattleMage)	
				{ 	
					attackSpeedMultiplier += 0.15f;
				}
				else
				{
					damageMultiplier -= 0.05f; 
				}
				
				// The rare bonus cancels that trade-off exactly: non-BattleMage goes +0.15 then
				// -0.15 on attackSpeedMultiplier, BattleMage -0.05 then +0.05 on damageMultiplier,
				// leaving the extra Add call and +0.04 critical chance.
				if (rareItem)
				{ this.criticalChance += 0.04f;  	
				
					if (Map.heroType != HeroType.BattleMage)
					{ attackSpeedMultiplier -= 0.15f; AddAttackSpeedMultiplierValue(-0.006f); }
					else
					{ damageMultiplier += 0.05f;	AddDamageMultiplierValue(0.01f); }
				
				}
				break;
				
			case 2:
				this.criticalChance = 0.06f;	AddCriticalChanceValue(0.011f);	
				if (rareItem)
				{ 	criticalChance += 0.02f;	AddStunValue(0.005f); AddCriticalChanceValue(0.001f); }
				break;
				
			case 3:
				// Low chance, high multiplier: a rare ring ends at criticalsMultiplier 1.75 + 0.75
				// = 2.5.
				this.criticalChance = 0.02f;		AddCriticalChanceValue(0.002f);
				this.criticalsMultiplier = 1.75f; 	AddCriticalsMultiplierValue(0.035f);
				if (rareItem)
				{ this.criticalsMultiplier += 0.75f; AddCriticalsMultiplierValue(0.04f);}
				break;
				
			default:
				// A rare default ring ends at criticalChance 0.05 + 0.04 = 0.09 and
				// criticalsMultiplier 1.25 + 0.5 = 1.75.
				this.criticalChance = 0.05f;		AddCriticalChanceValue(0.0045f);
				this.criticalsMultiplier = 1.25f; 	AddCriticalsMultiplierValue(0.02f);
				if (rareItem)
				{ 	this.criticalChance += 0.04f;AddCriticalChanceValue(0.0015f);
					this.criticalsMultiplier += 0.5f; AddCriticalsMultiplierValue(0.02f);
				}
				break;
			}
			SetCriticalsSuffix(randomLevel);
			
			break;
		case ElementType.Ice:
			
			// Every ice variation adds an ice aura value and differs in the extra: energy
			// regeneration, a larger aura alone, or critical chance.
			switch (randomVariation % 3)	
			{
				
			case 0:
				AddIceAuraValue(0.009f);
				// manaRegen is incremented, so a rare ring ends 2 above its base value.
				this.manaRegen += 1;					AddEnergyRegenerationValue(0.16f);
				if (rareItem)
				{ this.manaRegen += 1;					AddEnergyRegenerationValue(0.10f); }
				break;
				
			case 1:
				AddIceAuraValue(0.015f);
				if (rareItem)
				{ AddIceAuraValue(0.005f); }
				break;
				
			default:
				AddIceAuraValue(0.010f);
				this.criticalChance += 0.03f;		AddCriticalChanceValue(0.004f);
				if (rareItem)
				{ AddCriticalChanceValue(0.0025f); }
				break;
			}
			
			break;
		case ElementType.Death:
			
			// All three death branches assign auraVampirism = 0.005 instead of adding, so no base
			// vampirism carries over.
			switch (randomVariation % 3)	
			{
				
			case 0:
				auraVampirism = 0.005f;					AddVampirismValue(0.0007f);
				if (rareItem)
				{ auraVampirism += 0.003f;		AddVampirismValue(0.0003f); }
				break;
				
			case 1:
				auraVampirism = 0.005f;					AddVampirismValue(0.0003f);
				// Non-BattleMage heroes get combo gain and the rage suffix; BattleMage gets +0.1
				// damage multiplier, and its rare bonus adds vampirism instead.
				if (Map.heroType != HeroType.BattleMage)
				{
					AddComboGainMultiplierValue(0.02f);
					if (rareItem)
					{ AddComboGainMultiplierValue(0.02f); }

					
					SetRageSuffix(randomLevel);
				}
				else
				{
					damageMultiplier += 0.1f;				AddDamageMultiplierValue(0.01f);
					if (rareItem)
					{ auraVampirism += 0.0004f;				AddVampirismValue(0.0003f); }
					
				}
				break;
				
			default:
				damageMultiplier += 0.02f;				AddDamageMultiplierValue(0.012f);
				auraVampirism = 0.005f;					AddVampirismValue(0.0003f);
				if (rareItem)
				{ auraVampirism += 0.004f;				AddVampirismValue(0.0003f);	}
				break;
			}
			
			break;
		case ElementType.Poison:
			
			// No modulo here: only 0, 1 and 2 reach their cases, while 3 and above or any negative
			// value take the aura-only default.
			switch (randomVariation)	
			{
				
			case 0:
				// Rare rings of this variation trade aura for panic and a hero-dependent bonus,
				// 0.5 aura instead of 1.2, and only this rare path sets the panic suffix.
				if (rareItem)
				{ AddPoisonAuraValue(0.5f);
					panicChance = 0.04f;	AddPanicChanceValue(0.0035f);
					if (Map.heroType != HeroType.BattleMage)
					{ criticalChance = 0.02f; 	AddCriticalChanceValue(0.004f); }
					else
					{ manaMultiplier = 1.07f;	AddEnergyMultiplierValue(0.022f); }
					SetPanicSuffix(randomLevel);
					}
				else
				{
					AddPoisonAuraValue(1.2f);
					if (Map.heroType != HeroType.BattleMage)
					{ attackSpeedMultiplier -= 0.03f;		AddAttackSpeedMultiplierValue(-0.004f); }
					else 
					{ AddPoisonAuraValue(0.3f);	}
				}
				break;
				
			case 1:
				// Rare rings get tasty poison, its suffix and a 0.5 aura; common ones get a 1.0
				// aura and no suffix, while both get the same damage bump.
				if (rareItem)
				{	AddPoisonAuraValue(0.5f);
					this.tastyPoisonChance = 0.02f;
					AddTastyPoisonChanceValue(0.0025f);
					damageMultiplier += 0.03f;		AddDamageMultiplierValue(0.005f);
					
					SetTastySuffix(randomLevel);
				}
				else
				{	AddPoisonAuraValue(1f);
					damageMultiplier += 0.03f;		AddDamageMultiplierValue(0.005f);
				}
				break;
				
			case 2:
				AddPoisonAuraValue(0.85f);
				// plague is switched on regardless of rarity.
				this.plague = true;
				if (rareItem)	{ AddPoisonAuraValue(0.3f);	}
				SetPlagueSuffix(randomLevel);
				break;
			
			default:
				AddPoisonAuraValue(1.2f);
				if (rareItem)
				{ AddPoisonAuraValue(0.3f);	}
				break;

				
			}
			
			break;
		case ElementType.Fear:
			
			// Four fear variations alternate between panic and tasty poison, each setting its
			// matching suffix; variations 2 and 3 also add a 0.8 poison aura.
			switch (randomVariation % 4)	
			{
				
			case 0:
				this.panicChance = 0.04f;							AddPanicChanceValue(0.004f);
				if ( rareItem )	{ this.panicChance += 0.03f;		AddPanicChanceValue(0.0035f);}
				this.damageMultiplier -= 0.03f;				AddDamageMultiplierValue(0.01f);
				SetPanicSuffix(randomLevel);
				break;
				
			case 1:
				this.tastyPoisonChance = 0.02f;					AddTastyPoisonChanceValue(0.004f);
				if ( rareItem )	{this.tastyPoisonChance += 0.02f;	AddTastyPoisonChanceValue(0.003f);}
				
				SetTastySuffix(randomLevel);
				
				if (Map.heroType != HeroType.BattleMage)
				{
					// Assigned, replacing the base attack speed multiplier; BattleMage instead
					// loses 0.03 damage multiplier.
					this.attackSpeedMultiplier = 1.06f;	AddAttackSpeedMultiplierValue(-0.009f);
				}
				else
				{
					damageMultiplier -= 0.03f;			AddDamageMultiplierValue(0.007f);
				}
				break;
				
			case 2:
				this.panicChance = 0.03f;						AddPanicChanceValue(0.0025f);
				if (rareItem)
				{	
					if (Map.heroType != HeroType.BattleMage)
					{	this.attackSpeedMultiplier -= 0.05f;	AddAttackSpeedMultiplierValue(-0.003f);	}
					else
					{	this.elementMultiplier += 0.30f;		AddElementMultiplierValue(0.008f); }
					
					this.panicChance += 0.02f;		AddPanicChanceValue(0.0025f);
				}
				
				AddPoisonAuraValue(0.8f);

				SetPanicSuffix(randomLevel);
				break;
				
			default:
				this.tastyPoisonChance = 0.03f;		AddTastyPoisonChanceValue(0.002f);
				if ( rareItem )	{	this.tastyPoisonChance += 0.01f;
					AddTastyPoisonChanceValue(0.002f);	
					this.damageMultiplier += 0.13f;	}
				AddPoisonAuraValue(0.8f);

				SetTastySuffix(randomLevel);
				
				break;
			}
			break;
		case ElementType.Ethereal:
			
			// Every ethereal variation sets the energy suffix; variations 0, 1 and 3 assign
			// manaRegen = 1, replacing the base value.
			switch (randomVariation % 4)	
			{
				
			case 0:
				this.manaRegen = 1; 	AddEnergyRegenerationValue(0.22f);
				if ( rareItem )	{ 		AddEtherealAuraValue(0.2f); }
				
				SetEnergySuffix(randomLevel);
				break;
				
			case 1:
				this.manaRegen = 1; 	AddEnergyRegenerationValue(0.16f);
				this.weakenChance += 0.03f;		AddWeakenChanceValue(0.004f);
				
				SetEnergySuffix(randomLevel);
				if ( rareItem )	{ 		AddWeakenChanceValue(0.0035f); }
				break;
				
			case 2:
				// The only ethereal branch with no field write, working only through
				// AddEnergySuckAuraValue.
				AddEnergySuckAuraValue(0.004f);
				
				SetEnergySuffix(randomLevel);
				if ( rareItem )	{	 	AddEnergySuckAuraValue(0.002f); }
				break;
				
			default:
				this.manaRegen = 1; 	AddEnergyRegenerationValue(0.15f);
				AddEtherealAuraValue(0.33f);
				if ( rareItem )	{
					AddEtherealAuraValue(0.44f);
					AddEnergyRegenerationValue(0.11f);
				}
				
				SetEnergySuffix(randomLevel);
				break;
			}
			
			break;
		case ElementType.Life:
			
			// Variations 0 and 2 are shield rings with the shield suffix, 1 and 3 are HP
			// multiplier rings with no suffix, and default is a flat HP bonus with the vitality
			// suffix.
			switch (randomVariation % 5)	
			{
				
			case 0:	// Shield, offensive, toughness, wimpyness?
				HPBonus = 3; 	AddHPBonusValue(1.6f);
				auraHPShield = 0.02f;	AddHPShieldValue(0.004f);
				if ( rareItem )	{ 		
					this.HPRegen = 1;	AddHPRegenerationValue(0.15f);		}							
				
				SetShieldSuffix(randomLevel);
				break;
				
			case 1:	// Mult, prosperity
				HPMultiplier = 1.1f; 	AddHPMultiplierValue(0.03f);
				if ( rareItem )	{ 		AddHPMultiplierValue(0.03f); }
				break;
				
			case 2:	// Shield value, reliability
				auraHPShield = 0.01f;	AddHPShieldValue(0.004f);
				if ( rareItem )	{ 		auraHPShield += 0.02f;	AddHPShieldValue(0.0025f);		}							
				
				SetShieldSuffix(randomLevel);
				break;
				
			case 3:	// HP Mult, Grow
				// Same common stats as variation 1; only the rare bonus differs, giving HP
				// regeneration rather than a larger HP multiplier value.
				HPMultiplier = 1.1f; 	AddHPMultiplierValue(0.03f);
				if ( rareItem )	{ 		
					this.HPRegen = 1;	AddHPRegenerationValue(0.2f);		}							
				break;
				
			default:	// Regeneration,
				SetVitalitySuffix(randomLevel);
				HPBonus = 5; 	AddHPBonusValue(1.5f);
				if ( rareItem )	{ 		AddHPBonusValue(1.0f);
					this.HPRegen = 1; 	AddHPRegenerationValue(0.2f);		}		// Rare setting is mild regeneration					
				break;
			}
			
			break;
		case ElementType.Lightning:
			
			// Three lightning variations, stun, knock-back or reflect damage, each setting its
			// matching suffix.
			switch (randomVariation % 3)	
			{
				
			case 0:
				this.stun = 0.04f; AddStunValue(0.003f);
				
				if ( rareItem )	{	AddStunValue(0.004f); }
				
				
				SetStunSuffix(randomLevel);
				break;
				
			case 1:
				// Stun is assigned 0.02 with no Add call; only a rare ring adds a stun value.
				this.stun = 0.02f;
				this.knockBack += 0.03f; AddKnockBackValue(0.015f);
				if ( rareItem )	{	AddStunValue(0.002f);	AddKnockBackValue(0.01f); }
				
				SetKnockBackSuffix(randomLevel);
				break;
				
			default:
				this.auraReflectDamage = 0.5f; AddReflectDamageValue(0.3f);
				if ( rareItem )	{	this.criticalChance += 0.04f; AddCriticalChanceValue(0.004f);
					AddReflectDamageValue(0.20f);		}						
                
				SetReflectSuffix(randomLevel);
				break;
				
			}
			
			break;
		
		case ElementType.Seeking:
			
			// Every seeking variation sets seeking, but level thresholds differ: variations 0 and
			// 2 need randomLevel above 1 and variation 1 above 0, so a level-1 variation-0 ring
			// gets no critical bonus unless rare.
			switch (randomVariation % 4)	
			{
				
			case 0:
				this.seeking = true;
				if ( randomLevel > 1 ) 
				{ 
					this.criticalChance += 0.03f; AddCriticalChanceValue(0.002f);
				}
				if ( rareItem ) 	{ 
					this.criticalChance += 0.03f; AddCriticalChanceValue(0.002f);
				}
				break;
				
			case 1:
				this.seeking = true;
				if ( randomLevel > 0 ) 
				{
					AddStunValue(0.00334f);
				}
				this.damageMultiplier -= 0.010f; AddDamageMultiplierValue(0.007f);
				if ( rareItem ) 	{ 
					AddStunValue(0.0016677f);
				}
				break;
				
			case 2:
				this.seeking = true;
				if ( randomLevel > 1 ) 
				{ this.auraHPShield = 0.01f;		AddHPShieldValue(0.004f);}
				if ( rareItem ) 	{ 
					AddStunValue(0.0016677f);
				}
				break;
				
			default:
				this.seeking = true;
				// DarkRanger gets attack speed here; every other hero gets the element multiplier
				// from level 2 and, when rare, critical chance.
				if ( Map.heroType == HeroType.DarkRanger )
				{
					this.attackSpeedMultiplier = 1.18f;	AddAttackSpeedMultiplierValue(-0.015f);
					if ( rareItem ) 	{ 	AddAttackSpeedMultiplierValue(-0.0025f);}
				}
				else
				{
					if ( randomLevel > 1 ) 
					{ 	this.elementMultiplier = 1.05f;		AddElementMultiplierValue(0.021f);}
					if ( rareItem ) 	{ 	AddCriticalChanceValue(0.002f); }
				}
				break;
			}
			
			break;	
		case ElementType.Splitting:
			
			// Three splitting variations, each assigning splitShot outright.
			switch (randomVariation % 3)	
			{
				
			case 0:
				this.splitShot = 0.44f;			AddSplitShot(0.01f);
				if ( rareItem ) 	{  AddSplitShot(0.018f); }
				// DarkRanger gets attackSpeedMultiplier 1.2; every other hero has damageMultiplier
				// set to 0.8, replacing the base value.
				if ( Map.heroType == HeroType.DarkRanger )
				{
					this.attackSpeedMultiplier = 1.2f;
					AddAttackSpeedMultiplierValue(-0.012f);
				}
				else
				{
					this.damageMultiplier = 0.8f;	AddDamageMultiplierValue(0.012f);
				}
				break;
				
			case 1:
				this.splitShot = 0.25f;			AddSplitShot(0.016f);
				if ( rareItem ) 	{  AddSplitShot(0.016f); }
				break;
				
			default:
				this.splitShot = 0.5f;			AddSplitShot(0.014f);
				this.damageMultiplier = 0.9f;	AddDamageMultiplierValue(0.003f);
				if ( rareItem ) 	{ AddDamageMultiplierValue(0.01f); }
				break;
				
			}
			
			break;
		case ElementType.Piercing:
			
			// chain is added to, not assigned, so piercing rings build on the base value; only
			// variation 1 also assigns damageMultiplier = 1.05.
			switch (randomVariation % 3)	
			{
				
			case 0:
				this.chain += 0.55f;		AddChainShot(0.025f);
				if ( rareItem ) 	{ AddChainShot(0.020f); }
				break;
				
			case 1:
				this.chain += 0.3f;		AddChainShot(0.015f);
				this.damageMultiplier = 1.05f;AddDamageMultiplierValue(0.005f);
				if ( rareItem ) 	{ AddChainShot(0.025f); }
				break;
				
			default:
				this.chain += 0.5f;		AddChainShot(0.020f);
				this.criticalChance += 0.02f;	AddCriticalChanceValue(0.003f);
				if ( rareItem ) 	{ AddChainShot(0.015f); }
				break;
				
			}
			
			break;		
		case ElementType.AreaOfEffect:
			
			// Each area variation assigns aOEMultiplier, then adds damage or knock-back; rare
			// variation-0 rings gain knock-back as well.
			switch (randomVariation % 3)	
			{
				
			case 0:
				this.aOEMultiplier = 1.04f;		AddAOEMultiplierValue(0.022f);
				this.damageMultiplier += 0.02f; AddDamageMultiplierValue(0.0033f);
				if ( rareItem ) { AddAOEMultiplierValue(0.005f);	AddKnockBackValue(0.01f); }
				break;
				
			case 1:
				this.aOEMultiplier = 1.03f;		AddAOEMultiplierValue(0.01334f);
				AddKnockBackValue(0.012f);
				if ( rareItem ) 	{ AddDamageMultiplierValue(0.00667f); }
				break;
				
			default:
				this.aOEMultiplier = 1.03f;		AddAOEMultiplierValue(0.01f);
				this.knockBack += 0.03f;		AddKnockBackValue(0.02f);
				if ( rareItem )	{ AddKnockBackValue(0.015f); }
				break;
				
			}
			
			break;
			
		// Unlisted element types leave the base values untouched.
		default:
			break;
		}
	}




	/// <summary>
	/// Picks the lightning name word from inclusive level bands: level 7 fails &lt;= 2 and &lt;= 6
	/// and matches &lt;= 11. Above 19 it appends to the prefix instead of setting a suffix.
	/// </summary>
	protected override void SetLightningSuffix(int level)
	{
        if ( level <= 2 )
		    itemSuffix = "OF BUMPING";
		else if ( level <= 6 )
		    itemSuffix = "OF DIRECTNESS";
        else if ( level <= 11 )
        	itemSuffix = "OF MOMENTUM";
		else if ( level <= 15 )
			itemSuffix = "OF FORCE";
		else if ( level <= 19 )
            itemSuffix = "OF VIOLENCE";
		else
			itemPrefix = itemPrefix + " JUGGERNAUT";

        // Marked as set in every band, including the one that only changed the prefix.
        itemSuffixNotSet = false;
	}
	
	protected override void SetFireSuffix(int level)
	{
		// Only levels 10 to 13 produce a suffix; lower and higher bands append a word to the
		// prefix instead.
		if ( level <= 4 )
			itemPrefix = itemPrefix + " QUICK";
		else if ( level <= 9 )
            itemPrefix = itemPrefix + " SPEEDY";       
		else if ( level <= 13 )
			itemSuffix = "OF HASTE";
		else if ( level <= 19 )
            itemPrefix = itemPrefix + " FIERCE";
		else
			itemPrefix = itemPrefix + " FURIOUS";

        itemSuffixNotSet = false;
	}
	
	protected override void SetEtherealSuffix(int level)
	{
		// Every band appends to itemPrefix, so repeated calls stack words onto the prefix.
		if ( level <= 4 )
			itemPrefix = itemPrefix + " STIMULATING";
		else if ( level <= 9 )
			itemPrefix = itemPrefix + " INVIGORATING";
		else if ( level <= 13 )
			itemPrefix = itemPrefix + " EXCITING";
		else if ( level <= 19 )
			itemPrefix = itemPrefix + " ENERGIZING";
		else
			itemPrefix = itemPrefix + " INFINITE ";

        itemSuffixNotSet = false;
	}


	
	/// <summary>
	/// Builds the description once and caches it behind unlockableDescriptionSet.
	/// </summary>
	protected override string GetUnlockableDestription()
	{
		
		if ( !unlockableDescriptionSet )
		{
			// Names of length 0 or 1 count as missing: an error is logged and the cached
			// description keeps its previous value.
			if ( unlockableName.Length > 1 )
			{
				// The text is the localized name, a newline, then the localized text whose key is
				// the name with " D" appended.
				unlockableDescription = Language.Get(unlockableName) + "\n";
				unlockableDescription += Language.Get(unlockableName + " D");
			}
			else
			{
				UnityEngine.Debug.LogError("Ring " + name + " does not have a description code!");
			}
			
			// Set even after the error branch, so the error is logged once and later calls return
			// the cached text directly.
			unlockableDescriptionSet = true;
		}
		
		return unlockableDescription;
	}
}
