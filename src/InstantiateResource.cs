/*
 * Downloads one asset bundle on a button press, instantiates its main asset, and shows the
 * download's progress, its error text, or a button that unloads it. StartDownload runs as a
 * coroutine started from OnGUI, and OnGUI reads the shared download field every GUI pass to decide
 * what to draw. A URL that begins with a file or http scheme is used as is; otherwise it is
 * resolved against an AssetBundles folder chosen by platform.
 */
using UnityEngine;
using System.Collections;

public class InstantiateResource : MonoBehaviour 
{
	public WWW download = null;
	public AssetBundle assetBundle = null;
	public Object instanced = null;
	public string url = "packed_resource.unity3d";
	public string resourcePath = "Lerpz";
	public float guiOffset = 20;

	IEnumerator StartDownload()
	{
		if(url.IndexOf("file://")==0 || url.IndexOf("http://")==0)
			download = new WWW(url);
		else if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			download = new WWW("../AssetBundles/" + url);
		}
		else if( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor )
		{
			download = new WWW("file://" + Application.dataPath + "/../AssetBundles/" + url );
		}		
			
		// On platforms other than web player and editor, a bare name creates no request, so
		// download stays null and the download button is shown again.
		if (download == null)
		{
			Debug.Log("Couldnt load resource");
			yield break;
		}

		yield return download; 
		
		assetBundle = download.assetBundle;
		if (assetBundle != null)
		{
			Object go = assetBundle.mainAsset;
			if (go != null)
				instanced = (Object)Instantiate(go);
			else
				Debug.Log("Couldnt load resource");
		}
		else{
			Debug.Log("Couldnt load resource");
		}
	}
	
	void OnGUI()
	{
		GUILayout.Space(guiOffset);
		GUILayout.BeginHorizontal();

		if(download == null)
		{
			if (GUILayout.Button("Download " + url))
			{
				StartCoroutine(StartDownload());
			}
		}
		else if(download.error == null)
		{
		    // Progress runs from 0 to 1, so 0.456 becomes 45 after the int cast.
		    int p = (int)(download.progress * 100);
			GUILayout.Label(p + "%");		
			if (download.isDone) 
			{
				if (GUILayout.Button("Unload Resource"))
				{
					Destroy(instanced);
					download.Dispose();
					download = null;
					
					// Unload(true) also destroys every object loaded from the bundle.
					assetBundle.Unload(true);
					assetBundle = null;
				}
			}			
		}
		else
		{
			GUILayout.Label(download.error);
		}
		GUILayout.EndHorizontal();
	}
}
