/*
 * Shows queued notifications one at a time in a banner, using a multi-line root for story pieces
 * and a single-line root for the rest. ShowNextNotification pulls the next entry from Interface
 * and sets its expiry time. Each Process call checks for a click or tap dismissal and, failing
 * that, for expiry. Then DoSwitch fades the current banner out, loads the next text and fades it
 * back in. The _switch, _isShown and _hasNext flags carry that fade sequence across frames.
 */
using UnityEngine;

public class NotificationBar : Control
{
	public float fadeSpeed = 10;
	
	public Control multilineRoot;
	public Control singleLineRoot;
	
	public SpriteControl multilineIcon;
	public SpriteControl singleLineIcon;
	
	public SpriteTextControl multilineText;
	public SpriteTextControl singleLineText;

	public Vector2 achievementIconLowerLeftPixel;
	public Vector2 alertIconLowerLeftPixel;
	public Vector2 lootIconLowerLeftPixel;
	public Vector2 storyIconLowerLeftPixel;
	
	protected SceneController sceneController;
	
	/// <summary>
	/// float.MaxValue keeps CheckForExpiry from ever advancing until a notification with a Duration
	/// has been fetched.
	/// </summary>
	private float _expiryTime = float.MaxValue;
	private Notification _nextNotification;

	private float _boxAlpha = 0.0f;
	/// <summary>
	/// True while a fade is in progress; DoSwitch clears it once a fade-in completes or a fade-out
	/// finds nothing queued.
	/// </summary>
	private bool _switch = false;
	private bool _hasNext = false;
	private bool _isShown = false;
	
	// Used because notification bar is larger for story pieces, and we always start w/ a story piece
	private bool _wasLastNotificationSingleLine = false;
	
	// Used for click-handling
	private bool _pressed = false;
	private bool _clicked = false;
	/// <summary>
	/// Finger id of the touch that began a press on the banner, or -1 when no touch is being
	/// tracked.
	/// </summary>
	private int _touchId = -1;
	
	// Cached, incase we don't have interface mode while invisible
	private bool _multilineIsVisible = false;
	/// <summary>
	/// IsVisible's setter copies these flags back onto the two roots, so hiding and reshowing the
	/// bar restores whichever root was active.
	/// </summary>
	private bool _singleLineIsVisible = false;
	
	protected override void Awake()
	{
		base.Awake();
		
		_isShown = false;
		
		multilineRoot.IsVisible = false;
		_multilineIsVisible = false;
		multilineRoot.Alpha = 0.0f;
		
		singleLineRoot.IsVisible = false;
		_singleLineIsVisible = false;
		singleLineRoot.Alpha = 0.0f;
		
		_boxAlpha = 0.0f;
		
		sceneController = SingletonLoader.GetSceneController();
	}

	public override void Process(InterfaceRoot root)
	{
		base.Process(root);

		// Expiry is checked only when no click happened this frame, so a click and a timeout can't
		// both advance the queue in the same frame.
		if (!CheckForDismiss(root))
		{
			CheckForExpiry();
		}
		
		DoSwitch();
	}

	public bool CanShowBanner()
	{
		return (!multilineRoot.IsVisible && !singleLineRoot.IsVisible);
	}

	private void CheckForExpiry()
	{
		if (Interface.FreezeNotifications)
		{
			// keep incrementing expiry time for while frozen
			_expiryTime += DeltaTime;
		}
		else if (_expiryTime <= Time.timeSinceLevelLoad)
		{
			ShowNextNotification(true);
		}
	}

	private bool CheckForDismiss(InterfaceRoot root)
	{
		_clicked = false;

		// Handle click
		if (IsEnabled && IsVisible)
		{
			// A press is claimed only when a touch begins inside the visible root; that finger's
			// later events are then consumed, and it counts as a click only if it ends or is
			// cancelled inside the root.
			foreach (Touch touch in Input.touches)
			{
				if (!root.IsTouchEventHandled(touch.fingerId))
				{
					bool sendClickEvent;
					
					if(multilineRoot.IsVisible) // check which control we're showing should we test against...
					{
						sendClickEvent = multilineRoot.ContainsPoint(root.GetTouchWorldPosition(touch));
					}
					else
					{
						sendClickEvent = singleLineRoot.ContainsPoint(root.GetTouchWorldPosition(touch));
					}

					if (!_pressed)
					{
						if (touch.phase == TouchPhase.Began && sendClickEvent)
						{
							root.HandleTouchEvent(touch.fingerId);
							_touchId = touch.fingerId;
							_pressed = true;
							break;
						}
					}
					else if (_touchId == touch.fingerId)
					{
						root.HandleTouchEvent(touch.fingerId);
						if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						{
							if (sendClickEvent)
							{
								_clicked = true;
							}

							_pressed = false;
							_touchId = -1;
							break;
						}
					}
				}
			}
			
			// Handle mouse click
			if (root.CheckMouse && !root.IsMouseEventHandled())
			{
				bool sendClickEvent;
					
				if(multilineRoot.IsVisible) // check which control we're showing should we test against...
				{
					sendClickEvent = multilineRoot.ContainsPoint(root.MouseWorldPosition);
				}
				else
				{
					sendClickEvent = singleLineRoot.ContainsPoint(root.MouseWorldPosition);
				}
				
				// The mouse follows the same rule: press inside, then release with button 0
				// inside, gives a click; every frame in between consumes the mouse event.
				if (!_pressed)
				{
					if (Input.GetMouseButtonDown(0) && sendClickEvent)
					{
						root.HandleMouseEvent();
						_pressed = true;
					}
				}
				else
				{
					root.HandleMouseEvent();
					if (Input.GetMouseButtonUp(0))
					{
						if (sendClickEvent)
						{
							_clicked = true;
						}
							
						_pressed = false;
					}
				}
			}
		}
		else
		{
			// Losing enabled or visible state drops any press in progress, so a later release
			// can't count as a click.
			_pressed = false;
		}
		
		// A click while nothing is shown is ignored, so tapping during a fade-in does not skip
		// ahead.
		if (_clicked && _isShown)
		{
			// stop cutscene, if needed
			if (sceneController != null)
			{
				sceneController.TransitionOutOfCutscne();
				sceneController.StopCutscene();
			}
				
			ShowNextNotification(true);	
		}

		return _clicked;	
	}

	/// <summary>
	/// Fade sequence: while shown, alpha falls to 0, then the next text is loaded and _isShown
	/// cleared. On later frames _switch is still set and alpha rises to 1, after which _isShown is
	/// set and _switch cleared. With fadeSpeed 10 at 60 fps, alpha moves about 0.17 per frame, so
	/// each half takes about 6 frames.
	/// </summary>
	private void DoSwitch()
	{
		bool performSwitch = false;
		float destAlpha = 0.0f;
		bool doResult = false;
		
		if(_switch)
		{
			if(_isShown)
			{
				performSwitch = true;
				destAlpha = 0.0f; // performing switch to TRANSPARENT / HIDE
				doResult = false;
			}
			else
			{
				performSwitch = true;
				destAlpha = 1.0f; // performing switch to OPAQUE / SHOW
				doResult = true;
			}
		}
		
		if(performSwitch)
		{
			if (destAlpha < _boxAlpha)
			{
				// The clamps stop alpha exactly on the target, so the equality test below can
				// succeed.
				_boxAlpha -= DeltaTime * fadeSpeed;
				if (_boxAlpha < destAlpha)
				{
					_boxAlpha = destAlpha;
				}
			}
			else if (destAlpha > _boxAlpha)
			{
				_boxAlpha += DeltaTime * fadeSpeed;
				if (_boxAlpha > destAlpha)
				{
					_boxAlpha = destAlpha;
				}
			}
			
			if(_boxAlpha == destAlpha) // finished alpha change
			{
				if(doResult == false) // check whether this is the result of a DISABLE or SHOW command
				{
					// just disabled...
					_isShown = false;
					
					// With nothing queued, the fade-out ends here: both roots are hidden and the
					// sequence stops.
					if (!_hasNext)
					{
						_switch = false;
						
						multilineRoot.IsVisible = false;
						_multilineIsVisible = false;
						singleLineRoot.IsVisible = false;
						_singleLineIsVisible = false;
						
						return;
					}
					
					SetIcon(_nextNotification.NotificationType);
					SetText(_nextNotification.NotificationType, _nextNotification.Message);
				}
				else
				{
					// just enabled...
					_isShown = true;
					_switch = false;
				}
			}
			
			// Set root state to whichever one we're going to use for the ENABLE (this is a place holder)
			if(doResult) 
			{
				// we are enabling
				if (_nextNotification.NotificationType == NotificationType.Story)
				{
					multilineRoot.IsVisible = true;
					_multilineIsVisible = true;
					multilineRoot.Alpha = _boxAlpha;
					
					singleLineRoot.IsVisible = false;
					_singleLineIsVisible = false;
				}
				else
				{
					multilineRoot.IsVisible = false;
					_multilineIsVisible = false;
					singleLineRoot.IsVisible = true;
					_singleLineIsVisible = true;
					singleLineRoot.Alpha = _boxAlpha;
				}
			}
			else
			{
				// we are disabling
				if (_wasLastNotificationSingleLine)
				{
					multilineRoot.IsVisible = false;
					_multilineIsVisible = false;
					singleLineRoot.IsVisible = true;
					_singleLineIsVisible = true;
					singleLineRoot.Alpha = _boxAlpha;
				}
				else
				{
					multilineRoot.IsVisible = true;
					_multilineIsVisible = true;
					multilineRoot.Alpha = _boxAlpha;
					
					singleLineRoot.IsVisible = false;
					_singleLineIsVisible = false;
				}
			}
		}
	}

	private void SetIcon(NotificationType type)
	{
		switch (type)
		{
			case NotificationType.Achievement:
				singleLineIcon.sprite.SetLowerLeftPixel(achievementIconLowerLeftPixel);
				break;
			case NotificationType.Alert:
				singleLineIcon.sprite.SetLowerLeftPixel(alertIconLowerLeftPixel);
				break;
			case NotificationType.Loot:
				singleLineIcon.sprite.SetLowerLeftPixel(lootIconLowerLeftPixel);
				break;
			case NotificationType.Story:
				multilineIcon.sprite.SetLowerLeftPixel(storyIconLowerLeftPixel);
				break;
		}
	}

	private void SetText(NotificationType type, string message)
	{
		if (type == NotificationType.Story)
		{
			multilineText.Text = message;
		}
		else
		{
			singleLineText.Text = message;
		}
	}

	public void ShowNextNotification(bool showImmediately)
	{
		// With showImmediately false, the queue advances only when no banner is shown; otherwise
		// the call just logs.
		bool shouldShowNow = showImmediately || !_isShown;
		
		IsEnabled = true;
		IsVisible = true;
		
		if (shouldShowNow)
		{
			// Records the outgoing entry's layout before the out parameter below overwrites it.
			if (_nextNotification.NotificationType == NotificationType.Story)
			{
				_wasLastNotificationSingleLine = false;
			}
			else
			{
				_wasLastNotificationSingleLine = true;
			}
			
			if(Interface.GetNextNotification(out _nextNotification))
			{
				// For example, at 12 s since level load with a Duration of 5, CheckForExpiry
				// advances the queue at 17 s.
				_expiryTime = Time.timeSinceLevelLoad + _nextNotification.Duration;
				_hasNext = true;
			}
			else
			{
				_expiryTime = float.MaxValue;
				_hasNext = false;
			}
			
			_switch = true;
			
			// Nothing is on screen, so no fade-out step will load the text; it is loaded here so
			// the fade-in shows it.
			if (_hasNext && !_isShown)
			{
				SetIcon(_nextNotification.NotificationType);
				SetText(_nextNotification.NotificationType, _nextNotification.Message);
			}
		}
		else
		{
			Debug.Log("Notification switchnow false ");
		}
	}
	
	public override bool IsVisible
	{
		get { return base.IsVisible; }
		set
		{
			base.IsVisible = value;
			if (value)
			{
				multilineRoot.IsVisible = _multilineIsVisible;
				singleLineRoot.IsVisible = _singleLineIsVisible;
			}
		}
	}
	
	/// <summary>
	/// Drops references to the child controls before the base teardown runs.
	/// </summary>
	public override void DestroySelf()
	{
		multilineRoot = null;
		singleLineRoot = null;
		
		multilineIcon = null;
		singleLineIcon = null;
		
		multilineText = null;
		singleLineText = null;

		base.DestroySelf();
	}
}
