/*
 * Button on the macro map whose press asks the map controller to begin leaving for the main menu.
 */
using UnityEngine;

public class MacroMainMenuButton : ButtonSimple {
    public MacroMapController mapController;

    public MacroMainMenuButton() : base() {

    }

    public void Awake( ) {

        // The handler is subscribed before base.Awake runs.
        ActivationMethod += new ButtonSimple.ActivationMethodDelegate(Pressed);
        base.Awake();
    }

    private void Pressed() {
        mapController.OpenMainMenu( );
    }

}
