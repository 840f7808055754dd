// Stand-in of the Unity engine: the device APIs of phones. This host is no phone: it has no model
// name, no vibrator, no secondary touch pad, and a full-screen movie is only logged.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFit,
		Fill
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie " + path);
			return true;
		}
	}

	public static class iPhoneSettings
	{
		public static string model { get { return ""; } }
	}

	public static class iPhoneUtils
	{
		public static void Vibrate() { }
	}

	public static class AndroidInput
	{
		public static int touchCountSecondary { get { return 0; } }

		public static float secondaryTouchWidth { get { return 0f; } }

		public static float secondaryTouchHeight { get { return 0f; } }

		public static Touch GetSecondaryTouch(int index) { throw new System.IndexOutOfRangeException(); }
	}
}
