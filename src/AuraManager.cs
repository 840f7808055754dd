/*
 * Owns sixteen Aura references and keeps a shared count of how many of them are running. Callers
 * first hand over the hero's Transform, which is pushed to every aura and cached. Each
 * ActivateAura method then restarts its aura around the hero, passing a value that shrinks as more
 * auras run, and each DeactivateAura method cancels its aura and lowers the count. The Glow
 * wrappers forward straight to ten of the auras. DeactivateAllAuras cancels everything, then
 * destroys the aura components and this manager's own GameObject.
 */
using UnityEngine;

public class AuraManager : MonoBehaviour
{
	public Aura auraArrows;
	public Aura auraMana;
	public Aura auraNinja;
	public Aura auraHPShield;
	public Aura auraFire;
	public Aura auraIce;
	public Aura auraEthereal;
	public Aura auraReflectDamage;
	public Aura auraEnergySuck;
	public Aura auraPoison;
	public Aura auraVampirism;
	public Aura auraGold;
	public Aura auraExperience;
	public Aura auraHealthRegeneration;
	public Aura auraEnergyGeneration;
	public Aura auraDamageIncrease;

	/// <summary>
	/// Count of auras started through this manager and not yet cancelled. Only the guarded Activate
	/// and Deactivate methods change it, so an aura adds at most one while its GameObject stays
	/// active. It feeds the second argument of Restart: 0 running gives 1.0, 1 gives 0.82, and 3
	/// gives 0.46.
	/// </summary>
	private int activeAuras;
	
	public void ChangeHeroTransform(Transform heroTransfrom)
	{
		ChangeInstanceHeroTransform(heroTransfrom);
	}
	
	/// <summary>
	/// Cached hero Transform passed to every Restart call. It stays null until ChangeHeroTransform
	/// runs, so any activation made before that passes null to Restart.
	/// </summary>
	protected Transform hero;
	/// <summary>
	/// Updates each aura's own hero reference as well as the cached field, so the auras and later
	/// Restart calls all get the same Transform.
	/// </summary>
	protected void ChangeInstanceHeroTransform(Transform heroTransfrom)
	{
		auraArrows.ChangeHeroTransform(heroTransfrom);
		auraDamageIncrease.ChangeHeroTransform(heroTransfrom);
		auraMana.ChangeHeroTransform(heroTransfrom);				
		auraEnergyGeneration.ChangeHeroTransform(heroTransfrom);
		auraEnergySuck.ChangeHeroTransform(heroTransfrom);
		auraEthereal.ChangeHeroTransform(heroTransfrom);
		auraExperience.ChangeHeroTransform(heroTransfrom);
		auraFire.ChangeHeroTransform(heroTransfrom);
		auraGold.ChangeHeroTransform(heroTransfrom);
		auraHealthRegeneration.ChangeHeroTransform(heroTransfrom);
		auraHPShield.ChangeHeroTransform(heroTransfrom);
		auraIce.ChangeHeroTransform(heroTransfrom);
		auraNinja.ChangeHeroTransform(heroTransfrom);
		auraPoison.ChangeHeroTransform(heroTransfrom);
		auraReflectDamage.ChangeHeroTransform(heroTransfrom);
		auraVampirism.ChangeHeroTransform(heroTransfrom);		
		
		hero = heroTransfrom;
	}

	/// <summary>
	/// Only the energy-generation aura has its colour set here at startup, to a half-transparent
	/// tone (alpha 0.5); the other auras keep whatever colour they already have.
	/// </summary>
	private void Awake()
	{
		auraEnergyGeneration.color = new Color(0.6f, 0.4f, 0f, 0.5f);
	}

	public void ActivateAuraHPShield()
	{
		// Skipping an aura whose GameObject is already active stops a repeated call from
		// restarting it and from counting it twice; every Activate method below uses the same
		// guard.
		if (auraHPShield.gameObject.active)
		{
			return;
		}
		
		// The value comes from the count before this aura is added. The first aura started gets
		// 1.0, and a second one started while the first runs gets 0.82. Nothing recomputes the
		// value for running auras when other auras are cancelled.
		auraHPShield.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraFire()
	{
		if (auraFire.gameObject.active)
		{
			return;
		}
		
		auraFire.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraIce()
	{
		if (auraIce.gameObject.active)
		{
			return;
		}
		
		auraIce.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraEthereal()
	{
		if (auraEthereal.gameObject.active)
		{
			return;
		}
		
		auraEthereal.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraReflectDamage()
	{
		if (auraReflectDamage.gameObject.active)
		{
			return;
		}
		
		auraReflectDamage.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraEnergySuck()
	{
		if (auraEnergySuck.gameObject.active)
		{
			return;
		}
		
		auraEnergySuck.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraPoison()
	{
		if (auraPoison.gameObject.active)
		{
			return;
		}
		
		auraPoison.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraVampirism()
	{
		if (auraVampirism.gameObject.active)
		{
			return;
		}
		
		auraVampirism.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraGold()
	{
		if (auraGold.gameObject.active)
		{
			return;
		}
		
		auraGold.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraExperience()
	{
		if (auraExperience.gameObject.active)
		{
			return;
		}
		
		auraExperience.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraHealthRegeneration()
	{
		if (auraHealthRegeneration.gameObject.active)
		{
			return;
		}
		
		auraHealthRegeneration.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraEnergyGeneration()
	{
		if (auraEnergyGeneration.gameObject.active)
		{
			return;
		}
		
		auraEnergyGeneration.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraDamageIncrease()
	{
		if (auraDamageIncrease.gameObject.active)
		{
			return;
		}
		
		auraDamageIncrease.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}
	
	public void ActivateAuraArrows()
	{
		if (auraArrows.gameObject.active)
		{
			return;
		}
		
		// Passes the same scale and increases activeAuras, like the auras above.
		auraArrows.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraMana()
	{
		if (auraMana.gameObject.active)
		{
			return;
		}
		
		auraMana.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void ActivateAuraNinja()
	{
		if (auraNinja.gameObject.active)
		{
			return;
		}
		
		auraNinja.Restart(hero, 1f - activeAuras * 0.18f);
		activeAuras++;
	}

	public void DeactivateAuraHPShield()
	{
		// This is the mirror of the activation guard: only an aura whose GameObject is active is
		// cancelled, so the count never drops for an aura that is not running.
		if (!auraHPShield.gameObject.active)
		{
			return;
		}
		
		auraHPShield.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraFire()
	{
		if (!auraFire.gameObject.active)
		{
			return;
		}
		
		auraFire.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraIce()
	{
		if (!auraIce.gameObject.active)
		{
			return;
		}
		
		auraIce.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraEthereal()
	{
		if (!auraEthereal.gameObject.active)
		{
			return;
		}
		
		auraEthereal.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraReflectDamage()
	{
		if (!auraReflectDamage.gameObject.active)
		{
			return;
		}
		
		auraReflectDamage.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraEnergySuck()
	{
		if (!auraEnergySuck.gameObject.active)
		{
			return;
		}
		
		auraEnergySuck.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraPoison()
	{
		if (!auraPoison.gameObject.active)
		{
			return;
		}
		
		auraPoison.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraVampirism()
	{
		if (!auraVampirism.gameObject.active)
		{
			return;
		}
		
		auraVampirism.Cancel();
		activeAuras--;
	}
	
	public void DeactivateAuraGold()
	{
		if (!auraGold.gameObject.active)
		{
			return;
		}
		
		auraGold.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraExperience()
	{
		if (!auraExperience.gameObject.active)
		{
			return;
		}
		
		auraExperience.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraHealthRegeneration()
	{
		if (!auraHealthRegeneration.gameObject.active)
		{
			return;
		}
		
		auraHealthRegeneration.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraEnergyGeneration()
	{
		if (!auraEnergyGeneration.gameObject.active)
		{
			return;
		}
		
		auraEnergyGeneration.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraDamageIncrease()
	{
		if (!auraDamageIncrease.gameObject.active)
		{
			return;
		}
		
		auraDamageIncrease.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraArrows()
	{
		if (!auraArrows.gameObject.active)
		{
			return;
		}
		
		// Decrements to match the increment made on activation.
		auraArrows.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraMana()
	{
		if (!auraMana.gameObject.active)
		{
			return;
		}
		
		auraMana.Cancel();
		activeAuras--;
	}

	public void DeactivateAuraNinja()
	{
		if (!auraNinja.gameObject.active)
		{
			return;
		}
		
		auraNinja.Cancel();
		activeAuras--;
	}

	/// <summary>
	/// The Glow methods only forward to the aura; they don't check whether it is active and don't
	/// touch the count.
	/// </summary>
	public void GlowAuraFire()
	{
		auraFire.Glow();
	}

	public void GlowAuraIce()
	{
		auraIce.Glow();
	}

	public void GlowAuraEthereal()
	{
		auraEthereal.Glow();
	}

	public void GlowAuraPoison()
	{
		auraPoison.Glow();
	}

	public void GlowAuraEnergySuck()
	{
		auraEnergySuck.Glow();
	}

	public void GlowAuraHPShield()
	{
		auraHPShield.Glow();
	}

	public void GlowAuraHealthRegeneration()
	{
		auraHealthRegeneration.Glow();
	}

	public void GlowAuraEnergyGeneration()
	{
		auraEnergyGeneration.Glow();
	}

	public void GlowAuraReflectDamage()
	{
		auraReflectDamage.Glow();
	}

	public void GlowAuraDamageIncrease()
	{
		auraDamageIncrease.Glow();
	}

	/// <summary>
	/// Calls each Deactivate method first, so the count drops once for each aura that was still
	/// active. It then destroys the sixteen Aura components and the manager's GameObject. Unity's
	/// Destroy on a component removes only that component, and the actual destruction is deferred
	/// until the end of the frame.
	/// </summary>
	public void DeactivateAllAuras()
	{
		DeactivateAuraHPShield();
		DeactivateAuraFire();
		DeactivateAuraIce();
		DeactivateAuraEthereal();
		DeactivateAuraReflectDamage();
		DeactivateAuraEnergySuck();
		DeactivateAuraPoison();
		DeactivateAuraVampirism();
		DeactivateAuraGold();
		DeactivateAuraExperience();
		DeactivateAuraHealthRegeneration();
		DeactivateAuraEnergyGeneration();
		DeactivateAuraDamageIncrease();
		DeactivateAuraArrows();
		DeactivateAuraMana();
		DeactivateAuraNinja();

		Destroy(auraArrows);
		Destroy(auraDamageIncrease);
		Destroy(auraEnergyGeneration);
		Destroy(auraEnergySuck);
		Destroy(auraEthereal);
		Destroy(auraExperience);
		Destroy(auraFire);
		Destroy(auraGold);
		Destroy(auraHealthRegeneration);
		Destroy(auraHPShield);
		Destroy(auraIce);
		Destroy(auraMana);
		Destroy(auraNinja);
		Destroy(auraPoison);
		Destroy(auraReflectDamage);
		Destroy(auraVampirism);
		// Destroying the GameObject last also removes this manager component along with it.
		Destroy(gameObject);
	}
}
