/*
 * Before scoring has been initialized, this resets level stats and achievements and can also load
 * saved player stats. Its object is destroyed in every case.
 */
using UnityEngine;

public class ScoringClearOnAwake : MonoBehaviour
{
	public bool loadSavedPlayerData = false;
	
	void Awake()
	{
		if(!Scoring.initializedOnce)
		{
			// Clear Data
			Scoring.SetInitialLevelStats();
			// The grid has one row per achievement and three columns, and every entry starts
			// false.
			bool[,] achievements = new bool[Scoring.achievements.Length, 3];
			Scoring.SetInitialAchievements(achievements);
			if(loadSavedPlayerData)
			{
				PlayerData.LoadStats();
			}
		}
		Destroy(gameObject);
	}
}
