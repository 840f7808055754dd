/*
 * A dropped loot sack holding one Item. It falls and bounces, slides, spins on the ground, and
 * gives its item to the hero when collected. SetItem stores the item and raises a static counter
 * that all sacks share; Awake resets it to zero. Update has three phases: airborne, with gravity
 * 23, bounces and map registration on landing; sliding, while horizontal speed remains; and
 * resting, where a pickup that failed is offered again after pickipDelay. A spring on the vertical
 * scale gives a squash effect in every phase.
 */
using UnityEngine;

[AddComponentMenu("Pickupable/Swag Sack")]
public class SwagSack : Pickupable {
    public Item item;
    public Renderer actualRenderer;
    protected float yEulerI;
    protected ContentController contentController;
    protected float yScaleStart = 1;
    protected float yScaleI;
    protected bool delayingPickup;
    protected float pickipDelay = 3;
    protected static float failedPickupNotificationTime;
    protected Vector3 scale = Vector3.one;

    /// <summary>
    /// SetItem raises this count; it is static, so every sack shares it.
    /// </summary>
    public static int swagSacksPickedUp = 0;

    public void SetItem(Item it) {
        item = it;
        swagSacksPickedUp += 1;
    }

    public override void Setup() {
        base.Setup();
        contentController = SingletonLoader.GetContentController();
    }

    protected override void Awake() {
        base.Awake();
        // The spring in Update pulls yScale back toward this resting value.
        yScaleStart = yScale;
        swagSacksPickedUp = 0;
        // Set to -9 so the first inventory-full alert is not held back by the 9-second limit.
        failedPickupNotificationTime = -9;
    }

    public override void Restart(float x1, float z1, float xI1, float zI1, float yI1) {
        base.Restart(x1, z1, xI1, zI1, yI1);
        type = PickupableType.Item;
        yEulerI = 0;
        transform.localScale = new Vector3(xScale, yScale, zScale);
        scale = transform.localScale;
        yScaleI = 0;
        delayingPickup = false;
        // Running Update at once applies position, scale and rotation in the same frame.
        Update();
    }
    
    public override void Pickup() {
        // The HUD flag is set on every attempt, whether or not the item fits.
        PrpgHud.hasPickedUpItem = true;
        
        if (hero.PickupItem(item)) {
            Deactivate();
            contentController.DisableItem(item);
            effectsController.MakeSparkFireParticles(x, z, 7);
            Interface.ShowNotification(NotificationType.Loot, Language.Get("NOTIFICATION PICKED UP ITEM")+" "+item.GetItemName());
            
            PlaySound(SoundType.Pickup);
        } else {
            map.RemovePickupable(this);
            delayingPickup = true;
            pickipDelay = 3;
            // The inventory-full alert shows at most once per 9 seconds across all sacks.
            if (Time.time - failedPickupNotificationTime > 9) {
                failedPickupNotificationTime = Time.time;
                Interface.ShowNotification(NotificationType.Alert, Language.Get("NOTIFICATION INVENTORYFULLINVENTORY"));
            }
        }
    }

    override protected void Update() {
        t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
        // The airborne phase lasts while the sack is above ground or still has vertical velocity.
        if (y > ground || yI != 0) {
            if (y > 1.7f) {
                // The sack faces its direction of travel. Pitch is (-10 - yI) clamped to -20..0,
                // times 9; for example, yI = 5 gives -135 degrees.
                yEuler = Math.GetAngle(-xI, zI)/Mathf.PI*180 - 90;
                xEuler = Mathf.Clamp(-10 - yI, -20, 0) * 9;
            } else {
                yEuler = Math.GetAngle(-xI, zI)/Mathf.PI*180 - 90;
                xEuler *= 1 - t*5;
            }
            y += yI * t;
            yI -= 23 * t;
            if (y <= ground && yI <= 0) {
                bounces++;
                if (bounces < 2) {
                    // Volume grows with impact speed: yI = -5 gives 0.35, and faster hits are
                    // capped at 0.5.
                    PlaySound(SoundType.Drop, Mathf.Clamp((-yI-4.3f)*0.5f, 0, 0.5f));
                    // Bounces back at half speed and kicks the squash spring with -7.
                    yI *= -0.5f;
                    yScaleI = -7;
                } else {
                    // Stopping vertical motion here lets the next frame move on from the airborne
                    // branch once y is at ground.
                    yI = 0;
                }
                y = ground;
                xI *= 0.8f;
                zI *= 0.8f;
                if (!added) {
                    map.AddPickupable(this);
                    added = true;
                }
            }
            xIT = xI*t;
            zIT = zI*t;
            map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
            x += xIT;
            z += zIT;
            
            xI *= 1 - t*2;
            zI *= 1 - t*2;

            transform.position = new Vector3(x, y, z);

            yScale += yScaleI*t;
            // The squash spring is stiffer in the air (124) than on the ground (84).
            yScaleI += (yScaleStart-yScale)*t*124;
            yScaleI *= 1-t*5;
            scale.y = yScale;
            transform.localScale = scale;
        } else if (xI != 0 || zI != 0) {
            xIT = xI*t;
            zIT = zI*t;
            map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
            x += xIT;
            z += zIT;
            
            xI *= 1 - t*5;
            zI *= 1 - t*5;

            RunEffects();
            yEulerI = Mathf.Clamp(yEulerI + 10*t, 0, 140);
            yEuler += t*yEulerI;
            
            transform.position = new Vector3(x, y, z);

            // Snapping the speed to zero ends sliding, so the resting branch runs from then on.
            if (Mathf.Abs(xI) < 0.01f && Mathf.Abs(zI) < 0.01f) {
                xI = 0;
                zI = 0;
            }

            yScale += yScaleI*t;
            yScaleI += (yScaleStart-yScale)*t*84f;
            yScaleI *= 1-t*5;
            scale.y = yScale;
            transform.localScale = scale;
        } else {
            yScale += yScaleI*t;
            yScaleI += (yScaleStart-yScale)*t*84f;
            yScaleI *= 1-t*5;
            scale.y = yScale;
            transform.localScale = scale;

            // The spin speeds up by 10 degrees per second each second, up to 140.
            yEulerI = Mathf.Clamp(yEulerI + 10*t, 0, 140);
            yEuler += t*yEulerI;
            if (delayingPickup) {
                pickipDelay -= t;
                // Unlike the ankh, only the delay counts here; nothing about life shortens it.
                if (pickipDelay <= 0) {
                    map.AddPickupable(this);
                    delayingPickup = false;
                }
            }
        }
        transform.localScale = scale;
        transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
    }
}
