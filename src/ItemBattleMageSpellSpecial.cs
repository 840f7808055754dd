/*
 * Two-element spell variant. Its cost is the base cost scaled by costM and truncated to int, and
 * it counts as unlocked only when both of its elements are unlocked for its unlockable type.
 */
using UnityEngine;

[System.Serializable]
public class ItemBattleMageSpellSpecial : ItemBattleMageSpellRandom
{
    public ElementType elementTypeSecondary;
    public float costM = 1f;

    protected override void SetCost(int level)
    {
        base.SetCost(level);
        this.cost = (int)((float)this.cost * this.costM);
    }
    protected override bool LoadUnlocked()
    {
        return ContentController.IsUnlocked(this.unlockableType, this.elementType) && 
            ContentController.IsUnlocked(this.unlockableType, this.elementTypeSecondary);
    }
}
