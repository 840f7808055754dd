/*
 * Serves achievement icon textures by texture name to static callers, which find the live instance
 * only while a static flag set in Awake is true. On its third Update it calls
 * Scoring.AquireAchievementTextures.
 */
using UnityEngine;
public class AchievementIcons : MonoBehaviour
{
	public Texture2D[] icons;
	int frameCounter;
	protected static bool hasInstance = false;
	void Awake()
	{
		hasInstance = true;
	}
	void Update()
	{
		frameCounter++;
		// The counter equals 3 on just one frame, so the call runs once.
		if (frameCounter == 3)
		{
			Scoring.AquireAchievementTextures();
		}
	}
	public static Texture2D GetAcheivementIcon(string achievementName)
	{
		if (hasInstance)
		{
			AchievementIcons ai = FindObjectOfType (typeof(AchievementIcons)) as AchievementIcons;
			if(ai != null)
			{
				return ai.GetIcon(achievementName);
			}
			return null;
		}
		return null;
	}
	Texture2D GetIcon (string achievementName)
	{
		for (int i = 0; i < icons.Length; i++)
		{
			if (icons[i] != null && icons[i].name == achievementName)
			{
				return icons[i];
			}
		}
		Debug.LogError("Could not find Icon " + achievementName);
		// With no name match, the first icon is returned instead.
		return icons[0];
	}
	public static void DestroySelf()
	{
		if (hasInstance) {
			hasInstance = false;
			AchievementIcons ai = FindObjectOfType (typeof(AchievementIcons)) as AchievementIcons;
			if(ai != null)
			{
				Destroy(ai.gameObject);
			}
		}
	}
	void OnDestroy()
	{
		hasInstance = false;
	}
}
