/*
 * Root of the in-game interface, switching between the HUD, inventory and shop panels. Callers or
 * the Interface.OpenShop event change the public mode field. Each Process call compares mode with
 * the last applied mode, leaves the old panel, enters the new one and updates the demo ad banner.
 * Opening the inventory or shop has to be accepted by the scene controller, otherwise mode falls
 * back to the HUD. DestroySelf tears down the child elements, hides the banner and destroys the
 * object.
 */
using UnityEngine;

public class PrpgInterface : InterfaceRoot
{
	public PrpgHud hud;
	public PrpgInventory inventory;
	public PrpgShop shop;
	public NotificationBar notificationBar;
	public InterfaceMode mode;

	protected SceneController sceneController;
    public GameObject screenTestObject;

	public void DestroyInterface()
	{
		DestroySelf();
	}

	/// <summary>
	/// Each non-null child destroys itself and has its slot cleared before the array is dropped; a
	/// null children array is skipped.
	/// </summary>
	public override void DestroySelf()
	{
		if (children != null)
		{
			for (int i=0; i<children.Length; i++)
			{
				if (children[i] != null)
				{
					children[i].DestroySelf();
					children[i] = null;
				}
			}
			children = null;
		}

		hud = null;
		inventory = null;
		shop = null;
		notificationBar = null;
		sceneController = null;
		map = null;
        OpenClikPlugin.Hide();
		Destroy(gameObject);
	}

	/// <summary>
	/// The UI object is registered with the scene controller before the base setup runs, and only
	/// when a controller exists.
	/// </summary>
	protected override void Awake()
	{
		sceneController = SingletonLoader.GetSceneController();
		if (sceneController != null)
		{
			sceneController.RegisterUIObject(gameObject);
		}

		base.Awake();

		if (screenTestObject != null)
		{
			Destroy(screenTestObject);
		}

        // The handler only sets mode; the panel switch itself happens on the next Process call.
        Interface.OpenShop += OpenShop;
	}

    private void OpenShop()
    {
        mode = InterfaceMode.Shop;
    }

    /// <summary>
    /// Sets the starting panels to match _lastMode's initial Hud value, so no switch is needed
    /// while mode stays Hud.
    /// </summary>
    private void Start()
    {
        inventory.IsEnabled = false;
        inventory.IsVisible = false;
        shop.IsEnabled = false;
        shop.IsVisible = false;

        hud.IsVisible = true;
        hud.IsEnabled = true;
    }

    private InterfaceMode _lastMode = InterfaceMode.Hud;
	public override void Process(InterfaceRoot root)
	{
		base.Process(root);

		// Switch Modes?
		if (mode != _lastMode)
		{
			// The old mode is always left before the new one is entered. If SwitchToInventory or
			// SwitchToShop is refused, it sets mode back to Hud, and _lastMode then records Hud so
			// the next call doesn't retry. For example, mode Inventory after Hud with
			// OpenInventory false runs SwitchFromHUD, then SwitchToHUD, and ends in Hud.
			switch (_lastMode)
			{
				case InterfaceMode.Hud : SwitchFromHUD(); break;
				case InterfaceMode.Inventory : SwitchFromInventory(); break;
                case InterfaceMode.Shop : SwitchFromShop(); break;
			}

			switch (mode)
			{
				case InterfaceMode.Hud : SwitchToHUD(); break;
				case InterfaceMode.Inventory : SwitchToInventory(); break;
                case InterfaceMode.Shop : SwitchToShop(); break;
			}

			if (Platform.usesGamepad && XperiaControlTips.instance != null)
			{
				XperiaControlTips.instance.HideAllTips();
			}

			_lastMode = mode;
		}

        // Runs on every Process call, not only on a mode change, so the banner follows the boss
        // bar and notification state.
        UpdateAdBanner();
	}

	/// <summary>
	/// Unlike SwitchFromHUD, this hides the HUD without freezing notifications.
	/// </summary>
	public void HideHUD()
	{
		hud.IsVisible = false;
		hud.IsEnabled = false;
		
		Interface.FreezeNotifications = false;
	}

	public void ShowHUD()
	{
		hud.IsVisible = true;
		hud.gameObject.SetActiveRecursively(true);
		hud.IsEnabled = true;
        Interface.FreezeNotifications = false;
        hud.ShowHUD();
	}

	public void ShowStoryScreen(string storyText)
	{
	}

	private void SwitchFromHUD()
	{
		hud.IsVisible = false;
		hud.IsEnabled = false;

        Interface.FreezeNotifications = true;
	}

	private void SwitchToHUD()
	{
		notificationBar.IsEnabled = true;
		notificationBar.IsVisible = true;
		hud.IsVisible = true;
		hud.IsEnabled = true;
		inventory.HideToolTips();

        Interface.FreezeNotifications = false;
        hud.ShowHUD();
	}
	
	private void SwitchFromInventory()
	{
		inventory.IsEnabled = false;
		inventory.IsVisible = false;
		inventory.HideToolTips();
        sceneController.CloseInventory();
        ClearDragState();
        CroppingBars.Disable();

	}

    private void SwitchToInventory()
    {
        // The panel and cropping bars are shown only if the scene controller accepts the open.
        // Otherwise the interface falls back to the HUD.
        if (sceneController.OpenInventory()) {
            notificationBar.IsEnabled = false;
            notificationBar.IsVisible = false;
            inventory.IsEnabled = true;
            inventory.IsVisible = true;
            inventory.Refresh();
            inventory.ShowToolTips();
            inventory.ForceSync();
            CroppingBars.Enable();
        }
        else {
            mode = InterfaceMode.Hud;
            SwitchToHUD();
        }
    }

    #region Shop Modes

    private void SwitchFromShop()
    {
        shop.IsEnabled = false;
        shop.IsVisible = false;
        sceneController.CloseShop();
        ClearDragState();
        CroppingBars.Disable();

    }

    private void SwitchToShop()
    {
        if (sceneController.OpenShop()) {
            notificationBar.IsEnabled = false;
            notificationBar.IsVisible = false;
            shop.IsEnabled = true;
            shop.IsVisible = true;
            shop.Refresh();
            shop.ForceSync();
            shop.ShowToolTips();
            CroppingBars.Enable();
        }
        else {
            mode = InterfaceMode.Hud;
            SwitchToHUD();
        }
    }

    #endregion

    public void RebuildSprites()
	{
		RebuildSprite();
	}

	public void DontDestroyInterface()
	{
		DontDestroy();
	}

    private void UpdateAdBanner()
    {
        if (Platform.isDemo) {
            //display and hide banner
            bool display = (mode == InterfaceMode.Hud && notificationBar != null && 
                            hud.bossHealthBar != null &&
                            notificationBar.CanShowBanner() &&
                            hud.bossHealthBar.Alpha == 0);

            // The banner is shown only in HUD mode while the boss health bar is fully transparent.
            // Show and Hide are called only when the banner state actually differs, so repeated
            // Process calls don't keep requesting the same banner.
            if (display) {
                if (OpenClikPlugin.currentBanner == OpenClikPlugin.AdType.NONE) {
                    OpenClikPlugin.Show(OpenClikPlugin.AdType.TOP);
                }
            }
            else {
                if (OpenClikPlugin.currentBanner != OpenClikPlugin.AdType.NONE) {
                    OpenClikPlugin.Hide();
                }
            }
        }
    }

}
