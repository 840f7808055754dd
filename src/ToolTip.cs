/*
 * Animates a text label in and out with a springy scale-up, a slow wobble and an alpha fade. Awake
 * caches the label's colour, scale, rotation and position, resolves its text from a text code, and
 * picks a random start delay. Appear resets it to nearly zero scale and transparent. Disappear
 * lets Update fade it to zero alpha and then deactivates it, while Hide deactivates it at once.
 */
using UnityEngine;
using System;

public class ToolTip : MonoBehaviour
{
	public float enterTime = 1.0f;
    public string textCode = "";

    protected SpriteText spriteText;
    protected bool entering = true;

    protected float colorR;
    protected float colorG;
    protected float colorB;
    protected float zEuler;

    /// <summary>
    /// Starting at 1 means that, with the default enterTime of 1, no fade-in runs before the first
    /// Appear and the text keeps its original alpha.
    /// </summary>
    protected float enterCounter = 1.0f;

    protected float y;
    protected Vector3 position = Vector3.zero;
    protected float colorA = 0.5f;
    
    protected bool fadeIn = true;
	private float xScale = 1;
	private  float yScale;

    protected float scaleM = 1;
    protected float scaleActual = 0.01f;
    protected float scaleI = 1;

    protected float wobbleCounterEuler;
    protected float wobbleCounterPosition;

    protected float delay = 0.3f;
    protected float t = 0.033f;
    protected float m = 0.1f;

    public virtual void Awake()
    {
        spriteText = gameObject.GetComponent(typeof(SpriteText)) as SpriteText;

        // Delay falls between 0.6 and 1.0 s, so labels created together start at different times.
        delay = 0.6f + (UnityEngine.Random.value * 0.4f);

        wobbleCounterEuler = UnityEngine.Random.value * 4f;
        wobbleCounterPosition = UnityEngine.Random.value * 2f;

        colorR = spriteText.color.r;
        colorG = spriteText.color.g;
        colorB = spriteText.color.b;
        colorA = spriteText.color.a;

        yScale = transform.localScale.y;
		xScale = transform.localScale.x;
        y = transform.position.y;
        zEuler = transform.eulerAngles.z;

        // The text code comes from this component's own field first, then from the SpriteText's
        // field. A code must be longer than one character to be used.
        if (textCode.Length > 1)
        {
            spriteText.Text = Language.Get(textCode);
        }
        else 
        if (spriteText.textCode.Length > 1)
        {
            textCode = spriteText.textCode;
            spriteText.Text = Language.Get(textCode);
        }
        else
        {
        	// The error names the object plus up to three ancestors.
        	string s = name;
        	if (transform.parent != null)
        	{
        		s = s + " of " + transform.parent.name;
        		if (transform.parent.parent != null)
 				{
        			s = s + " of " + transform.parent.parent.name;
        			if (transform.parent.parent.parent != null)
        			{
        				s = s + " of " + transform.parent.parent.parent.name;
        			}
        		}
       		}
            Debug.LogError("There is no textcode for " + s);
        }

        position = transform.position;

        Setup();
    }

    protected virtual void Setup()
    {
        fadeIn = true;
    }

    public void Hide()
    {
        gameObject.active = false;
    }

    public virtual void Disappear()
    {
        entering = false;
    }

    public virtual void Appear()
    {
        gameObject.active = true;
        entering = true;
        // Re-entry uses a shorter delay of 0.1 to 0.4 s and restarts scale at 0.01 of the cached
        // scale.
        delay = 0.1f + (UnityEngine.Random.value * 0.3f);
        scaleActual = 0.01f;
        scaleI = 1;
        transform.localScale = new Vector3(xScale, yScale, 1) * scaleActual;

        spriteText.Color = new Color(colorR, colorG, colorB, 0);
        gameObject.active = true;
        enterCounter = 0;
    }

    protected virtual void Update()
    {
        if (delay > 0)
        {
            // The step is capped at 0.0334 s, so a long frame can't make the spring below
            // overshoot wildly.
            t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);

            delay -= t;
        }
        else
        {
            t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);

            if (entering)
            {
                wobbleCounterEuler += t * 0.4f;
                wobbleCounterPosition += t * 0.7f;

                float a = (float)Math.Sin(wobbleCounterEuler);
                float b = (float)Math.Sin(wobbleCounterPosition - 7);

                // Damped spring pulling scaleActual toward scaleM. On a first 0.0334 s step,
                // scaleI becomes 1×0.9 + 0.99×1.336 ≈ 2.22 and scaleActual becomes 0.01 +
                // 2.22×0.0334 ≈ 0.084.
                scaleI *= 1-(t * 3);
                scaleI += ((scaleM - scaleActual) * t * 40);
                scaleActual += scaleI * t;

                transform.eulerAngles = new Vector3(0, 0, zEuler + -a * 3 + 0.5f);
                // Width and height wobble by up to 5% in opposite directions as b swings, while
                // rotation sways about 3 degrees around the cached angle.
                transform.localScale = new Vector3(xScale + xScale * 0.05f * b, yScale - yScale * 0.05f * b, 1) * scaleActual;
            }

            if (entering && enterCounter < enterTime)
            {
                enterCounter = Mathf.Clamp(enterCounter + t, 0, enterTime);
                if (enterCounter >= enterTime)
                {
                    enterCounter = enterTime;
                }

                // m is the fade-in fraction; alpha reaches the cached colorA once enterCounter
                // reaches enterTime.
                m = enterCounter / enterTime;
          
                if (fadeIn)
                {
                    spriteText.Color = new Color(colorR, colorG, colorB, colorA * m);
                }
            }
        }

        // The fade-out runs even during a delay and uses the unclamped frame time; it deactivates
        // the object when the counter reaches 0.
        if (!entering && enterCounter > 0)
        {
            t = Time.deltaTime;

            enterCounter = Mathf.Clamp(enterCounter - t, 0, enterTime);
            if (enterCounter <= 0)
            {
                enterCounter = 0;
                gameObject.active = false;
            }
        
			
            m = enterCounter / enterTime;

            if (fadeIn)
            {
                spriteText.Color = new Color(colorR, colorG, colorB, colorA * m);
            }
        }
    }
}
