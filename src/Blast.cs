/*
 * Effect component listed under the Effect menu whose Start and Update are both empty.
 */
using UnityEngine;

[AddComponentMenu("Effect/Blast")]
public class Blast : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
