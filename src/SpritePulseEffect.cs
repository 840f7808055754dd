/*
 * Pulses a sprite's alpha along a sine wave, dipping below its starting alpha.
 */
using UnityEngine;

public class SpritePulseEffect : MonoBehaviour {
	
	public float pulseSpeed = 2f;
	public float pulseM = 0.6f;
	
	private Sprite sprite;
	
	private Color spriteColor;
	
	private float pulseA = 0.6f;
	private float spriteColorA;
	
	private float counter = 0f;
	
	void Awake () {
		sprite = GetComponent<Sprite>();
		spriteColor = sprite.color;
		// The alpha swings between a * (1 - pulseM) and a, the starting alpha; with a = 1 and
		// pulseM = 0.6, that is 0.4 to 1.0.
		pulseA = spriteColor.a * pulseM * 0.5f;
		spriteColorA = spriteColor.a * ( 1f - pulseM * 0.5f );
		Math.SetupLookupTables();
	}
	
	void Update () {
		counter += Time.deltaTime * pulseSpeed;
		spriteColor.a = spriteColorA + pulseA * Math.Sin( counter );
		sprite.SetColor( spriteColor );
	}
}
