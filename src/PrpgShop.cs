/*
 * Drives the shop screen, which shows the hero's inventory beside a ShopKeeper's stock. Each
 * frame, Process runs SyncWithHero, UpdateItemInfo and then HandleInput. A selection is a source
 * plus an index, and HandleDrop and ValidateDrop route each move by those pairs. Inventory to
 * inventory is a swap in the hero's Inventory; inventory to shop is a sale and shop to inventory a
 * purchase, both through ShopKeeper.ExchangeItems; shop to shop is rejected. Completed moves call
 * Refresh, and its pending flags make the next Process rewrite the gold and stats labels.
 */
using UnityEngine;

public class PrpgShop : InterfaceInventory
{
	public PrpgInterface interfaceController;
	
	public InventorySlot[] shopSlots;
	public InventorySlot[] inventorySlots;
	
	public Button returnButton;
	public SpriteTextControl gold;
	public SpriteTextControl itemStats; // item name + stats panel.
	
	public AudioClip sellItemSound;
	public AudioClip buyItemSound;
	
	public SpriteSelector primaryWeaponIcon;
	public SpriteSelector secondaryWeaponIcon;
	
	/// <summary>
	/// Found once in Awake by scene search. It supplies shop-side descriptions, textures, types and
	/// exchanges.
	/// </summary>
	private ShopKeeper shopKeeper;
	private Hero hero;
	
	/// <summary>
	/// Same pending-flag scheme as the inventory screen: Refresh raises the flags, and the next
	/// Process clears them after updating the text.
	/// </summary>
	private bool _firstHeroSync = true;
	private bool _hasPendingRefresh = true;
	private int _lastGoldCount = 0;
	private int _lastLevelNo = 0;
	/// <summary>
	/// Together with _selectedItemIndex this identifies the selection. The same index means
	/// different items in the shop and in the inventory, so both values are stored.
	/// </summary>
	private ItemSource _selectedItemSource = ItemSource.Inventory;
	
	private bool _hasPendingItemRefresh = true;
	private int _selectedItemIndex = -1;
	
	public ToolTip helpSpriteDragEqupment;
	public ToolTip helpSpriteExit;
	public ToolTip helpSpritePlayerGold;
	public ToolTip helpSpritePlayerItems;
	public ToolTip helpSpritePlayerEquipedItemsItems;

	protected override void Awake()
	{
		base.Awake();
		
		// FindObjectOfType returns null when no ShopKeeper is in the scene. In that case
		// GetItemTexture returns null for shop slots.
		shopKeeper = FindObjectOfType(typeof(ShopKeeper)) as ShopKeeper;
		hero = SingletonLoader.GetHero();
		
		HideToolTips();
		
		Inventory inventory = hero.GetInventory();
		if(inventory != null)
		{
			inventory.RegisterPRPGShop(this);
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
		// Re-arms the one-time icon sync and runs it immediately.
		_firstHeroSync = true;
		SyncWithHero();
	}
	
	private void SyncWithHero()
	{
		// The hero is fetched again if it was missing. If it is still null, this frame's sync is
		// skipped and the flags stay set.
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
					primaryWeaponIcon.Index = 0;
					secondaryWeaponIcon.Index = 0;
				}
				else if(Map.heroType == HeroType.DarkRanger)
				{
					primaryWeaponIcon.Index = 1;
					secondaryWeaponIcon.Index = 1;
				}
				else if(Map.heroType == HeroType.BattleMage)
				{
					primaryWeaponIcon.Index = 2;
					secondaryWeaponIcon.Index = 2;
				}
			}
			
			
			// Gold is the only label this screen takes from the hero. It is rewritten only when it
			// differs from the cache, so 0 gold on the first sync leaves the label as it was.
			if(_hasPendingRefresh)
			{
				// Update when amount of gold changes.
				int currentGoldCount = hero.GetGold();
				if(_lastGoldCount != currentGoldCount)
				{
					gold.Text = currentGoldCount.ToString();
					_lastGoldCount = currentGoldCount;
				}
				
				_hasPendingRefresh = false;
			}
		}
	}
	
	public void SetStatsText(string text)
	{
		itemStats.Text = text;
	}
	
	private void UpdateItemInfo()
	{
		// Update item info.
		if(_hasPendingItemRefresh)
		{
			if(_selectedItemIndex != -1)
			{
				// The description comes from whichever side owns the selection; -1 clears the
				// panel whatever the source.
				if(_selectedItemSource == ItemSource.Inventory)
				{
					itemStats.Text = hero.GetInventory().GetItemDescription(_selectedItemIndex);
				}
				else
				{
					itemStats.Text = shopKeeper.GetItemDescription(_selectedItemIndex);
				}
			}
			else
			{
				itemStats.Text = string.Empty;
			}
			
			_hasPendingItemRefresh = false;
		}
	}
	
	private void HandleInput()
	{
		if(returnButton.Clicked || Input.GetKeyDown(Platform.BackButton))
		{
			// Close the shop.
			
			_selectedItemSource = ItemSource.Inventory;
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
				// Auto-selection prefers the first non-empty shop slot and falls back to the first
				// non-empty inventory slot. A shop pick falls through to the control block in the
				// same frame, while an inventory pick is acted on from the next frame.
				for(int i = 0; i < shopSlots.Length; i++)
				{
					if(!IsSlotEmpty(ItemSource.Shop, i))
					{
						SelectItem(ItemSource.Shop, i);
						break;
					}
				}
			}
			
			if(_selectedItemIndex == -1)
			{
				for(int i = 0; i < inventorySlots.Length; i++)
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
				// Show controls.
				if(XperiaControlTips.instance != null)
				{
					// Buying needs a free inventory slot. Slots 0 to 11 are scanned and the lowest
					// empty one becomes the target, e.g. with 0 to 4 full the item goes to slot 5.
					// With none free, the Buy tip is hidden.
					if(_selectedItemSource == ItemSource.Shop)
					{
						// You can only buy when there's an empty inventory slot.
						int targetSlot = -1;
						
						for(int i = 0; i < 12; i++)
						{
							if(IsSlotEmpty(ItemSource.Inventory, i))
							{
								targetSlot = i;
								break;
							}
						}
						
						if(targetSlot != -1)
						{
							XperiaControlTips.instance.ShowTip(XperiaButton.Triangle, "BUY");
							
							if(Input.GetKeyDown(XperiaPlay.Triangle))
							{
								// HandleDrop performs the purchase and clears the selection only
								// if it succeeds.
								HandleDrop(ItemSource.Shop, _selectedItemIndex, ItemSource.Inventory, targetSlot);
							}
						}
						else
							XperiaControlTips.instance.HideTip(XperiaButton.Triangle);
						

						// We're seeing a shop item. Can't equip those.
						XperiaControlTips.instance.HideTip(XperiaButton.Square);
						XperiaControlTips.instance.HideTip(XperiaButton.Cross);
					}
					else
					{
						// You can only sell inventory items, not equipped items.
						// You can only sell when there's an empty shop slot.
						int targetSlot = -1;
						
						// Selling needs a free shop slot among 0 to 11, and the lowest empty one
						// receives the item. Selected slots of 12 and above get no actions, and
						// all three tips are hidden.
						for(int i = 0; i < 12; i++)
						{
							if(IsSlotEmpty(ItemSource.Shop, i))
							{
								targetSlot = i;
								break;
							}
						}
						
						if(_selectedItemIndex < 12)
						{
							if(targetSlot != -1)
							{
								XperiaControlTips.instance.ShowTip(XperiaButton.Triangle, "SELL");
								
								if(Input.GetKeyDown(XperiaPlay.Triangle))
								{
									// A successful sale clears the selection to -1 inside
									// HandleDrop, which is why the equip block below checks for -1
									// before reading the item.
									HandleDrop(ItemSource.Inventory, _selectedItemIndex, ItemSource.Shop, targetSlot);
								}
							}
							else
								XperiaControlTips.instance.HideTip(XperiaButton.Triangle);


							// Handle different equipping options here.
							// This is kind of wack, but it works.
							
							if(_selectedItemIndex != -1)
							{
								Item currentItem = hero.GetInventory().GetItem(_selectedItemIndex);
								
								// These are the same equip choices as the inventory screen: a
								// BladeMaster weapon picks slot 12 or 13 with Cross or Square.
								// Other items go to the highest valid equipment slot from 12 to
								// 15.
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
									
									// Later matches overwrite earlier ones, so with slots 13 and
									// 15 valid the item targets 15.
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
							}
						}
						else
						{
							XperiaControlTips.instance.HideTip(XperiaButton.Triangle);
							XperiaControlTips.instance.HideTip(XperiaButton.Square);
							XperiaControlTips.instance.HideTip(XperiaButton.Cross);
						}
					}
				}
			}
			
			// The d-pad can be used to select items in the visible screen space.
			// It will not jump between the shop and the inventory.
			if(_selectedItemIndex != -1)
			{
				// The origin is the position of the selected slot in its own array, and candidates
				// from both arrays are scored against it.
				Vector2 dPad = XperiaPlay.GetDPadDown();
				if(dPad != Vector2.zero)
				{
					Vector2 selectedDir;
					
					int targetIndex = -1;
					ItemSource targetSource = ItemSource.Inventory;
					float targetDistance = 0.0f;
					
					// Find the starting position of directional checks.
					if(_selectedItemSource == ItemSource.Inventory)
					{
						selectedDir.x = inventorySlots[_selectedItemIndex].position.x;
						selectedDir.y = inventorySlots[_selectedItemIndex].position.y;
					}
					else
					{
						selectedDir.x = shopSlots[_selectedItemIndex].position.x;
						selectedDir.y = shopSlots[_selectedItemIndex].position.y;
					}
					
					for(int i = 0; i < inventorySlots.Length; i++)
					{
						// Only the selected slot itself is skipped; the same index in the other
						// array is still a candidate.
						if(i != _selectedItemIndex || _selectedItemSource != ItemSource.Inventory)
						if(!IsSlotEmpty(ItemSource.Inventory, i))
						{
							Vector2 curDir;
							curDir.x = inventorySlots[i].position.x - selectedDir.x;
							curDir.y = inventorySlots[i].position.y - selectedDir.y;
							
							// Check if it's in the right direction.
							if(Vector2.Dot(curDir, dPad) > 0.0f)
							{
								// The score is the distance from the offset vector to the d-pad
								// vector, and only a strictly smaller score replaces the best. On
								// a tie, the inventory (scanned first) and lower indices win. For
								// a right press (1,0), a shop offset of (2,0) scores 1 and an
								// inventory offset of (1,2) scores 2, so the shop slot is picked.
								float dist = Vector2.Distance(curDir, dPad);
								if(targetIndex == -1 || dist < targetDistance)
								{
									targetIndex = i;
									targetSource = ItemSource.Inventory;
									targetDistance = dist;
								}
							}
						}
					}
					
					for(int i = 0; i < shopSlots.Length; i++)
					{
						if(i != _selectedItemIndex || _selectedItemSource != ItemSource.Shop)
						if(!IsSlotEmpty(ItemSource.Shop, i))
						{
							Vector2 curDir;
							curDir.x = shopSlots[i].position.x - selectedDir.x;
							curDir.y = shopSlots[i].position.y - selectedDir.y;
							
							// Check if it's in the right direction.
							if(Vector2.Dot(curDir, dPad) > 0.0f)
							{
								float dist = Vector2.Distance(curDir, dPad);
								if(targetIndex == -1 || dist < targetDistance)
								{
									targetIndex = i;
									targetSource = ItemSource.Shop;
									targetDistance = dist;
								}
							}
						}
					}
					
					// targetSource records which array won, so SelectItem stores the matching
					// source.
					if(targetIndex != -1)
					{
						SelectItem(targetSource, targetIndex);
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Both arrays of slot widgets are redrawn now, and label and stats updates wait for the next
	/// Process through the pending flags.
	/// </summary>
	public void Refresh()
	{
		// Update slots one by one when needed.
		int length;
		
		length = shopSlots.Length;
		for(int i = 0; i < length; i++)
		{
			shopSlots[i].Refresh();
		}
		
		length = inventorySlots.Length;
		for(int i = 0; i < length; i++)
		{
			inventorySlots[i].Refresh();
		}
		
		_hasPendingRefresh = true;
		_hasPendingItemRefresh = true;
	}
	
	public override void HandleDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot)
	{
		if(fromSource == ItemSource.Inventory)
		{
			if(toSource == ItemSource.Inventory)
			{
				// Just swap inventory items.
				hero.GetInventory().SwapItems(fromSlot, toSlot);
				// Selection stays on the source index, which now holds the swapped-in item, or
				// follows the moved item when the source slot is left empty.
				SelectItem(fromSource, IsSlotEmpty(fromSource, fromSlot) ? toSlot : fromSlot);
				PlayItemSpecificDropSound(fromSource, fromSlot);
				Refresh();
				
				// A drop onto slot 12 or above dismisses the equipped-items hint, and any
				// inventory swap dismisses the items and gold hints.
				if(toSlot >= 12)
					helpSpritePlayerEquipedItemsItems.Disappear();
				
				helpSpritePlayerItems.Disappear();
				helpSpritePlayerGold.Disappear();
			}
			else
			{
				// Sell the item.
				
				if(shopKeeper.ExchangeItems(toSlot, fromSlot, false))
				{
					SelectItem(ItemSource.Inventory, -1);
					PlaySound(sellItemSound);
					Refresh();
					
					GameController.SetPlayerHelp_HasSoldItem();
					helpSpriteDragEqupment.Disappear();
				}
			}
		}
		else
		{
			if(toSource == ItemSource.Inventory)
			{
				// Buy the item.
				
				if(shopKeeper.ExchangeItems(fromSlot, toSlot, true))
				{
					SelectItem(ItemSource.Inventory, -1);
					PlaySound(buyItemSound);
					// A purchase dismisses the drag hint but does not record the sold-item flag,
					// so ShowToolTips can show the hint again on a later visit.
					helpSpriteDragEqupment.Disappear();
					
					Refresh();
				}
			}
		}
	}
	
	/// <summary>
	/// Validation follows HandleDrop's routing. Swaps are checked by the inventory, sales and
	/// purchases by IsExchangeValid with the shop slot first, and a shop-to-shop drop returns
	/// false.
	/// </summary>
	public override bool ValidateDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot)
	{
		if(fromSource == ItemSource.Inventory)
		{
			if(toSource == ItemSource.Inventory)
			{
				return hero.GetInventory().IsSwapValid(fromSlot, toSlot);
			}
			else
			{
				return shopKeeper.IsExchangeValid(toSlot, fromSlot);
			}
		}
		else
		{
			if(toSource == ItemSource.Inventory)
			{
				return shopKeeper.IsExchangeValid(fromSlot, toSlot);
			}
		}
		
		return false;
	}
	
	public override bool IsItemSelected(ItemSource source, int slot)
	{
		// Both the source and the index must match, because shop slot 3 and inventory slot 3 hold
		// different items.
		return _selectedItemSource == source && _selectedItemIndex == slot;
	}
	
	public override void SelectItem(ItemSource source, int slot) // select item
	{
		_selectedItemSource = source;
		_selectedItemIndex = slot;
		_hasPendingItemRefresh = true;
		
		// Selecting index 12 or above dismisses the equipped-items hint. Every call, including
		// clearing to -1, dismisses the items and gold hints.
		if(slot >= 12)
			helpSpritePlayerEquipedItemsItems.Disappear();
		
		helpSpritePlayerItems.Disappear();
		helpSpritePlayerGold.Disappear();
	}
	
	public override bool IsSlotEmpty(ItemSource source, int slot) //item available?
	{
		// Inventory slots go to the hero's Inventory, and shop slots go to the ShopKeeper.
		if(source == ItemSource.Inventory)
		{
			return !hero.GetInventory().HasItem(slot);
		}
		else
		{
			return !shopKeeper.HasItem(slot);
		}
	}
	
	public override Texture GetItemTexture(ItemSource source, int slot) //items icon
	{
		if(source == ItemSource.Inventory)
		{
			return hero.GetInventory().GetItemTexture(slot);
		}
		else if (shopKeeper != null)
		{
			return shopKeeper.GetItemTexture(slot);
		}
		else
		{
			// This is reached only for a shop slot when no ShopKeeper was found.
			return null;
		}
	}
	
	public override ItemType GetItemType(ItemSource source, int slot) //what item type it is (used in slots color indexes)
	{
		if(source == ItemSource.Inventory)
		{
			return hero.GetInventory().GetItemType(slot);
		}
		else
		{
			return shopKeeper.GetItemType(slot);
		}
	}
	
	public override void ChangeHighlightedSlots(SlotLink selectedSlot)
	{
		// Shop items get no highlight, so any earlier inventory highlight is cleared. For
		// inventory items, slots are matched by their index field, and the selected slot itself is
		// never highlighted.
		if(selectedSlot.Source == ItemSource.Shop)
		{
			ClearHighlightedSlots();
			return;
		}
		
		Inventory inventory = hero.GetInventory();
		Item selectedItem = inventory.GetItem(selectedSlot.Slot);
		int[] suitableSlots = inventory.GetSuitableSlotIDs(selectedItem);
		
		// mark eligible slots as highlighted = green color
		for(int i = 0, n = inventorySlots.Length; i < n; i++)
		{
			if(inventorySlots[i].index == selectedSlot.Slot)
			{
				inventorySlots[i].IsHighlighted = false;
				continue;
			}
			
			bool isSuitable = false;
			
			for(int j = 0, m = suitableSlots.Length; j < m; j++)
			{
				if(suitableSlots[j] == inventorySlots[i].index)
				{
					isSuitable = true;
					break;
				}
			}
			
			inventorySlots[i].IsHighlighted = isSuitable;
		}
	}
	
	public override void ClearHighlightedSlots()
	{
		// Only inventory slots are ever highlighted, so shop slots are left alone.
		for(int i = 0, n = inventorySlots.Length; i < n; i++)
		{
			inventorySlots[i].IsHighlighted = false;
		}
	}
	
	public override void DestroySelf()
	{
		// Slot widgets in both arrays are destroyed before their references are cleared, and
		// base.DestroySelf runs after the fields above are released.
		interfaceController = null;
		hero = null;
		shopKeeper = null;
		
		if(shopSlots != null)
		{
			for(int i = 0; i < shopSlots.Length; i++)
			{
				if(shopSlots[i] != null)
				{
					shopSlots[i].DestroySelf();
					shopSlots[i] = null;
				}
			}
			
			shopSlots = null;
		}
		
		if(inventorySlots != null)
		{
			for(int i = 0; i < inventorySlots.Length; i++)
			{
				if(inventorySlots[i] != null)
				{
					inventorySlots[i].DestroySelf();
					inventorySlots[i] = null;
				}
			}
			
			inventorySlots = null;
		}
		
		returnButton = null;
		gold = null;
		itemStats = null;
		
		sellItemSound = null;
		buyItemSound = null;
		
		base.DestroySelf();
	}
	
	public void HideToolTips()
	{
		helpSpriteExit.Hide();
		helpSpritePlayerGold.Hide();
		helpSpritePlayerItems.Hide();
		helpSpritePlayerEquipedItemsItems.Hide();
		helpSpriteDragEqupment.Hide();
	}
	
	public void ShowToolTips()
	{
		// The first shop opening shows the exit, gold and items hints and records that it
		// happened; later openings hide them. The equipped-items hint stays until an item has been
		// equipped, and the drag hint until an item has been sold.
		if(!GameController.GetPlayerHelp_HasOpenedShop())
		{
			helpSpriteExit.Appear();
			helpSpritePlayerGold.Appear();
			helpSpritePlayerItems.Appear();
			
			GameController.SetPlayerHelp_HasOpenedShop();
		}
		else
		{
			helpSpriteExit.Hide();
			helpSpritePlayerGold.Hide();
			helpSpritePlayerItems.Hide();
		}
		
		if(!GameController.GetPlayerHelp_HasEquippedItem())
		{
			helpSpritePlayerEquipedItemsItems.Appear();
		}
		else
			helpSpritePlayerEquipedItemsItems.Hide();
		
		// dragging items from the inventory to the shop or vice versa.
		if(!GameController.GetPlayerHelp_HasSoldItem())
		{
			helpSpriteDragEqupment.Appear();
		}
		else
			helpSpriteDragEqupment.Hide();
	}
}
