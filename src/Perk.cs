/*
 * Describes one unlockable perk and exposes it through the Unlockable interface. Unlock state
 * lives in ContentController, keyed by perkType. The local unlocked flag is refreshed from it by
 * PerkLoadUnlocked or written alongside it by the Unlock methods. Names and descriptions are
 * looked up in Language from descriptionCode, with a gamepad variant for descriptions, and most
 * interface members meant for items or skins return fixed values or do nothing.
 */
using UnityEngine;
using System;

public class Perk : MonoBehaviour, Unlockable
{
	//genral
	public Texture perkIcon;
	public PerkType perkType;
	public string description = "A VERY NICE PERK";
	public string xperiaDescription = string.Empty;
	public string descriptionCode = string.Empty;
	public MonoBehaviour upgrade = null;
	public bool unlocked = false;
	
	public int unlockableID = -1;
	public int unlockCost = 1000;
	public int requiresAdventure = -1;
	
	public bool useOnlyOnce = false;
	public bool descriptionWritten = false;
	

	/// <summary>
	/// Interface members are explicit, so callers reach them only through an Unlockable reference;
	/// the public Perk methods give the same data directly.
	/// </summary>
	void Unlockable.LoadUnlocked()
	{
		PerkLoadUnlocked();
	}
	
	bool Unlockable.Unlocked()
	{
		return unlocked;
	}
	
	void Unlockable.Unlock()
	{
		// The store is written first and then the local flag, so both agree afterward.
		ContentController.Unlock ( perkType );
		unlocked = true;
	}

	
	void Unlockable.Unlock ( bool u )
	{
		if ( u )
		{
			ContentController.Unlock ( perkType );
		}
		else
		{
			Debug.Log(String.Concat("Lock Perk " , name , " unloked " , unlocked.ToString()));
			ContentController.Lock ( perkType );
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
		// A code of one character or less counts as missing: an error is logged and the GameObject
		// name is returned.
		if ( descriptionCode.Length > 1 )
		{
			return Language.Get ( descriptionCode + " NAME" );	
		}
		else
		{
			Debug.LogError("Name code for perk " + name + " is missing !");
			return name;	
		}
	}
	
	string Unlockable.GetUnlockableName()
	{
		if ( descriptionCode.Length > 1 )
		{
			return Language.Get ( descriptionCode + " NAME" );	
		}
		else
		{
			Debug.LogError("Name code for perk " + name + " is missing !");
			return name;	
		}
	}
	
	string Unlockable.GetUnlockableDescription()
	{
		// The gamepad text is used only when it is set; otherwise the localized Description is
		// returned.
		return (Platform.usesGamepad && xperiaDescription != string.Empty) ? xperiaDescription : Description;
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
	
	void Unlockable.SetUnlockableID ( int id )
	{
		unlockableID = id;
	}
	
	Texture Unlockable.GetTexture()
	{
		return perkIcon;
	}
	
	bool Unlockable.AlreadyUsed()
	{
		return false;	
	}
	
	void Unlockable.SetUsedAlready ( bool used )
	{ }
	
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
	
	void Unlockable.SetUnlockTypeIndex ( int id )
	{ }
	
	int Unlockable.GetLevel()
	{
		return 1;
	}
	
	void Unlockable.SetLevel ( int l )
	{ }
	
	void Unlockable.SetupItem ( int variationId, int level )
	{ }
	
	void Unlockable.SetupItemAtCost ( int cost )
	{ }
	
	void Unlockable.SetupItemAtLevel ( int level )
	{ }
	
	bool Unlockable.IsInUse()
	{
		return false;	
	}
	
	void Unlockable.SetInUse ( bool isInUse )
	{ }
	
	
	Unlockable Unlockable.GetUpgrade()
	{
		// Any component can be assigned as the upgrade; the as cast yields null when it does not
		// implement Unlockable.
		Unlockable u = upgrade as Unlockable;	
		return u;
	}
	
	Texture Unlockable.GetSkinTexture()
	{
		return null;	
	}
	
	string Unlockable.GetSkinName()
	{
		return string.Empty;	
	}
	
	SkinType Unlockable.GetSkinType()
	{
		return SkinType.None;
	}
	
	
	public void PerkLoadUnlocked()
	{
		unlocked = ContentController.IsUnlocked ( perkType );
		// A perk of type None is always unlocked, whatever the store says.
		if ( perkType == PerkType.None ) 
			unlocked = true;
	}
	
	public string PerkGetUnlockableDescription()
	{
		return (Platform.usesGamepad && xperiaDescription != string.Empty) ? xperiaDescription : Description;
	}
	
	public string Description
	{
		get
		{
			// Until descriptionWritten is set, each read fetches the localized text into
			// description; a missing code logs an error and returns the inspector text.
			if ( !descriptionWritten )
			{
				if ( descriptionCode.Length > 1 )
				{
					description = Language.Get ( descriptionCode);
				}
				else
				{
					Debug.LogError("Description code for perk " + name + " is missing !");
				}
			}
			return description;
		}
		set
		{
			
		}
	}
	
	public Texture PerkGetTexture()
	{
		return perkIcon;	
	}
}
