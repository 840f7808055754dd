/*
 * A dropped ankh pickup that arcs upward, falls to a hover height of 1.5, bobs and spins, and
 * hands the level's ankh item to the hero when collected. Setup fetches that item from the content
 * controller and resets the static spawn state that all ankhs share. Restart launches the pickup
 * only when no ankh is out or the last launch is more than 22 seconds old, and Deactivate clears
 * that flag. Update applies gravity until hover height is reached, then adds the pickup to the map
 * if it is not already added. A pickup the hero cannot take is removed from the map, and Update
 * adds it back after a delay.
 */
using UnityEngine;

[AddComponentMenu("Pickupable/Ankh")]
public class Ankh : Pickupable {
    public Color color = Color.white;
    public float strengthM = 0.25f;
    public ParticleEmitter emitter;
    public Item item;
    protected bool hover;
    protected float hoverCounter;
    protected Color colorParticles;
    private ContentController contentController;

    protected bool delayingPickup;
    /// <summary>
    /// Seconds before a pickup that failed is offered again; Pickup resets it to 2 on each failure.
    /// </summary>
    protected float pickipDelay = 3;
    /// <summary>
    /// Static, so every ankh shares it; it limits the inventory-full alert to one per 7 seconds.
    /// </summary>
    protected static float failedPickupNotificationTime = 0;
    /// <summary>
    /// Static flag shared by all ankhs; while it is set and the last launch is recent, Restart
    /// ignores new launches.
    /// </summary>
    protected static bool ankhSpawned;
    protected float ankhSpawnedTime = -10;

    public override void Setup() {
        base.Setup();
        contentController = SingletonLoader.GetContentController();
        if (contentController != null) {
            item = contentController.GetAnkh();
            if (item == null) {
                Debug.LogError("No Ankh in level !!");
            }
        } else {
            Debug.LogError("There is no content controller !!");
        }
        
        // Set to -9 so that Time.time minus this value is already over 7, and the first failed
        // pickup shows its alert at once.
        failedPickupNotificationTime = -9;
        ankhSpawned = false;
        // Backdated by 22 seconds; with ankhSpawned cleared, the next Restart passes its spawn
        // check.
        ankhSpawnedTime = Time.time-22;
    }

    override public void Pickup() {
        Deactivate();
        
        // False means the hero did not accept the item, so the else branch withdraws the pickup
        // and starts the retry delay.
        if (hero.PickupItem(item)) {
            effectsController.MakeTwinkleParticles(x, y, z, 1, 2, 1, 26);
            
            effectsController.MakeLevelUpEffect(color, 0.6f);
            PlaySound(SoundType.Pickup);
            
            map.RegisterAnkhDrop();
        } else {
            // Taking it off the map's pickup list stops it from being retried every frame; Update
            // adds it back when pickipDelay runs out or life drops below 0.1.
            map.RemovePickupable(this);
            delayingPickup = true;
            pickipDelay = 2;
            if (Time.time - failedPickupNotificationTime > 7) {
                failedPickupNotificationTime = Time.time;
                Interface.ShowNotification(NotificationType.Alert, Language.Get("NOTIFICATION INVENTORYFULLANKH"));
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        
        colorParticles = new Color(color.r*2, color.g*2, color.b*2, 1);
    }

    public override void Restart(float x1, float z1, float xI1, float zI1, float yI1) {
        if (item != null) {
            // Example: an ankh launched at time 100 and still out blocks a Restart at 110, but a
            // Restart at 123 goes through.
            if ((!ankhSpawned || Time.time - ankhSpawnedTime > 22)) {
                ankhSpawnedTime = Time.time;
            
                base.Restart(x1, z1, xI1, zI1, yI1);
                // The point starts from the truncated coordinates, then receives the exact floats.
                // If ConstrainPointToGround moves it, four times the offset becomes the horizontal
                // velocity, so the ankh drifts toward the adjusted spot.
                Point p = new Point((int)x, (int)z);
                p.x = x;
                p.z = z;
                map.ConstrainPointToGround(ref p, 4);
                if (p.x != x || p.z != z) {
                    float dx = p.x - x;
                    float dz = p.z - z;
                    xI = dx * 4;
                    zI = dz * 4;
                }
                hover = false;
                hoverCounter = 0;
                PlaySound(SoundType.Drop);
                ankhSpawned = true;
                // The emitter stays off during the fall; Update turns it on when hovering starts
                // and the pickup is first added.
                emitter.emit = false;
            }
        } else {
            Debug.LogError("No Ankh Item in level !!");
        }
    }

    protected override void RunEffects() {
    }

    override public void Deactivate() {
        base.Deactivate();
        ankhSpawned = false;
    }

    override protected void Update() {
        // The clamp caps one step at 0.066 s, so a long frame cannot make a large jump.
        t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
        if (!hover) {
            // Gravity of 16 pulls it down until y reaches 1.5 while falling; at that point
            // hovering starts and the map can offer it.
            if (y > 1.5f || yI > 0) {
                y += yI * t;
                yI -= 16 * t;
                if (y <= 1.5f && yI < 0) {
                    hover = true;
                    if (!added) {
                        map.AddPickupable(this);
                        added = true;
                        emitter.emit = true;
                    }
                }
                xIT = xI*t;
                zIT = zI*t;
                // The wall check runs on this frame's displacement before it is applied to x and
                // z.
                map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.93f);
                x += xIT;
                z += zIT;
                
                // Drag: at t = 0.033 the horizontal velocity keeps about 93% of its value per
                // frame.
                xI *= 1 - t*2;
                zI *= 1 - t*2;
            }
        } else {
            RunEffects();
            xIT = xI*t;
            zIT = zI*t;
            map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.93f);
            x += xIT;
            z += zIT;
            
            xI *= 1 - t*5;
            zI *= 1 - t*5;
            hoverCounter += t*3;
            // Bobs between 1.2 and 1.8. hoverCounter starts at 0, so the motion begins at 1.5 and
            // dips first.
            y = (float) - System.Math.Sin(hoverCounter) * 0.3f + 1.5f;
            
            if (delayingPickup) {
                pickipDelay -= t;
                // The low-life condition puts a withdrawn ankh back on the map before it expires,
                // even if the delay has not run out.
                if (pickipDelay <= 0 || life < 0.1f) {
                    map.AddPickupable(this);
                    delayingPickup = false;
                }
            }
        }
        
        ReduceLife();
        
        transform.position = new Vector3(x, y, z);
        transform.Rotate(0, 240 * t, 0);
    }
}
