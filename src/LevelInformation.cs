/*
 * Level-generation support types share this file. A notification component registers a map trigger
 * at its position and, when used, shows a localized story message, then stays inactive for a
 * cooldown. Two structs describe entrances and terrain cells. A setpiece manager indexes its
 * setpiece lists, hands out the least-used setpiece of a type (usage counts are kept in P31Prefs
 * under a per-name key), and picks a connectable setpiece type by scanning its infos in shuffled
 * order. A level segment carries a 3×3 tile description used to wobble its mesh, and a lava ball
 * periodically leaps out of the water and splashes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Level Generation/Notification Object")]
public class NotificationObject : MonoBehaviour
{
	/// <summary>
	/// Replaced in Start by the Language lookup when a code is set; otherwise the inspector value
	/// is shown as is.
	/// </summary>
	public string notificationText = string.Empty;

	public string notificationCode = string.Empty;

	/// <summary>
	/// Passed to map.AddTrigger as the trigger size around this object's cell.
	/// </summary>
	public int triggerSize = 6;

	/// <summary>
	/// Seconds after a successful Use during which further Use calls do nothing and RunObject is
	/// called every frame.
	/// </summary>
	public float activationDelay = 7f;

	/// <summary>
	/// Frame step, recomputed in every Update before it is used.
	/// </summary>
	protected float t = 0.033400f;

	/// <summary>
	/// Remaining cooldown; any value above zero means the object is active.
	/// </summary>
	protected float useDelay;

	/// <summary>
	/// Set once the trigger is registered, so Start and Restart never register it twice.
	/// </summary>
	protected bool addedTrigger;

	protected virtual void Start()
	{
		// A code of zero or one character counts as absent.
		if (this.notificationCode.Length > 1)
		{
			this.notificationText = Language.Get(this.notificationCode);
		}
		else
		{
			Debug.Log("Doesn't have a notification code");
		}
		if (!this.addedTrigger)
		{
			this.Restart();
		}
	}

	/// <summary>
	/// Casting to int rounds toward zero, so position (3.7, 0, -2.4) registers at cell (3, -2). If
	/// no map exists yet, addedTrigger stays false and a later Restart can try again.
	/// </summary>
	public virtual void Restart()
	{
		Map map = SingletonLoader.GetMap();
		if (!this.addedTrigger && map != null)
		{
			int x = (int)this.transform.position.x;
			int y = (int)this.transform.position.z;
			map.AddTrigger(x, y, new TriggerNotificationObject(this), this.triggerSize);
			this.addedTrigger = true;
		}
	}

	/// <summary>
	/// Fires only once the cooldown has run out, and returns false in every case.
	/// </summary>
	public virtual bool Use()
	{
		if (this.useDelay <= 0f)
		{
			this.ActivateObject();
			this.useDelay = this.activationDelay;
		}
		return false;
	}

	protected virtual void Update()
	{
		// Capping at 0.066 keeps one long frame from removing more than 0.066 s of cooldown.
		this.t = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
		if (this.useDelay > 0f)
		{
			this.useDelay -= this.t;
			// DeactivateObject runs once, on the frame the cooldown crosses zero. RunObject runs
			// on every frame before that, about 420 frames for the 7 s default at 60 fps.
			if (this.useDelay <= 0f)
			{
				this.DeactivateObject();
			}
			else
			{
				this.RunObject();
			}
		}
	}

	protected virtual void ActivateObject()
	{
		Interface.ShowNotification(NotificationType.Story, this.notificationText);
	}

	/// <summary>
	/// Empty hook for subclasses, called when the cooldown ends.
	/// </summary>
	protected virtual void DeactivateObject()
	{
	}

	/// <summary>
	/// Empty hook for subclasses, called each frame while the cooldown runs.
	/// </summary>
	protected virtual void RunObject()
	{
	}
}

/// <summary>
/// Value type giving an entrance's grid row and column, its width and depth, and the direction it
/// faces.
/// </summary>
public struct LevelInfoEntrance
{
	public int row;

	public int collum;

	public int width;

	public int depth;

	public Direction allignment;

	/// <summary>
	/// The direction comes first in the parameters, unlike the field order.
	/// </summary>
	public LevelInfoEntrance(Direction entraceAllignment, int r, int c, int entranceWidth, int entranceDepth)
	{
		this.row = r;
		this.collum = c;
		this.width = entranceWidth;
		this.depth = entranceDepth;
		this.allignment = entraceAllignment;
	}
}

/// <summary>
/// Terrain flags for one grid cell. Each setter clears the other three flags, so at most one of
/// them is true, and marks the cell assigned. Because this is a struct, calling a setter on a copy
/// (such as a List indexer result) changes only that copy.
/// </summary>
public struct LevelInfoSegment
{
	public int row;

	public int collumn;

	public bool assigned;

	public bool ground;

	public bool wall;

	public bool water;

	public bool chasm;

	/// <summary>
	/// Starts unassigned, with every terrain flag false.
	/// </summary>
	public LevelInfoSegment(int r, int c)
	{
		this.assigned = false;
		this.row = r;
		this.collumn = c;
		this.ground = false;
		this.wall = false;
		this.water = false;
		this.chasm = false;
	}

	public void SetWall()
	{
		this.wall = true;
		this.chasm = false;
		this.ground = false;
		this.water = false;
		this.assigned = true;
	}

	public void SetGround()
	{
		this.wall = false;
		this.chasm = false;
		this.ground = true;
		this.water = false;
		this.assigned = true;
	}

	public void SetWater()
	{
		this.wall = false;
		this.chasm = false;
		this.ground = false;
		this.water = true;
		this.assigned = true;
	}

	public void SetChasm()
	{
		this.wall = false;
		this.chasm = true;
		this.ground = false;
		this.water = false;
		this.assigned = true;
	}
}

[AddComponentMenu("Level Generation/Level Setpiece Manager")]
public class LevelSetpiecesManager : MonoBehaviour
{
	public SetpieceInfo[] setpieceInfos;

	public LevelSetpiece[] setpieces;

	/// <summary>
	/// Stamps each non-null entry with its array position. GetSetpieceInfoOfType reports that
	/// index, and GetPieceInfo and GetSetpiece take it back. Null slots keep no index.
	/// </summary>
	private void Awake()
	{
		if (this.setpieces != null)
		{
			for (int i = 0; i < this.setpieces.Length; i++)
			{
				if (this.setpieces[i] != null)
				{
					this.setpieces[i].setpieceIndex = i;
				}
			}
		}
		if (this.setpieceInfos != null)
		{
			for (int j = 0; j < this.setpieceInfos.Length; j++)
			{
				if (this.setpieceInfos[j] != null)
				{
					this.setpieceInfos[j].setpieceIndex = j;
				}
			}
		}
	}

	public bool HasLocalSetpieces()
	{
		// Only slot 0 is checked, so a null first slot reports false even when later slots are
		// filled.
		return this.setpieces.Length >= 1 && this.setpieces[0] != null;
	}

	public LevelSetpiece GetSetpiece(int i)
	{
		// An index at or past the end, or an empty or null array, yields null.
		if (this.setpieces != null && this.setpieces.Length > 0 && i < this.setpieces.Length)
		{
			return this.setpieces[i];
		}
		return null;
	}

	/// <summary>
	/// Gathers non-null infos of the requested type and reads each one's stored use count. It picks
	/// the lowest count (the first one on ties, since the comparison is strict), adds one to that
	/// count, and passes the info's setpieceIndex out through the ref. Example: counts [2, 0, 0]
	/// choose the second candidate and store 1 for it.
	/// </summary>
	public SetpieceInfo GetSetpieceInfoOfType(SetpieceType type, ref int setpieceIndex)
	{
		List<SetpieceInfo> candidates = new List<SetpieceInfo>();
		for (int i = 0; i < this.setpieceInfos.Length; i++)
		{
			if (this.setpieceInfos[i] != null && this.setpieceInfos[i].type == type)
			{
				candidates.Add(this.setpieceInfos[i]);
			}
		}
		if (candidates.Count > 0)
		{
			int[] useCounts = new int[candidates.Count];
			for (int j = 0; j < candidates.Count; j++)
			{
				useCounts[j] = P31Prefs.GetInt("LevelGeneration_Count_" + candidates[j].name, 0);
			}
			// Any stored count below this starting value wins. The random fallback runs only when
			// every count is at least this high.
			int lowestCount = 9999999;
			int lowestIndex = -1;
			for (int k = 0; k < candidates.Count; k++)
			{
				if (useCounts[k] < lowestCount)
				{
					lowestIndex = k;
					lowestCount = useCounts[k];
				}
			}
			SetpieceInfo setpieceInfo;
			if (lowestIndex >= 0)
			{
				setpieceInfo = candidates[lowestIndex];
				Debug.Log("Found oiece for " + type + " priority " + lowestIndex);
			}
			else
			{
				Debug.LogError("Faileed to find piece for " + type + " pieces " + candidates.Count);
				setpieceInfo = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
			int timesUsed = P31Prefs.GetInt("LevelGeneration_Count_" + setpieceInfo.name, 0);
			P31Prefs.SetInt("LevelGeneration_Count_" + setpieceInfo.name, timesUsed + 1);
			if (setpieceInfo != null)
			{
				setpieceIndex = setpieceInfo.setpieceIndex;
				// With more than one candidate, the chosen info's slot is nulled so this manager
				// cannot hand it out again. A lone candidate stays and can be served repeatedly.
				if (candidates.Count > 1)
				{
					for (int l = 0; l < this.setpieceInfos.Length; l++)
					{
						if (this.setpieceInfos[l] == setpieceInfo)
						{
							this.setpieceInfos[l] = null;
						}
					}
				}
				return setpieceInfo;
			}
		}
		// Reached when no info of the type is left; setpieceIndex is left unchanged.
		Debug.LogWarning("No Prefab " + type + ", set pieces are broken! Pieces found " + candidates.Count);
		return null;
	}

	/// <summary>
	/// Only the upper bound is checked. The slot returned can be null if GetSetpieceInfoOfType
	/// already removed that info.
	/// </summary>
	public SetpieceInfo GetPieceInfo(ref int setpieceIndex)
	{
		Debug.LogError("Try load piece " + setpieceIndex);
		if (this.setpieceInfos.Length <= setpieceIndex)
		{
			Debug.LogError("No Prefab -- cannot load piece " + setpieceIndex);
			return null;
		}
		return this.setpieceInfos[setpieceIndex];
	}

	/// <summary>
	/// Builds an index array, swaps each position with a random one, then walks the infos in that
	/// order. It returns the first type that fits the requested category, the exit direction, and
	/// the x, entrance-count and setpiece-count conditions. If nothing fits, it warns and returns
	/// None.
	/// </summary>
	public SetpieceType GetConnectableType(Direction exitDirection, float x, SetpieceType type, int entrancesCount, int setpieceCount)
	{
		int index = UnityEngine.Random.Range(0, this.setpieceInfos.Length);
		int[] order = new int[this.setpieceInfos.Length];
		for (int i = 0; i < this.setpieceInfos.Length; i++)
		{
			order[i] = i;
		}
		for (int j = 0; j < this.setpieceInfos.Length; j++)
		{
			int swapIndex = UnityEngine.Random.Range(0, order.Length);
			int swapped = order[swapIndex];
			order[swapIndex] = order[j];
			order[j] = swapped;
		}
		for (int k = 0; k < this.setpieceInfos.Length; k++)
		{
			index = order[k];
			if (this.setpieceInfos[index] != null)
			{
				switch (type)
				{
				// For Start the exit direction is ignored; any of the three start variants
				// qualifies.
				case SetpieceType.Start:
					if (this.setpieceInfos[index].type == SetpieceType.StartUp)
					{
						return SetpieceType.StartUp;
					}
					if (this.setpieceInfos[index].type == SetpieceType.StartLeft)
					{
						return SetpieceType.StartLeft;
					}
					if (this.setpieceInfos[index].type == SetpieceType.StartRight)
					{
						return SetpieceType.StartRight;
					}
					break;
				case SetpieceType.TJunction:
					switch (exitDirection)
					{
					case Direction.Right:
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionDown)
						{
							return SetpieceType.TJunctionDown;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionLeft)
						{
							return SetpieceType.TJunctionLeft;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionUp)
						{
							return SetpieceType.TJunctionUp;
						}
						break;
					case Direction.Left:
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionDown)
						{
							return SetpieceType.TJunctionDown;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionRight)
						{
							return SetpieceType.TJunctionRight;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionUp)
						{
							return SetpieceType.TJunctionUp;
						}
						break;
					// A downward exit accepts only the right-facing T junction.
					case Direction.Down:
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionRight)
						{
							return SetpieceType.TJunctionRight;
						}
						break;
					// Covers Up and any other direction.
					default:
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionDown)
						{
							return SetpieceType.TJunctionDown;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionRight)
						{
							return SetpieceType.TJunctionRight;
						}
						if (this.setpieceInfos[index].type == SetpieceType.TJunctionLeft)
						{
							return SetpieceType.TJunctionLeft;
						}
						break;
					}
					break;
				case SetpieceType.Straight:
					switch (exitDirection)
					{
					case Direction.Right:
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalRight)
						{
							return SetpieceType.RoomHorizontalRight;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontal)
						{
							return SetpieceType.RoomHorizontal;
						}
						if (this.setpieceInfos[index].type == SetpieceType.LBendUpAndLeft)
						{
							return SetpieceType.LBendUpAndLeft;
						}
						break;
					case Direction.Left:
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalLeft)
						{
							return SetpieceType.RoomHorizontalLeft;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontal)
						{
							return SetpieceType.RoomHorizontal;
						}
						if (this.setpieceInfos[index].type == SetpieceType.LBendUpAndRight)
						{
							return SetpieceType.LBendUpAndRight;
						}
						break;
					// The 300 threshold on x picks the bend direction. At exactly x = 300 neither
					// bend matches, so this branch yields nothing.
					case Direction.Down:
						if (this.setpieceInfos[index].type == SetpieceType.LBendUpAndRight && x > 300f)
						{
							return SetpieceType.LBendUpAndRight;
						}
						if (this.setpieceInfos[index].type == SetpieceType.LBendUpAndLeft && x < 300f)
						{
							return SetpieceType.LBendUpAndLeft;
						}
						break;
					default:
						if (this.setpieceInfos[index].type == SetpieceType.RoomVertical)
						{
							return SetpieceType.RoomVertical;
						}
						if (this.setpieceInfos[index].type == SetpieceType.LBendDownAndRight)
						{
							// Fewer than two setpieces so far allows either down bend regardless
							// of x.
							if (x > 300f || setpieceCount < 2)
							{
								return SetpieceType.LBendDownAndRight;
							}
						}
						if (this.setpieceInfos[index].type == SetpieceType.LBendDownAndLeft)
						{
							if (x < 300f || setpieceCount < 2)
							{
								return SetpieceType.LBendDownAndLeft;
							}
						}
						break;
					}
					break;
				// One entrance or fewer selects the plain shopkeeper piece for the axis; more
				// selects the shopkeeper room variant for that side.
				case SetpieceType.ShopKeeper:
					switch (exitDirection)
					{
					case Direction.Right:
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperHorizontal && entrancesCount <= 1)
						{
							return SetpieceType.ShopKeeperHorizontal;
						}
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperRoomLeft && entrancesCount > 1)
						{
							return SetpieceType.ShopKeeperRoomLeft;
						}
						break;
					case Direction.Left:
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperHorizontal && entrancesCount <= 1)
						{
							return SetpieceType.ShopKeeperHorizontal;
						}
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperRoomRight && entrancesCount > 1)
						{
							return SetpieceType.ShopKeeperRoomRight;
						}
						break;
					case Direction.Down:
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperVertical && entrancesCount <= 1)
						{
							return SetpieceType.ShopKeeperVertical;
						}
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperRoomUp && entrancesCount > 1)
						{
							return SetpieceType.ShopKeeperRoomUp;
						}
						break;
					default:
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperVertical && entrancesCount <= 1)
						{
							return SetpieceType.ShopKeeperVertical;
						}
						if (this.setpieceInfos[index].type == SetpieceType.ShopKeeperRoomDown && entrancesCount > 1)
						{
							return SetpieceType.ShopKeeperRoomDown;
						}
						break;
					}
					break;
				// More than one entrance selects a dead end; one or fewer selects a boss room for
				// the axis.
				case SetpieceType.Boss:
					switch (exitDirection)
					{
					case Direction.Right:
						if (this.setpieceInfos[index].type == SetpieceType.DeadEndLeft && entrancesCount > 1)
						{
							return SetpieceType.DeadEndLeft;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalBoss && entrancesCount <= 1)
						{
							return SetpieceType.RoomHorizontalBoss;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalBossRight && entrancesCount <= 1)
						{
							return SetpieceType.RoomHorizontalBossRight;
						}
						break;
					case Direction.Left:
						if (this.setpieceInfos[index].type == SetpieceType.DeadEndRight && entrancesCount > 1)
						{
							return SetpieceType.DeadEndRight;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalBoss && entrancesCount <= 1)
						{
							return SetpieceType.RoomHorizontalBoss;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomHorizontalBossLeft && entrancesCount <= 1)
						{
							return SetpieceType.RoomHorizontalBossLeft;
						}
						break;
					case Direction.Down:
						if (this.setpieceInfos[index].type == SetpieceType.DeadEndDown && entrancesCount > 1)
						{
							return SetpieceType.DeadEndDown;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomVerticalBossDown && entrancesCount <= 1)
						{
							return SetpieceType.RoomVerticalBossDown;
						}
						break;
					default:
						if (this.setpieceInfos[index].type == SetpieceType.DeadEndUp && entrancesCount > 1)
						{
							return SetpieceType.DeadEndUp;
						}
						if (this.setpieceInfos[index].type == SetpieceType.RoomVerticalBoss && entrancesCount <= 1)
						{
							return SetpieceType.RoomVerticalBoss;
						}
						break;
					}
					break;
				}
			}
		}
		Debug.LogWarning("Could not find piece " + type + " for direction " + exitDirection + " with entrancesCount " + entrancesCount);
		return SetpieceType.None;
	}

	/// <summary>
	/// A setpiece already in the array is left as is. Otherwise the array is rebuilt without its
	/// null slots and the new piece is appended. Dropping nulls can shift entries away from the
	/// setpieceIndex values stamped in Awake.
	/// </summary>
	public void AddSetPiece(LevelSetpiece setpiece)
	{
		if (setpiece != null)
		{
			for (int i = 0; i < this.setpieces.Length; i++)
			{
				if (this.setpieces[i] == setpiece)
				{
					this.setpieces[i] = setpiece;
					return;
				}
			}
			List<LevelSetpiece> pieces = new List<LevelSetpiece>();
			for (int j = 0; j < this.setpieces.Length; j++)
			{
				if (this.setpieces[j] != null)
				{
					pieces.Add(this.setpieces[j]);
				}
			}
			pieces.Add(setpiece);
			this.setpieces = pieces.ToArray();
		}
	}

	/// <summary>
	/// Replaces the info list with one entry for each object that is not a GameObject and whose
	/// name contains "Setpiece_". Types already known by name are kept, and new names get Error. If
	/// nothing matches, the existing list is kept.
	/// </summary>
	public void AquireAllSelectedScenes(UnityEngine.Object[] objs)
	{
		List<SetpieceInfo> newInfos = new List<SetpieceInfo>();
		for (int i = 0; i < objs.Length; i++)
		{
			GameObject asGameObject = objs[i] as GameObject;
			if (asGameObject == null && objs[i].name.Contains("Setpiece_"))
			{
				SetpieceType knownType = this.GetSetpieceInfoInInfo(objs[i].name);
				newInfos.Add(new SetpieceInfo(objs[i].name, knownType));
			}
		}
		if (newInfos.Count > 0)
		{
			this.setpieceInfos = newInfos.ToArray();
		}
	}

	/// <summary>
	/// Keeps the existing infos in order and appends only names not already listed, with types
	/// looked up the same way.
	/// </summary>
	public void AddAllSelectedScenes(UnityEngine.Object[] objs)
	{
		List<SetpieceInfo> newInfos = new List<SetpieceInfo>();
		for (int i = 0; i < this.setpieceInfos.Length; i++)
		{
			newInfos.Add(this.setpieceInfos[i]);
		}
		for (int j = 0; j < objs.Length; j++)
		{
			GameObject asGameObject = objs[j] as GameObject;
			if (asGameObject == null && objs[j].name.Contains("Setpiece_") && !this.AllreadyHasInfo(objs[j].name))
			{
				SetpieceType knownType = this.GetSetpieceInfoInInfo(objs[j].name);
				newInfos.Add(new SetpieceInfo(objs[j].name, knownType));
			}
		}
		if (newInfos.Count > 0)
		{
			this.setpieceInfos = newInfos.ToArray();
		}
	}

	/// <summary>
	/// Linear search by exact name; the first match wins, and Error means the name is unknown.
	/// </summary>
	protected SetpieceType GetSetpieceInfoInInfo(string n)
	{
		for (int i = 0; i < this.setpieceInfos.Length; i++)
		{
			if (this.setpieceInfos[i].name == n)
			{
				return this.setpieceInfos[i].type;
			}
		}
		return SetpieceType.Error;
	}

	protected bool AllreadyHasInfo(string n)
	{
		for (int i = 0; i < this.setpieceInfos.Length; i++)
		{
			if (this.setpieceInfos[i].name == n)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears every slot before dropping the arrays, then destroys both the component and its
	/// GameObject; Unity carries out both destroys at the end of the frame.
	/// </summary>
	public void DestroySelf()
	{
		if (this.setpieces != null)
		{
			for (int i = 0; i < this.setpieces.Length; i++)
			{
				this.setpieces[i] = null;
			}
		}
		this.setpieces = null;
		if (this.setpieceInfos != null)
		{
			for (int j = 0; j < this.setpieceInfos.Length; j++)
			{
				this.setpieceInfos[j] = null;
			}
		}
		this.setpieceInfos = null;
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(this.gameObject);
	}
}

[Serializable]
public class SetpieceInfo
{
	public string name;

	public SetpieceType type;

	/// <summary>
	/// Stays -1 until LevelSetpiecesManager.Awake stamps the info's array position.
	/// </summary>
	[HideInInspector]
	public int setpieceIndex = -1;

	/// <summary>
	/// Empty name and None type, as used for a fresh inspector entry.
	/// </summary>
	public SetpieceInfo()
	{
		this.name = string.Empty;
		this.type = SetpieceType.None;
	}

	public SetpieceInfo(string n, SetpieceType t)
	{
		this.name = n;
		this.type = t;
	}
}

[AddComponentMenu("Level Generation/Level Segment")]
public class LevelSegment : MonoBehaviour
{
	public int rowsSpan = 1;

	public int collumnsSpan = 1;

	public int rowX = -1;

	public int collumnZ = -1;

	public bool isLevelEntrance;

	public bool isLevelEntrancePrimary = true;

	public Direction levelEntranceAlignment = Direction.Up;

	public bool isSplitEntrance;

	public bool isSpecialSegment;

	private LevelSegmentManager segmentManager;

	/// <summary>
	/// These nine properties describe the centre tile and its eight neighbours, and all nine go to
	/// LevelGenerator.WobbleMesh.
	/// </summary>
	public TileProperty upperLeftTile = TileProperty.Walkable;

	public TileProperty upperTile = TileProperty.Walkable;

	public TileProperty upperRightTile = TileProperty.Walkable;

	public TileProperty leftTile = TileProperty.Walkable;

	public TileProperty centreTile = TileProperty.Walkable;

	public TileProperty rightTile = TileProperty.Walkable;

	public TileProperty lowerLeftTile = TileProperty.Walkable;

	public TileProperty lowerTile = TileProperty.Walkable;

	public TileProperty lowerRightTile = TileProperty.Walkable;

	public LevelType levelType;

	public bool isClone;

	public LevelSetpiece setpieceParent;

	public int variationCentre;

	public int variationUpper;

	public int variationLower;

	public int variationLeft;

	public int variationRight;

	public bool assignedToList;

	public Direction assignmentDirection;

	/// <summary>
	/// Another name for centreTile.
	/// </summary>
	public TileProperty tileType
	{
		get
		{
			return this.centreTile;
		}
		set
		{
			this.centreTile = value;
		}
	}

	/// <summary>
	/// The larger span, so 2 rows by 3 columns gives 3.
	/// </summary>
	public int GetSegmentSize()
	{
		return Mathf.Max(this.rowsSpan, this.collumnsSpan);
	}

	public LevelSegmentManager GetSegmentManager()
	{
		return this.segmentManager;
	}

	public void SetSegmentManager(LevelSegmentManager sManager)
	{
		this.segmentManager = sManager;
	}

	/// <summary>
	/// Sets up the math lookup tables, then switches to the map's water material if a map exists.
	/// Reading meshFilter.mesh gives this object its own mesh instance, so the wobble does not
	/// change the shared asset.
	/// </summary>
	public void WobbleMesh()
	{
		Math.SetupLookupTables();
		Map map = SingletonLoader.GetMap();
		if (map != null)
		{
			this.renderer.sharedMaterial = map.GetWaterMaterial();
		}
		MeshFilter meshFilter = (MeshFilter)this.GetComponent(typeof(MeshFilter));
		Mesh mesh = meshFilter.mesh;
		LevelGenerator.WobbleMesh(ref mesh, this.transform, this.transform.position, this.upperLeftTile, this.upperTile, this.upperRightTile, this.leftTile, this.centreTile, this.rightTile, this.lowerLeftTile, this.lowerTile, this.lowerRightTile);
	}
}

[AddComponentMenu("Level Generation/Lava Ball")]
public class LevelLavaBall : MonoBehaviour
{
	protected Map map;

	protected EffectsController effectsController;

	/// <summary>
	/// Height starts at -5, below both splash heights used in Update.
	/// </summary>
	protected float y = -5f;

	/// <summary>
	/// Vertical speed; gravity removes 45 per second of frame time.
	/// </summary>
	protected float yI;

	protected float effectsRate = 0.0667f;

	protected float effectsCounter;

	protected float x;

	protected float z;

	/// <summary>
	/// Seconds until the next jump attempt.
	/// </summary>
	protected float asleepCounter = 4f;

	protected float originalX;

	protected float originalZ;

	protected bool jumping;

	protected float t = 0.033000f;

	protected bool destroyed;

	/// <summary>
	/// Needs both the hero and the effects controller; otherwise the whole object hierarchy is
	/// deactivated, and Update never runs without a map.
	/// </summary>
	private void Start()
	{
		this.effectsController = SingletonLoader.GetEffectsController();
		Hero hero = SingletonLoader.GetHero();
		if (hero != null && this.effectsController != null)
		{
			this.map = SingletonLoader.GetMap();
			this.z = this.transform.position.z;
			this.x = this.transform.position.x;
			// The first wait is between 3 and 9 seconds.
			this.asleepCounter = 3f + UnityEngine.Random.value * 6f;
			this.transform.position = new Vector3(this.x, this.y, this.z);
			this.jumping = false;
			this.originalX = this.x;
			this.originalZ = this.z;
		}
		else
		{
			this.gameObject.SetActiveRecursively(false);
		}
	}

	private void Update()
	{
		if (this.asleepCounter <= 0f)
		{
			// The timer resets to 6–13 s whether or not a jump starts. A jump (rise 0.6 s to y
			// 3.1, fall to -4.2 in about 0.57 s) lasts about 1.2 s, so it ends well before the
			// next attempt.
			this.asleepCounter = 6f + UnityEngine.Random.value * 7f;
			if (this.map.IsEnemyVisible(this.x, this.z))
			{
				this.jumping = true;
				this.yI = 27f;
				this.y = -5f;
				// The landing point lies within ±2 of the spawn position on each axis, then the
				// map moves it onto water with a margin of 0.55.
				float landingX = this.originalX + UnityEngine.Random.value * 4f - 2f;
				float landingZ = this.originalZ + UnityEngine.Random.value * 4f - 2f;
				this.map.ConstrainPointToWater(ref landingX, ref landingZ, 0.55f);
				this.x = landingX;
				this.z = landingZ;
			}
		}
		else
		{
			this.asleepCounter -= Time.deltaTime;
		}
		if (this.jumping)
		{
			// The frame step is capped so one long frame cannot move the ball more than 0.0667 s
			// worth.
			this.t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
			this.transform.Rotate(34f * this.t, 93f * this.t, 6f * this.t);
			if (this.yI > 0f)
			{
				this.yI -= 45f * this.t;
				// Rising phase: the splash and spray fire once, on the frame y first reaches -3.4.
				if (this.y < -3.4f)
				{
					this.y += this.yI * this.t;
					if (this.y >= -3.4f)
					{
						this.effectsController.MakeSplash(this.x, -2.94f, this.z, 0.5f, this.map.waterColor);
						this.effectsController.MakeSlimeParticlesSpray(this.x, -3f, this.z, 1f, Vector3.up * 9f, 13, this.map.waterSprayColor);
					}
				}
				else
				{
					this.y += this.yI * this.t;
				}
			}
			else
			{
				this.yI -= 45f * this.t;
				// Falling phase: a single splash on the frame y drops to -2.6, then the jump ends
				// once y goes below -4.2.
				if (this.y > -2.6f)
				{
					this.y += this.yI * this.t;
					if (this.y <= -2.6f)
					{
						this.effectsController.MakeSplash(this.x, -2.94f, this.z, 0.5f, this.map.waterColor);
					}
				}
				else
				{
					this.y += this.yI * this.t;
					if (this.y < -4.2f)
					{
						this.jumping = false;
					}
				}
			}
			this.effectsCounter += this.t;
			if (this.effectsCounter >= this.effectsRate)
			{
				// Subtracting the rate keeps the leftover time. With the step capped at the same
				// rate, at most one fire particle spawns per frame.
				this.effectsCounter -= this.effectsRate;
				this.effectsController.SpawnFireParticle(this.transform.position, 2);
			}
			this.transform.position = new Vector3(this.x, this.y, this.z);
		}
	}

	/// <summary>
	/// Safe to call more than once. It drops the references and disables the component so Update
	/// stops, but leaves the GameObject in place.
	/// </summary>
	public void DestroySelf()
	{
		if (!this.destroyed)
		{
			this.destroyed = true;
			this.effectsController = null;
			this.map = null;
			this.enabled = false;
		}
	}
}
