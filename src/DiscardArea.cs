using UnityEngine;

/// <summary>
/// Drop target that accepts every dragged slot and hands it to the inventory as a discard, glowing
/// while something hovers over it.
/// </summary>
public class DiscardArea : Control  
{
	public SpriteControl glow;
	
	public DropZone dropZone;
	
	public PrpgInventory prpgInventory;
	
	private bool _isTargetDropZone;

	private bool _isFirstProcess = true;
	
	public void Start()
	{
		dropZone.ValidateDrop += ValidateDrop;
		dropZone.HandleDrop += HandleDrop;
	}
	
	public override void Process(InterfaceRoot root)
	{
		base.Process(root);
		
		// The glow is hidden on the first Process rather than in Start, so it starts hidden no
		// matter what visibility setup runs in between.
		if (_isFirstProcess)
		{
			glow.IsVisible = false;
			_isFirstProcess = false;
		}

		//update our glow if something has been dragged over us
		if (!_isTargetDropZone)
		{
			if (root.DropZone == dropZone)
			{
				glow.IsVisible = true;
				_isTargetDropZone = true;
			}
		}
		else
		{
			if (root.DropZone != dropZone)
			{
				glow.IsVisible = false;
				_isTargetDropZone = false;
			}
		}
	}
	
	private bool ValidateDrop(object dropData)
	{
		//we ALWAYS accept a drop on our discard area..
		return true;
	}

	// Called when an item has been dropped on the discard area
	private void HandleDrop(object dropData)
	{
		// Drag data is assumed to be a SlotLink; any other payload throws here.
		SlotLink slot = (SlotLink)dropData;
		prpgInventory.HandleDiscard(slot.Slot);
	}
	
	public void Refresh()
	{
		glow.IsVisible = false;
	}
}
