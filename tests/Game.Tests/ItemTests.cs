using UnityEngine;
using Xunit;

public class ItemTests : ItemJobsTest
{
	static T MakeRandomItem<T>(ItemType type, ItemQuality quality) where T : Item
	{
		T item = MakeItem<T>(type, 0);
		item.elementType = ElementType.Physical;
		item.itemQuality = quality;
		return item;
	}

	// J13 (item generation): at the start of a level Map.CollectItems (Map.SetupAndCollisions.cs:37-96) clones the
	// catalogue's items for the shop and the drops: the cheap offer priced from the hero's budget
	// (spendable gold + 8*L*L, L the item drop level), the first special offer from 8 * (budget + 50),
	// the drops set up at level L; each clone takes the next of the five variations, kept in the prefs
	// (Item.cs:1024-1031).
	[Fact]
	public void LevelStartPricesTheOffersFromTheHerosGold()
	{
		ContentController.Unlock(UnlockableType.Amulet, ElementType.Physical);
		ItemAmuletRandom amulet = MakeRandomItem<ItemAmuletRandom>(ItemType.Amulet, ItemQuality.Iron);
		amulet.unlockableType = UnlockableType.Amulet;
		amulet.heroType = HeroType.All;
		amulet.itemDropChance = 2f;
		SoulShard shard = MakeItem<SoulShard>(ItemType.None, 1250);
		shard.unlockableType = UnlockableType.SoulShard;
		shard.shardType = SoulShardType.Respawn;
		Map map = MakeLevel(amulet, shard);
		BladeMaster hero = MakeHero();
		Inventory.gold = 300;
		GameController.SetItemDropsLevel(3);
		int budget = hero.GetExpendableGold() + 3 * 3 * 8;

		map.CollectItems();

		Item offer = map.GetCheapItem(HeroType.BladeMaster, 0);
		Assert.IsType<ItemAmuletRandom>(offer);
		Assert.NotSame(amulet, offer);
		Assert.InRange(offer.cost, 1, (int)(budget * 1.33f));
		int specialTarget = (budget + 50) * 8;
		Assert.InRange(map.specialItems[0].cost, (int)(specialTarget * 0.6f), (int)(specialTarget * 1.25f));
		Assert.Equal(3, map.items[0].randomLevel);
		Assert.Equal(1, map.items[0].randomVariation);
		Assert.Equal(2, ContentController.GetLastVariation(UnlockableType.Amulet, ElementType.Physical));
		Assert.IsType<SoulShard>(map.GetSoulShard());
	}

	// J13 rule (Item.cs:948-1013): pricing an item for a target cost rescales the level by the price
	// ratio when the first try is far off, then steps the level down until the cost is within 125% of
	// the target; an item still over 133% at level 1 drops to Iron quality and moves to the next
	// variation.
	[Theory]
	[InlineData(0, ItemQuality.Gold, 800, 20)]
	[InlineData(4, ItemQuality.Gold, 3000, 5)]
	public void PricingForACostBringsTheCostNearTheTarget(int variation, ItemQuality quality, int target, int startLevel)
	{
		ItemBladeMasterSwordRandom sword = MakeRandomItem<ItemBladeMasterSwordRandom>(ItemType.PrimaryWeapon, quality);
		sword.randomVariation = variation;

		sword.SetupValuesAtCost(target, startLevel);

		Assert.InRange(sword.cost, (int)(target * 0.6f), (int)(target * 1.25f));
		Assert.Equal(variation, sword.randomVariation);
		Assert.Equal(quality, sword.itemQuality);
	}

	[Fact]
	public void PricingForATooLowCostDropsQualityThenVariation()
	{
		ItemAmuletRandom amulet = MakeRandomItem<ItemAmuletRandom>(ItemType.Amulet, ItemQuality.Gold);
		amulet.randomVariation = 0;

		amulet.SetupValuesAtCost(300, 20);

		Assert.Equal(1, amulet.randomLevel);
		Assert.Equal(ItemQuality.Iron, amulet.itemQuality);
		Assert.Equal(1, amulet.randomVariation);
	}

	// J13 rule (Item.cs:905-917): the cost is the item's worth, truncated; a rare item costs 80% of
	// it and is named RARE.
	[Theory]
	[InlineData(false, 300)]
	[InlineData(true, 240)]
	public void RareItemsCostFourFifthsOfTheirWorth(bool rare, int cost)
	{
		Item item = MakeItem<Item>(ItemType.Ring, 0);
		item.rareItem = rare;

		item.SetupValuesAtLevelAndVariation(5, 0);

		Assert.Equal(cost, item.cost);
		Assert.Equal(rare, item.GetItemName().StartsWith("RARE"));
	}

	// J13 rule (ItemBattleMageCrystalSpecial.SetupValues): a crystal of two elements adds each
	// element's share once and scales the sum to 66%, so which element comes first changes only
	// its name.
	[Fact]
	public void ACrystalOfTwoElementsAddsEachElementOnce()
	{
		ItemBattleMageCrystalSpecial fireIce = Crystal(ElementType.Fire, ElementType.Ice);
		ItemBattleMageCrystalSpecial iceFire = Crystal(ElementType.Ice, ElementType.Fire);

		Assert.Equal(new float[] { fireIce.manaRegen, fireIce.auraFireDOT, fireIce.auraIceSlow, fireIce.damageMultiplier },
			new float[] { iceFire.manaRegen, iceFire.auraFireDOT, iceFire.auraIceSlow, iceFire.damageMultiplier });
	}

	static ItemBattleMageCrystalSpecial Crystal(ElementType first, ElementType second)
	{
		ItemBattleMageCrystalSpecial crystal = MakeRandomItem<ItemBattleMageCrystalSpecial>(ItemType.PrimaryWeapon, ItemQuality.Iron);
		crystal.elementType = first;
		crystal.elementTypeSecondary = second;
		crystal.SetupValuesAtLevelAndVariation(5, 0);
		return crystal;
	}
}
