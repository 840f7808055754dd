/*
 * A value type carrying one hit's damage, split by element, together with modifiers such as
 * criticals, stun, slow, life steal and gold or experience multipliers. The constructors build a
 * fresh, scaled or fully specified instance. The mutators rescale, split or add damage, and
 * GetElementType reports which element dominates. Because this is a struct, assigning it copies
 * every field.
 */
using UnityEngine;

public struct DamageObject {
	
	public int damageNormal;
	public int damageFire;
	public int damageIce;
	public int damageEthereal;
	public int damagePoison;
	public int damageDOT;
	
	public float criticalChance;
	public float criticalsM;
	
	public float stun;
	public float knockBack;
	public float slowM;
	public float slowChance;
	public float weakenChance;
	
	public bool fireyExplodingCorpses;
	public float vampirism;
	public float energyDrain;
	public float energyGainM;
	
	public float panicChance;
	public float tastyPoisonChance;
	public bool plague;
	public float goldChanceM;
	public float experienceM;
	
	public float damage;
	public float damageM;
	public float areaOfEffectM;
	
	/// <summary>
	/// All damage amounts start at zero and all multipliers at 1. Only damageM comes from the
	/// argument.
	/// </summary>
	public DamageObject (float damgeM) {
		damageNormal = 0;
		damageFire = 0;
		damageIce = 0;
		damageEthereal = 0;
		damagePoison = 0;
		damageDOT = 0;
		
		criticalChance = 0;
		criticalsM = 1;
		stun = 0;
		knockBack = 0;
		slowM = 1;
		slowChance = 0;
		weakenChance = 0;
		fireyExplodingCorpses = false;
		vampirism = 0;
		energyDrain = 0;
		energyGainM = 1;
		panicChance = 0;
		tastyPoisonChance = 0;
		plague = false;
		goldChanceM = 1;
		experienceM = 1;
		damage = 0;
		areaOfEffectM = 1;
		damageM = damgeM;
	}
	
	/// <summary>
	/// Builds a copy scaled by m. Each damage amount is multiplied and rounded up, so 3 × 0.5
	/// becomes 2. Knockback, slow chance and weaken chance move only halfway toward the scaled
	/// value: knockBack 4 with m 0.5 gives (4 + 2) / 2 = 3. Energy drain scales fully. When m ≤ 0,
	/// these four keep their original values, and damageM resets to 1.
	/// </summary>
	public DamageObject(DamageObject other, float m) {
		damageNormal = (int)Mathf.Ceil(other.damageNormal * m);
		damageFire = (int)Mathf.Ceil(other.damageFire * m);
		damageIce = (int)Mathf.Ceil(other.damageIce * m);
		damageEthereal = (int)Mathf.Ceil(other.damageEthereal * m);
		damagePoison = (int)Mathf.Ceil(other.damagePoison * m);
		damageDOT = (int)Mathf.Ceil(other.damageDOT * m);
		
		stun = other.stun;
		areaOfEffectM = other.areaOfEffectM;
		slowM = other.slowM;
		if (m > 0) {
			knockBack = (other.knockBack + other.knockBack*m)*0.5f;
			slowChance = (other.slowChance + other.slowChance*m)*0.5f;
			weakenChance = (other.weakenChance + other.weakenChance*m)*0.5f;
			energyDrain = other.energyDrain*m;
		} else {
			knockBack = other.knockBack;
			slowChance = other.slowChance;
			weakenChance = other.weakenChance;
			energyDrain = other.energyDrain;
		}
		criticalChance = other.criticalChance;
		criticalsM = other.criticalsM;
		vampirism = other.vampirism;
		fireyExplodingCorpses = other.fireyExplodingCorpses;
		energyGainM = other.energyGainM;
		panicChance = other.panicChance;
		goldChanceM = other.goldChanceM;
		experienceM = other.experienceM;
		tastyPoisonChance = other.tastyPoisonChance;
		damageM = 1;
		plague = other.plague;
		
		// The damage total counts normal, fire, ice and ethereal damage. Poison and DOT are kept
		// separate.
		damage = damageNormal + damageFire + damageIce + damageEthereal;
	}
	
	/// <summary>
	/// All modifiers are optional and default to neutral values: 0 for chances and effects, 1 for
	/// multipliers.
	/// </summary>
	public DamageObject(int dNormal, int dFire, int dIce, int dEthereal,
			int dPoison, int dDOT,
			float stn = 0, float knckBack = 0, float slwM = 1, float slwChnce = 0, float wknChance = 0, 
			float critChance = 0, float critMult = 1, bool fireyCorpses = false, float vmp = 0, float enDrain = 0, 
			float enGainM = 1, float aOEMultiplier = 1, float pncChance = 0, float tstyPoysinChance = 0, 
			float goldM = 1, float xpM = 1, bool hasPlague = false) {
		damageNormal = dNormal;
		damageFire = dFire;
		damageIce = dIce;
		damageEthereal = dEthereal;
		damagePoison = dPoison;
		damageDOT = dDOT;
		stun = stn;
		knockBack = knckBack;
		slowM = slwM;
		slowChance = slwChnce;
		weakenChance = wknChance;
		criticalChance = critChance;
		criticalsM = critMult;
		vampirism = vmp;
		areaOfEffectM = aOEMultiplier;
		energyDrain = enDrain;
		fireyExplodingCorpses = fireyCorpses;
		energyGainM = enGainM;
		panicChance = pncChance;
		tastyPoisonChance = tstyPoysinChance;
		goldChanceM = goldM;
		experienceM = xpM;
		plague = hasPlague;
		damageM = 1;
		
		damage = dNormal + dFire + dIce + dEthereal;
	}
	
	/// <summary>
	/// Resets every field to the same neutral values as the float constructor, with damageM set to
	/// 1.
	/// </summary>
	public void Clear () {
		damageNormal = 0;
		damageFire = 0;
		damageIce = 0;
		damageEthereal = 0;
		damagePoison = 0;
		damageDOT = 0;
		
		criticalChance = 0;
		criticalsM = 1;
		stun = 0;
		knockBack = 0;
		slowM = 1;
		slowChance = 0;
		weakenChance = 0;
		fireyExplodingCorpses = false;
		vampirism = 0;
		energyDrain = 0;
		energyGainM = 1;
		panicChance = 0;
		tastyPoisonChance = 0;
		plague = false;
		goldChanceM = 1;
		experienceM = 1;
		damage = 0;
		damageM = 1;
		areaOfEffectM = 1;
	}
	
	/// <summary>
	/// Zeroes only the damage amounts and the total. All modifiers are kept.
	/// </summary>
	public void ClearDamage() {
		damageNormal = 0;
		damageFire = 0;
		damageIce = 0;
		damageEthereal = 0;
		damagePoison = 0;
		damageDOT = 0;
		
		damage = 0;
	}
	
	/// <summary>
	/// Each amount is multiplied and rounded up, so any nonzero amount stays at least 1 for a
	/// positive m. For example, 5 × 0.1 gives 1.
	/// </summary>
	public void MultiplyDamage(float m) {
		damageNormal = (int)Mathf.Ceil(damageNormal * m);
		damageFire = (int)Mathf.Ceil(damageFire * m);
		damageIce = (int)Mathf.Ceil(damageIce * m);
		damageEthereal = (int)Mathf.Ceil(damageEthereal * m);
		damagePoison = (int)Mathf.Ceil(damagePoison * m);
		damageDOT = (int)Mathf.Ceil(damageDOT * m);
		
		damage = damageNormal + damageFire + damageIce + damageEthereal;
	}
	
	/// <summary>
	/// Divides each amount by splits + 1 and rounds up. For example, 10 damage with 2 splits gives
	/// 10 / 3 = 3.33, which becomes 4.
	/// </summary>
	public void SplitDamage(int splits) {
		damageNormal = (int)Mathf.Ceil(damageNormal / (1f+splits));
		damageFire = (int)Mathf.Ceil(damageFire / (1f+splits));
		damageIce = (int)Mathf.Ceil(damageIce / (1f+splits));
		damageEthereal = (int)Mathf.Ceil(damageEthereal / (1f+splits));
		damagePoison = (int)Mathf.Ceil(damagePoison / (1f+splits));
		damageDOT = (int)Mathf.Ceil(damageDOT / (1f+splits));
	
		damage = damageNormal + damageFire + damageIce + damageEthereal;
	}
	
	/// <summary>
	/// The extra damage is spread across all six amounts in proportion to their current shares, and
	/// each share is truncated. For example, normal 6 and fire 2 with 5 extra gives t = 8, normal
	/// += 3 (from 3.75) and fire += 1 (from 1.25). The 0.001 floor on t avoids division by zero;
	/// when every amount is zero, every share is zero and nothing is added.
	/// </summary>
	public void AddDamage(int extraDamage) {
		float t = Mathf.Max(0.001f, Mathf.Abs(damageNormal + damageDOT
			+ damageFire + damagePoison
			+ damageIce + damageEthereal));
			
		float norm = (float)damageNormal/t;
		float dot = (float)damageDOT/t;
		float fire = (float)damageFire/t;
		float ice = (float)damageIce/t;
		float ether = (float)damageEthereal/t;
		float poison = (float)damagePoison/t;
		
		damageNormal += (int)(extraDamage*norm);
		damageDOT += (int)(extraDamage*dot);
		damageFire += (int)(extraDamage*fire);
		damageIce += (int)(extraDamage*ice);
		damageEthereal += (int)(extraDamage*ether);
		damagePoison += (int)(extraDamage*poison);
	}
	
	/// <summary>
	/// DOT counts as fire. The checks run in order: poison, ethereal, ice, then fire, and ties go
	/// to the earlier check. For example, fire 5 and ice 5 with no poison or ethereal fail the
	/// poison and ethereal checks and return Ice. When every elemental amount is zero, the result
	/// is Physical.
	/// </summary>
	public ElementType GetElementType() {
		int fire = damageFire + damageDOT;
		if (fire == 0 && damageEthereal == 0 && damageIce == 0 && damagePoison == 0) return ElementType.Physical;
		if (damagePoison >= fire && damagePoison >= damageIce && damagePoison >= damageEthereal) return ElementType.Poison;
		if (damageEthereal >= fire && damageEthereal >= damageIce && fire <= damageEthereal) return ElementType.Ethereal;
		if (damagePoison <= damageIce && fire <= damageIce && damageIce >= damageEthereal) return ElementType.Ice;
		if (damagePoison <= fire && fire >= damageIce && fire >= damageEthereal) return ElementType.Fire;
		return ElementType.Physical;
	}
}
