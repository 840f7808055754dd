/*
 * Streams a fixed chain of asset bundles one at a time (sound, map, hero, level, director,
 * inventory window, camera, projectiles, interface) and instantiates each main asset into the
 * scene. Update works as a state machine: it polls the single shared download, picks the stage
 * from the loaded flags, wires up the new object, and starts the next request through Download.
 * Most stages release an earlier bundle with Unload(false), which keeps the objects already
 * instantiated from it. A last step activates the Director and disables this component, and
 * disabling, quitting or destroying all route to UnloadAssets.
 */
using UnityEngine;

public class StreamAdditiveScene : MonoBehaviour {
	/// <summary>
	/// Destroyed when the streamed camera bundle is instantiated.
	/// </summary>
	public Camera temporaryCamera;
	public WWW download = null;
	public AssetBundle assetBundleLevel = null;
	public AssetBundle assetBundleMap = null;
	public AssetBundle assetBundleHero = null;
	public AssetBundle assetBundleInventoryWindow = null;
	public AssetBundle assetBundleDirector = null;
	public AssetBundle assetBundleSound = null;
	public AssetBundle assetBundleInterface = null;
	public AssetBundle assetBundleCamera = null;
	public AssetBundle assetBundleProjectiles = null;
	public Object instanced = null;
	public string urlLevel = "LevelGeneratorCrypt1.unity3d";
	public string urlMap = "MapCrypt.unity3d";
	public string urlSound = "SoundCrypt.unity3d";
	public string urlDirector = "DirectorCrypt0.unity3d";
	public string urlInterface = "InterfaceVPad.unity3d";
	public string urlCamera = "Camera.unity3d";
	public string urlProjectiles = "Projectiles.unity3d";
	public float guiOffset = 20;
	/// <summary>
	/// Each flag is set once its stage's main asset is instantiated, and each Update branch
	/// requires the previous flag, so the stages run strictly in order.
	/// </summary>
	bool loadedLevel = false;
	bool loadedInterface = false;
	bool loadedMap = false;
	bool loadedHero = false;
	bool loadedInventoryWindow = false;
	bool loadedDirector = false;
	bool loadedSound = false;
	bool loadedCamera = false;
	bool loadedProjectiles = false;
	/// <summary>
	/// Counts Update calls and is reset to 0 by UnloadAssets.
	/// </summary>
	int frame = 0;
	
	Map map;
	SceneController sceneController;
	EffectsController effectsController;
	LevelGenerator generator;
	
	/// <summary>
	/// The GUI button calls this, but it only logs, so the downloads themselves are driven by
	/// Update.
	/// </summary>
	void StartDownload()
	{
		Debug.Log("Start Download not");
	}
	
	void Start()
	{
		Debug.Log("Start Download ");
		GameController.RegisterSceneStreamer(this);
		loadedLevel = false;
		loadedInterface = false;
		loadedMap = false;
		loadedHero = false;
		loadedInventoryWindow = false;
		loadedDirector = false;
		loadedSound = false;
		loadedCamera = false;
		loadedProjectiles = false;
		download = null;
	}
	
	
	/// <summary>
	/// Every caller passes ref download, so d and the download field are the same variable, which
	/// is why the old request is disposed before a new one is assigned.
	/// </summary>
	void Download(ref WWW d, string assetBundleString)
	{
		if(download != null)
		{
			download.Dispose();
			download = null;
		}
		Resources.UnloadUnusedAssets();
		Debug.Log("Download " + assetBundleString);
		if(urlLevel.IndexOf("file://")==0 || urlLevel.IndexOf("http://")==0)
			d = new WWW(assetBundleString);
		if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			d = new WWW("../AssetBundles/" + assetBundleString);
		}
		else if( Application.platform == RuntimePlatform.OSXEditor  || Application.platform == RuntimePlatform.WindowsEditor )
		{
			Debug.Log("URL file://" + Application.dataPath + "/AssetBundles/" + assetBundleString);
			// If the constructor throws, the field stays null, and the next poll's first branch
			// requests the sound bundle again.
			try
			{
				d = new WWW("file://" + Application.dataPath + "/StreamingAssets/AssetBundles/" + assetBundleString );
			}
			catch(System.Exception e)
			{
				Debug.Log("WWW doanload failed " + e.Message);
			}
		}
		else if( Application.platform == RuntimePlatform.IPhonePlayer ) 
		{
			Debug.Log("Iphone URL file://" + Application.dataPath + "/Raw/AssetBundles/" + assetBundleString);
			
			try
			{
				// On iPhone the bundles are read from the Raw folder under the data path.
				download = new WWW("file://" + Application.dataPath + "/Raw/AssetBundles/" + assetBundleString );
			}
			catch(System.Exception e)
			{
				Debug.Log("WWW doanload failed " + e.Message);
			}
		}
		else{
			Debug.LogError("Not the right thing! Failed Download " + assetBundleString);
			d = new WWW(assetBundleString);
		}
	}

	void Update()
	{
		frame++;
		// Waits past frame 50 and then polls every fifth frame, so the first poll is frame 55,
		// then 60, 65 and so on.
		if(frame > 50 && frame % 5 == 0)
		{
			// A null download means nothing has been requested yet, so the chain starts with the
			// sound bundle.
			if(download == null)
			{
				Download(ref download, urlSound);
				
			}
			else if(loadedSound == false && download.isDone) 
			{
				assetBundleSound = download.assetBundle;
				Debug.Log("Done Sound " + (download.assetBundle != null));
				if (download.assetBundle != null)
				{
					if (assetBundleSound.mainAsset != null)
					{
						Debug.Log("Trying to Instantiate Sound");
						Object sound =(Object)Instantiate(assetBundleSound.mainAsset);	
						Debug.Log("Instantiated Sound");
						loadedSound = true;
						Download(ref download, urlMap);
					}
					else{
						Debug.Log("No Sound MainAsset");
					}
				}
				else{
					Debug.Log("No Sound Bundle");
					// A missing bundle requests the same file again, while a missing main asset
					// keeps the finished request and its flag false, so the next poll checks it
					// again without downloading.
					Download(ref download, urlSound);
				}
			}
			else if (loadedSound == true && loadedMap == false && download.isDone) 
			{
				assetBundleSound.Unload(false);
				Debug.Log("Unloaded compressed Sound");
				
				assetBundleMap = download.assetBundle;
				Debug.Log("Done Map");
				GameObject g = Instantiate(assetBundleMap.mainAsset) as GameObject;
				map = g.GetComponent(typeof(Map)) as Map;
				sceneController = FindObjectOfType(typeof(SceneController)) as SceneController;		 
				Debug.Log("Map Object " + (g != null) + " " + g.name);
				// sceneIsSetup is cleared here, and the final branch waits for it to be false
				// before it finishes setup.
				map.Initialise();
				sceneController.sceneIsSetup = false;
				map.SetupTiles(1, 1);
				Debug.Log("Instantiated Map");
				loadedMap = true;
				// The hero file is picked from Map.heroType; for any other type the empty string
				// is passed to Download.
				string urlHero = string.Empty; 
				if(Map.heroType == HeroType.BattleMage)
				{
					urlHero = "BattleMage.unity3d";
				}
				else if(Map.heroType == HeroType.BladeMaster)
				{
					urlHero = "BladeMaster.unity3d";
				}
				else if(Map.heroType == HeroType.DarkRanger)
				{
					urlHero = "DarkRanger.unity3d";
				}
				Download(ref download, urlHero);
			}
			else if (loadedMap == true && loadedHero == false && download.isDone) 
			{
				assetBundleMap.Unload(false);
				Debug.Log("Unloaded compressed Map");
				// The map stays disabled while the hero and level are placed and is enabled for
				// good only in the final step.
				map.enabled = false;
				assetBundleHero = download.assetBundle;
				Debug.Log("Done Hero");
				Object hero = (Object)Instantiate(assetBundleHero.mainAsset);	
				map.PlaceHero();
				Hero h = FindObjectOfType(typeof(Hero)) as Hero;
				h.Initialise();
				loadedHero = true;
				Debug.Log("Instantiated Hero");
				
				Download(ref download, urlLevel);
			}
			else if (loadedHero == true && loadedLevel == false && download.isDone) 
			{
				assetBundleHero.Unload(false);
				Debug.Log("Unloaded compressed Hero");
				map.enabled = true;
				assetBundleLevel = download.assetBundle;
				Debug.Log("Done Level");
				GameObject g = Instantiate(assetBundleLevel.mainAsset) as GameObject;	
				generator = g.GetComponent(typeof(LevelGenerator)) as LevelGenerator;
				Debug.Log("Instantiated Level");
				loadedLevel = true;
				map.enabled = false;
				Download(ref download, urlDirector);
				
			}
			else if (loadedLevel == true && loadedDirector == false && download.isDone) 
			{
				assetBundleDirector = download.assetBundle;
				Debug.Log("Done Director");
				GameObject g = Instantiate(assetBundleDirector.mainAsset) as GameObject;	
				Director d = g.GetComponent(typeof(Director)) as Director;
				d.Initialise();
				// Level generation waits until the Director exists and uses the generator taken in
				// the level stage.
				generator.GenerateLevel(map, map.levelType, 0);
				
				Debug.Log("Instantiated Director");
				loadedDirector = true;
				// The name is "InventoryWindow" plus a hero suffix, so BladeMaster gives
				// InventoryWindowBladeMaster.unity3d.
				string urlInventory = "InventoryWindow";
				if(Map.heroType == HeroType.BattleMage)
				{
					urlInventory += "BattleMage.unity3d";
				}
				else if(Map.heroType == HeroType.BladeMaster)
				{
					urlInventory += "BladeMaster.unity3d";
				}
				else if(Map.heroType == HeroType.DarkRanger)
				{
					urlInventory += "DarkRanger.unity3d";
				}
				Download(ref download, urlInventory);
				
			}
			else if (loadedDirector == true && loadedInventoryWindow == false && download.isDone) 
			{
				assetBundleDirector.Unload(false);
				Debug.Log("Unloaded compressed Director");
				
				assetBundleInventoryWindow = download.assetBundle;
				Debug.Log("Done InventoryWindow");
				Object window = (Object)Instantiate(assetBundleInventoryWindow.mainAsset);	
				Debug.Log("Instantiated Inventory Window");
				loadedInventoryWindow = true;
				Download(ref download, urlCamera);			
			}
			else if (loadedInventoryWindow == true && loadedCamera == false && download.isDone) 
			{
				// The level and inventory bundles are released here, one stage after they were
				// used, rather than in their own stages.
				assetBundleLevel.Unload(false);
				Debug.Log("Unloaded compressed Level");
				
				assetBundleInventoryWindow.Unload(false);
				Debug.Log("Unloaded compressed Level");
				
				assetBundleCamera = download.assetBundle;
				Debug.Log("Done Camera");
				Destroy(temporaryCamera.gameObject);
				Object projectiles = (Object)Instantiate(assetBundleCamera.mainAsset);	
				Debug.Log("Instantiated Camera");
				loadedCamera = true;
				Download(ref download, urlProjectiles);
			}
			else if (loadedCamera == true && loadedProjectiles == false && download.isDone) 
			{
				assetBundleCamera.Unload(false);
				Debug.Log("Unloaded Camera ");
				
				assetBundleProjectiles = download.assetBundle;
				Debug.Log("Done Projectiles");
				Object projectiles = (Object)Instantiate(assetBundleProjectiles.mainAsset);	
				Debug.Log("Instantiated Projectiles");
				loadedProjectiles = true;
				Download(ref download, urlInterface);
			}
			else if (loadedProjectiles == true && loadedInterface == false && download.isDone) 
			{
				assetBundleProjectiles.Unload(false);
				Debug.Log("Unloaded Projectiles ");
				
				assetBundleInterface = download.assetBundle;
				Debug.Log("Done Interface");
				Object interfaceObject =(Object)Instantiate(assetBundleInterface.mainAsset);	
				Debug.Log("Instantiated Interface");
				// No new request starts here, so download stays the finished interface request and
				// the final branch runs on the next poll.
				loadedInterface = true;
			}
			else if (loadedInterface == true && sceneController.sceneIsSetup == false) 
			{	
				// Disabling the component at the end calls OnDisable, which runs UnloadAssets.
				sceneController.sceneIsSetup = true;
				map.enabled = true;
				Director d = FindObjectOfType(typeof(Director)) as Director;
				d.Activate();
				assetBundleInterface.Unload(false);
				Debug.Log("Unloaded Interface ");
				this.enabled = false;
			}
		}
		
		
	}
	/// <summary>
	/// Acts only while the level bundle and its main asset exist, so repeated calls from the GUI,
	/// OnDisable, OnApplicationQuit and OnDestroy do nothing after the first. Unload(true) on each
	/// bundle also destroys the objects loaded from it, and each field is nulled.
	/// </summary>
	public void UnloadAssets()
	{
		if(assetBundleLevel != null && assetBundleLevel.mainAsset != null)
		{
			Debug.Log("Unload Assets");
			if(download != null)
			{
				download.Dispose();
				download = null;
			}
			if(assetBundleLevel != null)
			{
				assetBundleLevel.Unload(true);	
			}
			assetBundleLevel = null;
			if(assetBundleMap != null)
			{
				assetBundleMap.Unload(true);
			}
			assetBundleMap = null;
			if(assetBundleDirector != null)
			{
				assetBundleDirector.Unload(true);
			}
			assetBundleDirector = null;
			if(assetBundleSound != null)
			{						
				assetBundleSound.Unload(true);
			}
			assetBundleSound = null;
			if(assetBundleCamera != null)
			{						
				assetBundleCamera.Unload(true);	
			}
			assetBundleCamera = null;		
			if(assetBundleHero != null)
			{						
				assetBundleHero.Unload(true);	
			}
			assetBundleHero = null;
			if(assetBundleInterface != null)
			{
				assetBundleInterface.Unload(true);
			}
			assetBundleInterface = null;
			if(assetBundleProjectiles != null)
			{
				assetBundleProjectiles.Unload(true);
			}
			assetBundleProjectiles = null;
			if(assetBundleInventoryWindow != null)
			{
				assetBundleInventoryWindow.Unload(true);
			}			
			assetBundleInventoryWindow = null;	
			frame = 0;
			// Setting enabled to false calls OnDisable, which reenters this method;
			// assetBundleLevel is already null by then, so the guard ends that inner call.
			if(gameObject != null && this != null)
				this.enabled = false;
			Resources.UnloadUnusedAssets();
		}
	}
	
	void OnGUI()
	{
		GUILayout.Space(guiOffset);
		GUILayout.BeginHorizontal();
		// Same layout as the single-bundle loader, but its unload button releases every streamed
		// bundle.
		if(download == null)
		{
			if (GUILayout.Button("Download " + urlLevel))
			{
				Debug.Log("Download null");
				StartDownload();
			}
		}
		else if(download.error == null)
		{
		    // Progress of the current stage's request only, as a percentage.
		    int p = (int)(download.progress * 100);
			GUILayout.Label(p + "%");
			if (download.isDone) 
			{
				if (GUILayout.Button("Unload Resource"))
				{
					UnloadAssets();
				}
			}						
		}
		else
		{
			GUILayout.Label(download.error);
		}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Each of these lifecycle callbacks runs UnloadAssets, whose guard makes repeated runs
	/// harmless.
	/// </summary>
	void OnDisable()
	{
		Debug.Log("Disable ");
		UnloadAssets();
		
	}

	void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit ");
		UnloadAssets();
	}
	void OnDestroy()
	{
		Debug.Log("OnDestroy ");
		UnloadAssets();
	}
}
