/*
 * Runs the armoury screen: it builds a grid of UnlockableObject tiles from the weapon, trinket and
 * perk lists under a scroller, and keeps PlayerData.playerGold and the gold text in step. The
 * calls run in order: Awake finds the MacroMapController and shows the starting gold, Start builds
 * the tiles and registers this controller, and ShowUnlockables toggles the screen. Update acts
 * only while the screen is showing: it handles debug keys, gamepad navigation and drag scrolling
 * with momentum and spring-back at the edges. Each tile receives this controller and its index
 * through SetProperties, and calls back into SetDescription, UnlockCurrent or FailedUnlock.
 */
using UnityEngine;

public class UnlockController : MonoBehaviour {

	public GameObject[] toBeDeactivated;
	public GameObject[] toBeActivated;
	public SpriteText description;
	protected Unlockable[] unlockables;
	protected UnlockableObject[] unlockableObjects;
	protected MonoBehaviour[] unlockableMonos;
	public MonoBehaviour[] unlockableWeapons;
	public MonoBehaviour[] unlockableTrinkets;
	public MonoBehaviour[] unlockablePerks;
	public TipPanel tipPanelInitial;
	public UnlockableObject unlockableObjectPrefab;
	public VictoryGoldText goldText;

	public AudioClip soundUnlockFail;
	public AudioClip soundUnlockSuccess;

	/// <summary>
	/// Reset to zero by ShowUnlockables; Update ignores input until more than two frames have
	/// passed.
	/// </summary>
	private int openFrames = 0;
	public bool isShowing = false;

	/// <summary>
	/// Set by RunScrolling: true while a held drag's total travel is under 8.5 world units, and
	/// false once it goes beyond that.
	/// </summary>
	public static bool isClick = false;
	protected Camera cam;
	public GameObject scroller;
	protected Rect scrollArea;
	protected bool scrollHeld;
	/// <summary>
	/// The last three per-frame drag speeds, averaged into finalVelocity for the coasting after
	/// release.
	/// </summary>
	protected float[] scrollVelocity = new float[3];
	protected Vector3 lastWorldPos;
	/// <summary>
	/// The leftmost local x the scroller may rest at; it is 0 when there are six or fewer tiles.
	/// </summary>
	protected float minX;
	protected float deltaTime;
	protected float finalVelocity;
	protected Vector3 startDragPosition;
	protected Vector3 oldDragPosition;

	public ArrowBounce bouncingArrow;


	protected MacroMapController macroMapController;

	/// <summary>
	/// Set when the gamepad moves the selection, so the scroller glides toward that tile; any drag
	/// clears it.
	/// </summary>
	protected bool scrollToSelected = false;


	protected virtual void Awake() {
		macroMapController = FindObjectOfType(typeof(MacroMapController)) as MacroMapController;
		if (macroMapController != null) {
			cam = macroMapController.camera;
		}
		cam = Camera.mainCamera;
		SetInitialGold();
	}
	
	protected virtual void Start () {
		// Mouse coordinates have their origin at the bottom, so a drag can start only between 20%
		// and 92% of the screen height.
		scrollArea = new Rect(0, Screen.height*0.2f, Screen.width, Screen.height*0.72f);
		SetupUnlockables();
		// Needs a MacroMapController in the scene, as found in Awake.
		macroMapController.RegisterUnlockController(this);	
		foreach(GameObject _goA in toBeActivated){
			if(_goA!=null){
				// The activation objects start hidden until ShowUnlockables(true).
				_goA.SetActiveRecursively(false);
			}
		}
	}

	protected virtual void CheckInitialTip(){
		bool shouldShow = P31Prefs.GetInt("PlayerHelp_HasShownArmouryTip", -1) < 0;
		shouldShow = false;
		if(shouldShow){
			tipPanelInitial.Appear();
		}
	}
	
	protected virtual void RunScrolling(){
		deltaTime = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		if (Input.GetButtonDown("Fire1")) {
			if (scrollArea.Contains(Input.mousePosition)) {
				scrollHeld = true;
				// The depth is the scroller's z distance from the camera, so the returned point
				// lies in the scroller's plane.
				lastWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z-cam.transform.position.z));
				startDragPosition = oldDragPosition = lastWorldPos;
			}
		} else if (Input.GetButtonUp("Fire1")) {
			if (scrollHeld) {
				scrollHeld = false;
				// Only the history is cleared; finalVelocity keeps its last average and drives the
				// coasting below.
				scrollVelocity[0] = scrollVelocity[1] = scrollVelocity[2] = 0f;
			}
		} else if (scrollHeld) {
			Vector3 nextWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z-cam.transform.position.z));
			float moveAmount = nextWorldPos.x - lastWorldPos.x;
			// This uses the previous frame's position, so the click threshold lags one frame
			// behind the pointer.
			float totalMoveAmount = oldDragPosition.x - startDragPosition.x;
			scrollVelocity[0] = scrollVelocity[1];
			scrollVelocity[1] = scrollVelocity[2];
			scrollVelocity[2] = moveAmount/deltaTime;
			finalVelocity = (scrollVelocity[0]+scrollVelocity[1]+scrollVelocity[2])/3f;
			oldDragPosition = nextWorldPos;
			// Below 8.5 units of total travel the scroller does not move at all. For example, a
			// 5-unit wiggle stays a click, and past the threshold each frame's delta is applied
			// directly.
			if (Mathf.Abs(totalMoveAmount) < 8.5f) {
				isClick = true;
			} else {
				tipPanelInitial.Disappear();
				bouncingArrow.Disappear();
				scroller.transform.Translate(moveAmount, 0f, 0f);
				isClick = false;
			}
			lastWorldPos = nextWorldPos;
			scrollToSelected = false;
		}
		if (!scrollHeld) {
			if(scrollToSelected){
				UnlockableObject selectedUnlockable = GetSelectedUnlockable();
				if(selectedUnlockable != null){
					// Velocity is 6 times the gap to the target, which is minus the tile's local x
					// clamped to [minX, 0]. Example: a tile at x = 455 with the scroller at 0 (and
					// minX ≤ -455) gives -2730.
					finalVelocity = 6f * (Mathf.Clamp(-selectedUnlockable.transform.localPosition.x, minX, 0f) - scroller.transform.localPosition.x);
				}
			}
			if (finalVelocity != 0f) {
				scroller.transform.Translate(finalVelocity * deltaTime, 0f, 0f);
				// Decays toward zero at 6 × dt per frame, and five times faster while moving
				// further past either edge. Speeds under 0.5 snap to zero.
				finalVelocity = Mathf.Lerp(finalVelocity, 0f, deltaTime * 6f * (((scroller.transform.localPosition.x > 0f && finalVelocity > 0f) || (scroller.transform.localPosition.x < minX && finalVelocity < 0f)) ? 5 : 1));
				if (Mathf.Abs(finalVelocity) < 0.5f) {
					finalVelocity = 0f;
				}
			} else if (scroller.transform.localPosition.x > 0f) {
				scroller.transform.localPosition = new Vector3(Mathf.Lerp(scroller.transform.localPosition.x, 0f, deltaTime * 6f), 0f, 0f);
			} else if (scroller.transform.localPosition.x < minX) {
				scroller.transform.localPosition = new Vector3(Mathf.Lerp(scroller.transform.localPosition.x, minX, deltaTime * 6f), 0f, 0f);
			}
		}
	}

	public virtual void AddGold(){
		PlayerData.playerGold += 500;
		goldText.SetGold(PlayerData.playerGold);
	}

	public virtual void RemoveGold(){
		// Unlike AlterGold, this clamps the balance at zero.
		PlayerData.playerGold -= 500;
		if(PlayerData.playerGold<0){
			PlayerData.playerGold = 0;
		}
		goldText.SetGold(PlayerData.playerGold);
	}
	
	protected virtual void SetInitialGold(){
		goldText.SetStartGold(PlayerData.playerGold);
	}

	/// <summary>
	/// Subtracts a positive cost and logs an error if the balance goes negative, without clamping
	/// it.
	/// </summary>
	protected virtual void AlterGold(int amount){
		PlayerData.playerGold -= amount;
		if(PlayerData.playerGold<0){
			Debug.LogError("Bad Purchase, negative Gold!");
		}
		goldText.SetGold(PlayerData.playerGold);
	}

	/// <summary>
	/// Of the other tiles whose offset from the selected tile points the same way as the d-pad
	/// (positive dot product), it picks the one whose offset vector is closest to the direction
	/// vector. The z component is dropped. If no tile is selected, the first tile is selected
	/// instead.
	/// </summary>
	private void HandleXperiaInput(){
		Vector2 direction = XperiaPlay.GetDPadDown();
		if(direction != Vector2.zero){
			UnlockableObject selectedUnlockable = GetSelectedUnlockable();
			if(selectedUnlockable != null){
				UnlockableObject nextUnlockable = null;
				float distance = 0;
				foreach(UnlockableObject possibleUnlockable in unlockableObjects){
					if(possibleUnlockable != selectedUnlockable){
						Vector2 comparisonDirection = possibleUnlockable.transform.position - selectedUnlockable.transform.position;
						float comparisonDot = Vector2.Dot(comparisonDirection, direction);
						if(comparisonDot > 0){
							float comparisonDistance = Vector2.Distance(comparisonDirection, direction);
							if(nextUnlockable == null || comparisonDistance < distance){
								nextUnlockable = possibleUnlockable;
								distance = comparisonDistance;
							}
						}
					}
				}
				if(nextUnlockable != null){
					nextUnlockable.Select();
					scrollToSelected = true;
				}
			} else {
				unlockableObjects[0].Select();
			}
		}
	}

	/// <summary>
	/// Returns the first selected tile in array order, or null.
	/// </summary>
	protected UnlockableObject GetSelectedUnlockable(){
		foreach(UnlockableObject uo in unlockableObjects){
			if(uo.selected){
				return uo;
			}
		}
		return null;
	}

	protected virtual void Update () {
		openFrames++;
		if (isShowing && openFrames > 2) {
			if ((Input.GetKeyDown(KeyCode.G))||(XperiaPlay.CheatCombination(XperiaPlay.Cross))) {
				AddGold();
			}
			if ((Input.GetKeyDown(KeyCode.H))) {
				PlayerData.playerGold -= 1250;
				goldText.SetGold(PlayerData.playerGold);
			}
			if(Input.GetKeyDown(KeyCode.L)) {
				// unlockables and unlockableObjects are parallel arrays of the same length, so one
				// index addresses both the data and its tile.
				for(int uIndex = 0; uIndex < unlockables.Length; uIndex++) {
					if(unlockables[uIndex] != null) {
						unlockables[uIndex].Unlock(false);
					}
					if(unlockableObjects[uIndex] != null) {
						unlockableObjects[uIndex].Lock();
					}
				}
			}
			if(Platform.usesGamepad){
				HandleXperiaInput();
			}
			RunScrolling();
		}
	}
	
	protected virtual void SetupUnlockables() {
		// Concatenates weapons, then trinkets, then perks. With 4 weapons and 3 trinkets, for
		// example, the first perk lands at index 7.
		unlockableMonos = new MonoBehaviour[unlockableWeapons.Length + unlockableTrinkets.Length + unlockablePerks.Length];
		for (int weaponIndex = 0; weaponIndex < unlockableWeapons.Length; weaponIndex++) {
			unlockableMonos[weaponIndex] = unlockableWeapons[weaponIndex];
		}
		for (int trinketIndex = 0; trinketIndex < unlockableTrinkets.Length; trinketIndex++) {
			unlockableMonos[unlockableWeapons.Length + trinketIndex] = unlockableTrinkets[trinketIndex];
		}
		for (int perkIndex = 0; perkIndex < unlockablePerks.Length; perkIndex++) {
			unlockableMonos[unlockableWeapons.Length + unlockableTrinkets.Length + perkIndex] = unlockablePerks[perkIndex];
		}
		
		int numberOfUnlockables = unlockableMonos.Length;
		unlockables = new Unlockable[numberOfUnlockables];
		unlockableObjects = new UnlockableObject[numberOfUnlockables];
		for (int uIndex = 0; uIndex < numberOfUnlockables; uIndex++) {
			if (unlockableMonos[uIndex] != null) {
				unlockableObjects[uIndex] = (UnlockableObject)Instantiate(unlockableObjectPrefab);
				if (unlockableObjects[uIndex] != null) {
					unlockableObjects[uIndex].transform.parent = scroller.transform;
					// Three rows per column: the column is uIndex / 3 at x = -267 + 361 × column,
					// and the row is uIndex % 3 at y = 80, -70 or -220. Index 7 sits at (455,
					// -70). A null slot leaves a gap because positions come from the index.
					unlockableObjects[uIndex].transform.localPosition = new Vector3(-267+361*(uIndex/3), 80-150*(uIndex%3), 3f);
					// The cast throws InvalidCastException unless each listed component is an
					// Unlockable.
					unlockables[uIndex] = (Unlockable)unlockableMonos[uIndex];
					unlockables[uIndex].LoadUnlocked();
					if ((unlockables[uIndex] != null) && (unlockables[uIndex].GetTexture() != null)) {
						// A tile gets its item, this controller and its index only when the item
						// has a texture.
						unlockableObjects[uIndex].SetProperties(unlockables[uIndex],this, uIndex);
					}
				} else {
					Debug.LogError("WTF, why is the thing null " + (unlockableObjectPrefab == null) + " scroller " + (scroller == null));
				}
			}
		}
		if(numberOfUnlockables > 6) {
			// Uses integer division: 7 tiles give 0 × -361 - 185 = -185, and 10 tiles give 1 ×
			// -361 - 185 = -546.
			minX = (numberOfUnlockables-6)/3*-361-185;
		} else {
			minX = 0;
		}
	}

	/// <summary>
	/// True when any item is locked, affordable, and either needs no adventure (negative id) or
	/// needs one the current hero has completed.
	/// </summary>
	public virtual bool HasLockedUnlockables(){
		Debug.Log("Check unlockables");
		for(int uIndex = 0; uIndex < unlockables.Length; uIndex++){
			if(unlockables[uIndex] != null){
				if((!unlockables[uIndex].Unlocked()) && (unlockables[uIndex].GetUnlockCost() <= PlayerData.playerGold)){
					if((unlockables[uIndex].GetRequiredAdventure() < 0) || (GameController.IsAdventureCompleted(Map.heroType, unlockables[uIndex].GetRequiredAdventure()))) {
						Debug.Log("Purchasable "+unlockables[uIndex].GetName());
						return true;
					}
				}
			}
		}
		return false;
	}

	public virtual void ShowUnlockables(bool show) {
		openFrames = 0;
		// Any drag in progress is dropped, and the two object lists are toggled opposite to each
		// other.
		scrollHeld = false;
		foreach(GameObject _goA in toBeDeactivated){
			if(_goA!=null){
				_goA.SetActiveRecursively(!show);
			}
		}
		foreach(GameObject _goA in toBeActivated){
			if(_goA!=null){
				_goA.SetActiveRecursively(show);
			}
		}
		if (show) {
			CheckInitialTip();
			UnlockableSprite.currentIndex = -1;
			SetInitialGold();
			description.Text = Language.Get("ARMOURY BUY TIP1") + "\n<physical>" + Language.Get("ARMOURY BUY TIP2") + "<>";
			if (unlockableObjects != null) {
				for (int setIndex = 0; setIndex < unlockableObjects.Length; setIndex++) {
					if (unlockableObjects[setIndex] != null) {
						unlockableObjects[setIndex].HideOverlays();
					}
				}
			}
			if(Platform.usesGamepad){
				// With a gamepad the first tile is preselected, so d-pad navigation has a starting
				// point.
				unlockableObjects[0].Select();
			}
		} else {
			tipPanelInitial.gameObject.SetActiveRecursively(false);
		}
		
		isShowing = show;
	}

	public virtual bool CanAfford(int amount) {
		return (PlayerData.playerGold >= amount);
	}
	
	public void DeselectUnlockableObjects() {
		for (int uIndex = 0; uIndex < unlockableObjects.Length; uIndex++) {
			unlockableObjects[uIndex].Unselect();
		}
	}

	public void SetDescription(string descriptionString) {
		this.description.Text = descriptionString;
		tipPanelInitial.Disappear();
	}

	public virtual void FailedUnlock(int index, int gold) {
		description.Text = Language.Get("NOT ENOUGH GOLD") + ".\n<physical>" + Language.Get("NOT ENOUGH GOLD HELP") + ".<>";
		// With a gamepad the selection is kept so navigation can continue; otherwise every tile is
		// deselected.
		if (!Platform.usesGamepad) {
			for (int setIndex = 0; setIndex < unlockableObjects.Length; setIndex++) {
				unlockableObjects[setIndex].Unselect();
			}
		}
	}

	/// <summary>
	/// Keeps the purchased tile selected and deselects the rest, charges the gold, saves the macro
	/// map, and records the armoury tip as shown.
	/// </summary>
	public void UnlockCurrent(int index, int gold) {
		for (int uIndex = 0; uIndex < unlockableObjects.Length; uIndex++) {
			if (uIndex != index) {
				unlockableObjects[uIndex].Unselect();
			}
		}
		AlterGold(gold);
		PlayerData.SaveMacroMap();
		tipPanelInitial.Disappear();
		P31Prefs.SetInt("PlayerHelp_HasShownArmouryTip", 1);
	}

	/// <summary>
	/// Marks a skin as saved for the current hero and stores the skin's enum name under a key
	/// suffixed with Map.heroType.
	/// </summary>
	public virtual void AssignHeroTexture(Texture texture, SkinType skinType) {
		if ((skinType == SkinType.SkinBattleMage_Standard) || (skinType == SkinType.SkinBladeMaster_Standard) || (skinType == SkinType.SkinDarkRanger_Standard)) {
			P31Prefs.SetInt("Saved_Hero_Skin_"+Map.heroType, 1);
			P31Prefs.SetString("Hero_Skin_"+Map.heroType, skinType.ToString());
		} else {
			P31Prefs.SetInt("Saved_Hero_Skin_"+Map.heroType, 1);
			P31Prefs.SetString("Hero_Skin_"+Map.heroType, skinType.ToString());
		}
	}
	
	public virtual bool IsSkinEquipped(SkinType type) {
		return false;
	}
}
