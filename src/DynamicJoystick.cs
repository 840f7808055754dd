/*
 * A floating thumbstick: a touch or mouse press that starts inside a catch region on one side of
 * the screen sets the stick's centre. Later movement relative to that centre becomes a direction
 * of length at most 1. Process first runs enabled children, builds the region from the screen
 * edges on the first frame, then follows one finger or the mouse and claims its events through the
 * root. The result positions the stick sprite, and SetSpritesAlpha fades and scales the base and
 * stick with a damped scale velocity. A quick re-press near the last release keeps the previous
 * centre.
 */
using System;
using UnityEngine;

public class DynamicJoystick : Joystick
{
	/// <summary>
	/// _mouseTouched tracks a mouse drag separately from the finger tracked by _touched.
	/// </summary>
	protected bool					isHeld = false, _mouseTouched = false;
	protected float					useDelay = 0.0f, useAlphaM = 0.0f, lastUseM = 0.0f, scaleI = 0.0f;
	/// <summary>
	/// With lastTouchedPoint, this lets a new touch within 0.3 seconds and 60 units of the last
	/// release reuse the old centre.
	/// </summary>
	protected float					timeTouchStopped = 0.0f;
	protected Sprite				sprite;
	protected Vector3				lastTouchedPoint = Vector3.zero;
	
	public int						sideOfScreen = 1;
	protected float					scale = 1.0f;
	

    protected override void Awake()
    {
        base.Awake();

		if (sideOfScreen > 0)
		{
			// A fixed 1024 by 768 split is used until the first Process replaces it with one built
			// from the real screen edges.
			catchRectangle = new Rect(512, 0, 512, 768);
		}
        else
        {
			catchRectangle = new Rect(0, 0, 512, 768);
		}

        sprite = gameObject.GetComponent<Sprite>();

		if (stick.sprite == null)
			stick.sprite = stick.GetComponent<Sprite>();

        SetSpritesAlpha(0.0f, 0.0f);
    }

	protected void CalculateRect(InterfaceRoot root)
	{
		// Reach of 55 units on both axes; Process divides offsets by it and scales the stick
		// offset by it.
		_halfSize = new Vector2(55.0f, 55.0f);
		
		if (sideOfScreen > 0)
		{
			Vector3 _max = root.GetScreenWorldPosition(new Vector3(Screen.width, Screen.height, 0.0f));
			Vector3 _min = root.GetScreenWorldPosition(new Vector3(0.0f, 0, 0.0f));

			// Same horizontal split as the dynamic button, but the region covers 73% of the height
			// instead of half.
			catchRectangle = new Rect((_max.x + _min.x) * 0.55f , _min.y, (_max.x - _min.x) / 2, (_max.y - _min.y) * 0.73f);
		}
		else
		{
			Vector3 _max = root.GetScreenWorldPosition(new Vector3(Screen.width, Screen.height, 0.0f));
			Vector3 _min = root.GetScreenWorldPosition(new Vector3(0.0f, 0, 0.0f));
			
			catchRectangle = new Rect(_min.x, _min.y, (_max.x - _min.x) * 0.45f, (_max.y - _min.y) * 0.73f);
		}
	}

	public override void PerformLayout(Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft)
	{
	}
	
	public override void DoLayout(Rect availableSpace)
	{
		_halfSize = new Vector2(55.0f, 55.0f);
		// This radius equals halfSize and is compared with the squared offset from the
		// centre.
		_radiusSqr = _halfSize.x * _halfSize.x;
	}
	
	protected bool RectContainsPoint(Vector3 touchWorldPosition)
	{
		if (catchRectangle.Contains(touchWorldPosition))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Offset from the centre with y flipped; e.g. centre (200, 100) and touch (230, 60) give (30,
	/// 40).
	/// </summary>
	protected override Vector3 AbsolutePointToRelative(Vector3 point)
	{
		return new Vector3(point.x - centerPoint.x, -(point.y - centerPoint.y), 0.0f);
	}
	
    /// <summary>
    /// The base's alpha is useM times 0.5 plus useDelay, capped at 0.5. The stick's alpha is useM
    /// itself while the value is rising or steady, but is capped by scale while it is falling or
    /// zero.
    /// </summary>
    protected void SetSpritesAlpha(float useM, float useDelay)
    {
        if (useM > lastUseM)
        {
			scaleI += (0.8f - scale) * Control.DeltaTime * 250;
			sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Clamp(useM * 0.5f + useDelay, 0, 0.5f)));
            stick.sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, useM));
		}
        else
            if (useM < lastUseM || useM == 0.0f)
            {
				scaleI += (0.2f - scale) * Control.DeltaTime * 250;
				sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Min(useM * 0.5f + useDelay, Mathf.Clamp(scale, 0, 0.5f))));
                stick.sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Min(useM, Mathf.Clamp(scale, 0, 0.5f))));
			}
            else
            {
				scaleI += (0.8f - scale) * Control.DeltaTime * 250;
				sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, Mathf.Clamp(useM * 0.5f + useDelay, 0, 0.5f)));
                stick.sprite.SetColor(new Color(0.5f, 0.5f, 0.5f, useM));
			}

		scaleI *= 1 - Control.DeltaTime * 12;
		scale += scaleI * Control.DeltaTime;

		if (scale < 0) scale = 0;

        lastUseM = useM;
		transform.localScale = Vector3.one * scale; 
    }

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;
            // Changing the enabled state also forgets any mouse drag in progress.
            _mouseTouched = false;
        }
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
            if (this.renderer != null)
            {
                this.renderer.enabled = base.IsVisible;
            }
        }
    }

	/// <summary>
	/// Only the touch flag is cleared; _touchId, the stick highlight and a mouse drag are left as
	/// they are.
	/// </summary>
	public override void CancelTouch() 
	{
		_touched = false;
	}

    public override void Process(InterfaceRoot root)
    {
		// Children are processed in reverse order before this control's own input handling, so
		// their event handling through the root happens first.
		if (children != null)
		for (int i = children.Length - 1; i >= 0; i--)
		{
			if (children[i] != null && children[i]._isEnabled)
			{
				children[i].Process(root);
			}
		}
		
		if (firstFrame)
		{
			firstFrame = false;
			CalculateRect(root);
		}

        Vector2 touchPosition = Vector2.zero;
		
        if (IsEnabled)
        {
            foreach (Touch t in Input.touches)
            {
                if (!root.IsTouchEventHandled(t.fingerId))
                {
                    Vector3 worldPosition = root.GetTouchWorldPosition(t);

                    if (!_touched)
                    {
                        if ((t.phase == TouchPhase.Began) && RectContainsPoint(worldPosition))
                        {
							root.HandleTouchEvent(t.fingerId);
							// The centre and sprite move to the new touch only if more than 0.3
							// seconds have passed since the last release or the touch is over 60
							// units from where it ended; otherwise the old centre is kept.
							if (Time.time - timeTouchStopped > 0.3f || (lastTouchedPoint - worldPosition).magnitude > 60)
							{
								centerPoint = worldPosition;
								transform.position = new Vector3(worldPosition.x, worldPosition.y, transform.position.z);
							}
                            touchPosition = AbsolutePointToRelative(worldPosition);
                            _touchId = t.fingerId;
                            _touched = true;
                            stick.Hilight();
							
							// assume that if we get a touch event, device is not mouse-controlled;
							root.StopCheckingMouse();

							// Restarts the grow animation from half size.
							scaleI = 2.0f;
							scale = 0.5f;
                            break;
                        }
                    }
                    else
                    {
                        if (t.fingerId == _touchId)
                        {
							root.HandleTouchEvent(t.fingerId);
                            // The release time and place feed the re-centre test above, and a
                            // negative scale velocity starts the shrink.
                            if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled))
                            {
                                _touchId = -1;
                                stick.Unhilight();
                                _touched = false;
								scaleI = -1;
								timeTouchStopped = Time.time;
								lastTouchedPoint = worldPosition;
                                break;
                            }
                            else
                            {
                                touchPosition = AbsolutePointToRelative(worldPosition);
                            }
                        }

                    }
                }
            }
			// A mouse press sets centerPoint but does not move the transform and skips the
			// re-centre test; releasing the button also clears _touched.
			if (root.CheckMouse && !root.IsMouseEventHandled())
			{
				if (!_mouseTouched)
				{
					if (Input.GetMouseButtonDown(0) && RectContainsPoint(root.MouseWorldPosition))
					{
						root.HandleMouseEvent();
						centerPoint = root.MouseWorldPosition;
                        stick.Hilight();
						touchPosition = AbsolutePointToRelative(root.MouseWorldPosition);
                        _mouseTouched = true;
						scaleI = 2.0f;
						scale = 0.5f;
					}
				}
				else
				{
					root.HandleMouseEvent();
					if (Input.GetMouseButtonUp(0))
					{
						stick.Unhilight();
						_mouseTouched = false;
						scaleI = -1;
						_touched = false;
					}
					else
					{
						touchPosition = AbsolutePointToRelative(root.MouseWorldPosition);
					}
				}
			}
        }
		else
		{
			_touched = false;
			_mouseTouched = false;
		}

        if (_touched || _mouseTouched)
        {
			// While held, opacity rises at 2 per second up to 1, and useDelay is useAlphaM plus
			// one frame's DeltaTime; after release both fall by 2 per second.
			useAlphaM = Mathf.Clamp(useAlphaM + Control.DeltaTime * 2.0f, 0.0f, 1.0f);
			useDelay = Mathf.Clamp(useAlphaM + Control.DeltaTime, 0.0f, 1.0f);
            // Inside the 55-unit radius the offset is divided by 55, so (30, 40) gives about
            // (0.545, 0.727); beyond it only the direction is kept, so (110, 0) gives (1, 0).
            if (touchPosition.sqrMagnitude <= _radiusSqr)
            {
                _normalisedPosition = new Vector2(touchPosition.x / _halfSize.x, touchPosition.y / _halfSize.y);
            }
            else
            {
                _normalisedPosition = new Vector2(touchPosition.x, touchPosition.y);
                _normalisedPosition.Normalize();
            }
        }
        else
        {
            _normalisedPosition = Vector2.zero;
			useAlphaM -= Control.DeltaTime * 2.0f;
			useDelay -= Control.DeltaTime * 2.0f;
		}

		SetSpritesAlpha(useAlphaM, useDelay);

		// The stick sprite is moved only when the value changes; y is flipped back and both axes
		// are scaled by 55, so it sits at most 55 units from the base centre.
		if (_normalisedPosition != _lastNormalisedPosition)
		{
            stick.transform.localPosition = new Vector3(_normalisedPosition.x * _halfSize.x, -_normalisedPosition.y * _halfSize.y, stick.transform.localPosition.z);
			_lastNormalisedPosition = _normalisedPosition;
		}
    }
}
