/*
 * One of two paired control-mode toggles: activating one stores its mode, highlights it and puts
 * its partner back on the unhighlighted sprite.
 */
using UnityEngine;

public class ButtonToggle : ButtonJump {

    public ButtonType buttonType;
    public ButtonToggle otherToggle;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Activate() {
        Select();
        otherToggle.Deselect();
    }

    public void Select() {
        OptionsController.SetControlMode(buttonType);
        Hilight();
    }

    public override void Unhilight() {
        base.Unhilight();
    }

    public void Deselect() {
        // Only swaps the sprite; the stored mode is left to the selected toggle.
        sprite.SetLowerLeftPixel(unhilightLowerLeftPixel);
    }
}
