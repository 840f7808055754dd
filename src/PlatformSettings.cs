/*
 * An asset holding build-wide choices such as platform, demo flag, language, publisher and
 * version.
 */
using UnityEngine;

public class PlatformSettings : ScriptableObject
{
	public PlatformType editorPlatform;
	public PlatformType standAlonePlatform;
	
	public bool isUniversalBuild = true;
	public bool isDemo;
	public bool isXperiaPlayExclusive;
	public bool isXperiaPlayBuild = true;
	public LanguageCode language = LanguageCode.EN;
	public Platform.Publisher publisher;
	public string versionNumber = "1.10";
	
	public bool requiresExtraDownload = false;
	
	/// <summary>
	/// Read from the assigned text asset on every access, so the file must be set.
	/// </summary>
	public string googlePlayPublicKey {
		get {
			return googlePlayPublicKeyFile.text;
		}
	}
	
	public TextAsset googlePlayPublicKeyFile;
}
