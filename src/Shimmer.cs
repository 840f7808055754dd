/*
 * Cycles the tint and texture offset of a material while the map reports its fixed position as
 * visible.
 */
using UnityEngine;


public class Shimmer : MonoBehaviour {
	
	public Color shimmerColor = new Color( 0.25f, 0.25f, 0.25f, 0.5f );
	public float sin = -1f;
	
	protected float thinkCounter;
	protected bool visible;
	
	protected Map map;
	
	protected float x;
	protected float z;
	public float intensity = 1f;

	// Use this for initialization
	void Start () {
		// -1 marks an unset phase and is replaced with a random starting phase.
		if ( sin == -1f ) {
			sin = Random.value * Mathf.PI * 2f;
		}
		Math.SetupLookupTables();
		map = SingletonLoader.GetMap();
		x = transform.position.x;
		z = transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		thinkCounter += Time.deltaTime;
		// Visibility is checked only every 1.5 s, so the shimmer can lag changes in visibility by
		// up to that long.
		if ( thinkCounter > 1.5f ) {
			visible = map.IsEnemyVisible( x, z );
			thinkCounter -= 1.5f;
		}
		if ( visible ) {
			sin += Time.deltaTime;
			// Each channel's phase is offset by 2 radians and ranges from one to three times its
			// shimmerColor value; a red of 0.25 swings from 0.25 to 0.75. All channels are then
			// scaled by intensity.
			renderer.material.SetColor( "_TintColor", new Color( 
				( Math.Sin( sin  )+1) * shimmerColor.r + shimmerColor.r,
				( Math.Sin( sin+2 )+1) * shimmerColor.g + shimmerColor.g,
				( Math.Sin( sin+4 )+1) * shimmerColor.b + shimmerColor.b,
				0.5f ) * intensity ) ;
			renderer.material.SetTextureOffset( "_MainTex", new Vector2( sin * 0.05f, 0.004f ) );
		}
	}
}
