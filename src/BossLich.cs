/*
 * Drives a hovering boss that picks between a close smash, a ranged attack that fires a missile
 * only when its smash misses, and a spell that raises up to three minions around its target
 * through the swarm. ConsiderAttacking runs each tick: a magic counter gates the spell, and
 * otherwise the boss closes in and picks an attack by distance. A hard enough hit either staggers
 * it or makes it fade out, teleport to a spawn point and fade back in while invulnerable. On death
 * it rises, spins and fades before it deactivates.
 */
using UnityEngine;

public class BossLich : Boss
{
    public Material deathMaterial;

    /// <summary>
    /// Phase of the hover sine, advanced by 4 per second of t in RunHover; it is never reset.
    /// </summary>
    protected float hoverCounter;
    public Aura evilAura;
    public Transform handTransform;
    public ProjectileInfo projectileInfo;
    public Projectile evilMissilePrefab;
    protected AnimationState animationLaugh;
    

    /// <summary>
    /// Damage carried by spawned missiles; Restart overwrites its damageNormal with baseDamage + 3
    /// on every restart.
    /// </summary>
    protected DamageObject damageObject = new DamageObject(3, 0, 0, 6, 0, 0);


    protected override void Awake()
    {
        base.Awake();
        
        // Registers the missile prefab with the projectile controller so PerformAttack2 can spawn
        // BossProjectile shots.
        projectileController.AddBossProjectile(evilMissilePrefab);
    }

    protected override void AdjustAnimations()
    {
        base.AdjustAnimations();
        
        // Cached because CastSpell crossfades into the laugh clip.
        animationLaugh = animation["Laugh"];
        animationLaugh.speed = 1.23f;
    }

    protected override void Start()
    {
        base.Start();
        StartSpeech();
    }

    protected override void PlaySpeechAnimation()
	{
       CrossfadeAnimation(animationSpeech, 1.5f);
	}

    public override bool Restart(Point p, Point heroPoint, Point sPoint, Swarm swarm)
    {
        evilAura.Restart(transform, 0.7f);
        projectileController = SingletonLoader.GetProjectileController();
        // Missile damage tracks the current baseDamage, so a baseDamage of 5 gives missiles 8.
        damageObject.damageNormal = baseDamage + 3;
        return base.Restart(p, heroPoint, sPoint, swarm);
    }

    protected override void RestoreHealth()
    {
        // The Min means the cap can only shrink. With maxHealth 100, cap 100 and health 20, the
        // blend is 10 + 25 + 25 = 60, so health and cap both become 60. A later restore from
        // health 0 gives 0 + 25 + 15 = 40.
        maxDeathHealth = Mathf.Min(maxDeathHealth, health/2 + maxHealth/4 + maxDeathHealth/4);
        health = maxDeathHealth;
    }

    protected override void AssignAnimations()
    {
        base.AssignAnimations();
        // Slows the hurt clip so the staggers set in Hurt play out longer.
        animationHurt.speed = 0.4f;
    }

    protected override void Attack()
    {
        PlaySound(SoundType.Attack, 0.8f);
        actionType = ActionType.Attacking;
        actionCounter = attackTime;
        counter = attackTime + 0.1f;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
	    // GetAngle's radians become degrees shifted by 90, the same heading convention used for
	    // facingAngle and movementAngle; PerformAttack2 converts it back to radians.
	    attackAngle = Math.GetAngle(-xDiff,zDiff) / Mathf.PI * 180 - 90;
        attackCount = 1;
        CrossfadeAnimation(animationAttack2Anticipation, 0.35f);
        anticipationDelay = 0.4f;
        
		// Guarded because swipeRight can be null.
		if(swipeRight != null)
		{
			swipeRight.time = 0.1267f;
		}
    }

    protected override void AnimateAttack2()
    {
        if(swipeRight != null)
		{
			swipeRight.time = 0.0667f;
		}
        PlayAnimation(animationAttack2);
        actionCounter = 0.3f;
    }

    /// <summary>
    /// Same set-up as Attack, but attackCount is 0, counter gets an extra 0.1 seconds and the boss
    /// laughs instead of winding up.
    /// </summary>
    protected override void CastSpell()
    {
        PlaySound(SoundType.Attack, 0.8f);
        actionType = ActionType.Attacking;
        actionCounter = attackTime;
        counter = attackTime + 0.2f;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        attackAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
        attackCount = 0;
        CrossfadeAnimation(animationLaugh, 0.15f);
        anticipationDelay = 0.4f;
		if(swipeRight != null)
		{
			swipeRight.time = 0.1267f;
		}
    }

    /// <summary>
    /// Only retimes the swipe; the minions are raised in PerformAttack1.
    /// </summary>
    protected override void AnimateAttack1()
    {
		if(swipeRight != null)
		{
			swipeRight.time = 0.1267f;
		}
    }

    protected override void PerformAttackClose()
    {
        // The hit point lies 4 units from the boss along attackAngle. The smash deals 1.5 times
        // currentDamage, truncated, so 7 becomes 10.
        Vector2 attackPoint = Math.Point2OnCircle(attackAngle * Mathf.PI / 180, 4);
        if(map.EnemyAttack((int)(currentDamage*1.5f), enemyAttackObject, 0.3f, x, z, 1.7f, attackPoint.x, attackPoint.y, transform.eulerAngles.y, 45, EffectType.Smash, targetUnit))
        {
            if(bezerk && (targetUnit.health <= 0))
            {
                ResetMorale();
            }
        }
        
        // Blocks further attacks for 1 second, because ConsiderAttacking attacks only when
        // attackDelayCounter is at most zero.
        attackDelayCounter = 1.0f;
        counter = 0.4f;
    }

    protected override void PerformAttack1()
    {
        // Without a swarm no minions are raised, but the bezerk morale check and counter still
        // run.
        if(swarm != null)
        {
            PlaySound(SoundType.SpecialMove1);

            // Base angle from the boss toward the target, in radians. The two later searches add
            // fixed offsets to it, so the three minions land on different sides of the target.
            float angle = Math.GetAngle(-xDiff, zDiff);
            Point bonePoint = map.FindNearbyGround(targetUnit.x, targetUnit.z, 2, angle);

            // A negative row means no ground was found, so that slot is skipped.
            if(bonePoint.row >= 0)
            {
                if(swarm.ResurrectMinion(bonePoint, 7))
                {
                    // Only the first raise also wraps the boss itself in particles.
                    effectsController.MakeHolyParticles(x, 0.5f, z, 1, 0.4f, Vector3.up * 4, 8, Color.red);
                    effectsController.MakeHolyParticles(bonePoint.x, 0.5f, bonePoint.z, 1, 0.4f, Vector3.up * 7, 8, Color.red);
                }
            }
            bonePoint = map.FindNearbyGround(targetUnit.x, targetUnit.z, 2, angle + 2.1991148f);
            if (bonePoint.row >= 0)
            {
                if (swarm.ResurrectMinion(bonePoint, 7))
                {
                    effectsController.MakeHolyParticles(bonePoint.x, 0.5f, bonePoint.z, 1, 0.4f, Vector3.up*7, 8, Color.red);
                }
            }
            bonePoint = map.FindNearbyGround(targetUnit.x, targetUnit.z, 2, angle + 4.2411504f);
            if (bonePoint.row >= 0)
            {
                if (swarm.ResurrectMinion(bonePoint, 7))
                {
                    effectsController.MakeHolyParticles(bonePoint.x, 0.5f, bonePoint.z, 1, 0.4f, Vector3.up*7, 8, Color.red);
                }
            }
        }
        if(bezerk && (targetUnit.health <= 0))
        {
            ResetMorale();
        }
	    counter = 0.2f;
    }

    protected override void PerformAttack2()
    {
        Vector2 attackPoint = Math.Point2OnCircle(attackAngle * Mathf.PI / 180, 4);
        PlaySound(SoundType.SpecialMove2, 0.4f);
        // Tries a 2.0-range smash first; a missile from the hand is fired only when EnemyAttack
        // returns false.
        if(map.EnemyAttack(currentDamage, enemyAttackObject, 0.3f, x, z, 2.0f, attackPoint.x,  attackPoint.y,  transform.eulerAngles.y, 45, EffectType.Smash, targetUnit))
        {
        }
        else
        {
            Projectile proj = projectileController.SpawnProjectile(ProjectileType.BossProjectile,
                                                                    projectileInfo,
                                                                    damageObject,
                                                                    handTransform,
                                                                    handTransform.position,
                                                                    transform.eulerAngles.y,true,0.5f);
            if(proj != null)
            {
                // Only in bezerk is the missile tied to the current target.
                if (bezerk)
                {
                    proj.MakeHitEnemy(targetUnit);
                }
            }
        }
        if(bezerk && (targetUnit.health <= 0))
        {
            ResetMorale();
        }
	    counter = 0.4f;
        // Ranged attacks wait 1.8 seconds, longer than the close smash's 1.0.
        attackDelayCounter = 1.8f;
    }

    protected virtual void RunHover()
    {
        hoverCounter += t * 4f;
        // The target height swings between 0.5 - 1.4 = -0.9 and 1.9, but y is clamped to 0..0.8,
        // so the boss rests at each bound for part of every cycle.
        float target = 0.5f + Math.Sin(hoverCounter) * 1.4f;
        float diff = target - y;
         // Eases yI toward the height gap. At t = 0.02 it keeps 80% of itself and adds 20% of
         // diff.
         yI = yI * (1 - t * 10) + diff * t * 10;
        y = Mathf.Clamp(y + yI * t, 0, 0.8f);
    }

    protected override void RunMovement()
    {
        base.RunMovement();
        // Adds the hover on top of the base movement every movement tick.
        RunHover();
    }

    protected override void CalculateMovement()
    {
        xDiff = xTarget - x;
        zDiff = zTarget - z;

        targetAngle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
        // Wraps movementAngle by 360 so that it lies within 180 of targetAngle. For example, 350
        // against 10 becomes -10, so the turn takes the short way.
        if(movementAngle - targetAngle < -180)
        {
            movementAngle += 360;
        }
        if(movementAngle - targetAngle > 180)
        {
            movementAngle -= 360;
        }
        // Moves only when farther than 85% of attack range and heading within 45 degrees of the
        // target; otherwise it brakes and turns in place.
        if(dist > attackRange * 0.85f && Mathf.Abs(targetAngle - movementAngle) < 45)
        {
            Vector2 move;
            // Full speed beyond 5 units, quarter speed inside.
            if (dist > 5)
            {
                move = Math.Point2OnCircle(movementAngle * Mathf.PI / 180, movementSpeed * speedM * 1);
            }
            else
            {
                move = Math.Point2OnCircle(movementAngle * Mathf.PI / 180, movementSpeed * speedM * 0.25f);
            }

            xI = move.x;
            zI = move.y;

            // Within twice the attack range the facing turns toward the heading at up to 130
            // degrees per second, snapping once within one step. Farther out it matches the
            // velocity direction at once.
            if (dist < attackRange * 2)
            {
                if (facingAngle - movementAngle < -180)
                {
                    facingAngle += 360;
                }
                if (facingAngle - movementAngle > 180)
                {
                    facingAngle -= 360;
                }
                if (movementAngle > facingAngle + 130*t)
                {
                    facingAngle += 130*t;
                }
                else if (movementAngle < facingAngle - 130*t)
                {
                    facingAngle -= 130*t;
                }
                else
                {
                    facingAngle = movementAngle;
                }
            }
            else
            {
                facingAngle = Math.GetAngle(-xI, zI) / Mathf.PI * 180 - 90;
            }
        }
        else
        {
            // Velocity decays by 5t per tick, so at t = 0.02 it keeps 90%.
            xI *= (1 - t * 5);
            zI *= (1 - t * 5);
            if (facingAngle - targetAngle < -180)
            {
                facingAngle += 360;
            }
            if (facingAngle - targetAngle > 180)
            {
                facingAngle -= 360;
            }
            if (targetAngle > facingAngle + 130*t)
            {
                facingAngle += 130*t;
            }
            else if (targetAngle < facingAngle - 130*t)
            {
                facingAngle -= 130*t;
            }
            else
            {
                facingAngle = targetAngle;
            }
        }
        // The heading itself turns toward the target at up to 130 degrees per second on every
        // call.
        if (targetAngle > movementAngle + 130*t)
        {
            movementAngle += 130*t;
        }
        else if (targetAngle < movementAngle - 130*t)
        {
            movementAngle -= 130*t;
        }
        else
        {
            movementAngle = targetAngle;
        }
    }


    protected override void ConsiderAttacking()
    {
        magicCounter += t;
        // After more than 2 seconds the counter restarts at -0.1, so spell checks come roughly
        // every 2.1 seconds. The spell needs the target within 14 units and a swarm with room for
        // minions.
        if(magicCounter > 2)
        {
            magicCounter = -0.1f;
            if(dist < 14 && swarm != null && swarm.HasRoomForMinions(7))
            {
                CastSpell();
            }
            // Every spell check clears invulnerability, whether or not a spell is cast.
            invulnerable = false;
        }
        else
        {
            // Within 1.7 times the attack range the boss aims straight at the unit and refreshes
            // dist.
            if (dist < attackRange * 1.7f)
            {
                xTarget = targetUnit.x;
                zTarget = targetUnit.z;
                xDiff = xTarget - x;
                zDiff = zTarget - z;
                dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
                // Inside 85% of attack range it brakes by 6t per tick and may attack.
                if (dist < attackRange && dist < attackRange * 0.85f)
                {
                    xI *= (1 - t * 6);
                    zI *= (1 - t * 6);
                    if (facingAngle - targetAngle < -180)
                    {
                        facingAngle += 360;
                    }
                    if (facingAngle - targetAngle > 180)
                    {
                        facingAngle -= 360;
                    }
                    // Attacks only when facing within 25 degrees and the delay has run out.
                    // Contact range, radius + 0.95, picks the close smash over the ranged attack.
                    if (Mathf.Abs(targetAngle - facingAngle) < 25)
                    {
                        if (attackDelayCounter <= 0)
                        {
                            if (dist < radius + 0.95f)
                            {
                                AttackClose();
                            }
                            else
                            {
                                Attack();
                            }
                        }
                    }
                    else
                    {
                        // Zeroes thinkCounterMovement while the boss is still turning toward the
                        // target.
                        thinkCounterMovement = 0;
                    }
                }
            }
            else
            {
                // Farther out it heads for a point 5 units short of the target along the line from
                // the boss. With the target 20 units east, that point is 15 units east.
                xTarget = targetUnit.x - xDiff / dist * 5f;
                zTarget = targetUnit.z - zDiff / dist * 5f;
            }
        }
    }

    protected override void Hurt(float stun, int damage)
    {
        // A stunned boss ignores hits entirely, with no particles either.
        if (actionType == ActionType.Stunned) return;
        effectsController.MakeSlimeParticles(x, 0.5f, z, 1.3f, Vector3.up * 6.5f, 2, 8, bloodColor);

        // Reacts on a coin flip when not attacking and damage reaches damageResist, or always when
        // damage exceeds twice damageResist. With damageResist 10, a 25 hit always reacts.
        if ((actionType != ActionType.Attacking &&
	    Random.value < 0.5f && damageResist <= damage) || damage > damageResist * 2)
        {
            // 70% of reactions are a stagger, 30% the fade and teleport.
            if (Random.value > 0.3f)
            {
                if(resistStun <= 0 || resistKnockBack <= 0)
                {
                    PlaySound(SoundType.Hurt, 0.8f);
                    CrossfadeAnimation(animationHurt, 0.15f);
                    actionType = ActionType.Hurt;
                    // With no resistance, damage 30, damageResist 10, maxHealth 200 and stun 0.5
                    // give 20/200 + 0.5 = 0.6 seconds.
                    actionCounter = (damage - damageResist) * (1 - resistStun) / maxHealth + stun * (1 - resistStun);
                }
                else if(resistStun * 2 < stun || Random.value > resistStun)
                {
                    CrossfadeAnimation(animationHurt, 0.15f);
                    PlaySound(SoundType.Hurt, 0.8f);
                    actionType = ActionType.Hurt;
                    actionCounter = (damage - damageResist) * (1 - resistStun) / maxHealth + stun * (1 - resistStun);
                    // No knockback, but made immune quicker
                    damageResist += damage;
                    counter = actionCounter + 0.3f;
                }
            }
            else
            {
                // 40% chance to raise minions as it vanishes.
                if(Random.value > 0.6f)
				{
					PerformAttack1();
				}

		PlaySound(SoundType.SpecialMove3, 0.9f);
                CrossfadeAnimation(animationHurt, 0.45f);
                // RunSpecialMove1 tints this material for the fade, and RevertToSharedMaterial
                // restores the original afterwards.
                unitRenderer.material = deathMaterial;
                actionType = ActionType.SpecialMove1;
                // A counter of 1 drives the two-phase fade in RunSpecialMove1.
                actionCounter = 1;

                invulnerable = true;
                // Keeps health at 5 or more while escaping.
                health = Mathf.Max(health, 5);
            }
        }
    }

    protected override void RunSpecialMove1()
    {
        // From 1 to 0.5 the alpha (c - 0.5) * 2 fades from 1 to 0. Crossing 0.5 teleports the boss
        // to a random swarm spawn point.
        if (actionCounter > 0.5f)
        {
            actionCounter -= t;

            unitRenderer.material.SetColor("_TintColor", new Color(1, 0.1f, 0.5f, (actionCounter - 0.5f) * 2));
            unitRenderer.material.SetColor("_Color", new Color(1, 0.1f, 0.5f, (actionCounter - 0.5f) * 2));
            if (actionCounter <= 0.5f)
            {
                Point p = swarm.GetRandomSpawnPoint(x, z, 7, 35);
                // Row and collumn map to x and z; the + 0.5 centres the boss in the cell.
                x = p.row + 0.5f;
                z = p.collumn + 0.5f;
            }
        }
        else
        {
            // The second half fades back in with alpha 1 - 2c, then clears invulnerability and
            // returns to idle.
            actionCounter -= t;
            if (actionCounter <= 0)
            {
                invulnerable = false;
                RevertToSharedMaterial();
                actionType = ActionType.Idle;
                actionCounter = 0.2f;
                CrossfadeAnimation(animationIdle, 0.2f);
            }
            else
            {
                unitRenderer.material.SetColor("_TintColor", new Color(1, 0.1f, 0.5f, 1 - actionCounter * 2));
                unitRenderer.material.SetColor("_Color", new Color(1, 0.1f, 0.5f, 1 - actionCounter * 2));
            }
        }
        // Applies any teleport to the transform on every tick.
        transform.position = new Vector3(x, y, z);
    }

    public override bool Death()
    {
        evilAura.gameObject.active = false;
        effectsController.MakeHolyParticles(x, 1f, z, 2.0f, Vector3.up*3, 34, new Color(1, 0.7f, 0));
        // After the base death, the timers are reset for RunDying: counter is a 0.15-second slide,
        // and actionCounter counts the 3-second rise.
        bool fl = base.Death();
        actionCounter = 0;
        counter = 0.15f;
        unitRenderer.material = deathMaterial;
        return fl;
    }

    protected override void RunDying()
    {
        // Velocity damps by 8t per tick throughout dying.
        xI *= (1 - t * 8);
        zI *= (1 - t * 8);
        counter -= t;
        if (counter <= 0)
        {
            // The body rises 0.6 units per second, stretches vertically, fades its tint and spins
            // faster, from 180 up to 180 + 3 * 400 = 1380 degrees per second.
            y += 0.6f*t;
            actionCounter += t;
            if (actionCounter < 3)
            {
                unitRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.45f, 0.1f, 0.5f * (3 - actionCounter) / 3));
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + t * 0.05f, transform.localScale.z);
                transform.position = new Vector3(x, y, z);
                facingAngle += Time.deltaTime * (180 + actionCounter * 400);
            }
            else
            {
                // After 3 seconds the boss is deactivated along with all its children.
                Deactivate();
                gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            // During the slide it keeps moving on its damped velocity through
            // RunMovementIgnoreOthers.
            RunMovementIgnoreOthers();
        }
    }
}
