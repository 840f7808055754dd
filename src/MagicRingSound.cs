/*
 * Inspector-assigned clips for a magic ring: appear, disappear, fail, and two pulse variants each
 * for fire, ice, ethereal and lightning.
 */
using UnityEngine;

[AddComponentMenu("Sound/Projectile Sounds")]
public class MagicRingSound : MonoBehaviour
{
	public AudioClip appear;
	public AudioClip disappear;
	public AudioClip firePulse1;
	public AudioClip firePulse2;
	public AudioClip icePulse1;
	public AudioClip icePulse2;
	public AudioClip etherealPulse1;
	public AudioClip etherealPulse2;
	public AudioClip lightningPulse1;
	public AudioClip lightningPulse2;
	public AudioClip fail;
}
