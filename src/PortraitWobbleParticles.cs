/*
 * Varies the random velocity of every child particle emitter in a slow, irregular pulse.
 */
using System;
using UnityEngine;

public class PortraitWobbleParticles : MonoBehaviour{
	
	private float wobbleCounter = 0f;
	private float wobbleSinCounter = 0f;
	
	private ParticleEmitter[] pEmitters;
	
	// Use this for initialization
	void Start () {
		Math.SetupLookupTables();
		pEmitters = GetComponentsInChildren<ParticleEmitter>();
	}
	
	// Update is called once per frame
	void Update () {
		// The phase speed swings between -0.31 and 0.91, so the pulse occasionally runs backward.
		// The squared sine keeps each emitter's X and Y random velocity between 0 and 50.
		wobbleCounter += Time.deltaTime * (0.3f + 0.61f*Math.Sin(wobbleSinCounter));
		wobbleSinCounter += Time.deltaTime * 0.5258f;
		float sin = Math.Sin(wobbleCounter);
		float sin2 = sin*sin;
		for (int i = 0; i < pEmitters.Length; i++) {
			pEmitters[i].rndVelocity = (Vector3.right + Vector3.up) * 50f * sin2;
		}
	}
}
