/*
 * A sprite touch button. Finger down highlights it by switching the sprite's lower-left pixel, and
 * release activates it, playing optional sounds. Update animates entry and exit over enterTime by
 * scaling alpha and sliding from an offset. FinalizeMethod fires when entry completes, and the
 * GameObject is deactivated when exit completes. Awake captures the sprite's colour and normal
 * frame, optionally places the button by screen margins, then records the rest position.
 */
using UnityEngine;

public class ButtonSimple : MonoBehaviour
{
	public Vector2 hilightLowerLeftPixel;
	public float enterTime = 1;
	public Vector3 appearOffset = Vector3.down;
	public Vector3 disappearOffset = Vector3.zero;
	public bool visible = true;
	protected bool entering = true;
	protected bool fadeIn = true;
	protected bool moveIn = true;
	public bool forceScreenPosition;
	public Margin screenMargin;
	public Camera uiCamera;
	public AudioClip soundTouch;
	public AudioClip soundClick;
	protected Sprite sprite;
	/// <summary>
	/// Runs from 0 to enterTime. With both at their default of 1, the button starts fully shown and
	/// the entry branch in Update does nothing until the counter has been lowered.
	/// </summary>
	protected float enterCounter = 1;
	protected Vector3 position = Vector3.zero;
	protected LayerMask mask;
	protected Sound sound;
	protected bool usable = true;
	public Vector2 unhilightLowerLeftPixel;
	protected bool hilighted;
	protected float colorR;
	protected float colorG;
	protected float colorB;
	protected float colorA = 0.5f;
	/// <summary>
	/// Per-frame delta and the 0 to 1 progress fraction reused by Update.
	/// </summary>
	protected float t = 0.033f, m = 0.1f;
	
	public delegate void ActivationMethodDelegate();
	public event ActivationMethodDelegate ActivationMethod;
	
	public delegate void FinalizeMethodDelegate();
	public event FinalizeMethodDelegate FinalizeMethod;
	
	public virtual void Awake()
	{

		// A Sprite component is required; its colour is read right after.
		this.sprite = (Sprite)GetComponent(typeof(Sprite));
		this.sound = SingletonLoader.GetSound();
		
		colorR = sprite.color.r;
		colorG = sprite.color.g;
		colorB = sprite.color.b;
		colorA = sprite.color.a;
		
		// The starting frame is saved so that Unhilight can restore it.
		unhilightLowerLeftPixel = sprite.lowerLeftPixel;
		
		int uiLayer = LayerMask.NameToLayer("UI");
		this.mask = 1 << uiLayer;
		
		if(forceScreenPosition)
		{
			if(screenMargin.Left != float.NaN || screenMargin.Right != float.NaN || screenMargin.Top != float.NaN || screenMargin.Bottom != float.NaN || 
				screenMargin.Left != 0 || screenMargin.Right != 0 || screenMargin.Top != 0 || screenMargin.Bottom != 0)
			{
				// Falls back to the main camera when none is assigned.
				if(uiCamera==null)
				{
					uiCamera = Camera.mainCamera;
				}
				SetupScreenPosition();
			}
		}
		// Captured after any screen repositioning; this is the rest point that both offsets are
		// added to.
		position = transform.position;
		Setup();
	}

	protected virtual void Setup()
	{
		fadeIn = true;
		moveIn = true;
	}
	
	public virtual void Invisible()
	{
		sprite.SetColor(new Color(colorR,colorG,colorB,0));
	}
	
	protected virtual void SetupScreenPosition()
	{
		// Depth is kept. With both left and right margins set, x is centred between them: Left 20
		// and Right 40 on a 480-wide screen gives (20+440)/2 = 230. Top is measured down from the
		// top edge, so Top 30 on a 320-high screen gives y = 290.
		Vector3 screenPosition = uiCamera.WorldToScreenPoint(transform.position);
		if(!float.IsNaN(screenMargin.Left) && !float.IsNaN(screenMargin.Right) && screenMargin.Left != 0 && screenMargin.Right != 0)
		{
			screenPosition.x = (screenMargin.Left + Screen.width-screenMargin.Right)*0.5f;
		}
		else if(!float.IsNaN(screenMargin.Left) && screenMargin.Left != 0)
		{
			screenPosition.x = screenMargin.Left;
		}
		else if(!float.IsNaN(screenMargin.Right) && screenMargin.Right != 0)
		{
			screenPosition.x = Screen.width - screenMargin.Right;
		}
		
		if(!float.IsNaN(screenMargin.Top) && !float.IsNaN(screenMargin.Bottom) && screenMargin.Top != 0 && screenMargin.Bottom != 0)
		{
			screenPosition.y = (screenMargin.Bottom + Screen.height-screenMargin.Top)*0.5f;
		}
		else if(!float.IsNaN(screenMargin.Top) && screenMargin.Top != 0)
		{
			screenPosition.y = Screen.height - screenMargin.Top;
		}
		else if(!float.IsNaN(screenMargin.Bottom) && screenMargin.Bottom != 0)
		{
			screenPosition.y = screenMargin.Bottom;
		}
		transform.position = uiCamera.ScreenToWorldPoint(new Vector3(screenPosition.x,screenPosition.y,screenPosition.z));
	}
	
	/// <summary>
	/// Invokes subscribers; subclasses override this to replace the behaviour.
	/// </summary>
	public virtual void Activate()
	{
		if (this.ActivationMethod != null)
		{
			ActivationMethod();
		}
	}

	public virtual void FinishEntering()
	{
		if (this.FinalizeMethod != null)
		{
			FinalizeMethod();
		}
	}

	/// <summary>
	/// Update then counts down; at zero the button becomes unusable and its GameObject is
	/// deactivated.
	/// </summary>
	public virtual void Disappear()
	{
		entering = false;
		visible = false;
	}

	/// <summary>
	/// Reactivates the GameObject so Update runs again and counts back up.
	/// </summary>
	public virtual void Appear()
	{
		usable = true;
		entering = true;
		visible = true;
		gameObject.active = true;
	}

	public virtual void FingerBegin()
	{
		if(usable && visible)
		{
			Hilight();
			if(soundTouch != null && sound != null)
			{
				sound.PlaySoundEffect(soundTouch, 0.4f);
			}
		}
	}

	/// <summary>
	/// Buttons that are leaving have visible false, so they ignore touches.
	/// </summary>
	public virtual void FingerEnd()
	{
		if(usable && visible)
		{
			Unhilight();
			Activate();
			if(soundClick != null && sound != null)
			{
				sound.PlaySoundEffect(soundClick, 0.4f);
			}
		}
	}
	
	public virtual void FingerCancel()
	{
		if(usable && visible)
			Unhilight();
	}
	
	public virtual void Hilight()
	{
		this.hilighted = true;
		sprite.SetLowerLeftPixel(hilightLowerLeftPixel);
	}
	
	public virtual void Unhilight()
	{
		this.hilighted = false;
		sprite.SetLowerLeftPixel(unhilightLowerLeftPixel);
	}
	
	protected virtual void Update()
	{
		if(entering && enterCounter<enterTime)
		{
			t = Time.deltaTime;
			// The clamp keeps the counter within [0, enterTime]: a counter of 0.98 plus a delta of
			// 0.033 with enterTime 1 lands on 1 and finishes entry.
			enterCounter = Mathf.Clamp(enterCounter + t,0,enterTime);
			
			if(enterCounter >= enterTime) 
			{	
				enterCounter = enterTime;
				usable = true;
				FinishEntering();
			}
			
			// At m = 0.25 the alpha is a quarter of colorA, and the sprite sits 0.75 of
			// appearOffset away from rest.
			m = enterCounter/enterTime;
			if(fadeIn)
			{
				sprite.SetColor(new Color(colorR,colorG,colorB,colorA*m));
			}
			if(moveIn)
			{
				transform.position = position + appearOffset * (1-m);
			}
		}
		else if(!entering && enterCounter>0)
		{
			t = Time.deltaTime;
			
			// Mirrors entry by moving toward disappearOffset; with its default of zero the button
			// only fades.
			enterCounter = Mathf.Clamp(enterCounter - t,0,enterTime);
			
			if(enterCounter <= 0) 
			{	
				enterCounter = 0;
				usable = false;
				// An inactive object gets no Update calls, so only Appear brings it back.
				gameObject.active = false;
			}
			
			m = enterCounter/enterTime;
			
			
			if(fadeIn)
			{
				sprite.SetColor(new Color(colorR,colorG,colorB,colorA*m));
			}
			if(moveIn)
			{
				transform.position = position + disappearOffset * (1-m);
			}
		}
	}
}
