using UnityEngine;

/// <summary>
/// A sprite button driven by touches and the left mouse button; Clicked is true for one Process
/// call after a release inside the control.
/// </summary>
public class Button : SpriteControl 
{
	public bool alwaysDownWhilePressed = false; /// If true, touch does not have to remain in the button for it to be down
	
	public Vector2 normalLowerLeftPixel; /// Lower left corner of the normal state on the atlas
	public Vector2 pressedLowerLeftPixel; /// Lower left corner of the pressed state on the atlas
		
	public AudioClip clickSound;
	public AudioClip pressSound;
	public AudioClip releaseSound;
	
	/// <summary>
	/// _pressed means a touch or mouse press started inside and has not yet ended; _isDown only
	/// drives the pressed artwork and the press and release sounds.
	/// </summary>
	protected bool _pressed = false;
	protected bool _clicked = false;
	protected bool _isDown = false;
	private bool _simulateClicked = false;
	/// <summary>
	/// Finger that owns the press, or -1 when none; mouse and simulated presses store the fingerId
	/// of a default Touch.
	/// </summary>
	protected int _touchId = -1;

	
	
	#region Core
	// ***************************
	protected override void Awake()
	{
		base.Awake();
	}
	#endregion
	
	#region Logic
	// ***************************
	
	/// Set the state of the button, pressed (true) or unpressed (false)
	
	protected virtual void SetPressed( bool isPressed, Touch touch, Vector3 pos )
	{
		if( isPressed )
		{			
			_touchId = touch.fingerId;
			_isDown = true;
			_pressed = true;
		}
		else
		{
			_pressed = false;
			_isDown = false;
			_touchId = -1;
		}
	}
	
	// ***************************
	
	/// Cancels the button to be in the released state (e.g. in the scenario where buttons are linked on a screen and unlinked, if one was clicked it would get in a bad state)
	
	public virtual void CancelButton()
	{
		_pressed = false;
		_isDown = false;
		_clicked = false;
		_simulateClicked = false;
	}
	
	// ***************************
	
	/// Force a click signal from the button (jiggery-pokery)
	
	public void SimulatePress( bool isPressed )
	{
		// A simulated release only counts as a click if the button was already pressed, matching a
		// real release.
		if( _pressed && isPressed == false )
		{
			_simulateClicked = true;
		}
		
		// A default Touch is passed because simulated presses have no finger; the mouse path does
		// the same.
		SetPressed( isPressed, new Touch(), Vector2.zero );
	}
	
	// ***************************
	/// See: SpriteControl.Process()
	
	public override void Process (InterfaceRoot root)
	{
		base.Process (root);		
		
		if( sprite != null && _isVisible == true )
		{
			// Clicked lasts one cycle, so it is cleared before this cycle's input is read.
			_clicked = false;
			// Kept to tell whether the down state changed this cycle, which selects the press or
			// release sound.
			bool wasDown = _isDown;
			
			// Outside the editor and the Windows player, when not touched, the button won't stay down
			if( Application.isEditor == false && Application.platform != RuntimePlatform.WindowsPlayer )
			{
				_isDown = false;
			}
			
			if( IsEnabled == true && IsVisible == true )
			{
				foreach( Touch touch in Input.touches )
				{
					// Touches claimed by a control processed earlier are skipped, so one finger
					// never drives two controls.
					if( root.IsTouchEventHandled( touch.fingerId ) == false )
					{
						Vector3 point = root.GetTouchWorldPosition( touch );
						bool pointContained = ContainsPoint( point );
						
						if( _pressed == false )
						{
							if( touch.phase == TouchPhase.Began && pointContained == true )
							{
								root.HandleTouchEvent( touch.fingerId );
								SetPressed( true, touch, point );
								// Only one press per cycle; later touches are ignored until this
								// press ends.
								break;
							}
						}
						else
						{
							// While pressed, only the owning finger is followed and it stays
							// claimed even when it leaves the control.
							if( _touchId == touch.fingerId )
							{
								root.HandleTouchEvent( touch.fingerId );
								
								if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
								{
									// Releasing outside the control cancels the press without a
									// click.
									if( pointContained == true )
									{
										_clicked = true;
									}
									SetPressed( false, touch, point );
									
									break;
								}
							}
						}

						// If we are pressed down, set the state to down if within the control, or alwaysDownWhilePressed is true
						if( pointContained == true || alwaysDownWhilePressed == true )
						{
							if( _pressed == true )
							{
								_isDown = true;						
							}
						}
					}
				}
				
				if( root.CheckMouse == true )
				{
					Vector3 mouseWorldPos = root.GetScreenWorldPosition( Input.mousePosition );
					bool pointContained = ContainsPoint( mouseWorldPos );
					
					if( _pressed == false )
					{
						if( Input.GetMouseButtonDown( 0 ) && pointContained == true )
						{
							root.HandleMouseEvent();
							SetPressed( true, new Touch(), mouseWorldPos );
						}
					}
					else
					{
						// The mouse stays claimed for the whole press, even when the pointer is
						// outside the control.
						root.HandleMouseEvent();
						if( Input.GetMouseButtonUp( 0 ) == true )
						{
							if( pointContained == true )
							{
								_clicked = true;
							}
							
							SetPressed( false, new Touch(), mouseWorldPos );
						}
					}
					
					// If we are pressed down, set the state to down if within the control, or alwaysDownWhilePressed is true
					if( pointContained == true || alwaysDownWhilePressed == true )
					{
						if( _pressed == true )
						{
							_isDown = true;						
						}
					}
				}
			}
			else
			{
				// Disabling or hiding mid-press drops the press without a click; _isDown is not
				// cleared here.
				_pressed = false;
			}
			
			
			// At this point we still allow the sprite to show the right state to ensure a button that was clicked while a
			// fader was fading out would still process it's click.
			
			if( _isDown == true )
			{
				sprite.SetLowerLeftPixel( pressedLowerLeftPixel );
			}
			else
			{
				sprite.SetLowerLeftPixel( normalLowerLeftPixel );
			}
			
			// Simulate a click at the end to ensure the right visuals are shown due to sprite processing
			if( _simulateClicked == true )
			{
				_clicked = true;
				_simulateClicked = false;
			}
					
			// ** Play Sounds
			if( _clicked == true )
			{
				// A click plays only the click sound, taking priority over the release sound from
				// the same cycle.
				PlaySound( clickSound );
			}
			else if( wasDown != _isDown )
			{
				if( _isDown == true )
				{
					PlaySound( pressSound );
				}
				else
				{
					PlaySound( releaseSound );
				}
			}
		}
	}

	#endregion
	
	// ================================================================================
	// PROPERTIES
	// ===========================================================================	
	
	/// Is the button currently down/pressed?
	
	public bool IsDown 
	{ 
		get { return _isDown; }
		set { _isDown = value; }
	}
		
	/// Is the button currently pressed? i.e has been pressed, and is still being held
	
	public bool Pressed 
	{ 
		get { return _pressed; }
	}
	
	/// Has the button been clicked? (resets every cycle)
	
	public bool Clicked 
	{ 
		get { return _clicked; }
		set { _clicked = value; }
	}	
	
	// ***************************
	
	/// **Override** Is the button currently enabled? i.e is it processing? it may still be visible though.
	
	public override bool IsEnabled 			//**Override**
	{ 
		get { return _isEnabled; }
		set
		{
			// Only a real change resets state and cascades, so repeated sets do nothing.
			if( value != _isEnabled )
			{
				_isEnabled = value;
				
				if( _isEnabled == false )
				{
					_clicked = false;
					_pressed = false;
					_isDown = false;
					
					_touchId = -1;
				}
	
				// Iterate *direct* children and set their state
				if( children != null )
				{
					// Only direct children are set here; each child's own setter carries it
					// further down.
					for( int i=0; i<children.Length; i++ )
					{
						if( children[i] != null )
						{
							children[i].IsEnabled = value;
						}
					}				
				}
			}
		}
	}

	
	#region Freeing
	// ================================================================================
	// MEMORY FREEING
	// ===========================================================================	
	
	public override void DestroySelf()
	{
		// Clip references are dropped before the base teardown.
		clickSound = null;
		pressSound = null;
		releaseSound = null;
		base.DestroySelf();
	}
	#endregion
}
