/*
 * Per-weapon and per-element attack counters, each starting at one when created. CompareTo orders
 * weapons by name and elements by enum value so lists of them can be sorted. Comparing against an
 * object of another type throws an InvalidCastException.
 */
using System;

public class WeaponStat : IComparable
{
	public string weaponName;
	public int attacksWithWeapon;
	
	public WeaponStat(string name)
	{
		weaponName = name;
		attacksWithWeapon = 1;
	}
	
	public int CompareTo(object obj)
	{
		WeaponStat other = (WeaponStat) obj;
		return weaponName.CompareTo(other.weaponName);
	}
}

public class ElementStat : IComparable
{
	public ElementType elementType;
	public int attacksWithElement;
	
	public ElementStat(ElementType type)
	{
		elementType = type;
		attacksWithElement = 1;
	}
	
	public int CompareTo(object obj)
	{
		ElementStat other = (ElementStat) obj;
		if(elementType < other.elementType)
		{
			return -1;
		}
		if(elementType > other.elementType)
		{
			return 1;
		}
		return 0;
	}
}
