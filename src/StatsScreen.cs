/*
 * Builds the end-of-level results screen: four text blocks are filled from Scoring's per-map
 * counters, and a horizontal strip holds one icon for each cached achievement, with a staggered
 * intro that starts 1.5 s after the level loads. Input comes from the mouse, or from touches on
 * iPhone; both paths share one drag accumulator, the same snap rules for the strip and a tap that
 * shows an icon's description. Advance starts a fade to black, after which the next level is
 * loaded. With a gamepad, the d-pad moves the selection. A chain of callbacks walks
 * Scoring.achieved one entry at a time to report achievements to Game Center.
 */
using UnityEngine;

/// <summary>
/// Flags for one achievement; the constructor always leaves hasAchievedInMap false, and
/// updateInGameCenter marks entries that still need reporting.
/// </summary>
public struct Achieved
{
    public bool hasAchievedInGame;
    public bool hasAchievedInMap;
    public bool hasAchievedGlobally;
    public bool updateInGameCenter;

    public Achieved(bool inGame, bool globally, bool update)
    {
        hasAchievedInGame = inGame;
        hasAchievedGlobally = globally;
        hasAchievedInMap = false;
        updateInGameCenter = update;
    }
}

public class StatsScreen : MonoBehaviour 
{
	// Public parameters.
    public static AudioSource audioSource;

    /// <summary>
    /// Start indexes these slots by achievement count, so the cache must hold no more entries than
    /// there are slots.
    /// </summary>
    public AwardSprite[] awards = new AwardSprite[20];
	public SpriteText stats1_1;
	public SpriteText stats1_2;
	public SpriteText stats2_1;
	public SpriteText stats2_2;
	public SpriteText description;
    public GameObject statsScroller;
    public GameObject awardScroller;
	public float snapSpeed;
	public float lerpSpeed;
	public Renderer fadeRenderer;

	float fingerX;
	float prevFingerX;
    int fingerDir;  // -1 = left;  0 = no dir; +1 = right;
    /// <summary>
    /// -1 while no touch is tracked; otherwise the fingerId of the touch that started the drag.
    /// </summary>
    int fingerNum;
    Vector3 lastFingerPos;
    /// <summary>
    /// Drag distance in the current direction, restarted on a reversal; once it passes ±20 it sets
    /// fingerDir.
    /// </summary>
    float totalFingerMovement;
    RaycastHit hitInfo;

	bool startIntro;
	bool fading;
	protected float fadeCounter;

	// Scrolling 'stat' vars.
    bool statsScrollerHeld;
    /// <summary>
    /// Hit tests treat yMin as the top edge and reach down by height; for example, the default
    /// award port (104, 402, 800, 180) covers x 104..904 and y 222..402.
    /// </summary>
    Rect statsScrollerPort;
	float statsSnapGoal;

	// Scrolling 'award' vars.
    bool awardScrollerHeld;
    Rect awardScrollerPort;
    /// <summary>
    /// The x the award strip eases toward whenever it is not being dragged.
    /// </summary>
    float awardSnapGoal;
    int numAwards;
    bool introDone;
    /// <summary>
    /// X bounds of the award strip; maxScroll is the resting position that shows the first icons.
    /// </summary>
    float minScroll;
    float maxScroll;
    protected Sound sound;
    bool loadAutomatically;
    bool forceFadeToLevel;
    float forceFadeToLevelCounter;

    /// <summary>
    /// Offset added to a converted touch position to get the raycast origin; z -1000 places the
    /// origin in front of the scene, and the ray points along +z.
    /// </summary>
    Vector3 screenToWorld = new Vector3(-512, -384, -1000f);

    AwardSprite lastSelected;

    //==== Getters ====//
    private float DeltaTime
    {
        // Caps a frame's step at 0.066 s so a long frame cannot make the scroll or intro jump.
        get
        {
            return Mathf.Clamp(Time.deltaTime, 0, 0.066f);
        }
    }

	//==== Unity Functions ====//
	public void Awake()
	{
        // The sound may be null; each use below checks for it.
        sound = SingletonLoader.GetSound();
        // Make sure Language is loaded.
        if (Language.CurrentLanguage() == LanguageCode.NONE)
        {
            Language.SwitchLanguage(Platform.language);
        }

        // iPad uses the large lootables label and every other platform uses the small one.
        string lootables = Language.Get("STATS LOOTABLES LARGE");
        if (Platform.currentPlatform != PlatformType.iPad)
        {
            lootables = Language.Get("STATS LOOTABLES SMALL");
        }

		stats1_1.Text = 
			Language.Get("STATS TIME") + ": " + FormatTime(SceneController.levelTime) + "\n\n" +
			Language.Get("STATS GOLD") + ": " + Scoring.perMapGold + "\n\n" +
			lootables + ": " + Scoring.numBroken + "/" + Scoring.perMapBreakables;

		stats1_2.Text = 
			Language.Get("STATS DEATHS") + ": " + Scoring.perMapDeaths + "\n\n" +
			Language.Get("STATS KILLS") + ": " + Scoring.perMapKills + "/" + Scoring.perMapEnemies + "\n\n" +
			Language.Get("STATS SECRETS") + ": " + Scoring.perMapSecretsFound + "/" + Scoring.perMapSecrets;

		stats2_1.Text = 
			"Max kill streak: " + Scoring.perMapMaxSpree + "\n\n" +
			"Lootables looted: " + Scoring.numBroken + "/" + Scoring.perMapBreakables + "\n\n" +
			"Secrets found: " + Scoring.perMapSecretsFound + "/" + Scoring.perMapSecrets;

		stats2_2.Text = 
			"Preferred weapon: " + (Scoring.perMapWeaponStats.Count == 0 ? "None" : Scoring.GetMostAttackWeapon()) + "\n\n" +
            "Preferred element: " + (Scoring.perMapElementStats.Count == 0 ? "None" : Scoring.GetMostAttackElement());

        // Setup scrolling 'stat' vars.
        statsScrollerHeld = false;
        statsScrollerPort = new Rect(104, 612, 800, 180);

        // Setup scrolling 'award' vars.
        awardScrollerHeld = false;
        // Phones get a different award port and raycast offset.
        switch (Platform.currentPlatform)
        {
            case PlatformType.iPhone:
            case PlatformType.AndroidPhone:
                awardScrollerPort = new Rect(72, 340, 820, 180);
                screenToWorld = new Vector3(-512, -350, -1000f);
                break;
            default:
                awardScrollerPort = new Rect(104, 402, 800, 180);
                break;
        }

        if (Platform.currentPlatform == PlatformType.iPhone)
        {
            screenToWorld = new Vector3(-512, -350, -1000f);
        }

		statsSnapGoal = 512;
        numAwards = Scoring.achievementCache.Count;
        introDone = false;
        maxScroll = 766;
        // With fewer than 7 awards min equals max and the strip does not scroll; otherwise each
        // extra award adds 116 units, so 7 awards give 740 and 10 awards give 766 - 26 - 3 * 116 =
        // 392.
        if (numAwards < 7)
        {
            minScroll = maxScroll;
        }
        else
        {
            minScroll = maxScroll - 26 - ((numAwards - 7) * 116);
        }
        // The strip starts aimed at its far end.
        awardSnapGoal = minScroll;

        // Finger control.
        fingerNum = -1;
        totalFingerMovement = 0;

		startIntro = false;
        audioSource = gameObject.audio;
        GCAchievementIndex = 0;

        // When registration reports true, the music fades in here.
        loadAutomatically = CameraDoorPortal.RegisterStatsScreen(this.gameObject);

        if (loadAutomatically)
        {
            if (sound != null)
            {
                sound.FadeInMusic();
            }
        }

        LoaderText.DestroySelf();
	}

    public void Start()
    {
        // The cropping bars start fully opaque; the fade in Update lowers them.
        CroppingBars.Enable();
        CroppingBars.SetFadeAlpha(1f);

        // The black fade quad stays hidden until Advance starts the fade.
        fadeRenderer.gameObject.active = false;

        // Setup icons.
        for (int i = 0; i < numAwards; ++i)
        {
            // Icon materials are built on demand when missing.
            if (Scoring.achievementCache[i].icon == null)
            {
                Scoring.achievementCache[i].SetupMaterial();
            }
            awards[i].Setup(Achievement.iconSize.x, Achievement.iconSize.y,
                     Achievement.lowerLeftCornerA, Achievement.iconSize, Scoring.achievementCache[i].icon);

             // Icons sit 116 units apart: index 0 at x -1102 and index 10 at x 58; each one starts
             // 0.25 s after the previous one.
             Vector3 targ = new Vector3((i - 10) * 116 + 58, -12.3765f, 0);
             awards[i].TargetPosition = targ;
             awards[i].DelayInSeconds = i * 0.25f;

             // Keeps speed 3 as the floor and scales the part above it by (numAwards - i) /
             // numAwards, so the first icon keeps its own speed and later ones get closer to 3.
             awards[i].lerpSpeed = 3 + (awards[i].lerpSpeed - 3) * (numAwards - i) / numAwards;
             // Icon 6 plays at pitch 1.0, each earlier icon 0.08 lower (icon 0 at 0.52) and each
             // later one 0.08 higher (icon 10 at 1.32).
             awards[i].pitch = 1.0f - (((6 - i)) * 0.08f);
             awards[i].Deselect();
        }

        StartGameCenter();
    }

	public void Advance()
	{
		// Update switches to the fade branch from the next frame; the music fades out alongside.
		fading = true;
        if (sound != null)
        {
            sound.FadeMusic();
        }
	}

    //==== Game Center ====//
    private int GCAchievementIndex = 0;

    private void StartGameCenter()
    {
    }

    private void UnlockGameCenterAchievements()
    {
        // Scans forward from GCAchievementIndex to the first entry flagged for update and reports
        // it at 100%; it returns without reporting once the end is passed. The index advances only
        // in the result callbacks, so one report is outstanding at a time. With flags [false,
        // true, false] it reports entry 1; on success the flag clears, the index moves to 2, the
        // scan finds nothing and the chain stops.
        if (GCAchievementIndex < Scoring.achieved.Length)
        {
            bool needsUpdate = Scoring.achieved[GCAchievementIndex].updateInGameCenter;
            while (!needsUpdate)
            {
                ++GCAchievementIndex;
                if (GCAchievementIndex < Scoring.achieved.Length)
                {
                    needsUpdate = Scoring.achieved[GCAchievementIndex].updateInGameCenter;
                }
                else
                {
                    needsUpdate = false;
                    break;
                }
            }

            if (needsUpdate)
            {
                GameCenterBinding.reportAchievement(Scoring.achievements[GCAchievementIndex].enumName, 100f);
            }
        }
    }

    private void OnAchievementUnlockFailed(string error)
    {
        // On failure the entry is skipped and its flag stays set.
        GCAchievementIndex++;
        UnlockGameCenterAchievements();
    }

    private void OnAchievementUnlockSucceeded()
    {
        // On success the entry's flag is cleared before moving to the next one.
        Scoring.achieved[GCAchievementIndex].updateInGameCenter = false;

        GCAchievementIndex++;
        UnlockGameCenterAchievements();
    }

    private void OnScoreUploadFailed(string error)
    {
        // Both score upload results go on to the achievement chain from the current index; only
        // success clears updatePoints.
        UnlockGameCenterAchievements();
    }

    private void OnScoreUploadSucceeded()
    {
        Scoring.updatePoints = false;

        UnlockGameCenterAchievements();
    }

    void OnDisable()
    {
        // Removes all four callbacks so a disabled screen takes no further reports.
        GameCenterManager.reportAchievementFailed -= OnAchievementUnlockFailed;
        GameCenterManager.reportAchievementFinished -= OnAchievementUnlockSucceeded;
    
        GameCenterManager.reportScoreFailed -= OnScoreUploadFailed;
        GameCenterManager.reportScoreFinished -= OnScoreUploadSucceeded;
    }

    /// <summary>
    /// Debug method to test stats screen.
    /// </summary>
    private void DoTestSetup(int numberOfAwards)
    {
        // Overrides the count and appends the first numberOfAwards achievements to the cache, so
        // the count must not exceed Scoring.achievements.
        this.numAwards = numberOfAwards;

        PlayerData.LoadStats();
        for (int i = 0; i < numAwards; ++i)
        {
            Scoring.achievementCache.Add(Scoring.achievements[i]);
        }
    }

	public static string FormatTime(float seconds)
	{
		// Truncates to whole seconds, splits them into hours, minutes and seconds, and pads each
		// to two digits; hours have no upper limit. For example, 3725.9 becomes 3725, which is 1 h
		// 2 min 5 s, giving "01:02:05".
		int intFormat = (int)seconds;

		int secs = intFormat % 60;
		int mins = (intFormat / 60) % 60;
		int hours = (intFormat / 60) / 60;

		string result;

		if (hours < 10)
		{
			result = "0" + hours + ":";
		}
		else
		{
			result = hours + ":";
		}
		if (mins < 10)
		{
			result += "0" + mins + ":";
		}
		else
		{
			result += mins + ":";
		}
		if (secs < 10)
		{
			result += "0" + secs;
		}
		else
		{
			result += "" + secs;
		}

		return result;
	}

	public void Update()
	{
		// Input, scrolling and the intro run only until the fade starts.
		if (!fading)
		{
            //==== Handle input. ====//
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                CheckMouse();
            }
            else
            {
                CheckFinger();
            }

            //==== Do intro or scrolling. ====//
            if (introDone)
            {   
                // While a drag has a direction, the strip follows the finger's x change directly;
                // fingerDir needs more than 20 units of drag, so small jitter does not move it.
                if (awardScrollerHeld && fingerDir != 0)
                {
                    awardScroller.transform.Translate(fingerX - prevFingerX, 0, 0);
                }
                else if (awardScroller.transform.position.x != awardSnapGoal)
                {
                    float tempX = awardScroller.transform.position.x;
                    // Moves by the Lerp step toward the snap goal: at x 700, goal 624, dt 0.033
                    // and lerpSpeed 6 the fraction is 0.198, so the strip moves about 15 units.
                    awardScroller.transform.Translate(Mathf.Lerp(tempX, awardSnapGoal, DeltaTime * lerpSpeed) - tempX, 0, 0);
                    // Within 1 unit it is placed exactly on the goal, so the easing ends instead
                    // of creeping on.
                    if (Mathf.Abs(awardScroller.transform.position.x - awardSnapGoal) < 1)
                    {
                        awardScroller.transform.position = new Vector3(awardSnapGoal, awardScroller.transform.position.y, awardScroller.transform.position.z);
                    }
                }
            }
            else if (startIntro)
            {
                // DoIntro runs every frame until every icon reports its intro done.
                DoIntro();
            }
            else if (Time.timeSinceLevelLoad >= 1.5f)
            {
                startIntro = true;
            }

            if (forceFadeToLevel)
            {
                // Each frame adds at most 0.0333 s, so reaching 2.5 s takes at least 75 frames;
                // after that Advance is called every frame.
                forceFadeToLevelCounter += Mathf.Clamp(Time.deltaTime, 0, 0.0333f);
                if (forceFadeToLevelCounter > 2.5f)
                {
                    Advance();
                }
            }
		}
		else
		{
			// Fade phase one: the counter climbs to 0.8 in steps of 0.033 to 0.0667 s, so it takes
			// roughly 12 to 25 frames at any frame rate; the black alpha rises as counter / 0.8
			// while the cropping bars fade the opposite way.
			if (fadeCounter < 0.8f)
			{
				fadeRenderer.gameObject.active = true;
				fadeCounter += Mathf.Clamp(Time.deltaTime, 0.033f, 0.0667f);
				float alpha = Mathf.Clamp(fadeCounter/0.8f, 0.001f, 1);
				fadeRenderer.material.SetColor("_TintColor", new Color(0, 0, 0, alpha));
                CroppingBars.SetFadeAlpha(1f - alpha);

                // Once the screen is fully black, the icon menu is destroyed.
                if (fadeCounter >= 0.8f)
                {
                    // Destroy 'game data' menu.
                    AchievementIcons.DestroySelf();
                }
			}
			else
			{
				// Phase two holds the black screen until the counter reaches 1 (about 2 to 7
				// frames), then the next level is loaded.
				fadeCounter += Mathf.Clamp(Time.deltaTime, 0.033f, 0.167f);
				if (fadeCounter >= 1)
				{
                    CroppingBars.SetFadeAlpha(0f);
					GameController.LoadNextLevel();
				}
			}
		}

        //==== Gamepad Controlls ====//
        if (Platform.usesGamepad)
        {
            int index = -1;
            if (lastSelected != null)
            {
                // Finds the index of the current selection; with nothing selected yet and at least
                // one achievement, the first one is selected.
                for (int i = 0; i < numAwards; ++i)
                {
                    if (awards[i] == lastSelected)
                    {
                        index = i;
                        break;
                    }
                }
            }
            else if (Scoring.achievementCache.Count > 0)
            {
                index = 0;
                SelectAchievement(0);
            }

            Vector2 dpad = XperiaPlay.GetDPadDown();
            if (dpad.x > 0)
            {
                // The d-pad moves one icon, bounded by the cache count on the right and index 0 on
                // the left.
                if (index + 1 < Scoring.achievementCache.Count && awards[index + 1] != null)
                {
                    SelectAchievement(index + 1);
                }
            }
            else if (dpad.x < 0)
            {
                if (index - 1 >= 0 && awards[index - 1] != null)
                {
                    SelectAchievement(index - 1);
                }
            }
        }

	}

    private void DoIntro()
    {
        // introDone is set optimistically and cleared if any icon has not finished.
        introDone = true;
        int lastInPos = -1;
        for (int i = 0; i < numAwards; ++i)
        {
            awards[i].PerformIntro();
            // lastInPos ends as the highest icon whose delay has passed.
            if (awards[i].Timer >= awards[i].DelayInSeconds)
            {
                lastInPos = i;
            }

            if (!awards[i].introDone)
            {
                introDone = false;
            }
        }

        // Once the seventh icon (index 6) has started and there are more than six, the strip eases
        // to keep the newest icon in view: lastInPos 6 aims at 740 and lastInPos 9 at 392, which
        // is minScroll for 10 awards.
        if (numAwards > 6 && lastInPos > 5)
        {
            awardScroller.transform.Translate(Mathf.Lerp(awardScroller.transform.position.x,
                maxScroll - 26 - ((lastInPos + 1 - 7) * 116), DeltaTime * awards[lastInPos].lerpSpeed) - awardScroller.transform.position.x, 0, 0);
        }
    }

    private void SelectAchievement(int achievementIndex)
    {
        // Updates the description and moves the highlight, keeping lastSelected for gamepad
        // navigation and later taps.
        description.Text = Scoring.achievementCache[achievementIndex].ToString();

        var selected = awards[achievementIndex];
        selected.Select();

        if (lastSelected != null)
        {
            lastSelected.Deselect();
        }

        lastSelected = selected;
    }

    private void CheckFinger()
    {
        try
        {
            //==== Find a moving finger. ====//
            if (fingerNum == -1)
            {
                foreach (Touch touch in Input.touches)
                {
                    Vector3 touchPos = ScreenToWorld(touch.position);

                    // Check to see if the finger is over the 'stats' Rect.
                    if (touchPos.x >= statsScrollerPort.xMin && touchPos.x <= statsScrollerPort.xMin + statsScrollerPort.width
                        && touchPos.y <= statsScrollerPort.yMin && touchPos.y >= statsScrollerPort.yMin - statsScrollerPort.height)
                    {
                        Debug.Log("stats scroll started " + Time.time);
                        statsScrollerHeld = true;
                        fingerX = touchPos.x;
                        prevFingerX = fingerX;
                        fingerNum = touch.fingerId;
                        break;
                    }
                    // Check to see if the finger is over the 'award' Rect.
                    else if (touchPos.x >= awardScrollerPort.xMin && touchPos.x <= awardScrollerPort.xMin + awardScrollerPort.width
                        && touchPos.y <= awardScrollerPort.yMin && touchPos.y >= awardScrollerPort.yMin - awardScrollerPort.height)
                    {
                        Debug.Log("award scroll started " + Time.time);
                        awardScrollerHeld = true;
                        lastFingerPos = touchPos;
                        fingerX = touchPos.x;
                        prevFingerX = fingerX;
                        fingerNum = touch.fingerId;
                        break;
                    }
                }
            }
            else
            {
                bool foundMoving = false;
                // tempTouch is read only when the tracked finger was found.
                Touch tempTouch = new Touch();
                foreach (Touch touch in Input.touches)
                {
                    if (touch.fingerId == fingerNum)
                    {
                        foundMoving = true;
                        tempTouch = touch;
                        break;
                    }
                }

                // Finger is done scrolling.
                if (!foundMoving || tempTouch.phase == TouchPhase.Ended || tempTouch.phase == TouchPhase.Canceled)
                {
                    fingerNum = -1;
                    if (statsScrollerHeld)
                    {
                        // The stats snap goal is set to -512 after a leftward drag and 512
                        // otherwise.
                        if (fingerDir == -1)
                        {
                            statsSnapGoal = -512;
                        }
                        else
                        {
                            statsSnapGoal = 512;
                        }
                        statsScrollerHeld = false;
                    }
                    if (awardScrollerHeld)
                    {
                        // A direction of 0 means the drag never passed 20 units, so the release
                        // counts as a tap and a ray is cast from the last finger position.
                        if (fingerDir == 0)
                        {
                            // Raycast to find which award sprite was selected.
                            Debug.Log("Do raycast...");
                            if (Physics.Raycast(lastFingerPos + screenToWorld, new Vector3(0, 0, 1), out hitInfo))
                            {
                                string awardName = hitInfo.collider.gameObject.name;
                                // Only objects whose name starts with 'A' count; characters from
                                // index 5 hold a 1-based number, one digit when the name is 6 long
                                // and two digits otherwise, and it becomes a 0-based cache index.
                                if (awardName[0] == 'A')
                                {
                                    int awardNum = 0;
                                    if (awardName.Length == 6)
                                    {
                                        awardNum = int.Parse(awardName.Substring(5, 1)) - 1;
                                    }
                                    else
                                    {
                                        awardNum = int.Parse(awardName.Substring(5, 2)) - 1;
                                    }

                                    description.Text = Scoring.achievementCache[awardNum].ToString();

                                    var selected = hitInfo.collider.GetComponent<AwardSprite>();
                                    selected.Select();

                                    if (lastSelected != null)
                                    {
                                        lastSelected.Deselect();
                                    }

                                    lastSelected = selected;
                                    
                                }
                            }
                        }
                        else
                        {
                            // minScroll equals maxScroll when there are fewer than 7 awards, and
                            // then the strip always snaps back to maxScroll.
                            if (minScroll != maxScroll)
                            {
                                float awardX = awardScroller.transform.position.x;
                                if (fingerDir == -1)
                                {
                                    // If we are past the last position, go back to it.
                                    if (awardX < minScroll)
                                    {
                                        awardSnapGoal = minScroll;
                                    }
                                    else if (awardX > maxScroll - 26)
                                    {
                                        awardSnapGoal = maxScroll - 26;
                                    }
                                    else
                                    {
                                        int numSets = ((int)(awardX + 26 - maxScroll) / -116) + 1;
                                        awardSnapGoal = maxScroll - 26 - (numSets * 116);
                                    }
                                }
                                else
                                {
                                    // If we are past the last position, go back to it.
                                    if (awardX > maxScroll)
                                    {
                                        awardSnapGoal = maxScroll;
                                    }
                                    // If in middle, slow down soon.
                                    else
                                    {
                                        int numSets = (int)(awardX + 26 - maxScroll) / -116;
                                        awardSnapGoal = maxScroll - (numSets * 116);
                                    }
                                }
                            }
                            else
                            {
                                awardSnapGoal = maxScroll;
                            }
                        }
                        awardScrollerHeld = false;
                    }
                    
                    // Restart counting.
                    fingerDir = 0;
                    totalFingerMovement = 0;
                }
                // Still going.
                else
                {
                    // Still dragging: the tracked finger's new position updates lastFingerPos and
                    // the x change.
                    lastFingerPos = ScreenToWorld(tempTouch.position);
                    prevFingerX = fingerX;
                    fingerX = lastFingerPos.x;

                    float dist = fingerX - prevFingerX;

                    // If going left.
                    if (dist < 0)
                    {
                        // If not going in the same direction, ignore past directions.
                        if (totalFingerMovement > 0)
                        {
                            // A reversal restarts the total from this step alone: after +30 a step
                            // of -5 makes it -5, and fingerDir stays 1 until the total drops below
                            // -20.
                            totalFingerMovement = dist;
                        }
                        else
                        {
                            totalFingerMovement += dist;
                        }
                    }
                    // If going right.
                    else if (dist > 0)
                    {
                        // If not going in the same direction, ignore past directions.
                        if (totalFingerMovement < 0)
                        {
                            totalFingerMovement = dist;
                        }
                        else
                        {
                            totalFingerMovement += dist;
                        }
                    }

                    // If the net direction is left.
                    if (totalFingerMovement < -20)
                    {
                        // fingerDir only changes past the ±20 threshold and is never reset to 0
                        // during a drag.
                        fingerDir = -1;
                    }
                    // Right.
                    else  if (totalFingerMovement > 20)
                    {
                        fingerDir = 1;
                    }
                }
            }
        }
        catch (UnityException ue)
        {
            // Logs the tracking state; the tracking fields keep their values.
            Debug.Log(fingerNum + "\n" + statsScrollerHeld + "\n" + awardScrollerHeld + " " + ue);
        }
    }

    private void CheckMouse()
    {
        // Same flow as CheckFinger, driven by mouse button 0: press claims a port, release snaps
        // or taps, and frames with no press or release update the drag.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 position = worldMousePosition;
            // Test mouse click.
            if (position.x >= statsScrollerPort.xMin && position.x <= statsScrollerPort.xMin + statsScrollerPort.width
                && position.y <= statsScrollerPort.yMin && position.y >= statsScrollerPort.yMin - statsScrollerPort.height)
            {
                statsScrollerHeld = true;
                fingerX = worldMousePosition.x;
                prevFingerX = fingerX;
            }
            else if (position.x >= awardScrollerPort.xMin && position.x <= awardScrollerPort.xMin + awardScrollerPort.width
                && position.y <= awardScrollerPort.yMin && position.y >= awardScrollerPort.yMin - awardScrollerPort.height)
            {
                awardScrollerHeld = true;
                fingerX = worldMousePosition.x;
                prevFingerX = fingerX;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (statsScrollerHeld)
            {
                if (fingerDir == -1)
                {
                    statsSnapGoal = -512;
                }
                else
                {
                    statsSnapGoal = 512;
                }
                statsScrollerHeld = false;
            }
            if (awardScrollerHeld)
            {
                if (fingerDir == 0)
                {
                    Debug.Log("Do raycast...");

                    // A tap selects through a ray from this object's camera through the mouse, so
                    // this object needs a Camera.
                    Ray ray = this.camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hitInfo))
                    {
                        string awardName = hitInfo.collider.gameObject.name;
                        if (awardName[0] == 'A')
                        {
                            int awardNum = 0;
                            if (awardName.Length == 6)
                            {
                                awardNum = int.Parse(awardName.Substring(5, 1)) - 1;
                            }
                            else
                            {
                                awardNum = int.Parse(awardName.Substring(5, 2)) - 1;
                            }

                            SelectAchievement(awardNum);
                        }
                    }
                }
                else
                {
                    // Same snap rules and worked values as the touch release.
                    if (minScroll != maxScroll)
                    {
                        float awardX = awardScroller.transform.position.x;
                        if (fingerDir == -1)
                        {
                            // If we are past the last position, go back to it.
                            if (awardX < minScroll)
                            {
                                awardSnapGoal = minScroll;
                            }
                            else if (awardX > maxScroll - 26)
                            {
                                awardSnapGoal = maxScroll - 26;
                            }
                            else
                            {
                                int numSets = ((int)(awardX + 26 - maxScroll) / -116) + 1;
                                awardSnapGoal = maxScroll - 26 - (numSets * 116);
                            }
                        }
                        else
                        {
                            // If we are past the last position, go back to it.
                            if (awardX > maxScroll)
                            {
                                awardSnapGoal = maxScroll;
                            }
                            // If in middle, slow down soon.
                            else
                            {
                                int numSets = (int)(awardX + 26 - maxScroll) / -116;
                                awardSnapGoal = maxScroll - (numSets * 116);
                            }
                        }
                    }
                    else
                    {
                        awardSnapGoal = maxScroll;
                    }
                }
                awardScrollerHeld = false;
            }

            // Restart counting.
            fingerDir = 0;
            totalFingerMovement = 0;
        }
        else if (statsScrollerHeld || awardScrollerHeld)
        {
            // Drag tracking with the same reversal and ±20 threshold rules as the touch path.
            prevFingerX = fingerX;
            fingerX = worldMousePosition.x;

            float dist = fingerX - prevFingerX;

            // If going left.
            if (dist < 0)
            {
                // If not going in the same direction, ignore past directions.
                if (totalFingerMovement > 0)
                {
                    totalFingerMovement = dist;
                }
                else
                {
                    totalFingerMovement += dist;
                }
            }
            // If going right.
            else if (dist > 0)
            {
                // If not going in the same direction, ignore past directions.
                if (totalFingerMovement < 0)
                {
                    totalFingerMovement = dist;
                }
                else
                {
                    totalFingerMovement += dist;
                }
            }

            // If the net direction is left.
            if (totalFingerMovement < -20)
            {
                fingerDir = -1;
            }
            // Right.
            else  if (totalFingerMovement > 20)
            {
                fingerDir = 1;
            }
        }
    }

    private Vector2 ScreenToWorld(Vector2 position)
    {
        // Scales pixels to world units of this orthographic camera, with 2 * orthographicSize
        // units across pixelHeight; for example, size 384 on a 768-pixel-high screen gives factor
        // 1. No offset is added, so the origin stays at the bottom-left.
        position.y = position.y * this.camera.orthographicSize * 2 / this.camera.pixelHeight;
        position.x = position.x * camera.orthographicSize * camera.aspect * 2 / this.camera.pixelWidth;
        return position;
    }
    /// <summary>
    /// Same scaling for Vector3 input, such as the mouse position; z passes through unchanged.
    /// </summary>
    private Vector3 ScreenToWorld(Vector3 position)
    {
        position.y = position.y * this.camera.orthographicSize * 2 / this.camera.pixelHeight;
        position.x = position.x * camera.orthographicSize * camera.aspect * 2 / this.camera.pixelWidth;
        return position;
    }

    private Vector2 worldMousePosition
    {
        get
        {
            return ScreenToWorld(Input.mousePosition);
        }
    }
}
