/*
 * Hovering boss that fights with a melee swing, minion summons and a projectile that charges at
 * its chest. ConsiderAttacking drives the choices: once magicCounter passes 1 it calls CastSpell,
 * which picks a summon (SpecialMove2), a projectile (SpecialMove1) or plain movement, while close
 * range leads to Attack. Each special move runs a timeline on actionCounter: a positive wind-up, a
 * short window down to -0.15 in which the effect fires, then recovery back to Idle. The projectile
 * field holds a charging shot, which is cancelled on death, deactivation, a refire or a hit that
 * puts the king into the Hurt state.
 */
using System;
using Pathfinding;
using UnityEngine;

[AddComponentMenu("Enemies/Mummy King")]
public class MummyKing : GreaterEnemy
{
    public Material deathMaterial;

    /// <summary>
    /// Phase of the hover bob in radians, advanced by RunHover.
    /// </summary>
    protected float hoverCounter;

    public Aura evilAura;

    public Projectile evilMissilePrefab;

    public Projectile bossMissilePrefab;

    /// <summary>
    /// Shot spawned at the chest and still charging; null when none is held.
    /// </summary>
    protected Projectile projectile;

    public ProjectileInfo projectileInfo;

    /// <summary>
    /// Upper distance for a projectile in CastSpell; dist must also exceed attackRange.
    /// </summary>
    public float projectileAttackRange = 11f;

    /// <summary>
    /// When true, FireProjectile only starts the cast animation. RunSpecialMove1 then spawns the
    /// shot at ground level at the end of the wind-up instead of charging one at the chest.
    /// </summary>
    public bool releaseProjectileImmediately;

    protected DamageObject projectileDamageObject;

    public Transform chestTransform;

    protected AnimationState animationSummon;

    protected AnimationState animationSummonAnticipation;

    protected int projectileCount;

    /// <summary>
    /// Read only on the chest path. When false, the shot leaves at charge 1.2 as soon as it spawns.
    /// </summary>
    public bool chargeProjectile = true;

    protected override void Awake()
    {
        base.Awake();
        isHovering = true;
        SetupDamageObjects();
        // An evil missile prefab takes precedence. Only the boss projectile branch rewrites
        // projectileInfo.type; otherwise the type already set on projectileInfo is kept.
        if (evilMissilePrefab != null)
        {
            projectileController.AddEvilMissileProjectile(evilMissilePrefab);
        }
        else if (bossMissilePrefab != null)
        {
            projectileController.AddBossProjectile(bossMissilePrefab);
            projectileInfo.type = ProjectileType.BossProjectile;
        }
    }

    protected override void SetupDamageObjects()
    {
        // Projectile damage is 70% of currentDamage at this moment, truncated; currentDamage 25
        // gives 17.
        projectileDamageObject = new DamageObject((int)(currentDamage * 0.7f), 0, 0, 0, 0, 0, 0f, 1f, 1f, 0f, 0f, 0f, 1f);
    }

    protected override void AssignAnimations()
    {
        base.AssignAnimations();
        animationSummon = animation["Summon"];
        animationSummonAnticipation = animation["SummonAnticipation"];
        animationSummon.speed = 0.6f;
        animationCastSpell = animation["CastSpell"];
        animationCastSpellAnticipation = animation["CastSpellAnticipation"];
        if (animationSpeech != null)
        {
            // Speech speed is randomised per instance to a value between 0.3 and 0.42.
            animationSpeech.speed = 0.3f + UnityEngine.Random.value * 0.12f;
        }
    }

    public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
    {
        evilAura.Restart(transform, 0.7f);
        targetingUnit = true;
        return base.Restart(p, heroPoint, sPoint, swarm);
    }

    public override void Retreat()
    {
    }

    protected override void ConsiderRetreating()
    {
    }

    protected override void Attack()
    {
        PlaySound(SoundType.Attack);
        actionType = ActionType.Attacking;
        actionCounter = attackTime;
        counter = attackTime + 0.1f;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        // GetAngle's radians become degrees minus 90. This is the same form used for targetAngle
        // and facingAngle throughout this class.
        attackAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
        // attackCount flips between 0 and 1 on each attack.
        if (attackCount == 0)
        {
            attackCount = 1;
        }
        else
        {
            attackCount = 0;
        }
        CrossfadeAnimation(animationAttack2Anticipation, 0.35f);
        anticipationDelay = 0.4f;
    }

    protected virtual void StartSummon()
    {
        PlaySound(SoundType.SpecialMove1);
        actionType = ActionType.SpecialMove2;
        actionCounter = attackTime;
        counter = attackTime + 0.2f;
        // RunSpecialMove2 reads a wind-up of 0.5 s, the last value assigned to actionCounter here.
        actionCounter = 0.5f;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        attackAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
        attackCount = 0;
        CrossfadeAnimation(animationSummon, 0.2f);
        anticipationDelay = 0.4f;
    }

    protected override void CastSpell()
    {
        // Example with attackRange 3: at dist 13 with room for minions the king summons; at dist
        // 13 with a full swarm it falls through to Moving. At dist 8 a summon happens only on a
        // roll under 0.33; otherwise 8 lies between 3 and 11, so it fires a projectile.
        if ((dist > 11f || (dist > 5f && UnityEngine.Random.value < 0.33f)) && swarm != null && swarm.HasRoomForMinions())
        {
            StartSummon();
        }
        else if (dist > attackRange && dist < projectileAttackRange)
        {
            FireProjectile();
        }
        else
        {
            actionType = ActionType.Moving;
        }
    }

    protected override void PerformAttackClose()
    {
        // The hit centre is the king; the knock velocity is 4 along attackAngle. PerformAttack1 uses
        // the same 1.5x damage and 1.7 radius; PerformAttack2 uses 1x damage and a 2 radius.
        Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 4f);
        if (map.EnemyAttack((int)(currentDamage * 1.5f), enemyAttackObject, 0.3f, x, z, 1.7f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 45f, EffectType.Smash, targetUnit))
        {
        }
        // A berserk king whose target has died resets its morale.
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        // ConsiderAttacking calls Attack again only once attackDelayCounter is at or below 0.
        attackDelayCounter = 0.1f;
        counter = 0.4f;
    }

    protected override void PerformAttack1()
    {
        Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 4f);
        if (map.EnemyAttack((int)(currentDamage * 1.5f), enemyAttackObject, 0.3f, x, z, 1.7f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 45f, EffectType.Smash, targetUnit))
        {
        }
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        attackDelayCounter = 0.1f;
        counter = 0.4f;
    }

    protected override void PerformAttack2()
    {
        Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 4f);
        if (map.EnemyAttack(currentDamage, enemyAttackObject, 0.3f, x, z, 2f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 45f, EffectType.Smash, targetUnit))
        {
        }
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        counter = 0.4f;
        attackDelayCounter = 0.1f;
    }

    protected virtual void Summon()
    {
        if (swarm != null)
        {
            // Any shot still charging is dropped first so it does not stay on the chest through
            // the summon.
            CancelProjectile();
            if (swarm.groundSwarm)
            {
                // Searches for ground within 2 of the target, at the king-to-target angle turned
                // by a quarter turn. A negative row means no spot was found and nothing is raised.
                Point point = map.FindNearbyGround(targetUnit.x, targetUnit.z, 2f, Math.GetAngle(-xDiff, zDiff) + 1.5707964f);
                if (point.row >= 0)
                {
                    swarm.ResurrectMinion(point, 4);
                    effectsController.MakeHolyParticles(x, 0.5f, z, 1f, 0.4f, Vector3.up * 4f, 20, Color.red);
                    effectsController.MakeHolyParticles(point.x, 0.5f, point.z, 1f, 0.4f, Vector3.up * 7f, 20, Color.red);
                }
            }
            else
            {
                swarm.CallMoreMinions(3, swarm.minionsCount + 5);
            }
        }
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        counter = 0.2f;
    }

    protected virtual void RunHover()
    {
        // Target height swings between 0 and 1.2 at 6 rad/s, about one cycle every 1.05 s.
        hoverCounter += t * 6f;
        float targetHeight = 0.6f + Math.Sin(hoverCounter) * 0.6f;
        float heightGap = targetHeight - y;
        // yI eases toward the height gap at rate 10 per second instead of snapping. With y 0,
        // target 0.6, yI 0 and t 0.02, yI becomes 0.12 and y rises 0.0024 this frame.
        yI = yI * (1f - t * 10f) + heightGap * t * 10f;
        y += yI * t;
    }

    protected override void RunMovement()
    {
        base.RunMovement();
        // Hover is applied after the base movement step, so it adds to whatever height that step
        // leaves.
        RunHover();
    }

    protected virtual void FireProjectile()
    {
        // The target's current position is locked in for the facing turn in RunSpecialMove1.
        xTarget = targetUnit.x;
        zTarget = targetUnit.z;
        projectileCount++;
        xDiff = xTarget - x;
        zDiff = zTarget - z;
        targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
        PlaySound(SoundType.SpecialMove2);
        if (!releaseProjectileImmediately)
        {
            // A shot still held from an earlier cast is cancelled, so only one is parented at a
            // time.
            if (projectile != null)
            {
                CancelProjectile();
            }
            projectile = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, projectileDamageObject, chestTransform, chestTransform.position, transform.eulerAngles.y, false, 0f);
            if (projectile != null)
            {
                // The shot is parented to chestTransform and placed 2.02 along its local z, so it
                // follows the king while charging.
                projectile.transform.localPosition = new Vector3(0f, 0f, 2.02f);
                actionType = ActionType.SpecialMove1;
                actionCounter = 0.4f;
                CrossfadeAnimation(animationCastSpellAnticipation, 0.4f);
                // Without charging, the shot leaves at once with charge 1.2, the value
                // RunSpecialMove1 reaches at the end of its wind-up. The king then idles for 0.7
                // s.
                if (!chargeProjectile)
                {
                    projectile.SetCharge(1.2f);
                    projectile.Release(transform.eulerAngles.y);
                    projectile = null;
                    actionType = ActionType.Idle;
                    actionCounter = 0.7f;
                }
            }
            else
            {
                Debug.LogError("No Projectile, Fail!");
                actionType = ActionType.Idle;
                actionCounter = 0.1f;
                CrossfadeAnimation(animationIdle, 0.4f);
                // magicCounter 0.5 puts the next CastSpell about half a second away instead of a
                // full second.
                magicCounter = 0.5f;
            }
        }
        else
        {
            // Immediate mode spawns nothing yet; RunSpecialMove1 creates the shot when
            // actionCounter reaches -0.15.
            actionType = ActionType.SpecialMove1;
            actionCounter = 0.4f;
            CrossfadeAnimation(animationCastSpellAnticipation, 0.4f);
        }
    }

    protected override void RunSpecialMove2()
    {
        // The timeline runs on actionCounter. From 0.5 down to 0 the king turns toward
        // targetAngle, then the summon animation plays. At -0.15 Summon fires, and at -1 it
        // returns to Idle, so a summon lasts about 1.5 s.
        animationIncrement = t * 0.11f;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        // Velocity decays at rate 15 per second, so the king stops drifting while summoning.
        xI *= 1f - t * 15f;
        zI *= 1f - t * 15f;
        if (actionCounter > 0f)
        {
            facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t * 8f);
            actionCounter -= t;
            if (actionCounter <= 0f)
            {
                PlayAnimation(animationSummon);
                actionCounter = 0f;
            }
        }
        else if (actionCounter > -0.15f)
        {
            actionCounter -= t;
            if (actionCounter <= -0.15f)
            {
                Summon();
                actionCounter = -0.15f;
            }
        }
        else
        {
            actionCounter -= t;
            if (actionCounter <= -1f)
            {
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
                actionCounter = 0.4f;
                // Leaving the move also clears invulnerable.
                invulnerable = false;
            }
        }
    }

    protected override void Hurt(float stun, int damage)
    {
        base.Hurt(stun, damage);
        // The charging shot is dropped only when base.Hurt actually switched to the Hurt state. A
        // hit that leaves the current action running keeps it.
        if (actionType == ActionType.Hurt)
        {
            CancelProjectile();
        }
    }

    protected override void CancelProjectile()
    {
        if (projectile != null)
        {
            projectile.Cancel();
            // The shot is unparented so a cancelled shot no longer follows the chest.
            projectile.transform.parent = null;
            projectile = null;
        }
    }

    protected override void RunSpecialMove1()
    {
        // Same three-phase timeline as RunSpecialMove2. The wind-up from 0.4 to 0 dims the ambient
        // light and charges the shot, the release comes at -0.15, then recovery runs to -1.2.
        if (actionCounter > 0f)
        {
            facingAngle = Mathf.LerpAngle(facingAngle, targetAngle, t * 8f);
            actionCounter -= t;
            map.AdjustAmbientColor(Color.black, t * 0.3f);
            if (actionCounter <= 0f)
            {
                PlayAnimation(animationCastSpell);
                actionCounter = 0f;
            }
            if (projectile != null)
            {
                // Charge grows as the wind-up runs out: actionCounter 0.4 gives 1.2 - 0.5 = 0.7,
                // and at 0 it reaches 1.2. The clamp holds it between 0.2 and 2.
                projectile.SetCharge(Mathf.Clamp(1.2f - actionCounter / 0.8f, 0.2f, 2f));
            }
        }
        else if (actionCounter > -0.15f)
        {
            map.AdjustAmbientColor(Color.black, t * 3f);
            actionCounter -= t;
            if (actionCounter <= -0.15f)
            {
                // At the release moment the ambient colour moves back toward its original, undoing
                // the darkening of both earlier phases.
                map.AdjustAmbientColor(map.ambientColorOriginal, 0.4f);
                if (!releaseProjectileImmediately)
                {
                    if (projectile != null)
                    {
                        projectile.Release(transform.eulerAngles.y);
                        projectile = null;
                    }
                    else
                    {
                        actionType = ActionType.Idle;
                        actionCounter = 0.2f;
                        Debug.LogError("No Projectile Error");
                    }
                }
                else
                {
                    // The ground shot starts 0.3 in front of the king along its facing, at height
                    // 0.
                    float facingRadians = transform.eulerAngles.y * Mathf.PI / 180f;
                    Vector2 spawnOffset = Math.Point2OnCircle(facingRadians, 0.3f);
                    if (projectile != null)
                    {
                        CancelProjectile();
                    }
                    projectile = projectileController.SpawnProjectile(projectileInfo.type, projectileInfo, projectileDamageObject, null, new Vector3(x + spawnOffset.x, 0f, z + spawnOffset.y), facingRadians, true, 3f);
                    if (projectile != null)
                    {
                        projectile = null;
                        // On a successful spawn the king goes Idle, and magicCounter -1 puts the
                        // next cast about 2 s away.
                        magicCounter = -1f;
                        actionType = ActionType.Idle;
                        actionCounter = 1f;
                        counter = 1f;
                    }
                }
            }
        }
        else
        {
            // Holding magicCounter at 0.4 through recovery leaves it 0.6 short of the cast
            // threshold when the move ends.
            magicCounter = 0.4f;
            actionCounter -= t;
            if (actionCounter <= -1.2f)
            {
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
                actionCounter = 0.4f;
                invulnerable = false;
            }
        }
        // Position is written to the transform on every frame of this move.
        transform.position = new Vector3(x, y, z);
    }

    protected override void CalculateMovement()
    {
        xDiff = xTarget - x;
        zDiff = zTarget - z;
        targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
        // Both checks keep movementAngle within 180° of targetAngle. Movement 170 and target -170
        // gives a difference of 340, so movement becomes -190 and the turn is 20° instead of 340°.
        if (movementAngle - targetAngle < -180f)
        {
            movementAngle += 360f;
        }
        if (movementAngle - targetAngle > 180f)
        {
            movementAngle -= 360f;
        }
        // The king moves only while beyond 85% of attackRange and heading within 45° of the
        // target, so a sharp turn happens in place first.
        if (dist > attackRange * 0.85f && Mathf.Abs(targetAngle - movementAngle) < 45f)
        {
            Vector2 velocity = Math.Point2OnCircle(movementAngle * Mathf.PI / 180f, movementSpeed * speedM * 0.1f);
            xI = velocity.x;
            zI = velocity.y;
            // Within twice attackRange the facing turns at turnSpeed toward the heading; farther
            // out it snaps to the velocity direction.
            if (dist < attackRange * 2f)
            {
                if (facingAngle - movementAngle < -180f)
                {
                    facingAngle += 360f;
                }
                if (facingAngle - movementAngle > 180f)
                {
                    facingAngle -= 360f;
                }
                if (movementAngle > facingAngle + turnSpeed * t)
                {
                    facingAngle += turnSpeed * t;
                }
                else if (movementAngle < facingAngle - turnSpeed * t)
                {
                    facingAngle -= turnSpeed * t;
                }
                else
                {
                    facingAngle = movementAngle;
                }
            }
            else
            {
                facingAngle = Math.GetAngle(-xI, zI) / Mathf.PI * 180f - 90f;
            }
        }
        else
        {
            // When close or misaligned, velocity decays at rate 5 and the body turns in place
            // toward the target.
            xI *= 1f - t * 5f;
            zI *= 1f - t * 5f;
            if (facingAngle - targetAngle < -180f)
            {
                facingAngle += 360f;
            }
            if (facingAngle - targetAngle > 180f)
            {
                facingAngle -= 360f;
            }
            if (targetAngle > facingAngle + turnSpeed * t)
            {
                facingAngle += turnSpeed * t;
            }
            else if (targetAngle < facingAngle - turnSpeed * t)
            {
                facingAngle -= turnSpeed * t;
            }
            else
            {
                facingAngle = targetAngle;
            }
        }
        // movementAngle turns by at most turnSpeed * t per frame and snaps to the target once
        // within one step.
        if (targetAngle > movementAngle + turnSpeed * t)
        {
            movementAngle += turnSpeed * t;
        }
        else if (targetAngle < movementAngle - turnSpeed * t)
        {
            movementAngle -= turnSpeed * t;
        }
        else
        {
            movementAngle = targetAngle;
        }
    }

    protected override void ConsiderAttacking()
    {
        magicCounter += t;
        // magicCounter accumulates frame time. Past 1 it resets to -0.1, putting the next check
        // 1.1 s later, and casts only if the target is within 16.
        if (magicCounter > 1f)
        {
            magicCounter = -0.1f;
            if (dist < 16f)
            {
                CastSpell();
            }
        }
        else if (dist < attackRange * 1.7f)
        {
            xTarget = targetUnit.x;
            zTarget = targetUnit.z;
            xDiff = xTarget - x;
            zDiff = zTarget - z;
            dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
            // Melee happens only inside 85% of attackRange while facing within 25° of targetAngle.
            // A pending attackDelayCounter turns the chance into an Idle pause of attackDelay.
            if (dist < attackRange && dist < attackRange * 0.85f)
            {
                xI *= 1f - t * 6f;
                zI *= 1f - t * 6f;
                if (facingAngle - targetAngle < -180f)
                {
                    facingAngle += 360f;
                }
                if (facingAngle - targetAngle > 180f)
                {
                    facingAngle -= 360f;
                }
                if (Mathf.Abs(targetAngle - facingAngle) < 25f)
                {
                    if (attackDelayCounter <= 0f)
                    {
                        Attack();
                    }
                    else
                    {
                        actionType = ActionType.Idle;
                        actionCounter = attackDelay;
                    }
                }
                else
                {
                    thinkCounterMovement = 0f;
                }
            }
        }
        else
        {
            xDiff = targetUnit.x - x;
            zDiff = targetUnit.z - z;
            // Far band: aim at a point 4 short of the unit on the line to it. With the king at
            // (0,0) and the unit at (10,0), dist 10 gives the target (6,0).
            xTarget = targetUnit.x - xDiff / dist * 4f;
            zTarget = targetUnit.z - zDiff / dist * 4f;
        }
    }

    protected override void MakeBurningFlame()
    {
        // The flame sits at y + 1, so it follows the hover height.
        effectsController.MakeFireEffect(x, y + 1f, z, 0.4f, 0f, 0.4f, Color.white, EffectType.Fire);
    }

    public override bool Death()
    {
        evilAura.gameObject.active = false;
        effectsController.MakeHolyParticles(x, 1f, z, 2f, Vector3.up * 3f, 34, new Color(1f, 0.7f, 0f));
        bool result = base.Death();
        // These values seed RunDying: 0.15 s of sliding, then a 3 s fade.
        actionCounter = 0f;
        counter = 0.15f;
        // RunDying tints this material's _TintColor and _Color during the fade.
        unitRenderer.material = deathMaterial;
        // A held shot is detached and cancelled so it does not remain on the fading body.
        if (projectile != null)
        {
            projectile.transform.parent = null;
            projectile.Cancel();
            projectile = null;
        }
        return result;
    }

    protected override void RunDying()
    {
        xI *= 1f - t * 8f;
        zI *= 1f - t * 8f;
        counter -= t;
        if (counter <= 0f)
        {
            // The body rises 0.6 per second while alpha falls linearly from 0.5 to 0 over 3 s, and
            // it stretches and spins faster. At actionCounter 1.5, alpha is 0.25 and the spin is
            // 180 + 600 = 780 degrees per second.
            y += 0.6f * t;
            actionCounter += t;
            if (actionCounter < 3f)
            {
                unitRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.45f, 0.1f, 0.5f * (3f - actionCounter) / 3f));
                unitRenderer.material.SetColor("_Color", new Color(0.5f, 0.45f, 0.1f, 0.5f * (3f - actionCounter) / 3f));
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + t * 0.05f, transform.localScale.z);
                transform.position = new Vector3(x, y, z);
                facingAngle += Time.deltaTime * (180f + actionCounter * 400f);
            }
            else
            {
                // After 3 s of fading the unit is deactivated and its GameObject hidden.
                Deactivate();
                gameObject.SetActiveRecursively(false);
                if (projectile != null)
                {
                    projectile.Cancel();
                }
            }
        }
        else
        {
            RunMovementIgnoreOthers();
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (projectile != null)
        {
            projectile.Cancel();
        }
    }
}
