/*
 * Runs a large enemy as a per-frame state machine. Update clamps the frame time into t, decays
 * resistances and cooldowns, then dispatches on actionType to a routine for moving, retreating,
 * hurt, stunned, idle, attacking, dying, speech, falling and a few hook states. While moving,
 * Think picks a steering point on a timer, CalculateMovement turns movementAngle and facingAngle
 * toward it and sets velocity xI/zI, ConsiderAttacking may start an attack, and RunMovement clips
 * the step against walls and other greater enemies before moving x and z. The Damage, Knock, Stun
 * and Push overrides lower health, raise resistances and switch to Hurt or Dying, and death
 * schedules rewards and then sinks the body. Animation blending is done by hand: PlayAnimation and
 * CrossfadeAnimation manage currentState and fadingStates, and LateUpdate steps their weights and
 * times in animationIncrement slices and samples the pose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;

[AddComponentMenu("Enemies/Greater Enemy Base")]
public class GreaterEnemy : Enemy
{
    /// <summary>
    /// thinkCounterMovement counts down to the next Think while moving and is reset to
    /// thinkRateMovement, both randomized in Start. attackDelayCounter is the attack cooldown:
    /// Update lowers it every frame, and a new attack only starts once it is at or below zero.
    /// </summary>
    protected float yScale, xScale, animationCounter, thinkCounterMovement = 0.5f, thinkRateMovement = 0.5f, attackDelayCounter = 0.2f;
    /// <summary>
    /// Counts staggers that passed the resistance checks in Hurt. When it reaches hurtsUntilTougher
    /// it resets and damageResist is tripled.
    /// </summary>
    protected int hurtsCount = 0;
    /// <summary>
    /// Weapon trails whose time value is driven by the attack code. RunAnimations and LateUpdate
    /// only iterate or update a trail while its time is above zero.
    /// </summary>
    public WeaponTrail swipeRight, swipeLeft;
    public bool canCastSpell;
    public float attackRange = 1f;
    public float attackTime = 0.2f;
    public float attackDelay = 0.3f;
    /// <summary>
    /// Point the enemy steers toward. Think sets it, and ConsiderAttacking sets it when the target
    /// is close.
    /// </summary>
    protected float xTarget, zTarget;
    /// <summary>
    /// Chooses between chasing targetUnit and walking to targetPoint, both in Think and in
    /// CalculateMovement.
    /// </summary>
    protected bool targetingUnit = true;
    protected float attackAngle;
    /// <summary>
    /// Selects the attack variant: Attack alternates it between 0 and 1, AttackClose sets 3, and
    /// RunAttack dispatches the animation and Perform hook on it.
    /// </summary>
    protected int attackCount;
    /// <summary>
    /// Y rotations in degrees. facingAngle is where the model turns to, movementAngle is the
    /// direction of velocity, and targetAngle points at the current steering target.
    /// </summary>
    public float facingAngle, movementAngle, targetAngle;
    public int coinsWorth;
    /// <summary>
    /// Destination when not chasing a unit. Retreat and ConsiderRetreating set it to startPoint.
    /// </summary>
    protected Point targetPoint = new Point(22,22);
    /// <summary>
    /// Degrees per second that movementAngle and facingAngle may turn in CalculateMovement. At 130
    /// and a 60 fps frame this is about 2.2 degrees per frame.
    /// </summary>
    public float turnSpeed=130;
    /// <summary>
    /// Update lowers damageResist by damageResistLossM per second, never below minDamageRestist.
    /// </summary>
    public float minDamageRestist = 2f, damageResistLossM = 2f;
    public int hurtsUntilTougher = 5;
    /// <summary>
    /// Seconds for a full 0 to 1 weight change. The last CrossfadeAnimation call sets it, and it
    /// applies to every state still fading.
    /// </summary>
    protected float animationFadeTime = 0.15f;
    /// <summary>
    /// Substep size of the RunAnimations loop. Most states set it to t, giving one substep per
    /// frame. RunAttack uses t*0.11, which gives about ten substeps, so weapon trails are iterated
    /// at finer times.
    /// </summary>
    protected float animationIncrement = 0.033f;
    /// <summary>
    /// Delay after Death before the death rewards are dropped in RunDying.
    /// </summary>
    protected float dyingCounter = 0f;
    protected bool hasItem = false;
    public float spellRate = 3;
    /// <summary>
    /// Seconds accumulated while in spell range. A spell is cast when this passes spellRate, which
    /// is then subtracted.
    /// </summary>
    protected float magicCounter = 3f;
    /// <summary>
    /// Last distance to the current target. Think, ThinkRetreat and ConsiderAttacking write it, and
    /// CalculateMovement and ConsiderAttacking read it.
    /// </summary>
    public float dist;
    /// <summary>
    /// Wind-up time left before the swing animation starts. RunAttack lowers it by t*speedM.
    /// </summary>
    protected float anticipationDelay = 0.2f;
    protected float attackedAngle = 0f;
    /// <summary>
    /// Time the animation substeps have run past the frame. It is carried between frames so that,
    /// over many frames, animation time matches real time.
    /// </summary>
    protected float tempT = 0f;
    
    /// <summary>
    /// Written by ConstrainVelocityToWalls when a wall blocks an axis. RunMovement uses the blocked
    /// amount to push along the wall.
    /// </summary>
    protected bool xConstrained = false, zConstrained = false;
    protected float xConstrainedAmount, zConstrainedAmount;
    
    //Animations
    protected AnimationState animationAttack1Anticipation;
    protected AnimationState animationAttack1;
    protected AnimationState animationAttack2Anticipation;
    protected AnimationState animationAttack2;
	protected AnimationState animationAttackCloseAnticipation;
	protected AnimationState animationAttackClose;
    protected AnimationState animationMove;
    protected AnimationState animationHurt;
    protected AnimationState animationIdle;
    protected AnimationState animationDeath;
    protected AnimationState animationSpeech;
    protected AnimationState animationCastSpell;
    protected AnimationState animationCastSpellAnticipation;
    
    protected AnimationState currentState; //Current animation being played
    protected List<AnimationState> fadingStates; // Any Animation still fading out

    /// <summary>
    /// FadeInCurrentState advances this value and writes it into currentState.time, rather than
    /// adding onto the state's own time.
    /// </summary>
    protected float currentStateTime; //Tracked manullay to fix blending problems
    
    public float animationRate = 1;
    public float baseMovementSpeed = 3;
	protected float zScale = 1f;
    /// <summary>
    /// Resistances as they were in Awake. Restart restores them, and RunOverTimeEffects decays the
    /// raised values back toward them.
    /// </summary>
    protected float baseResistFreeze, baseResistStun;

	// Use this for initialization
    protected virtual void AssignAnimations() {
        fadingStates = new List<AnimationState>();
        speedM = 1f;
        animationAttack1Anticipation = animation["Attack1Anticipation"];
        animationAttack1 = animation["Attack1"];
        animationAttack2Anticipation = animation["Attack2Anticipation"];
        animationAttack2 = animation["Attack2"];
        animationAttackCloseAnticipation = animation["AttackCloseAnticipation"];
        animationAttackClose = animation["AttackClose"];
        animationMove = animation["Move"];
        animationIdle = animation["Idle"];
        animationDeath = animation["Death"];
        animationHurt = animation["Hurt"];

        currentState = animationIdle;

        if(animation["Speech"]!=null)
            animationSpeech = animation["Speech"];

        if(animation["CastSpell"]!=null){
            animationCastSpell = animation["CastSpell"];
            animationCastSpellAnticipation = animation["CastSpellAnticipation"];
        }

        AdjustAnimations();
    }

    /// <summary>
    /// Per-clip speed multipliers. RunAnimations advances each state's time by the step times its
    /// speed, so these scale clip tempo. Subclasses override this to retune them.
    /// </summary>
    protected virtual void AdjustAnimations() {
        animation["Attack1"].speed = 0.85f;
        animation["Attack2"].speed = 1f;
        animation["AttackClose"].speed = 1f;
        
        animationMove.speed = 1.5f;
        
        animationAttack1Anticipation.speed = 0.7f;
        animationAttack2Anticipation.speed = 0.65f;
        animationAttackCloseAnticipation.speed = 1.0f;
    }

    protected override void Awake()
    {
        base.Awake();
        AssignAnimations();
        
        // The original scale is kept because RunDying shrinks the Y scale and Restart puts it
        // back.
        yScale = transform.localScale.y;
        xScale = transform.localScale.x;
		zScale = transform.localScale.z;
        baseResistFreeze = resistFreeze;
        baseResistStun = resistStun;
        isSpeaker = false;
        dist = 1f;

        // Small starting velocity on both axes.
        xI = zI = 0.1f;
        // Coin value is 10, plus maxHealth times a random factor between 0 and 0.3 (0.2 and 0.1
        // times two rolls), plus a random integer from the treasure level up to, but not
        // including, three times it. Example: maxHealth 100, rolls 0.5 and 0.5, treasure level 2
        // and a Range result of 3 gives 10 + 15 + 3 = 28.
        coinsWorth = 10+(int)(maxHealth*(0.2f*UnityEngine.Random.value+0.1f*UnityEngine.Random.value)+UnityEngine.Random.Range(GameController.GetTreasureLevel(),GameController.GetTreasureLevel()*3));
        // Applies only when a skin is saved for the current hero type and the selected skin string
        // equals SkinDarkRanger_Armour1.
        if(P31Prefs.GetInt("Saved_Hero_Skin_" + Map.heroType, -1) > 0 && P31Prefs.GetString("Hero_Skin_" + Map.heroType) == SkinType.SkinDarkRanger_Armour1.ToString()) {
            
            //premium skin gives 33% more coins!
            coinsWorth = (int)Mathf.Ceil(coinsWorth * 1.33f);
        }
        // Health starts full, and maxDeathHealth follows maxHealth.
        maxDeathHealth = maxHealth;
        health = maxHealth;
    }
    
    //Only 1 item drop per greater minion
    public bool SetItemDrop() {
        // Returns true only on the first call. RunDying clears hasItem once the sack is dropped.
        if(hasItem)
            return false;
        
        hasItem = true;
        return true;
    }

	/// <summary>
	/// Requires hero to be set, because targetUnit is read immediately.
	/// </summary>
	protected override void Start () {
        // Each enemy gets its own think interval between 0.23 and 0.58 seconds.
        thinkCounterMovement = thinkRateMovement = 0.23f+UnityEngine.Random.value*0.35f;
		x = transform.position.x;
		z = transform.position.z;
        
		targetUnit = hero;
		xTarget = targetUnit.x;
		zTarget = targetUnit.z;
		
		map = SingletonLoader.GetMap();
        // With baseMovementSpeed 3, the speed falls between 1.8 and 2.6.
        movementSpeed = baseMovementSpeed*0.6f+0.8f*UnityEngine.Random.value;
        actionType = ActionType.Moving;
        PlayAnimation(animationMove);
   	}
	
    /// <summary>
    /// Re-initializes the enemy for another spawn. It registers with the map, restores the scale
    /// that dying shrank, restores base resistances and clears invulnerability and bezerk. The
    /// greeting volume is 0.8 minus 0.07 per unit of hero box distance, clamped to 0.07 to 0.4; at
    /// distance 8 that is 0.24.
    /// </summary>
    public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm){
        base.Restart(p, heroPoint, sPoint, swarm);
        
        if(map==null)
            map = SingletonLoader.GetMap();
        map.AddGreaterEnemy(this);

        PlayAnimation(animationMove);

		transform.localScale = new Vector3(xScale,yScale, zScale);
        y = 0f;
        
        //Play greeting, maybe
        if(map.IsEnemyInPlayableArea(x,z))
            PlaySound(SoundType.Greeting,Mathf.Clamp(0.8f-map.GetHeroMaxBoxDistance(x,z)*0.07f,0.07f, 0.4f));
        invulnerable = false;
        if(projectileController == null)
            projectileController = SingletonLoader.GetProjectileController();
        resistFreeze = baseResistFreeze;
        resistStun = baseResistStun;
        bezerk = false;
        
        //Prepare the facing angle immediately
        if(hero!=null) {
            targetUnit = hero;
            xTarget = hero.x;
            zTarget = hero.z;
        }
        
        // MoveTowardsTarget sets targetAngle and velocity, and facing then snaps to targetAngle so
        // the model starts turned without an animated spin.
        if(targetUnit != null) {
            MoveTowardsTarget();
            facingAngle=targetAngle;
            transform.eulerAngles = new Vector3(0,facingAngle,0);
        }
        
	    return true;
	}
	
	protected virtual void ClearTrails() {
        if(swipeLeft!=null)
            swipeLeft.ClearTrail();
        if(swipeRight!=null)
            swipeRight.ClearTrail();
        
	}
	
	/// <summary>
	/// Asks the swarm for more minions with arguments 5 and 9. It requires the Speech clip, because
	/// animationSpeech is only assigned when that clip exists.
	/// </summary>
	protected virtual void CallMoreMinions() {
        ClearTrails();
        PlaySound(SoundType.Speech,0.7f);
        swarm.CallMoreMinions(5,9);
		
        // Adds one second to the attack cooldown.
        attackDelayCounter++;
		// RunCallMinions returns the enemy to idle after this second.
		actionCounter = 1;
        actionType = ActionType.CallMinions;
        
        CrossfadeAnimation(animationSpeech,0.4f);
	}

    /// <summary>
    /// Close attack timing: a 0.3 s wind-up, then a swing window of attackTime*0.33, with counter
    /// ending the attack attackTime+0.15 s after the wind-up. attackAngle uses the xDiff and zDiff
    /// that ConsiderAttacking just computed.
    /// </summary>
    protected virtual void AttackClose () {
        PlaySound(SoundType.Attack);
        actionType = ActionType.Attacking;
        actionCounter = attackTime*0.33f;
        counter = attackTime+0.15f;
        
        // The same conversion used throughout this class, from a ground-plane direction through
        // Math.GetAngle to a Y rotation in degrees.
        attackAngle = (Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
        attackCount = 3;

        CrossfadeAnimation(animationAttackCloseAnticipation,0.15f);
        anticipationDelay = 0.3f;
    }
    /// <summary>
    /// Runs at the end of the close swing window. In bezerk mode, once the target has no health
    /// left, morale is reset.
    /// </summary>
    protected virtual void PerformAttackClose() {

		if(bezerk) {
            if(targetUnit.health<=0)
                ResetMorale();
        }
    }
    /// <summary>
    /// Base version with no projectile. It logs an error, idles for 0.1 s and sets magicCounter to
    /// 0.9, so with spellRate 3 the next try comes after 2.1 s spent in spell range. Subclasses
    /// override this.
    /// </summary>
    protected virtual void CastSpell() {
        Debug.LogError("No Projectile, Fail!");
        actionType = ActionType.Idle;
        actionCounter = 0.1f;
        CrossfadeAnimation(animationIdle,0.4f);
        magicCounter = 0.9f;
    }
	/// <summary>
	/// Normal attack with a 0.4 s wind-up. With the default attackTime of 0.2, the swing window
	/// lasts 0.2 s and counter ends the attack 0.4 s after the wind-up.
	/// </summary>
	protected virtual void Attack (){
        PlaySound(SoundType.Attack);
        actionType = ActionType.Attacking;
        actionCounter = attackTime;
        counter = attackTime+0.2f;
        
        xDiff = targetUnit.x-x;
		zDiff = targetUnit.z-z;
		
        attackAngle = (Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
        // Alternates 0 and 1. After a close attack (3), (3+1)%2 gives 0, so attack 1 plays next.
        attackCount = (attackCount+1)%2;
        if(attackCount==0){
            CrossfadeAnimation(animationAttack1Anticipation,0.15f);
            anticipationDelay = 0.4f;
        }
        else{
            CrossfadeAnimation(animationAttack2Anticipation,0.15f);
            anticipationDelay = 0.4f;
        }
		
    }

    /// <summary>
    /// Hook fired when the swing window of attack 1 or 2 runs out. It is empty here, so subclasses
    /// apply their hits.
    /// </summary>
    protected virtual void PerformAttack1() {
    }

    protected virtual void PerformAttack2() {

    }

    /// <summary>
    /// Returns true only when this hit kills. This overload records the hit angle but does not
    /// stagger or push.
    /// </summary>
    public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM) {
        lastAttackObject = attackObject;
        ReduceHealth(damageObject, damageM, true);
        attackedAngle = angle;
        if(health<=0) {
            Death();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Force is divided by weight twice. With weight 2, a force of 8 adds 2 to velocity. On a kill
    /// it returns Death's result and skips the particles and push.
    /// </summary>
    public override bool Damage(int damage, AttackObject attackObject, float xForce, float zForce) {
        lastAttackObject = attackObject;
        ReduceHealth(damage, true);
        if(health<=0)
            return Death();

        effectsController.MakeSlimeParticles(x, 0.5f, z, 1f,Vector3.up*6.5f,2f,8,bloodColor);
        xI+= xForce/weight/weight;
        zI+= zForce/weight/weight;
        return false;
    }

    /// <summary>
    /// Replaces velocity instead of adding to it. Example: speed 10, resistKnockBack 0.5, knockBack
    /// 1 and weight 2 give 10*0.5*1/2*0.2 = 0.5.
    /// </summary>
    public override bool Knock(DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle) {
        lastAttackObject = attackObject;
        xI=xSpeed*(1f-resistKnockBack)*damageObject.knockBack/weight*0.2f;
        zI=zSpeed*(1f-resistKnockBack)*damageObject.knockBack/weight*0.2f;
        ReduceHealth(damageObject, damageObject.damageM, true);
        attackedAngle = angle;
        if(health<=0)
            return Death();
        
        return false;
    }

    /// <summary>
    /// Velocity becomes the average of the current velocity and the given speed. This overload
    /// returns false in every case, including a kill, and only staggers through Hurt when the enemy
    /// survives.
    /// </summary>
    public override bool Knock (int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle) {
        lastAttackObject = attackObject;
        xI=xI/2f+xSpeed/2f;
        zI=zI/2f+zSpeed/2f;
	
        ReduceHealth(damage, true);
        attackedAngle = angle;
        if(health<=0) {
            Death();
        }
        else
            Hurt(0.3f,damage);
        return false;
    }
    
    /// <summary>
    /// Each stun raises resistStun by the stun amount. RunOverTimeEffects lowers it by 0.6 per
    /// second back to base. This overload also plays the hurt animation and sound.
    /// </summary>
    public override void Stun (float stun, string text) {
        base.Stun(stun, text);
        resistStun+=stun;
        CrossfadeAnimation(animationHurt,0.3f);
        PlaySound(SoundType.Hurt);
        CancelProjectile();
    }
	
    public override void Stun (float stun) {
        base.Stun(stun);
        resistStun+=stun;
        CancelProjectile();
    }
	
    /// <summary>
    /// Empty override: panic has no effect on this enemy.
    /// </summary>
    public override void Panic () {
        
    }

    /// <summary>
    /// resistFreeze rises by (1-slowM)*1.5. Example: slowM 0.4 adds 0.9, which decays at 0.12 per
    /// second, taking 7.5 s.
    /// </summary>
    public override void Freeze (float slowM) {
        base.Freeze(slowM);
        resistFreeze+= (1f-slowM)*1.5f;
    }
    
    /// <summary>
    /// Only a living, vulnerable enemy is pushed. It staggers for 0.3 s and gains force/weight in
    /// velocity.
    /// </summary>
    public override void Push(float xForce, float zForce) {
        if(health>0 && !invulnerable) {
            actionType = ActionType.Hurt;
            ClearTrails();
            PlayHurtAnimation();
            actionCounter = 0.3f;
            xI+=xForce/weight;
            zI+=zForce/weight;
        }
    }

    public override void Bounce() {
        // Off ground by the -0.1 margin, the enemy starts falling. Health is zeroed and it becomes
        // invulnerable, and RunFalling handles the rest.
        if(actionType != ActionType.Dying && !map.IsPointOnGround(x,z,-0.1f)) {
            health = 0;
            actionType = ActionType.Falling;
            CrossfadeAnimation(animationMove,0.2f);
            yI = 0;
            CancelProjectile();
            invulnerable = true;
        }
    }
	
	/// <summary>
	/// Decides whether a hit staggers. A stunned enemy ignores it, but the particles play for any
	/// other state.
	/// </summary>
	protected override void Hurt (float stun, int damage){
        
        if(actionType == ActionType.Stunned)
            return;
		
        effectsController.MakeSlimeParticles(x, 0.5f, z , 1.3f,Vector3.up*6.5f,2f,8,bloodColor);
        
        // Because && binds tighter than ||, this passes either on a 50% roll when not attacking or
        // in a special move and the damage is at least damageResist, or whenever damage exceeds
        // ten times damageResist, in any state.
        if(actionType != ActionType.SpecialMove1 && actionType != ActionType.SpecialMove2 && actionType != ActionType.Attacking && UnityEngine.Random.value < 0.5f && damageResist <= damage || damage > damageResist*10f) {
            // A negative stun or knockback resistance always staggers, and in that case
            // damageResist is not raised.
            if(resistStun <0 || resistKnockBack<0) {
                CancelProjectile();
                ClearTrails();
                PlaySound(SoundType.Hurt);
                PlayHurtAnimation();
                actionType = ActionType.Hurt;
                // Stagger length. Example: damage 20, damageResist 5, resistStun 0.2, maxHealth
                // 100 and stun 0.3 give 15*0.8/100 + 0.3*0.8 = 0.36 s.
                actionCounter = (damage-damageResist)*(1f-resistStun)/(maxHealth)+stun*(1f-resistStun);
            }
            else if(resistStun*2f < stun || UnityEngine.Random.value>resistStun) {
                ClearTrails();
                PlayHurtAnimation();
                PlaySound(SoundType.Hurt);
                actionType = ActionType.Hurt;
                actionCounter = (damage-damageResist)*(1f-resistStun)/(maxHealth)+stun*(1f-resistStun);
                // Each stagger raises damageResist by the damage, so rapid hits stagger less often
                // until Update decays it.
                damageResist+=damage;
                counter = actionCounter+0.3f;
                hurtsCount++;
                CancelProjectile();
                // After hurtsUntilTougher staggers, the resistance triples and then decays at
                // damageResistLossM per second down to minDamageRestist.
                if(hurtsCount>=hurtsUntilTougher) {
                    hurtsCount = 0;
                    damageResist*=3f;
                }
            }
        }
    }
    
    /// <summary>
    /// Hook called when a stun, stagger or fall must abort a spell or projectile in progress. It is
    /// empty here.
    /// </summary>
    protected virtual void CancelProjectile() {

    }
	
	/// <summary>
	/// Overridable so subclasses can pick their own hurt clip or fade.
	/// </summary>
	protected virtual void PlayHurtAnimation() {
        CrossfadeAnimation(animationHurt,0.18f);
	}
	
	/// <summary>
	/// Empty hook for subclasses.
	/// </summary>
	protected virtual void Gib() {
        
        
	}
	
    /// <summary>
    /// maxHealth/4 is integer division. Example with a swarm of level 4 and maxHealth 90: (int)(5 +
    /// 6 + 22) = 33, then clamped by the swarm. Without a swarm it is 15 + 22 = 37.
    /// </summary>
    public override int CalculateExperience(Swarm enemySwarm) {
        if(enemySwarm!=null)
            return enemySwarm.ClampExperience((int)(5f+enemySwarm.level*1.5f+maxHealth/4));
        else
            return 15+maxHealth/4;
    }

    protected override void GivePlayerExperience() {
        // Death and RunFalling both call this, and the flag makes the award happen once. The same
        // amount is taken from the swarm's pool.
        if(!experienceGiven) {
            int xp = CalculateExperience(swarm);
            hero.AddExperience(xp);
            if(swarm!=null)
                swarm.RemoveExperience(xp);
            experienceGiven = true;
        }    
	}
	
    /// <summary>
    /// Re-enables the current clip, which is driven manually rather than by normal playback.
    /// </summary>
    public override void Resume() {
        base.Resume();
        currentState.enabled = true;
    }

    /// <summary>
    /// Always returns true. The enemy becomes invulnerable, slides for counter = 2.8 s, then sinks
    /// in RunDying. Rewards wait for dyingCounter = 0.55 s.
    /// </summary>
    public override bool Death() {
        base.Death();
        PlaySound(SoundType.Death);
        GivePlayerExperience();
        
        actionType = ActionType.Dying;
        animationRate = 0.066f;
        invulnerable = true;
        actionCounter = 6f;
        CrossfadeAnimation(animationDeath,0.3f);
        counter = 2.8f;

        // Taken off both map lists immediately, so map queries no longer see it while the body
        // plays out.
        map.RemoveEnemy(this);
        map.RemoveGreaterEnemy(this);
        ResetOverTimeEffects();
        dyingCounter = 0.55f;
        
        return true;
    }
    
    public override void Deactivate() {
        base.Deactivate();
        map.RemoveGreaterEnemy(this);
    }
    
    /// <summary>
    /// Uses the speech clips when there are any, and falls back to the attack clips otherwise.
    /// </summary>
    protected virtual void PlaySpeech(float pitch, float time) {
        if(enemySounds!=null) {
            if(enemySounds.speech!=null && enemySounds.speech.Length>0)
                sound.PlaySoundSpeech(enemySounds.speech, 0.8f,pitch,time);
            else if(enemySounds.attacks.Length>0)
                sound.PlaySoundSpeech(enemySounds.attacks, 0.8f,pitch,time);
        }
    }
    
    /// <summary>
    /// Turns instantly to face the target, which defaults to the hero, and runs speech for nine
    /// seconds through RunSpeech.
    /// </summary>
    protected override void StartSpeech() {
        base.StartSpeech();
        
        if(targetUnit==null)
            targetUnit = hero;
        
        xDiff = targetUnit.x-x;
		zDiff = targetUnit.z-z;
        facingAngle=(Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
        transform.eulerAngles = new Vector3(0,facingAngle,0);
		
        // Total speech time; RunSpeech returns to idle when it runs out.
        actionCounter = 9;
        
        targetingUnit = true;
        
        PlayAnimation(animationIdle);
        PlaySpeechAnimation();
    }
    
    protected virtual void PlaySpeechAnimation(){
        CrossfadeAnimation(animationSpeech,0.5f);
    }
    
    /// <summary>
    /// Only the speaker produces audio. The others just count down actionCounter with it.
    /// </summary>
    protected virtual void RunSpeech() {
        actionCounter-=t;
        if(isSpeaker) {
            animationIncrement = t;
            // counter first delays the boss text; word playback only begins once it has run out.
            if(counter>0) {
                counter-=t;
                if(counter<=0) {
                    swarm.ShowBossText();
                }
            }
            else {
                // speechCounter spaces words. On each word, pitch drifts by speechPitchI and
                // speechWordCount drops by one.
                speechCounter-=t;
                if(speechCounter <=0) {
                    speechPitch+=speechPitchI;
                    speechWordCount-=1;
                    // Near the end, within one and a half word times, a long word at pitch 0.8 is
                    // played.
                    if(actionCounter<=speechWordTime*1.5f){
                        PlaySpeech(0.8f, speechWordTime*2);
                        speechCounter+=speechWordTime*2;
                    }
                    else if(speechWordCount<=1 && UnityEngine.Random.value>0.4f+speechWordCount*0.3f) {
                        speechWordCount = 3;
                        speechCounter+=speechWordTime+0.2f;
                        PlaySpeech(speechPitch, speechWordTime);
                        // New phrase pitch is between 0.94 and 1.14. Below 1 it rises by 0.08 per
                        // word over two words; otherwise it falls by 0.17.
                        speechPitch = 0.94f+UnityEngine.Random.value*0.2f;
                        if(speechPitch<1) {
                            speechWordCount = 2;
                            speechPitchI = 0.08f;
                        }
                        else
                            speechPitchI = -0.17f;
                    }                    
                    else {
                        // Ordinary words last 0.75 to 1.25 word times, and the clip is cut 0.05 s
                        // before the next word.
                        speechCounter+=speechWordTime*(0.75f+0.5f*UnityEngine.Random.value);
                        PlaySpeech(speechPitch, speechCounter-0.05f);
                    }
                }
            }
        }
        
        // Speech ends: the enemy is vulnerable again and idles for 2 s.
        if(actionCounter<=0) {
            invulnerable = false;
            actionType = ActionType.Idle;
            actionCounter = 2;
            isSpeaker = false;
            CrossfadeAnimation(animationIdle,0.5f);
        }
    }
    
    /// <summary>
    /// Coins always drop. Then, with a 33% roll or when the hero has under 5 health, a potion
    /// drops: health if the target is below a quarter of its max health (integer division),
    /// otherwise from the nine-way table with 1/9 damage, 5/9 health and 3/9 energy. If no potion
    /// roll happens, an ankh drops 80% of the time when the hero has none and the map allows it.
    /// </summary>
    protected virtual void MakeDeathReward(Direction nextDirection) {
        // The coin layout may change nextDirection, which the caller passed by value.
        map.MakeCoinsNearby((int)(x),(int)(z),x,z, coinsWorth, ref nextDirection);
        if(UnityEngine.Random.value<0.33f||hero.health<5) {
            if(targetUnit!=null&&targetUnit.health<targetUnit.maxHealth/4)
                map.MakePotion(x,0.5f,z, PotionType.Health);
            else {
                // Random.Range with integers excludes the upper bound, so the result is 0 to 8.
                switch(UnityEngine.Random.Range(0,9)) {
                case 0:
                    map.MakePotion(x,0.5f,z, PotionType.Damage);
                    break;
                case 1:
                    map.MakePotion(x,0.5f,z, PotionType.Health);
                    break;
                case 2:
                    map.MakePotion(x,0.5f,z, PotionType.Health);
                    break;
                case 3:
                    map.MakePotion(x,0.5f,z, PotionType.Health);
                    break;
                case 4:
                    map.MakePotion(x,0.5f,z, PotionType.Health);
                    break;
                case 5:
                    map.MakePotion(x,0.5f,z, PotionType.Health);
                    break;
                case 6:
                    map.MakePotion(x,0.5f,z, PotionType.Energy);
                    break;
                case 7:
                    map.MakePotion(x,0.5f,z, PotionType.Energy);
                    break;
                case 8:
                    map.MakePotion(x,0.5f,z, PotionType.Energy);
                    break;
                default:
                    break;
                }
            }
        }
        else if(UnityEngine.Random.value<0.8f && !hero.HasAnkh() && map.CanDropAnkh(x,z)) {
            map.MakeAnkh(x,0.5f,z);
        }    
    }
    
	/// <summary>
	/// Velocity is damped by 8 per second.
	/// </summary>
	protected virtual void RunDying() {
        xI *= 1f-t*8f;
        zI *= 1f-t*8f;
        // Rewards and the item sack drop once dyingCounter passes zero.
        if(dyingCounter>0) {
            dyingCounter-=t;
            if(dyingCounter<=0) {
                // Integer range, so the result is 1 to 8.
                Direction nextDirection = (Direction)UnityEngine.Random.Range(1,9);
                MakeDeathReward(nextDirection);
        
                if(hasItem) {
                    hasItem = false;
                    map.MakeSwagSackNearby((int)x,(int)z,x,z,ref nextDirection);
                }
            }
            
            // On the first dying frame, the enemy leaves its swarm and the reference is cleared so
            // this runs once.
            if(swarm!=null) {
                swarm.RemoveEnemy(this);
                swarm = null;
            }
        }
        // While counter lasts, the body slides with wall collision only.
        counter =counter-t;
        if(counter<=0){
            // Then it sinks by 0.3 per second and shrinks its Y scale by 0.03 per second.
            y-=0.3f*t;
            transform.localScale = new Vector3(transform.localScale.x,transform.localScale.y-t*0.03f, transform.localScale.z);
            // Deactivates below 30% of the original height. From scale 1 that takes about 23 s of
            // shrinking.
            if(transform.localScale.y < yScale*0.3f) {
                Deactivate();
                gameObject.SetActiveRecursively(false);
            }
        }
		else
			RunMovementIgnoreOthers();
	}

	/// <summary>
	/// Converts velocity into this frame's step. Only when an axis speed is above 0.4 is the step
	/// clipped against other greater enemies; walls are always applied.
	/// </summary>
	protected virtual void RunMovement() {
		xIT = xI*t;
		zIT = zI*t;
		if(map!=null) {
            if(Mathf.Abs(xI)>0.4f||Mathf.Abs(zI)>0.4f)
                map.ConstrainGreaterEnemyVelocityToOthers(ref xIT,ref zIT, x,z, radius, this);

            // Reset before the wall query, so the flags describe this frame only.
            xConstrained = false;
            zConstrained = false;
            map.ConstrainVelocityToWalls(ref xIT,ref zIT, x,z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
            //The next two are to increase wall running
            if(xConstrained && !zConstrained) {
                // When one axis is blocked, 30% of the blocked amount is added to the other axis
                // in its current direction. Example: blocked x of 0.1 and a z step of 0.02 give
                // 0.05. Unity's Mathf.Sign returns 1 for zero, so a zero step is pushed positive.
                zIT+=Mathf.Sign(zIT)*Mathf.Abs(xConstrainedAmount)*0.3f;
            }
            else if(zConstrained && !xConstrained) {
                xIT+=Mathf.Sign(xIT)*Mathf.Abs(zConstrainedAmount)*0.3f;
            }
        }
        else {
            // Without a map the step is applied unclipped while the map is fetched for the next
            // frame.
            map = SingletonLoader.GetMap();
        }
		x += xIT;
		z += zIT;
	}
	
	/// <summary>
	/// Wall-only movement, used by the dying slide.
	/// </summary>
	protected void RunMovementIgnoreOthers() {
		xIT = xI*t;
		zIT = zI*t;
		if(map!=null) {
            map.ConstrainVelocityToWalls(ref xIT,ref zIT, x,z, radius);
        }
        else {
            map = SingletonLoader.GetMap();
        }
		x+=xIT;
		z+=zIT;
	}
	
    protected virtual void RunFalling() {
        // Horizontal speed is damped by 15 per second and gravity is 24 units per second squared.
        float falOff = t*15f;
        xI *= 1f-falOff;
        zI *= 1f-falOff;
        x+=xI*t;
        z+=zI*t;
        yI-=24f*t;
        
        if(yI > -2.7f) {
            y+=yI*t;
            if(yI <= -2.7f) {
                if(map.IsTileWater((int)x, (int)z)) {
                    effectsController.MakeSplash(x, -2.94f, z, 1, map.waterColor);
                    effectsController.MakePoofSplashEffect(x,-2.95f,z, 4,UnityEngine.Random.value*360,0.4f+radius,map.foamColor,EffectType.Foam);
                }
            }
        }
        else{
            y+=yI*t;
            // Starting from yI = 0 in Bounce, this is reached after about 0.29 s. The enemy is
            // then counted dead, given XP once and deactivated.
            if(yI<-7) {
                health = 0;
                // The death is registered only while the object is still active.
                if(gameObject.active) {
                    map.RegisterDeath();
                    Scoring.RegisterEnemyDeath(this);
                }
                PlaySound(SoundType.Death);
                GivePlayerExperience();

                Deactivate();
            }
        }
    }
    
    /// <summary>
    /// A small positive trail time makes the trail start being iterated as the swing clip begins.
    /// </summary>
    protected virtual void AnimateAttack1() {
        if(swipeRight!=null)
            swipeRight.time = 0.0667f;
        PlayAnimation(animationAttack1);
    }
    
    protected virtual void AnimateAttack2() {
        if(swipeRight!=null)
            swipeRight.time = 0.0667f;
        PlayAnimation(animationAttack2);
    }
    
	protected virtual void AnimateAttackClose() {
        PlayAnimation(animationAttackClose);
    }

	/// <summary>
	/// Per-frame hook for a close attack after its wind-up. It is empty here.
	/// </summary>
	protected virtual void RunAttackClose() {

	}

    /// <summary>
    /// Brakes by 8 per second. When actionCounter runs out, MoveTowardsTarget resumes the chase or
    /// starts a retreat.
    /// </summary>
    protected virtual void RunIdle() {
        animationIncrement = t;
        xI*=1f-t*8f;
        zI*=1f-t*8f;
        actionCounter-=t;
        if(actionCounter<=0) 
            MoveTowardsTarget();
    }
    
    /// <summary>
    /// Three phases scaled by speedM, so slows lengthen attacks: the wind-up, then the swing window
    /// on actionCounter, then counter until FinishAttacking. With attackTime 0.2 a normal attack
    /// takes 0.4 + 0.4 = 0.8 s at speedM 1.
    /// </summary>
    protected virtual void RunAttack () {
        // About ten animation substeps per frame, so trails get sampled smoothly.
        animationIncrement = t*0.11f;
        xDiff=targetUnit.x-x;
		zDiff=targetUnit.z-z;
        xI*=1f-t*15f;
        zI*=1f-t*15f;
        // When the wind-up ends, the swing clip for attackCount starts.
        if(anticipationDelay>0) {
            anticipationDelay-=t*speedM;
            if(anticipationDelay <= 0) {
                if(attackCount==0)
                    AnimateAttack1();
                else if(attackCount==1)
                    AnimateAttack2();
                else if(attackCount==3)
                    AnimateAttackClose();
            }
        }
        else {
            // Trails grow during the swing. When the window closes, the Perform hook fires once.
            if(actionCounter>0) {
                RunAttackingSwipes();
                actionCounter-=t*speedM;
                if(actionCounter <= 0) {
                    // Starts the cooldown that ConsiderAttacking checks before the next attack.
                    attackDelayCounter = attackDelay;
                    if(attackCount==0)
                        PerformAttack1();
                    else if(attackCount==1)
                        PerformAttack2();
                    else if(attackCount==3)
                    	PerformAttackClose();
                }
            }
            // counter only runs after the wind-up, so it measures time from the start of the
            // swing.
            if(attackCount == 3)
                RunAttackClose();
            counter-=t*speedM;
			if(counter<=0) 
				FinishAttacking();
		}
	}
	
	/// <summary>
	/// Trail length grows by 0.8 per second until 0.2 s of swing remain, then eases toward the
	/// remaining actionCounter at rate 5 per second.
	/// </summary>
	protected virtual void RunAttackingSwipes() {
        if(swipeRight!=null) {
            if(actionCounter<0.2f)
                swipeRight.time = swipeRight.time*(1f-t*5f)+actionCounter*t*5f;
            else
                swipeRight.time+=t*0.8f;
        }
        if(swipeLeft!=null) {
            if(actionCounter<0.2f)
                swipeLeft.time = swipeLeft.time*(1f-t*5f)+actionCounter*t*5f;
            else
                swipeLeft.time+=t*0.8f;
        }
	}
	
	/// <summary>
	/// Shrinks trail time to zero at one unit per second.
	/// </summary>
	protected virtual void RunAttackingSwipesEnd() {
        if(swipeRight!=null && swipeRight.time>0) {
            swipeRight.time-=t;
            if(swipeRight.time<=0)
                swipeRight.time = 0;
        }
        if(swipeLeft!=null && swipeLeft.time>0) {
            swipeLeft.time-=t;
            if(swipeLeft.time<=0)
                swipeLeft.time = 0;
        }
	}
	
	/// <summary>
	/// Zeroed think counters make the first moving frame after the 0.4 s idle call Think at once.
	/// </summary>
	protected virtual void FinishAttacking() {
        thinkCounter = 0;
        thinkCounterMovement = 0;
        actionType = ActionType.Idle;
        CrossfadeAnimation(animationIdle,0.23f);
        actionCounter = 0.4f;
	}

    protected virtual void RunSpecialMove1() {
        
    }
    
    protected virtual void RunSpecialMove2() {
            
    }
    
    /// <summary>
    /// Returns to idle once the call-minions time runs out.
    /// </summary>
    protected virtual void RunCallMinions(){
        actionCounter-=t;
        if(actionCounter<=0) {
            CrossfadeAnimation(animationIdle,0.3f);
            actionCounter = 0.3f;
            actionType = ActionType.Idle;
        }
    }
    
    protected virtual void RunCastSpell(){
        
    }
    
    /// <summary>
    /// A dead enemy calls Death. Leaving the playable area deactivates it only when
    /// canDeactivateWhenOutsideView is set.
    /// </summary>
    protected override void CheckPosition() {
        if(health<=0)
            Death();
        if(!map.IsEnemyInPlayableArea(x,z) && canDeactivateWhenOutsideView)
            Deactivate();
    }
    
    /// <summary>
    /// Retreats only when the target is more than 9 units ahead on both positive x and z, and the
    /// hero's box distance from startPoint divided by the swarm's multiplier exceeds 16. Otherwise
    /// it refreshes xDiff and zDiff for MoveTowardsTarget.
    /// </summary>
    protected virtual void ConsiderRetreating() {
        if(xDiff>9 && zDiff > 9 && swarm!=null && map.GetHeroMaxBoxDistance(startPoint.x, startPoint.z)/swarm.retreatRangeMultiplier > 16) {
            targetPoint = startPoint;
            actionType = ActionType.Retreating;
            CrossfadeAnimation(animationMove, 0.2f);
            thinkCounter = 0.001f;
        }
        else {
            targetingUnit = true;
            xDiff=targetUnit.x-x;
		    zDiff=targetUnit.z-z;
        }
    }
    
    protected virtual void ConsiderAttacking() {
        // Spell time accumulates only while the target is between attackRange and 11 units away.
        if(canCastSpell && dist<11f && dist > attackRange) {
            magicCounter+=t;
            if(magicCounter>spellRate) {
                magicCounter-=spellRate;
                CastSpell();
            }
        }
        // Within twice the attack range, the target position and distance are refreshed.
        if(dist<attackRange*2f) {
            xTarget = targetUnit.x;
            zTarget = targetUnit.z;
            xDiff=xTarget-x;
            zDiff=zTarget-z;
            dist=Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);
            // Within 85% of the range the enemy brakes by 6 per second.
            if(dist<attackRange && dist < attackRange*0.85f) {
                xI*=1f-t*6f;
                zI*=1f-t*6f;
                // Moves facingAngle by 360 so it lies within 180 of targetAngle. Example: 350
                // against 10 becomes -10, a 20 degree gap.
                if(facingAngle -targetAngle < -180)
                    facingAngle+=360;
                if(facingAngle -targetAngle > 180)
                    facingAngle-=360;
                // It attacks only when facing within 25 degrees. Otherwise thinkCounterMovement =
                // 0 forces Think on the next frame.
                if(Mathf.Abs(targetAngle-facingAngle)<25) {
                    if(attackDelayCounter<=0)  {
                        // Example: attackRange 2 and radius 0.3 give a close attack under 1.05
                        // units and a normal attack between 1.05 and 1.7.
                        if(dist < radius+0.75f)
                            AttackClose();
                        else
                            Attack ();
                    }
                    else {
                        // Cooldown still running: it idles for attackDelay, then RunIdle resumes
                        // the chase.
                        actionType = ActionType.Idle;
                        actionCounter = attackDelay;
                        CrossfadeAnimation(animationIdle,0.3f);
                    }
                }
                else
                    thinkCounterMovement = 0;
            }
        }
    }
    
    /// <summary>
    /// Steers toward xTarget and zTarget, or toward targetPoint when not chasing a unit. Velocity
    /// is set at full speed only when heading is close enough; otherwise the enemy brakes and turns
    /// in place. Finally movementAngle turns toward targetAngle at turnSpeed, so a 90 degree turn
    /// at 130 takes about 0.7 s.
    /// </summary>
    protected virtual void CalculateMovement() {
        if(targetingUnit){
            xDiff = xTarget-x;
            zDiff = zTarget-z;
            targetAngle=(Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
                        
            // Moves movementAngle by 360 so the 35 degree check compares the shorter way round.
            if(movementAngle -targetAngle < -180)
                movementAngle+=360;
            if(movementAngle -targetAngle > 180)
                movementAngle-=360;
            
            // Runs only outside 85% of attack range and within 35 degrees of the target, so wide
            // turns are taken slowly.
            if(dist > attackRange*0.85f && Mathf.Abs(targetAngle-movementAngle)<35) {
                Vector2 newMoveAngle = Math.Point2OnCircle(movementAngle*Mathf.PI/180f, movementSpeed*speedM);
                xI = newMoveAngle.x;
                zI = newMoveAngle.y;
                // Near the target the body turns gradually at turnSpeed. Farther away, it faces
                // the velocity direction directly.
                if(dist < attackRange*1.3f) {
                    if(facingAngle -movementAngle < -180)
                        facingAngle+=360;
                    if(facingAngle -movementAngle > 180)
                        facingAngle-=360;
                    if(movementAngle>facingAngle+turnSpeed*t)
                        facingAngle+=turnSpeed*t;
                    else if(movementAngle<facingAngle-turnSpeed*t)
                        facingAngle-=turnSpeed*t;
                    else
                        facingAngle = movementAngle;
                }
                else
                    facingAngle = Math.GetAngle(-xI,zI)/Mathf.PI*180f-90;
            }
            else {
                // Inside range or off heading, it brakes by 5 per second and turns facing toward
                // the target.
                xI*=1f-t*5f;
                zI*=1f-t*5f;
                if(facingAngle -targetAngle < -180)
                    facingAngle+=360;
                if(facingAngle -targetAngle > 180)
                    facingAngle-=360;
                if(targetAngle>facingAngle+turnSpeed*t)
                    facingAngle+=turnSpeed*t;
                else if(targetAngle<facingAngle-turnSpeed*t)
                    facingAngle-=turnSpeed*t;
                else
                    facingAngle = targetAngle;
            }
        }
        else {
            // Walks toward targetPoint while more than 1 unit away on both axes, then brakes and
            // idles. Facing eases toward movementAngle.
            xDiff = targetPoint.x-x;
            zDiff = targetPoint.z-z;
            targetAngle=(Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
            // Both axes must exceed 1. Being within 1 on either axis counts as arrived.
            if(Mathf.Abs(xDiff) > 1f && Mathf.Abs(zDiff) > 1f) {
                if(movementAngle -targetAngle < -180)
                    movementAngle+=360;
                if(movementAngle -targetAngle > 180)
                    movementAngle-=360;
                if(Mathf.Abs(targetAngle-movementAngle)<45) {
                    Vector2 newMoveAngle = Math.Point2OnCircle(movementAngle*Mathf.PI/180f, movementSpeed*speedM);
                    xI = newMoveAngle.x;
                    zI = newMoveAngle.y;
                }
            }
            else {
                xI*=1f-t*5f;
                zI*=1f-t*5f;
                CrossfadeAnimation(animationIdle,0.3f);
                actionCounter = 0.4f+UnityEngine.Random.value*0.5f;
            }
            facingAngle = Mathf.LerpAngle(facingAngle,movementAngle,t*2);
        }
        // Shared final turn of movementAngle toward targetAngle by at most turnSpeed*t.
        if(targetAngle>movementAngle+turnSpeed*t)
            movementAngle+=turnSpeed*t;
        else if(targetAngle<movementAngle-turnSpeed*t)
            movementAngle-=turnSpeed*t;
        else
            movementAngle = targetAngle;
    }
    
    /// <summary>
    /// Chooses the steering point on the think timer, and refreshes dist for the rest of the frame.
    /// </summary>
    protected virtual void Think() {
        if(targetingUnit) {
            xDiff = targetUnit.x-x;
            zDiff = targetUnit.z-z;
            dist=Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);
            // Moves targetAngle by 360 so it lies within 180 of movementAngle before the 35 degree
            // test.
            if(targetAngle -movementAngle < -180)
                targetAngle+=360;
            if(targetAngle -movementAngle > 180)
                targetAngle-=360;
            // Within attack range it aims at the target itself.
            if(dist < attackRange) {
                xTarget = targetUnit.x;
                zTarget = targetUnit.z;
            }
            else if(Mathf.Abs(targetAngle-movementAngle)<35) {
                if(dist > 0) {
                    // Aims at a point short of the target by attackRange minus half the radius.
                    // Example: self at (0,0), target at (10,0), attackRange 2 and radius 0.4 give
                    // an xTarget of 8.2.
                    xTarget = targetUnit.x-xDiff/dist*(attackRange-radius*0.5f);
                    zTarget = targetUnit.z-zDiff/dist*(attackRange-radius*0.5f);
                }
                else {
                    // At zero distance there is no direction, so a random point within attackRange
                    // in the positive x and z directions is used.
                    xTarget = x+UnityEngine.Random.value*attackRange;
                    zTarget = z+UnityEngine.Random.value*attackRange;
                }
            }
            else {
                // When the heading is off by more than 35 degrees, it aims straight at the target.
                if(dist>0) {
                    xTarget = targetUnit.x;
		            zTarget = targetUnit.z;
                }
                else {
                    xTarget = x;
		            zTarget = z;
                }
                
            }
        }
        else {
            // A point target is used as it is.
            xDiff = targetPoint.x-x;
            zDiff = targetPoint.z-z;
            dist=Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);
            xTarget = targetPoint.x;
            zTarget = targetPoint.z;
        }

    }
    
    
    /// <summary>
    /// Walks back to targetPoint until within 3.1 radii on both axes, then idles for 0.3 to 0.5 s.
    /// Turning uses a fixed 130 degrees per second, and facing follows closely with a lerp rate of
    /// 15.
    /// </summary>
    protected virtual void CalculateMovementRetreating() {
        xDiff = targetPoint.x-x;
        zDiff = targetPoint.z-z;
        targetAngle=(Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
        // Either axis still beyond 3.1 radii keeps it moving.
        if(Mathf.Abs(xDiff) > radius*3.1f || Mathf.Abs(zDiff) > radius*3.1f){
            if(movementAngle -targetAngle < -180)
                movementAngle+=360;
            if(movementAngle -targetAngle > 180)
                movementAngle-=360;
            if(Mathf.Abs(targetAngle-movementAngle)<45) {
                Vector2 newMoveAngle = Math.Point2OnCircle(movementAngle*Mathf.PI/180f, movementSpeed*speedM);
                xI = newMoveAngle.x;
		        zI = newMoveAngle.y;
                facingAngle = Mathf.LerpAngle(facingAngle,movementAngle,t*15);
            }
        }
        else {
            xI*=1f-t*5f;
            zI*=1f-t*5f;
            CrossfadeAnimation(animationIdle,0.3f);
            actionCounter = 0.3f+UnityEngine.Random.value*0.2f;
            actionType = ActionType.Idle;
        }
        if(targetAngle>movementAngle+130*t)
            movementAngle+=130*t;
        else if(targetAngle<movementAngle-130*t)
            movementAngle-=130*t;
        else
            movementAngle = targetAngle;
    }
	
    /// <summary>
    /// Retreat counterpart of Think: targetPoint is both the steering point and the distance
    /// reference.
    /// </summary>
    protected virtual void ThinkRetreat() {
        xDiff = targetPoint.x-x;
        zDiff = targetPoint.z-z;
        dist=Mathf.Sqrt(xDiff*xDiff+zDiff*zDiff);
        xTarget = targetPoint.x;
        zTarget = targetPoint.z;
    }
	
    /// <summary>
    /// External retreat order. A dead, dying or invulnerable enemy ignores it.
    /// </summary>
    public override void Retreat() {
        if(health>0 && actionType != ActionType.Dying && !invulnerable) {
            actionType = ActionType.Retreating;
            targetPoint = startPoint;
            CrossfadeAnimation(animationMove, 0.2f);
            thinkCounter = 0.001f;
        }
    }

    /// <summary>
    /// Hard switch: every fading state is disabled and dropped, and the new state starts at full
    /// weight from time 0, with no blend.
    /// </summary>
    protected void PlayAnimation(AnimationState state) {
        if(state == null) {
            Debug.LogError("State is null");
        }
        for(int i = 0; i < fadingStates.Count; i++) {
            fadingStates[i].weight = 0;
            fadingStates[i].enabled = false;
        }
        fadingStates.Clear();
        currentState.enabled = false;
        currentState.weight = 0;

        currentState = state;
        currentState.weight = 1f;
        currentState.time = currentStateTime = 0;
        currentState.enabled = true;
    }

    /// <summary>
    /// A state that is still fading out is moved back to current and keeps its weight and time, so
    /// it fades back in from where it was. Otherwise the old current state joins fadingStates, and
    /// the new one starts at weight 0 and time 0 and fades in over fadeTime.
    /// </summary>
    protected void CrossfadeAnimation(AnimationState state, float fadeTime) {
        if(state == null) {
            Debug.LogError("State is null");
        }
        // Requesting the current state again does nothing, so the fade time is not changed either.
        if(currentState == state)
            return; // already playing this animation, blending with itself would add fade stuttering

        // One fade time shared by every fade, so a new crossfade also retimes states that are
        // still fading out.
        animationFadeTime = fadeTime;
        
        for(int i = 0; i < fadingStates.Count; i++) {
            if(state.name == fadingStates[i].name) {
                fadingStates.RemoveAt(i);
                fadingStates.Add(currentState);
                currentState = state;
                // not fading in it, we cannot 'retake' a faded out animation, that requires calling set manally
                //but we can remove it, and fade it back in
                
                return;
            }
        }
        fadingStates.Add(currentState);

        currentState = state;
        
        currentState.weight = 0;
        currentState.time = currentStateTime = 0;
        currentState.enabled = true;
    }

    /// <summary>
    /// Weight drops by step/fadeTime. Example: fade 0.2 with step 0.02 takes ten steps. It returns
    /// true once the state is disabled, so the caller drops it.
    /// </summary>
    protected bool FadeOutAnimation(AnimationState state, float aI) {
        state.weight -= aI/animationFadeTime;
        state.time += aI * state.speed;
        if(state.weight <= 0) {
            state.enabled = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises weight by step/fadeTime, clamped to 0 to 1, and advances the state's own time.
    /// </summary>
    protected void FadeInAnimation(AnimationState state, float aI) {
        state.weight = Mathf.Clamp(state.weight+aI/animationFadeTime, 0f, 1f);
        state.time += aI * state.speed;//sync speed changes
    }

    /// <summary>
    /// Fades in the current state and drives its time from currentStateTime.
    /// </summary>
    protected void FadeInCurrentState(float aI) {
        currentState.weight = Mathf.Clamp(currentState.weight+aI/animationFadeTime, 0f, 1f);
        currentStateTime += aI * currentState.speed;//sync speed changes
        currentState.time = currentStateTime;
    }

    private void ContinueAnimation(AnimationState state, float aI) {
        state.time += aI * state.speed;
    }
	
    /// <summary>
    /// Runs after Update. Each substep fades states, fades in the current one, samples the pose and
    /// iterates trails at an interpolated time inside the frame. The model's rotation is set once
    /// per frame, eased toward facingAngle at 10*speedM per second.
    /// </summary>
    protected void RunAnimations() {
        if(t>0.0f) {
            float preMovementAngle = transform.eulerAngles.y;
            // The rotation target is computed before the loop and applied after it.
            float targetMovementAngle = Mathf.LerpAngle(transform.eulerAngles.y,facingAngle,t*10f*speedM);
            // Runs until the substeps pass t. The excess is kept in tempT so it counts toward the
            // next frame.
            while(tempT<t) {
                tempT+=animationIncrement;
                
                // Finished or null states are removed, and i is stepped back so the next entry is
                // not skipped.
                for(int i = 0; i < fadingStates.Count; i++) {
                    if(fadingStates[i]!=null) {
                        if(FadeOutAnimation(fadingStates[i], (animationIncrement*speedM)))
                        {
                            fadingStates.RemoveAt(i);
                            i--;
                        }
                    }
                    else {
                        fadingStates.RemoveAt(i);
                        i--;
                    }
                }
                
                FadeInCurrentState(animationIncrement*speedM);
                // Sample applies the manually set weights and times to the pose at once.
                animation.Sample();
                // Trails get sample times between the previous frame and now, matching the
                // substep.
                if(swipeRight!=null && swipeRight.time>0) {
                    swipeRight.Itterate(Time.time-t+tempT);
                }
                if(swipeLeft!=null && swipeLeft.time>0) {
                    swipeLeft.Itterate(Time.time-t+tempT);
                }
            }
            transform.eulerAngles = new Vector3(0,targetMovementAngle,0);
            if(swipeRight!=null && swipeRight.time>0) 
                swipeRight.UpdateTrail(Time.time);
            if(swipeLeft!=null && swipeLeft.time>0) 
                swipeLeft.UpdateTrail(Time.time);
            // Leaves the leftover, which lies between 0 and one increment.
            tempT-=t;
        }
	}

    /// <summary>
    /// A small thinkCounter makes the slower think timer fire on the next moving frame.
    /// </summary>
    protected virtual void Move() {
        thinkCounter = 0.01f;
        CrossfadeAnimation(animationMove,0.2f);
        actionType = ActionType.Moving;
    }
	
	/// <summary>
	/// ConsiderRetreating either starts a retreat, which ends this call, or refreshes xDiff and
	/// zDiff. Heading then snaps to the target and velocity is set at full speed.
	/// </summary>
	protected virtual void MoveTowardsTarget() {
        if(targetUnit != null) {   
            ConsiderRetreating();
            if(actionType == ActionType.Retreating)
                return;
        }
        
        // No gradual turn here: movementAngle jumps straight to targetAngle.
        targetAngle=(Math.GetAngle(-xDiff,zDiff)/Mathf.PI*180f-90);
        movementAngle = targetAngle;
        Vector2 newMoveAngle = Math.Point2OnCircle(movementAngle*Mathf.PI/180f, movementSpeed*speedM);
        xI = newMoveAngle.x;
        zI = newMoveAngle.y;
        
        Move();
	}

    /// <summary>
    /// Trails shrink by one unit per second whenever the enemy is not attacking, clamped at 0.
    /// </summary>
    protected void LateUpdate() {
        RunAnimations();   
        
        if(actionType != ActionType.Attacking) {
            if(swipeRight != null)
                swipeRight.time = Mathf.Clamp(swipeRight.time - t, 0, 1000);
            if(swipeLeft != null)
                swipeLeft.time = Mathf.Clamp(swipeLeft.time - t, 0, 1000);
        }
    }
    
    /// <summary>
    /// Fire effect placed 1.4 units above y.
    /// </summary>
    protected override void MakeBurningFlame() {
        effectsController.MakeFireEffect(x, y+1.4f, z, 0.4f,0, 0.4f, Color.white, EffectType.Fire);
    }
    
    /// <summary>
    /// Extra resistance from freezes decays at 0.12 per second and from stuns at 0.6 per second,
    /// stopping at the base values.
    /// </summary>
    protected override void RunOverTimeEffects() {
        base.RunOverTimeEffects();
        if(resistFreeze>baseResistFreeze) {
            resistFreeze-=t*0.12f;
            if(resistFreeze <=baseResistFreeze) 
                resistFreeze=baseResistFreeze;
        }
        if(resistStun>baseResistStun) {
            resistStun-=t*0.6f;
            if(resistStun <= baseResistStun) 
                resistStun=baseResistStun;
        }
    }
    
    
	// Update is called once per frame
	protected override void Update () {
        //Greater Enemy tick imitator
        t = Mathf.Clamp(Time.deltaTime,0f,0.066f);
        // Example: at the default loss of 2 per second, a resistance of 30 falls to the floor of 2
        // in 14 s.
        damageResist = Mathf.Clamp(damageResist - t*damageResistLossM, minDamageRestist, 10000);
        // These counters are allowed to go negative; only the sign is checked.
        attackDelayCounter -= t;
        stunResist -= t;
        soundDelay -= t;
        RunOverTimeEffects();
        // Order matters: Think updates the steering point, CalculateMovement turns and sets
        // velocity, ConsiderAttacking may switch to an attack or idle, and RunMovement still
        // applies this frame's velocity either way.
        if(actionType == ActionType.Moving) {
            animationIncrement = t;
            thinkCounterMovement-=t;
            if(thinkCounterMovement <=0) {
                invulnerable = false;//Ugly fix, problem is because if the enemy was ever hit while invulnerable it becomes vulnerable for eternity
                if(health <=0)
                    health = 1;
                thinkCounterMovement = thinkRateMovement;
                Think();
            }
            CalculateMovement();
            ConsiderAttacking();
            RunMovement();
            // A second, slower timer drives the position check and the retreat check.
            thinkCounter-=t;
            if(thinkCounter <=0) {
            thinkCounter = thinkRate;
                CheckPosition();
                ConsiderRetreating();
            }
            RunAttackingSwipesEnd ();
        }
        else if(actionType == ActionType.Retreating) {
            animationIncrement = t;
            thinkCounterMovement-=t;
            if(thinkCounterMovement <=0) {
                thinkCounterMovement = thinkRateMovement;
                ThinkRetreat();
            }
            CalculateMovementRetreating();
            RunMovement();
            if(thinkCounter <=0) {
                thinkCounter = thinkRate;
                CheckPosition();
            }
        }
        else if(actionType == ActionType.Hurt) {
            // Stagger: velocity is damped by 12 per second. When the stagger ends, the enemy
            // resumes moving and steers in the same frame.
            animationIncrement = t;
            xI*=1-t*12f;
            zI*=1-t*12f;
            actionCounter-=t;
            if(actionCounter <= 0) {
                Move();
                Think();
                CalculateMovement();
            }
            RunMovement();
        }
        else if(actionType == ActionType.Stunned) {
            // Stun recovery behaves like a stagger.
            animationIncrement = t;
            xI*=1-t*12f;
            zI*=1-t*12f;
            actionCounter-=t;
            if(actionCounter <= 0) {
                Move();
                Think();
                CalculateMovement();
            }
            RunMovement();
        }
        else if(actionType==ActionType.Idle) {
            // Idle and attacking states still move, so leftover velocity and knockback keep
            // sliding the enemy.
            RunIdle();
            RunMovement();
        }
        else if(actionType==ActionType.Attacking) {
            RunAttack();
            RunMovement();
        }
		else if(actionType==ActionType.Dying) {
			// RunDying moves the body itself, and the position is still written below.
			RunDying();
		}
        else if(actionType == ActionType.SpecialMove1) {
			// These states return before the shared position write and rotation easing below.
			RunSpecialMove1();
            return;
        }
        else if(actionType == ActionType.SpecialMove2) {
            RunSpecialMove2();
            return;
		}
		else if(actionType==ActionType.CallMinions) {
            RunCallMinions();
		}
        else if(actionType==ActionType.CastSpell) {
            RunCastSpell();
        }
        else if(actionType == ActionType.Speech) {
			RunSpeech();
            return;
        }
        else if(actionType == ActionType.Falling) {
			RunFalling();
			return;
		}
        // The single place this method copies the simulated x, y, z into the transform.
        transform.position = new Vector3(x,y,z);
		if(actionType==ActionType.Moving) {
		}
		else if(actionType==ActionType.Attacking) {
            // CalculateMovement does not run while attacking, so the body keeps easing from its
            // current rotation toward the last targetAngle here.
            facingAngle = Mathf.LerpAngle(transform.eulerAngles.y,targetAngle,t*9f);
		}
	}

	
}
