/*
 * Owns the level's visual effects: legacy ParticleEmitter objects that are moved and told to emit
 * on demand, plus fixed arrays of pre-placed effect objects used as object pools. FillEffectsPools
 * must run once at level start. It looks up the hero and map through SingletonLoader and
 * deactivates every pooled object, because each pool treats an inactive gameObject as free. The
 * pool-backed Make methods then take the first inactive element, or for some pools a random busy
 * one, and call its Restart with the effect's parameters. The particle methods write settings onto
 * shared emitters, so settings left by one call carry into the next; DestroySelf tears everything
 * down once and leaves the controller unusable.
 */
using UnityEngine;

/// <summary>
/// This is a monster class with control over lots of different effects.
/// All oif its effect have object pools.
/// </summary>
[AddComponentMenu("Effect/Effects Controller")]
public class EffectsController : MonoBehaviour
{
    /// <summary>
    /// Turns the component off as soon as it loads, so Unity sends it no per-frame callbacks; pool
    /// setup happens later in FillEffectsPools, not here. It also caches the ParticleAnimator on
    /// the lineParticles object, because MakeLineParticles and MakeLineParticlesRing write its
    /// force; the as-cast leaves the field null if that object has no animator.
    /// </summary>
    void Awake()
    {
        // Since I can reset it when setting up the level, I can enable it later
        this.enabled = false;

        lineParticlesAnimator = lineParticles.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
    }

    /// <summary>
    /// Set by the first FillEffectsPools call; later calls see it and return without touching the
    /// pools again.
    /// </summary>
    private bool filledEffectsPools = false;

    /// <summary>
    /// Resolved in FillEffectsPools; MakeLevelUpEffect also fetches it itself if it is still null,
    /// so the level-up effect works even before the pools are filled.
    /// </summary>
    private Hero hero;
    /// <summary>
    /// Read only by MakeGroundSplatter to test the tile under a splatter, so that method needs
    /// FillEffectsPools to have run first or this field is null.
    /// </summary>
    private Map map;
    /// <summary>
    /// Filled in FillEffectsPools and cleared in DestroySelf.
    /// </summary>
    private SceneController sceneController;

    // POOL OF OBJECTS MANAGED BY THIS CLASS, THEY RESTART THEMSELVES, SO NEED TO INCLUDE SCRIPTS WITH RESTART()

    // particles
    public ParticleEmitter hitParticles;
    /// <summary>
    /// Shared with SpawnFireParticle, which moves this emitter's transform; the
    /// MakeSparkFireParticles overloads that take a velocity emit at absolute positions and never
    /// move it.
    /// </summary>
    public ParticleEmitter fireParticles;
    public ParticleEmitter sparkFireParticles;
    public ParticleEmitter sparkElecParticles;
    public ParticleEmitter sparkTwirlParticles;
    public ParticleEmitter sparkBlastParticles;
    public ParticleEmitter sparkMagicParticles;
    public ParticleEmitter sparkColorParticles;
    public ParticleEmitter sparkHolyParticles;
    public ParticleEmitter sparkTwinkleParticles;
    public ParticleEmitter sparkEvilParticles;
    /// <summary>
    /// Written by three methods: two set worldVelocity to the requested direction and the ring
    /// method sets it to zero, so each call overrides what the previous one left.
    /// </summary>
    public ParticleEmitter lineParticles;
    /// <summary>
    /// Cached in Awake; holds the force that the animatorForce overload of MakeLineParticles sets
    /// and MakeLineParticlesRing decays.
    /// </summary>
    private ParticleAnimator lineParticlesAnimator;
    public ParticleEmitter snowParticles;

    /// <summary>
    /// Each Splatter pool is searched front to back by its own FindInactive method; an element
    /// counts as free while its gameObject is inactive.
    /// </summary>
    public Splatter[] groundDamage;
    public Splatter[] groundCracks;

    public Splatter[] splatters;
    /// <summary>
    /// Explosion pools, each with its own lookup and Make method; only explosionEffects and
    /// smokeEffects may hand out a busy element when full.
    /// </summary>
    public Explosion[] enemyAttacks;
    public Explosion[] poofsSplashes;
    public Explosion[] fireEffects;
    public Explosion[] explosionEffects;
    public Explosion[] smokeEffects;
    public Explosion[] sparks;
    public Explosion[] splashes;
    public Chunk[] chunks;
    public Gib[] gibs;

    /// <summary>
    /// Prefab handed to a GibHolder's Restart by MakeIceGibs; the Small and Smallest variants draw
    /// from the same holder pool with the other two prefabs.
    /// </summary>
    public GibHolder prefabGibsIce;
    public GibHolder prefabGibsIceSmall;
    public GibHolder prefabGibsIceSmallest;
    /// <summary>
    /// Shared by all three ice gib methods and returned by GetIceMaterial.
    /// </summary>
    public Material prefabGibsIceMaterial;

    /// <summary>
    /// Pool of holders; FillEffectsPools deactivates each one and calls its Setup once.
    /// </summary>
    public GibHolder[] gibHolders;

    public Splash[] splashCones; // splashes from slime enemies

    /// <summary>
    /// A single object rather than a pool: each MakeLevelUpEffect call calls Restart on this same
    /// object again.
    /// </summary>
    public LevelUpEffect levelUpEffect;
    /// <summary>
    /// Colors of this pool are set by SetBladeWavesColors; all four wave pools hand out a random
    /// busy element when none is free.
    /// </summary>
    public WaveObject[] bladeWaves;
    public WaveObject[] iceWaves;
    public WaveObject[] rootWaves;
    public WaveObject[] fireWaves;

    /// <summary>
    /// Deactivated with SetActiveRecursively so child objects go inactive too; DestroySelf destroys
    /// these objects without calling their own DestroySelf.
    /// </summary>
    public GhostVapour[] vapourTrails;

    /// <summary>
    /// The puff, spiral blast and ring pools have no lookup method; their Make methods scan inline
    /// and do nothing when every element is active.
    /// </summary>
    public Puff[] puffs;
    public SpiralBlast[] fireBlasts;
    public SpiralBlast[] smokeBlasts;
    public PuffRing[] sparkRings;
    public PuffRing[] sparkRingsBroken;

    // NOW THIS FUNCTION IS BEING CALLED WHEN THE LEVEL STARTS, WAS SETUP BEING CALLED EVERY TIME EFFECT WAS USED PREVIOUSLY
    public void FillEffectsPools()
    {
        // The guard makes repeat calls harmless: only the first call per controller resolves
        // references and deactivates the pools.
        if (!filledEffectsPools)
        {
            filledEffectsPools = true;
            // SingletonLoader supplies the shared hero, map and scene controller;
            // MakeGroundSplatter reads map, so it must not run before this point.
            hero = SingletonLoader.GetHero();
            map = SingletonLoader.GetMap();
            sceneController = SingletonLoader.GetSceneController();

            // Deactivating every element is what marks it free, since each lookup returns the
            // first element whose gameObject is inactive. An empty array just skips its loop; a
            // null element would throw here.
            for (int i = 0; i < groundDamage.Length; i++)
            {
                // disable all damage identifyers
                groundDamage[i].gameObject.active = false;
            }

            for (int i = 0; i < groundCracks.Length; i++)
            {
                // disable all splatters
                groundCracks[i].gameObject.active = false;
            }

            for (int i = 0; i < splatters.Length; i++)
            {
                // disable all splatters
                splatters[i].gameObject.active = false;
            }

            // Enemy attack effects start inactive so FindInactiveEnemyAttack can hand them out.
            for (int i = 0; i < enemyAttacks.Length; i++)
            {
                // disable all explosions
                enemyAttacks[i].gameObject.active = false;
            }

            for (int i = 0; i < poofsSplashes.Length; i++)
            {
                // disable all explosions
                poofsSplashes[i].gameObject.active = false;
            }

            for (int i = 0; i < fireEffects.Length; i++)
            {
                // disable all explosions
                fireEffects[i].gameObject.active = false;
            }

            for (int i = 0; i < explosionEffects.Length; i++)
            {
                // disable all explosions
                explosionEffects[i].gameObject.active = false;
            }

            for (int i = 0; i < smokeEffects.Length; i++)
            {
                // disable all explosions
                smokeEffects[i].gameObject.active = false;
            }

            for (int i = 0; i < sparks.Length; i++)
            {
                // disable all sparks
                sparks[i].gameObject.active = false;
            }

            for (int i = 0; i < splashes.Length; i++)
            {
                // disable all splashes
                splashes[i].gameObject.active = false;
            }

            // Chunks and gibs start inactive; FindInactiveChunk and the public FindInactiveGib
            // rely on that.
            for (int i = 0; i < chunks.Length; i++)
            {
                chunks[i].gameObject.active = false;
            }

            for (int i = 0; i < gibs.Length; i++)
            {
                gibs[i].gameObject.active = false;
            }

            for (int i = 0; i < gibHolders.Length; i++)
            {
                // The holder is deactivated before Setup runs, and Setup runs once per holder
                // because of the guard at the top of the method.
                gibHolders[i].gameObject.active = false;
                gibHolders[i].Setup();
            }

            // Slime splash cones start free for FindInactiveSplash(bool).
            for (int i = 0; i < splashCones.Length; i++)
            {
                splashCones[i].gameObject.active = false;
            }

            // The four wave pools are deactivated one by one; their lookups later fall back to a
            // random element when all are busy.
            for (int i = 0; i < bladeWaves.Length; i++)
            {
                bladeWaves[i].gameObject.active = false;
            }

            for (int i = 0; i < iceWaves.Length; i++)
            {
                iceWaves[i].gameObject.active = false;
            }

            for (int i = 0; i < rootWaves.Length; i++)
            {
                rootWaves[i].gameObject.active = false;
            }

            for (int i = 0; i < fireWaves.Length; i++)
            {
                fireWaves[i].gameObject.active = false;
            }

            for (int i = 0; i < vapourTrails.Length; i++)
            {
                // SetActiveRecursively also turns off children; vapour trails and both spiral
                // blast pools use it, while the other pools switch only the root object.
                vapourTrails[i].gameObject.SetActiveRecursively(false);
            }

            for (int i = 0; i < puffs.Length; i++)
            {
                puffs[i].gameObject.active = false;
            }

            for (int i = 0; i < fireBlasts.Length; i++)
            {
                fireBlasts[i].gameObject.SetActiveRecursively(false);
            }

            for (int i = 0; i < smokeBlasts.Length; i++)
            {
                smokeBlasts[i].gameObject.SetActiveRecursively(false);
            }

            // Spark rings, broken and whole, start inactive for the inline scans in the
            // MakeSparkRing methods.
            for (int i = 0; i < sparkRings.Length; i++)
            {
                sparkRings[i].gameObject.active = false;
            }

            for (int i = 0; i < sparkRingsBroken.Length; i++)
            {
                sparkRingsBroken[i].gameObject.active = false;
            }
        }
    }

    /// <summary>
    /// When epic is set, global time is slowed before anything else, so the slowdown happens even
    /// if levelUpEffect is missing. The effect is restarted on the hero's transform; hero is
    /// fetched here if FillEffectsPools has not filled it yet.
    /// </summary>
    public void MakeLevelUpEffect(Color color, float duration, bool epic = false)
    {
        if (epic)
        {
            // 0.05 is passed straight to the static SlowTimeTo; nothing in this class restores the
            // time scale afterwards.
            SceneController.SlowTimeTo(.05f);
        }

        if (hero == null)
        {
            hero = SingletonLoader.GetHero();
        }

        if (levelUpEffect != null)
        {
            // Skipped when no level-up object is assigned, leaving only the time change.
            levelUpEffect.Restart(hero.transform, color, duration, epic);
        }
    }

    /// <summary>
    /// Quick slime burst: moves the shared hitParticles emitter to height 0.4, gives it a
    /// straight-up world velocity of 4 and lets it emit count particles with its own settings. It
    /// does not reset minEnergy or maxEnergy, so those keep the values left by the last
    /// hitParticles method that set them.
    /// </summary>
    public void MakeSlimeParticles(float x, float z, int count)
    {
        hitParticles.transform.position = new Vector3(x, .4f, z);
        hitParticles.worldVelocity = Vector3.up * 4;
        hitParticles.Emit(count);
    }

    /// <summary>
    /// Emits count particles one by one with explicit position, velocity, size, energy and color.
    /// Position is the center plus a Math.GetRandomPointInsideSphere point times emitterScale;
    /// velocity is up plus a Math.GetRandomPointOnSphere point times force. The energy range of 0.4
    /// to 1 set here stays on the shared emitter for later calls.
    /// </summary>
    public void MakeSlimeParticles(float x, float y, float z, float emitterScale, Vector3 up, float force, int count, Color color)
    {
        hitParticles.transform.position = new Vector3(x, y, z);
        hitParticles.worldVelocity = up;
        hitParticles.minEnergy = .4f;
        hitParticles.maxEnergy = 1;

        for (int i = 0; i < count; i++)
        {
            // In the legacy Emit(position, velocity, size, energy, color) order this value fills
            // the size slot, so each particle is 0.1 to 0.3 in size; the next argument gives
            // energy from 0.2 to 1.
            float life = .1f + Random.value * .2f; // splash apeared too small for big enemies
            hitParticles.Emit(hitParticles.transform.position + Math.GetRandomPointInsideSphere() * emitterScale, up + Math.GetRandomPointOnSphere() * force, life, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Same as the overload above, but the caller chooses the emitter's energy range instead of the
    /// fixed 0.4 to 1; per-particle size and energy are computed the same way.
    /// </summary>
    public void MakeSlimeParticles(float x, float y, float z, float emitterScale, Vector3 up, float force, float minEnergy, float maxEnergy, int count, Color color)
    {
        hitParticles.transform.position = new Vector3(x, y, z);
        hitParticles.worldVelocity = up;
        hitParticles.minEnergy = minEnergy;
        hitParticles.maxEnergy = maxEnergy;

        for (int i = 0; i < count; i++)
        {
            float life = .1f + Random.value * .2f; // splash apeared too small for big enemies
            hitParticles.Emit(hitParticles.transform.position + Math.GetRandomPointInsideSphere() * emitterScale, up + Math.GetRandomPointOnSphere() * force, life, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Spray variant: particles start in a flat layer 0.1 above y, because the scatter's own y is
    /// dropped from the position, and the same scatter times 0.75 is added to up as velocity, so
    /// each particle's velocity leans the way its offset points. The energy range 2 to 2.6 stays on
    /// the shared emitter.
    /// </summary>
    public void MakeSlimeParticlesSpray(float x, float y, float z, float emitterScale, Vector3 up, int count, Color color)
    {
        hitParticles.transform.position = new Vector3(x, y, z);
        hitParticles.worldVelocity = up;
        hitParticles.minEnergy = 2;
        hitParticles.maxEnergy = 2.6f;

        for (int i = 0; i < count; i++)
        {
            float life = .1f + Random.value * .2f; // splash apeared too small for big enemies
            Vector3 scatter = Math.GetRandomPointInsideSphere() * emitterScale;
            // Example: with y = 1 and scatter (0.4, -0.2, 0.1), a particle starts at (x + 0.4,
            // 1.1, z + 0.1) with velocity up + (0.3, -0.15, 0.075).
            hitParticles.Emit(hitParticles.transform.position + new Vector3(scatter.x, .1f, scatter.z), up + scatter * .75f, life, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Holy burst on sparkHolyParticles: offsets inside a sphere scaled by emitterScale, velocity
    /// up plus a sphere point times 2, size 0.1 to 0.3 and energy 0.2 to 1.
    /// </summary>
    public void MakeHolyParticles(float x, float y, float z, float emitterScale, Vector3 up, int count, Color color)
    {
        sparkHolyParticles.transform.position = new Vector3(x, y, z);
        sparkHolyParticles.worldVelocity = up;

        for (int i = 0; i < count; i++)
        {
            sparkHolyParticles.Emit(sparkHolyParticles.transform.position + Math.GetRandomPointInsideSphere() * emitterScale, up + Math.GetRandomPointOnSphere() * 2, .1f + Random.value * .2f, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Places count particles at height 0 around x and z without moving the emitter; the x and y
    /// from Math.Point2OnCircle(angle, emitterScale) are added to x and z. The angle is i·π/12 and
    /// reaches 2π at i = 24, so count 6 uses angles 0 to 5π/12, and counts above 24 repeat earlier
    /// angles. Size runs from 0.5 to 1.5 times size.
    /// </summary>
    public void MakeHolyParticlesRing(float x, float y, float z, float emitterScale, Vector3 up, int count, Color color, float size)
    {
        sparkHolyParticles.worldVelocity = up;

        for (int i = 0; i < count; i++)
        {
            float angle = i * Mathf.PI / 12f;
            Vector2 circleC = Math.Point2OnCircle(angle, emitterScale);
            sparkHolyParticles.Emit(new Vector3(x + circleC.x, 0, z + circleC.y), up + Math.GetRandomPointOnSphere() * 2, size * .5f + Random.value * size, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Like the first MakeHolyParticles, but the caller sets particle size: each particle is 0.7 to
    /// 1.3 times particleSize, from 0.7·s + 0.6·s·rand.
    /// </summary>
    public void MakeHolyParticles(float x, float y, float z, float emitterScale, float particleSize, Vector3 up, int count, Color color)
    {
        sparkHolyParticles.transform.position = new Vector3(x, y, z);
        sparkHolyParticles.worldVelocity = up;

        for (int i = 0; i < count; i++)
        {
            sparkHolyParticles.Emit(sparkHolyParticles.transform.position + Math.GetRandomPointInsideSphere() * emitterScale, up + Math.GetRandomPointOnSphere() * 2, particleSize * .7f + particleSize * .6f * Random.value, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Writes direction into the emitter's world velocity and animatorForce into the cached
    /// animator, then emits count particles. One random point per particle drives both the start
    /// offset, times emitterScale, and the extra velocity, times force. Size is scaled by 0.7 to
    /// 1.3 and energy by 0.8 to 1.2: size 2 and life 1 give size 1.4 to 2.6 and energy 0.8 to 1.2.
    /// The animator force stays set after the call.
    /// </summary>
    public void MakeLineParticles(float x, float y, float z, float emitterScale, Vector3 direction, float force, float size, float life, int count, Color color, Vector3 animatorForce)
    {
        lineParticles.worldVelocity = direction;

        lineParticlesAnimator.force = animatorForce;

        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            lineParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, direction + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, color);
        }
    }

    /// <summary>
    /// Scratch field reused by many emit loops instead of a local; every loop assigns it before
    /// reading it, so no value carries from one call to the next.
    /// </summary>
    private Vector3 emitterPoint = Vector3.zero;

    /// <summary>
    /// Ring emission at height y: world velocity is zeroed and the animator force is multiplied by
    /// 1 − 10·deltaTime on every call, so repeated calls shrink it. With deltaTime 0.016 the factor
    /// is 0.84; a frame longer than 0.1 s makes the factor negative and flips the force.
    /// </summary>
    public void MakeLineParticlesRing(float x, float y, float z, float emitterScale, Vector3 direction, float force, float size, float life, int count, Color color)
    {
        lineParticles.worldVelocity = Vector3.zero;
        lineParticlesAnimator.force *= 1 - Time.deltaTime * 10;

        for (int i = 0; i < count; i++)
        {
            // The random angle lies in [0, 6.3], just over a full turn. Point2OnCircle's x and y
            // become x and z offsets, scaled by emitterScale for position and by force for
            // horizontal velocity; vertical velocity is always 0.
            emitterPoint2 = Math.Point2OnCircle(Random.value * 6.3f, 1);
            lineParticles.Emit(new Vector3(x + emitterPoint2.x * emitterScale, y, z + emitterPoint2.y * emitterScale), new Vector3(direction.x + emitterPoint2.x * force, 0, direction.z + emitterPoint2.y * force), (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, color);
        }
    }

    /// <summary>
    /// Scratch for the ring method, assigned before each use in the same way as emitterPoint.
    /// </summary>
    private Vector2 emitterPoint2 = Vector2.zero;

    /// <summary>
    /// Same emission as the animatorForce overload, but it leaves the animator force as the last
    /// call set or decayed it.
    /// </summary>
    public void MakeLineParticles(float x, float y, float z, float emitterScale, Vector3 direction, float force, float size, float life, int count, Color color)
    {
        lineParticles.worldVelocity = direction;

        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            lineParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, direction + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, color);
        }
    }

    /// <summary>
    /// Emits white fire particles at absolute positions from fireParticles without moving its
    /// transform; (xI, yI, zI) is a base velocity that every particle shares before the random
    /// spread times force is added.
    /// </summary>
    public void MakeSparkFireParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, int count)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            fireParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, Color.white);
        }
    }

    /// <summary>
    /// Spreads the emission along a line: particle i starts xTotalOffset/count·i and
    /// zTotalOffset/count·i away from x and z. With count 4 and xTotalOffset 2 the offsets are 0,
    /// 0.5, 1 and 1.5, so the last particle stops one step short of the full offset. Count 0 skips
    /// the loop, so the division never runs.
    /// </summary>
    public void MakeSparkFireParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, float xTotalOffset, float zTotalOffset, int count)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            fireParticles.Emit(new Vector3(x + xTotalOffset / count * i, y, z + zTotalOffset / count * i) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, Color.white);
        }
    }

    /// <summary>
    /// Magic counterpart of the fire overload: same spread, size and energy rules, always white, on
    /// sparkMagicParticles.
    /// </summary>
    public void MakeSparkMagicParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, int count)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            sparkMagicParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, Color.white);
        }
    }

    /// <summary>
    /// Same pattern with a caller-chosen color on sparkColorParticles.
    /// </summary>
    public void MakeSparkColorParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, int count, Color sparkColor)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            sparkColorParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, sparkColor);
        }
    }

    /// <summary>
    /// Line-spread magic version; offsets work as in the matching MakeSparkFireParticles overload.
    /// </summary>
    public void MakeSparkMagicParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, float xTotalOffset, float zTotalOffset, int count)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            sparkMagicParticles.Emit(new Vector3(x + xTotalOffset / count * i, y, z + zTotalOffset / count * i) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, Color.white);
        }
    }

    /// <summary>
    /// Emitter-driven variant: it moves the emitter's transform and calls Emit(count), so speed,
    /// size and energy come from the emitter's own settings.
    /// </summary>
    public void MakeSparkFireParticles(float x, float y, float z, int count)
    {
        sparkFireParticles.transform.position = new Vector3(x, y, z);
        sparkFireParticles.Emit(count);
    }

    public void MakeSparkFireParticles(Vector3 position, int count)
    {
        // Same as above, but takes the position as a vector.
        sparkFireParticles.transform.position = position;
        sparkFireParticles.Emit(count);
    }

    /// <summary>
    /// Fixed height 0.6, the same as MakeSparkTwirls.
    /// </summary>
    public void MakeSparkFireParticles(float x, float z, int count)
    {
        sparkFireParticles.transform.position = new Vector3(x, .6f, z);
        sparkFireParticles.Emit(count);
    }

    public void MakeSparkElectricParticles(float x, float y, float z, int count)
    {
        // Emitter-driven electric sparks; the electric emitter has no per-particle variant here.
        sparkElecParticles.transform.position = new Vector3(x, y, z);
        sparkElecParticles.Emit(count);
    }

    /// <summary>
    /// The world velocity set here stays on sparkEvilParticles; the other overload never sets it,
    /// so it keeps whatever this one wrote last.
    /// </summary>
    public void MakeSparkEvilParticles(float x, float y, float z, int count, Vector3 worldvelocity)
    {
        sparkEvilParticles.transform.position = new Vector3(x, y, z);
        sparkEvilParticles.worldVelocity = worldvelocity;
        sparkEvilParticles.Emit(count);
    }

    /// <summary>
    /// Per-particle version with the same rules as the velocity overload of MakeSparkFireParticles,
    /// always white; it does not touch the emitter's worldVelocity.
    /// </summary>
    public void MakeSparkEvilParticles(float x, float y, float z, float xI, float yI, float zI, float emitterScale, float force, float size, float life, int count)
    {
        Vector3 vel = new Vector3(xI, yI, zI);
        for (int i = 0; i < count; i++)
        {
            emitterPoint = Math.GetRandomPointInsideSphere();
            sparkEvilParticles.Emit(new Vector3(x, y, z) + emitterPoint * emitterScale, vel + emitterPoint * force, (.7f + Random.value * .6f) * size, (.8f + Random.value * .4f) * life, Color.white);
        }
    }

    public void MakeSparkHolyParticles(float x, float y, float z, int count)
    {
        // Moves sparkHolyParticles; the explicit-position holy methods ignore this transform, but
        // the first MakeHolyParticles overload moves it again.
        sparkHolyParticles.transform.position = new Vector3(x, y, z);
        sparkHolyParticles.Emit(count);
    }

    public void MakeSparkMagicParticles(float x, float y, float z, int count)
    {
        // Emitter-driven magic sparks using the emitter's own settings.
        sparkMagicParticles.transform.position = new Vector3(x, y, z);
        sparkMagicParticles.Emit(count);
    }

    public void MakeSnowParticles(float x, float y, float z, int count)
    {
        // Snow uses only the emitter's own settings; this class sets nothing else on it.
        snowParticles.transform.position = new Vector3(x, y, z);
        snowParticles.Emit(count);
    }

    /// <summary>
    /// Sets the emitter's uniform scale, the random velocity on each axis and the upward world
    /// velocity before emitting; all three stay on sparkTwinkleParticles until the next call
    /// changes them.
    /// </summary>
    public void MakeTwinkleParticles(float x, float y, float z, float scale, float speed, float up, int count)
    {
        sparkTwinkleParticles.transform.position = new Vector3(x, y, z);
        sparkTwinkleParticles.transform.localScale = new Vector3(scale, scale, scale);
        sparkTwinkleParticles.rndVelocity = new Vector3(speed, speed, speed);
        sparkTwinkleParticles.worldVelocity = new Vector3(0, up, 0);
        sparkTwinkleParticles.Emit(count);
    }

    public void MakeSparkTwirls(float x, float z, int count)
    {
        // Fixed height 0.6, like the x, z overload of MakeSparkFireParticles.
        sparkTwirlParticles.transform.position = new Vector3(x, .6f, z);
        sparkTwirlParticles.Emit(count);
    }

    /// <summary>
    /// Emits around center without moving the emitter: offset inside a sphere times emitterScale,
    /// velocity up plus a sphere point times force, size 0.1 to 0.3 and energy 0.2 to 1.
    /// </summary>
    public void MakeSparkBlast(float x, float y, float z, float emitterScale, Vector3 up, float force, int count, Color color)
    {
        Vector3 center = new Vector3(x, y, z);
        sparkBlastParticles.worldVelocity = up;

        for (int i = 0; i < count; i++)
        {
            sparkBlastParticles.Emit(center + Math.GetRandomPointInsideSphere() * emitterScale, up + Math.GetRandomPointOnSphere() * force, .1f + Random.value * .2f, .2f + Random.value * .8f, color);
        }
    }

    /// <summary>
    /// Moves fireParticles itself; the explicit-position fire methods never read this transform.
    /// </summary>
    public void SpawnFireParticle(Vector3 position, int count)
    {
        fireParticles.transform.position = position;
        fireParticles.Emit(count);
    }

    /// <summary>
    /// This function finds the first available in the pool.
    /// This function returns null if there is no splatter available (vty rare).
    /// </summary>
    /// <returns></returns>
    private Splatter FindInactiveSplatter()
    {
        for (int i = 0; i < splatters.Length; i++)
        {
            if (!splatters[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return splatters[i];
            }
        }

        // Reaching here means every splatter is active, so the caller drops the effect instead of
        // reusing a busy one.
        return null;
    }

    /// <summary>
    /// Skips the splatter when map reports the tile at x, z is not ground, so map must already be
    /// set by FillEffectsPools. The decal lies flat at height 0.008, turned angle degrees about the
    /// vertical axis and scaled evenly by scale.
    /// </summary>
    public void MakeGroundSplatter(float x, float z, float angle, float scale, Color color)
    {
        if (map.IsTileGround(x, z))
        {
            Splatter splatter = FindInactiveSplatter();
            if (splatter != null)
            {
                splatter.transform.position = new Vector3(x, .008f, z);
                splatter.transform.eulerAngles = new Vector3(0, angle, 0);
                splatter.transform.localScale = new Vector3(scale, scale, scale);
                splatter.Restart(color, 1.2f, 256, 128);
            }
        }
    }


    private Splatter FindInactiveGroundDamage()
    {
        for (int i = 0; i < groundDamage.Length; i++)
        {
            if (!groundDamage[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return groundDamage[i];
            }
        }

        // Null means every ground damage decal is in use; MakeGroundDamage then shows nothing.
        return null;
    }

    /// <summary>
    /// This function makes a damage visual on the ground texture.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="z"></param>
    /// <param name="angle"></param>
    /// <param name="scale"></param>
    /// <param name="color"></param>
    public void MakeGroundDamage(float x, float z, float angle, float scale, Color color)
    {
        Splatter splatter = FindInactiveGroundDamage();
        if (splatter != null)
        {
            // Ground damage sits at 0.025, above splatters and cracks at 0.008, and unlike
            // splatters it is placed without a ground-tile check.
            splatter.transform.position = new Vector3(x, .025f, z);
            splatter.transform.eulerAngles = new Vector3(0, angle, 0);
            splatter.transform.localScale = new Vector3(scale, scale, scale);
            splatter.Restart(color, .4f, 256, 256);
        }
    }

    private Splatter FindInactiveGroundCrack()
    {
        for (int i = 0; i < groundCracks.Length; i++)
        {
            if (!groundCracks[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return groundCracks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Crack decals are always white; time goes to Restart in the slot where the other decal
    /// methods pass the constants 1.2 and 0.4.
    /// </summary>
    public void MakeGroundCrack(float x, float z, float angle, float scale, float time)
    {
        Splatter splatter = FindInactiveGroundCrack();
        if (splatter != null)
        {
            splatter.transform.position = new Vector3(x, .008f, z);
            splatter.transform.eulerAngles = new Vector3(0, angle, 0);
            splatter.transform.localScale = new Vector3(scale, scale, scale);
            splatter.Restart(Color.white, time, 128, 128);
        }
    }

    /// <summary>
    /// This function finds the first available object in the explosion pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveEnemyAttack()
    {
        for (int i = 0; i < enemyAttacks.Length; i++)
        {
            if (!enemyAttacks[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return enemyAttacks[i];
            }
        }

        // Null here means the enemy attack is not shown; this pool never hands out a busy element.
        return null;
    }

    /// <summary>
    /// This function makes an explosion visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void MakeEnemyAttackEffect(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        Explosion explosion = FindInactiveEnemyAttack();
        if (explosion != null)
        {
            // Only the position is set here; color, duration, angle, scale and type all go to
            // Restart.
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }


    private Explosion FindInactivePoofSplash()
    {
        for (int i = 0; i < poofsSplashes.Length; i++)
        {
            if (!poofsSplashes[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return poofsSplashes[i];
            }
        }

        // Same first-free scan as the other Explosion pools; a full pool drops the poof.
        return null;
    }

    /// <summary>
    /// This function makes an explosion visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void MakePoofSplashEffect(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        Explosion explosion = FindInactivePoofSplash();
        if (explosion != null)
        {
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }

    /// <summary>
    /// This function finds the first available object in the explosion pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveSplash()
    {
        for (int i = 0; i < splashes.Length; i++)
        {
            if (!splashes[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return splashes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// This function makes a splash visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <param name="scale">Time cycle of the effect</param>
    public void MakeSplash(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        // Uses the Explosion pool splashes, not the splashCones pool used by the five-argument
        // MakeSplash.
        Explosion explosion = FindInactiveSplash();
        if (explosion != null)
        {
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }

    /// <summary>
    /// This function finds the first available object in the explosion pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveSpark()
    {
        for (int i = 0; i < sparks.Length; i++)
        {
            if (!sparks[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return sparks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// This function makes an spark visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="z"></param>
    /// <param name="scale">Time cycle of the effect</param>
    public void MakeSpark(float x, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        Explosion explosion = FindInactiveSpark();
        if (explosion != null)
        {
            // Spark height is fixed at 1.4; the caller gives only x and z.
            explosion.transform.position = new Vector3(x, 1.4f, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }

    /// <summary>
    /// This function finds the first available object in the explosion pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveFireEffect()
    {
        for (int i = 0; i < fireEffects.Length; i++)
        {
            if (!fireEffects[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return fireEffects[i];
            }
        }

        // A full fire pool drops the effect; no busy fire effect is reused.
        return null;
    }

    /// <summary>
    /// This function makes a fire visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <param name="scale">Time cycle of the effect</param>
    public void MakeFireEffect(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        Explosion explosion = FindInactiveFireEffect();
        if (explosion != null)
        {
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }

    /// <summary>
    /// This function finds the first available object in the explosion pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveExplosionEffect(bool mustFind)
    {
        for (int i = 0; i < explosionEffects.Length; i++)
        {
            if (!explosionEffects[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return explosionEffects[i];
            }
        }

        // small particles not so random
        if (mustFind)
        {
            // Only when mustFind is set and every explosion is busy: a random one is returned and
            // restarted while still in use. Random.Range with ints leaves out the upper bound, so
            // the index is 0 to Length − 1; an empty pool would still produce index 0 and fail.
            return explosionEffects[Random.Range(0, explosionEffects.Length)];
        }

        return null;
    }

    /// <summary>
    /// This function makes an explosion visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <param name="scale">Time cycle of the effect</param>
    public void MakeExplosionEffect(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        // Only EffectType.Explosion requests may take a busy element; other types are dropped when
        // the pool is full. Example: with every explosionEffects element active, an Explosion call
        // restarts a random one, while any other type shows nothing.
        Explosion explosion = FindInactiveExplosionEffect(type == EffectType.Explosion);
        if (explosion != null)
        {
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }


    /// <summary>
    /// This function finds the first available object in the smoke pool.
    /// </summary>
    /// <returns></returns>
    private Explosion FindInactiveSmokeEffect(bool mustFind)
    {
        for (int i = 0; i < smokeEffects.Length; i++)
        {
            if (!smokeEffects[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return smokeEffects[i];
            }
        }

        // small particles not so random
        if (mustFind)
        {
            // Same fallback as the explosion pool: a random busy smoke effect, index 0 to Length −
            // 1.
            return smokeEffects[Random.Range(0, smokeEffects.Length)];
        }

        return null;
    }

    /// <summary>
    /// This function makes a smoke visual at x, y, z.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <param name="scale">Time cycle of the effect</param>
    public void MakeSmokeEffect(float x, float y, float z, float duration, float angle, float scale, Color color, EffectType type)
    {
        // Same rule as for explosions: a busy smoke effect is taken only for EffectType.Explosion.
        Explosion explosion = FindInactiveSmokeEffect(type == EffectType.Explosion);
        if (explosion != null)
        {
            explosion.transform.position = new Vector3(x, y, z);

            explosion.Restart(color, duration, angle, scale, type);
        }
    }

    /// <summary>
    /// This function finds the first available in the pool.
    /// When mustFind is set and none is free, a random one is reused.
    /// </summary>
    /// <returns></returns>
    private Splash FindInactiveSplash(bool mustFind)
    {
        for (int i = 0; i < splashCones.Length; i++)
        {
            if (!splashCones[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return splashCones[i];
            }
        }

        if (mustFind)
        {
            return splashCones[Random.Range(0, splashCones.Length)];
        }

        return null;
    }

    /// <summary>
    /// Always passes mustFind true, so a slime splash is shown even when every cone is busy. The
    /// position is handed to Restart instead of being set on the transform here.
    /// </summary>
    public void MakeSplash(float x, float y, float z, float scale, Color color)
    {
        Splash splash = FindInactiveSplash(true);
        if (splash != null)
        {
            splash.Restart(x, y, z, scale, color);
        }
    }


    /// <summary>
    /// This function sets the waves colors from enchant type.
    /// </summary>
    /// <param name="elementType"></param>
    public void SetBladeWavesColors(ElementType elementType)
    {
        // Both colors start as black; every branch below overwrites them, and the last branch
        // covers AllElements and any other value.
        Color colorLight = Color.black;
        Color colorDark = Color.black;

        // AllElements, Fire, Lightning, Poison, Ice, Ethereal

        if (elementType == ElementType.Poison)
        {
            //green
            colorLight = new Color(30f / 255, 130f / 255, 0f / 255, 134f / 255);
            colorDark = new Color(0f / 255, 150 / 255f, 20f / 255, 134f / 255);
        }
        else if (elementType == ElementType.Fire)
        {
            //red
            colorLight = new Color(170f / 255, 10f / 255, 0f / 255, 134f / 255);
            colorDark = new Color(150f / 255, 40f / 255, 0f / 255, 134f / 255);
        }
        else if (elementType == ElementType.Ice)
        {
            // blue
            colorLight = new Color(20f / 255, 60f / 255, 110f / 255, 134f / 255);
            colorDark = new Color(10f / 255, 40f / 255, 130f / 255, 134f / 255);
        }
        else if (elementType == ElementType.Ethereal)
        {
            //purple
            colorLight = new Color(120f / 255, 0 / 255, 70f / 255, 134f / 255);
            colorDark = new Color(50f / 255, 0, 140f / 255, 134f / 255);
        }
        else if (elementType == ElementType.Lightning)
        {
            colorLight = new Color(40f / 255, 80f / 255, 70f / 255, 134f / 255);
            colorDark = new Color(60f / 255, 70f / 255, 80f / 255, 134f / 255);
        }
        else
        {
            // AllElements / Other
            //orange red
            colorLight = new Color(130f / 255, 40f / 255, 0f / 255, 134f / 255);
            colorDark = new Color(110f / 255, 60f / 255, 0f / 255, 134f / 255);
        }

        for (int i = 0; i < bladeWaves.Length; i++)
        {
            // This loop skips null slots, whereas the wave lookups index elements without
            // checking.
            if (bladeWaves[i] != null)
            {
                // Each wave gets its own random blend of mixM times the light color plus 1 − mixM
                // times the dark color. Both colors share alpha 134/255, so alpha stays 134/255.
                // Example, Fire with mixM 0.25: red is (170·0.25 + 150·0.75)/255 = 155/255.
                float mixM = Random.value;
                bladeWaves[i].color = colorLight * mixM + colorDark * (1 - mixM);
            }
        }
    }

    /// <summary>
    /// This function finds the first available in the pool.
    /// When mustFind is set and none is free, a random one is reused.
    /// </summary>
    /// <returns></returns>
    private WaveObject FindInactiveBladeWave(bool mustFind)
    {
        for (int i = 0; i < bladeWaves.Length; i++)
        {
            if (!bladeWaves[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return bladeWaves[i];
            }
        }

        if (mustFind)
        {
            return bladeWaves[Random.Range(0, bladeWaves.Length)];
        }

        return null;
    }

    /// <summary>
    /// All four wave Make methods ask for mustFind, so a wave always appears; when the pool is
    /// full, a random busy wave is restarted at the new place.
    /// </summary>
    public void MakeRootWave(float x, float z, float radianAngle, float chargeM)
    {
        WaveObject waveObject = FindInactiveRootWave(true);
        if (waveObject != null)
        {
            waveObject.Restart(x, z, radianAngle, chargeM);
        }
    }

    private WaveObject FindInactiveRootWave(bool mustFind)
    {
        for (int i = 0; i < rootWaves.Length; i++)
        {
            if (!rootWaves[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return rootWaves[i];
            }
        }

        if (mustFind)
        {
            // Random fallback, index 0 to Length − 1; the pool must hold at least one wave.
            return rootWaves[Random.Range(0, rootWaves.Length)];
        }

        return null;
    }

    public void MakeFireWave(float x, float z, float radianAngle, float chargeM)
    {
        // Fire waves follow the same always-show rule as the other waves.
        WaveObject waveObject = FindInactiveFireWave(true);
        if (waveObject != null)
        {
            waveObject.Restart(x, z, radianAngle, chargeM);
        }
    }

    private WaveObject FindInactiveFireWave(bool mustFind)
    {
        for (int i = 0; i < fireWaves.Length; i++)
        {
            if (!fireWaves[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return fireWaves[i];
            }
        }

        if (mustFind)
        {
            return fireWaves[Random.Range(0, fireWaves.Length)];
        }

        return null;
    }

    public void MakeIceWave(float x, float z, float radianAngle, float chargeM)
    {
        // Ice waves follow the same always-show rule as the other waves.
        WaveObject waveObject = FindInactiveIceWave(true);
        if (waveObject != null)
        {
            waveObject.Restart(x, z, radianAngle, chargeM);
        }
    }

    private WaveObject FindInactiveIceWave(bool mustFind)
    {
        for (int i = 0; i < iceWaves.Length; i++)
        {
            if (!iceWaves[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return iceWaves[i];
            }
        }

        if (mustFind)
        {
            return iceWaves[Random.Range(0, iceWaves.Length)];
        }

        return null;
    }

    public void MakeBladeWave(float x, float z, float radianAngle, float chargeM)
    {
        // Blade waves use the colors last set by SetBladeWavesColors; this call does not change
        // them.
        WaveObject waveObject = FindInactiveBladeWave(true);
        if (waveObject != null)
        {
            waveObject.Restart(x, z, radianAngle, chargeM);
        }
    }

    /// <summary>
    /// This function finds the first available in the pool.
    /// When mustFind is set and none is free, a random one is reused.
    /// </summary>
    /// <returns></returns>
    private GhostVapour FindInactiveVapourTrail(bool mustFind)
    {
        for (int i = 0; i < vapourTrails.Length; i++)
        {
            if (!vapourTrails[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return vapourTrails[i];
            }
        }

        if (mustFind)
        {
            return vapourTrails[Random.Range(0, vapourTrails.Length)];
        }

        return null;
    }

    public void MakeVapourTrail(float x, float y, float z, float xI, float yI, float zI, float gravity, float life, float yEulerI, float scaleI)
    {
        // mustFind true: a vapour trail is always produced, by reusing a random busy one if
        // needed.
        GhostVapour ghostVapour = FindInactiveVapourTrail(true);
        if (ghostVapour != null)
        {
            // The argument order differs from this method's: yI comes right after the position and
            // before gravity, with xI and zI after it.
            ghostVapour.Restart(x, y, z, yI, gravity, xI, zI, life, yEulerI, scaleI);
        }
    }

    /// <summary>
    /// Inline first-free scan: restarts one puff and returns; with every puff active, nothing
    /// happens.
    /// </summary>
    public void MakePuff(float x, float y, float z, Color color, float time, float scale, float yScaleM, float angle, float leanSide)
    {
        for (int i = 0; i < puffs.Length; i++)
        {
            if (!puffs[i].gameObject.active)
            {
                puffs[i].Restart(x, y, z, color, time, scale, yScaleM, angle, leanSide);
                return;
            }
        }
    }

    /// <summary>
    /// Color, time and scale go to Restart as time, scale, scaleY, which is a different order from
    /// this method's parameters.
    /// </summary>
    public void MakeSpiralFireBlast(float x, float y, float z, Color startClor, Color endClor, float scale, float scaleY, float time, float yEulerI)
    {
        for (int i = 0; i < fireBlasts.Length; i++)
        {
            if (!fireBlasts[i].gameObject.active)
            {
                fireBlasts[i].Restart(x, y, z, startClor, endClor, time, scale, scaleY, yEulerI);
                return;
            }
        }
    }

    /// <summary>
    /// Same inline scan and argument order as the fire blast, over smokeBlasts.
    /// </summary>
    public void MakeSpiralSmokeBlast(float x, float y, float z, Color startClor, Color endClor, float scale, float scaleY, float time, float yEulerI)
    {
        for (int i = 0; i < smokeBlasts.Length; i++)
        {
            if (!smokeBlasts[i].gameObject.active)
            {
                smokeBlasts[i].Restart(x, y, z, startClor, endClor, time, scale, scaleY, yEulerI);
                return;
            }
        }
    }

    /// <summary>
    /// The three MakeSparkRing overloads share sparkRings; this one also passes lookAtPoint to
    /// Restart.
    /// </summary>
    public void MakeSparkRing(float x, float y, float z, Color color1, Color color2, Vector3 lookAtPoint, float time, float scale)
    {
        for (int i = 0; i < sparkRings.Length; i++)
        {
            if (!sparkRings[i].gameObject.active)
            {
                sparkRings[i].Restart(x, y, z, color1, color2, lookAtPoint, time, scale);
                return;
            }
        }
    }

    /// <summary>
    /// Single-scale overload; like the others, it does nothing when every ring is active.
    /// </summary>
    public void MakeSparkRing(float x, float y, float z, Color color1, Color color2, float time, float scale)
    {
        for (int i = 0; i < sparkRings.Length; i++)
        {
            if (!sparkRings[i].gameObject.active)
            {
                sparkRings[i].Restart(x, y, z, color1, color2, time, scale);
                return;
            }
        }
    }

    /// <summary>
    /// Passes separate start and end scales to Restart.
    /// </summary>
    public void MakeSparkRing(float x, float y, float z, Color color1, Color color2, float time, float startScale, float endScale)
    {
        for (int i = 0; i < sparkRings.Length; i++)
        {
            if (!sparkRings[i].gameObject.active)
            {
                sparkRings[i].Restart(x, y, z, color1, color2, time, startScale, endScale);
                return;
            }
        }
    }

    /// <summary>
    /// Broken rings have their own pool but the same first-free rule.
    /// </summary>
    public void MakeSparkRingBroken(float x, float y, float z, Color color1, Color color2, float time, float scale)
    {
        for (int i = 0; i < sparkRingsBroken.Length; i++)
        {
            if (!sparkRingsBroken[i].gameObject.active)
            {
                sparkRingsBroken[i].Restart(x, y, z, color1, color2, time, scale);
                return;
            }
        }
    }

    /// <summary>
    /// This function finds the first available in the pool.
    /// This function returns null if there is no chunk available.
    /// </summary>
    /// <returns></returns>
    private Chunk FindInactiveChunk()
    {
        for (int i = 0; i < chunks.Length; i++)
        {
            if (!chunks[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return chunks[i];
            }
        }

        // Null makes MakeRockChunks stop early; chunks are never taken from busy ones.
        return null;
    }

    /// <summary>
    /// Used only by MakeRockChunks and rewritten at the start of each call.
    /// </summary>
    private float angle;

    /// <summary>
    /// Spreads count chunks evenly around a random start angle in [0, 4π]: chunk i gets angle +
    /// 2π·i/count, so count 4 gives steps of 90°. The x and y of Point2OnCircle(…, 2) go to
    /// Chunk.Restart with x, z and the constants 0.1 and 7.4. If the pool runs out partway, the
    /// remaining chunks are skipped.
    /// </summary>
    public void MakeRockChunks(float x, float z, float y, int count)
    {
        angle = Random.value * Mathf.PI * 4;
        for (int i = 0; i < count; i++)
        {
            Chunk chunk = FindInactiveChunk();
            if (chunk != null)
            {
                Vector2 anAngle = Math.Point2OnCircle(angle + Mathf.PI * i * 2 / count, 2);
                chunk.Restart(x, z, .1f, anAngle.x, anAngle.y, 7.4f);
            }
            else { return; }
        }
    }

    public void MakeRockChunkMummy(float x, float z, float xI, float zI, float y)
    {
        Chunk chunk = FindInactiveChunk();
        if (chunk != null)
        {
            // One chunk with the caller's velocity; the last Restart value is random between 4.4
            // and 8.4.
            chunk.Restart(x, z, .1f, xI, zI, 4.4f + Random.value * 4f);
        }
        else { return; }
    }

    public Material GetIceMaterial()
    {
        return prefabGibsIceMaterial;
    }

    /// <summary>
    /// Each ice method takes a free holder or does nothing; the value 460 passed at the end is the
    /// same for every size.
    /// </summary>
    public void MakeIceGibs(Vector3 position, Vector3 localScale, Quaternion rotation, float force, float xI, float zI)
    {
        GibHolder gibHolder = FindInactiveGibHolder();
        if (gibHolder != null)
        {
            gibHolder.Restart(prefabGibsIce, position, localScale, rotation, prefabGibsIceMaterial, force, xI, zI, 460f);
        }
    }

    public void MakeIceGibsSmall(Vector3 position, Vector3 localScale, Quaternion rotation, float force, float xI, float zI)
    {
        GibHolder gibHolder = FindInactiveGibHolder();
        if (gibHolder != null)
        {
            gibHolder.Restart(prefabGibsIceSmall, position, localScale, rotation, prefabGibsIceMaterial, force, xI, zI, 460f);
        }
    }

    public void MakeIceGibsSmallest(Vector3 position, Vector3 localScale, Quaternion rotation, float force, float xI, float zI)
    {
        GibHolder gibHolder = FindInactiveGibHolder();
        if (gibHolder != null)
        {
            gibHolder.Restart(prefabGibsIceSmallest, position, localScale, rotation, prefabGibsIceMaterial, force, xI, zI, 460f);
        }
    }


    /// <summary>
    /// Public so other code can take a holder from this pool; callers must handle null when every
    /// holder is active.
    /// </summary>
    public GibHolder FindInactiveGibHolder()
    {
        for (int i = 0; i < gibHolders.Length; i++)
        {
            if (!gibHolders[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return gibHolders[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Public lookup into the gibs pool; it returns null when every gib is active and never reuses
    /// a busy one.
    /// </summary>
    public Gib FindInactiveGib()
    {
        for (int i = 0; i < gibs.Length; i++)
        {
            if (!gibs[i].gameObject.active)
            {
                // return the object at the end, after configurations
                return gibs[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Makes DestroySelf run its teardown only once.
    /// </summary>
    protected bool destroyed = false;

    /// <summary>
    /// Tears down the whole effect set in one pass. It clears and destroys each emitter, and calls
    /// DestroySelf on every Splatter, Explosion, Chunk and Gib element before destroying its
    /// object; for the other pools it only destroys the objects. Every pool slot is set to null, so
    /// pool lookups afterwards would throw on the null slots; the controller's own object is
    /// destroyed last.
    /// </summary>
    public void DestroySelf()
    {
        if (!destroyed) // destroy it only once
        {
            destroyed = true;

            // Particles are cleared from each emitter before its object is destroyed.
            hitParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(hitParticles.transform);

            fireParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(fireParticles.transform);

            sparkFireParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkFireParticles.transform);

            sparkElecParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkElecParticles.transform);

            sparkTwirlParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkTwirlParticles.transform);

            sparkBlastParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkBlastParticles.transform);

            sparkMagicParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkMagicParticles.transform);

            sparkHolyParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkHolyParticles.transform);

            sparkTwinkleParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkTwinkleParticles.transform);

            sparkEvilParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(sparkEvilParticles.transform);

            lineParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(lineParticles.transform);

            snowParticles.ClearParticles();
            LevelGenerator.DestroyObjectCompletely(snowParticles.transform);

            // The two single objects are checked for null before being destroyed.
            if (lineParticlesAnimator != null)
            {
                LevelGenerator.DestroyObjectCompletely(lineParticlesAnimator.transform);
            }

            if (levelUpEffect != null)
            {
                LevelGenerator.DestroyObjectCompletely(levelUpEffect.transform);
            }

            // For decal, explosion, chunk and gib pools, the element's own DestroySelf runs before
            // its object is destroyed, and then the slot is nulled.
            for (int i = 0; i < groundDamage.Length; i++)
            {
                // destroy all
                groundDamage[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(groundDamage[i].transform);
                groundDamage[i] = null;
            }

            for (int i = 0; i < splatters.Length; i++)
            {
                // destroy all
                splatters[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(splatters[i].transform);
                splatters[i] = null;
            }

            for (int i = 0; i < enemyAttacks.Length; i++)
            {
                // destroy all
                enemyAttacks[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(enemyAttacks[i].transform);
                enemyAttacks[i] = null;
            }

            for (int i = 0; i < poofsSplashes.Length; i++)
            {
                // destroy all
                poofsSplashes[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(poofsSplashes[i].transform);
                poofsSplashes[i] = null;
            }

            for (int i = 0; i < fireEffects.Length; i++)
            {
                // destroy all
                fireEffects[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(fireEffects[i].transform);
                fireEffects[i] = null;
            }

            for (int i = 0; i < explosionEffects.Length; i++)
            {
                // destroy all
                explosionEffects[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(explosionEffects[i].transform);
                explosionEffects[i] = null;
            }

            for (int i = 0; i < smokeEffects.Length; i++)
            {
                // destroy all
                smokeEffects[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(smokeEffects[i].transform);
                smokeEffects[i] = null;
            }

            for (int i = 0; i < sparks.Length; i++)
            {
                // destroy all
                sparks[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(sparks[i].transform);
                sparks[i] = null;
            }

            for (int i = 0; i < splashes.Length; i++)
            {
                // destroy all
                splashes[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(splashes[i].transform);
                splashes[i] = null;
            }

            for (int i = 0; i < chunks.Length; i++)
            {
                // destroy all
                chunks[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(chunks[i].transform);
                chunks[i] = null;
            }

            for (int i = 0; i < gibs.Length; i++)
            {
                // destroy all
                gibs[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(gibs[i].transform);
                gibs[i] = null;
            }

            // Wave, holder, cone, vapour, blast and ring pools are destroyed without calling their
            // own DestroySelf.
            for (int i = 0; i < fireWaves.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(fireWaves[i].transform);
                fireWaves[i] = null;
            }

            for (int i = 0; i < gibHolders.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(gibHolders[i].transform);
                gibHolders[i] = null;
            }

            for (int i = 0; i < splashCones.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(splashCones[i].transform);
                splashCones[i] = null;
            }



            for (int i = 0; i < bladeWaves.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(bladeWaves[i].transform);
                bladeWaves[i] = null;
            }

            for (int i = 0; i < iceWaves.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(iceWaves[i].transform);
                iceWaves[i] = null;
            }

            for (int i = 0; i < vapourTrails.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(vapourTrails[i].transform);
                vapourTrails[i] = null;
            }

            for (int i = 0; i < groundCracks.Length; i++)
            {
                // destroy all
                groundCracks[i].DestroySelf();
                LevelGenerator.DestroyObjectCompletely(groundCracks[i].transform);
                groundCracks[i] = null;
            }

            for (int i = 0; i < rootWaves.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(rootWaves[i].transform);
                rootWaves[i] = null;
            }

            for (int i = 0; i < fireBlasts.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(fireBlasts[i].transform);
                fireBlasts[i] = null;
            }

            for (int i = 0; i < smokeBlasts.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(smokeBlasts[i].transform);
                smokeBlasts[i] = null;
            }

            for (int i = 0; i < sparkRings.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(sparkRings[i].transform);
                sparkRings[i] = null;
            }

            for (int i = 0; i < sparkRingsBroken.Length; i++)
            {
                LevelGenerator.DestroyObjectCompletely(sparkRingsBroken[i].transform);
                sparkRingsBroken[i] = null;
            }

            // References are dropped so the destroyed controller holds no scene objects.
            hero = null;
            map = null;
            sceneController = null;

            // The controller's own object goes last, after everything it owns.
            LevelGenerator.DestroyObjectCompletely(this.transform);
        }
    }
}
