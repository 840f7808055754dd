/*
 * Runs the end-of-adventure tally screen. Awake loads player stats, records the starting gold,
 * picks per-platform scroll rectangles and loads the hero's content scene. Update then stages work
 * by frame count: frame 1 rebuilds the saved inventory, frame 2 adds item rows, frame 3 adds
 * achievement rows, and frame 4 adds stat rows that count gold into the shared gold and skill
 * texts. SetStatComplete raises the vertical scroll bound row by row, and after the last row it
 * ends scoring and shows the continue button. After that, drags and inertia move both lists within
 * minX/maxX and minY/maxY until Continue fades out and loads the next scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndAdventureController : MonoBehaviour {
	
	public ParticleEmitter particles;

	/// <summary>
	/// When true, frame 4 leaves out the time row for the last reached map and the first-completion
	/// bonus.
	/// </summary>
	public bool defeated = false;
	
	/// <summary>
	/// Previous world-space pointer position, so a mouse drag moves the list by the change since
	/// the last frame.
	/// </summary>
	private float lastMouseX = 0f;
	/// <summary>
	/// Horizontal bounds of the achievement scroller, set in LoadAchievements; past them, inertia
	/// brakes and the list springs back.
	/// </summary>
	private float minX = 0f;
	private float maxX = 0f;
	private float lastMouseY = 0f;
	
	/// <summary>
	/// fingerId of the touch dragging a list; one value serves both axes, so a grab on one axis
	/// replaces the other.
	/// </summary>
	private int fingerIndex = 0;
	
	/// <summary>
	/// Grabbing either list clears the other flag, so a grab leaves only one axis dragging.
	/// </summary>
	private bool scrollHeldHorizontal = false;
	private bool scrollHeldVertical = false;

	/// <summary>
	/// Vertical bounds of the stats holder; maxY is raised as stat rows complete so the newest row
	/// scrolls into view.
	/// </summary>
	private float minY = 0f;
	private float maxY = 0f;
	
	/// <summary>
	/// Rectangles in the units returned by ScreenToWorld, chosen per platform in Awake and tested
	/// against touch or mouse positions.
	/// </summary>
	private Rect scrollAreaHorizontal;
	private Rect scrollAreaVertical;
	
	/// <summary>
	/// The last three drag velocities, shifted along each frame and averaged on release to seed
	/// inertia.
	/// </summary>
	private float[] lastVelocitiesY;
	private float[] lastVelocitiesX;
	/// <summary>
	/// Inertia speed in units per second; it decays each frame and snaps to zero below 0.5.
	/// </summary>
	private float finalVelocityY = 0;
	private float finalVelocityX = 0;
	
	/// <summary>
	/// Time.deltaTime clamped to at most 0.066 s, so one long frame cannot jump the lerps or
	/// inertia.
	/// </summary>
	private float deltaTime = 0f;
	
	/// <summary>
	/// Counts Update calls; the setup stages at frames 1 to 4 depend on it, and so do the input
	/// delays at frames 7 and 20.
	/// </summary>
	private int frame = 0;
	
	/// <summary>
	/// True from Awake until SetStatComplete finishes the tally. While true, the lists auto-scroll
	/// and a click completes rows; drag scrolling waits until it is false.
	/// </summary>
	private bool scoring = false;
	/// <summary>
	/// Makes the high-score check run once; the bonus row it adds becomes the last stat, and
	/// completing that row ends scoring.
	/// </summary>
	private bool highScoreBonus = false;
	
	/// <summary>
	/// Set through SetTargetXOffset; values above 800 make the scoring phase scroll the achievement
	/// list toward that offset.
	/// </summary>
	private float targetAchivementsX = -256;
	private float targetStatsY = 74;
	
	/// <summary>
	/// When true in the macOS editor, LoadAchievements marks random achievements as earned.
	/// </summary>
	private bool cheatAchievements = false;
	
	public GameObject[] toBeActivated;
	public Transform achievementScroller;
	public Transform bonusScroller;
	
	public AchievementVicSprite achievementPrefab;
	private bool showingStats = false;
	
	public ButtonAchievements achievementsButton;
	
	public CharacterPortrait characterPortrait;
	/// <summary>
	/// Read by RegisterCharacterPortrait to fade a portrait that registers after achievements were
	/// shown.
	/// </summary>
	protected bool achievementsShowing = false;
	
	public SpriteText gameTime;
	public SpriteText gold;
	public SpriteText boss;
	public SpriteText kills;
	public SpriteText secrets;
	public SpriteText weapon;
	public SpriteText score;
	
	public AudioSource effects;
	protected Sound sound;
	
	public SpriteText continueText;
	public ButtonSimple continueButton;
	
	public Renderer fadeRenderer;
	/// <summary>
	/// fadeCounter runs from 0 (clear) to 0.8 (fully black); values above 0.8 only time the pause
	/// before the next scene loads.
	/// </summary>
	private bool fading = false;
	private float fadeCounter = 1;
	/// <summary>
	/// When true, Continue runs as soon as the opening fade-in reaches zero.
	/// </summary>
	private bool skippingScenes = false;
	
	/// <summary>
	/// Gold right after loading stats in Awake; GetTotalGoldEarned measures the tally against it.
	/// </summary>
	private int initialPlayerGold = 0;
	
	private ContentController contentController;
	/// <summary>
	/// Rebuilt at frame 1 from saved inventory slots; frame 2 turns each entry into a row.
	/// </summary>
	private List<Item> itemsInInventory;
	
	public VictoryGoldText goldText;
	public VictoryGoldText skillsText;
	public VictoryDescriptionText descriptionText;
	public VictoryAchievement victoryAchievementPrefab;
	public Transform victoryAchievementsHolder;
	
	/// <summary>
	/// Stays null until frame 1, which is why the gamepad code checks it first.
	/// </summary>
	private List<VictoryAchievement> victoryAchievements;
	
	/// <summary>
	/// Pool of 20 floating texts made in Start; the Make*Text methods reuse the first inactive one
	/// and make no text when all are active.
	/// </summary>
	private VictoryBonusText[] bonusTexts;
	public VictoryBonusText bonusTextPrefab;
	
	public VictoryStat victoryStatPrefab;
	public Transform victoryStatsHolder;
	
	/// <summary>
	/// Created at frame 4; a row's index in this list equals the count it got in Setup, and
	/// SetStatComplete receives that index.
	/// </summary>
	private List<VictoryStat> victoryStats;

	
	private void Awake() {
		// Pushes pending P31Prefs writes before the stats are read.
		P31Prefs.Synchronize();
		
		sound = (Sound)FindObjectOfType(typeof(Sound));
		
		continueButton.gameObject.active = false;
		
		PlayerData.LoadStats();
		// Snapshot taken after LoadStats so later gold changes show up as earnings.
		initialPlayerGold = PlayerData.playerGold;
		
		// Rect values are x, y, width and height in ScreenToWorld units.
		switch(Platform.currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				scrollAreaHorizontal = new Rect(159, 380, 815, 180);
				scrollAreaVertical = new Rect(159, 100, 815, 180);
			break;
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				scrollAreaHorizontal = new Rect(70, 380, 815, 180);
				scrollAreaVertical = new Rect(70, 100, 815, 180);
			break;
			default:
				scrollAreaHorizontal = new Rect(80, 480, 880, 184);
				scrollAreaVertical = new Rect(140, 60, 700, 306);
			break;
		}

		minX = 0f;
		maxX = 0f;
		minY = 0f;
		maxY = 0f;
		
		lastVelocitiesY = new float[3];
		lastVelocitiesX = new float[3];
		
		fadeCounter = 1f;
		fading = false;
		fadeRenderer.gameObject.active = true;
		
		CroppingBars.Enable();
		CroppingBars.SetFadeAlpha(0f);
		
		LoaderText.DestroySelf();
		
		// Falls back to BattleMage so the scene names built from heroType always name a real hero.
		if(Map.heroType == HeroType.None) {
			Map.heroType = HeroType.BattleMage;
		}
		// contentController is only assigned at frame 1, so this load always runs here.
		// LoadLevelAdditive finishes at the end of the frame, which is why the lookup waits for a
		// later Update.
		if(contentController == null) {
			Application.LoadLevelAdditive("ContentController"+Map.heroType.ToString());
		}
		// Both counters start from the current totals, and the rows add to them from there.
		goldText.SetStartGold(PlayerData.playerGold);
		skillsText.SetStartGold(PlayerData.playerSkills);
		
		GameController.ClearProgress();
		
		// Blocks drag scrolling and enables click-to-complete until the tally ends.
		scoring = true;
	}

	// Use this for initialization
	private void Start () {
		// Builds the bonus text pool inactive, so Make*Text can claim entries by their active
		// flag.
		Loader.DestroyLoader();
		
		bonusTexts = new VictoryBonusText[20];
		for(int i = 0; i < bonusTexts.Length; i++) {
			bonusTexts[i] = Instantiate(bonusTextPrefab) as VictoryBonusText;
			bonusTexts[i].gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Starts an additive async load of the hero's portrait scene; the operation is not kept or
	/// waited on.
	/// </summary>
	protected void LoadPortrait() {
		AsyncOperation portraitScene = Application.LoadLevelAdditiveAsync("EndPortrait"+Map.heroType.ToString());
	}
	
	/// <summary>
	/// Unparents the pooled text, so the given position stays fixed on screen.
	/// </summary>
	public void MakeBonusText(Vector3 position, string text) {
		for(int i = 0; i < bonusTexts.Length; i++) {
			if(!bonusTexts[i].gameObject.active) {
				bonusTexts[i].transform.parent = null;
				bonusTexts[i].Restart(position, text, new Color(0.5f, 0.42f, 0.2f, 1f));
				break;
			}
		}
	}
	
	/// <summary>
	/// Parents the text to the achievement scroller after Restart, so it moves with the list while
	/// it scrolls.
	/// </summary>
	public void MakeBonusAchievementsText(Vector3 position, string text) {
		for(int i = 0; i < bonusTexts.Length; i++) {
			if(!bonusTexts[i].gameObject.active) {
				bonusTexts[i].Restart(position, text, new Color(0.5f, 0.42f, 0.2f, 1f));
				bonusTexts[i].transform.parent = achievementScroller;
				break;
			}
		}
	}
	
	/// <summary>
	/// Same pooling, but attached to the stats holder so the text scrolls with the stat rows.
	/// </summary>
	public void MakeBonusStatsText(Vector3 position, string text) {
		for(int i = 0; i < bonusTexts.Length; i++) {
			if(!bonusTexts[i].gameObject.active) {
				bonusTexts[i].Restart(position, text, new Color(0.5f, 0.42f, 0.2f, 1f));
				bonusTexts[i].transform.parent = victoryStatsHolder;
				break;
			}
		}
	}

	private void Update () {
		// Frame 1 reads 16 saved slots from 15 down to 0, so the list holds items in reverse slot
		// order; a negative id marks an empty slot.
		if(frame == 1) {
			victoryAchievements = new List<VictoryAchievement>();
			
			contentController = (ContentController)FindObjectOfType(typeof(ContentController));
			
			if(contentController != null) {
				itemsInInventory = new List<Item>();
				for(int i = 15; i >= 0; i--) {
					int tempItemId = P31Prefs.GetInt("Saved_Inventory_"+Map.heroType.ToString()+"_"+i);
					
					if(tempItemId >= 0) {
						itemsInInventory.Add(contentController.GetUnlockableItem(tempItemId));
						
						// An id that does not resolve to an item is removed again, so later code
						// only sees real items.
						if(itemsInInventory[itemsInInventory.Count-1] != null) {
						
							// Variation and level default to -1 when absent and are applied before
							// the values are set up at that level.
							int tempItemVariation = P31Prefs.GetInt("Saved_Inventory_ItemVariation_"+Map.heroType.ToString()+"_"+i, -1);
							int tempItemLevel = P31Prefs.GetInt("Saved_Inventory_ItemLevel_"+Map.heroType.ToString()+"_"+i, -1);
							
							itemsInInventory[itemsInInventory.Count-1].randomVariation = tempItemVariation;
							itemsInInventory[itemsInInventory.Count-1].randomLevel = tempItemLevel;
							
							itemsInInventory[itemsInInventory.Count-1].SetupValuesAtLevelAndVariation(tempItemLevel, tempItemVariation);
							
							int tempItemBoughtItem = P31Prefs.GetInt("Saved_Inventory_BoughtItem_"+Map.heroType.ToString()+"_"+i, -1);
							
							// A stored flag above zero marks the item as bought in a shop.
							if(tempItemBoughtItem > 0) {
								itemsInInventory[itemsInInventory.Count-1].isShopItem = true;
							}
						
							// Soul shards also restore their charge; the defaults are a maximum of
							// 50 and a charge of 0.
							if(itemsInInventory[itemsInInventory.Count-1].unlockableType == UnlockableType.SoulShard) {
								itemsInInventory[itemsInInventory.Count-1].SetMaxCharge(P31Prefs.GetInt("Saved_Inventory_"+Map.heroType.ToString()+"_"+i+"_MaxCharge", 50));
								itemsInInventory[itemsInInventory.Count-1].SetCharge(P31Prefs.GetInt("Saved_Inventory_"+Map.heroType.ToString()+"_"+i+"_Charge", 0));
							}
						}
						else {
							itemsInInventory.RemoveAt(itemsInInventory.Count-1);
						}
					}
				}
			}
			else {
				Debug.LogError("There is no content Controller !!");
			}
		}
		
		// Frame 2 makes one row per item, worth a quarter of its cost with integer division; for
		// example, cost 150 gives 37.
		if(frame == 2) {
			
			for(int i = 0; i < itemsInInventory.Count; i++) {
				
				
				MakeNewVictoryAchievement("Achievement"+i,
				itemsInInventory[i].itemPrefix+" "+itemsInInventory[i].itemName+" "+itemsInInventory[i].itemSuffix,
				itemsInInventory[i].cost/4, itemsInInventory[i].itemIcon,
				(itemsInInventory[i].cost/4).ToString());
			}
		}
		
		// Achievements load after the item rows because LoadAchievements sets minX from the total
		// row count.
		if(frame == 3)  {
			Debug.Log("Load achievements ");
			LoadAchievements();
		}
		
		// Stats come last because each stat's stagger value grows with the number of achievement
		// rows.
		if(frame == 4) {
			victoryStats = new List<VictoryStat>();
			// Starts the stats list at minY, which frame 3 set.
			victoryStatsHolder.transform.localPosition = new Vector3(0, minY, 850);
			
			MakeNewVictoryStat("DUH ", Language.Get("END GOLD")+":", Inventory.gold);
			
			int level = 0;
			int adventure = GameController.GetAdventureNumber();
			int maxLevel = GameController.GetMapNumber();
			
			float levelTime = Scoring.GetLevelTime(adventure, level);
			
			
			
			// Walks levels from 0 until the first one with no recorded time; when defeated, the
			// level equal to the map number gets no row.
			while(levelTime > 0) {
				if(!(level == maxLevel && defeated)) {
				float levelPar = Scoring.GetLevelTimePar(adventure, level);
				int levelBonus = 0;
				
					// Time is in seconds and par in minutes. Under par, the bonus is 100 +
					// ceil((par*60 - time)/15)*150; for example, par 5 and 250 s give 300-250=50,
					// ceil(3.33)=4, and 100+600=700.
					if(levelTime/60 < levelPar) {
						levelBonus = 100+(int)(Mathf.Ceil(Mathf.Max((levelPar*60) - levelTime, 0)/15)*150);
						// Minutes are int(time/60) and seconds are the remainder; 250 s shows as 4
						// minutes 10 seconds.
						MakeNewVictoryStat("DUH ", Language.Get("END LEVEL MAP")+" "+level+" "+Language.Get("END TIME TAKEN")+": "+ (int)(levelTime/60)+" "+ Language.Get("END MINUTES")+ " "+ ((int)levelTime - ((int)(levelTime/60)*60))+" "+ Language.Get("END SECONDS"), levelBonus);
					}
					else {
						// At or over par, the row still shows the time but is worth 0.
						MakeNewVictoryStat("DUH ", Language.Get("END LEVEL MAP")+" "+level+" "+Language.Get("END TIME TAKEN")+": "+ (int)(levelTime/60)+" "+ Language.Get("END MINUTES")+ " "+ ((int)levelTime - ((int)(levelTime/60)*60))+" "+ Language.Get("END SECONDS"), levelBonus);
					}
				}
				
				level++;
				levelTime = Scoring.GetLevelTime(GameController.GetAdventureNumber(), level);
			}
			
			// Kills are worth 1 gold each and secrets 50 each.
			MakeNewVictoryStat("DUH ", Language.Get("END MONSTERS")+": "+Scoring.totalKillsInGame, Scoring.totalKillsInGame);
			MakeNewVictoryStat("DUH ", Language.Get("END SECRETS")+":", Scoring.secretsFoundInGame*50);
			
			// The 500 first-completion bonus applies only when this hero's completed count is at
			// most 1 and the run was not a defeat.
			if(GameController.GetAdventureCompletedCount(Map.heroType) <= 1 && !defeated) {
				MakeNewVictoryStat("DUH ", Language.Get("END FIRST")+":", 500);
			}
			
			// The total row is worth 0 and is marked as the total in MakeNewVictoryStatTotal.
			MakeNewVictoryStatTotal("DUH ", Language.Get("END TOTAL GOLD")+":", 0);
			
			
			Debug.Log("Hero Level "+P31Prefs.GetInt("Progress_Hero_Level_"+Map.heroType.ToString(), 0));
			
			
			int herolevel = P31Prefs.GetInt("Progress_Hero_Level_"+Map.heroType.ToString(), 0);
			
			// Two skill rows follow. The second passes decreaser, so DecreaseState gets the hero
			// level row added just before it.
			if(herolevel > 0) {
				MakeNewVictoryStatSkills("DUH ", Language.Get("END HERO LEVEL")+": "+herolevel, herolevel, false);
				MakeNewVictoryStatSkills("DUH ", Language.Get("END SKILL POINTS")+": "+herolevel, herolevel, true);
			}
		}
		
		// Incremented after the staged blocks, so each stage runs exactly once.
		frame ++;
		deltaTime = Mathf.Clamp(Time.deltaTime , 0.0f, 0.066f);
	
		// Fade-out after Continue. Each frame adds 0.033 to 0.0667 until 0.8, which takes 12 to 25
		// frames from zero; the tint alpha is counter/0.8, and the cropping bars get the inverse.
		if (fading) {
			if(fadeCounter < 0.8f) {
				fadeRenderer.gameObject.active = true;
				fadeCounter += Mathf.Clamp(deltaTime, 0.033f, 0.0667f);
				
				float fadeAmount = Mathf.Clamp(fadeCounter/0.8f, 0.001f, 1f);
				fadeRenderer.material.SetColor("_TintColor", new Color(0, 0, 0, fadeAmount));
				CroppingBars.SetFadeAlpha(1f-fadeAmount);
				// When the screen turns fully black, the portrait and the achievement scroller are
				// destroyed.
				if(fadeCounter >= 0.8f) {
					if(characterPortrait != null) {
						Destroy(characterPortrait.gameObject);
					}
					Destroy(achievementScroller.gameObject);
				}
			}
			else { 
				// Past 0.8 the counter keeps climbing until 0.9; then the next scene is chosen,
				// and the check repeats each frame until a load happens.
				fadeCounter += Mathf.Clamp(deltaTime, 0.033f, 0.167f);
				if(fadeCounter >= 0.9f) {
					P31Prefs.Synchronize();
					// Demo builds log a completed or failed checkpoint and always go to the demo
					// buy scene.
					if(Platform.isDemo == true) {
						if(GameController.IsAdventureCompleted(Map.heroType, GameController.GetAdventureNumber()) == true) {
							TestFlight.PassCheckpoint("Completed demo as "+Map.heroType.ToString());
						}
						else {
							TestFlight.PassCheckpoint("Failed demo as "+Map.heroType.ToString());
						}
						Application.LoadLevel(Platform.DemoBuyScene);
					}
					else if(GameController.IsAdventureCompleted(Map.heroType, GameController.GetAdventureNumber()) == false) {
						if(GameController.GetPlayerHelp_HasLostAQuest()) {
							Application.LoadLevel(Platform.MacroMapScene);
						}
						else {
							GameController.SetPlayerHelp_HasLostAQuest();
							CroppingBars.Enable();
							Application.LoadLevel(Platform.FirstAdventureLostScene);
						}
					}
					else if(GameController.GetPlayerHelp_HasWonAQuest() ) {
						
						// After an earlier win, the first completion of adventure 3 shows the
						// dungeon completion scene; other wins go to the macro map.
						if(GameController.GetAdventureCompletedCount(Map.heroType, GameController.GetAdventureNumber()) == 1
							&& GameController.GetAdventureNumber() == 3) {
							
							CroppingBars.Enable();
							Application.LoadLevel(Platform.CompletedDungeonAdventureScene);
						}
						else {
							Application.LoadLevel(Platform.MacroMapScene);
						}
					}
					else if(GameController.IsAdventureCompleted(Map.heroType, 0) == true) {
						GameController.SetPlayerHelp_HasWonAQuest();
						CroppingBars.Enable();
						Application.LoadLevel(Platform.FirstAdventureCompleteScene);
					}
				}
			}
		}
		else {
			// Opening fade-in from the Awake value of 1 down to 0, at 0.033 to 0.167 per frame.
			if(fadeCounter > 0f) {
				fadeCounter -= Mathf.Clamp(deltaTime, 0.033f, 0.167f);
				
				float fadeAmount = Mathf.Clamp(fadeCounter/0.8f, 0.001f, 1f);
				fadeRenderer.material.SetColor("_TintColor", new Color(0, 0, 0, fadeAmount));
				CroppingBars.SetFadeAlpha(1f-fadeAmount);
				
				if(fadeCounter <= 0f && skippingScenes) {
					Continue();
				}
			}
		
			// Drag scrolling starts after frame 7 and only once scoring has ended; iPhone and
			// Android use touches, and other platforms use the mouse.
			if (frame > 7 && !scoring) { //delayed scrolling by a few frames because of strange bug.
				if(Application.platform == RuntimePlatform.IPhonePlayer ||Application.platform ==  RuntimePlatform.Android) {
					CheckFinger();
				}
				else {
					CheckMouse();
				}
			}
			else if(scoring) {
				
				// go to targetAchivementsX
				if(targetAchivementsX > 800f) {
					achievementScroller.transform.localPosition = new Vector3(Mathf.Lerp(achievementScroller.transform.localPosition.x, maxX-(targetAchivementsX-800)-105f, deltaTime*6), achievementScroller.transform.localPosition.y, achievementScroller.transform.localPosition.z);
				}
				
				// Follows maxY while SetStatComplete raises it.
				victoryStatsHolder.transform.localPosition = new Vector3(0, Mathf.Lerp(victoryStatsHolder.transform.localPosition.y, (maxY), deltaTime*6), 850);
				
				// From frame 21 a click completes every achievement row, but stat rows only when
				// the pointer is inside the vertical area.
				if(frame > 20) {
					if(Input.GetButtonDown("Fire1")) {
						bool checkKill = false;
						Vector3 mouse = Vector3.zero;
						if(Application.platform == RuntimePlatform.WindowsPlayer || Application.isEditor) {
							mouse = worldMousePosition;
						}
						else if(Input.touchCount > 0) {
							mouse = ScreenToWorld(Input.GetTouch(0).position);
						}
						
						if(scrollAreaVertical.Contains(worldMousePosition) == true) {
							checkKill = true;
						}
						
						for(int i = 0; i < victoryAchievements.Count; i++) {
							victoryAchievements[i].Complete();
						}
						
						if(checkKill == true) {
							for(int i = 0; i < victoryStats.Count; i++) {
								victoryStats[i].Complete();
							}
						}
					}
				}
			}
		}
		
		// Gamepad selection: the first row is selected when none is, and the d-pad moves the
		// selection one row left or right, stopping at the ends.
		if(Platform.usesGamepad && victoryAchievements != null) {
			Vector2 dpadDown = XperiaPlay.GetDPadDown();
			int achievementSelectedIndex = -1;
			for(int i=0; i<victoryAchievements.Count; i++) {
				VictoryAchievement va = victoryAchievements[i];
				if(va && va.IsSelected()){
					achievementSelectedIndex = i;
					break;
				}
			}
			if(achievementSelectedIndex == -1 && victoryAchievements.Count>0){
				achievementSelectedIndex = 0;
				victoryAchievements[achievementSelectedIndex].Select();
			}
			if(dpadDown.x>0) {//right
				if (achievementSelectedIndex+1<victoryAchievements.Count) {
					if (victoryAchievements[achievementSelectedIndex+1] != null) {
						UnselectAchievements();
						victoryAchievements[achievementSelectedIndex+1].Select();
					}
				}
			}
			else if(dpadDown.x<0) {//left
				if (achievementSelectedIndex-1>= 0) {
					if (victoryAchievements[achievementSelectedIndex-1] != null) {
						UnselectAchievements();
						victoryAchievements[achievementSelectedIndex-1].Select();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves earnings through PlayerData; the index does not change anything here.
	/// </summary>
	public void SetAchievementComplete(int i) {
		if(i >= victoryAchievements.Count - 1) {
		}
		PlayerData.SaveEarnings();
	}
	
	/// <summary>
	/// Earnings since Awake; for example, 1850 now minus 1000 at the start gives 850.
	/// </summary>
	public int GetTotalGoldEarned() {
		return PlayerData.playerGold - initialPlayerGold;
	}
	
	
	/// <summary>
	/// Receives a stat row index. The last index triggers the single high-score check; beating the
	/// score adds a 250 row with no stagger, which becomes the new last row.
	/// </summary>
	public void SetStatComplete(int i) {
		if(i >= victoryStats.Count - 1) {
			if(highScoreBonus == false) {
				int highScore = GameController.GetHighScore();
				
				if(GetTotalGoldEarned() > highScore) {
					
					MakeNewVictoryStatImmediate("DUH ", Language.Get("END HIGH SCORE")+":", 250);
					
					GameController.SaveHighScore(GetTotalGoldEarned());
				}
				else {
					scoring = false;
					continueButton.Appear();
				}
				highScoreBonus = true;
			}
			else {
				scoring = false;
				continueButton.Appear();
			}
			Debug.Log("Scoring = false");
		}
		// maxY only grows. Rows are 80 apart, matching the stat y offsets; mobile index 4 gives
		// -88+160+5=77, and desktop index 5 gives -40+160+5=125.
		float newMaxY = maxY;
		
		switch(Platform.currentPlatform) {
			case PlatformType.iPhone:
			case PlatformType.XperiaPlay:
			case PlatformType.AndroidPhone:
			case PlatformType.OUYA:
				if(i >= 2) {
				
					newMaxY = -88 + ((i - 2) * 80) + 5;
				}
			break;
			default:
				if(i >= 3) {
					
					newMaxY = -40 + ((i - 3) * 80) + 5;
				}
			break;	
		}
		
		if(newMaxY > maxY) {
			maxY = newMaxY;
		}
		
		PlayerData.SaveEarnings();
	}
	
	/// <summary>
	/// Row y is -(count*80); the stagger is 0.4 + (achievements-1)*0.5 + count*0.5, so with 3
	/// achievements stat row 2 gets 2.4.
	/// </summary>
	private void MakeNewVictoryStat(string newName, string description, int worth) {
		int count = victoryStats.Count;
		VictoryStat vs = Instantiate(victoryStatPrefab) as VictoryStat;
		vs.transform.parent = victoryStatsHolder;
		
		vs.Setup(count,
			newName, description, worth,
			-(count*80), 0.4f+((victoryAchievements.Count-1)*0.5f)+(count*0.5f), goldText, skillsText, descriptionText, this);
		
		victoryStats.Add(vs);
	}
	
	/// <summary>
	/// Like MakeNewVictoryStat but with a 0.1 base, coins hidden and marked as a skill stat;
	/// decreaser needs an earlier row in victoryStats, which frame 4's gold row provides.
	/// </summary>
	private void MakeNewVictoryStatSkills(string newName, string description, int worth, bool decreaser) {
		int count = victoryStats.Count;
		VictoryStat vs = Instantiate(victoryStatPrefab) as VictoryStat;
		vs.transform.parent = victoryStatsHolder;
		
		vs.Setup(count,
			newName, description, worth,
			-(count*80), 0.1f+((victoryAchievements.Count-1)*0.5f)+(count*0.5f), goldText, skillsText, descriptionText, this);
		
		vs.ShowCoins(false);
		vs.IsSkillStat(true);
		
		if(decreaser) {
			vs.DecreaseState(victoryStats[victoryStats.Count-1]);
		}
		victoryStats.Add(vs);
	}
	
	/// <summary>
	/// Passes 0 as the stagger, used for the high-score row added after the tally.
	/// </summary>
	private void MakeNewVictoryStatImmediate(string newName, string description, int worth) {
		int count = victoryStats.Count;
		VictoryStat vs = Instantiate(victoryStatPrefab) as VictoryStat;
		vs.transform.parent = victoryStatsHolder;
		
		vs.Setup(count,
			newName, description, worth,
			-(count*80), 0f, goldText, skillsText, descriptionText, this);
		
		victoryStats.Add(vs);
	}
	
	/// <summary>
	/// Marked as the total only after it is added to the list.
	/// </summary>
	private void MakeNewVictoryStatTotal(string newName, string description, int worth) {
		int count = victoryStats.Count;
		VictoryStat vs = Instantiate(victoryStatPrefab) as VictoryStat;
		vs.transform.parent = victoryStatsHolder;
		
		vs.Setup(count,
			newName, description, worth,
			-(count*80), 0.4f+((victoryAchievements.Count-1)*0.5f)+(count*0.5f), goldText, skillsText, descriptionText, this);
		
		victoryStats.Add(vs);
		
		vs.IsTotal(true);
	}
	
	/// <summary>
	/// Rows sit 105 apart. The stagger step shrinks with count: 0.4 + count*(0.5 - min(count*0.008,
	/// 0.15)), so row 10 gets 4.6 and row 20 gets 7.4. Each new row takes the selection.
	/// </summary>
	private void MakeNewVictoryAchievement(string newName, string description, int worth, Texture texture, string achievementDescription) {
		int count = victoryAchievements.Count;
		VictoryAchievement va = Instantiate(victoryAchievementPrefab) as VictoryAchievement;
		va.transform.parent = victoryAchievementsHolder;
		
		va.Setup(count,
			newName, description, worth,
			
			count*105,
			
			0.4f+((count)*(0.5f-Mathf.Clamp(count*0.008f, 0, 0.15f))),
			
			texture,
			
			goldText, descriptionText, this, achievementDescription);
		
		victoryAchievements.Add(va);
		
		UnselectAchievements();
		va.Select();
	}
	
	/// <summary>
	/// Skips null entries so destroyed rows do not break the loop.
	/// </summary>
	public void UnselectAchievements() {
		if(victoryAchievements != null) {
		for(int i = 0; i < victoryAchievements.Count; i++) {
			if(victoryAchievements[i] != null) {
				victoryAchievements[i].UnSelect();
			}
		}
		}
	}
	
	/// <summary>
	/// Activates every object in toBeActivated and hides the continue text.
	/// </summary>
	private void ShowStats() {
		foreach(GameObject g in toBeActivated) {
			g.SetActiveRecursively(true);
		}
		
		showingStats = true;
		
		continueText.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Sets up the scoring tables first if they were never set up, using an all-false table with
	/// one row per achievement and 3 columns.
	/// </summary>
	private void LoadAchievements() {
		bool hasAchievements = false;
		
		if (!Scoring.initializedOnce) {
			Debug.Log("Reset Achievements ");
			Scoring.SetInitialLevelStats();
			
			bool[,] newInitialAchievements = new bool[ Scoring.achievements.Length,3];
			Scoring.SetInitialAchievements(newInitialAchievements);
		}
		
		// About 12 percent of achievements get marked per load when the editor flag is on.
		if(cheatAchievements == true && Application.platform == RuntimePlatform.OSXEditor) {
			for(int i = 0; i < Scoring.gameAchievementsCache.Length; i++) {
				if(Random.value > 0.88f) {
					Scoring.gameAchievementsCache[i] = true;
					hasAchievements = true;
				}
				else {
					Debug.Log("Loading achievements set false "+i);
					Scoring.gameAchievementsCache[i] = false;	
				}
			}
		}
		
		// Earned achievements are reported at 100 to Game Center and become rows worth 100; others
		// report their progress when it is at least 1 percent.
		for(int i = 0; i < Scoring.gameAchievementsCache.Length; i++) {
			if(Scoring.gameAchievementsCache[i] == true) {
				if(GameCenterController.connectedToGC) {
					GameCenterBinding.reportAchievement(Scoring.achievements[i].enumName+Platform.achievementSuffix, 100f);
				}
				Achievement achievement = Scoring.achievements[i];
				
				// Builds the icon material on demand; an achievement whose icon is still missing
				// gets only a log line.
				if(achievement.icon == null) {
					achievement.SetupMaterial();
				}
				
				if(achievement.icon != null) {
					MakeNewVictoryAchievement("Achievement", achievement.name, 100, achievement.icon.mainTexture, achievement.description);
					hasAchievements = true;
				}
				else {
					Debug.Log(achievement.name+"   texture is broken ");	
				}
			}
			else {
				if(GameCenterController.connectedToGC && Scoring.achievements[i].GetProgress() >= 0.01f) {
					GameCenterBinding.reportAchievement(Scoring.achievements[i].enumName + Platform.achievementSuffix, Scoring.achievements[i].GetProgress()*100f);
				}
			}	
		}
		
		// Only achievement rows count here, so the button is hidden even when item rows exist.
		if(hasAchievements == false) {
			achievementsButton.gameObject.SetActiveRecursively(false);
		}
		
		// Clearing the cache after reading it makes each earned flag produce one row.
		Scoring.ClearAchievementCache();
		
		switch(Platform.currentPlatform) {
			case PlatformType.iPhone:
			case PlatformType.XperiaPlay:
			case PlatformType.AndroidPhone:
			case PlatformType.OUYA:
				minY = -160;
				maxY = -160;
			break;
			default:
				minY = -112;
				maxY = -112;
			break;
		}
		// maxX is fixed at -343, and minX moves left by 105 per row past 800 units; for example,
		// 10 rows give -343-1050+800=-593.
		minX = -343-(victoryAchievements.Count*105)+800;
		maxX = -343;
	}
	
	/// <summary>
	/// Feeds the scoring-phase auto-scroll of the achievement list.
	/// </summary>
	public void SetTargetXOffset(float newTargetX) {
		targetAchivementsX = newTargetX;
	}
	
	public void SetTargetYOffset(float newTargetY) {
		targetStatsY = newTargetY;
	}
	
	/// <summary>
	/// Unlike SetStatComplete, this sets maxY directly and can lower it; the first qualifying index
	/// uses -88 or -40 without the +5.
	/// </summary>
	public void SetTargetYOffsetByIndex(int index) {
		switch(Platform.currentPlatform) {
			case PlatformType.iPhone:
			case PlatformType.XperiaPlay:
			case PlatformType.AndroidPhone:
			case PlatformType.OUYA:
				if(index >= 2) {
				
					if(index == 2) {
						maxY = -88;
					}
					else {
						maxY = -88 + ((index - 2) * 80) + 5;
					}
				}
			break;
			default:
				if(index >= 3) {
				
					if(index == 3) {
						maxY = -40;
					}
					else {
						maxY = -40 + ((index - 3) * 80) + 5;
					}
				}
			break;	
		}
	}
	
	/// <summary>
	/// Fades the portrait when one is registered.
	/// </summary>
	public void ShowAchievements() {
		if(characterPortrait != null) {
			characterPortrait.Fade();
		}
	}
	/// <summary>
	/// Touch scrolling. When no touch is grabbing, a touch inside an area starts a drag; otherwise
	/// inertia runs, or the list lerps back inside its bounds.
	/// </summary>
	private void CheckFinger() {
		if (scrollHeldVertical == false) {
			
			foreach(Touch touch in Input.touches) {
				if(scrollAreaVertical.Contains(ScreenToWorld(touch.position))) {
					scrollHeldVertical = true;
					scrollHeldHorizontal = false;
					fingerIndex = touch.fingerId;
					finalVelocityY = 0f;
					
					lastMouseY = ScreenToWorld(touch.position).y;
					break;
				}
			}
			
			// inertia
			if (finalVelocityY != 0) {
				victoryStatsHolder.Translate(0, finalVelocityY*deltaTime, 0);
				// The decay is ten times faster while moving further out of bounds, which brakes
				// overscroll.
				finalVelocityY = Mathf.Lerp(finalVelocityY, 0, deltaTime*6 * 
					((victoryStatsHolder.transform.localPosition.y > maxY && finalVelocityY > 0) || 
					(victoryStatsHolder.transform.localPosition.y < minY && finalVelocityY < 0) ? 10 : 1));
				
				if (Mathf.Abs(finalVelocityY) < 0.5f) finalVelocityY = 0f;
			}
			else {
				if(victoryStatsHolder.transform.localPosition.y > maxY) {
					victoryStatsHolder.transform.localPosition = new Vector3(0, Mathf.Lerp(victoryStatsHolder.transform.localPosition.y, maxY, deltaTime*6), 850);
				}
				else if(victoryStatsHolder.transform.localPosition.y < minY) {
					victoryStatsHolder.transform.localPosition = new Vector3(0, Mathf.Lerp(victoryStatsHolder.transform.localPosition.y, minY, deltaTime*6), 850);
				}
			}
		} else {
			
			// finger scroller
			bool fingerFound = false;
			Touch touchAtIndex = new Touch();
			
			foreach(Touch touch in Input.touches) {
				if(touch.fingerId == fingerIndex) {
					touchAtIndex = touch;
					fingerFound = true;
					break;
				}
			}
			
			// Losing the finger or ending the touch releases the list; samples of 300, 450 and 600
			// give an inertia speed of 450.
			if(!fingerFound || touchAtIndex.phase == TouchPhase.Ended || touchAtIndex.phase == TouchPhase.Canceled) {
				finalVelocityY = (lastVelocitiesY[0] + lastVelocitiesY[1] + lastVelocitiesY[2])/3f;
				lastVelocitiesY[0] = lastVelocitiesY[1] = lastVelocitiesY[2] = 0f;
				scrollHeldVertical = false;
			} else {
				
				// Moves by the touch's own per-frame delta and stores delta/time as the newest
				// sample.
				victoryStatsHolder.Translate(0, touchAtIndex.deltaPosition.y, 0);
				
				lastVelocitiesY[0] = lastVelocitiesY[1];
				lastVelocitiesY[1] = lastVelocitiesY[2];
				lastVelocitiesY[2] = touchAtIndex.deltaPosition.y / Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
			}
		}
		
		// Same logic for the achievement list; grabbing it takes over fingerIndex from a vertical
		// drag.
		if (scrollHeldHorizontal == false) {
			
			foreach(Touch touch in Input.touches) {
				if(scrollAreaHorizontal.Contains(ScreenToWorld(touch.position))) {
					scrollHeldHorizontal = true;
					scrollHeldVertical = false;
					finalVelocityX = 0f;
					fingerIndex = touch.fingerId;
					
					break;
				}
			}
			
			// inertia
			if (finalVelocityX != 0) {
				achievementScroller.Translate(finalVelocityX*deltaTime, 0, 0);
				finalVelocityX = Mathf.Lerp(finalVelocityX, 0, deltaTime * 6 * 
					((achievementScroller.transform.localPosition.x > maxX && finalVelocityX > 0) || 
					(achievementScroller.transform.localPosition.x < minX && finalVelocityX < 0) ? 10 : 1));
				
				if (Mathf.Abs(finalVelocityX) < 0.5f) finalVelocityX = 0f;
			
			}
			else {
				if(achievementScroller.transform.localPosition.x > maxX) {
					achievementScroller.transform.localPosition = new Vector3(Mathf.Lerp(achievementScroller.transform.localPosition.x, maxX, deltaTime*6), achievementScroller.transform.localPosition.y, achievementScroller.transform.localPosition.z);
				}
				else if(achievementScroller.transform.localPosition.x < minX) {
					achievementScroller.transform.localPosition = new Vector3(Mathf.Lerp(achievementScroller.transform.localPosition.x, minX, deltaTime*6), achievementScroller.transform.localPosition.y, achievementScroller.transform.localPosition.z);
				}
			}
		} else {
			
			// finger scroller
			bool fingerFound = false;
			Touch touchAtIndex = new Touch();
			
			foreach(Touch touch in Input.touches) {
				if(touch.fingerId == fingerIndex) {
					touchAtIndex = touch;
					fingerFound = true;
					break;
				}
			}
			
			if(!fingerFound || touchAtIndex.phase == TouchPhase.Ended || touchAtIndex.phase == TouchPhase.Canceled) {
				finalVelocityX = (lastVelocitiesX[0] + lastVelocitiesX[1] + lastVelocitiesX[2])/3f;
				lastVelocitiesX[0] = lastVelocitiesX[1] = lastVelocitiesX[2] = 0f;
				scrollHeldHorizontal = false;
			} else {
				
				achievementScroller.Translate(touchAtIndex.deltaPosition.x, 0, 0);
				lastVelocitiesX[0] = lastVelocitiesX[1];
				lastVelocitiesX[1] = lastVelocitiesX[2];
				lastVelocitiesX[2] = touchAtIndex.deltaPosition.x / Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
			}
		}
	}
	
	/// <summary>
	/// Scales pixel coordinates into orthographic units; with size 384 and a height of 768 the
	/// factor is 1. No offset is subtracted, so the origin stays at the bottom left.
	/// </summary>
	private Vector2 ScreenToWorld(Vector2 position) {
		position.y *= camera.orthographicSize * 2f / camera.pixelHeight;
		position.x *= (camera.orthographicSize * camera.aspect * 2) / camera.pixelWidth;
		
		return position;
	}

	private Vector2 worldMousePosition {
		get {
			return ScreenToWorld(Input.mousePosition);
		}
	}

	/// <summary>
	/// Mouse version: a drag starts only on a button press inside an area and ends on release,
	/// using world-space deltas since the last frame.
	/// </summary>
	private void CheckMouse() {

		if (scrollHeldVertical == false) {
			
			if(Input.GetButtonDown("Fire1") && scrollAreaVertical.Contains(worldMousePosition)) {
				scrollHeldVertical = true;
				scrollHeldHorizontal = false;
				finalVelocityY = 0f;
				lastMouseY = worldMousePosition.y;
			}
			// inertia
			else if (finalVelocityY != 0) {
				victoryStatsHolder.Translate(0, finalVelocityY*deltaTime, 0);
				finalVelocityY = Mathf.Lerp(finalVelocityY, 0, deltaTime * 6 * 
					((victoryStatsHolder.transform.localPosition.y > maxY && finalVelocityY > 0) || 
					(victoryStatsHolder.transform.localPosition.y < minY && finalVelocityY < 0) ? 10 : 1));
				
				if (Mathf.Abs(finalVelocityY) < 0.5f) finalVelocityY = 0f;
			}
			else {
				if(victoryStatsHolder.transform.localPosition.y > maxY) {
					victoryStatsHolder.transform.localPosition = new Vector3(0, Mathf.Lerp(victoryStatsHolder.transform.localPosition.y, maxY, deltaTime*6), 850);
				}
				else if(victoryStatsHolder.transform.localPosition.y < minY) {
					victoryStatsHolder.transform.localPosition = new Vector3(0, Mathf.Lerp(victoryStatsHolder.transform.localPosition.y, minY, deltaTime*6), 850);
				}
			}
		} else {
			if(Input.GetButtonUp("Fire1")) {
				finalVelocityY = (lastVelocitiesY[0] + lastVelocitiesY[1] + lastVelocitiesY[2])/3f;
				lastVelocitiesY[0] = lastVelocitiesY[1] = lastVelocitiesY[2] = 0f;
				scrollHeldVertical = false;
			}
			else {
				float deltaMouseY = worldMousePosition.y -lastMouseY;
				lastMouseY = worldMousePosition.y;
				victoryStatsHolder.Translate(0, deltaMouseY, 0);
				
				lastVelocitiesY[0] = lastVelocitiesY[1];
				lastVelocitiesY[1] = lastVelocitiesY[2];
				lastVelocitiesY[2] = deltaMouseY / Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
			}
		}	
		
		if (scrollHeldHorizontal == false) {
			
			if(Input.GetButtonDown("Fire1") && scrollAreaHorizontal.Contains(worldMousePosition)) {
				scrollHeldHorizontal = true;
				scrollHeldVertical = false;
				finalVelocityX = 0f;
				lastMouseX = worldMousePosition.x;
			}
			// inertia
			else if (finalVelocityX != 0) {
				achievementScroller.Translate(finalVelocityX*deltaTime, 0, 0);
				finalVelocityX = Mathf.Lerp(finalVelocityX, 0, deltaTime * 6 * 
					((achievementScroller.transform.localPosition.x > maxX && finalVelocityX > 0) || 
					(achievementScroller.transform.localPosition.x < minX && finalVelocityX < 0) ? 10 : 1));
				
				if (Mathf.Abs(finalVelocityX) < 0.5f) finalVelocityX = 0f;
			}
			else {
				if(achievementScroller.transform.localPosition.x > maxX) {
					achievementScroller.transform.localPosition = new Vector3(Mathf.Lerp(achievementScroller.transform.localPosition.x, maxX, deltaTime*6), achievementScroller.transform.localPosition.y, achievementScroller.transform.localPosition.z);
				}
				else if(achievementScroller.transform.localPosition.x < minX) {
					achievementScroller.transform.localPosition = new Vector3(Mathf.Lerp(achievementScroller.transform.localPosition.x, minX, deltaTime*6), achievementScroller.transform.localPosition.y, achievementScroller.transform.localPosition.z);
				}
			}
		} else {
			if(Input.GetButtonUp("Fire1")) {
				finalVelocityX = (lastVelocitiesX[0] + lastVelocitiesX[1] + lastVelocitiesX[2])/3f;
				lastVelocitiesX[0] = lastVelocitiesX[1] = lastVelocitiesX[2] = 0f;
				scrollHeldHorizontal = false;
			}
			else {
				float deltaMouseX = worldMousePosition.x - lastMouseX;
				lastMouseX = worldMousePosition.x;
				achievementScroller.Translate(deltaMouseX, 0, 0);
				
				lastVelocitiesX[0] = lastVelocitiesX[1];
				lastVelocitiesX[1] = lastVelocitiesX[2];
				lastVelocitiesX[2] = deltaMouseX / Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
			}
		}
	}

	/// <summary>
	/// Marks the player as rewarded, saves stats and the high score, then starts the fade-out that
	/// Update turns into a scene load.
	/// </summary>
	public void Continue() {
		P31Prefs.SetInt("PlayerProgress_RewardedPlayer", 1);
		PlayerData.SaveStats();
		GameController.SaveHighScore(GetTotalGoldEarned());
		
		GameController.hasSavedProgress = false;
		fading = true;
		
		
		// Sound is looked up again in case Awake found none.
		if(sound == null) {
			sound = (Sound)FindObjectOfType(typeof(Sound));
		}
		
		if(sound != null) {
			sound.FadeMusic();
		}
	}
	
	/// <summary>
	/// If achievements are already showing, a portrait that registers late is faded right away.
	/// </summary>
	public void RegisterCharacterPortrait(CharacterPortrait portrait) {
		characterPortrait = portrait;
		
		if(achievementsShowing) {
			portrait.Fade();
		}
	}
}
