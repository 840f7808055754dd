/*
 * Hero is the player-controlled Unit. It tracks energy, experience and level, shock, timed
 * bonuses, inventory-driven auras and soul shards, and saves progress and inventory per hero type
 * in a prefs store. The lifecycle runs Awake (which calls Reactivate), then Start (skin and
 * colour), then Initialise (load progress and rebuild the inventory), then Activate (enable, place
 * at the start position and save). Inventory changes flow through CalculateGear into
 * CalculateAuras and CalculateStats, which rebuild the cached DamageObjects that
 * RunOverTimeEffects spends on its timers each frame. Incoming hits pass through LimitDamage for
 * shield absorption, reflection and the death-blow save, and Death chooses between respawn, revive
 * and game over; the level, skin colours and two experience flags are static, so every Hero
 * instance shares them.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Characters/Hero")]
public class Hero : Unit
{
	/// <summary>
	/// Held-direction flags for CheckKeyboard: each is set on key-down and cleared on key-up, and
	/// Reactivate, Revive and SetInventory clear all four.
	/// </summary>
	protected bool left;
	protected bool right;
	protected bool up;
	protected bool down;
	
	protected bool checkingMouse = true;
	
	public void StopCheckingMouse()
	{
		checkingMouse = false;
	}
	
	//Stats;
	public HeroType heroType = HeroType.BladeMaster;
	
	/// <summary>
	/// Overwritten with 0.8 by CalculateFootStepRate during Initialise.
	/// </summary>
	protected float stepRate = 0.05f;
	
	public Transform transformThighLeft;
	public Transform transformThighRight;
	public Transform transformHips;
	public Transform transformSpine1;
	public Transform transformMaster;
	
	/// <summary>
	/// energyM is energy as a fraction of maxEnergy; the energy setter keeps it in step and
	/// GetEnergy returns it.
	/// </summary>
	protected float energyM;
	protected float energyInteral;
	protected float maxEnergy = 1.0f;
	protected float energyGainM = 1.0f;
	
	/// <summary>
	/// experienceM is progress toward the next level as a fraction; the experience setter
	/// recomputes it.
	/// </summary>
	float experienceM;
	float experienceInteral;
	/// <summary>
	/// SetMaxExperience overwrites this whenever experience or level changes, so the 30 here holds
	/// only until the first update.
	/// </summary>
	public float maxExperience = 30;
	
	/// <summary>
	/// experienceBonusM becomes 1.25 once the start-with-experience perk is active.
	/// experienceAuraBonusM doubles with each experience potion and returns to 1 when that bonus
	/// runs out.
	/// </summary>
	float experienceBonusM = 1.0f;
	float experienceAuraBonusM = 1.0f;
	
	/// <summary>
	/// The shock setter clamps the value into 0..maxShock, and shockM mirrors it as a fraction for
	/// GetShockGlow.
	/// </summary>
	float shockInteral;
	float shockM;
	protected float maxShock = 1.0f;
	
	/// <summary>
	/// Time of the last death-blow save. LimitDamage checks it against its 1.5 and 8 windows, and
	/// RunOverTimeEffects uses it to choose how fast the red tint grows.
	/// </summary>
	protected float saveKillingBlowTime;
	
	public Perk[] specialMoves;
	
	protected float xMovement;
	protected float zMovement;
	protected float xTarget;
	protected float zTarget;
	protected float xAttackVector;
	protected float zAttackVector;
	protected float xAttackOffset;
	protected float zAttackOffset;
	protected float attackAngle;
	
	protected Projectile projectile;
	protected Inventory inventory;
	protected bool hasAnkh;
	protected bool attacking;
	protected bool attackPressed;
	protected bool initialised;
	
	/// <summary>
	/// Rises by 1 for each accepted push and by 0.2 for each rejected one, and drops by t each
	/// frame, so repeated pushes need more and more force to stagger the hero.
	/// </summary>
	protected float pushResist;
	protected float stepCounter;
	protected int stepId;
	
	protected PrpgHud prpgHud;
	protected float blendedMovementX;
	protected float blendedMovementZ;
	protected float focusCooldown;
	
	protected Texture mainTexture;
	protected Texture mainTextureFrozen;
	protected Texture mainTextureBurning;
	protected Texture mainTexturePoisoned;
	
	protected Transform shadowObjectTransform;
	
	protected string hpString = "";
	protected string dmgString = "";
	protected string fireString = "";
	protected string iceString = "";
	protected string etherealString = "";
	protected string poisonString = "";
	
	/// <summary>
	/// Clamps the value into 0..maxEnergy and refreshes energyM. Before clamping, it reports
	/// crossings of the 80% mark to Scoring: the old value is compared with a plain 0.8 and the new
	/// one with 0.8 × maxEnergy. Example: maxEnergy 1 and energy 0.7; setting 0.9 registers a full
	/// charge, stores 0.9 and gives energyM 0.9.
	/// </summary>
	public virtual float energy
	{
		get { return energyInteral; }
		set
		{
			if(value > energyInteral)
			{
				if(energyInteral <= 0.8f)
				{
					if(value > maxEnergy * 0.8f)
					{
						Scoring.RegisterFullyCharged(true);
					}
				}
			}
			else if(value < energyInteral)
			{
				if(energyInteral > 0.8f)
				{
					if(value <= maxEnergy * 0.8f)
					{
						Scoring.RegisterFullyCharged(false);
					}
				}
			}
			
			energyInteral = value;
			
			// The clamp comes after the Scoring checks, so those checks see the raw requested
			// value.
			if(energyInteral > maxEnergy)
			{
				energyInteral = maxEnergy;
			}
			if(energyInteral < 0)
				energyInteral = 0;
			energyM = energyInteral / maxEnergy;
		}
	}
	
	/// <summary>
	/// Experience can cross several levels in one set. Each pass subtracts the current requirement
	/// and raises level, and the level setter recomputes maxExperience before the next test.
	/// Example at level 3 (requirement 60): setting 130 leaves 70 and moves to level 4, whose
	/// requirement is 90, so the loop stops with experienceM at about 0.78.
	/// </summary>
	public float experience
	{
		get { return experienceInteral; }
		set
		{
			experienceInteral = value;
			
			// The loop ends only because maxExperience stays positive; SetMaxExperience gives at
			// least 30 for any non-negative level.
			while(experienceInteral >= maxExperience)
			{
				experienceInteral -= maxExperience;
				level++;
			}
			
			experienceM = experienceInteral / maxExperience;
			
			SetMaxExperience();
		}
	}
	
	public float shock
	{
		get { return shockInteral; }
		set
		{
			shockInteral = value;
			
			if(shockInteral > maxShock)
			{
				shockInteral = maxShock;
			}
			if(shockInteral < 0)
				shockInteral = 0;
			shockM = shockInteral / maxShock;
		}
	}
	
	/// <summary>
	/// Set true in Reactivate and false in DestroySelf.
	/// </summary>
	public static bool hasInstance = false;
	
	/// <summary>
	/// These colours are static, so every Hero shares them. AssignSkinColor and AssignEmissiveColor
	/// write them, ChangeSkinLighting fades toward them, and Start, RevertToSharedMaterial and
	/// SetMaterialProperties apply them.
	/// </summary>
	protected static Color skinColor = Color.white;
	protected static Color emissiveColor = Color.black;
	
	protected static Color oldSkinColor = Color.white;
	protected static Color oldEmissiveColor = Color.black;
	/// <summary>
	/// Static flags: experienceIncreaseBonus marks the timed experience-potion bonus and
	/// experienceBonus the start-with-experience perk. Reactivate clears only the first of them.
	/// </summary>
	protected static bool experienceIncreaseBonus = false;
	protected static bool experienceBonus = false;
	
	protected bool suckingPickupables = false;
	protected float suckingPickupablesTime = 0.2f;
	protected float suckRadius = 2.3f;
	
	protected bool autoTargeting = true;
	protected Unit targetUnit;
	protected bool targetingUnit;
	protected bool hasTarget = false;
	protected float targetX;
	protected float targetZ;
	protected float checkTargetCounter;
	protected float currentAttackCounter;
	protected float currentAttackAngle;
	protected float targetAttackAngle;
	
	
	
	/// <summary>
	/// Turning auto-targeting off also forgets the target unit. Turning it on leaves the targeting
	/// state as it was.
	/// </summary>
	public void SetAutoTargeting(bool a)
	{
		autoTargeting = a;
		if(!autoTargeting)
		{
			targetUnit = null;
			targetingUnit = false;
		}
	}
	
	
	
	/// <summary>
	/// Knock calls this when a heavy hit switches the hero to Hurt.
	/// </summary>
	protected virtual void CrossFadeIdle()
	{
		animation.CrossFade("Idle", 0.1f);
	}
	
	
	[HideInInspector]
	public SkinType heroSkinType;
	
	
	protected AuraManager auraManager;
	
	
	/// <summary>
	/// Gear regen ticks each time the accumulated t reaches healthRegenerationRate. CalculateStats
	/// takes the amount from the inventory, and it is 0 when no gear gives regen.
	/// </summary>
	protected float healthRegenerationRate = 3;
	protected float healthRegenerationCounter;
	protected int healthRegenerationAmount;
	
	/// <summary>
	/// Each tick of 1.25 adds energyRegenerationAmount × 0.015 energy, so an amount of 4 gives 0.06
	/// energy every 1.25 of t.
	/// </summary>
	protected float energyRegenerationRate = 1.25f;
	protected float energyRegenerationCounter;
	protected int energyRegenerationAmount;
	
	/// <summary>
	/// Timed energy-generation aura. AddEnergyGenerationBonus sets the flag, a duration and an
	/// amount of 0.1, and RunOverTimeEffects adds that amount every 0.5 of t until the duration
	/// runs out.
	/// </summary>
	protected float auraEnergyGenerationRate = 0.50f;
	protected float auraEnergyGenerationAmount = 0.06f;
	protected float auraEnergyGenerationCounter;
	protected bool auraEnergyGeneration;
	protected float auraEnergyGenerationTime = 0;
	
	/// <summary>
	/// auraHPShield holds the inventory shield value and acts as the on-switch.
	/// auraHPShieldStrength is the current absorb pool, which refills toward auraHPShieldMax once
	/// auraHPShieldDelay has run down.
	/// </summary>
	protected float auraHPShield = 0;
	protected float auraHPShieldDelay = 0;
	protected int auraHPShieldMax = 2;
	protected float auraHPShieldStrength = 0;
	
	protected bool auraFireDOT = false;
	protected float auraFireCounter;
	protected float auraFireRate = 1;
	protected DamageObject auraBurningDamageObject;
	/// <summary>
	/// Each damaging aura has a rate counter, a DamageObject that CalculateAuras rebuilds, and a
	/// fixed AttackObject tagged with its element; these go to map.DamageArea on each tick.
	/// </summary>
	protected AttackObject auraBurningAttackObject = new AttackObject(-1, ElementType.Fire);
	
	protected bool auraIceDOT = false;
	protected float auraIceCounter;
	protected float auraIceRate = 1;
	protected DamageObject auraIceSlowDamageObject;
	protected AttackObject auraIceAttackObject = new AttackObject(-1, ElementType.Ice);
	
	protected bool auraEtherealDOT = false;
	protected float auraEtherealCounter;
	protected float auraEtherealWeakenChance = 0.1f;
	protected float auraEtherealRate = 1;
	protected DamageObject auraEtherealDamageObject;
	protected AttackObject auraEtherealAttackObject = new AttackObject(-1, ElementType.Ethereal);
	
	/// <summary>
	/// The reflect amount is the inventory reflect total times the element multiplier. LimitDamage
	/// applies it to the damage left after the shield.
	/// </summary>
	protected bool auraReflectDamage = false;
	protected float auraReflectDamageAmount = 1.0f;
	protected DamageObject auraReflectDamageObject;
	protected AttackObject auraReflectAttackObject = new AttackObject(-1, ElementType.Physical);
	
	protected bool auraEnergySuck = false;
	protected float auraEnergySuckCounter;
	protected float auraEnergySuckRate = 1.2f;
	protected float auraEnergySuckAmount = 0.15f;
	protected DamageObject auraEnergySuckDamageObject;
	protected AttackObject auraEnergyAttackObject = new AttackObject(-1, ElementType.Physical);
	
	protected bool auraPoison;
	protected float auraPoisonCounter;
	protected float auraPoisonRate = 1.5f;
	protected DamageObject auraPoisonDamageObject;
	protected AttackObject auraPoisonAttackObject = new AttackObject(-1, ElementType.Poison);
	
	/// <summary>
	/// On/off state for auras with no damage tick. CalculateAuras uses these flags to toggle the
	/// matching visuals in auraManager.
	/// </summary>
	protected bool auraGold = false;
	protected bool auraVampirism = false;
	protected bool auraExperience = false;
	protected bool auraHPGeneration = false;
	
	/// <summary>
	/// Timed regen bonus. AddHealthRegenerationBonus sets its time and an amount of 7% of maxHealth
	/// rounded up, paid every healthRegenerationRate on top of gear regen.
	/// </summary>
	protected bool healthRegenerationBonus;
	protected float healthRegenerationBonusTime;
	protected float healthRegenerationBonusCounter;
	protected int healthRegenerationBonusAmount = 3;
	
	protected bool energyIncreaseBonus;
	protected float energyIncreaseBonusTime;
	
	protected float experienceIncreaseBonusTime = 0;
	
	protected bool goldIncreaseBonus;
	protected float goldIncreaseBonusTime;
	
	/// <summary>
	/// damageIncreaseBonusM starts at 1. The first damage potion makes it 2, each further one while
	/// the bonus is active adds 1, and expiry resets it to 1.
	/// </summary>
	protected bool damageIncreaseBonus;
	protected float damageIncreaseBonusTime;
	protected float damageIncreaseBonusM = 1.0f;
	
	protected bool firing;
	
	public int attackVariation;
	
	protected int whirlwindCount;
	protected bool minorAttack;
	protected int attackCount;
	protected float charge;
	
	protected DamageObject damageObject;
	/// <summary>
	/// goldM and experienceGainM are inventory totals, plus 1 while the matching timed bonus runs.
	/// CalculateAuras copies them into each aura DamageObject.
	/// </summary>
	public float goldM = 1;
	protected float experienceGainM = 1;
	protected float auraAreaOfEffect = 2;
	
	/// <summary>
	/// Keeps the fractional vampirism between calls, so small per-hit amounts still add up to whole
	/// health points.
	/// </summary>
	protected float vampirismAccumulation = 0;
	
	protected int calculatedStatsCount;
	protected string calculatedStats = "";
	
	protected float criticalChance = 0.1f;
	
	protected float attackTimeBase = 0.75f;
	protected float attackTime = 1.0f;
	
	protected float healthPotionsBonusM = 1;
	protected float energyPotionsBonusM = 1;
	
	protected float attack1Delay = 0.22f;
	protected float attack2Delay = 0.22f;
	protected float attack3Delay = 0.12f;
	protected float attack4Delay = 0.12f;
	protected float attack5Delay = 0.12f;
	protected float attack6Delay = 0.12f;
	protected float attack7Delay = 1f;
	
	protected ProjectileInfo projectileInfo;
	
	protected bool stationary = true;
	
	protected AttackObject heroAttackObject = new AttackObject(0);
	
	/// <summary>
	/// After each release this becomes charge + 0.5, clamped into 1..2, so the next shot's
	/// partial-charge test scales with the previous charge.
	/// </summary>
	protected float maxCharge = 2.5f;
	
	/// <summary>
	/// FindShards fills these. hasSoulShards is true when at least one of the four shards was
	/// found, and ChargeShards does nothing otherwise.
	/// </summary>
	protected bool hasSoulShards;
	protected SoulShard respawnShard;
	protected SoulShard damageShard;
	protected SoulShard lifeShard;
	protected SoulShard criticalsShard;
	
	/// <summary>
	/// Baseline values captured before a shard's effect is applied. The shard formulas blend from
	/// these toward the boosted value by the shard's charge fraction.
	/// </summary>
	protected int unChargedMaxHealth = 1;
	protected float unChargedDamageM = 1;
	protected float unChargedCriticals = 1;
	
	protected float lifeShardM = 1;
	protected float damageShardM = 1;
	protected float criticalsShardAdd = 0;
	
	
	/// <summary>
	/// Static, so every Hero instance shares one level. SetLevel writes it directly and skips the
	/// setter's side effects.
	/// </summary>
	protected static int levelInternal = 1;
	
	protected InventoryWindow inventoryWindow;
	
	/// <summary>
	/// Every set refreshes maxExperience and refills health to maxHealth. The level-up effect,
	/// score, LevelUp, startup bonus and save happen only on a rise while unpaused and with an
	/// effectsController present. Stats are recalculated on any unpaused set, including a drop.
	/// </summary>
	protected int level
	{
		get
		{
			return levelInternal;
		}
		set
		{
			int previousLevel = levelInternal;
			// The new level is set first, so the level-up, the stats, the requirement and the save
			// below are those of the new level.
			levelInternal = value;
			
			if(value > previousLevel && !SceneController.isPaused && effectsController != null)
			{
				effectsController.MakeLevelUpEffect(new Color(0.6f, 0.5f, 0, 0.6f), 2.5f, true);
				
				if(map != null)
				{
					map.MakeLevelUpText(Language.Get("LEVEL UP"), x, y + 2.5f, z, new Color(0.7f, 0.6f, 0, 0.5f));
				}
				Scoring.RegisterLevelUp();
				
				LevelUp();
				if(experienceBonus)
				{
					CalculateStartupExperienceM();
				}
				// Saving right after LevelUp keeps the stored level equal to the new value.
				SaveProgress();
				GameController.SaveProgress();
			}
			if(!SceneController.isPaused)
			{
				CalculateStats();
			}
			SetMaxExperience();
			
			health = maxHealth;
		}
	}
	
	
	//derrived
	protected virtual void LevelUp()
	{
		CalculateStats();
	}
	
	
	/// <summary>
	/// Each non-null perk reloads its unlocked flag before it is tested. Null slots are skipped and
	/// the order is kept.
	/// </summary>
	public virtual Perk[] GetUnlockedPerks()
	{
		List<Perk> unlockedList = new List<Perk>();
		for(int i = 0; i < specialMoves.Length; i++)
		{
			if(specialMoves[i] != null)
			{
				specialMoves[i].PerkLoadUnlocked();
				if(specialMoves[i].unlocked)
				{
					unlockedList.Add(specialMoves[i]);
				}
			}
		}
		
		return unlockedList.ToArray();
	}
	
	
	
	
	/// <summary>
	/// Integer division makes the quadratic term rise in steps: level 3 gives 30+30+0 = 60, level 5
	/// gives 30+50+2×20 = 120, and level 10 gives 30+100+10×20 = 330.
	/// </summary>
	protected void SetMaxExperience()
	{
		maxExperience = 30 + level * 10 + level * level / 10 * 20;
	}
	
	
	//derrived
	protected virtual void CalculateStats()
	{
		// Rebuilds damageObject from gear with the current damage bonus, then sets the attack
		// element, maxEnergy and the regen amounts from inventory totals. The inventory must
		// exist, so Initialise or GetInventory has to run first.
		if(!damageIncreaseBonus)
		{
			damageIncreaseBonusM = 1;
		}
		damageObject = inventory.GetDamageObject(damageIncreaseBonusM, experienceIncreaseBonus, goldIncreaseBonus, true, true);
		
		// Every test compares against topDamage while it is still 0, inside an else-if chain, so
		// the first positive entry wins in the order fire plus DOT, ethereal, ice, poison. With
		// ethereal 5 and ice 10 the type is Ethereal; with nothing positive the previous type is
		// kept.
		int topDamage = 0;
		if(damageObject.damageFire + damageObject.damageDOT > topDamage)
		{
			heroAttackObject.type = ElementType.Fire;
			topDamage = damageObject.damageFire + damageObject.damageDOT;
		}
		else if(damageObject.damageEthereal > topDamage)
		{
			heroAttackObject.type = ElementType.Ethereal;
			topDamage = damageObject.damageEthereal;
		}
		else if(damageObject.damageIce > topDamage)
		{
			heroAttackObject.type = ElementType.Ice;
			topDamage = damageObject.damageIce;
		}
		else if(damageObject.damagePoison > topDamage)
		{
			heroAttackObject.type = ElementType.Poison;
			topDamage = damageObject.damagePoison;
		}
		
		// maxEnergy scales with the gear mana multiplier, so a multiplier of 1.5 gives a max of
		// 1.5.
		maxEnergy = 1 * inventory.GetTotalManaMultiplier();
		
		// Negative regen totals are floored to 0.
		int regenAmount = inventory.GetTotalHPRegen();
		if(regenAmount > 0)
		{
			healthRegenerationAmount = regenAmount;
		}
		else
		{
			healthRegenerationAmount = 0;
		}
		
		int energyRegenAmount = inventory.GetTotalManaRegen();
		if(energyRegenAmount > 0)
		{
			energyRegenerationAmount = energyRegenAmount;
		}
		else
		{
			energyRegenerationAmount = 0;
		}
	}
	
	
	//derrived
	protected virtual void CalculateInventoryFire()
	{
		// Shows the dominant gear element as a coloured fire in the inventory window. It uses the
		// DamageObject's own element pick, not the chain in CalculateStats, and any other element
		// switches the fires off. inventoryWindow must already be registered.
		damageObject = inventory.GetDamageObject(damageIncreaseBonusM, experienceIncreaseBonus, goldIncreaseBonus, true, true);
		ElementType type = damageObject.GetElementType();
		
		if(type == ElementType.Fire)
		{
			inventoryWindow.MakeFireRed();
		}
		else if(type == ElementType.Ice)
		{
				inventoryWindow.MakeFireBlue();
		}
		else if(type == ElementType.Poison)
		{
			inventoryWindow.MakeFireGreen();
		}
		else if(type == ElementType.Ethereal)
		{
			inventoryWindow.MakeFirePurple();
		}
		else if(type == ElementType.Lightning)
		{
			inventoryWindow.MakeFireWhite();
		}
		else
		{
			inventoryWindow.SwitchOffFires();
		}
	}
	
	
	
	/// <summary>
	/// Adds charge to each owned shard. The fraction each Charge returns is fed back into that
	/// shard's effect, so damage, life and criticals move with the charge. Death reads the respawn
	/// shard's charge later.
	/// </summary>
	public void ChargeShards(int amount)
	{
		if(hasSoulShards)
		{
			if(respawnShard != null)
			{
				respawnShard.Charge(amount);
			}
			
			if(damageShard != null)
			{
				float squashM = damageShard.Charge(amount);
				CalculateDamageShardEffect(squashM);
			}
			
			if(lifeShard != null)
			{
				float lifeM = lifeShard.Charge(amount);
				CalculateLifeShardEffect(lifeM);
			}
			
			if(criticalsShard != null)
			{
				float lifeM = criticalsShard.Charge(amount);
				CalculateCriticalsShardEffect(lifeM);
			}
		}
	}
	
	/// <summary>
	/// Linear blend between the uncharged max health and that value times lifeShardM. Uncharged
	/// 100, multiplier 1.5 and charge 0.5 give 75 + 50 = 125, truncated to an int.
	/// </summary>
	protected virtual void CalculateLifeShardEffect(float lifeM)
	{
		maxHealth = (int)(unChargedMaxHealth * lifeShardM * lifeM + unChargedMaxHealth * (1 - lifeM));
	}
	
	/// <summary>
	/// Same blend for the damage multiplier: charge 0 keeps unChargedDamageM, and charge 1 gives
	/// unChargedDamageM × damageShardM.
	/// </summary>
	protected virtual void CalculateDamageShardEffect(float damageM)
	{
		damageObject.damageM = (unChargedDamageM * damageShardM) * damageM + unChargedDamageM * (1 - damageM);
	}
	
	/// <summary>
	/// Criticals add instead of multiplying. At full charge the chance is unChargedCriticals +
	/// criticalsShardAdd, so 0.1 + 0.2 = 0.3, and at half charge it is 0.2.
	/// </summary>
	protected virtual void CalculateCriticalsShardEffect(float criticalsM)
	{
		damageObject.criticalChance = ((unChargedCriticals + criticalsShardAdd)) * criticalsM + unChargedCriticals * (1 - criticalsM);
	}
	
	
	//derrived
	protected virtual void CalculateShards()
	{
		FindShards();
	}
	
	protected virtual void SetUnchargedLife()
	{
		unChargedMaxHealth = maxHealth;
	}
	
	protected virtual void SetUnchargedDamageM()
	{
		unChargedDamageM = damageObject.damageM;
	}
	
	protected virtual void SetUnchargedCriticals()
	{
		unChargedCriticals = damageObject.criticalChance;
	}
	
	
	/// <summary>
	/// Looks up each shard in the inventory. For each one found, it copies the bonus, saves the
	/// current stat as the uncharged baseline, and only then applies the charged effect, so the
	/// baseline is taken before the shard changes the stat.
	/// </summary>
	protected void FindShards()
	{
		// Only the active respawn shard is cached here; Death separately asks for a full one.
		respawnShard = inventory.GetRespawnShardActive();
		
		damageShard = inventory.GetDamageShard();
		if(damageShard != null)
		{
			damageShardM = damageShard.extraDamageMultiplier;
			SetUnchargedDamageM();
			CalculateDamageShardEffect(damageShard.GetChargeM());
		}
		
		lifeShard = inventory.GetLifeShard();
		if(lifeShard != null)
		{
			lifeShardM = lifeShard.extraHPMultiplier;
			SetUnchargedLife();
			CalculateLifeShardEffect(lifeShard.GetChargeM());
		}
		
		criticalsShard = inventory.GetCriticalsShard();
		if(criticalsShard != null)
		{
			criticalsShardAdd = criticalsShard.extraCriticalsChance;
			SetUnchargedCriticals();
			CalculateCriticalsShardEffect(criticalsShard.GetChargeM());
		}
		
		
		if(respawnShard != null || damageShard != null || lifeShard != null || criticalsShard != null)
		{
			hasSoulShards = true;
		}
		else
		{
			hasSoulShards = false;
		}
	}
	
	/// <summary>
	/// Reactivate runs first, so registration and references exist before textures and perk values
	/// are read. It caches the renderer's main texture and the textures of the frozen, burning and
	/// poison materials, when present.
	/// </summary>
	protected override void Awake()
	{
		Reactivate();
		
		if(unitRenderer != null)
		{
			if(unitRenderer.material != null)
			{
				mainTexture = unitRenderer.material.mainTexture;
			}
			else
			{
				Debug.Log("Unit Renderer Material is Null!");
			}
			
			if(materialFrozen != null)
			{
				mainTextureFrozen = materialFrozen.mainTexture;
			}
			if(materialBurning != null)
			{
				mainTextureBurning = materialBurning.mainTexture;
			}
			if(materialPoison != null)
			{
				mainTexturePoisoned = materialPoison.mainTexture;
			}
		}
		
		// Perk-based starting values. CalculateAuras later recomputes auraAreaOfEffect from gear.
		auraAreaOfEffect = 2.0f + (ContentController.IsUnlocked(PerkType.EnlargedAuras) ? 1.2f : 0);
		energyPotionsBonusM = ContentController.IsUnlocked(PerkType.MorePotentEnergyPotions) ? 2.0f : 1.0f;
		healthPotionsBonusM = ContentController.IsUnlocked(PerkType.MorePotentHealthPotions) ? 1.5f : 1.0f;
		
		sound = SingletonLoader.GetSound();
		effectsController = SingletonLoader.GetEffectsController();
		
		// Localised labels are fetched once here and kept in the string fields.
		hpString = Language.Get("HERO HEALTH");
		dmgString = Language.Get("HERO DAMAGE");
		fireString = Language.Get("HERO FIRE");
		iceString = Language.Get("HERO ICE");
		etherealString = Language.Get("HERO ETHEREAL");
		poisonString = Language.Get("HERO POISON");
		
		Debug.Log("Finished Hero Awake");
	}
	
	
	/// <summary>
	/// Returns the hero to a pre-initialise state. It clears input flags and xI/zI, marks the hero
	/// uninitialised so Initialise runs again, disables the component until Activate, and registers
	/// with Scoring, the map and the scene controller. It also clears the static timed experience
	/// bonus, which would otherwise carry over between heroes.
	/// </summary>
	public virtual void Reactivate()
	{
		initialised = false;
		
		left = false;
		right = false;
		up = false;
		down = false;
		xI = 0.0f;
		zI = 0.0f;
	
		//Scoring
		Scoring.RegisterHero(this);
		hasInstance = true;
		
		//Scripts
		auraManager = Object.FindObjectOfType(typeof(AuraManager)) as AuraManager;
		prpgHud = Object.FindObjectOfType(typeof(PrpgHud)) as PrpgHud;
		sound = SingletonLoader.GetSound();

		//Components
		enabled = false;
		
		if(unitRenderer != null)
		{
			sharedMaterial = unitRenderer.sharedMaterial;
		}
		
		experienceIncreaseBonus = false;
		
		map = SingletonLoader.GetMap();
		if(map != null)
		{
			map.TryRegisterHero(this);
		}
		
		sceneController = SingletonLoader.GetSceneController();
		if(sceneController != null)
		{
			sceneController.TryRegisterHero(this);
		}
	}
	
	
	public virtual void Disable()
	{
		enabled = false;
	}
	
	public void RegisterMap(Map m)
	{
		map = m;
	}
	
	public void RegisterProjectileController(ProjectileController p)
	{
		projectileController = p;
	}
	
	public virtual void BeginLevel()
	{
		CalculateStats();
	}
	
	/// <summary>
	/// Works out which hero this object is, reads the skin saved for that hero type, loads the skin
	/// scene additively and applies the static colours. A name holding none of BLADE, BATTLE or
	/// RANGER falls back to Map.heroType, and the tests run in that order.
	/// </summary>
	protected override void Start()
	{
		if(sharedMaterial == null)
		{
			sharedMaterial = unitRenderer.sharedMaterial;
		}
		
		HeroType thisType = Map.heroType;
		if(name.ToUpper().Contains("BLADE"))
		{
			thisType = HeroType.BladeMaster;
		}
		else if(name.ToUpper().Contains("BATTLE"))
		{
			thisType = HeroType.BattleMage;
		}
		else if(name.ToUpper().Contains("RANGER"))
		{
			thisType = HeroType.DarkRanger;
		}
		
		// A stored flag above 0 means a skin was saved; otherwise heroSkinType becomes None. A
		// name matching none of the fifteen SkinType names still loads its scene but leaves
		// heroSkinType unchanged.
		if(P31Prefs.GetInt("Saved_Hero_Skin_" + thisType, -1) > 0)
		{
			string skinName = P31Prefs.GetString("Hero_Skin_" + thisType);
			// Names of length 0 or 1 are not loaded as a scene.
			if(skinName.Length > 1)
			{
				Application.LoadLevelAdditive(skinName);
			}
			
			if(skinName == SkinType.SkinBattleMage_Armour1.ToString())
			{
				heroSkinType = SkinType.SkinBattleMage_Armour1;
			}
			if(skinName == SkinType.SkinBattleMage_Armour2.ToString())
			{
				heroSkinType = SkinType.SkinBattleMage_Armour2;
			}
			if(skinName == SkinType.SkinBattleMage_Armour3.ToString())
			{
				heroSkinType = SkinType.SkinBattleMage_Armour3;
			}
			if(skinName == SkinType.SkinBattleMage_Armour4.ToString())
			{
				heroSkinType = SkinType.SkinBattleMage_Armour4;
			}
			if(skinName == SkinType.SkinBattleMage_Standard.ToString())
			{
				heroSkinType = SkinType.SkinBattleMage_Standard;
			}
			
			if(skinName == SkinType.SkinBladeMaster_Armour1.ToString())
			{
				heroSkinType = SkinType.SkinBladeMaster_Armour1;
			}
			if(skinName == SkinType.SkinBladeMaster_Armour2.ToString())
			{
				heroSkinType = SkinType.SkinBladeMaster_Armour2;
			}
			if(skinName == SkinType.SkinBladeMaster_Armour3.ToString())
			{
				heroSkinType = SkinType.SkinBladeMaster_Armour3;
			}
			if(skinName == SkinType.SkinBladeMaster_Armour4.ToString())
			{
				heroSkinType = SkinType.SkinBladeMaster_Armour4;
			}
			if(skinName == SkinType.SkinBladeMaster_Standard.ToString())
			{
				heroSkinType = SkinType.SkinBladeMaster_Standard;
			}
			
			if(skinName == SkinType.SkinDarkRanger_Armour1.ToString())
			{
				heroSkinType = SkinType.SkinDarkRanger_Armour1;
			}
			if(skinName == SkinType.SkinDarkRanger_Armour2.ToString())
			{
				heroSkinType = SkinType.SkinDarkRanger_Armour2;
			}
			if(skinName == SkinType.SkinDarkRanger_Armour3.ToString())
			{
				heroSkinType = SkinType.SkinDarkRanger_Armour3;
			}
			if(skinName == SkinType.SkinDarkRanger_Armour4.ToString())
			{
				heroSkinType = SkinType.SkinDarkRanger_Armour4;
			}
			if(skinName == SkinType.SkinDarkRanger_Standard.ToString())
			{
				heroSkinType = SkinType.SkinDarkRanger_Standard;
			}
		}
		else
		{
			heroSkinType = SkinType.None;
		}
		
		
		// Applied in both branches, so the shared material always gets the current static colours.
		sharedMaterial.SetColor("_Emission", emissiveColor);
		sharedMaterial.SetColor("_Color", skinColor);
	}
	
	
	
	/// <summary>
	/// Runs once per Reactivate. It loads level and experience, sets the footstep rate, finds the
	/// map, projectile controller and director, then rebuilds the inventory from saved slots.
	/// Progress loads first, so level-based aura values such as energy suck use the loaded level.
	/// </summary>
	public virtual void Initialise()
	{
		if(!initialised)
		{
			Debug.Log("Hero Initialise ");
			
			LoadProgress();
			
			CalculateFootStepRate();
			
			initialised = true;
			
			map = Object.FindObjectOfType(typeof(Map)) as Map;
			
			projectileController = Object.FindObjectOfType(typeof(ProjectileController)) as ProjectileController;
			
			director = Object.FindObjectOfType(typeof(Director)) as Director;
			
			Debug.Log("Hero Initialise Inventory " + (inventory == null));
			// Drops any existing inventory so that ResetInventory always rebuilds from saved data.
			inventory = null;
			ResetInventory();
			
			Debug.Log(InventoryToString());
		}
	}
	
	protected virtual void CalculateFootStepRate()
	{
		stepRate = 0.8f;
	}
	
	
	public void RegisterInventoryWindow(InventoryWindow window)
	{
		if(window != null)
		{
			inventoryWindow = window;
		}
	}
	
	
	
	
	/// <summary>
	/// Enables the hero and places it at the map's start position. It switches on the
	/// startup-experience bonus when that perk is unlocked, applies the material colours, then
	/// saves progress, inventory and shop stock. It needs a map from SingletonLoader and a built
	/// inventory, because both are used without a null check.
	/// </summary>
	public virtual void Activate()
	{
		enabled = true;
		gameObject.SetActiveRecursively(true);
		
		map = SingletonLoader.GetMap();
		
		if(effectsController == null)
		{
			effectsController = SingletonLoader.GetEffectsController();
		}
		director = SingletonLoader.GetDirector();
		projectileController = SingletonLoader.GetProjectileController();
		
		// x and z are copied from the transform so the Unit state matches the new position.
		transform.position = map.GetHeroStartPosition();
		x = transform.position.x;
		z = transform.position.z;
		
		if(inventoryWindow == null)
		{
			inventoryWindow = Object.FindObjectOfType(typeof(InventoryWindow)) as InventoryWindow;
		}
		
		if(ContentController.IsUnlocked(PerkType.StartWithExperience))
		{
			experienceBonus = true;
			CalculateStartupExperienceM();
		}
		
		if(unitRenderer != null)
		{
			SetMaterialProperties();
		}
		
		SaveProgress();
		GameController.SaveProgress();
		
		SaveInventory();
		
		ShopKeeper shop = ShopKeeper.GetShopKeeper();
		if(shop != null)
		{
			shop.SaveStock();
		}
	}
	
	
	
	
	/// <summary>
	/// Captures the current material colours as the start of the fade; RunOverTimeEffects then
	/// blends toward the new colours over one unit of t. The targets are static, so every Hero
	/// shares the end of the fade.
	/// </summary>
	public void ChangeSkinLighting(Color sColor, Color eColor)
	{
		oldSkinColor = sharedMaterial.color;
		oldEmissiveColor = sharedMaterial.GetColor("_Emission");
		changingSkinLighting = true;
		skinLightingCounter = 0;
		
		skinColor = sColor;
		
		emissiveColor = eColor;
	}
	
	/// <summary>
	/// Writes the static colours into sharedMaterial and assigns it back to the renderer. Does
	/// nothing when sharedMaterial is null.
	/// </summary>
	public void SetMaterialProperties()
	{
		if(sharedMaterial != null)
		{
			sharedMaterial.color = skinColor;
			sharedMaterial.SetColor("_Emission", emissiveColor);
			unitRenderer.material = sharedMaterial;
		}
	}
	
	/// <summary>
	/// Sets a flat 1.25 experience multiplier, which AddExperience uses when no aura bonus is
	/// running.
	/// </summary>
	protected void CalculateStartupExperienceM()
	{
		experienceBonus = true;
		experienceBonusM = 1.25f;
	}
	
	
	
	protected bool changingSkinLighting = false;
	protected float skinLightingCounter = 0;
	
	
	public virtual void AssignShadowObject(Transform shadow)
	{
		shadowObjectTransform = shadow;
	}
	
	/// <summary>
	/// After the base revert, the static skin and emission colours are reapplied on top of whatever
	/// the base set.
	/// </summary>
	protected override void RevertToSharedMaterial()
	{
		base.RevertToSharedMaterial();
		sharedMaterial.SetColor("_Emission", emissiveColor);
		sharedMaterial.SetColor("_Color", skinColor);
	}
	
	/// <summary>
	/// Resets the renderer's shared material to black emission and white colour. The static colours
	/// are untouched, so the next SetMaterialProperties or revert brings them back.
	/// </summary>
	public virtual void ResetEmmisiveColor()
	{
		sharedMaterial = unitRenderer.sharedMaterial;
		sharedMaterial.SetColor("_Emission", new Color(0,0,0,1));
		sharedMaterial.SetColor("_Color", new Color(1,1,1,1));
	}
	
	/// <summary>
	/// Swaps the main texture. Reading unitRenderer.material gives this renderer its own material
	/// instance, which then becomes sharedMaterial and gets the static colours.
	/// </summary>
	public virtual void AssignNewHeroMaterial(Texture texture)
	{
		if(unitRenderer != null)
		{
			unitRenderer.material.mainTexture = texture;
			sharedMaterial = unitRenderer.material;
		}
		else
		{
			Debug.Log("Error! No unitRenderer. " + name);
		}
		
		if(sharedMaterial != null)
		{
			sharedMaterial.mainTexture = texture;
			sharedMaterial.SetColor("_Emission", emissiveColor);
			sharedMaterial.SetColor("_Color", skinColor);
		}
	}
	
	public static void AssignSkinColor(Color color)
	{
		skinColor = color;
	}
	public static void AssignEmissiveColor(Color color)
	{
		emissiveColor = color;
	}
	
	
	/// <summary>
	/// Health potions heal a fraction of maxHealth scaled by the perk bonus, capped at maxHealth:
	/// max 200, strength 0.25 and bonus 1.5 give +75. Energy goes through the clamping setter and
	/// sets focusCooldown to 5. Experience and damage potions start timed bonuses of 20 and 25.
	/// </summary>
	public virtual void PickupPotion(PotionType type, float potionStrength)
	{
		if(type == PotionType.Health)
		{
			health += (int)(maxHealth * potionStrength * healthPotionsBonusM);
			if(health > maxHealth)
			{
				health = maxHealth;
			}
		}
		else if(type == PotionType.Energy)
		{
			energy += maxEnergy * potionStrength * energyPotionsBonusM;
			focusCooldown = 5;
		}
		else if(type == PotionType.Experience)
		{
			AddExperienceBonus(20, true);
		}
		else if(type == PotionType.Damage)
		{
			AddDamageBonus(25, true);
		}
	}
	
	public int GetGold()
	{
		return 999999999;
	}
	
	public int GetLevel()
	{
		return level;
	}
	
	
	/// <summary>
	/// Stores the level for Map.heroType and sets it directly, bypassing the level setter. No
	/// level-up effect, stat recalculation, save or health refill happens; only maxExperience is
	/// refreshed.
	/// </summary>
	public void SetLevel(int l)
	{
		Debug.Log("SET HERO LEVEL ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ " + l);
		P31Prefs.SetInt("Progress_Hero_Level_" + Map.heroType.ToString(), l);
		
		levelInternal = l;
		
		SetMaxExperience();
	}
	
	public HeroType GetHeroType()
	{
		return heroType;
	}
	
	/// <summary>
	/// Stores the angle that projectile release uses and turns the transform to face it around the
	/// vertical axis.
	/// </summary>
	public virtual void SetAngle(float yAngle)
	{
		attackAngle = yAngle;
		transform.eulerAngles = new Vector3(0, yAngle, 0);
	}
	
	public float GetAttackAngle()
	{
		return attackAngle;
	}
	
	/// <summary>
	/// Ignored once health is 0. Only one multiplier applies, and the timed aura bonus wins over
	/// the startup bonus: with the aura at 2 and the perk at 1.25, 10 experience adds 20.
	/// </summary>
	public void AddExperience(int e)
	{
		if(health > 0)
		{
			if(experienceIncreaseBonus)
			{
				experience += e * experienceAuraBonusM;
			}
			else if(experienceBonus)
			{
				experience += e * experienceBonusM;
			}
			else
			{
				experience += e;
			}
		}
	}
	
	public float GetExperience()
	{
		return experienceM;
	}
	
	
	/// <summary>
	/// Takes a fraction: 0.5 with maxExperience 120 sets 60 experience, and 1 or more triggers a
	/// level-up through the experience setter.
	/// </summary>
	public void SetExperience(float experienceM)
	{
		experience = maxExperience * experienceM;
	}
	
	public float GetEnergy()
	{
		return energyM;
	}
	
	
	/// <summary>
	/// Does nothing at full health or for non-positive amounts. The text shows the requested
	/// amount, not the part that fitted under maxHealth.
	/// </summary>
	public void AddHealth(int extraHealth)
	{
		if(extraHealth > 0 && health < maxHealth)
		{
			health += extraHealth;
			
			if(health > maxHealth)
			{
				health = maxHealth;
			}
			
			MakeDamageText(extraHealth, new Color(0.1f, 0.5f, 0.7f, 1));
		}
	}
	
	
	/// <summary>
	/// Accumulates fractions and pays out whole points: 0.4 then 0.7 make 1.1, so 1 health is added
	/// and 0.1 is carried. Nothing accumulates while health is full.
	/// </summary>
	public void AddVampirism(float extraVampirism)
	{
		if(extraVampirism > 0 && health < maxHealth)
		{
			vampirismAccumulation += extraVampirism;
			if(vampirismAccumulation >= 1)
			{
				int vamp = (int)vampirismAccumulation;
				if(vamp > 0)
				{
					vampirismAccumulation -= vamp;
					health = Mathf.Clamp(health + vamp, 0, maxHealth);
					map.MakeVampirismText(vamp, x, y + 1.5f, z);
				}
			}
		}
	}
	
	/// <summary>
	/// All or nothing: returns 1 only when energy is at its max and 0 otherwise.
	/// </summary>
	public virtual float GetEnergyGlow()
	{
		if(energyInteral >= maxEnergy)
		{
			return 1;
		}
		
		return 0;
	}
	
	public float GetShockGlow()
	{
		return shockM;
	}
	
	public virtual void AddCharge(float c)
	{
		charge += c;
	}
	
	/// <summary>
	/// Scaled by energyGainM, and skipped when energy is already at its max.
	/// </summary>
	public virtual void AddEnergy(float e)
	{
		if(energy < maxEnergy)
		{
			energy += (e * energyGainM);
			if(energy >= maxEnergy)
			{
				Scoring.RegisterFullyCharged(true);
			}
		}
	}
	
	/// <summary>
	/// Clears the current inventory's contents and drops the reference, so GetInventory will
	/// rebuild it from saved data.
	/// </summary>
	public void ClearInventory()
	{
		if(inventory != null)
		{
			inventory.Clear();
		}
		inventory = null;
	}
	
	
	/// <summary>
	/// Resets the stored level and experience for the current hero type to 0 and zeroes the static
	/// gold. Saved inventory slots are untouched.
	/// </summary>
	public static void ClearProgress()
	{
		P31Prefs.SetInt("Progress_Hero_Level_" + Map.heroType.ToString(), 0);
		P31Prefs.SetInt("Progress_Hero_Experience_" + Map.heroType.ToString(), 0);
		Inventory.gold = 0;
	}
	
	/// <summary>
	/// Copies the older unsuffixed progress and 16 inventory slots from PlayerPrefs into keys
	/// suffixed with Map.heroType. Item fields default to -1, charge to 0 and max charge to 50, and
	/// the old inventory flag is then marked unused.
	/// </summary>
	public static void CorrectOldSaves()
	{
		Debug.LogError("Correct Old Saves!");
		
		P31Prefs.SetInt("Progress_Hero_Experience_" + Map.heroType.ToString(), PlayerPrefs.GetInt("Progress_Hero_Experience", 0));
		P31Prefs.SetInt("Progress_Hero_Level_" + Map.heroType.ToString(), PlayerPrefs.GetInt("Progress_Hero_Level", 0));
		
		P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString(), PlayerPrefs.GetInt("Saved_Inventory", -1));
		P31Prefs.SetInt("Saved_Inventory", -1);
		for(int i = 0; i < 16; i++)
		{
			P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i, PlayerPrefs.GetInt("Saved_Inventory_" + i));
			P31Prefs.SetInt("Saved_Inventory_ItemLevel_" + Map.heroType.ToString() + "_" + i, PlayerPrefs.GetInt("Saved_Inventory_ItemLevel_" + i, -1));
			P31Prefs.SetInt("Saved_Inventory_ItemVariation_" + Map.heroType.ToString() + "_" + i, PlayerPrefs.GetInt("Saved_Inventory_ItemVariation_" + i, -1));
			P31Prefs.SetInt("Saved_Inventory_BoughtItem_" + Map.heroType.ToString() + "_" + i, PlayerPrefs.GetInt("Saved_Inventory_BoughtItem_" + i, -1));
			
			P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_Charge", PlayerPrefs.GetInt("Saved_Inventory_" + i + "_Charge", 0));
			P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_MaxCharge", PlayerPrefs.GetInt("Saved_Inventory_" + i + "_MaxCharge", 50));
		}
	}
	
	
	
	/// <summary>
	/// Experience is stored as an int times 100, so 12.345 is saved as 1234 and loads back as
	/// 12.34.
	/// </summary>
	public void SaveProgress()
	{
		P31Prefs.SetInt("Progress_Hero_Experience_" + Map.heroType.ToString(), (int)(experience * 100));
		P31Prefs.SetInt("Progress_Hero_Level_" + Map.heroType.ToString(), level);
	}
	
	/// <summary>
	/// Writes all 16 slots under keys suffixed with Map.heroType. Empty slots store -1; filled ones
	/// store their unlockable id, level, variation and shop flag, and soul shards also store their
	/// charges. Clearing the unsuffixed flag stops GetInventoryItems from falling back to the old
	/// layout.
	/// </summary>
	public void SaveInventory()
	{
		Debug.Log("Save Inventroy ");
		P31Prefs.SetInt("Saved_Inventory", -1);
		P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString(), 1);
		for(int i = 0; i < 16; i++)
		{
			if(inventory.GetItem(i) != null)
			{
				P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i, inventory.GetItem(i).unlockableID);
				P31Prefs.SetInt("Saved_Inventory_ItemLevel_" + Map.heroType.ToString() + "_" + i, inventory.GetItem(i).randomLevel);
				P31Prefs.SetInt("Saved_Inventory_ItemVariation_" + Map.heroType.ToString() + "_" + i, inventory.GetItem(i).randomVariation);
				P31Prefs.SetInt("Saved_Inventory_BoughtItem_" + Map.heroType.ToString() + "_" + i, inventory.GetItem(i).isShopItem ? 1 : -1);
				
				if(inventory.GetItem(i).unlockableType == UnlockableType.SoulShard)
				{
					P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_Charge", inventory.GetItem(i).GetCharge());
					P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_MaxCharge", inventory.GetItem(i).GetMaxCharge());
				}
			}
			else
			{
				P31Prefs.SetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i, -1);
			}
		}
	}
	
	/// <summary>
	/// Always returns 16 slots. It prefers the per-hero-type save, falls back to the unsuffixed
	/// save, and otherwise returns 16 empty slots. An id below 0 leaves its slot null; items that
	/// are found get their saved level and variation, and shards get back their charge and max
	/// charge.
	/// </summary>
	public Item[] GetInventoryItems()
	{
		Debug.Log("Get inventory Items  **************************************************************  ");
		if(P31Prefs.GetInt("Saved_Inventory_" + Map.heroType.ToString(), -1) > 0)
		{
			ContentController content = SingletonLoader.GetContentController();
			
			Item[] items = new Item[16];
			for(int i = 0; i < 16; i++)
			{
				int unlockId = P31Prefs.GetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i, -1);
				if(unlockId >= 0)
				{
					items[i] = content.GetUnlockableItem(unlockId);
					int randomVariation = P31Prefs.GetInt("Saved_Inventory_ItemVariation_" + Map.heroType.ToString() + "_" + i, -1);
					if(items[i] != null)
					{
						if(randomVariation >= 0)
						{
							items[i].randomVariation = randomVariation;
						}
						else
						{
							Debug.LogError("Random Variation Broken " + items[i].name);
						}
						
						int randomLevel = P31Prefs.GetInt("Saved_Inventory_ItemLevel_" + Map.heroType.ToString() + "_" + i, -1);
						if(randomVariation >= 0)
						{
							items[i].randomVariation = randomVariation;
						}
						else
						{
							Debug.LogError("Inventory Item Random Level Broken " + items[i].name);
						}
						items[i].SetupValuesAtLevelAndVariation(randomLevel, randomVariation);
						
						if(items[i].unlockableType == UnlockableType.SoulShard)
						{
							items[i].SetMaxCharge(P31Prefs.GetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_MaxCharge", 50));
							items[i].SetCharge(P31Prefs.GetInt("Saved_Inventory_" + Map.heroType.ToString() + "_" + i + "_Charge", 0));
						}
					}
				}
			}
			return items;
		}
		//If that fails, load up an old inventory
		else if(P31Prefs.GetInt("Saved_Inventory", -1) > 0)
		{
			Debug.Log("Get inventory OLD   OLD   OLD  HERO SAVE   ");
			ContentController content = SingletonLoader.GetContentController();
			
			Item[] items = new Item[16];
			for(int i = 0; i < 16; i++)
			{
				int unlockId = P31Prefs.GetInt("Saved_Inventory_" + i);
				if(unlockId >= 0)
				{
					items[i] = content.GetUnlockableItem(unlockId);
					int randomVariation = P31Prefs.GetInt("Saved_Inventory_ItemVariation_" + i, -1);
					if(items[i] != null)
					{
						if(randomVariation >= 0)
						{
							items[i].randomVariation = randomVariation;
						}
						else
						{
							Debug.LogError("Random Variation Broken " + items[i].name);
						}
						
						int randomLevel = P31Prefs.GetInt("Saved_Inventory_ItemLevel_" + i, -1);
						if(randomVariation >= 0)
						{
							items[i].randomVariation = randomVariation;
						}
						else
						{
							Debug.LogError("Inventory Item Random Level Broken " + items[i].name);
						}
						items[i].SetupValuesAtLevelAndVariation(randomLevel, randomVariation);
						
						if(items[i].unlockableType == UnlockableType.SoulShard)
						{
							items[i].SetMaxCharge(P31Prefs.GetInt("Saved_Inventory_" + i + "_MaxCharge", 50));
							items[i].SetCharge(P31Prefs.GetInt("Saved_Inventory_" + i + "_Charge", 0));
						}
					}
				}
			}
			return items;
		}
		return new Item[16];
	}
	
	/// <summary>
	/// A stored level of -1 means there is no per-hero save, so the unsuffixed keys are read
	/// instead. SetLevel runs before experience is set, so the experience setter divides by the
	/// loaded level's requirement.
	/// </summary>
	public void LoadProgress()
	{
		int saveLevel = P31Prefs.GetInt("Progress_Hero_Level_" + Map.heroType.ToString(), -1);
		if(saveLevel < 0)
		{
			SetLevel(P31Prefs.GetInt("Progress_Hero_Level", 0));
			experience = P31Prefs.GetInt("Progress_Hero_Experience", 0) / 100.0f;
		}
		else
		{
			SetLevel(saveLevel);
			experience = P31Prefs.GetInt("Progress_Hero_Experience_" + Map.heroType.ToString(), 0) / 100.0f;
		}
	}
	
	public bool HasItem(Item item)
	{
		if(inventory != null)
		{
			return inventory.HasItem(item);
		}
		
		return false;
	}
	
	/// <summary>
	/// With an inventory, adds 20 per treasure level to the inventory figure. Without one, uses the
	/// static gold plus 25 per treasure level.
	/// </summary>
	public int GetExpendableGold()
	{
		if(inventory != null)
		{
			return inventory.GetExpendableGold() + (GameController.GetTreasureLevel() * 20);
		}
		else
		{
			return Inventory.gold + (GameController.GetTreasureLevel() * 25);
		}
	}
	
	
	/// <summary>
	/// Builds a fresh inventory from saved slots and caches whether it holds an ankh. On map 0,
	/// with the LastStand perk and no ankh held, it adds a free ankh. It ends with CalculateGear so
	/// the aura state matches the new items.
	/// </summary>
	public void ResetInventory()
	{
		inventory = new Inventory(this);
		
		Item[] items = GetInventoryItems();
		inventory.SetItems(items);
		
		hasAnkh = inventory.HasAnkh();
		//First level shortcut hack
		if(GameController.GetMapNumber() == 0 && !hasAnkh)
		{
			if(ContentController.IsUnlocked(PerkType.LastStand))
			{
				ContentController content = SingletonLoader.GetContentController();
				if(content != null)
				{
					Item newAnkh = content.GetAnkh();
					
					if(newAnkh == null)
					{
						Debug.LogError("No Ankh in level !!");
					}
					else
					{
						inventory.AddItem(newAnkh);
						hasAnkh = true;
					}
				}
				else
				{
					Debug.LogError("There is no content controller !!");
				}
			}
		}
		
		CalculateGear();
	}
	
	/// <summary>
	/// Builds the inventory on first use.
	/// </summary>
	public Inventory GetInventory()
	{
		if(inventory == null)
		{
			ResetInventory();
		}
		
		return inventory;
	}
	
	
	
	/// <summary>
	/// Below 60% of maxCharge the energy change is charge / maxCharge − 0.6, which is negative:
	/// charge 1 of 2.5 gives −0.2. The projectile must be set; it is released at attackAngle and
	/// then dropped, and charge 1 makes the next maxCharge 1.5.
	/// </summary>
	protected virtual void ReleaseProjectile()
	{
		if(charge < 0.6f * maxCharge)
		{
			energy += charge / maxCharge - 0.6f;
		}
		
		projectile.Release(attackAngle);
		projectile = null;
		
		maxCharge = Mathf.Clamp(charge + 0.5f, 1, 2);
	}
	
	
	
	/// <summary>
	/// Does nothing without a projectile. Otherwise it cancels the projectile and resets counter to
	/// 0.
	/// </summary>
	public virtual void CancelProjectile()
	{
		if(projectile != null)
		{
			projectile.Cancel();
			projectile = null;
			counter = 0;
		}
	}
	
	
	
	//Unit 3D
	public override bool Knock(int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
	{
		// Ignores hits on a dead hero and always returns false. Damage passes LimitDamage first,
		// then health is clamped into 0..maxHealth. A surviving hero that isn't attacking or
		// respawning goes to Hurt when the hit is over 24% of maxHealth, cancelling any held
		// projectile, while a lighter hit during a charge adds 0.1 energy and removes 0.1 charge.
		// The speeds are added to xI and zI, and shock rises by 1.
		if(health > 0)
		{
			LimitDamage(ref damage);
			lastAttackObject = attackObject;
			
			health = Mathf.Clamp(health - damage, 0, maxHealth);
			MakeDamageText(damage, new Color(0.5f, 0, 0, 1));
			if(health > 0)
			{
				if(actionType != ActionType.Attacking && !attacking && actionType != ActionType.Respawn)
				{
					attacking = false;
					if(damage > maxHealth * 0.24f)
					{
						actionCounter = 0.1f;
						counter = 0;
						actionType = ActionType.Hurt;
						CrossFadeIdle();
						if(projectile != null)
						{
							CancelProjectile();
						}
					}
					else if(projectile != null)
					{
						energy += 0.1f;
						charge = Mathf.Clamp(charge - 0.1f, 0, 15);
					}
				}
				
				if(damage > 0)
				{
					XperiaPlay.Vibrate();
				}
				
				xI += xSpeed;
				zI += zSpeed;
				shock++;
			}
			else
			{
				Death();
			}
		}
		
		return false;
	}
	
	
	//Unit
	public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM)
	{
		// Routes the hit through ReduceHealth with the DamageObject and multiplier, and calls
		// Death if health ends at 0 or less. Returns false in every case.
		if(health > 0)
		{
			lastAttackObject = attackObject;
			ReduceHealth(damageObject, damageM, true);

			if(health <= 0)
			{
				Death();
			}
			
			XperiaPlay.Vibrate();
		}
		
		return false;
	}
	
	
	//Unit
	protected override void ReduceHealth(int damage, bool isEnemy)
	{
		// LimitDamage runs first, so the shield, reflect and death-blow save shape the amount
		// before it is shown and subtracted. A result of zero or less changes nothing.
		LimitDamage(ref damage);
		
		if(damage > 0)
		{
			MakeDamageText(damage, new Color(0.5f, 0.5f, 0.5f, 1));
			health -= damage;
			XperiaPlay.Vibrate();
		}
	}
	
	//Unit
	protected override void LimitDamage(ref int damage)
	{
		// After the base limit, three hero rules apply in order: the shield pool absorbs whole
		// points, reflection hits nearby enemies with what remains, and a blow that would leave 1
		// health or less may be cut to leave exactly 1. Scoring records the hurt unless the shield
		// took everything.
		base.LimitDamage(ref damage);
		if(auraHPShield > 0 && auraHPShieldStrength >= 1)
		{
			// Only whole points are absorbed. Strength 5.7 against 8 damage absorbs 5, leaving 0.7
			// strength and 3 damage, and pauses regrowth for 1.
			int absorbed = Mathf.Min((int)auraHPShieldStrength, damage);
			if(absorbed > 0)
			{
				auraManager.GlowAuraHPShield();
				auraHPShieldStrength -= absorbed;
				auraHPShieldDelay = 1;
				
				damage -= absorbed;
				
				PlayShieldSound();
				
				if(damage <= 0)
				{
					map.MakeDamageText("ABSORBED", x, y + 1, z, new Color(0, 0.5f, 0.8f));
					// A full absorb returns before reflect, the death-blow save and Scoring.
					return;
				}
			}
		}
		
		if(auraReflectDamage)
		{
			// Reflected damage rounds up, so 3 damage at amount 0.5 reflects 2. The area is 1.5
			// times the aura radius, and the glow, sound and effects run only when DamageArea
			// reports a hit.
			auraReflectDamageObject.damage = auraReflectDamageObject.damageNormal = (int)Mathf.Ceil(damage * auraReflectDamageAmount);
			if(map.DamageArea(auraReflectDamageObject, auraReflectAttackObject, x, z, auraAreaOfEffect * 1.5f, false, false))
			{
				auraManager.GlowAuraReflectDamage();
				PlayReflectSound();
				effectsController.MakeGroundDamage(x, z, Random.value * 360, auraAreaOfEffect, new Color(0.5f, 0.1f, 0, 0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0.6f, 0.3f, 0, 0.5f), new Color(0.5f, 0.0f, 0, 0.5f), 0.33f, radius * 0.5f);
			}
		}
		
		//Save from death blow
		if(damage > 0 && health - damage <= 1)
		{
			// This runs only for a blow that would leave 1 health or less. Within 1.5 of the last
			// save every such blow is cut to leave 1 health; a new save needs health above 1 and
			// more than 8 since the last one. Health 10 taking 12 then takes 9; between those
			// windows the blow goes through.
			if(Time.time - saveKillingBlowTime < 1.5f)
			{
				damage = health - 1;
			}
			else if(health > 1 && Time.time - saveKillingBlowTime > 8)
			{
				damage = health - 1;
				saveKillingBlowTime = Time.time;
				map.AdjustAmbientColor(new Color(0.5f, 0, 0), 0.3f);
			}
		}
		
		Scoring.RegisterPlayerHurt();
	}
	
	
	
	
	protected virtual void AnimateHurt()
	{
		animation.CrossFade("Hurt", 0.5f);
	}
	
	//Unit 3D
	public override void Suck(float xForce, float zForce)
	{
		// Pulls a living hero that is not respawning. It switches to Hurt for 0.5, adds the forces
		// to xI and zI, stops attacking and cancels any charged projectile.
		if(health > 0 && actionType != ActionType.Respawn)
		{
			actionType = ActionType.Hurt;
			AnimateHurt();
			
			actionCounter = 0.5f;
			
			xI += xForce;
			zI += zForce;
			RevertToSharedMaterial();
			attacking = false;
			
			if(projectile != null)
			{
				CancelProjectile();
			}
		}
	}
	
	
	
	//Unit 3D
	public override void Push(float xForce, float zForce)
	{
		// A push staggers only when |xForce| + |zForce| beats pushResist. Accepted forces are
		// scaled down to a sum of at most 12 and replace xI and zI, so 9 and −9 (sum 18) become 6
		// and −6.
		if(health > 0 && actionType != ActionType.Respawn && (Mathf.Abs(xForce) + Mathf.Abs(zForce)) > pushResist)
		{
			pushResist += 1;
			actionType = ActionType.Hurt;
			AnimateHurt();
			actionCounter = 0.4f;
		
			float sum = Mathf.Abs(xForce) + Mathf.Abs(zForce);
			if(sum > 12)
			{
				xForce /= sum;
				zForce /= sum;
				
				xForce *= 12;
				zForce *= 12;
			}
			
			xI = xForce;
			zI = zForce;
			RevertToSharedMaterial();
			attacking = false;
			
	
			if(projectile != null)
			{
				CancelProjectile();
			}
		}
		else
		{
			pushResist = Mathf.Clamp(pushResist + 0.2f, 0, 10);
		}
	}
	
	
	/// <summary>
	/// AnimateRespawn sets this to 1.8, and RunRespawn counts it down through slow-in, blast and
	/// recovery phases.
	/// </summary>
	protected float respawnCounter;
	
	/// <summary>
	/// Death calls this when the respawn shard is full. It spends the shard's charge, slows time
	/// and starts the respawn action, and the hero stays invulnerable until RunRespawn ends it.
	/// </summary>
	protected void Respawn()
	{
		PlayRespawnSound();
		respawnShard.ResetCharge();
		sceneController.SlowTime(0.5f);
		AnimateRespawn();
		
		invulnerable = true;
	}
	
	
	/// <summary>
	/// Hits everything within 5, using a copy of damageObject built with 3 and a knockback of 1.05,
	/// then restores full health.
	/// </summary>
	protected virtual void RespawnBlast()
	{
		PlayEnergyWaveSound();
		
		DamageObject respawnDamage = new DamageObject(damageObject, 3);
		respawnDamage.knockBack = 1.05f;
		
		map.DamageArea(respawnDamage, heroAttackObject, x, z, 5.0f, true, false);
		effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, new Color(0.3f, 0.3f, 0.3f), new Color(0.1f, 0, 0), 1.8f, 3.0f, 1, 400);
		effectsController.MakeSpiralFireBlast(x, 0.5f, z, new Color(0.6f, 0.5f, 0), new Color(0.3f, 0.25f, 0.2f), 2.7f, 2.6f, 0.8f, -400);
		
		health = maxHealth;
	}
	
	/// <summary>
	/// From 1.8 down to 1.1 the time scale falls from 0.9 to 0.2. From 1.1 down to 0.4 it climbs
	/// back with slope 5 and reaches 1 at about 0.94. Crossing 0.4 fires the blast once, and at
	/// −0.2 the hero returns to Idle and loses invulnerability. Particles appear at most once per
	/// 1/15 of accumulated t.
	/// </summary>
	protected virtual void RunRespawn()
	{
		if(respawnCounter > 1.1f)
		{
			sceneController.SlowTime(Mathf.Clamp(0.2f + (respawnCounter - 1.1f) * 1, 0.2f, 1));
			respawnCounter -= t;
			
			effectsCounter += t;
			if(effectsCounter > 1/15.0f)
			{
				effectsCounter = 0;
				effectsController.MakeHolyParticles(x, 1, z, 1, Vector3.up * 16, 3, new Color(0.9f, 0.8f, 0.2f, 1));
			}
		}
		else if(respawnCounter > 0.4f)
		{
			sceneController.SlowTime(Mathf.Clamp(0.2f + (1.1f - respawnCounter) * 5, 0, 1));
			respawnCounter -= t;
			if(respawnCounter <= 0.4f)
			{
				RespawnBlast();
			}
			
			effectsCounter += t;
			if(effectsCounter > 1/15.0f)
			{
				effectsCounter = 0;
				effectsController.MakeHolyParticles(x, 1, z, 1, Vector3.up * 10, 3, new Color(0.9f, 0.8f, 0.0f, 1));
			}
		}
		else
		{
			respawnCounter -= t;
			if(respawnCounter <= -0.2f)
			{
				invulnerable = false;
				actionType = ActionType.Idle;
				attacking = false;
				AnimateIdle();
				xI = 0;
				zI = 0;
			}
		}
	}
	
	protected virtual void AnimateIdle()
	{
		
	}
	
	
	protected virtual void AnimateRespawn()
	{
		actionType = ActionType.Respawn;
		actionCounter = 1.8f;
		respawnCounter = 1.8f;
		slowDownM = 1.0f;
		
		effectsController.MakeLevelUpEffect(new Color(0.9f, 0.9f, 0.3f, 1), 1.0f, false);
		effectsCounter = 0;
	}
	
	
	
	
	//Unit 3D
	public override bool Death()
	{
		// A respawn shard at 99% charge or more turns death into Respawn and returns false.
		// Otherwise, unless already respawning, Scoring records the death and the scene fades to
		// revive when an ankh can be removed, or to death if not. It returns true in both of those
		// cases.
		respawnShard = inventory.GetRespawnShardFull();
		if(respawnShard != null && respawnShard.GetChargeM() >= 0.99f)
		{
			Respawn();
			return false;
		}
		
		if(actionType != ActionType.Respawn)
		{
			Scoring.RegisterPlayerDeath();
			//Ankh
			if(inventory.RemoveAnkh())
			{
				sceneController.FadeToRevive();
			}
			else
			{
				sceneController.FadeToDeath();
			}
			sound.PlayDeathMusic();
			
			if(projectile != null)
			{
				CancelProjectile();
			}
		}
		
		return true;
	}
	
	
	//Unit 3D
	public virtual void Revive()
	{
		// Refills health, returns to Idle and sends Attack and Move with false, then clears held
		// keys so no direction stays stuck from before death.
		health = maxHealth;
		actionType = ActionType.Idle;
		attacking = false;
		
		Attack(false, 0, 0);
		Move(false, 0, 0);
		
		left = false;
		right = false;
		up = false;
		down = false;
		attackPressed = false;
	}
	
	public void GetRandomItem()
	{
		Item item = map.GetNextItem();
		
		if(item != null)
		{
			PickupItem(item);
			Debug.Log(inventory.ToString());
		}
	}
	
	/// <summary>
	/// Stacks both time and multiplier. From 0 time, 25 gives 25, a second 25 gives 50, and a third
	/// adds only 12.5 because the time is past 30, then the total is capped at 60. The multiplier
	/// goes 2, 3, 4 on successive calls. Stats and auras are recalculated so damageObject uses it,
	/// and the multiplier is returned as an int.
	/// </summary>
	public virtual int AddDamageBonus(float time, bool showNotification)
	{
		damageIncreaseBonus = true;
		
		if(damageIncreaseBonusTime > 30)
		{
			damageIncreaseBonusTime += time * 0.5f;
		}
		else
		{
			damageIncreaseBonusTime += time;
		}
		if(damageIncreaseBonusTime > 60)
		{
			damageIncreaseBonusTime = 60;
		}
		
		if(damageIncreaseBonusM < 2)
		{
			damageIncreaseBonusM = 2;
		}
		else
		{
			damageIncreaseBonusM = Mathf.Ceil(damageIncreaseBonusM + 1);
		}
		
		auraManager.ActivateAuraDamageIncrease();
		
		CalculateStats();
		CalculateAuras();
		
		if(showNotification)
		{
			Interface.ShowNotification(NotificationType.Alert, damageIncreaseBonusM + "X " + Language.Get("DAMAGE BONUS"), true);
		}
		
		return (int)damageIncreaseBonusM;
	}
	
	
	/// <summary>
	/// Each call doubles the aura multiplier and extends the time, so two potions give 4×. Expiry
	/// in RunOverTimeEffects resets the multiplier to 1.
	/// </summary>
	public virtual void AddExperienceBonus(float time, bool showNotification)
	{
		experienceIncreaseBonus = true;
		experienceIncreaseBonusTime += time;
		experienceAuraBonusM *= 2;
		
		CalculateStats();
		CalculateAuras();
		
		if(showNotification)
		{
			Interface.ShowNotification(NotificationType.Alert, "2X " + Language.Get("EXPERIENCE BONUS"), true);
		}
	}
	
	
	/// <summary>
	/// The time is replaced rather than added to. The amount is 7% of maxHealth rounded up, so 150
	/// max health gives 11.
	/// </summary>
	public virtual void AddHealthRegenerationBonus(float time, bool showNotification)
	{
		healthRegenerationBonus = true;
		healthRegenerationBonusTime = time;
		healthRegenerationBonusAmount = (int)Mathf.Ceil(maxHealth * 0.07f);
		
		CalculateStats();
		CalculateAuras();
		
		if(showNotification)
		{
			Interface.ShowNotification(NotificationType.Alert, "2X " + Language.Get("EXPERIENCE BONUS"), true);
		}
	}
	
	/// <summary>
	/// Each call adds 25 to the gold bonus time, and goldM gains 1 while the bonus runs.
	/// </summary>
	public virtual void AddGoldBonus()
	{
		goldIncreaseBonus = true;
		goldIncreaseBonusTime += 25;
		
		CalculateStats();
		CalculateAuras();
		
		Interface.ShowNotification(NotificationType.Alert, "2X " + Language.Get("GOLD BONUS"), true);
	}
	
	/// <summary>
	/// The time is replaced rather than added to, and each tick then adds 0.1 energy.
	/// </summary>
	public virtual void AddEnergyGenerationBonus(float time, bool showNotification)
	{
		auraEnergyGeneration = true;
		auraEnergyGenerationTime = time;
		auraEnergyGenerationAmount = 0.1f;
		
		auraManager.ActivateAuraEnergyGeneration();
		
		CalculateAuras();
		
		if(showNotification)
		{
			Interface.ShowNotification(NotificationType.Alert, Language.Get("ENERGY REGENERATION BONUS"), true);
		}
	}
	
	
	
	/// <summary>
	/// Each Replace call recalculates gear and stats, so the recalculation runs four times here.
	/// </summary>
	public virtual void EquipInventory()
	{
		ReplacePrimaryWeapon(inventory.GetPrimaryWeapon());
		ReplaceSecondaryWeapon(inventory.GetSecondaryWeapon());
		ReplaceAmulet(inventory.GetAmulet());
		ReplaceRing(inventory.GetRing());
	}
	
	/// <summary>
	/// The base versions ignore the item, only recalculate, and always return true.
	/// </summary>
	public virtual bool ReplacePrimaryWeapon(Item item)
	{
		CalculateGear();
		CalculateStats();
		return true;
	}
	public virtual bool ReplaceSecondaryWeapon(Item item)
	{
		CalculateGear();
		CalculateStats();
		return true;
	}
	public virtual bool ReplaceAmulet(Item item)
	{
		CalculateGear();
		CalculateStats();
		return true;
	}
	public virtual bool ReplaceRing(Item item)
	{
		CalculateGear();
		CalculateStats();
		return true;
	}
	
	
	public virtual void ItemHasBeenRemoved()
	{
		CalculateGear();
		CalculateStats();
	}
	
	/// <summary>
	/// Runs the replace hook for each filled slot, refreshes the ankh flag, then re-finds shards.
	/// CalculateShards runs last because CalculateStats rebuilds damageObject, which would drop the
	/// shard changes.
	/// </summary>
	public void GearHasChanged()
	{
		if(inventory.GetPrimaryWeapon() != null)
		{
			ReplacePrimaryWeapon(inventory.GetPrimaryWeapon());
		}
		if(inventory.GetSecondaryWeapon() != null)
		{
			ReplaceSecondaryWeapon(inventory.GetSecondaryWeapon());
		}
		if(inventory.GetRing() != null)
		{
			ReplaceRing(inventory.GetRing());
		}
		if(inventory.GetAmulet() != null)
		{
			ReplaceAmulet(inventory.GetAmulet());
		}
		
		hasAnkh = inventory.HasAnkh();
		
		CalculateShards();
	}
	
	public void CheckForAnkh()
	{
		hasAnkh = inventory.HasAnkh();
	}
	
	//Unit
	public virtual void CalculateGear()
	{
		CalculateAuras();
	}
	
	
	/// <summary>
	/// Each aura follows one pattern: when it is on but gone from gear it is deactivated, when it
	/// is off but present it is activated, and while it is on its DamageObject is rebuilt from
	/// current inventory totals. The experience aura also stays on during its timed bonus, and the
	/// health regen aura follows only the timed bonus.
	/// </summary>
	protected virtual void CalculateAuras()
	{
		goldM = inventory.GetTotalGoldMultiplier() + (goldIncreaseBonus ? 1f : 0f);
		experienceGainM = inventory.GetTotalExperienceMultiplier() + (experienceIncreaseBonus ? 1f : 0f);
		auraAreaOfEffect = 1.8f * inventory.GetTotalAOEMultiplier();
		float vampirism = inventory.GetTotalVampirism();
		
		if(auraFireDOT)
		{
			if(!inventory.HasAuraDamageOverTime())
			{
				auraManager.DeactivateAuraFire();
				auraFireDOT = false;
			}
		}
		else if(inventory.HasAuraDamageOverTime())
		{
			auraManager.ActivateAuraFire();
			auraFireDOT = true;
		}
		// Fire damage is the aura value times the element multiplier, rounded up, so 2.2 × 1.5
		// gives 4.
		if(auraFireDOT)
		{
			float fireAmount = inventory.GetAuraFire();
			bool explodingCorpses = inventory.GetTotalFireyExplodingCorpses() > 0;
			auraBurningDamageObject = new DamageObject(0, 0, 0, 0, 0, (int)Mathf.Ceil(fireAmount * inventory.GetTotalElementMultiplier()), 0f, 0f, 1f, 1f, 0f, 0f, 0f, explodingCorpses, vampirism, 0f, 1f, 1f, 0f, 0f, goldM, experienceGainM, false);
		}
		
		if(auraEnergySuck)
		{
			if(!inventory.HasAuraEnergySuck())
			{
				auraManager.DeactivateAuraEnergySuck();
				auraEnergySuck = false;
			}
		}
		else if(inventory.HasAuraEnergySuck())
		{
			auraManager.ActivateAuraEnergySuck();
			auraEnergySuck = true;
		}
		if(auraEnergySuck)
		{
			auraEnergySuckAmount = inventory.GetAuraEnergySuck();
			// The term 0.03 + 0.003 × level grows with level; level 10 gives 0.06.
			auraEnergySuckDamageObject = new DamageObject(0, 0, 0, 0, 0, 0, 0f, 0f, 1f, 0f, 0f, 0f, 0f, false, 0f, 0.03f + 0.003f * level, 1f, 1f, 0f, 0f, goldM, experienceGainM, false);
		}
		
		if(auraEtherealDOT)
		{
			if(!inventory.HasAuraEthereal())
			{
				auraManager.DeactivateAuraEthereal();
				auraEtherealDOT = false;
			}
		}
		else if(inventory.HasAuraEthereal())
		{
			auraManager.ActivateAuraEthereal();
			auraEtherealDOT = true;
		}
		if(auraEtherealDOT)
		{
			float etherealAmount = inventory.GetAuraEthereal();
			// Ethereal damage rounds up like fire. The derived term is 0.2 + amount × 0.02 +
			// weaken chance × 0.4, so amount 5 and weaken 0.1 give 0.34.
			auraEtherealDamageObject = new DamageObject(0, 0, 0, (int)Mathf.Ceil(etherealAmount * inventory.GetTotalElementMultiplier()), 0, 0, 0f, 0f, 1f, 0f, 0.2f + etherealAmount * 0.02f + inventory.GetTotalWeakenChance() * 0.4f, 0f, 0f, false, vampirism, 0f, 1f, 1f, 0f, 0f, goldM, experienceGainM, false);
		}
		
		// Deactivation is held back while the gold bonus runs, and RunOverTimeEffects turns the
		// aura off when the bonus ends.
		if(auraGold || goldIncreaseBonus)
		{
			if(!inventory.HasAuraGold())
			{
				if(!goldIncreaseBonus)
				{
					auraManager.DeactivateAuraGold();
				}
				auraGold = false;
			}
		}
		else if(inventory.HasAuraGold())
		{
			auraManager.ActivateAuraGold();
			auraGold = true;
		}
		
		if(auraExperience)
		{
			if(!inventory.HasAuraExperience() && !experienceIncreaseBonus)
			{
				auraManager.DeactivateAuraExperience();
				auraExperience = false;
			}
		}
		else if(inventory.HasAuraExperience() || experienceIncreaseBonus)
		{
			auraManager.ActivateAuraExperience();
			auraExperience = true;
		}
		
		if(auraHPGeneration)
		{
			if(!healthRegenerationBonus)
			{
				auraManager.DeactivateAuraHealthRegeneration();
				auraHPGeneration = false;
			}
		}
		else if(healthRegenerationBonus)
		{
			auraManager.ActivateAuraHealthRegeneration();
			auraHPGeneration = true;
		}
		
		// The first call that finds a shield only switches the aura on. A later call, once
		// auraHPShield is above 0, fills in the strength and max: 1 + 20% of maxHealth × shield,
		// rounded up, so 200 health and 0.5 shield give 21. The pool is reset to full on each such
		// recalculation.
		if(auraHPShield > 0)
		{
			if(!inventory.HasAuraShield())
			{
				auraManager.DeactivateAuraHPShield();
				auraHPShield = 0;
			}
			auraHPShield = inventory.GetTotalAuraShield();
			auraHPShieldStrength = auraHPShieldMax = (int)Mathf.Ceil(1 + maxHealth * auraHPShield * 0.2f);
		}
		else if(inventory.HasAuraShield())
		{
			auraManager.ActivateAuraHPShield();
			auraHPShield = inventory.GetTotalAuraShield();
		}
		
		if(auraIceDOT)
		{
			if(!inventory.HasAuraIce())
			{
				auraManager.DeactivateAuraIce();
				auraIceDOT = false;
			}
		}
		else if(inventory.HasAuraIce())
		{
			auraManager.ActivateAuraIce();
			auraIceDOT = true;
		}
		if(auraIceDOT)
		{
			float iceAmount = inventory.GetAuraIce();
			// Both slow terms follow the ice amount: 0.4 gives 0.7 − 0.2 = 0.5 and 0.25 + 0.2 =
			// 0.45.
			auraIceSlowDamageObject = new DamageObject(0, 0, 0, 0, 0, 0, 0f, 0f, 0.7f - iceAmount * 0.5f, 0.25f + iceAmount * 0.5f, 0f, 0f, 0f, false, vampirism, 0f, 1f, 1f, 0f, 0f, goldM, experienceGainM, false);
		}
		
		if(auraVampirism)
		{
			if(!inventory.HasAuraVampirism())
			{
				auraManager.DeactivateAuraVampirism();
				auraVampirism = false;
			}
		}
		else if(inventory.HasAuraVampirism())
		{
			auraManager.ActivateAuraVampirism();
			auraVampirism = true;
		}
		
		if(auraPoison)
		{
			if(!inventory.HasAuraPoison())
			{
				auraManager.DeactivateAuraPoison();
				auraPoison = false;
			}
		}
		else if(inventory.HasAuraPoison())
		{
			auraManager.ActivateAuraPoison();
			auraPoison = true;
		}
		if(auraPoison)
		{
			float poisonAmount = inventory.GetAuraPoison();
			bool plague = inventory.HasPlague();
			// The plague flag from the inventory is passed as the last argument.
			auraPoisonDamageObject = new DamageObject(0, 0, 0, 0, (int)Mathf.Ceil(poisonAmount * inventory.GetTotalElementMultiplier()), 0, 0f, 0f, 1f, 0f, 0f, 0f, 0f, false, vampirism, 0f, 1f, 1f, 0f, 0f, goldM, experienceGainM, plague);
		}
		
		if(auraReflectDamage)
		{
			if(!inventory.HasAuraReflectDamage())
			{
				auraManager.DeactivateAuraReflectDamage();
				auraReflectDamage = false;
			}
		}
		else if(inventory.HasAuraReflectDamage())
		{
			auraManager.ActivateAuraReflectDamage();
			auraReflectDamage = true;
		}
		if(auraReflectDamage)
		{
			// Base reflect damage is 3 × reflect total × element multiplier, truncated.
			// LimitDamage later overwrites its damage fields with the amount taken.
			auraReflectDamageObject = new DamageObject((int)(3f * inventory.GetTotalReflectDamage() * inventory.GetTotalElementMultiplier()), 0, 0, 0, 0, 0, 0f, inventory.GetTotalKnockBack(), 1f, 0f, inventory.GetTotalWeakenChance(), inventory.GetTotalCriticalChance(), inventory.GetTotalCriticalsMultiplier(), false, vampirism, 0f, 1f, 1f, inventory.GetTotalPanicChance(), inventory.GetTotalTastyPoisonChance(), goldM, experienceGainM, false);
			auraReflectDamageAmount = inventory.GetTotalReflectDamage() * inventory.GetTotalElementMultiplier();
		}
		
		// Final area: 2, plus 1.2 with EnlargedAuras, times the gear AOE multiplier; with the perk
		// and 1.5 it is 4.8. This replaces the 1.8-based value set at the top.
		auraAreaOfEffect = (2f + (ContentController.IsUnlocked(PerkType.EnlargedAuras) ? 1.2f : 0)) * inventory.GetTotalAOEMultiplier();
	}
	
	
	
	protected virtual void CalculateProjectileInfo()
	{
		projectileInfo = inventory.GetProjectileInfo();
	}
	
	//Unit
	public virtual string GetCalculatedStats()
	{
		return calculatedStats;
	}
	
	//Unit
	public virtual int GetCalculatedStatsCount()
	{
		return calculatedStatsCount;
	}
	
	/// <summary>
	/// Empty here. The input readers call it with a moving flag and a direction.
	/// </summary>
	public virtual void Move(bool moving, float xDirection, float zDirection)
	{
	}
	
	/// <summary>
	/// Halts everything at once: clears xI and zI, returns to Idle, drops invulnerability and
	/// cancels any held projectile.
	/// </summary>
	public virtual void Stop()
	{
		attacking = false;
		xI = 0;
		zI = 0;
		actionType = ActionType.Idle;
		invulnerable = false;
		if(projectile != null)
		{
			projectile.Cancel();
			projectile = null;
		}
		
		
		stationary = true;
	}
	
	
	/// <summary>
	/// Copies x, y and z from the transform and switches between IdleInventory and Idle.
	/// CheckKeyboard ignores keys while the hero is in IdleInventory.
	/// </summary>
	public virtual void SetInventory(bool isInInventory)
	{
		x = transform.position.x;
		y = transform.position.y;
		z = transform.position.z;
		if(isInInventory)
		{
			actionType = ActionType.IdleInventory;
		}
		else
		{
			actionType = ActionType.Idle;
		}
		
		up = down = left = right = false;
		
		PlayIdle();
	}
	
	protected virtual void PlayIdle()
	{
		animation.Play("Idle", AnimationPlayMode.Stop);
	}
	
	
	
	
	//Unit 3D
	public virtual void Attack(bool attacking, float xDirection, float zDirection)
	{
	}
	
	public virtual void SpecialAttack1()
	{
		
	}
	
	public virtual void SpecialAttack2()
	{
		
	}
	
	public virtual void SpecialAttack3()
	{
		
	}
	
	public virtual void SpecialAttack4()
	{
		
	}
	
	public virtual void Endttack()
	{
	}
	
	//derrived
	protected virtual void CheckXperiaControls(bool analogAttack)
	{
		// Reads the handheld controls only when no pause, shop or cutscene is active. The left
		// stick, or the d-pad when the stick is centred, drives Move. Attacks come from the right
		// stick when analogAttack is set, otherwise from a button. A usable object found ahead of
		// the hero (45 and 2 are passed to the search) shows a tip and is used on a button press.
		if(SceneController.isPaused || SceneController.isShopOpen || SceneController.inCutscene)
		{
			return;
		}
		
		
		Vector2 leftAnalog = XperiaPlay.LeftAnalog;
		if(leftAnalog == Vector2.zero)
			leftAnalog = XperiaPlay.DPad;
		Move(leftAnalog != Vector2.zero, leftAnalog.x, leftAnalog.y);
		
		Vector2 rightAnalog = Vector2.zero;
		
		if(analogAttack == true)
		{
			rightAnalog = XperiaPlay.RightAnalog;
			
			if(rightAnalog != Vector2.zero)
			{
				Attack(true, rightAnalog.x, rightAnalog.y);
			}
			else
			{
				Attack(false, 0,0);
			}
		}
		else
		{
			Attack(Input.GetKey(XperiaPlay.Cross), 0, 0);
		}
		
		UsableObject useableObject = map.FindXperiaUsableObject(x, z, transform.forward, 45, 2);
		
		if(XperiaControlTips.instance)
		{
			if(useableObject != null)
			{
				XperiaControlTips.instance.ShowTip(XperiaButton.Triangle, useableObject.GetUseMessage());
			}
			else
			{
				XperiaControlTips.instance.HideTip(XperiaButton.Triangle);
			}
		}
		
		if(useableObject != null)
		{
			if(Input.GetKeyDown(XperiaPlay.Triangle))
			{
				useableObject.Use();
			}
		}
		
		
		
		
		CheckXperiaSpecialControls();
		
		// A button combination ends the level through the continue door.
		if(XperiaPlay.CheatCombination(XperiaPlay.Triangle))
		{
			sceneController.EndLevel(DoorType.ContinueDoor);
		}
	}
	
	protected virtual void CheckXperiaSpecialControls()
	{
	}
	
	
	
	/// <summary>
	/// Reads the keyboard unless the hero is in IdleInventory. Arrows and WASD set the shared
	/// direction flags, Space drives attacks on non-gamepad platforms, and letter keys run test
	/// actions such as killing enemies, teleporting, adding items and ending the level.
	/// </summary>
	protected virtual void CheckKeyboard()
	{
		if(actionType != ActionType.IdleInventory)
		{
			if(Input.GetKeyUp(KeyCode.K)) 
			{
				Death();
			}
			
			if(Input.GetKeyUp(KeyCode.U))
			{
				map.KillAllEnemies();
			}
			
			if(Input.GetKeyUp(KeyCode.B))
			{
				int count = 0;
				
				Destroyable[] destroyables = Object.FindObjectsOfType(typeof(Destroyable)) as Destroyable[];
				for(int i = 0; i < destroyables.Length; i++)
				{
					if(destroyables[i].hasLoot && !destroyables[i].partialDestruction)
					{
						count ++;
					}
				}
				
				Chest[] chests = Object.FindObjectsOfType(typeof(Chest)) as Chest[];
				for(int i = 0; i < chests.Length; i++)
				{
					count ++;
				}
				
				map.UseAllObjects();
				
				Debug.Log("Destroyables Count = " + (count) + " Scoring breakables " + Scoring.perMapBreakables);
			}
			
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				up = true;
			}
			if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				down = true;
			}
			if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				right = true;
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				left = true;
			}
			
			if(Input.GetKeyUp(KeyCode.UpArrow))
			{
				up = false;
			}
			
			if(Input.GetKeyUp(KeyCode.DownArrow))
			{
				down = false;
			}
			
			if(Input.GetKeyUp(KeyCode.RightArrow))
			{
				right = false;
			}
			
			if(Input.GetKeyUp(KeyCode.LeftArrow))
			{
				left = false;
			}
			
			
			
			
			if(Input.GetKeyDown(KeyCode.W))
			{
				up = true;
			}
			if(Input.GetKeyDown(KeyCode.S))
			{
				down = true;
			}
			if(Input.GetKeyDown(KeyCode.D))
			{
				right = true;
			}
			if(Input.GetKeyDown(KeyCode.A))
			{
				left = true;
			}
			
			if(Input.GetKeyUp(KeyCode.W))
			{
				up = false;
			}
			
			if(Input.GetKeyUp(KeyCode.S))
			{
				down = false;
			}
			
			if(Input.GetKeyUp(KeyCode.D))
			{
				right = false;
			}
			
			if(Input.GetKeyUp(KeyCode.A))
			{
				left = false;
			}
			
			// Opposite keys cancel, so left and right together give 0.
			float xMove = (right ? 1 : 0) + (left ? -1 : 0);
			float zMove = (up ? 1 : 0) + (down ? -1 : 0);
			
			if(prpgHud == null)
			{
				prpgHud = Object.FindObjectOfType(typeof(PrpgHud)) as PrpgHud;
			}
			
			// Normalised by the sum of absolute values, so diagonal up-right gives 0.5 and 0.5.
			// The HUD joystick eases toward it by a factor of t × 9.
			float totalPower = Mathf.Abs(xMove) + Mathf.Abs(zMove);
			if(totalPower != 0)
			{
				float xDir = xMove / totalPower;
				float zDir = zMove / totalPower;
				
				blendedMovementX = Mathf.Lerp(blendedMovementX, xDir, t * 9);
				blendedMovementZ = Mathf.Lerp(blendedMovementZ, zDir, t * 9);
			}
			else
			{
				blendedMovementX = Mathf.Lerp(blendedMovementX, 0, t * 9);
				blendedMovementZ = Mathf.Lerp(blendedMovementZ, 0, t * 9);
			}
			
			if(prpgHud != null)
			{
				prpgHud.SetMovementJoystickPosition(new Vector2(blendedMovementX, -blendedMovementZ));
			}
			
			if(!Platform.usesGamepad)
			{
				if(Input.GetKeyDown(KeyCode.Space))
				{
					firing = true;
					if(prpgHud != null)
					{
						prpgHud.SetAttackButtonDown();
					}
				}
				if(Input.GetKeyUp(KeyCode.Space))
				{
					firing = false;
					if(prpgHud != null)
					{
						prpgHud.SetAttackButtonUp();
					}
				}
				
				
				if(xMove != 0 || zMove != 0)
				{
					Move(true, xMove, zMove);
				}
				else
				{
					Move(false, 0, 0);
				}
				
				// When not firing, only the BladeMaster gets an explicit attack release here.
				if(firing)
				{
					Attack(true, 0, 0);
				}
				else if(heroType == HeroType.BladeMaster)
				{
					Attack(false, 0, 0);
				}
			}
			
			
			// Cycles the time scale 1 → 0.4 → 0.1 → 1, and any other value resets to 1.
			if(Input.GetKeyDown(KeyCode.T))
			{
				if(Time.timeScale == 1)
				{
					Time.timeScale = 0.4f;
				}
				else if(Time.timeScale == 0.4f)
				{
					Time.timeScale = 0.1f;
				}
				else
				{
					Time.timeScale = 1;
				}
			}
			
			
			if(Input.GetKeyDown(KeyCode.E))
			{
				energy += 0.2f;
			}
			
			if(Input.GetKeyDown(KeyCode.G))
			{
				transform.position = map.GetEndRoomPosition();
				x = transform.position.x;
				z = transform.position.z;
			}
			
			if(Input.GetKeyDown(KeyCode.V))
			{
				ShopKeeper shopKeeper = Object.FindObjectOfType(typeof(ShopKeeper)) as ShopKeeper;
				if(shopKeeper != null)
				{
					transform.position = shopKeeper.gameObject.transform.position + Vector3.right;
					x = transform.position.x;
					z = transform.position.z;
				}
			}
			
			if(Input.GetKeyUp(KeyCode.I))
			{
				GetRandomItem();
			}
			
			// Adds a soul shard when no active respawn shard is held; otherwise charges the shards
			// by 40.
			if(Input.GetKeyUp(KeyCode.J))
			{
				Debug.Log("Get Soul Shard");
				respawnShard = inventory.GetRespawnShardActive();
				if(respawnShard == null)
				{
					Item soulShatd = map.GetSoulShard();
					Debug.Log("Get Soul Shard " + (soulShatd != null));
					inventory.AddItem(soulShatd);
					FindShards();
				}
				else
				{
					ChargeShards(40);
				}
			}
			if(Input.GetKeyUp(KeyCode.Y))
			{
				Debug.Log("Get Ankh");
				map.MakeAnkh(x + 3, 0.2f, z);
			}
			
			if(Input.GetKeyUp(KeyCode.L))
			{
				experience = maxExperience + 1;
			}
			
			if(Input.GetKeyUp(KeyCode.H))
			{
				effectsController.MakeLevelUpEffect(new Color(0.5f, 0, 0, 0.3f), 1.5f, false);
				health += maxHealth / 3;
			}
			
			if(Input.GetKeyUp(KeyCode.O))
			{
				map.ShakeX(12, 12);
			}
			if(Input.GetKeyUp(KeyCode.P))
			{
				map.ShakeY(12, 12);
				
				Interface.ShowNotification(NotificationType.Alert, "Random Notification " + Random.Range(0, 355));
			}
			
			
			if(Input.GetKeyUp(KeyCode.N))
			{
				sceneController.EndLevel(DoorType.ContinueDoor);
			}
			
			if(Input.GetKeyUp(KeyCode.M))
			{
				Debug.Log("End Level ");
				sceneController.EndLevel(DoorType.FinalDoor);
			}
		}
	}
	
	
	/// <summary>
	/// The ankh flag is set before the add is attempted. A successful add saves opened chests,
	/// inventory and progress.
	/// </summary>
	public bool PickupItem(Item item)
	{
		if(item.itemType == ItemType.Ankh)
		{
			hasAnkh = true;
		}
		
		if(inventory.AddItem(item))
		{
			LevelGenerator.SaveChestsOpen();
			SaveInventory();
			SaveProgress();
			GameController.SaveProgress();
			return true;
		}
		return false;
	}
	
	
	//Public
	public bool HasAnkh()
	{
		return hasAnkh;
	}
	
	public bool RemoveAnkh()
	{
		return inventory.RemoveAnkh();
	}
	
	public void SetHasAnkh(bool heroHasAnkh)
	{
		hasAnkh = heroHasAnkh;
	}
	
	
	//Unit 3D
	protected virtual void PlaySoundFootStep()
	{
	}
	
	public virtual void PlayEnergySuckSound()
	{
		
	}
	
	
	public virtual void PlayShieldSound()
	{
		
	}
	
	protected virtual void PlayReflectSound()
	{
		
	}
	
	protected virtual void PlayRespawnSound()
	{
		
	}
	
	protected virtual void PlayEnergyWaveSound()
	{
		
	}
	
	
	
	
	
	//Unit 3D
	protected override void RunOverTimeEffects()
	{
		// Nothing runs while paused. Each timer adds t and subtracts its rate rather than
		// resetting to zero, so leftover time carries into the next tick. The order is regen,
		// energy, shield regrowth, damage auras, bonus expiry, low-health tint, skin fade, then
		// push-resist decay.
		base.RunOverTimeEffects();
		
		if(!SceneController.isPaused)
		{
			// Gear regen needs the hero alive and below max; a rate of 3 with an amount of 2 gives
			// 2 health per 3 of t.
			if(healthRegenerationAmount > 0 && health < maxHealth && health > 0)
			{
				healthRegenerationCounter += t;
				if(healthRegenerationCounter >= healthRegenerationRate)
				{
					healthRegenerationCounter -= healthRegenerationRate;
					health += healthRegenerationAmount;
					if(health > maxHealth)
					{
						health = maxHealth;
					}
						
					auraManager.GlowAuraHealthRegeneration();
				}
			}
			
			// Unlike gear regen, the bonus also ticks at full health. It expires after its time
			// and switches its aura off through CalculateAuras.
			if(healthRegenerationBonus)
			{
				healthRegenerationBonusCounter += t;
				if(healthRegenerationBonusCounter > healthRegenerationRate)
				{
					healthRegenerationBonusCounter -= healthRegenerationRate;
					
					health += healthRegenerationBonusAmount;
					if(health > maxHealth)
					{
						health = maxHealth;
					}
					
					auraManager.GlowAuraHealthRegeneration();
				}
				
				healthRegenerationBonusTime -= t;
				if(healthRegenerationBonusTime <= 0)
				{
					healthRegenerationBonus = false;
					CalculateAuras();
				}
			}
			
			
			
			if(energyRegenerationAmount > 0 && energyM < 1 && health > 0)
			{
				energyRegenerationCounter += t;
				if(energyRegenerationCounter >= energyRegenerationRate)
				{
					energyRegenerationCounter -= energyRegenerationRate;
					energy += energyRegenerationAmount * 0.015f;
				}
			}
			
			if(auraEnergyGeneration && energy < maxEnergy && health > 0)
			{
				auraEnergyGenerationCounter += t;
				if(auraEnergyGenerationCounter >= auraEnergyGenerationRate)
				{
					auraEnergyGenerationCounter -= auraEnergyGenerationRate;
					energy += auraEnergyGenerationAmount;
					auraManager.GlowAuraEnergyGeneration();
				}
				
				auraEnergyGenerationTime -= t;
				if(auraEnergyGenerationTime <= 0)
				{
					auraEnergyGeneration = false;
					auraManager.DeactivateAuraEnergyGeneration();
				}
			}
			
			// After a hit delay of 1, the shield regrows 10% of its max per unit of t, so an empty
			// pool of 21 refills after about 10.
			if(auraHPShield > 0)
			{
				if(auraHPShieldDelay > 0)
				{
					auraHPShieldDelay -= t;
				}
				else if(auraHPShieldStrength < auraHPShieldMax)
				{
					auraHPShieldStrength += t * auraHPShieldMax * 0.1f;
				}
			}
			
			if(auraFireDOT)
			{
				auraFireCounter += t;
				if(auraFireCounter >= auraFireRate)
				{
					auraFireCounter -= auraFireRate;
					auraManager.GlowAuraFire();
					
					if(map.DamageArea(auraBurningDamageObject, auraBurningAttackObject, x, z, auraAreaOfEffect, false, false))
					{
						Scoring.RegisterPlayerAttack(ElementType.Fire);
					}
				}
			}
			
			if(auraIceDOT)
			{
				auraIceCounter += t;
				if(auraIceCounter >= auraIceRate)
				{
					auraIceCounter -= auraIceRate;
					auraManager.GlowAuraIce();
					
					if(map.DamageArea(auraIceSlowDamageObject, auraIceAttackObject, x, z, auraAreaOfEffect, false, false))
					{
						Scoring.RegisterPlayerAttack(ElementType.Ice);
					}
				}
			}
			
			if(auraEtherealDOT)
			{
				auraEtherealCounter += t;
				if(auraEtherealCounter >= auraEtherealRate)
				{
					auraEtherealCounter -= auraEtherealRate;
					auraManager.GlowAuraEthereal();
					
					if(map.DamageArea(auraEtherealDamageObject, auraEnergyAttackObject, x, z, auraAreaOfEffect, false, false))
					{
						Scoring.RegisterPlayerAttack(ElementType.Ethereal);
					}
				}
			}
			
			if(auraEnergySuck)
			{
				auraEnergySuckCounter += t;
				if(auraEnergySuckCounter >= auraEnergySuckRate)
				{
					auraEnergySuckCounter -= auraEnergySuckRate;
					auraManager.GlowAuraEnergySuck();
					
					// Energy gained scales with the enemy count: 3 enemies at 0.15 give 45% of
					// maxEnergy per tick, clamped by the setter.
					int enemiesNearby = map.GetNearbyEnemiesCount(x, z, auraAreaOfEffect);
					if(enemiesNearby > 0)
					{
						PlayEnergySuckSound();
						energy += maxEnergy * auraEnergySuckAmount * enemiesNearby;
					}
				}
			}
			
			if(auraPoison)
			{
				auraPoisonCounter += t;
				if(auraPoisonCounter >= auraPoisonRate)
				{
					auraPoisonCounter -= auraPoisonRate;
					
					if(map.DamageArea(auraPoisonDamageObject, auraPoisonAttackObject, x, z, auraAreaOfEffect, false, false))
					{
						Scoring.RegisterPlayerAttack(ElementType.Poison);
					}
					
					auraManager.GlowAuraPoison();
				}
			}
			
			if(goldIncreaseBonus)
			{
				if(goldIncreaseBonusTime > 0)
				{
					goldIncreaseBonusTime -= t;
				}
				else
				{
					goldIncreaseBonus = false;
					if(!auraGold)
					{
						auraManager.DeactivateAuraGold();
					}
					CalculateAuras();
				}
			}
			
			if(experienceIncreaseBonus)
			{
				if(experienceIncreaseBonusTime > 0)
				{
					experienceIncreaseBonusTime -= t;
				}
				else
				{
					experienceIncreaseBonus = false;
					experienceAuraBonusM = 1;
					if(!auraExperience)
					{
						auraManager.DeactivateAuraExperience();
					}
					CalculateAuras();
				}
			}
			
			if(energyIncreaseBonus)
			{
				if(energyIncreaseBonusTime > 0)
				{
					energyIncreaseBonusTime -= t;
				}
				else
				{
					energyIncreaseBonus = false;
					if(!auraExperience)
					{
						auraManager.DeactivateAuraEnergyGeneration();
					}
					
					CalculateAuras();
				}
			}
			
			// Expiry resets the multiplier to 1 and recalculates gear, then stats, so damageObject
			// loses the bonus.
			if(damageIncreaseBonus)
			{
				if(damageIncreaseBonusTime > 0)
				{
					damageIncreaseBonusTime -= t;
				}
				else
				{
					damageIncreaseBonus = false;
					damageIncreaseBonusM = 1;
					
					auraManager.DeactivateAuraDamageIncrease();
					CalculateGear();
					CalculateStats();
				}
			}
			
			// At exactly 1 health the ambient light tints red, faster within 1.3 of a death-blow
			// save.
			if(health == 1)
			{
				if(Time.time - saveKillingBlowTime < 1.3f)
				{
					map.AdjustAmbientColor(new Color(0.5f, 0, 0), t * 0.4f);
				}
				else
				{
					map.AdjustAmbientColor(new Color(0.5f, 0, 0), t * 0.09f);
				}
			}
			
			
			// Linear fade: at a counter of 0.25 the colour is 25% new and 75% old. At 1 the fade
			// stops and stays on the new colours.
			if(changingSkinLighting)
			{
				skinLightingCounter += t;
				if(skinLightingCounter >= 1)
				{
					changingSkinLighting = false;
					skinLightingCounter = 1;
				}
				
				sharedMaterial.SetColor("_Emission", emissiveColor * skinLightingCounter + oldEmissiveColor * (1 - skinLightingCounter));
				sharedMaterial.SetColor("_Color", skinColor * skinLightingCounter + oldSkinColor * (1 - skinLightingCounter));
			}
			
			
			if(pushResist > 0)
			{
				pushResist -= t;
			}
		}
	}
	
	//Unit 3D
	protected override void Update()
	{
		// Only counts frames in stepId.
		stepId ++;
	}
	
	//Unit 3D
	public override void DestroySelf()
	{
		// Unregisters from Scoring, destroys the renderer's material instances immediately,
		// switches all auras off and drops references. auraManager must still exist when this
		// runs.
		Scoring.ClearHero();
		hasInstance = false;
		
		prpgHud = null;
		
		if(unitRenderer != null)
		{
			Material[] materials = unitRenderer.materials;
			foreach(Material m in materials)
			{
				Object.DestroyImmediate(m);
			}
		}
		
		sharedMaterial = null;
		
		auraManager.DeactivateAllAuras();
		
		effectsController = null;
		sceneController = null;
		map = null;
		
		enabled = false;
		
		projectileController = null;
		projectile = null;
	}
	
	/// <summary>
	/// Lists the 16 slots with name, level and variation for the log. Empty slots are skipped.
	/// </summary>
	public string InventoryToString()
	{
		string s = "Hero Inventory ";
		if(inventory != null)
		{
			for(int i = 0; i < 16; i ++)
			{
				Item item = inventory.GetItem(i);
				if(item != null)
				{
					s += i + " " + item.name 
						+ ": Level " + item.randomLevel 
						+ " Veriation " + item.randomVariation
						+ ",   ";
				}
			}
		}
		else
		{
			s += " is null!";
		}
		return s;
	}
	
	public bool HasSoulShard()
	{
		if(inventory != null)
		{
			return inventory.HasSoulShard();
		}
		
		return false;
	}
	
	/// <summary>
	/// Starts pickup suction with a time of 0.3.
	/// </summary>
	public void SuckInPickupables()
	{
		suckingPickupables = true;
		suckingPickupablesTime = 0.3f;
	}
}
