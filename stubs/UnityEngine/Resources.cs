// Stand-in of the Unity engine: Resources and ScriptableObject. No asset is in this build, so Load
// finds nothing and returns null, as Unity does for a missing asset.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return null; }

		public static Object Load(string path, Type systemTypeInstance) { return null; }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation done = new AsyncOperation();
			done.isDone = true;
			return done;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T instance = (T)Activator.CreateInstance(typeof(T), true);
			instance.name = "";
			return instance;
		}
	}
}
