/*
 * Turns its inspector lighting values into a TriggerLighting registered on the map at its
 * truncated position, covering triggerRows by triggerCollumns tiles. It then removes its own
 * object on the second frame.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker Lighting")]
public class TriggerLightingMaker: MonoBehaviour {
	
	public Color ambientLightColor = Color.white;
	
	public float groundLightRange = -1;
	public float groundLightIntensity = -1;
	public Color groundLightColor = Color.black;
	
	public float enemiesLightRange = -1;
	public float enemiesLightIntensity = -1;
	public Color enemiesLightColor = Color.black;
	
	public bool changeHeroSkin;
	public Color heroEmissionColor = Color.black;
	public Color heroSkinColor = Color.black;
	
	public int triggerRows = 14;
	public int triggerCollumns = 3;
	
	
	private int frame = 0;
	
	private void Start(){
		Map map = SingletonLoader.GetMap();
		
		// Nothing is registered when no map is loaded.
		if (map != null){
			int x = (int)transform.position.x;
			int z = (int)transform.position.z;
			// Only colours, floats and a bool are passed in, all value types, so the trigger holds
			// no reference to this component.
			map.AddTrigger(x, z, new TriggerLighting(map, ambientLightColor, groundLightColor, groundLightIntensity, groundLightRange, enemiesLightColor, enemiesLightIntensity, enemiesLightRange, changeHeroSkin, heroEmissionColor, heroSkinColor), triggerRows, triggerCollumns);
		}
	}
	
	private void Update(){
		frame++;
		// Start runs before the first Update, so the trigger is already registered when the object
		// is destroyed here on frame 2.
		if (frame == 2){
			Destroy(gameObject);
		}
	}
}
