/*
 * Drives a spell-casting player hero in Unity. Each frame, Update clamps the time step into t,
 * reads input, regenerates energy and charges a held projectile from that energy. It releases the
 * projectile once the cast time has passed and the attack input is let go. Aim input goes from
 * CheckMouse through Attack(bool, x, z) into Attack(float), which auto-aims, spawns a projectile
 * at one of two hands and watches for a circling aim gesture that casts a damage-absorbing magic
 * ring. Move stores the wanted direction for Update to integrate, and TurnBody picks walk, strafe
 * or retreat clips and leans the torso toward the aim. Stat recalculation follows every equipment
 * change.
 */
using UnityEngine;

[AddComponentMenu("Characters/Battle Mage")]

public class BattleMage : Hero
{
	/// <summary>
	/// Chooses the spawned projectile and, in CalculateGear and CalculateStats, the element of
	/// heroAttackObject. Lightning also charges at twice the speed of the other types (1.5 against
	/// 0.75 times fullyCharged).
	/// </summary>
	public ProjectileType projectileType = ProjectileType.Fireball;

	/// <summary>
	/// Spawn parents for the two alternating casts: attack variation 0 uses hand1Transform and
	/// variation 1 uses hand2Transform.
	/// </summary>
	public Transform hand1Transform;
	public Transform hand2Transform;
	public Weapon primaryWeapon;
	/// <summary>
	/// Default weapons that Activate puts in inventory slot 12 when it is empty; the
	/// EtherealMastery perk decides which of the two is used.
	/// </summary>
	public ItemBattleMage baseWeaponItem;
	public ItemBattleMage baseWeaponItemImproved;
	public Item crystalWeaponItem;

	/// <summary>
	/// Receives attackAngle every frame while a spell is held or recovering.
	/// </summary>
	public Pointer pointer;

	/// <summary>
	/// Set by Attack(bool, ...) to the normalised aim direction, with y fixed at 1.
	/// </summary>
	public Vector3 attackOffset = Vector3.zero;

	/// <summary>
	/// Remembers which locomotion clip is playing, so TurnBody cross-fades only when the direction
	/// class changes. Setting it to None forces the next TurnBody call to restart a clip.
	/// </summary>
	private Direction walkDirection = Direction.Up;
	private bool mouseDown = false;
	private float moveAngle = 0.0f;
	private float currentAngle = 0.0f;
	/// <summary>
	/// Last lean passed to Lean; when not attacking it decays toward zero every frame.
	/// </summary>
	private float leanAngle = 0.0f;

	/// <summary>
	/// Turn-gesture state. turnAngleTotal is a decaying sum of per-frame aim changes,
	/// turnAngleDiffTotal is the same sum without decay, and turnLastAngle is the previous frame's
	/// raw input angle.
	/// </summary>
	protected float turnAngleAverage = 0.0f;
	protected float turnAngleStart = 0.0f;
	protected float turnAngleTotal = 0.0f;
	protected float turnStartTime = 0;
	protected float turnLastAngle = 0.0f; 
	protected float turnAngleDiffTotal = 0.0f;
	protected bool turningCommand = false;

	/// <summary>
	/// Perk-dependent scale (1.8 or 1.2 after Initialise) that feeds both chargeSpeedM and
	/// maxCharge.
	/// </summary>
	private float fullyCharged = 2.0f;
	/// <summary>
	/// Time of the last ring cast. Activate sets it 12 seconds in the past, so the 10-second
	/// cooldown in CanMakeMagicRingNow has already passed.
	/// </summary>
	protected float magicCircleTime = 0;
	protected float chargeSpeedM = 1;
	protected bool canCastMagicCircle = false;
	protected bool canRechargeAtLowHealth = false;

	/// <summary>
	/// Minimum hold time before a spell can be released at healthy energy. Initialise sets it from
	/// a perk to 0.125 or 0.3.
	/// </summary>
	private float spellCastTime = 0.25f;
	protected float lastAttackTime = 0;

	protected MagicRing magicCircle = null;

	/// <summary>
	/// After a cast starts, this counts down while the input is released; only when it reaches zero
	/// is maxCharge recomputed.
	/// </summary>
	private float chargeDepletionDelay = 0;
	private float afterAttackCounter = 0;
	public BattleMageSound battleMageSound;
	/// <summary>
	/// Same sound set as battleMageSound, copied in Initialise; the Play*Sound methods read their
	/// clips from it.
	/// </summary>
	private BattleMageSound sounds;

    /// <summary>
    /// Every write is clamped to [0, maxEnergy] and refreshes the energyM ratio. For example, with
    /// maxEnergy 2.5, writing 3 stores 2.5 and energyM 1, and writing -0.1 stores 0, so all the +=
    /// and -= in Update stay in range.
    /// </summary>
    public override float energy
    {
        get
        {
            return energyInteral;
        }
        set
        {
            energyInteral = value;
            if(energyInteral > maxEnergy)
            {
                energyInteral = maxEnergy;
            }
            if(energyInteral < 0)
            {
                energyInteral = 0;
            }
            energyM = energyInteral / maxEnergy;
        }
    }
    
	public override void Initialise()
	{
		// The initialised flag makes repeated calls skip the whole setup.
		if(!initialised)
		{
	        base.Initialise();
			initialised = true;
			sounds = battleMageSound;
			
	        // Goes through the clamping setter, so the limit is whatever maxEnergy holds at this
	        // moment.
	        energy = 1.0f;
	        
	        map = Object.FindObjectOfType(typeof(Map)) as Map;
	       	director = Object.FindObjectOfType(typeof(Director)) as Director; 
			projectileController = Object.FindObjectOfType(typeof(ProjectileController)) as ProjectileController;
	     	if(map != null)
			{
				transform.position  = map.GetHeroStartPosition();
			}
	        else
			{
				Debug.LogError("Where is the map?");
			}
			
			// x and z are the hero's own position copy; Update integrates them and writes them
			// back to the transform.
			x = transform.position.x;
		   	z = transform.position.z;
	
			// Attack clips are mixed on spine1 and its children only and sit on layer 3, so
			// casting plays on the upper body over leg locomotion. Anticipation runs at double
			// speed.
			animation["Attack1"].AddMixingTransform(transformSpine1, true);
			animation["Attack1Anticipation"].AddMixingTransform(transformSpine1, true);
			animation["Attack1Anticipation"].speed = 2;
			animation["Attack1"].layer = 3;
			animation["Attack1Anticipation"].layer = 3;
			animation["Attack1"].speed = 1.4f;
			
			animation["Attack2"].AddMixingTransform(transformSpine1, true);
			animation["Attack2Anticipation"].AddMixingTransform(transformSpine1, true);
			animation["Attack2Anticipation"].speed = 2;
			animation["Attack2"].layer = 3;	
			animation["Attack2Anticipation"].layer = 3;
			animation["Attack2"].speed = 1.4f;
			
			// Leg clips are mixed on both thighs recursively and on the hips alone, so they drive
			// only the legs while attack clips own the torso.
			animation["MoveAttack"].AddMixingTransform(transformThighLeft, true);	
			animation["MoveAttack"].AddMixingTransform(transformThighRight, true);		
			animation["MoveAttack"].AddMixingTransform(transformHips, false);			
			animation["MoveAttack"].speed = 1.0f;
			
			animation["IdleLegs"].AddMixingTransform(transformThighLeft, true);
			animation["IdleLegs"].AddMixingTransform(transformThighRight, true);
			animation["IdleLegs"].AddMixingTransform(transformHips, false);
			animation["IdleLegs"].AddMixingTransform(transformHips, false);
	
			animation["Retreat"].AddMixingTransform(transformThighLeft, true);	
			animation["Retreat"].AddMixingTransform(transformThighRight, true);		
			animation["Retreat"].AddMixingTransform(transformHips, false);
			animation["Retreat"].speed = 1.0f;
			
			animation["StrafeLeft"].AddMixingTransform(transformThighLeft, true);	
			animation["StrafeLeft"].AddMixingTransform(transformThighRight, true);		
			animation["StrafeLeft"].AddMixingTransform(transformHips, false);
			animation["StrafeLeft"].speed = 1.0f;
			
			animation["StrafeRight"].AddMixingTransform(transformThighLeft, true);	
			animation["StrafeRight"].AddMixingTransform(transformThighRight, true);		
			animation["StrafeRight"].AddMixingTransform(transformHips, false);
			animation["StrafeRight"].speed = 1.0f;
			
			// Turn clips sit on their own layers and are mixed on spine1 alone. They are started
			// at zero weight so Lean can blend them purely by weight later.
			animation["TurnRight"].layer = 11;
	        animation["TurnLeft"].layer = 10;   
			animation["TurnRight"].AddMixingTransform(transformSpine1, false);
			animation["TurnLeft"].AddMixingTransform(transformSpine1, false);
			animation.Play("TurnRight");
			animation["TurnRight"].weight = 0;
			animation.Play("TurnLeft");
			animation["TurnLeft"].weight = 0;
			animation.Play("TurnRight");
			animation.Play("TurnLeft");
			
			Debug.Log(" clips count " + animation.GetClipCount());
			Debug.Log(animation.name);
			Debug.Log("this is " +  (animation.gameObject == this.gameObject));
					
			// Only the resurrection clip gets a speed change when present; the other checks only
			// log.
			if(animation["Resurection"] != null)
			{
	        	animation["Resurection"].speed = 0.8f;
			}
	        else
			{
				Debug.LogError("There is no resurrection animateion");
			}
			
			if(animation["Idle"] == null)
			{
				Debug.LogError("There is no Idle animateion");
			}
	        else
			{
				Debug.Log("There is  Idle animateion");
			}
			
			if(animation["Move"] == null)
			{
				Debug.LogError("There is no Move animateion");
			}
	        else
			{
				Debug.Log("There is  Move animateion");
			}
			
			if(animation["Death"] == null)
			{
				Debug.LogError("There is no Death animateion");
			}
	        else
			{
				Debug.Log("There is  Death animateion");
			}
	        
			animation["Move"].speed = 1; 
	        PlayIdle();
	
	        // Starts at -1 so the first cast increments it to 0 and uses Attack1 with the first
	        // hand.
	        attackVariation = -1;
	        
	        CalculateFootStepRate();
	
	 	    // Outside the inventory the weapon object lives on the Enemies layer; SetInventory
	 	    // switches it between this and Hero.
	 	    LayerMask enemiesLayer = LayerMask.NameToLayer("Enemies");
			primaryWeapon.gameObject.layer = enemiesLayer;
	        
	        // Perks set the charge scale, the cast time and the potion multiplier once, here.
	        if(ContentController.IsUnlocked(PerkType.GreaterChargedSpells))
			{
	        	fullyCharged = 1.8f;
			}
	        else
			{
				fullyCharged = 1.2f;
			}
			
			if(ContentController.IsUnlocked(PerkType.QuickerSpells))
			{
				spellCastTime = 0.125f;
			}
	        else
			{
				spellCastTime = 0.3f;
			}
			
			if(ContentController.IsUnlocked(PerkType.MorePotentEnergyPotions))
			{
				energyPotionsBonusM = 2.25f;
			}
	        else
			{
				energyPotionsBonusM = 1.33f;
			}
		}
	}
	
	/// <summary>
	/// Also disables the weapon component, which base.Disable does not touch.
	/// </summary>
	public override void Disable()
	{
		base.Disable();
		if(primaryWeapon != null)
		{
			primaryWeapon.enabled = false;
		}
	}
	
	public override void Reactivate()
	{
		base.Reactivate();
	}
	
	/// <summary>
	/// Fills slot 12 and slot 13 with default items when they are empty, otherwise re-equips what
	/// is there. It then recalculates gear and stats, heals to the new maxHealth, leaves inventory
	/// mode and sets up the ring cooldown and unlock. CalculateStats must run before health =
	/// maxHealth so the heal uses the current maximum.
	/// </summary>
	public override void Activate()
	{
		base.Activate();
		if(inventory.GetPrimaryWeapon() == null)
		{
			if(!ContentController.IsUnlocked(PerkType.EtherealMastery))
			{
				inventory.AddItem(baseWeaponItem, 12);
			}
			else
			{
				inventory.AddItem(baseWeaponItemImproved, 12);
			}
		}
		else
		{
			ReplacePrimaryWeapon(inventory.GetItem(12));
		}
		
		if(inventory.GetSecondaryWeapon() == null)
		{
			inventory.AddItem(crystalWeaponItem, 13);
		}
		else
		{
			ReplaceSecondaryWeapon(inventory.GetItem(12));
		}
		
		if(inventory.GetSecondaryWeapon() != null)
		{
			ReplaceSecondaryWeapon(inventory.GetSecondaryWeapon());
		}
		
		if(primaryWeapon != null)
		{
			primaryWeapon.Reactivate();
		}
		CalculateGear();
		CalculateStats();
		health = maxHealth;
		SetInventory(false);
		
	    // 12 seconds back satisfies the 10-second cooldown, so a ring can be cast at once.
	    magicCircleTime = Time.time - 12;
	    canCastMagicCircle = ContentController.IsUnlocked(PerkType.MagicRing);
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
    /// <summary>
    /// Footstep interval is 0.38 seconds at clip speed 1 and shrinks as the clip speeds up; for
    /// example, speed 2 gives 0.19.
    /// </summary>
    protected override void CalculateFootStepRate()
	{
        if(animation["MoveAttack"] != null)
		{
        	stepRate = 0.38f / animation["MoveAttack"].speed;
		}
        else
		{
			Debug.Log("Move Attack does not exist");
		}
	}
	
    /// <summary>
    /// Sets the aim, movement and displayed angles together so TurnBody does not lerp from a stale
    /// heading.
    /// </summary>
    public override void SetAngle(float yAngle)
	{
		attackAngle = yAngle;
		moveAngle = yAngle;
		currentAngle = yAngle;
		moveAngle = yAngle;
		transform.eulerAngles  = new Vector3(0, yAngle, 0);
	}

	protected override void AnimateIdle()
	{
		base.AnimateIdle();
		animation.CrossFade("Idle", 0.25f);
	}
	protected override void AnimateRespawn()
	{
		// Zeroes both lean weights so the resurrection clip is not blended with an old lean.
		base.AnimateRespawn();
		animation["TurnLeft"].weight = 0;
		animation["TurnRight"].weight = 0;
		animation.Play("Resurection");
	}

	
	/// <summary>
	/// Refreshes projectile info, maps projectileType to the attack element, and while the
	/// inventory is open tints the inventory fire to match.
	/// </summary>
	public override void CalculateGear()
	{
		base.CalculateGear();
		CalculateProjectileInfo();
		if(projectileType == ProjectileType.Fireball)
		{
			heroAttackObject.type = ElementType.Fire;
		}
		else if(projectileType == ProjectileType.MagicMissile)
		{
			heroAttackObject.type = ElementType.Ethereal;
		}
		else if(projectileType == ProjectileType.Lightning)
		{
			heroAttackObject.type = ElementType.Lightning;
		}
		else if(projectileType == ProjectileType.IceShard)
		{
			heroAttackObject.type = ElementType.Ice;
		}
		if(actionType == ActionType.IdleInventory)
		{
			if(projectileType == ProjectileType.IceShard)
			{
				inventoryWindow.MakeFireBlue();
			}
			else if(projectileType == ProjectileType.Fireball)
			{
				inventoryWindow.MakeFireRed();
			}
			else if(projectileType == ProjectileType.Lightning)
			{
				inventoryWindow.MakeFireWhite();
			}
			else if(projectileType == ProjectileType.MagicMissile)
			{
				inventoryWindow.MakeFirePurple();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the stats text shown in the inventory. The damage line scales base damage by crits,
	/// shards, chains and weaken. For example, damageNormal 10, damageM 1, critChance 0.1, crits 1,
	/// one shard and no chains or weaken gives 10 × 1.1 × 1.66 = 18.26, truncated to 18.
	/// </summary>
	protected virtual void CalculateGearDescription()
	{
		float attackSpeedM = inventory.GetTotalAttackSpeedMultiplier();
		calculatedStatsCount++;
		calculatedStats = string.Empty;	
		float critChance = damageObject.criticalChance;
		// Extra crit multiplier above 1, plus the global criticals multiplier.
		float crits = damageObject.criticalsM - 1 + ContentController.GetCriticalsMultiplier();
		float shards = projectileInfo.splits;
		float chains = projectileInfo.chains;
		float weaken = damageObject.weakenChance;
		
		calculatedStats += hpString + " " + maxHealth + "\n";
		calculatedStats += dmgString + " " + (int)((damageObject.damageNormal) * damageObject.damageM * (1 + critChance * crits) * (1 + shards * .66f) * (1 + chains * .4f) * (1 + weaken * .5f))+ "\n";
		
		int fireDamage = (int)((inventory.GetTotalDamageFire() + inventory.GetTotalDamageFireDOT()) * (1 + critChance * crits) * (1 + shards * .66f) * (1 + chains * .4f) * (1 + weaken * .5f));
		int etherealDamage = (int)((inventory.GetTotalDamageEthereal()) * (1 + critChance * crits) * (1 + shards * .66f) * (1 + chains * .4f) * (1 + weaken * .5f));
		int iceDamage = (int)((inventory.GetTotalDamageIce()) * (1 + critChance * crits) * (1 + shards * .66f) * (1 + chains * .4f) * (1 + weaken * .5f));
		int poisonDamage = (int)((inventory.GetTotalDamagePoison()) * (1 + critChance * crits) * (1 + shards * .66f) * (1 + chains * .4f) * (1 + weaken * .5f));
		// Each element line is added only when its scaled damage is above zero, wrapped in the
		// colour tags the text renderer reads.
		if(fireDamage > 0)
		{
			calculatedStats += "<fire>" + fireString + " " + fireDamage + "\n" + "<>";
		}
		if(iceDamage > 0)
		{
			calculatedStats += "<ice>" + iceString + " " + iceDamage + "\n" + "<>";
		}
		if(etherealDamage > 0)
		{
			calculatedStats += "<ethereal>" + etherealString + " " + etherealDamage + "\n" + "<>";
		}
		if(poisonDamage > 0)
		{
			calculatedStats += "<poison>" + poisonString + " " + poisonDamage + "\n" + "<>";
		}
		if(inventoryWindow != null)
		{
			inventoryWindow.UpdateText();
		}
	}

    /// <summary>
    /// Max health is (20 + level × 2.4 + HP bonus) × HP multiplier, truncated. For example, level
    /// 5, bonus 0 and multiplier 1 gives 32. Current health is clamped down to it.
    /// </summary>
    protected override void CalculateStats()
	{  	
		base.CalculateStats();

		float hpM = inventory.GetTotalHPMultiplier();
		maxHealth = (int)((20 + level * 2.4f + inventory.GetTotalHPBonus()) * hpM);
		if(health > maxHealth)
		{
			health = maxHealth;
		} 

		// Adds a level-based amount of damage (level + 1) to damageObject.
		int damage = (int)((level + 1.0f));
		damageObject.AddDamage(damage);	
		
		if(projectileType == ProjectileType.Fireball)
		{
			heroAttackObject.type = ElementType.Fire;
		}
		else if(projectileType == ProjectileType.MagicMissile)
		{
			heroAttackObject.type = ElementType.Ethereal;
		}
		else if(projectileType == ProjectileType.Lightning)
		{
			heroAttackObject.type = ElementType.Lightning;
		}
		else if(projectileType == ProjectileType.IceShard)
		{
			heroAttackObject.type = ElementType.Ice;
		}
		
		// Base energy pool is 2.5 times the mana multiplier. The Armour1 skin raises it by a
		// third, and Armour2 turns on low-health recharge.
		maxEnergy = 2.5f * inventory.GetTotalManaMultiplier();

		if(heroSkinType == SkinType.SkinBattleMage_Standard || heroSkinType == default(SkinType))
		{
			if(damageObject.damageFire > 0 || damageObject.damageDOT >0)
			{
				int bonusdamage = damageObject.damageFire + damageObject.damageDOT;
				bonusdamage = (int)Mathf.Ceil(bonusdamage * 1.1f);
			}
		}
		else if(heroSkinType == SkinType.SkinBattleMage_Armour1)
		{
			maxEnergy = maxEnergy * 1.33f;
		}
		else if(heroSkinType == SkinType.SkinBattleMage_Armour2)
		{
			canRechargeAtLowHealth = true;
		}
		// CalculateShards runs before the description because the text reads projectileInfo splits
		// and chains.
		CalculateShards();
		CalculateGearDescription();
		
		// For example, fullyCharged 1.2 gives 1.8 for Lightning and 0.9 for the other types.
		if(projectileInfo.type == ProjectileType.Lightning)
		{
			chargeSpeedM = 1.5f * fullyCharged;
		}
		else
		{
			chargeSpeedM = 0.75f * fullyCharged;
		}
	}

    protected override void LevelUp()
	{
		// The energy refill and stat recalculation happen only inside this sound check.
		if(sound != null)
		{
			sound.PlaySoundHero(sounds.levelUp, 0.5f); 
			energy = maxEnergy;
			CalculateStats();
		}
	}
		
	public override void Stop()
	{
		base.Stop();
		animation.Play("Idle");
	}
	
	public override bool Death()
	{
		base.Death();
		// The death clip starts only once; repeated calls while dying or respawning leave the
		// animation alone.
		if(actionType != ActionType.Respawn && actionType != ActionType.Dying)
		{
			animation.CrossFade("Death", 0.15f);
			actionType = ActionType.Dying;
		}
		return true;
	}
	
	public override void Revive()
	{
		base.Revive();
		animation.Play("Idle");
	}
	
	public override float GetEnergyGlow()
	{
		// Glow is the fraction of the current maximum charge that the held spell has reached.
		return charge / maxCharge;
	}
	
	public void SetProjectileType(ProjectileType pt)
	{
		projectileType = pt;
	}
	
	/// <summary>
	/// Swaps the item the visible weapon shows, then recomputes gear and stats from the inventory.
	/// </summary>
	public override bool ReplacePrimaryWeapon(Item item)
	{
		primaryWeapon.ReplaceItem(item);
		CalculateGear();
		CalculateStats();
		return true;
	}

	public override bool ReplaceSecondaryWeapon(Item item)
	{		
		CalculateGear();
		CalculateStats();
		return true;
	}
	
	/// <summary>
	/// Runs every frame while aim input is held. It resolves auto-aim, faces the body, spawns the
	/// projectile on the first frame of a cast and tracks the circling gesture.
	/// </summary>
	protected void Attack(float angle)
	{
		// t is the clamped frame time that Update set.
		float deltaT = t;
		// startAngle keeps the raw input angle for gesture tracking, even after auto-aim changes
		// angle.
		float startAngle = attackAngle = angle;
		if(autoTargeting)
		{
			if(hasTarget)
			{
				// A held target is kept for 0.12 seconds before being re-queried; at t 0.033 that
				// is four frames.
				checkTargetCounter += deltaT;
				if(checkTargetCounter > 0.12f)
				{
					hasTarget = false;
					checkTargetCounter = 0;
				}
			}
			else if(lastAttackTime - Time.time > 0.2f)
			{
				currentAttackCounter = 0;
				currentAttackAngle = attackAngle;
				hasTarget = false;
			}
			if(!hasTarget)
			{
				
				float targetRadius = 12.0f;

				// Enemies are preferred over usables. Both queries write the target position and
				// angle back through the ref arguments.
				if(map.GetTargetEnemy(x, z, ref xTarget, ref zTarget, ref angle, ref targetRadius, 40, 9,  ref targetUnit))
				{
					if(targetUnit != null)
					{
						hasTarget = true;
						targetingUnit = true;
					}
					else
					{
						hasTarget = false;
					}
					currentAttackCounter = 0;
				}
				else if(map.GetTargetUsable(x, z, ref xTarget, ref zTarget, ref angle, 33, 6))
				{
					hasTarget = true;
					targetingUnit = false;

				}
				else
				{
					hasTarget = false;
					currentAttackCounter = 0;
	
				}
			}
			else if(hasTarget && targetingUnit && targetUnit != null)
			{
				// Drops a target that has died or been deactivated so aim returns to the raw
				// input.
				if(targetUnit.health <= 0 || !targetUnit.gameObject.active)
				{
					targetUnit = null;
					targetingUnit = false;
					hasTarget = false;
					currentAttackCounter = 0;
				}
				else
				{
					float xDif = (targetUnit.x - x);
					float zDif = (targetUnit.z - z);
					// Same radians-to-degrees conversion with a -90 offset used for raw input.
					float newAngle = Math.GetAngle(-xDif, zDif)/ (Mathf.PI) * 180 - 90;
					// Wraps the angle within ±180 of attackAngle and drops the target if it lies
					// more than 60 degrees away. For example, angle 350 with attackAngle 10
					// becomes -10, a gap of 20, so the target is kept.
					if(angle - attackAngle > 180)
					{
						angle -= 360;
					}	
					else if (angle - attackAngle < -180)
					{
						angle += 360;
					}
					if(Mathf.Abs(angle - attackAngle) > 60)
					{
						targetUnit = null;
						targetingUnit = false;
						hasTarget = false;
						currentAttackCounter = 0;
					}
					else
					{
						angle = newAngle;
					}
				}
			}
			else if (hasTarget && !targetingUnit)
			{
				float xDif = (xTarget - x);
				float zDif = (zTarget - z);
				float newAngle = Math.GetAngle(-xDif, zDif)/ (Mathf.PI) * 180 - 90;
				
				if(angle - attackAngle > 180)
				{
					angle -= 360;
				}	
				else if (angle - attackAngle < -180)
				{
					angle += 360;
				}
				if(Mathf.Abs(angle - attackAngle) > 60)
				{
					targetUnit = null;
					targetingUnit = false;
					hasTarget = false;
					currentAttackCounter = 0;
				}
				else
				{
					angle = newAngle;
				}
			}
			
			if(hasTarget)
			{
				currentAttackCounter += deltaT;
				// For the first 0.25 seconds the lerp factor ramps up. For example, deltaT 0.02 at
				// counter 0.1 gives 0.02 × 30 × 0.4 = 0.24 of the way per frame.
				if(currentAttackCounter < 0.25f)
				{
					//Really fast at first	
					currentAttackAngle = Mathf.LerpAngle(currentAttackAngle, angle, deltaT * 30 * Mathf.Clamp(currentAttackCounter / 0.25f, 0, 1));
				}
				else
				{	
					currentAttackAngle = currentAttackAngle = Mathf.LerpAngle(currentAttackAngle, angle, deltaT * 30);
				}
				angle = attackAngle = currentAttackAngle;
			}
			else
			{
				attackAngle = currentAttackAngle = angle;	
			}
			
	
		}
		// While moving, facing is left to TurnBody; otherwise the body snaps to the aim.
		if(actionType == ActionType.Moving)	
		{
			
		}
		else
		{
			transform.eulerAngles = new Vector3(0, attackAngle, 0);
		}
		afterAttackCounter = 0;
		if (!attacking)
		{			
			// Alternates the casting hand per spell: -1 becomes 0, 0 becomes 1, and 1 becomes 0.
			attackVariation = (attackVariation + 1) % 2;
			//if to perform an attack1
			if(attackVariation == 0)
			{
				animation.CrossFade("Attack1Anticipation", 0.12f);
				if(projectile == null)
				{
					projectile = projectileController.SpawnProjectile(projectileType, projectileInfo, damageObject, hand1Transform, hand1Transform.position, attackAngle, false, charge);
				}
					
			}
			else if (projectile == null)
			{
				animation.CrossFade("Attack2Anticipation", 0.12f);
				projectile = projectileController.SpawnProjectile(projectileType, projectileInfo, damageObject, hand2Transform, hand2Transform.position, attackAngle, false, charge);

			}
			if(projectile != null)
			{
				if(attackVariation == 0)
				{
					// Mirrored local offsets place the spell in the casting hand.
					projectile.transform.localPosition = new Vector3(0.231f, 0.065f, -0.165f);
				}				
				else
				{
					projectile.transform.localPosition = new Vector3(-0.231f, -0.065f, 0.165f);
				}				
			
				// Each cast gets a new id on the attack object.
				attackCount += 1;
				heroAttackObject.id = attackCount;
				projectile.SetAttackObject(heroAttackObject);
				
				if(projectileType == ProjectileType.Lightning)
				{
					if(attackVariation == 0)
					{
						projectile.SetRotationVector(true);
					}
					else
					{
						projectile.SetRotationVector(false);
					}
				}
			}

			if(projectile != null)
			{
	            // Low energy lengthens the cast. With spellCastTime 0.3, energy above 0.15 gives
	            // 0.3, above 0.075 gives 0.7, and otherwise 1.325 seconds.
	            if(energy > 0.15f)
				{
					actionCounter = 0;
					actionTime = spellCastTime;
				}
				else if(energy > 0.075f)
				{
					actionCounter = 0;
					actionTime = spellCastTime * 2 + 0.1f;
				}
				else
				{	
					actionCounter = 0;
					actionTime = spellCastTime * 4 + 0.125f;
				}
			    	
			    // The extra 2.55 seconds keeps Update in its attack branch past the release point.
			    counter = actionTime + 2.55f;
			    attacking = true;
			    chargeDepletionDelay = spellCastTime * .8f;
			}
		}
		// Per-frame change in raw aim, wrapped only against the sign of the running total. For
		// example, with a positive total a step of -350 becomes +10, so crossing 0/360 does not
		// reverse the gesture.
		int turnAngle = (int)(startAngle - turnLastAngle);
		if(turnAngleTotal > 0)
		{
			if(turnAngle < -180)
			{
				turnAngle += 360;
			}
		}
		else if (turnAngleTotal < 0)
		{
			if(turnAngle > 180)
			{
				turnAngle -= 360;
			}
		}
		// Any movement input cancels the gesture.
		if(xMovement != 0 || zMovement != 0)
		{
			turningCommand = false;
		} 
		else if(turningCommand)
		{
			// The total decays by (1 - 2 × deltaT) each frame; at deltaT 0.02 that is ×0.96.
			turnAngleTotal = turnAngleTotal*(1 - deltaT * 2) + turnAngle;
			turnAngleDiffTotal += turnAngle;
			// After 0.2 seconds, a turn rate under 50 degrees per second ends the gesture. A ring
			// fires when the decayed total passes 130 and the plain total passes 360, or when the
			// plain total passes 720.
			float deltaTime = Mathf.Clamp(Time.time - turnStartTime, 0, 1.5f);
			if(deltaTime > 0.2f)
			{
				if(Mathf.Abs(turnAngleTotal) / deltaTime < 50)
				{
					turningCommand = false;
				}	
				else if ((Mathf.Abs(turnAngleTotal) > 130 && Mathf.Abs(turnAngleDiffTotal) > 360) || Mathf.Abs(turnAngleDiffTotal) > (360 * 2))
				{
					// The gesture casts only off-gamepad. Otherwise, with the ring unlocked, it
					// plays the fail sound; circling still trickles 0.075 energy per second.
					if(canCastMagicCircle && CanMakeMagicRingNow() && !Platform.usesGamepad)
					{
						turningCommand = false;
						MakeMagicRing();
					}
					else
					{
						if(canCastMagicCircle)
						{
							map.MakeMagicRingFailSound();
						}
						energy += .075f * deltaT;
					}
				}
			}
		}
		else
		{
			// A new gesture starts on the first frame the raw angle changes while none is active.
			if(startAngle != turnLastAngle)
			{
				turningCommand = true;
				turnAngleStart = startAngle;
				turnAngleTotal += turnAngle;
				turnStartTime = Time.time;
				turnAngleTotal = 0;
				turnAngleDiffTotal = 0;
			}
		}
		turnLastAngle = startAngle;

	}	
		
	/// <summary>
	/// Ignored while hurt or respawning. A press with a direction becomes an angle in [0, 360) fed
	/// to Attack(float); a release runs the bookkeeping in the else branch.
	/// </summary>
	public override void Attack(bool mustAttack, float xDirection, float zDirection )
	{		
		if(actionType != ActionType.Hurt && actionType != ActionType.Respawn)
		{
			if(mustAttack && health > 0)
			{
				if(xDirection != 0 || zDirection != 0)
				{
					attackPressed = true;
					// size is non-zero here because at least one component is non-zero.
					float size = Mathf.Sqrt(xDirection * xDirection + zDirection * zDirection);
					attackOffset = new Vector3(xDirection / size, 1, zDirection / size);
					attackAngle = Math.GetAngle(-xDirection, zDirection)/ (Mathf.PI) * 180 - 90;
					if(attackAngle < 0)
					{
						attackAngle += 360;
					}
					Attack(attackAngle);
				}
			}
			else
			{
				turningCommand = false;
				if(chargeDepletionDelay > 0)
				{
					chargeDepletionDelay -= t;
				}
				else
				{
					// For example, level 10 with fullyCharged 1.2 gives (0.5 + 2.4) × 0.3334 ≈
					// 0.967.
					maxCharge = ((Hero.levelInternal * 0.05f) + (fullyCharged * 2.0f)) * 0.3334f;
				}
				// Only the first released frame after a press clears the target and stamps the
				// release time.
				if(attackPressed)
				{
					attackPressed = false;
					hasTarget = false;
		
					lastAttackTime = Time.time;
				}
			}
		}
	}	

	protected override void LimitDamage(ref int damage)
    {
		if(magicCircle != null && magicCircle.gameObject.active)
		{
			float distanceX = magicCircle.x - x;
			float distanceZ = magicCircle.z - z;
			// The cheap box test rejects far cases before the square root. A hero within 2.5 units
			// of an active ring lets it absorb damage before the base limits apply.
			if(Mathf.Abs(distanceX) < 2.5f && Mathf.Abs(distanceZ) < 2.5f && Mathf.Sqrt(distanceX * distanceX + distanceZ * distanceZ) < 2.5f)
			{
				magicCircle.AbsorbDamage(ref damage);
			}
		}
		base.LimitDamage(ref damage);
	}	
	
	/// <summary>
	/// Stores the direction for Update, which normalises it and zeroes it each frame, so Move must
	/// be called every frame to keep walking. Going from Idle to Moving starts the walk clip, or
	/// during a cast clears walkDirection so TurnBody picks one.
	/// </summary>
	public override void Move(bool moving, float xDirection, float zDirection)
	{		
		if(xDirection != 0 || zDirection != 0)
		{
			if(health > 0 && actionType != ActionType.Hurt && actionType != ActionType.Respawn)
			{		
				this.xMovement = xDirection;
				this.zMovement = zDirection;
				moveAngle = Math.GetAngle(-xDirection, zDirection)/ (Mathf.PI) * 180 - 90;
				if(actionType == ActionType.Idle)
				{
					actionType = ActionType.Moving;
					if(!attacking)
					{
						animation.CrossFade("Move", 0.1f);
						stepCounter = 0;	
					}
					else
					{
						walkDirection = Direction.None;

					}
				}
			}				
		}
		if(moving)
		{
			suckingPickupables = false;
		}
	}
	
	private bool CanMakeMagicRingNow()
	{
		// Needs energy plus a third of the charge to reach 0.1, and 10 seconds since the last
		// ring. For example, energy 0.05 with charge 0.3 gives 0.149, which passes.
		return (energy + charge * 0.33f) >= 0.1f && Time.time - magicCircleTime >= 10.0f;
	}
	
	private void MakeMagicRing()
	{
		// Costs 0.33 energy, clamped at zero by the setter. Strength is 0.33 plus level × 0.05
		// capped at 1; level 4 gives 0.53.
		this.energy -= 0.33f;
		magicCircleTime = Time.time;
		magicCircle = map.MakeMagicRing(x, z, heroAttackObject.type, 0.33f + Mathf.Clamp(level * 0.05f, 0, 1));

	}
	
	/// <summary>
	/// Tracks the left button across frames and projects the cursor at depth 9 to aim relative to
	/// the hero. The HUD stick uses Manhattan-normalised offsets: (3, -1) gives (0.75, 0.25).
	/// </summary>
	private void CheckMouse()
	{
		if(Input.GetMouseButtonDown(0))
		{
			mouseDown = true;
		}
		 
		if(Input.GetMouseButtonUp(0))
		{
	     	mouseDown = false;
		}
		
		if(prpgHud == null)
		{
			prpgHud = (PrpgHud)Object.FindObjectOfType(typeof(PrpgHud)) as PrpgHud;
		}
	   
		if(mouseDown)
		{			
			Vector3 vec = Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 9));
			Attack(true, vec.x - x, vec.z - z);
			float dist = Mathf.Abs(vec.x - x) + Mathf.Abs(vec.z - z);
			if(prpgHud != null)
			{
				if(dist > 0)
				{
					float relativeX = (vec.x - x) / dist;
					float relativeZ = (vec.z - z) / dist;
					prpgHud.SetAttackJoystickPosition(new Vector2(relativeX, -relativeZ));
				}
				else
				{
					prpgHud.SetAttackJoystickPosition(new Vector2(0, 0));
				}
			}
		}
		else
		{
			// Sending a release each frame is what drives the release bookkeeping in Attack(bool,
			// ...).
			Attack(false, 0.0f, 0.0f);
			if(prpgHud != null)
			{
				prpgHud.SetAttackJoystickPosition(new Vector2(0, 0));
			}
		}
	}
	
	protected override void CheckXperiaSpecialControls()
	{
		// On this button the ring is cast directly, with no turning gesture.
		if(Input.GetKeyDown(XperiaPlay.Cross))
		{
			if(canCastMagicCircle && CanMakeMagicRingNow())
			{
				MakeMagicRing();
			}
		}
	}
	
	public override void SetInventory(bool isInInventory)
	{
		base.SetInventory(isInInventory);
		// Places the weapon at a fixed offset from the hero before switching its layer.
		primaryWeapon.SetPositionChange(transform.TransformPoint(new Vector3(-0.33f, 1, -0.7f)));
		if(isInInventory)
		{
			LayerMask heroLayer = LayerMask.NameToLayer("Hero");
			primaryWeapon.gameObject.layer = heroLayer;
		}
		else
		{
			LayerMask enemiesLayer = LayerMask.NameToLayer("Enemies");
			primaryWeapon.gameObject.layer = enemiesLayer;
		}
	}
	
	protected override void PlayIdle ()
	{
		// Stops every clip first so no attack or leg layer lingers, then clears both lean weights.
		animation.Stop();
		animation.Play("Idle", AnimationPlayMode.Stop);
		animation["TurnLeft"].weight = 0;
		animation["TurnRight"].weight = 0;
	}	
	
	protected override void PlaySoundFootStep()
	{
		// Cycles through the footstep clips in order.
		stepId = (stepId + 1) % battleMageSound.footsteps.Length;
		sound.PlaySoundHero(sounds.footsteps[stepId], 0.3f);
	}	
	
	public override void PlayEnergySuckSound()
	{
		sound.PlaySoundHero(sounds.energySuck, 0.5f);
	}
	
	protected override void PlayReflectSound()
	{
		sound.PlaySoundHero(sounds.reflect, 0.3f);
	}
	
	public override void PlayShieldSound()
	{
		sound.PlaySoundHero(sounds.shield, 0.3f);
	}
		
	protected override void PlayRespawnSound()
	{
		sound.PlaySoundHero(sounds.respawn, 0.6f);
	}
	
	protected override void PlayEnergyWaveSound()
	{
		sound.PlaySoundHero(sounds.energyWave, 0.9f);
	}
	
	/// <summary>
	/// Both turn clips keep playing, and weight is |angle| / 90 on one side. For example, -45 gives
	/// TurnRight 0.5 and 30 gives TurnLeft 0.333.
	/// </summary>
	private void Lean (float angle)
	{
		leanAngle = angle;
		animation.Play("TurnRight");
		animation.Play("TurnLeft");
		if(angle < 0)
		{
					animation["TurnLeft"].weight = 0;
					animation["TurnRight"].weight = -angle / 90;
		}
		else if (angle > 0)
		{
					animation["TurnLeft"].weight = angle / 90;
					animation["TurnRight"].weight = 0;
		}
		else
		{
			animation["TurnLeft"].weight = 0;
			animation["TurnRight"].weight = 0;
		}
	}
	
	/// <summary>
	/// While casting and moving, it picks the leg clip from the gap between move and aim: within 45
	/// degrees walks forward, 135 or more retreats, and otherwise strafes by sign. The body turns
	/// to suit the legs, and the remaining gap to the aim becomes lean. It applies currentAngle at
	/// the end of every call.
	/// </summary>
	private void TurnBody()
	{
		if(attacking)
		{
			if(actionType == ActionType.Moving)
			{		
				//Restore the footStep
				stepCounter += t;
				if(stepCounter >= stepRate)
				{
					// Subtracting keeps the leftover time so step spacing stays even.
					stepCounter -= stepRate;
					PlaySoundFootStep();
				}
				
				// Adds 360 to the smaller of the two angles when they are more than 180 apart
				// before classifying.
				if(moveAngle - attackAngle > 180)
				{
					attackAngle += 360;
				}
				
				if(moveAngle - attackAngle < -180)
				{
					moveAngle += 360;
				}	
				if(Mathf.Abs(moveAngle - attackAngle) <= 45)
				{
					if(walkDirection != Direction.Up)
					{
						walkDirection = Direction.Up;
						animation.CrossFade("MoveAttack", 0.1f);
						stepCounter = 0;							
					}
					currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle, t * 6);
					float lean = currentAngle - attackAngle;
					if(lean > 180)
					{
						lean -= 360;
					}
					
					if(lean < -180)
					{
						lean += 360;
					}
					Lean(lean);
					
				
				}
				else if(Mathf.Abs(moveAngle - attackAngle) >= 135)
				{
					if(walkDirection != Direction.Down)
					{
						walkDirection = Direction.Down;
						animation.CrossFade("Retreat", 0.1f);
					}
					currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle + 180, t * 6);
					float lean = currentAngle - attackAngle;
					if(lean > 180)
					{
						lean -= 360;
					}
					
					if(lean < -180)
					{
						lean += 360;
					}
					Lean(lean);

				}
				else if(moveAngle - attackAngle <= 0)
				{
					if(walkDirection != Direction.Left)
					{
						walkDirection = Direction.Left;
						animation.CrossFade("StrafeLeft", 0.1f);
					}
					// Strafing faces the body 90 degrees off the travel direction so the strafe
					// clip lines up with the motion.
					currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle + 90, t * 6);
					float lean = currentAngle - attackAngle;
					if(lean > 180)
					{
						lean -= 360;
					}
					
					if(lean < -180)
					{
						lean += 360;
					}
					Lean(lean);

				}
				else if(moveAngle - attackAngle > 0)
				{
					if(walkDirection != Direction.Right)
					{
						walkDirection = Direction.Right;
						animation.CrossFade("StrafeRight", 0.1f);
					}
					currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle - 90, t * 6);
					float lean = currentAngle - attackAngle;
					if(lean > 180)
					{
						lean -= 360;
					}
					
					if(lean < -180)
					{
						lean += 360;
					}
					Lean(lean);

				}
			}
			else
			{
				if(xMovement != 0 || zMovement != 0)
				{
					if(walkDirection != Direction.Up)
					{
						walkDirection = Direction.Up;
						animation.CrossFade("MoveAttack", 0.1f);
					}
				}
				// Standing still while casting turns the body toward the aim at rate t × 6.
				currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, attackAngle, t * 6);
				
			}	
		}
		else if(actionType == ActionType.Moving)
		{
			//Restore the footStep
			stepCounter += t;
			if(stepCounter >= stepRate)
			{
				stepCounter -= stepRate;
				PlaySoundFootStep();
			}
			if(walkDirection != Direction.Up)
			{
				walkDirection = Direction.Up;
				animation.CrossFade("Move", 0.1f);
				stepCounter = 0;
			}
			currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle, t * 6);
			// Lean decays by (1 - 6t) per frame; at t 0.0167 that is about ×0.9.
			leanAngle = leanAngle * (1 - t * 6);
			Lean(leanAngle);
		}
		else if(actionType == ActionType.Idle)
		{
			leanAngle = leanAngle * (1 - t * 6);
			Lean(leanAngle);
		}

		transform.eulerAngles = new Vector3(0, currentAngle, 0);
	}	
	
    protected override void ReleaseProjectile()
	{
		base.ReleaseProjectile();

	}	
	
	public override void CancelProjectile()
	{
		base.CancelProjectile();
		lastAttackTime = Time.time;
		attacking = false;
	}
	
	protected override void Update ()
	{
		// A long frame of 0.2 seconds is treated as 0.066, which keeps the lerps and integrations
		// stable. Dying skips everything.
		t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		if(actionType == ActionType.Dying)
        {
            return;
        }
		// Mouse and keyboard are read in the editor (unless the special-platform joystick is in
		// use) or in the Windows player, and never while the inventory is open.
		if((Application.isEditor && (Platform.currentPlatform != PlatformType.XperiaPlay || !XperiaPlay.usingJoystick )) || Application.platform == RuntimePlatform.WindowsPlayer )
		{
			//only check mouse and keyboard when not searching through the inventory
			if(actionType != ActionType.IdleInventory && checkingMouse)
			{
				CheckKeyboard();
				CheckMouse();
			}
		}
		if(Platform.usesGamepad)
		{
			CheckXperiaControls(true);
		}
        if(!SceneController.isPaused)
        {
			RunOverTimeEffects();
       		// Shock fades at 5 per second and energy regenerates 0.2 per second. With low-health
       		// recharge the bonus is 1.0 below 3 health, 0.66 below a seventh and 0.33 below a
       		// third; maxHealth 42 at health 5 gives 0.66.
       		shock -= t * 5;
	        energy += t * 0.2f;
			if(canRechargeAtLowHealth)
	        {
				if(health < 3)
				{
		        	energy += t * 1.0f;
				}
				else if(health * 7 < maxHealth)
				{
		        	energy += t * 0.66f;
				}
				else if(health * 3 < maxHealth)
				{
		        	energy += t * 0.33f;
				}
			}
		}
		if(attacking || counter > 0)
		{	
			if(projectile != null)
			{
				// Charging spends t × chargeSpeedM × 0.66 energy and adds linear growth plus 33%
				// per second of the current charge. Without enough energy the gain is scaled down
				// and energy drains to zero. For example, t 0.02 and chargeSpeedM 0.9 spend
				// 0.01188.
				float expense = t * chargeSpeedM * 0.66f;
				if(charge < maxCharge && expense > 0)
				{
					if(energy > expense)
					{
						charge = Mathf.Clamp(charge + t * 0.5f * chargeSpeedM + charge * 0.33f * t, 0, maxCharge);
						energy -= expense;
					}
					else
					{
						float factor = energy / expense;
						charge = Mathf.Clamp(charge + t * 0.5f * factor, 0, maxCharge);
						energy = 0;
					}
				}
		        if(projectile != null)
				{
					projectile.SetCharge(charge);
					// Non-lightning projectiles turn with the aim while held.
					if(projectileType != ProjectileType.Lightning)
					{
						projectile.SetProjectileAngle(attackAngle);
					}
			    }
			    pointer.SetAttackAngle(attackAngle);
				map.AdjustAmbientColor(new Color(0.4f, 0.32f, 0.3f),  t * charge * 0.1f);
				actionCounter += t;
			    // Release needs the input to be let go and the cast time to have passed. counter
			    // then becomes the recovery delay, and target and charge reset for the next cast.
			    if(!attackPressed && actionCounter >= actionTime)
	        	{
		            if(attackVariation == 0)
		            {
						animation.CrossFade("Attack1", 0.1f);
		            	counter = attack1Delay * 4.2f;
		            }
		            else
		            {
						animation.CrossFade("Attack2", 0.1f);
		                counter = attack2Delay * 4.2f;
		            }
					Scoring.RegisterPlayerAttack(primaryWeapon.gameObject.name, string.Empty, heroAttackObject.type);
		            ReleaseProjectile();
		            hasTarget = false;
		            currentAttackCounter = 0;
            		attacking = false;
            		charge = 0;


	            }
			}
			else
			{
				// After release the counter runs down. At zero an idle hero gets the idle clip,
				// and a moving one has walkDirection cleared so TurnBody restarts the legs.
				counter -= t;
				if(counter <= 0)
				{
					if(actionType == ActionType.Idle)
					{
						actionType = ActionType.Idle;
						animation.CrossFade("Idle", 0.3f);
					}
					else if(actionType == ActionType.Moving)
					{
						walkDirection = Direction.None;
					}
				}
			}
			afterAttackCounter = 1;
		}
		// Finished or inactive attack clips fade out at 3 weight per second.
		if(counter <= 0 || attackVariation != 0)
		{
			animation["Attack1"].weight = Mathf.Clamp(animation["Attack1"].weight - t * 3, 0, 1);
			afterAttackCounter -= t *1;
		}
		if(counter <= 0 || attackVariation != 1)
		{
			animation["Attack2"].weight = Mathf.Clamp(animation["Attack2"].weight - t * 3, 0, 1);
		}
		
        if(actionType == ActionType.Hurt)
        {
            // Knockback velocity decays at 3 per second and is constrained by the map. The body
            // turns toward the hurt angle, which uses a +90 offset instead of the -90 used for
            // travel. When actionCounter runs out, the state returns to Moving or Idle.
            xI *= 1 - t * 3;
            zI *= 1 - t * 3;
            xIT = xI * t;
            zIT = zI * t;
			if(map != null)
			{
				map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
			}
			else
			{
				map = Object.FindObjectOfType(typeof(Map)) as Map;
			}
            x += xIT;
            z += zIT;
            float hurtAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180 + 90;
            float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, hurtAngle, t * 4 * speedM);
			transform.eulerAngles = new Vector3(0, newAngle, 0);
		    transform.position = new Vector3(x, 0, z);
			actionCounter -= t;
			if(actionCounter <= 0)
			{
				if(xMovement != 0 || zMovement != 0)
				{
					actionType = ActionType.Moving;
					animation.CrossFade("Move", 0.1f);
					stepCounter = 0;
					
				}
				else
				{
					actionType = ActionType.Idle;
					animation.CrossFade("Idle", 0.1f);
				}
			}
        }
		else if(actionType == ActionType.Moving)
		{
			if(xMovement != 0 || zMovement != 0)
			{
				// Input is normalised to movementSpeed and velocity eases toward it at rate 15; at
				// t 0.02 it closes 30% of the gap each frame.
				float size = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
				if(size > 0)
				{
					xMovement /= size;
					zMovement /= size;	
					xMovement *= movementSpeed;
					zMovement *= movementSpeed;
					if(actionType == ActionType.Idle)
					{
						animation.CrossFade("Move", 0.1f);
						actionType = ActionType.Moving;
						stepCounter = 0;
					}
				}
	            xI = xI * (1 - t * 15) + xMovement * t * 15;
	            zI = zI * (1 - t * 15) + zMovement * t * 15;
	            xIT = xI * t;
	            zIT = zI * t;
				if(map != null)
				{
					map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
				}
				else
				{
					map = Object.FindObjectOfType(typeof(Map)) as Map;
				}
				x += xIT;
				z += zIT;
				map.CheckPickupables(x, z, 1, suckRadius);
				transform.position = new Vector3(x, 0, z); 
				// Heading comes from the constrained step actually taken, not from the raw input.
				moveAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180 - 90;       
				TurnBody();
				xMovement = 0;
				zMovement = 0;
			}	
			else if(actionType == ActionType.Moving || actionType == ActionType.Attacking)
			{
				// With no input the hero goes idle, keeping only the legs idle while a spell is
				// held.
				if(!attacking)
				{
					animation.CrossFade("Idle", 0.2f);
				}
				else
				{
					animation.CrossFade("IdleLegs", 0.2f);
				}
				actionType = ActionType.Idle;

				Scoring.RegisterPlayerHalt();
			}
		}
        else if(actionType == ActionType.Idle)
        {
			TurnBody();
		  	if(!attacking && !SceneController.isPaused && health > 0)
			{
				// Sucking pickups runs on a timer; otherwise pickups are checked normally, and
				// residual velocity decays.
				if(suckingPickupables)
				{
					map.SuckPickupables(x, z, 0.8f);
					suckingPickupablesTime -= t;
					if(suckingPickupablesTime < 0)
					{
						suckingPickupables = false;
					}
				}
				else
				{
					map.CheckPickupables(x, z, 1, suckRadius);
				}
			}
	        xI = xI * (1 - t * 15);
	        zI = zI * (1 - t * 15);
		}
        else if(actionType == ActionType.Respawn)
        {
        	RunRespawn();
        }
	}

	public override void DestroySelf()
	{
		// Destroys the weapon object and drops the sound references before base teardown.
		if(primaryWeapon != null)
		{
			Object.Destroy(primaryWeapon.gameObject);
		}
		sounds = null;		
		battleMageSound = null;
		base.DestroySelf();
	}
	
}
