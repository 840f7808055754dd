/*
 * Stationary spawner enemy that pulses in scale and releases minions into its swarm. Restart
 * places it near the given point with a tiny random nudge and registers it with the map. Update
 * then runs one of two modes: a talking phase used for introductions, or a spewing cycle in which
 * a squash-and-stretch wobble builds until a minion is spawned or birthed at point. Every damage
 * path lowers health and calls Death at zero, which hands out experience once, gibs the body and
 * removes it from the map's greater-enemy list. wobbleCounter serves as both the pulse phase and
 * the spawn timer.
 */
using System;
using Pathfinding;
using UnityEngine;

[AddComponentMenu("Enemies/Nest")]
public class Nest : Enemy
{
    /// <summary>
    /// Rest scale captured in Awake. All wobble scaling is relative to it, and Restart restores it.
    /// </summary>
    protected float yScale;

    protected float xScale;

    protected float zScale = 1f;

    public int experience = 30;

    /// <summary>
    /// wobbleCounter must pass this before a spawn check runs.
    /// </summary>
    public float spawnTime = 0.5f;

    /// <summary>
    /// True during the pulse phase; false during the squash, birth and recovery sequence.
    /// </summary>
    protected bool wobbling = true;

    public int minionsCount = 6;

    protected float yScaleWobble;

    /// <summary>
    /// Grid point where BirthMinion places new minions. Awake sets it from the truncated position
    /// and Restart sets it from p.
    /// </summary>
    protected Point point;

    protected bool spewing;

    protected bool talking;

    protected float wobbleCounter;

    protected float wobbleI;

    /// <summary>
    /// Wobble amplitude factor. Hurt raises it, and while wobbling it eases toward 0.9 * yScale.
    /// </summary>
    protected float hurtWobbleM = 0.03f;

    public GibHolder gibs;

    protected override void Awake()
    {
        base.Awake();
        yScale = transform.localScale.y;
        xScale = transform.localScale.x;
        zScale = transform.localScale.z;
        point = new Point((int)x, (int)z);
    }

    public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
    {
        // Leftover velocity above 0.1 is applied first, and the resulting truncated position
        // replaces p.
        if (Mathf.Abs(xI) > 0.1f || Mathf.Abs(zI) > 0.1f)
        {
            x += xI;
            z += zI;
            transform.position = new Vector3(x, 0f, z);
            p = new Point((int)x, (int)z);
        }
        x = p.x;
        z = p.z;
        // Adds jitter of up to ±0.005 and a push of up to 0.01.
        // ConstrainGreaterEnemyVelocityToOthers limits the push against nearby greater enemies.
        x += UnityEngine.Random.value * 0.01f - 0.005f;
        z += UnityEngine.Random.value * 0.01f - 0.005f;
        xI = UnityEngine.Random.value * 0.01f;
        zI = UnityEngine.Random.value * 0.01f;
        map.ConstrainGreaterEnemyVelocityToOthers(ref xI, ref zI, x, z, radius, null);
        x += xI;
        z += zI;
        transform.position = new Vector3(x, 0f, z);
        base.Restart(p, heroPoint, sPoint, swarm);
        if (map == null)
        {
            map = SingletonLoader.GetMap();
        }
        map.AddEnemy(this);
        map.AddGreaterEnemy(this);
        point = p;
        transform.localScale = new Vector3(xScale, yScale, zScale);
        y = 0f;
        invulnerable = false;
        // Without an effectsController the component disables itself, yet Restart still reports
        // true.
        if (effectsController == null)
        {
            enabled = false;
            return true;
        }
        return true;
    }

    public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM)
    {
        // This overload takes damage without calling Hurt, so it adds no wobble boost or
        // particles.
        lastAttackObject = attackObject;
        ReduceHealth(damageObject, damageM, true);
        if (health <= 0)
        {
            return Death();
        }
        return false;
    }

    public override bool Damage(int damage, AttackObject attackObject, float xForce, float zForce)
    {
        lastAttackObject = attackObject;
        ReduceHealth(damage, true);
        if (health <= 0)
        {
            return Death();
        }
        Hurt(0.3f, damage);
        return false;
    }

    public override bool Knock(DamageObject damageObject, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
    {
        lastAttackObject = attackObject;
        ReduceHealth(damageObject, damageObject.damageM, true);
        if (health <= 0)
        {
            return Death();
        }
        Hurt(0.3f, 1);
        return false;
    }

    public override bool Knock(int damage, AttackObject attackObject, float xSpeed, float zSpeed, float ySpeed, float force, float angle)
    {
        lastAttackObject = attackObject;
        ReduceHealth(damage, true);
        // Unlike the other overloads, this one ignores Death's result and always returns false.
        if (health <= 0)
        {
            Death();
        }
        else
        {
            Hurt(0.3f, damage);
        }
        return false;
    }

    public override void Panic()
    {
    }

    public override void Bezerk(Unit unit, float time)
    {
    }

    public override void Bezerk(Unit unit)
    {
    }

    protected override void Hurt(float stun, int damage)
    {
        PlaySoundImportant(SoundType.Hurt, 0.3f);
        effectsController.MakeSlimeParticles(x, 0.6f, z, 1f, Vector3.up * 7.5f, 2f, 8, bloodColor);
        // Each hit strengthens the wobble. Damage 20 against maxHealth 200 adds 0.01 + 0.1 * 0.35
        // = 0.045; the float cast keeps the ratio fractional.
        hurtWobbleM += 0.01f + (float)damage / maxHealth * 0.35f;
        // This also pushes wobbleCounter toward spawnTime, so hits slightly hasten the next spawn
        // check.
        wobbleCounter += 0.1f;
    }

    public override bool Death()
    {
        base.Death();
        PlaySound(SoundType.Death);
        // GivePlayerExperience and Gib run before deactivation, while the current transform, scale
        // and material are still in place.
        GivePlayerExperience();
        invulnerable = true;
        Gib();
        Deactivate();
        gameObject.SetActiveRecursively(false);
        // Reports false whatever base.Death returned.
        return false;
    }

    public override int CalculateExperience(Swarm enemySwarm)
    {
        if (enemySwarm != null)
        {
            return enemySwarm.ClampExperience(experience);
        }
        return experience;
    }

    protected override void GivePlayerExperience()
    {
        // experienceGiven limits this to one run. The amount given to the hero is also deducted
        // from the swarm.
        if (!experienceGiven)
        {
            experienceGiven = true;
            int xp = CalculateExperience(swarm);
            hero.AddExperience(xp);
            if (swarm != null)
            {
                swarm.RemoveExperience(xp);
            }
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        map.RemoveGreaterEnemy(this);
    }

    protected void Gib()
    {
        effectsController.MakeSlimeParticles(x, 0.8f, z, 1.5f, Vector3.up * 9.5f, 2f, 24, bloodColor);
        float angle = UnityEngine.Random.value * 360f;
        float radians = angle / 180f * Mathf.PI;
        // Four splatters land 1.5 from the centre at roughly quarter-turn steps (1.57, 3.145 and
        // 4.69 rad) from a random start, each rotated to match.
        Vector2 offset = Math.Point2OnCircle(radians, 1.5f);
        effectsController.MakeGroundSplatter(x + offset.x, z + offset.y, angle, 0.7f, bloodColor);
        offset = Math.Point2OnCircle(radians + 1.57f, 1.5f);
        effectsController.MakeGroundSplatter(x + offset.x, z + offset.y, angle + 90f, 0.7f, bloodColor);
        offset = Math.Point2OnCircle(radians + 3.145f, 1.5f);
        effectsController.MakeGroundSplatter(x + offset.x, z + offset.y, angle + 180f, 0.7f, bloodColor);
        offset = Math.Point2OnCircle(radians + 4.69f, 1.5f);
        effectsController.MakeGroundSplatter(x + offset.x, z + offset.y, angle + 270f, 0.7f, bloodColor);
        // Gibs appear only if the effects pool has an inactive holder, and they carry 20% of the
        // nest's velocity.
        GibHolder gibHolder = effectsController.FindInactiveGibHolder();
        if (gibHolder != null)
        {
            gibHolder.Restart(gibs, transform.position, transform.localScale, transform.rotation, unitRenderer.sharedMaterial, 1f, xI * 0.2f, zI * 0.2f, 200f);
        }
    }

    protected override void Update()
    {
        // Frame time is capped at 0.066 s so a long frame cannot overshoot the spring equations
        // below.
        t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
        if (talking)
        {
            speechCounter -= t;
            if (speechCounter < 0f)
            {
                // The next word comes after 0.9 to 1.1 times speechWordTime.
                speechCounter += speechWordTime * 0.9f + speechWordTime * UnityEngine.Random.value * 0.2f;
                sound.PlaySoundSpeech(enemySounds.speech, 0.5f, speechPitch, speechWordTime * 0.8f);
            }
            // While talking, counter and actionCounter act as timers. counter shows the boss text
            // once; actionCounter ends talking, starts spewing and lifts invulnerability.
            if (counter > 0f)
            {
                counter -= t;
                if (counter <= 0f)
                {
                    swarm.ShowBossText();
                }
            }
            actionCounter -= t;
            if (actionCounter <= 0f)
            {
                talking = false;
                spewing = true;
                invulnerable = false;
            }
            wobbleCounter += t * 2.3f;
            // pulse first runs from 0 to 1, then maps to between -0.2 and 0.3, so the target
            // height swings from 0.8 to 1.3 times yScale.
            float pulse = (1f + Math.Sin(wobbleCounter * 7f)) * 0.5f;
            pulse = -(pulse * pulse * pulse) * 0.5f + 0.3f;
            // Spring step: wobbleI eases toward the gap to the target height and drives
            // yScaleWobble.
            wobbleI = wobbleI * (1f - t * 6f) + (yScale + yScale * pulse - yScaleWobble) * t * 6f;
            yScaleWobble += wobbleI * t * 4f;
            // Width grows by 0.16 of any shortfall in height, giving the squash and stretch.
            transform.localScale = new Vector3(xScale + (yScale - yScaleWobble) * 0.16f, yScaleWobble, zScale + (yScale - yScaleWobble) * 0.16f);
        }
        else
        {
            if (spewing)
            {
                RunOverTimeEffects();
                if (wobbling)
                {
                    // hurtWobbleM drifts back toward 0.9 * yScale, so boosts from hits fade.
                    hurtWobbleM = Mathf.Lerp(hurtWobbleM, yScale * 0.9f, t);
                    wobbleCounter += t;
                    float pulse = (1f + Math.Sin(wobbleCounter * 7f)) * 0.5f;
                    // Here pulse spans -1 to 1 before hurtWobbleM scales it.
                    pulse = -(pulse * pulse * pulse) * 2f + 1f;
                    wobbleI = wobbleI * (1f - t * 12f) + (yScale + yScale * pulse * hurtWobbleM - yScaleWobble) * t * 12f;
                    yScaleWobble += wobbleI * t * 7f;
                    transform.localScale = new Vector3(xScale + (yScale - yScaleWobble) * 0.16f, yScaleWobble, zScale + (yScale - yScaleWobble) * 0.16f);
                    if (wobbleCounter > spawnTime)
                    {
                        if (map.IsEnemyInPlayableArea(x, z) && swarm.HasRoomForMinions(minionsCount))
                        {
                            int heroMaxBoxDistance = map.GetHeroMaxBoxDistance(x, z);
                            // SpawnMinion runs only when the swarm has room for minionsCount but
                            // not for minionsCount + 6, the hero's box distance exceeds 6 and a
                            // 70% roll passes. Otherwise wobbling stops and the birth sequence
                            // below starts.
                            if (swarm.HasRoomForMinions(minionsCount) && heroMaxBoxDistance > 6 && UnityEngine.Random.value < 0.7f && !swarm.HasRoomForMinions(minionsCount + 6))
                            {
                                swarm.SpawnMinion();
                                wobbleCounter -= spawnTime;
                            }
                            else
                            {
                                wobbleCounter = 0f;
                                wobbling = false;
                            }
                        }
                        else
                        {
                            // Outside the area or with no room, wobbleCounter drops by 2π, one
                            // full pulse phase, before the next check.
                            wobbleCounter -= 6.2831855f;
                        }
                    }
                }
                else if (wobbleCounter < 0.5f)
                {
                    // Birth sequence, first 0.5 s: squash toward one third of yScale, then call
                    // BirthMinion at point and kick upward with 3 * yScale.
                    wobbleI = wobbleI * (1f - t * 10f) + (yScale * 0.33f - yScaleWobble) * t * 10f;
                    yScaleWobble += wobbleI * t * 2f;
                    transform.localScale = new Vector3(xScale + (yScale - yScaleWobble) * 0.16f, yScaleWobble, zScale + (yScale - yScaleWobble) * 0.16f);
                    wobbleCounter += t;
                    if (wobbleCounter >= 0.5f)
                    {
                        PlaySound(SoundType.Attack, 0.5f);
                        swarm.BirthMinion(point, 16f);
                        wobbleI = yScale * 3f;
                        effectsController.MakeSlimeParticles(x, 0.5f, z, 0.8f, Vector3.up * 11.5f, 2f, 7, bloodColor);
                    }
                }
                else
                {
                    // Recovery: spring back to yScale with a wider 0.2 bulge until wobbleCounter
                    // passes 1.2, then pulsing resumes from 0.
                    yScaleWobble += wobbleI * t * 5f;
                    wobbleI = wobbleI * (1f - t * 10f) + (yScale - yScaleWobble) * t * 10f;
                    wobbleCounter += t;
                    if (wobbleCounter > 1.2f)
                    {
                        wobbling = true;
                        wobbleCounter = 0f;
                    }
                    transform.localScale = new Vector3(xScale + (yScale - yScaleWobble) * 0.2f, yScaleWobble, zScale + (yScale - yScaleWobble) * 0.2f);
                }
            }
            // Every 1.6 s spewing is re-derived from the playable area, which can restart or stop
            // spawning. A visible nest also tells the swarm to attack.
            thinkCounter += t;
            if (thinkCounter > 1.6f)
            {
                thinkCounter = 0f;
                spewing = map.IsEnemyInPlayableArea(x, z);
                if (spewing && map.IsEnemyVisible(x, z))
                {
                    swarm.Attack();
                }
            }
        }
    }
}
