/*
 * Shows the hero on the inventory screen. It registers itself with the map once and recalculates
 * gear whenever an item is swapped. Update loops an idle animation with occasional fidget or
 * victory clips: it waits on a counter, crossfades into a clip, holds for the clip's length, then
 * blends back to idle.
 */
using UnityEngine;
 
[AddComponentMenu("Characters/Dark Ranger Inventory")]
public class DarkRangerInventory : DarkRanger
{	
	public bool victory = false;
	
	/// <summary>
	/// Counts the fidgets played; its parity picks between the two fidget clips.
	/// </summary>
	private int anticCounter = 0;
	
	private float animationCounter = 0;
	private float animationIdleCounter = 0;
	
	/// <summary>
	/// Seconds the counter must pass before the next clip; the counter restarts below zero, so the
	/// wait varies.
	/// </summary>
	private float animationTime = 2f;
	
	
	protected override void Awake()
	{
		Initialise();
	}
	
	public override void Initialise() 
	{
		// Repeated calls do nothing; without a Map in the scene only the flag is set and the hero
		// is left unplaced.
		if ( !initialised )
		{
			initialised = true;
			
			map = FindObjectOfType(typeof(Map)) as Map;
			if ( map != null )
			{
				Map.SetInventoryHero(this);
				
				director = FindObjectOfType(typeof(Director)) as Director;
				projectileController = FindObjectOfType(typeof(ProjectileController)) as ProjectileController;
				
				transform.position = map.GetHeroStartPosition();
				x = transform.position.x;
				z = transform.position.z;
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
		// Only the primary slot swaps the item before recalculating; the other Replace methods
		// here recalculate gear and report success.
		primaryWeapon.ReplaceItem(item);
		CalculateGear();
		return true;
	}
	
	public override bool ReplaceSecondaryWeapon(Item item) 
	{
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
        t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		
		if ( animationIdleCounter <= 0 ) 
		{
			animationCounter += t;
			
			if ( animationCounter > animationTime )
			{
				anticCounter ++;
				
				if ( victory )
				{
					animation.CrossFade("Victory", 0.2f);
					// The hold ends 0.1 s before the clip does, so the blend back to idle starts
					// just before the clip finishes.
					animationIdleCounter = animation["Victory"].length / animation["Victory"].speed - 0.1f;
				}
				else
				{
					// The first fidget has anticCounter 1, so clip 2 plays first and the two clips
					// then alternate.
					if ( anticCounter%2 == 0 )
					{
						animation.CrossFade("InventoryAntic1", 0.2f);
						animationIdleCounter = animation["InventoryAntic1"].length/animation["InventoryAntic1"].speed - 0.1f;
					}
					else
					{
						animation.CrossFade("InventoryAntic2", 0.2f);
						animationIdleCounter = animation["InventoryAntic2"].length/animation["InventoryAntic2"].speed - 0.1f;
					}
				}
				// Resets the counter to between −5 and −2, so climbing past 2 takes 4 to 7 seconds
				// of idle time.
				animationCounter = -Random.value * 3 - 2;
			}
		}		
		else
		{
			animationIdleCounter -= t;
			if ( animationIdleCounter <= 0 ) { animation.CrossFade("InventoryIdle", 0.5f); }
		}
	}
	
	/// <summary>
	/// Left empty so the base class's LateUpdate does not run for this display hero.
	/// </summary>
	protected override void LateUpdate()
	{
	}
	
	public void PlayVictoryAnimation()
	{
		// Plays victory once; setting victory makes the Update cycle repeat it in place of
		// fidgets.
		animation.CrossFade("Victory", 0.2f);
	}
}
