/*
 * Runs the adventure map scene for the current hero. It lays out the map icons and draws paths
 * between them based on which adventures are completed, and it shows an info panel for the
 * selected icon. It also switches between the map and the armoury or perks screens. Select and
 * HideMapIcons only start a fade-out of the info panel. When the panel's alpha reaches zero,
 * Update either rewrites the text through ChangeText and fades it back in, or opens the pending
 * screen. Leaving the scene sets fading and one goto flag, and Update then advances fadeCounter
 * until it loads the target scene. The unlock and perk controllers come in through the Register
 * methods, or the armoury one is found or loaded additively in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MacroMapController : MonoBehaviour {

    /// <summary>
    /// HideMap and ShowMap toggle these objects as a group and skip null entries.
    /// </summary>
    public GameObject[] toBeActivated;

    /// <summary>
    /// Indexed by adventure number. Start wires indices 0 to 6 directly, so the array needs at
    /// least seven icons.
    /// </summary>
    public MacroMapSprite[] mapIcons;

    public AudioClip travelingSound;

    /// <summary>
    /// Path objects made by MakeLine. They are hidden and shown together with the icons and
    /// destroyed before a scene load.
    /// </summary>
    List<MacroMapPath> lines;
    public Material lineMaterial;

    /// <summary>
    /// Advance calls both controllers without a null check, so both must be set by the time a level
    /// is chosen.
    /// </summary>
    public UnlockController unlockController = null;
    public UnlockController perkController = null;

    /// <summary>
    /// These name the screen to open once the info panel has faded out. While that screen is open,
    /// the back key also uses them to know which one to close.
    /// </summary>
    bool gotoUnlockables = false;
    bool gotoPerks = false;

    public ButtonSimple buttonMainMenu;
    /// <summary>
    /// Set only through the Register methods. HideMapIcons and CloseUnlockables use them without
    /// checks.
    /// </summary>
    protected ButtonSimple buttonPerks;
    ButtonSimple buttonUnlockables;

    public MacroMapConfirmController confirmDialog;
    public MacroMapConfirmController reviewDialog;

    public ArrowBounce bouncingArrowArmoury;
    public ArrowBounce bouncingArrowPerks;

    public SpriteText infoTitle;
    public SpriteText infoText;
    public SpriteText infoScoreText;
    public Sprite infoBackground;

    protected bool infoFadingIn = false;
    protected bool infoFadingOut = false;
    /// <summary>
    /// Fade progress of the info panel, from 0 to 1. Update derives the alpha of the background and
    /// of each text from it.
    /// </summary>
    protected float infoAlpha = 0;
    protected bool infoForLevelCompleted = false;
    protected Vector3 infoBackgroundPosition;
    /// <summary>
    /// Set when Start begins the additive load and cleared before each scene change; it is not
    /// otherwise read here.
    /// </summary>
    AsyncOperation loadingUnlockablesAsync = null;

    /// <summary>
    /// Full, smaller and smallest sizes of the info box. Start derives them from the box's scene
    /// scale, and Update blends between them while fading.
    /// </summary>
    protected Vector3 infoBoxScale = Vector3.one;
    protected Vector3 infoBoxScaleSmaller = Vector3.one;
    protected Vector3 infoBoxScaleSmallest = Vector3.one;

    public ButtonSimple startButton;
    public ButtonSimple startOverButton;
    public ButtonSimple continueButton;
    public Renderer fadeRenderer;
    public TransitionDirtySwipe transition;
    /// <summary>
    /// When fading is true the scene is being left. When it is false, fadeCounter counts down to
    /// fade the scene in.
    /// </summary>
    bool fading = false;
    bool gotoStartLevel = false;
    bool gotoContinueLevel = false; 
    bool gotoMainMenu = false;
    float fadeCounter;

    /// <summary>
    /// A mask with only the Ground layer's bit set. For example, if that layer is 8, the mask is 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    protected LayerMask interactiveLayer;

    protected Camera mainCamera = null;

    protected bool unlockedAllArmoury = false;
    protected bool unlockedAllPerks = false;

    public static int justCompletedLevel = -1;

    protected Sound sound;

    /// <summary>
    /// The chosen icon, or -1 for none. At the end of a fade-out, Update checks it to choose
    /// between refreshing the text and opening a pending screen.
    /// </summary>
    protected int selectedId = -1;
    protected int currentSelected = -1;

    public GameObject iconNavigator;

    [SerializeField]
    public HeroType testHeroType = HeroType.BladeMaster;

    protected bool skipLevels = true;


	// Use this for initialization
	void Awake( ) {
        // These preference and key checks run in Awake so they come before Start, which loads
        // player data and reads progress.
        P31Prefs.Synchronize();
        GameController.CheckPlayerPrefsKey();
        ContentController.CheckUnlockablesKey();

        LoaderText.DestroySelf();

        // ChangeText positions the panel relative to this cached spot, so it must be captured
        // before any offset is applied.
        infoBackgroundPosition = infoBackground.transform.position;

        sound = SingletonLoader.GetSound();

        confirmDialog.Hide();
        reviewDialog.Hide();

        GameController.CheckScreenOrientation();

        // Only when CurrentLanguage returns 0 is the language switched, and then to the platform's
        // language.
        if (Language.CurrentLanguage() == 0)
        {
            Language.SwitchLanguage(Platform.language);
        }
	}
        
    /// <summary>
    /// Stores the armoury controller and hides its screen. It records whether nothing is left
    /// locked, so ShowArrows and the end of the fade-in can drop the armoury arrow.
    /// </summary>
    public void RegisterUnlockController( UnlockController uController ) {
        unlockController= uController;
        unlockController.ShowUnlockables( false );

        unlockedAllArmoury = !unlockController.HasLockedUnlockables();
    }

    /// <summary>
    /// Same as RegisterUnlockController, but for the perks screen and its arrow.
    /// </summary>
    public void RegisterPerkController( UnlockController uController ) {
        perkController = uController;
        perkController.ShowUnlockables( false );
        
        unlockedAllPerks = !perkController.HasLockedUnlockables();
    }

    public void RegisterButtonUnlockables( MacroUnlockablesButton button ) {
        buttonUnlockables = button;
    }

    public void RegisterButtonPerks( MacroPerksButton button ) {
        buttonPerks = button;
    }

    public void HideMap() {
        if ( toBeActivated != null ) {
            for ( int i = 0; i < toBeActivated.Length; i++ ) {
                if ( toBeActivated[ i ] != null ) {
                    toBeActivated[ i ].SetActiveRecursively( false );
                }
            }
        }
    }

    public void ShowMap() {
        if ( toBeActivated != null ) {
            for ( int i = 0; i < toBeActivated.Length; i++ ) {
                if ( toBeActivated[ i ] != null ) {
                    toBeActivated[ i ].SetActiveRecursively( true );
                }
            }
        }
    }
    // Use this for initialization
    void Start( ) {
        // Builds the layer mask from the layer index. If the Ground layer did not exist,
        // NameToLayer would give -1.
        int waypointSprayLayer = LayerMask.NameToLayer( "Ground" );
        interactiveLayer = ( 1 << waypointSprayLayer );

        mainCamera = Camera.mainCamera;

        lines = new List<MacroMapPath>( );

        // If no hero was chosen before this scene, it falls back to testHeroType.
        if ( Map.heroType == HeroType.None ) {
            Map.heroType = testHeroType;
            Debug.LogWarning( "Scene is in testing mode!" );
        }

        PlayerData.LoadStats( );

        // The arrows start hidden when the player has under 200 gold or no skill points. For
        // example, 150 gold hides the armoury arrow.
        if ( PlayerData.playerGold < 200 ) {
            bouncingArrowArmoury.gameObject.active = false;
        }

        if ( PlayerData.playerSkills < 1 ) {
            bouncingArrowPerks.gameObject.active = false;
        }

        // Any controller already in the scene is reused. Otherwise the hero's unlock scene is
        // loaded additively, named by the platform prefix plus the hero type's name, for example
        // prefix + "BladeMaster".
        if ( unlockController == null ) {
            unlockController = FindObjectOfType( typeof( UnlockController ) ) as UnlockController;
        }

        if ( unlockController == null ) {
            // Load the respective content
            loadingUnlockablesAsync = Application.LoadLevelAdditiveAsync( Platform.UnlockControllerScene + Map.heroType );
        }
        else {
            unlockController.ShowUnlockables( false );
        }

        // Each icon is given this controller and its own index, which the icon is expected to pass
        // back to Select.
        for ( int i = 0; i < mapIcons.Length; i++ ) {
            mapIcons[ i ].Setup( this, i );
        }

        // The first icon is always unlocked. Its second argument passes whether adventure 0 is
        // already done.
        mapIcons[ 0 ].Unlock( true, GameController.IsAdventureCompleted( Map.heroType, 0 ) );

        // The path graph runs 0→1→2, then 2→3→4, with side branches 2→5 and 3→6. Each link unlocks
        // the next icon and draws its line only once the earlier adventure is completed.
        ConnectMapIconTo(mapIcons[0], mapIcons[1]);
        ConnectMapIconTo(mapIcons[1], mapIcons[2]);

        ConnectMapIconTo(mapIcons[2], mapIcons[3]);
        ConnectMapIconTo(mapIcons[3], mapIcons[4]);

        ConnectMapIconTo(mapIcons[2], mapIcons[5]);
        ConnectMapIconTo(mapIcons[3], mapIcons[6]);


        // The info panel starts fully transparent, and nothing is selected yet.
        infoAlpha = 0;
        infoBackground.SetColor( new Color( 0.8f, 0.8f, 0.8f, infoAlpha ) );
        infoText.Alpha = 0;
        infoTitle.Alpha = 0;
        infoScoreText.Alpha = 0;

        // fadeCounter set to 1 with fading false makes Update fade the scene in from black.
        fadeRenderer.gameObject.active = true;
        fadeCounter = 1;
        fading = false;

        // The smaller box is 92.5% wide and 87% tall, and the smallest is 85% and 77%. For
        // example, a scale of (100, 50, 1) gives (92.5, 43.5, 1) and (85, 38.5, 1).
        infoBoxScale = infoBackground.transform.localScale;
        infoBoxScaleSmaller = new Vector3( infoBoxScale.x * 0.925f, infoBoxScale.y * 0.87f, infoBoxScale.z );
        infoBoxScaleSmallest = new Vector3( infoBoxScale.x * 0.85f, infoBoxScale.y * 0.77f, infoBoxScale.z );

        CroppingBars.Enable( );
        CroppingBars.SetFadeAlpha( 0f );
    }

    /// <summary>
    /// Records on the next icon which icon leads to it; the M cheat in Update reads this. If the
    /// earlier adventure is completed, it draws a line, marked completed when the next adventure is
    /// done too, and unlocks the next icon.
    /// </summary>
    protected void ConnectMapIconTo( MacroMapSprite mSprite, MacroMapSprite mSpriteNext ) {
        mSpriteNext.connectedTo = mSprite.macroMapIndex;
        
        if (GameController.IsAdventureCompleted(Map.heroType, mSprite.macroMapIndex)) {
            MakeLine( mSprite.transform.position, mSpriteNext.transform.position, GameController.IsAdventureCompleted( Map.heroType, mSpriteNext.macroMapIndex ) );
            mSpriteNext.Unlock( true, GameController.IsAdventureCompleted( Map.heroType, mSpriteNext.macroMapIndex ) );
        }
    }

    public void Select( int iconId ) {
        // The previous icon is unhighlighted only when a different icon is picked.
        if ( selectedId >= 0 && iconId != selectedId ) {
            mapIcons[ selectedId ].Unhilight( );
        }

        GameController.SetAdventure( iconId );

        Debug.Log("Hero Type " + Map.heroType);

        // Continue and Start Over appear when the hero has saved progress in this same,
        // uncompleted adventure. Otherwise Start appears if this adventure is not completed, or
        // once adventure 3 is completed. In any other case no start button shows. For example,
        // with icon 1 completed but adventure 3 not, all three are hidden.
        if (GameController.HasSavedProgress(Map.heroType) && 
                                            !GameController.IsAdventureCompleted(Map.heroType, iconId) &&
                                            GameController.GetCurrentAdventureNumber() == iconId) {
            startOverButton.Appear();
            continueButton.Appear();
            startButton.Disappear();
        } else if (!GameController.IsAdventureCompleted(Map.heroType, iconId) || 
                                                        GameController.IsAdventureCompleted(Map.heroType, 3)) {
            startOverButton.Disappear();
            continueButton.Disappear();
            startButton.Appear();
        } else {
            startOverButton.Disappear();
            continueButton.Disappear();
            startButton.Disappear();
        }

        // Only a fade-out starts here. Update calls ChangeText and fades back in once the alpha
        // reaches zero, so the text never swaps while visible.
        infoFadingIn = false;
        infoFadingOut = true;

        selectedId = iconId;
    }

    void MakeLine( Vector3 start, Vector3 end, bool completed ) {
        // Names follow the list count, giving MacroMapPath_0, MacroMapPath_1, and so on in
        // creation order.
        GameObject newGO = new GameObject( "MacroMapPath_" + lines.Count );

        MacroMapPath mapPath = newGO.AddComponent( typeof( MacroMapPath ) ) as MacroMapPath;

        mapPath.SetPath( lineMaterial, start, end, completed );

        lines.Add( mapPath );
    }

    public void DeactivateMapIcons( ) {
        for ( int i = 0; i < mapIcons.Length; i++ ) {
            mapIcons[ i ].Deactivate( );
        }
    }

    public void ReactivateMapIcons( ) {

        for ( int i = 0; i < mapIcons.Length; i++ ) {
            mapIcons[ i ].Reactivate( );
        }
    }

    /// <summary>
    /// If either controller still has locked items, the confirm dialog is shown and the icons are
    /// deactivated. Otherwise the level starts at once.
    /// </summary>
    public void Advance( ) {
        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
        
        if ( unlockController.HasLockedUnlockables( ) || perkController.HasLockedUnlockables( ) ) {
            Debug.Log( "Confirm Time" );
            confirmDialog.Show( true );

            DeactivateMapIcons( );
        } else {
            Debug.Log( "Goto start" );
            GotoLevel();
        }
    }

    public void Continue() {
        ContinueToLevel();
    }

    /// <summary>
    /// Each arrow bounces only while its controller still had locked items when it was registered.
    /// </summary>
    public void ShowArrows( ) {
        if ( unlockedAllArmoury ) {
            bouncingArrowArmoury.Disappear( );
        }
        else {
            bouncingArrowArmoury.Appear( );
        }

        if ( unlockedAllPerks ) {
            bouncingArrowPerks.Disappear( );
        }
        else {
            bouncingArrowPerks.Appear( );
        }
    }

    /// <summary>
    /// Starts leaving toward a new level by playing the travel sound, setting fading and raising
    /// one goto flag for Update. Time scale is reset to 1 because the later fade phase adds
    /// deltaTime clamped from 0, so a zero scale would stall it.
    /// </summary>
    public void GotoLevel( ) {
        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
        
        Debug.Log( "Advance" );

        if ( sound == null ) {
            sound = FindObjectOfType( typeof( Sound ) ) as Sound;
        }
        
        sound.PlaySoundEffect( travelingSound, 0.8f );

        fading = true;
        Time.timeScale = 1.0f;

        startButton.Disappear();
		transition.gameObject.SetActiveRecursively(true);
		
        gotoStartLevel = true;
        gotoContinueLevel = false;
        gotoMainMenu = false;

        sound.FadeMusic( );
    }

    /// <summary>
    /// Same sequence as GotoLevel, but it raises the continue flag and leaves the start button
    /// alone.
    /// </summary>
    public void ContinueToLevel( ) {
        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
        
        Debug.Log( "Continue" );

        if ( sound == null ) {
            sound = FindObjectOfType( typeof( Sound ) ) as Sound;
        }
        
        sound.PlaySoundEffect( travelingSound, 0.8f );

        fading = true;
        Time.timeScale = 1.0f;

		transition.gameObject.SetActiveRecursively(true);
        gotoStartLevel = false;
        gotoContinueLevel = true;
        gotoMainMenu = false;
		
        sound.FadeMusic( );
    }

    /// <summary>
    /// This only sets flags, with no sound or transition. It is the one exit for which Update tints
    /// the fade renderer, darkening the screen to black.
    /// </summary>
    public void OpenMainMenu( ) {
        Debug.Log( Platform.MainMenuScene );
        fading = true;
        gotoStartLevel = false;
        gotoMainMenu = true;
    }

    /// <summary>
    /// Hides the lines, the icons and every map button. Setting selectedId to -1 makes the coming
    /// fade-out open a pending screen rather than refresh the text.
    /// </summary>
    protected void HideMapIcons( ) {
        for ( int i = 0; i < lines.Count; i++ ) {
            lines[ i ].gameObject.active = false;
        }

        for ( int i = 0; i < mapIcons.Length; i++ ) {
            mapIcons[ i ].Disappear( );
        }

        if ( selectedId >= 0 ) {
            mapIcons[ selectedId ].Unhilight( );
        }
        selectedId = -1;

        infoFadingIn = false;
        infoFadingOut = true;

        startButton.Disappear( );
        startOverButton.Disappear();
        continueButton.Disappear();
        buttonMainMenu.Disappear( );
        buttonUnlockables.Disappear( );
        buttonPerks.Disappear( );

        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Hides the perks screen so only one screen is up. The flag set here makes Update open the
    /// armoury once HideMapIcons' fade-out reaches zero alpha.
    /// </summary>
    public void OpenUnlockables( ) {
        Debug.Log( "Open Unlockables" );
        HideMapIcons( );
        perkController.ShowUnlockables( false );
        gotoPerks = false;
        gotoUnlockables = true;
        
        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Mirror of OpenUnlockables for the perks screen.
    /// </summary>
    public void OpenPerks( ) {
        Debug.Log( "Open Perks" );
        HideMapIcons( );
        unlockController.ShowUnlockables( false );
        gotoUnlockables = false;
        gotoPerks = true;
        
        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Restores the map, its lines, icons and buttons, and clears both pending flags. With no
    /// selection and no fade-in, the info panel stays hidden until the next Select.
    /// </summary>
    public void CloseUnlockables( ) {
        Debug.Log( "Close Unlockables" );
        ShowMap( );

        for ( int i = 0; i < lines.Count; i++ ) {
            lines[ i ].gameObject.active = true;
        }

        for ( int i = 0; i < mapIcons.Length; i++ ) {
            mapIcons[ i ].Appear( );
        }

        gotoPerks = false;
        gotoUnlockables = false;
        infoFadingIn = false;

        selectedId = -1;

        buttonMainMenu.Appear( );
        buttonUnlockables.Appear( );
        buttonPerks.Appear( );

        if (iconNavigator) {
            iconNavigator.SetActiveRecursively(true);
        }
   }

    protected string GetBestTime( int gameLevelID ) {
        
        return "55MIN 45SEC";
    }

    protected string GetHighScore( int gameLevelID ) {
        return GameController.GetHighScore( gameLevelID ).ToString( );
    }

    /// <summary>
    /// Looks up completion for the current hero.
    /// </summary>
    protected bool IsAdventureCompleted( int gameLevelID ) {
        return GameController.IsAdventureCompleted( Map.heroType, gameLevelID );
    }

    /// <summary>
    /// Fills the info panel for selectedId. Update calls it only at the end of a fade-out, while
    /// the panel is invisible.
    /// </summary>
    protected void ChangeText( ) {
        infoForLevelCompleted = IsAdventureCompleted( selectedId );
        int completedCount = GameController.GetAdventureCompletedCount(Map.heroType, selectedId);

        // Completed adventures show wins and high score at the cached position. Otherwise the
        // score line is empty and the panel is raised 15 units.
        if ( infoForLevelCompleted ) {
            infoScoreText.Text = "<gold>" + Language.Get("WINS") + 
                                 ": <><hot>" + completedCount + 
                                 "<>   <gold>" + Language.Get("HIGHEST SCORE") + 
                                 ": <><hot>" + GetHighScore( selectedId ) + "<>";
            
            infoBackground.transform.position = infoBackgroundPosition;
        }
        else {
            infoScoreText.Text = string.Empty;
            infoBackground.transform.position = infoBackgroundPosition + Vector3.up * 15f;
        }

        
        // The win count is treated as 0 until adventure 3 is completed, so the first title of each
        // set is shown until then.
        if (!GameController.IsAdventureCompleted(Map.heroType, 3)) {
          completedCount = 0;  
        }
        // Icons 0 to 4 cycle through three titles by wins mod 3. For example, icon 1 with 4 wins
        // gives 4 % 3 = 1, which is "MAP TITLE 4". Icons 5 to 7 have fixed text, 8 to 10 share
        // one, and any other id leaves the text unchanged.
        switch ( selectedId ) {
            case 0:
                switch (completedCount % 3)
                {
                    case 0:
                        infoTitle.Text = Language.Get("MAP TITLE 0");
                        infoText.Text = Language.Get("MAP DESCRIPTION 0");
                        break;
                    case 1:
                        infoTitle.Text = Language.Get("MAP TITLE 1");
                        infoText.Text = Language.Get("MAP DESCRIPTION 1");
                        break;
                    case 2:
                        infoTitle.Text = Language.Get("MAP TITLE 2");
                        infoText.Text = Language.Get("MAP DESCRIPTION 2");
                        break;
                }
                break;
            case 1:
                switch (completedCount % 3)
                {
                    case 0:
                        infoTitle.Text = Language.Get("MAP TITLE 3");
                        infoText.Text = Language.Get("MAP DESCRIPTION 3");
                        break;
                    case 1:
                        infoTitle.Text = Language.Get("MAP TITLE 4");
                        infoText.Text = Language.Get("MAP DESCRIPTION 4");
                        break;
                    case 2:
                        infoTitle.Text = Language.Get("MAP TITLE 5");
                        infoText.Text = Language.Get("MAP DESCRIPTION 5");
                        break;
                }
                break;
            case 2:
                switch (completedCount % 3)
                {
                    case 0:
                        infoTitle.Text = Language.Get("MAP TITLE 6");
                        infoText.Text = Language.Get("MAP DESCRIPTION 6");
                        break;
                    case 1:
                        infoTitle.Text = Language.Get("MAP TITLE 7");
                        infoText.Text = Language.Get("MAP DESCRIPTION 7");
                        break;
                    case 2:
                        infoTitle.Text = Language.Get("MAP TITLE 8");
                        infoText.Text = Language.Get("MAP DESCRIPTION 8");
                        break;
                }
                break;
            case 3:
                switch (completedCount % 3)
                {
                    case 0:
                        infoTitle.Text = Language.Get("MAP TITLE 9");
                        infoText.Text = Language.Get("MAP DESCRIPTION 9");
                        break;
                    case 1:
                        infoTitle.Text = Language.Get("MAP TITLE 10");
                        infoText.Text = Language.Get("MAP DESCRIPTION 12");
                        break;
                    case 2:
                        infoTitle.Text = Language.Get("MAP TITLE 20");
                        infoText.Text = Language.Get("MAP DESCRIPTION 20");
                        break;
                }
                break;
            case 4:
                switch (completedCount % 3)
                {
                    case 0:
                        infoTitle.Text = Language.Get("MAP TITLE 13");
                        infoText.Text = Language.Get("MAP DESCRIPTION 13");
                        break;
                    case 1:
                        infoTitle.Text = Language.Get("MAP TITLE 14");
                        infoText.Text = Language.Get("MAP DESCRIPTION 14");
                        break;
                    case 2:
                        infoTitle.Text = Language.Get("MAP TITLE 15");
                        infoText.Text = Language.Get("MAP DESCRIPTION 15");
                        break;
                }
                break;
            case 5:
				infoTitle.Text = Language.Get("MAP TITLE 16");
				infoText.Text = Language.Get("MAP DESCRIPTION 16");
                break;
            case 6:
				infoTitle.Text = Language.Get("MAP TITLE 17");
				infoText.Text = Language.Get("MAP DESCRIPTION 17");
                break;
            case 7:
                infoTitle.Text = Language.Get("MAP TITLE 18");
                infoText.Text = Language.Get("MAP DESCRIPTION 18");
                break;
            case 8:
            case 9:
            case 10:
				infoTitle.Text = Language.Get("MAP TITLE 19");
				infoText.Text = Language.Get("MAP DESCRIPTION 19");
                break;
        }

    }

    // Update is called once per frame
    void Update() {
        // Delta is capped at 0.045 so a long frame cannot jump the info fade. For example, a 0.1 s
        // frame counts as 0.045.
        float dt = Mathf.Clamp(Time.deltaTime, 0f, 0.045f);
        
        // Control tips show only while not leaving and after the fade renderer is off.
        XperiaControlTips.SetControlTipsVisible(!fading && !fadeRenderer.enabled);
        
        GameController.CheckScreenOrientation();
        
        // When fading in, the background reaches full alpha at infoAlpha 1/6. The texts follow 5a
        // − 2, so they appear from 0.4 and are full at 0.6. For example, at a = 0.5 the background
        // is 1 and the text 0.5. Completed adventures grow the box from smaller to full size, and
        // others from smallest to smaller.
        if ( infoFadingIn ) {
            infoAlpha = Mathf.Clamp( infoAlpha + dt, 0, 1 );

            float alphaClamped = Mathf.Clamp( infoAlpha * 6f, 0, 1 );
            infoBackground.SetColor( new Color( 0.8f, 0.8f, 0.8f, alphaClamped ) );
            infoText.Alpha = Mathf.Clamp( infoAlpha * 5f - 2, 0, 1 );
            infoTitle.Alpha = Mathf.Clamp( infoAlpha * 5f - 2, 0, 1 );
            infoScoreText.Alpha = Mathf.Clamp( infoAlpha * 5f - 2, 0, 1 );
            
            if (infoForLevelCompleted) {
                infoBackground.transform.localScale = infoBoxScale * alphaClamped +
                infoBoxScaleSmaller * ( 1f - alphaClamped );
            } else {
                infoBackground.transform.localScale = infoBoxScaleSmaller * alphaClamped +
                infoBoxScaleSmallest * ( 1f - alphaClamped );
            }
            
            
            if ( infoAlpha >= 1f ) {
                infoFadingIn = false;
            }
        } else if ( infoFadingOut ) {
            // Fading out runs 3.5 times faster. The background follows 2a − 0.5 and is gone below
            // 0.25, while the text follows 3a − 2 and is gone below 2/3.
            infoAlpha = Mathf.Clamp( infoAlpha - ( dt * 3.5f ), 0, 1 );
 
            float alphaClamped = Mathf.Clamp( infoAlpha * 2.0f - 0.5f, 0, 1 );
            infoBackground.SetColor( new Color( 0.8f, 0.8f, 0.8f, alphaClamped ) );
 
            infoText.Alpha = Mathf.Clamp( infoAlpha * 3f - 2.0f, 0, 1 );
            infoTitle.Alpha = Mathf.Clamp( infoAlpha * 3f - 2.0f, 0, 1 );
            infoScoreText.Alpha = Mathf.Clamp( infoAlpha * 3f - 2.0f, 0, 1 );
            
            infoBackground.transform.localScale = infoBoxScale * alphaClamped +
                infoBoxScaleSmaller * ( 1f - alphaClamped );
            
            // At zero alpha, a live selection gets new text and fades back in. Otherwise a pending
            // screen opens and the map is hidden. The fade-out flag is cleared in every case.
            if ( infoAlpha <= 0f ) {
                if ( selectedId >= 0 ) {
                    ChangeText( );
                    infoFadingIn = true;
                } else if ( gotoUnlockables ) {
                    Debug.Log("Goto Unlockables " + unlockController.name);
                    unlockController.gameObject.active = true;
                    unlockController.ShowUnlockables( true );
                    bouncingArrowArmoury.Disappear();
                    HideMap();
                } else if ( gotoPerks ) {
                    Debug.Log("Goto Perks " + perkController.name);
                    perkController.gameObject.active = true;
                    perkController.ShowUnlockables( true );
                    bouncingArrowPerks.Disappear();
                    HideMap();
                }

                infoFadingOut = false;
            }
        }

        if ( fading ) {
            // In the first exit phase, each frame adds 0.033 to 0.0667, so going from 0 to 0.8
            // takes about 12 to 25 frames. Only the main-menu exit tints the renderer here, and
            // the cropping bars fade opposite to the tint.
            if ( fadeCounter < 0.8f ) {
                fadeRenderer.enabled = true;
                fadeRenderer.gameObject.active = true;

                fadeCounter += Mathf.Clamp( Time.deltaTime, 0.033f, 0.0667f );

                float mathValue = Mathf.Clamp( ( ( float ) fadeCounter / 0.8f ), 0.001f, 1.0f );
                if ( gotoMainMenu ) {
                    fadeRenderer.material.SetColor( "_TintColor", new Color( 0.0f, 0.0f, 0.0f, mathValue ) );
                    CroppingBars.SetFadeAlpha(1f - mathValue);
                }
            } else {
                // The second phase adds at most 0.033 per frame. For example, from 0.8 to 2.66
                // that is about 57 frames. Past 1.8 the music fade is called again on each frame.
                fadeCounter += Mathf.Clamp( Time.deltaTime, 0f, 0.033f );
                if ( fadeCounter > 1.8f ) {
                    if ( sound == null ) {
                        sound = FindObjectOfType( typeof( Sound ) ) as Sound;
                    }
                    sound.FadeMusic( );
                }

                if ( fadeCounter >= 2.66f) {

                    // Path objects are destroyed before a level load.
                    if ( lines != null ) {
                        for ( int i = 0; i < lines.Count; i++ ) {
                            if ( lines[ i ] != null ) {
                                Destroy( lines[ i ].gameObject );
                                lines[ i ] = null;
                            }
                        }

                        lines.Clear( );
                    }

                    // The first time an adventure past 0 is entered, the help flag is set and a
                    // special scene loads. After that, the first level loads directly.
                    if ( gotoStartLevel ) {

                        loadingUnlockablesAsync = null;
                        if (GameController.GetAdventureNumber() > 0 && 
                            !GameController.GetPlayerHelp_HasEnteredASecondQuest()) {
                            GameController.SetPlayerHelp_HasEnteredASecondQuest();
                            Application.LoadLevel( Platform.StartSecondAdventureScene );
                        }
                        else {
                            GameController.LoadFirstLevel( );
                        }
                    }
                    // Continuing saves the hero type before resuming from the save.
                    if ( gotoContinueLevel ) {
                        loadingUnlockablesAsync = null;
                        GameController.SaveHeroType();
                        GameController.ContinueFromSave( );
                    } else if ( gotoMainMenu ) {
                        loadingUnlockablesAsync = null;
                        CroppingBars.Disable();
                        Application.LoadLevel( Platform.MainMenuScene );
                    }
                }
            }
        } else {
            // When entering the scene, fadeCounter falls from 1. Tint alpha is counter / 0.8
            // clamped to at most 1, so the screen stays fully black until the counter drops below
            // 0.8.
            if ( fadeCounter > 0 ) {
                fadeCounter -= Mathf.Clamp( Time.deltaTime, 0.033f, 0.167f );   // 6 steps 0.8f
                float mathValue = Mathf.Clamp( ( ( float ) fadeCounter / 0.8f ), 0.001f, 1.0f );
                fadeRenderer.material.SetColor( "_TintColor", new Color( 0.0f, 0.0f, 0.0f, mathValue ) );
                CroppingBars.SetFadeAlpha(1f - mathValue);

                // When the fade-in ends, the review dialog appears if the platform asks for
                // reviews and the prompt count is under 3 and even. The enjoyed and rewarded
                // values must also be positive. For example, a count of 2 passes and 1 does not; a
                // missing enjoyed key reads -1 and fails. Otherwise, arrows for fully unlocked
                // sets are hidden.
                if ( fadeCounter <= 0 ) {
                    fadeRenderer.enabled = false;
                    CroppingBars.SetFadeAlpha(1f);
                    if (Platform.asksForReview && P31Prefs.GetInt("PlayerProgress_HasPromptedReview", -1) < 3 && 
                        P31Prefs.GetInt("PlayerProgress_HasPromptedReview", 0) % 2 == 0 &&
                        P31Prefs.GetInt("PlayerProgress_EnjoyedLevel", -1) > 0 && 
                        P31Prefs.GetInt("PlayerProgress_RewardedPlayer", -1) > 0) {
                        reviewDialog.Show(true);
                        DeactivateMapIcons();
                    } else {
                        if ( unlockedAllArmoury ) {
                            bouncingArrowArmoury.Disappear( );
                        }

                        if ( unlockedAllPerks ) {
                            bouncingArrowPerks.Disappear( );
                        }
                    }
                }
            }

            // On the M key or a pad cheat combination, the next adventure is completed and its
            // icon unlocked if it is in range. Then every icon whose connectedTo adventure is
            // completed is unlocked as completed.
            if (Input.GetKeyDown(KeyCode.M) || XperiaPlay.CheatCombination(XperiaPlay.DPadLeft)) {
				int nextUnlock = GameController.CompleteNextAdventure();
				if (nextUnlock < mapIcons.Length)
                    mapIcons[nextUnlock].Unlock(true, false);
				for (int i = 0; i < mapIcons.Length; ++i)
                    if (GameController.IsAdventureCompleted(Map.heroType, mapIcons[i].connectedTo))
                        mapIcons[i].Unlock(true, true);
				
			}
			if (Input.GetKeyDown(KeyCode.N) || XperiaPlay.CheatCombination(XperiaPlay.DPadRight)) {
				// On the N key or its pad combination, all adventures are locked and every icon is
				// relocked.
				GameController.LockAllAdventures();
				for (int i = 0; i < mapIcons.Length; ++i)
					mapIcons[i].Unlock(false, false);
			}
			
			// Back Button Pressed
            if (Input.GetKeyDown(Platform.BackButton)) {
                // The back key closes whichever unlock screen is open. Otherwise it leaves for the
                // main menu, unless the confirm dialog is showing. It is checked only while not
                // leaving the scene.
                if ( gotoUnlockables ) {
                    unlockController.ShowUnlockables( false );
                    this.CloseUnlockables( );
                }
                else if ( gotoPerks ) {
                    perkController.ShowUnlockables( false );
                    this.CloseUnlockables( );
                } else if (confirmDialog.isShowing == false) {
                    this.OpenMainMenu();
                }
				}
        }
    }
}
