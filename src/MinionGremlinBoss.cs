/*
 * Subclass of MinionGremlin that deactivates its object tree on Awake, does nothing on Retreat,
 * Idle or CheckPosition, and starts its speech on Start.
 */
using UnityEngine;

public class MinionGremlinBoss : MinionGremlin {
	
	protected override void Awake () {
		base.Awake();
		gameObject.SetActiveRecursively(false);
	}
	
	public override void Retreat () {
	}
	
	public override void Idle (float time) {	
	}

	protected override void Start () {
		base.Start ();
		StartSpeech();
	}
	
	protected override void CheckPosition (){
	}
}
