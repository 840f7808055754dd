/*
 * Runs one tile of an unlock grid. UnlockableObject shows an item's icon, name and cost, walks its
 * upgrade chain to find the level to buy next, and when a level is bought it reports the cost to
 * its UnlockController and moves to the next upgrade or shows mastered. ButtonUnlock is the tile's
 * buy button: it fades its sprite in and out and forwards touches to its UnlockableObject. While a
 * finger is down on the button, the tile's collider is moved out of reach. SetProperties must run
 * before Unlock, because Unlock uses the controller that SetProperties stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonUnlock : ButtonSimple
{
	public UnlockableObject unlockableObject;
	
	public override void Awake()
	{
		base.Awake();
		sprite = GetComponent<Sprite>();
		// On gamepad platforms a Cross shortcut is added but left disabled. UnlockableObject
		// enables it only while its tile is selected.
		if(Platform.usesGamepad)
		{
			XperiaButtonController controller = gameObject.AddComponent<XperiaButtonController>();
			controller.tipMessage = "SELECT";
			controller.shortcutKey = XperiaButton.Cross;
			controller.enabled = false;
		}
	}

	public override void Activate()
	{
		// The purchase runs first, and then the tile collider that FingerBegin moved away is put
		// back.
		unlockableObject.Unlock();
		
		unlockableObject.ResumeSelect();
	}
	
	public override void FingerCancel()
	{
		base.FingerCancel();
		
		unlockableObject.ResumeSelect();
	}
	
	public override void FingerBegin()
	{
		base.FingerBegin();
		
		// Moves the tile's collider away so this touch does not also land on the tile underneath.
		unlockableObject.CancelSelect();
	}
	
	protected override void Setup()
	{
		base.Setup();
	}
	
	/// <summary>
	/// Replaces the base update completely. Alpha moves toward 1 while entering and toward 0
	/// otherwise, at 1/enterTime per second, so an enterTime of 0.5 goes from 0 to 1 in half a
	/// second.
	/// </summary>
	protected override void Update()
	{
		float a = sprite.color.a;
		if(entering)
		{
			if(a < 1)
			{
				a += Time.deltaTime / enterTime;
				if(a > 1)
				{
					a = 1;
				}
				sprite.SetColor(new Color(colorR, colorG, colorB, a));
			}
		}
		else if(!entering)
		{
			if(a > 0)
			{
				a -= Time.deltaTime / enterTime;
				if(a < 0)
				{
					a = 0;
				}
				sprite.SetColor(new Color(colorR, colorG, colorB, a));
			}
		}
	}
}

public class UnlockableObject : MonoBehaviour
{
	public Unlockable unlockable;
	/// <summary>
	/// Holds the base item and each level that SetUnlockable walked past. It stays empty for items
	/// with no upgrade chain.
	/// </summary>
	public Unlockable[] upgrades;
	public GameObject lockedOverlay;
	public GameObject selectedOverlay;
	public SpriteText descriptionText;
	public SpriteText costText;
	public Sprite icon;
	public ButtonUnlock unlockButton;
	public AudioClip soundUnlockEffect;
	
	protected Sound sound;
	/// <summary>
	/// Set when a required adventure is not completed. It keeps the locked overlay showing through
	/// HideOverlays and ShowLockedOverlay.
	/// </summary>
	protected bool unavailable = false;
	
	/// <summary>
	/// The tile's position as reported to the controller. It stays -1 until SetProperties runs.
	/// </summary>
	protected int index = -1;
	
	private int nextUpgradesIndex = 0;
	protected UnlockController controller;
	private BoxCollider boxCollider;
	protected MenuEffectsController effectController;
	
	/// <summary>
	/// Localized labels shared by every instance and filled in by the first Awake.
	/// </summary>
	protected static string equipString = string.Empty;
	protected static string equippedString = string.Empty;
	protected static string unlockString = string.Empty;
	protected static string requiresString = string.Empty;
	protected static string masteredString = string.Empty;
	protected static string improveString = string.Empty;
	protected static string learnString = string.Empty;
	protected static string studyString = string.Empty;
	protected static string trainString = string.Empty;
	
	/// <summary>
	/// Deactivates the object and its children and starts with an empty upgrade list, so the tile
	/// stays hidden and empty until the controller sets it up and shows it.
	/// </summary>
	protected virtual void Awake()    // Use this for initialization
	{
		sound = FindObjectOfType(typeof(Sound)) as Sound;
		descriptionText.Reset();
		costText.Reset();
		upgrades = new Unlockable[0];
		gameObject.SetActiveRecursively(false);
		boxCollider = GetComponent<BoxCollider>();
		effectController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;
		// A length under 2 means the labels are not loaded yet, so the Language lookups run once
		// for all tiles.
		if(equipString.Length < 2)
		{
			equipString = Language.Get("EQUIP");
			equippedString = Language.Get("EQUIPPED");
			unlockString = Language.Get("UNLOCK");
			requiresString = Language.Get("REQUIRES QUEST");
			masteredString = Language.Get("MASTERED");
			improveString = Language.Get("IMPROVE");
			learnString = Language.Get("LEARN");
			studyString = Language.Get("STUDY");
			trainString = Language.Get("TRAIN");
		}
	}

	public void ShowLockedOverlay(bool show)
	{
		if(lockedOverlay != null && unlockable != null)
		{
			// The overlay shows only when the item is quest-blocked, showing is requested, and the
			// item is not already unlocked.
			lockedOverlay.active = unavailable && show && !unlockable.Unlocked();
		}
	}
	
	public void Lock()
	{
		if(lockedOverlay != null)
		{
			lockedOverlay.active = true;
		}
		
		// Passing false marks the current level as locked again.
		unlockable.Unlock(false);
	}
	
	public virtual void UnEquip()
	{
	}
	
	/// <summary>
	/// Buys the current level. An already-unlocked level is ignored. An affordable one plays
	/// effects, is marked unlocked and is replaced by its upgrade. An unaffordable one is reported
	/// to the controller as a failed attempt.
	/// </summary>
	public virtual void Unlock()
	{
		if(unlockable != null && unlockable.Unlocked())
		{
			return;
		}
		
		if(unlockable != null && controller.CanAfford(unlockable.GetUnlockCost()))
		{
			// Kept so the controller is told the cost of the level just bought, not the cost of
			// the upgrade that replaces it below.
			Unlockable oldUnlockable = unlockable;
			effectController.MakeSparkles(icon.transform.position - new Vector3(0, 0, 65), 50, new Vector3(440, 440, 10));
			if(sound != null)
			{
				sound.PlaySoundEffect(soundUnlockEffect, 0.5f);
			}
			effectController.MakeRing(icon.transform.position - new Vector3(0, 0, 25), 3, 0.4f);
			if(lockedOverlay != null)
			{
				lockedOverlay.active = false;
			}
			
			unlockable.Unlock(true);
			
			if(unlockable.GetUpgrade() != null)
			{
				// The tile moves on to the next level and shows its name, its improve cost and a
				// smaller cost label.
				unlockable = unlockable.GetUpgrade();
				
				icon.renderer.material.mainTexture = unlockable.GetTexture();
				descriptionText.Text = unlockable.GetUnlockableName();
				costText.Text = improveString + " <gold>" + unlockable.GetUnlockCost() + "<>";
				costText.wrapWidth = 300;
				costText.transform.localScale = Vector3.one * 0.8f;
			}
			else
			{
				// Maximum level
				if(unlockButton != null && unlockButton.collider != null)
				{
					Destroy(unlockButton.collider);
				}
				
				if(upgrades != null && upgrades.Length > 0)
				{
					costText.Text = "<ice>" + masteredString + "<>";
				}
				else
				{
					costText.Text = "<ice>" + masteredString + "<>";
				}
				costText.transform.localScale = Vector3.one * 0.9f;				
			}
			
			// For example, buying a level that costs 100 whose upgrade costs 200 reports 100 here.
			controller.UnlockCurrent(index, oldUnlockable.GetUnlockCost());
		}
		else if(unlockable != null)
		{
			controller.FailedUnlock(index, unlockable.GetUnlockCost());
		}
		else
		{
			Debug.LogError("I have no unlockable !! ");
		}
	}
	
	/// <summary>
	/// Chooses which level of the chain to show and the label that goes with it. A quest-blocked
	/// item gets a requirement message. A chained item shows its first unbought level. A single
	/// item shows learn, study or train with its cost, or mastered.
	/// </summary>
	public virtual void SetUnlockable(Unlockable u)
	{
		if(u != null)
		{
			unlockable = u;
			int requiredAdventure = u.GetRequiredAdventure();
			// A negative required adventure means there is no requirement. The displayed number is
			// one-based, so adventure 0 shows as 1.
			if(requiredAdventure >= 0 && !GameController.IsAdventureCompleted(
				Map.heroType, requiredAdventure))
			{
				unavailable = true;
				lockedOverlay.active = true;
				// Destroying the button component means a blocked tile cannot be bought.
				Destroy(unlockButton);
				// Requires so and so quest
				costText.Text = "<physical>" + requiresString + " <><gold>" 
					+ (requiredAdventure + 1) + "<>";
				costText.wrapWidth = 300;
				costText.transform.localScale *= 0.75f;
			}
			else
			{
				unlockable = u;
				
				if(u.GetUpgrade() != null)
				{
					List<Unlockable> upList = new List<Unlockable>();
					upList.Add(unlockable);
					
					// Forward set Unlocked
					int foolsGuard = 0;
					Unlockable ups = u.GetUpgrade();
					// Loads the saved unlocked state of up to 20 upgrades so that the walk below
					// sees it.
					while(ups != null && foolsGuard < 20)
					{
						ups.LoadUnlocked();
						foolsGuard++;
						ups = ups.GetUpgrade();
					}
					
					foolsGuard = 0;
					Unlockable up = u;
					nextUpgradesIndex = 1;
					// Walks forward while the current level is unlocked. For example, with the
					// base and level 2 bought but not level 3, unlockable ends on level 3 and
					// upgrades holds base, level 2 and level 3.
					while(up.GetUpgrade() != null && unlockable.Unlocked() && foolsGuard < 20)
					{
						if(up.GetUpgrade() != null && up.Unlocked())
						{
							unlockable = up.GetUpgrade();
							nextUpgradesIndex = foolsGuard + 1;
						}
						upList.Add(up.GetUpgrade());
						up = up.GetUpgrade();
						foolsGuard++;
					}
					upgrades = upList.ToArray();

					// The chosen level is unlocked only when the walk reached the last level with
					// everything bought.
					if(unlockable.Unlocked())
					{
						costText.Text = "<ice>" + masteredString + "<>";
					}
					else
					{
						// If nothing is bought yet, perks show learn and other types show train.
						// Once a later level is reached, the tile shows improve.
						if(unlockable == u)
						{
							if(unlockable.GetUnlockableType() == UnlockableType.Perk)
							{
								costText.Text = learnString + " <gold>" + unlockable.GetUnlockCost() + "<>";
							}
							else
							{
								costText.Text = trainString + " <gold>" + unlockable.GetUnlockCost() + "<>";
							}
							costText.wrapWidth = 270;
							costText.transform.localScale = Vector3.one * 0.9f;
						}
						else
						{
							costText.Text = improveString + " <gold>" + unlockable.GetUnlockCost() + "<>";
							costText.wrapWidth = 300;
							costText.transform.localScale = Vector3.one * 0.8f;
						}
					}
					icon.renderer.material.mainTexture = unlockable.GetTexture();
				}
				else
				{
					if(!u.Unlocked())
					{
						// Amulets, crystals, rings, books and scrolls show study, and every other
						// type that is not a perk shows train.
						if(unlockable.GetUnlockableType() == UnlockableType.Perk)
						{
							costText.Text = learnString + " <gold>" + unlockable.GetUnlockCost() + "<>";
						}
						else if(unlockable.GetUnlockableType() == UnlockableType.Amulet
							|| unlockable.GetUnlockableType() == UnlockableType.Crystal
							|| unlockable.GetUnlockableType() == UnlockableType.Ring
							|| unlockable.GetUnlockableType() == UnlockableType.Book
							|| unlockable.GetUnlockableType() == UnlockableType.Scroll)
						{
							costText.Text = studyString + " <gold>" + unlockable.GetUnlockCost() + "<>";
						}
						else
						{
							costText.Text = trainString + " <gold>" + unlockable.GetUnlockCost() + "<>";
						}
					}
					else
					{
						// A fully bought single item shows mastered and loses the button's
						// collider.
						costText.Text = "<ice>" + masteredString + "<>";
						
						// Maximum level
						if(unlockButton != null && unlockButton.collider != null)
						{
							Destroy(unlockButton.collider);
						}
					}
				}
			}
			// This runs for both blocked and available items and names whichever level was chosen
			// above.
			if(descriptionText != null)
			{
				if(u == null || unlockable == null)
				{
					Debug.LogError("WTF unlockable null ");
				}
				descriptionText.Text = unlockable.GetUnlockableName();
			}
		}
		else
		{
			Debug.LogError("Unlockable Assignment = null ");
		}
	}

	public void FingerEnd()
	{
		Select();
	}
	
	public void FingerCancel()
	{
		Unselect();
	}
	
	public void CancelSelect()
	{
		if(boxCollider != null)
		{
			// Moving the centre 1000 units up puts the collider out of reach of touches.
			// ResumeSelect puts it back at the origin.
			boxCollider.center = Vector3.up * 1000;
		}
	}
	
	public void ResumeSelect()
	{
		if(boxCollider != null)
		{
			boxCollider.center = Vector3.zero;
		}
	}

	public void Select()
	{
		// Without a controller, only the overlay and the gamepad shortcut are turned on.
		if(controller != null)
		{
			Debug.Log("Select " + gameObject.name + " unlockable " + unlockable.GetName());
			if(!unlockable.Unlocked())
			{
				if(upgrades.Length > 0)
				{
					controller.SetDescription(unlockable.GetUnlockableDescription());
					Debug.Log("Set Description " + gameObject.name);
				}
				else
				{
					controller.SetDescription(unlockable.GetUnlockableDescription());
					Debug.Log("Set Description " + gameObject.name + "  " + unlockable.GetUnlockableDescription());
				}
			}
			else
			{
				Debug.Log("Set Description " + gameObject.name);
				controller.SetDescription(unlockable.GetUnlockableDescription());
			}
			controller.DeselectUnlockableObjects();
		}

		selectedOverlay.active = true;
		
		// Show unlockButton
		if(unlockButton != null)
		{
			XperiaButtonController xbc = unlockButton.GetComponent<XperiaButtonController>();
			if(xbc != null)
			{
				xbc.enabled = true;
			}
		}
	}

	public void Unselect()
	{
		selectedOverlay.active = false;
		
		// Hide unlock
		if(unlockButton != null)
		{
			XperiaButtonController xbc = unlockButton.GetComponent<XperiaButtonController>();
			if(xbc != null)
			{
				xbc.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Selection state is just the active flag of the overlay.
	/// </summary>
	public bool selected
	{
		get
		{
			return selectedOverlay.active;
		}
	}
	
	/// <summary>
	/// Stores the controller and index, then lets SetUnlockable choose the level to show. A null
	/// item only logs an error and leaves the tile unset.
	/// </summary>
	public void SetProperties(Unlockable unlockable, UnlockController controller, int index)
	{
		if(unlockable != null)
		{
			this.controller = controller;
			
			SetUnlockable(unlockable);
			
			icon.renderer.material.mainTexture = unlockable.GetTexture();
			this.index = index;
		}
		else
		{
			Debug.LogError("No Unlockable ");
		}
	}
	
	/// <summary>
	/// Every frame, this keeps the gamepad shortcut enabled only while the selected overlay is
	/// showing.
	/// </summary>
	void Update()
	{
		if(unlockButton != null)
		{
			XperiaButtonController xbc = unlockButton.GetComponent<XperiaButtonController>();
			if(xbc != null)
			{
				xbc.enabled = selectedOverlay.active;
			}
		}
	}

	internal void HideOverlays()
	{
		if(!unavailable)
		{
			// A quest-blocked tile keeps its locked overlay.
			lockedOverlay.active = false;
		}
		selectedOverlay.active = false;
	}

	internal void ChangeTexture(Texture texture)
	{
		icon.renderer.material.mainTexture = texture;
	}
}
