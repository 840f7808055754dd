/*
 * Drives a display-only blade master in the inventory. Awake registers it with the Map, sets a
 * slow looping idle and clears both swipe trails. Update then waits on a timer and alternates
 * between two antic clips, or two victory clips when victory is set, before crossfading back to
 * idle. Each weapon swap replaces the item and recomputes the gear description and inventory fire.
 */
using UnityEngine;
using System;

[AddComponentMenu("Characters/Blade Master Inventory")]
public class BladeMasterInventory : BladeMaster
{
	public bool victory;

	/// <summary>
	/// Incremented before each pick, so the first pick is odd and plays the "2" clip.
	/// </summary>
	private int anticCounter;

	/// <summary>
	/// Idle time that has built up since the last clip; a clip fires once it passes animationTime.
	/// </summary>
	private float animationCounter;

	/// <summary>
	/// Seconds left in the current clip; the idle timer is paused while this is above zero.
	/// </summary>
	private float animationIdleCounter;

	private float animationTime = 2f;

	/// <summary>
	/// Empty override, so the base LateUpdate does not run here.
	/// </summary>
	protected override void LateUpdate()
	{
	}

	protected override void Awake()
	{
		Initialise();
	}

	public override void Initialise()
	{
		if (!initialised)
		{
			initialised = true;
			map = (Map)UnityEngine.Object.FindObjectOfType(typeof(Map));
			// If no Map is found, initialised is already true, so later calls never retry.
			if (map != null)
			{
				Map.SetInventoryHero(this);
				x = transform.position.x;
				z = transform.position.z;
				animation["Idle"].speed = 0.33f;
				animation["Idle"].wrapMode = WrapMode.Loop;
				attackVariation = -1;
				leftSwipe.time = 0f;
				rightSwipe.time = 0f;
				rightSwipe.ClearTrail();
				leftSwipe.ClearTrail();
				auraManager = (AuraManager)UnityEngine.Object.FindObjectOfType(typeof(AuraManager));
			}
		}
	}

	public override void CalculateGear()
	{
		CalculateGearDescription();
		CalculateInventoryFire();
	}

	public override bool ReplacePrimaryWeapon(Item item)
	{
		primaryWeapon.ReplaceItem(item);
		CalculateGear();
		return true;
	}

	public override bool ReplaceSecondaryWeapon(Item item)
	{
		secondaryWeapon.ReplaceItem(item);
		CalculateGear();
		return true;
	}

	public override bool ReplaceAmulet(Item item)
	{
		CalculateGear();
		return true;
	}

	public override bool ReplaceRing(Item item)
	{
		CalculateGear();
		return true;
	}

	protected override void Update()
	{
		// Clamping the step stops one long frame from cutting a whole clip short.
		t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		if (animationIdleCounter <= 0f)
		{
			animationCounter += t;
			if (animationCounter > animationTime)
			{
				anticCounter++;
				if (victory)
				{
					if (anticCounter % 2 == 0)
					{
						animation.CrossFade("Victory1", 0.2f);
						animationIdleCounter = animation["Victory1"].length / animation["Victory1"].speed - 0.1f;
					}
					else
					{
						animation.CrossFade("Victory2", 0.2f);
						animationIdleCounter = animation["Victory2"].length / animation["Victory2"].speed - 0.1f;
					}
				}
				else if (anticCounter % 2 == 0)
				{
					animation["InventoryAntic1"].speed = 0.7f;
					animation.CrossFade("InventoryAntic1", 0.2f);
					// Real duration is length/speed minus a small lead; a 1.4s clip at speed 0.7
					// gives 1.95s.
					animationIdleCounter = animation["InventoryAntic1"].length / animation["InventoryAntic1"].speed - 0.05f;
				}
				else
				{
					animation["InventoryAntic2"].speed = 0.7f;
					animation.CrossFade("InventoryAntic2", 0.2f);
					animationIdleCounter = animation["InventoryAntic2"].length / animation["InventoryAntic2"].speed - 0.05f;
				}
				// Reset to a value from -6 to -2, so the next clip starts 4 to 8 seconds later.
				animationCounter = -UnityEngine.Random.value * 4f - 2f;
			}
		}
		else
		{
			animationIdleCounter -= t;
			if (animationIdleCounter <= 0f)
			{
				animation.CrossFade("Idle", 0.5f);
			}
		}
	}

	public void PlayVictoryAnimation()
	{
		// Sets no idle countdown, so the Update timer may replace this clip.
		animation.CrossFade("Victory2", 0.2f);
	}
}
