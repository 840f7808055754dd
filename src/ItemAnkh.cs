/*
 * An ankh item whose cost, level setup and stat rolls are all empty overrides, leaving only a
 * cached localized description.
 */
using UnityEngine;

public class ItemAnkh : Item
{
	protected override void SetCost(int level)
	{
	}

	public override void SetupValuesAtLevelAndVariation(int level, int variation)
	{
	}

	protected override void SetupValues()
	{
	}

	public override string Description
	{
		get
		{
			if(!descriptionWritten)
			{
				descriptionWritten = true;
				description = string.Empty;
				// In an open shop, a shop item lists its full cost as the price; any other item
				// lists cost / 4 using integer division, so a cost of 10 shows 2.
				if(cost > 0 && SceneController.isShopOpen)
				{
					if(isShopItem)
					{
						description += Language.Get("WORTH") + " " + cost + " <gold>" + Language.Get("PRICE") + " " + cost + "<>\n";
					}
					else
					{
						description += Language.Get("WORTH") + " " + cost + " <gold>" + Language.Get("PRICE") + " " + (cost/4) + "<>\n";
					}
				}
				description += Language.Get("ANKH DESCRIPTION");
			}
			return description;
		}
		set
		{
		}
	}
}
