/*
 * A base trap that records a spawn in Scoring on Restart and a trigger on Use, always returning
 * true.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Trap")]
public class Trap: UsableObject {
	
	public int trapTiles = 3;
	
	public override void Restart(){
		Scoring.RegisterTrapSpawn();
	}
	
	public override bool Use(){
		Scoring.RegisterTrapTriggered();
		return true;
	}
}
