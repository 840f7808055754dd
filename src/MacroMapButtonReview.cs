/*
 * Accepts the review prompt by closing the dialog, restoring the map arrows and opening the
 * platform's store review page.
 */
using UnityEngine;

public class MacroMapButtonReview : ButtonSimple
{
	public MacroMapController macroMap;
	public MacroMapConfirmController confirmDialog;
	
	public override void Activate()
	{
		if (confirmDialog)
		{
			confirmDialog.Show(false);
		}
		
		macroMap.ShowArrows();
		
		// Overwrites, rather than increments, the counter that the decline button adds one to.
		P31Prefs.SetInt("PlayerProgress_HasPromptedReview", 10);
		
		Application.OpenURL(Platform.appStoreReviewURL);
	}
}
