// Stand-in of the Unity engine: the immediate-mode GUI of the debug screens. Nothing is drawn and no
// button is ever pressed.
namespace UnityEngine
{
	public sealed class GUIStyle
	{
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }

		public static bool Button(string text) { return false; }

		public static void Space(float pixels) { }

		public static void BeginHorizontal() { }

		public static void EndHorizontal() { }
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
