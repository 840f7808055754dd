// Stand-in of the Unity engine: Input. It reads from state that the start and the tests set through
// EngineHost; with nothing set, no key or button is down and no axis moves. This host has no touch
// screen, so no finger ever touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		static bool mouseHeld, mousePressed, mouseReleased;

		public static Vector3 mousePosition;

		internal static void SetMouseButton(bool down)
		{
			mousePressed |= down && !mouseHeld;
			mouseReleased |= !down && mouseHeld;
			mouseHeld = down;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && held.Add(key))
				pressed.Add(key);
			else if (!down && held.Remove(key))
				released.Add(key);
		}

		internal static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			mousePressed = mouseReleased = false;
		}

		internal static void Reset()
		{
			held.Clear();
			mouseHeld = false;
			EndFrame();
			axes.Clear();
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

		// Fire1 is the left mouse button (as in Unity's default input settings).
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && GetMouseButtonDown(0); }

		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && GetMouseButtonUp(0); }

		public static bool GetMouseButtonDown(int button) { return button == 0 && mousePressed; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseReleased; }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static string[] GetJoystickNames() { return new string[0]; }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { throw new System.IndexOutOfRangeException(); }
	}
}
