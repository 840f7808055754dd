/*
 * Applies area, tile and projectile hits against the map's enemy list and hero, and answers
 * proximity queries about them. Nearly every method walks the enemies list with the same
 * cheap-to-expensive filter: skip invulnerable (and often inactive) enemies, reject by the
 * absolute x difference, then by the absolute z difference, and only then compare squared
 * distance. The instance fields enemyRadius, xDiff, zDiff, sqrDist and dist serve as shared
 * scratch space that every method here overwrites, so their values never carry meaning from one
 * call to the next. When an enemy's Damage call returns true, the loop steps i back so the enemy
 * that shifted into that index is still visited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Map : MonoBehaviour
{
    /// <summary>
    /// Deals falloff damage in a circle and returns whether any enemy was hit. Each enemy is tested
    /// against its own radius plus the blast radius, so large enemies are caught when only their
    /// edge overlaps. Enemies within minRadius of their own edge get full damageM; beyond that,
    /// damage fades linearly to zero at the combined radius. Example: radius 2, enemy radius 0.5,
    /// minRadius 0.5, dist 1.5: enemyRadius is 2.5, 1.5 exceeds 1.0, so the multiplier is damageM *
    /// (2.5 - 1.5) / 2.5 = 0.4 * damageM.
    /// </summary>
    public bool DamageAreaSplash(DamageObject damageObject, AttackObject attackObject, float x, float z, float radius, float minRadius, bool showEffect, bool useObjects) {
        // The effect colour follows the first matching damage kind in this order: ice, fire or
        // DOT, ethereal, poison, slow, weaken, then the plain default. The ground decal gets a
        // random rotation and spans 0.8 of the radius; the spark ring spans 0.4.
        if (showEffect) {
            if (damageObject.damageIce > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 0.6f, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0, 0.6f, 1, 0.5f), new Color(0, 0.1f, 1, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damageFire > 0 || damageObject.damageDOT > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(1, 0.3f, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(1, 0.5f, 0, 0.5f), new Color(1, 0, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damageEthereal > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0.5f, 0, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.5f, 0, 1, 0.5f), new Color(0.5f, 0, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damagePoison > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 1, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.4f, 1, 0.4f, 0.5f), new Color(0, 0.6f, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.slowM != 1) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 0.6f, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0, 0.6f, 1, 0.5f), new Color(0, 0, 1, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.weakenChance != 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0.5f, 0, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.5f, 0, 1, 0.5f), new Color(0, 0, 1, 0.5f), 0.33f, radius * 0.4f);
            } else {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(1, 0.85f, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(1, 0.85f, 0, 0.5f), new Color(1, 0.35f, 0, 0.5f), 0.33f, radius * 0.4f);
            }
        }

        // Set for every enemy inside the circle, whether or not its Damage call reports it
        // removed.
        bool hitSomething = false;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                // Combined reach: blast radius plus the enemy's body radius.
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                // Square rejection on x first, so the z difference and the square root are only
                // computed for nearby enemies.
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        // sqrDist > 0 excludes an enemy sitting exactly on the blast centre, which
                        // would otherwise give a zero direction vector.
                        if (this.sqrDist > 0 && this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            this.dist = Mathf.Sqrt(this.sqrDist);
                            if (this.dist > enemies[i].radius + minRadius) {
                                // The fifth argument is the enemy's position as a fraction of the
                                // combined radius (0.6 in the header example), and the last is the
                                // faded damage multiplier.
                                if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, this.dist / this.enemyRadius, 0, 0, 0, damageObject, attackObject, damageObject.damageM * (this.enemyRadius - this.dist) / this.enemyRadius)) {
                                    // A true return is treated as the enemy having left the list,
                                    // so the index is revisited.
                                    i--;
                                }
                            } else {
                                // Inner zone: the enemy overlaps the minRadius core, so it takes
                                // the full multiplier and a fixed 0.1 distance fraction.
                                if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, 0.1f, 0, 0, 0, damageObject, attackObject, damageObject.damageM)) {
                                    i--;
                                }
                            }
                            hitSomething = true;
                        }
                    }
                }
            }
        }

        // Usable objects are checked with a smaller radius, 0.7 of the blast.
        if (useObjects) {
            this.CheckUsablesAreaDamage(x, z, radius * 0.7f);
        }

        return hitSomething;
    }

    /// <summary>
    /// Poisons every active, non-invulnerable enemy inside the circle, scaled by closeness: 1 at
    /// the centre, falling linearly to 0 at the combined radius. Example: enemyRadius 2, dist 0.5
    /// gives (2 - 0.5) / 2 = 0.75. Unlike the damage methods, no i adjustment is made because
    /// Poison's result is not used. An enemy exactly at the centre is skipped by the sqrDist &gt; 0
    /// test.
    /// </summary>
    public void PoisonArea(DamageObject damageObject, AttackObject attackObject, float x, float z, float radius, bool showEffect, bool useObjects) {
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist > 0 && this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            this.dist = Mathf.Sqrt(this.sqrDist);
                            enemies[i].Poison(damageObject, attackObject, (this.enemyRadius - this.dist) / this.enemyRadius);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts every entry in the list, including inactive and invulnerable enemies.
    /// </summary>
    public int GetEnemiesCount() {
        return this.enemies.Count;
    }

    /// <summary>
    /// Counts active, non-invulnerable enemies whose centres fall inside an axis-aligned box with
    /// half-widths maxXDist and maxZDist. Enemy body size plays no part in the test.
    /// </summary>
    public int GetNearbyEnemiesCount(float x, float z, float maxXDist, float maxZDist) {
        int count = 0;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                // Box test on the enemy centre only; the enemyRadius value computed above is not
                // used here.
                if (Mathf.Abs(this.xDiff) < maxXDist) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < maxZDist) {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Counts active, non-invulnerable enemies whose bodies overlap the circle, using the same
    /// combined-radius test as DamageAreaSplash, so an enemy exactly at the centre is not counted.
    /// </summary>
    public int GetNearbyEnemiesCount(float x, float z, float radius) {
        int count = 0;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist > 0f && this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            count++;
                        }
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Returns true as soon as one active, non-invulnerable enemy centre lies inside the square of
    /// half-width radius around the point. It uses no circle check and ignores enemy size, so the
    /// reach is wider along the diagonals than a true radius.
    /// </summary>
    public bool IsEnemyWithin(float x, float z, float radius) {
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < radius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < radius) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Hits every active, non-invulnerable enemy whose body overlaps the circle with the same
    /// strength: the distance fraction and the damage multiplier are both fixed at 1, so an enemy
    /// at the edge is hit as hard as one at the centre. The effects and the usable-object check
    /// match DamageAreaSplash.
    /// </summary>
    public bool DamageAreaFull(DamageObject damageObject, AttackObject attackObject, float x, float z, float radius, bool showEffect, bool useObjects) {
        if (showEffect) {
            if (damageObject.damageIce > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 0.6f, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0, 0.6f, 1, 0.5f), new Color(0, 0.1f, 1, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damageFire > 0 || damageObject.damageDOT > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(1, 0.3f, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(1, 0.5f, 0, 0.5f), new Color(1, 0, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damageEthereal > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0.5f, 0, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.5f, 0, 1, 0.5f), new Color(0.5f, 0, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.damagePoison > 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 1, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.4f, 1, 0.4f, 0.5f), new Color(0, 0.6f, 0, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.slowM != 1) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0, 0.6f, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0, 0.6f, 1, 0.5f), new Color(0, 0, 1, 0.5f), 0.33f, radius * 0.4f);
            } else if (damageObject.weakenChance != 0) {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(0.5f, 0, 1, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(0.5f, 0, 1, 0.5f), new Color(0, 0, 1, 0.5f), 0.33f, radius * 0.4f);
            } else {
                this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius * 0.8f, new Color(1, 0.85f, 0, 0.5f));
                this.effectsController.MakeSparkRing(x, 0, z, new Color(1, 0.85f, 0, 0.5f), new Color(1, 0.35f, 0, 0.5f), 0.33f, radius * 0.4f);
            }
        }

        bool hitSomething = false;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist > 0 && this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            // Passing 1 for both the distance fraction and the multiplier removes
                            // any falloff.
                            if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, 1, 0, 0, 0, damageObject, attackObject, 1)) {
                                i--;
                            }
                            hitSomething = true;
                        }
                    }
                }
            }
        }

        if (useObjects) {
            this.CheckUsablesAreaDamage(x, z, radius * 0.7f);
        }

        return hitSomething;
    }

    /// <summary>
    /// Deals integer damage in a circle to non-invulnerable enemies no heavier than maxWeight; it
    /// does not check gameObject.active. Damage is damage times dist / enemyRadius, rounded up, so
    /// it grows from the centre outward. Example: damage 10, enemyRadius 2, dist 1 gives ceil(10 *
    /// 0.5) = 5. An enemy exactly at the centre gets 0 and is skipped. The Damage result is not
    /// used, so the index is never stepped back here.
    /// </summary>
    public void DamageArea(int damage, AttackObject attackObject, float x, float z, float radius, float maxWeight, bool showEffect) {
        if (showEffect) {
            this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius, new Color(1, 0.6f, 0, 0.5f));
        }
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable && enemies[i].weight <= maxWeight) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        // No sqrDist > 0 guard here; the zero-distance case is dropped instead by
                        // damageAmount being 0.
                        if (this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            float distRatio = Mathf.Sqrt(this.sqrDist) / this.enemyRadius;
                            int damageAmount = (int)Mathf.Ceil((float)(damage * distRatio));
                            if (damageAmount > 0) {
                                // The last two arguments are the offset scaled by the distance
                                // fraction and by 5, so the push grows toward the edge along with
                                // the damage.
                                enemies[i].Damage(damageAmount, attackObject, (this.xDiff * distRatio) * 5, (this.zDiff * distRatio) * 5);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same circle and damage rule as the DamageArea overload above, but the weight limit is
    /// replaced by skipping any enemy flagged as hovering.
    /// </summary>
    public void DamageAreaAvoidHovering(int damage, AttackObject attackObject, float x, float z, float radius, bool showEffect) {
        if (showEffect) {
            this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius, new Color(1, 0.6f, 0, 0.5f));
        }
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable && !enemies[i].isHovering) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            float distRatio = Mathf.Sqrt(this.sqrDist) / this.enemyRadius;
                            // Rounded up, so any enemy off the centre takes at least 1 whenever
                            // damage is positive.
                            int damageAmount = (int)Mathf.Ceil((float)(damage * distRatio));
                            if (damageAmount > 0) {
                                enemies[i].Damage(damageAmount, attackObject, (this.xDiff * distRatio) * 5, (this.zDiff * distRatio) * 5);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Circle damage like the first DamageArea overload, plus knockback for survivors. Enemies for
    /// which Damage returns true are treated as removed and the index is revisited; others are
    /// knocked back with knkForce divided by their weight, along the unit vector from the centre.
    /// </summary>
    public void DamageArea(int damage, AttackObject attackObject, float x, float z, float radius, float maxWeight, float knkForce, bool makeGroundEffect) {
        if (makeGroundEffect) {
            this.effectsController.MakeGroundDamage(x, z, (UnityEngine.Random.value * 360), radius, new Color(1, 0.6f, 0, 0.5f));
        }
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable && enemies[i].weight <= maxWeight) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            this.dist = Mathf.Sqrt(this.sqrDist);
                            float distRatio = this.dist / this.enemyRadius;
                            int damageAmount = (int)Mathf.Ceil((float)(damage * distRatio));
                            // The dist = 0 case yields damageAmount 0 and stops here, so the
                            // division by dist in the knockback below is never reached with zero.
                            if (damageAmount > 0) {
                                if (enemies[i].Damage(damageAmount, attackObject, (this.xDiff * distRatio) * 5, (this.zDiff * distRatio) * 5)) {
                                    i--;
                                } else {
                                    // Heavier enemies move less: knkForce 6 on weight 2 gives 3.
                                    // The third and fourth arguments form the unit direction away
                                    // from the blast.
                                    enemies[i].KnockBack(knkForce / enemies[i].weight, this.xDiff / this.dist, this.zDiff / this.dist, this.xDiff, this.zDiff, distRatio, radius, 0);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Damages every non-invulnerable enemy for twice its current health with an attack of
    /// ElementType.None, stepping the index back for each one that Damage reports as removed.
    /// </summary>
    public void KillAllEnemies() {
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable && enemies[i].Damage(enemies[i].health * 2, new AttackObject(0, ElementType.None, 0), 0, 0)) {
                i--;
            }
        }
    }

    /// <summary>
    /// Delegates to CheckUsablesDamage with no position, so usable objects are triggered map-wide.
    /// </summary>
    public void UseAllObjects() {
        this.CheckUsablesDamage();
    }

    /// <summary>
    /// Applies damage to everything in an axis-aligned rectangle, with xRadius and zRadius as
    /// separate half-extents. Enemies are tested on each axis against their body radius plus that
    /// axis's extent, with no circle check and no active check. The hero is then tested with a
    /// fixed 0.2 body half-width and takes the separate damageObjectHero.
    /// </summary>
    public void DamageTiles(float x, float z, float xRadius, float zRadius, DamageObject damageObject, DamageObject damageObjectHero, AttackObject attackObject) {
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + xRadius;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.enemyRadius = enemies[i].radius + zRadius;
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        // The multiplier is 1.5 only when increasedTrapDamage is set and the
                        // attack id is -5; otherwise it is 1. xRadius is passed in the
                        // distance-fraction slot.
                        if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, xRadius, 0, 0, 0, damageObject, attackObject, this.increasedTrapDamage && attackObject.id == -5 ? 1.5f : 1f)) {
                            i--;
                        }
                    }
                }
            }
        }
        if (!hero.invulnerable) {
            float heroRadius = 0.2f + xRadius;
            // For the hero, xDiff and zDiff hold absolute distances, so the hero's Damage receives
            // unsigned offsets, unlike the enemy calls above. The field angle supplies the hit
            // angle.
            this.xDiff = Mathf.Abs((float)(hero.x - x));
            if (this.xDiff < heroRadius) {
                heroRadius = 0.2f + zRadius;
                this.zDiff = Mathf.Abs((float)(hero.z - z));
                if (this.zDiff < heroRadius) {
                    hero.Damage(x, z, this.xDiff, this.zDiff, xRadius, 0, 0, this.angle, damageObjectHero, attackObject, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Removes everything in an axis-aligned rectangle, using the same per-axis test as DamageTiles
    /// but with no invulnerable or active check. Each enemy takes its max health plus 2 through
    /// DamageSimple, which exceeds full health. If damageHero is set, a hero inside the rectangle
    /// (0.2 half-width) goes straight to Death with no damage step.
    /// </summary>
    public void KillTiles(float x, float z, float xRadius, float zRadius, bool damageHero, bool useObjects) {
        for (int i = 0; i < enemies.Count; i++) {
            this.enemyRadius = enemies[i].radius + xRadius;
            this.xDiff = enemies[i].x - x;
            if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                this.enemyRadius = enemies[i].radius + zRadius;
                this.zDiff = enemies[i].z - z;
                // The && short-circuits, so DamageSimple runs only for enemies inside the z range;
                // a true return steps the index back.
                if (Mathf.Abs(this.zDiff) < this.enemyRadius && enemies[i].DamageSimple(enemies[i].maxHealth + 2)) {
                    i--;
                }
            }
        }
        if (damageHero) {
            float heroRadius = 0.2f + xRadius;
            this.xDiff = Mathf.Abs((float)(hero.x - x));
            if (this.xDiff < heroRadius) {
                heroRadius = 0.2f + zRadius;
                this.zDiff = Mathf.Abs((float)(hero.z - z));
                if (this.zDiff < heroRadius) {
                    hero.Death();
                }
            }
        }
        if (useObjects) {
            // The usable-object radius is the mean extent times 0.8. Example: xRadius 1 and
            // zRadius 2 give 3 * 0.4 = 1.2.
            this.CheckUsablesAreaDamage(x, z, (xRadius + zRadius) * 0.4f);
        }
    }

    /// <summary>
    /// Damages one enemy picked at random by a fixed amount. The null and empty checks matter
    /// because the int overload of Random.Range excludes its upper bound and would otherwise index
    /// an empty list.
    /// </summary>
    public void KillSomething() {
        if (enemies != null && enemies.Count > 0) {
            enemies[UnityEngine.Random.Range(0, enemies.Count)].DamageSimple(0x3e7);
        }
    }

    /// <summary>
    /// Instantly kills living, non-invulnerable enemies in a circle and, if asked, the hero. The
    /// enemy body radius is shrunk to 85% before adding range, so enemies must overlap a bit more
    /// deeply than in the damage methods. Example: body radius 1, range 2 gives enemyRadius 2.85.
    /// </summary>
    public bool Kill(float x, float z, float range, bool damageHero, bool useObjects) {
        bool hitSomething = false;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].health > 0 && !enemies[i].invulnerable) {
                this.enemyRadius = (enemies[i].radius * 0.85f) + range;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                        if (this.sqrDist < (this.enemyRadius * this.enemyRadius)) {
                            // Max health plus 2 exceeds any remaining health, so the call is
                            // always a killing blow in terms of amount.
                            if (enemies[i].DamageSimple(enemies[i].maxHealth + 2)) {
                                i--;
                            }
                            hitSomething = true;
                        }
                    }
                }
            }
        }
        // The hero is tested against range alone, with no body radius added.
        if (damageHero && hero.health > 0) {
            float heroRange = range;
            this.xDiff = Mathf.Abs((float)(hero.x - x));
            if (this.xDiff < heroRange) {
                this.zDiff = Mathf.Abs((float)(hero.z - z));
                if (this.zDiff < heroRange) {
                    this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                    if (this.sqrDist < (heroRange * heroRange)) {
                        // Health is zeroed before Death so code that reads hero.health afterwards
                        // sees a dead hero.
                        hero.health = 0;
                        hero.Death();
                    }
                    hitSomething = true;
                }
            }
        }
        if (useObjects) {
            this.CheckUsablesAreaDamage(x, z, range);
        }
        return hitSomething;
    }

    /// <summary>
    /// Calls Bounce on every non-invulnerable enemy inside a rectangle whose half-extents are rows
    /// and collumns plus 1, widened by 60% of the enemy's radius. The truncated centre is also
    /// stored in the row and collumn fields as a side effect.
    /// </summary>
    public void BounceTiles(float x, float z, int rows, int collumns) {
        this.row = (int)x;
        this.collumn = (int)z;
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable) {
                // Example: body radius 0.5, rows 2 gives x reach 0.3 + 2 + 1 = 3.3.
                this.enemyRadius = (enemies[i].radius * 0.6f) + rows + 1;
                this.xDiff = enemies[i].x - x;
                if (Mathf.Abs(this.xDiff) < this.enemyRadius) {
                    this.enemyRadius = (enemies[i].radius * 0.6f) + collumns + 1;
                    this.zDiff = enemies[i].z - z;
                    if (Mathf.Abs(this.zDiff) < this.enemyRadius) {
                        enemies[i].Bounce();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the hero away from a point when its body overlaps the circle. Each axis of the offset
    /// is multiplied by force / dist, clamped to [0.1, force]. Example: force 2, dist 4 gives 0.5,
    /// a push of length 4 * 0.5 = 2; dist 0.5 gives 4, clamped to 2, so length 1. For dist between
    /// 1 and force / 0.1 the push length equals force. At dist 0 the offset itself is zero, so the
    /// push is zero.
    /// </summary>
    public void PushHero(float x, float z, float radius, float force) {
        float pushRadius = hero.radius + radius;
        this.xDiff = hero.x - x;
        if (Mathf.Abs(this.xDiff) < pushRadius) {
            this.zDiff = hero.z - z;
            if (Mathf.Abs(this.zDiff) < pushRadius) {
                this.sqrDist = (this.xDiff * this.xDiff) + (this.zDiff * this.zDiff);
                if (this.sqrDist < (pushRadius * pushRadius)) {
                    this.dist = Mathf.Sqrt(this.sqrDist);
                    hero.Push(this.xDiff * Mathf.Clamp(force / this.dist, 0.1f, force), this.zDiff * Mathf.Clamp(force / this.dist, 0.1f, force));
                }
            }
        }
    }

    /// <summary>
    /// Single-target projectile hit: damages the first overlapping enemy not already in alreadyHit
    /// and returns true at once. The index is added to alreadyHit so later calls for the same
    /// projectile skip that enemy, and xHit and zHit receive the struck enemy's position. Returns
    /// false if nothing overlaps.
    /// </summary>
    public bool CheckProjectileCollisionsWithEnemies(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ref float xHit, ref float zHit, ref List<int> alreadyHit, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM) {
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                // xDiff and zDiff are stored as absolute values here, so the Damage call below
                // receives unsigned offsets rather than the signed ones the area methods pass.
                this.xDiff = Mathf.Abs((float)(enemies[i].x - x));
                if (this.xDiff < this.enemyRadius) {
                    this.zDiff = Mathf.Abs((float)(enemies[i].z - z));
                    if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius) && !alreadyHit.Contains(i)) {
                        alreadyHit.Add(i);
                        this.effectsController.MakeEnemyAttackEffect(enemies[i].x, y, enemies[i].z, 0.6f, angle, 0.33f, Color.white, EffectType.Smash);
                        xHit = enemies[i].x;
                        zHit = enemies[i].z;
                        // Because the method returns on the next line, stepping i back has no
                        // effect on this loop.
                        if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, damageM)) {
                            i--;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Detects every overlapping enemy not yet in alreadyHit, records them and plays a hit effect
    /// on each, but deals no damage itself. xHit and zHit end up holding the last enemy found in
    /// list order, and the result says whether anything new was touched.
    /// </summary>
    public bool CheckProjectileCollisionsWithEnemiesSplash(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ref float xHit, ref float zHit, ref List<int> alreadyHit, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM) {
        bool hitSomething = false;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = Mathf.Abs((float)(enemies[i].x - x));
                if (this.xDiff < this.enemyRadius) {
                    this.zDiff = Mathf.Abs((float)(enemies[i].z - z));
                    if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius) && !alreadyHit.Contains(i)) {
                        alreadyHit.Add(i);
                        this.effectsController.MakeEnemyAttackEffect(enemies[i].x, y, enemies[i].z, 0.6f, angle, 0.33f, Color.white, EffectType.Smash);
                        xHit = enemies[i].x;
                        zHit = enemies[i].z;
                        hitSomething = true;
                    }
                }
            }
        }
        return hitSomething;
    }

    /// <summary>
    /// Piercing hit: damages every overlapping enemy not yet in alreadyHit in one pass, unlike the
    /// single-target check which stops at the first. Each hit spawns a spark ring at the projectile
    /// and an upward line of particles at the enemy, both in sparkColor.
    /// </summary>
    public bool CheckMightyArrowCollisionsWithEnemies(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ref List<int> alreadyHit, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM, Color sparkColor) {
        bool hitSomething = false;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = Mathf.Abs((float)(enemies[i].x - x));
                if (this.xDiff < this.enemyRadius) {
                    this.zDiff = Mathf.Abs((float)(enemies[i].z - z));
                    if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius) && !alreadyHit.Contains(i)) {
                        alreadyHit.Add(i);
                        this.effectsController.MakeSparkRing(x, y, z, sparkColor, sparkColor, 0.18f, 0.3f);
                        this.effectsController.MakeLineParticles(enemies[i].x, y, enemies[i].z, 0.3f, Vector3.up * 7f, 15, 0.3f, 0.3f, 5, sparkColor);
                        if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, damageM)) {
                            // Unlike the single-target versions the loop continues, so the step
                            // back matters here for visiting the enemy that shifts into this
                            // index.
                            i--;
                        }
                        hitSomething = true;
                    }
                }
            }
        }
        return hitSomething;
    }

    /// <summary>
    /// Tests one given unit rather than the enemy list. A null or invulnerable target returns false
    /// without touching xHit or zHit. There is no hit-history list, so repeated calls can strike
    /// the same unit again.
    /// </summary>
    public bool CheckProjectileCollisionsWithUnit(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ref float xHit, ref float zHit, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM, Unit targetUnit) {
        if ((targetUnit != null) && !targetUnit.invulnerable) {
            this.enemyRadius = targetUnit.radius + radius;
            this.xDiff = Mathf.Abs((float)(targetUnit.x - x));
            if (this.xDiff < this.enemyRadius) {
                this.zDiff = Mathf.Abs((float)(targetUnit.z - z));
                if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius)) {
                    this.effectsController.MakeEnemyAttackEffect(targetUnit.x, y, targetUnit.z, 0.6f, angle, 0.33f, Color.white, EffectType.Smash);
                    xHit = targetUnit.x;
                    zHit = targetUnit.z;
                    targetUnit.Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, damageM);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same single-target logic as the first CheckProjectileCollisionsWithEnemies, differing only
    /// in the hit effect, which is a light blue SmashColourless effect instead of the white Smash.
    /// </summary>
    public bool CheckProjectileCollisionsWithEnemiesIcy(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ref float xHit, ref float zHit, ref List<int> alreadyHit, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM) {
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i].gameObject.active && !enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = Mathf.Abs((float)(enemies[i].x - x));
                if (this.xDiff < this.enemyRadius) {
                    this.zDiff = Mathf.Abs((float)(enemies[i].z - z));
                    if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius) && !alreadyHit.Contains(i)) {
                        alreadyHit.Add(i);
                        this.effectsController.MakeEnemyAttackEffect(enemies[i].x, y, enemies[i].z, 0.6f, angle, 0.33f, new Color(0.2f, 0.7f, 1, 1), EffectType.SmashColourless);
                        xHit = enemies[i].x;
                        zHit = enemies[i].z;
                        if (enemies[i].Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, damageM)) {
                            i--;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Single-target hit with no alreadyHit list and no xHit or zHit output, so nothing prevents
    /// the same enemy being struck on later calls. It skips the active check and applies the same
    /// 1.5 multiplier as DamageTiles when increasedTrapDamage is set and the attack id is -5. The
    /// Damage result is ignored because the method returns immediately.
    /// </summary>
    public bool CheckProjectileCollisionsWithEnemies(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject, float damageM) {
        for (int i = 0; i < enemies.Count; i++) {
            if (!enemies[i].invulnerable) {
                this.enemyRadius = enemies[i].radius + radius;
                this.xDiff = Mathf.Abs((float)(enemies[i].x - x));
                if (this.xDiff < this.enemyRadius) {
                    this.zDiff = Mathf.Abs((float)(enemies[i].z - z));
                    if (this.zDiff < this.enemyRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (this.enemyRadius * this.enemyRadius)) {
                        this.effectsController.MakeEnemyAttackEffect(enemies[i].x, y, enemies[i].z, 0.6f, angle, 0.33f, Color.white, EffectType.Smash);
                        enemies[i].Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, this.increasedTrapDamage && attackObject.id == -5 ? damageM * 1.5f : damageM);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Projectile test against the hero using a fixed body radius of 0.35 plus the projectile
    /// radius, at a multiplier of 1. Returns false immediately if the hero is invulnerable.
    /// </summary>
    public bool CheckProjectileCollisionsWithHero(float x, float y, float z, float xSpeed, float zSpeed, float radius, float angle, ProjectileInfo info, DamageObject damageObject, AttackObject attackObject) {
        if (!hero.invulnerable) {
            float hitRadius = 0.35f + radius;
            this.xDiff = Mathf.Abs((float)(hero.x - x));
            if (this.xDiff < hitRadius) {
                this.zDiff = Mathf.Abs((float)(hero.z - z));
                if (this.zDiff < hitRadius && ((this.xDiff * this.xDiff) + (this.zDiff * this.zDiff)) < (hitRadius * hitRadius)) {
                    this.effectsController.MakeEnemyAttackEffect(hero.x, y, hero.z, 0.6f, angle, 0.33f, Color.white, EffectType.Smash);
                    hero.Damage(x, z, this.xDiff, this.zDiff, radius, xSpeed, zSpeed, angle, damageObject, attackObject, 1f);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Coordinates are truncated to tile indices; any value that truncates to zero or below returns
    /// false without reading the array.
    /// </summary>
    public bool IsTileOpen(float x, float z) {
        if (((int)x > 0) && ((int)z > 0)) {
            return tiles[(int)x, (int)z].IsOpen();
        }
        return false;
    }

    /// <summary>
    /// Same index rule as IsTileOpen, but returns the tile's ground flag instead.
    /// </summary>
    public bool IsTileGround(float x, float z) {
        if (((int)x > 0) && ((int)z > 0)) {
            return tiles[(int)x, (int)z].ground;
        }
        return false;
    }
}
