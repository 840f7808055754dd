/*
 * Runs the victory scene: on load it shows only the chosen hero and the dragon skin for the
 * defeated boss, then each frame spirals the camera upward around the origin while fading the sky
 * colour, emitting particles and pulsing a prompt. After the climb ends and a two-second pause
 * passes, or when Fire1 is released earlier, ShowStats activates the stats objects, fades in the
 * story text and builds the achievement list. From then on, touch on iPhone or the mouse elsewhere
 * drags that list with flick inertia and springs it back inside its scroll bounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VictoryController : MonoBehaviour {
	public Transform camTransform;
	public Transform pillar;
	public string storyString = "";

	public BladeMasterInventory bladeMaster;
	public DarkRangerInventory darkRanger;
	public BattleMageInventory battleMage;

	public ButtonSimple buttonContinue;
	/// <summary>
	/// Once ShowStats sets this, Update raises storyCounter by deltaTime, and copies it into the
	/// story text alpha, until it reaches 1, so the text fades in over one second.
	/// </summary>
	private bool showingStory = false;
	private float storyCounter;
	public SpriteText storyText;

	public ParticleEmitter particles;
	private float particleTimer;
	public ParticleEmitter lateParticles;

	public float endY;
	
	/// <summary>
	/// Horizontal distance of the camera from the world origin; the spiral orbits the origin at
	/// this radius and it shrinks during the climb.
	/// </summary>
	private float spiralRadius;
	
	private float startY;
	private bool introDone = false;
	private float deltaTime;
	private float totalTime = 0;
	private float phaseShift;
	
	public Transform startLookAt;
	private Vector3 endLookAt;
	private Vector3 currentLookAt;
	
	private float dramaticTimer = 0;
	
	private Color startColor;
	public Color endColor = new Color(0.3f, 0.55f, 0.8f, 1);
	public Transform endLookAtTransform;
	
	public GameObject[] toBeActivated;
	
	public Transform achievementScroller;
	public AchievementVicSprite achievementPrefab;
	private bool showingStats = false;
	private float minY;
	private float maxY;
	private Rect scrollArea;
	private bool scrollHeld = false;
	private int fingerIndex;
	/// <summary>
	/// The horizontal drag speeds of the last three frames, in units per second; on release their
	/// average becomes finalVelocity.
	/// </summary>
	private float[] lastVelocities;
	private float finalVelocity = 0;
	private float lastMouseY;
	
	public SpriteText gameTime;
	public SpriteText gold;
	public SpriteText boss;
	public SpriteText kills;
	public SpriteText secrets;
	public SpriteText element;
	public SpriteText weapon;
	public SpriteText score;
	public Texture iceDragon;
	public Texture fireDragon;
	public Texture undeadDragon;
	public GameObject dragon;
	
	public AudioSource effects = null;

	public SpriteText continueText;
	
	/// <summary>
	/// Awake records the camera's starting height and its orbit radius, taken from its x/z distance
	/// to the origin, before Update begins to move it.
	/// </summary>
	private void Awake() {
		lateParticles.emit = false;
		startY = camTransform.position.y;
		Vector2 v2Pos = new Vector2(camTransform.position.x, camTransform.position.z);
		spiralRadius = v2Pos.magnitude;
		introDone = false;
		
		foreach(GameObject go in toBeActivated) {
			if (go != null) {
				go.SetActiveRecursively(false);
			}
		}
		
		minY = achievementScroller.localPosition.y;
		// Screen-pixel rectangle, origin bottom-left, where a press grabs the list: x from 512 to
		// 1024 and y from 110 to 658.
		scrollArea = new Rect(512, 110, 512, 548);
		minY = 0;
		maxY = Mathf.Infinity;
		lastVelocities = new float[3];

		switch (Map.heroType) {
		case HeroType.BattleMage:
			battleMage.gameObject.SetActiveRecursively(true);
			break;
		case HeroType.BladeMaster:
			bladeMaster.gameObject.SetActiveRecursively(true);
			break;
		case HeroType.DarkRanger:
			darkRanger.gameObject.SetActiveRecursively(true);
			break;
		default:
			bladeMaster.gameObject.SetActiveRecursively(true);
			break;
		}
		
		// The starting angle on the orbit circle, chosen so that the first frame's z equals radius
		// times the sine of this angle, matching the camera's starting z.
		phaseShift = Mathf.Asin(v2Pos.y / spiralRadius);
		endLookAt = endLookAtTransform.position;
		currentLookAt = startLookAt.position;
		
		camTransform.LookAt(currentLookAt);
		
		dramaticTimer = 0;
		totalTime = 0;
		particleTimer = 0;

		showingStats = false;
		
		switch (GameController.GetDragonType()) {
		case BossType.DragonBone:
			dragon.renderer.material.mainTexture = undeadDragon;
			break;
		case BossType.DragonFire:
			dragon.renderer.material.mainTexture = fireDragon;
			break;
		case BossType.DragonIce:
			dragon.renderer.material.mainTexture = iceDragon;
			break;
		}
		
		// The sky colour at load is the start of the fade toward endColor.
		if (camTransform.camera != null)
			startColor = camTransform.camera.backgroundColor;
	}

	// Use this for initialization
	void Start () {
		storyText.gameObject.SetActiveRecursively(false);
		buttonContinue.Invisible();
		buttonContinue.gameObject.active = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Every timer below uses this clamped step, so a long frame moves the scene at most 0.066
		// seconds ahead.
		deltaTime = Mathf.Clamp(Time.deltaTime, 0.0f, 0.066f);
		totalTime += deltaTime;
		particleTimer += deltaTime;
		// Sends a burst every 0.066 seconds. Each burst has four particles placed on a circle of
		// radius 20 around the vertical axis, at a random height between -40 and 40, drifting
		// upward.
		if (particleTimer > 0.066f) {
			particleTimer -= 0.066f;
			for (int i =0; i<4; i++){
				float a = Random.Range(0.0f, Mathf.PI * 2f);
				float xx = 20 * Mathf.Sin(a);
				float zz = 20 * Mathf.Cos(a);
				particles.Emit(new Vector3(xx,
				Random.Range(-40f, 40f), zz),
				Random.Range(0f, 10f) * Vector3.up,
				Random.Range(1f, 5f),
				Random.Range(3f, 5f),
				new Color(255, 238, 0, 0));
			}
		}
		
		float y = endY;
		
		// The orbit angle drops by 1/1.5 radian per second, so the camera completes one circle
		// about every 9.4 seconds. Because spiralRadius shrinks during the intro, the path is a
		// spiral.
		float x = spiralRadius * Mathf.Cos(- totalTime / 1.5f + phaseShift);
		float z = spiralRadius * Mathf.Sin(- totalTime / 1.5f + phaseShift);
		
		
		if (!introDone) {
			// The camera climbs at 0.5 units per second, so the intro lasts 2·(endY−startY)
			// seconds. For startY 0 and endY 10 it takes 20 seconds, and lateParticles switch on
			// at the halfway height, after 10 seconds.
			y = startY + totalTime * 0.5f;
			if (y > (startY + (endY - startY)/2f)) {
				lateParticles.emit = true;
			}
			spiralRadius -= deltaTime * 0.27f;
			// The look point slides from startLookAt toward the point above the origin at that
			// height over 5 seconds, and this result blends into endLookAt over 15 seconds.
			currentLookAt = Vector3.Lerp(
				new Vector3(Mathf.Lerp(startLookAt.position.x, 0, totalTime * 0.2f), startLookAt.position.y, Mathf.Lerp(startLookAt.position.z,  0, totalTime * 0.2f)), endLookAt,
				totalTime / 15
			);
			// Reaching endY pins the height and the look target and plays the hero's victory
			// animation once, because introDone stops this branch from running again.
			if (y >= endY) {
				y = endY;
				introDone = true;
				currentLookAt = endLookAt;
				
				switch (Map.heroType) {
				case HeroType.BattleMage:
					battleMage.PlayVictoryAnimation();
					break;
				case HeroType.BladeMaster:
					bladeMaster.PlayVictoryAnimation();
					break;
				case HeroType.DarkRanger:
					darkRanger.PlayVictoryAnimation();
					break;
				default:
					darkRanger.PlayVictoryAnimation();
					break;
				}
				
			}
			
			float transitionAmount = (y - startY) / (endY - startY);
			// The fraction of the climb done, f, is remapped to 3f−2 and clamped, so the sky keeps
			// startColor for the first two thirds and then blends to endColor. For example, f =
			// 0.8 gives a blend of 0.4.
			transitionAmount = Mathf.Clamp(transitionAmount * 3.0f - 2.0f,0.0f,1);
			camTransform.camera.backgroundColor = startColor * (1.0f - transitionAmount) + endColor * transitionAmount;
		} else {
			// This waits 2 seconds after the climb ends before ShowStats runs; the showingStats
			// flag ensures ShowStats runs only once.
			if (!showingStats) { //dramatic buffer before showing results
				dramaticTimer += deltaTime;
				if (dramaticTimer >= 2)
					ShowStats();
				
			} else {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					CheckFinger();
				} else {
					CheckMouse();
				}
			}
		}
		
		if (!showingStats) {
			// Releasing Fire1 skips straight to the stats, even in the middle of the climb. The
			// camera keeps spiralling either way.
			if (Input.GetButtonUp("Fire1")) {
				ShowStats();
			} else {
				// The prompt pulses with |sin(3t)|, one pulse every π/3 seconds, scaled by an
				// envelope that stays 0 until 3 seconds and reaches 1 at 5 seconds.
				continueText.Alpha = Mathf.Abs(Mathf.Sin(totalTime * 3)) * Mathf.Clamp(totalTime * 0.5f - 1.5f, 0.0f, 1.0f);
			}
		}
		
		camTransform.position = new Vector3( x, y, z );
		camTransform.LookAt(currentLookAt);
		
		if (showingStory) {
			if (storyCounter < 1) {
				storyCounter += deltaTime;
				if (storyCounter >= 1)
					storyCounter = 1;
				storyText.Alpha = storyCounter;
			}
		}
	}
	
	/// <summary>
	/// The achievement coroutine runs up to its single yield inside StartCoroutine, so the sprites
	/// exist and maxY is set before ShowStats returns.
	/// </summary>
	private void ShowStats() {
		StartCoroutine(LoadAchievements());
		foreach(GameObject go in toBeActivated) {
			if (go != null) {
				go.SetActiveRecursively(true);
			}
		}
		showingStats = true;
		continueText.gameObject.SetActiveRecursively(false);
		
		buttonContinue.Appear();
		showingStory = true;
		storyText.Alpha = 0;
		storyText.gameObject.SetActiveRecursively(true);
		storyText.Text = Language.Get("VICTORY TEXT1") + "\n\n<gold>" + Language.Get("VICTORY TEXT2") + "<>";
	}

	/// <summary>
	/// Stacks one sprite under the scroller for each achievement flagged in the cache and derives
	/// the scroll limit from the lowest one.
	/// </summary>
	IEnumerator LoadAchievements() {
		float lastY = 0;
		int count = 0;
		for(int i=0;i<Scoring.gameAchievementsCache.Length;i++) {
			if(Scoring.gameAchievementsCache[i]) {
				AchievementVicSprite sprite = (AchievementVicSprite)GameObject.Instantiate(achievementPrefab);
				sprite.transform.parent = achievementScroller;
				// Each sprite sits 172 units below the one before, starting at y = 203.3836.
				sprite.transform.localPosition = new Vector3(256.214f, 203.3836f-count*172, 0);
				Achievement a = Scoring.achievements[i];
				sprite.SetProperties(a.name, a.description, a.icon);
				sprite.gameObject.SetActiveRecursively(false);
				lastY = -sprite.transform.localPosition.y;
				count++;
			}
		}
		// The limit is the lowest sprite's depth minus 165. With five sprites the last y is
		// −484.6164, which gives maxY ≈ 319.6. With three, maxY ≈ −24.4, which is raised to minY
		// 0, so the list cannot scroll.
		maxY = lastY - 165;
		if (maxY < minY) {
			maxY = minY;
		}
		
		yield return null;
	}

	/// <summary>
	/// Touch version of list scrolling: it grabs a finger that lands in scrollArea, follows it by
	/// its fingerId, and flings the list on release.
	/// </summary>
	private void CheckFinger() {
		if (!scrollHeld) {
			// look or new touch
			foreach(Touch finger in Input.touches) {
				if (scrollArea.Contains(finger.position)) {
					//grab
					scrollHeld = true;
					fingerIndex = finger.fingerId;
					finalVelocity = 0;
					break;
				}
			}
			// release
			if (finalVelocity != 0) {
				achievementScroller.Translate(0, finalVelocity * deltaTime,0);
				finalVelocity = Mathf.Lerp(finalVelocity, 0, 
				deltaTime * 6 * 	
				(
				(achievementScroller.transform.localPosition.y > maxY && finalVelocity > 0) ||
				(achievementScroller.transform.localPosition.y < minY && finalVelocity < 0)
				? 10 : 1));
				if (Mathf.Abs(finalVelocity) < 0.5f)
					finalVelocity = 0;
			} else {
				// At rest outside 0..maxY, the list eases 6·dt of the gap back toward the nearer
				// bound each frame. Its local x is also set to 0 and z to 100.
				if (achievementScroller.transform.localPosition.y > maxY) {
					achievementScroller.transform.localPosition = new Vector3(0, Mathf.Lerp(achievementScroller.transform.localPosition.y, maxY, deltaTime * 6), 100);
				} else if (achievementScroller.transform.localPosition.y < minY) {
					achievementScroller.transform.localPosition = new Vector3(0, Mathf.Lerp(achievementScroller.transform.localPosition.y, minY, deltaTime * 6), 100);
				}
			}
		} else {
			bool found = false;
			Touch touch = new Touch();
			foreach(Touch t in Input.touches) {
				if (t.fingerId == fingerIndex) {
					touch = t;
					found = true;
					break;
				}
			}
			// A finger that vanished, ended or was cancelled releases the list with the average of
			// the last three frame speeds.
			if (!found || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				finalVelocity = (lastVelocities[0] + lastVelocities[1] + lastVelocities[2]) / 3f;
				lastVelocities[0] = lastVelocities[1] = lastVelocities[2] = 0;
				
				scrollHeld = false;
			} else {
				achievementScroller.Translate(0, touch.deltaPosition.y,0);
				lastVelocities[0] = lastVelocities[1];
				lastVelocities[1] = lastVelocities[2];
				// The pixel move is divided by the clamped frame time to turn it into units per
				// second for the fling average.
				lastVelocities[2] = touch.deltaPosition.y / Mathf.Clamp(Time.deltaTime, 0, 0.066f);
			}
		}
	}
	
	/// <summary>
	/// Mouse version of CheckFinger. Because of the else-if, the frame that grabs the list does not
	/// also coast it. Drag speed comes from the change in mouse y between frames.
	/// </summary>
	private void CheckMouse() {
		
		if (!scrollHeld) {
			// look or new touch
			if (Input.GetButtonDown("Fire1") && scrollArea.Contains(Input.mousePosition)) {
				print(Input.mousePosition);
				//grab
				scrollHeld = true;
				finalVelocity = 0;
				lastMouseY = Input.mousePosition.y;
			} else if (finalVelocity != 0) {
				achievementScroller.Translate(0, finalVelocity * deltaTime,0);
				finalVelocity = Mathf.Lerp(finalVelocity, 0, 
				deltaTime * 6 * 	
				(
				(achievementScroller.transform.localPosition.y > maxY && finalVelocity > 0) ||
				(achievementScroller.transform.localPosition.y < minY && finalVelocity < 0)
				? 10 : 1));
				if (Mathf.Abs(finalVelocity) < 0.5f)
					finalVelocity = 0;
			} else {
				if (achievementScroller.transform.localPosition.y > maxY) {
					achievementScroller.transform.localPosition = new Vector3(0, Mathf.Lerp(achievementScroller.transform.localPosition.y, maxY, deltaTime * 6), 100);
				} else if (achievementScroller.transform.localPosition.y < minY) {
					achievementScroller.transform.localPosition = new Vector3(0, Mathf.Lerp(achievementScroller.transform.localPosition.y, minY, deltaTime * 6), 100);
				}
			}
		} else {
			if (Input.GetButtonUp("Fire1")) {
				finalVelocity = (lastVelocities[0] + lastVelocities[1] + lastVelocities[2]) / 3f;
				lastVelocities[0] = lastVelocities[1] = lastVelocities[2] = 0;
				scrollHeld = false;
			} else {
				float thisVelocity = Input.mousePosition.y - lastMouseY;
				lastMouseY = Input.mousePosition.y;
				achievementScroller.Translate(0, thisVelocity,0);
				lastVelocities[0] = lastVelocities[1];
				lastVelocities[1] = lastVelocities[2];
				lastVelocities[2] = thisVelocity / Mathf.Clamp(Time.deltaTime, 0, 0.066f);
			}
		}
	}
}
