/*
 * A ground ring effect placed with a position, a charge and an element. It grows into place,
 * regularly damages the area and energizes the hero, reduces damage passed to AbsorbDamage from a
 * pool that refills, and then fades and hides itself. Awake caches the ring materials and
 * deactivates the object. Setup must run before Restart, because Restart reads the hero and Update
 * uses the map and the effects controller. Restart sets lifetime, radius, damage, colors and
 * random gyro spin rates, then activates the hierarchy so Update runs. Update counts life down,
 * drives the grow spring, fires a pulse whenever damageCounter passes damageRate, and on expiry
 * fades until glowM drops below 0.25.
 */
using UnityEngine;

public class MagicRing : MonoBehaviour {
	public Transform groundRing;
    protected Material groundRingMaterial;
    public Transform groundGlowRing;
    protected Material groundGlowRingMaterial;
    /// <summary>
    /// RotateGyroRingColors indexes entries 0 to 4, so the array needs at least five rings.
    /// </summary>
    public Transform[] gyroRings;
    
    protected ElementType elementType;
    
    [HideInInspector]
    public float x;
    [HideInInspector]
    public float z;

    protected float radius = 1;
    protected float lifeTime = 4;
    /// <summary>
    /// Restart sets both lifeTime and life to 9 plus the charge; Update subtracts frame time from
    /// life.
    /// </summary>
    protected float life = 4;
    
    protected Color elementColor;
    protected Color elementGlowColor;
    protected float glowM;
    
    protected bool fading;
    /// <summary>
    /// growing is set while the scale springs from growScale toward scale; growI is the spring's
    /// velocity.
    /// </summary>
    protected bool growing;
    protected float growI;

    protected bool heals;
    /// <summary>
    /// Pool that AbsorbDamage draws from; Update refills it toward maxAbsorbLife while the ring is
    /// not fading.
    /// </summary>
    protected float absorbLife;
    protected float maxAbsorbLife;

    /// <summary>
    /// Seconds between pulses; Restart overwrites it for each element.
    /// </summary>
    protected float damageRate = 0.1334f;
    protected DamageObject damageObject = new DamageObject(1);
    protected AttackObject attackObject = new AttackObject(-1);
    protected float damageCounter;

    protected float t = 0.0334f;

    /// <summary>
    /// growScale is the current uniform scale during growth; scale is the target, set to twice the
    /// radius.
    /// </summary>
    protected float growScale = 2;
    protected float scale = 2f;

    /// <summary>
    /// The gyro fields are spin rates in degrees per second per axis; Restart randomizes most of
    /// them.
    /// </summary>
    protected float gyro1ZRotate = 113;
    protected float gyro1XRotate = 25;
    protected float gyro1YRotate = 25;

    protected float gyro2YRotate = 181;
    protected float gyro2ZRotate = -75;

    protected float gyro3XRotate = 49;
    protected float gyro3YRotate = 145;
    
    protected float gyro4ZRotate = 52;
    protected float gyro4YRotate = 12;
    protected float gyro4XRotate = 97;

    protected float gyro5ZRotate = -92;
    protected float gyro5XRotate = -157;
    protected float gyro5YRotate;

    protected Hero hero;
    protected int pulseCount;
    
    public MagicRingSound sound;
    protected Sound soundScript;

    /// <summary>
    /// Time of the last fail sound, used to play it at most once per 2.2 seconds.
    /// </summary>
    protected float failTime = 0;

    protected Map map;
    protected EffectsController effectsController;
    
    void Awake() {
        soundScript = SingletonLoader.GetSound();

        groundRingMaterial = groundRing.renderer.material;
        groundGlowRingMaterial = groundGlowRing.renderer.material;
        
        // Stays hidden until Restart activates it.
        gameObject.SetActiveRecursively(false);
    }

    public void Setup() {
        if (soundScript == null) {
            soundScript = SingletonLoader.GetSound();
        }
        map = SingletonLoader.GetMap();
        effectsController = SingletonLoader.GetEffectsController();
        hero = SingletonLoader.GetHero();
    }
    
    public void Restart(float x, float z, float charge, ElementType type) {
        this.x = x;
        this.z = z;
        transform.position = new Vector3(x, 0, z);

        // Example: charge 1 gives 10 seconds of life, radius 2.2 and target scale 4.4, and the
        // ring springs up from scale 2.
        lifeTime = life = 9 + charge;
        radius = 1.7f + charge * 0.5f;
        growScale = 2;
        transform.localScale = Vector3.one * growScale;
        scale = radius*2;
        growing = true;
        
        elementType = type;

        // Random.Range with ints excludes the upper bound, so coeff is -1 or 1 and sets the spin
        // direction of several rings.
        int coeff = Random.Range(0, 2) * 2 - 1;

        gyro1ZRotate = 113 * coeff;
        gyro1XRotate = 25 + Random.value * 90;
        gyro1YRotate = 100 + Random.value * 90;
 
        gyro2YRotate = 181 * coeff;
        gyro2ZRotate = -75 + Random.value * 190;
 
        gyro3XRotate = 49 * coeff;
        gyro3YRotate = 115 + Random.value * 70;

        gyro4ZRotate = 52 - Random.value * 140;
        gyro4YRotate = 90 + Random.value * 130;
        gyro4XRotate = 97 * coeff;

        gyro5ZRotate = -92 * coeff;
        gyro5YRotate = 120 + Random.value * 90;
        gyro5XRotate = -157 + Random.value * 90;

        gyroRings[1].Rotate(Random.value*180, 0, 0);
        
        heals = false;

        // Cleared first so that only the fields for the chosen element carry values.
        damageObject.Clear();
        if (elementType == ElementType.Fire) {
            elementColor = new Color(0.65f, 0.20f, 0.0f, 1);
			// Example with charge 1: damageFire 4, damageDOT 2, knockBack 0.8.
			damageObject.damageFire = 1 + (int)(charge * 3);
			damageObject.damageDOT = 1 + (int)(charge * 1);
            damageObject.knockBack = Mathf.Clamp(0.3f + charge * 0.5f, 0.3f, 0.99f);
            damageRate = 0.8f;
            heals = true;

        } else if (elementType == ElementType.Ethereal) {
            elementColor = new Color(0.45f, 0, 0.6f, 1);
			// Charge 1 gives 1.1, which the clamp caps at 1.
			damageObject.weakenChance = Mathf.Clamp(0.4f + charge * 0.7f, 0.3f, 1);
            damageRate = 0.7f;

        } else if (elementType == ElementType.Ice) {
            elementColor = new Color(0, 0.35f, 0.7f, 1);
			damageObject.slowChance = Mathf.Clamp(0.5f + charge * 0.5f, 0.3f, 1);
			// slowM is not clamped; charge 1 gives 0.7.
			damageObject.slowM = 0.8f - charge * 0.1f;
            damageRate = 0.7f;
        } else if (elementType == ElementType.Lightning) {
            elementColor = new Color(0.40f, 0.40f, 0.45f, 1);
			damageObject.stun = Mathf.Clamp(0.5f + charge * 0.5f, 0.3f, 1);
            damageRate = 0.8f;
        }

        if (heals) {
            // The pool is 10% of the hero's max health plus 0.7 per level, capped at 15, and
            // starts 80% full. Example: max health 100 at level 5 gives 13.5, starting at 10.8.
            maxAbsorbLife = hero.maxHealth*0.1f + hero.GetLevel()*0.7f;
            if (maxAbsorbLife > 15) maxAbsorbLife = 15;
            absorbLife = maxAbsorbLife*0.8f;
        } else {
            maxAbsorbLife = hero.maxHealth*0.1f + hero.GetLevel()*0.7f;
            if (maxAbsorbLife > 15) maxAbsorbLife = 15;
            absorbLife = maxAbsorbLife*0.8f;
        }
        // The glow color brightens each channel by scaling it by 0.9 and adding 0.15.
        elementGlowColor = new Color(elementColor.r*0.9f + 0.15f, elementColor.g*0.9f + 0.15f, elementColor.b*0.9f + 0.15f, elementColor.a);
        // Starts faint; while the ring grows, Update raises the tint to elementColor times
        // growScale/scale.
        groundRingMaterial.SetColor("_TintColor", elementColor*0.1f);
        groundGlowRingMaterial.SetColor("_TintColor", elementGlowColor*0.1f);
        SetGyroRingColors(0.7f);
        
        glowM = 0;
        damageCounter = 0;
        
        soundScript.PlaySoundEffect(sound.appear, 0.6f);
        fading = false;
        
        // Activation is what starts Update running.
        gameObject.SetActiveRecursively(true);
    }

    /// <summary>
    /// Ring i gets elementColor times (i+3)·m/(count+2). With five rings and m 0.7, ring 0 gets 0.3
    /// and ring 4 gets 0.7.
    /// </summary>
    protected void SetGyroRingColors(float m) {
        for (int i = 0; i < gyroRings.Length; i++) {
                gyroRings[i].renderer.material.SetColor("_TintColor", elementColor*((i + 3) * m/(gyroRings.Length + 2)));
        }
    }

    /// <summary>
    /// Turns each ring by its rates times m and t; Update passes 1 + 2·glowM, so a pulse briefly
    /// speeds the spin up to three times.
    /// </summary>
    protected void RotateGyroRingColors(float m) {
        gyroRings[0].Rotate(gyro1XRotate*m*t, gyro1YRotate*m*t, gyro1ZRotate*m*t);
        gyroRings[1].Rotate(0, gyro2YRotate*m*t, gyro2ZRotate*m*t);
        gyroRings[2].Rotate(gyro3XRotate*m*t, gyro3YRotate*m*t, 0);
        gyroRings[3].Rotate(gyro4XRotate*m*t, gyro4YRotate*m*t, gyro4ZRotate*m*t);
        gyroRings[4].Rotate(gyro5XRotate*m*t, gyro5YRotate*m*t, gyro5ZRotate*m*t);
    }

    public void PlayFailSound() {
        if (Time.time - failTime > 2.2f) {
            soundScript.PlaySoundEffect(sound.fail, 0.15f);
            failTime = Time.time;
        }
    }

    /// <summary>
    /// If the pool exceeds the damage, 60% of the damage, rounded up, comes out of the pool and the
    /// damage becomes 0. Example: pool 10, damage 5 leaves pool 7. Otherwise the truncated pool is
    /// subtracted first, and 60% of the rest is kept. Example: pool 4.5, damage 10 gives
    /// ceil(6·0.6) = 4, and the pool loses ceil(2.7) = 3, leaving 1.5.
    /// </summary>
    public void AbsorbDamage(ref int damage) {
        glowM = 1;
        if (absorbLife > damage) {
            damage = (int) Mathf.Ceil(damage*0.6f);
            absorbLife -= damage;
            damage = 0;
            map.MakeDamageText("ABSORBED", x, 1.1f, z, new Color(0, 0.5f, 0.8f));
        } else {
            damage = damage - (int) absorbLife;
            damage = (int) Mathf.Ceil(damage*0.6f);
            absorbLife -= (int) Mathf.Ceil(absorbLife*0.6f);
        }
    }

    protected void PlayPulseSound() {
        if (elementType == ElementType.Fire) {
            // Even and odd pulses alternate between two sounds.
            if (pulseCount % 2 == 0) {
                soundScript.PlaySoundEffect(sound.firePulse1, 0.6f);
            } else {
                soundScript.PlaySoundEffect(sound.firePulse2, 0.6f);
            }
        } else if (elementType == ElementType.Ethereal) {
            if (pulseCount % 2 == 0) {
                soundScript.PlaySoundEffect(sound.etherealPulse1, 0.6f);
            } else {
                soundScript.PlaySoundEffect(sound.etherealPulse2, 0.6f);
            }
        } else if (elementType == ElementType.Ice) {
            if (pulseCount % 2 == 0) {
                soundScript.PlaySoundEffect(sound.icePulse1, 0.3f);
            } else {
                soundScript.PlaySoundEffect(sound.icePulse2, 0.3f);
            }
        } else {
            if (pulseCount % 2 == 0) {
                soundScript.PlaySoundEffect(sound.lightningPulse1, 0.3f);
            } else {
                soundScript.PlaySoundEffect(sound.lightningPulse2, 0.3f);
            }
        }
    }

    void Update() {
        // Caps the step at about one 30 fps frame.
        t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);

        life -= t;
        if (!fading) {
            // Refills 11% of the maximum per second, so an empty pool fills in about 9 seconds.
            absorbLife += maxAbsorbLife * 0.11f * t;
            if (absorbLife > maxAbsorbLife) absorbLife = maxAbsorbLife;

            if (life > 0) {
                if (growing) {
                    // Damped spring with stiffness 120 and damping 6 per second. It stops and
                    // snaps to the target once both the scale gap and the velocity are under 0.05.
                    growI += (scale - growScale) * t * 120;
                    growI *= 1 - t*6;
                    growScale += growI*t;

                    if (Mathf.Abs(growScale - scale) < 0.05f && Mathf.Abs(growI) < 0.05f) {
                        growing = false;
                        growScale = scale;
                    }
                    transform.localScale = Vector3.one * growScale;
                    groundRingMaterial.SetColor("_TintColor", elementColor*growScale/scale);
                    groundGlowRingMaterial.SetColor("_TintColor", elementGlowColor*growScale/scale);
                }
                
                damageCounter += t;
                // Subtracting the rate instead of resetting to zero keeps the average pulse
                // cadence. The damage radius reaches 0.2 past the visual radius.
                if (damageCounter > damageRate) {
                    pulseCount++;
                    damageCounter -= damageRate;
                    map.DamageAreaFull(damageObject, attackObject, x, z, radius + 0.2f, false, false);
                    glowM = 1;
                    effectsController.MakeSparkRing(x, 0, z, elementColor, elementColor, 0.25f, radius*0.7f, radius*1.25f);

                    // The energize amount depends on the element; the pulse sound plays only when
                    // EnergizeHero returns true.
                    if (elementType == ElementType.Fire) {
                        if (map.EnergizeHero(x, z, radius, 0.1667f)) {
                            PlayPulseSound();
                        }
                    } else if (elementType == ElementType.Ethereal) {
                        if (map.EnergizeHero(x, z, radius, 0.33f )) {
                            PlayPulseSound();
                        }
                    } else if (elementType == ElementType.Ice) {
                        if (map.EnergizeHero(x, z, radius, 0.25f)) {
                            PlayPulseSound();
                        }
                    } else {
                        if (map.EnergizeHero(x, z, radius, 0.25f)) {
                            PlayPulseSound();
                        }
                    }
                }
                if (glowM > 0) {
                    groundRingMaterial.SetColor("_TintColor", elementColor*(1 + glowM));
                    // The flash fades by about 5 per second and snaps to 0 below 0.015.
                    glowM *= 1 - t*5;
                    if (glowM <0.015f) {
                        glowM = 0;
                    }
                }
            } else {
                // This runs once, because setting fading sends later frames to the fading branch.
                soundScript.PlaySoundEffect(sound.disappear, 0.5f);
                fading = true;
                glowM = 1;
            }
        } else {
            // While fading, the radius shrinks and so does the scale. glowM falls from 1 at 6 per
            // second, dropping below 0.25 after about 0.125 s; the ring then hides and spawns its
            // closing sparks and particles.
            radius *= 1 - t*2;
            glowM -= t*6;
            
            if (glowM < 0.25f) {
                gameObject.SetActiveRecursively(false);
                effectsController.MakeSparkRing(x, 0, z, elementColor, elementColor, 0.25f, radius*1.08f, Mathf.Clamp(radius*0.7f, 0, 4));
                effectsController.MakeHolyParticlesRing(x, 0, z, radius, Vector3.up*2, 24, elementColor, 0.15f);
            } else {
                groundRingMaterial.SetColor("_TintColor", elementColor * glowM);
                groundGlowRingMaterial.SetColor("_TintColor", elementGlowColor * glowM);
                SetGyroRingColors(0.8f * glowM*glowM*glowM);
                transform.localScale = Vector3.one*radius*2;
            }
        }
        // This runs in every state, fading included, so the spin follows the current glow.
        RotateGyroRingColors(1 + glowM*2);
        groundRing.Rotate(0, (60 + 120*glowM)*t, 0);
    }
}
