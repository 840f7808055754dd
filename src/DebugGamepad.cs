/*
 * A debug overlay that logs presses and releases of joystick buttons 0 to 19 and keeps only the
 * newest _maxLineCount lines. Each GUI pass prints the raw axes, the connected joystick names and
 * the log.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugGamepad : MonoBehaviour {
	List<string> _output;

	[SerializeField]
	private int _maxLineCount = 50;
	
	void Start()
	{
		_output = new List<string>();
	}
	
	void Update () {
		// Iterates the KeyCode values as integers, which relies on those button codes being
		// consecutive.
		for (int i = (int)KeyCode.JoystickButton0, j = (int)KeyCode.JoystickButton19 ; i <= j ; ++i) {
			if (Input.GetKeyDown((KeyCode)i))
				_output.Add("Joystick button " + ((KeyCode)i) + " pressed");
			if (Input.GetKeyUp((KeyCode)i))
				_output.Add("Joystick button " + ((KeyCode)i) + " released");
		}
		while (_output.Count > _maxLineCount) {
			_output.RemoveAt(0);
		}
	}
	
	void OnGUI()
	{
		GUILayout.Label("Primary axis: X:" + Input.GetAxisRaw("Horizontal") + " Y:" + Input.GetAxisRaw("Vertical"));
		GUILayout.Label("Secondary axis: X:" + Input.GetAxisRaw("RHorizontal") + " Y:" + Input.GetAxisRaw("RVertical"));
		int i = 1;
		foreach (string item in Input.GetJoystickNames()) {
			GUILayout.Label ("Joystick " + (i++) + ": " + item);	
		}
		
		foreach (string item in _output) {
			GUILayout.Label(item);
		}
	}

}
