/*
 * Activating this button hands control to the map controller's GotoLevel call.
 */
using UnityEngine;

public class MacroMapButtonConfirm : ButtonSimple
{
	public MacroMapController macroMap;
	public MacroMapConfirmController confirmDialog;
	
	public override void Activate()
	{
		macroMap.GotoLevel();
	}
}
