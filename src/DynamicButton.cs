/*
 * A button with no fixed place: a press that lands in a catch region on one side of the screen
 * moves the button under the finger. It grows and fades in while held, then shrinks and fades out
 * after release. Press detection comes from base.Process, after which the region is built on the
 * first frame. SetSpritesAlpha turns the eased opacity value into colour and scale each frame,
 * using a damped scale velocity.
 */
using System;
using UnityEngine;

public class DynamicButton : Button
{
	/// <summary>
	/// useAlphaM is the eased opacity input, lastUseM its value on the previous frame, and scaleI
	/// the velocity applied to scale.
	/// </summary>
	protected float		useAlphaM = 0.0f, lastUseM = 0.0f, scaleI = 0.0f;
	protected Rect		catchRectangle;
	
	/// <summary>
	/// Positive values place the catch region on the right part of the screen; zero or negative
	/// ones use the left part.
	/// </summary>
	public int			sideOfScreen = 1;
	protected float		scale = 1.0f;

	private bool		firstFrame = true;


    protected override void Awake()
    {
        base.Awake();

        sprite = gameObject.GetComponent<Sprite>();
        // Starts transparent; this call also advances scale by one step.
        SetSpritesAlpha(0.0f);
    }

	/// <summary>
	/// Drops the press and down state without calling SetPressed.
	/// </summary>
	public override void CancelButton() 
	{
		_pressed = false;
		_isDown = false;
	}

    /// <summary>
    /// When useM is rising, or steady and nonzero, scale is pulled toward 0.8 and alpha is useM
    /// times 1.3 capped at 0.7; when it is falling or zero, scale is pulled toward 0.2 and alpha is
    /// capped by scale. E.g. scale 0.5, scaleI 2 and DeltaTime 0.02 while rising: scaleI becomes
    /// 3.5, is damped to 2.66, and scale grows to about 0.553.
    /// </summary>
    protected void SetSpritesAlpha(float useM)
    {
        if (useM > lastUseM)
        {
			scaleI += (0.8f - scale) * Control.DeltaTime * 250;
			sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Clamp(useM * 1.3f, 0, 0.7f)));
		}
        else
            if (useM < lastUseM || useM == 0.0f)
            {
				scaleI += (0.2f - scale) * Control.DeltaTime * 250;
				sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Min(useM, Mathf.Clamp(scale, 0, 0.7f))));
			}
            else
            {
				scaleI += (0.8f - scale) * Control.DeltaTime * 250;
				sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Clamp(useM * 1.3f, 0, 0.7f)));
			}

		scaleI *= 1 - Control.DeltaTime * 12;
		scale += scaleI * Control.DeltaTime;

		// Scale is floored at zero, so a fully shrunk button stays invisible instead of flipping.
		if (scale < 0) scale = 0;
			
        lastUseM = useM;
		transform.localScale = Vector3.one * scale; 
    }

	public override void PerformLayout(Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft)
	{
	}

	public override void DoLayout(Rect availableSpace)
	{
	}

	protected bool RectContainsPoint(Vector3 touchWorldPosition)
	{
		if (catchRectangle.Contains(touchWorldPosition))
		{
			return true;
		}

		return false;
	}

	protected override Vector3 AbsolutePointToRelative(Vector3 point)
	{
		return new Vector3(point.x, -point.y, 0.0f);
	}

	protected void CalculateRect(InterfaceRoot root)
	{
		if (sideOfScreen > 0)
		{
			Vector3 _max = root.GetScreenWorldPosition(new Vector3(Screen.width, Screen.height, 0.0f));
			Vector3 _min = root.GetScreenWorldPosition(new Vector3(0.0f, 0, 0.0f));
			
			// The right-hand region starts at 55% of the summed x edges, spans half the width and
			// half the height from the edge that screen y 0 maps to; with x from 0 to 1024 it
			// starts at 563.2 and is 512 wide. The left-hand region covers the first 45% of the
			// width.
			catchRectangle = new Rect((_max.x + _min.x) * 0.55f , _min.y, (_max.x - _min.x) / 2, (_max.y - _min.y) * 0.5f);
		}
		else
		{
			Vector3 _max = root.GetScreenWorldPosition(new Vector3(Screen.width, Screen.height, 0.0f));
			Vector3 _min = root.GetScreenWorldPosition(new Vector3(0.0f, 0, 0.0f));
			
			catchRectangle = new Rect(_min.x, _min.y, (_max.x - _min.x) * 0.45f, (_max.y - _min.y) * 0.5f);
		}
	}

	protected override void SetPressed(bool isPressed, Touch touch, Vector3 pos) 
	{
		base.SetPressed(isPressed, touch, pos);
		
		// A new press moves the button under the touch and restarts the grow animation from half
		// size with an upward scale velocity.
		if (isPressed)
		{
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);
			transform.localScale = Vector3.one * 0.5f;
			scale = 0.5f;
			scaleI = 2.0f;
			useAlphaM = 0.25f;
		}
	}
	
	public override bool ContainsPoint(Vector3 point)
	{
		if (catchRectangle.Contains(point))
		{
			return true;
		}

		return false;
	}

    public override void Process(InterfaceRoot root)
    {
		base.Process(root);

		if (firstFrame)
		{
			firstFrame = false;
			CalculateRect(root);
		}

		// Opacity rises at 1 per second while pressed and falls at 2 per second after release,
		// both kept within 0 to 0.7, so a release at 0.7 fades out in 0.35 seconds.
		if (_pressed)
		{
			useAlphaM = Mathf.Clamp(useAlphaM + Control.DeltaTime, 0, 0.7f);
        }
        else
            useAlphaM = Mathf.Clamp(useAlphaM - Control.DeltaTime * 2.0f, 0, 0.7f);

		SetSpritesAlpha(useAlphaM);
    }

    public override bool IsVisible
    {
        get
        {
            return base.IsVisible;
        }
        set
        {
            base.IsVisible = value;
            // Also toggles the renderer, so hiding stops the sprite being drawn.
            if (this.renderer != null)
            {
                this.renderer.enabled = base.IsVisible;
            }
        }
    }
}
