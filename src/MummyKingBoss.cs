/*
 * Subclass of MummyKing that deactivates its object tree on Awake, ignores Retreat and
 * CheckPosition, and starts speech on Start.
 */
using UnityEngine;

public class MummyKingBoss : MummyKing {
		
	protected override void Awake () {
		base.Awake();
		gameObject.SetActiveRecursively(false);
	}
		
	public override void Retreat () {
	}
		
	protected override void Start () {
		base.Start ();
		StartSpeech();
	}
	
	protected override void CheckPosition (){
	}
}
