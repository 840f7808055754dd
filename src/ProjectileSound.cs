/*
 * Audio clips a projectile can play, each left null when unused.
 */
using UnityEngine;

[AddComponentMenu("Sound/Projectile Sounds")]
public class ProjectileSound : MonoBehaviour {
	public AudioClip hit;
	public AudioClip hitTerrain;
	public AudioClip charge;
	public AudioClip release;
	public AudioClip nearby;
	
}
