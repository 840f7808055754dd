/*
 * Drives the hero's inventory screen each frame: Process runs SyncWithHero, UpdateItemInfo and
 * then HandleInput. Item moves and discards go through the hero's Inventory, and each one ends in
 * Refresh. Refresh redraws every slot widget and raises two pending flags. The next Process
 * consumes those flags, rewriting the gold, level, experience and item-stats text only where
 * values changed. Slots below 12 are the ones that can be equipped from or sold, while 12 and
 * above count as equipment slots. Gamepad input moves the selection with the d-pad and acts with
 * the face buttons; drag-and-drop arrives through the InterfaceInventory overrides.
 */
using UnityEngine;

public class PrpgInventory : InterfaceInventory
{
	public PrpgInterface interfaceController;
	
	public SpriteSelector characterType;
	public SpriteSelector primaryWeaponIcon;
	public SpriteSelector secondaryWeaponIcon;
	
	public InventorySlot[] slots;
	
	public Button returnButton;
	public SpriteTextControl gold;
	public SpriteTextControl itemStats; // item name + stats panel.
	public SpriteTextControl level;
	public SpriteTextControl experience;
	
	public DiscardArea discard;
	
	public AudioClip discardItemSound;
	
	private Hero hero;
	
	/// <summary>
	/// _firstHeroSync makes SyncWithHero set the class and weapon icons once, and ForceSync raises
	/// it again. The two pending flags start true so the first Process fills every label.
	/// </summary>
	private bool _firstHeroSync = true;
	private bool _hasPendingRefresh = true;
	private bool _hasPendingItemRefresh = true;
	/// <summary>
	/// These cache the last values written to the labels. The level cache starts at -2 so the first
	/// sync always writes the level text. Gold and experience start at 0, so a hero with 0 of
	/// either leaves that label as it was.
	/// </summary>
	private int _lastGoldCount = 0;
	private int _lastLevelNo = -2;
	private int _lastExp = 0;
	private int _lastMaxExp = 0;
	/// <summary>
	/// Selected slot index, or -1 for no selection. No source is stored, because every slot on this
	/// screen belongs to the hero's inventory.
	/// </summary>
	private int _selectedItemIndex = -1;
	
	public ToolTip helpSpriteDragEqupment;
	public ToolTip helpSpriteDestroyMarker;
	public ToolTip helpSpriteExit;
	public ToolTip helpSpritePlayerGold;
	public ToolTip helpSpritePlayerItems;

	protected override void Awake()
	{
		base.Awake();
		
		hero = SingletonLoader.GetHero();
		// Tooltips start hidden until ShowToolTips is called.
		HideToolTips();
		
		Inventory inventory = hero.GetInventory();
		if(inventory != null)
		{
			inventory.RegisterPRPGInventory(this);
		}
	}

	public override void Process(InterfaceRoot root)
	{
		base.Process(root);
		
		SyncWithHero();
		
		UpdateItemInfo();
		
		HandleInput();
	}
	
	public void ForceSync()
	{
		// Raising the flag makes SyncWithHero reapply the icon indices from Map.heroType
		// immediately, instead of waiting for the next Process.
		_firstHeroSync = true;
		SyncWithHero();
	}
	
	private void SyncWithHero()
	{
		// The hero is fetched again if it was missing. If it is still null, the whole sync is
		// skipped for this frame and the pending flags stay set.
		if(hero == null)
			hero = SingletonLoader.GetHero();
		
		if(hero != null)
		{
			if(_firstHeroSync)
			{
				_firstHeroSync = false;
				
				// Sync icons when a new hero has been selected.
				if(Map.heroType == HeroType.BladeMaster)
				{
					characterType.Index = 0;
					
					primaryWeaponIcon.Index = 0;
					secondaryWeaponIcon.Index = 0;
				}
				else if(Map.heroType == HeroType.DarkRanger)
				{
					characterType.Index = 1;
					
					primaryWeaponIcon.Index = 1;
					secondaryWeaponIcon.Index = 1;
				}
				else if(Map.heroType == HeroType.BattleMage)
				{
					characterType.Index = 2;
					
					primaryWeaponIcon.Index = 2;
					secondaryWeaponIcon.Index = 2;
				}
			}
			
			// This block runs only after Refresh raised the flag, and each label is rewritten only
			// when its value differs from the cache.
			if(_hasPendingRefresh)
			{
				// Change amount of gold.
				int currentGoldCount = hero.GetGold();
				if(_lastGoldCount != currentGoldCount)
				{
					gold.Text = currentGoldCount.ToString();
					_lastGoldCount = currentGoldCount;
				}
				
				// Change level status.
				int currentLevelNo = hero.GetLevel();
				if (_lastLevelNo != currentLevelNo)
				{
					string levelStr = Language.Get("HERO LEVEL") + " " + currentLevelNo;
					level.Text = levelStr;
					
					_lastLevelNo = currentLevelNo;
				}
				
				// Change amount of experience.
				int curExp = Mathf.FloorToInt(hero.experience);
				int maxExp = Mathf.FloorToInt(hero.maxExperience);
				if (_lastExp != curExp || _lastMaxExp != maxExp)
				{
					string expStr = curExp + "/" + maxExp + " " +
						Language.Get("EXPERIENCE ABREVIATED");
					
					experience.Text = expStr;
					
					_lastExp = curExp;
					_lastMaxExp = maxExp;
				}
				
				// The discard area is refreshed on the same pending flag as the labels.
				discard.Refresh();
				
				_hasPendingRefresh = false;
			}
		}
	}
	
	private void UpdateItemInfo()
	{
		// Update item info.
		if(_hasPendingItemRefresh)
		{
			// The description is read from the hero's inventory for the selected index; -1 blanks
			// the panel.
			if(_selectedItemIndex != -1)
			{
				itemStats.Text = hero.GetInventory().GetItemDescription(_selectedItemIndex);
			}
			else
			{
				itemStats.Text = string.Empty;
			}
			
			_hasPendingItemRefresh = false;
		}
	}
	
	public void SetStatsText(string text)
	{
		itemStats.Text = text;
	}
	
	private void HandleInput()
	{
		// Closing clears the selection and switches the interface back to HUD mode. The rest of
		// this method still runs in the same frame.
		if(returnButton.Clicked || Input.GetKeyDown(Platform.BackButton))
		{
			// Close the inventory.
			
			_selectedItemIndex = -1;
			
			interfaceController.mode = InterfaceMode.Hud;
			HideToolTips();
		}
		
		// Gamepad-specific controls.
		if(Platform.usesGamepad)
		{
			// Pick an item if nothing has been selected.
			if(_selectedItemIndex == -1)
			{
				// With no selection, the first non-empty slot in array order is selected. If every
				// slot is empty, nothing is selected and the d-pad block below is skipped.
				for(int i = 0; i < slots.Length; i++)
				{
					if(!IsSlotEmpty(ItemSource.Inventory, i))
					{
						SelectItem(ItemSource.Inventory, i);
						break;
					}
				}
			}
			else
			{
				// Button tips and face-button actions run only when the tips overlay exists. Only
				// slots below 12 get equip and sell actions; selecting 12 or above hides all three
				// tips.
				if(XperiaControlTips.instance != null)
				{
					// Handle different equipping options here.
					// This is kind of wack, but it works.
					
					if(_selectedItemIndex < 12)
					{
						// Only inventory items can be equipped.
						
						Item currentItem = hero.GetInventory().GetItem(_selectedItemIndex);
						
						// A BladeMaster weapon can go to either slot 12 or slot 13, so Cross and
						// Square each name one target. After HandleDrop, the selection is moved
						// explicitly to that equipment slot.
						if(hero.heroType == HeroType.BladeMaster &&
						   (currentItem.itemType == ItemType.PrimaryWeapon ||
							currentItem.itemType == ItemType.SecondaryWeapon))
						{
							// If the hero is Samurai and the item is a SWORD, we're gonna have
							// to ask: should the item be equipped to primary or secondary slot?
							
							XperiaControlTips.instance.ShowTip(XperiaButton.Cross, "EQUIP LEFT");
							XperiaControlTips.instance.ShowTip(XperiaButton.Square, "EQUIP RIGHT");
							
							if(Input.GetKeyDown(XperiaPlay.Cross))
							{
								HandleDrop(ItemSource.Inventory, _selectedItemIndex, ItemSource.Inventory, 12);
								SelectItem(ItemSource.Inventory, 12);
							}
							
							if(Input.GetKeyDown(XperiaPlay.Square))
							{
								HandleDrop(ItemSource.Inventory, _selectedItemIndex, ItemSource.Inventory, 13);
								SelectItem(ItemSource.Inventory, 13);
							}
						}
						else
						{
							// Find a valid equipment slot.
							int validTarget = -1;
							
							// Every equipment slot from 12 to 15 is tested, and later matches
							// overwrite earlier ones. The highest valid slot is therefore chosen,
							// e.g. valid 12 and 14 gives 14.
							for(int i = 12; i < 16; i++)
							{
								if(hero.GetInventory().IsSwapValidQuiet(_selectedItemIndex, i))
									validTarget = i;
							}
							
							if(validTarget != -1)
							{
								XperiaControlTips.instance.ShowTip(XperiaButton.Cross, "EQUIP");
								
								if(Input.GetKeyDown(XperiaPlay.Cross))
								{
									HandleDrop(ItemSource.Inventory, _selectedItemIndex, ItemSource.Inventory, validTarget);
									SelectItem(ItemSource.Inventory, validTarget);
								}
							}
							else
								XperiaControlTips.instance.HideTip(XperiaButton.Cross);
							
							XperiaControlTips.instance.HideTip(XperiaButton.Square);
						}
						
						
						// Sell.
						XperiaControlTips.instance.ShowTip(XperiaButton.Triangle, "SELL");
						
						if(Input.GetKeyDown(XperiaPlay.Triangle))
						{
							// HandleDiscard clears the selection, so the d-pad block below is
							// skipped for the rest of this frame.
							HandleDiscard(_selectedItemIndex);
						}
					}
					else
					{
						XperiaControlTips.instance.HideTip(XperiaButton.Cross);
						XperiaControlTips.instance.HideTip(XperiaButton.Square);
						XperiaControlTips.instance.HideTip(XperiaButton.Triangle);
					}
				}
			}
			
			// The d-pad can be used to select items.
			if(_selectedItemIndex != -1)
			{
				// The d-pad moves the selection to another non-empty slot whose offset from the
				// current slot points the same way as the press, meaning a positive dot product.
				Vector2 dPad = XperiaPlay.GetDPadDown();
				if(dPad != Vector2.zero)
				{
					int targetIndex = -1;
					float targetDistance = 0.0f;
					
					// Array position i is used as inventory slot i, both for the emptiness check
					// and for the position lookup.
					for(int i = 0; i < slots.Length; i++)
					{
						if(i != _selectedItemIndex)
						if(!IsSlotEmpty(ItemSource.Inventory, i))
						{
							Vector2 curDir;
							curDir.x = slots[i].position.x - slots[_selectedItemIndex].position.x;
							curDir.y = slots[i].position.y - slots[_selectedItemIndex].position.y;
							
							// Check if it's in the right direction.
							if(Vector2.Dot(curDir, dPad) > 0.0f)
							{
								// The score is the distance between the offset and the d-pad
								// vector, not the raw slot distance, so sideways drift also costs.
								// For a right press (1,0), offsets (2,0) and (1,3) score 1 and 3,
								// so the first wins. On a tie, the lower index is kept.
								float dist = Vector2.Distance(curDir, dPad);
								if(targetIndex == -1 || dist < targetDistance)
								{
									targetIndex = i;
									targetDistance = dist;
								}
							}
						}
					}
					
					if(targetIndex != -1)
					{
						SelectItem(ItemSource.Inventory, targetIndex);
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Slot widgets are redrawn now, while label and stats updates wait for the next Process
	/// through both pending flags.
	/// </summary>
	public void Refresh()
	{
		// Update slots one by one when needed.
		int length;
		length = slots.Length;
		for(int i = 0; i < length; i++)
		{
			slots[i].Refresh();
		}
		
		_hasPendingRefresh = true;
		_hasPendingItemRefresh = true;
	}
	
	public override void HandleDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot)
	{
		// eqipped items
		if(toSlot >= 12)
		{
			// Any drop onto slot 12 or above dismisses the drag hint and records that the player
			// has equipped an item.
			helpSpriteDragEqupment.Disappear();
			GameController.SetPlayerHelp_HasEquippedItem();
		}
		
		hero.GetInventory().SwapItems(fromSlot, toSlot);
		// After the swap, the selection stays on fromSlot, which now holds the item that was in
		// toSlot. If fromSlot was left empty, the selection follows the moved item to toSlot.
		SelectItem(fromSource, IsSlotEmpty(fromSource, fromSlot) ? toSlot : fromSlot);
		PlayItemSpecificDropSound(fromSource, fromSlot);
		// Refresh runs last so the slots and labels reflect the swapped inventory.
		Refresh();
	}
	
	public void HandleDiscard(int slotId)
	{
		helpSpriteDestroyMarker.Disappear();
		GameController.SetPlayerHelp_HasDestroyedItem();
		
		hero.GetInventory().DiscardItem(slotId);
		// The selection is cleared because the discarded slot no longer holds the item.
		SelectItem(ItemSource.Inventory, -1);
		PlaySound(discardItemSound);
		Refresh();
	}
	
	public override bool ValidateDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot) //can i drop an item in a particular place?
	{
		// A drop onto its own starting slot is treated as a click: the item's description is shown
		// and false is returned, so nothing moves. Both source arguments are ignored here.
		if(fromSlot != toSlot) // the first time you mouse down on an item, it calls this function
		{
			// if(dropped a new item into a new slot) ask if this is cool
			return hero.GetInventory().IsSwapValid(fromSlot, toSlot); // if dropped on the same slot, it calls the description
		}
		else
		{
			SetStatsText(hero.GetInventory().GetItemDescription(fromSlot));
			return false;
		}
	}
	
	public override bool IsItemSelected(ItemSource source, int slot)
	{
		// The source is ignored; only the slot index is compared.
		return _selectedItemIndex == slot;
	}
	
	public override void SelectItem(ItemSource source, int slot) // select item
	{
		_selectedItemIndex = slot;
		_hasPendingItemRefresh = true;
		
		// Selecting an equipment slot counts as equipping for the help flags. Any other index,
		// including -1 on deselection, dismisses the gold and items hints.
		if(slot >= 12)
		{
			helpSpriteDragEqupment.Disappear();
			GameController.SetPlayerHelp_HasEquippedItem();
		}
		else
		{
			helpSpritePlayerItems.Disappear();
			helpSpritePlayerGold.Disappear();
		}
	}
	
	public override bool IsSlotEmpty(ItemSource source, int slot) //item available?
	{
		// The source is ignored in these lookups; every index goes to the hero's inventory.
		return !hero.GetInventory().HasItem(slot);
	}
	
	public override Texture GetItemTexture(ItemSource source, int slot) //items icon
	{
		return hero.GetInventory().GetItemTexture(slot);
	}
	
	public override ItemType GetItemType(ItemSource source, int slot) //what item type it is (used in slots color indexes)
	{
		return hero.GetInventory().GetItemType(slot);
	}
	
	public override void ChangeHighlightedSlots(SlotLink selectedSlot)
	{
		Inventory inventory = hero.GetInventory();
		Item selectedItem = inventory.GetItem(selectedSlot.Slot);
		// Slots are matched by their index field, not by array position. The selected item's own
		// widget is never highlighted, and every other slot is highlighted exactly when its index
		// appears in the suitable list.
		int[] suitableSlots = inventory.GetSuitableSlotIDs(selectedItem);
		
		// mark eligible slots as highlighted = green color
		for(int i = 0, n = slots.Length; i < n; i++)
		{
			if(slots[i].index == selectedSlot.Slot)
			{
				slots[i].IsHighlighted = false;
				continue;
			}
			
			bool isSuitable = false;
			
			for(int j = 0, m = suitableSlots.Length; j < m; j++)
			{
				if(suitableSlots[j] == slots[i].index)
				{
					isSuitable = true;
					break;
				}
			}
			
			slots[i].IsHighlighted = isSuitable;
		}
	}
	
	public override void ClearHighlightedSlots()
	{
		for(int i = 0, n = slots.Length; i < n; i++)
		{
			slots[i].IsHighlighted = false;
		}
	}
	
	public override void DestroySelf()
	{
		// Slot widgets are destroyed before their references are cleared, and base.DestroySelf
		// runs after the fields above are released.
		interfaceController = null;
		hero = null;
		
		characterType = null;
		primaryWeaponIcon = null;
		secondaryWeaponIcon = null;
		
		if(slots != null)
		{
			for(int i = 0; i < slots.Length; i++)
			{
				if(slots[i] != null)
				{
					slots[i].DestroySelf();
					slots[i] = null;
				}
			}
			
			slots = null;
		}
		
		returnButton = null;
		gold = null;
		itemStats = null;
		
		level = null;
		experience = null;
		
		discard = null;
		
		discardItemSound = null;
		
		base.DestroySelf();
	}
	
	public void HideToolTips()
	{
		helpSpriteDragEqupment.Hide();
		helpSpriteDestroyMarker.Hide();
		helpSpriteExit.Hide();
		helpSpritePlayerGold.Hide();
		helpSpritePlayerItems.Hide();
	}
	
	public void ShowToolTips()
	{
		// The first opening shows the exit, gold, items and destroy hints and records that it
		// happened. Later openings hide those hints.
		if(!GameController.GetPlayerHelp_HasOpenedInventory())
		{
			helpSpriteDestroyMarker.Appear();
			helpSpriteExit.Appear();
			helpSpritePlayerGold.Appear();
			helpSpritePlayerItems.Appear();
			
			GameController.SetPlayerHelp_HasOpenedInventory();
		}
		else
		{
			helpSpriteDestroyMarker.Hide();
			helpSpriteExit.Hide();
			helpSpritePlayerGold.Hide();
			helpSpritePlayerItems.Hide();
		}
		
		// Dragging the item to the right has been added:
		if(!GameController.GetPlayerHelp_HasEquippedItem())
		{
			helpSpriteDragEqupment.Appear();
		}
		else
			helpSpriteDragEqupment.Hide();
		
		// When it has been equipped, and the player has learned how to drag, add this:
		if(!GameController.GetPlayerHelp_HasDestroyedItem())
			helpSpriteDestroyMarker.Appear();
		else
			helpSpriteDestroyMarker.Hide();
	}
}
