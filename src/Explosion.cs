/*
 * Plays pooled billboard effects by stepping a Sprite through cells of a texture atlas while
 * fading, scaling and drifting the object. Awake derives the atlas grid from the texture width and
 * hides the object. Each Restart overload selects a frame range, timing, fade mode and scale path,
 * then reactivates it. Update advances the fade timer and frame counter and hides the object when
 * either one runs out. The frame, row and column fields carry the current atlas cell between
 * Restart and Update.
 */
using UnityEngine;

[AddComponentMenu("Effect/Explosion")]
public class Explosion : MonoBehaviour {
	private Sprite sprite;
	private float counter;
	private int frame;
	private int startFrame;
	private int endFrame;
	private float frameCounter;
	private float time = 0.25f;
	private Color color = Color.white;
	/// <summary>
	/// Awake overwrites both public values from the texture, so values set in the inspector are not
	/// kept.
	/// </summary>
	public int texturePixelDimensions = 256;
	public int imageDimensions = 256;
	private int frameDimensions = 1;
	private float frameRate = 0.033334f;
	private float timeNow = 0.0334f;
	
	private Vector3 startLocalScale = Vector3.one;
	private Vector3 endLocalScale = Vector3.one;
	
	/// <summary>
	/// Vertical drift speed per second, applied in Update only while a fade mode is active.
	/// </summary>
	private float yI;
	
	private bool fadingIn;
	private bool fading;
	private bool fadingSudden;
	private bool loop;
	
	private float alpha;
	
	private int row;
	private int col;
	private float m;
	
	/// <summary>
	/// The atlas is treated as 8 cells across. For a 512 px texture, imageDimensions is 64 and
	/// frameDimensions is 512/64 = 8 cells per row.
	/// </summary>
	void Awake () {
		sprite = (Sprite) GetComponent (typeof (Sprite));
		
		texturePixelDimensions = renderer.material.mainTexture.width;
		imageDimensions = texturePixelDimensions/8;
		frameDimensions = texturePixelDimensions/imageDimensions;
		
		gameObject.active = false;
	}
	
	/// <summary>
	/// Replays with the previously stored color and time, keeping whatever frame, fade and scale
	/// settings the last full Restart left.
	/// </summary>
	public void Restart () {
		sprite.SetColor(color);
		
		counter = 0;
		gameObject.active = true;
	}
	
	/// <summary>
	/// Shows one fixed atlas cell given by sFrame. The frame range, time and color are stored, but
	/// no fade or scale fields are set here.
	/// </summary>
	public void Restart (Color c, float t, EffectType attackType, int sFrame, int eFrame) {
		startFrame = sFrame;
		endFrame = eFrame;
		frame = startFrame;
		
		// Converts the frame index into a grid cell. With 8 cells per row, frame 13 gives row 1
		// and column 5.
		row = frame/frameDimensions;
		col = frame-(row*frameDimensions);
		
		// Claws picks a random cell. Random.Range with ints excludes its upper bound, so the row
		// and column each run from 0 to frameDimensions-1.
		if (attackType == EffectType.Claws) {
			sprite.SetPixelDimensions(new Vector2(imageDimensions,imageDimensions));
			sprite.SetLowerLeftPixel(new Vector2(Random.Range(0,frameDimensions)*imageDimensions,(Random.Range(0,frameDimensions)+1)*imageDimensions));
		}
		else {
			sprite.SetPixelDimensions(new Vector2(imageDimensions,imageDimensions));
			// For frame 13 with 64 px cells, the lower-left pixel passed is (320, 128), taking the
			// top edge of row 1 as (row+1)*64.
			sprite.SetLowerLeftPixel(new Vector2(col*imageDimensions,(row+1)*imageDimensions));
		}
		
		color = c;
		time = t;
		
		sprite.SetColor(color);
		
		counter = 0;
		gameObject.active = true;
	}
	
	/// <summary>
	/// Each branch sets the frame range, seconds per frame, fade mode, facing, scale path and drift
	/// for one effect type. The shared code after the branches then places the first cell and
	/// stores c and t. The x and y scale are interpolated from startLocalScale to endLocalScale
	/// only while a fade mode is on, and z stays at scale.
	/// </summary>
	public void Restart (Color c, float t, float angle, float scale, EffectType attackType) {
		if (attackType == EffectType.ExplosionTrail) {
			startFrame = 0;
			endFrame = 39;
			frameRate = 0.0334f;
			
			fading = true;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*0.3f, scale*0.3f, scale);
			endLocalScale = new Vector3(scale*1f, scale*1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			yI = 0.0f;
			
			frameCounter = 0;
			// Starts at a random frame from 0 to 9 so that neighbouring trails do not animate in
			// step.
			frame = Random.Range(startFrame,startFrame+10);
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Explosion) {
			startFrame = 0;
			endFrame = 39;
			frameRate = 0.0334f;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*0.7f, scale*0.7f, scale);
			endLocalScale = new Vector3(scale*1.2f, scale*1.2f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			yI = 0.0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			fading = true;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Fire) {
			startFrame = 24;
			endFrame = 63;
			frameRate = 0.0334f;
			
			fading = true;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*0.8f, scale*0.8f, scale);
			endLocalScale = new Vector3(scale*1.1f, scale*1.1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			yI = 0.5f;
			
			frameCounter = 0;
			// Fire loops, so a random start frame between 24 and 62 keeps overlapping flames out
			// of phase.
			frame = Random.Range(startFrame,endFrame);
			
			loop = true;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Spark) {
			startFrame = 40;
			endFrame = 63;
			frameRate = 0.0334f;
			time = endFrame*frameRate;
			
			fading = false;
			// This mode keeps full alpha until (1-m)*6 drops below alpha. With alpha 1, the fade
			// begins only after five sixths of the time.
			fadingSudden = true;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*0.8f, scale*0.8f, scale);
			endLocalScale = new Vector3(scale*1.1f, scale*1.1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			yI = 0.5f;
			
			frameCounter = 0;
			frame = Random.Range(startFrame,startFrame+4);
			
			loop = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Foam) {
			startFrame = 58;
			endFrame = 58;
			frameRate = 4.0334f;
			time = 4;
			
			fading = true;
			fadingSudden = false;
			
			// Foam lies flat at the given yaw instead of facing the camera. It starts fully
			// transparent, and fadingIn raises it to the alpha of c.
			transform.eulerAngles = new Vector3(-90, angle, 0);
			startLocalScale = new Vector3(scale*0.8f, scale*0.8f, scale);
			endLocalScale = new Vector3(scale*1.3f, scale*1.3f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			sprite.SetColor(new Color(0,0,0,0));
			yI = 0;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingIn = true;
			alpha = c.a;
		}
		else if (attackType == EffectType.Splash) {
			startFrame = 0;
			endFrame = 23;
			frameRate = 0.0334f;
			time = endFrame*frameRate;
			fading = true;
			fadingSudden = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*0.9f, scale*0.9f, scale);
			endLocalScale = new Vector3(scale*1.1f, scale*1.1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			yI = 0.5f;
			
			frameCounter = 0;
			frame = Random.Range(startFrame,startFrame+4);
			
			loop = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Smoke) {
			startFrame = 0;
			endFrame = 41;
			frameRate = 0.033334f;

			fading = false;
			fadingSudden = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*1f, scale*1f, scale);
			endLocalScale = new Vector3(scale*1f, scale*1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			sprite.SetColor(new Color(0,0,0,0));
			// A negative drift makes smoke sink slowly. It loops through frames 0–41 and fades in
			// and out over time.
			yI = -0.2f;
			
			frameCounter = 0;
			frame = Random.Range(startFrame,endFrame);
			
			loop = true;
			fadingIn = true;
			alpha = c.a;
		}
		else if (attackType == EffectType.SmokeDark) {
			startFrame = 0;
			endFrame = 41;
			frameRate = 0.03334f;

			fading = false;
			fadingSudden = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			startLocalScale = new Vector3(scale*1f, scale*1f, scale);
			endLocalScale = new Vector3(scale*1f, scale*1f, scale);
			transform.localScale = new Vector3(startLocalScale.x, startLocalScale.y, scale);
			sprite.SetColor(new Color(0,0,0,0));
			yI = -0.2f;
			
			frameCounter = 0;
			frame = Random.Range(startFrame,endFrame);
			
			loop = true;
			fadingIn = true;
			alpha = c.a;
		}
		else if (attackType == EffectType.SlimeSplash) {
			startFrame = 24;
			endFrame = 47;
			frameRate = 0.033334f;

			fading = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			transform.localScale = new Vector3(scale, scale, scale);
			// A random roll around the view axis stops repeated splashes from looking identical.
			transform.Rotate(0, 0, Random.value*360);
			yI = 0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Smash) {
			startFrame = 0;
			endFrame = 23;
			frameRate = 0.033334f;
			
			fading = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			transform.Rotate(0, 0, Random.value*360);
			transform.localScale = new Vector3(scale, scale, scale);
			yI = 0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.SmashColourless) {
			startFrame = 24;
			endFrame = 47;
			frameRate = 0.033334f;
			
			fading = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			transform.Rotate(0, 0, Random.value*360);
			transform.localScale = new Vector3(scale, scale, scale);
			yI = 0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.BashRing) {
			startFrame = 48;
			endFrame = 57;
			frameRate = 0.033334f;
			
			fading = false;
			
			transform.LookAt(Camera.mainCamera.transform);
			transform.Rotate(0, 0, Random.value*360);
			transform.localScale = new Vector3(scale, scale, scale);
			yI = 0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else if (attackType == EffectType.Slice) {
			startFrame = 59;
			endFrame = 59;
			// Start and end frame are equal, so Update never steps the frame and this long frame
			// time has no effect.
			frameRate = 40.033333f;
			
			fading = true;
			
			startLocalScale = new Vector3(scale*0.9f, scale*0.7f, scale);
			// The slash widens to 4.9 times and flattens to zero height over time. The initial
			// scale shows only until the first Update replaces it with the interpolated value.
			endLocalScale = new Vector3(scale*4.9f, scale*0f, scale);
			transform.localScale = new Vector3(scale*0.2f, scale*1.7f, scale);
			transform.eulerAngles = new Vector3(56,angle,Random.value*90-45);
			yI = 0;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		else {
			startFrame = 0;
			endFrame = 8;
			frameRate = 0.033334f;
			
			transform.LookAt(Camera.mainCamera.transform);
			transform.localScale = new Vector3(scale, scale, scale);
			yI = 0f;
			
			frameCounter = 0;
			frame = startFrame;
			
			loop = false;
			fadingSudden = false;
			fadingIn = false;
			
			sprite.SetColor(c);
			alpha = 1;
		}
		
		// Recomputes the grid cell after the branch has picked the starting frame.
		row = frame/frameDimensions;
		col = frame-(row*frameDimensions);
		
		if (attackType == EffectType.Claws) {
			sprite.SetPixelDimensions(new Vector2(imageDimensions,imageDimensions));
			sprite.SetLowerLeftPixel(new Vector2(Random.Range(0,frameDimensions)*imageDimensions,(Random.Range(0,frameDimensions)+1)*imageDimensions));
		}
		else {
			sprite.SetPixelDimensions(new Vector2(imageDimensions,imageDimensions));
			sprite.SetLowerLeftPixel(new Vector2(col*imageDimensions,(row+1)*imageDimensions));
		}
		
		color = c;
		// This t replaces any time value that a branch set above.
		time = t;
		
		counter = 0;
		gameObject.active = true;
	}
	
	// Update is called once per frame
	void Update () {
		// Frame time is capped at 0.066 s. All enabled fade modes add to the same counter, and
		// each one hides the object once counter reaches time. m is the elapsed fraction from 0 to
		// 1. In the plain fade, alpha falls linearly: at m = 0.25 with alpha 1 it is 0.75.
		timeNow = Mathf.Clamp (Time.deltaTime, 0f, 0.066f);
		
		if (fading) {
			counter += timeNow;
			if (counter < time) {
				m = counter/time;
				sprite.SetColor(new Color(color.r, color.g, color.b, (1-m)*alpha));
				transform.localScale = (startLocalScale*(1-m))+(endLocalScale*m);
			}
			else {
				gameObject.active = false;
			}
			if (yI != 0) {
				transform.position = new Vector3(transform.position.x, transform.position.y+(yI*timeNow), transform.position.z);
			}
		}
		
		if (fadingSudden) {
			counter += timeNow;
			if (counter < time) {
				m = counter/time;
				sprite.SetColor(new Color(color.r, color.g, color.b, Mathf.Clamp((1-m)*6, 0, alpha)));
				transform.localScale = (startLocalScale*(1-m))+(endLocalScale*m);
			}
			else {
				gameObject.active = false;
			}
			if (yI != 0) {
				transform.position = new Vector3(transform.position.x, transform.position.y+(yI*timeNow), transform.position.z);
			}
		}
		
		if (fadingIn) {
			counter += timeNow;
			if (counter < time) {
				m = counter/time;
				// Alpha rises three times as fast as m and is capped at alpha, so it reaches full
				// at m = 1/3. It holds there until m = 2/3, then falls to zero at m = 1.
				if (m < 0.5f) {
					sprite.SetColor(new Color(color.r, color.g, color.b, Mathf.Clamp(m*3*alpha, 0, alpha)));
				}
				else {
					sprite.SetColor(new Color(color.r, color.g, color.b, Mathf.Clamp((1-m)*3*alpha, 0, alpha)));
				}
				
				transform.localScale = (startLocalScale*(1-m))+(endLocalScale*m);
			}
			else {
				gameObject.active = false;
			}
			if (yI != 0) {
				transform.position = new Vector3(transform.position.x, transform.position.y+(yI*timeNow), transform.position.z);
			}
		}
		
		// Animation runs only when there is a range of frames. Single-frame types such as Foam and
		// Slice stay on their first cell.
		if (endFrame > startFrame) {
			frameCounter += timeNow;
			if (frameCounter > frameRate) {
				// Subtracting the frame time, rather than resetting to zero, carries the leftover
				// time into the next frame. At most one frame advances per Update.
				frameCounter -= frameRate;
				
				frame ++;
				
				if (frame <= endFrame) {
					row = frame/frameDimensions;
					col = frame-(row*frameDimensions);
					sprite.SetLowerLeftPixel(new Vector2(col*imageDimensions,(row+1)*imageDimensions));
				}
				else {
					// A non-looping animation hides the object after its last frame, even if its
					// fade has time left. A looping one wraps back to startFrame.
					if (!loop) {
						gameObject.active = false;
					}
					else {
						frame = startFrame;
						row = frame/frameDimensions;
						col = frame-(row*frameDimensions);
						sprite.SetLowerLeftPixel(new Vector2(col*imageDimensions,(row+1)*imageDimensions));
					}
				}
			}
		}

	}
	
	public void DestroySelf () {
		MeshFilter meshF = (MeshFilter) gameObject.GetComponent (typeof (MeshFilter));
		if (meshF != null) {
			Destroy (meshF.mesh);
			Destroy(meshF);
		}
		
		if (renderer != null) {
			renderer.material.mainTexture = null;
			Destroy(renderer.material);
			Destroy(renderer);
		}
		if (sprite != null) {
			sprite.DestroySelf();
			Destroy(sprite);
		}
		
		Destroy(gameObject);
	}
}
