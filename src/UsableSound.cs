/*
 * Holds two audio clips and a volume, set in the inspector; it has no behavior of its own.
 */
using UnityEngine;

[AddComponentMenu("Sound/Usable Sounds")]
public class UsableSound : MonoBehaviour {
	
	public AudioClip useOrSmash;
	public AudioClip useOrSmashVariation;
	public float volume = 0.4f;
}
