/*
 * Describes one purchasable hero skin for the unlock shop: a row icon, the texture applied to the
 * hero, a cost and an optional adventure requirement. Unlock state lives in ContentController,
 * keyed by skinType. The unlocked field is a local copy that LoadUnlocked refreshes and that both
 * Unlock methods update.
 */
using UnityEngine;

public class Skin : MonoBehaviour, Unlockable
{
	public Texture skinIcon;
	public Texture skinTexture;
	
	public string skinName = "A VERY NICE SKIN";
	public string description = "A VERY NICE SKIN";
	
	/// <summary>
	/// A negative value means no adventure is needed; otherwise it is the adventure index that must
	/// be completed first.
	/// </summary>
	public int requiresAdventure = -1;
	
	public int unlockableID = -1;
	
	public SkinType skinType;
	
	public int unlockCost = 1000;

	public bool unlocked = false;
	
	public bool useOnlyOnce;
	
	void Unlockable.LoadUnlocked()
	{
		unlocked = ContentController.IsUnlocked(skinType);
	}
	
	bool Unlockable.Unlocked()
	{
		return unlocked;
	}
	
	void Unlockable.Unlock()
	{
		ContentController.Unlock(skinType);
		unlocked = true;
	}
	
	void Unlockable.Unlock(bool u)
	{
		// Locks or unlocks the skin in ContentController and mirrors the result locally.
		if(u)
		{
			ContentController.Unlock(skinType);
		}
		else
		{
			ContentController.Lock(skinType);
		}
		unlocked = u;
	}
	
	MonoBehaviour Unlockable.GetObject()
	{
		return this;
	}
	
	UnlockableType Unlockable.GetUnlockableType()
	{
		return UnlockableType.Perk;
	}
	
	ElementType Unlockable.GetElementType()
	{
		return ElementType.None;
	}
	
	string Unlockable.GetName()
	{
		return name;
	}
	
	string Unlockable.GetUnlockableName()
	{
		return Language.Get(skinName);
	}
	
	protected bool descriptionWritten;
	string Unlockable.GetUnlockableDescription()
	{
		// The localized description is looked up once, by the key skinName plus " D", and cached
		// in description. A name of one character or less logs an error and keeps the inspector
		// text.
		if(!descriptionWritten)
		{
			descriptionWritten = true;
			
			if(skinName.Length > 1)
			{
				description = Language.Get(skinName + " D");
			}
			else
			{
				Debug.LogError("Description code for skin " + name + " is missing !");
			}
		}
		
		return description;
	}
	
	int Unlockable.GetMinLevel()
	{
		return 0;
	}
	
	int Unlockable.GetMaxLevel()
	{
		return 100;
	}
	
	int Unlockable.GetRequiredAdventure()
	{
		return requiresAdventure;
	}
	
	int Unlockable.GetUnlockableID()
	{
		return unlockableID;
	}
	
	void Unlockable.SetUnlockableID(int id)
	{
		unlockableID = id;
	}
	
	Texture Unlockable.GetTexture()
	{
		// Returns the icon, not skinTexture; PerkController wires up a row only when this is
		// non-null.
		return skinIcon;
	}
	
	bool Unlockable.AlreadyUsed()
	{
		return false;
	}
	
	void Unlockable.SetUsedAlready(bool used)
	{
		
	}

	bool Unlockable.UseOnlyOnce()
	{
		return false;
	}
	
	int Unlockable.GetUnlockCost()
	{
		return unlockCost;
	}
	
	int Unlockable.GetUnlockTypeIndex()
	{
		return 1;
	}
	
	void Unlockable.SetUnlockTypeIndex(int id)
	{
		
	}
	
	int Unlockable.GetLevel()
	{
		return 1;
	}
	
	void Unlockable.SetLevel(int l)
	{
		
	}
	
	void Unlockable.SetupItem(int variationId, int level)
	{
		
	}
	
	void Unlockable.SetupItemAtCost(int cost)
	{
		
	}
	
	void Unlockable.SetupItemAtLevel(int level)
	{
		
	}

	bool Unlockable.IsInUse()
	{
		return false;
	}
	
	void Unlockable.SetInUse(bool isInUse)
	{
		
	}
	
	Unlockable Unlockable.GetUpgrade()
	{
		return null;
	}
	
	Texture Unlockable.GetSkinTexture()
	{
		return skinTexture;
	}
	
	string Unlockable.GetSkinName()
	{
		return skinType.ToString();
	}
	
	SkinType Unlockable.GetSkinType()
	{
		return skinType;
	}
}
