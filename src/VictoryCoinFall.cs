/*
 * Animates one coin. Restart places it on an ellipse around the emitter with an outward and upward
 * kick. Update then grows it to its scale, spins it, and applies gravity and drag until it drops
 * below y -400, when it deactivates itself.
 */
using UnityEngine;

///<summary>
///Moves the transform through the air bouncing off the bottom of the view, representing a dropped coin.
///</summary>
public class VictoryCoinFall : MonoBehaviour {
	private Transform coinTransform;
	
	private float xI;
	private float yI;
	
	private float desiredScale = 1;
	
	void Awake () {
		coinTransform = transform;
		Math.SetupLookupTables();
		// Each coin gets a random final size between 0.8 and 1.2 times its starting scale.
		desiredScale = coinTransform.localScale.x * (0.8f + Random.value * 0.4f);
	}
	
	public void Restart (Vector3 position, float random, float emitterHeight, float emitterWidth) {
		float radialSplit = random * Mathf.PI * 2; 
		Vector2 positionOnCircle = Math.Point2OnCircle(radialSplit, 1);
			
		coinTransform.position = position + new Vector3(emitterWidth * positionOnCircle.x, emitterHeight * positionOnCircle.y, 0);
		
		float iMultiplier = 0.2f + Random.value * 2.5f;
			
		yI = (positionOnCircle.y * 40 + 90) * iMultiplier;
		xI = (positionOnCircle.x) * 100 * iMultiplier;
		
		coinTransform.localScale = Vector3.one * desiredScale * 0.01f;
		
		coinTransform.eulerAngles = new Vector3(radialSplit / Mathf.PI * 180, 0, 0);
		
		gameObject.active = true;
	}

	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		
		// Eases scale toward desiredScale at a rate of 7 per second, starting from the 1% set in
		// Restart.
		coinTransform.localScale = coinTransform.localScale * (1 - deltaTime * 7) + Vector3.one * (desiredScale * deltaTime * 7);
		coinTransform.Rotate(0, 400 * deltaTime, 0, Space.Self);
		
		xI = xI * (1 - deltaTime * 3f);
		yI -= (1600) * deltaTime;
		yI = yI * (1 - deltaTime * 1f);
		
		coinTransform.Translate(xI * deltaTime, yI * deltaTime, 0, Space.World);
		
		if (coinTransform.position.y < -400) {
			gameObject.active = false;
		}
	}
}
