/*
 * A potion pickup that arcs upward, falls to a hover height of 1.5, bobs, spins and emits
 * particles, and applies its effect when collected. Restart adds it to the map once and raises the
 * map's health or energy potion count. Deactivate, which Pickup calls first, lowers that count
 * again. A Chaos potion calls the map's MakeAllEnemiesBezerk; other types pass their type and
 * strengthM to the hero. Each pickup is reported to Scoring.
 */
using UnityEngine;

[AddComponentMenu("Pickupable/Potion")]
public class Potion : Pickupable {
    public Color color = Color.white;
    public float strengthM = 0.25f;
    public PotionType potionType;
    protected bool hover;
    protected float hoverCounter;
    protected Color colorParticles;

    override public void Pickup() {
        Deactivate();
        effectsController.MakeTwinkleParticles(x, y, z, 1, 2, 1, 26);
        
        if (potionType == PotionType.Chaos) {
            map.MakeAllEnemiesBezerk();
        } else {
            hero.PickupPotion(potionType, strengthM);
        }
        
        Scoring.RegisterPickup(PickupableType.Potion, (int)potionType, this);
        effectsController.MakeLevelUpEffect(color, 0.6f);
        PlaySound(SoundType.Pickup);
    }

    protected override void Awake() {
        base.Awake();
        
        // Doubled channels feed the particles in RunEffects; white becomes (2, 2, 2, 1).
        colorParticles = new Color(color.r*2, color.g*2, color.b*2, 1);
    }

    public override void Restart(float x1, float z1, float xI1, float zI1, float yI1) {
        base.Restart(x1, z1, xI1, zI1, yI1);
        hover = false;
        hoverCounter = 0;
        // The added guard keeps a repeated Restart from registering the potion twice or raising
        // the count twice.
        if (!added) {
            map.AddPickupable(this);
            added = true;
            if (potionType == PotionType.Health) map.AddPotionCount();
            if (potionType == PotionType.Energy) map.AddPotionEnergyCount();
        }
        PlaySound(SoundType.Drop);

    }

    override public void Suck(float xII, float zII) {
        // Only a hovering potion responds to suction, and it gains half of the pull.
        if (hover) {
            moving = true;
            xI += xII*0.5f;
            zI += zII*0.5f;
        }
    }

    protected override void RunEffects() {
        effectsCounter += t;
        // Subtracting the rate keeps a steady particle cadence even when frame times vary.
        if (effectsCounter >= effectsRate) {
            
            effectsCounter -= effectsRate;
            effectsController.MakeHolyParticles(x, y, z, 0.3f, Vector3.up*0.5f, 1, colorParticles);
        }
    }

    override public void Deactivate() {
        base.Deactivate();
        if (potionType == PotionType.Health) {
            map.DecreasePotionCount();
        }
        if (potionType == PotionType.Energy) {
            map.DecreasePotionEnergyCount();
        }
    }

    override protected void Update() {
        t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
        if (!hover) {
            if (y > 1.5f || yI > 0) {
                y += yI * t;
                yI -= 16 * t;
                // Unlike the ankh, this uses <= on velocity, so hovering starts even at exactly
                // zero vertical speed.
                if (y <= 1.5f && yI <= 0) {
                    hover = true;
                }
                xIT = xI*t;
                zIT = zI*t;
                map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
                x += xIT;
                z += zIT;
                
                xI *= 1 - t*2;
                zI *= 1 - t*2;
            }
        } else {
            RunEffects();
            xIT = xI*t;
            zIT = zI*t;
            map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
            x += xIT;
            z += zIT;
            
            xI *= 1 - t*5;
            zI *= 1 - t*5;
            hoverCounter += t*3;
            // Bobs between 1.2 and 1.8 around the hover height.
            y = (float) - System.Math.Sin(hoverCounter) * 0.3f + 1.5f;
        }
        
        ReduceLife();
        
        transform.position = new Vector3(x, y, z);
        // Spins at 360 degrees per second about the vertical axis.
        yEuler += t*360;
        transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
    }
}
