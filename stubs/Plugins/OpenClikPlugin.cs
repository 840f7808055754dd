// Stand-in of the ad plug-in (OpenClik binding): the calls are logged and the banner shown is
// remembered; no ad is fetched or drawn.
using UnityEngine;

public static class OpenClikPlugin
{
	public enum AdType
	{
		NONE,
		Banner,
		TOP
	}

	// The banner last shown, NONE after Hide or before any Show.
	public static AdType currentBanner { get; private set; } = AdType.NONE;

	public static void Initialize(string appId)
	{
		Debug.Log("OpenClik initialize: " + appId);
	}

	public static void Show(AdType type)
	{
		currentBanner = type;
		Debug.Log("OpenClik show: " + type);
	}

	public static void Hide()
	{
		currentBanner = AdType.NONE;
		Debug.Log("OpenClik hide");
	}
}
