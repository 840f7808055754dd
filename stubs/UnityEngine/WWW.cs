// Stand-in of the Unity engine: WWW and AssetBundle. No download is made and no bundle is in this
// build: a request is done at once with an error, and carries no asset bundle.
namespace UnityEngine
{
	public sealed class WWW
	{
		public WWW(string url) { error = "no asset bundles in this build: " + url; }

		public bool isDone { get { return true; } }

		public float progress { get { return 1f; } }

		public string error { get; private set; }

		public AssetBundle assetBundle { get { return null; } }

		public void Dispose() { }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset;

		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
