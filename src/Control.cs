/*
 * The base class for UI elements arranged in a tree through the children array. PerformLayout
 * passes space down the tree, and GetChildPosition places each child from its size and margins.
 * Process, DontDestroy, RebuildSprite, DestroySelf and the IsVisible, IsEnabled and Alpha setters
 * each visit every non-null child recursively. Hit testing and Translate work on absolutePosition,
 * a rect anchored at its top-left whose height extends downward in y.
 */
using UnityEngine;

public abstract class Control : MonoBehaviour
{
	public Vector2 size;
	public Margin margin;
	public Margin hitMargin;
	
	public Control[] children;
	[HideInInspector] public Vector2 childrenOffset;
	
	[HideInInspector] public Rect position;
	public Rect absolutePosition;
	
	protected Sound sound;

	protected virtual void Awake () {
		gameObject.layer = LayerMask.NameToLayer("UI");
		sound = SingletonLoader.GetSound();
	}
	
	/// <summary>
	/// Each child gets its own rect from GetChildPosition and an equal slice of depth. The parent's
	/// absolutePosition is passed down as the child's reference corner.
	/// </summary>
	public virtual void PerformLayout (Rect availableSpace, float availableDepth, float parentDepth, Vector2 parentTopLeft) {
		position = availableSpace;
		DoLayout(availableSpace);
		float chSpace = 0;
		// Depth is divided into children+1 slices. For example, an availableDepth of 1 with 3
		// children gives each child 0.25.
		if (children != null) chSpace = availableDepth / (children.Length+1);
		if (children != null) {
			for (int i = 0; i < children.Length; i++) {
				if (children[i] != null) {
					Rect childRect = GetChildPosition (i, availableSpace, children[i].size, children[i].margin);
					children[i].PerformLayout (childRect, chSpace, 0, new Vector2(absolutePosition.x, absolutePosition.y));
				}
			}
		}
	}
	
	/// <summary>
	/// A NaN margin on a side means that side is unset. Setting one side pins the child to that
	/// edge, setting neither centers it, and setting both stretches it. Y is negated because layout
	/// grows downward. For example, a parent 100 wide with a 20-wide child and both horizontal
	/// margins NaN gives x = 40. With Left 10 and Right 5, the child starts at x = 10 and is 85
	/// wide.
	/// </summary>
	protected virtual Rect GetChildPosition (int childIndex, Rect parentPosition, Vector2 childSize, Margin childMargin) {
           
		float x;
		float y;
		float computedWidth;
		float computedHeight;
		if (float.IsNaN(childMargin.Left) && float.IsNaN(childMargin.Right)) {
			// centered:
			x = (parentPosition.width - childSize.x)/2f;
			computedWidth = childSize.x;
		} else if (float.IsNaN (childMargin.Left)) {
			// right:
			x = parentPosition.width - childSize.x - childMargin.Right;
			computedWidth = childSize.x;
		} else if (float.IsNaN(childMargin.Right)) {
			// left:
			x = childMargin.Left;
			computedWidth = childSize.x;
		} else {
			// stretch:
			x = childMargin.Left;
			computedWidth = parentPosition.width - childMargin.Left - childMargin.Right;	
		}
		if (float.IsNaN(childMargin.Top) && float.IsNaN(childMargin.Bottom)) {
			// vertically centered:
			y = -(parentPosition.height - childSize.y)/2f;
			computedHeight = childSize.y;
		} else if (float.IsNaN(childMargin.Top)) {
			// bottom:
			y = -parentPosition.height + childSize.y + childMargin.Bottom;
			computedHeight = childSize.y;
		} else if (float.IsNaN(childMargin.Bottom)) {
			// top
			y = -childMargin.Top;
			computedHeight = childSize.y;
		} else {
			// stretch vertically
			y = -childMargin.Top;
			computedHeight = parentPosition.height - childMargin.Top - childMargin.Bottom;
		}
		
		// childrenOffset shifts every child by the same amount, so a subclass can scroll or pad
		// its contents without touching the margins.
		return new Rect(childrenOffset.x + x, 
			childrenOffset.y + y, 
			computedWidth,
			computedHeight
		);
	}
	
	public virtual void DoLayout (Rect availableSpace) {
		// override for layout logic specific to this control
	}
	
	/// <summary>
	/// Children are visited from last to first, and disabled children and their subtrees are
	/// skipped entirely.
	/// </summary>
	public virtual void Process (InterfaceRoot root) {
		if (children != null) {
			for (int i = children.Length-1; i >= 0; i--) {
				if (children[i] != null && children[i]._isEnabled) {
					children[i].Process(root);
				}
			}
		}
	}
		
	/// <summary>
	/// Marks this control's material, texture and mesh, and those of all descendants, to survive
	/// scene loads.
	/// </summary>
	public virtual void DontDestroy() {
		if (children != null) {
			for (int i = children.Length-1; i >= 0; i--) {
				if (children[i] != null) {
					children[i].DontDestroy();
				}
			}
		}
		if (renderer != null) {
			DontDestroyOnLoad(renderer.material);
			if (renderer.material != null) {					
				DontDestroyOnLoad(renderer.material.mainTexture);
			}
		}
		MeshFilter meshf = GetComponent<MeshFilter>();
		if (meshf != null) {
			DontDestroyOnLoad(meshf.mesh);
			Debug.Log("Dont destroy mesh "+gameObject.name);
		}
	}
	
	public virtual void RebuildSprite() {
		if (children != null) {
			for (int i = children.Length-1; i >= 0; i--) {
				if (children[i] != null) {
					children[i].RebuildSprite();
				}
			}
		}
	}
	
	/// <summary>
	/// absolutePosition.y is the top edge and the rect extends down by its height. hitMargin
	/// enlarges the touch area beyond the visible rect on each side.
	/// </summary>
	public virtual bool ContainsPoint (Vector3 point) {
		if (absolutePosition.x - hitMargin.Left <= point.x &&
			absolutePosition.x + absolutePosition.width + hitMargin.Right >= point.x &&
			absolutePosition.y - absolutePosition.height - hitMargin.Bottom <= point.y &&
			absolutePosition.y + hitMargin.Top >= point.y
		) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The transform and absolutePosition move together, so hit tests stay in step with what is
	/// drawn.
	/// </summary>
	public void Translate (Vector3 translation) {
		transform.Translate(translation);
		absolutePosition.x += translation.x;
		absolutePosition.y += translation.y;
	}
	
	/// <summary>
	/// The result is measured from the top-left corner, with y positive downward, to match the
	/// layout convention.
	/// </summary>
	protected virtual Vector3 AbsolutePointToRelative (Vector3 point) {
		return new Vector3 (point.x - absolutePosition.x, -(point.y - absolutePosition.y), 0);
	}
	
	private static int _lastFrame;
	private static float _lastFrameTime;
	private static float _cachedDeltaTime;
	protected bool _isVisible = true;
	public bool _isEnabled = true;
	private float _alpha = 1;
	
	/// <summary>
	/// Setting the same value returns early without visiting children. This means a child whose
	/// value was changed on its own keeps it until the parent's value actually changes.
	/// </summary>
	public virtual bool IsVisible {
		get { return _isVisible; }
		set { 
			if (value == _isVisible) return;
			_isVisible = value;
			if (children != null) {
				for (int i = 0; i < children.Length; i++) {
					if (children[i] != null) children[i].IsVisible = value;
				}
			}
		}
	}
	
	public virtual bool IsEnabled {
		get { 
			return _isEnabled; }
		set { 
			if (value == _isEnabled) return;
			_isEnabled = value;
			if (children != null) {
				for (int i = 0; i < children.Length; i++) {
					if (children[i] != null) children[i].IsEnabled = value;
				}
			}
		}
	}
	
	public virtual float Alpha {
		get { 
		return _alpha; }
		set {
			if (value == _alpha) return;
			_alpha = value;
			if (children != null) {
				for (int i = 0; i < children.Length; i++) {
					if (children[i] != null) children[i].Alpha = value;
				}
			}
		}
	}
	
	public void OnDrawGizmosSelected () {
	}
	
	/// Gets the real time elapsed between the frames in which this property was first read
    public static float DeltaTime
    {
        get
        {
			// Only the first read in a new frame recomputes the value. Later reads in the same
			// frame return the cached number. The state is static, so it is shared by all
			// controls.
			if (_lastFrame != Time.frameCount) {
				_cachedDeltaTime = Time.realtimeSinceStartup - _lastFrameTime;
				_lastFrameTime = Time.realtimeSinceStartup;
				_lastFrame = Time.frameCount;
			}
			return _cachedDeltaTime;
        }
    }

	/// <summary>
	/// A global effect volume shared by all controls. Both PlaySound overloads scale by it; for
	/// example, a volume of 0.8 plays at 0.4.
	/// </summary>
	private static float _globalEffectVolume = 0.5f;
	
	protected void PlaySound (AudioClip clip) {
		if (sound != null) sound.PlaySoundEffect(clip, _globalEffectVolume);
	}
	
	protected void PlaySound (AudioClip clip, float volume) {
		if (sound != null) sound.PlaySoundEffect(clip, volume*_globalEffectVolume);
	}
	
	/// <summary>
	/// Children are destroyed first and the array is cleared, so a second call does not visit them
	/// again. Sprite-related components are then removed, followed by the GameObject itself.
	/// </summary>
	public virtual void DestroySelf() {
	
		if (children != null) {
			for (int i = 0; i < children.Length; i++) {
				if (children[i] != null) {
					children[i].DestroySelf();
					children[i] = null;
				}
			}
			children = null;
		}

		Sprite sprite = GetComponent<Sprite>();
		if (sprite != null) {
			
			MeshFilter meshf = (MeshFilter) sprite.GetComponent(typeof(MeshFilter));
			if(meshf != null) {
				Destroy(meshf.mesh);
				Destroy(meshf);
			}
			
			Renderer meshr = (Renderer) sprite.GetComponent(typeof(Renderer));
			if (meshr != null) {
				// Each material's texture reference is cleared before the material is destroyed.
				for (int i = 0; i < meshr.materials.Length; i++) {
					meshr.materials[i].mainTexture = null;
					Destroy(meshr.materials[i]);
				}
				Destroy(meshr);
			}
			
			SpriteText text = GetComponent<SpriteText>();
			if (text != null) {
				Destroy(text);	
			}
			
			DragSprite dragSprite = GetComponent<DragSprite>();
			if (dragSprite != null) {
				Destroy(dragSprite);
			}
			
			SpriteControl sc = GetComponent<SpriteControl>();
			if (sc != null) {
				Destroy(sc);
			}
			
			Destroy(sprite);
			
		}
		Destroy(gameObject);
	}
}
