// Stand-in of the beta-test report plug-in (TestFlight SDK binding): a checkpoint is only logged,
// nothing is sent.
using UnityEngine;

public static class TestFlight
{
	public static void PassCheckpoint(string checkpointName)
	{
		Debug.Log("TestFlight checkpoint: " + checkpointName);
	}
}
