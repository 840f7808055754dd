/*
 * A hovering minion that fades out when it drifts into a wall, fades back in once clear of walls,
 * and attacks by lunging forward while starting to fade. Two flags drive its visibility: invisible
 * picks the fade direction and transitioning marks a fade in progress. Update moves alpha, hides
 * the renderer at zero and restores the shared material at one. RunMovement starts wall fades only
 * when no fade is running, and the attack path (Attack, RunAttack, AnimateAttack,
 * AnimateAttackCoolDown, ExecuteAttack) sets both flags as well. CalculateMovement runs
 * ThinkMovement, CalculateVelocity and AnimateAirTime in that order.
 */
using UnityEngine;

public class Ghost : Minion {
    protected float hoverCounter;
    protected bool invisible;
    protected bool transitioning;
    public Material fadeMaterial;
    public Material glowMaterial;
    protected float attackCoolDown;
    protected bool hitHeroAlready;
    /// <summary>
    /// Wind-up progress, used only by AnimateAttackAnticipation.
    /// </summary>
    protected float m;
    /// <summary>
    /// Current opacity from 0 to 1, written by Update into the tint colour.
    /// </summary>
    protected float alpha = 1f;
    public Color fadeColor = Color.white;
    /// <summary>
    /// Vertical stretch factor applied while dying.
    /// </summary>
    protected float deathM = 1f;
    /// <summary>
    /// Falls from 1 to 0 over 0.2 s after each attack. While above zero it slows steering in
    /// AnimateAngle, and reaching zero while invisible starts the fade back in.
    /// </summary>
    protected float attackFollowThrough = 1f;
    /// <summary>
    /// Seconds an invisible ghost waits after entering a wall before it checks whether it may
    /// reappear.
    /// </summary>
    protected float appearDelay = 0.5f;
    /// <summary>
    /// Alpha lost per second while fading out. Fading in always uses 4 per second.
    /// </summary>
    protected float fadeSpeed = 4f;
    public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
        bool ret;
        ret = base.Restart (p, heroPoint, sPoint, swarm);
        // On a successful restart, begins a fade-in from alpha 0 at base scale with the shared
        // material. The think timer is zeroed so a target is chosen on the next movement update.
        if (ret) {
            deathM = 1f;
            transitioning = true;
            invisible = false;
            alpha = 0f;
            effectsController.MakeSparkEvilParticles (x, y, z, 15, Vector3.zero);
            unitRenderer.enabled = true;
            thinkCounterMovement = 0f;
            RevertToSharedMaterial ();
            transform.localScale = new Vector3 (xScale, yScale, zScale);
        }
        return ret;
    }
    /// <summary>
    /// No body animation while moving; the hover is done in AnimateAirTime.
    /// </summary>
    protected override void AnimateMovement () {
    }
    protected override void ThinkMovement () {
        thinkCounterMovement -= t;
        if (thinkCounterMovement <= 0) {
            thinkCounterMovement = thinkRateMovement;
            if (!invisible) {
                if (targetingUnit) {
                    xDiff = targetUnit.x - x;
                    zDiff = targetUnit.z - z;
                    dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                    if (dist > 0) {
                        // A lunge is allowed only once fully faded in, with the attack delay spent
                        // and the target between 1 unit and attackRange away.
                        if (!transitioning && attackDelayCounter <= 0 && dist < attackRange && dist > 1) {
                            xTarget = targetUnit.x;
                            zTarget = targetUnit.z;
                            Attack ();
                        } else {
                            // Stops short of the target by 3 minus half the radius along the line
                            // between them; with radius 1 the ghost aims 2.5 units from the unit.
                            xTarget = targetUnit.x - xDiff / dist * (3 - radius * 0.5f);
                            zTarget = targetUnit.z - zDiff / dist * (3 - radius * 0.5f);
                        }
                    } else {
                        // Exactly on top of the target the direction is undefined, so a random
                        // offset of up to one unit per axis is used.
                        xTarget = targetUnit.x + Random.value;
                        zTarget = targetUnit.z + Random.value;
                    }
                    xDiff = xTarget - x;
                    zDiff = zTarget - z;
                } else {
                    xDiff = targetPoint.x - x;
                    zDiff = targetPoint.z - z;
                    dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                    xTarget = targetPoint.x;
                    zTarget = targetPoint.z;
                }
            } else {
                // While invisible the ghost heads straight for the unit, with no stand-off
                // distance.
                xDiff = targetUnit.x - x;
                zDiff = targetUnit.z - z;
                dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                xTarget = targetUnit.x;
                zTarget = targetUnit.z;
            }
        }
    }
    protected override void CalculateVelocity () {
        if (attackFollowThrough > 0) {
            attackFollowThrough = Mathf.Clamp (attackFollowThrough - t * 5, 0, 1);
            if (attackFollowThrough <= 0 && invisible) {
                invisible = false;
                transitioning = true;
            }
        }
        // The facing angle uses the xDiff/zDiff left by ThinkMovement or the previous frame,
        // before they are recomputed below for the new target.
        targetAngle = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
        xDiff = xTarget - x;
        zDiff = zTarget - z;
        dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
        // Velocity always points along the current facing rather than at the target, so the ghost
        // steers by turning.
        Vector2 s = Math.Point2OnCircle (yEuler / 180 * Mathf.PI, movementSpeed);
        if (!invisible) {
            xI = xI * (1 - t * 7) + s.x * t * 7;
            zI = zI * (1 - t * 7) + s.y * t * 7;
        } else {
            // Visible velocity settles on full speed at rate 7. Invisible velocity decays at 2 and
            // gains at 1.6, so it settles at 0.8 times movementSpeed and invisible ghosts drift
            // slower.
            xI = xI * (1 - t * 2) + s.x * t * 1.6f;
            zI = zI * (1 - t * 2) + s.y * t * 1.6f;
        }
        // Each axis is clamped on its own to movementSpeed.
        if (Mathf.Abs (xI) > movementSpeed) {
            xI = movementSpeed * Mathf.Sign (xI);
        }
        if (Mathf.Abs (zI) > movementSpeed) {
            zI = movementSpeed * Mathf.Sign (zI);
        }
    }
    protected override void CalculateMovement () {
        // Scale eases back to base at rate 8, undoing the stretch from the attack cooldown.
        transform.localScale = new Vector3 (Mathf.Lerp (transform.localScale.x, xScale, t * 8), Mathf.Lerp (transform.localScale.y, yScale, t * 8), Mathf.Lerp (transform.localScale.z, zScale, t * 8));
        ThinkMovement ();
        CalculateVelocity ();
        AnimateMovement ();
        // Here dist is to the stand-off point, so coming within one unit of it triggers a direct
        // range check against the unit.
        if (targetingUnit && dist < 1) {
            xTarget = targetUnit.x;
            zTarget = targetUnit.z;
            xDiff = xTarget - x;
            zDiff = zTarget - z;
            dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
            if (dist < attackRange) {
                if (attackDelayCounter <= 0 && !invisible && !transitioning) {
                    Attack ();
                } else {
                    // In range but unable to attack: stays Moving with actionCounter set to
                    // attackDelay.
                    actionType = ActionType.Moving;
                    actionCounter = attackDelay;
                }
            } else {
                // Out of range: forces a rethink on the next frame.
                thinkCounterMovement = 0;
            }
        }
        AnimateAirTime ();
    }
    protected override void Attack () {
        actionType = ActionType.Attacking;
        invulnerable = false;
        // Starts the wind-up; RunAttack counts actionCounter down from attackTime before the
        // lunge.
        actionCounter = attackTime;
    }
    protected override void AnimateAngle () {
        if (actionType == ActionType.Moving) {
            // Wraps the angle by one turn per call.
            if (yEuler < 0) {
                yEuler += 360;
            } else if (yEuler > 360) {
                yEuler -= 360;
            }
            if (!invisible) {
                // Turning is frozen right after an attack, while attackFollowThrough is 1, and
                // regains the full rate of 5 as it drops to 0. Invisible ghosts turn at rate 1.
                yEuler = Mathf.LerpAngle (yEuler, targetAngle, t * 5 * (1 - attackFollowThrough));
            } else {
                yEuler = Mathf.LerpAngle (yEuler, targetAngle, t);
            }
            transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
        } else if (actionType == ActionType.Attacking) {
            if (actionCounter > 0) {
                // During the wind-up it turns quickly toward the last target offset.
                float tA = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
                yEuler = Mathf.LerpAngle (yEuler, tA, t * 13);
                transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
            } else {
                transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
            }
        }
    }
    protected override void AnimateAngleLurk () {
        yEuler = Mathf.LerpAngle (yEuler, targetAngle, t * 5);
        transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
    }
    protected override void AnimateAirTime () {
        hoverCounter += t * 5;
        // Hovers only when not rising fast and below 2.3. The target height swings between yHeight
        // and yHeight + 0.8. hoverCounter advances 5 radians per second, a period of about 1.26 s,
        // and pitch swings ±20 degrees a quarter cycle behind.
        if (yI < 2 && y < 2.3f) {
            float yH = 0.4f + 0.4f * Mathf.Sin (hoverCounter);
            float oY = y - yHeight - yH;
            y = Mathf.Lerp (y, yHeight + yH, t * 15);
            xEuler = Mathf.LerpAngle (xEuler, Mathf.Sin (hoverCounter - Mathf.PI * 0.5f) * 20f, t * 15);
        } else if (y > yHeight + 1) {
            y += yI * t;
            yI -= 40 * t;
        } else {
            y = Mathf.Lerp (y, yHeight, t * 3);
        }
    }
    protected override void RunMovement () {
        xIT = xI * t * speedM;
        zIT = zI * t * speedM;
        if (map != null) {
            // Swarm separation is skipped while attackCoolDown is positive, so neighbours do not
            // bend the lunge. Its push is a third of movementSpeed and decays at rate 4.
            if (attackCoolDown <= 0) {
                map.CalculateSwarmMotion (ref xSwarmMotion, ref zSwarmMotion, x, z, radius);
                xIT += xSwarmMotion * movementSpeed * t * speedM * 0.33f;
                zIT += zSwarmMotion * movementSpeed * t * speedM * 0.33f;
                xSwarmMotion *= (1 - t * 4);
                zSwarmMotion *= (1 - t * 4);
            }
        } else {
            // The map is fetched lazily and is assigned before the wall checks below use it.
            map = SingletonLoader.GetMap ();
        }
        x += xIT;
        z += zIT;
        // Wall fades start only when no fade is already running.
        if (!transitioning) {
            if (!invisible) {
                // Moving into a wall while visible starts a fade-out at speed 4 with the fade
                // material and arms a 0.6 s wait before reappearing.
                if (map.CheckProjectileCollisionsWithWalls (x, z, ref xIT, ref zIT, -1f)) {
                    invisible = true;
                    fadeSpeed = 4;
                    transitioning = true;
                    unitRenderer.material = fadeMaterial;
                    effectsController.MakeSparkEvilParticles (x, y, z, 15, new Vector3 (xI, 0, zI));
                    appearDelay = 0.6f;
                }
            } else {
                if (appearDelay > 0) {
                    appearDelay -= t;
                } else {
                    // After the wait the ghost reappears, with a greeting, only at a spot the wall
                    // check reports clear.
                    if (!map.CheckProjectileCollisionsWithWalls (x, z, ref xIT, ref zIT, -0.5f)) {
                        invisible = false;
                        transitioning = true;
                        unitRenderer.enabled = true;
                        PlaySound (SoundType.Greeting);
                    }
                }
            }
        }
    }
    protected override void DeathEffects () {
        effectsController.MakeVapourTrail (x, y, z, 0, 3, 0, 0.5f, 2, 200, 1);
        effectsController.MakeSparkEvilParticles (x, y, z, 50, new Vector3 (xI * 0.4f, 0f, zI * 0.4f));
    }
    /// <summary>
    /// Instead of spawning pieces the ghost fades out at speed 2.
    /// </summary>
    protected override void Gib () {
        invisible = true;
        transitioning = true;
        fadeSpeed = 2;
        unitRenderer.material = fadeMaterial;
    }
    protected override void RunDying () {
        xI *= (1 - t * 8);
        zI *= (1 - t * 8);
        // deathM grows at 1 + 0.1·deathM per second, stretching the ghost vertically. It reaches
        // about 1.55 after the half second a full fade takes, since Update fades dead ghosts at 2
        // per second. The unit is deactivated once alpha reaches 0.
        deathM += t * (1 + deathM * 0.1f);
        if (animationRate <= 0) {
        }
        transform.localScale = new Vector3 (xScale, yScale * deathM, zScale);
        transitioning = true;
        invisible = true;
        fadeSpeed = 1;
        if (alpha <= 0) {
            Deactivate ();
        }
    }
    protected override void RunFalling () {
        // Ghosts never fall: they idle for 0.4 s with vertical speed cleared.
        actionType = ActionType.Idle;
        actionCounter = 0.4f;
        yI = 0;
        invulnerable = false;
    }
    protected override void RunBirthing () {
        // Appears at hover height fading in, targets the hero and starts at full speed already
        // facing it.
        y = yHeight;
        transitioning = true;
        alpha = 0f;
        invisible = false;
        effectsController.MakeSparkEvilParticles (x, y, z, 30, Vector3.zero);
        targetUnit = hero;
        xDiff = targetUnit.x - x;
        zDiff = targetUnit.z - z;
        xTarget = targetUnit.x;
        zTarget = targetUnit.z;
        yEuler = targetAngle = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
        Vector2 s = Math.Point2OnCircle (yEuler / 180 * Mathf.PI, movementSpeed);
        xI = s.x;
        zI = s.y;
        actionType = ActionType.Moving;
    }
    protected override void RunMovementSlow () {
        RunMovement ();
    }
    protected override void RunMovementIgnoreOthers () {
        RunMovement ();
    }
    protected override void RunAttack () {
        // Wind-up phase, scaled by speedM. On the frame it crosses zero it sets counter to 0.2,
        // launches the lunge and tries the first hit.
        if (actionCounter > 0) {
            xI *= (1 - t * 2);
            zI *= (1 - t * 2);
            actionCounter = actionCounter - t * speedM;
            if (actionCounter <= 0) {
                counter = 0.200f;
                AnimateAttack ();
                ExecuteAttack ();
            } else {
                AnimateAttackAnticipation ();
            }
            RunMovementSlow ();
        } else {
            // Cooldown phase: counter runs down to 0. ExecuteAttack adds it to the attack delay if
            // a hit lands.
            counter -= t;
            if (counter < 0) {
                counter = 0;
            }
            AnimateAttackCoolDown ();
            RunMovementIgnoreOthers ();
        }
    }
    protected override void AnimateAttackAnticipation () {
        // m runs from 1 to 0 over the wind-up, pitching the ghost back toward -25 degrees.
        m = actionCounter / attackTime;
        xEuler = Mathf.LerpAngle (xEuler, -25f * (1f - m), t * 15);
        xEulerI = 0;
    }
    protected override void AnimateAttack () {
        PlaySound (SoundType.Attack);
        xEulerI = 1000;
        // Lunges at fixed speed 17 along the facing, with sparks trailing backwards.
        Vector2 s = Math.Point2OnCircle (yEuler / 180 * Mathf.PI, 17);
        xI = s.x;
        zI = s.y;
        effectsController.MakeSparkEvilParticles (x, y, z, 20, new Vector3 (-xI * 0.35f, 0f, -zI * 0.35f));
        attackCoolDown = 0.33f;
        // A visible ghost starts fading from full alpha at speed 1, so only about a third is gone
        // when the 0.33 s cooldown ends.
        if (!invisible) {
            unitRenderer.material = fadeMaterial;
            alpha = 1;
            invisible = true;
            fadeSpeed = 1;
            transitioning = true;
        }
        hitHeroAlready = false;
        yI = 0;
    }
    protected override void AnimateAttackCoolDown () {
        // Stretches along z toward 2.5 times base while levelling pitch, and tries to hit every
        // frame until one lands.
        transform.localScale = new Vector3 (Mathf.Lerp (transform.localScale.x, xScale, t), Mathf.Lerp (transform.localScale.y, yScale, t), Mathf.Lerp (transform.localScale.z, zScale * 2.5f, t * 5));
        xEuler = Mathf.Lerp (xEuler, 0f, t * 10);
        if (!hitHeroAlready) {
            ExecuteAttack ();
        }
        y = Mathf.Lerp (y, yHeight, t);
        attackCoolDown -= t;
        // After 0.33 s it returns to Moving with the follow-through and attack delay reset.
        if (attackCoolDown <= 0) {
            actionType = ActionType.Moving;
            actionCounter = 0.5f;
            attackFollowThrough = 1;
            attackDelayCounter = attackDelay;
        }
    }
    protected override void ExecuteAttack () {
        // A hit shows the splash in front of the ghost, stops further hits this lunge and makes it
        // visible and vulnerable.
        if (map.EnemyAttack (currentDamage, enemyAttackObject, 0, x, z, 1.25f, xI, zI, transform.eulerAngles.y, 45, EffectType.SlimeSplash, targetUnit)) {
            Vector2 s = Math.Point2OnCircle (transform.eulerAngles.y / 180 * Mathf.PI, radius + attackRange * 0.33f);
            effectsController.MakeEnemyAttackEffect (x + s.x, 1.2f, z + s.y, 0.6f, transform.eulerAngles.y, 0.6f, bloodColor * 2, EffectType.SlimeSplash);
            hitHeroAlready = true;
            if (bezerk && targetUnit.health <= 0) {
                ResetMorale ();
            }
            unitRenderer.enabled = true;
            invulnerable = false;
            // The next attack waits out the remaining phase time plus attackDelay.
            attackDelayCounter = actionCounter + counter + attackDelay;
        }
    }
    protected override void Update () {
        base.Update ();
        attackDelayCounter -= t;
        // Fades run only while transitioning: out at fadeSpeed, in at 4 per second (a quarter
        // second), and for dead ghosts out at 2 regardless of fadeSpeed. RGB is scaled by alpha
        // along with the alpha channel.
        if (transitioning) {
            if (health > 0) {
                if (invisible) {
                    alpha -= t * fadeSpeed;
                    if (alpha <= 0) {
                        alpha = 0f;
                        unitRenderer.enabled = false;
                        transitioning = false;
                    }
                    unitRenderer.material.SetColor ("_TintColor", new Color (fadeColor.r * alpha, fadeColor.g * alpha, fadeColor.b * alpha, alpha));
                } else {
                    alpha += t * 4f;
                    if (alpha >= 1) {
                        alpha = 1f;
                        // Full opacity swaps back to the shared material, after which the tint is
                        // no longer written.
                        RevertToSharedMaterial ();
                        effectsController.MakeSparkEvilParticles (x, y, z, 30, new Vector3 (xI, 0, zI));
                        transitioning = false;
                    } else {
                        unitRenderer.material.SetColor ("_TintColor", new Color (fadeColor.r * alpha, fadeColor.g * alpha, fadeColor.b * alpha, alpha));
                    }
                }
            } else {
                alpha -= t * 2;
                if (alpha <= 0) {
                    alpha = 0f;
                    unitRenderer.enabled = false;
                    transitioning = false;
                }
                unitRenderer.material.SetColor ("_TintColor", new Color (fadeColor.r * alpha, fadeColor.g * alpha, fadeColor.b * alpha, alpha));
            }
        }
    }
    /// <summary>
    /// Ghosts ignore bounces.
    /// </summary>
    public override void Bounce () {
    }
}
