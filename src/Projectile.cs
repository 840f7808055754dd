/*
 * A pooled projectile that is set up once in Awake and then reused through Restart or
 * SplitRestart. It either starts attached to the casting transform while it charges, or is
 * released at once with its velocity set. Release can fan out extra split projectiles through the
 * projectile controller, and each copy takes a share of the damage and charge. Each frame Update
 * moves it by a clamped time step and handles wall and usable hits, where it either dies or chains
 * on. While seeking it steers toward a unit or a point, and it dies when its position is no longer
 * visible. Position (x, z), velocity per second (xI, zI), heading in degrees (flyingAngle) and
 * damageObject are the state all of these steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Projectiles/Projectile")]
public class Projectile : MonoBehaviour {
    /// <summary>
    /// Travel speed per second: Update multiplies the velocity built from it by the clamped frame
    /// time.
    /// </summary>
    public float speed = 7f;
    public float seekSpeed = 7f;
    public float lifeTime = 8f;

    protected ProjectileType projectileType;
    protected ProjectileInfo info = new ProjectileInfo(Projectiles.NORMAL);

    protected Hero hero;
    /// <summary>
    /// Placeholder damage objects; Restart and SplitRestart replace damageObject, and SetHeroDamage
    /// replaces damageObjectHero.
    /// </summary>
    protected DamageObject damageObject = new DamageObject(DamageType.NORMAL, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 1, false, 0, 0, 1, 1, 0, 1, 1, 1, false);
    protected DamageObject damageObjectHero = new DamageObject(DamageType.HERO, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 1, false, 0, 0, 1, 1, 0, 1, 1, 1, false);

    /// <summary>
    /// Position, written into the transform by RunMovement; Restart and SplitRestart fix y at 0.8.
    /// </summary>
    protected float x, z, y;
    protected float xHit, zHit;
    protected float xI, zI, yI;
    protected float radius = 0.33f;
    protected float life = 2f;
    /// <summary>
    /// Used only by CheckCollisionsWithWalls; Update's own wall test uses radius instead.
    /// </summary>
    protected float radiusWalls = -0.3f;
    protected float energyBonus = 0.05f;
    protected int hitId = -1;

    protected Map map;
    protected EffectsController effectsController;
    protected bool released;
    protected float fireAngle;
    /// <summary>
    /// Heading in degrees, matching the transform's Y rotation; it is converted with Deg2Rad before
    /// building velocities.
    /// </summary>
    protected float flyingAngle;

    protected bool seeking;
    /// <summary>
    /// Maximum turn rate in degrees per second while seeking; CheckSeeking also compares it against
    /// 60 to decide whether to retarget after the target dies.
    /// </summary>
    protected float seekAmount;
    protected float seekAngularAmount = 1f;
    /// <summary>
    /// Turn rate from the latest steering decision, applied every frame until the next one.
    /// </summary>
    protected float seekAmountCurrent;

    /// <summary>
    /// Seconds until Seek's next steering decision; Restart sets it to 0.1 and each decision adds
    /// 0.06.
    /// </summary>
    protected float seekCounter;
    protected float seekingDelay = .25f;
    protected bool seekingPoint = false;
    protected float targetPositionX;
    protected float targetPositionZ;
    protected Unit targetUnit;

    /// <summary>
    /// Chance of surviving the next wall hit, tested against a random value in Update: 1.5 always
    /// survives the first hit, then drops to 0.5, a 50% chance for the second.
    /// </summary>
    protected float chains;
    /// <summary>
    /// Fractional split count: in Release, 1.3 gives one split plus a second one with a 30% chance.
    /// </summary>
    protected float splits;
    protected float splitDeviation = 12;

    protected bool hitEnemies = false;
    /// <summary>
    /// Enemy ids passed to FindEnemy and, by ref, to the enemy collision check; cleared on every
    /// restart.
    /// </summary>
    protected List<int> enemiesStruck;

    protected float effectsRate = 0.0334f;
    protected float effectsCounter = 0;
    protected float charge = 0;

    protected ProjectileController projectileController;
    public ProjectileSound projectileSound;

    protected AttackObject attackObject = new AttackObject(-3);

    protected bool bouncing = false;

    protected Sound sound;

    protected Vector2 speedVector;

    /// <summary>
    /// Setup runs after AssignControllers so overrides can use the cached singletons; the object
    /// then stays inactive until a restart reactivates it.
    /// </summary>
    protected virtual void Awake() {
        AssignControllers();
        Setup();
        enemiesStruck = new List<int>();
        gameObject.active = false;
    }

    public void AssignControllers() {
        map = SingletonLoader.GetMap();
        effectsController = SingletonLoader.GetEffectsController();
        hero = SingletonLoader.GetHero();
        projectileController = SingletonLoader.GetProjectileController();
        sound = SingletonLoader.GetSound();
    }

    protected virtual void Setup() {
        projectileController = SingletonLoader.GetProjectileController();
    }

    public virtual void AvoidEnemy(Enemy enemy) {
        enemiesStruck.Add(map.GetEnemyId(enemy));
    }

    /// <summary>
    /// When not releasing immediately, the projectile is parented to the caster and stays
    /// unreleased with the charge sound playing, waiting for Release; otherwise velocity comes
    /// straight from angle.
    /// </summary>
    public virtual void Restart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount) {
        gameObject.SetActiveRecursively(true);
        damageObject = dObject;
        enemiesStruck.Clear();
        seekingPoint = false;
        //assigning pos
        x = position.x;
        z = position.z;
        y = 0.8f;
        transform.position = new Vector3(x, y, z);
        if (!releaseImmediately) {
            transform.parent = castingObject;
            released = false;
        }
        else {
            speedVector = Math.Point2OnCircle(angle, speed);
            xI = speedVector.x;
            zI = speedVector.y;
            released = true;
            // This applies chargeAmount, so damageM is recomputed from the given charge.
            SetCharge(chargeAmount);
            PlaySoundRelease();
        }
        // info is replaced only here, after the release branch, and AdjustProjectileInfo must
        // follow so that seeking, splits and bouncing match it.
        info = projectileInfo;
        chains = info.chains;
        hitEnemies = false;
        targetUnit = null;
        AdjustProjectileInfo();
        SetProjectileAngle((float)angle);
        if (!released) PlaySoundCharge();
        life = lifeTime;
        seekCounter = 0.1f;
    }

    public void SetType(ProjectileType type) {
        projectileType = type;
    }

    /// <summary>
    /// Does nothing when already inactive; the charge sound is stopped only while still charging.
    /// </summary>
    public void Stop() {
        if (gameObject.active) {
            if (!released) sound.StopCharge();
            gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Always leaves the projectile unreleased and parented, with no velocity or sound, so
    /// SplitRelease must follow, as Release does.
    /// </summary>
    public virtual void SplitRestart(ProjectileInfo projectileInfo, DamageObject dObject, Transform castingObject, Vector3 position, float angle, bool releaseImmediately, float chargeAmount) {
        gameObject.SetActiveRecursively(true);
        transform.parent = castingObject;
        released = false;
        damageObject = dObject;
        seekingPoint = false;
        //settings
        info = projectileInfo;
        chains = info.chains;
        hitEnemies = false;
        xHit = zHit = 0;
        life = lifeTime;
        //assigning pos
        x = position.x;
        z = position.z;
        y = 0.8f;
        transform.position = new Vector3(x, y, z);
        enemiesStruck.Clear();
        AdjustProjectileInfo();
    }

    /// <summary>
    /// Detaches the split, takes its world position and sets its velocity from the degree angle;
    /// when seeking it picks a target from there.
    /// </summary>
    public virtual void SplitRelease(float angle) {
        SetProjectileAngle(angle);
        transform.parent = null;
        released = true;
        speedVector = Math.Point2OnCircle(angle * Mathf.Deg2Rad, speed);
        x = transform.position.x;
        z = transform.position.z;
        xI = speedVector.x;
        zI = speedVector.y;
        flyingAngle = angle;
        seekAmountCurrent = 0;
        if (seeking) FindTargetUnit();
    }

    /// <summary>
    /// Split angles: with splitDeviation 12, two splits and angle 90, the splits fly at 78 and 90
    /// and this projectile at 102. Each one gets charge times 1/3, and all share the new damage
    /// object built with factor 0.95/3 ≈ 0.317.
    /// </summary>
    public virtual void Release(float angle) {
        ReleaseEffects();
        released = true;
        float xAngle = angle;

        if (splits > 0) {
            int amount = (int)Mathf.Floor(splits);
            if (splits - amount > UnityEngine.Random.value) amount++;
            if (amount > 0) {
                // This single new object goes to every split and is also kept by this projectile.
                damageObject = new DamageObject(damageObject, .95f / (amount + 1));
                float chargeFraction = 1f / (1 + amount);
                for (int i = 0; i < amount; i++) {
                    float splitAngle = xAngle - splitDeviation * amount * 0.5f + splitDeviation * i;
                    Projectile projectile = projectileController.SpawnSplitProjectile(projectileType, info, damageObject, transform.parent, transform.position, splitAngle, false, charge * chargeFraction);
                    if (projectile != null) {
                        projectile.SetCharge(charge * chargeFraction);
                        projectile.SplitRelease(splitAngle);
                        projectile.SetAttackObject(attackObject);
                    }
                }
                xAngle = xAngle - splitDeviation * amount * 0.5f + splitDeviation * amount;
                SetCharge(charge * chargeFraction);
            }
        }
        transform.parent = null;
        SetProjectileAngle(xAngle);
        // flyingAngle equals xAngle here, because SetProjectileAngle just stored it.
        transform.eulerAngles = new Vector3(0, flyingAngle, 0);
        speedVector = Math.Point2OnCircle(flyingAngle * Mathf.Deg2Rad, speed);
        x = transform.position.x;
        z = transform.position.z;
        xI = speedVector.x;
        zI = speedVector.y;
        seekAmountCurrent = 0;
        if (seeking) FindTargetUnit();
        StopSoundCharge();
        PlaySoundRelease();
    }

    public virtual void Cancel() {
        transform.parent = null;
        gameObject.SetActiveRecursively(false);
        StopSoundCharge();
    }

    public virtual void DealDamage() {

    }

    /// <summary>
    /// Speed 7 with info.seeking 1 gives seekAmount (100 + 42) * 1 = 142 degrees per second;
    /// seekSpeed starts at full speed.
    /// </summary>
    protected virtual void AdjustProjectileInfo() {
        //seeking
        if (info.seeking > 0) {
            seeking = true;
            seekSpeed = speed;
            seekAmount = (100 + speed * 6f) * info.seeking;
        }
        else seeking = false;
        //splits
        splits = info.splits;
        //bounce
        if (info.bouncing) {
            bouncing = true;
        }
        else bouncing = false;
    }

    public void SetHeroDamage(DamageObject dObject) {
        damageObjectHero = dObject;
    }

    protected virtual void PlaySoundHit() {
        if (projectileSound.hit != null) sound.PlaySoundEffect(projectileSound.hit, 0.3f);
    }

    protected virtual void PlaySoundCharge() {
        if (projectileSound.charge != null) sound.StartCharge(projectileSound.charge, 0.3f);
    }

    protected virtual void StopSoundCharge() {
        if (projectileSound.charge != null) sound.StopCharge();
    }

    protected virtual void PlaySoundHitTerrain() {
        if (projectileSound.hitTerrain != null) sound.PlaySoundEffect(projectileSound.hitTerrain, 0.3f);
        else if (projectileSound.hit != null) sound.PlaySoundEffect(projectileSound.hit, 0.3f);
    }

    protected virtual void PlaySoundRelease() {
        if (projectileSound.release != null) sound.PlaySoundEffect(projectileSound.release, 0.3f);
    }

    public virtual void SetProjectileAngle(float angle) {
        flyingAngle = angle;
        transform.eulerAngles = new Vector3(0, angle, 0);
    }

    public virtual void SetEnergyBonus(float eB) {
        energyBonus = eB;
    }

    public virtual void SetRotationVector(bool clockWise) {

    }

    /// <summary>
    /// Prefers a target unit over a target point; with neither, seeking is switched off until the
    /// next AdjustProjectileInfo.
    /// </summary>
    protected virtual void RunSeeking() {
        if (seeking) {
            if (targetUnit != null) {
                Seek(targetUnit.x, targetUnit.z);
            }
            else if (seekingPoint) {
                Seek(targetPositionX, targetPositionZ);
            }
            else seeking = false;
        }
    }

    protected virtual void Death() {
        gameObject.SetActiveRecursively(false);
    }

    protected virtual void CheckVisible() {
        if (!map.IsEnemyVisible(x, z)) Death();
    }

    /// <summary>
    /// In point mode it retargets once the tile becomes unusable. In unit mode a dead target is
    /// replaced only while seekAmount exceeds 60, otherwise seeking stops.
    /// </summary>
    protected virtual void CheckSeeking() {
        if (seekingPoint) {
            if (!map.IsTileUsable(targetPositionX, targetPositionZ)) {
                FindTargetUnit();
            }
        }
        else {
            if (targetUnit == null) {
                seeking = false;
            }
            else if (targetUnit.health <= 0) {
                if (seekAmount > 60) {
                    FindTargetUnit();
                    return;
                }
                else {
                    seeking = false;
                    return;
                }
            }
            else if (seekAmount <= 0) {
                seeking = false;
                return;
            }
        }
    }

    /// <summary>
    /// Each frame seekAmount grows by 0.3 t and seekSpeed drops by 0.1 t. The target heading is
    /// recomputed only every 0.06 s, from GetAngle minus 90 so that it matches flyingAngle's
    /// convention.
    /// </summary>
    protected virtual void Seek(float xTarget, float zTarget) {
        seekAmount += t * 0.3f;
        seekSpeed -= t * 0.1f;
        seekCounter -= t;
        if (seekCounter <= 0) {
            CheckSeeking();
            seekCounter += 0.06f;
            float angle = Math.GetAngle(x - xTarget, zTarget - z) * Mathf.Rad2Deg - 90;
            // Keeps the error within ±180: flyingAngle 350 with target 10 becomes -10, so the turn
            // is +20 rather than -340.
            if (flyingAngle - angle < -180) flyingAngle += 360;
            if (flyingAngle - angle > 180) flyingAngle -= 360;
            // The turn rate is clamped. Outside a band of seekAmount * 0.334 degrees the
            // projectile turns at the full ±seekAmount and eases its speed toward 0.6 * speed.
            // Inside the band it turns proportionally, three times the error, and eases toward
            // full speed.
            if (angle > flyingAngle + seekAmount * 0.334f) {
                seekAmountCurrent = seekAmount;
                // Blending pulls seekSpeed toward 0.6 * speed, the fixed point of s = s(1 - t) +
                // 0.6 speed t; at t 0.05 that gives s * 0.95 + speed * 0.03.
                seekSpeed = seekSpeed * (1 - t * 1) + speed * t * 0.6f;
            }
            else if (angle < flyingAngle - seekAmount * 0.334f) {
                seekAmountCurrent = -seekAmount;
                seekSpeed = seekSpeed * (1 - t * 1) + speed * t * 0.6f;
            }
            else {
                // With seekAmount 142 the band is about 47 degrees, so a 20 degree error turns at
                // 60 degrees per second.
                seekAmountCurrent = (angle - flyingAngle) * 3;
                seekSpeed = seekSpeed * (1 - t * 3) + speed * t * 3;
            }
        }
        // Applied every frame, not just on decision frames.
        flyingAngle += seekAmountCurrent * t * seekAngularAmount;
        Vector2 vector = Math.Point2OnCircle(flyingAngle * Mathf.Deg2Rad, seekSpeed);
        xI = vector.x;
        zI = vector.y;
    }

    /// <summary>
    /// Searches first with 40, then with 65; if neither finds an enemy, seeking is turned off.
    /// </summary>
    protected virtual void FindTargetUnit() {
        targetUnit = map.FindEnemy(x, z, flyingAngle, 40, enemiesStruck);
        if (targetUnit == null) {
            targetUnit = map.FindEnemy(x, z, flyingAngle, 65, enemiesStruck);
            if (targetUnit == null) seeking = false;
        }
    }

    /// <summary>
    /// damageM = clamp(0.1 + 1.2 * charge, 0, 2): charge 0.5 gives 0.7, and any charge of 1.5833 or
    /// more caps at 2.
    /// </summary>
    public virtual void SetCharge(float chargeAmount) {
        charge = chargeAmount;
        damageObject.damageM = Mathf.Clamp(0.1f + charge * 1.2f, 0, 2f);
    }

    public virtual void SetVelocity(float xI1, float zI1) {
        xI = xI1;
        zI = zI1;
    }

    public virtual void SetAttackObject(AttackObject heroAttackObject) {
        attackObject = heroAttackObject;
        attackObject.time = Time.time;
    }

    public virtual void MakeHitEnemies() {
        hitEnemies = true;
    }

    public virtual void MakeHitEnemy(Unit u) {
        hitEnemies = true;
        targetUnit = u;
    }

    /// <summary>
    /// Clamped frame time shared by Update and Seek; it is set at the start of Update.
    /// </summary>
    protected float t = 0.1f;
    /// <summary>
    /// This frame's displacement, which the wall check may change by ref before RunMovement applies
    /// it.
    /// </summary>
    protected float xIT, zIT;

    protected virtual void RunMovement() {
        x += xIT;
        z += zIT;
        transform.position = new Vector3(x, y, z);
    }

    protected virtual bool CheckCollisionsWithEnemies() {
        if (map.CheckProjectileCollisionsWithEnemies(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, ref enemiesStruck, info, damageObject, attackObject, damageObject.damageM)) {
            PlaySoundHit();
            return true;
        }
        return false;
    }

    protected virtual bool CheckProjectileCollisionsWithUnit(Unit unit) {
        if (map.CheckProjectileCollisionsWithUnit(x, y, z, xI, zI, radius, flyingAngle, ref xHit, ref zHit, info, damageObject, attackObject, damageObject.damageM, unit)) {
            PlaySoundHit();
            return true;
        }
        return false;
    }

    /// <summary>
    /// A wall hit here counts as a miss and drops chains to 0, so no further chain survives.
    /// </summary>
    protected virtual bool CheckCollisionsWithWalls() {
        if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radiusWalls)) {
            Scoring.RegisterMiss();
            chains = 0;
            return true;
        }
        return false;
    }

    protected virtual void RunEffects() {

    }

    protected virtual void DeathEffect() {

    }

    protected virtual void ReleaseEffects() {

    }

    protected virtual void HitEffects() {

    }

    /// <summary>
    /// Clamping caps each step at 0.05 s of travel, e.g. 0.35 units at speed 7. The usables test
    /// runs only when the wall test did not hit.
    /// </summary>
    protected virtual void Update() {
        t = Mathf.Clamp(Time.deltaTime, 0, 0.05f);
        xIT = xI * t;
        zIT = zI * t;
        if (map.CheckProjectileCollisionsWithWalls(x, z, ref xIT, ref zIT, radius) || map.CheckProjectileCollisionsWithUsables(x, z, xIT, zIT, 0.1f)) {
            if (chains <= UnityEngine.Random.value) {
                DeathEffect();
                Death();
            }
            else {
                // A surviving hit keeps 1 - 1/(chains + 1) of the damage, e.g. half at chains 1
                // and 0.75 at chains 3. That frame skips seeking, effects and the visibility
                // check.
                damageObject = new DamageObject(damageObject, (1 - 1f / (chains + 1)));
                chains--;
                FindTargetUnit();
                RunMovement();
            }
        }
        else {
            RunMovement();
            RunSeeking();
            RunEffects();
            CheckVisible();
        }
    }

    /// <summary>
    /// Drops the cached references and empties the struck list; the list object itself is kept.
    /// </summary>
    protected virtual void DestroySelf() {
        effectsController = null;
        projectileController = null;
        map = null;
        hero = null;
        targetUnit = null;
        enemiesStruck.Clear();
    }
}
