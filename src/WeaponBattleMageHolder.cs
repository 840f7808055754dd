/*
 * Moves the point that the Battle Mage weapon follows: every Update it springs toward a point
 * fixed relative to the mage, is pushed off the mage within 2 units, is pulled in beyond that, and
 * wobbles around the vertical. Its velocities are clamped to ±10. SetPositionChange, sent from the
 * weapon, teleports it and clears its velocity.
 */
using UnityEngine;

[AddComponentMenu("Weapons/Weapon Battle Mage Holder")]
public class WeaponBattleMageHolder : MonoBehaviour {

    public Transform battleMageTransform;
    
    public Vector3 targetLocalPosition = Vector3.zero;
    private float xI;
    private float zI;
    private float yI;
    private Vector3 target;
    private float counter;
    private float wobbleCounter;
    private float diffX, diffY, diffZ;
    private float mageDiffX, mageDiffZ, mageSqrDist;
    /// <summary>
    /// The step starts at 0.033 and is replaced by the clamped frame time in every Update.
    /// </summary>
    private float x, y, z,
                 t = 0.033f;

    private void Start() {
        transform.localPosition = targetLocalPosition;
        x = transform.position.x;
        y = transform.position.y;
        z = transform.position.z;
        xI = yI = zI = 0;
        target = transform.position;
    }
    
    private void Update() {
        t = Mathf.Clamp(Time.deltaTime, 0.0f, 0.067f);
        //position thingy
        if (counter < 0.133f) {
            counter += t;
        } else {
            counter -= 0.133f;
            // The target follows the mage's local targetLocalPosition, refreshed every 0.133
            // seconds.
            target = battleMageTransform.TransformPoint(targetLocalPosition);
        }
        wobbleCounter += t;
        // The holder is tilted 56 degrees about x and turns 80 degrees per second around the
        // vertical.
        transform.eulerAngles = new Vector3(100-44,wobbleCounter * 80, 0);
        diffX = (target.x - x);
        diffY = (target.y - y);
        diffZ = (target.z - z);
        mageDiffX = battleMageTransform.position.x - x;
        mageDiffZ = battleMageTransform.position.z - z;
        mageSqrDist = mageDiffX * mageDiffX + mageDiffZ * mageDiffZ;
        // Keeps 1−9t of the velocity. At the 0.067 cap this is about 0.4, so the holder settles
        // faster than the weapon.
        xI *= 1.0f - t * 9f;
        zI *= 1.0f - t * 9f;
        yI *= 1.0f - t * 9f;
        // Within 2 units (squared 4) the push away scales as 1/|d|³ with strength 11. Beyond that
        // the holder is pulled toward the mage.
        if (mageSqrDist > 0.1f && mageSqrDist < 4) {
            xI -= (mageDiffX / mageSqrDist) / mageSqrDist * t * 11f;
            zI -= (mageDiffZ / mageSqrDist) / mageSqrDist * t * 11f;
        } else if (mageSqrDist >= 4) {
            xI += mageDiffX * t * 20f;
            zI += mageDiffZ * t * 20f;
        }
        xI += diffX * t * 16f;
        yI += diffY * t * 16f;
        zI += diffZ * t * 16f;
        // Limits each axis to 10 units per second, so a far target cannot fling the holder.
        xI = Mathf.Clamp(xI, -10f, 10f);
        zI = Mathf.Clamp(zI, -10f, 10f);
        yI = Mathf.Clamp(yI, -10f, 10f);
        x += xI * t;
        z += zI * t;
        y += yI * t;
        transform.position = new Vector3(x, y, z);
    }
    
    public void SetPositionChange(Vector3 pos) {
        transform.position = pos;
        x = pos.x;
        y = pos.y;
        z = pos.z;
        xI = 0;
        zI = 0;
        yI = 0;
        target = transform.position;
    }
    
}
