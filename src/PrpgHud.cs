/*
 * Drives the in-game HUD: each Process call copies the hero's experience, health, energy and glow
 * values into bars, turns joystick and button state into hero move and attack calls, then runs the
 * pause menu, special-moves list and inventory hint. The menu and boss health bar fade by stepping
 * a current alpha toward a target on every call, and menu clicks are not checked while the menu
 * fades. EnableMenu, DisableMenu, HideMainMenu and ShowHUD decide which controls are visible and
 * enabled for the hero type. The IsVisible override passes visibility to child controls and to
 * extra sprites.
 */
using System;
using UnityEngine;

public class PrpgHud : Control
{
	public PrpgInterface interfaceController;
	public Button menuButton;
	public Button inventoryButton;
	public Panel menuPanel;
	public Button resumeButton;
	public Button optionsButton;
	public Button mainMenuButton;
	public Button specialMovesButton;
	public Button specialMovesResumeButton;
	public SpriteControl autoAimText;
	public SpriteControl mainMenuText;
	public SpriteControl movesListText;
	public Panel tipsPanel;
	public Control specialMovesList;
	public Button resumeButtonFromTips;
	public SpriteText tipsText;
	public PercentageBar expBar;
	public PercentageBar healthBar;
	public PercentageBar energyBar;
	public PercentageBar bossHealthBar;
	public SpriteControl bossHealthBarBorder;
	public SpriteControl shockGlow;
	public SpriteSelector energyGlow;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public Button attackButton;
	public SpriteControl rightJoystickBorder;
	public SpriteControl leftJoystickBorder;
	/// <summary>
	/// Sprite-sheet origins for the energy bar, one per hero type, applied only on the first hero
	/// sync.
	/// </summary>
	public Vector2 bladeMasterEnergyLowerLeftPixel;
	public Vector2 darkRangerEnergyLowerLeftPixel;
	public Vector2 battleMageEnergyLowerLeftPixel;
	public GameObject[] otherHudSprites;
	/// <summary>
	/// When set, AdjustLayout leaves the sticks and attack button in place, joystick borders stay
	/// hidden, and EnableMenu hides the controls while the menu is open.
	/// </summary>
	public static bool advancedControls = false;
	/// <summary>
	/// Together with neverOpenedInventory, turns on the inventory hint in Process; being static,
	/// both keep their values across HUD instances.
	/// </summary>
	public static bool hasPickedUpItem = false;
	public ParticleEmitter highlightParticles;
	public ArrowBounce arrowBounce;
	/// <summary>
	/// Collects elapsed time so hint particles are emitted in 0.0667-second steps.
	/// </summary>
	private static float highlightCounter = 0.0f;
	private Hero hero;
	private SceneController sceneController;
	private Director director;
	public NotificationBar notificationBar;
	/// <summary>
	/// Menu fade state: HandleInput moves the current alpha toward the target by menuFadeSpeed
	/// times Control.DeltaTime and clears _menuIsFading once they match.
	/// </summary>
	private float _menuCurrentAlpha;
	private float _menuTargetAlpha;
	private bool _menuIsFading;
	private bool _isShowingMenu;
	private bool _isShowingTips;
	private float _bossHealthBarCurrentAlpha;
	private float _bossHealthBarTargetAlpha;
	private bool _bossHealthBarIsFading;
	/// <summary>
	/// Last seen boss state, so a fade starts only when boss life crosses zero in either direction.
	/// </summary>
	private bool _bossIsAlive;
	public float menuFadeSpeed = 1f;
	public float bossHealthFadeSpeed = 1f;
	/// <summary>
	/// Cleared in Start when the root checks the mouse or a gamepad is in use, so the on-screen
	/// sticks then stop driving the hero.
	/// </summary>
	protected bool _useHUDControls = true;
	/// <summary>
	/// The first sync with a hero sets the bars directly and picks the energy art; later syncs use
	/// Value instead.
	/// </summary>
	private bool _firstHeroSync = true;
	public static bool neverOpenedInventory = true;
	/// <summary>
	/// LoadSettings reads this as true only for a stored 1, so a missing preference turns auto aim
	/// on.
	/// </summary>
	public static bool autoAimOff = true;
	/// <summary>
	/// Settings load here, before Start reads advancedControls and autoAimOff; the singletons are
	/// cached for syncing and pausing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		LoadSettings();
		Interface.NotificationReceived += NotificationReceived;
		hero = SingletonLoader.GetHero();
		sceneController = SingletonLoader.GetSceneController();
		director = SingletonLoader.GetDirector();
		if (specialMovesList != null)
		{
			specialMovesList.IsVisible = false;
		}
	}

	public static void LoadSettings()
	{
		// A missing key returns the -1 default, which makes both flags false.
		advancedControls = P31Prefs.GetInt("Options_Advanced_Controls", -1) == 1;
		autoAimOff = P31Prefs.GetInt("Options_AutoAimOff", -1) == 1;
	}

	private void NotificationReceived(bool showImmediately)
	{
		notificationBar.ShowNextNotification(showImmediately);
	}

	protected void Start()
	{
		// Starts with the menu closed and transparent; DisableMenu ends by calling ShowHUD, which
		// sets up the controls for the hero type.
		DisableMenu();
		SetMenuAlpha(0f);
		SetupAutoAim();
		InterfaceRoot interfaceRoot = UnityEngine.Object.FindObjectOfType(typeof(InterfaceRoot)) as InterfaceRoot;
		if (interfaceRoot != null)
		{
			// With no InterfaceRoot in the scene, the default of true is kept.
			_useHUDControls = !interfaceRoot.CheckMouse && !Platform.usesGamepad;
		}
		if (advancedControls)
		{
			if (leftJoystickBorder != null)
			{
				leftJoystickBorder.IsVisible = false;
			}
			if (rightJoystickBorder != null)
			{
				rightJoystickBorder.IsVisible = false;
			}
		}
		AdjustLayout();
		if (arrowBounce != null)
		{
			arrowBounce.gameObject.active = false;
			arrowBounce.DisappearImmediate();
			// Parks the hidden arrow above the inventory button: half its width to the right and
			// 36 units up.
			arrowBounce.SetPosition(inventoryButton.transform.position + new Vector3(inventoryButton.size.x / 2f, 36f, 25f));
		}
	}

	/// <summary>
	/// Moves edge controls outward to the real screen edges when the display is wider than the
	/// design size. Example: a 1136x640 screen with a 480x320 design gives visibleWidth
	/// 1136/640*320 = 568 and sideShift 44, so left items move 44 left and right items 44 right; a
	/// narrower display gives a negative shift and pulls them inward.
	/// </summary>
	private void AdjustLayout()
	{
		float visibleWidth = (float)Screen.width / (float)Screen.height * Platform.screenHeight;
		float sideShift = (visibleWidth - Platform.screenWidth) / 2f;
		if (!advancedControls)
		{
			leftJoystick.transform.Translate(-sideShift, 0f, 0f);
			leftJoystickBorder.transform.Translate(-sideShift, 0f, 0f);
			rightJoystick.transform.Translate(sideShift, 0f, 0f);
			rightJoystickBorder.transform.Translate(sideShift, 0f, 0f);
			attackButton.transform.Translate(sideShift, 0f, 0f);
		}
		inventoryButton.Translate(new Vector3(sideShift, 0f, 0f));
		menuButton.Translate(new Vector3(-sideShift, 0f, 0f));
		// Every GameObject in the scene is scanned; the named frills and bars move left or right
		// depending on which half of the design width their local x lies in.
		foreach (GameObject hudObject in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (hudObject.name == "Frill" || hudObject.name == "Exp Health Bar" || hudObject.name == "Energy Bar")
			{
				if (hudObject.transform.localPosition.x < Platform.screenWidth / 2)
				{
					hudObject.transform.Translate(-sideShift, 0f, 0f);
				}
				else
				{
					hudObject.transform.Translate(sideShift, 0f, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Syncing comes before input, so a menu opened during this call takes effect on hero movement
	/// from the next call onward.
	/// </summary>
	public override void Process(InterfaceRoot root)
	{
		base.Process(root);
		SyncWithHero();
		HandleInput();
		// The hint runs from the first item pickup until the inventory is first opened: a button
		// tip on gamepad, and particles plus, on the simple layout, the bouncing arrow on touch
		// screens.
		if (neverOpenedInventory && hasPickedUpItem)
		{
			highlightCounter += Time.deltaTime;
			// Subtracting keeps the rate even: with 0.1 s collected, one burst fires and 0.0333 s
			// carries over, and at most one burst fires per call.
			if (highlightCounter >= 0.0667f)
			{
				highlightCounter -= 0.0667f;
				if (Platform.usesGamepad)
				{
					if (XperiaControlTips.instance != null)
					{
						XperiaControlTips.instance.ShowTip(XperiaButton.Select, "INVENTORY");
					}
				}
				else
				{
					// A random direction flattened onto the screen plane; each particle starts 16
					// units out along it and moves outward at 90.
					Vector3 direction = UnityEngine.Random.onUnitSphere;
					direction.z = 0f;
					if (advancedControls)
					{
						Vector3 offset;
						// On phones the burst is centred half the button size right and down from
						// its origin; on other platforms it is centred on the origin itself.
						if (Platform.currentPlatform == PlatformType.iPhone || Platform.currentPlatform == PlatformType.AndroidPhone)
						{
							offset = new Vector3(inventoryButton.size.x / 2f, -inventoryButton.size.y / 2f, 25f);
						}
						else
						{
							offset = new Vector3(0f, 0f, 25f);
						}
						highlightParticles.Emit(inventoryButton.transform.position + offset + direction * 16f, direction * 90f, 14f, 2f, Color.white);
					}
					else
					{
						if (arrowBounce != null && !arrowBounce.gameObject.active)
						{
							arrowBounce.Appear();
						}
						highlightParticles.Emit(inventoryButton.transform.position + new Vector3(inventoryButton.size.x / 2f, -inventoryButton.size.y / 2f, 25f) + direction * 16f, direction * 90f, 14f, 2f, Color.white);
					}
				}
			}
		}
		else if (Platform.usesGamepad && XperiaControlTips.instance != null)
		{
			XperiaControlTips.instance.HideTip(XperiaButton.Select, "INVENTORY");
		}
		else if (arrowBounce != null && arrowBounce.gameObject.active)
		{
			arrowBounce.gameObject.active = false;
		}
	}

	/// <summary>
	/// The hero lookup repeats while it is null, so syncing begins on the first call that finds a
	/// hero.
	/// </summary>
	private void SyncWithHero()
	{
		if (hero == null)
		{
			hero = SingletonLoader.GetHero();
		}
		if (hero != null)
		{
			if (_firstHeroSync)
			{
				_firstHeroSync = false;
				expBar.DirectValue = hero.GetExperience();
				// The float casts keep the ratio from being truncated; for example, 30 of 120
				// health gives 0.25 instead of 0.
				healthBar.DirectValue = (float)hero.health / (float)hero.maxHealth;
				shockGlow.Alpha = hero.GetShockGlow();
				energyBar.Value = hero.GetEnergy();
				energyGlow.Alpha = hero.GetEnergyGlow();
				bossHealthBar.DirectValue = 0f;
				bossHealthBar.Alpha = 0f;
				bossHealthBarBorder.Alpha = 0f;
				if (Map.heroType == HeroType.BladeMaster)
				{
					energyBar.SetLowerLeftPixel(bladeMasterEnergyLowerLeftPixel);
					energyGlow.Index = 0;
				}
				else if (Map.heroType == HeroType.DarkRanger)
				{
					energyBar.SetLowerLeftPixel(darkRangerEnergyLowerLeftPixel);
					energyGlow.Index = 1;
				}
				else if (Map.heroType == HeroType.BattleMage)
				{
					energyBar.SetLowerLeftPixel(battleMageEnergyLowerLeftPixel);
					energyGlow.Index = 2;
				}
				ShowHUD();
			}
			else
			{
				expBar.Value = hero.GetExperience();
				healthBar.Value = (float)hero.health / (float)hero.maxHealth;
				shockGlow.Alpha = hero.GetShockGlow();
				energyBar.Value = hero.GetEnergy();
				energyGlow.Alpha = hero.GetEnergyGlow();
				UpdateBossHealthBar();
			}
			// The stick's y is negated before it reaches Move and Attack, and a zero direction
			// sends a stop. The BladeMaster attacks with the button and no direction, while other
			// heroes aim with the right stick for as long as it is touched.
			if (_useHUDControls)
			{
				if (leftJoystick.NormalisedDirection.x != 0f || leftJoystick.NormalisedDirection.y != 0f)
				{
					hero.Move(true, leftJoystick.NormalisedDirection.x, 0f - leftJoystick.NormalisedDirection.y);
				}
				else
				{
					hero.Move(false, 0f, 0f);
				}
				if (Map.heroType == HeroType.BladeMaster)
				{
					hero.Attack(attackButton.Pressed, 0f, 0f);
				}
				else
				{
					hero.Attack(rightJoystick.Touched, rightJoystick.NormalisedDirection.x, 0f - rightJoystick.NormalisedDirection.y);
				}
			}
		}
	}

	/// <summary>
	/// These setters feed the sticks and the button from outside, but they only move the hero while
	/// _useHUDControls is set.
	/// </summary>
	public void SetMovementJoystickPosition(Vector2 direction)
	{
		if (leftJoystick != null)
		{
			leftJoystick.NormalisedDirection = direction;
		}
	}

	public void SetAttackJoystickPosition(Vector2 direction)
	{
		if (rightJoystick != null)
		{
			rightJoystick.NormalisedDirection = direction;
		}
	}

	public void SetAttackButtonDown()
	{
		if (attackButton != null)
		{
			attackButton.IsDown = true;
		}
	}

	public void SetAttackButtonUp()
	{
		if (attackButton != null)
		{
			attackButton.IsDown = false;
		}
	}

	/// <summary>
	/// Fades the boss bar in when life rises above zero and out when it reaches zero. The alpha is
	/// clamped to 0..1, so it lands exactly on the 0 or 1 target and the equality check ends the
	/// fade.
	/// </summary>
	private void UpdateBossHealthBar()
	{
		if (director != null)
		{
			float bossLife = director.GetBossLife();
			bossHealthBar.Value = bossLife;
			if (_bossIsAlive && bossLife <= 0f)
			{
				_bossIsAlive = false;
				_bossHealthBarTargetAlpha = 0f;
				_bossHealthBarIsFading = true;
			}
			else if (!_bossIsAlive && bossLife > 0f)
			{
				_bossIsAlive = true;
				_bossHealthBarTargetAlpha = 1f;
				_bossHealthBarIsFading = true;
			}
			if (_bossHealthBarIsFading)
			{
				if (_bossHealthBarTargetAlpha > _bossHealthBarCurrentAlpha)
				{
					_bossHealthBarCurrentAlpha += bossHealthFadeSpeed * Control.DeltaTime;
					_bossHealthBarCurrentAlpha = Mathf.Min(_bossHealthBarCurrentAlpha, 1f);
					SetBossHealthBarAlpha(_bossHealthBarCurrentAlpha);
				}
				else if (_bossHealthBarTargetAlpha < _bossHealthBarCurrentAlpha)
				{
					_bossHealthBarCurrentAlpha -= bossHealthFadeSpeed * Control.DeltaTime;
					_bossHealthBarCurrentAlpha = Mathf.Max(_bossHealthBarCurrentAlpha, 0f);
					SetBossHealthBarAlpha(_bossHealthBarCurrentAlpha);
				}
				if (_bossHealthBarCurrentAlpha == _bossHealthBarTargetAlpha)
				{
					_bossHealthBarIsFading = false;
				}
			}
		}
	}

	/// <summary>
	/// Shows the label frame that matches the current setting, saves the flag as 1 or -1 so
	/// LoadSettings reads it back, and passes the opposite of autoAimOff to the hero.
	/// </summary>
	protected void SetupAutoAim()
	{
		if (!autoAimOff)
		{
			if (autoAimText != null)
			{
				autoAimText.SetLowerLeftPixel(new Vector2(445f, 941f));
			}
		}
		else if (autoAimText != null)
		{
			autoAimText.SetLowerLeftPixel(new Vector2(444f, 990f));
		}
		if (autoAimOff)
		{
			P31Prefs.SetInt("Options_AutoAimOff", 1);
		}
		else
		{
			P31Prefs.SetInt("Options_AutoAimOff", -1);
		}
		if (hero != null)
		{
			hero.SetAutoTargeting(!autoAimOff);
		}
	}

	/// <summary>
	/// While a menu fade runs, no button or key is checked.
	/// </summary>
	private void HandleInput()
	{
		if (_menuIsFading)
		{
			if (_menuTargetAlpha > _menuCurrentAlpha)
			{
				_menuCurrentAlpha += menuFadeSpeed * Control.DeltaTime;
				_menuCurrentAlpha = Mathf.Min(_menuCurrentAlpha, 1f);
				SetMenuAlpha(_menuCurrentAlpha);
			}
			else if (_menuTargetAlpha < _menuCurrentAlpha)
			{
				_menuCurrentAlpha -= menuFadeSpeed * Control.DeltaTime;
				_menuCurrentAlpha = Mathf.Max(_menuCurrentAlpha, 0f);
				SetMenuAlpha(_menuCurrentAlpha);
			}
			if (_menuCurrentAlpha == _menuTargetAlpha)
			{
				_menuIsFading = false;
			}
		}
		else
		{
			if (_isShowingMenu)
			{
				// Resume, gamepad Start or the back key closes the menu; the HUD is made visible
				// again in case the special-moves list had hidden it.
				if (resumeButton.Clicked || ((Platform.usesGamepad && Input.GetKeyDown(XperiaPlay.Start)) || Input.GetKeyDown(Platform.BackButton)))
				{
					if (!IsVisible)
					{
						IsVisible = true;
						notificationBar.IsVisible = false;
					}
					_menuTargetAlpha = 0f;
					_menuIsFading = true;
					sceneController.UnPause();
					DisableMenu();
				}
				if (mainMenuButton.Clicked)
				{
					_menuTargetAlpha = 0f;
					_menuIsFading = true;
					Loader.nextScene = Platform.MainMenuScene;
					Time.timeScale = 1f;
					GameController.LoadLoader();
				}
				if (optionsButton.Clicked)
				{
					// Each click toggles auto aim and saves the new value at once.
					autoAimOff = !autoAimOff;
					SetupAutoAim();
				}
				if (specialMovesButton.Clicked)
				{
					// Hides the HUD and shows the moves list with its own resume button; Clicked
					// is reset so the next call does not open it again.
					IsVisible = false;
					Debug.Log("Special Moves List !!!");
					specialMovesButton.Clicked = false;
					specialMovesList.IsVisible = true;
					specialMovesResumeButton.IsVisible = true;
					specialMovesResumeButton.IsEnabled = true;
					HideMainMenu();
					if (attackButton != null)
					{
						attackButton.IsVisible = false;
					}
				}
				// Closes both the list and the menu, then cancels the four buttons so that no
				// pending click fires again before restoring the HUD controls.
				if (specialMovesResumeButton.Clicked)
				{
					IsVisible = true;
					notificationBar.IsVisible = false;
					specialMovesList.IsVisible = false;
					_menuTargetAlpha = 0f;
					_menuIsFading = true;
					sceneController.UnPause();
					menuButton.CancelButton();
					resumeButton.CancelButton();
					specialMovesButton.CancelButton();
					specialMovesResumeButton.CancelButton();
					DisableMenu();
					ShowHUD();
				}
			}
			else if (menuButton.Clicked || ((Platform.usesGamepad && Input.GetKeyDown(XperiaPlay.Start)) || Input.GetKeyDown(Platform.BackButton)))
			{
				_menuTargetAlpha = 1f;
				_menuIsFading = true;
				sceneController.Pause();
				EnableMenu();
			}
			// This check runs whether or not the menu is shown; EnableMenu disables the inventory
			// button while the menu is open.
			if (inventoryButton.Clicked || (Platform.usesGamepad && Input.GetKeyDown(XperiaPlay.Select)))
			{
				interfaceController.mode = InterfaceMode.Inventory;
			}
		}
	}

	/// <summary>
	/// Shows the menu buttons, hides the tips and the moves list, disables the HUD controls and
	/// freezes notifications. The auto-aim options button is offered to every hero except the
	/// BladeMaster.
	/// </summary>
	private void EnableMenu()
	{
		_isShowingMenu = true;
		mainMenuButton.IsVisible = true;
		resumeButton.IsVisible = true;
		menuPanel.IsVisible = true;
		if (resumeButtonFromTips != null)
		{
			tipsPanel.IsVisible = false;
			resumeButtonFromTips.IsVisible = false;
			tipsText.IsVisible = false;
		}
		if (specialMovesButton != null)
		{
			specialMovesButton.IsVisible = true;
			specialMovesButton.IsEnabled = true;
		}
		if (specialMovesResumeButton != null)
		{
			specialMovesResumeButton.IsVisible = false;
			if (specialMovesList != null)
			{
				specialMovesList.IsVisible = false;
			}
		}
		resumeButton.IsEnabled = true;
		mainMenuButton.IsEnabled = true;
		menuButton.IsEnabled = false;
		inventoryButton.IsEnabled = false;
		if (!Platform.usesGamepad)
		{
			leftJoystick.IsEnabled = false;
			rightJoystick.IsEnabled = false;
			attackButton.IsEnabled = false;
			if (advancedControls)
			{
				leftJoystick.IsVisible = false;
				rightJoystick.IsVisible = false;
				attackButton.IsVisible = false;
			}
		}
		else if (XperiaControlTips.instance != null)
		{
			XperiaControlTips.instance.HideAllTips();
		}
		if (Map.heroType != HeroType.BladeMaster)
		{
			optionsButton.IsVisible = true;
			optionsButton.IsEnabled = true;
			if (autoAimText != null)
			{
				optionsButton.IsVisible = true;
				autoAimText.IsVisible = true;
			}
		}
		else
		{
			optionsButton.IsVisible = false;
			optionsButton.IsEnabled = false;
			if (autoAimText != null)
			{
				optionsButton.IsVisible = false;
				autoAimText.IsVisible = false;
			}
		}
		notificationBar.IsEnabled = false;
		Interface.FreezeNotifications = true;
	}

	/// <summary>
	/// Hides and disables every menu button and HUD control, leaving only the special-moves list on
	/// screen.
	/// </summary>
	private void HideMainMenu()
	{
		resumeButton.IsEnabled = false;
		resumeButton.IsVisible = false;
		optionsButton.IsEnabled = false;
		optionsButton.IsVisible = false;
		mainMenuButton.IsEnabled = false;
		mainMenuButton.IsVisible = false;
		if (specialMovesButton != null)
		{
			specialMovesButton.IsVisible = false;
			specialMovesButton.IsEnabled = false;
		}
		menuButton.IsEnabled = false;
		inventoryButton.IsEnabled = false;
		menuButton.IsVisible = false;
		inventoryButton.IsVisible = false;
		if (Platform.usesGamepad)
		{
			HideScreenButtons();
		}
		else
		{
			leftJoystick.IsVisible = false;
			rightJoystick.IsVisible = false;
			if (leftJoystickBorder != null)
			{
				leftJoystickBorder.IsVisible = false;
			}
			if (rightJoystickBorder != null)
			{
				rightJoystickBorder.IsVisible = false;
			}
			attackButton.IsVisible = false;
			attackButton.IsEnabled = false;
		}
	}

	/// <summary>
	/// Undoes EnableMenu: turns the right stick back on for heroes other than the BladeMaster and
	/// the attack button for the BladeMaster, unfreezes notifications, then calls ShowHUD.
	/// </summary>
	private void DisableMenu()
	{
		_isShowingMenu = false;
		resumeButton.IsEnabled = false;
		optionsButton.IsEnabled = false;
		optionsButton.IsVisible = false;
		mainMenuButton.IsEnabled = false;
		if (specialMovesButton != null)
		{
			specialMovesButton.IsVisible = false;
			specialMovesButton.IsEnabled = false;
		}
		if (specialMovesList != null)
		{
			specialMovesList.IsVisible = false;
			if (specialMovesResumeButton != null)
			{
				specialMovesResumeButton.IsVisible = false;
				specialMovesResumeButton.IsEnabled = false;
			}
		}
		if (resumeButtonFromTips != null)
		{
			tipsPanel.IsVisible = false;
			resumeButtonFromTips.IsVisible = false;
			tipsText.IsVisible = false;
		}
		menuButton.IsEnabled = true;
		inventoryButton.IsEnabled = true;
		if (Platform.usesGamepad)
		{
			HideScreenButtons();
			if (XperiaControlTips.instance != null)
			{
				XperiaControlTips.instance.HideAllTips();
			}
		}
		else
		{
			leftJoystick.IsEnabled = true;
			rightJoystick.IsEnabled = Map.heroType != HeroType.BladeMaster;
			attackButton.IsEnabled = Map.heroType == HeroType.BladeMaster;
			if (advancedControls)
			{
				leftJoystick.IsVisible = true;
				rightJoystick.IsVisible = Map.heroType != HeroType.BladeMaster;
				attackButton.IsVisible = Map.heroType == HeroType.BladeMaster;
			}
		}
		notificationBar.IsEnabled = true;
		Interface.FreezeNotifications = false;
		ShowHUD();
	}

	/// <summary>
	/// The options button's alpha is left unchanged for the BladeMaster, who never gets that
	/// button.
	/// </summary>
	private void SetMenuAlpha(float alpha)
	{
		resumeButton.Alpha = alpha;
		if (Map.heroType != HeroType.BladeMaster)
		{
			optionsButton.Alpha = alpha;
		}
		mainMenuButton.Alpha = alpha;
		autoAimText.Alpha = alpha;
		mainMenuText.Alpha = alpha;
		movesListText.Alpha = alpha;
	}

	private void SetBossHealthBarAlpha(float alpha)
	{
		bossHealthBar.Alpha = alpha;
		bossHealthBarBorder.Alpha = alpha;
	}

	/// <summary>
	/// IsDown is also cleared, so a held attack does not stay pressed while the button is hidden.
	/// </summary>
	private void HideScreenButtons()
	{
		if (!Platform.usesGamepad)
		{
			leftJoystickBorder.IsVisible = false;
			rightJoystickBorder.IsVisible = false;
			leftJoystick.IsEnabled = false;
			leftJoystick.IsVisible = false;
			rightJoystick.IsEnabled = false;
			rightJoystick.IsVisible = false;
			attackButton.IsEnabled = false;
			attackButton.IsVisible = false;
			attackButton.IsDown = false;
		}
		if (resumeButtonFromTips != null)
		{
			tipsPanel.IsVisible = false;
			resumeButtonFromTips.IsVisible = false;
			tipsText.IsVisible = false;
		}
		if (!advancedControls)
		{
			if (leftJoystickBorder != null)
			{
				leftJoystickBorder.IsVisible = false;
			}
			if (rightJoystickBorder != null)
			{
				rightJoystickBorder.IsVisible = false;
			}
		}
		inventoryButton.IsVisible = false;
		menuButton.IsVisible = false;
	}

	/// <summary>
	/// Hero types other than these three leave the attack controls as they were; the joystick
	/// borders follow advancedControls.
	/// </summary>
	public void ShowHUD()
	{
		if (Platform.usesGamepad)
		{
			HideScreenButtons();
		}
		else
		{
			if (!Platform.usesGamepad)
			{
				leftJoystick.IsVisible = true;
				leftJoystick.IsEnabled = true;
				if (Map.heroType == HeroType.BladeMaster)
				{
					attackButton.IsEnabled = true;
					attackButton.IsVisible = true;
					rightJoystick.IsEnabled = false;
					rightJoystick.IsVisible = false;
				}
				else if (Map.heroType == HeroType.DarkRanger)
				{
					attackButton.IsEnabled = false;
					attackButton.IsVisible = false;
					rightJoystick.IsEnabled = true;
					rightJoystick.IsVisible = true;
				}
				else if (Map.heroType == HeroType.BattleMage)
				{
					attackButton.IsEnabled = false;
					attackButton.IsVisible = false;
					rightJoystick.IsEnabled = true;
					rightJoystick.IsVisible = true;
				}
			}
			if (advancedControls)
			{
				if (leftJoystickBorder != null)
				{
					leftJoystickBorder.IsVisible = false;
				}
				if (rightJoystickBorder != null)
				{
					rightJoystickBorder.IsVisible = false;
				}
			}
			else
			{
				if (leftJoystickBorder != null)
				{
					leftJoystickBorder.IsVisible = true;
				}
				if (rightJoystickBorder != null)
				{
					rightJoystickBorder.IsVisible = true;
				}
			}
		}
		if (specialMovesList != null)
		{
			specialMovesList.IsVisible = false;
			if (specialMovesResumeButton != null)
			{
				specialMovesResumeButton.IsVisible = false;
				specialMovesResumeButton.IsEnabled = false;
			}
		}
	}

	/// <summary>
	/// Acts only when the value changes. Showing the HUD re-activates the extra sprites, hides the
	/// menu items and cancels pending touches; hiding it removes the arrow and deactivates those
	/// sprites.
	/// </summary>
	public override bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			if (value != _isVisible)
			{
				_isVisible = value;
				if (children != null)
				{
					for (int i = 0; i < children.Length; i++)
					{
						if (children[i] != null)
						{
							children[i].IsVisible = value;
						}
					}
				}
				if (_isVisible)
				{
					for (int j = 0; j < otherHudSprites.Length; j++)
					{
						if (otherHudSprites[j] != null)
						{
							otherHudSprites[j].active = true;
						}
					}
					mainMenuButton.IsVisible = false;
					optionsButton.IsVisible = false;
					if (autoAimText != null)
					{
						autoAimText.IsVisible = false;
					}
					resumeButton.IsVisible = false;
					menuPanel.IsVisible = false;
					if (!Platform.usesGamepad)
					{
						rightJoystick.CancelTouch();
						leftJoystick.CancelTouch();
						attackButton.CancelButton();
						if (advancedControls)
						{
							rightJoystick.gameObject.SetActiveRecursively(true);
							leftJoystick.gameObject.SetActiveRecursively(true);
							attackButton.gameObject.SetActiveRecursively(true);
						}
					}
				}
				else
				{
					if (arrowBounce != null)
					{
						arrowBounce.DisappearImmediate();
					}
					if (advancedControls && !Platform.usesGamepad)
					{
						rightJoystick.CancelTouch();
						leftJoystick.CancelTouch();
						attackButton.CancelButton();
					}
					for (int k = 0; k < otherHudSprites.Length; k++)
					{
						if (otherHudSprites[k] != null)
						{
							otherHudSprites[k].active = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the references before the base teardown runs.
	/// </summary>
	public override void DestroySelf()
	{
		notificationBar = null;
		menuButton = null;
		inventoryButton = null;
		resumeButton = null;
		optionsButton = null;
		mainMenuButton = null;
		specialMovesList = null;
		specialMovesResumeButton = null;
		expBar = null;
		healthBar = null;
		energyBar = null;
		bossHealthBar = null;
		bossHealthBarBorder = null;
		shockGlow = null;
		energyGlow = null;
		leftJoystick = null;
		rightJoystick = null;
		attackButton = null;
		rightJoystickBorder = null;
		hero = null;
		sceneController = null;
		director = null;
		base.DestroySelf();
	}
}
