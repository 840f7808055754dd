/*
 * A base trigger holds a grid cell and range, and its virtual setup, trap, activation and cleanup
 * do nothing by default.
 */
using UnityEngine;

public class Trigger
{
	public int row = 22;
	public int collumn = 22;
	public int range = 21;
	
	public Trigger() {
	}

	public Trigger(int r, int c) {
	  row = r;
	  collumn = c;
	}

	public virtual void Setup(int r, int c) {
	  row = r;
	  collumn = c;
	}
	
	public virtual UsableObject GetTrap() {
		return null;
	}
	
	public virtual bool Activate(Director director) {
		return true;
	}
	
	public virtual void DestroySelf() {
	}
}
