/*
 * Declares what every unlockable object provides: lock state with loading and setting, names and
 * description, category and element, level limits, required adventure, cost, id and type index,
 * use-once and in-use flags, skin data, a link to its upgrade, and the MonoBehaviour behind it
 * through GetObject.
 */
using UnityEngine;

public interface Unlockable
{
	void LoadUnlocked();
	void Unlock();
	void Unlock(bool unlocked);
	bool Unlocked();
	string GetName();
	string GetUnlockableName();
	string GetUnlockableDescription();
	UnlockableType GetUnlockableType();
	ElementType GetElementType();
	MonoBehaviour GetObject();
	int GetMinLevel();
	int GetMaxLevel();
	int GetRequiredAdventure();
	int GetUnlockableID();
	void SetUnlockableID(int id);
	Texture GetTexture();
	bool AlreadyUsed();
	void SetUsedAlready(bool used);
	bool UseOnlyOnce();
	int GetUnlockCost();
	int GetUnlockTypeIndex();
	void SetUnlockTypeIndex(int id);
	int GetLevel();
	void SetLevel(int l);
	void SetupItem(int variationId, int level);
	void SetupItemAtCost(int cost);
	void SetupItemAtLevel(int level);
	bool IsInUse();
	void SetInUse(bool isInUse);
	Texture GetSkinTexture();
	string GetSkinName();
	SkinType GetSkinType();
	Unlockable GetUpgrade();
}
