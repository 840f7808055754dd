/*
 * Spawns snow particles at its spot on a random interval while that spot is in the playable area,
 * and checks far less often while it is outside.
 */
using UnityEngine;


[AddComponentMenu("Effect/Snow Machine")]
public class SnowMachine : MonoBehaviour{
	
	protected Map map;
	protected EffectsController effectsController;
	protected float x;
	protected float y;
	protected float z;
	protected bool destroyed;
	/// <summary>
	/// A negative counter counts toward the next check, so the first check comes after 1 s.
	/// </summary>
	protected float counter = -1f;
	
	public float spawnRate = 1f;
	public float spawnRateVariation = 1f;
	
	protected float linearDiff = 2f;
	
	// Use this for initialization
	void Start () {
		effectsController = SingletonLoader.GetEffectsController();
		if ( effectsController != null ) {
			map = SingletonLoader.GetMap();
			x = transform.position.x;
			y = 6f;
			z = transform.position.z;
		} else {
			// Without an effects controller, this object and its children are disabled, so Update
			// never runs with a null map.
			gameObject.SetActiveRecursively( false );
		}
	}
	
	// Update is called once per frame
	void Update () {
		if ( !SceneController.isPaused ) {
			counter += Time.deltaTime;
			if ( counter >= 0f ) {
				if ( map.IsObjectInPlayableArea( x, z, ref linearDiff ) ) {
					// With the defaults, the next spawn comes 1 to 2 s later.
					counter = -spawnRate - spawnRateVariation * Random.value;
					if ( effectsController != null ) {
						effectsController.MakeSnowParticles( x, y, z, 2 );
					}
				} else {
					// Outside the area, the wait grows with linearDiff as filled in by the map;
					// with 2, it is 4.25 s.
					counter = -4f - linearDiff / 8f;
				}
			}
		}
	}
	
	public void DestroySelf() {
		// The destroyed flag makes repeated calls do nothing.
		if ( !destroyed ) {
			destroyed = true;
			effectsController = null;
			map = null;
			LevelGenerator.DestroyObjectCompletely( transform );
		}
	}
}
