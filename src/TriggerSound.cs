/*
 * Holds one activation clip set in the inspector. It has no logic.
 */
using UnityEngine;

[AddComponentMenu("Sound/Trigger Sounds")]
public class TriggerSound : MonoBehaviour
{
	public AudioClip activate;
}
