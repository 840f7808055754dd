/*
 * Closes the unlockables view by hiding it through the assigned unlock controller, then telling
 * the map controller found at Start to close it too.
 */
using UnityEngine;

public class MacroReturnButton : ButtonSimple
{
	public UnlockController unlockController;
	
	MacroMapController mapController;
	
	public override void Awake ()
	{
		base.Awake();
	}
	
	void Start ()
	{
		mapController = FindObjectOfType(typeof(MacroMapController)) as MacroMapController;
	}

	public override void Activate ()
	{
		unlockController.ShowUnlockables(false);
		mapController.CloseUnlockables();
	}
}
