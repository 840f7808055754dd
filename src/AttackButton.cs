/*
 * Turns a sprite into a press-and-release button whose hit area is a fixed rectangle around its
 * own world position, widened by the inherited hitMargin. The rectangle is built once, on the
 * first Process call, and ContainsPoint then tests every touch and mouse position against it. Each
 * Process polls unhandled touches, then the mouse if the root still checks it, and claims the
 * events it uses through the root. From that input it derives pressed, down and clicked state,
 * which picks the sprite's normal or pressed pixel and the sound to play. The layout overrides are
 * empty, so the button keeps the position it was given in the scene.
 */
using System;
using UnityEngine;

public class AttackButton : Button
{
	// Attack button is quite small but want to make it easy to use
	protected Rect			catchRectangle;
	private Vector3     centerPoint = Vector3.zero;
	/// <summary>
	/// Makes Process build catchRectangle once, so the rect stays where the button was on that
	/// frame even if the button later moves.
	/// </summary>
	private bool				firstFrame = true;

    protected override void Awake()
    {
        base.Awake();

        // Process reads sprite and skips all of its work while it is null.
        sprite = gameObject.GetComponent<Sprite>();
    }

	/// <summary>
	/// Empty override, so the base layout pass is not run for this button.
	/// </summary>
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

	/// <summary>
	/// Only flips the y axis; no centre is subtracted.
	/// </summary>
	protected override Vector3 AbsolutePointToRelative(Vector3 point)
	{
		return new Vector3(point.x, -point.y, 0.0f);
	}

	/// <summary>
	/// The rect runs from the position minus the Left and Bottom margins to the position plus the
	/// Right and Top margins; e.g. position (100, 50) with every margin 20 gives x 80 to 120 and y
	/// 30 to 70.
	/// </summary>
	protected void CalculateRect(InterfaceRoot root)
	{
		centerPoint = transform.position;

		Vector3 max = new Vector3(transform.position.x + hitMargin.Right, transform.position.y + hitMargin.Top, 0.0f);
		Vector3 min = new Vector3(transform.position.x - hitMargin.Left, transform.position.y - hitMargin.Bottom, 0.0f);

		catchRectangle = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}

	protected override void SetPressed(bool isPressed, Touch touch, Vector3 pos)
	{
		base.SetPressed(isPressed, touch, pos);
	}


    public override void Process(InterfaceRoot root)
    {
		if (firstFrame)
		{
			firstFrame = false;
			CalculateRect(root);
		}

        if (sprite != null && _isVisible)
        {
			// Cleared every frame, so a click is reported only in the frame the press is released
			// inside the rect.
			_clicked = false;
            bool wasDown = _isDown;
            // Outside the editor and the Windows player, _isDown is cleared and rebuilt from this
            // frame's input; there it carries over from the previous frame unless set again.
            if (!Application.isEditor && Application.platform != RuntimePlatform.WindowsPlayer)
                _isDown = false;


            if (IsEnabled && IsVisible)
            {
                foreach (Touch t in Input.touches)
                {
                    // Touches already claimed by a control processed earlier are ignored, and
                    // claiming one here hides it from controls processed later.
                    if (!root.IsTouchEventHandled(t.fingerId))
                    {
                        Vector3 worldPosition = root.GetTouchWorldPosition(t);
                        bool containsPoint = ContainsPoint(worldPosition);

                        // A new press needs a touch that begins inside the rect; the loop stops at
                        // the first such touch.
                        if (!_pressed)
                        {
                            if ((t.phase == TouchPhase.Began) && containsPoint)
                            {
                                root.HandleTouchEvent(t.fingerId);
                                SetPressed(true, t, worldPosition);
                                break;
                            }
                        }
                        else
                        {
                            // While pressed, only the finger that started the press is followed,
                            // and it stays claimed even when it moves outside the rect.
                            if (_touchId == t.fingerId)
                            {
                                root.HandleTouchEvent(t.fingerId);

                                // Ending or cancelling the touch inside the rect counts as a
                                // click; ending it outside only releases the button.
                                if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled))
                                {
                                    if (containsPoint)
                                    {
                                        _clicked = true;
                                    }
                                    SetPressed(false, t, worldPosition);
                                    break;
                                }
                            }
                        }

                        // With alwaysDownWhilePressed set, the button still shows as down while
                        // the pressing finger is outside the rect.
                        if (containsPoint || alwaysDownWhilePressed)
                        {
                            if (_pressed)
                                _isDown = true;
                        }
                    }
                }

                // The mouse is treated like one more touch, using button 0 and an empty Touch
                // value.
                if (root.CheckMouse && !root.IsMouseEventHandled())
                {
                    Vector3 worldPosition = root.GetScreenWorldPosition(Input.mousePosition);
                    bool containsPoint = ContainsPoint(worldPosition);

                    if (!_pressed)
                    {
                        if (Input.GetMouseButtonDown(0) && containsPoint)
                        {
                            root.HandleMouseEvent();
                            SetPressed(true, new Touch(), worldPosition);
                        }
                    }
                    else
                    {
                        root.HandleMouseEvent();
                        if (Input.GetMouseButtonUp(0))
                        {
                            if (containsPoint)
                            {
                                _clicked = true;
                            }
                            SetPressed(false, new Touch(), worldPosition);
                        }
                    }

                    if (containsPoint || alwaysDownWhilePressed)
                    {
                        if (_pressed)
                            _isDown = true;
                    }
                }
            }
            else
            {
                // When disabled or hidden, the press is dropped without calling SetPressed.
                _pressed = false;
            }

            if (_isDown)
            {
                sprite.SetLowerLeftPixel(pressedLowerLeftPixel);
            }
            else
                sprite.SetLowerLeftPixel(normalLowerLeftPixel);

			// A click plays only the click sound; otherwise a change in down state since last
			// frame plays the press or release sound.
			if (_clicked)
			{
				PlaySound(clickSound);
			}
			else if (wasDown != _isDown)
			{
				if (_isDown)
				    PlaySound(pressSound);
				else
					PlaySound(releaseSound);
			}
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
}
