/*
 * A button whose activation opens the Game Center leaderboard with all-time scope, replacing the
 * event-based default.
 */
using UnityEngine;

public class ButtonGameCenter : ButtonSimple
{
	public GameObject[] toBeDeactivated;
	public override void Activate ()
	{
		GameCenterBinding.showLeaderboardWithTimeScope (GameCenterLeaderboardTimeScope.GameCenterLeaderboardTimeScopeAllTime);
	}
}
