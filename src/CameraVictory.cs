/*
 * Fades in a glow tint and blends the camera background between two colours, starting particles
 * and music once at start.
 */
using UnityEngine;

public class CameraVictory : MonoBehaviour
{
	
	public Renderer glowRenderer;
	private Material glowMaterial;
	public Camera cam;
	public ParticleEmitter particles;
	
	protected Sound sound;
	
	public float alpha;
	
	void Start()
	{
		glowMaterial = glowRenderer.material;
		glowMaterial.SetColor("_TintColor", new Color(0.6117647f,0.6117647f,0.50980395f,0));
		particles.emit = true;
		alpha = 0;
		sound = FindObjectOfType(typeof(Sound)) as Sound;
		
		if (sound != null) {
			sound.FadeInMusic();
		}
	}
	
	void Update()
	{
		if (alpha < 0.35f) {
			alpha += Time.deltaTime/16f;
			glowMaterial.SetColor("_TintColor", new Color(0.6117647f,0.6117647f,0.50980395f,alpha));
			// a runs from 0 to 1, so the background goes from 40,40,40 to 72,52,12 over about 5.6
			// seconds (0.35 × 16).
			float a = alpha/0.35F;
			float b = 1-a;
			cam.backgroundColor = new Color((a*72f+40f*b)/255f, (a*52+b*40f)/255f, (a*12f+40f*b)/255f, 1);
		}
	}
}
