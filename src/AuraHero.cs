/*
 * Hero selection glow that fades in a tinted, spinning mesh together with a rising particle
 * emitter. Awake starts both invisible and calls Appear, and Update then ramps their visibility
 * over two seconds.
 */
using UnityEngine;

public class AuraHero : MonoBehaviour
{
	public ParticleEmitter emitter;
	public Color color = new Color(1f, 0.3f, 0f, 0.5f);

	private float alpha;
	
	public HeroType type;
	public AudioClip selectionSound;
	public Transform coneTransform;

	void Awake()
	{
		Math.SetupLookupTables();

		int heroLayer = LayerMask.NameToLayer("Hero");

		emitter.emit = false;

		renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0f));
		renderer.enabled = false;

		alpha = 0f;

		Appear();
	}

	public void Appear()
	{
		emitter.rndVelocity = new Vector3(0, 0, 0);
		emitter.worldVelocity = new Vector3(0, 0.8f, 0);

		emitter.emit = true;
		renderer.enabled = true;
	}

	void Update()
	{
		transform.eulerAngles += Vector3.up*145f*Time.deltaTime;

		// alpha climbs by 0.5 per second and reaches 1 after 2 s. The tint alpha is alpha×2 capped
		// at 0.5, so it is full after 0.25 s. Emission ramps to 45 over the whole 2 s. Once alpha
		// reaches 1 this block stops running.
		if (alpha < 1)
		{
			alpha += Time.deltaTime*0.5f;

			if (alpha > 1)
			{
				alpha = 1;
			}

			renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Clamp(alpha*2f, 0, 0.5f)));
			emitter.maxEmission = emitter.minEmission = 45*alpha;
		}
	}
}
