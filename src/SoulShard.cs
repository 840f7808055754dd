/*
 * An item that fills with souls up to maxCharge. Charge and SetCharge keep chargeM as the filled
 * fraction and reprice the item from the charge. ResetCharge empties it and raises its capacity.
 * Description builds localized text showing the charge and either the shop price or a resale price
 * of a quarter of the cost.
 */
using UnityEngine;

public class SoulShard : Item {
	
	protected int charge = 0;
	protected float chargeM = 0;
	public float extraDamageMultiplier = 0;
	public float extraHPMultiplier = 0;
	public float extraCriticalsChance = 0;
	
		
	public int maxCharge = 40;
	
    public int baseCost = 1250;
    
    protected string shardDescription = "";
	protected string worthString = "";
	protected string priceString = "";
	protected string outofString = "";
	protected string soulsString = "";
    
    /// <summary>
    /// Adds charge, caps it at maxCharge, and recomputes the fraction and cost. For example, with
    /// max 40, charge 30 and +15, the charge becomes 40 and the method returns 1. Once full, it
    /// returns 1 without changing anything.
    /// </summary>
    public float Charge(int extraCharge) {
        if (charge < maxCharge) {
            charge += extraCharge;
            if (charge > maxCharge) charge = maxCharge;
            chargeM = (float)charge / (float)maxCharge;
            SetCost(0);
            return chargeM;
        }
        return 1;
    }
    
    protected override void SetupValues() {
    }
    
    protected override void SetCost(int level) {
        // For example, baseCost 1250 with charge 20 gives 1250 × 20 / 50 × 0.2 × 3 = 300, then 300
        // × 5 = 1500, so the cost is 2750. With charge 0, the cost is baseCost.
        cost = baseCost + (int)(Mathf.Floor(baseCost*charge/50f * 0.2f * 3) * 5);
    }
    
    public override void SetupValuesAtLevelAndVariation(int level, int variation) {
    
    }

	public override int GetCharge() {
		return charge;
	}
	
	public override int GetMaxCharge() {
		return maxCharge;
	}

	public override float GetChargeM() {
		return chargeM;
	}

	/// <summary>
	/// The amount is not capped. The maxCharge guard keeps the fraction from dividing by zero.
	/// </summary>
	public override void SetCharge(int amount) {
		charge = amount;
		if (maxCharge > 0) chargeM = (float)charge  / (float)maxCharge;
		SetCost(0);
	}

	public override void SetMaxCharge(int amount) {
		maxCharge = amount;
		if (maxCharge > 0) chargeM = (float)charge  / (float)maxCharge;
		SetCost(0);
	}
	
	/// <summary>
	/// Capacity grows by about a third and is rounded up to a multiple of 5. For example, 40
	/// becomes ceil(53.36 / 5) × 5 = 55.
	/// </summary>
	public void ResetCharge() {
		charge = 0;
		maxCharge = (int)(Mathf.Ceil(maxCharge*1.334f/5f)*5f);
		chargeM = 0;
	}
	
	public override string Description {
		get 
		{ 
			// The localized strings are fetched once. The rest of the text is rebuilt on every
			// read so that charge and cost stay current.
			if (descriptionWritten == false) {
				descriptionWritten = true;
			if (Platform.currentPlatform == PlatformType.XperiaPlay) {
				shardDescription = Language.Get("SOUL DESCRIPTION IPAD");			
			} else {
				shardDescription = Language.Get("SOUL DESCRIPTION");			
			}
			worthString = Language.Get("WORTH");
			priceString = Language.Get("PRICE");
			outofString = Language.Get("OUT OF");
			soulsString = Language.Get("SOULS");
			} 
			description = "";
			description += "SOUL SHARD OF REINCARNATION\n";
			description += "<mana>" + charge + " " + outofString + " " + maxCharge + " " + soulsString + "<>\n";
			if (isShopItem) {
				description += worthString + " " + cost + " <gold>" + priceString + " " + cost + "<>\n";
			} else {
				description += worthString + " " + cost + " <gold>" + priceString + " " + (cost / 4) + "<>\n";
			}
			if (Platform.currentPlatform == PlatformType.XperiaPlay) {
				description += shardDescription;
			} else {
				description += shardDescription;
			}
			return description;
		}
		set {}
	}
}
