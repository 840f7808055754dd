/*
 * Swaps editor-assigned object groups on and off for the options and credits screens and tracks
 * which is open in isShowing: 0 none, 1 options, 2 credits. Its static helpers read and write the
 * control-mode and damage-text preferences through P31Prefs.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour {
	
	// arrays can be filled in in the editor to
	// show/hide the HUD elements as easily as possible
	public GameObject[] toBeActivated;
	public GameObject[] toBeDeactivated;
	
	public GameObject credits;
	
	public ButtonToggle toggleControlModeStandard;
	public ButtonToggle toggleControlModeAdvanced;
	
	static public float musicVolume = 1f;
	static public float effectsVolume = 1f;
	
	public static bool tutorialOn = true;
	
	private int isShowing;
	
	// Use this for initialization
	void Start () {
		foreach (GameObject go in toBeActivated) {
			if (go != null) {
               go.SetActiveRecursively(false);
			}
        }
		if (credits != null)
			credits.SetActiveRecursively(false);
		
		// -1 means never set; anything but a stored 1 selects the standard toggle, and Select
		// writes the chosen mode back through SetControlMode.
		int advancedControlsFlag = P31Prefs.GetInt("Options_Advanced_Controls", -1);
        if (advancedControlsFlag == 1) {
            if (toggleControlModeAdvanced)
                toggleControlModeAdvanced.Select();
        }
        else {
            if (toggleControlModeStandard)
                toggleControlModeStandard.Select();
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public static void SetControlMode(ButtonType buttonType) {
        if (buttonType == ButtonType.AdvancedControls)
            P31Prefs.SetInt("Options_Advanced_Controls", 1);
        else
            P31Prefs.SetInt("Options_Advanced_Controls", 0);
    }

    public static void SetDamageTextsOn(bool isOn) {
        if (isOn)
            P31Prefs.SetInt("Options_Show_Damage_Texts", 1);
        else
            P31Prefs.SetInt("Options_Show_Damage_Texts", 0);
    }

    public static bool GetDamageTextsOn() {
        // Damage texts default to on when the key has never been stored.
        return P31Prefs.GetInt("Options_Show_Damage_Texts", 1) == 1;
    }
	
	public void ShowOptions(bool show) {
	    foreach (GameObject go in toBeDeactivated) {
			if (go != null) {
            	go.SetActiveRecursively(!show);
			}
        }
		foreach (GameObject go in toBeActivated) {
			if (go != null) {
            	go.SetActiveRecursively(show);
			}
        }
		
		if (show) {
			isShowing = 1;
		} else {
			// Closing options persists settings through PlayerData.
			PlayerData.SaveSettings();
            isShowing = 0;
		}
	}
	
	public void ShowCredits(bool show) {
        // Credits replace the options group except its first element, which is switched back on
        // below; toBeActivated must therefore be non-empty when credits are shown.
        foreach (GameObject go in toBeActivated) {
			if (go != null) {
            	go.SetActiveRecursively(!show);
			}
        }
		credits.SetActiveRecursively(show);
		if (show) {
			isShowing = 2;
			if (toBeActivated[0] != null)
				toBeActivated[0].SetActiveRecursively(true);
		} else {
			// With show false the loop above has already reactivated the options group, so the
			// state returns to 1.
			isShowing = 1;
		}
	}
	
	public int GetCurrentScreen() {
		return isShowing;
	}
}
