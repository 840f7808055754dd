/*
 * A boss enemy built on GreaterEnemy that chooses between single swipes, a multi-hit spin, a
 * rolling charge and a cast that pulls the hero in, and summons minions on a timer.
 * ConsiderAttacking picks the move from distance, facing and attackDelayCounter, letting special
 * moves fire only once that counter is below -2. Each move sets actionType and actionCounter, and
 * RunSpecialMove1 and RunSpecialMove2 count actionCounter down by the frame time t, with negative
 * values marking later phases. Fields persist between moves: specialMoveVariation alternates the
 * two specials, closeAttacksCount alternates spin and charge, and finishingCharge and hitPlayer
 * track how a charge ends.
 */
using UnityEngine;

public class Yeti : GreaterEnemy
{
    protected bool rolling;
    public Projectile bossProjectilePrefab;
    /// <summary>
    /// Spin hits landed since AttackClose last set it to 0; PerformAttackClose re-arms
    /// actionCounter only while it is below 5.
    /// </summary>
    protected int spinAttacksCount;
    public ProjectileInfo projectileInfo;
    /// <summary>
    /// Holds 0 or 1 and selects which special runs next; each special choice flips or sets it.
    /// </summary>
    public int specialMoveVariation;
    /// <summary>
    /// Grows by one on every AttackClose; its parity chooses spin or charge there and also decides
    /// whether a finished cast chains into a charge.
    /// </summary>
    protected int closeAttacksCount;
    /// <summary>
    /// Cleared when a charge starts and set by the first direct hit during the roll, which both
    /// stops further direct hits and ends the roll.
    /// </summary>
    public bool hitPlayer;
    /// <summary>
    /// Selects the wind-down branch of RunSpecialMove1; set when a roll ends and cleared on return
    /// to idle and by PerformAttack1/2.
    /// </summary>
    protected bool finishingCharge;
    protected AnimationState animationChargeAnticipation;
    protected AnimationState animationCharge;
    protected AnimationState animationCastAnticipation;
    protected AnimationState animationCast;
    protected AnimationState animationChargeFinish;
    protected AnimationState animationSpin;
    protected AnimationState animationSpinAnticipation;
    protected AnimationState animationLaugh;
    /// <summary>
    /// Used in full for the single direct hit while rolling and halved for the area damage, with
    /// integer division (4 gives 2).
    /// </summary>
    public int rollingDamageBase = 4;
    /// <summary>
    /// Seconds until the next minion summon, counted down in ConsiderAttacking, so the first summon
    /// comes one second in.
    /// </summary>
    protected float minionsCounter = 1f;
    protected override void Awake()
    {
        base.Awake();
        // Health rises by 40% unless the hero is a BladeMaster, e.g. 500 becomes 700; health is
        // reset so the boss still starts at full.
        if (Map.heroType != HeroType.BladeMaster)
        {
            maxHealth = (int)(maxHealth * 1.4f);
            health = maxHealth;
        }
        projectileController.AddBossProjectile(bossProjectilePrefab);
    }

    public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
    {
        return base.Restart(p, heroPoint, sPoint, swarm);
    }

    protected override void AdjustAnimations()
    {
        base.AdjustAnimations();
        animationAttack1.speed = 1.4f;
        animationAttack2.speed = 1f;
        // Clips are fetched by name, so these names must match clips on the animation component
        // for later speed changes and plays to work.
        animationCharge = animation["Charge"];
        animationChargeAnticipation = animation["ChargeAnticipation"];
        animationSpin = animation["Spin"];
        animationSpinAnticipation = animation["SpinAnticipation"];
        animationChargeFinish = animation["ChargeAttack"];
        animationCast = animation["Cast"];
        animationCastAnticipation = animation["CastAnticipation"];
        animationCast.speed = 0.6f;
        animationAttack2.speed = 1.4f;
        animationHurt.speed = 0.5f;
        animationLaugh = animation["Laugh"];
        animationLaugh.speed = 0.6f;
        // The boss starts in the idle clip at full weight.
        currentState = animationIdle;
        currentState.weight = 1f;
        animationDeath.speed = 1.6f;
    }

    protected override void AnimateAttack1()
    {
        if (swipeRight != null)
            swipeRight.time = 0.1367f;
        PlayAnimation(animationAttack1);
        actionCounter = 0.2f;
    }

    protected override void AnimateAttack2()
    {
        if (swipeLeft != null)
            swipeLeft.time = 0.1367f;
        PlayAnimation(animationAttack2);
        actionCounter = 0.2f;
    }

    /// <summary>
    /// The spin puts both swipes at 0.3367, later than the 0.1367 used by the single swipes.
    /// </summary>
    protected override void AnimateAttackClose()
    {
        if (swipeLeft != null)
            swipeLeft.time = 0.3367f;
        if (swipeRight != null)
            swipeRight.time = 0.3367f;
        actionCounter = 0.5f;
        PlayAnimation(animationSpin);
    }

    protected override void AttackClose()
    {
        // The counter is raised before the parity test, so the first call (count 1) charges, the
        // second spins, and so on alternately.
        closeAttacksCount++;
        if (closeAttacksCount % 2 == 0)
        {
            PlaySound(SoundType.Attack);
            actionType = ActionType.Attacking;
            actionCounter = attackTime * 0.33f;
            counter = attackTime + 0.15f;
            // The angle from GetAngle is converted from radians to degrees and turned by -90 to
            // match the facing convention used elsewhere; the knockback direction for the hits
            // comes from it.
            attackAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
            attackCount = 3;
            CrossfadeAnimation(animationSpinAnticipation, 0.15f);
            spinAttacksCount = 0;
            anticipationDelay = 0.4f;
        }
        else
        {
            SpecialAttack1();
        }
    }

    /// <summary>
    /// While spinning, the boss keeps turning toward the target and drifts forward at 15 units per
    /// second along its facing, damped by 1 - 4t each frame (0.92 at t = 0.02).
    /// </summary>
    protected override void RunAttackClose()
    {
        xTarget = targetUnit.x;
        zTarget = targetUnit.z;
        xDiff = xTarget - x;
        zDiff = zTarget - z;
        targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
        facingAngle = Mathf.Lerp(facingAngle, targetAngle, t * 4f);
        Vector2 push = Math.Point2OnCircle(facingAngle * Mathf.PI / 180f, 15f);
        xI += push.x * t;
        zI += push.y * t;
        xI *= 1f - t * 4f;
        zI *= 1f - t * 4f;
    }

    protected override void PerformAttackClose()
    {
        // Each spin hit strikes the target, then deals currentDamage + 2 as area damage around the
        // boss.
        if (map.EnemyAttack(currentDamage, enemyAttackObject, 1f, x, z, 3f, 4f, EffectType.Smash, targetUnit))
        {
        }
        // In berserk mode, morale is reset once the target's health reaches zero.
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        map.DamageArea(currentDamage + 2, enemyAttackObject, x, z, 1.5f, 1.2f, false);
        // Only the first five hits (counts 0 to 4) set actionCounter back to 0.5; after that it is
        // not refreshed.
        if (spinAttacksCount < 5)
        {
            actionCounter = 0.5f;
        }
        spinAttacksCount++;
        counter = 0.63f;
    }

    protected override void PerformAttack1()
    {
        // Knockback has magnitude 15 along attackAngle, converted back to radians.
        Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 15f);
        if (map.EnemyAttack((int)(currentDamage * 1f), enemyAttackObject, 1f, x, z, attackRange * 1.25f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 30f, EffectType.Smash, targetUnit))
        {
        }
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        counter = 0.33f;
        map.ShakeY(10f, 10f);
        map.ShakeX(5f, 10f);
        finishingCharge = false;
    }

    protected override void PerformAttack2()
    {
        Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 15f);
        // This swipe deals 8 more than PerformAttack1 but is otherwise the same.
        if (map.EnemyAttack(8 + (int)(currentDamage * 1f), enemyAttackObject, 1f, x, z, attackRange * 1.25f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 30f, EffectType.Smash, targetUnit))
        {
        }
        if (bezerk && targetUnit.health <= 0)
        {
            ResetMorale();
        }
        counter = 0.33f;
        map.ShakeY(10f, 10f);
        map.ShakeX(5f, 10f);
        finishingCharge = false;
    }

    /// <summary>
    /// Zeroing both think counters lets the next decision come at once, and the short
    /// attackDelayCounter is not yet below the -2 gate for specials.
    /// </summary>
    protected override void FinishAttacking()
    {
        thinkCounter = 0f;
        thinkCounterMovement = 0f;
        actionType = ActionType.Idle;
        CrossfadeAnimation(animationMove, 0.23f);
        attackDelayCounter = 0.01f;
        actionCounter = 0.14f;
    }

    /// <summary>
    /// Summoning has priority: when the timer runs out with room in the swarm, the boss summons and
    /// returns without attacking that frame, waiting 4 s before the next summon; with no room it
    /// retries after 2 s.
    /// </summary>
    protected override void ConsiderAttacking()
    {
        if (minionsCounter > 0f)
        {
            minionsCounter -= t;
            if (minionsCounter <= 0f)
            {
                if (swarm.HasRoomForMinions())
                {
                    CallMoreMinions();
                    minionsCounter = 4f;
                    return;
                }
                else
                {
                    minionsCounter = 2f;
                }
            }
        }
        // Beyond three attack ranges the method returns without starting an attack.
        if (!(dist < attackRange * 3f))
        {
            if (attackDelayCounter < -2f && dist < attackRange * 3f)
            {
                if (specialMoveVariation == 0)
                {
                    SpecialAttack1();
                }
                else
                {
                    SpecialAttack2();
                }
                attackDelayCounter = 1f;
                specialMoveVariation = (specialMoveVariation + 1) % 2;
            }
            return;
        }
        xTarget = targetUnit.x;
        zTarget = targetUnit.z;
        xDiff = xTarget - x;
        zDiff = zTarget - z;
        // Distance is recomputed from the fresh target position before the range tests.
        dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
        if (dist < attackRange)
        {
            // Between 0.85 and 1.0 of attackRange nothing is started, leaving a band where the
            // boss neither closes in nor attacks.
            if (dist < attackRange * 0.85f)
            {
                xI *= 1f - t * 6f;
                zI *= 1f - t * 6f;
                // The facing angle is shifted by 360 into the half turn around targetAngle, so the
                // 20 degree test measures the short way round; e.g. facing 350 and target 10 give
                // facing -10 and a difference of 20.
                if (facingAngle - targetAngle < -180f)
                {
                    facingAngle += 360f;
                }
                if (facingAngle - targetAngle > 180f)
                {
                    facingAngle -= 360f;
                }
                // When the boss is not facing the target within 20 degrees, it can still start
                // AttackClose once the special gate is open; otherwise movement thinking is reset.
                if (!(Mathf.Abs(targetAngle - facingAngle) < 20f))
                {
                    if (attackDelayCounter < -2f)
                    {
                        AttackClose();
                        specialMoveVariation = 1;
                        attackDelayCounter = 1f;
                    }
                    else
                    {
                        thinkCounterMovement = 0f;
                    }
                }
                else if (attackDelayCounter <= 0f)
                {
                    // Within radius + 0.75 a close attack runs, otherwise a normal attack.
                    if (dist < radius + 0.75f)
                    {
                        AttackClose();
                    }
                    else
                    {
                        Attack();
                    }
                }
                else
                {
                    actionType = ActionType.Idle;
                    actionCounter = attackDelay;
                    CrossfadeAnimation(animationIdle, 0.3f);
                }
            }
        }
        else if (attackDelayCounter < -2f)
        {
            if (dist > 5f)
            {
                SpecialAttack2();
                specialMoveVariation = 0;
                attackDelayCounter = 1f;
            }
            else if (specialMoveVariation == 0)
            {
                SpecialAttack1();
                specialMoveVariation = 1;
                attackDelayCounter = 2.5f;
            }
            else
            {
                SpecialAttack2();
                specialMoveVariation = 0;
                attackDelayCounter = 1f;
            }
        }
    }

    /// <summary>
    /// Summons 6 to 9 minions, plays the laugh for one second as a CallMinions action and delays
    /// the next attack by one second.
    /// </summary>
    protected override void CallMoreMinions()
    {
        PlaySound(SoundType.Speech, 0.7f);
        swarm.CallMoreMinions(6, 9);
        attackDelayCounter += 1f;
        actionCounter = 1f;
        actionType = ActionType.CallMinions;
        CrossfadeAnimation(animationLaugh, 0.4f);
    }

    /// <summary>
    /// Summons the same minions as CallMoreMinions but leaves the action state alone, so it can run
    /// in the middle of a charge.
    /// </summary>
    protected void YettiCall()
    {
        swarm.CallMoreMinions(6, 9);
        PlaySound(SoundType.Speech, 0.7f);
    }

    /// <summary>
    /// Starts the charge with a 0.6 s wind-up.
    /// </summary>
    protected virtual void SpecialAttack1()
    {
        actionType = ActionType.SpecialMove1;
        actionCounter = 0.6f;
        CrossfadeAnimation(animationChargeAnticipation, 0.4f);
        // Damage resistance is raised to maxHealth for the whole charge. It is lowered again
        // when the charge returns to idle.
        damageResist = maxHealth;
        // Cleared here so each new charge may land one direct hit.
        hitPlayer = false;
    }

    /// <summary>
    /// Starts the cast with a 0.6 s wind-up; RunSpecialMove2 plays the cast itself.
    /// </summary>
    protected virtual void SpecialAttack2()
    {
        actionType = ActionType.SpecialMove2;
        actionCounter = 0.6f;
        CrossfadeAnimation(animationCastAnticipation, 0.4f);
    }

    /// <summary>
    /// Phases by actionCounter: above 0 is the wind-up, 0 down to -2 is the roll, and below that it
    /// drops to idle; once finishingCharge is set, a separate branch counts 0.2 down to 0 for the
    /// closing slam, then on to -0.4 before idle.
    /// </summary>
    protected override void RunSpecialMove1()
    {
        if (finishingCharge)
        {
            if (actionCounter > 0f)
            {
                actionCounter -= t;
                if (actionCounter <= 0f)
                {
                    // The closing slam uses baseDamage with a 50 degree arc and knockback along
                    // attackAngle.
                    Vector2 knockVelocity = Math.Point2OnCircle(attackAngle * Mathf.PI / 180f, 15f);
                    if (map.EnemyAttack(baseDamage, enemyAttackObject, 1f, x, z, attackRange * 1.25f, knockVelocity.x, knockVelocity.y, transform.eulerAngles.y, 50f, EffectType.Smash, targetUnit))
                    {
                    }
                }
            }
            else if (actionCounter > -0.4f)
            {
                actionCounter -= t;
            }
            else
            {
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
                actionCounter = 0.4f;
                finishingCharge = false;
                // Lowers the damage resistance that SpecialAttack1 raised.
                damageResist = minDamageRestist * 1.5f;
            }
            // Strong damping (1 - 20t per frame) brings the boss to a stop during the slam.
            xI *= 1f - t * 20f;
            zI *= 1f - t * 20f;
            xIT = xI * t;
            zIT = zI * t;
            map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
            // When only one axis hits a wall, 30% of the blocked amount goes to the other axis in
            // its direction of travel, so the boss slides along the wall.
            if (xConstrained && !zConstrained)
            {
                zIT += Mathf.Sign(zIT) * Mathf.Abs(xConstrainedAmount) * 0.3f;
            }
            else if (zConstrained && !xConstrained)
            {
                xIT += Mathf.Sign(xIT) * Mathf.Abs(zConstrainedAmount) * 0.3f;
            }
            x += xIT;
            z += zIT;
        }
        else if (actionCounter > 0f)
        {
            // During the wind-up the boss turns toward the target and loses leftover speed.
            facingAngle = Mathf.Lerp(facingAngle, targetAngle, t * 8f);
            actionCounter -= t;
            xI *= 1f - t * 10f;
            zI *= 1f - t * 10f;
            xIT = xI * t;
            zIT = zI * t;
            xConstrained = false;
            zConstrained = false;
            map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
            if (xConstrained && !zConstrained)
            {
                zIT += Mathf.Sign(zIT) * Mathf.Abs(xConstrainedAmount) * 0.3f;
            }
            else if (zConstrained && !xConstrained)
            {
                xIT += Mathf.Sign(xIT) * Mathf.Abs(zConstrainedAmount) * 0.3f;
            }
            x += xIT;
            z += zIT;
            // At the end of the wind-up the roll launches at 14 units per second along the current
            // facing.
            if (actionCounter <= 0f)
            {
                PlayAnimation(animationCharge);
                Vector2 rollVelocity = Math.Point2OnCircle(facingAngle / 180f * Mathf.PI, 14f);
                xI = rollVelocity.x;
                zI = rollVelocity.y;
                // Puffs appear on both sides of the path, offset along (-zI, xI) divided by
                // speedSum; e.g. rolling along x at 14 gives offsets of 0 and ±0.5 in z. The check
                // avoids division by zero.
                float speedSum = Mathf.Abs(xI) + Mathf.Abs(zI);
                if (speedSum > 0f)
                {
                    effectsController.MakePuff(x - zI / speedSum * 0.5f, 0f, z + xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.5f, 1.2f, 1f, facingAngle - 180f, -1f);
                    effectsController.MakePuff(x + zI / speedSum * 0.5f, 0f, z - xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.5f, 1.2f, 1f, facingAngle - 180f, 1f);
                }
                effectsCounter = 0f;
                PlaySound(SoundType.SpecialMove1);
            }
        }
        else if (actionCounter > -2f)
        {
            actionCounter -= t;
            map.Shake(2f * t, 10f);
            // Area damage and the direct hit are centred 0.07 s of travel ahead of the boss.
            map.DamageArea(rollingDamageBase / 2, enemyAttackObject, x + xI * 0.07f, z + zI * 0.07f, 1.8f, 1.8f, 0.7f, false);
            if (!hitPlayer)
            {
                hitPlayer = map.EnemyAttack(rollingDamageBase, enemyAttackObject, 0f, x + xI * 0.07f, z + zI * 0.07f, 1.2f, 2f, EffectType.Smash, targetUnit);
            }
            // Facing follows the roll velocity, so steering is fixed once the roll starts.
            facingAngle = targetAngle = Math.GetAngle(-xI, zI) / Mathf.PI * 180f - 90f;
            effectsCounter += t;
            // Puffs are emitted every 0.1 s, and subtracting keeps the leftover time.
            if (effectsCounter > 0.1f)
            {
                effectsCounter -= 0.1f;
                float speedSum = Mathf.Abs(xI) + Mathf.Abs(zI);
                if (speedSum > 0f)
                {
                    effectsController.MakePuff(x - zI / speedSum * 0.5f, 0f, z + xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.5f, 1.2f, 1f, facingAngle - 180f, -1f);
                    effectsController.MakePuff(x + zI / speedSum * 0.5f, 0f, z - xI / speedSum * 0.5f, new Color(0.9f, 0.9f, 0.9f, 0.5f), 0.5f, 1.2f, 1f, facingAngle - 180f, 1f);
                }
            }
            // After two seconds of rolling the charge ends in the slam even without hitting
            // anything.
            if (actionCounter <= -2f)
            {
                finishingCharge = true;
                actionCounter = 0.2f;
                PlayAnimation(animationChargeFinish);
            }
            else
            {
                xIT = xI * t;
                zIT = zI * t;
                xConstrained = false;
                zConstrained = false;
                map.ConstrainVelocityToWalls(ref xIT, ref zIT, x, z, radius, ref xConstrained, ref zConstrained, ref xConstrainedAmount, ref zConstrainedAmount);
                // Hitting a wall on either axis, or hitting the player, ends the roll at once,
                // calls more minions and starts the slam.
                if (xConstrained || zConstrained || hitPlayer)
                {
                    finishingCharge = true;
                    actionCounter = 0.2f;
                    YettiCall();
                    PlayAnimation(animationChargeFinish);
                }
                else if (xConstrained && !zConstrained)
                {
                    zIT += Mathf.Sign(zIT) * Mathf.Abs(xConstrainedAmount) * 0.3f;
                    xI *= -1f;
                }
                else if (zConstrained && !xConstrained)
                {
                    xIT += Mathf.Sign(xIT) * Mathf.Abs(zConstrainedAmount) * 0.3f;
                    zI *= -1f;
                }
                x += xIT;
                z += zIT;
            }
        }
        else
        {
            actionType = ActionType.Idle;
            CrossfadeAnimation(animationIdle, 0.3f);
            actionCounter = 0.4f;
            damageResist = minDamageRestist * 1.5f;
        }
        transform.position = new Vector3(x, y, z);
    }

    /// <summary>
    /// Phases by actionCounter: above 0 the boss turns to face the hero, 0 down to -0.35 pulls with
    /// dense particles, to -1.1 keeps pulling, then it ends or chains.
    /// </summary>
    protected override void RunSpecialMove2()
    {
        if (actionCounter > 0f)
        {
            targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180f - 90f;
            facingAngle = Mathf.Lerp(facingAngle, targetAngle, t * 9f);
            actionCounter -= t;
            if (actionCounter <= 0f)
            {
                PlayAnimation(animationCast);
                PlaySound(SoundType.SpecialMove2);
            }
        }
        else if (actionCounter > -0.35f)
        {
            actionCounter -= t;
            xDiff = hero.x - x;
            zDiff = hero.z - z;
            // The pull is proportional to distance: 6 units away at t = 0.02 gives a pull of 0.6
            // that frame.
            hero.Suck((0f - xDiff) * t * 5f, (0f - zDiff) * t * 5f);
            effectsCounter += t;
            if (effectsCounter > 0.04f)
            {
                effectsCounter -= 0.04f;
                // Line particles appear every 0.04 s, run from the hero back toward the boss and
                // use 4 per burst, against 3 in the next phase.
                effectsController.MakeLineParticles(hero.x, 1.2f, hero.z, 2.5f, new Vector3(0f - xDiff, 0f, 0f - zDiff), -3f, 0.35f, 0.8f + 0.4f * UnityEngine.Random.value, 4, new Color(0.2f, 0.35f, 0.5f, 1f), new Vector3((0f - xDiff) * 0.5f, 0f, (0f - zDiff) * 0.5f));
            }
        }
        else if (actionCounter > -1.1f)
        {
            actionCounter -= t;
            xDiff = hero.x - x;
            zDiff = hero.z - z;
            hero.Suck((0f - xDiff) * t * 5f, (0f - zDiff) * t * 5f);
            if (effectsCounter > 0.04f)
            {
                effectsCounter -= 0.04f;
                effectsController.MakeLineParticles(hero.x, 1.2f, hero.z, 2.5f, new Vector3(0f - xDiff, 0f, 0f - zDiff), -3f, 0.35f, 0.8f + 0.4f * UnityEngine.Random.value, 3, new Color(0.2f, 0.35f, 0.5f, 1f), new Vector3((0f - xDiff) * 0.5f, 0f, (0f - zDiff) * 0.5f));
            }
        }
        else
        {
            // Uses the last hero offset from the pull; if the hero is within 3 units or
            // closeAttacksCount is even the boss idles, otherwise it goes straight into a charge.
            dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
            if (dist < 3f || closeAttacksCount % 2 == 0)
            {
                actionType = ActionType.Idle;
                CrossfadeAnimation(animationIdle, 0.3f);
                actionCounter = 0.55f;
                damageResist = minDamageRestist * 1.5f;
            }
            else
            {
                SpecialAttack1();
            }
        }
        transform.position = new Vector3(x, y, z);
    }
}
