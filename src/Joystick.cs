/*
 * Turns a touch or left-mouse press inside a catch rectangle into a direction whose components
 * usually lie in -1..1, and moves the stick sprite to match. The rectangle comes from
 * CalculateRect, rerun on layout passes and on the first enabled Process, and the scale comes from
 * the half size set in DoLayout. Process claims one finger or the mouse, takes its position
 * relative to the centre with y flipped, normalises it and stores it as NormalisedDirection.
 */
using UnityEngine;

public class Joystick : Control 
{
	public SpriteControlFeedback stick;
	protected Rect catchRectangle;

	protected Vector2 _halfSize;
	protected float _radiusSqr;
	
	// Outputs
	protected Vector2 _normalisedPosition;
	protected Vector2 _lastNormalisedPosition;
	
	// State
	protected bool _touched;
	
	
	protected bool firstFrame = true;
	protected Vector2 centerPoint = Vector2.zero;
	
	
	protected int _touchId = -1;
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake ();
	}
	
	
	// Recalculates the input rectangle from the current position and the hit margin
	
	protected void CalculateRect()
	{
		// Fixed values here are only a fallback until DoLayout computes the real ones.
		if( _halfSize == Vector2.zero )
		{
			_halfSize = new Vector2( 115.0f, 115.0f );
			_radiusSqr = 16000.0f;
		}

		centerPoint = transform.position;
		Vector3 TmpMax = new Vector3(
			transform.position.x + hitMargin.Right,
			transform.position.y + hitMargin.Top,
			0
			);
		
		Vector3 TmpMin = new Vector3(
			transform.position.x - hitMargin.Left,
			transform.position.y - hitMargin.Bottom,
			0
			);
		
		// Example: position (100, 200) with all margins 40 gives a rectangle from (60, 160), 80
		// wide and 80 high; the hit area depends only on hitMargin, not on the available space.
		catchRectangle = new Rect( TmpMin.x, TmpMin.y, TmpMax.x-TmpMin.x, TmpMax.y-TmpMin.y );
	}
	
	
	public override void DoLayout( Rect availableSpace )
	{
		base.DoLayout (availableSpace);
		
		_halfSize = new Vector2( availableSpace.width / 2.0f, availableSpace.height / 2.0f );
		// The radius comes from the horizontal half size alone, so a 200 by 100 space gives half
		// size (100, 50) and radius squared 10000.
		_radiusSqr = _halfSize.x*_halfSize.x;
		
		CalculateRect();
		
	}
	
	
	public override void PerformLayout( Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft )
	{
		base.PerformLayout ( availableSpace, availableDepth, parentDepth, parentTopLeft);

		CalculateRect();
	}

	public virtual void CancelTouch()
	{
		_touched = false;
	}
	
	public override bool ContainsPoint( Vector3 point )
	{
		if(catchRectangle.Contains( point ))
			return true;
		
		return false;
	}
	
	protected override Vector3 AbsolutePointToRelative( Vector3 point )
	{
		return new Vector3( point.x - centerPoint.x, -(point.y - centerPoint.y), 0 );
	}
	
	
	
	// ********************
	// Properties
	
	/// **Override** Also resets the touch state
	
	public override bool IsEnabled 			//**Override**
	{ 
		get { return base.IsEnabled; }
		set
		{
			base.IsEnabled = value;
			// Any assignment, even of the current value, clears _touched, so the next Process
			// needs a fresh press.
			_touched = false;
		}
	}
	
	// ***************************************************************************
	// Update function
	
	public override void Process (InterfaceRoot root)
	{
		base.Process (root);		
		
		// Starts at zero each frame; if nothing sets it while touched, the direction computed
		// below becomes zero.
		Vector2 touchPosRel = Vector2.zero;		
		
		if( IsEnabled == true )
		{
			// Recomputes the rectangle once, on the first enabled frame, from wherever the
			// transform is at that time.
			if( firstFrame ) { firstFrame = false; CalculateRect(); }
			
			// *** Touch processing
			//
			foreach( Touch touch in Input.touches )
			{
				if( root.IsTouchEventHandled( touch.fingerId ) == false )
				{
					Vector3 touchPos = root.GetTouchWorldPosition( touch );
					
					if( _touched == false )
					{
						if( touch.phase == TouchPhase.Began && ContainsPoint( touchPos ) == true )
						{
							root.StopCheckingMouse();
							
							root.HandleTouchEvent( touch.fingerId );
							
							touchPosRel = AbsolutePointToRelative( touchPos );
						
							_touchId = touch.fingerId;
							_touched = true;
							
							stick.Hilight();
							
							break;
						}
					}
					else
					{
						if( touch.fingerId == _touchId )
						{						
							root.HandleTouchEvent( touch.fingerId );
							
							// On release _touched is cleared, so the block below skips the
							// position and only resets the direction when the mouse isn't checked.
							if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
							{
								_touchId = -1;
							
								stick.Unhilight();
								
								_touched = false;
								
								break;
							}
							
							touchPosRel = AbsolutePointToRelative( touchPos );
						}
					}
				}
			}
			
			// *** Mouse processing
			//
			if( root.CheckMouse == true && root.IsMouseEventHandled() == false )
			{
				if( _touched == false )
				{
					if( Input.GetMouseButtonDown( 0 ) && 
							ContainsPoint( root.MouseWorldPosition ) == true )
					{
						root.HandleMouseEvent();
					
						stick.Hilight();
								
						touchPosRel = AbsolutePointToRelative( root.MouseWorldPosition );
						
						_touched = true;
					}
				}
				else
				{
					root.HandleMouseEvent();
					
					if( Input.GetMouseButtonUp( 0 ) == true )
					{
						stick.Unhilight();
						
						_touched = false;
					}
					else
					{
						touchPosRel = AbsolutePointToRelative( root.MouseWorldPosition );
					}
				}
			}
		}
		else
		{
			_touched = false;
		}
		
		// ***
		
		if( _touched == true )
		{
			// Inside the radius each axis is divided by its half size, e.g. half size (100, 100)
			// and relative (50, -30) give (0.5, -0.3); outside it the vector is scaled to length
			// one, e.g. (300, 400) gives (0.6, 0.8).
			if( touchPosRel.sqrMagnitude <= _radiusSqr )
			{				
				 _normalisedPosition = new Vector2( touchPosRel.x / _halfSize.x, touchPosRel.y / _halfSize.y );
			}
			else
			{
				 _normalisedPosition = new Vector2( touchPosRel.x, touchPosRel.y );
				 _normalisedPosition.Normalize();
			}
		}
		else
		{
			// While the mouse is checked, an untouched stick keeps its last direction.
			if( root.CheckMouse == false )
			{
				// When not touched and the mouse isn't checked, return to the centre
				 _normalisedPosition = Vector2.zero;
			}
		}
		
		
		// Update our visual component if necessary
		if( _normalisedPosition != _lastNormalisedPosition )
		{
			// Maps the direction back to local units, negating y to undo the flip made in
			// AbsolutePointToRelative.
			stick.transform.localPosition = new Vector3( _normalisedPosition.x * _halfSize.x,
				-(_normalisedPosition.y * _halfSize.y),
				stick.transform.localPosition.z );
			
			_lastNormalisedPosition = _normalisedPosition;
		}
	}
	
	public Vector2 NormalisedDirection { get { return _normalisedPosition; } set { _normalisedPosition = value; } }
	public bool Touched { get { return _touched; } }
}
