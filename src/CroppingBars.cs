using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// script to draw black bars on the left and right of the view to crop the view to a
/// 16 : 9 ratio.
/// Made singleton so that only one set of bars exists across scenes.

public class CroppingBars:MonoBehaviour{

	/// static instance var to make singleton
	static CroppingBars instance = null;

	public Texture2D texture;
	public Shader shader;
	public Color barColor = Color.grey;
	private Sprite left,right;
	private Material spriteMaterial;

	/// dimensions of pillar in texture
	public Vector2 pillarSize = new Vector2(143, 640);
	
	/// constructs the bars on start.
	void Awake(){
		// check if singleton instance already created
		if (instance == null){// first
			// set static instance
			instance = this;
			// move out somewhere safe
			transform.position = new Vector3(-10000, -10000, -10000);
			// make it permannent
			DontDestroyOnLoad(gameObject);
			// build the bars
			BuildBars();
		}
		else{// its already created
			// destroy this instance
			Destroy(gameObject);
		}
	}

	IEnumerator Start(){
		yield return null;
		
		if (instance == null)
		{
			UpdateBars();
		}
	}
	
	/// constructs the bars
	private void BuildBars()
	{
		Debug.Log("Creating CroppingBars");
		// add a camera to draw the bars
		Camera currentCamera = gameObject.AddComponent<Camera>();
		currentCamera.depth = 100;
		currentCamera.isOrthoGraphic = true;
		// Half the platform height makes one world unit equal one platform pixel.
		currentCamera.orthographicSize = Platform.screenHeight / 2;
		// Only depth is cleared, so the bars draw over the view of the lower-depth cameras.
		currentCamera.clearFlags = CameraClearFlags.Depth;
		// The camera sees only layer 31, and the bars are put on layer 31, so it draws the bars
		// and nothing else.
		currentCamera.cullingMask = 1 << 31;
		// create sharedMaterial
		spriteMaterial = new Material(shader);
		spriteMaterial.color = Color.grey; 
		spriteMaterial.mainTexture = texture;
		// create sprites
		GameObject leftObj = new GameObject("left bar",typeof(Sprite));
		GameObject rightObj = new GameObject("right bar",typeof(Sprite));
		leftObj.transform.parent = gameObject.transform;
		rightObj.transform.parent = gameObject.transform;
		leftObj.layer = 31;
		rightObj.layer = 31;
		left = leftObj.GetComponent<Sprite>();
		right = rightObj.GetComponent<Sprite>();
		left.renderer.sharedMaterial = spriteMaterial;
		right.renderer.sharedMaterial = spriteMaterial;
		left.anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT;
		right.anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;
		
		
		// update bars
			UpdateBars();
     
		// since we're creating new sprites we'll often need to name them
		SetNames();
        
		// The bars start fully black.
		SetFadeAlpha(0);
	}
	private void SetNames()
	{
		spriteMaterial.name = "Cropping Bars";
		gameObject.name = "Cropping Bars";
		left.GetComponent<MeshFilter>().sharedMesh.name = "Cropping Bars";
		right.GetComponent<MeshFilter>().sharedMesh.name = "Cropping Bars";
	}
	
	/// References Platform width and height directly.
	private void UpdateBars()
	{
		Debug.Log("Updating bars");
		// Calculate the actual platform screen width based on the current screen
		// screenHeight is final so that the game exactly fills the height.
		float screenWidth = (Screen.width / (float)Screen.height) * Platform.screenHeight;
		// Calculate the bar width so that the platform screen width is correct
		float barWidth = (screenWidth - Platform.screenWidth) / 2f;

		Debug.Log("Platform screen dimensions: "+Platform.screenWidth + " x " + Platform.screenHeight 
			+ "  Actual screen dimensions: " + Screen.width + " x " + Screen.height);
		Debug.Log ("Creating CroppingBars : bar width = " + barWidth + ", expandedWidth = " + screenWidth +
		           " Platform screen width: " + Platform.screenWidth);
		// A screen as narrow as or narrower than the platform aspect gives zero or negative width,
		// so the bars are hidden instead of sized.
		if (barWidth <= 0) {
			Debug.Log ("Bars not needed so disabling");
			// switch off sprites
			left.gameObject.SetActiveRecursively(false);
			right.gameObject.SetActiveRecursively(false);
		}
		else { 
			// modify the bar sprites
			left.SetSize(barWidth,Platform.screenHeight);
			// The camera sits at this object's position, so the bars are placed relative to the
			// view centre, with their bottom at minus half the height.
			left.transform.localPosition = new Vector3(-screenWidth/2f,-Platform.screenHeight/2,10);
			right.SetSize(barWidth,Platform.screenHeight);
			right.transform.localPosition = new Vector3(screenWidth/2f,-Platform.screenHeight/2,10);
			
			// render the (tiling) background texture
			if (texture != null)
			{
				left.SetPixelToUV(texture);
				right.SetPixelToUV(texture);  
				left.SetPixelDimensions((int)barWidth,(int)pillarSize.y);
				right.SetPixelDimensions((int)barWidth,(int)pillarSize.y);
				
				// The start is offset so that the left bar's inner edge lines up with the pillar's
				// right edge. A bar wider than pillarSize.x gives a negative start, and the
				// texture tiles.
				left.SetLowerLeftPixel((int)(-(barWidth - pillarSize.x)),texture.height-1);
				// The right bar starts at column 0, so its inner edge shows the pillar's left
				// edge.
				right.SetLowerLeftPixel(0,texture.height-1);      

				left.UpdateUVs();
				right.UpdateUVs();
			}
		}
	}

	// allow fading to and from totally transparent
	public static void SetFadeAlpha(float alpha)
	{
		if (instance != null)
		{
			// The colour is scaled from black at 0 to half grey at 1, and alpha stays 1.
			instance.left.renderer.sharedMaterial.color = new Color(alpha*0.5f,alpha*0.5f,alpha*0.5f,1);
			instance.right.renderer.sharedMaterial.color = new Color(alpha*0.5f,alpha*0.5f,alpha*0.5f,1);
		}
	}
	
	public static void Enable()
	{
		Debug.Log("Enabling CroppingBars");
		if (instance != null)
		{
			Debug.Log ("activating objects..");
			instance.left.gameObject.SetActiveRecursively(true);
			instance.right.gameObject.SetActiveRecursively(true);
			// The size is recalculated because the screen may have changed since the last build;
			// where no bars are needed this switches them off again.
			instance.UpdateBars();
			SetFadeAlpha(1);

		}
	}
	
	public static void Disable()
	{
		Debug.Log("Disabling CroppingBars");
		if (instance != null)
		{
			Debug.Log ("deactivating objects..");
			instance.left.gameObject.SetActiveRecursively(false);
			instance.right.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// clears the singleton instance
	public virtual void OnDestroy()
	{
		// A destroyed duplicate must not clear the instance that is kept.
		if (instance == this)
		{
			Debug.Log("Destroying CroppingBars");
			instance = null;
		}
	}
}
