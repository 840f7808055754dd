/*
 * Back control for the map's confirm step. Activating it, by press or by the platform back key
 * checked each frame, calls Show(false) on the dialog if one is set, refreshes the map's arrows
 * and reactivates the icon navigator.
 */
using UnityEngine;

public class MacroMapButtonBack : ButtonSimple {
    public MacroMapConfirmController confirmDialog;
    public MacroMapController macroMap;

    public override void Activate() {
        if (confirmDialog) {
            confirmDialog.Show(false);
        }
        
        Debug.Log("Show Confirm Macro Map False");
        macroMap.ShowArrows();

        if (macroMap.iconNavigator) {
            macroMap.iconNavigator.SetActiveRecursively(true);
        }
    }

    protected override void Update() {
        base.Update();

        if (Input.GetKeyDown(Platform.BackButton)) {
            Activate();
        }
    }
}
