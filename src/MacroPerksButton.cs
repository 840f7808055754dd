/*
 * Opens the perks screen through the map controller when pressed; an instance with no parent also
 * registers itself with that controller at Start.
 */
using UnityEngine;

public class MacroPerksButton :   ButtonSimple
{
	MacroMapController mapController;
	
	public void Awake ()
	{
		ActivationMethod += Pressed;
		base.Awake();
	}
	
	void Start ()
	{
		mapController = FindObjectOfType(typeof(MacroMapController)) as MacroMapController;
		if(transform.parent == null)
		{
			mapController.RegisterButtonPerks(this);
		}
	}
	
	void Pressed ()
	{
		mapController.OpenPerks();
	}
	
}
