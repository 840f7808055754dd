/*
 * On Awake, passes its boss swarm prefab to the Director, then destroys the component and its
 * GameObject.
 */
using UnityEngine;

public class BossAdder : MonoBehaviour
{
	public Swarm bossSwarmPrefab;

	private void Awake()
	{
		Director director = SingletonLoader.GetDirector();
		director.AddBossSwarmPrefab(bossSwarmPrefab);
		bossSwarmPrefab = null;
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(gameObject);
	}
}
