/*
 * Treats an arrow item as unlocked only when its unlockable type is unlocked for both its
 * elements.
 */
using UnityEngine;

public class ItemDarkRangerArrowSpecial : ItemDarkRangerArrowRandom
{
    public ElementType elementTypeSecondary;

    protected override bool LoadUnlocked()
    {
        return ContentController.IsUnlocked(unlockableType, elementType)
            && ContentController.IsUnlocked(unlockableType, elementTypeSecondary);
    }
}
