/*
 * Scrolls the second material of a renderer, keeping X and Y offsets shared through static fields.
 */
using UnityEngine;


public class SkinEffect : MonoBehaviour {
	
	protected Material secondaryMaterial;
	
	protected static int updatedFrame;
	protected int localUpdatedFrame;
	public float yInc = 0.02f;
	public float xInc;
	
	protected static float xOffset;
	protected static float yOffset = 0;
	
	protected float t;
	
	// Use this for initialization
	void Awake () {
		updatedFrame = 0;
		localUpdatedFrame = 0;
		// Renderers with one material disable this component, so Update never runs without
		// secondaryMaterial.
		if ( renderer.materials.Length > 1 ) {
			secondaryMaterial = renderer.materials[1];
		} else {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		localUpdatedFrame++;
		// Only the instance that passes the shared frame counter first in a frame advances the
		// shared offsets and writes them to its material. The others sync their counters and skip
		// the update.
		if ( localUpdatedFrame > updatedFrame ) {
			updatedFrame = localUpdatedFrame;
			t = Time.deltaTime;
			yOffset += yInc * t;
			xOffset += xInc * t;
			secondaryMaterial.SetTextureOffset( "_MainTex", new Vector2( xOffset, yOffset ) );
		} else {
			localUpdatedFrame = updatedFrame;
		}
	}
}
