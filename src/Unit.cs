/*
 * Holds a character's health, incoming damage and timed status effects (burning, poison, plague,
 * slow, stun, weakness, panic), and shows them through materials, blood colour, floating text and
 * particle effects. Hits arrive through Knock, Damage or Poison. These record the attack, then
 * ReduceHealth turns a DamageObject into immediate damage plus fire and poison pools, and Death is
 * called once health reaches zero. RunOverTimeEffects drains those pools, the slow, the morale and
 * the weakness timers, using the step t that Update clamps each frame. Awake has to run before any
 * damage arrives, since it caches the scene references and builds the plague objects that poison
 * handling writes into.
 */
using UnityEngine;


[AddComponentMenu("Characters/Unit")]
public class Unit : MonoBehaviour 
{
    public float x;
    public float z;
    public float y;
    
    /// <summary>
    /// Velocity-like values that Suck and Push add their forces to.
    /// </summary>
    public float xI;
    public float zI;
    public float yI;

    protected float xHit;
    protected float zHit;

    protected Map map;
    protected SceneController sceneController;
    protected EffectsController effectsController;
    protected float effectsCounter;
    protected Director director;
    protected ProjectileController projectileController;
    protected float xIT;
    protected float zIT;
    /// <summary>
    /// Simulation step in seconds, set from the frame delta in Update and used by every timer in
    /// RunOverTimeEffects.
    /// </summary>
    protected float t = 0.033f;

    public float radius = 0.4f;

    public int health = 24;
    public int maxHealth = 24;

    public bool invulnerable;

    public float movementSpeed = 20f;
    public ActionType actionType;
    public ActionType nextActionType;

    public Renderer unitRenderer;
	protected Material sharedMaterial;
    public Material materialFrozen;
    public Material materialBurning;
    public Material materialPoison;

    protected Sound sound;

    protected DamageText damageText;
    protected float lastDamageTextTime;
    public Color bloodColor = new Color(0.8f, 0.75f, 0, 0.5f);
    /// <summary>
    /// Copy of bloodColor taken in Awake, so RevertToSharedMaterial can undo the tints applied by
    /// the burning, poison and frozen looks.
    /// </summary>
    protected Color originalBloodColor;

    protected float dOTPoisonCounter;
    protected int dOTPoison;
    /// <summary>
    /// Damage dealt per poison tick, kept at ceil(pool/5) so a fresh pool drains in about five
    /// ticks.
    /// </summary>
    protected int dOTPoisonRate;
    protected float dOTFireCounter;
    protected float dOTFireEffectCounter;
    protected int dOTFire;
    protected int dOTFireRate;
    /// <summary>
    /// Speed factor from slows: below 1 slows, 1 is normal. RunOverTimeEffects eases it back toward
    /// 1 and cubes it into speedM.
    /// </summary>
    protected float slowDownM = 1;

    protected bool frozen;
    protected bool fireyDeath;
	protected float fireyDeathRadius=2f;

    protected bool plague;
    protected DamageObject plagueDamage;
    protected AttackObject plagueAttack;
	protected float plagueRadius = 2f;

    protected bool delicious;
    protected bool panicked;
    protected float moralCheckCounter;

    protected bool bezerk;

    public AttackObject lastAttackObject;

    protected float actionTime = 0.3f;
    protected float actionCounter;
    protected float counter;

    protected bool weakened;
    protected float weakenTime;

    protected float lastVampiricEffect;
    protected bool effectedByVampirism = false;

	protected float speedM = 1f;

    protected bool destroyed;
    


    /// <summary>
    /// Adds up the rounded share of each direct damage type, scaled by damageM, into one hit.
    /// Poison and damage-over-time go into pools that RunOverTimeEffects drains instead. Example:
    /// damageM 1.2 with normal 4 and fire 6 gives 5 + 7 = 12. The side effects (panic, tasty,
    /// materials, slow, stun) only apply if the unit survives.
    /// </summary>
    protected virtual void ReduceHealth(DamageObject dObject, float damageM, bool isEnemy)
    {
        int damage = 0;
        
        if (dObject.damageNormal > 0)
        {        
            damage += (int)Mathf.Round(damageM * dObject.damageNormal);
        }
        
        if (dObject.damageIce > 0)
        {        
            damage += (int)Mathf.Round(damageM * dObject.damageIce);
        }
        
        if (dObject.damageEthereal > 0)
        {        
            damage += (int)Mathf.Round(damageM * dObject.damageEthereal);
        }
        
        if (dObject.damageFire > 0)
        {        
            damage += (int)Mathf.Round(damageM * dObject.damageFire);
            
            // Compares the running total, including types added above, so a mixed hit that kills
            // while dealing fire can still set the exploding corpse.
            if (damage >= health && dObject.fireyExplodingCorpses)
            {
                fireyDeath = true;
            }
            
        }
        
        if (dObject.damagePoison > 0)
        {        
            dOTPoison += (int)Mathf.Round(damageM * dObject.damagePoison);
            // Example: a pool of 23 gives a rate of 5. Ticks then remove 5, 5, 5, 5, and the last
            // 3 once RunOverTimeEffects lowers the rate to what remains.
            dOTPoisonRate = (int)Mathf.Ceil((float)dOTPoison/5f);
            // The first poison tick comes one second after the hit.
            dOTPoisonCounter = 1;
            if (dOTPoison > 0 && dObject.plague)
            {
                plague = true;
                // The plague that spreads from this unit carries one more point per tick than its
                // own current rate.
                plagueDamage.damagePoison = dOTPoisonRate + 1;
				plagueDamage.tastyPoisonChance = dObject.tastyPoisonChance;
				plagueDamage.panicChance = dObject.panicChance;
            }
        }
        
        if (dObject.damageDOT > 0)
        {        
            dOTFire += (int)Mathf.Round(damageM * dObject.damageDOT);	
            dOTFireRate = (int)Mathf.Ceil((float)dOTFire/5f);
            // The first burn tick comes half a second after ignition. Later ticks come every full
            // second.
            dOTFireCounter = 0.5f;
            dOTFireEffectCounter = 4f/60f;	
            
            // Counts the whole fire pool as lethal damage here, not only the immediate hit.
            if (damage + dOTFire >= health && dObject.fireyExplodingCorpses)
            {
                fireyDeath = true;
            }
        }
        
        // Hook for subclasses. It runs after the pools are filled and before the text and health
        // loss, so it caps only the immediate damage.
        LimitDamage(ref damage);
        
        if (isEnemy)
        {	
			MakeDamageText(damage, new Color(0.5f,0.5f,0.5f,1));
        }
        else
        {
			MakeDamageText(damage, new Color(0.5f,0,0,1));
		}
		
        health -= damage;
        
        if (health > 0)
        {
            if (dObject.panicChance > 0 && Random.value < dObject.panicChance)
            {
                Panic();
                if (dObject.plague)
                {
                    plague = true;
                }
            }

            if (dObject.tastyPoisonChance > 0 && Random.value < dObject.tastyPoisonChance)
            {
                BecomeDelicious();
                if (dObject.plague)
                {
                    plague = true;
                }
            }
        
            if (dOTFire > 0)
            {
                // Poison's material is set after fire's, so a unit with both pools looks poisoned,
                // which matches the priority in RevertMaterial.
                SetToOnFireMaterial();
            }
            
            if (dOTPoison > 0)
            {
                SetToPoisonedMaterial();
            }
        
            if (dObject.slowM != 1)
            {
                // slowM of 1 means no slow, so only other values reach Freeze.
                Freeze(dObject.slowM);
            }
            
            // stun acts as a probability: 0.25 stuns on about a quarter of hits, for three
            // seconds.
            if (dObject.stun > 0 && dObject.stun > Random.value)
            {
                Stun(3f, "STUN");
            }
        }
    }

    /// <summary>
    /// Applies only the pool parts of a DamageObject, with no immediate damage, and updates the
    /// look right away. It also tags the plague attack with the id of the attack that poisoned the
    /// unit.
    /// </summary>
    public virtual void Poison(DamageObject dObject, AttackObject attackObject, float damageM)
    {
        lastAttackObject = attackObject;
        if (dObject.damagePoison > 0)
        {        
            dOTPoison += (int)Mathf.Round(damageM * dObject.damagePoison);
            dOTPoisonRate = (int)Mathf.Ceil((float)dOTPoison/5f);
            dOTPoisonCounter = 1;
            if (dOTPoison > 0 && dObject.plague)
            {
                plague = true;
                plagueDamage.damagePoison = dOTPoisonRate + 1;
				plagueDamage.tastyPoisonChance = dObject.tastyPoisonChance;
				plagueDamage.panicChance = dObject.panicChance;
				plagueAttack.id = lastAttackObject.id;
            }
            
            if (dOTPoison > 0)
            {
                SetToPoisonedMaterial();
            }
        }
        
        if (dObject.damageDOT > 0)
        {        
            dOTFire += (int)Mathf.Round(damageM * dObject.damageDOT);	
            dOTFireRate = (int)Mathf.Ceil((float)dOTFire/5f);
            dOTFireCounter = 0.5f;
            dOTFireEffectCounter = 4f/60f;	
            
            // With no direct hit, only the fire pool is measured against the remaining health.
            if (dOTFire >= health && dObject.fireyExplodingCorpses)
            {
                fireyDeath = true;
            }
            
            if (dOTFire > 0)
            {
                SetToOnFireMaterial();
            }
        }
    }


	/// <summary>
	/// Hook that subclasses override. Each burn or poison tick calls it with the tick damage times
	/// lastVampiricEffect.
	/// </summary>
	protected virtual void GiveVampirismToHero(float amount)
	{

	}


	protected virtual void MakeDamageText(int damage, Color color)
	{
		if (damage > 0)
		{
			// Hits within 0.4 seconds of the previous text are merged into the existing
			// DamageText, not spawned as a new one. The time is refreshed on every hit, so a
			// steady stream keeps merging.
			if (Time.time - lastDamageTextTime > 0.4f || damageText == null)
			{
				damageText = map.MakeDamageText(damage.ToString(), x, y + 1f, z, color);
			}
			else
			{
				map.UpdateDamageText(damageText, damage, color);
			}
			lastDamageTextTime = Time.time;
		}
	}

	/// <summary>
	/// Same merging rule as the overload above, with a caller-chosen height over y instead of the
	/// fixed 1.
	/// </summary>
	protected virtual void MakeDamageText(int damage, float yInc, Color color)
	{
		if (damage > 0)
		{
			if (Time.time - lastDamageTextTime > 0.4f || damageText == null)
			{
				damageText = map.MakeDamageText(damage.ToString(), x, y + yInc, z, color);
			}
			else
			{
				map.UpdateDamageText(damageText, damage, color);
			}
			lastDamageTextTime = Time.time;
		}
	}

    protected virtual void LimitDamage(ref int damage)
    {

    }

	/// <summary>
	/// Plain-integer hit: always shows grey text, whatever isEnemy is, and skips LimitDamage and
	/// all status effects.
	/// </summary>
	protected virtual void ReduceHealth(int damage, bool isEnemy)
	{
		MakeDamageText(damage, new Color(0.5f,0.5f,0.5f,1));
		health -= damage;
	}


    /// <summary>
    /// The speed, force and angle arguments are not used for movement here. force becomes the
    /// damage multiplier, and Death's result is passed back so callers can tell whether the hit
    /// killed.
    /// </summary>
    public virtual bool Knock(DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
    {
        lastAttackObject = attackObject;
        ReduceHealth(damageObject, force, true);
        
        if (health <= 0)
        {
            return Death();
        }
        return false;
    }

    public virtual bool Knock(int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
    {
        lastAttackObject = attackObject;
        ReduceHealth(damage, true);

        if (health <= 0)
        {
            return Death();
        }
        return false;
    }
    
    
    /// <summary>
    /// Takes health with no text or attack record, and ignores hits on a unit that is already dead.
    /// </summary>
    public virtual bool DamageSimple(int damage)
    {
        if (health > 0)
        {       
            health -= damage;
            if (health <= 0)
            {
                return Death();
            }
        }
        return false;
    }

    /// <summary>
    /// Only damageObject, attackObject and damageM affect the result. The position and speed
    /// arguments are for overriding classes.
    /// </summary>
    public virtual bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM)
    {
        lastAttackObject = attackObject;
        
        ReduceHealth(damageObject, damageM, true);
        
        if (health <= 0)
        {
            return Death();
        }
        return false;
    }

    /// <summary>
    /// Base units report every death as a kill. Subclasses override it to remove or animate the
    /// unit.
    /// </summary>
    public virtual bool Death() { return true; }

    


    /// <summary>
    /// Unlike Knock, checks health first, so a dead unit does not record the attack or call Death a
    /// second time.
    /// </summary>
    public virtual bool Damage(int damage, AttackObject attackObject, float xForce, float zForce)
    {	        	       
        if (health > 0)
        {   
            lastAttackObject = attackObject;
            ReduceHealth(damage, true);
            if (health <= 0)
            {
                return Death();
            }
        }
        return false;
    }
        
    /// <summary>
    /// Puts a living unit into the Hurt action for half a second and adds the force to its
    /// velocity. Push below does the same.
    /// </summary>
    public virtual void Suck(float xForce, float zForce)
    {
        if (health > 0)
        {
            actionType = ActionType.Hurt;
            actionCounter = 0.5f;
            xI += xForce;
            zI += zForce;
        }
    }

	public virtual void Push(float xForce, float zForce)
	{
		if (health > 0)
		{
            actionType = ActionType.Hurt;
            actionCounter = 0.5f;
			xI += xForce;
			zI += zForce;
		}
	}

    /// <summary>
    /// Panic lasts three seconds as an action. The four-second morale counter makes
    /// RunOverTimeEffects call ResetMorale when it runs out.
    /// </summary>
    public virtual void Panic()
    {
        map.MakePanicText(x,y + 1.6f,z);
        panicked = true;
        actionType = ActionType.Panicking;
        moralCheckCounter = 4f;
        actionCounter = 3f;
    }

    public virtual void BecomeDelicious()
    {
        // Asks the map to turn nearby enemies on this unit, then stuns it briefly with the
        // overload that shows no effects.
        map.MakeEnemiesBezerk(this,x,z);
        delicious = true;
        Stun(0.7f);
        map.MakeTastyText(x,1.2f,z);
    }

    /// <summary>
    /// Repeated calls add to the remaining weakness time. While weakened, burn and poison ticks
    /// deal 1.5 times their rate.
    /// </summary>
    public virtual void Weaken(float time)
    {
        if (time > 0)
        {
            weakened = true;
            weakenTime += time;

            float direction = Random.value * 180f;

            effectsController.MakePoofSplashEffect(x,1.2f,z,0.25f,direction,0.65f,new Color(0.42f,0f,0.55f),EffectType.Slice);
            effectsController.MakePoofSplashEffect(x,1.2f,z,0.25f,direction+90f,0.65f,new Color(0.42f,0f,0.55f),EffectType.Slice);
            effectsController.MakeSparkRing(x,1.2f,z,new Color(0.42f,0f,0.55f),new Color(0.22f,0f,0.55f),0.3f,0.52f);

            map.MakeWeakenText(x,y+1.6f,z);
        }
    }

    protected virtual void Unweaken()
    {
        weakened = false;
    }

    /// <summary>
    /// Plays a grey burst with stun text, then sets a 0.7 slow and the stunned action for stun
    /// seconds.
    /// </summary>
    public virtual void Stun(float stun, string text)
    {

        float direction = Random.value * 360f;

        effectsController.MakePoofSplashEffect(x,1.2f,z,0.25f,direction,0.65f,new Color(0.4f,0.4f,0.4f),EffectType.Slice);
        effectsController.MakePoofSplashEffect(x,1.2f,z,0.25f,direction+90f,0.65f,new Color(0.4f,0.4f,0.4f),EffectType.Slice);
        effectsController.MakeSparkRing(x,1.2f,z,new Color(0.4f,0.4f,0.4f),new Color(0.4f,0.4f,0.4f),0.3f,0.52f);

        map.MakeStunText(x,y+1.6f,z);
        
        slowDownM = 0.7f;
        actionCounter = stun;
        actionType = ActionType.Stunned;
    }

    public virtual void Stun(float stun)
    {
        
        slowDownM = 0.7f;
        actionCounter = stun;
        actionType = ActionType.Stunned;
    }




    /// <summary>
    /// Keeps the stronger of the current and new slow. A value above the current one never raises
    /// it.
    /// </summary>
    public virtual void Freeze(float slowM)
    {
        SetToFrozenMaterial();
        frozen = true;
        slowDownM = Mathf.Min(slowDownM,slowM);
    }


 
	
	protected virtual void AssignSharedMaterial()
	{
		if (unitRenderer != null)
		{
			sharedMaterial = unitRenderer.sharedMaterial;
		}
	}

	protected virtual void RevertToSharedMaterial()
	{
		if (unitRenderer != null)
		{
			unitRenderer.sharedMaterial = sharedMaterial;
		}
        bloodColor = originalBloodColor;
	}

    protected virtual void SetToOnFireMaterial()
    {
        if (unitRenderer != null)
        {
            unitRenderer.sharedMaterial = materialBurning;
        }
        bloodColor = new Color(0.8f,0.15f, 0f, 0.6f);
    }

    protected virtual void SetToPoisonedMaterial()
    {
        if (unitRenderer != null)
        {
            unitRenderer.sharedMaterial = materialPoison;
        }
        bloodColor = new Color(0.05f,0.75f, 0f, 0.7f);
    }

    protected virtual void SetToFrozenMaterial()
    {
        if (unitRenderer != null)
        {
            unitRenderer.sharedMaterial = materialFrozen;
        }
        bloodColor = new Color(0f,0.4f, 1f, 1);
    }

    /// <summary>
    /// Sets the slow to zero. RunOverTimeEffects then clamps it to 0.001, so the unit thaws only
    /// very slowly.
    /// </summary>
    protected virtual void TurnToIce()
    {
        frozen = true;
        slowDownM = 0f;
        if (unitRenderer != null)
        {
            unitRenderer.sharedMaterial = effectsController.GetIceMaterial();
        }
    }
    
    
    

    
    
    
    //Monobehaviour initialization.
    protected virtual void Awake()
    {
        map = SingletonLoader.GetMap();
        sceneController = SingletonLoader.GetSceneController();
        effectsController = SingletonLoader.GetEffectsController();
        projectileController = SingletonLoader.GetProjectileController();
        director = SingletonLoader.GetDirector();
        originalBloodColor = bloodColor;
		AssignSharedMaterial();

		// Example: radius 0.4 gives 0.2 + 1.8 = 2.0, or 3.0 once the bigger explosions perk is
		// unlocked. The plague radius on the next line is 1.7, or 3.2.
		fireyDeathRadius = radius * 0.5f + 1.8f + (ContentController.IsUnlocked(PerkType.BiggerMinionExplosions) ? 1:0);
		plagueRadius = radius * 0.5f + 1.5f + (ContentController.IsUnlocked(PerkType.ContageousEnemies) ? 1.5f:0f);

		plagueDamage = new DamageObject(0, 0, 0, 0, 0, 0, 
		                                0f, 0f, 
		                                1, 
		                                0f, 0f, 0f, 
		                                1f, false, 
		                                0f, 
		                                0f, 0f, 
		                                1f, 0f, 
		                                0f, 
		                                1, 1, true);

		// The plague attack's chain count is one above the one on lastAttackObject at Awake, so
		// spreading poison counts as a further link in the chain.
		plagueAttack = new AttackObject(0, ElementType.Poison, lastAttackObject.chains + 1);

    }

    //Monobehaviour linking
    protected virtual void Start()
    {
        // Fetches again any reference that was still null after Awake.
        if (map == null)
        {
            map = SingletonLoader.GetMap();
        }
        if (director == null)
        {
            director = SingletonLoader.GetDirector();
        }
        if (effectsController == null)
        {
            effectsController = SingletonLoader.GetEffectsController();
        }
        if (projectileController == null)
        {
            projectileController = SingletonLoader.GetProjectileController();
        }
    }

    protected virtual void Bleed(int count)
    {
        effectsController.MakeSlimeParticles(x, 0.4f, z, 0.4f, Vector3.up * 6.5f, 2, count, bloodColor);
    }

    /// <summary>
    /// Full reset used when a unit is reused. It clears pools, slow, speed, explosion and plague
    /// flags and vampirism, and restores the base material and blood colour.
    /// </summary>
    protected virtual void ResetOverTimeEffects()
    {
        dOTFire = 0;
        dOTPoison = 0;
        slowDownM = 1f;
        fireyDeath = false;
        plague = false;
		speedM = 1f;
        lastVampiricEffect = 0f;
        effectedByVampirism = false;
        frozen = false;
        RevertToSharedMaterial();
    }
    
    /// <summary>
    /// Lighter clear than ResetOverTimeEffects. It also clears bezerk, but leaves the material,
    /// speedM, fireyDeath and plague as they are.
    /// </summary>
    protected virtual void ClearOverTimeEffects()
    {
        slowDownM = 1f;
        dOTFire = 0;
        dOTPoison = 0;
        frozen = false;
		bezerk = false;
        lastVampiricEffect = 0f;
        effectedByVampirism = false;
    }

	/// <summary>
	/// Picks the look of the strongest remaining effect, in the order frozen, poison, burning, then
	/// the base material.
	/// </summary>
	protected virtual void RevertMaterial()
	{
        if (frozen)
        {
            SetToFrozenMaterial();
        }
        else if (dOTPoison > 0)
        {
            SetToPoisonedMaterial();
        }
        else if (dOTFire > 0)
        {
            SetToOnFireMaterial();
        }
        else
        {
            RevertToSharedMaterial();
        }
	}

    protected virtual void FireyDeathEffect()
	{
		effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, new Color(0.65f, 0.45f, 0.2f, 0.6f), new Color(0, 0, 0, 0), 1.3f, 6f, 2.2f, 400f);
		effectsController.MakeSpiralFireBlast(x, 0.5f, z, new Color(0.7f, 0.5f, 0, 0.6f), new Color(0.5f, 0.05f, 0, 0.2f), 1.5f, 7f, 1.2f, -400f);
		map.MakeLightEffect(x, z, 6f, new Color(0.35f, 0.25f, 0.1f, 0.6f));
		effectsController.MakeExplosionEffect(x, 1, z, 0.8f, 0, 1.5f, Color.white, EffectType.Explosion);
		effectsController.MakeSparkTwirls(x, z, 7);
		// Explosion damage grows with the chain. With maxHealth 24 the scaled value is 36 at
		// chains 0 and 72 at chains 1. The new AttackObject keeps the killer's id and adds one
		// chain.
		map.DamageArea(new DamageObject(0, (int)(maxHealth * (1.5f + lastAttackObject.chains * 1.5f)), 0, 0, 0, maxHealth,
		                         0, 0.2f, 
		                         1f,
		                         1f, 0f, 0f,
		                         0f, true, 
		                         0, 
		                         0f, 1f, 
		                         1f, 0f, 
		                         0f, 0f,  
		                         1f, false), 
		               new AttackObject(lastAttackObject.id, ElementType.Fire, lastAttackObject.chains + 1), x, z, fireyDeathRadius, true, true);
	}

    protected virtual void MakeBurningFlame()
    {
        effectsController.MakeFireEffect(x, y + 0.4f, z, 0.4f, 0, 0.4f, Color.white, EffectType.Fire); 
    }


    /// <summary>
    /// Advances every timed effect by one step t. It should run once per simulated step, after
    /// Update has set t.
    /// </summary>
    protected virtual void RunOverTimeEffects()
    {
        if (slowDownM != 1)
        {
            if (slowDownM < 1)
            {
                // Growth is proportional to the current value. At 0.5 with t 0.033 it rises to
                // about 0.508 per step, so deep slows recover slowly at first.
                slowDownM = Mathf.Clamp(slowDownM + t * slowDownM * 0.5f, 0.001f, 1f);
                if (slowDownM >= 1)
                {
                    slowDownM = 1f;
                    frozen = false;
                    RevertMaterial();
                }
            }
            else
            {
                slowDownM -= t * slowDownM * 0.5f;
                if (slowDownM <= 1)
                {
                    frozen = false;
                    slowDownM = 1;
                    RevertMaterial();
                }
            }
            // Cubing makes the slow strong: a slowDownM of 0.5 gives 0.125 speed.
            speedM = slowDownM * slowDownM * slowDownM;
        }

        if (dOTFire > 0)
        {
            dOTFireCounter -= t;
            dOTFireEffectCounter -= t;
            if (dOTFireCounter <= 0)
            {				
                dOTFireCounter = 1f;

                if (health > 0)
                {
                    if (weakened)
                    {
                        // Weakness scales the tick and truncates it. A rate of 5 deals 7.
                        health -= (int)((float)dOTFireRate*1.5f);
                    }
                    else
                    {
                        health -= dOTFireRate;
                    }

                    if (effectedByVampirism)
                    {
                        GiveVampirismToHero(dOTFireRate * lastVampiricEffect);
                    }
                
                    if (health <= 0)
                    {
                        Death();
                        if (fireyDeath)
                        {
                            FireyDeathEffect();
                        }
                        // Returning here skips the poison, morale and weakness updates for this
                        // step, since the unit has died.
                        return;
                    }
                    else
                    {
                        MakeBurningFlame();
                        dOTFire -= dOTFireRate;

						MakeDamageText(dOTFireRate,new Color(0.6f,0.13f,0,1));

                    }
                }
                if (dOTFire <= 0)
                {
                    fireyDeath = false;
		            RevertMaterial();
                }
                else if (dOTFire < dOTFireRate)
                {
                    dOTFireRate = dOTFire;
                }
            }
            else if (dOTFireEffectCounter <= 0)
            {
                // Between burn ticks, small flames spawn every 0.27 to 0.37 seconds at a slightly
                // random spot.
                dOTFireEffectCounter += 4f/15f + Random.value*0.1f;
                effectsController.MakeFireEffect(x + Random.value*0.3f-0.15f, y + 0.4f, z + Random.value*0.3f-0.15f, 0.6f, 0, 0.4f, Color.white, EffectType.Fire); 
            }
        }

        

        if (dOTPoison > 0)
        {
            dOTPoisonCounter -= t;
            if (dOTPoisonCounter <= 0)
            {
                dOTPoisonCounter = 1f;
                
                if (health > 0)
                {
                    if (weakened)
                    {
                        health -= (int)((float)dOTPoisonRate*1.5f);
                    }
                    else
                    {
                        health -= dOTPoisonRate;
                    }
                    
                    if (effectedByVampirism)
                    {
                        GiveVampirismToHero(dOTPoisonRate * lastVampiricEffect);
                    }
                    
                    if (health <= 0)
                    {
                        Death();
                        if (plague)
                        {
                            effectsController.MakeSpiralSmokeBlast(x, 0.5f, z, new Color(0.15f, 0.5f, 0.1f, 0.6f), new Color(0, 0.3f, 0, 0.6f), 1.3f, 3, 2.2f, 400f);
                            effectsController.MakeSpiralFireBlast(x, 0.5f, z, new Color(0.3f, 0.7f, 0.3f, 0.5f), new Color(0, 0, 0, 0), 1.5f, 4, 1.2f, -400f);
                            
                            if (panicked)
                            {
                                plagueDamage.panicChance = 0.25f;
                            }
                            
                            if (delicious)
                            {
                                plagueDamage.tastyPoisonChance = 0.25f;
                            }
                            plagueAttack.id = lastAttackObject.id;
                            // Example: maxHealth 24 gives 48 poison at chains 0, and 62 at chains
                            // 1 after truncating 62.4.
                            plagueDamage.damagePoison = (int)((float)maxHealth*(2f+lastAttackObject.chains*0.6f));
                            map.DamageArea(plagueDamage, plagueAttack, x, z, plagueRadius, true, true);
                        }
                        return;
                    }
                    else
                    {
                        // Spreads plague while alive once three more ticks would be enough to
                        // kill, with a smaller radius than the burst on death.
                        if (plague && dOTPoisonRate*3 > health)
                        {
                            map.PoisonArea(plagueDamage, plagueAttack, x, z, plagueRadius*0.8f, false, false);
                        }
                        Bleed(8);
                    }
                }
                // Unlike burning, the poison pool shrinks on every tick.
                dOTPoison -= dOTPoisonRate;

				MakeDamageText(dOTPoisonRate,new Color(0.06f,0.6f,0,1));

                if (dOTPoison <= 0)
                {
                    plague = false;
					RevertMaterial();
                }
                else if (dOTPoison < dOTPoisonRate)
                {
                    dOTPoisonRate = dOTPoison;
                }
            }
        }

        // A bezerk unit whose morale counter is already zero resets on the next step.
        if (bezerk || moralCheckCounter > 0)
        {
            moralCheckCounter -= t;
            if (moralCheckCounter <= 0)
            {
                bezerk = false;
                ResetMorale();
            }
        }

        if (weakened)
        {
            weakenTime -= t;
            if (weakenTime <= 0)
            {
                Unweaken();
            }
        }
    }

	public virtual void ResetMorale()
	{
		bezerk = false;
		panicked = false;
        RevertMaterial();
	}




    protected virtual void Update()
    {
        // Caps the step at 0.0334 seconds so a slow frame does not make timers jump further than a
        // normal step.
        t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
    }
    
   
    /// <summary>
    /// The destroyed flag makes repeated calls do nothing. The scene references are dropped before
    /// the object is taken down.
    /// </summary>
    public virtual void DestroySelf()
    {
        if (!destroyed)
        {
            destroyed = true;
            if (GetComponent<Renderer>() != null)
            {
                for (int i = 0; i < GetComponent<Renderer>().materials.Length; i++)
                {
                    Destroy(GetComponent<Renderer>().materials[i]);
                }
            }
            if (unitRenderer != null)
            {
                for (int i = 0; i < unitRenderer.materials.Length; i++)
                {
                    Destroy(unitRenderer.materials[i]);
                }
            }

            effectsController = null;
            sceneController = null;
            projectileController = null;
            map = null;
            director = null;
            
            
            LevelGenerator.DestroyObjectCompletely(transform);

            // Unity's equality check treats a destroyed object as null, so this skips destroying a
            // component that is already gone.
            if (this != null)
            {
                Destroy(this);
            }
        }
    }
        

}
