/*
 * Maps named controller buttons to Unity KeyCodes and reads stick and d-pad input. One of several
 * fixed button tables is picked on first use from the runtime platform and, on OS X, the first
 * joystick's name; buttonMapping caches that choice in _buttonMapping, and every button property
 * reads through it. On the Xperia Play under Android, analog sticks come from touches on the
 * secondary touch pad; everywhere else they come from Input Manager axes.
 */
using UnityEngine;
using System.Collections.Generic;

public class XperiaPlay {
	
	public const bool cheatsEnabled = false;
	
	/// <summary>
	/// Set once by buttonMapping and never cleared in this class, so a joystick connected after the
	/// first lookup does not change the table.
	/// </summary>
	static private Dictionary<string, KeyCode> _buttonMapping = null;
	
	/// <summary>
	/// Every table must hold all thirteen keys because the button properties index with [], which
	/// throws KeyNotFoundException on a missing key; this table makes every button read
	/// KeyCode.None.
	/// </summary>
	static private Dictionary<string, KeyCode> nullKeyboardMapping = new Dictionary<string, KeyCode>() {
		{"DPadLeft", KeyCode.None},
		{"DPadRight", KeyCode.None},
		{"DPadUp", KeyCode.None},
		{"DPadDown", KeyCode.None},
		{"Cross", KeyCode.None},
		{"Square", KeyCode.None},
		{"Triangle", KeyCode.None},
		{"Circle", KeyCode.None},
		{"LeftShoulder", KeyCode.None},
		{"RightShoulder", KeyCode.None},
		{"Start", KeyCode.None},
		{"Select", KeyCode.None},
		{"BackButton", KeyCode.None}
	};

	static private Dictionary<string, KeyCode> editorKeyboardMapping = new Dictionary<string, KeyCode>() {
		{"DPadLeft", KeyCode.LeftArrow},
		{"DPadRight", KeyCode.RightArrow},
		{"DPadUp", KeyCode.UpArrow},
		{"DPadDown", KeyCode.DownArrow},
		{"Cross", KeyCode.Space},
		{"Square", KeyCode.Tab},
		{"Triangle", KeyCode.Backspace},
		{"Circle", KeyCode.Escape},
		{"LeftShoulder", KeyCode.LeftShift},
		{"RightShoulder", KeyCode.RightShift},
		{"Start", KeyCode.Return},
		{"Select", KeyCode.F12},
		{"BackButton", KeyCode.Escape}
	};

	static private Dictionary<string, KeyCode> xperiaMapping = new Dictionary<string, KeyCode>() {
		{"DPadLeft", KeyCode.LeftArrow},
		{"DPadRight", KeyCode.RightArrow},
		{"DPadUp", KeyCode.UpArrow},
		{"DPadDown", KeyCode.DownArrow},
		{"Cross", KeyCode.JoystickButton0},
		{"Square", KeyCode.JoystickButton1},
		{"Triangle", KeyCode.JoystickButton2},
		{"Circle", KeyCode.JoystickButton3},
		{"LeftShoulder", KeyCode.LeftShift},
		{"RightShoulder", KeyCode.RightShift},
		{"Start", KeyCode.Return},
		{"Select", KeyCode.Pause},
		{"BackButton", KeyCode.Escape}
	};

	static private Dictionary<string, KeyCode> xboxMacMapping = new Dictionary<string, KeyCode>() {
		{"DPadLeft", KeyCode.JoystickButton7},
		{"DPadRight", KeyCode.JoystickButton8},
		{"DPadUp", KeyCode.JoystickButton5},
		{"DPadDown", KeyCode.JoystickButton6},
		{"Cross", KeyCode.JoystickButton16},
		{"Square", KeyCode.JoystickButton18},
		{"Triangle", KeyCode.JoystickButton19},
		{"Circle", KeyCode.JoystickButton17},
		{"LeftShoulder", KeyCode.JoystickButton13},
		{"RightShoulder", KeyCode.JoystickButton14},
		{"Start", KeyCode.JoystickButton9},
		{"Select", KeyCode.JoystickButton10},
		{"BackButton", KeyCode.Escape}
	};

	static private Dictionary<string, KeyCode> ps3MacMapping = new Dictionary<string, KeyCode>() {
		{"DPadLeft", KeyCode.JoystickButton7},
		{"DPadRight", KeyCode.JoystickButton5},
		{"DPadUp", KeyCode.JoystickButton4},
		{"DPadDown", KeyCode.JoystickButton6},
		{"Cross", KeyCode.JoystickButton14},
		{"Square", KeyCode.JoystickButton15},
		{"Triangle", KeyCode.JoystickButton12},
		{"Circle", KeyCode.JoystickButton13},
		{"LeftShoulder", KeyCode.JoystickButton10},
		{"RightShoulder", KeyCode.JoystickButton11},
		{"Start", KeyCode.JoystickButton3},
		{"Select", KeyCode.JoystickButton0},
		{"BackButton", KeyCode.Escape}
	};
	
	static public bool usingJoystick {
		// Compares table references, so any table other than editorKeyboardMapping,
		// nullKeyboardMapping included, counts as a joystick.
		get{ return buttonMapping != editorKeyboardMapping; }
	}
	
	static private Dictionary<string, KeyCode> buttonMapping {
		get {
			if(_buttonMapping == null) {
				// The OS X test runs first, so on OS X the Xperia Play branch is never reached.
				if(Application.platform == RuntimePlatform.OSXEditor ||
				   Application.platform == RuntimePlatform.OSXPlayer ||
				   Application.platform == RuntimePlatform.OSXWebPlayer
				   ) {
					string[] joysticks = Input.GetJoystickNames();
					// Only the first joystick name is checked, and it must match exactly; any
					// other name, or no joystick at all, falls back to the keyboard table.
					if(joysticks.Length >= 1) {
						if (joysticks[0] == "Sony PLAYSTATION(R)3 Controller") {
							_buttonMapping = ps3MacMapping;
						} else if (joysticks[0] == "XBOX CONTROLLER") {
							_buttonMapping = xboxMacMapping;
						} else {
							_buttonMapping = editorKeyboardMapping;
						}
					} else {
						_buttonMapping = editorKeyboardMapping;
					}
				}
				else if(Platform.currentPlatform == PlatformType.XperiaPlay) {
					_buttonMapping = xperiaMapping;
				}
				else {
					_buttonMapping = nullKeyboardMapping;
				}
			}
			
			return _buttonMapping;
		}
	}
	public static bool IsXperiaPlay() {
		// Contains lets model strings that include R800 with extra text match, while the other two
		// models must match exactly.
		return iPhoneSettings.model.Contains("R800") || iPhoneSettings.model.Equals("Z1i") || iPhoneSettings.model.Equals("SO-01D");
	}
	
	public static void Vibrate() {
		// Does nothing unless Platform reports the Xperia Play; in the editor it also logs.
		if(Platform.currentPlatform == PlatformType.XperiaPlay) {
			if(Application.isEditor)
				Debug.Log("BUZZ!");
			iPhoneUtils.Vibrate();
		}
	}
	
	static private Vector2 GetAnalogVector(bool leftStick) {
		if(Platform.currentPlatform == PlatformType.XperiaPlay && Application.platform == RuntimePlatform.Android) {
			Vector2 center;
			if(leftStick) {
				// Each stick's center sits at half the pad height, at 20% of its width for the
				// left stick and 80% for the right.
				center = new Vector2(AndroidInput.secondaryTouchWidth * 0.2f, AndroidInput.secondaryTouchHeight * 0.5f);
			} else {
				center = new Vector2(AndroidInput.secondaryTouchWidth * 0.8f, AndroidInput.secondaryTouchHeight * 0.5f);
			}

		 	for(int i = 0; i < AndroidInput.touchCountSecondary; ++i) {
				Touch touch = AndroidInput.GetSecondaryTouch(i);
				
				// The empty branch accepts the touch: the left stick takes touches left of the
				// midline, the right stick takes touches right of it, and a touch exactly on the
				// midline is taken by neither.
				if(leftStick
						&& touch.position.x < AndroidInput.secondaryTouchWidth * 0.5f) {
				} else {
					if(leftStick)
						continue;
					else {
						if(!(touch.position.x > AndroidInput.secondaryTouchWidth * 0.5f))
							continue;
					}
				}
					
				Vector2 getPos = new Vector2(touch.position.x, 360 - touch.position.y);
				// Scales the offset by 0.01 and clamps the length to 1. For example, with width
				// 1000 the left center is (200,180); a touch at (250,100) gives getPos (250,260)
				// and val (0.5,0.8), which is kept, while a touch at (400,180) gives (2,0),
				// normalized to (1,0).
				Vector2 val = 0.01f * (getPos - center);
				if(val.sqrMagnitude > 1)
					val.Normalize();
				// The first accepted touch decides the result; later touches are ignored.
				return val;
				
		 	}
		} else {
			// These axis names must exist in the Input Manager, or Input.GetAxis throws.
			if(leftStick)
				return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			else
				return new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
		}
		// Reached only on the touch path when no touch falls on this stick's half.
		return Vector2.zero;
	}
	static public Vector2 LeftAnalog {
		get {
			return GetAnalogVector(true);
		}
	}
	static public Vector2 RightAnalog {
		get {
			return GetAnalogVector(false);
		}
	}
	
	static public Vector2 DPad {
		get {
			// Reads the same axes as LeftAnalog off-device but never uses the touch pad; the
			// Vector3 is converted to Vector2 on return, dropping z.
			Vector3 dpadVector = Vector3.zero;
			dpadVector.x = Input.GetAxis("Horizontal");
			dpadVector.y = Input.GetAxis("Vertical");
			return dpadVector;
		}
	}
	
	static public Vector2 GetDPadDown() {
		// GetKeyDown is true only on the frame of the press, so opposite directions pressed on the
		// same frame cancel; left and up together give (-1,1).
		Vector2 v = Vector2.zero;
		if(Input.GetKeyDown(DPadLeft)) v.x -= 1;
		if(Input.GetKeyDown(DPadRight)) v.x += 1;
		if(Input.GetKeyDown(DPadDown)) v.y -= 1;
		if(Input.GetKeyDown(DPadUp)) v.y += 1;
		return v;
	}
	
	/// <summary>
	/// D-pad directions and BackButton are not handled here; any value without a case returns
	/// KeyCode.None.
	/// </summary>
	static public KeyCode AsKeyCode(XperiaButton button) {
		switch(button) {
		case XperiaButton.Cross:
			return Cross;
		case XperiaButton.Square:
			return Square;
		case XperiaButton.Triangle:
			return Triangle;
		case XperiaButton.Circle:
			return Circle;
		case XperiaButton.Start:
			return Start;
		case XperiaButton.Select:
			return Select;
		case XperiaButton.LeftShoulder:
			return LeftShoulder;
		case XperiaButton.RightShoulder:
			return RightShoulder;
		default:
			return KeyCode.None;
		}
	}
	
	static public KeyCode DPadLeft {
		// The first access to any of these properties triggers the table choice in buttonMapping.
		get{ return buttonMapping["DPadLeft"]; }
	}
	
	static public KeyCode DPadRight {
		get{ return buttonMapping["DPadRight"]; }
	}
	
	static public KeyCode DPadUp {
		get{ return buttonMapping["DPadUp"]; }
	}
	
	static public KeyCode DPadDown {
		get{ return buttonMapping["DPadDown"]; }
	}
	
	static public KeyCode Cross {
		get{ return buttonMapping["Cross"]; }
	}
	
	static public KeyCode Square {
		get{ return buttonMapping["Square"]; }
	}
	
	static public KeyCode Triangle {
		get{ return buttonMapping["Triangle"]; }
	}
	
	static public KeyCode Circle {
		get{ return buttonMapping["Circle"]; }
	}
	
	static public KeyCode LeftShoulder {
		get{ return buttonMapping["LeftShoulder"]; }
	}
	
	static public KeyCode RightShoulder {
		get{ return buttonMapping["RightShoulder"]; }
	}
	
	static public KeyCode Start {
		get{ return buttonMapping["Start"]; }
	}
	
	static public KeyCode Select {
		get{ return buttonMapping["Select"]; }
	}
	
	static public KeyCode BackButton {
		get{ return buttonMapping["BackButton"]; }
	}
	
	static public bool CheatCombination(KeyCode additionalButton) {
		return false;
	}
}
