/*
 * Marks one on-screen control as the current gamepad selection and lets Xperia Play buttons drive
 * it. Awake creates an optional highlight child and caches whichever control components sit on the
 * same object, and visible and selectable then read from the first of those found, in a fixed
 * order. Show and Hide are called from outside, as ControlNavigator does. Update turns the
 * shortcut key into press and release on the cached control, or D-pad left and right into slider
 * changes. pressedFromKeypress ties a key release, and the cancel in Hide, to a press that began
 * here.
 */
using UnityEngine;

public class ControlHighlighter : MonoBehaviour {
	/// <summary>
	/// Precedence is macro map sprite, then aura selection, then the highlight renderer, so the
	/// highlight counts only when neither of the first two is present; with none of the three it is
	/// false.
	/// </summary>
	public bool visible {
		get {
			if (macroMapSprite) {
				return macroMapSprite.isSelected;
			}
			
			if (auraSelection) {
				return CharacterCameraController.selectedHero == auraSelection;
			}
			
			return (highlight) ? highlight.renderer.enabled : false;
		} set {
			if (value) {
				Show ();
			} else {
				Hide ();
			}
		}
	}

	/// <summary>
	/// Checks stop at the first cached component found, so the inactive-object check is reached
	/// only when there is no Button, MacroMapSprite or AuraSelection.
	/// </summary>
	public bool selectable {
		get {
			if (button) {
				return button.IsVisible && button.IsEnabled;
			}
			
			if (macroMapSprite) {
				return macroMapSprite.isUsable;
			}
			
			if (auraSelection) {
				return true;
			}
			
			if (!gameObject.active) {
				return false;
			} else if (buttonSimple) {
				return buttonSimple.visible;
			}
			
			return false;
		}
	}

	public GameObject highlightPrefab;
	public Vector3 offset = new Vector3(0, 0, -1);
	public bool fitToControl = true;
	
	private GameObject highlight;
	
	public bool usesHorizontalMovement {
		get {
			return buttonDrag != null;
		}
	}
	public float sliderMagnitude = 10;
	
	public string tipMessage = "SELECT";
	public XperiaButton shortcutKey = XperiaButton.Cross;
	
	private bool pressedFromKeypress = false;

	// Use this for initialization
	void Awake () {
		if (highlightPrefab != null) {
			highlight = Instantiate(highlightPrefab) as GameObject;
		}
		
		if (highlight != null) {
			highlight.transform.parent = transform;
			highlight.transform.localPosition = offset;
		
			if (fitToControl) {
				SpriteRoot parentSprite = GetComponent<Sprite>();
				SpriteRoot highlightSprite = highlight.GetComponent<Sprite>();
			
				if (parentSprite && highlightSprite) {
					highlightSprite.width = parentSprite.width;
					highlightSprite.height = parentSprite.height;
					highlightSprite.CalcSize();
				}
			}
		}
		
		// Looked up once here, so a control component added after Awake is never seen by visible,
		// selectable or Update.
		buttonSimple = GetComponent<ButtonSimple>();
		buttonDrag = GetComponent<ButtonDrag>();
		auraSelection = GetComponent<AuraSelection>();
		macroMapSprite = GetComponent<MacroMapSprite>();
		button = GetComponent<Button>();
	}

	void Update () {
		// Drops the highlight as soon as its control stops being usable, which also cancels any
		// key press in progress through Hide.
		if (!selectable && visible) {
			visible = false;
		}
		
		if (visible) {
			if (buttonDrag) {
				Vector2 direction = XperiaPlay.GetDPadDown();
				if (direction != Vector2.zero) {
					// Only the horizontal part is used: with sliderMagnitude 10, D-pad right (1,
					// 0) calls ModifyValue(10).
					buttonDrag.ModifyValue(direction.x * sliderMagnitude);
				}
			} else if (buttonSimple) {
				if (Input.GetKeyDown(XperiaPlay.AsKeyCode(shortcutKey))) {
					pressedFromKeypress = true;
					gameObject.SendMessage("FingerBegin", SendMessageOptions.DontRequireReceiver);
				}
				// Release is forwarded only when the press started from the key while selected, so
				// a key already held when the control was shown sends no unmatched end.
				if (Input.GetKeyUp(XperiaPlay.AsKeyCode(shortcutKey)) && pressedFromKeypress) {
					gameObject.SendMessage("FingerEnd", SendMessageOptions.DontRequireReceiver);
				}
			} else if (button) {
				if (Input.GetKeyDown(XperiaPlay.AsKeyCode(shortcutKey))) {
					pressedFromKeypress = true;
					button.SimulatePress(true);
				}
				if (Input.GetKeyUp(XperiaPlay.AsKeyCode(shortcutKey)) && pressedFromKeypress) {
					button.SimulatePress(false);
				}
			}
		}
	}
	
	private AuraSelection auraSelection;
	private MacroMapSprite macroMapSprite;
	private Button button;
	
	public void Hide () {
		if (highlight) {
			highlight.renderer.enabled = false;
		}

		if (pressedFromKeypress) {
			if (button) {
				button.CancelButton();
			} else if (buttonSimple) {
				gameObject.SendMessage("FingerCancel", SendMessageOptions.DontRequireReceiver);
			}
			
			pressedFromKeypress = false;
		}
		
		if (XperiaControlTips.instance != null && tipMessage != string.Empty) {
			XperiaControlTips.instance.HideTip(shortcutKey, tipMessage);
		}
	}
	
	public void Show () {
		if (highlight) {
			highlight.renderer.enabled = true;
		}
		
		if (auraSelection) {
			auraSelection.Appear ();
		}
		
		if (macroMapSprite) {
			macroMapSprite.SimulatePress();
		}
		
		if (XperiaControlTips.instance != null && tipMessage != string.Empty) {
			XperiaControlTips.instance.ShowTip(shortcutKey, tipMessage);
		}
	}

	private ButtonSimple buttonSimple;
	private ButtonDrag buttonDrag;
}
