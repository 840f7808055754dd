/*
 * Shop row for a skin. Tapping it equips the skin, and buys it first when it is still locked and
 * affordable. Its cost label shows one of four states: adventure required, price, equip or
 * equipped.
 */
using UnityEngine;

public class UnlockableSkinObject : UnlockableObject
{
	protected override void Awake()
	{
		base.Awake();		
	}

	public override void Unlock()
	{
		if(unlockable != null)
		{
			if(unlockable.Unlocked() || PlayerData.playerSkills >= unlockable.GetUnlockCost())
			{
				// Equipping runs before the label update because AssignHeroTexture unequips every
				// row, which would otherwise overwrite this row's equipped text.
				controller.AssignHeroTexture(unlockable.GetSkinTexture(), unlockable.GetSkinType());

				// The check repeats because Unlocked still gives the pre-purchase state here; only
				// a locked, affordable skin is charged.
				if(!unlockable.Unlocked() && PlayerData.playerSkills >= unlockable.GetUnlockCost())
				{
					effectController.MakeSparkles(icon.transform.position - Vector3.forward * 65, 50, new Vector3(440, 440, 10));
					effectController.MakeRing(icon.transform.position - Vector3.forward * 25, 3, 0.4f);
					
					unlockable.Unlock(true);
					controller.UnlockCurrent(index, unlockable.GetUnlockCost());
				}
				
				costText.Text = "<ice>" + equippedString + "<>";
			
				sound.PlaySoundEffect(soundUnlockEffect, 0.6f);
				
				descriptionText.Text = unlockable.GetUnlockableName();
			}
		}
	}

	public override void UnEquip()
	{
		base.UnEquip();

		if(unlockable.Unlocked())
		{
			costText.Text = "<fire>" + equipString + "<>";
		}
	}
	
	public override void SetUnlockable(Unlockable u)
	{
		if(u != null)
		{
			unlockable = u;
			
			int adventureReq = u.GetRequiredAdventure();

			if(adventureReq >= 0 && !GameController.IsAdventureCompleted(Map.heroType, adventureReq))				
			{
				unavailable = true;
				lockedOverlay.active = true;
				Destroy(unlockButton);
				// The required adventure is shown one-based, so an index of 0 displays as 1.
				costText.Text = "<physical>" + requiresString + " <><gold>" + (adventureReq + 1) + "<>";
				costText.wrapWidth = 300;
				costText.transform.localScale *= 0.75f;
			}
			else if(!u.Unlocked())
			{
				costText.Text = "" + unlockString + " <gold>" + unlockable.GetUnlockCost() + "<>";
			}
			else
			{
				bool equipped = controller.IsSkinEquipped(u.GetSkinType());
				
				if(!equipped)
				{
					costText.Text = "<fire>" + equipString + "<>";
				}
				else
				{
					costText.Text = "<ice>" + equippedString + "<>";
				}
			}
			
			descriptionText.Text = unlockable.GetUnlockableName();
		}
	}
}
