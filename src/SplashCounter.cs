/*
 * Fades the tint alpha of a splash material up for counterTime seconds and then back down, then
 * loads CharacterSelect. Particles start after two seconds and stop once the countdown falls below
 * 3.2. A renderer without a material skips straight to CharacterSelect.
 */
using UnityEngine;

public class SplashCounter : MonoBehaviour
{
	protected Material shadeMaterial;
	protected bool fadingIn = true;
	public float counter = 7;
	public float counterTime = 6;
	public ParticleEmitter pEmmiter;
	
	void Start()
	{
		shadeMaterial = renderer.material;
		if(shadeMaterial != null)
		{
			shadeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0));
		}
		else
		{
			gameObject.active = false;
			Application.LoadLevel("CharacterSelect");
		}
		// Timing always starts from zero, whatever value the inspector gives counter.
		counter = 0f;
	}

	void Update ()
	{	
		if(fadingIn)
		{
			counter += Time.deltaTime;
			// Alpha is full at counterTime minus 2. With the default 6, a counter of 2 gives 0.5
			// and a counter of 4 gives 1, and it stays at 1 up to 6.
			float alpha = Mathf.Clamp(counter / (counterTime - 2), 0f, 1f);
			shadeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
			if(counter > 2)
			{
				pEmmiter.emit = true;
			}
			if(counter >= counterTime)
			{
				fadingIn = false;
			}
		}
		else
		{
			counter -= Time.deltaTime;
			// On the way down, alpha drops below 1 only after counter falls under 4.
			if(counter < 3.2f)
			{
				pEmmiter.emit = false;
			}
			float alpha = Mathf.Clamp(counter / (counterTime - 2), 0f, 1f);
			shadeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
			if(counter <= 0)
			{
				Application.LoadLevel("CharacterSelect");
			}
		}
	}
}
