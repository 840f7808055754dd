/*
 * Shows an achievements page with a drag-to-scroll list, plus player stats and Game Center score
 * and rank. Start builds one sprite per achievement under a scroller object and records the scroll
 * limits; ShowAchievements toggles the page and refreshes each sprite and the scoreboard. While
 * the page shows, Update turns finger drags into scroller movement, keeps a fling velocity after
 * release and springs the list back inside minY..maxY. Game Center replies arrive through events
 * subscribed in Start and removed in OnDisable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardController : MonoBehaviour {

    public AchievementSprite prefab;
    public GameObject[] toBeDeactivated;
    public GameObject[] toBeActivated;

    private List<AchievementSprite> achievements;

    private bool isShowing;
    private Color halfRed;
    private Color halfWhite;

    public Camera cam;
    public GameObject scroller;
    private Rect scrollArea;
    private bool scrollHeld;
    private Vector3 lastWorldPos;

    /// <summary>
    /// The last three per-frame drag speeds; their average becomes the fling speed on release.
    /// </summary>
    private float[] scrollVelocity = new float[3];

    private float maxY; private float minY;
    private float finalVelocity;

    public SpriteText score;
    public SpriteText rank;

    public SpriteText kills;
    public SpriteText gold;
    public SpriteText time;

    public SpriteText quickGameTime;
    public SpriteText fullGameTime;
    public SpriteText quickGameScore;
    public SpriteText fullGameScore;

    private float deltaTime;

	void Start () {
        isShowing = false;
        foreach (GameObject g in toBeActivated) {
            g.SetActiveRecursively(false);
        }

        // Only touches in screen pixels x 512 to 1024 and y 0 to 768 start a scroll.
        scrollArea = new Rect(32 * 16, 0, 32 * 16, 48 * 16);
        scrollHeld = false;

        // The coroutine has no yield before its setup loop, so the sprites and limits exist as
        // soon as this call returns.
        StartCoroutine(LoadAchievements());

        // 128/255, about 0.5, gives a dimmed red for errors and a mid grey while waiting for
        // scores.
        float halfDim = 128f/255f;
        halfRed = new Color(halfDim, 0.0f, 0);
        halfWhite = new Color(halfDim, halfDim, halfDim);

        GameCenterManager.scoresForPlayerIdLoaded += OnReceivedScores;
        GameCenterManager.retrieveScoresForPlayerIdFailed += OnRetrievingScoresFailed;
    }
	
	void Update () {
	    if (isShowing) {
            deltaTime = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
            if (Input.GetButtonDown("Fire1")) {

                if (scrollArea.Contains(Input.mousePosition)) {
                    Debug.Log("Scroll started");
                    scrollHeld = true;
                    // Converts the touch to world space at the scroller's depth, so the list moves
                    // by the same world distance as the finger.
                    lastWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
                }

            } else if (Input.GetButtonUp("Fire1")) {
                
                if (scrollHeld) {
                    scrollHeld = false;
                    finalVelocity = (scrollVelocity[0]+scrollVelocity[1]+scrollVelocity[2])/3f;
                    scrollVelocity[0] = scrollVelocity[1] = scrollVelocity[2] = 0;
                }

            } else if (scrollHeld) {
                Vector3 newPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
                float gap = newPos.y - lastWorldPos.y;
                scroller.transform.Translate(0, gap, 0);

                scrollVelocity[0] = scrollVelocity[1];
                scrollVelocity[1] = scrollVelocity[2];
                // Dividing the world gap by the clamped frame time gives a speed in units per
                // second, which the fling code below multiplies back by deltaTime.
                scrollVelocity[2] = gap/deltaTime;

                lastWorldPos = newPos;
            }

            if (!scrollHeld) {
                if (finalVelocity != 0) {
                    scroller.transform.Translate(0, finalVelocity*deltaTime, 0);
                    // The fling decays by deltaTime*6 per frame, or five times faster while moving
                    // further past a limit; at deltaTime 0.016 that is 9.6% per frame normally and
                    // 48% when overshooting.
                    finalVelocity = Mathf.Lerp(finalVelocity, 0, deltaTime*6 * ( ((scroller.transform.localPosition.y > maxY && finalVelocity > 0) || (scroller.transform.localPosition.y < minY && finalVelocity < 0)) ? 5 : 1) );
                    if (Mathf.Abs(finalVelocity) < .5f) finalVelocity = 0;
                } else {
                    if (scroller.transform.localPosition.y > maxY) {
                        // With no fling left, the list eases back to the nearest limit; x and z
                        // are fixed at the scroller's rest values.
                        scroller.transform.localPosition = new Vector3(1.025f, Mathf.Lerp(scroller.transform.localPosition.y, maxY, deltaTime * 6), -1.2f);
                    } else if (scroller.transform.localPosition.y < minY) {
                        scroller.transform.localPosition = new Vector3(1.025f, Mathf.Lerp(scroller.transform.localPosition.y, minY, deltaTime * 6), -1.2f);
                    }
                }
            }
        }
	}

    public void ShowAchievements(bool show) {
        isShowing = show;
        foreach (GameObject g in toBeDeactivated) {
            if (g != null)
                g.SetActiveRecursively(!show);
        }

        foreach (GameObject g in toBeActivated) {
            if (g != null)
                g.SetActiveRecursively(show);
        }

        int j = 0;
        // Relies on the sprite list being built in the same order as Scoring.achievements, so j
        // pairs each sprite with its achievement; j only advances when showing.
        foreach (AchievementSprite g in achievements) {
            g.gameObject.SetActiveRecursively(show);
            if (show) {
                Achievement a = Scoring.achievements[j];
                g.SetStatus(Scoring.achieved[j].hasAchievedGlobally, a.GetProgress());
                j++;
            }
        }
            
        if (show) {
            scroller.transform.localPosition = new Vector3(1.025f, minY, -1.2f);
            ShowScoreboard();
        }
    }

    private void ShowScoreboard() {
        GameCenterController.connectedToGC = false;
        if (GameCenterController.connectedToGC) {
            score.Text = string.Empty;
            score.Color = halfWhite;
            rank.Text = string.Empty;
            rank.Color = halfWhite;
            GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(), "ACHIEVEMENT_POINTS");
        } else {
            score.Text = "No GC";
            score.Color = halfRed;
            rank.Text = "No GC";
            rank.Color = halfRed;
            toBeActivated[2].SetActiveRecursively(false);
        }

        kills.Text = string.Empty + Scoring.totalKills;
        gold.Text = string.Empty + Scoring.goldFound;
        time.Text = StatsScreen.FormatTime(Scoring.totalTime);
        // Missing best times default to +Infinity and missing best scores to int.MinValue, and
        // those values are shown as "-".
        float quickTime = P31Prefs.GetFloat("bestQuickGameTime", float.PositiveInfinity);
        float fullTime = P31Prefs.GetFloat("bestFullGameTime", float.PositiveInfinity);
        if (quickTime != float.PositiveInfinity) {
            quickGameTime.Text = StatsScreen.FormatTime(quickTime);
        } else {
            quickGameTime.Text = "-";
        }
        if (fullTime != float.PositiveInfinity) {
            fullGameTime.Text = StatsScreen.FormatTime(fullTime);
        } else {
            fullGameTime.Text = "-";
        }

        int quickScore = P31Prefs.GetInt("bestQuickGameScore", int.MinValue);
        int fullScore = P31Prefs.GetInt("bestFullGameScore", int.MinValue);
        if (quickScore != int.MinValue) {
            quickGameScore.Text = quickScore+string.Empty;
        } else {
            quickGameScore.Text = "-";
        }
        if (fullScore != int.MinValue) {
            fullGameScore.Text = fullScore+string.Empty;
        } else {
            fullGameScore.Text = "-";
        }
    }

    private IEnumerator LoadAchievements() {
        Debug.Log("Setting up leaderboard");
        achievements = new List<AchievementSprite>();
        float step = 0.62f;
        // Sprites are laid out by rank, 0.62 units apart, centred on the controller; with 20
        // achievements start is 6.2, rank 0 sits at 6.2 and rank 19 at -5.58.
        float start = ( Scoring.achievements.Length/2.0f ) * step;
        for (int i = 0; i < Scoring.achievements.Length; i++) {

            Achievement a = Scoring.achievements[i];
            AchievementSprite spr = (AchievementSprite)Instantiate(prefab, transform.position + new Vector3(0.0f, start + a.rank*(-step), 0.0f), transform.rotation);
            spr.SetProperties(a.name, a.description, a.icon);

            spr.transform.parent = scroller.transform;

            achievements.Add(spr);
            spr.gameObject.SetActiveRecursively(false);
        }

        scroller.transform.localPosition = new Vector3(1.025f, -start + 0.93f, -1.2f);
        minY = -start + 0.93f;
        // For 20 achievements minY is -5.27 and maxY is 4.51; the scroller starts at minY, which
        // shows the top of the list.
        maxY = -minY - 0.76f;
        Debug.Log(minY + " " + maxY);

        yield return null;
    }

    private void OnReceivedScores(List<GameCenterScore> scores) {
        // Only the first returned entry is used for rank and score.
        rank.Text = string.Empty + scores[0].rank;
        score.Text = string.Empty + scores[0].value;
    }

    private void OnRetrievingScoresFailed(string error) {
        score.Text = "GC ERROR";
        rank.Text = "GC ERROR";
        score.Color = halfRed;
        rank.Color = halfRed;
    }

    void OnDisable() {
        GameCenterManager.scoresForPlayerIdLoaded -= OnReceivedScores;
        GameCenterManager.retrieveScoresForPlayerIdFailed -= OnRetrievingScoresFailed;
    }
}
