/*
 * Runs one selectable hero aura: a click or tap that hits this object's collider on the "Hero"
 * layer switches it on, plays a sound, and switches off the two sibling auras. While it is on,
 * Appear sets the title sprite to this hero's row of the sprite sheet and publishes the choice
 * through Map.heroType and CharacterCameraController.selectedHero. Update spins the aura and its
 * cone in opposite directions and fades their tint and particle emission in or out according to
 * switchedOn. The static canSelect flag is shared by every instance and blocks all selection while
 * false.
 */
using UnityEngine;

public class AuraSelection : MonoBehaviour {

	public ParticleEmitter emitter;
	private float alpha;
	public HeroType type;
	public ButtonSimple title;
	public AudioClip selectionSound;
	public AudioClip clickSound;
	public Transform coneTransform;
	public Renderer coneRenderer;
	/// <summary>
	/// Bitmask of the single "Hero" layer, built in Awake: layer index n gives 1 &lt;&lt; n.
	/// </summary>
	private LayerMask mask;
	public static bool canSelect = true;
	public AuraSelection other1;
	public AuraSelection other2;
	public Color color = new Color(1f,0.3f,0f,0.5f);
	protected Sound sound;

	/// <summary>
	/// Drives Update's fade direction: true fades in toward alpha 1, false fades out toward 0.
	/// </summary>
	private bool switchedOn;

	void Awake () {
		Math.SetupLookupTables();
		Loader loader = FindObjectOfType(typeof(Loader)) as Loader;
		if (loader != null) {
			loader.ResumeGame();
		}
		int l = LayerMask.NameToLayer("Hero");
		mask = 1 << l;
		emitter.emit = false;
		Debug.Log("Show Aura "+name+" mask "+mask);
		// Both materials start with zero alpha and the renderers start hidden, so the first
		// fade-in begins from invisible.
		renderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b, 0f));
		coneRenderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b,0f));
		coneRenderer.enabled = false;
		renderer.enabled = false;
		
		RenderSettings.ambientLight = new Color(0.7f,0.7f,0.7f,1f);
		
		sound = FindObjectOfType(typeof(Sound)) as Sound;
	}
	
	public void Appear() {
		Map.heroType = type;
		// Fires a burst of 30 particles with wide random velocity, then switches to a slow upward
		// drift for continuous emission.
		emitter.rndVelocity = new Vector3(3f,3f,3f);
		emitter.worldVelocity = new Vector3(0f,3f,0f);
		emitter.Emit(30);
		emitter.rndVelocity = new Vector3(0f,0f,0f);
		emitter.worldVelocity = new Vector3(0f,0.2f,0f);
		emitter.emit = switchedOn = true;
		coneRenderer.enabled = true;
		renderer.enabled = true;
		if (sound == null) {
			sound = FindObjectOfType(typeof(Sound)) as Sound;
		}
		sound.PlaySoundEffect(selectionSound, 0.5f);
		Vector2 lowerLeft;
		// Each hero picks a title row 128 pixels apart on the sprite sheet; an unknown type falls
		// back to the origin.
		switch(type) {
			case HeroType.BattleMage:
				lowerLeft = new Vector2(48, 364f);
				break;
			case HeroType.BladeMaster:
				lowerLeft = new Vector2(48, 236f);
				break;
			case HeroType.DarkRanger:
				lowerLeft = new Vector2(48, 108f);
				break;
			default:
				lowerLeft = Vector2.zero;
				break;		
		}
		title.unhilightLowerLeftPixel = lowerLeft;
		title.hilightLowerLeftPixel = lowerLeft;
		title.GetComponent<Sprite>().SetLowerLeftPixel(lowerLeft);
		title.Appear();
		// other1 and other2 must reference the two other auras, so only this one stays switched
		// on.
		other1.Dissappear();
		other2.Dissappear();
		CharacterCameraController.selectedHero = this;
	}
	
	public void Dissappear() {
		// Only stops emission and clears the flag; the renderers stay enabled until Update has
		// faded alpha below zero.
		emitter.emit = switchedOn = false;
	}
	
	void Update() {
		if (Input.GetButtonDown("Fire1")) {
			// This ray is used only when gotTouch is set by the mouse or a touch below.
			Ray ray = new Ray(Vector3.zero, Vector3.up);
			RaycastHit[] hits;
			bool gotTouch = false;
			if (Application.platform != RuntimePlatform.IPhonePlayer) {
				gotTouch = true;
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			} else {
				// On iPhone the first touch in its Began phase supplies the ray; with no new touch
				// nothing is cast.
				foreach (var touch in Input.touches) {
					if (touch.phase == TouchPhase.Began) {
						gotTouch = true;
						ray = Camera.main.ScreenPointToRay(touch.position);
						break;
					}
				}
			}
			Debug.Log("Fire Aura "+name+" mask "+mask+" canSelect "+canSelect+" switchedOn "+switchedOn);
			if (gotTouch) {
				// RaycastAll returns every hit along the ray, so this aura still counts when
				// another Hero-layer collider lies in front of it.
				hits = Physics.RaycastAll(ray, 1000f, mask);
				Debug.Log("Fire Aura "+name+" hits "+hits.Length);
				for (int h = 0; h < hits.Length; h++) {
					if (hits[h].collider == collider) {
						Debug.Log("Hit this "+name);
						if ((!switchedOn) && (canSelect) ) {
							Appear();
						} else if (canSelect) {
							if (sound == null) {
								sound = FindObjectOfType(typeof(Sound)) as Sound;
							}
							sound.PlaySoundEffect(clickSound, 0.5f);
						}
					}
				}
			}
		}
		transform.eulerAngles += Vector3.up*145f*Time.deltaTime;
		coneTransform.eulerAngles -= Vector3.up*115f*Time.deltaTime;
		if (switchedOn) {
			// Fades in at 0.5 per second, reaching full in 2 s. The cone tint caps at 0.09 once
			// alpha reaches 0.45, the ring caps at 0.5 once alpha reaches 0.25, and emission rises
			// to 45.
			if (alpha < 1f) {
				alpha += Time.deltaTime*0.5f;
				if (alpha > 1f) {
					alpha = 1f;
				}
				coneRenderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b,Mathf.Clamp(alpha*0.2f,0f,0.09f)));
				renderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b,Mathf.Clamp(alpha*2f,0f,0.5f)));
				float m = 45f*alpha;
				emitter.maxEmission = emitter.minEmission = m;
			}
		} else if (alpha > 0f) {
			alpha -= Time.deltaTime;
			if (alpha < 0f) {
				alpha = 0f;
				coneRenderer.enabled = false;
				renderer.enabled = false;
			}
			coneRenderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b,Mathf.Clamp(alpha*0.2f,0f,0.09f)));
			renderer.material.SetColor("_TintColor", new Color(color.r,color.g,color.b,Mathf.Clamp(alpha*2f,0f,0.5f)));
			float m = 60f*alpha;
			emitter.maxEmission = emitter.minEmission = m;
		}
	}
}
