/*
 * Drives the title-screen camera between four destinations (main menu, character select, resume,
 * exit) and shows or hides the menu widgets for each. Each Goto method records the current
 * position as oldPosition, resets counter to 0 and sets exactly one destination flag. Update then
 * advances counter from 0 to 1 along a path blended from oldPosition to the destination, easing
 * the camera there through a damped velocity. Once counter reaches 1 the camera idles with a slow
 * sideways sway, and the exit and resume routes then load other scenes. Activate is the static
 * entry point that re-enables the rig after Awake has put it to sleep.
 */
using UnityEngine;
using System;

public class CharacterCameraController : MonoBehaviour {

    public Vector3 mainMenuPosition;
    public Vector3 characterPosition;
    public Vector3 exitPosition;

    public GameObject gameWorld;

    protected bool moving;
    protected bool toCharacterSelect;
    protected bool toExit;
    protected bool toResume;

    public GameObject[] toBeActivated;
    public GameObject[] toBeDeactivated;

    protected bool toMainMenu = true;

    protected Vector3 oldPosition = Vector3.zero;
    protected Vector3 targetPosition = Vector3.zero;

    /// <summary>
    /// Per-axis velocities (xI, yI, zI) and the smoothed camera coordinates (x, y, z); Update moves
    /// x, y, z toward targetPosition through these velocities instead of snapping the transform.
    /// </summary>
    protected float xI; protected float yI; protected float zI;
    protected float x; protected float y; protected float z;

    /// <summary>
    /// Progress along the current move, from 0 to 1; after a move ends it keeps growing and serves
    /// as the clock for the idle sway and the resume delay.
    /// </summary>
    protected float counter;
    protected float targetYEuler;
    protected float targetZEuler;

    /// <summary>
    /// Sway amplitude multiplier, eased toward 1 or 0 depending on mustOscillate so the sway fades
    /// in and out smoothly.
    /// </summary>
    protected float oscillateM = 1f;
    public static bool mustOscillate = true;

    private int frame;

    public ButtonSimple buttonToCharacters;
    public ButtonSimple buttonToExit;
    public ButtonSimple buttonToMain;
    public ButtonSimple buttonToAchievements;
    public ButtonSimple buttonToOptions;
    public ButtonSimple buttonToLorriTec;
    public ButtonSimple buttonToBuy;
    public ButtonSimple buttonToContinue;
    public ButtonSimple characterLabel;
    public ButtonSimple logo;
    public ButtonSimple logoDemo;
    public CharacterGate gate;
    public CharacterLight cLight1;
    public CharacterLight cLight2;

    public static AuraSelection selectedHero;
    public TransitionDirtySwipe dirtSwipe;

    public void GotoCharacters() {
        moving = true;
        toCharacterSelect = true;
        toExit = false;
        toMainMenu = false;
        toResume = false;

        counter = 0;
        
        oldPosition = transform.position;
        buttonToCharacters.Disappear();
        buttonToOptions.Disappear();
        if (buttonToLorriTec != null) {
            buttonToLorriTec.Disappear();
        }
        buttonToAchievements.Disappear();
        buttonToContinue.Disappear();
        buttonToBuy.Disappear();
        
        logo.Disappear();
        logoDemo.Disappear();

        buttonToMain.Appear();
        buttonToExit.Appear();

        cLight1.Appear(3);
        cLight2.Appear(3);

        // Subtracting from the x velocity kicks the camera sideways at the start of the move, so
        // it swings into the character view instead of gliding straight.
        xI -= 1.5f;
    }

    public void GotoResume() {
        moving = true;
        toCharacterSelect = false;
        toResume = true;
        toExit = false;
        toMainMenu = false;

        counter = 0;
        
        oldPosition = transform.position;
        buttonToCharacters.Disappear();
        buttonToOptions.Disappear();
        buttonToAchievements.Disappear();
        if (buttonToLorriTec != null) {
            buttonToLorriTec.Disappear();
        }
        buttonToContinue.Disappear();
        buttonToBuy.Disappear();
        logo.Disappear();
        logoDemo.Disappear();
        buttonToMain.Disappear();
        buttonToExit.Disappear();

        cLight1.Dissappear();
        cLight2.Appear();

        // Damps the current horizontal velocity to 30% and adds an upward kick, which the resume
        // path's downward target then pulls back down.
        xI *= .3f;
        yI += 1;
    }

    public void GotoMain() {
        moving = true;
        toCharacterSelect = false;
        toExit = false;
        toMainMenu = true;
        toResume = false;

        counter = 0;
        
        oldPosition = transform.position;
        buttonToCharacters.Appear();
        buttonToOptions.Appear();
        buttonToAchievements.Appear();
        
        if (buttonToLorriTec != null) {
            buttonToLorriTec.Appear();
        }

        logo.Appear();
        if (Platform.isDemo) {
            logoDemo.Appear();
            buttonToBuy.Appear();
        } else {
            buttonToContinue.Appear();
        }

        buttonToMain.Disappear();
        buttonToExit.Disappear();
        characterLabel.Disappear();
        cLight1.Dissappear();
        cLight2.Dissappear();
        if (selectedHero != null)
            selectedHero.Dissappear();
    }

    public void GotoExit() {
        moving = true;
        toCharacterSelect = false;
        toExit = true;
        toMainMenu = false;

        counter = 0;
        
        oldPosition = transform.position;

        buttonToMain.Disappear();
        buttonToExit.Disappear();
        characterLabel.Disappear();
    }

	// Use this for initialization
	void Start () {
        P31Prefs.SetInt("PlayerProgress_EnjoyedLevel", -1);
        P31Prefs.SetInt("PlayerProgress_RewardedPlayer", -1);

        CroppingBars.Disable();
	}
	
	// Use this for initialization
	void Awake () {
        PlayerData.Synchronize();

        buttonToMain.Disappear();
        buttonToExit.Disappear();
        characterLabel.Disappear();
        transform.position = mainMenuPosition;
        oldPosition = mainMenuPosition;
        targetPosition = mainMenuPosition;
        moving = false;
        counter = 1;

        x = transform.position.x;
        y = transform.position.y;
        z = transform.position.z;

        mustOscillate = true;
        oscillateM = 1f;

        frame = 0;

        if (GameCenterController.FinishedLoadingMainMenu()) {
            // The whole rig and world are switched off here; setting the root active again keeps
            // this object itself findable by Activate, while the component, camera and listener
            // stay disabled until Activate runs.
            gameWorld.SetActiveRecursively(false);
            gameObject.SetActiveRecursively(false);
            gameObject.active = true;
            enabled = false;
            if (camera != null) {
                camera.enabled = false;
            }
            AudioListener l = GetComponent<AudioListener>();
            l.enabled = false;
            Debug.Log(" Set inactive initially ");
        }

        GameController.CheckScreenOrientation();

	}

    public static void Activate() {
        CharacterCameraController c = FindObjectOfType(typeof(CharacterCameraController)) as CharacterCameraController;
        if (c != null) {
            c.gameObject.SetActiveRecursively(true);
            c.gameWorld.SetActiveRecursively(true);
            c.enabled = true;
            if (c.camera != null) {
                c.camera.enabled = true;
            }
            AudioListener l = c.GetComponent<AudioListener>();
            l.enabled = true;
            // Objects in both arrays are switched on here; null entries are skipped.
            foreach (GameObject g in c.toBeActivated) {
                if (g != null) {
                    g.SetActiveRecursively(true);
                }
            }
            foreach (GameObject g in c.toBeDeactivated) {
                if (g != null) {
                    g.SetActiveRecursively(true);
                }
            }
        } else {
            Debug.LogError("That failed! No controller ");
        }
    }
	// Update is called once per frame
	void Update () {
        // Capping the frame time at 0.04567 keeps ct*6 below 0.28, so the (1 - ct*6) damping
        // factors below stay positive and a slow frame cannot make the motion overshoot or
        // reverse.
        float ct = Mathf.Clamp(Time.deltaTime, 0.0f, 0.04567f);
        
        GameController.CheckScreenOrientation();

        if (Input.GetKeyDown(Platform.BackButton)) {
            OptionsController o = FindObjectOfType(typeof(OptionsController)) as OptionsController;
            if (toMainMenu && o != null) {
                // Back on the main menu depends on the options screen: 0 quits the app (only logs
                // in the editor), 1 closes options and turns the sway back on, 2 closes credits.
                switch(o.GetCurrentScreen()) {
                case 0:
                    if (!Application.isEditor) {
                        Application.Quit();
                    } else {
                        Debug.Log("PLAYER QUIT!");
                    }
                    break;
                case 1:
                    mustOscillate = true;
                    o.ShowOptions(false);
                    break;
                case 2:
                    o.ShowCredits(false);
                    break;
                default:
                    break;
                }
            } else if (toCharacterSelect) {
                GotoMain();
            }
        }

        frame++;
        // Runs a single time, on the second Update, to fade in the music and seed scoring data if
        // it has not been set up yet.
        if (frame == 2) {
            Sound s = FindObjectOfType(typeof(Sound)) as Sound;
            if (s != null) {
                s.FadeInMusic(2.5f);
            }
			if (!Scoring.initializedOnce) {
				Scoring.SetInitialLevelStats();
                bool[,] initialArray = new bool[Scoring.achievements.Length,3];
				Scoring.SetInitialAchievements(initialArray);
                PlayerData.LoadStats();
			}
        }
        
        if (moving) {
            if (toExit) {
                // The exit move advances at 0.27 per second, so it takes about 3.7 s; a tap skips
                // ahead once counter passes 0.05, and the gate opens once counter passes 0.33
                // (about 1.2 s in).
                if (counter >= 1f || (counter > 0.05f && Input.GetButtonUp("Fire1"))) {
                    moving = false;
                    if (Platform.isDemo) {
                        TestFlight.PassCheckpoint("Started adventure as " + Map.heroType);
                        GameController.LoadFirstLevel();
                    } else {
                        Application.LoadLevel(Platform.MacroMapScene);
                    }
                } else if (counter > 0.33f) {
                    gate.Open();
                }
                counter += ct*.27f;
            } else if (toResume) {
                counter += ct;
                if (counter >= 1) {
                    counter = 1;
                    moving = false;
                    dirtSwipe.gameObject.SetActiveRecursively(true);
                }
            } else {
                counter += ct;
                // Clamping counter to exactly 1 makes the blended path land on the destination;
                // the idle branch then keeps counting up from 1.
                if (counter >= 1) {
                    counter = 1;
                    moving = false;
                }
            }


            if (toCharacterSelect) {
                targetYEuler *= 1 - ct;
                targetZEuler *= 1 - ct;
                // Starts 2 units back along the forward axis from where the move began and blends
                // linearly into characterPosition.
                targetPosition = (oldPosition-Vector3.forward*(2))*(1-counter) + (characterPosition)*counter;
            } else if (toMainMenu) {
                targetYEuler *= 1 - ct;
                targetZEuler *= 1 - ct;
                // The squared (1-counter) term pulls the path back along forward: 4 units at
                // counter 0, 1 unit at 0.5, none at 1, so the camera arcs back before settling
                // exactly on mainMenuPosition.
                targetPosition = oldPosition*(1-counter) - Vector3.forward*(4)*(1-counter)*(1-counter) + (mainMenuPosition)*counter;
            } else if (toExit) {
                // Field of view eases each frame toward 49 + 20*counter (49 at the start, 69 at
                // the end), while roll grows at up to 15 degrees per second after counter passes
                // 0.15.
                camera.fieldOfView = camera.fieldOfView*(1-ct) + (49+counter*20)*ct;
                targetZEuler += 15*ct*Mathf.Clamp(counter - 0.15f, 0, 1);
                targetPosition = (oldPosition + Vector3.up*(2))*(1-counter) + (exitPosition)*counter;
            } else if (toResume) {
                // The resume destination is the main menu position lowered by 7 units (35/5.0).
                targetPosition = (oldPosition-Vector3.forward*(2))*(1-counter) + (mainMenuPosition-Vector3.up*(35/5.0f))*counter;
            }

            float xtoward = targetPosition.x - x;
            float ztoward = targetPosition.z - z;
            float ytoward = targetPosition.y - y;

            // Each axis velocity blends a share of ct*6 toward the remaining distance and then
            // moves the coordinate; with ct = 0.02 and 10 units left, a resting velocity becomes
            // 1.2 and x moves 0.024 this frame.
            xI = xI*(1 -ct*6) + xtoward*ct*6;
            x += xI*ct;

            zI = zI*(1 -ct*6) + ztoward*ct*6;
            z += zI*ct;

            yI = yI*(1 -ct*6) + ytoward*ct*6;
            y += yI*ct;

            transform.position = new Vector3(x,y,z);

            transform.eulerAngles = new Vector3(0, targetYEuler, targetZEuler);
        } else {
            counter += ct;

            // Counter was clamped to 1 when the resume move ended, so the save loads about 2.1 s
            // after the camera stops.
            if (counter > 3.1f && toResume) {
                Debug.Log("To Resume ");
                GameController.LoadHeroType();
                if (GameController.hasSavedProgress) {
                    GameController.ContinueFromSave();
                } else {
                    GameController.LoadProgress();
                    Application.LoadLevel(Platform.MacroMapScene);
                }
            }

            if (!mustOscillate) {
                oscillateM = Mathf.Lerp(oscillateM, 0f, ct);
            } else {
                oscillateM = Mathf.Lerp(oscillateM, 1f, ct);
            }
            // Sine of counter*0.5 gives one full sway about every 12.6 s; the target shifts at
            // most 0.1 units sideways and the yaw drifts with it.
            float t = (float)Math.Sin(counter*.5f)*oscillateM;

            if (toCharacterSelect) {
                targetPosition = characterPosition + Vector3.right*t*0.1f;
            } else if (toMainMenu) {
                targetPosition = mainMenuPosition + Vector3.right*t*0.1f;
            } else if (toExit) {
                targetPosition = exitPosition + Vector3.right*t*0.1f;
            } else if (toResume) {
                targetPosition = (mainMenuPosition-Vector3.up*(35/5.0f)) + Vector3.right*t*0.1f;
            }

            // Yaw decays toward zero at a rate of 2*ct and is pushed opposite to the sway; roll is
            // zeroed while idle.
            targetYEuler *= 1 - ct*2;
            targetYEuler += -t*4*ct;

            transform.eulerAngles = new Vector3(0, targetYEuler, 0);

            float xtoward = targetPosition.x - x;
            float ztoward = targetPosition.z - z;
            float ytoward = targetPosition.y - y;

            xI = xI*(1 -ct*6) + xtoward*ct*6;
            x += xI*ct;

            zI = zI*(1 -ct*6) + ztoward*ct*6;
            z += zI*ct;

            yI = yI*(1 -ct*6) + ytoward*ct*6;
            y += yI*ct;

            transform.position = new Vector3(x,y,z);            
        }
	}
}
