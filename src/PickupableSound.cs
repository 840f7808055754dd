/*
 * Holds the drop and pickup clips for others to play, with no behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("Sound/Pickupable Sounds")]
public class PickupableSound : MonoBehaviour
{
	public AudioClip drop;
	public AudioClip pickup;
	
}
