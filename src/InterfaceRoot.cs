/*
 * Turns the UI camera into the root of the control tree, redoing its layout whenever the screen
 * size changes and routing input each frame. Each Update clears the per-frame handled-input
 * records, runs Process(this) on the tree, and then treats any mouse press or touch still
 * unclaimed as a world click. World clicks raycast from the main camera against the Ground layer
 * and call Click on any Clickable that is hit. A single drag, by the mouse or by one finger, is
 * tracked together with at most one registered drop zone.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class InterfaceRoot : Control
{
	/// <summary>
	/// LayerMask for all interactions
	/// </summary>
	protected LayerMask interactiveLayer;
	protected Camera mainCamera;
	[HideInInspector]
	public Camera uiCamera;
	protected Map map;
	protected Hero hero;
	protected bool cheating = false;
	/// <summary>
	/// Passed to PerformLayout as both depth arguments for the root layout.
	/// </summary>
	public float depth = 0;
	
	protected PrpgInterface prpgInterface;
	
	private int _lastWidth;
	private int _lastHeight;
	
	private bool _handledMouse = false;
	private Vector3 _mouseWorldPosition;
	
	private const int MAX_TOUCHES = 10;
	/// <summary>
	/// Finger ids claimed this frame; only the first _handledTouchCount entries are valid.
	/// </summary>
	private int[] _handledTouches;
	private int _handledTouchCount = 0;
	
	// Information about current draggable
	private bool _checkMouse = false;
	private bool _isDragging = false;
	private int _dragFingerId = -1; // -1 = mouse
	private object _dragData;
	private DropZone _dropZone;

	/// <summary>
	/// Map and hero are fetched only when unset, so values assigned earlier are kept.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		
		if (map == null) {
			map = SingletonLoader.GetMap();
		}
		if (hero == null) {
			hero = SingletonLoader.GetHero();
		}
        uiCamera = GetComponent<Camera>();
        // The camera is made orthographic and clears only depth, so it draws over the main view,
        // and its culling mask keeps only the "UI" layer.
        uiCamera.isOrthoGraphic = true;
        uiCamera.clearFlags = CameraClearFlags.Depth;
        uiCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
        // best way to handle multipe touch events
    	_handledTouches = new int[MAX_TOUCHES];
    	
		
		// Mouse handling is on only for desktop, web and editor players; on other platforms
		// CheckMouse is false and mouse world clicks are skipped.
		if (Application.platform == RuntimePlatform.OSXPlayer || 
			Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsPlayer || 
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.OSXDashboardPlayer ||
			Application.platform == RuntimePlatform.WindowsWebPlayer) {
			_checkMouse = true;
		}
		
		// World-click raycasts hit only the Ground layer.
		int groundLayer = LayerMask.NameToLayer("Ground");
		interactiveLayer = 1 << groundLayer;
		
		// Without a camera controller mainCamera stays null, and Update then does no world clicks.
		CameraController _controller = SingletonLoader.GetCameraController();
		if (_controller) {
			mainCamera = _controller.GetCamera();
		}
		
		prpgInterface = gameObject.GetComponent<PrpgInterface>();		
	}
	
	/// <summary>
	/// The size is recorded after the first layout, so Update relays out only when it changes.
	/// </summary>
	private void Start () {
		RefreshLayout();
		_lastWidth = Platform.screenWidth;
		_lastHeight = Platform.screenHeight;
	}
	
	/// <summary>
	/// The offset is the top-left corner of the orthographic view in world units: halfHeight =
	/// orthographicSize and halfWidth = orthographicSize * aspect. With size 384 and aspect 4:3 it
	/// is (-512, 384). The layout rect starts there and takes the screen size in pixels.
	/// </summary>
	public void RefreshLayout() {
		childrenOffset = new Vector2(-uiCamera.orthographicSize*uiCamera.aspect, uiCamera.orthographicSize);
		PerformLayout(new Rect(-uiCamera.orthographicSize*uiCamera.aspect,uiCamera.orthographicSize,Platform.screenWidth,Platform.screenHeight),depth,depth,new Vector2(uiCamera.orthographicSize*uiCamera.aspect,-uiCamera.orthographicSize));

	}
	
	protected virtual void Update() {
		
		// Pressing L sets orthographicSize to half the screen height, so one world unit covers one
		// pixel, and then redoes the layout.
		if ( Input.GetKeyDown(KeyCode.L) ) {
			uiCamera.orthographicSize = Platform.screenHeight / 2f;
			RefreshLayout();
		}
		
		if (Platform.screenWidth != _lastWidth || Platform.screenHeight != _lastHeight) {
			RefreshLayout();
			_lastWidth = Platform.screenWidth;
			_lastHeight = Platform.screenHeight;
		} 
		
		
		// Events are cleared before Process, so controls can claim the mouse or fingers during
		// Process before the world-click checks below read those claims.
		ResetEvents();
		
		// Set mouse pos
		_mouseWorldPosition = uiCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		
		Process(this);
		
		// World clicks only happen in Hud mode and need both the main camera and the
		// interface component.
		if ( mainCamera != null && prpgInterface != null && prpgInterface.mode == InterfaceMode.Hud ) {
			// For an unclaimed touch, the Ended phase does the world click; any other phase goes
			// to the suck-in branch.
			foreach (Touch t in Input.touches) {
				if (!IsTouchEventHandled(t.fingerId)) {
				if (t.phase == TouchPhase.Ended ) {
					RaycastHit[] hits;
					Ray ray = mainCamera.ScreenPointToRay(t.position);
				    hits = Physics.RaycastAll (ray, 1000, interactiveLayer);
					for (int i=0;i<hits.Length;i++) {
						if (hits[i].collider != null ) {
							Clickable clickable = hits[i].collider.GetComponent(typeof(Clickable)) as Clickable;
							
							if (clickable != null) {
								clickable.Click();
							}
						}
					}
					
					// Screen y counts up from the bottom. The top band, y > 84%, calls
					// MoveHeroToEnd for x between 55% and 70% and AddHealth for x between 30% and
					// 45%. The left strip, x < 16% with y between 40% and 70%, calls
					// GiveHeroRandomItem.
					if (cheating) {
				if (t.position.y > Platform.screenHeight * 0.84f) {
					if (t.position.x > Platform.screenWidth * 0.55f) {
						if (t.position.x < Platform.screenWidth * 0.7f) {
								map.MoveHeroToEnd();
						}
					}
				}
				if (t.position.y > Platform.screenHeight * 0.84f) {
					if (t.position.x > Platform.screenWidth * 0.3f) {
						if (t.position.x < Platform.screenWidth * 0.45f) {
							map.AddHealth();
						}
					}
				}
				if (t.position.y < Platform.screenHeight * 0.7f) {
					if (t.position.y > Platform.screenHeight * 0.4f) {
						if (t.position.x < Platform.screenWidth * 0.16f) {
							map.GiveHeroRandomItem();
						}
					}
				}
				}
				
				} else if ( !SceneController.isPaused && hero.health > 0 ) {
				
				
				// A held touch in the middle box, 40% to 60% on both axes, calls
				// SuckInPickupables, but only while the game is unpaused and the hero has health
				// above zero.
				if (t.position.y > Screen.height * 0.4f) {
					if (t.position.y < Screen.height * 0.6f) {
						if (t.position.x > Screen.width * 0.4f) {
							if (t.position.x < Screen.width * 0.6f) {
								hero.SuckInPickupables();
							}
						}
					}
				}
				}
				
				 }
				
				
			}
			
			
			// Check for clicks on the ground
		    
			if ( CheckMouse ) {
			
			// Mouse clicks act on the frame the left button goes down, and only when no control
			// has claimed the mouse.
			if (!IsMouseEventHandled()) {
			if (Input.GetMouseButtonDown(0)) {
				
			    RaycastHit[] hits;
				Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
				
			    hits = Physics.RaycastAll (ray, 1000, interactiveLayer);
				for (int i=0;i<hits.Length;i++) {
					if (hits[i].collider != null ) {
						Clickable clickable = hits[i].collider.GetComponent(typeof(Clickable)) as Clickable;
						
						if (clickable != null) {
							clickable.Click();
						}
					}
				}
				
				if (cheating) {
				if (Input.mousePosition.y > Platform.screenHeight * 0.84f) {
					if (Input.mousePosition.x > Platform.screenWidth * 0.55f) {
						// MoveHeroToEnd is left out when running in the editor.
						if (Input.mousePosition.x < Platform.screenWidth * 0.7f && !Application.isEditor) {
								map.MoveHeroToEnd();
						}
					}
				}
				if (Input.mousePosition.y > Platform.screenHeight * 0.84f) {
					if (Input.mousePosition.x > Platform.screenWidth * 0.3f) {
						if (Input.mousePosition.x < Platform.screenWidth * 0.45f) {
							map.AddHealth();
						}
					}
				}
				if (Input.mousePosition.y < Platform.screenHeight * 0.7f) {
					if (Input.mousePosition.y > Platform.screenHeight * 0.4f) {
						if (Input.mousePosition.x < Platform.screenWidth * 0.16f) {
							map.GiveHeroRandomItem();
						}
					}
				}
				}
				
				// This check runs on the same press as the raycast, so a single click can do both.
				if ( !SceneController.isPaused && hero.health > 0 ) {
				
				
				if (Input.mousePosition.y > Platform.screenHeight * 0.4f) {
					if (Input.mousePosition.y < Platform.screenHeight * 0.6f) {
						if (Input.mousePosition.x > Platform.screenWidth * 0.4f) {
							if (Input.mousePosition.x < Platform.screenWidth * 0.6f) {
								hero.SuckInPickupables();
							}
						}
					}
				}
				
				
				}
				
			}
			
			}
			}
			
		}
		
	}
	
	/// <summary>
	/// In the editor the layout refreshes while not playing, so the scene view shows it.
	/// </summary>
	private void OnDrawGizmos () {
		if (!Application.isPlaying) {
			RefreshLayout();
		}
	}
	
	private void ResetEvents () {
		_handledMouse = false;
		_handledTouchCount = 0;
	}
	
	public void HandleMouseEvent () {
		_handledMouse = true;
	}
	
	public bool IsMouseEventHandled () {
		return _handledMouse;
	}
	
	/// <summary>
	/// Claims past MAX_TOUCHES (10) are dropped without notice, and the same id can be stored
	/// twice.
	/// </summary>
	public void HandleTouchEvent (int fingerId) {
		if (_handledTouchCount < MAX_TOUCHES) {
			_handledTouches[_handledTouchCount] = fingerId;
			_handledTouchCount++;
		}
	}
	
	/// <summary>
	/// Linear search of the claims made this frame, which ResetEvents clears at the start of each
	/// Update.
	/// </summary>
	public bool IsTouchEventHandled (int fingerId) {
		for ( int i = 0; i < _handledTouchCount; i++ ) {
			if (fingerId == _handledTouches[i]) {
				return true;
			}
		}
		
		return false;
	}
	
	#region drag
	public bool StartMouseDrag (object dragData) {
		return StartTouchDrag(-1, dragData);
	}
	
	public void EndMouseDrag () {
		EndTouchDrag(-1);
	}
	
	public bool IsDraggingMouse {
		get {
			return IsDraggingTouch(-1);
		}
	}
	
	/// <summary>
	/// One drag at a time: a second start returns false and leaves the first drag's finger and data
	/// unchanged. The mouse uses finger id -1.
	/// </summary>
	public bool StartTouchDrag (int fingerId, object dragData) {
		if (!_isDragging) {
			_isDragging = true;
			_dragFingerId = fingerId;
			_dragData = dragData;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The fingerId argument is not checked, so this clears the active drag for any caller. The
	/// drop zone is kept.
	/// </summary>
	public void EndTouchDrag (int fingerId) {
		_isDragging = false;
		_dragFingerId = -1;
		_dragData = null;
	}
	
	/// <summary>
	/// The first zone registered wins until it deregisters, so later zones are ignored.
	/// </summary>
	public void RegisterValidDropZone (DropZone zone) {
		if (_dropZone == null) {
			_dropZone = zone;
		}
	}
	
	public void DeregisterDropZone (DropZone zone) {
		if (_dropZone == zone) {
			_dropZone = null;
		}
	}
	
	public bool HasValidDropZone {
		get {
			return _dropZone != null;
		}
	}
	
	public bool HasOtherValidDropZone (DropZone thisZone) {
		if (_dropZone == null) {
			return false;
		}
 		return _dropZone != thisZone;
	}
	
	/// <summary>
	/// Does nothing when no zone is registered. Otherwise it hands over the drag data and ends the
	/// drag, but keeps _dropZone.
	/// </summary>
	public void DropOnZone () {
		// Send drop to zone
		if (_dropZone != null) {
			_dropZone.DoDrop(_dragData);
			_isDragging = false;
			_dragFingerId = -1;
			_dragData = null;
		}
	}
	
	public bool IsDraggingTouch (int fingerId) {
		if (_isDragging) {
			return (_dragFingerId == fingerId);
		}
		return false;
	}
	
	public object DragData {
		get {
			return _dragData;
		}
	}

	public Vector3 MouseWorldPosition {
		get {
			return _mouseWorldPosition;
		}
	}
	
	public bool CheckMouse {
		get {
			return _checkMouse;
		}
	}
	
	public void StopCheckingMouse() {
		_checkMouse = false;
	}

	#endregion
	
	#region helpers
	public Vector3 GetTouchWorldPosition(Touch touch) {
		return uiCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
	}
	
	public Vector3 GetScreenWorldPosition(Vector3 position) {
		return uiCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
	}
	
	
	public DropZone DropZone {
		get {
			return _dropZone;
		}
	}
	#endregion
	
	/// <summary>
	/// Unlike EndTouchDrag and DropOnZone, this also forgets the drop zone.
	/// </summary>
	public void ClearDragState () {
		_isDragging = false;
		_dragFingerId = -1;
		_dropZone = null;
		_dragData = null;
	}
	
	/// <summary>
	/// The map reference is dropped before the base teardown.
	/// </summary>
	public override void DestroySelf ()
	{
		map = null;
		base.DestroySelf ();
	}
}
