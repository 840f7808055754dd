/*
 * Acts as the map button for one level index. Unlock sets its state: locked nodes get a small
 * collider and the locked marker, and completed nodes get the completed flag. Unlocked but
 * uncompleted nodes keep the marker for 1.66 seconds, shrink it over the last third of a second,
 * then show their flag. Pressing an unlocked, usable node reports its index to the controller
 * stored by Setup, bounces the flag and spawns a ring; while selected, Update emits sparkles.
 */
using UnityEngine;

public class MacroMapSprite : ButtonSimple
{
	public int macroMapIndex;
	
	public int connectedTo = -1;
	
	protected MacroMapController mapController;
	
	public MacroMapFlagWave prefabUnlockedObject;
	public MacroMapFlagWave prefabCompletedObject;
	public GameObject prefabLockedObject;
	public MacroMapFlagWave flagObject;
	GameObject lockedObject;
	
	MenuEffectsController effectsController;
	
	float sparkleCounter = 0.01f;
	
	bool selected;
	
	protected float delay;
	
	protected bool unlocked;
	
	protected float xObjectScale = 1F;

	public void Awake ()
	{
		ActivationMethod += Pressed;
		base.Awake();
		
		if(GetComponent<Sprite>() != null)
		{
			// The node draws nothing itself; its visuals come from the flag and marker children.
			Destroy(GetComponent<Sprite>());

			if(renderer != null)
				Destroy(renderer);
		}
		
		selected = false;
		
		// Every node starts with the locked marker; Unlock removes it for completed nodes.
		MakeX();
		
		effectsController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;
	}
	
	public void SimulatePress()
	{
		Pressed();
	}
	
	protected void Pressed()
	{
		// Presses are ignored while the node is locked or deactivated.
		if(unlocked && usable)
		{
			selected = true;
			mapController.Select(macroMapIndex);
			
			if(flagObject != null)
			{
				flagObject.Bounce();
			}
			
			effectsController.MakeRing(transform.position, 5F, 0.4F);
		}
	}
	
	public void Setup(MacroMapController controller, int id)
	{
		macroMapIndex = id;
		mapController = controller;
		
		transform.position = position;
	}
	
	public void Deactivate()
	{
		usable = false;
	}
	
	public void Reactivate()
	{
		usable = true;
	}
	
	public bool isSelected
	{
		get { return selected; }
	}
	
	public bool isUsable
	{
		get { return usable; }
	}
	
	public void Unlock(bool isUnlocked, bool isCompleted)
	{
		unlocked = isUnlocked;
		
		if(unlocked)
		{
			if(isCompleted)
			{
				// DestroyX only removes the marker when no unlock delay is pending.
				DestroyX();
			}
			
			BoxCollider collider = GetComponent<BoxCollider>();
			if(collider != null)
			{
				// Unlocked nodes get a 128×150 hit box raised 40 units to cover the flag; locked
				// ones shrink to 32×32 at the centre.
				collider.center = Vector3.up * 40f;
				collider.size = new Vector3(128f, 150f, 2f);
			}
			
			if(flagObject == null)
			{
				if(isCompleted)
				{
					flagObject = Instantiate(prefabCompletedObject) as MacroMapFlagWave;
					flagObject.transform.parent = transform;
					flagObject.transform.localPosition = Vector3.zero;
					flagObject.Unbounce();
				}
				else
				{
					flagObject = Instantiate(prefabUnlockedObject) as MacroMapFlagWave;
					flagObject.transform.parent = transform;
					flagObject.transform.localPosition = Vector3.zero;
					// The flag stays hidden until Update's delay runs out and calls Appear.
					flagObject.gameObject.SetActiveRecursively(false);
					
					delay = 1.66F;
					MakeX();
					// The marker's current x scale is stored so Update's shrink is relative to it.
					xObjectScale = lockedObject.transform.localScale.x;
				}
			}
		}
		else
		{
			BoxCollider collider = GetComponent<BoxCollider>();
			if(collider != null)
			{
				collider.center = Vector3.zero;
				collider.size = new Vector3(32f, 32f, 2f);
			}
			
			if(flagObject != null)
			{
				Destroy(flagObject.gameObject);
			}
			
			MakeX();
		}
	}
	
	void MakeX()
	{
		if(lockedObject == null)
		{
			lockedObject = Instantiate(prefabLockedObject) as GameObject;
			lockedObject.transform.parent = transform;
			lockedObject.transform.localPosition = Vector3.zero;
		}
	}
	
	void DestroyX()
	{
		if(lockedObject != null && delay <= 0f)
		{
			Destroy(lockedObject);
		}
	}
	
	public override void Hilight()
	{
		if(unlocked)
			MakeX();
	}
	
	public override void Unhilight()
	{
		if(unlocked)
		{
			DestroyX();
			flagObject.Unbounce();
			
			selected = false;
		}
	}
	
	public void Select()
	{
		if(unlocked)
		{
			hilighted = true;
			
			if(flagObject != null)
				flagObject.Bounce();
			
			MakeX();
			selected = true;
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		if(selected)
		{
			t = Time.deltaTime;
			
			sparkleCounter += t;
			// The counter drops by 0.075 after passing 0.0667, carrying leftover time forward, so
			// 3 sparkles come roughly every 0.07 seconds.
			if(sparkleCounter > 0.0667F)
			{
				sparkleCounter -= 0.075F;
				
				effectsController.MakeSpecialSparkles(transform.position + Vector3.up * 5F + Vector3.forward * 12f, 3);
			}
		}
		
		if(delay > 0f)
		{
			delay -= Mathf.Clamp(Time.deltaTime, 0F, 0.0334F);
			
			if(delay < 0.333F && lockedObject != null)
			{
				// During the last 0.333 s the marker shrinks linearly: at delay 0.333 it is at
				// full scale, and at 0.1 it is at 30%.
				lockedObject.transform.localScale = Vector3.one * delay * 3f * xObjectScale;
			}
			
			if( delay < 0f)
			{
				if(flagObject != null)
				{
					flagObject.Appear();
				}
				
				// delay is now below zero, so DestroyX is allowed to remove the marker.
				DestroyX();
			}
		}
	}
}
