/*
 * Runs the inventory screen's scene object. When a map is present, it registers itself with the
 * scene controller and the map's hero. It is then hidden until Restart turns it on and adjusts it
 * for the platform. Colored particle pairs show one fire color at a time. UpdateText fills the
 * text panel with the hero's calculated stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryWindow : MonoBehaviour {
	
	public Hero bladeMasterInventoryPrefab;
	public Hero darkRangerInventoryPrefab;
	public Hero battleMageInventoryPrefab;
	
	public ParticleEmitter blueFire;
	public ParticleEmitter blueSparks;
	public ParticleEmitter redFire;
	public ParticleEmitter redSparks;
	public ParticleEmitter greenFire;
	public ParticleEmitter greenSparks;
	public ParticleEmitter purpleFire;
	public ParticleEmitter purpleSparks;
	public ParticleEmitter whiteSparks;
	
	public SpriteText spriteText;
	
	public static Hero inventoryHero;
	
	private Map map;
	
	private Hero mapHero;
	private bool started = false;
	private int calculatedStatsCount;
	private List<Material> savedMaterials;
	
	/// <summary>
	/// Registration only happens when a map singleton exists. Without one, mapHero stays null.
	/// </summary>
	void Awake() {
		if (map == null) {
			map = SingletonLoader.GetMap();
		}
		if(map != null) {
			SceneController sc = SingletonLoader.GetSceneController();
			sc.SetInventoryWindow(this);
			mapHero = SingletonLoader.GetHero();
			if(mapHero != null) {
				mapHero.RegisterInventoryWindow(this);
			}
		}
	}
	
	/// <summary>
	/// Restart runs only if nothing has called it yet. The whole hierarchy is then deactivated so
	/// the window starts hidden.
	/// </summary>
	void Start() {
		if (!started) Restart();
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Vector3.left multiplied by a negative factor points right. Handheld consoles therefore place
	/// the hero 0.125 to the right, phones 0.214 to the left, and other platforms 0.062 to the
	/// left, in local units.
	/// </summary>
	public Vector3 GetInventoryHeroPosition() {
		switch(Platform.currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return transform.TransformPoint(Vector3.left * -0.125f);
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return transform.TransformPoint(Vector3.left * 0.214f);
			default:
				return transform.TransformPoint(Vector3.left * 0.062f);
		}
	}
	
	/// <summary>
	/// Activates the window and its children before touching the particles and text, which live in
	/// that hierarchy.
	/// </summary>
	public void Restart() {
		gameObject.SetActiveRecursively(true);
		started = true;
		if(inventoryHero == null) {
			if (map == null) {
				map = SingletonLoader.GetMap();
			}
		}
		SwitchOffFires();
		AdjustTextForPlatform();
	}
	
	public void SwitchOffFires() {
		blueFire.emit = false;
		blueSparks.emit = false;
		redFire.emit = false;
		redSparks.emit = false;
		greenFire.emit = false;
		greenSparks.emit = false;
		purpleFire.emit = false;
		purpleSparks.emit = false;
		whiteSparks.emit = false;
	}
	
	/// <summary>
	/// Every MakeFire method first switches all emitters off, so only one color is lit at a time.
	/// White has sparks only.
	/// </summary>
	public void MakeFireRed() {
		SwitchOffFires();
		redFire.emit = true;
		redSparks.emit = true;		
	}
	
	public void MakeFireBlue() {
		SwitchOffFires();
		blueFire.emit = true;
		blueSparks.emit = true;		
	}
	
	public void MakeFireGreen() {
		SwitchOffFires();
		greenFire.emit = true;
		greenSparks.emit = true;		
	}
	
	public void MakeFireWhite() {
		SwitchOffFires();
		whiteSparks.emit = true;
	}
	
	public void MakeFirePurple() {
		SwitchOffFires();
		purpleFire.emit = true;
		purpleSparks.emit = true;		
	}
	
	/// <summary>
	/// This relies on mapHero having been found in Awake; its stats string becomes the whole text.
	/// </summary>
	public void UpdateText() {
		if (map == null) {
			map = SingletonLoader.GetMap();
		}
		
		spriteText.Reset();
		string theText = mapHero.GetCalculatedStats();
		spriteText.Text = theText;
		spriteText.Redraw();
	}
	
	void Update () {
		
	}
	
	public void DestroySelf() {
		Destroy(gameObject);		
	}
	
	/// <summary>
	/// Only the listed platforms get a narrower field of view and a moved, rescaled text block. A
	/// ViewportCorrector is added to the window camera once, the first time it is missing.
	/// </summary>
	private void AdjustTextForPlatform() {
		GameObject windowCamera = GameObject.Find("InventoryWindowCamera");
		switch(Platform.currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				if (windowCamera && windowCamera.camera) {
					windowCamera.camera.fieldOfView = 50f;
				}
				spriteText.transform.position = new Vector3(-0.825f, 0.24f, -1.47f);
				spriteText.transform.localScale = new Vector3(0.004f, 0.004f, 0.01f);
				break;
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				if (windowCamera && windowCamera.camera) {
					windowCamera.camera.fieldOfView = 50f;
				}
				spriteText.transform.position = new Vector3(-1f, 0.21f, -1.47f);
				spriteText.transform.localScale = new Vector3(0.005f, 0.005f, 0.01f);
				break;
			default:
				break;
		}
		if (windowCamera != null && windowCamera.GetComponent<ViewportCorrector>() == null) {
			windowCamera.AddComponent<ViewportCorrector>();
		}
	}
}
