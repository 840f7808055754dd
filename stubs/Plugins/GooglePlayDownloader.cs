// Stand-in of the expansion-file (OBB) downloader plug-in for Google Play: this is not an Android
// device, so RunningOnAndroid() is false and nothing is ever downloaded.
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	public static void SetPublicKey(string publicKey)
	{
	}

	// null: no external storage.
	public static string GetExpansionFilePath()
	{
		return null;
	}

	// null: the main expansion file has not been downloaded.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
	}
}
