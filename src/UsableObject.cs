/*
 * Places an interactive object on the tile grid and keeps its registration with the map in step
 * with the play area. Awake fetches the shared singletons, and a Restart overload snaps the
 * position, claims the covered tiles and shows the object. Update then polls now and then, adding
 * the object to the map's usable list when it is in the playable area and removing it when it
 * leaves. Use removes it, hides any linked object, blocks its tiles and plays a sound.
 */
using UnityEngine;
using System.Collections.Generic;



/**
 * Base class for usable objects placed on the map
 */
[AddComponentMenu("Usable Objects/Usable")]
public class UsableObject : MonoBehaviour{
	protected Map map;
	
	protected SceneController sceneController;

	protected EffectsController effectsController;
	
	/// <summary>
	/// counter starts just below checkTime, so the first visibility check runs shortly after the
	/// object appears instead of a full interval later.
	/// </summary>
	protected float checkTime = 2.0f;
	protected float counter = 1.93f;
	/// <summary>
	/// Passed by ref to IsObjectInPlayableArea, so the map may rewrite it, and SetCheckTime adds a
	/// tenth of it to the polling interval.
	/// </summary>
	protected float linearDiff = 25;
	protected float checkTimeAmount = 3.5f;
	
	public int tilesWide = 2;
	public int tilesDeep = 1;
	public float radius = 1.0f;
	public float chanceToSpawn = 1f;
	
	public float x;
	public float z;
	
	protected bool activated;
	
	protected bool used = false;
	
	//tiles occupied by the object
	protected Point[] occupiedTiles;
	
	public LevelType levelType;
	
	public UsableSound usableSound;
	
	public GameObject deactivateObjectOnUse;
	
	public bool forcePosition;
	
	protected bool destroyed = false;
	
	protected bool lootSpawned = false;
	
	/**
	 * The sound component for this object
	 */
	protected Sound sound;
	
	
	
	protected virtual void Awake () {
		map = SingletonLoader.GetMap();
		
		sceneController = SingletonLoader.GetSceneController();
		
		effectsController = SingletonLoader.GetEffectsController();
		
		sound = SingletonLoader.GetSound();
	}
	
	public virtual void Restart(Point p, float eulerY) {
		
		// With chanceToSpawn at 0.3, Random.value exceeds it about 70% of the time, and the object
		// then stays hidden and claims no tiles.
		if(chanceToSpawn < 1 && Random.value > chanceToSpawn) {
			
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		if(!forcePosition) {
		
			// An odd footprint is centred on a tile middle and an even one on a tile edge: three
			// wide at x 4.7 gives 4.5, two wide gives 5.
			if(tilesWide % 2 == 1 && tilesDeep %2 == 1) {
				transform.position = new Vector3(Mathf.Floor(transform.position.x)+.5f, transform.position.y, Mathf.Floor(transform.position.z)+.5f);
			} 
			else if(tilesWide % 2 == 0 && tilesDeep %2 == 1) {
				transform.position = new Vector3(Mathf.Round(transform.position.x), transform.position.y, Mathf.Floor(transform.position.z)+.5f);
			}
			else if(tilesWide % 2 == 1 && tilesDeep %2 == 0) {
				transform.position = new Vector3(Mathf.Floor(transform.position.x)+.5f, transform.position.y, Mathf.Round(transform.position.z));
			}
			else if(tilesWide % 2 == 0 && tilesDeep %2 == 0) {
				transform.position = new Vector3(Mathf.Round(transform.position.x), transform.position.y, Mathf.Round(transform.position.z));
			}
			
			x = transform.position.x;
			z = transform.position.z;
			
			List<Point> t = new List<Point>();
			
			// The offsets centre the footprint on p: a width of 2 gives -1 and 0, and a width of 3
			// gives -1 to 1.
			for(int r=-(tilesWide/2); r<-(tilesWide/2)+tilesWide; r++) {
				
				for(int c=-(tilesDeep/2); c<-(tilesDeep/2)+tilesDeep; c++) {
					
					map.MakeTileUsable(p.row+r, p.collumn+c, this);
					t.Add(new Point(p.row+r, p.collumn+c, true));
				}
			}
			
			// With forcePosition set, no tiles are claimed here and occupiedTiles keeps its
			// earlier value.
			occupiedTiles = t.ToArray();		
		}
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, eulerY, transform.eulerAngles.z);
		used = false;
		
		gameObject.SetActiveRecursively(true);
		
		// Without a hero, disabling the component stops Update, so no visibility polling takes
		// place.
		if(SingletonLoader.GetHero() == null) {
			enabled = false;
		}
		
	}
	
	public virtual void Restart() {
		
		//destroyed objects are not restarted
		if(destroyed) {
			return;
		}
		
		SnapPosition();
		
		OccupyTiles();
		
		used = false;
		
		gameObject.SetActiveRecursively(true);
		
		
		
		if(SingletonLoader.GetHero() == null) {
			enabled = false;
		}
	}
	
	public virtual void AddPotionChance(){
	}
	
	
	protected virtual void OccupyTiles() {
		x = transform.position.x;
		z = transform.position.z;
		
		if(map == null) {
			map = SingletonLoader.GetMap();
		}
		
		// The cast truncates, so a snapped x of 4.5 gives row 4 and a snapped x of 5 with width 2
		// covers rows 4 and 5.
		int actrow = (int)x;
		int actcol = (int)z;
		
		List<Point> t = new List<Point>();
			
		for(int r=-(tilesWide/2); r<-(tilesWide/2)+tilesWide; r++) {	
			for(int c=-(tilesDeep/2); c<-(tilesDeep/2)+tilesDeep; c++) {
				
				map.MakeTileUsable(actrow+r, actcol+c, this);
				t.Add(new Point(actrow+r, actcol+c, true));
			}
		}
		
		occupiedTiles = t.ToArray();
	}
	
	public void SnapPosition() {
		// NameToLayer returns -1 for an unknown layer name, and the check then leaves the layer
		// unchanged.
		LayerMask ground = LayerMask.NameToLayer("Ground");
		
		if((int)ground >= 0) {
			gameObject.layer = ground;
		}
		
		if(!forcePosition) {
			if(tilesWide % 2 == 1 && tilesDeep %2 == 1) {
				transform.position = new Vector3(Mathf.Floor(transform.position.x)+.5f, transform.position.y, Mathf.Floor(transform.position.z)+.5f);
			} 
			else if(tilesWide % 2 == 0 && tilesDeep %2 == 1) {
				transform.position = new Vector3(Mathf.Round(transform.position.x), transform.position.y, Mathf.Floor(transform.position.z)+.5f);
			}
			else if(tilesWide % 2 == 1 && tilesDeep %2 == 0) {
				transform.position = new Vector3(Mathf.Floor(transform.position.x)+.5f, transform.position.y, Mathf.Round(transform.position.z));
			}
			else if(tilesWide % 2 == 0 && tilesDeep %2 == 0) {
				transform.position = new Vector3(Mathf.Round(transform.position.x), transform.position.y, Mathf.Round(transform.position.z));
			}
		}
			
		x = transform.position.x;
		z = transform.position.z;
	}
	
	public virtual bool Use( ) {
		
		//removes this object from the map's usable objects
		map.RemoveUsableObject(this);
		
		activated = false;
		used = true;
		
		// The particles play only while the linked object is still active, so a repeated Use shows
		// no second burst.
		if(deactivateObjectOnUse != null && deactivateObjectOnUse.active) {
			Color c = new Color(1f, .65f, 0f, 1.0f);
			effectsController.MakeHolyParticles(deactivateObjectOnUse.transform.position.x, deactivateObjectOnUse.transform.position.y, deactivateObjectOnUse.transform.position.z, .15f, Vector3.up, 20, c);
			deactivateObjectOnUse.SetActiveRecursively(false);
		}
		
		// Blocking the tiles keeps movement off the spot after use.
		for(int i=0; i<occupiedTiles.Length; i++) {
			map.MakeTileImpassable(occupiedTiles[i].row, occupiedTiles[i].collumn);
		}
		
		PlaySound();
		return true;
	}
	
	public virtual void UseForced() {
		Use();
	}
	
	protected virtual void PlaySound() {
		
		if(usableSound != null) {
			if(usableSound.useOrSmash != null && usableSound.useOrSmashVariation != null) {
				// The two clips are chosen about 50/50; when useOrSmash is missing, nothing plays,
				// even if a variation is set.
				if(Random.value > .5f) {
					sound.PlaySoundExplosion(usableSound.useOrSmash, usableSound.volume);
				} else {
					sound.PlaySoundExplosion(usableSound.useOrSmashVariation, usableSound.volume);
				}
			} else if(usableSound.useOrSmash != null) {
				sound.PlaySoundExplosion(usableSound.useOrSmash, usableSound.volume);
			}
		}
	}
	
	protected virtual void Animate() {
		
	}
	
	protected virtual void ActivateObject() {
		map.AddUsableObject(this);
		
		activated = true;
	}
	
	public virtual void DeactivateObject() {
		
		map.RemoveUsableObject(this);
		
		activated = false;
	}
	
	protected virtual bool CheckIsVisible() {
		return map.IsObjectInPlayableArea(x, z, ref linearDiff);
	}
	
	protected virtual bool CheckIsInvisible() {
		return !map.IsObjectInPlayableArea(x, z, ref linearDiff);
	}
	
	public virtual bool IsXperiaUsable() {
		return false;
	}
	
	public virtual string GetUseMessage() {
		return string.Empty;
	}
	

	
	/// <summary>
	/// With checkTimeAmount 3.5 and linearDiff 25, timeM 0.43 gives 1.505 + 2.5 = 4.005 seconds and
	/// timeM 1 gives 6 seconds, while a pause gives 1.75.
	/// </summary>
	protected virtual void SetCheckTime(float timeM) {
		
		if(SceneController.isPaused) {
			checkTime = checkTimeAmount * .5f;
		}
		else {
			checkTime = (checkTimeAmount * timeM) + (linearDiff/10f);
		}
	}

	
	protected virtual void Update() {
		if(!used) {
			if(counter < checkTime) {
				// Clamping each step to 0.066 seconds keeps one long frame from skipping most of
				// the wait.
				counter += Mathf.Clamp(Time.deltaTime, 0, .066f);
			}
			//check only once in a while
			else if(!SceneController.isPaused) {
				
				// While the game is paused the counter stays full, so the check runs on the first
				// unpaused frame.
				counter = 0;
				if(!activated) {
					if(CheckIsVisible()) {
						ActivateObject();			
					} else {
						SetCheckTime(.43f);
					}
					
				} else{
					if(CheckIsInvisible()) {
						DeactivateObject();
					} else {
						SetCheckTime(1f);
					}
				}
			}
			
		} else {
			// Once used, polling stops and only Animate runs each frame.
			Animate();
		}
		
	}
	

	
	public virtual void DestroySelf() {
		effectsController = null;
		// The destroyed flag makes repeat calls do nothing and makes the parameterless Restart
		// skip this object.
		if(!destroyed) {
			destroyed = true;
			effectsController = null;
			
			map = null;
			if(gameObject != null) {
				Destroy(gameObject);
				if(this != null) {
					Destroy(this);
				}
			}
		}
	}
}
