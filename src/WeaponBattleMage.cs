/*
 * Moves the Battle Mage's floating weapon: each LateUpdate it springs toward a point offset from a
 * holder transform, is pushed away from the mage when close and pulled back when far, and spins in
 * place. SetPositionChange teleports both the weapon and its holder and clears their velocities.
 * ReplaceItem sets the mage's projectile type and, when a mesh is given, swaps the look and turns
 * on twinkle particles.
 */
using UnityEngine;

[AddComponentMenu("Weapons/Weapon Battle Mage")]
public class WeaponBattleMage : Weapon {

    public BattleMage battleMage;
    public Transform battleMageTransform,
                     holderTransform;
    
    public Vector3 holderOffset = Vector3.right;
    private float rotationAngle;
    private Vector2 circlePosition;
    private float x, y, z,
                 xI, yI, zI;
    private Vector3 target;
    private float counter,
                 counterParticles;
    private float diffX, diffY, diffZ;
    private float mageDiffX, mageDiffZ, mageSqrDist;
    private Map map;
    private EffectsController effectsController;
    private bool assignedMesh;
    protected bool destroyed;

    /// <summary>
    /// Starts one unit above the mage at rest, with the target set to that spot.
    /// </summary>
    private void Start() {
        transform.position = battleMageTransform.position + Vector3.up * 1;
        x = transform.position.x;
        y = transform.position.y;
        z = transform.position.z;
        xI = yI = zI = 0;
        map = SingletonLoader.GetMap();
        effectsController = FindObjectOfType(typeof(EffectsController)) as EffectsController;
        target = transform.position;
    }
    
    public override void ReplaceItem(Item item) {
        name = item.name;
        ItemBattleMage itemBattleMage = item.GetComponent(typeof(ItemBattleMage)) as ItemBattleMage;
        if (itemBattleMage != null) {
            battleMage.SetProjectileType(itemBattleMage.spellType);
        }
        if (item.mesh != null) {
            assignedMesh = true;
            ReplaceMesh(item.mesh);
            ReplaceMaterial(item.material);
        }
    }
    
    public override void SetPositionChange(Vector3 pos) {
        // The holder gets the same teleport via SendMessage, so the two stay together instead of
        // springing across the jump.
        holderTransform.gameObject.SendMessage("SetPositionChange", pos);
        transform.position = pos;
        x = pos.x;
        y = pos.y;
        z = pos.z;
        xI = 0;
        zI = 0;
        yI = 0;
        target = transform.position;
    }
    
    protected void LateUpdate() {
        float t = Mathf.Clamp(Time.deltaTime, 0.0f, 0.067f);
        // While a mesh is assigned, twinkle particles are emitted every 0.1734 seconds.
        if (counterParticles < 0.1734f) {
            counterParticles += t;
        } else {
            if (assignedMesh)
                effectsController.MakeTwinkleParticles(x, y, z, 0.5f, 0.7f, 0.3f, 1);
            counterParticles -= 0.1734f;
        }
        //position thingy
        if (counter < 0.067f) {
            counter += t;
        } else {
            counter -= 0.067f;
            // The target is refreshed only every 0.067 seconds, which gives a slight lag as the
            // weapon chases the holder.
            target = holderTransform.TransformPoint(holderOffset);
        }
        rotationAngle += t * 2;
        // rotationAngle grows 2 per second, times 150, so the weapon spins at 300 degrees per
        // second around the vertical.
        transform.eulerAngles = new Vector3(-90,rotationAngle * 150, 0);
        mageDiffX = battleMageTransform.position.x - x;
        mageDiffZ = battleMageTransform.position.z - z;
        mageSqrDist = mageDiffX * mageDiffX + mageDiffZ * mageDiffZ;
        // Damping keeps 1−7t of the velocity. With t capped at 0.067, the factor stays at least
        // 0.53, so velocity never flips sign.
        xI *= 1.0f - t * 7f;
        zI *= 1.0f - t * 7f;
        yI *= 1.0f - t * 7f;
        // mageSqrDist is the squared distance, so d/s² has magnitude 1/|d|³. For example, at 1
        // unit the weapon is pushed away at 6 per second squared. Beyond √5 ≈ 2.24 units it is
        // pulled toward the mage instead. Below √0.1 no horizontal force applies.
        if (mageSqrDist > 0.1f && mageSqrDist < 5f) {
            xI -= (mageDiffX / mageSqrDist) / mageSqrDist * t * 6f;
            zI -= (mageDiffZ / mageSqrDist) / mageSqrDist * t * 6f;
        } else if (mageSqrDist >= 5f) {
            xI += mageDiffX * t * 20f;
            zI += mageDiffZ * t * 20f;
        }
        diffX = (target.x - x);
        diffY = (target.y - y);
        diffZ = (target.z - z);
        // The spring toward the target is stiffer horizontally, at 20, than vertically, at 15.
        xI += diffX * t * 20f;
        yI += diffY * t * 15f;
        zI += diffZ * t * 20f;
        x += xI * t;
        z += zI * t;
        y += yI * t;
        transform.position = new Vector3(x, y, z);
    }
    
    public void DestroySelf() {
        // This clears references only on the first call.
        if (!destroyed) {
            destroyed = true;
            effectsController = null;
            map = null;
            battleMage = null;
            battleMageTransform = null;
            holderTransform = null;
        }
    }
    
    public override void Reactivate() {
        base.Reactivate();
        map = SingletonLoader.GetMap();
        effectsController = SingletonLoader.GetEffectsController();
    }

}
