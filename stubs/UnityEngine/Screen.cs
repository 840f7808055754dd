// Stand-in of the Unity engine: Screen. A fixed landscape screen of 960 x 640 pixels; the orientation
// settings are kept as set.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Landscape,
		AutoRotation
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static ScreenOrientation orientation = ScreenOrientation.Landscape;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
	}
}
