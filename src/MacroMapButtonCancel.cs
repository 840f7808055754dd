using UnityEngine;

public class MacroMapButtonCancel : ButtonSimple
{
	public MacroMapController macroMap;
	public MacroMapConfirmController confirmDialog;
	
	/// <summary>
	/// Closes the confirm dialog without starting the level, as the back button does.
	/// </summary>
	public override void Activate()
	{
		confirmDialog.Show(false);
		macroMap.ShowArrows();
		if (macroMap.iconNavigator)
			macroMap.iconNavigator.SetActiveRecursively(true);
	}
}
