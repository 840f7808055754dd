/*
 * An empty component that Unity lists under Effect/Poison Cloud.
 */
using UnityEngine;


[AddComponentMenu("Effect/Poison Cloud")]
public class PoisonCloud : MonoBehaviour{

	void Start () {
		
	}
	
	void Update () {
		
	}
}
