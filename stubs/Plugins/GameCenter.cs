// Stand-in of the Game Center plug-in (Prime31 GameCenter binding): a sign-in service that never
// signs a player in by itself. The calls are logged and do nothing else; its events are raised only
// by whoever calls them (a test that plays the service's part), never by this stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope
{
	GameCenterLeaderboardTimeScopeAllTime
}

public class GameCenterScore
{
	public int rank;
	public long value;
}

public static class GameCenterManager
{
	public static Action playerAuthenticated;
	public static Action<string> playerFailedToAuthenticate;
	public static Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static Action<string> retrieveScoresForPlayerIdFailed;
	public static Action<string> reportAchievementFailed;
	public static Action reportAchievementFinished;
	public static Action<string> reportScoreFailed;
	public static Action reportScoreFinished;
}

public static class GameCenterBinding
{
	// No sign-in happens here, so no answer to it ever comes.
	public static void authenticateLocalPlayer()
	{
		Debug.Log("GameCenter authenticateLocalPlayer");
	}

	// No player is signed in.
	public static string playerIdentifier()
	{
		return null;
	}

	public static void retrieveScoresForPlayerId(string playerId, string leaderboardId)
	{
		Debug.Log("GameCenter retrieveScoresForPlayerId: " + playerId + " " + leaderboardId);
	}

	public static void reportAchievement(string identifier, float percentComplete)
	{
		Debug.Log("GameCenter reportAchievement: " + identifier + " " + percentComplete);
	}

	public static void reportScore(long score, string leaderboardId)
	{
		Debug.Log("GameCenter reportScore: " + score + " " + leaderboardId);
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope)
	{
		Debug.Log("GameCenter showLeaderboardWithTimeScope: " + timeScope);
	}
}
