/*
 * Lets a Statue take hits as an enemy unit found on the same object. Its death is forwarded to
 * Statue.Death, and the frozen, on-fire and poisoned material swaps do nothing.
 */
using UnityEngine;

[AddComponentMenu("Characters/Statue Unit")]
public class StatueUnit : Enemy
{
	protected Statue statue;

	protected override void Awake()
	{
		base.Awake();
		statue = GetComponent<Statue>();
		if (statue == null)
		{
			Debug.LogError("There is no statue");
		}
	}

	protected override void SetToFrozenMaterial()
	{
	}

	protected override void SetToOnFireMaterial()
	{
	}

	protected override void SetToPoisonedMaterial()
	{
	}

	public override bool Damage(float xP, float zP, float xDiff, float zDiff, float pRadius, float xSpeed, float zSpeed, float angle, DamageObject damageObject, AttackObject attackObject, float damageM)
	{
		// Attacks whose id is -5 or lower do no damage.
		if (attackObject.id > -5)
		{
			return base.Damage(xP, zP, xDiff, zDiff, pRadius, xSpeed, zSpeed, angle, damageObject, attackObject, damageM);
		}
		return false;
	}

	public override bool Death()
	{
		statue.Death();
		return true;
	}

	protected override void ReduceHealth(DamageObject dObject, float damageM, bool isEnemy)
	{
		base.ReduceHealth(dObject, damageM, isEnemy);
		if (weakened)
		{
			weakened = false;
		}
		// Pending fire and poison damage-over-time is taken in full at once, each with its own
		// damage text. Being weakened is cleared on every health reduction.
		if (dOTFire > 0)
		{
			health -= dOTFire;
			MakeDamageText(dOTFire, new Color(0.6f, 0.13f, 0f, 1f));
			dOTFire = 0;
		}
		if (dOTPoison > 0)
		{
			health -= dOTPoison;
			MakeDamageText(dOTPoison, new Color(0.06f, 0.6f, 0f, 1f));
			dOTPoison = 0;
		}
	}
}
