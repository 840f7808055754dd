/*
 * Loads the scene named by interfaceLevelName additively on Awake, so it is added to the current
 * scene instead of replacing it.
 */
using UnityEngine;

public class LoadInterface : MonoBehaviour 
{
    public string interfaceLevelName = "Interface";

	void Awake () 
    {
        Application.LoadLevelAdditive(interfaceLevelName);
	}
}
