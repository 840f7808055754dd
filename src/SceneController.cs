/*
 * Runs one gameplay scene in Unity, from building the level to unloading it. Update builds the
 * level in stages, one stage every few frames. It pulls shared systems from SingletonLoader and
 * moves a Loader progress bar, then sets mapInitialised and runs the forceChangeLevel and
 * forceGankLevel timers. The pause, inventory, shop and cutscene methods stop and resume the map,
 * director, projectiles and hero together, and they share the static isPaused, isShopOpen,
 * inCutscene and timeScale flags. EndLevel, or the death fade in LateUpdate, starts a teardown
 * that does one step per frame and then loads the defeat, victory or scoring scene. LateUpdate
 * also eases Time.timeScale back toward 1 on every frame.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
	/// <summary>
	/// fadingOut and fadingIn select the death fade and the restore branch of LateUpdate.
	/// finishedLevel is checked before both of them there, so it overrides them.
	/// </summary>
	private bool fadingOut = false;
	private bool fadingIn = false;
	private bool fadingInFromDeath = false;
	private bool finishedLevel = false;
	private bool finishedGame = false;
	private bool defeated = false;
	private bool revive = false;
	/// <summary>
	/// This counter has two uses. A death fade counts it up from 0 past 2, 3.1 and 3.6. EndLevel
	/// sets it to 1, and LateUpdate counts it down to 0 before the teardown starts.
	/// </summary>
	private float fadingCounter = 0f;

	/// <summary>
	/// Counts frames once the end-of-level fade has reached zero. Each value from 1 to 18 selects
	/// one teardown step in LateUpdate.
	/// </summary>
	private int fadingFinishedFrames = 0;
	
	/// <summary>
	/// Scaled seconds played while the game is not paused. Awake resets it and EndLevel reports it
	/// to Scoring.
	/// </summary>
	public static float levelTime = 0f;
	
	/// <summary>
	/// Update adds one to this each frame while loading. At delayFrames-1 (2) it updates the loader
	/// text for the next stage. At delayFrames (3) it runs that stage and resets the counter, so
	/// each stage takes three frames.
	/// </summary>
	private int delayCounter = 0;
	private int delayFrames = 3;
	/// <summary>
	/// Loading-stage flags. Both else-if chains in Update test them in the same order and run the
	/// first stage whose flag is false, so no later stage can start before the earlier ones finish.
	/// </summary>
	private bool instantiatedDirector = false;
	private bool generatedLevel = false;
	private bool spawnedProjectiles = false;
	private bool spawnedHero = false;
	private bool populatedLevel = false;
	private bool interfaceLoaded = false;
	private bool filledEffectsPools = false;
	private bool mapInitialised = false;
	private bool loadInventoryWindow = false;
	
	protected bool showStartingText;
	
	public bool forceChangeLevel = false;
	public bool forceGankLevel = false;
	/// <summary>
	/// These counters add up clamped deltaTime only while their public flag is set and the game is
	/// not paused.
	/// </summary>
	private float forceChangeLevelCounter = 0;
	private float forceKillSomethingCounter = 0;
	private float forceReplenishCounter = 0;
	private float forceGankLevelCounter = 0;
	
	/// <summary>
	/// When this is true, teardown destroys the projectiles, content, hero and all leftover
	/// objects. When it is false, they are destroyed only after a Defeated or FinalDoor exit and
	/// are otherwise kept across the scene load with DontDestroyOnLoad.
	/// </summary>
	private bool forceDestroyEverything = true;
	
	/// <summary>
	/// Set in Awake and cleared only when loading finishes or when a pause, inventory or shop
	/// closes. levelTime stops counting while it is set.
	/// </summary>
	public static bool isPaused = false;
	
	public static bool isShopOpen = false;
	
	public static bool inCutscene = false;
	
	/// <summary>
	/// Mirrors the intended Time.timeScale. LateUpdate eases any value other than 0 or 1 back
	/// toward 1 and writes it into Time.timeScale.
	/// </summary>
	public static float timeScale = 1f;
	
	protected Loader loader;
	public PrpgInterface uiInterface;
	public GameObject uiObject;
	private CameraController cameraController;
	private ProjectileController projectileController;
	private Director director;
	private ShopKeeper shopKeeper;
	private DoorType exittedDoor;
	
	protected Hero hero;
	protected AuraManager auraManager;
	protected Map map;
	private InventoryWindow inventoryWindow;
	protected LevelGenerator levelGenerator;
	private ContentController contentController;
	private EffectsController effectsController;
	private Sound sound;
	
	public LoaderText scoringLoaderText;
	public bool loadInterface = true;
	
	public GameObject[] destroyObjectsOnSceneChange;
	
	public SingletonLoader singletonLoaderPrefab;
	protected SingletonLoader singletonLoader;
	
	/// <summary>
	/// Holds the hero's position and yaw while the hero stands in the inventory window.
	/// OpenInventory writes these and CloseInventory reads them.
	/// </summary>
	private static Vector3 heroGameplayPosition = Vector3.zero;
	private static Vector3 heroInventoryPosition = Vector3.zero;
	private static float heroGameplayAngle = 0;
	
	public bool sceneIsSetup = true;

	private Vector2 touchStartPosition = Vector3.zero;
	
	private bool touchDown = false;
	private float touchStartTime = 0f;

	void Awake()
	{
		PlayerData.Synchronize();
		
		if(Application.platform != RuntimePlatform.OSXEditor &&
		   Application.platform != RuntimePlatform.WindowsPlayer)
		{
			loadInterface = true;
		}
		
		// Only the mirror is set here. LateUpdate's easing block then writes it into
		// Time.timeScale and raises it toward 1, so the scene starts slowed.
		SceneController.timeScale = 0.7f;
		
		// Stays true until the last loading stage in Update clears it, so load time is not added
		// to levelTime.
		isPaused = true;
		
		levelTime = 0f;
		
		// Stays hidden until teardown step 5 shows it during the unload.
		scoringLoaderText.gameObject.SetActiveRecursively(false);
		
		showStartingText = GameController.GetMapNumber() == 0 && GameController.GetAdventureNumber() > 0 && P31Prefs.GetInt("PlayerProgress_HasFinishedLevel", -1) > 0;
		
		showStartingText = false;
	}
	
	public void Pause()
	{
		// The guard makes repeated calls do nothing. map is used without a null check, so this
		// must not run before loading has fetched map.
		if(!isPaused)
		{
			isPaused = true;
			// The easing block in LateUpdate skips a zero scale, so time stays stopped until
			// UnPause or another SlowTimeTo call.
			SlowTimeTo(0f);
			if(director != null)
			{
				director.Pause();
			}
			Debug.Log("Pause Game ");
			
			map.DisableAllEnemies();
		}
	}
	
	public void MemoryWarning()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	public void UnPause()
	{
		if(isPaused)
		{
			isPaused = false;
			map.ReenableAllEnemies();
			if(director != null)
			{
				director.Unpause();
			}
			Debug.Log("UnPause Game ");
			// Resumes at a quarter of normal speed, and LateUpdate adds clamped deltaTime each
			// frame until the scale reaches 1. deltaTime is itself scaled: at 60 fps the first
			// step adds about 0.25/60 ≈ 0.004, and the steps grow as speed recovers.
			SlowTimeTo(0.25f);
		}
	}
	
	public void ToggleInventory()
	{
		// The window's own active state serves as the open or closed flag, so SetInventoryWindow
		// must have supplied a window.
		if(inventoryWindow.gameObject.active)
		{
			CloseInventory();
		}
		else
		{
			OpenInventory();
		}
	}
	
	public bool OpenInventory()
	{
		// A dead hero cannot open the inventory. The false return lets the caller know nothing
		// changed.
		if(hero.health > 0)
		{
			PrpgHud.neverOpenedInventory = false;
			
			Debug.Log("Open Inventory  ");
			
			// Gameplay is frozen by stopping projectiles and enemies and disabling the director
			// object. Time scale is left as it is.
			cameraController.SetInactive();
			projectileController.StopAllProjectiles();
			map.StopAllEnemies();
			director.Pause();
			
			director.gameObject.active = false;
			
			// The pose is saved before the hero is moved to the window's display spot and turned
			// to face 180 degrees. Only the yaw of the rotation is kept.
			heroGameplayPosition = hero.transform.position;
			heroGameplayAngle = hero.transform.eulerAngles.y;
			hero.transform.position = inventoryWindow.GetInventoryHeroPosition();
			
			hero.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			hero.Stop();
			hero.SetInventory(true);
			hero.CancelProjectile();
			// Move and Attack are called with false and zero values, so no held input carries into
			// the inventory.
			hero.Move(false, 0f, 0f);
			hero.Attack(false, 0f, 0f);
			
			inventoryWindow.Restart();
			
			hero.CalculateGear();
			
			map.FadedColor();
			
			isPaused = true;
			
			return true;
		}
		
		return false;
	}
	
	public void CloseInventory()
	{
		// Must follow OpenInventory, because the restored pose comes from statics that only
		// OpenInventory writes. Nothing here checks that the inventory is open.
		Debug.Log("Close Inventory  ");
		projectileController.ResumeAllProjectiles();
		map.ResumeAllEnemies();
		
		director.gameObject.active = true;
		
		director.Unpause();
		hero.GearHasChanged();
		
		cameraController.Reactivate();
		
		hero.gameObject.SetActiveRecursively(true);
		hero.transform.position = heroGameplayPosition;
		hero.transform.eulerAngles = new Vector3(0f, heroGameplayAngle, 0f);
		hero.Stop();
		hero.SetInventory(false);
		
		inventoryWindow.gameObject.SetActiveRecursively(false);
		
		map.UnFadedColor();
		
		// The aura manager is pointed back at the hero after the hero has been reactivated and
		// repositioned.
		auraManager.ChangeHeroTransform(hero.transform);
		
		isPaused = false;
		isShopOpen = false;
		
		hero.CheckForAnkh();
		
		// Saves chests, inventory and progress on every close. It then unloads unused assets and
		// collects garbage before the camera fades back in.
		LevelGenerator.SaveChestsOpen();
		hero.SaveInventory();
		hero.SaveProgress();
		GameController.SaveProgress();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		cameraController.FadeOutFromBlack();
		
		// Resumes at 0.2 speed, and LateUpdate eases it back up to 1.
		SlowTimeTo(0.2f);
	}
	
	public bool OpenShop()
	{
		
		// Uses the same health gate as OpenInventory.
		if(hero.health > 0)
		{
			projectileController.StopAllProjectiles();
			map.StopAllEnemies();
			
			// Unlike the inventory, the shop deactivates the swarms and hides the whole hero
			// object instead of moving it.
			director.DeactivateSwarms();
			
			director.gameObject.active = false;
			
			hero.gameObject.SetActiveRecursively(false);
			
			map.FadedColor();
			hero.CancelProjectile();
			hero.Move(false, 0f, 0f);
			hero.Attack(false, 0f, 0f);
			
			isPaused = true;
			isShopOpen = true;
			
			hero.GetInventory().NewDescriptions();
			shopKeeper.NewDescriptions();
			
			return true;
		}
		
		return false;
	}
	
	public void CloseShop()
	{
		projectileController.ResumeAllProjectiles();
		map.ResumeAllEnemies();
		
		director.gameObject.active = true;
		
		director.Unpause();

		hero.gameObject.SetActiveRecursively(true);
		
		map.UnFadedColor();
		
		hero.GearHasChanged();
		hero.Stop();
		
		isPaused = false;
		isShopOpen = false;
		
		// Descriptions are refreshed again after shopping, on both the hero's inventory and the
		// shopkeeper.
		hero.GetInventory().NewDescriptions();
		shopKeeper.NewDescriptions();
		
		hero.CheckForAnkh();
		map.ResetMinDeaths();
		
		// Spent gold is registered before the saves below.
		Inventory.RegisterSpentGold();
		
		LevelGenerator.SaveChestsOpen();
		hero.SaveInventory();
		hero.SaveProgress();
		GameController.SaveProgress();
		
		// The shopKeeper found during loading may be null. It is looked up again here, and stock
		// saving is skipped if none is found.
		if(shopKeeper == null) shopKeeper = ShopKeeper.GetShopKeeper();
		
		if(shopKeeper != null)
			shopKeeper.SaveStock();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		cameraController.FadeOutFromBlack();
		
		SlowTimeTo(0.2f);
	}
	
	public bool IsInCutscene()
	{
		return inCutscene;
	}
	
	public void StartCutscene(float focusTime, float transitionTime, Transform bossTransform)
	{
		// Does nothing while a cutscene is already running. Enemies idle for focusTime plus 1.2
		// times transitionTime: for example, a focus of 3 and a transition of 1 gives 4.2 seconds.
		if(!inCutscene)
		{
			hero.CancelProjectile();
			map.StartEnemiesIdle(focusTime+transitionTime*1.2f);
			inCutscene = true;
			cameraController.FocusOn(bossTransform, transitionTime, focusTime);
			// The interface references may still be empty if the interface scene finished loading
			// after LoadGameplayInterface searched for it, so they are looked up again here.
			// HideHUD below assumes the search found one.
			if(uiObject == null || uiInterface == null)
			{
				uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
				if(uiInterface != null)
				{
					uiObject = uiInterface.gameObject;
				}
			}
			
			uiInterface.HideHUD();
		}
	}
	
	public void StopCutscene()
	{
		// Runs without a guard and undoes StartCutscene: enemies leave idle and the HUD returns.
		inCutscene = false;
		map.StopEnemiesIdle();
		uiInterface.ShowHUD();
	}
	
	public void TransitionOutOfCutscne()
	{
		if(inCutscene)
		{
			// Only moves the camera back to the hero, with a 1.7 transition and a 3 focus time.
			// inCutscene stays true until StopCutscene is called.
			cameraController.FocusOn(hero.transform, 1.7f, 3f);
		}
	}
	
	public void SlowTime (float timeAmount)
	{
		// Multiplies the live scale but stores the factor itself as the mirror. For example, with
		// a live scale of 0.5, SlowTime(0.5) gives a live 0.25 and a mirror of 0.5. The next
		// LateUpdate then writes the eased mirror back into Time.timeScale.
		Time.timeScale *= timeAmount;
		timeScale = timeAmount;
	}
	
	public static void SlowTimeTo (float timeAmount)
	{
		// Sets the live scale and the mirror together, so easing starts from exactly this value.
		Time.timeScale = timeScale = timeAmount;
	}
	
	public static void ResetTime()
	{
		Time.timeScale = 1f;
		timeScale = 1f;
	}
	
	public void TryRegisterHero(Hero h)
	{
		// The first hero registered wins, and later calls are ignored.
		if(hero == null)
		{
			hero = h;
			Debug.Log("Registerd Hero ");
		}
	}
	
	public void SetInventoryWindow (InventoryWindow iW)
	{
		inventoryWindow = iW;
	}
	
	public void LoadGameplayInterface ()
	{
		// The flag is set first, so Update's loading chain moves on whether or not an interface
		// gets loaded.
		interfaceLoaded = true;
		if(FindObjectOfType(typeof(PrpgInterface)) == null)
     	{
			if(loadInterface)
			{
				// Settings are loaded before reading advancedControls, which chooses between the
				// standard and advanced interface scenes.
				PrpgHud.LoadSettings();
				
				if(!PrpgHud.advancedControls)
				{
					Application.LoadLevelAdditive (Platform.InterfaceScene);
				}
				else
				{
					Application.LoadLevelAdditive (Platform.InterfaceAdvancedScene);
				}
			}
			else
			{
				Debug.LogError("Don't Load Interface ");
			}
			
			// A search right after LoadLevelAdditive may find nothing, because Unity completes
			// that load later. RegisterUIObject and StartCutscene can fill in these references
			// afterwards.
			uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
			if(uiInterface != null)
			{
				uiObject = uiInterface.gameObject;
			}
		}
		else
		{
			uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
			if(uiInterface != null)
			{
				uiObject = uiInterface.gameObject;
			}
		}
		
	}
	
	protected void LoadInventoryWindow ()
	{
		// The flag is set first. Level types other than Crypt, Dungeon and Tundra load no window.
		loadInventoryWindow = true;
		
		if(loadInterface)
		{
			
			if(levelGenerator.GetLevelType() == LevelType.Crypt)
			{
				Application.LoadLevelAdditive ("InventoryWindow_Crypt");
			}
			else if(levelGenerator.GetLevelType() == LevelType.Dungeon)
			{
				Application.LoadLevelAdditive ("InventoryWindow_Dungeon");
			}
			else if(levelGenerator.GetLevelType() == LevelType.Tundra)
			{
				Application.LoadLevelAdditive ("InventoryWindow_Tundra");
			}
		}
	}
	
	public void RegisterUIObject (GameObject gM)
	{
		uiObject = gM;
		// Takes the object as given, but finds the PrpgInterface component by searching the scene.
		uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
	}

	public void ContinueSceneBuild()
	{
		// Restarts the wait before the next loading stage. After the -60 set by level generation,
		// for example, this cuts the wait to three frames.
		delayCounter = 0;
	}
	
	void Update ()
	{
		// Loading runs while mapInitialised is false. Afterwards the else branch runs the gameplay
		// timers.
		if(!mapInitialised)
		{
			delayCounter++;
			
			// Text pass: it follows the same flag chain as the work pass below, so it announces
			// the stage that will run on the next frame. Progress rises from 0.15 to 1.
			if(delayCounter == delayFrames-1)
			{
				if(!spawnedProjectiles)
				{
					loader = FindObjectOfType (typeof(Loader)) as Loader;
					
					if(loader != null)
					{
						loader.SetProgressText(Language.Get ("BEGINNING ADVENTURE"));
						loader.SetProgress (0.15f);
					}
					
					if(singletonLoaderPrefab != null)
					{
						// The SingletonLoader instance is created here, one frame before the first
						// work stage reads from SingletonLoader.
						singletonLoader = Instantiate(singletonLoaderPrefab) as SingletonLoader;
					}
				}
				else if(!spawnedHero)
				{
					map = SingletonLoader.GetMap ();
					effectsController = SingletonLoader.GetEffectsController ();
					levelGenerator = SingletonLoader.GetLevelGenerator ();
					contentController = SingletonLoader.GetContentController ();
					cameraController = FindObjectOfType (typeof(CameraController)) as CameraController;
					auraManager = FindObjectOfType (typeof(AuraManager)) as AuraManager;
					sound = SingletonLoader.GetSound ();

					
					Resources.UnloadUnusedAssets();
					// A forced full collection runs after all the shared references have been
					// gathered.
					System.GC.Collect(3, System.GCCollectionMode.Forced);
					
					if(loader != null)
					{
						loader.SetProgress (0.25f);
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("CHOOSING HERO"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("ESTABLISHING THEME"));
						}
					}
				}
				else if(!instantiatedDirector)
				{
					director = SingletonLoader.GetDirector ();
					
					if(loader != null)
					{
						loader.SetProgress (0.33f);
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("WRITING STORY"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("GATHERING INFORMATION"));
						}
					}
				}
				else if(!generatedLevel)
				{
					if(loader != null)
					{
						
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("BUILDING DUNGEON"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("CONSTRUCTING PASSAGES"));
						}
						loader.SetProgress (0.36f);
					}
					Debug.Log ("BUILDING DUNGEON");
					
					Resources.UnloadUnusedAssets();
				}
				else if(!populatedLevel)
				{
					if(loader != null)
					{
						
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("FILLING IT WITH MONSTERS"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("BREEDING CREATURES"));
						}
						loader.SetProgress (0.6f);
					}
					Debug.Log ("HAS BUILT DUNGEON");
					
					Resources.UnloadUnusedAssets();
				}
				else if(!filledEffectsPools)
				{
					if(loader != null)
					{
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("SUMMONING MYSTICAL ENERGY"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("CHARGING ELEMENTS"));
						}
						loader.SetProgress(0.65f);
					}
				}
				else if(!loadInventoryWindow)
				{
					if(loader != null)
					{
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("SCATTERING LOOT"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("COUNTING GOLD"));
						}
						loader.SetProgress(0.7f);
					}
				}
				else if(!interfaceLoaded)
				{
					if(loader != null)
					{
						if(Random.value > 0.5f)
						{
							loader.SetProgressText(Language.Get ("EQUIPPING GEAR"));
						}
						else
						{
							loader.SetProgressText(Language.Get ("GETTING READY"));
						}
						loader.SetProgress(0.8f);
					}
				}
				else
				{
					if(loader != null)
					{
						loader.SetProgressText(Language.Get ("GO NOW"));
						loader.SetProgress(1f);
					}
					Debug.Log(" finished  ");
				}
			}
			
			// Work pass: runs one stage, then resets the counter for the next three-frame wait.
			if(delayCounter >= delayFrames)
			{
				delayCounter = 0;
				if(!spawnedProjectiles)
				{
					
					projectileController = SingletonLoader.GetProjectileController ();
					
					if(projectileController == null)
					{
						// If no singleton supplies a projectile controller, a hero-specific scene
						// is loaded additively. The populatedLevel stage fetches the controller
						// again later.
						Application.LoadLevelAdditive ("ProjectileController_"+Map.heroType);
					}
					
					spawnedProjectiles = true;
				}
				else if(!spawnedHero)
				{
					director = SingletonLoader.GetDirector ();
					
					
					if(director == null)
					{
						// If no director exists one is loaded here, and the instantiatedDirector
						// stage fetches it again.
						Director.LoadDirector ();
					}
					
					Debug.Log("Spawn Hero");
					
					if(map != null)
					{
						map = SingletonLoader.GetMap ();
					}
					
					map.SpawnHero();
					
					spawnedHero = true;
					
					Debug.Log("Spawned Hero");
					
				}
				else if(!instantiatedDirector)
				{
					Debug.Log("Director Initialize");
					
					// The director is set up before CollectItems and InstantiateDirector and
					// initialised after them. If there is no director, an error is logged and
					// loading continues.
					director = SingletonLoader.GetDirector ();
					if(director != null)
					{
						director.Setup();
					}
					
					Debug.Log("Collect");
					
					map.CollectItems();
					
					instantiatedDirector = true;
					
					map.InstantiateDirector();
					
					if(director != null)
					{
						director.Initialise();
					}
					else
					{
						Debug.LogError(" WARNING THERE IS NO DIRECTOR FOR LEVEL "+Application.loadedLevelName+" DIRECTOR SHOULD BE "+Director.nextDirector);
					}
					
					// The hero reference is taken from SingletonLoader only after SpawnHero has
					// run in the previous stage.
					hero = SingletonLoader.GetHero ();
					StoryController.Setup();
				}
				else if(!generatedLevel)
				{
					Debug.Log("Generate Level");
					map.GenerateLevel();
					
					map.FinishHeroSetup();
					
					generatedLevel = true;
					
					map.StopAllEnemies();
					
					// A negative counter delays the next stage: from -60 the text shows after 62
					// frames and population runs after 63. ContinueSceneBuild can shorten this
					// wait.
					delayCounter = -60;
				}
				else if(!populatedLevel)
				{
					Debug.Log("Hero Initialize");
					projectileController = SingletonLoader.GetProjectileController ();
					
					if(projectileController != null)
					{
						hero.RegisterProjectileController(projectileController);
						projectileController.Activate();
					}
					
					map.AssignTrapProjectile();
					// Trap projectiles are assigned and the hero placed before hero.Initialise.
					// CombineLevel runs last in this stage.
					map.PlaceHero();
					
					shopKeeper = FindObjectOfType(typeof(ShopKeeper))as ShopKeeper;
					
					if(hero != null)
					{
						hero.Initialise ();
					}
					
					levelGenerator.CombineLevel ();
					
					populatedLevel = true;
				}
				else if(!filledEffectsPools)
				{
					// Static content is cleared before the effects pools are filled. The pools are
					// filled only if an effects controller was fetched.
					contentController.ClearEverythingStatic();
					
					Debug.Log("Fill pools");
					
					Resources.UnloadUnusedAssets();
					
					if(effectsController != null)
					{
						map.FillEffectsPools();
					}
					
					filledEffectsPools = true;
				}
				else if (!loadInventoryWindow)
				{
					Debug.Log("Load Inventory Window");
					// LoadInventoryWindow sets its own flag, so this stage runs once.
					LoadInventoryWindow();
					
					StoryController sC = FindObjectOfType(typeof(StoryController)) as StoryController;
					
					if(sC != null)
					{
						sC.SetupKnights();
					}
				}
				else if(!interfaceLoaded)
				{
					Debug.Log("Load Interface");
					if(hero != null)
					{
						// The aura manager is detached from its parent and pointed at the hero.
						auraManager.transform.parent = null;
						auraManager.ChangeHeroTransform(hero.transform);
					}
					
					// With no hero, or with loadInterface off, the flag is set directly so the
					// loading chain can still finish.
					if(hero != null && loadInterface)
					{
						LoadGameplayInterface ();
					}
					else
					{
						interfaceLoaded = true;
					}
					
					if(hero != null)
					{
						hero.Activate();
					}
					
					map.ForceHeroLevel();
					
					// Resumes the enemies that were stopped right after level generation.
					map.ResumeAllEnemies();
					
				}
				else
				{
					Debug.Log ("Director Activate");
					
					// Final stage: it activates the director, resumes the loader and sets
					// mapInitialised to end loading. Clearing isPaused starts levelTime, and
					// FadeToAlive sets fadingIn for LateUpdate to handle.
					director.Activate ();
					
					if(loader != null)
					{
						loader.ResumeGame ();
					}
					
					mapInitialised = true;
					isPaused = false;
					
					cameraController.Enable();
					cameraController.FadeOut();
					
					CroppingBars.Disable();
					
					PrpgInterface prpgInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
					
					if(prpgInterface != null)
					{
						prpgInterface.ShowHUD();
					}
					
					if(hero != null)
					{
						hero.BeginLevel();
					}
					
					FadeToAlive();
					
					// sound is fetched again if it is still missing, before FadeInMusic uses it.
					if(sound == null) sound = SingletonLoader.GetSound ();
					
					sound.FadeInMusic();
					
					System.GC.Collect();
					
					Debug.Log ("Finished Loading mapInitialised == "+mapInitialised);
				}
			}
		}
		else
		{
			if(forceChangeLevel && !isPaused)
			{
				// Each frame adds at most 0.0334, so passing 55.5 takes at least 1662 frames. The
				// flag is cleared first so the level ends once. The exit uses ContinueDoor when
				// the exit room has one, otherwise FinalDoor.
				forceChangeLevelCounter += Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
				if(forceChangeLevelCounter > 55.5f)
				{
					forceChangeLevel = false;
					if(LevelGenerator.exitRoomDoorType == DoorType.ContinueDoor)
					{
						EndLevel(DoorType.ContinueDoor);
					}
					else
					{
						EndLevel(DoorType.FinalDoor);
					}
				}
			}
			
			if(forceGankLevel && !isPaused)
			{
				// Runs only when the hero, map, projectile controller and director all exist. The
				// hero's health is reset to 330 every frame.
				if(hero != null && map != null && projectileController != null && director != null)
				{
					if(hero != null)
					{
						hero.health = 330;
						hero.maxHealth = 330;
					}
					// At 60 fps and normal speed, deltaTime is about 0.0167, below both caps. That
					// gives a kill about every 2 seconds and a reinforcement every 14 seconds. The
					// first all-swarm attack comes after 1 second, then every 8 seconds, because
					// the counter restarts at -7 and must climb past 1.
					forceGankLevelCounter += Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
					forceKillSomethingCounter += Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
					if(forceKillSomethingCounter > 2)
					{
						forceKillSomethingCounter = 0;
						map.KillSomething();
						
						if(Map.heroType == HeroType.DarkRanger)
						{
							// Random.Range with ints excludes the upper bound, so 0 to 2 picks one
							// of three projectiles, fired from the hero at a random angle. Other
							// hero types only kill.
							switch(Random.Range(0, 3))
							{
								case 0:
									projectileController.SpawnProjectile (ProjectileType.Arrow, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
								case 1:
									projectileController.SpawnProjectile (ProjectileType.ArrowMighty, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
								case 2:
									projectileController.SpawnProjectile (ProjectileType.ArrowSavage, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
							}
						}
						else if(Map.heroType == HeroType.BattleMage)
						{
							switch(Random.Range(0, 3))
							{
								case 0:
									projectileController.SpawnProjectile (ProjectileType.Fireball, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
								case 1:
									projectileController.SpawnProjectile (ProjectileType.Lightning, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
								case 2:
									projectileController.SpawnProjectile (ProjectileType.IceShard, new ProjectileInfo(), new DamageObject(4,4,4,4,9,1,0, 1f, 0.6f, 1f, 1, 1, 1, true), hero.transform, hero.transform.position, Random.value*360f, true, 1);
									break;
							}
						}
						
					}
					forceReplenishCounter += Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
					if(forceReplenishCounter > 14)
					{
						forceReplenishCounter = 0;
						director.ReinforceSwarms();
					}
					if(forceGankLevelCounter > 1)
					{
						director.AllSwarmsAttack();
						forceGankLevelCounter = -7;
					}
				}
			}
			
			GameController.CheckScreenOrientation ();
		}
		
		if(!isPaused)
		{
			levelTime += Time.deltaTime;
		}
	}
	
	public void HideInterface()
	{
		PrpgInterface uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
		if(uiInterface != null) uiInterface.enabled = false;
		
		InterfaceRoot interfaceRoot = FindObjectOfType(typeof(InterfaceRoot)) as InterfaceRoot;
		if(interfaceRoot != null) interfaceRoot.enabled = false;

		
		// The uiInterface used here is a local variable that hides the field. The field uiObject
		// is filled from it only if uiObject is empty.
		if(uiObject == null && uiInterface != null)
		{
			uiObject = uiInterface.gameObject;
		}
		
		if(uiObject != null)
		{	
			// SetActiveRecursively(false) deactivates the root and its children. Setting active to
			// true then reactivates only the root, so the children stay hidden.
			uiObject.SetActiveRecursively(false);
			uiObject.active = true;
		}
	}
	
	public void ReactivateInterface()
	{
		// Assumes both the interface and the interface root exist, since neither is null-checked.
		PrpgInterface uiInterface = FindObjectOfType(typeof(PrpgInterface)) as PrpgInterface;
		
		uiInterface.enabled = true;
		
		InterfaceRoot interfaceRoot = FindObjectOfType(typeof(InterfaceRoot)) as InterfaceRoot;
		interfaceRoot.enabled = true;
		
		uiInterface.ShowHUD();
	}
	
	public void FailedLevel()
	{
		Debug.Log ("Defeated by Level ");
		EndLevel(DoorType.Defeated);
	}
	
	public void EndLevel(DoorType doorType)
	{
		Debug.Log ("End Level "+doorType);
		
		// Only the first call acts, because finishedLevel is set later in this same call.
		if (!finishedLevel)
		{
			// FinalDoor marks a finished game and calls AdventureCompleted. Defeated sets defeated
			// and writes -1. Any other door counts as a finished level. These flags choose the
			// Scoring call at teardown step 1 and the scene loaded at step 18.
			if (doorType == DoorType.FinalDoor) 
			{
				P31Prefs.SetInt("PlayerProgress_HasFinishedLevel", 1);
				
				finishedGame = true;	
				
				P31Prefs.SetInt("PlayerProgress_EnjoyedLevel", 1);
			}
			else if(doorType == DoorType.Defeated)
			{
				defeated = true;
				P31Prefs.SetInt("PlayerProgress_HasFinishedLevel", -1);
			}
			else
			{
				finishedGame = false;
				
				GameController.SetHasFinishedLevel ();
			}
			
			hero.SaveInventory();
			hero.SaveProgress();
			
			Scoring.RegisterLevelTime(levelTime);
			
			director.DeactivateSwarms();
			
			ShopKeeper.HasSavedItems = false;
			
			HideInterface();
			
			exittedDoor = doorType;
			
			if(doorType == DoorType.FinalDoor)
			{
				GameController.AdventureCompleted();
			}
			
			sound.FadeMusic();
			
			fadingFinishedFrames = 0;
			
			finishedLevel = true;
			if(hero != null) hero.enabled = false;
			// The mirror is set to 0.1 and copied into Time.timeScale. fadingCounter starts at 1,
			// and LateUpdate counts it down before the teardown frames begin.
			timeScale = 0.1f;
			
			map.DisableAllEnemies();
			
			Time.timeScale = timeScale;
			
			fadingOut = true;
			fadingCounter = 1f;
			
			cameraController.FinishLevel();
		}
	}
	
	public void FadeToRevive()
	{
		// Starts the death fade from 0. revive decides what happens when the counter passes 3.6.
		// uiInterface must be set.
		fadingOut = true;
		fadingIn = false;
		fadingCounter = 0f;
		revive = true;
		
		uiInterface.HideHUD ();
	}
	
	public void FadeToDeath()
	{
		fadingOut = true;
		fadingIn = false;
		fadingCounter = 0f;
		revive = false;
		
		uiInterface.HideHUD ();
	}
	
	public void FadeToAlive()
	{
		// LateUpdate picks up fadingIn on its next run and restores the scene.
		fadingOut = false;
		fadingIn = true;
		
		fadingCounter = 1f;
	}
	
	void LateUpdate()
	{
		// Capping the step at 0.066 keeps one slow frame from making the fades or the easing jump.
		float dT = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		
		// Checked before fadingIn and fadingOut, so a level end overrides a death fade that is
		// still running.
		if(finishedLevel)
		{
			if(XperiaControlTips.instance != null)
				XperiaControlTips.instance.HideAllTips();
			
			if(map != null)
			{
				map.AdjustAmbientColor(Color.black, dT*10);
			}
			// Each frame pushes the scale down by 20 times dT into the range 0.05 to 0.8. The
			// easing block then adds dT, so at the floor the value written is 0.05 plus dT.
			timeScale = Mathf.Clamp(timeScale-dT*20, 0.05f, 0.8f);
			Time.timeScale = timeScale;
			
			if(fadingCounter > 0)
			{
				// The step is at least 0.0333 whatever the slowed deltaTime is. Starting from 1,
				// the fade therefore lasts at most 31 frames: 30 steps leave 0.001.
				fadingCounter -= Mathf.Clamp(Time.deltaTime, 0.0333f, 0.066f);
				
				if(hero != null)
				{
					hero.Disable ();
				}
			}
			else if(fadingCounter <= 0)
			{
				// One teardown step runs per frame, which spreads the cost of destroying and
				// collecting. Counts with no branch do nothing.
				fadingFinishedFrames++;
				
				if(fadingFinishedFrames == 1)
				{
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
					
					// A defeat registers nothing with Scoring, a finished game registers the game
					// end, and any other exit registers the door used.
					if(defeated)
					{
					}
					else if(finishedGame)
					{
						Scoring.RegisterGameEnd();
					}
					else
					{
						Scoring.RegisterEndLevel(exittedDoor);
					}
					
					Debug.Log ("Clear Enemies");
					
					map.DestroyArrays();
					
					Resources.UnloadUnusedAssets();
				}
				else if(fadingFinishedFrames == 2)
				{
					System.GC.Collect(100, System.GCCollectionMode.Forced);
				}
				else if(fadingFinishedFrames == 3)
				{
					Debug.Log ("Destroy Director ? ");
					
					director.DestroyEverything();
					
					if(hero != null) hero.enabled = false;
					
					Debug.Log ("Destroyed Director ");
				}
				else if(fadingFinishedFrames == 4)
				{
					Interface.ClearDelegates();
					
					Debug.Log ("Destroy Interface ");
					
					if(forceDestroyEverything || exittedDoor == DoorType.Defeated || exittedDoor == DoorType.FinalDoor)
					{
						if(uiObject != null)
						{
							Destroy(uiObject);
						}
					}
					else
					{
						if(uiObject != null)
						{
							Destroy(uiObject);
						}
					}
					
					if(Platform.isDemo)
					{
						OpenClikPlugin.Hide ();
					}
					
					Debug.Log ("Destroyed Interface ");
					
					StoryController sC = FindObjectOfType(typeof(StoryController))as StoryController;
					
					if(sC != null)
					{
						sC.DestroySelf();
					}
					
					uiInterface = null;
					
					uiObject = null;
					
				}
				else if(fadingFinishedFrames == 5)
				{
					Debug.Log ("Destroy Camera ");
					
					cameraController.DestroyFade();
					scoringLoaderText.SetActive();
				}
				else if(fadingFinishedFrames == 6)
				{
					Debug.Log ("Destroy Projectiles ");
					
					// Unless everything is being destroyed, the projectile controller is kept
					// across the load after its map projectiles are cleared.
					if(forceDestroyEverything || exittedDoor == DoorType.Defeated || exittedDoor == DoorType.FinalDoor)
					{
						projectileController.DestroySelf();
					}
					else
					{
						projectileController.DestroyMapProjectiles();
						DontDestroyOnLoad(projectileController.gameObject);
						DontDestroyOnLoad(projectileController);
					}
				}
				else if(fadingFinishedFrames == 7)
				{
					Debug.Log ("Destroy Pickupables ");
					map.DestroyPickupables();
				}
				else if(fadingFinishedFrames == 8)
				{
					Debug.Log ("Destroy Level ");
					levelGenerator.DestroyLevel();
				}
				else if(fadingFinishedFrames == 9)
				{
					Debug.Log ("Destroy Effects ");
					if(effectsController != null)
					{
						effectsController.DestroySelf();
						effectsController = null;
					}
					
					// The loader instance is destroyed and SingletonLoader's registry cleared.
					// Later steps use only the references cached in fields.
					if(singletonLoader != null) singletonLoader.DestroySelf ();
					
					SingletonLoader.Clear ();
					
					effectsController = null;
						
					Resources.UnloadUnusedAssets();
				}
				else if(fadingFinishedFrames == 10)
				{
					hero.ClearInventory();
					
					if(forceDestroyEverything || exittedDoor == DoorType.Defeated || exittedDoor == DoorType.FinalDoor)
					{
						if(contentController != null)
						{
							contentController.DestroySelf ();
							contentController = null;
						}
					}
					else
					{
						DontDestroyOnLoad(contentController.gameObject);
						DontDestroyOnLoad(contentController);
					}
					
					contentController = null;
				}
				else if(fadingFinishedFrames == 11)
				{
					Debug.Log ("Destroy Sound ");
					sound.DestroySelf();
				}
				else if(fadingFinishedFrames == 12)
				{
					System.GC.Collect();
				}
				else if(fadingFinishedFrames == 13)
				{
					Debug.Log ("Destroy Hero ");
					cameraController.Disable();
					
					
					
					// The hero is either destroyed or disabled and kept across the load. Either
					// way the field is then cleared, so later steps must not use hero.
					if(forceDestroyEverything || exittedDoor == DoorType.Defeated || exittedDoor == DoorType.FinalDoor)
					{
						if(hero != null) hero.DestroySelf ();
					}
					else
					{
						if(hero != null)
						{
							hero.enabled = false;
							DontDestroyOnLoad(hero.gameObject);
						}
					}
					
					hero = null;
					
					if(auraManager != null)
					{
						LevelGenerator.DestroyObjectCompletely(auraManager.transform);
					}
					
					if(inventoryWindow != null)
					{
						inventoryWindow.DestroySelf();
					}
					
					// Objects listed in the inspector are destroyed with the level, and null
					// entries are skipped.
					if(destroyObjectsOnSceneChange != null)
					{
						for(int i=0;i<destroyObjectsOnSceneChange.Length;i++)
						{
							if(destroyObjectsOnSceneChange[i] != null)
								LevelGenerator.DestroyObjectCompletely (destroyObjectsOnSceneChange[i].transform);
						}
					}
					
					map.DestroyTiles();
					map.DestroySelf ();
					map = null;
				}
				
				else if(fadingFinishedFrames == 14)
				{
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				else if(fadingFinishedFrames == 15)
				{
					// Destroys every texture, audio clip, animation clip, mesh, material and game
					// object found, with some exceptions. It keeps the scoring loader text's
					// texture, mesh, material and object, this controller's object, the camera's
					// object, and meshes, materials or objects whose names contain "Cropping
					// Bars". Keeping this object lets LateUpdate reach step 18, where the camera
					// is destroyed. Each material's texture is cleared before the material is
					// destroyed.
					if(forceDestroyEverything || exittedDoor == DoorType.Defeated || exittedDoor == DoorType.FinalDoor)
					{
					
						GameObject[] allG = FindObjectsOfType(typeof(GameObject)) as GameObject[];
						Material[] allM = FindObjectsOfType(typeof(Material)) as Material[];
						Mesh[] allMesh = FindObjectsOfType(typeof(Mesh)) as Mesh[];
						Texture2D scoreLoaderUI = scoringLoaderText.GetTexture ();
						Texture2D[] allTexture = FindObjectsOfType(typeof(Texture2D)) as Texture2D[];
						
						foreach(Texture2D t in allTexture)
						{
							if(t != scoreLoaderUI)
							{
								Destroy (t);
							}
						}
						
						allTexture = null;
						scoreLoaderUI = null;
						
						AudioClip[] audioClips = FindObjectsOfType(typeof(AudioClip)) as AudioClip[];
						for(int i=0;i<audioClips.Length;i++)
						{
							Destroy(audioClips[i]);
						}
						audioClips = null;
						
						AnimationClip[] animationClips = FindObjectsOfType(typeof(AnimationClip)) as AnimationClip[];
						for(int i=0;i<animationClips.Length;i++)
						{
							Destroy(animationClips[i]);
						}
						animationClips = null;
						
						Mesh uiMesh = scoringLoaderText.GetMesh();
						for(int i=0;i<allMesh.Length;i++)
						{
							if(allMesh[i] != uiMesh && !allMesh[i].name.Contains ("Cropping Bars"))
							{
								Destroy (allMesh[i]);
							}
						}
						
						Material uiMaterial = scoringLoaderText.GetMaterial();
						for(int i=0;i<allM.Length;i++)
						{
							if(allM[i] != uiMaterial && !allM[i].name.Contains ("Cropping Bars"))
							{
								allM[i].mainTexture = null;
								Destroy (allM[i]);
							}
						}
						
						for(int i=0;i<allG.Length;i++)
						{
							if(cameraController != null)
							{
								if(allG[i] != gameObject &&
									allG[i] != scoringLoaderText.gameObject &&
									allG[i] != cameraController.gameObject &&
								   !allG[i].name.Contains ("Cropping Bars"))
								{
									Destroy (allG[i]);
								}
							}
							else
							{
								if(allG[i] != gameObject &&
									allG[i] != scoringLoaderText.gameObject &&
								   !allG[i].name.Contains ("Cropping Bars"))
								{
									Destroy (allG[i]);
								}
							}
						}
					}
				}
				else if(fadingFinishedFrames == 17)
				{					
					Resources.UnloadUnusedAssets();
					Object[] allObjects = FindObjectsOfType(typeof(Object));
					
					Debug.Log(allObjects.Length+" objects found at end.");
				}
				else if(fadingFinishedFrames == 18)
				{
					Debug.Log ("Finished Unloading "+Application.loadedLevelName);
					// Time is restored to 1 before loading the defeat, victory or scoring scene,
					// chosen by the flags EndLevel set.
					timeScale = 1f;
					Time.timeScale = timeScale;
					
					cameraController.DestroySelf();
					
					if(defeated)
					{
						GameController.LoadDefeatLevel ();
					}
					else if(finishedGame)
					{
						GameController.LoadVictoryLevel();
					}
					else
					{
						GameController.LoadScoringLevel(exittedDoor);
					}
				}
			}
		}
		else if(fadingIn)
		{
			// Without starting text, the scene is restored in a single frame. fadingInFromDeath
			// picks the death camera fade and an extra unload and collection.
			if(showStartingText == false)
			{
				map.FadeFromStart();
				
				fadingIn = false;
				fadingOut = false;
				
				map.UnFadedColor();
				
				uiInterface.ShowHUD();
				
				if(fadingInFromDeath)
				{
					cameraController.FadeOutFromDeath();
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				else
					cameraController.FadeOut();
			}
			else
			{
				// With starting text, the game is paused and the HUD is replaced by the story
				// screen. fadingIn stays set.
				if(!isPaused)
				{
					Pause();
				}
				
				uiInterface.HideHUD ();
				
				uiInterface.ShowStoryScreen ("IT WAS IMPOSSIBLE TO TAKE ANY GEAR UPON THIS PERILOUS JOURNEY.\n\nBUT YOU WILL FIND ALL THE WEAPONRY THAT YOU HAVE TRAINED IN STREWN ABOUT THIS QUEST.\n\nGOOD LUCK!");
			}
		}
		else if(fadingOut)
		{
			map.AdjustAmbientColor (Color.black, dT*2.5f);
			
			// The fade has three phases. From 0 to 2 it only darkens the ambient light, which
			// takes at least 31 frames at the 0.066 cap. From 2 to 3.1 it slows time toward 0.5.
			// From 3.1 to 3.6 it slows faster toward 0.3.
			if(fadingCounter < 2f)
			{
				fadingCounter += dT;
			}
			else if(fadingCounter < 3.1f)
			{
				fadingCounter += dT;
				timeScale = Mathf.Clamp(timeScale-dT, 0.5f, 1f);
				Time.timeScale = timeScale;
				
				// When the counter crosses 3.1, a revive shows its notification and the camera
				// fades in.
				if(fadingCounter >= 3.1f)
				{
					if(revive)
					{
						Interface.ShowNotification (NotificationType.Alert, Language.Get("NOTIFICATION ADVENTUREDOESNTEND"));
					}
					
					cameraController.FadeIn();
				}
			}
			else if(fadingCounter < 3.6f)
			{
				fadingCounter += dT;
				timeScale = Mathf.Clamp(timeScale-dT*5.7f, 0.3f, 1f);
				Time.timeScale = timeScale;
				
				if(fadingCounter >= 3.6f)
				{
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
					
					if(revive)
					{
						fadingIn = true;
						fadingOut = false;
						
						fadingInFromDeath = true;
						
						// Switching to fadingIn makes the next LateUpdate run the restore branch
						// with the death camera fade.
						map.ReviveHero();
					}
					else
					{
						// FailedLevel calls EndLevel, which sets finishedLevel, so the
						// end-of-level branch takes over on the next frame.
						FailedLevel();
					}
				}
			}
		}
		
		// Moves the mirror toward 1 by dT in either direction and stops exactly at 1. A zero scale
		// is left alone, so Pause stays frozen. This runs after the branches above, so it offsets
		// part of their slowdown on the same frame.
		if(timeScale != 1f && timeScale != 0f)
		{
			if(timeScale < 1f)
			{
				timeScale += dT;
				if(timeScale >= 1f)
				{
					timeScale = 1f;
				}
			}
			else if(timeScale > 1f)
			{
				timeScale -= dT;
				if(timeScale <= 1f)
				{
					timeScale = 1f;
				}
			}
			
			Time.timeScale = timeScale;
		}
	}
}
