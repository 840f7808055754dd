/*
 * Holds blade trail settings; SetupValues is empty, so the base value setup is skipped.
 */
using UnityEngine;

[AddComponentMenu("Items/Blade Master Item")]
public class ItemBladeMaster : Item
{
	public float trailAngle = 330f;

	public Vector3 trailPoint = new Vector3(0.54f, 0.003f, 0.54f);

	public float trailLength = 1.1f;

	protected override void SetupValues()
	{
	}
}
