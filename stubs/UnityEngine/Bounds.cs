// Stand-in of the Unity engine: Bounds, an axis-aligned box; only its size is read.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 size;
	}
}
