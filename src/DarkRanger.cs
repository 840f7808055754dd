/*
 * A playable ranged hero built on the shared Hero base. It sets up its animation states and works
 * out health, damage and ghost-missile timing from level, inventory, unlocked perks and skin, then
 * turns aim input into charged arrow shots. Update runs once per frame: it clamps the frame step
 * into t, drains focus energy, polls mouse or gamepad input, advances the charge until the held
 * arrow is released, and moves the character. Attack(float) handles auto-targeting, spawns the
 * held projectile, fires side ghost arrows at high energy and detects fast aim spinning for the
 * spirit trap. Animations are blended by hand through currentStates and fadingStates, and
 * LateUpdate fades and samples them. Initialise must run before Activate, because Activate plays
 * states and uses lists that Initialise creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Characters/Dark Ranger")]
public class DarkRanger : Hero {

    /// <summary>
    /// Type handed to the spawner for the main charged arrow. ReplaceSecondaryWeapon sets it from
    /// the equipped arrow item and falls back to the plain Arrow type.
    /// </summary>
    ProjectileType projectileType = ProjectileType.Arrow;

    /// <summary>
    /// Parent and spawn position for the charged, mighty and savage arrows.
    /// </summary>
    public Transform handTransform;

    /// <summary>
    /// Its item is swapped in ReplacePrimaryWeapon and its layer is switched in SetInventory. Its
    /// name is sent to scoring on each release, and its game object is destroyed in DestroySelf.
    /// </summary>
    public WeaponDarkRanger primaryWeapon;

    /// <summary>
    /// Default item placed into inventory slot 12 when Activate finds no primary weapon.
    /// </summary>
    public ItemDarkRanger baseWeaponItem;

    /// <summary>
    /// Default arrows placed into slot 13 when the PoisonArrows perk is locked.
    /// </summary>
    public Item baseArrowItem;

    /// <summary>
    /// Arrows placed into slot 13 instead of the base arrows once the PoisonArrows perk is
    /// unlocked.
    /// </summary>
    public Item baseArrowPoisonItem;

    /// <summary>
    /// Receives attackAngle every LateUpdate while attacking without auto-targeting.
    /// </summary>
    public Pointer pointer;

    /// <summary>
    /// Holds the left-button state between the down and up events, so CheckMouse keeps aiming for
    /// as long as the button is held.
    /// </summary>
    private bool mouseDown;

    /// <summary>
    /// Movement yaw in degrees. Move sets it from input and Update sets it from the constrained
    /// step, and TurnBody compares it with attackAngle.
    /// </summary>
    private float moveAngle;

    /// <summary>
    /// Facing yaw eased toward its target by TurnBody, then written to the transform.
    /// </summary>
    private float currentAngle;

    /// <summary>
    /// Counts spawned ghost arrows. Its parity picks the side: an odd count gives dir +1 and an
    /// even count gives -1.
    /// </summary>
    protected int ghostArrowCounter;

    /// <summary>
    /// Seconds gathered toward the next ghost arrow. CalculateStats clamps it to [0,
    /// ghostMisslesRate].
    /// </summary>
    protected float ghostMisslesCounter;

    /// <summary>
    /// Set by the MoreGhostArrows perk. It allows a mirrored second ghost arrow whenever energyM is
    /// above 1.
    /// </summary>
    protected bool ghostMissilesUpgraded;

    /// <summary>
    /// Set by the FasterFocusFiring perk. Energy then shortens the charge time more strongly in
    /// Attack: factor 0.45 instead of 0.25.
    /// </summary>
    protected bool fasterFocusFiring;

    /// <summary>
    /// Time.time of the last mighty arrow. It drives the 3.2 s gate in Attack and the 3.5 s gate in
    /// CanShootArrowMightyNow.
    /// </summary>
    protected float arrowMightyTime;

    /// <summary>
    /// Time.time of the last savage volley, used for its 3 s cooldown.
    /// </summary>
    protected float arrowSavageTime;

    /// <summary>
    /// The three skill flags below are read from unlocked perks in Activate.
    /// </summary>
    protected bool canShootArrowMighty;

    protected bool canShootArrowSavage;

    protected bool canLaySpiritTrap;

    /// <summary>
    /// Aim angle at which the current spin gesture began.
    /// </summary>
    protected float turnAngleStart;

    /// <summary>
    /// Decaying sum of the aim change during a spin. Its sign also chooses which way dif is
    /// wrapped.
    /// </summary>
    protected float turnAngleTotal;

    /// <summary>
    /// Time.time when the current spin started. The average spin rate is measured from it.
    /// </summary>
    protected float turnStartTime;

    /// <summary>
    /// Raw aim angle passed to Attack on the previous call.
    /// </summary>
    protected float turnLastAngle;

    /// <summary>
    /// Undecayed sum of whole-degree aim changes during a spin.
    /// </summary>
    protected float turnAngleDiffTotal;

    /// <summary>
    /// True while a possible spirit-trap spin is being tracked.
    /// </summary>
    protected bool turningCommand;

    protected float lastAttackTime;

    /// <summary>
    /// Time.time when attack input was released while attacking. A new press more than 0.4 s later
    /// clears shortAttacksCount.
    /// </summary>
    protected float lastAttackTimeEnded;

    /// <summary>
    /// Start time of the current charge. Releases within 0.3 s count as short taps, and
    /// CanShootArrowMightyNow measures charge length from here.
    /// </summary>
    protected float attackStartTime;

    /// <summary>
    /// Streak of quick taps. Any positive count lets a held attack become a mighty arrow, and more
    /// than 2 fires the savage volley on release.
    /// </summary>
    protected int shortAttacksCount;

    /// <summary>
    /// Time.time of the last spirit trap, used for its 8 s cooldown.
    /// </summary>
    protected float magicCircleTime;

    /// <summary>
    /// Becomes false once a charged arrow is released. Releasing input cancels the held projectile
    /// and restores idle or walk only while it is false, then sets it back to true.
    /// </summary>
    bool firstShot = true;

    /// <summary>
    /// Assigned per instance. Initialise copies it into sounds, and all playback reads from sounds.
    /// </summary>
    public DarkRangerSound darkRangerSound;
    private DarkRangerSound sounds;

    /// <summary>
    /// Interval scale between ghost arrows. CalculateStats derives it from ghostMisslesRateBase, so
    /// the 1.5 initialiser is replaced.
    /// </summary>
    protected float ghostMisslesRate = 1.5f;

    /// <summary>
    /// Perk-dependent base set in Initialise: 0.5 with MoreGhostArrows, otherwise 0.9.
    /// </summary>
    protected float ghostMisslesRateBase = 1.5f;

    /// <summary>
    /// energyM threshold above which ghost arrows start. It is derived from the base value divided
    /// by the ghost-arrow multiplier.
    /// </summary>
    protected float ghostMisslesStartEnergy = 0.3f;

    protected float ghostMisslesStartEnergyBase = 0.3f;

    /// <summary>
    /// Looked up by clip name and configured once in Initialise.
    /// </summary>
    protected AnimationState animationAttack1Anticipation;
    protected AnimationState animationAttack1;
    protected AnimationState animationMoveAttack;
    protected AnimationState animationMove;
    protected AnimationState animationHurt;
    protected AnimationState animationDeath;
    protected AnimationState animationRetreat;
    protected AnimationState animationStrafeLeft;
    protected AnimationState animationStrafeRight;
    protected AnimationState animationIdleLegs;
    protected AnimationState animationIdle;
    protected AnimationState animationIdleInventory;
    protected AnimationState animationTurnRight;
    protected AnimationState animationTurnLeft;
    protected AnimationState animationResurection;

    /// <summary>
    /// Seconds for a full fade. Each CrossfadeAnimation overwrites it, so the latest value times
    /// every state that is currently fading.
    /// </summary>
    protected float animationFadeTime = 0.15f;
    /// <summary>
    /// Per-frame fade and time step used by RunAnimations. LateUpdate sets it to t before each run.
    /// </summary>
    protected float animationIncrement = 0.003f;

    protected float facingAngle;
    /// <summary>
    /// Which attacking locomotion clip is playing. None makes TurnBody pick and crossfade a clip
    /// again on its next pass.
    /// </summary>
    private Direction walkDirection = Direction.Up;
    protected float tempT;

    /// <summary>
    /// Set when the attack window counter runs out. Update consumes it at the end of the same frame
    /// to stop attacking.
    /// </summary>
    protected bool cancelAttacking;

    /// <summary>
    /// Damage for ghost arrows. It is built from damageObject with factor 0.25 plus a small level
    /// bonus.
    /// </summary>
    protected DamageObject damageObjectLesser;

    /// <summary>
    /// Damage for the savage volley's area hit. It is built from damageObject with factor 1.25 and
    /// has knockBack 0.99.
    /// </summary>
    protected DamageObject damageArrowWaveObject;

    /// <summary>
    /// States being faded in or held at full weight. PlayAnimation and CrossfadeAnimation ignore
    /// requests for a state already in this list.
    /// </summary>
    protected List<AnimationState> currentStates;

    /// <summary>
    /// States fading out. RunAnimations removes each one once its weight reaches zero.
    /// </summary>
    protected List<AnimationState> fadingStates;
    /// <summary>
    /// Clip time of the last footstep. It resets to 0 whenever a new animation starts.
    /// </summary>
    protected float stepTimeAlready;
    /// <summary>
    /// Yaw at the start of respawn, used as the base for the spin in RunRespawn.
    /// </summary>
    protected float startEulerY;

    public DarkRanger() {
    }

    /// <summary>
    /// The initialised guard makes repeat calls do nothing. The first call finds scene objects,
    /// places the hero at the map start, configures every animation state, reads perks and finishes
    /// with CalculateStats.
    /// </summary>
    public override void Initialise() {
        if (!initialised) {
            base.Initialise();
            initialised = true;
            sounds = darkRangerSound;

            // These scene lookups happen once. Update looks up the map again only if it turns out
            // to be null.
            map = FindObjectOfType(typeof(Map)) as Map;
            director = FindObjectOfType(typeof(Director)) as Director;

            projectileController = FindObjectOfType(typeof(ProjectileController)) as ProjectileController;

            // x and z mirror the transform position. Movement code updates them and writes them
            // back to the transform.
            transform.position = map.GetHeroStartPosition();
            x = transform.position.x;
            z = transform.position.z;

            animationIdle = animation["Idle"];
            animationIdle.speed = 0.3f;
            animationIdleInventory = animation["InventoryIdle"];
            animationIdleInventory.speed = 0.3f;
            animationDeath = animation["Death"];

            animationHurt = animation["Hurt"];
            animationHurt.speed = 0.6f;

            animationAttack1 = animation["Attack1"];
            // Mixing from spine1 recursively limits the attack clips to the upper body, so the
            // legs can keep walking. Layer 3 puts them above the default-layer clips, and
            // FadeAttacks finds attack states by this layer number.
            animationAttack1.AddMixingTransform(transformSpine1, true);
            animationAttack1Anticipation = animation["Attack1Anticipation"];
            animationAttack1Anticipation.AddMixingTransform(transformSpine1, true);

            animationAttack1.layer = 3;
            animationAttack1Anticipation.layer = 3;

            animationMoveAttack = animation["MoveAttack"];
            // Locomotion clips used while attacking drive both thighs recursively and the hips
            // alone. This leaves the upper body to the layer-3 attack clips.
            animationMoveAttack.AddMixingTransform(transformThighLeft, true);
            animationMoveAttack.AddMixingTransform(transformThighRight, true);
            animationMoveAttack.AddMixingTransform(transformHips, false);
            animationMoveAttack.speed = 0.6f;

            animationMove = animation["Move"];
            animationMove.speed = 0.52f;

            animationRetreat = animation["Retreat"];
            animationRetreat.AddMixingTransform(transformThighLeft, true);
            animationRetreat.AddMixingTransform(transformThighRight, true);
            animationRetreat.AddMixingTransform(transformHips, false);
            animationRetreat.speed = 0.6f;

            animationStrafeLeft = animation["StrafeLeft"];
            animationStrafeLeft.AddMixingTransform(transformThighLeft, true);
            animationStrafeLeft.AddMixingTransform(transformThighRight, true);
            animationStrafeLeft.AddMixingTransform(transformHips, false);
            animationStrafeLeft.speed = 0.6f;

            animationStrafeRight = animation["StrafeRight"];
            animationStrafeRight.AddMixingTransform(transformThighLeft, true);
            animationStrafeRight.AddMixingTransform(transformThighRight, true);
            animationStrafeRight.AddMixingTransform(transformHips, false);
            animationStrafeRight.speed = 0.6f;

            animationIdleLegs = animation["IdleLegs"];
            animationIdleLegs.AddMixingTransform(transformThighLeft, true);
            animationIdleLegs.AddMixingTransform(transformThighRight, true);
            animationIdleLegs.AddMixingTransform(transformHips, false);

            animationTurnLeft = animation["TurnLeft"];
            animationTurnRight = animation["TurnRight"];
            // The lean clips sit on their own high layers. They are enabled at weight 0 and parked
            // at normalizedTime 1, so they act as a fixed pose whose weight Lean sets. They mix
            // only into spine1, non-recursively.
            animationTurnRight.layer = 16;
            animationTurnLeft.layer = 15;
            animationTurnRight.weight = 0f;
            animationTurnLeft.weight = 0f;
            animationTurnLeft.enabled = true;
            animationTurnRight.enabled = true;
            animationTurnLeft.normalizedTime = 1f;
            animationTurnRight.normalizedTime = 1f;
            animationTurnRight.AddMixingTransform(transformSpine1, false);
            animationTurnLeft.AddMixingTransform(transformSpine1, false);

            animationResurection = animation["Resurection"];
            animationResurection.speed = 0.4f;

            animationDeath.speed = 0.4f;

            fadingStates = new List<AnimationState>();
            currentStates = new List<AnimationState>();

            facingAngle = transform.eulerAngles.y;

            speedM = 1f;
            attackVariation = -1;

            CalculateFootStepRate();
            // Base charge time. CalculateGear scales it by the attack speed multiplier into
            // attackTime.
            attackTimeBase = 0.7f;

            // Leaves inventory view: the weapon goes to the Enemies layer and plain idle plays.
            SetInventory(false);

            fasterFocusFiring = ContentController.IsUnlocked(PerkType.FasterFocusFiring);

            // The perk chooses a shorter ghost-arrow interval and a lower energy threshold: 0.5
            // and 0.15 with the perk, 0.9 and 0.25 without. The derived values are recomputed
            // right after in CalculateStats.
            if (ContentController.IsUnlocked(PerkType.MoreGhostArrows)) {
                ghostMisslesRateBase = 0.5f;
                ghostMissilesUpgraded = true;
                ghostMisslesStartEnergyBase = 0.15f;
                ghostMisslesStartEnergy = ghostMisslesStartEnergyBase;
            }
            else {
                ghostMissilesUpgraded = false;
                ghostMisslesRateBase = 0.9f;
                ghostMisslesStartEnergyBase = 0.25f;
                ghostMisslesStartEnergy = ghostMisslesStartEnergyBase;
            }

            CalculateStats();
        }
    }

    /// <summary>
    /// Makes sure slot 12 holds a primary weapon and slot 13 holds arrows. Empty slots get the
    /// defaults. Existing items are re-applied through the Replace methods, which also recompute
    /// gear and stats. Health is then refilled and the active-skill perks are read.
    /// </summary>
    public override void Activate() {
        base.Activate();

        if (inventory.GetPrimaryWeapon() == null) {
            inventory.AddItem(baseWeaponItem, 12);

        }
        else {
            ReplacePrimaryWeapon(inventory.GetItem(12));
        }

        if (inventory.GetSecondaryWeapon() == null) {
            if (!ContentController.IsUnlocked(PerkType.PoisonArrows))
                inventory.AddItem(baseArrowItem, 13);
            else
                inventory.AddItem(baseArrowPoisonItem, 13);
        }
        else {
            ReplaceSecondaryWeapon(inventory.GetItem(13));
        }

        CalculateGear();
        CalculateStats();

        // Set after CalculateStats so health starts at the freshly computed maxHealth.
        health = maxHealth;

        PlayAnimation(animationIdle, true);

        canShootArrowMighty = ContentController.IsUnlocked(PerkType.GhostArrowBlast);
        canShootArrowSavage = ContentController.IsUnlocked(PerkType.WaveOfArrows);
        canLaySpiritTrap = ContentController.IsUnlocked(PerkType.SpiritTrap);
    }

    protected override void Start() {
        base.Start();
    }

    protected override void CalculateFootStepRate() {
        // Footstep interval scales inversely with the MoveAttack clip speed. With the speed of 0.6
        // set in Initialise it is 0.44 / 0.6 ≈ 0.73.
        stepRate = 0.44f / animation["MoveAttack"].speed;
    }

    /// <summary>
    /// Sets aim, movement and facing yaw together, so no code eases from an old direction
    /// afterwards.
    /// </summary>
    public override void SetAngle(float yAngle) {
        attackAngle = yAngle;
        moveAngle = yAngle;
        facingAngle = yAngle;
        transform.eulerAngles = new Vector3(0, yAngle, 0);
    }

    /// <summary>
    /// Runs after base stats. It computes projectile info, then health, perk-boosted status
    /// effects, the level damage bonus, the derived damage objects and the ghost-missile timing,
    /// then skin bonuses, and finally refreshes shards and the description text.
    /// </summary>
    protected override void CalculateStats() {
        base.CalculateStats();

        CalculateProjectileInfo();

        float hpM = inventory.GetTotalHPMultiplier();
        // Example: level 10, no HP bonus, multiplier 1 gives 20 + 24 = 44. The standard skin then
        // raises this to ceil(48.4) = 49.
        maxHealth = (int)Mathf.Ceil((20 + level * 2.4f + inventory.GetTotalHPBonus()) * hpM);

        // Poison damage is scaled by 1.25 and rounded, so 8 becomes 10. Each positive chance gets
        // 0.01 plus round(chance × 125) / 100 added, so 0.2 becomes 0.2 + 0.01 + 0.25 = 0.46.
        if (ContentController.IsUnlocked(PerkType.IncreasedPoisonEffects)) {
            if (damageObject.damagePoison > 0)
                damageObject.damagePoison = Mathf.RoundToInt(damageObject.damagePoison * 1.25f);

            if (damageObject.panicChance > 0)
                damageObject.panicChance += 0.01f + Mathf.Round(damageObject.panicChance * 125) * 0.01f;

            if (damageObject.tastyPoisonChance > 0)
                damageObject.tastyPoisonChance += 0.01f + Mathf.Round(damageObject.tastyPoisonChance * 125) * 0.01f;
        }

        // Level damage bonus, truncated. At level 10, sqrt(13) ≈ 3.61 plus 3.3 gives 6.
        damageObject.AddDamage((int)(Mathf.Sqrt(level * 1.3f) + level * 0.33f));

        // The derived objects are built after the main damage is final, so they inherit the perk
        // and level changes. At level 10 the lesser object gains (int)sqrt(2.5) = 1.
        damageObjectLesser = new DamageObject(damageObject, 0.25f);
        damageObjectLesser.AddDamage((int)(Mathf.Sqrt(level * 0.25f)));

        damageArrowWaveObject = new DamageObject(damageObject, 1.25f);
        damageArrowWaveObject.knockBack = 0.99f;

        // Clamped against the previous rate, before the rate below is recomputed.
        ghostMisslesCounter = Mathf.Clamp(ghostMisslesCounter, 0f, ghostMisslesRate);

        float attackSpeedM = inventory.GetTotalAttackSpeedMultiplier();
        float ghostArrowsM = inventory.GetTotalGhostArrowsMultiplier();

        // Example: base 0.9 with both multipliers at 1 gives 0.9 × 2 × 0.5 = 0.9. A larger attack
        // speed multiplier lengthens the interval, and a larger ghost-arrow multiplier shortens
        // it.
        ghostMisslesRate = ghostMisslesRateBase * (1f + attackSpeedM) * 0.5f / ghostArrowsM;
        ghostMisslesStartEnergy = ghostMisslesStartEnergyBase / ghostArrowsM;

        energyGainM = inventory.GetTotalComboGainMultiplier();

        // The standard skin (or none) adds 10% health. The second armour skin sets both
        // start-energy values to -0.05, so the ghost-arrow threshold drops below zero.
        if (heroSkinType == SkinType.SkinDarkRanger_Standard || heroSkinType == SkinType.None) {
            maxHealth = (int)Mathf.Ceil(maxHealth * 1.1f);
        }
        else if (heroSkinType == SkinType.SkinDarkRanger_Armour1) {
        }
        else if (heroSkinType == SkinType.SkinDarkRanger_Armour2) {
            ghostMisslesStartEnergy = ghostMisslesStartEnergyBase = -0.05f;
        }

        // Keeps current health within the new maximum after gear or level changes.
        if (health > maxHealth) {
            health = maxHealth;
        }

        CalculateShards();
        CalculateGearDescription();
    }

    /// <summary>
    /// Plays the level-up sound and recomputes stats for the new level. Both happen only when a
    /// sound player is present.
    /// </summary>
    protected override void LevelUp() {
        if (sound != null) {
            sound.PlaySoundHero(sounds.levelUp, 0.5f);
            CalculateStats();
        }
    }

    /// <summary>
    /// In inventory view the weapon moves to the Hero layer and the inventory idle plays. Otherwise
    /// it moves back to the Enemies layer. PlayAnimation with true stops every other tracked state.
    /// </summary>
    public override void SetInventory(bool isInInventory) {
        base.SetInventory(isInInventory);
        if (isInInventory) {
            LayerMask layer = LayerMask.NameToLayer("Hero");
            if (primaryWeapon != null)
                primaryWeapon.gameObject.layer = layer;

            PlayAnimation(animationIdleInventory, true);
        }
        else {
            LayerMask layer = LayerMask.NameToLayer("Enemies");
            if (primaryWeapon != null)
                primaryWeapon.gameObject.layer = layer;

            PlayAnimation(animationIdle, true);
        }
    }

    public override void CalculateGear() {
        base.CalculateGear();
        // Example: a multiplier of 1.2 gives 0.7 × 1.2 = 0.84 s. The second armour skin then
        // scales this by 0.92 to 0.7728 s.
        attackTime = attackTimeBase * inventory.GetTotalAttackSpeedMultiplier();

        if (heroSkinType == SkinType.SkinDarkRanger_Armour2)
            attackTime *= 0.92f;

        CalculateProjectileInfo();

        if (actionType == ActionType.IdleInventory)
            CalculateInventoryFire();
    }

    /// <summary>
    /// Rebuilds the stats text from scratch. It holds an HP line and an estimated damage line,
    /// followed by one tagged line per element whose estimate is above zero. calculatedStatsCount
    /// increments on every rebuild.
    /// </summary>
    protected virtual void CalculateGearDescription() {
        float attackSpeedM = inventory.GetTotalAttackSpeedMultiplier();
        calculatedStatsCount++;
        calculatedStats = string.Empty;

        float criticalChance = damageObject.criticalChance;
        // The critical bonus per crit is the item multiplier minus 1, plus the global multiplier
        // from ContentController.
        float criticalMultiplier = damageObject.criticalsM - 1f + ContentController.GetCriticalsMultiplier();
        float splits = projectileInfo.splits;
        float chains = projectileInfo.chains;
        float weakenChance = damageObject.weakenChance;

        // Example: damageNormal 10, damageM 1, attack speed 1, crit chance 0.1 with multiplier 1,
        // one split and no chains or weaken gives 10 × 1.1 × 1.66 = 18.26, shown as 18.
        calculatedStats = calculatedStats + hpString + " " + maxHealth + "\n" +
                      dmgString + " " + (int)((damageObject.damageNormal * damageObject.damageM)
                                              * (1f / attackSpeedM) * (1f + criticalChance * criticalMultiplier) * (1f + splits * 0.66f) * (1f + chains * 0.25f) * (1f + weakenChance * 0.5f)) + "\n";

        int damageFire = (int)(inventory.GetTotalDamageFire() + inventory.GetTotalDamageFireDOT());
        int damageEthereal = (int)(inventory.GetTotalDamageEthereal());
        int damageIce = (int)(inventory.GetTotalDamageIce());
        int damagePoison = (int)(inventory.GetTotalDamagePoison());

        // Elemental estimates use the same factors except 0.6 per split instead of 0.66.
        damageFire = (int)(damageFire * (1f / attackSpeedM) * (1f + criticalChance * criticalMultiplier) * (1f + splits * 0.6f) * (1f + chains * 0.25f) * (1f + weakenChance * 0.5f));
        damageEthereal = (int)(damageEthereal * (1f / attackSpeedM) * (1f + criticalChance * criticalMultiplier) * (1f + splits * 0.6f) * (1f + chains * 0.25f) * (1f + weakenChance * 0.5f));
        damageIce = (int)(damageIce * (1f / attackSpeedM) * (1f + criticalChance * criticalMultiplier) * (1f + splits * 0.6f) * (1f + chains * 0.25f) * (1f + weakenChance * 0.5f));
        damagePoison = (int)(damagePoison * (1f / attackSpeedM) * (1f + criticalChance * criticalMultiplier) * (1f + splits * 0.6f) * (1f + chains * 0.25f) * (1f + weakenChance * 0.5f));

        if (damageFire > 0)
            calculatedStats = calculatedStats + "<fire>" + fireString + " " + damageFire + "\n" + "<>";
        if (damageIce > 0)
            calculatedStats = calculatedStats + "<ice>" + iceString + " " + damageIce + "\n" + "<>";
        if (damageEthereal > 0)
            calculatedStats = calculatedStats + "<ethereal>" + etherealString + " " + damageEthereal + "\n" + "<>";
        if (damagePoison > 0)
            calculatedStats = calculatedStats + "<poison>" + poisonString + " " + damagePoison + "\n" + "<>";

        // Refreshes an open inventory window so it shows the new text.
        if (inventoryWindow != null) {
            inventoryWindow.UpdateText();
        }
    }

    public override void Stop() {
        base.Stop();
        PlayAnimation(animationIdle, true);
    }

    /// <summary>
    /// The death animation and Dying state are applied only once, never while already dying or
    /// respawning. The method always reports true.
    /// </summary>
    public override bool Death() {
        base.Death();

        if (actionType != ActionType.Respawn && actionType != ActionType.Dying) {
            CrossfadeAnimation(animationDeath, 0.2f);
            StopLeaning();
            actionType = ActionType.Dying;
        }

        return true;
    }

    public override void Revive() {
        base.Revive();

        PlayAnimation(animationIdle, true);
        StopLeaning();
    }

    /// <summary>
    /// Clears the attacking flag after the base cancel, so the next Attack call starts a fresh
    /// charge.
    /// </summary>
    public override void CancelProjectile() {
        base.CancelProjectile();
        attacking = false;
    }

    /// <summary>
    /// Energy is added only while below maxEnergy, so one gain can overshoot the maximum. Crossing
    /// it registers a full charge. Every call resets focusCooldown to 2.4, so Update drains nothing
    /// for the next 0.4 s.
    /// </summary>
    public override void AddEnergy(float e) {
        if (energy < maxEnergy) {
            energy += e;

            if (energy >= maxEnergy) {
                Scoring.RegisterFullyCharged(true);
            }
        }

        focusCooldown = 2.4f;
    }

    /// <summary>
    /// Swaps the item on the weapon component, then recomputes gear and stats from the new item.
    /// </summary>
    public override bool ReplacePrimaryWeapon(Item item) {
        primaryWeapon.ReplaceItem(item);
        CalculateGear();
        CalculateStats();
        return true;
    }

    /// <summary>
    /// Stats are recomputed first, then the arrow type is read. Items that are not ItemDarkRanger
    /// fall back to plain arrows and log an error.
    /// </summary>
    public override bool ReplaceSecondaryWeapon(Item item) {
        CalculateGear();
        CalculateStats();

        ItemDarkRanger arrowData = item as ItemDarkRanger;
        if (arrowData != null)
            projectileType = arrowData.arrowType;
        else {
            projectileType = ProjectileType.Arrow;
            Debug.LogError("Your item is wrong");
        }

        return true;
    }

    /// <summary>
    /// Called every frame while aim input is held. It runs auto-targeting first, then facing, then
    /// either starts a new charge or handles the held charge, then ghost arrows, and finally the
    /// spirit-trap spin detection.
    /// </summary>
    protected void Attack(float angle) {
        // angleToTrack keeps the raw input angle, so auto-target changes do not feed into spin
        // detection.
        float angleToTrack = attackAngle = angle;

        if (autoTargeting) {
            if (!hasTarget && (lastAttackTimeEnded - Time.time) > 0.1f) {
                currentAttackCounter = 0;
                currentAttackAngle = attackAngle;
                hasTarget = false;
            }

            // With no target, the map is asked for an enemy first and then for a usable object.
            // Target coordinates and angle come back through the ref parameters. An enemy hit
            // without a unit reference leaves hasTarget false.
            if (!hasTarget) {
                float distance = 12f;

                if (map.GetTargetEnemy(x, z, ref xTarget, ref zTarget, ref angle, ref distance, 40f, 9f, ref targetUnit)) {
                    if (targetUnit != null) {
                        hasTarget = true;
                        targetingUnit = true;
                    }
                    else
                        hasTarget = false;

                    currentAttackCounter = 0;
                }
                else if (map.GetTargetUsable(x, z, ref xTarget, ref zTarget, ref angle, 33, 6)) {
                    hasTarget = true;
                    targetingUnit = false;
                }
                else {
                    hasTarget = false;
                    currentAttackCounter = 0;
                }
            }
            else if (hasTarget && targetingUnit && targetUnit != null) {
                // A unit target is dropped when it is dead or its object is inactive. Otherwise a
                // becomes the bearing to it.
                if (targetUnit.health <= 0 || !targetUnit.gameObject.active) {
                    targetUnit = null;
                    targetingUnit = false;
                    hasTarget = false;
                    currentAttackCounter = 0;
                }
                else {
                    float xx = targetUnit.x - x;
                    float zz = targetUnit.z - z;
                    // Bearing in degrees: GetAngle(-dx, dz) converted from radians, minus 90. Move
                    // and Attack(bool, ...) use the same convention.
                    float a = (Math.GetAngle(-xx, zz) / Mathf.PI) * 180f - 90f;

                    if (angle - attackAngle > 180)
                        angle -= 360;
                    else if (angle - attackAngle < -180)
                        angle += 360;

                    if (Mathf.Abs(angle - attackAngle) > 60) {
                        targetUnit = null;
                        targetingUnit = false;
                        hasTarget = false;
                        currentAttackCounter = 0;
                    }
                    else
                        angle = a;
                }
            }
            else if (hasTarget && !targetingUnit) {
                // Usable-object target: the bearing is computed from the stored target
                // coordinates.
                float xx = xTarget - x;
                float zz = zTarget - z;
                float a = (Math.GetAngle(-xx, zz) / Mathf.PI) * 180f - 90f;

                if (angle - attackAngle > 180)
                    angle -= 360;
                else if (angle - attackAngle < -180)
                    angle += 360;

                if (Mathf.Abs(angle - attackAngle) > 60) {
                    targetUnit = null;
                    targetingUnit = false;
                    hasTarget = false;
                    currentAttackCounter = 0;
                }
                else
                    angle = a;
            }

            // With a target, the aim eases toward it. During the charge the lerp factor ramps with
            // progress: at t 0.02, halfway through, it is 0.02 × 30 × 0.5 = 0.3 per frame, and
            // after the charge it is 0.6. The result is wrapped to at least 0 and becomes both
            // angle and attackAngle.
            if (hasTarget) {
                currentAttackCounter += t;

                if (currentAttackCounter < actionTime && actionTime > 0) {
                    currentAttackAngle = Mathf.LerpAngle(currentAttackAngle, angle, t * 30f * Mathf.Clamp(currentAttackCounter / actionTime, 0f, 1f));
                }
                else {
                    currentAttackAngle = currentAttackAngle = Mathf.LerpAngle(currentAttackAngle, angle, t * 30);
                }
                if (currentAttackAngle < 0)
                    currentAttackAngle += 360f;

                angle = attackAngle = currentAttackAngle;
            }
            else {
                if (angle < 0)
                    angle += 360f;

                attackAngle = currentAttackAngle = angle;
            }
        }

        // When not moving, the body snaps straight to the aim and any lean is cleared. While
        // moving, TurnBody eases and leans instead.
        if (actionType != ActionType.Moving) {
            StopLeaning();

            facingAngle = attackAngle;
            transform.eulerAngles = new Vector3(0, attackAngle, 0);
        }

        // Starting a new charge. actionTime is the delay until Update releases the arrow, and
        // counter is the whole attack window; both shrink with energyM. Example: attackTime 0.7
        // and energyM 1 give 0.236 and 0.375 normally, or 0.173 and 0.273 with faster focus
        // firing.
        if (!attacking) {
            CrossfadeAnimation(animationAttack1Anticipation, 0.1f);
            animationMove.weight = 0;
            attackStartTime = Time.time;

            if (shortAttacksCount > 0 && (Time.time - lastAttackTimeEnded) > 0.4f) {
                shortAttacksCount = 0;
            }

            if (actionType == ActionType.Moving)
                walkDirection = Direction.None;

            actionCounter = 0;
            if (fasterFocusFiring) {
                actionTime = attackTime * 0.45f * (1f - energyM * 0.45f); // Starts using more quickly
                counter = attackTime * 0.65f * (1f - energyM * 0.4f); // Is currently a small counter
            }
            else {
                actionTime = attackTime * 0.45f * (1f - energyM * 0.25f); // Starts using more quickly
                counter = attackTime * 0.65f * (1f - energyM * 0.175f); // Is currently a small counter
            }

            attacking = true;

            // Any previous held projectile is cancelled before the next one is spawned at the
            // hand. It stays held until Update releases it.
            if (projectile != null)
                projectile.Cancel();

            projectile = projectileController.SpawnProjectile(projectileType, projectileInfo, damageObject, handTransform, handTransform.position, attackAngle, false, charge);

            // Each shot gets a new id on the shared attack object. hasMoved and retreating are
            // cleared for the new shot; Move and TurnBody set them again.
            if (projectile != null) {
                attackCount++;
                heroAttackObject.id = attackCount;
                projectile.SetAttackObject(heroAttackObject);

                heroAttackObject.hasMoved = false;
                heroAttackObject.retreating = false;
            }
        }
        else if (!Platform.usesGamepad) {
            // Charge already running on mouse or keyboard. After a short-tap streak, a held attack
            // can become a mighty arrow. The t offsets undo Update's changes to counter and
            // actionCounter this frame, so the charge holds still while the streak condition
            // lasts.
            animationMove.weight = 0;
            animationMove.enabled = false;

            if (canShootArrowMighty && shortAttacksCount > 0 && (Time.time - arrowMightyTime) > 3.2f) {
                if (CanShootArrowMightyNow()) {
                    ShootArrowMighty();
                    shortAttacksCount = 0;
                }

                counter += t;
                actionCounter -= t;
            }
        }

        // Ghost arrows. The trigger interval shrinks as energy rises: rate 0.9 gives 0.9 × 0.65 =
        // 0.585 s at energyM 1, or 0.9675 s at 0.5. Subtracting the trigger keeps any leftover
        // time.
        if (energyM > ghostMisslesStartEnergy) {
            ghostMisslesCounter += t;

            float counterTrigger = ghostMisslesRate * (1.5f - energyM * 0.85f);

            if (ghostMisslesCounter > counterTrigger) {
                ghostMisslesCounter -= counterTrigger;

                ghostArrowCounter++;
                // c1 lies at radius 1.5 behind the aim (attackAngle + 180), and c2 at radius 0.5
                // between 75 and 105 degrees to the side picked by dir. The arrow spawns at half
                // c2 minus half c1, at a height of 0.1 to 0.3, with velocity 3·c2 + 2·c1.
                int dir = ((ghostArrowCounter % 2) * 2 - 1);
                Vector2 c1 = Math.Point2OnCircle((attackAngle + 180f) / 180f * Mathf.PI, 1.5f);

                Vector2 c2 = Math.Point2OnCircle((attackAngle + (75f + UnityEngine.Random.value * 30f) * dir) / 180f * Mathf.PI, 0.5f);

                float projectileAngle = dir * 2;

                Projectile p = projectileController.SpawnProjectile(ProjectileType.MagicArrow, projectileInfo, damageObjectLesser, transform, new Vector3(transform.position.x + c2.x * 0.5f - c1.x * 0.5f, 0.1f + UnityEngine.Random.value * 0.2f, transform.position.z + c2.y * 0.5f - c1.y * 0.5f), projectileAngle, false, 1f);
                if (p != null) {
                    p.SetAttackObject(heroAttackObject);
                    p.SetVelocity(c2.x * 3f + c1.x * 2f, c2.y * 3f + c1.y * 2f);
                    p.SetEnergyBonus(0.005f);


                    // With the upgrade and energyM above 1, a mirrored second arrow spawns: dir is
                    // flipped and c2 negated, while c1 is kept.
                    if (energyM > 1f && ghostMissilesUpgraded) {
                        dir *= -1;
                        projectileAngle = dir * 2;

                        c2.x = -c2.x;
                        c2.y = -c2.y;

                        p.SetAttackObject(heroAttackObject);
                        p = projectileController.SpawnProjectile(ProjectileType.MagicArrow, projectileInfo, damageObjectLesser, transform, new Vector3(transform.position.x + c2.x * 0.5f - c1.x * 0.5f, 0.1f + UnityEngine.Random.value * 0.2f, transform.position.z + c2.y * 0.5f - c1.y * 0.5f), projectileAngle, false, 1f);
                        if (p != null) {
                            p.SetAttackObject(heroAttackObject);
                            p.SetVelocity(c2.x * 3f + c1.x * 2f, c2.y * 3f + c1.y * 2f);
                            p.SetEnergyBonus(0.005f);
                        }
                    }
                }
            }
        }

        // Whole-degree change since the last raw aim, wrapped in the direction of the ongoing
        // spin. Example: turnAngleTotal > 0, last 350 and now 10 gives -340, which becomes 20.
        int dif = (int)(angleToTrack - turnLastAngle);

        if (turnAngleTotal > 0) {
            if (dif < -180) {
                dif += 360;
            }
        }
        else if (turnAngleTotal < 0) {
            if (dif > 180) {
                dif -= 360;
            }
        }

        // Spins are tracked only with the SpiritTrap perk, while no movement input is pending and
        // energy is at least 0.64.
        if (!canLaySpiritTrap || xMovement != 0 || zMovement != 0 || energy < 0.64f) {
            turningCommand = false;
        }
        else if (turningCommand) {
            // The net total decays by t × 2 per frame, so only sustained spinning keeps it high.
            // After 0.2 s, an average below 50 degrees per second ends the gesture. A net turn
            // above 130 with more than 360 raw degrees, or more than 720 raw degrees, lays the
            // trap. If the trap is unavailable, energy trickles in at 0.025 per second instead.
            turnAngleTotal = turnAngleTotal * (1f - t * 2) + dif;
            turnAngleDiffTotal += (int)(dif);

            float timeInTurn = Mathf.Clamp(Time.time - turnStartTime, 0f, 1.5f);
            if (timeInTurn > 0.2f) {
                if (Mathf.Abs(turnAngleTotal) / timeInTurn < 50f) {
                    turningCommand = false;
                }
                else {
                    if ((Mathf.Abs(turnAngleTotal) > 130f && Mathf.Abs(turnAngleDiffTotal) > 360f) || Mathf.Abs(turnAngleDiffTotal) > 720f) {
                        if (CanMakeDarkRangerDummyNow() && !Platform.usesGamepad) {
                            turningCommand = false;
                            MakeDarkRangerDummy();
                        }
                        else {
                            energy += 0.025f * t;
                        }
                    }
                }
            }
        }
        else if (angleToTrack != turnLastAngle) {
            // The first change in aim starts tracking from zero totals at the current time.
            turningCommand = true;
            turnAngleStart = angleToTrack;
            turnAngleTotal += dif;

            turnStartTime = Time.time;

            turnAngleTotal = 0f;
            turnAngleDiffTotal = 0f;
        }

        // Stored after tracking so the next call can measure its change from this angle.
        turnLastAngle = angleToTrack;
    }

    /// <summary>
    /// Needs an active charge. Then either the charge has run 0.25 s past actionTime with energy
    /// above 0.2, or 3.5 s have passed since the last mighty arrow, regardless of energy.
    /// </summary>
    private bool CanShootArrowMightyNow() {
        return attacking && ((Time.time - attackStartTime) > 0.25f + actionTime && energy > 0.2f
                            || (Time.time - arrowMightyTime) > 3.5f);
    }

    /// <summary>
    /// Replaces the held projectile with a mighty arrow: factor 2 and charge 1 when energy is above
    /// 0.2, otherwise factor 1 and charge 0.4. It costs 0.2 energy either way. actionCounter is
    /// moved to the end of the charge, so Update releases the arrow within a frame or two.
    /// </summary>
    private void ShootArrowMighty() {
        arrowMightyTime = Time.time;

        if (projectile != null) {
            projectile.Cancel();
        }

        if (energy > 0.2f) {
            projectile = projectileController.SpawnProjectile(ProjectileType.ArrowMighty, projectileInfo, new DamageObject(damageObject, 2f), handTransform, handTransform.position, attackAngle, false, 1f);
        }
        else {
            projectile = projectileController.SpawnProjectile(ProjectileType.ArrowMighty, projectileInfo, new DamageObject(damageObject, 1f), handTransform, handTransform.position, attackAngle, false, 0.4f);
        }

        if (projectile != null) {
            projectile.SetAttackObject(heroAttackObject);
        }

        // Self Cost
        energy -= 0.2f;

        // Cut Animation
        actionCounter = actionTime - t;
    }

    /// <summary>
    /// The spirit trap needs at least 0.66 energy and 8 s since the last one.
    /// </summary>
    private bool CanMakeDarkRangerDummyNow() {
        return (energy >= 0.66f && (Time.time - magicCircleTime) >= 8);
    }

    private void MakeDarkRangerDummy() {
        //Cost
        energy -= 0.75f;
        // Records the cast time for the 8 s cooldown. The map then builds the dummy at the hero's
        // position with current damage, yaw and level.
        magicCircleTime = Time.time;

        map.MakeDarkRangerDummy(x, z, damageObject, heroAttackObject, transform.eulerAngles.y, level);
    }

    /// <summary>
    /// The savage volley needs an active charge and 3 s since the last volley.
    /// </summary>
    private bool CanShootArrowSavageNow() {
        return attacking && (Time.time - arrowSavageTime) > 3f;
    }

    /// <summary>
    /// Arrow count is 2 + energy / 0.19, clamped to 2..10 and truncated. Energy 0.8 gives 6 arrows.
    /// They are spread by 2π / amount from a random start, a 2.5-radius area hit pushes enemies,
    /// and the cost is 0.15 per arrow, so 0.9 for six.
    /// </summary>
    private void ShootArrowSavage() {
        arrowSavageTime = Time.time;

        // Lesser Projectiles
        int amount = (int)Mathf.Clamp(2 + energy / 0.19f, 2, 10);
        float angle = UnityEngine.Random.value;
        for (int i = 0; i < amount; i++) {
            projectileController.SpawnProjectile(ProjectileType.ArrowSavage, projectileInfo, damageObject, handTransform, handTransform.position, angle + Mathf.PI * 2f / amount * i, true, 0.7f);
        }

        // Damage and push back enemies
        map.DamageArea(damageArrowWaveObject, heroAttackObject, x, z, 2.5f, true, false);

        energy -= amount * 0.15f;
    }

    /// <summary>
    /// Gamepad buttons cast the three skills directly. Each still needs its perk and passes its own
    /// Can... check; no tap streak is required.
    /// </summary>
    protected override void CheckXperiaSpecialControls() {
        if (Input.GetKeyDown(XperiaPlay.Cross) && canLaySpiritTrap) {
            if (CanMakeDarkRangerDummyNow()) {
                MakeDarkRangerDummy();
            }
        }

        if (Input.GetKeyDown(XperiaPlay.Square) || Input.GetKeyDown(XperiaPlay.LeftShoulder)) {
            if (canShootArrowMighty) {
                if (CanShootArrowMightyNow()) {
                    ShootArrowMighty();
                }
            }
        }

        if (Input.GetKeyDown(XperiaPlay.Circle) || Input.GetKeyDown(XperiaPlay.RightShoulder)) {
            if (canShootArrowSavage) {
                if (CanShootArrowSavageNow()) {
                    ShootArrowSavage();
                }
            }
        }
    }

    /// <summary>
    /// Input entry point. Pressed input, while not hurt, respawning or dead, is converted to a
    /// 0–360 degree aim and forwarded to Attack(float). Released input closes the charge: it
    /// updates the tap streak, may fire the savage volley and resets animation.
    /// </summary>
    public override void Attack(bool mustAttack, float xDirection, float zDirection) {
        if (mustAttack && actionType != ActionType.Hurt && actionType != ActionType.Respawn && health > 0) {
            if (xDirection != 0 || zDirection != 0) {
                attackAngle = (Math.GetAngle(-xDirection, zDirection) / Mathf.PI) * 180f - 90f;
                if (attackAngle < 0) {
                    attackAngle += 360f;
                }
                Attack(attackAngle);
            }
        }
        else if (!mustAttack) {
            if (attacking) {
                currentAttackCounter = 0;
                targetUnit = null;
                hasTarget = false;

                // A release within 0.3 s of the charge start extends the streak and sets
                // focusCooldown to 2.2, which holds off energy drain. A longer hold breaks the
                // streak.
                if ((Time.time - attackStartTime) < 0.3f) {
                    shortAttacksCount++;

                    focusCooldown = 2.2f;
                }
                else {
                    shortAttacksCount = 0;
                }

                // A fourth quick tap in a row, with the mouse or keyboard, fires the savage volley
                // and clears the streak.
                if (canShootArrowSavage && shortAttacksCount > 2)
                {
                    if (CanShootArrowSavageNow() && !Platform.usesGamepad) {
                        ShootArrowSavage();
                        shortAttacksCount = 0;
                    }
                }

                lastAttackTimeEnded = Time.time;
            }

            turningCommand = false;

            if (actionType != ActionType.Hurt) {
                // Only after an arrow has been released during this hold is the spare held
                // projectile cancelled and the idle or walk animation restored. firstShot is then
                // reset for the next hold.
                if (attacking && !firstShot) {
                    if (projectile != null) {
                        projectile.Cancel(); // Failed to fire, return it to pool
                        projectile = null; // Remove reference
                    }

                    if (actionType == ActionType.Idle) {
                        actionType = ActionType.Idle;

                        CrossfadeAnimation(animationIdle, 0.3f);
                    }
                    else if (actionType == ActionType.Moving) {
                        walkDirection = Direction.None;

                        CrossfadeAnimation(animationMove, 0.2f);
                    }
                    firstShot = true;

                }
                attacking = false;

            }
        }
    }

    /// <summary>
    /// Stores the input direction for Update, which consumes and zeroes it each frame, and sets
    /// moveAngle. From Idle it switches to Moving. The full walk clip starts only when not
    /// attacking, and walkDirection None lets TurnBody choose a clip. Any moving flag stops pickup
    /// suction.
    /// </summary>
    public override void Move(bool moving, float xDirection, float zDirection) {
        if (health > 0) {
            if (xDirection != 0 || zDirection != 0) {
                if (actionType != ActionType.Hurt && actionType != ActionType.Respawn) {
                    heroAttackObject.hasMoved = true;

                    xMovement = xDirection;
                    zMovement = zDirection;
                    facingAngle = moveAngle = (Math.GetAngle(-xDirection, zDirection) / Mathf.PI) * 180f - 90f;

                    if (actionType == ActionType.Idle) {
                        actionType = ActionType.Moving;
                        if (!attacking) {
                            StopLeaning();
                            FadeAttacks();

                            CrossfadeAnimation(animationMove, 0.3f);
                            stepCounter = 0;
                            walkDirection = Direction.None; // Silenced
                        }
                        else {
                            walkDirection = Direction.None; // Updated by Attack
                        }
                    }
                }
            }
        }

        if (moving) {
            suckingPickupables = false;
        }
    }

    /// <summary>
    /// Being pulled breaks the tap streak.
    /// </summary>
    public override void Suck(float xForce, float zForce) {
        base.Suck(xForce, zForce);
        shortAttacksCount = 0;
    }

    /// <summary>
    /// Being pushed breaks the tap streak and makes TurnBody choose a locomotion clip again.
    /// </summary>
    public override void Push(float xForce, float zForce) {
        base.Push(xForce, zForce);
        shortAttacksCount = 0;
        walkDirection = Direction.None;
    }

    protected override void CrossFadeIdle() {
        CrossfadeAnimation(animationIdle, 0.1f);
    }

    protected override void AnimateIdle() {
        base.AnimateIdle();
        CrossfadeAnimation(animationIdle, 0.1f);
    }

    /// <summary>
    /// Plays the resurrection clip and sets actionCounter to 1.8. RunRespawn uses that counter for
    /// the spin.
    /// </summary>
    protected override void AnimateRespawn() {
        base.AnimateRespawn();

        PlayAnimation(animationResurection, true);
        StopLeaning();
        startEulerY = transform.eulerAngles.y;
        actionCounter = 1.8f;
    }

    protected override void AnimateHurt() {
        PlayAnimation(animationHurt, true);
    }

    /// <summary>
    /// While actionCounter is above 0.4, time runs from 1 down to 0 and yaw is start − 360·time².
    /// At 1.8 this is a full turn back, at 1.1 it is a 90-degree offset, and at 0.4 the start yaw
    /// is reached.
    /// </summary>
    protected override void RunRespawn() {
        base.RunRespawn();

        if (actionCounter > 0.4f) {
            float time = (actionCounter - 0.4f) / 1.4f;
            facingAngle = startEulerY - 360f * time * time;
            transform.eulerAngles = new Vector3(0, facingAngle, 0);
        }
    }

    /// <summary>
    /// Projects the cursor to depth 9 in world space and attacks toward it relative to the hero.
    /// The HUD stick shows the direction scaled so |x| + |z| = 1: dx 3 and dz -1 give (0.75,
    /// -0.25). With no button held it sends a release every frame.
    /// </summary>
    private void CheckMouse() {
        if (Input.GetMouseButtonDown(0)) {
            mouseDown = true;
        }
        if (Input.GetMouseButtonUp(0)) {
            mouseDown = false;
        }
        if (mouseDown) {
            Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 9));

            Attack(true, v3.x - x, v3.z - z);

            float dist = Mathf.Abs(v3.x - x) + Mathf.Abs(v3.z - z);

            if (dist > 0) {
                float newX = (v3.x - x) / dist;
                float newZ = (v3.z - z) / dist;

                if (prpgHud != null) {
                    prpgHud.SetAttackJoystickPosition(new Vector2(newX, newZ));
                }
            }
            else {
                if (prpgHud != null) {
                    prpgHud.SetAttackJoystickPosition(new Vector2(0, 0));
                }
            }
        }
        else {
            Attack(false, 0f, 0f);
            if (prpgHud != null) {
                prpgHud.SetAttackJoystickPosition(new Vector2(0, 0));
            }
        }
    }

    /// <summary>
    /// Moves layer-3 attack states from current to fading. The --i after RemoveAt keeps the index
    /// on the element that shifted into place.
    /// </summary>
    protected void FadeAttacks() {
        for (int i = 0; i < currentStates.Count; i++) {
            if (currentStates[i].layer == 3) {
                fadingStates.Add(currentStates[i]);
                currentStates.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// The header's --i, ++i leaves i at 0, so each pass moves the front state until currentStates
    /// is empty.
    /// </summary>
    protected void FadeAll() {
        for (int i = 0; i < currentStates.Count; --i, ++i) {
            fadingStates.Add(currentStates[i]);
            currentStates.RemoveAt(i);
        }
    }

    /// <summary>
    /// Hard switch with no fade. It does nothing if the state is already current and drops all
    /// fading states at once. With stopAllOthers it clears every current state, otherwise only
    /// those on the new state's layer. The new state starts at full weight from time 0.
    /// </summary>
    private void PlayAnimation(AnimationState state, bool stopAllOthers) {
        for (int i = 0; i < currentStates.Count; ++i) {
            if (currentStates[i] == state)
                return;
        }

        for (int i = 0; i < fadingStates.Count; i++) {
            fadingStates[i].weight = 0;
            fadingStates[i].enabled = false;
        }
        fadingStates.Clear();

        if (stopAllOthers) {
            for (int i = 0; i < currentStates.Count; i++) {
                currentStates[i].weight = 0;
                currentStates[i].enabled = false;
            }
            currentStates.Clear();
        }
        else {
            for (int i = 0; i < currentStates.Count; i++) {
                if (currentStates[i].layer == state.layer) {
                    currentStates[i].weight = 0;
                    currentStates[i].enabled = false;
                    currentStates.RemoveAt(i);
                    --i;
                }
            }
        }

        currentStates.Add(state);

        state.enabled = true;
        state.weight = 1;
        state.time = 0;

        stepTimeAlready = 0f;
    }

    /// <summary>
    /// Soft switch. It does nothing if the state is already current and stores fadeTime for all
    /// fades. A same-named fading copy is removed, so it is not faded out and in at once. Current
    /// states on the same layer begin fading out, and the new state starts at weight 0 for
    /// RunAnimations to raise.
    /// </summary>
    private void CrossfadeAnimation(AnimationState state, float fadeTime) {
        for (int i = 0; i < currentStates.Count; ++i) {
            if (currentStates[i] == state)
                return;
        }

        animationFadeTime = fadeTime;

        for (int i = 0; i < fadingStates.Count; i++) {
            if (state.name == fadingStates[i].name) {
                fadingStates.RemoveAt(i);
                --i;
            }
        }

        for (int i = 0; i < currentStates.Count; i++) {
            if (currentStates[i].layer == state.layer) {
                fadingStates.Add(currentStates[i]);
                currentStates.RemoveAt(i);
                --i;
            }
        }

        state.weight = 0f;
        state.time = 0f;
        state.enabled = true;
        currentStates.Add(state);

        stepTimeAlready = 0f;
    }

    /// <summary>
    /// Lowers weight by aI / animationFadeTime and advances time by hand. Fade 0.3 with aI 0.02
    /// lowers it by 0.067 per frame, so it reaches zero in 15 frames. It returns true once
    /// disabled, so the caller can remove it.
    /// </summary>
    private bool FadeOutAnimation(AnimationState state, float aI) {
        state.weight -= aI / animationFadeTime;
        state.time += aI * state.speed;

        if (state.weight <= 0) {
            state.enabled = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises weight toward 1 at the same rate as fade-out and advances time by the state's speed.
    /// </summary>
    private void FadeInAnimation(AnimationState state, float aI) {
        state.weight = Mathf.Clamp(state.weight + aI / animationFadeTime, 0, 1);

        state.time += aI * state.speed;
    }

    private void FadeInCurrentState(AnimationState state, float aI) {
        state.weight = Mathf.Clamp(state.weight + aI / animationFadeTime, 0, 1);

        state.time += aI * state.speed;
    }

    /// <summary>
    /// Advances clip time only, leaving weight unchanged.
    /// </summary>
    private void ContinueAnimation(AnimationState state, float aI) {
        state.time += aI * state.speed;
    }

    /// <summary>
    /// Plays a step whenever clip time, plus a t × 1.7 lookahead, is more than half the clip length
    /// past the last step, which gives two steps per loop. Example: length 1, last step 0.2, time
    /// 0.69, t 0.02 gives 0.724 − 0.2 = 0.524 &gt; 0.5, so a step plays. If the clip wrapped so the
    /// marker is far ahead, the marker re-syncs.
    /// </summary>
    protected void RunFootSteps(AnimationState currentState) {
        stepCounter += t;

        if ((currentState.time + t * 1.7f) - stepTimeAlready > currentState.length / 2f) {
            stepTimeAlready = currentState.time;
            PlaySoundFootStep();
        }
        else {
            if (stepTimeAlready > currentState.length / 2f + currentState.time) {
                stepTimeAlready = currentState.time;
            }
        }
    }

    /// <summary>
    /// Footsteps follow the clip matching walkDirection. While attacking with walkDirection None,
    /// no step plays. When t is positive, every state is faded by one increment and Sample applies
    /// the weights and times to the pose at once.
    /// </summary>
    private void RunAnimations() {
        if (actionType == ActionType.Moving) {
            if (attacking) {
                if (walkDirection == Direction.Up) {
                    RunFootSteps(animationMoveAttack);
                }
                else if (walkDirection == Direction.Down) {
                    RunFootSteps(animationRetreat);
                }
                else if (walkDirection == Direction.Left) {
                    RunFootSteps(animationStrafeLeft);
                }
                else if (walkDirection == Direction.Right) {
                    RunFootSteps(animationStrafeRight);
                }
            }
            else {
                RunFootSteps(animationMove);
            }
        }

        if (t > 0) {
            tempT += animationIncrement;
            for (int i = 0; i < fadingStates.Count; i++) {
                if (FadeOutAnimation(fadingStates[i], animationIncrement)) {
                    fadingStates.RemoveAt(i);
                    --i;
                }
            }
            for (int i = 0; i < currentStates.Count; i++) {
                FadeInCurrentState(currentStates[i], animationIncrement);
            }
            animation.Sample();

            tempT -= t;
        }
    }

    /// <summary>
    /// Stops all clips and restarts idle with the lean weights cleared.
    /// </summary>
    protected override void PlayIdle() {
        animation.Stop();

        PlayAnimation(animationIdle, true);
        StopLeaning();
    }

    /// <summary>
    /// Lean weight is |angle| / 90. A negative angle drives TurnRight, a positive one TurnLeft, and
    /// zero clears both. Example: −45 gives TurnRight weight 0.5.
    /// </summary>
    private void Lean(float angle) {
        if (angle < 0) {
            if (actionCounter < actionTime - 0.05f) {
                animationTurnLeft.weight = 0f;
                animationTurnRight.enabled = true;
                animationTurnRight.weight = -angle / 90f;
            }
            else {
                animationTurnLeft.weight = 0f;
                animationTurnRight.enabled = true;
                animationTurnRight.weight = -angle / 90f;
            }
        }
        else if (angle > 0) {
            if (actionCounter < actionTime - 0.05f) {
                animationTurnLeft.enabled = true;
                animationTurnLeft.weight = angle / 90f;
                animationTurnRight.weight = 0f;
            }
            else {
                animationTurnLeft.enabled = true;
                animationTurnLeft.weight = angle / 90f;
                animationTurnRight.weight = 0f;
            }
        }
        else {
            animationTurnLeft.weight = 0f;
            animationTurnRight.weight = 0f;
        }
    }

    private void StopLeaning() {
        animationTurnLeft.weight = 0f;
        animationTurnRight.weight = 0f;
    }

    /// <summary>
    /// While attacking and moving, the clip depends on the move–aim difference: within 45 degrees
    /// forward, at least 135 retreat, otherwise strafe left (≤ 0) or right. The body eases toward
    /// the move direction, plus 180 for retreat or ±90 for strafes, at t × 6, and leans by the
    /// wrapped remainder to the aim.
    /// </summary>
    private void TurnBody() {
        if (attacking) {
            if (actionType == ActionType.Moving) {
                // Unwrapping keeps the two angles within 180 of each other. Move 350 and aim 10
                // give 340, so attackAngle becomes 370 and the difference −20 selects forward.
                if (moveAngle - attackAngle > 180) {
                    attackAngle += 360;
                }
                if (moveAngle - attackAngle < -180) {
                    moveAngle += 360;
                }

                if (Mathf.Abs(moveAngle - attackAngle) <= 45) {
                    if (walkDirection != Direction.Up) {
                        walkDirection = Direction.Up;

                        CrossfadeAnimation(animationMoveAttack, 0.1f);
                        stepCounter = 0;

                        heroAttackObject.retreating = false;
                    }

                    currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle, t * 6);

                    float diff = currentAngle - attackAngle;
                    if (diff > 180) {
                        diff -= 360;
                    }
                    if (diff < -180) {
                        diff += 360;
                    }

                    Lean(diff);
                }
                else if (Mathf.Abs(moveAngle - attackAngle) >= 135) {
                    // Backing off away from the aim: the retreat clip plays and the shot's attack
                    // object is flagged as retreating every frame.
                    if (walkDirection != Direction.Down) {
                        walkDirection = Direction.Down;

                        CrossfadeAnimation(animationRetreat, 0.1f);
                        stepCounter = 0;
                    }

                    heroAttackObject.retreating = true;
                    currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle + 180f, t * 6);

                    float diff = currentAngle - attackAngle;
                    if (diff > 180) {
                        diff -= 360;
                    }
                    if (diff < -180) {
                        diff += 360;
                    }

                    Lean(diff);
                }
                else if (moveAngle - attackAngle <= 0) {
                    // Strafe left. The body is eased toward moveAngle + 90 before the lean is
                    // computed.
                    if (walkDirection != Direction.Left) {
                        walkDirection = Direction.Left;

                        CrossfadeAnimation(animationStrafeLeft, 0.1f);
                        stepCounter = 0;
                    }

                    currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle + 90f, t * 6);
                    float diff = currentAngle - attackAngle;
                    if (diff > 180) {
                        diff -= 360;
                    }
                    if (diff < -180) {
                        diff += 360;
                    }

                    Lean(diff);
                }
                else if (moveAngle - attackAngle > 0) {
                    // Strafe right. The body is eased toward moveAngle − 90 before the lean is
                    // computed.
                    if (walkDirection != Direction.Right) {
                        walkDirection = Direction.Right;

                        CrossfadeAnimation(animationStrafeRight, 0.1f);
                        stepCounter = 0;
                    }

                    currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle - 90f, t * 6);
                    float diff = currentAngle - attackAngle;
                    if (diff > 180) {
                        diff -= 360;
                    }
                    if (diff < -180) {
                        diff += 360;
                    }

                    Lean(diff);
                }
            }
            else {
                // Attacking while standing still: the MoveAttack clip plays and the body eases
                // toward the aim.
                if (walkDirection != Direction.Up) {
                    walkDirection = Direction.Up; // Updated in Attack

                    CrossfadeAnimation(animationMoveAttack, 0.1f);
                    stepCounter = 0;
                }

                currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, attackAngle, t * 6); // Updated in Attack
            }
        }
        else {
            // Plain walking: attack layers are faded and the walk clip starts once, and the body
            // eases toward the move direction. With neither attacking nor moving, currentAngle
            // keeps its last value.
            if (actionType == ActionType.Moving) {
                if (walkDirection != Direction.Up) {
                    StopLeaning();
                    walkDirection = Direction.Up;
                    FadeAttacks();

                    CrossfadeAnimation(animationMove, 0.3f);
                    stepCounter = 0;
                }

                currentAngle = Mathf.LerpAngle(transform.eulerAngles.y, moveAngle, t * 6);
            }
        }

        facingAngle = currentAngle;
        transform.eulerAngles = new Vector3(0, currentAngle, 0);
    }

    /// <summary>
    /// Runs after Update, so the animation step uses this frame's t. Arrow.playedSound is reset
    /// every frame.
    /// </summary>
    protected virtual void LateUpdate() {
        animationIncrement = t;
        RunAnimations();

        if (attacking && !autoTargeting) {
            pointer.SetAttackAngle(attackAngle);
        }

        Arrow.playedSound = false;
    }

    protected override void PlaySoundFootStep() {
        // Cycles through the footstep clips in order, wrapping at the end of the array.
        stepId = (stepId + 1) % sounds.footsteps.Length;
        sound.PlaySoundHero(sounds.footsteps[stepId], 0.8f);
    }

    public override void PlayEnergySuckSound() {
        sound.PlaySoundHero(sounds.energySuck, 0.5f);
    }

    protected override void PlayReflectSound() {
        sound.PlaySoundHero(sounds.reflect, 0.3f);
    }
    public override void PlayShieldSound() {
        sound.PlaySoundHero(sounds.shield, 0.3f);
    }

    protected override void PlayRespawnSound() {
        sound.PlaySoundHero(sounds.respawn, 0.6f);
    }

    protected override void PlayEnergyWaveSound() {
        sound.PlaySoundHero(sounds.energyWave, 0.9f);
    }

    protected override void Update() {
        // Clamping the step to 0.066 s limits how far one long frame can move, charge or drain. A
        // dying hero skips the rest of the frame.
        t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);

        if (actionType == ActionType.Dying) {
            return;
        }

        RunOverTimeEffects();

        // Shock decays by 5 per second.
        shock -= t * 5;

        // Energy drain in stages. For the first 0.4 s after focusCooldown is set there is none,
        // then drain grows as it falls toward 0. For the next second the drain is 0.3 × energyM
        // per second, and full charge is unregistered. After that it is 0.667 × energyM per
        // second.
        if (focusCooldown > 0) {
            focusCooldown -= t;

            if (focusCooldown < 2f)
                energy -= 0.15f * (2f - focusCooldown) * t;
        }
        else {
            if (focusCooldown > -1f) {
                focusCooldown -= t;

                if(energyM >= 1f) {
                    Scoring.RegisterFullyCharged(false);
                }
                energy -= 0.3f * t * energyM;
            }
            else {
                energy -= 0.667f * t * energyM;
            }
        }

        // Mouse and keyboard are polled only in the editor without gamepad stick input, or in the
        // Windows player, and never in inventory view.
        if ((Application.isEditor && (!Platform.usesGamepad || !XperiaPlay.usingJoystick)) || Application.platform == RuntimePlatform.WindowsPlayer) {
            if (actionType != ActionType.IdleInventory && checkingMouse) {
                CheckKeyboard();
                CheckMouse();
            }
        }

        if (Platform.usesGamepad) {
            CheckXperiaControls(true);
        }

        if (attacking) {
            // counter times the attack window while actionCounter rises to actionTime. At that
            // point the held arrow is released along attackAngle, the recoil clip layers on, and
            // targeting resets for the next shot. When counter drops below zero, cancelAttacking
            // ends the attack at the end of this frame.
            counter -= t;

            if (actionCounter < actionTime) {
                actionCounter += t;

                if (actionCounter >= actionTime) {
                    if (projectile != null) {
                        projectile.Release(attackAngle);
                        projectile.SetEnergyBonus(0.03f);
                        PlayAnimation(animationAttack1, false);
                        projectile = null;
                        firstShot = false;

                        checkTargetCounter = 0.2f;
                        currentAttackCounter = 0;
                        hasTarget = false;

                        Scoring.RegisterPlayerAttack(primaryWeapon.name, string.Empty, heroAttackObject.type);
                    }
                }
            }

            if (counter < 0) {
                cancelAttacking = true;
            }
        }

        if (actionType == ActionType.Hurt) {
            // Knockback velocity decays by t × 3, is constrained by the map and turns the body
            // along the slide. When actionCounter runs out, all states fade and the hero returns
            // to Moving or Idle.
            xI *= 1f - t * 3;
            zI *= 1f - t * 3;

            xIT = xI * t;
            zIT = zI * t;

            if (map != null) {
                map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
            }
            else {
                map = FindObjectOfType(typeof(Map)) as Map;
            }

            x += xIT;
            z += zIT;
            transform.position = new Vector3(x, 0, z);

            float angle = ((Math.GetAngle(-xIT, zIT) / Mathf.PI) * 180f) + 90;
            float newAngle = Mathf.LerpAngle(transform.eulerAngles.y, angle, t * 4 * speedM);
            transform.eulerAngles = new Vector3(0, newAngle, 0);

            actionCounter -= t;

            if (actionCounter <= 0f) {
                FadeAll();

                if (xMovement != 0 || zMovement != 0) {
                    actionType = ActionType.Moving;

                    CrossfadeAnimation(animationMove, 0.2f);
                }
                else {
                    actionType = ActionType.Idle;

                    if (!attacking)
                        CrossfadeAnimation(animationIdle, 0.3f);
                    else
                        CrossfadeAnimation(animationIdle, 0.1f);
                }
            }
        }
        else if (actionType == ActionType.Moving) {
            if (xMovement != 0 || zMovement != 0) {
                // Input is normalised to movementSpeed, and velocity blends toward it: at t 0.02,
                // 30% new per frame. After the constrained step, pickups are checked and moveAngle
                // is taken from the actual step. The inputs are then zeroed, so a frame without
                // Move input halts the hero.
                float baba = Mathf.Sqrt(xMovement * xMovement + zMovement * zMovement);
                if (baba > 0) {
                    xMovement = (xMovement / baba) * movementSpeed;
                    zMovement = (zMovement / baba) * movementSpeed;

                    if (actionType == ActionType.Idle) {
                        CrossfadeAnimation(animationMove, 0.1f);

                        actionType = ActionType.Moving;
                    }
                }

                xI = xI * (1f - t * 15f) + xMovement * t * 15f;
                zI = zI * (1f - t * 15f) + zMovement * t * 15f;

                xIT = xI * t;
                zIT = zI * t;

                if (map != null) {
                    map.ConstrainHeroVelocity(ref xIT, ref zIT, x, z, radius);
                }
                else {
                    map = FindObjectOfType(typeof(Map)) as Map;
                }

                x += xIT;
                z += zIT;

                map.CheckPickupables(x, z, 1f, suckRadius);

                transform.position = new Vector3(x, 0, z);

                moveAngle = (Math.GetAngle(-xIT, zIT) / Mathf.PI) * 180f - 90f;

                TurnBody();

                xMovement = 0f;
                zMovement = 0f;
            }
            else if (actionType == ActionType.Moving || actionType == ActionType.Attacking) {
                // No input this frame: switch to Idle. While attacking, the legs-only idle plays
                // so the upper-body attack continues.
                if (!attacking) {
                    CrossfadeAnimation(animationIdle, 0.3f);
                }
                else {
                    CrossfadeAnimation(animationIdleLegs, 0.2f);
                }

                actionType = ActionType.Idle;
                Scoring.RegisterPlayerHalt();
            }
        }
        else if (actionType == ActionType.Idle) {
            // Standing still and not attacking, pickups are either sucked in until the timer
            // expires or checked normally. Any leftover velocity decays.
            if (!attacking && !SceneController.isPaused && health > 0) {
                if (suckingPickupables) {
                    map.SuckPickupables(x, z, 0.8f);

                    suckingPickupablesTime -= t;
                    if (suckingPickupablesTime < 0) {
                        suckingPickupables = false;
                    }
                }
                else {
                    map.CheckPickupables(x, z, 1f, suckRadius);
                }
            }

            xI = xI * (1f - t * 15);
            zI = zI * (1f - t * 15);
        }

        else if (actionType == ActionType.Respawn) {
            // The respawn spin runs only while in the Respawn state.
            RunRespawn();
        }

        if (cancelAttacking) {
            // Consumes the flag set by the charge block, returning to idle or resetting step
            // timing while walking.
            cancelAttacking = false;
            walkDirection = Direction.None;

            if (actionType == ActionType.Idle) {
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
            }
            else if (actionType == ActionType.Moving) {
                walkDirection = Direction.None;

                stepCounter = 0;
            }

            attacking = false;
        }
    }

    /// <summary>
    /// Destroys the weapon object and clears the sound references before the base teardown.
    /// </summary>
    public override void DestroySelf() {
        if (primaryWeapon != null) {
            Destroy(primaryWeapon.gameObject);
        }
        sounds = darkRangerSound = null;
        base.DestroySelf();
    }
}
