/*
 * A component with an empty OnPreRender callback, which Unity invokes before a camera renders.
 */
using UnityEngine;


public class QualityTime : MonoBehaviour 
{

	void OnPreRender()
	{

	}

}
