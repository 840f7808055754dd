/*
 * Calls Use on its trap and exposes that trap through GetTrap.
 */
using UnityEngine;

public class TriggerTrap: Trigger {
	
	public Trap trap;
	
	public TriggerTrap(Trap trapToUse){
		trap = trapToUse;
	}
	
	/// <summary>
	/// Returns false after using a trap, ignoring Use's result, and true when no trap is set.
	/// </summary>
	public override bool Activate(Director director){
		if (trap != null){
			trap.Use();
		} else {
			return true;
		}
		return false;
	}
	
	public override UsableObject GetTrap(){
		return trap;
	}
	
public override void DestroySelf(){
base.DestroySelf();
trap = null;
}
}
