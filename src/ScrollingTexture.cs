/*
 * Scrolls a material's main texture offset at a steady rate, with a sine wobble added on X.
 */
using UnityEngine;


public class ScrollingTexture : MonoBehaviour {

	public float scrollX;
	public float scrollY = 0.02f;
	public float wobbleX = 0.01f;
	public float wobbleSpeed = 0.7f;
	
	protected float counter = 0f;
	
	private float xS;
	private float yS;
	
	protected Material sharedMaterial;

	// Use this for initialization
	void Start () {
		xS = yS = 0f;
		// renderer.material gives this renderer its own material instance, so scrolling leaves
		// other objects using the same asset unchanged.
		sharedMaterial = renderer.material;
		Math.SetupLookupTables();
	}
	
	// Update is called once per frame
	void Update () {
		counter += Time.deltaTime;
		// X advances at scrollX plus a wobble of up to wobbleX, so with scrollX 0 the texture
		// drifts back and forth.
		xS += (scrollX + Math.Sin( counter * wobbleSpeed ) * wobbleX ) * Time.deltaTime;
		yS += scrollY * Time.deltaTime;
		sharedMaterial.SetTextureOffset( "_MainTex", new Vector2( xS, yS ) );
	}
}
