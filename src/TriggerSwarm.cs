/*
 * Logs and orders its swarm to attack on every activation, always returning true.
 */
using UnityEngine;

public class TriggerSwarm: Trigger {
	public Swarm swarm;
	
	public TriggerSwarm(Swarm triggerSwarm){
		swarm = triggerSwarm;
	}
	public override bool Activate(Director director){
		Debug.Log("Swarm is triggered!!");
		swarm.Attack();
		return true;
	}
}
