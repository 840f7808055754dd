using UnityEngine;

public class MacroMapButtonCancel : ButtonSimple
{
	public MacroMapController macroMap;
	public MacroMapConfirmController confirmDialog;
	
	/// <summary>
	/// The cancel button also calls GotoLevel; confirmDialog is never used here.
	/// </summary>
	public override void Activate()
	{
		macroMap.GotoLevel();
	}
}
