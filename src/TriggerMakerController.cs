/*
 * On Start, registers a TriggerCallback with the map at this object's truncated x and z position,
 * covering triggerRows by triggerCollumns, then disables itself until the trigger fires CallBack.
 */
using UnityEngine;

[AddComponentMenu("Level Generation/Trigger Maker Controller")]
public class TriggerMakerController : MonoBehaviour {
	public int triggerRows    = 7;
	public int triggerCollumns = 7;

	protected float t = 0.0334f;

	public virtual void Reset() {

	}

	protected virtual void Start() {
		Map map = SingletonLoader.GetMap();
		if (map != null) {
			int x = (int)transform.position.x;
			int z = (int)transform.position.z;
			map.AddTrigger(x,z, new TriggerCallback(this), triggerRows, triggerCollumns);
		}
		// Disabled whether or not a map was found, so Update stays off until CallBack re-enables
		// the component.
		enabled = false;
	}

	public virtual bool CallBack() {
		enabled = true;
		Debug.Log("Call back ");
		return true;
	}

	protected virtual void Update() {

	}

}
