/*
 * A hopping minion that waits on the ground for a short delay, then leaps toward a point near its
 * target, sometimes flipping in the air, or lunges when in range. CalculateMovement applies
 * gravity first, then ThinkMovement launches a hop only when grounded and not rising, then
 * AnimateMovement squashes or spins the model. The root transform carries yaw while the child
 * actualObject carries pitch, so flips spin the model without tilting the root. Materials are read
 * and written on the child's renderer.
 */
using UnityEngine;

[AddComponentMenu ("Enemies/Gremlin")]
public class Gremlin : Minion {
    /// <summary>
    /// Seconds spent on the ground between hops.
    /// </summary>
    private float bounceDelay = 0.2f;
    private float bounceDelayCounter = 0.2f;
    private float rI;
    private bool spin;
    public Transform actualObject;
    public Transform spikeBall;
    /// <summary>
    /// Weight while grounded; hops use 0.6.
    /// </summary>
    public float weightActual = 0.9f;
    protected override void AssignSharedMaterial () {
        sharedMaterial = actualObject.renderer.sharedMaterial;
    }
    protected override void RevertToSharedMaterial () {
        actualObject.renderer.sharedMaterial = sharedMaterial;
    }
    public override void IncreaseSpeed (float m) {
        // Scales base speed by a random factor between 0.8m and 0.9m, so for m 1 the speed is
        // 80–90% of base.
        movementSpeed = baseMovementSpeed * (m * 0.8f + m * 0.1f * Random.value);
    }
    public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm) {
        return base.Restart (p, heroPoint, sPoint, swarm);
    }
    protected override void AnimateAngle () {
        if (actionType == ActionType.Moving) {
            float oXA = xEuler;
            // Root yaw eases toward yEuler at rate 10 rather than snapping.
            float A = Mathf.LerpAngle (transform.eulerAngles.y, yEuler, t * 10);
            transform.eulerAngles = new Vector3 (0, A, zEuler);
            actualObject.localEulerAngles = new Vector3 (xEuler, 0, 0);
        } else if (actionType == ActionType.Attacking) {
            // While attacking, the child is kept level and the root is pitched instead.
            actualObject.localEulerAngles = new Vector3 (0, 0, 0);
            if (actionCounter > 0) {
                float tA = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
                yEuler = Mathf.LerpAngle (transform.eulerAngles.y, tA, t * 13);
                transform.eulerAngles = new Vector3 (xEuler, yEuler, zEuler);
            } else {
                transform.eulerAngles = new Vector3 (xEuler, transform.eulerAngles.y, zEuler);
            }
        }
    }
    protected override void AnimateAngleLurk () {
        float oXA = xEuler;
        float A = Mathf.LerpAngle (transform.eulerAngles.y, yEuler, t * 10);
        transform.eulerAngles = new Vector3 (0, A, zEuler);
        actualObject.localEulerAngles = new Vector3 (xEuler, 0, 0);
    }
    protected override void AnimatePanicAngle () {
        float oXA = xEuler;
        float A = Mathf.LerpAngle (transform.eulerAngles.y, yEuler, t * 10);
        transform.eulerAngles = new Vector3 (0, A, zEuler);
        actualObject.localEulerAngles = new Vector3 (xEuler, 0, 0);
    }

    protected override void RunHurtMovement () {
        // Skids to a stop at rate 4. If airborne it falls with gravity 80 and pitch follows
        // vertical speed; landing resets the attack delay and returns to Moving.
        xI *= (1 - t * 4);
        zI *= (1 - t * 4);
        actionCounter -= t * speedM;
        if (actionCounter <= 0) {
            actionType = ActionType.Moving;
        }
        if (animationSqueeze) {
            AnimateHurt ();
        }
        RunMovement ();
        if (y > yHeight) {
            yI -= 80 * t;
            y += yI * t;
            if (y <= yHeight) {
                yI = 0;
                y = yHeight;
                attackDelayCounter = attackDelay;
                actionType = ActionType.Moving;
            }
            xEuler = -0.5f * yI;
        }
    }
	protected override void ThinkMovement () {
        if (y <= yHeight && yI <= 0) {
            // Waits on the ground with the bounce timer scaled by speedM. Below a speedM of 0.95
            // it never hops.
            if (bounceDelayCounter > 0 || speedM < 0.95f) {
                weight = weightActual;
                xEuler = 0;
                bounceDelayCounter -= t * speedM;
            } else {
                bounceDelayCounter = bounceDelay;
                y = yHeight;
                weight = 0.6f;
                if (targetingUnit) {
                    xDiff = targetUnit.x - x;
                    zDiff = targetUnit.z - z;
                    dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                    // In range with the delay spent, it attacks instead of hopping.
                    if (dist < attackRange && attackDelayCounter <= 0) {
                        Attack ();
                        return;
                    }
                    if (dist > 0) {
                        // Aims at a point 0.6·attackRange short of the target.
                        xTarget = targetUnit.x - xDiff / dist * (attackRange * 0.6f);
                        zTarget = targetUnit.z - zDiff / dist * (attackRange * 0.6f);
                    } else {
                        xTarget = targetUnit.x + Random.value;
                        zTarget = targetUnit.z + Random.value;
                    }
                    xDiff = xTarget - x;
                    zDiff = zTarget - z;
                    dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                    // Hop speed is capped at movementSpeed. For a closer point the velocity equals
                    // the remaining distance; for example, 2 units away with speed 5 gives
                    // velocity 2.
                    if (dist > movementSpeed) {
                        xI = xDiff / dist * movementSpeed;
                        zI = zDiff / dist * movementSpeed;
                    } else {
                        xI = xDiff;
                        zI = zDiff;
                    }
                    yEuler = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
                } else {
                    xDiff = targetUnit.x - targetPoint.x;
                    zDiff = targetUnit.z - targetPoint.z;
                    xTarget = targetPoint.x;
                    zTarget = targetPoint.z;
                    xDiff = xTarget  - x;
                    zDiff = zTarget - z;
                    dist = Mathf.Sqrt (xDiff * xDiff + zDiff * zDiff);
                    if (dist > movementSpeed) {
                        xI = xDiff / dist * movementSpeed;
                        zI = zDiff / dist * movementSpeed;
                    } else {
                        xI = xDiff;
                        zI = zDiff;
                    }
                    yEuler = (Math.GetAngle (-xDiff, zDiff) / Mathf.PI) * 180f - 90f;
                }
                rI = 0;
                // Launch speed is 8 to 11.5, so with gravity 30 a hop lasts about 0.53–0.77 s.
                yI = 8 + Random.value * 3.5f;
                PlaySound (SoundType.Move);
                // The flip rate is 200·(15 − yI): 1400 degrees per second at yI 8 and 700 at 11.5,
                // so lower hops spin faster.
                rI = 200f * (15 - yI);
                // Half the hops flip.
                if (Random.value > 0.5f) {
                    spin = true;
                } else {
                    spin = false;
                }
            }
        }
    }
    protected override void AnimateMovement () {
        if (y <= yHeight && yI <= 0) {
            // Ground friction at rate 3.
            xI *= (1 - t * 3);
            zI *= (1 - t * 3);
            if (bounceDelayCounter > 0) {
                // While waiting, m is 0 at both ends of the wait and 1 midway. Width goes from
                // 1.176 to 1.526 times base while height drops from 1.25 to 0.75.
                float m = Math.Sin (bounceDelayCounter / bounceDelay * Mathf.PI);
                transform.localScale = new Vector3 (xScale * (1.176f + m * 0.35f), yScale * (1.25f - m * 0.5f), zScale * (1.175f + m * 0.35f));
            }
        } else {
            // Flips only near the apex and on the way down (yI under 3.5). It spins at rI while yI
            // is above 0.2, then eases xEuler toward 360 at rate 6 to finish the turn.
            if (yI < 3.5f && spin) {
                if (yI > 0.2f) {
                    xEuler += rI * t;
                } else {
                    if (xEuler < 180) {

                    }
                    xEuler = xEuler * (1 - t * 6) + 360 * t * 6;
                }
            } else {

            }
            if (y < 1) {
                // Below height 1 the body stretches with height: base size at y 0.5, and 0.9 width
                // and 1.25 height times base at y 0.
                transform.localScale = new Vector3 (xScale * (1 + (y - 0.5f) * 0.2f), yScale * (1 + (0.5f - y) * 0.5f), zScale * (1 + (y - 0.5f) * 0.2f));
            }
        }
    }
    protected override void AnimateAirTime () {
        if (y > yHeight || yI > 0) {
            // Gravity 30, clamped at yHeight.
            yI -= 30 * t;
            y += yI * t;
            if (y <= yHeight) {
                y = yHeight;
            }
        }
    }
    protected override void CalculateMovement () {
        AnimateAirTime ();
        ThinkMovement ();
        AnimateMovement ();
    }
    protected override void CalculatePanicMovement () {
        AnimateAirTime ();
        ThinkMovement ();
        AnimateMovement ();
    }
    protected override void AnimateAttackAnticipation () {
        float m = actionCounter / attackTime;
        float ma = Math.Sin (m * m * m * Mathf.PI);
        // The wind-up blends scale from base at m 1 to (1.3, 1, 0.9) times base at m 0, and pitch
        // toward -25 degrees.
        transform.localScale = new Vector3 (xScale * m + xScale * 1.3f * (1 - m), yScale * m + yScale * 1f * (1 - m), zScale * m + zScale * 0.9f * (1 - m));
        xEuler = xEuler * m + -25f * (1 - m);
    }
    protected override void AnimateAttack () {
        transform.localScale = new Vector3 (xScale * 1.13f, yScale * 0.93f, zScale * 1.65f);
        // Lunges at 2.2 times movementSpeed along the facing and launches upward at 16.
        Vector2 s = Math.Point2OnCircle (transform.eulerAngles.y / 180 * Mathf.PI, movementSpeed);
        xI = s.x * 2.2f;
        zI = s.y * 2.2f;
        yI = 16;
        y += yScale * 0.1f;
    }
    protected override void ExecuteAttack () {
        // Deals a fixed 2 damage instead of currentDamage, with a reach of two thirds of
        // attackRange.
        if (map.EnemyAttack (2, enemyAttackObject, 0, x, z, attackRange * 0.667f, xI, zI, transform.eulerAngles.y, 25, EffectType.SlimeSplash, targetUnit)) {
            Vector2 s = Math.Point2OnCircle (transform.eulerAngles.y / 180 * Mathf.PI, radius + attackRange * 0.33f);
            effectsController.MakeEnemyAttackEffect (x + s.x, 1.2f, z + s.y, 0.6f, transform.eulerAngles.y, 0.6f, bloodColor * 2, EffectType.SlimeSplash);
        }
    }
    protected override void AnimateAttackCoolDown () {
        // Scale eases toward 1.2 times base at rate 2.
        transform.localScale = new Vector3 (transform.localScale.x * (1 - t * 2) + xScale * 1.2f * t * 2, transform.localScale.y * (1 - t * 2) + yScale * 1.2f * t * 2, transform.localScale.z * (1 - t * 2) + zScale * 1.2f * t * 2);
        weight = weightActual;
        if (y > yHeight) {
            yI -= 80 * t;
            y += yI * t;
            if (y <= yHeight) {
                yI = 0;
                y = yHeight;
                attackDelayCounter = attackDelay;
                actionType = ActionType.Moving;
            }
            // Pitch follows vertical speed: -52 degrees at the launch speed of 16, level at -10.
            xEuler = -2 * yI - 20;
        } else if (yI <= 0) {
            y = yHeight;
            attackDelayCounter = attackDelay;
            actionType = ActionType.Moving;
            xI *= (1f - t * 10);
            zI *= (1f - t * 10);
        }
    }
    protected override void TurnToIce () {

        // The ice material goes on the child's renderer, where the model lives.
        actualObject.renderer.sharedMaterial = effectsController.GetIceMaterial ();
        slowDownM = 0f;
        frozen = true;
    }
    protected override void Gib () {
        // Slime bursts upward at 6.5 plus up to 3 more from rising speed. Gibs appear only if a
        // free holder exists, but the unit is deactivated either way.
        effectsController.MakeSlimeParticles (x, y + 0.4f, z, 0.4f, Vector3.up * (6.5f + Mathf.Clamp (yI * 0.3f, 0f, 3f)), 2f, 16, bloodColor);
        GibHolder g = effectsController.FindInactiveGibHolder ();
        if (g != null) {
            g.Restart (gibs, transform.position, transform.localScale, transform.rotation, actualObject.renderer.sharedMaterial, 1f, xI * 0.2f, zI * 0.2f, 200f);
        }
        Deactivate ();
    }
}
