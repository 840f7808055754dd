using UnityEngine;

// Abstract base class for our inventory controls
public abstract class InterfaceInventory  : Control
{
	// Sound played when a weapon is equipped or unequipped
	public AudioClip weaponMovedSound;
	
	// Sound played when a trinket is equipped or unequipped
	public AudioClip trinketMovedSound;
	
	// Sound played when an invalid item drop occurs
	public AudioClip invalidDropSound;
	
	/// <summary>
	/// Arguments are the target slot (source, slot) first and then the dragged slot, as
	/// InventorySlot passes them.
	/// </summary>
	public abstract void HandleDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot);
	
	public abstract bool ValidateDrop(ItemSource fromSource, int fromSlot, ItemSource toSource, int toSlot);
	
	public abstract bool IsItemSelected(ItemSource source, int slot);
	
	public abstract void SelectItem(ItemSource source, int slot);
	
	public abstract bool IsSlotEmpty(ItemSource source, int slot);
	
	public abstract Texture GetItemTexture(ItemSource source, int slot);
	
	public abstract void ChangeHighlightedSlots(SlotLink selectedSlot);
	
	public abstract void ClearHighlightedSlots();
	
	public abstract ItemType GetItemType(ItemSource source, int slot);
	
	// Plays sound dependent upon the type of item being moved (weapon, trinket or none)
	protected void PlayItemSpecificDropSound(ItemSource source, int slot)
	{
		ItemType itemType = GetItemType(source, slot);
		switch (itemType)
		{
			case ItemType.PrimaryWeapon:
			case ItemType.SecondaryWeapon:
				PlaySound(weaponMovedSound);
				break;
			case ItemType.Amulet:
			case ItemType.Ring:
			case ItemType.Trinket:
				PlaySound(trinketMovedSound);
				break;
		}
	}

	public void PlayInvalidDropSound()
	{
		PlaySound(invalidDropSound);
	}
}
