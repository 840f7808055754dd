/*
 * Drives a startup splash: on its first run it syncs stored preferences, loads player stats and
 * settings, shows a Game Center status message, and spins a crystal and pulses a light every frame
 * while the main menu scene loads additively behind it. A frame counter sets the startup order:
 * screen orientation is forced on the first two updates, the menu load starts on the third, and
 * the cameras and cropping bars come on at the fourth. Once FinishedLoadingMainMenu has set
 * loadedMenu, a press followed by a release swaps the splash objects for the menu objects. The
 * static hasBeenToMainMenu flag makes later loads of this scene skip setup and do that swap at
 * once.
 */
using System;
using UnityEngine;

public class GameCenterController : MonoBehaviour 
{
    // Public properties.
    public static bool connectedToGC = false;

    // Public parameters.
    public Transform crystal;
    public Light pulseLight;
    public float rotationSpeed;
    public SpriteText text;
    public SpriteText proceedText;

    public GameObject[] toBeActivated;
    public GameObject[] toBeDeactivated;

    public Transform buttonToAchievements;
    public Transform buttonToUnlockables;
    public Transform buttonToOptions;
    public Transform buttonToCharacters;
    public Transform buttonToContinue;

    /// <summary>
    /// Static, so it stays set when this scene is loaded again in the same session; the first Awake
    /// sets it, and every later Awake takes the short path that only swaps the objects.
    /// </summary>
    static bool hasBeenToMainMenu;

    float timer;
    float timeBeforeProceed;  // Timer marking when player can continue to main menu.
    bool pressed;                          // Did the player press the screen?
    bool proceed;                          // Proceed to main menu.

    public Camera gameCenterForgroundCamera;
    public Camera gameCenterBackgroundCamera;

    private bool loadedMenu;
    /// <summary>
    /// Counts Update calls and drives the startup order in Update.
    /// </summary>
    private int frame;
    /// <summary>
    /// The additive menu load; it stays null until the third update and is cleared again once it
    /// reports done.
    /// </summary>
    private AsyncOperation loadingOperation;

    //==== Getters ====//
    private float DeltaTime
    {
        // Caps a frame's step at 0.066 s so a long frame, such as a loading hitch, cannot jump the
        // animation: a 0.25 s stall spins the crystal 5.94 degrees instead of 22.5.
        get { return Mathf.Clamp(Time.deltaTime, 0, 0.066f); }
    }

    //==== Unity Functions ====//
    void Awake()
    {
        // Synchronize runs before anything below reads prefs.
        bool synchronized = P31Prefs.Synchronize();
        Debug.Log("Syncronized Prefs " + synchronized);

        // Prefs keys and the language are set up before any Language.Get text is built, including
        // the status text set by CheckForGameCenter.
        GameController.CheckPlayerPrefsKey();
        Language.SwitchLanguage(Platform.language);
        ContentController.CheckUnlockablesKey();

        // Make sure all lookup tables are ready for action.
        Math.SetupLookupTables();

        if (!hasBeenToMainMenu)
        {
            GameController.CheckForNoniCloudSaves();

            timeBeforeProceed = 0;
            hasBeenToMainMenu = true;

            Math.SetupLookupTables();

            // Load player progress and settings.
            PlayerData.LoadStats();
            PlayerData.LoadSettings();

            pulseLight.intensity = 0;
            timer = 0;
            pressed = false;
            proceed = false;
            connectedToGC = false;

            // Both handlers are removed again in OnDisable.
            GameCenterManager.playerAuthenticated += OnAuthenticated;
            GameCenterManager.playerFailedToAuthenticate += OnAuthenticationFailed;

            // CheckForGameCenter sets the "unavailable" status at once, so proceed is already true
            // after the first Awake.
            CheckForGameCenter();

            loadedMenu = false;
        }
        else
        {
            // On a return visit the menu objects are shown at once, with no press needed.
            foreach (GameObject go in toBeActivated)
            {
                if (go != null)
                {
                    go.SetActiveRecursively(true);
                }
            }

            foreach (GameObject go in toBeDeactivated)
            {
                if (go != null)
                {
                    go.SetActiveRecursively(false);
                }
            }
        }

        // Both cameras stay off until the fourth update turns them on.
        gameCenterForgroundCamera.enabled = false;
        gameCenterBackgroundCamera.enabled = false;

        // Runs on every Awake, on both paths.
        CorrectOldSaves();
    }

    void Start () 
    {
    }

    void Update() 
    {
        // Orientation is forced on the first two updates (frame 0 and 1) and only checked from the
        // second update on.
        if (frame == 0 || frame == 1)
        {
            GameController.ForceScreenOrientation();
        }
        if (frame > 0)
        {
            GameController.CheckScreenOrientation();
        }

        // This switch reads frame before the increment, so case 3 is the fourth update, one update
        // after the menu load starts.
        switch (frame)
        {
            case 3:
                CroppingBars.Enable();
                CroppingBars.SetFadeAlpha(1f);

                gameCenterForgroundCamera.enabled = true;
                gameCenterBackgroundCamera.enabled = true;
                break;
        }
        // Spin crystal.
        crystal.eulerAngles = new Vector3(
            crystal.eulerAngles.x,
            crystal.eulerAngles.y + 90 * DeltaTime,
            crystal.eulerAngles.z);
	    // Fade in/out light.
        timer += DeltaTime;
        // The absolute value of the sine makes the intensity cycle between 0 and 1 every π
        // seconds.
        pulseLight.intensity = Mathf.Abs(Math.Sin(timer));

        ++frame;
        // frame is already incremented here, so case 3 is the third update (frame went from 2 to
        // 3).
        switch (frame)
        {
            case 3:
                loadingOperation = Application.LoadLevelAdditiveAsync(Platform.MainMenuScene);
                break;
        }

        if (proceed || loadedMenu)
        {
            // Measuring from timeBeforeProceed starts the pulse at alpha 0; the factor 3 gives a
            // period of π/3, about 1.05 s.
            proceedText.Alpha = Mathf.Abs(Math.Sin((timer - timeBeforeProceed) * 3f));

            // Two steps: a button down sets pressed (even before the menu has loaded), and the
            // swap happens on a later button release only after loadedMenu is set.
            if (pressed && loadedMenu)
            {
                if (Input.GetButtonUp("Fire1"))
                {
                    foreach (GameObject go in toBeActivated)
                    {
                        if (go != null)
                        {
                            go.SetActiveRecursively(true);
                        }
                    }

                    foreach (GameObject go in toBeDeactivated)
                    {
                        if (go != null)
                        {
                            go.SetActiveRecursively(false);
                        }
                    }

                    CroppingBars.Disable();
                    CharacterCameraController.Activate();
                }
            }
            else if (Input.GetButtonDown("Fire1"))
            {
                pressed = true;
            }
        }

        // Drops the finished load operation; LateUpdate does the same check.
        if (loadingOperation != null && loadingOperation.isDone)
        {
            loadingOperation = null;
        }
    }

    void LateUpdate()
    {
        if (loadingOperation != null && loadingOperation.isDone)
        {
            loadingOperation = null;
        }
    }

    //==== Game Center ====//
    void OnAuthenticated()
    {
        connectedToGC = true;
        proceed = true;

        // Recording the current timer restarts the proceed text pulse from zero.
        text.Text = Language.Get("CONNECTED TO GAME CENTER");

        proceedText.gameObject.SetActiveRecursively(true);
        timeBeforeProceed = timer;
    }
    void OnAuthenticationFailed(string error)       
    {
        // Only the exact cancellation message counts as the player declining; any other error text
        // is shown and another authentication request is made.
        Debug.Log(error);
        text.Text = error;

        // If player declined Game Center.
        if (error.Equals("The requested operation has been cancelled."))
        {
            connectedToGC = false;
            proceed = true;

            text.Text = Language.Get("NOT CONNECTED TO GAME CENTER");

            proceedText.gameObject.SetActiveRecursively(true);
            timeBeforeProceed = timer;
        }
        else
        {
            GameCenterBinding.authenticateLocalPlayer();
        }
    }
    void CheckForGameCenter()
    {
        // Sets the unavailable status without requesting authentication, so the subscribed
        // handlers only run if authentication is requested elsewhere.
        connectedToGC = false;
        proceed = true;
        text.Text = Language.Get("GAME CENTER UNAVAILABLE");

        proceedText.gameObject.SetActiveRecursively(true);
        timeBeforeProceed = timer;
    }

    void OnDisable()
    {
        // Unsubscribes from the static events so a disabled controller gets no further callbacks.
        GameCenterManager.playerAuthenticated -= OnAuthenticated;
        GameCenterManager.playerFailedToAuthenticate -= OnAuthenticationFailed;
    }

    /// <summary>
    /// Finds an active controller in the scene and marks the menu as loaded; returns false when
    /// none is found.
    /// </summary>
    public static bool FinishedLoadingMainMenu()
    {
        GameCenterController gameCenter = FindObjectOfType(typeof(GameCenterController)) as GameCenterController;
        if (gameCenter != null)
        {
            gameCenter.loadedMenu = true;
            return true;
        }

        return false;
    }

    protected void CorrectOldSaves()
    {
        // Loads the hero type first, because the check below reads Map.heroType.
        GameController.LoadHeroType();

        // If there's a save from an older version of the game.
        if (P31Prefs.GetInt("Progress_Saved", 0) > 0
            && P31Prefs.GetInt("Progress_Saved_" + Map.heroType, -1) < 0
            && Map.heroType != HeroType.None)
        {
            GameController.hasSavedProgress = true;
            GameController.CorrectOldSaves();
            LevelGenerator.CorrectOldSaves();
            Hero.CorrectOldSaves();
            PlayerData.CorrectOldSaves();
        }

        // DO NOT override any saves.
        Map.heroType = HeroType.None;
    }

}
