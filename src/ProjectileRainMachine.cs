/*
 * Drops story projectiles from height 8 onto random points around its position. Setup or the
 * inspector fields configure it, and Start registers the prefab and builds damage scaled by
 * monster level. Update counts a timer up to zero, then fires and resets it to a negative delay.
 * An alwaysOn machine fires while SetOn has turned it on; otherwise it fires only when the map
 * reports its position as playable.
 */
using UnityEngine;

public class ProjectileRainMachine : MonoBehaviour {

	public Projectile projectilePrefab;
	
	public float damagePerLevel = 1.2f;
	
	protected DamageObject damageObject;
	
	protected AttackObject attackObject;
	
	protected ProjectileInfo info;
	
	public ElementType elementType;
	
	public float projectileSpawnRadius = 9.0f;

	public bool alwaysOn;
	protected bool on;
	
	public bool shakeScreen;
	
	/// <summary>
	/// Starting at -1 delays the first shot by one second.
	/// </summary>
	protected float counter = -1.0f;
	public float spawnRate = 1.0f;
	public float spawnRateVariation = 1.0f;
	
	protected Map map;
	protected ProjectileController projectileController;
	
	protected float x;
	protected float y;
	protected float z;

	protected float linearDiff = 10.0f;
	
	protected bool destroyed;
	
	public void Setup(Vector3 pos, ElementType type, Projectile projectilePrefab, bool isAlwaysOn, bool isOn, float spawnRadius, float spawnRate, float damagePerLevel, bool shake) {
		spawnRateVariation = 0.6f;
		this.spawnRate = spawnRate;
		this.projectilePrefab = projectilePrefab;
		elementType = type;
		transform.position = pos;
		x = pos.x;
		z = pos.z;
		y = 8.0f;
		alwaysOn = isAlwaysOn;
		on = isOn;
		// An alwaysOn machine that starts switched off is deactivated until SetOn(true).
		if (alwaysOn && !on) {
			gameObject.active = false;
		}
		this.damagePerLevel = damagePerLevel;
		shakeScreen = shake;
	}
	
	public void SetOn(bool isOn) {
		on = isOn;
		if (alwaysOn)
		    gameObject.active = on;
		// Sets the counter so the first shot comes about 0.05 s after switching on.
		if (on) counter = -0.05f;
	}

	void Start() {
		if (projectilePrefab == null) {
			Object.Destroy(gameObject);
			Debug.LogError("I have no projectile!");
			return;
		}
		
		projectileController = SingletonLoader.GetProjectileController();
		
		if (projectileController != null) {
			map = SingletonLoader.GetMap();
			x = transform.position.x;
			y = 8;
			z = transform.position.z;
			
			projectileController.AddStoryProjectile(projectilePrefab);
		} else {
			// With no projectile controller, the whole object is switched off.
			gameObject.SetActiveRecursively(false);
		}
		
		// For damagePerLevel 1.2 at monster level 10, the first value is (int)(1 + 3.6) = 4 and
		// the sixth is (int)(2 + 8.4) = 10.
		damageObject = new DamageObject((int)(1+damagePerLevel*GameController.GetMonsterLevel()*0.3f), 0, 0, 0, 0, (int)(2+damagePerLevel*GameController.GetMonsterLevel()*0.7f), 
										0.0f, 1.2f, 1f, 0f, 0f, 0f, 1f, false,
										0.0f, 0.0f, 1f, 1f, 0f, 0f, 
										1f, 1f, false
										);

		attackObject = new AttackObject(-5, elementType, 0);
							
		info = new ProjectileInfo(0.0f, 0.0f, 0.0f, 1.0f, false);
	}
	
	void Update() {
		if (!SceneController.isPaused) {
			// Frame time is capped, so a long frame advances the timer by at most 0.0534 s.
			float t = Mathf.Clamp(Time.deltaTime, 0.0f, 0.0534f);
			
			counter += t;
			
			if (counter >= 0.0f) {
				if ((alwaysOn && on)||
				    (map.IsObjectInPlayableArea(x, z, ref linearDiff))) {
					// The next shot comes after spawnRate plus up to spawnRateVariation seconds;
					// with 1 and Setup's 0.6, that is 1 to 1.6 s.
					counter = -spawnRate-spawnRateVariation*Random.value;
					if (projectileController != null) {
						// Picks a uniform point in a square of side 2 * projectileSpawnRadius
						// centred on the machine.
						projectileController.SpawnProjectile(ProjectileType.StoryProjectile, info, damageObject, null, 
							new Vector3(x-Random.value*projectileSpawnRadius*2+projectileSpawnRadius, 
								y, z-Random.value*projectileSpawnRadius*2+projectileSpawnRadius),
							0f, true, 1f);
					}
				} else {
					// Not eligible: retry after 4 + linearDiff / 8 seconds, using the value
					// IsObjectInPlayableArea wrote back; 10 gives 5.25 s.
					counter = -4.0f-linearDiff/8.0f;
				}
			}
		}
	}
	
	public void DestroySelf() {
		// The destroyed flag makes repeated calls do nothing.
		if (!destroyed) {
			projectilePrefab = null;
			destroyed = true;
			projectileController = null;
            map = null;
			LevelGenerator.DestroyObjectCompletely(transform);
		}
	}
}
