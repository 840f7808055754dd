/*
 * Inspector-assigned audio clips for terrain hits, a rolling loop, release and squashes.
 */
using UnityEngine;

[AddComponentMenu("Sound/Projectile Sounds")]
public class BoulderSound : MonoBehaviour {
	public AudioClip[] hitTerrain;
	public AudioClip rollLoop;
	public AudioClip release;
	public AudioClip[] squashes;
}
