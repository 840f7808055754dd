using UnityEngine;

/// <summary>
/// A sprite that follows a touch or the mouse. Dropped on a valid zone it jumps home; otherwise it
/// glides home over returnSpeed times the distance in seconds.
/// </summary>
public class DragSprite : SpriteControl 
{
	
	private bool _selected = false; 		/// Whether we have been selected (i.e have started a drag)
	private bool _dragStarted = false;		/// Whether we have just started a drag
	private bool _dragStopped = false; 		/// Whether we have just stopped dragging
	private bool _isDragging = false; 		/// Whether we are currently dragging
	
	private bool _isReturning = false; 				/// If we aren't on a valid drop zone, we were just let go, return to original position
	/// <summary>
	/// Seconds, e.g. returnSpeed 0.5 over a distance of 200 gives 100.
	/// </summary>
	private float _returnTime = 0.0f;   /// How long the whole return takes
	private float _returnStartTime = float.MaxValue;
	private int _touchId = -1;
	
	/// <summary>
	/// Passed to the root when a drag starts; drop zones validate against it.
	/// </summary>
	private object _dragData;
	
	
	public Panel floatingHeightMarker;			/// Where we float in the world, Z position information is transfered from this into our local control
	public float returnSpeed = 1.0f;				/// Time taken per unit of distance to return back to the home position
	
	private Vector3 _homePosition = Vector3.zero;				/// Where we get positioned to
	private Vector3 _returnPosition = Vector3.zero;
	
	// ****************************************************************
	// Core
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void DoLayout( Rect availableSpace )
	{
		base.DoLayout( availableSpace );
		
		// Home is wherever layout last placed the control; a later move without layout keeps the
		// old home.
		_homePosition = transform.position;
	}
	
	// ****************************************************************
	// Logic
	
	// ***************************
	/// See: SpriteControl.Process()
	
	public override void Process (InterfaceRoot root)
	{
		base.Process (root);		
		
		if( sprite != null )
		{
			// Selected, DragStarted and DragStopped each last one cycle.
			_selected = false;
			_dragStarted = false;		 
			_dragStopped = false;
			
			Vector2 pos = Vector2.zero;

			// ** Enabled **
			//
			if( IsEnabled == true && IsVisible == true )
			{	
				// *** Touch processing
				//
				
				foreach( Touch touch in Input.touches )
				{
					if( root.IsTouchEventHandled( touch.fingerId ) == false )
					{
						if( _isDragging == false )
						{
							// Attempt to start a new drag
							
							Vector3 touchPos = root.GetTouchWorldPosition( touch );
							
							bool pointContained = ContainsPoint( touchPos );		
							
							if( touch.phase == TouchPhase.Began && pointContained == true )
							{				
								root.HandleTouchEvent( touch.fingerId );
								// The finger is recorded before the root agrees to start the drag,
								// so a refused drag still leaves it set.
								_touchId = touch.fingerId;
								
								// Tell the interface manager to attempt to start a new drag, if one doesnt already exist, flag.
								if( root.StartTouchDrag( touch.fingerId, _dragData ) == true )
								{
									_dragStarted = true;
									_isDragging = true;
									_selected = true;
									
									break;
								}		
							}	
						}
						else if( _touchId == touch.fingerId )
						{
							// Handled drag, find out if we've been released
							
							root.HandleTouchEvent( touch.fingerId );
							
							if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
							{
								// If we are over a valid drop zone
								if( root.HasValidDropZone == true )
								{
									// On a valid zone the root performs the drop and the sprite
									// snaps home with no glide.
									root.DropOnZone();
		
									_dragStopped = true;
									_isDragging = false;
									_isReturning = false;
									
									ResetToHomePosition();
								}
								else
								{
									// Let the interface manager know so other controls can start up
									root.EndTouchDrag( touch.fingerId );
									
									_dragStopped = true;
									_isDragging = false;
									_isReturning = true;
									
									// Set our return position to where we let go, and set the time we will take to go back
									Vector3 pos0 = root.GetTouchWorldPosition( touch );
									// The sprite is placed with the pointer at its centre: x minus
									// half the width, y plus half the height.
									_returnPosition = new Vector3( pos0.x - size.x/2,
										pos0.y + size.y/2,
										transform.position.z );
									_returnStartTime = Time.time;
									
									float distance = Vector3.Distance( _homePosition, _returnPosition );
									// A zero distance or zero returnSpeed gives a return time of
									// 0, so the next cycle snaps straight home.
									_returnTime = returnSpeed * distance;
								}
								
								_touchId = -1;
							}
						}
					}
				}
					
				// *** Mouse processing
				//
				if( root.CheckMouse == true && root.IsMouseEventHandled() == false )
				{		
					if( _isDragging == false )
					{
						// Attempt to start a new drag
						
						bool pointContained = ContainsPoint( root.MouseWorldPosition );		
						
						if( Input.GetMouseButtonDown( 0 ) && pointContained == true )
						{				
							root.HandleMouseEvent();
							
							// Tell the interface manager to attempt to start a new drag, if one doesnt already exist, flag.
							if( root.StartMouseDrag( _dragData ) == true )
							{
								_dragStarted = true;
								_isDragging = true;
								_selected = true;									
							}		
						}	
					}
					else
					{
						// Handled drag, find out if we've been released
						
						root.HandleMouseEvent();
						
						if( Input.GetMouseButtonUp( 0 ) == true )
						{													
							// If we are over a valid drop zone
							if( root.HasValidDropZone == true )
							{
								root.DropOnZone();
	
								_dragStopped = true;
								_isDragging = false;
								_isReturning = false;
								
								ResetToHomePosition();
							}
							else
							{
								// Let the interface manager know so other controls can start up
							 	root.EndMouseDrag();
								
								_dragStopped = true;
								_isDragging = false;
								_isReturning = true;
								
								// Set our return position to where we let go, and set the time we will take to go back
								_returnPosition = new Vector3( root.MouseWorldPosition.x - size.x/2,
									root.MouseWorldPosition.y + size.y/2,
									transform.position.z );
								_returnStartTime = Time.time;
								
								float distance = Vector3.Distance( _homePosition, _returnPosition );
								_returnTime = returnSpeed * distance;
							}
						}
					}
				}
			}
			else
			{
				// Disabling or hiding mid-drag drops it without telling the root and leaves the
				// sprite where it is.
				_isDragging = false;
				_isReturning = false;
			}
				
      
			// Follow the pointer while dragging
			if( _isDragging == true )
			{
				// *** Set to finger position
				//
				pos = root.MouseWorldPosition;
				transform.position = new Vector3( pos.x - size.x / 2.0f, 
					pos.y + size.y / 2.0f, 
					floatingHeightMarker.transform.position.z );
			}
			else if( _isReturning == true )
			{				
				float t = Time.time - _returnStartTime;
				
				if( t < _returnTime )
				{
					// The glide ends at the marker's depth, but the final snap uses the home
					// depth.
					transform.position = Vector3.Lerp ( _returnPosition, 
						new Vector3( _homePosition.x, 
						_homePosition.y,
						floatingHeightMarker.transform.position.z),
						t / _returnTime);
				}
				else
				{
					transform.position = _homePosition;
					_isReturning = false;
				}
			}
		}
	}
	
	private void ResetToHomePosition()
	{				
		transform.position = _homePosition;
	}
	
	// ***************************
	
	/// When we (go to) drop on a valid drop zone, we must know if it represents a new position, or an existing position
	
	public void SetDragData( object dragData )
	{
		_dragData = dragData;
	}
	
	// ***************************************************************************
	
	public bool Selected { get { return _selected; } }
	public bool DragStarted { get { return _dragStarted; } }
	public bool DragStopped { get { return _dragStopped; } }
}
