using UnityEngine;

// Class that represents an inventory slot
public class InventorySlot : Control 
{
	// Source of this inventory slot
	public ItemSource source;
	
	// Index of this inventory slot
	public int index;
	
	// Inventory controlling this slot
	public InterfaceInventory inventory;
	
	// The drag sprite on this control
	public DragSprite item;
	
	// The drag zone on this control
	public DropZone dropZone;

	// The border sprite on this control
	public SpriteControl border;
	
	// Mesh Renderer attached to this object (using our item image)
	private MeshRenderer _itemRenderer;
	
	// Mesh Renderer attached to the child of item (using our item selected image)
	private MeshRenderer _itemSelectedRenderer;
	
	// Whether the mouse cursor/touch input is over our drop zone
	private bool _isTargetDropZone;

	// Whether we've already been selected (by clicking / dragging)
	private bool _isSelected;

	// Whether we're "highlighted" or not. We highlight ourselves if we're the tooltip target.
	// Also, the start of the drag-and-drop process highlights slots the player can drop onto
	private bool _isHighlighted;

	// Whether our border sprite is visible
	private bool _isBorderVisible;

	// Whether our border sprite is highlighted (by moving our mouse / finger over it)
	private bool _isBorderHighlighted;

	// Used to trigger some initialisation in our :Process()
	private bool _isFirstProcess = true;
		
	/// <summary>
	/// Expects item to have at least one child carrying a MeshRenderer for the selected overlay;
	/// GetChild(0) throws otherwise.
	/// </summary>
	public void Start()
	{
		_itemRenderer = item.GetComponent<MeshRenderer>();
		_itemSelectedRenderer = item.transform.GetChild(0).GetComponent<MeshRenderer>();
		_itemSelectedRenderer.enabled = false;
		_itemSelectedRenderer.gameObject.layer = LayerMask.NameToLayer("UI");

		_itemRenderer.material.mainTexture = inventory.GetItemTexture(source, index);

		dropZone.ValidateDrop += ValidateDrop;
		dropZone.HandleDrop += HandleDrop;

		// This payload identifies the slot to whichever drop zone receives it, and DiscardArea
		// casts it back to SlotLink.
		SlotLink dragData = new SlotLink();
		dragData.Source = source;
		dragData.Slot = index;
        
		item.SetDragData(dragData);
		
		border.sprite.SetColor(Color.blue);

		// when we activate a drag-and-drop control (using code) like this, we need to make double-sure the positions are up to date,
		//  else the input won't be properly tested (after it's been initialised but before it's been rendered)
		item.absolutePosition = this.absolutePosition;
		dropZone.absolutePosition = this.absolutePosition;
		
		// Makes the next Process hide the border and reload the icon texture.
		_isFirstProcess = true;
	}

	// This is the funciton that determines if a certain drop is allowed...
	private bool ValidateDrop(object dropData)
	{
		// The receiving slot is passed first, then the slot the item was dragged from.
		SlotLink otherSlot = (SlotLink)dropData;
        return inventory.ValidateDrop(source, index, otherSlot.Source, otherSlot.Slot);
	}

	// Called when an item has been dropped on a slot..
	private void HandleDrop(object dropData)
	{
        SlotLink otherSlot = (SlotLink)dropData;
        inventory.HandleDrop(source, index, otherSlot.Source, otherSlot.Slot);
	}
	
	public override void Process(InterfaceRoot root)
	{
		base.Process(root);

		if (_isFirstProcess)
		{
			border.IsVisible = false;
			
			if(_itemRenderer != null)
			{
				_itemRenderer.material.mainTexture = inventory.GetItemTexture(source, index);
			}
			
			_isFirstProcess = false;
		}
		
		// When a drag begins, the inventory highlights the slots this item may be dropped on; when
		// it ends, the highlight is cleared.
		if (item.DragStarted)
		{
			SlotLink thisSlot = new SlotLink();
			thisSlot.Source = source;
			thisSlot.Slot = index;
			inventory.ChangeHighlightedSlots(thisSlot);
		}

		if (item.DragStopped)
		{
			inventory.ClearHighlightedSlots();
			
			// If there's no valid drop zone, the item has been dropped somewhere invalid
			if (!root.HasValidDropZone)
			{
				inventory.PlayInvalidDropSound();
			}
		}
		
		// Update our border sprite if something has been dragged over us.
		if (!_isTargetDropZone)
		{
			if (root.DropZone == dropZone)
			{
				_isTargetDropZone = true;
			}
		}
		else
		{
			if (root.DropZone != dropZone)
			{
				_isTargetDropZone = false;
			}
		}
		
		// The border is shown while hovered or highlighted. It is white while hovered and blue
		// otherwise, so a highlighted slot the cursor is not over shows blue.
		bool shouldShowBorder = _isTargetDropZone;

		if (_isHighlighted)
		{
			// We should force-show the border, because we're highlighted
			shouldShowBorder = true;
		}
		
		if (shouldShowBorder)
		{
			// The colour is only set on transitions, tracked by _isBorderHighlighted, so SetColor
			// is not called every frame.
			if (!_isBorderHighlighted && _isTargetDropZone)
			{
				border.sprite.SetColor(Color.white); // Should show up as light-blue
				_isBorderHighlighted = true;
			}
			else if (_isBorderHighlighted && !_isTargetDropZone)
			{
				border.sprite.SetColor(Color.blue);
				_isBorderHighlighted = false;
			}
		}
		
		if (shouldShowBorder && !_isBorderVisible)
		{
			border.IsVisible = true;
			_isBorderVisible = true;
		}
		else if (!shouldShowBorder && _isBorderVisible)
		{
			border.IsVisible = false;
			_isBorderVisible = false;
		}
		
		// Selection is synced both ways: a click on the drag sprite selects this slot in the
		// inventory, and a selection made elsewhere in the inventory is mirrored here. _isSelected
		// clears only when neither is true.
		if(!_isSelected && item.Selected) // this slot has JUST been selected
		{
			inventory.SelectItem(source, index);
			_isSelected = true;
			
			// update this item's icon because its newly selected
			SetItemIcon();
		}

		// if the inventory has this slot selected
		if (inventory.IsItemSelected(source, index))
		{
			if (!_isSelected) // this isn't a selected slot
			{
				inventory.SelectItem(source, index);
				_isSelected = true;
				
				// update this item's icon because its newly selected
				SetItemIcon();
			}
		}
		else if (item.Selected)
		{
			inventory.SelectItem(source, index);
			_isSelected = true;
				
			// update this item's icon because its newly selected
			SetItemIcon();
		}
		else if (_isSelected)
		{
			_isSelected = false;
			
			// update this item's icon because its no longer selected
			SetItemIcon();
		}
		
		// Toggle our child item selected sprite.
		if(_itemSelectedRenderer != null)
		{
			if(!_isSelected)
			{
				_itemSelectedRenderer.enabled = false;
			}
			else
			{
				_itemSelectedRenderer.enabled = true;
			}
		}
	}

	// Refresh the inventory item
	public void Refresh()
	{
		// Check if the slot has an item
		if (!inventory.IsSlotEmpty(source, index))
		{
			// Slot isn't empty
			item.IsVisible = true;
			
            SetItemIcon();
		}
		else
		{
			// Slot is empty
			item.IsVisible = false;
		}
		
		border.IsVisible = false;
	}
	
	// Sets the item control's texture to the appropriate image, and toggles the selected image
	private void SetItemIcon()
	{
		// Check if the slot has an item
		if (!inventory.IsSlotEmpty(source, index))
		{
			// Set the RIGHT texture based on whether or not we are selected...
			if (!_isSelected)
			{
				_itemSelectedRenderer.enabled = false;
				_itemRenderer.material.mainTexture = inventory.GetItemTexture(source, index);
			}
			else
			{
				_itemSelectedRenderer.enabled = true;
			}
		}
	}
	
	public bool IsHighlighted
	{
		get { return _isHighlighted; }
		set { _isHighlighted = value; }
	}

	/// <summary>
	/// Visibility is pushed down to every non-null child, and any change in either direction hides
	/// the selected overlay until the next Process enables it again.
	/// </summary>
	public override bool IsVisible
	{
		get { return _isVisible; }
		set
		{
			if (value != _isVisible)
			{
				_isVisible = value;
				if (children != null)
				{
					for (int i = 0; i < children.Length; i++)
					{
						if (children[i] != null)
						{
							children[i].IsVisible = value;
						}
					}
				}
				if(_itemSelectedRenderer != null)
				{
					_itemSelectedRenderer.enabled = false;
				}
			}
		}
	}
}
