/*
 * When loaded, puts its texture onto a hero and then destroys itself. With several heroes, a
 * BLADE, BATTLE or DARK keyword in the texture name picks the heroes whose names contain the same
 * word; otherwise the first hero is used. With no hero in the scene, the PerkController's hero is
 * used if there is one.
 */
using UnityEngine;

public class SkinHolder : MonoBehaviour
{
	public Texture skinTexture;
	
	void Awake()
	{
		Hero[] heros = FindObjectsOfType(typeof(Hero)) as Hero[];
		
		// All name checks ignore case through ToUpper.
		if(heros.Length > 1)
		{
			if(skinTexture.name.ToUpper().Contains("BLADE"))
			{
				for(int i = 0; i < heros.Length; i++)
				{
					if(heros[i].name.ToUpper().Contains("BLADE"))
					{
						heros[i].AssignNewHeroMaterial(skinTexture);
					}
				}
			}
			else if(skinTexture.name.ToUpper().Contains("BATTLE"))
			{
				for(int i = 0; i < heros.Length; i++)
				{
					if(heros[i].name.ToUpper().Contains("BATTLE"))
					{
						heros[i].AssignNewHeroMaterial(skinTexture);
					}
				}
			}
			else if(skinTexture.name.ToUpper().Contains("DARK"))
			{
				for(int i = 0; i < heros.Length; i++)
				{
					if(heros[i].name.ToUpper().Contains("DARK"))
					{
						heros[i].AssignNewHeroMaterial(skinTexture);
					}
				}
			}
			else
			{
				heros[0].AssignNewHeroMaterial(skinTexture);
			}
		}
		else if(heros.Length > 0)
		{
			heros[0].AssignNewHeroMaterial(skinTexture);
		}
		else
		{	
			PerkController pc = FindObjectOfType(typeof(PerkController)) as PerkController;
			
			if(pc != null && pc.hero != null)
			{
				pc.hero.AssignNewHeroMaterial(skinTexture);
			}
		}
		
		Destroy(gameObject);
	}
}
