/*
 * Keeps a single loader-text sprite object alive, lets callers tear it down together with its
 * renderer material, and exposes its mesh, texture and material.
 */
using UnityEngine;

public class LoaderText : MonoBehaviour
{
	protected Sprite sprite;

	private void Awake()
	{
		// Runs before the sprite lookup, so the instance whose Awake runs last survives and all
		// earlier LoaderText instances tear themselves down.
		DestroyOthers();	
		sprite = gameObject.GetComponent(typeof(Sprite)) as Sprite;
		// An orthographic size of half the screen height makes the camera's view exactly
		// screenHeight world units tall; for example, a height of 720 gives size 360.
		sprite.renderCamera.orthographicSize = Platform.screenHeight/2;
	}

	public void SetActive()
	{
		gameObject.SetActiveRecursively(true);
	}

	protected bool DestroyOthers()
	{
		LoaderText[] loaders = FindObjectsOfType(typeof(LoaderText)) as LoaderText[];
		bool destroy = false;

		for (int i=0; i<loaders.Length; i++)
		{
			if (loaders[i] != this)
			{
				loaders[i].DestroyInstance();
				destroy = true;
			}
		}

		return destroy;
	}

	public static bool DestroySelf()
	{
		LoaderText[] loaders = FindObjectsOfType(typeof(LoaderText)) as LoaderText[];
		bool destroy = false;
		
		for (int i=0; i<loaders.Length; i++)
		{
			if (loaders[i] != null)
			{
				loaders[i].DestroyInstance();
				destroy = true;
			}
		}
		
		return destroy;
	}

	public void DestroyInstance()
	{
		// After the first teardown, sprite is null, so a second call does nothing.
		if (sprite != null)
		{
			sprite.renderer.material.mainTexture = null;
			Destroy(sprite.renderer.material);
			Destroy(sprite.renderer);
			Destroy(sprite);
	
			sprite = null;
			Destroy(gameObject);
		}
	}

	public Mesh GetMesh()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		
		if (meshFilter != null)
		{
			Debug.Log ("Found Loader Text Mesh ");
			return meshFilter.mesh;
		}
		
		return null;
	}

	public Texture2D GetTexture()
	{
		if (renderer.sharedMaterial != null)
		{
			Debug.Log ("Found Loader Text Texture ");
			return renderer.sharedMaterial.mainTexture as Texture2D;
		}

		return null;
	}
	
	public Material GetMaterial()
	{
		if (renderer != null)
		{
			Debug.Log ("Found Loader Text Material ");
			return renderer.material;
		}
		
		return null;
	}
}
