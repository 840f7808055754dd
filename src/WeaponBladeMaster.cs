/*
 * Fits the Blade Master's weapon to an equipped item: the model's side (x sign) sets mirror
 * factors, and ReplaceItem swaps mesh and material, then places, sizes and angles the swing trail,
 * tints it by the item's effects, and copies the item's damage values and multipliers.
 */
using UnityEngine;

[AddComponentMenu("Weapons/Weapon Blade Master")]
public class WeaponBladeMaster : Weapon {

	public int damage = 1;
	
	private int xFlip = 1;
	private int zFlip = 1;
	
	public WeaponTrail trail;
	
	public int damageFire;
	public int damageIce;
	public int damageEthereal;
	
	public float attackSpeedMultiplier;
	public float damageMultiplier;
	public float elementalMultiplier;
	
	protected override void Awake() {
		base.Awake();
		// A weapon on the +x side mirrors trail z, and one on the other side mirrors trail x, so
		// one trail point serves both hands.
		if (transform.localPosition.x > 0) {
			xFlip = 1;
			zFlip = -1;
		} else {
			xFlip = -1;
			zFlip = 1;
		}
	}
	
	public override void ReplaceItem(Item item) {
		name = item.name;
		ReplaceMesh(item.GetMesh());
		ReplaceMaterial(item.GetMaterial());
		ItemBladeMaster itemBladeMaster = item.GetComponent(typeof(ItemBladeMaster)) as ItemBladeMaster;
		if (itemBladeMaster != null) {
			trail.transform.localPosition = new Vector3(itemBladeMaster.trailPoint.x * xFlip, itemBladeMaster.trailPoint.y, itemBladeMaster.trailPoint.z * zFlip);
			trail.height = itemBladeMaster.trailLength;
			trail.transform.localEulerAngles = new Vector3( trail.transform.localEulerAngles.x, itemBladeMaster.trailAngle, trail.transform.localEulerAngles.z);
			float r = 0, g = 0, b = 0;
			int colorCount = 0;
			// The trail colour is the average of each effect colour that the item has. For
			// example, fire plus ice gives the mean of the two colours.
			if (itemBladeMaster.fireDOT > 0 || itemBladeMaster.damageFire > 0) {
				r += colorFire.r;
				g += colorFire.g;
				b += colorFire.b;
				colorCount++;
			}
			if (itemBladeMaster.poisonDOT > 0) {
				r += colorPoison.r;
				g += colorPoison.g;
				b += colorPoison.b;
				colorCount++;
			}
			if (itemBladeMaster.damageEthereal > 0) {
				r += colorEtherial.r;
				g += colorEtherial.g;
				b += colorEtherial.b;
				colorCount++;
			}
			if (itemBladeMaster.damageIce > 0) {
				r += colorIce.r;
				g += colorIce.g;
				b += colorIce.b;
				colorCount++;
			}
			if (itemBladeMaster.auraVampirism > 0) {
				r += colorVampiric.r;
				g += colorVampiric.g;
				b += colorVampiric.b;
				colorCount++;
			}
			//critical
			if (colorCount == 0) {
				if (itemBladeMaster.criticalChance > 0 || itemBladeMaster.stun > 0) {
					r += colorCriticals.r;
					g += colorCriticals.g;
					b += colorCriticals.b;
					colorCount++;
				}
			}
			if (colorCount > 0) {
				r = r / (float)colorCount;
				g = g / (float)colorCount;
				b = b / (float)colorCount;
			} else {
				r += colorNormal.r;
				g += colorNormal.g;
				b += colorNormal.b;
			}
			trail.SetTrailColor(new Color(r, g, b, 0.5f));
		}
		damage = item.damage;
		damageFire = item.damageFire;
		damageIce = item.damageIce;
		damageEthereal = item.damageEthereal;
		
		attackSpeedMultiplier = item.attackSpeedMultiplier;
		damageMultiplier = item.damageMultiplier;
		elementalMultiplier = item.elementMultiplier;
	}
}
