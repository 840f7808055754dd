/*
 * Declines the review prompt by hiding the confirm dialog when one is assigned, bumping a stored
 * prompt counter, and restoring the map arrows.
 */
using UnityEngine;

public class MacroMapButtonNoReview : ButtonSimple
{
	public MacroMapConfirmController confirmDialog;
	public MacroMapController macroMap;
	
	public override void Activate()
	{
		if (confirmDialog)
		{
			confirmDialog.Show(false);
		}
		
		Debug.Log("Show Confirm Macro Map False");
		
		// Reads 0 when the key is unset, so each decline adds one to the stored count.
		P31Prefs.SetInt("PlayerProgress_HasPromptedReview", P31Prefs.GetInt("PlayerProgress_HasPromptedReview", 0) + 1);
		
		macroMap.ShowArrows();
	}
}
