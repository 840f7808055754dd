/*
 * Spawns a burst of gore pieces laid out like a prefab GibHolder's pieces. Setup fetches the
 * effects controller, and it has to run before Restart. Restart uses this object's transform to
 * turn each prefab piece's local placement into a world position. It then starts one inactive
 * pooled Gib per prefab piece and hides the holder again.
 */
using UnityEngine;

[AddComponentMenu("Effect/GibHolder")]
public class GibHolder : MonoBehaviour {
	
	public Gib[] gibs;
	
	private Map map;
	private EffectsController effectsController;
	
	public LevelType levelType;
	
	private Gib gib;
	
	private int gibsLength = 1;
	
	void Awake () {
		gameObject.active = false;
	}
	
	public Gib[] GetGibs () {
		return gibs;
	}
	
	public void Setup () {
		map = SingletonLoader.GetMap () as Map;
		effectsController = SingletonLoader.GetEffectsController () as EffectsController;
	}
	
	public void Restart (	GibHolder gibHolderPrefab, 
							Vector3 position, Vector3 scale, Quaternion rotation,
							Material material,
							float force, float xI, float zI, float rI) 
	{
		if (gibHolderPrefab != null) {
			gib = effectsController.FindInactiveGib();
			if (gib != null) {
				transform.position = position;
				transform.rotation = rotation;
				transform.localScale = scale;
				
				// Array Clone is a shallow copy, so the entries still refer to the prefab's Gib
				// components and are read only for their layout and mesh.
				gibs = (Gib[]) gibHolderPrefab.GetGibs().Clone();
				gibsLength = gibs.Length;
				
				for (int i=0; i<gibsLength; i++) {
					if (gib != null) {
						gib.gameObject.layer = gibHolderPrefab.gameObject.layer;
						
						// Parenting to the holder for a moment lets the prefab's local position
						// and scale take on the holder's position, rotation and scale, before the
						// piece is detached again.
						gib.transform.parent = transform;
						gib.transform.localPosition = gibs[i].localPosition;
						gib.transform.localScale = gibs[i].localScale;
						gib.transform.localRotation = Quaternion.identity;
						
						gib.transform.parent = null;
						// The offset passed is the world offset from the spawn point, which sets
						// each piece's outward velocity.
						gib.Restart(gib.transform.position-position, gibs[i].mesh, material, force, xI, zI, rI);
					}
					
					if (i<gibsLength) {
						gib = effectsController.FindInactiveGib();
					}
				}
			}
		}
		gameObject.active = false;
	}
	
	public void DestroySelf () {
		effectsController = (EffectsController) null;
		gib = (Gib) null;
		
		if (gibs != null) {
			for (int i=0;i<gibs.Length;i++) {
				gibs[i] = null;
			}
		}
		gibs = null;
		map = (Map) null;
	}
}
