/*
 * Drives one playable hero, a dual-blade melee fighter, on top of the Hero base class: Initialise
 * caches Unity animation states and reads perk unlocks, CalculateStats turns inventory and level
 * into damage objects and timings, and Update advances a per-frame state machine keyed on
 * actionType and attackVariation. Move and Attack only record input and switch states, and Update
 * later turns those states into swings, whirlwinds, somersaults, ground slams, power strikes and
 * dashes, each of which calls map hit tests and adjusts energy. RunAnimations, called from
 * LateUpdate, blends animation weights in fixed small steps and feeds the two weapon trails.
 * Initialise must run before anything else, because every animation helper reads the cached states
 * and the fadingStates list it creates.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Content;
using UnityEngine;

[AddComponentMenu("Characters/Blade Master")]
public class BladeMaster : Hero
{
    /// <summary>
    /// Transforms and trails for the two blade swipes; the trails' time values act as the visible
    /// trail length and are raised, lowered or cleared by every attack branch and decayed in
    /// LateUpdate outside attacks.
    /// </summary>
    public Transform swipeLeft;
    public Transform swipeRight;
    public WeaponTrail leftSwipe;
    public WeaponTrail rightSwipe;
    public Weapon primaryWeapon;
    public Weapon secondaryWeapon;
    public BladeMasterSound bladeMasterSound;
    /// <summary>
    /// Private alias of bladeMasterSound, assigned in Initialise and cleared with it in
    /// DestroySelf; every sound method reads clips through this alias.
    /// </summary>
    private BladeMasterSound sounds;
    public ItemBladeMaster baseWeaponItem;
    /// <summary>
    /// Per-hand damage objects rebuilt by CalculateStats: left and right swings and the whirlwind
    /// use the hand objects, the ground slam and blade wave use copies derived from the shared
    /// damageObject.
    /// </summary>
    private DamageObject damageObjectAttackLeft;
    private DamageObject damageObjectAttackRight;
    private DamageObject damageObjectGroundSlam;
    private DamageObject damageObjectBladeWave;
    public Material materialGlowing;
    /// <summary>
    /// Carries leftover animation sub-step time from one frame to the next in RunAnimations, so the
    /// 0.003 s sampling grid stays continuous across frames.
    /// </summary>
    private float tempT;
    /// <summary>
    /// Target yaw in degrees; RunAnimations eases transform.eulerAngles.y toward it each frame
    /// rather than snapping.
    /// </summary>
    private float facingAngle;
    /// <summary>
    /// attackHeldDown tracks whether the attack input is currently down; attackReleased records
    /// whether AttackRelease has already run for the current press, so a release is handled once
    /// whether it comes from input or from a hold timeout.
    /// </summary>
    private bool attackHeldDown;
    private bool attackReleased;
    /// <summary>
    /// attackHeldTime counts how long the current press has been held (charge and slam strength);
    /// attackBetweenTime and moveBetweenTime grow each frame in Update and are reset on release and
    /// on starting to move, feeding the combo timing rules in AttackRelease and Move.
    /// </summary>
    private float attackHeldTime;
    private float attackBetweenTime;
    private float moveBetweenTime;
    /// <summary>
    /// Combo counters: quickAttacksInARow counts releases within 0.35 s of each other (whirlwind
    /// needs 2), lightAttacksInARow counts short taps (dash needs at least 1 and is set to -1 after
    /// a dash that hits nothing).
    /// </summary>
    private int quickAttacksInARow;
    private int lightAttacksInARow;
    private bool chargedAttack;
    /// <summary>
    /// Perk flags read once in Initialise; each gate blocks its special move in AttackRelease, Move
    /// and the face-button handler.
    /// </summary>
    private bool canDoWhirlwind;
    private bool canDoPowerStrike;
    private bool canDoGroundSlam;
    private bool canDoDash;
    private Vector3 oldPosition = Vector3.zero;
    /// <summary>
    /// Time.time of the last somersault; starting at -3 lets the 3.5 s cooldown check pass from the
    /// first frames of play.
    /// </summary>
    private float somerSaultTime = -3f;
    /// <summary>
    /// Power strike damage multiplier, recomputed in CalculateStats as 6 minus the clamped square
    /// root of level, so it shrinks from 5 at level 1 to 2 from level 16 on; it also scales ground
    /// slam damage.
    /// </summary>
    private float powerStrikesM = 4f;
    /// <summary>
    /// Fraction by which energyM shortens the wind-up of a basic swing; replaced in Initialise with
    /// 0.25 when the rage-speed perk is unlocked and 0.125 otherwise.
    /// </summary>
    private float increasedRageSpeed = 0.25f;
    private float groundSlamRadius = 2.5f;
    /// <summary>
    /// Seconds for the wind-up (base) and the swing (standard) of basic attacks; the Actual
    /// variants are these values times inventory attack-speed multipliers, computed in
    /// CalculateStats, with separate primary and secondary hand versions.
    /// </summary>
    protected float baseAttackTime = 0.25f;
    protected float baseAttackTimeActual = 0.25f;
    protected float baseAttackTimePrimaryActual = 0.25f;
    protected float baseAttackTimeSecondaryActual = 0.25f;
    protected float baseAttackTimeStandard = 0.307f;
    protected float baseAttackTimeStandardActual = 0.307f;
    protected float baseAttackTimeStandardPrimaryActual = 0.307f;
    protected float baseAttackTimeStandardSecondaryActual = 0.307f;
    /// <summary>
    /// attackWhirlwindTime is the interval between whirlwind hits, derived from the base value in
    /// CalculateStats.
    /// </summary>
    protected float baseAttackWhirlwindTime = 0.35f;
    protected float attackWhirlwindTime = 0.35f;
    /// <summary>
    /// Speed magnitude used while lunging into a basic attack; set from the distance to the target
    /// and decayed each held frame.
    /// </summary>
    protected float attackVelocityMag = 1f;
    protected bool windingDown;
    protected bool hasHitWithDash;
    /// <summary>
    /// Fixed animation sampling step in seconds used by RunAnimations; a 0.15 s crossfade therefore
    /// completes in 50 sub-steps.
    /// </summary>
    protected float animationIncrement = 0.003f;
    private AnimationState animationAttack1Anticipation;
    private AnimationState animationAttack1;
    private AnimationState animationAttack2Anticipation;
    private AnimationState animationAttack2;
    private AnimationState animationAttack3Anticipation;
    private AnimationState animationAttack3;
    private AnimationState animationAttack4Anticipation;
    private AnimationState animationAttack4;
    private AnimationState animationHurt;
    private AnimationState animationDeath;
    private AnimationState animationSomersault;
    private AnimationState animationWhirlwind;
    private AnimationState animationWhirlwindAnticipation;
    private AnimationState animationWhirlwindEnd;
    private AnimationState animationDashAttack;
    private AnimationState animationDashAttackAnticipation;
    private AnimationState animationPowerStrike;
    private AnimationState animationPowerStrikeAnticipation;
    private AnimationState animationGroundSlam;
    private AnimationState animationGroundSlamAnticipation;
    private AnimationState animationMove;
    private AnimationState animationIdle;
    private AnimationState animationRespawn;
    /// <summary>
    /// currentState is the single state being faded in; fadingStates holds every state still fading
    /// out. currentStateTime mirrors currentState.time so ExchangeAnimation can hand the playhead
    /// to a new state.
    /// </summary>
    private AnimationState currentState;
    private float currentStateTime;
    private List<AnimationState> fadingStates;
    /// <summary>
    /// Shared fade duration for all fades in progress; each crossfade call overwrites it, so the
    /// latest call sets the fade speed of every state still fading.
    /// </summary>
    private float animationFadeTime = 0.15f;
    /// <summary>
    /// Hand damage multipliers captured by SetUnchargedDamageM before any shard effect, used as the
    /// baseline in CalculateDamageShardEffect.
    /// </summary>
    protected float unchargedLeftDamageM = 1f;
    protected float unchargedRightDamageM = 1f;
    /// <summary>
    /// Animation time at which the last footstep sound played; compared with the move animation's
    /// time in RunAnimations.
    /// </summary>
    protected float stepTimeAlready;
    public override void Initialise()
    {
        // Guard so repeated calls leave caches, animation state and perk values untouched after
        // the first run.
        if (initialised)
        {
            return;
        }

        base.Initialise();
        initialised = true;
        sounds = bladeMasterSound;
        // The start position comes from the map and is copied into x and z, which Update later
        // writes back into transform.position every frame.
        transform.position = map.GetHeroStartPosition();
        x = transform.position.x;
        z = transform.position.z;
        // Playback speeds are set before the states are cached; since FadeIn, FadeOut and
        // ContinueAnimation advance time by increment times state.speed, these values directly set
        // how fast each clip plays under the manual stepping.
        animation["Attack1"].speed = 2f;
        animation["Attack2"].speed = 2f;
        animation["Attack3"].speed = 0.8f;
        animation["Attack4"].speed = 0.8f;
        animation["Attack3Anticipation"].speed = 2f;
        animation["Attack4Anticipation"].speed = 2f;
        animationAttack1Anticipation = animation["Attack1Anticipation"];
        animationAttack1 = animation["Attack1"];
        animationAttack2Anticipation = animation["Attack2Anticipation"];
        animationAttack2 = animation["Attack2"];
        animationAttack3Anticipation = animation["Attack3Anticipation"];
        animationAttack3 = animation["Attack3"];
        animationAttack4Anticipation = animation["Attack4Anticipation"];
        animationAttack4 = animation["Attack4"];
        animationWhirlwind = animation["Whirlwind"];
        animationWhirlwindAnticipation = animation["WhirlwindAnticipation"];
        animationWhirlwindEnd = animation["WhirlwindEnd"];
        animationPowerStrike = animation["PowerStrike"];
        animationPowerStrikeAnticipation = animation["PowerStrikeAnticipation"];
        animationPowerStrike.speed = 2f;
        animationDashAttack = animation["DashAttack"];
        animationDashAttackAnticipation = animation["DashAttackAnticipation"];
        animationDashAttackAnticipation.speed = 1.2f;
        animationDashAttack.speed = 2f;
        animationGroundSlam = animation["GroundSlam"];
        animationGroundSlamAnticipation = animation["GroundSlamAnticipation"];
        animationGroundSlam.speed = 1.6f;
        animationMove = animation["Move"];
        animationIdle = animation["Idle"];
        animationSomersault = animation["Somersault"];
        animationSomersault.speed = 1.5f;
        animationHurt = animation["Hurt"];
        animationHurt.speed = 0.5f;
        animationDeath = animation["Death"];
        animationMove.speed = 1f;
        animationIdle.speed = 0.4f;
        animationRespawn = animation["Resurection"];
        animationRespawn.speed = 0.8f;
        // fadingStates and currentState must exist before PlayAnimation at the end of this method,
        // which clears the list and disables the current state.
        fadingStates = new List<AnimationState>();
        currentState = animationIdle;
        // Starting at -1 makes the first Attack increment it to 0, so the opening swing is always
        // the primary (right) swing.
        attackVariation = -1;
        leftSwipe.time = 0f;
        rightSwipe.time = 0f;
        rightSwipe.ClearTrail();
        leftSwipe.ClearTrail();
        facingAngle = transform.eulerAngles.y;
        speedM = 1f;
        // Stats are computed before the footstep rate and idle animation so damage objects and
        // attack times exist before any input arrives.
        CalculateStats();
        CalculateFootStepRate();
        // animation.Stop clears whatever Unity autoplayed, then PlayAnimation forces Idle to full
        // weight at time 0 under the manual blending used from here on.
        animation.Stop();
        PlayAnimation(animationIdle);
        CalculateAuras();
        SetInventory(false);
        // Perk lookups happen here, once; unlocking a perk later has no effect until Initialise
        // runs on a fresh instance.
        if (ContentController.IsUnlocked(PerkType.IncreasedRageSpeed))
        {
            increasedRageSpeed = 0.25f;
        }
        else
        {
            increasedRageSpeed = 0.125f;
        }

        if (ContentController.IsUnlocked(PerkType.WiderGroundSlams))
        {
            groundSlamRadius = 3.3f;
        }
        else
        {
            groundSlamRadius = 2.35f;
        }

        canDoDash = ContentController.IsUnlocked(PerkType.Dash);
        canDoWhirlwind = ContentController.IsUnlocked(PerkType.Whirlwind);
        canDoPowerStrike = ContentController.IsUnlocked(PerkType.PowerStrike);
        canDoGroundSlam = ContentController.IsUnlocked(PerkType.GroundSlam);
    }

    /// <summary>
    /// After base activation, inventory slots 12 and 13 are made to hold weapons: an empty slot
    /// receives the base weapon item, an occupied one is pushed into the weapon model through the
    /// Replace methods, which also recompute stats.
    /// </summary>
    public override void Activate()
    {
        base.Activate();
        if (inventory.GetPrimaryWeapon() == null)
        {
            inventory.AddItem(baseWeaponItem, 12);
        }
        else
        {
            ReplacePrimaryWeapon(inventory.GetItem(12));
        }

        if (inventory.GetSecondaryWeapon() == null)
        {
            inventory.AddItem(baseWeaponItem, 13);
        }
        else
        {
            ReplaceSecondaryWeapon(inventory.GetItem(13));
        }

        // Stats are recomputed after both slots are settled and health is refilled to the new
        // maximum.
        CalculateGear();
        CalculateStats();
        health = maxHealth;
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// One step every 0.46 s divided by move speed; at the speed 1 set in Initialise that is every
    /// 0.46 s.
    /// </summary>
    protected override void CalculateFootStepRate()
    {
        stepRate = 0.46f / animation["Move"].speed;
    }

    /// <summary>
    /// Resets the facing and attack angle to the current yaw, then moves both weapon models to the
    /// Hero layer when shown in the inventory and to the Enemies layer otherwise; null weapons are
    /// skipped.
    /// </summary>
    public override void SetInventory(bool isInInventory)
    {
        base.SetInventory(isInInventory);
        facingAngle = transform.eulerAngles.y;
        attackAngle = facingAngle;
        int layer;
        if (isInInventory)
        {
            layer = LayerMask.NameToLayer("Hero");
            if (primaryWeapon != null)
            {
                primaryWeapon.gameObject.layer = layer;
            }

            if (secondaryWeapon != null)
            {
                secondaryWeapon.gameObject.layer = layer;
            }

            return;
        }

        layer = LayerMask.NameToLayer("Enemies");
        if (primaryWeapon != null)
        {
            primaryWeapon.gameObject.layer = layer;
        }

        if (secondaryWeapon != null)
        {
            secondaryWeapon.gameObject.layer = layer;
        }
    }

    protected override void PlayIdle()
    {
        PlayAnimation(animationIdle);
    }

    /// <summary>
    /// Sets both angles together so RunAnimations has nothing to ease toward and the next attack
    /// starts from the same heading.
    /// </summary>
    public override void SetAngle(float yAngle)
    {
        facingAngle = yAngle;
        attackAngle = yAngle;
        transform.eulerAngles = new Vector3(0f, yAngle, 0f);
    }

    protected override void LevelUp()
    {
        // Everything here, including base.LevelUp and the rampage damage bonus of 10, runs only
        // when sound is not null.
        if (sound != null)
        {
            sound.PlaySoundHero(sounds.levelUp, 0.5f);
            base.LevelUp();
            if (ContentController.IsUnlocked(PerkType.LevelUpRampage))
            {
                AddDamageBonus(10f, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds every derived number from level, inventory, skin and perks; it is called after any
    /// gear change, and the order below matters because later steps copy damageObject after it has
    /// been modified.
    /// </summary>
    protected override void CalculateStats()
    {
        base.CalculateStats();
        float totalAttackSpeedMultiplier = inventory.GetTotalAttackSpeedMultiplier();
        float primaryAttackSpeedMultiplier = inventory.GetPrimaryAttackSpeedMultiplier();
        float secondaryAttackSpeedMultiplier = inventory.GetSecondaryAttackSpeedMultiplier();
        // Each time is the base time times an inventory multiplier, so a multiplier of 0.8 turns
        // the 0.25 s wind-up into 0.2 s.
        baseAttackTimeActual = baseAttackTime * totalAttackSpeedMultiplier;
        baseAttackTimeStandardActual = baseAttackTimeStandard * totalAttackSpeedMultiplier;
        baseAttackTimePrimaryActual = baseAttackTime * primaryAttackSpeedMultiplier;
        baseAttackTimeStandardPrimaryActual = baseAttackTimeStandard * primaryAttackSpeedMultiplier;
        baseAttackTimeSecondaryActual = baseAttackTime * secondaryAttackSpeedMultiplier;
        baseAttackTimeStandardSecondaryActual = baseAttackTimeStandard * secondaryAttackSpeedMultiplier;
        // The whirlwind gets only half of the speed change: with a multiplier of 0.8, 0.35 times
        // 1.8 times 0.5 gives 0.315 s instead of 0.28 s.
        attackWhirlwindTime = baseAttackWhirlwindTime * (1f + totalAttackSpeedMultiplier) * 0.5f;
        // The two boolean arguments select the left or right hand when building each hand's damage
        // object.
        damageObjectAttackLeft = inventory.GetDamageObject(damageIncreaseBonusM, experienceIncreaseBonus, goldIncreaseBonus, true, false);
        damageObjectAttackRight = inventory.GetDamageObject(damageIncreaseBonusM, experienceIncreaseBonus, goldIncreaseBonus, false, true);
        float totalHpMultiplier = inventory.GetTotalHPMultiplier();
        // Example: level 10, no HP bonus, multiplier 1 gives 35 + 42 + 10 = 87 maximum health; the
        // cast truncates toward zero.
        maxHealth = (int)((35f + level * 4.2f + Mathf.Sqrt(level * 10) + inventory.GetTotalHPBonus()) * totalHpMultiplier);
        // Knockback gains up to 45 percent with level plus a flat 0.1, capped at 1; a knockback of
        // 0.5 at level 10 becomes 0.5 times 1.25 plus 0.1, or 0.725. Zero knockback stays zero.
        if (damageObject.knockBack > 0f)
        {
            damageObject.knockBack = Mathf.Clamp(damageObject.knockBack * (1f + Mathf.Clamp(0.025f * level, 0f, 0.45f)) + 0.1f, 0f, 1f);
        }

        // The ground slam copies damageObject before the level damage below is added, and gets 0.2
        // extra knockback capped at 0.99.
        damageObjectGroundSlam = new DamageObject(damageObject, 1f);
        damageObjectGroundSlam.knockBack = Mathf.Clamp(damageObjectGroundSlam.knockBack + 0.2f, 0f, 0.99f);
        // Skins: Standard or None shortens the total-based attack and whirlwind times by 8
        // percent, Armour1 multiplies maximum health by 1.3 (87 becomes 113), Armour2 multiplies
        // energy gain on all three damage objects by 1.33. The per-hand primary and secondary
        // times are not touched here.
        if (heroSkinType == SkinType.SkinBladeMaster_Standard || heroSkinType == SkinType.None)
        {
            baseAttackTimeActual *= 0.92f;
            baseAttackTimeStandardActual *= 0.92f;
            attackWhirlwindTime *= 0.92f;
        }
        else
        {
            if (heroSkinType == SkinType.SkinBladeMaster_Armour1)
            {
                maxHealth = (int)(maxHealth * 1.3f);
            }
            else
            {
                if (heroSkinType == SkinType.SkinBladeMaster_Armour2)
                {
                    damageObjectAttackLeft.energyGainM *= 1.33f;
                    damageObjectAttackRight.energyGainM *= 1.33f;
                    damageObject.energyGainM *= 1.33f;
                }
            }
        }

        // Each level adds one point of damage to both hand objects.
        int levelDamage = (int)(level * 1f);
        damageObjectAttackLeft.AddDamage(levelDamage);
        damageObjectAttackRight.AddDamage(levelDamage);
        // Without the power strike perk, damageObject gets only 80 percent of the level damage and
        // is then replaced by a copy built with 0.75, so power strikes, the slam's later copies
        // and the blade wave all start from that reduced object.
        if (!ContentController.IsUnlocked(PerkType.MorePowerfulPowerStrikes))
        {
            damageObject.AddDamage((int)(levelDamage * 0.8f));
            damageObject = new DamageObject(damageObject, 0.75f);
        }
        else
        {
            damageObject.AddDamage(levelDamage);
        }

        // The blade wave is a copy of the final damageObject with damage scaled to a third.
        damageObjectBladeWave = new DamageObject(damageObject, 1f);
        damageObjectBladeWave.MultiplyDamage(0.33f);
        energyGainM = inventory.GetTotalComboGainMultiplier();
        // Physical or untyped attacks only switch blade-wave colours when they stun, in which case
        // the lightning colours are used; any other element uses its own colours.
        if (heroAttackObject.type == ElementType.None || heroAttackObject.type == ElementType.Physical)
        {
            if (damageObject.stun > 0f)
            {
                effectsController.SetBladeWavesColors(ElementType.Lightning);
            }
        }
        else
        {
            if (effectsController != null)
            {
                effectsController.SetBladeWavesColors(heroAttackObject.type);
            }
        }

        // Level 1 gives 6 - 1 = 5, level 9 gives 6 - 3 = 3, and level 16 or higher gives 6 - 4 =
        // 2.
        powerStrikesM = 6f - Mathf.Clamp(Mathf.Sqrt(level), 1f, 4f);
        // A lower maximum after a gear change would otherwise leave health above it.
        if (health > maxHealth)
        {
            health = maxHealth;
        }

        CalculateShards();
        CalculateGearDescription();
    }

    /// <summary>
    /// Must run while the hand objects still hold their plain multipliers, since
    /// CalculateDamageShardEffect rebuilds them from these saved values.
    /// </summary>
    protected override void SetUnchargedDamageM()
    {
        base.SetUnchargedDamageM();
        unchargedLeftDamageM = damageObjectAttackLeft.damageM;
        unchargedRightDamageM = damageObjectAttackRight.damageM;
    }

    /// <summary>
    /// Blends between the plain and the shard-boosted multiplier by damageM: with a saved 1.2,
    /// shard factor 2 and damageM 0.5, the result is 1.2 × 2 × 0.5 + 1.2 × 0.5 = 1.8. damageM 0
    /// restores the saved value and 1 applies the full shard factor.
    /// </summary>
    protected override void CalculateDamageShardEffect(float damageM)
    {
        base.CalculateDamageShardEffect(damageM);
        damageObjectAttackLeft.damageM = unchargedLeftDamageM * damageShardM * damageM + unchargedLeftDamageM * (1f - damageM);
        damageObjectAttackRight.damageM = unchargedRightDamageM * damageShardM * damageM + unchargedRightDamageM * (1f - damageM);
    }

    /// <summary>
    /// Swaps the model item on the weapon, then rebuilds gear and stats so damage and timing follow
    /// the new weapon; always returns true.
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
        secondaryWeapon.ReplaceItem(item);
        CalculateGear();
        CalculateStats();
        return true;
    }

    /// <summary>
    /// Amulet and ring changes only recompute gear and stats from the current inventory and always
    /// return true.
    /// </summary>
    public override bool ReplaceAmulet(Item item)
    {
        CalculateGear();
        CalculateStats();
        return true;
    }

    public override bool ReplaceRing(Item item)
    {
        CalculateGear();
        CalculateStats();
        return true;
    }

    /// <summary>
    /// While the hero is idle in the inventory view, the inventory fire effect is refreshed after
    /// the base gear calculation.
    /// </summary>
    public override void CalculateGear()
    {
        base.CalculateGear();
        if (actionType == ActionType.IdleInventory)
        {
            CalculateInventoryFire();
        }
    }

    /// <summary>
    /// Builds the stat text shown in the inventory: health, then an estimated damage line and one
    /// line per element with a positive value, each tagged for the text renderer, and asks an open
    /// inventory window to refresh.
    /// </summary>
    protected virtual void CalculateGearDescription()
    {
        float totalAttackSpeedMultiplier = inventory.GetTotalAttackSpeedMultiplier();
        calculatedStatsCount++;
        calculatedStats = string.Empty;
        // These three shared factors scale every damage line: a speed factor, a critical factor of
        // 1 + chance × bonus, and a weaken factor of 1 + chance × 0.5.
        float criticalChance = damageObject.criticalChance;
        float criticalsBonus = damageObject.criticalsM - 1f + ContentController.GetCriticalsMultiplier();
        float weakenChance = damageObject.weakenChance;
        calculatedStats += hpString + " " + maxHealth + "\n";
        // The speed factor (1 + 2 / multiplier) × 0.334 is about 1.0 at multiplier 1 and about
        // 1.67 at 0.5, so faster gear shows higher damage. With chance 0.1 and bonus 1 the
        // critical factor is 1.1.
        calculatedStats += dmgString + " " + (int)(damageObject.damageNormal * damageObject.damageM * ((1f + 1f / totalAttackSpeedMultiplier * 2f) * 0.334f) * (1f + criticalChance * criticalsBonus) * (1f + weakenChance * 0.5f)) + "\n";
        int fireDamage = (int)((inventory.GetTotalDamageFire() + inventory.GetTotalDamageFireDOT()) * ((1f + 1f / totalAttackSpeedMultiplier * 2f) * 0.334f) * (1f + criticalChance * criticalsBonus) * (1f + weakenChance * 0.5f));
        int etherealDamage = (int)(inventory.GetTotalDamageEthereal() * ((1f + 1f / totalAttackSpeedMultiplier * 2f) * 0.334f) * (1f + criticalChance * criticalsBonus) * (1f + weakenChance * 0.5f));
        int iceDamage = (int)(inventory.GetTotalDamageIce() * ((1f + 1f / totalAttackSpeedMultiplier * 2f) * 0.334f) * (1f + criticalChance * criticalsBonus) * (1f + weakenChance * 0.5f));
        int poisonDamage = (int)(inventory.GetTotalDamagePoison() * ((1f + 1f / totalAttackSpeedMultiplier * 2f) * 0.334f) * (1f + criticalChance * criticalsBonus) * (1f + weakenChance * 0.5f));
        // Element lines appear in the fixed order fire, ice, ethereal, poison and only when their
        // truncated value is above zero.
        if (fireDamage > 0)
        {
            calculatedStats += "<fire>" + fireString + " " + fireDamage + "\n<>";
        }

        if (iceDamage > 0)
        {
            calculatedStats += "<ice>" + iceString + " " + iceDamage + "\n<>";
        }

        if (etherealDamage > 0)
        {
            calculatedStats += "<ethereal>" + etherealString + " " + etherealDamage + "\n<>";
        }

        if (poisonDamage > 0)
        {
            calculatedStats += "<poison>" + poisonString + " " + poisonDamage + "\n<>";
        }

        if (inventoryWindow != null)
        {
            inventoryWindow.UpdateText();
        }
    }

    /// <summary>
    /// Marks the attack as released and not held so a pending charge cannot fire after the stop,
    /// and snaps to Idle without a crossfade.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        moveBetweenTime = 0f;
        attackReleased = true;
        attackHeldDown = false;
        PlayAnimation(animationIdle);
    }

    /// <summary>
    /// Input only: it stores the direction in xMovement and zMovement and switches Idle to Moving.
    /// Update consumes and clears the direction each Moving frame, so movement continues only while
    /// this is called with moving true.
    /// </summary>
    public override void Move(bool moving, float xDirection, float zDirection)
    {
        if (moving)
        {
            suckingPickupables = false;
            if (actionType != ActionType.Hurt && health > 0)
            {
                xMovement = xDirection;
                zMovement = zDirection;
                // Coming out of a stationary state restarts moveBetweenTime, which the somersault
                // triggers compare against 0.15 s.
                if (stationary)
                {
                    moveBetweenTime = 0f;
                    stationary = false;
                }

                // Only Idle starts the move animation here; an attacking or hurt hero keeps its
                // state, and the stored direction is read by those branches instead.
                if (actionType == ActionType.Idle)
                {
                    actionType = ActionType.Moving;
                    stepTimeAlready = 0f;
                    CrossfadeAnimation(animationMove, 0.2f);
                    return;
                }
            }
        }
        else
        {
            // Letting go of movement can trigger a somersault when the perk is unlocked and the
            // hero is alive, moving, between swings of an attack, within 0.15 s of the last
            // release and of starting to move, out of the 3.5 s cooldown, and not on a gamepad.
            if (canDoGroundSlam && health > 0 && !stationary && actionType == ActionType.Attacking && !attacking && attackBetweenTime < 0.15f && moveBetweenTime < 0.15f && Time.time - somerSaultTime > 3.5f && !Platform.usesGamepad)
            {
                PerformSomerSault();
            }

            stationary = true;
        }
    }

    /// <summary>
    /// Called with the current attack input state; a fresh press starts a basic swing, a release
    /// finishes the press through AttackRelease, and a press during a somersault turns it into a
    /// ground slam. Update later carries out whichever attack was set up here.
    /// </summary>
    public override void Attack(bool mustAttack, float xDirection, float zDirection)
    {
        if (health > 0 && actionType != ActionType.Respawn)
        {
            // Any press re-aims: the angle in degrees comes from the movement direction, converted
            // from radians and rotated by 90.
            if (mustAttack)
            {
                attackHeldDown = true;
                attackAngle = Math.GetAngle(-xMovement, zMovement) / Mathf.PI * 180f - 90f;
            }

            // A new press is ignored while already attacking or hurt; presses during an attack are
            // handled by the other branches below.
            if (mustAttack && actionType != ActionType.Attacking && actionType != ActionType.Hurt)
            {
                chargedAttack = false;
                attackHeldTime = 0f;
                attackReleased = false;
                actionType = ActionType.Attacking;
                attackHeldDown = true;
                // With no stick input, the current yaw supplies a unit direction so the target
                // search and fallback target still have a heading.
                if (xMovement == 0f && zMovement == 0f)
                {
                    Vector2 direction = Math.Point2OnCircle(transform.eulerAngles.y / 180f * Mathf.PI, 1f);
                    xMovement = direction.x;
                    zMovement = direction.y;
                }

                float distance = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                bool isDangerKey = false;
                // Looks for an enemy first and a usable object second, each filling xTarget,
                // zTarget, attackAngle and distance by reference; the numeric arguments pass
                // through unchanged.
                if (map.GetTargetEnemy(x, z, ref xTarget, ref zTarget, ref attackAngle, ref distance, 45f, 7f, ref isDangerKey) || map.GetTargetUsable(x, z, ref xTarget, ref zTarget, ref attackAngle, 75f, 5f))
                {
                    // When a target is found, the lunge aims at 70 percent of the way to it, so a
                    // target 4 units away gives an offset of 2.8.
                    if (xTarget != x && zTarget != z)
                    {
                        xMovement = xTarget - x;
                        zMovement = zTarget - z;
                        xAttackOffset = (xTarget - x) * 0.7f;
                        zAttackOffset = (zTarget - z) * 0.7f;
                        xAttackVector = (xTarget - x) * 0.7f;
                        zAttackVector = (zTarget - z) * 0.7f;
                    }
                }
                else
                {
                    // With no target, an aim point 3 times the movement direction ahead stands in,
                    // and distance becomes that offset's length, 3 for a unit direction.
                    xTarget = x + xMovement * 3f;
                    zTarget = z + zMovement * 3f;
                    xAttackVector = xTarget - x;
                    zAttackVector = zTarget - z;
                    xAttackOffset = xTarget - x;
                    zAttackOffset = zTarget - z;
                    distance = Mathf.Sqrt(xAttackVector * xAttackVector + zAttackVector * zAttackVector);
                }

                // Wraps so fresh presses alternate 0 and 1; a value left at 6, 7 or 8 by a special
                // move also resets to 0.
                attackVariation++;
                if (attackVariation > 1 || attackVariation < 0)
                {
                    attackVariation = 0;
                }

                mustAttack = false;
                // Distance is clamped to 0.01–3.3 so the lunge speed below can neither be zero nor
                // explode for far targets.
                distance = Mathf.Clamp(distance, 0.01f, 3.3f);
                if (attackVariation == 0)
                {
                    CrossfadeAnimation(animationAttack1Anticipation, attack1Delay);
                    // Rage shortens the wind-up: a 0.23 s wind-up with energyM 1 and
                    // increasedRageSpeed 0.25 becomes 0.23 × 0.75 = 0.1725 s. counter keeps the
                    // unshortened value.
                    actionTime = baseAttackTimePrimaryActual * (1f - energyM * increasedRageSpeed);
                    counter = baseAttackTimePrimaryActual;
                    rightSwipe.time = 0f;
                    rightSwipe.gameObject.active = true;
                }
                else
                {
                    if (attackVariation == 1)
                    {
                        CrossfadeAnimation(animationAttack2Anticipation, attack2Delay);
                        leftSwipe.gameObject.active = true;
                        actionTime = baseAttackTimeSecondaryActual * (1f - energyM * increasedRageSpeed);
                        counter = baseAttackTimeSecondaryActual;
                        leftSwipe.time = 0f;
                    }
                    else
                    {
                        if (attackVariation == 2)
                        {
                            CrossfadeAnimation(animationAttack3Anticipation, attack3Delay);
                            rightSwipe.gameObject.active = true;
                            actionTime = 0.25f * (1f - energyM * increasedRageSpeed);
                            counter = 0.25f;
                            rightSwipe.time = 0f;
                        }
                        else
                        {
                            if (attackVariation == 3)
                            {
                                CrossfadeAnimation(animationAttack4Anticipation, attack4Delay);
                                leftSwipe.gameObject.active = true;
                                actionTime = 0.25f * (1f - energyM * increasedRageSpeed);
                                counter = 0.25f;
                                leftSwipe.time = 0f;
                            }
                        }
                    }
                }

                // actionCounter at 0 starts the wind-up that Update advances toward actionTime;
                // the facing is moved halfway toward the attack angle at once.
                actionType = ActionType.Attacking;
                actionCounter = 0f;
                facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, 0.5f);
                yI = 0f;
                y = 0f;
                // Lunge speed is 1.5 times distance over wind-up time, e.g. 3 units over 0.2 s
                // gives 22.5; Update decays it while the button is held.
                attackVelocityMag = distance / actionTime * 1.5f;
                xI = xAttackOffset * 1f / 0.2f;
                zI = zAttackOffset * 1f / 0.2f;
            }
            else
            {
                // Release during an attack: the first release runs AttackRelease; a later release
                // during a full-energy whirlwind buys more spinning.
                if (!mustAttack && attackHeldDown && actionType == ActionType.Attacking)
                {
                    attackHeldDown = false;
                    if (!attackReleased)
                    {
                        AttackRelease();
                    }
                    else
                    {
                        // During a whirlwind past its first hit, each extra release with energyM
                        // above 0.1 costs a tenth of maxEnergy and pushes actionCounter back by
                        // one whirlwind interval, e.g. 0.4 becomes 0.05, so Update fires another
                        // hit when it climbs back to the interval.
                        if (attackVariation == 6 && energyM > 0.1f && !minorAttack && actionCounter >= 0f)
                        {
                            energy -= 0.1f * maxEnergy;
                            actionCounter -= attackWhirlwindTime;
                        }
                    }

                    // Restarting the between-attacks clock here means the next AttackRelease
                    // measures time from this release.
                    attackBetweenTime = 0f;
                }
                else
                {
                    // Pressing again while a somersault is in the air (variation 4, already
                    // released) converts it into a ground slam (variation 5): the hero hovers, is
                    // invulnerable, and the new hold time sets the slam strength.
                    if (mustAttack && attackReleased && actionType == ActionType.Attacking && attackVariation == 4)
                    {
                        attackReleased = false;
                        attackHeldDown = true;
                        CrossfadeAnimation(animationGroundSlamAnticipation, 0.3f);
                        attackVariation = 5;
                        attacking = false;
                        invulnerable = true;
                        attackHeldTime = 0f;
                        // The upward push is 3 plus half the current fall speed capped at 5, so a
                        // hero falling with yI of -6 gets 3 + 3 = 6.
                        yI = 3f + Mathf.Clamp(-yI * 0.5f, 0f, 5f);
                        xI *= 0.7f;
                        zI *= 0.7f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides what a finished press becomes, checking in order: ground slam drop, power strike,
    /// whirlwind, dash, somersault. The first matching rule returns; if none matches, the basic
    /// swing already set up by Attack simply plays out in Update.
    /// </summary>
    protected void AttackRelease()
    {
        attackReleased = true;
        // Ending a slam hover: a fixed upward push of 6 and reduced horizontal drift, and
        // attacking true hands control to Update's falling and impact branch.
        if (attackVariation == 5)
        {
            yI = 6f;
            xI *= 0.7f;
            zI *= 0.7f;
            attacking = true;
            return;
        }

        // A charge held 0.8 s or longer becomes a power strike; below 0.4 energyM it is marked
        // minor, which Update uses to pick the weaker blade wave or no wave.
        if (canDoPowerStrike && chargedAttack && attackHeldTime >= 0.8f)
        {
            CrossfadeAnimation(animationPowerStrikeAnticipation, baseAttackTimeActual * 0.8f);
            facingAngle = attackAngle;
            attackVariation = 7;
            if (energyM < 0.4f)
            {
                minorAttack = true;
            }
            else
            {
                minorAttack = false;
            }

            // Update's power strike branch counts actionCounter from 0.1 to 0.2, giving a 0.1 s
            // wind-up before the hit.
            actionCounter = 0.1f;
            counter = baseAttackTimeActual;
            actionType = ActionType.Attacking;
            attacking = false;
            quickAttacksInARow = 0;
            return;
        }

        // Releases within 0.35 s of the previous one count as quick; a release between 0.35 s and
        // 0.9 s or later than 0.9 s resets the streak.
        if (attackBetweenTime < 0.9f)
        {
            if (attackBetweenTime < 0.35f)
            {
                quickAttacksInARow++;
                // The second quick release in a row starts a whirlwind when unlocked, e.g. two
                // releases 0.2 s apart.
                if (canDoWhirlwind && quickAttacksInARow >= 2)
                {
                    attacking = false;
                    CrossfadeAnimation(animationWhirlwindAnticipation, 0.2f);
                    actionType = ActionType.Attacking;
                    facingAngle = attackAngle;
                    windingDown = false;
                    attackVariation = 6;
                    sound.PlaySoundHero(sounds.whirlwind, 0.3f);
                    counter = baseAttackTimeActual * 0.8f;
                    // A whirlwind started with energyM under 0.2 is minor and begins at 0.1, so
                    // its first hit comes on the next update; otherwise it waits 0.2 s from -0.2.
                    // A whirlwind started while minorAttack is already set keeps its previous
                    // actionCounter.
                    if (!minorAttack)
                    {
                        if (energyM < 0.2f)
                        {
                            minorAttack = true;
                            actionCounter = 0.1f;
                        }
                        else
                        {
                            minorAttack = false;
                            actionCounter = -0.2f;
                        }
                    }

                    return;
                }
            }
            else
            {
                quickAttacksInARow = 0;
            }
        }
        else
        {
            quickAttacksInARow = 0;
        }

        // A tap shorter than 0.4 s within 1 s of the last release extends the light streak; a
        // longer hold after at least one light tap, within 2 s, becomes a dash when unlocked and
        // not on a gamepad.
        if (attackHeldTime < 0.4f && attackBetweenTime < 1f)
        {
            lightAttacksInARow++;
        }
        else
        {
            if (canDoDash && attackBetweenTime < 2f && lightAttacksInARow >= 1 && attackHeldTime > 0.4f && !Platform.usesGamepad)
            {
                PerformDashAttack();
                return;
            }

            lightAttacksInARow = 0;
        }

        // Last rule: an uncharged release within 0.15 s of starting to move, outside the 3.5 s
        // cooldown, turns into a somersault.
        if (canDoGroundSlam && !chargedAttack && moveBetweenTime < 0.15f && Time.time - somerSaultTime > 3.5f && !Platform.usesGamepad)
        {
            PerformSomerSault();
            return;
        }
    }

    /// <summary>
    /// Face-button shortcuts: one button starts a somersault under the same perk and cooldown
    /// rules, the other starts a dash after at least one light tap and resets the light streak.
    /// </summary>
    protected override void CheckXperiaSpecialControls()
    {
        if (Input.GetKeyDown(XperiaPlay.Square) && canDoGroundSlam && Time.time - somerSaultTime > 3.5f)
        {
            PerformSomerSault();
        }

        if (Input.GetKeyDown(XperiaPlay.Circle) && canDoDash && lightAttacksInARow >= 1)
        {
            PerformDashAttack();
            lightAttacksInARow = 0;
        }
    }

    /// <summary>
    /// Sets up the dash state (variation 8) that Update runs as a 0.1 s wind-up, a 0.07 s dash and
    /// a recovery up to 0.22 s.
    /// </summary>
    private void PerformDashAttack()
    {
        attacking = false;
        CrossfadeAnimation(animationDashAttackAnticipation, baseAttackTimeActual * 0.4f);
        actionType = ActionType.Attacking;
        facingAngle = attackAngle;
        attackVariation = 8;
        actionCounter = 0f;
        hasHitWithDash = false;
        counter = baseAttackTimeActual * 0.8f;
        // Below a third of maxEnergy the dash is minor and costs nothing; otherwise it costs 15
        // percent of maxEnergy, floored at 0.
        if (energy < maxEnergy * 0.33f)
        {
            minorAttack = true;
            return;
        }

        minorAttack = false;
        energy = Mathf.Clamp(energy - maxEnergy * 0.15f, 0f, maxEnergy);
    }

    /// <summary>
    /// Launches the somersault state (variation 4): the jump cooldown starts, both trails show, the
    /// hero is invulnerable, and Update handles gravity and the landing strike.
    /// </summary>
    protected void PerformSomerSault()
    {
        attackReleased = true;
        somerSaultTime = Time.time;
        bool isDangerKey = false;
        // Initial distance for the target search, passed by reference and overwritten when an
        // enemy is found.
        float distance = Mathf.Sqrt(7f);
        leftSwipe.gameObject.active = true;
        rightSwipe.gameObject.active = true;
        leftSwipe.time = 0.37f;
        rightSwipe.time = 0.37f;
        // actionTime and counter both start at the attack time; counter is read by the shared
        // end-of-attack check in Update.
        actionTime = counter = baseAttackTimeActual;
        PlayAnimation(animationSomersault);
        actionType = ActionType.Attacking;
        attackVariation = 4;
        sound.PlaySoundHero(sounds.jump, 0.3f);
        actionCounter = 0f;
        facingAngle = attackAngle;
        transform.eulerAngles = new Vector3(0f, attackAngle, 0f);
        invulnerable = true;
        y = 0.1f;
        // Below a third of energyM the jump is lower: yI of 8 instead of 10. With Update's gravity
        // of 36 per second these stay airborne about 0.44 s and 0.56 s.
        if (energyM < 0.33f)
        {
            minorAttack = true;
            yI = 8f;
        }
        else
        {
            minorAttack = false;
            yI = 10f;
        }

        // With an enemy found, xI and zI are the offset divided by 0.3, which covers the offset in
        // about 0.3 s before decay; without one, the movement direction times 7 / 0.6 is used.
        if (map.GetTargetEnemy(x, z, ref xTarget, ref zTarget, ref attackAngle, ref distance, 45f, 7f, ref isDangerKey))
        {
            attackVelocityMag = distance / actionTime;
            xAttackOffset = xTarget - x;
            zAttackOffset = zTarget - z;
            xI = xAttackOffset * 1f / 0.3f;
            zI = zAttackOffset * 1f / 0.3f;
            return;
        }

        xAttackOffset = xMovement;
        zAttackOffset = zMovement;
        xI = xAttackOffset * 7f / 0.6f;
        zI = zAttackOffset * 7f / 0.6f;
    }

    /// <summary>
    /// Applies a hit: damage is limited, shown as text and taken from health; the hero is knocked
    /// into Hurt only when not attacking and pushResist is at most 0. Always returns false.
    /// </summary>
    public override bool Knock(int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
    {
        if (health > 0)
        {
            LimitDamage(ref damage);
            lastAttackObject = attackObject;
            MakeDamageText(damage, Color.red);
            // Entering Hurt cancels any projectile in progress.
            if (actionType != ActionType.Attacking && pushResist <= 0f)
            {
                actionCounter = 0.1f;
                actionType = ActionType.Hurt;
                if (projectile != null)
                {
                    projectile.Cancel();
                }
            }

            // Every hit drains 5 percent of the current energy.
            energy *= 0.95f;
            // A hit cannot kill from above 4 health: health 10 with damage 30 leaves 1. At 4
            // health or less, damage applies in full and can trigger Death.
            if (damage >= health && health > 4)
            {
                damage = health - 1;
            }

            health = Mathf.Clamp(health - damage, 0, maxHealth);
            if (health <= 0)
            {
                Death();
            }
            else
            {
                xI += xSpeed;
                zI += zSpeed;
                shock += 1;
            }

            if (damage > 0)
            {
                XperiaPlay.Vibrate();
            }
        }

        return false;
    }

    /// <summary>
    /// Pulls a non-attacking living hero: Hurt for twice the attack time, facing derived from xIT
    /// and zIT, the forces added to xI and zI, and any projectile cancelled.
    /// </summary>
    public override void Suck(float xForce, float zForce)
    {
        if (health > 0 && actionType != ActionType.Attacking)
        {
            actionType = ActionType.Hurt;
            CrossfadeAnimation(animationHurt, 0.5f);
            facingAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180f - 90f;
            actionCounter = baseAttackTimeActual * 2f;
            xI += xForce;
            zI += zForce;
            if (projectile != null)
            {
                projectile.Cancel();
            }
        }
    }

    /// <summary>
    /// A push succeeds only when its total absolute force exceeds pushResist; each success raises
    /// pushResist by 2, so repeated pushes need ever stronger forces.
    /// </summary>
    public override void Push(float xForce, float zForce)
    {
        Debug.Log("Push " + (Mathf.Abs(xForce) + Mathf.Abs(zForce)) + " pushresists " + pushResist);
        if (health > 0 && actionType != ActionType.Attacking && actionType != ActionType.Respawn && Mathf.Abs(xForce) + Mathf.Abs(zForce) > pushResist)
        {
            pushResist += 2f;
            actionType = ActionType.Hurt;
            CrossfadeAnimation(animationHurt, 0.4f);
            facingAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180f - 90f;
            actionCounter = baseAttackTimeActual * 2f;
            // Forces above 8 in total are scaled down keeping direction, e.g. 6 and 6 (total 12)
            // become 4 and 4.
            float totalForce = Mathf.Abs(xForce) + Mathf.Abs(zForce);
            if (totalForce > 8f)
            {
                xForce = xForce / totalForce * 8f;
                zForce = zForce / totalForce * 8f;
            }

            xI = xForce;
            zI = zForce;
            if (projectile != null)
            {
                projectile.Cancel();
                return;
            }
        }
        else
        {
            Mathf.Clamp(pushResist + 0.5f, 0f, 10f);
        }
    }

    /// <summary>
    /// Death animation starts once; repeat calls during Dying or Respawn only reach the base
    /// method. Always returns true.
    /// </summary>
    public override bool Death()
    {
        base.Death();
        if (actionType != ActionType.Respawn && actionType != ActionType.Dying)
        {
            actionType = ActionType.Dying;
            CrossfadeAnimation(animationDeath, 0.3f);
        }

        return true;
    }

    protected override void AnimateIdle()
    {
        base.AnimateIdle();
        PlayAnimation(animationIdle);
    }

    /// <summary>
    /// Resurrection plays for 1.8 s of actionCounter, counted down elsewhere in the respawn
    /// handling.
    /// </summary>
    protected override void AnimateRespawn()
    {
        base.AnimateRespawn();
        PlayAnimation(animationRespawn);
        actionCounter = 1.8f;
    }

    public override void Revive()
    {
        base.Revive();
        speedM = 1f;
        PlayAnimation(animationIdle);
    }

    /// <summary>
    /// Cycles through the footstep clips in order, wrapping with the array length.
    /// </summary>
    protected override void PlaySoundFootStep()
    {
        stepId = (stepId + 1) % bladeMasterSound.footsteps.Length;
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
    /// Hard switch with no blending: every fading state is disabled and dropped, and the new state
    /// starts at full weight from time 0.
    /// </summary>
    private void PlayAnimation(AnimationState state)
    {
        for (int i = 0; i < fadingStates.Count; i++)
        {
            fadingStates[i].weight = 0f;
            fadingStates[i].enabled = false;
        }

        fadingStates.Clear();
        currentState.enabled = false;
        currentState.weight = 0f;
        currentState = state;
        currentState.weight = 1f;
        currentState.time = (currentStateTime = 0f);
        currentState.enabled = true;
        stepTimeAlready = 0f;
    }

    /// <summary>
    /// Swaps the current state but keeps the playhead: the new state starts at weight 0 at the old
    /// state's time, so a charge animation can replace a wind-up mid-motion.
    /// </summary>
    private void ExchangeAnimation(AnimationState state, float fadeTime)
    {
        if (currentState == state)
        {
            return;
        }

        animationFadeTime = fadeTime;
        for (int i = 0; i < fadingStates.Count; i++)
        {
            if (state.name == fadingStates[i].name)
            {
                fadingStates.RemoveAt(i);
            }
        }

        fadingStates.Add(currentState);
        currentState = state;
        currentState.weight = 0f;
        currentState.time = currentStateTime;
        currentState.enabled = true;
        stepTimeAlready = 0f;
    }

    /// <summary>
    /// Starts a blend into state over fadeTime. If state is still fading out it is pulled back as
    /// current without resetting its weight or time, so it resumes from where it was.
    /// </summary>
    private void CrossfadeAnimation(AnimationState state, float fadeTime)
    {
        if (currentState == state)
        {
            return;
        }

        animationFadeTime = fadeTime;
        // In the pulled-back case stepTimeAlready follows the resumed time so footsteps do not
        // fire at once.
        for (int i = 0; i < fadingStates.Count; i++)
        {
            if (state.name == fadingStates[i].name)
            {
                fadingStates.RemoveAt(i);
                fadingStates.Add(currentState);
                currentState = state;
                stepTimeAlready = currentState.time;
                return;
            }
        }

        fadingStates.Add(currentState);
        currentState = state;
        currentState.weight = 0f;
        currentState.time = (currentStateTime = 0f);
        currentState.enabled = true;
        stepTimeAlready = 0f;
    }

    /// <summary>
    /// Lowers weight by step over fade time, e.g. 0.003 / 0.15 = 0.02 per step, while still
    /// advancing time; returns true once weight reaches 0 so the caller can drop it.
    /// </summary>
    private bool FadeOutAnimation(AnimationState state, float aI)
    {
        state.weight -= aI / animationFadeTime;
        state.time += aI * state.speed;
        if (state.weight <= 0f)
        {
            state.enabled = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Raises weight by the same step rule as the fade-out, clamped to 0–1.
    /// </summary>
    private void FadeInAnimation(AnimationState state, float aI)
    {
        state.weight = Mathf.Clamp(state.weight + aI / animationFadeTime, 0f, 1f);
        state.time += aI * state.speed;
    }

    /// <summary>
    /// Like FadeInAnimation but tracks time in currentStateTime, which ExchangeAnimation later
    /// copies to a replacement state.
    /// </summary>
    private void FadeInCurrentState(float aI)
    {
        currentState.weight = Mathf.Clamp(currentState.weight + aI / animationFadeTime, 0f, 1f);
        currentStateTime += aI * currentState.speed;
        currentState.time = currentStateTime;
    }

    private void ContinueAnimation(AnimationState state, float aI)
    {
        state.time += aI * state.speed;
    }

    /// <summary>
    /// Advances footsteps, blending, sampling and trails for this frame, then eases the yaw toward
    /// facingAngle.
    /// </summary>
    private void RunAnimations()
    {
        // A step plays when the move animation has advanced, with a lookahead of 1.7 frames, more
        // than half its length past the last step, giving two steps per cycle.
        if (currentState == animationMove)
        {
            stepCounter += t;
            if (currentState.time + t * 1.7f - stepTimeAlready > currentState.length / 2f)
            {
                stepTimeAlready = currentState.time;
                PlaySoundFootStep();
            }
            else
            {
                // If the stored step time is more than half a length ahead of the current time, as
                // after a time reset, it is pulled back so the comparison above works again.
                if (stepTimeAlready > currentState.length / 2f + currentState.time)
                {
                    stepTimeAlready = currentState.time;
                }
            }
        }

        if (t > 0f)
        {
            // The target yaw is computed once, 12t of the way toward facingAngle; at t = 0.016
            // that is about 19 percent.
            float yAngle = Mathf.LerpAngle(transform.eulerAngles.y, facingAngle, t * 12f);
            // Sub-steps in 0.003 s increments until tempT reaches t, sampling the animation each
            // time so trails get intermediate blade positions; the trail timestamp Time.time - t +
            // tempT spreads samples across the frame. At the 0.066 s cap this is about 22 samples.
            while (tempT < t)
            {
                tempT += animationIncrement;
                for (int i = 0; i < fadingStates.Count; i++)
                {
                    if (FadeOutAnimation(fadingStates[i], animationIncrement))
                    {
                        fadingStates.RemoveAt(i);
                        i--;
                    }
                }

                FadeInCurrentState(animationIncrement);
                animation.Sample();
                // A trail with time 0 is cleared each sub-step; trails with positive time are
                // iterated with the sub-step timestamp.
                if (rightSwipe.time > 0f)
                {
                    rightSwipe.Itterate(Time.time - t + tempT);
                }
                else
                {
                    rightSwipe.ClearTrail();
                }

                if (leftSwipe.time > 0f)
                {
                    leftSwipe.Itterate(Time.time - t + tempT);
                }
                else
                {
                    leftSwipe.ClearTrail();
                }
            }

            // The overshoot carries into the next frame: with t 0.016, tempT ends at 0.018 and
            // starts the next frame at 0.002.
            tempT -= t;
            transform.eulerAngles = new Vector3(0f, yAngle, 0f);
            if (rightSwipe.time > 0f)
            {
                rightSwipe.UpdateTrail(Time.time);
            }

            if (leftSwipe.time > 0f)
            {
                leftSwipe.UpdateTrail(Time.time);
            }
        }
    }

    /// <summary>
    /// Runs after Update so animations are sampled with the state chosen this frame; outside
    /// attacks both trails shrink by t per frame within 0–1.
    /// </summary>
    protected virtual void LateUpdate()
    {
        RunAnimations();
        if (actionType == ActionType.Attacking)
        {
            return;
        }

        rightSwipe.time = Mathf.Clamp(rightSwipe.time - t, 0f, 1f);
        leftSwipe.time = Mathf.Clamp(leftSwipe.time - t, 0f, 1f);
    }

    /// <summary>
    /// Per-frame state machine: input checks, energy drain, then one branch for the current
    /// actionType that moves the hero and writes x, y and z back to the transform.
    /// </summary>
    protected override void Update()
    {
        // t is the scaled frame time clamped to 0.066, so a long frame never moves the hero or
        // counts down timers by more than 0.066 s.
        t = Mathf.Clamp(Time.deltaTime * speedM, 0f, 0.066f);
        // During Dying nothing here runs, including movement and energy drain.
        if (actionType == ActionType.Dying)
        {
            return;
        }

        if (((Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer) || Application.platform == RuntimePlatform.WindowsPlayer)
            && actionType != ActionType.IdleInventory && checkingMouse)
        {
            CheckKeyboard();
            // Pressing E adds 0.1 energy and sets focusCooldown to 3.
            if (Input.GetKeyDown(KeyCode.E))
            {
                energy += 0.1f;
                focusCooldown = 3f;
            }
        }

        if (Platform.usesGamepad)
        {
            CheckXperiaControls(false);
        }

        // These clocks grow every frame and are reset on release and on leaving a stationary
        // state; AttackRelease and Move compare them against thresholds.
        attackBetweenTime += t;
        moveBetweenTime += t;
        RunOverTimeEffects();
        // Energy drain: while focusCooldown counts down from a hit's 2.2, nothing drains until it
        // passes 2, then drain ramps up, e.g. 0.1 per second at 1; for one second after it passes
        // 0 the drain is 0.25 × energyM per second, and after that 0.5 × energyM per second.
        if (focusCooldown > 0f)
        {
            focusCooldown -= t;
            if (focusCooldown < 2f)
            {
                energy -= 0.1f * (2f - focusCooldown) * t;
            }
        }
        else
        {
            // The fully charged report is made each frame of that one-second window while energyM
            // is at least 1.
            if (focusCooldown > -1f)
            {
                focusCooldown -= t;
                if (energyM >= 1f)
                {
                    Scoring.RegisterFullyCharged(false);
                }

                energy -= 0.25f * t * energyM;
            }
            else
            {
                energy -= 0.5f * t * energyM;
            }
        }

        // shock falls by 5 per second, undoing the +1 each surviving hit adds in Knock.
        shock -= t * 5f;
        if (actionType == ActionType.Attacking)
        {
            map.CheckPickupables(x, z, 1f, suckRadius);
            // Basic swings: while actionCounter is below actionTime the hero lunges and may
            // charge; the frame it reaches actionTime the swing hits; after that counter counts
            // down the follow-through.
            if (attackVariation == 0 || attackVariation == 1)
            {
                if (actionCounter < actionTime)
                {
                    actionCounter += t;
                    // While still held, holding 0.4 s marks the attack charged and swaps to the
                    // heavy wind-up pose, and 0.8 s forces the release.
                    if (!attackReleased)
                    {
                        if (attackHeldTime < 0.4f)
                        {
                            attackHeldTime += t;
                            // Variation 0 swaps to the Attack3 wind-up and 1 to Attack4, keeping
                            // the playhead through ExchangeAnimation.
                            if (attackHeldTime >= 0.4f)
                            {
                                chargedAttack = true;
                                if (attackVariation % 2 == 0)
                                {
                                    ExchangeAnimation(animationAttack3Anticipation, attack3Delay * 1f);
                                }
                                else
                                {
                                    ExchangeAnimation(animationAttack4Anticipation, attack4Delay * 1f);
                                }
                            }
                        }
                        else
                        {
                            attackHeldTime += t;
                            if (attackHeldTime >= 0.8f)
                            {
                                AttackRelease();
                            }
                        }

                        // Holding pins actionCounter just below actionTime so the hit waits for
                        // the release.
                        if (actionCounter >= actionTime)
                        {
                            actionCounter = actionTime - t * 0.5f;
                        }

                        // The lunge speed loses 5t per frame and is steered toward attackAngle; xI
                        // and zI are overwritten with it.
                        attackVelocityMag *= 1f - t * 5f;
                        facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, t * 11f);
                        Vector2 velocity = Math.Point2OnCircle(facingAngle / 180f * Mathf.PI, attackVelocityMag);
                        xI = velocity.x;
                        zI = velocity.y;
                    }
                    else
                    {
                        // The strike frame: plays the swing, sets the follow-through counter,
                        // shortens it with energy, and lights the trail of the striking hand.
                        if (actionCounter >= actionTime)
                        {
                            if (!chargedAttack)
                            {
                                if (attackVariation == 0)
                                {
                                    sound.PlaySoundHero(sounds.swipesNormal, 0.3f);
                                    attacking = true;
                                    PlayAnimation(animationAttack1);
                                    // The follow-through is shortened up to 40 percent by energyM:
                                    // 0.307 with energyM 0.5 gives 0.2456 s.
                                    counter = baseAttackTimeStandardPrimaryActual * (1f - energyM * 0.4f);
                                    rightSwipe.time = 0.086f;
                                }
                                else
                                {
                                    if (attackVariation == 1)
                                    {
                                        sound.PlaySoundHero(sounds.swipesNormal, 0.3f);
                                        attacking = true;
                                        PlayAnimation(animationAttack2);
                                        counter = baseAttackTimeStandardSecondaryActual * (1f - energyM * 0.4f);
                                        leftSwipe.time = 0.086f;
                                    }
                                }
                            }
                            else
                            {
                                // Charged swings use the Attack3 or Attack4 pose, add 0.2 s of
                                // follow-through and light both trails.
                                if (attackVariation == 0)
                                {
                                    sound.PlaySoundHero(sounds.swipesNormal, 0.3f);
                                    attacking = true;
                                    PlayAnimation(animationAttack3);
                                    counter = baseAttackTimeStandardActual * (1f - energyM * 0.4f) + 0.2f;
                                    leftSwipe.gameObject.active = true;
                                    leftSwipe.time = 0.086f;
                                    rightSwipe.time = 0.086f;
                                }
                                else
                                {
                                    if (attackVariation == 1)
                                    {
                                        sound.PlaySoundHero(sounds.swipesNormal, 0.3f);
                                        attacking = true;
                                        PlayAnimation(animationAttack4);
                                        counter = baseAttackTimeStandardActual * (1f - energyM * 0.4f) + 0.2f;
                                        rightSwipe.gameObject.active = true;
                                        rightSwipe.time = 0.086f;
                                        leftSwipe.time = 0.086f;
                                    }
                                }
                            }

                            // The lunge is cut to a tenth, and a new attack id is stamped so the
                            // map can tell this hit from earlier ones.
                            xI *= 0.1f;
                            zI *= 0.1f;
                            attackCount++;
                            heroAttackObject.id = attackCount;
                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Attack1;
                            // missed stays true unless the swing hits something or touches a
                            // usable object; the result is reported to Scoring either way.
                            bool missed = true;
                            if (!chargedAttack)
                            {
                                if (attackVariation == 0)
                                {
                                    // Uncharged swings use the hand's own damage object with an
                                    // arc argument of 55; a hit adds 0.075 energy up to maxEnergy
                                    // and sets focusCooldown to 2.2, pausing the energy drain.
                                    if (map.BladeMasterAttack(damageObjectAttackLeft, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 55f, EffectType.Slice))
                                    {
                                        if (energy < maxEnergy)
                                        {
                                            energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                        }

                                        focusCooldown = 2.2f;
                                        missed = false;
                                    }
                                }
                                else
                                {
                                    if (map.BladeMasterAttack(damageObjectAttackRight, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 55f, EffectType.Slice))
                                    {
                                        if (energy < maxEnergy)
                                        {
                                            energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                        }

                                        focusCooldown = 2.2f;
                                        missed = false;
                                    }
                                }
                            }
                            else
                            {
                                // Charged swings use damageObject with an arc argument of 130, and
                                // gain the same energy and cooldown.
                                if (map.BladeMasterAttack(damageObject, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 130f, EffectType.Slice))
                                {
                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                    focusCooldown = 2.2f;
                                    missed = false;
                                }
                            }

                            if (map.CheckUsableObjects(x, z, transform.eulerAngles.y))
                            {
                                missed = false;
                            }

                            if (missed)
                            {
                                Scoring.RegisterMiss();
                            }
                            else
                            {
                                Scoring.RegisterPlayerAttack(primaryWeapon.name, secondaryWeapon.name, heroAttackObject.type);
                            }
                        }
                        else
                        {
                            attackVelocityMag *= 1f - t * 5f;
                            facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, t * 11f);
                            Vector2 velocity = Math.Point2OnCircle(facingAngle / 180f * Mathf.PI, attackVelocityMag);
                            xI = velocity.x;
                            zI = velocity.y;
                        }
                    }
                }
                else
                {
                    // Follow-through: the striking hand's trail grows by 1.1t toward counter and
                    // the other shrinks by 0.8t, and neither may exceed counter, so both fade out
                    // as counter reaches 0.
                    counter -= t;
                    // Right trail grows for an uncharged 0 and for any charged swing; the
                    // left-trail test below mirrors this for an uncharged 1.
                    if ((!chargedAttack && attackVariation == 0) || (chargedAttack && attackVariation == 1) || (chargedAttack && attackVariation == 0))
                    {
                        if (rightSwipe.time < counter)
                        {
                            rightSwipe.time += t * 1.1f;
                        }
                        else
                        {
                            rightSwipe.time = counter;
                        }
                    }
                    else
                    {
                        if (rightSwipe.time <= counter)
                        {
                            rightSwipe.time -= t * 0.8f;
                        }
                        else
                        {
                            rightSwipe.time = counter;
                        }
                    }

                    if ((!chargedAttack && attackVariation == 1) || (chargedAttack && attackVariation == 0) || (chargedAttack && attackVariation == 1))
                    {
                        if (leftSwipe.time < counter)
                        {
                            leftSwipe.time += t * 1.1f;
                        }
                        else
                        {
                            leftSwipe.time = counter;
                        }
                    }
                    else
                    {
                        if (leftSwipe.time <= counter)
                        {
                            leftSwipe.time -= t * 0.8f;
                        }
                        else
                        {
                            leftSwipe.time = counter;
                        }
                    }
                }
            }
            else
            {
                // Somersault airtime: y rises by yI and gravity removes 36 per second; steering
                // blends toward 60 percent of movementSpeed, and facing follows the motion.
                if (attackVariation == 4)
                {
                    if (yI != 0f || y > 0f)
                    {
                        y += yI * t;
                        float movementLength = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                        if (movementLength > 0f)
                        {
                            xMovement = xMovement / movementLength * movementSpeed * 0.6f;
                            zMovement = zMovement / movementLength * movementSpeed * 0.6f;
                        }
                        else
                        {
                            xMovement = 0f;
                            zMovement = 0f;
                        }

                        // With t = 0.016, xI keeps about 90 percent of itself and takes 10 percent
                        // from the steering target per frame.
                        xI = xI * (1f - t * 6f) + xMovement * t * 6f;
                        zI = zI * (1f - t * 6f) + zMovement * t * 6f;
                        facingAngle = (attackAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180f - 90f);
                        // Landing: becomes a charged variation 0 swing with a 360-degree hit
                        // around the hero, full damage or 80 percent when minor, then clears
                        // minor.
                        if (y <= 0f)
                        {
                            yI = 0f;
                            y = 0f;
                            invulnerable = false;
                            facingAngle = attackAngle;
                            attackVariation = 0;
                            sound.PlaySoundHero(sounds.swipesNormal, 0.3f);
                            attacking = true;
                            PlayAnimation(animationAttack3);
                            counter = baseAttackTimeStandardActual * (1f - energyM * 0.4f) + 0.2f;
                            leftSwipe.gameObject.active = true;
                            rightSwipe.gameObject.active = true;
                            heroAttackObject.id = attackCount;
                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Somersault;
                            if (!minorAttack)
                            {
                                if (map.BladeMasterAttack(damageObject, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 360f, EffectType.Slice))
                                {
                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                    focusCooldown = 2.2f;
                                }
                            }
                            else
                            {
                                if (map.BladeMasterAttack(new DamageObject(damageObject, 0.8f), heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 360f, EffectType.Slice))
                                {
                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                    focusCooldown = 2.2f;
                                }
                            }

                            map.CheckUsablesAreaDamage(x, z, 1.1f);
                            minorAttack = false;
                        }
                        else
                        {
                            // Gravity of 36 per second: a yI of 10 reaches the top after about
                            // 0.28 s.
                            yI -= 36f * t;
                        }
                    }
                }
                else
                {
                    // Whirlwind, in phases: wait until actionCounter reaches 0 for the first hit,
                    // another hit at 0 after a -attackWhirlwindTime reset, a damageObject hit at
                    // attackWhirlwindTime, then spin freely until the loop reaches 75–85 percent
                    // and wind down.
                    if (attackVariation == 6)
                    {
                        if (!windingDown)
                        {
                            float movementLength = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                            if (movementLength > 0f)
                            {
                                xMovement = xMovement / movementLength * movementSpeed * 0.6f;
                                zMovement = zMovement / movementLength * movementSpeed * 0.6f;
                            }
                            else
                            {
                                xMovement = 0f;
                                zMovement = 0f;
                            }

                            // Before the first hit the hero drifts toward 60 percent speed; when
                            // actionCounter reaches 0 the spin starts, the first 360 hit lands,
                            // and actionCounter becomes -attackWhirlwindTime for the next hit.
                            if (!attacking)
                            {
                                xI = xI * (1f - t * 15f) + xMovement * t * 15f;
                                zI = zI * (1f - t * 15f) + zMovement * t * 15f;
                                actionCounter += t;
                                if (actionCounter >= 0f)
                                {
                                    CrossfadeAnimation(animationWhirlwind, 0.2f);
                                    heroAttackObject.id = attackCount;
                                    heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Whirlwind;
                                    sound.PlaySoundHero(sounds.whirlwind, 0.3f);
                                    whirlwindCount++;
                                    // Even counts use the left hand and odd counts the right hand,
                                    // so consecutive whirlwind hits alternate; each hit adds 0.005
                                    // energy and a 0.5 s drain pause.
                                    if (map.BladeMasterAttack(whirlwindCount % 2 == 0 ? damageObjectAttackLeft : damageObjectAttackRight, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 360f, EffectType.Slice))
                                    {
                                        energy = Mathf.Clamp(energy + 0.005f, 0f, maxEnergy);
                                        focusCooldown = 0.5f;
                                    }

                                    map.CheckUsablesAreaDamage(x, z, 1.1f);
                                    attacking = true;
                                    windingDown = false;
                                    actionCounter = -attackWhirlwindTime;
                                    leftSwipe.gameObject.active = true;
                                    rightSwipe.gameObject.active = true;
                                    rightSwipe.time = 0.4f;
                                    leftSwipe.time = 0.4f;
                                }
                            }
                            else
                            {
                                // Second hit fires when the negative counter climbs back to 0;
                                // trails are held at 0.4 throughout.
                                if (actionCounter < 0f)
                                {
                                    xI = xI * (1f - t * 15f) + xMovement * t * 15f;
                                    zI = zI * (1f - t * 15f) + zMovement * t * 15f;
                                    actionCounter += t;
                                    if (actionCounter >= 0f)
                                    {
                                        heroAttackObject.id = attackCount;
                                        heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Whirlwind;
                                        sound.PlaySoundHero(sounds.whirlwind, 0.3f);
                                        whirlwindCount++;
                                        if (map.BladeMasterAttack(whirlwindCount % 2 == 0 ? damageObjectAttackLeft : damageObjectAttackRight, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 360f, EffectType.Slice))
                                        {
                                            energy = Mathf.Clamp(energy + 0.005f, 0f, maxEnergy);
                                            focusCooldown = 0.5f;
                                        }

                                        map.CheckUsablesAreaDamage(x, z, 1.1f);
                                    }

                                    rightSwipe.time = 0.4f;
                                    leftSwipe.time = 0.4f;
                                }
                                else
                                {
                                    // Third hit fires at attackWhirlwindTime with damageObject,
                                    // raising focusCooldown only up to 0.5 so a longer pause from
                                    // a basic swing is kept.
                                    if (actionCounter < attackWhirlwindTime)
                                    {
                                        xI = xI * (1f - t * 15f) + xMovement * t * 15f;
                                        zI = zI * (1f - t * 15f) + zMovement * t * 15f;
                                        actionCounter += t;
                                        if (actionCounter >= attackWhirlwindTime)
                                        {
                                            windingDown = false;
                                            heroAttackObject.id = attackCount;
                                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Whirlwind;
                                            sound.PlaySoundHero(sounds.whirlwind, 0.3f);
                                            if (map.BladeMasterAttack(damageObject, heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 360f, EffectType.Slice))
                                            {
                                                energy = Mathf.Clamp(energy + 0.005f, 0f, maxEnergy);
                                                if (focusCooldown < 0.5f)
                                                {
                                                    focusCooldown = 0.5f;
                                                }
                                            }

                                            map.CheckUsablesAreaDamage(x, z, 1.1f);
                                        }

                                        rightSwipe.time = 0.4f;
                                        leftSwipe.time = 0.4f;
                                    }
                                    else
                                    {
                                        // Free spin: drift and trails decay until the whirlwind
                                        // loop is 75–85 percent through, then a final hit with an
                                        // arc argument of 25 plays, a 0.2 s counter starts, and
                                        // winding down begins from -0.8 × the interval.
                                        xI *= 1f - t * 3f;
                                        zI *= 1f - t * 3f;
                                        rightSwipe.time -= t * 0.7f;
                                        leftSwipe.time -= t * 0.7f;
                                        // normalizedTime keeps growing across loops, so Repeat
                                        // takes the fractional part; 2.8 gives 0.8, which falls in
                                        // the window.
                                        float loopPosition = Mathf.Repeat(animationWhirlwind.normalizedTime, 1f);
                                        if (loopPosition > 0.75f && loopPosition < 0.85f)
                                        {
                                            windingDown = true;
                                            actionCounter = -attackWhirlwindTime * 0.8f;
                                            counter = 0.2f;
                                            PlayAnimation(animationAttack1);
                                            heroAttackObject.id = attackCount;
                                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Whirlwind;
                                            if (map.BladeMasterAttack(damageObject, heroAttackObject, x, z, 2.5f, xI, zI, 50f, transform.eulerAngles.y, 25f, EffectType.Slice))
                                            {
                                                energy = Mathf.Clamp(energy + 0.005f, 0f, maxEnergy);
                                                if (focusCooldown < 0.5f)
                                                {
                                                    focusCooldown = 0.5f;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Winding down: drift decays and trails shrink; once actionCounter
                            // climbs to 0 the hero goes Idle and the quick-attack streak resets.
                            float movementLength = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                            if (movementLength > 0f)
                            {
                                xMovement = xMovement / movementLength * movementSpeed * 0.6f;
                                zMovement = zMovement / movementLength * movementSpeed * 0.6f;
                            }
                            else
                            {
                                xMovement = 0f;
                                zMovement = 0f;
                            }

                            xI = xI * (1f - t * 2f) + xMovement * t * 2f;
                            zI = zI * (1f - t * 2f) + zMovement * t * 2f;
                            rightSwipe.time -= t * 0.7f;
                            leftSwipe.time -= t * 0.7f;
                            actionCounter += t;
                            if (actionCounter >= 0f)
                            {
                                attacking = false;
                                actionCounter = 0f;
                                counter = 0f;
                                actionType = ActionType.Idle;
                                quickAttacksInARow = 0;
                                minorAttack = false;
                            }
                        }
                    }
                    else
                    {
                        // Power strike: a 0.1 s wind-up from 0.1 to 0.2, then the strike; full
                        // strikes glow, slow time, spend 15 percent of maxEnergy and launch a
                        // blade wave.
                        if (attackVariation == 7)
                        {
                            if (!attacking)
                            {
                                facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, t * 11f);
                                if (actionCounter < 0.2f)
                                {
                                    actionCounter += t;
                                    if (actionCounter >= 0.2f)
                                    {
                                        invulnerable = true;
                                        // The glowing material is used only when it has a texture;
                                        // otherwise the renderer keeps its material.
                                        if (!minorAttack)
                                        {
                                            Debug.Log(" materialGlowing " + materialGlowing.name);
                                            if (materialGlowing != null)
                                            {
                                                if (materialGlowing.mainTexture != null)
                                                {
                                                    Debug.Log(materialGlowing.mainTexture.name);
                                                    unitRenderer.sharedMaterial = materialGlowing;
                                                }
                                                else
                                                {
                                                    Debug.Log("No material Texture!");
                                                }
                                            }

                                            sceneController.SlowTime(0.7f);
                                        }

                                        attacking = true;
                                        PlayAnimation(animationPowerStrike);
                                        leftSwipe.gameObject.active = true;
                                        rightSwipe.gameObject.active = true;
                                        counter = attackWhirlwindTime;
                                        rightSwipe.time = attackWhirlwindTime;
                                        leftSwipe.time = attackWhirlwindTime;
                                        heroAttackObject.id = attackCount;
                                        heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.PowerStrike;
                                        sound.PlaySoundHero(sounds.powerAttack, 0.4f);
                                        // damageObject scaled by powerStrikesM is used for all
                                        // three variants; full strikes pass 4.5 and the blade-wave
                                        // damage object, minor ones with energyM above 0.1 pass 4
                                        // and spend 5 percent, and the rest pass 3 with two dust
                                        // puffs instead of a wave.
                                        if (!minorAttack)
                                        {
                                            projectileController.SpawnProjectile(ProjectileType.BladeWave, new ProjectileInfo(1), damageObjectBladeWave, transform, transform.position, facingAngle * Mathf.PI / 180f, true, 1.5f);
                                            energy -= maxEnergy * 0.15f;
                                            if (map.BladeMasterAttack(new DamageObject(damageObject, powerStrikesM), heroAttackObject, x, z, 4.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 25f, EffectType.Slice))
                                            {
                                                energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                focusCooldown = 2.2f;
                                            }
                                        }
                                        else
                                        {
                                            if (energyM > 0.1f)
                                            {
                                                projectileController.SpawnProjectile(ProjectileType.BladeWave, new ProjectileInfo(1), damageObject, transform, transform.position, facingAngle * Mathf.PI / 180f, true, 0.5f);
                                                energy -= maxEnergy * 0.05f;
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, powerStrikesM), heroAttackObject, x, z, 4f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 25f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                }
                                            }
                                            else
                                            {
                                                // The puffs sit 2 units ahead, offset 0.3 to each
                                                // side of the facing, angled 20 degrees outward.
                                                Vector2 ahead = Math.Point2OnCircle(facingAngle * Mathf.PI / 180f, 2f);
                                                effectsController.MakePuff(x + ahead.x - ahead.y * 0.3f, 0f, z + ahead.y + ahead.x * 0.3f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 20f, 1f);
                                                effectsController.MakePuff(x + ahead.x + ahead.y * 0.3f, 0f, z + ahead.y - ahead.x * 0.3f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle + 20f, -1f);
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, powerStrikesM), heroAttackObject, x, z, 3f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 25f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                }
                                            }
                                        }

                                        map.CheckUsablesAreaDamage(x, z, 1.1f);
                                    }
                                }
                            }
                            else
                            {
                                // After the strike, both trails equal the remaining counter; when
                                // it runs out the glow and invulnerability end, and the shared
                                // check below returns to Idle.
                                rightSwipe.time = counter;
                                leftSwipe.time = counter;
                                counter -= t;
                                if (counter <= 0f)
                                {
                                    minorAttack = false;
                                    invulnerable = false;
                                    RevertToSharedMaterial();
                                }
                            }
                        }
                        else
                        {
                            // Dash: a 0.1 s wind-up, then a burst of 63 (33 when minor) along the
                            // facing, a hit at the start and a hit at 0.07 s, then recovery until
                            // 0.22 s.
                            if (attackVariation == 8)
                            {
                                if (!attacking)
                                {
                                    facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, t * 11f);
                                    // When the wind-up ends, the rest of this frame runs at 40
                                    // percent of t and time is slowed, so the burst is easier to
                                    // follow.
                                    if (actionCounter < 0.1f)
                                    {
                                        actionCounter += t;
                                        if (actionCounter >= 0.1f)
                                        {
                                            actionCounter = 0f;
                                            attacking = true;
                                            leftSwipe.gameObject.active = true;
                                            rightSwipe.gameObject.active = true;
                                            counter = baseAttackTimeActual;
                                            rightSwipe.time = baseAttackTimeActual;
                                            leftSwipe.time = baseAttackTimeActual;
                                            t *= 0.4f;
                                            effectsCounter = 0f;
                                            heroAttackObject.id = attackCount;
                                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Dash;
                                            sound.PlaySoundHero(sounds.charge, 0.4f);
                                            // A full dash glows, is invulnerable and hits with 1.5
                                            // × damageObject and range argument 6.5; a minor dash
                                            // uses 1 × and 3.5 with no glow.
                                            if (!minorAttack)
                                            {
                                                Vector2 dashVelocity = Math.Point2OnCircle(facingAngle / 180f * Mathf.PI, 63f);
                                                xI = dashVelocity.x;
                                                zI = dashVelocity.y;
                                                float speedSum = Mathf.Abs(xI) + Mathf.Abs(zI);
                                                effectsController.MakePuff(x - zI / speedSum * 0.5f, 0f, z + xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, -1f);
                                                effectsController.MakePuff(x + zI / speedSum * 0.5f, 0f, z - xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, 1f);
                                                unitRenderer.material = materialGlowing;
                                                invulnerable = true;
                                                sceneController.SlowTime(0.5f);
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, 1.5f), heroAttackObject, x, z, 6.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 15f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                    hasHitWithDash = true;
                                                }
                                            }
                                            else
                                            {
                                                Vector2 dashVelocity = Math.Point2OnCircle(facingAngle / 180f * Mathf.PI, 33f);
                                                xI = dashVelocity.x;
                                                zI = dashVelocity.y;
                                                float speedSum = Mathf.Abs(xI) + Mathf.Abs(zI);
                                                effectsController.MakePuff(x - zI / speedSum * 0.5f, 0f, z + xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, -1f);
                                                effectsController.MakePuff(x + zI / speedSum * 0.5f, 0f, z - xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, 1f);
                                                sceneController.SlowTime(0.6f);
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, 1f), heroAttackObject, x, z, 3.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 15f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                    hasHitWithDash = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // During the dash, dust puffs spawn every 0.0334 s on both
                                    // sides of the path, placed half a unit sideways using xI and
                                    // zI normalised by their absolute sum.
                                    if (actionCounter < 0.07f)
                                    {
                                        actionCounter += t;
                                        effectsCounter += t;
                                        if (effectsCounter > 0.0334f)
                                        {
                                            effectsCounter -= 0.0334f;
                                            float speedSum = Mathf.Abs(xI) + Mathf.Abs(zI);
                                            effectsController.MakePuff(x - zI / speedSum * 0.5f, 0f, z + xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, -1f);
                                            effectsController.MakePuff(x + zI / speedSum * 0.5f, 0f, z - xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.7f, 1.2f, 1f, facingAngle - 180f, 1f);
                                        }

                                        // At 0.07 s the dash stops at a tenth of its speed and
                                        // strikes an arc argument of 100 with 1.2 × damage, or 0.7
                                        // × when minor.
                                        if (actionCounter >= 0.07f)
                                        {
                                            PlayAnimation(animationDashAttack);
                                            xI *= 0.1f;
                                            zI *= 0.1f;
                                            heroAttackObject.id = attackCount;
                                            heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.Dash;
                                            if (!minorAttack)
                                            {
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, 1.2f), heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 100f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                    hasHitWithDash = true;
                                                }
                                            }
                                            else
                                            {
                                                if (map.BladeMasterAttack(new DamageObject(damageObject, 0.7f), heroAttackObject, x, z, 2.5f, xAttackVector * 12f, zAttackVector * 12f, 50f, transform.eulerAngles.y, 100f, EffectType.Slice))
                                                {
                                                    energy = Mathf.Clamp(energy + 0.075f, 0f, maxEnergy);
                                                    focusCooldown = 2.2f;
                                                    hasHitWithDash = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (!minorAttack)
                                            {
                                                effectsController.MakeLineParticles(x, 1.2f, z, 1.7f, new Vector3(-xI * 0.02f, 1f, -zI * 0.02f), 4f, 0.25f, 0.7f, (int)Mathf.Ceil(180f * t), new Color(0.5f, 0.24f, 0f, 1f), new Vector3(-xI * 0.4f, 0.6f, -zI * 0.4f));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Recovery until 0.22 s ends glow and invulnerability; a
                                        // dash that hit nothing sets the light streak to -1, so
                                        // two light taps are needed before the next dash.
                                        if (actionCounter < 0.22f)
                                        {
                                            actionCounter += t;
                                            if (actionCounter >= 0.22f)
                                            {
                                                minorAttack = false;
                                                invulnerable = false;
                                                RevertToSharedMaterial();
                                                if (!hasHitWithDash)
                                                {
                                                    lightAttacksInARow = -1;
                                                }
                                            }

                                            rightSwipe.time = counter;
                                            leftSwipe.time = counter;
                                            counter -= t;
                                        }
                                        else
                                        {
                                            rightSwipe.time = counter;
                                            leftSwipe.time = counter;
                                            counter -= t;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Ground slam: while held the hero hovers, and hold time grows;
                                // release comes at 0.5 s, or at once with hold reset to 0 when
                                // energyM is under 0.2.
                                if (attackVariation == 5)
                                {
                                    if (!attackReleased)
                                    {
                                        attackHeldTime += t;
                                        if (energyM < 0.2f)
                                        {
                                            attackHeldTime = 0f;
                                            AttackRelease();
                                        }
                                        else
                                        {
                                            if (attackHeldTime >= 0.5f)
                                            {
                                                AttackRelease();
                                            }
                                        }
                                    }

                                    // Hovering: facing turns toward the aim, yI decays by t per
                                    // frame and trails ease toward 0.3.
                                    if (!attacking)
                                    {
                                        facingAngle = Mathf.LerpAngle(facingAngle, attackAngle, t * 11f);
                                        yI *= 1f - t;
                                        y += yI * t;
                                        rightSwipe.time = rightSwipe.time * (1f - t * 3f) + 0.3f * t * 3f;
                                        leftSwipe.time = leftSwipe.time * (1f - t * 3f) + 0.3f * t * 3f;
                                    }
                                    else
                                    {
                                        // Falling: gravity of 16 per second; on dropping to 0.8
                                        // height the slam animation starts and yI is clamped to
                                        // -10 to -4 so the fall is neither too slow nor too hard.
                                        if (y > 0f || yI > 0f)
                                        {
                                            yI -= 16f * t;
                                            if ((yI < 0f && y > 0.8f) || currentState != animationGroundSlam)
                                            {
                                                y += yI * t;
                                                if (y <= 0.8f)
                                                {
                                                    sound.PlaySoundHero(sounds.groundSlam, 0.4f);
                                                    PlayAnimation(animationGroundSlam);
                                                    yI = Mathf.Clamp(yI, -10f, -4f);
                                                }
                                            }
                                            else
                                            {
                                                y += yI * t;
                                            }

                                            // Impact happens 1 unit in front of the hero, and
                                            // counter is set so the shared check ends the attack.
                                            if (y <= 0f)
                                            {
                                                y = 0f;
                                                yI = 0f;
                                                Vector2 slamOffset = Math.Point2OnCircle(facingAngle * Mathf.PI / 180f, 1f);
                                                heroAttackObject.id = attackCount;
                                                heroAttackObject.bladeMasterAttackType = BladeMasterAttackType.GroundSlam;
                                                XperiaPlay.Vibrate();
                                                // Damage multiplier 1 + 0.25 × powerStrikesM + hold
                                                // × (2 + powerStrikesM), radius groundSlamRadius ×
                                                // (1 + hold). With powerStrikesM 3 and hold 0.5: 1 +
                                                // 0.75 + 2.5 = 4.25, and radius 2.35 × 1.5 = 3.525.
                                                map.DamageArea(new DamageObject(damageObjectGroundSlam, 1f + powerStrikesM * 0.25f + attackHeldTime * (2f + powerStrikesM)), heroAttackObject, x + slamOffset.x, z + slamOffset.y, groundSlamRadius + attackHeldTime * groundSlamRadius, true, true);
                                                effectsController.MakeSpiralSmokeBlast(x + slamOffset.x, 0.5f, z + slamOffset.y, Color.white, Color.grey, 2.3f, 3.2f, 0.5f, 400f);
                                                // Holds over 0.2 s add particles, cost 0.14 × hold /
                                                // 0.35 of maxEnergy (0.2 of maxEnergy at 0.5 s) and
                                                // spawn 8 blade waves at 45-degree steps, scaled 0.8
                                                // × hold / 0.5.
                                                if (attackHeldTime > 0.2f)
                                                {
                                                    effectsController.MakeLineParticles(x, 0.5f, z, 1.7f, new Vector3(0f, 0.2f, 0f), 6f, 0.45f, 0.7f, (int)(attackHeldTime * 44f), new Color(0.5f, 0.24f, 0f, 1f), new Vector3(0f, 14f, 0f));
                                                    energy -= maxEnergy * 0.14f * attackHeldTime / 0.35f;
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        float waveAngle = 6.2831855f * i / 8f;
                                                        Vector2 waveOffset = Math.Point2OnCircle(waveAngle, 0.8f);
                                                        effectsController.MakeBladeWave(x + slamOffset.x + waveOffset.x, z + slamOffset.y + waveOffset.y, waveAngle, 0.8f * attackHeldTime / 0.5f);
                                                    }
                                                }

                                                xI *= 0.3f;
                                                zI *= 0.3f;
                                                counter = baseAttackTimeStandardActual;
                                                invulnerable = false;
                                            }

                                            rightSwipe.time = rightSwipe.time * (1f - t * 3f) + 0.3f * t * 3f;
                                            leftSwipe.time = leftSwipe.time * (1f - t * 3f) + 0.3f * t * 3f;
                                        }
                                        else
                                        {
                                            rightSwipe.time = counter;
                                            leftSwipe.time = counter;
                                            counter -= t;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Shared end for every attack: when counter is used up, the hero goes Idle and xI and
            // zI are cut to 40 percent.
            if (counter <= 0f)
            {
                attacking = false;
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
                xI *= 0.4f;
                zI *= 0.4f;
            }

            if (map != null)
            {
                // Normal attacks decay xI and zI by 5t and take one map-constrained step; the dash
                // moves in three steps of a third each so fast motion is checked against walls
                // three times per frame.
                if (attackVariation != 8)
                {
                    xI *= 1f - t * 5f;
                    zI *= 1f - t * 5f;
                    xIT = xI * t;
                    zIT = zI * t;
                    map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
                    x += xIT;
                    z += zIT;
                }
                else
                {
                    xIT = xI * 0.334f * t;
                    zIT = zI * 0.334f * t;
                    map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius * 1.2f);
                    x += xIT;
                    z += zIT;
                    xIT = xI * 0.334f * t;
                    zIT = zI * 0.334f * t;
                    map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius * 1.2f);
                    x += xIT;
                    z += zIT;
                    xIT = xI * 0.334f * t;
                    zIT = zI * 0.334f * t;
                    map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius * 1.2f);
                    x += xIT;
                    z += zIT;
                }
            }
            else
            {
                // Without a map there is no movement this frame; the map is looked up for later
                // frames.
                map = (FindObjectOfType(typeof(Map)) as Map);
            }

            transform.position = new Vector3(x, y, z);
            shadowObjectTransform.position = new Vector3(x, 0.067f, z);
            return;
        }

        // Hurt: xI and zI decay by about 3.8t per frame, the hero slides under the map constraint,
        // and when actionCounter runs out it returns to Moving if input is pending or else to
        // Idle.
        if (actionType == ActionType.Hurt)
        {
            xI *= 1f - t * 1f;
            zI *= 1f - t * 1f;
            xI -= xI * 2.8f * t;
            zI -= zI * 2.8f * t;
            xIT = xI * t;
            zIT = zI * t;
            if (map != null)
            {
                map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
            }
            else
            {
                map = (FindObjectOfType(typeof(Map)) as Map);
            }

            x += xIT;
            z += zIT;
            transform.position = new Vector3(x, 0f, z);
            facingAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180f + 90f;
            actionCounter -= t;
            if (actionCounter <= 0f)
            {
                if (xMovement != 0f || zMovement != 0f)
                {
                    actionType = ActionType.Moving;
                    stepTimeAlready = 0f;
                    CrossfadeAnimation(animationMove, 0.1f);
                    return;
                }

                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.1f);
                return;
            }
        }
        else
        {
            // Moving: input is scaled to movementSpeed, xI and zI blend toward it by 15t, and the
            // step is constrained by the map.
            if (actionType == ActionType.Moving)
            {
                if (xMovement != 0f || zMovement != 0f)
                {
                    float movementLength = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                    if (movementLength > 0f)
                    {
                        xMovement = xMovement / movementLength * movementSpeed;
                        zMovement = zMovement / movementLength * movementSpeed;
                        if (actionType == ActionType.Idle)
                        {
                            stepTimeAlready = 0f;
                            CrossfadeAnimation(animationMove, 0.2f);
                            actionType = ActionType.Moving;
                        }
                    }

                    xI = xI * (1f - t * 15f) + xMovement * t * 15f;
                    zI = zI * (1f - t * 15f) + zMovement * t * 15f;
                    xIT = xI * t;
                    zIT = zI * t;
                    if (map != null)
                    {
                        map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
                    }
                    else
                    {
                        map = (FindObjectOfType(typeof(Map)) as Map);
                    }

                    x += xIT;
                    z += zIT;
                    map.CheckPickupables(x, z, 1f, suckRadius);
                    transform.position = new Vector3(x, 0f, z);
                    facingAngle = Math.GetAngle(-xIT, zIT) / Mathf.PI * 180f - 90f;
                    // Input is consumed here, so without another Move call next frame the hero
                    // stops.
                    xMovement = 0f;
                    zMovement = 0f;
                }
                else
                {
                    // No input while Moving: return to Idle and report the halt.
                    if (actionType == ActionType.Moving || actionType == ActionType.Attacking)
                    {
                        stepTimeAlready = 0f;
                        CrossfadeAnimation(animationIdle, 0.2f);
                        actionType = ActionType.Idle;
                        Scoring.RegisterPlayerHalt();
                    }
                }
            }
            else
            {
                // Idle: xI and zI decay by 15t; while unpaused and alive, pickups are either
                // pulled in until suckingPickupablesTime runs out or checked within suckRadius.
                if (actionType == ActionType.Idle)
                {
                    xI *= 1f - t * 15f;
                    zI *= 1f - t * 15f;
                    if (!SceneController.isPaused && health > 0)
                    {
                        if (suckingPickupables)
                        {
                            map.SuckPickupables(x, z, 0.8f);
                            suckingPickupablesTime -= t;
                            if (suckingPickupablesTime < 0f)
                            {
                                suckingPickupables = false;
                            }
                        }
                        else
                        {
                            map.CheckPickupables(x, z, 1f, suckRadius);
                        }
                    }
                }
                else if (actionType == ActionType.Respawn)
                {
                    RunRespawn();
                }
            }
        }
    }

    /// <summary>
    /// Destroys the weapon models, clears both sound references, then runs the base teardown.
    /// </summary>
    public override void DestroySelf()
    {
        if (primaryWeapon != null)
        {
            Destroy(primaryWeapon.gameObject);
        }

        if (secondaryWeapon != null)
        {
            Destroy(secondaryWeapon.gameObject);
        }

        sounds = (bladeMasterSound = null);
        base.DestroySelf();
    }
}
