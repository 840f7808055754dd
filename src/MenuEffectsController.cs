/*
 * Provides menu effects. It wraps three particle emitters and keeps fixed pools of 40 coin-fall
 * objects and up to 3 ring blasts, all created in Awake. Each request restarts the first inactive
 * pooled object, and when every one is active the request is dropped.
 */
using UnityEngine;

public class MenuEffectsController : MonoBehaviour
{
	public ParticleEmitter sparklParticles;
	public ParticleEmitter skillParticles;
	public ParticleEmitter specialParticles;
	
	public VictoryCoinFall coinFallPrefab;
	
	VictoryCoinFall[] coins;
	
	public SimpleSpriteBlast ringPrefab;
	SimpleSpriteBlast[] rings;

	void Awake ()
	{
		coins = new VictoryCoinFall[40];
		
		for(int i = 0; i < coins.Length; i++)
		{
			coins[i] = Instantiate(coinFallPrefab) as VictoryCoinFall;
		}
		
		// Without a ring prefab, the pool is empty and MakeRing does nothing.
		if(ringPrefab != null)
		{
			rings = new SimpleSpriteBlast[3];
			
			for(int i = 0; i < rings.Length; i++)
			{
				rings[i] = Instantiate(ringPrefab) as SimpleSpriteBlast;
			}
		}
		else
			rings = new SimpleSpriteBlast[0];
	}
	
	void Start ()
	{
		if(coinFallPrefab != null)
		{
			// The prefab and every pooled coin are deactivated so all coins start free for
			// MakeCoinFall.
			coinFallPrefab.gameObject.active = false;
			
			if(coins != null)
			{
				foreach(VictoryCoinFall coin in coins)
				{
					coin.gameObject.active = false;
				}
			}
		}
	}
	
	public void MakeSkillSparkles (Vector3 position)
	{
		skillParticles.transform.position = position;
		skillParticles.Emit(8);
	}
	
	public void MakeSparkles (Vector3 position)
	{
		sparklParticles.transform.position = position;
		// This overload and the three-argument one both overwrite the emitter's random velocity,
		// so each call sets its own value.
		sparklParticles.rndVelocity = Vector3.up * 36F + Vector3.right * 36F;
		sparklParticles.Emit(30);
	}
	
	public void MakeSpecialSparkles (Vector3 position, int count)
	{
		specialParticles.transform.position = position;
		specialParticles.Emit(count);
	}
	
	public void MakeSparkles (Vector3 position, int count, Vector3 rndVelocity)
	{
		sparklParticles.transform.position = position;
		sparklParticles.rndVelocity = rndVelocity;
		sparklParticles.Emit(count);
	}
	
	public void MakeCoinFall (Vector3 position, float random, float height, float width)
	{
		for(int i = 0; i < coins.Length; i++)
		{
			if(!coins[i].gameObject.active)
			{
				coins[i].Restart(position, random, height, width);
				break;
			}
		}
	}
	
	public void MakeRing (Vector3 position, float size, float time)
	{
		for(int i = 0; i < rings.Length; i++)
		{
			if(!rings[i].gameObject.active)
			{
				// Passes scales of size * 0.25 and size * 1.25; for example, size 5 gives 1.25 and
				// 6.25.
				rings[i].Restart(position, Vector3.one * (size * 0.25F), Vector3.one * (size * 1.25F), time);
				break;
			}
		}
	}
}
