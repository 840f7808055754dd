/*
 * A Unity component, also run in the editor, that manages one hand-built room assembled from child
 * objects: tile segments on a 3-unit grid, usable objects, swarm markers and decoration. In the
 * editor, SnapSegments snaps the segments, measures the room's row and column bounds, builds a
 * tile grid that gives each plain segment its eight neighbour tiles, sorts swarm markers, sets
 * render layers and static flags, and calls CalculateEntrances to record the entrance segments and
 * classify the room's SetpieceType. ResetPieces and RandomizeSegment then swap segments for ones
 * from the scene's LevelSegmentManager that fit those neighbours. During generation, Place
 * positions the room, optionally aligned to another room's entrance, and PlaceSegments writes its
 * tiles into the Map, reports its open entrances and restarts its usables. CreateSwarms and the
 * query methods turn swarm markers into Director swarms and spawn or patrol points, and
 * DestroySelf tears the whole room down once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Level Generation/Level Setpiece")]
[ExecuteInEditMode]
public class LevelSetpiece : MonoBehaviour
{
	/// <summary>
	/// Chooses which segment family LevelSegmentManager returns in ResetPieces and
	/// RandomizeSegment; Crypt also makes ResetPieces reroll centre variations 0 and 1.
	/// </summary>
	public LevelType levelType = LevelType.Crypt;
	public int setpieceIndex = -1;
	/// <summary>
	/// Room shape computed by CalculateEntrances from which entrance sides exist, refined by boss,
	/// spike-trap, shopkeeper, start and exit markers; it stays Error when no branch matches.
	/// </summary>
	public SetpieceType type;

	/// <summary>
	/// Working list of direct-child segments, rebuilt by every SnapSegments call; DestroySelf
	/// destroys each entry and then sets the list to null.
	/// </summary>
	List<LevelSegment> segments;
	/// <summary>
	/// Markers without tenticleEntrance go in the first list and tenticle markers in the second;
	/// SnapSegments keeps the boss marker out of both, while CheckSwarmPositions does not separate
	/// it.
	/// </summary>
	List<LevelSwarmMarker> swarmMarkers;
	List<LevelSwarmMarker> swarmMarkersTenticles;

	/// <summary>
	/// Array snapshots of the two marker lists. Every spawn, patrol and swarm query reads these
	/// rather than the lists, so they only reflect markers present at the last SnapSegments or
	/// CheckSwarmPositions call.
	/// </summary>
	public LevelSwarmMarker[] swarmMarkersActual;
	public LevelSwarmMarker[] swarmMarkersTenticlesActual;

	/// <summary>
	/// Set only by CheckSwarmPositions, not by SnapSegments, and passed unchanged to every
	/// Director.AddSwarm call in CreateSwarms.
	/// </summary>
	public bool hasTenticleSwarmMarkers = false;
	/// <summary>
	/// Boss marker found by SnapSegments; if more than one exists, the last child wins. Its
	/// presence alone makes IsBossSetpiece true, selects boss room types and adds potion chances to
	/// usables.
	/// </summary>
	public LevelSwarmMarker bossSwarmMaker;

	/// <summary>
	/// Filled by CalculateEntrances from segments with isLevelEntrance: the first segment aligned
	/// in a direction takes the plain slot and every later one overwrites the matching 2 slot.
	/// </summary>
	public LevelSegment entranceTop;//rows 2, collumn 1
	public LevelSegment entranceTop2;//rows 2, collumn 1

	public LevelSegment entranceBottom;//rows 2, collumn 1
	public LevelSegment entranceBottom2;//rows 2, collumn 1

	public LevelSegment entranceLeft;//rows 1, collumn 2
	public LevelSegment entranceLeft2;//rows 1, collumn 2

	public LevelSegment entranceRight;//rows 1, collumn 2
	public LevelSegment entranceRight2;//rows 1, collumn 2

	/// <summary>
	/// Entrance segment whose alignment is none of the four directions; with several such segments
	/// the last child wins.
	/// </summary>
	public LevelSegment entranceTeleport;

	/// <summary>
	/// Each usable restarted during placement is added here so DestroySelf can destroy it with the
	/// room; Awake creates the list.
	/// </summary>
	protected List<UsableObject> usablesInstantiated;

	/// <summary>
	/// Size of the bounding box of all direct children in 3-unit cells, computed as max - min + 1;
	/// rows run along world x and columns along world z.
	/// </summary>
	public int rows;
	public int collumns;

	/// <summary>
	/// Cell extremes found by SnapSegments, which seeds them with 10000 and -10000 so the first
	/// child replaces both; a segment's rowX - minRow and collumnZ - minCollumn give its index in
	/// the tile grid.
	/// </summary>
	public int minRow;
	public int minCollumn;
	public int maxRow;
	public int maxCollumn;

	/// <summary>
	/// Both flags are cleared at the start of ResetPieces and RandomizeSegment respectively.
	/// </summary>
	public bool resetNextEditorUpdate = false;
	public bool randomizeSegmentNextEditorUpdate = false;
	public LevelSegment randomizeSegment;

	/// <summary>
	/// Filled by AddRandomSegment, which creates the list on first use; ClearRandomSegments
	/// requires it to exist already.
	/// </summary>
	public List<LevelSegment> randomizeSegments;

	/// <summary>
	/// Makes DestroySelf run its teardown only once.
	/// </summary>
	protected bool destroyed = false;

	/// <summary>
	/// Caches written by SnapSegments: PlaceSegments takes its fast path only while levelSegments
	/// is non-empty, and CombineStaticObjects uses staticObjects when it has entries.
	/// </summary>
	public LevelSegment[] levelSegments;
	public UsableObject[] usableObjects;
	public GameObject[] staticObjects;

	/// <summary>
	/// Also runs in the editor because of ExecuteInEditMode. Nulling the three caches means a
	/// freshly awoken instance has no cached layout, so PlaceSegments walks the children itself and
	/// CombineStaticObjects rescans until SnapSegments runs again.
	/// </summary>
	void Awake()
	{
		segments = new List<LevelSegment>();
		swarmMarkers = new List<LevelSwarmMarker>();
		usablesInstantiated = new List<UsableObject>();

		levelSegments = null;
		usableObjects = null;
		staticObjects = null;
	}

	public void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}
	}

	/// <summary>
	/// Returns the x and z of the first marker flagged swarmCentre, truncated toward zero by the
	/// int cast (x = -2.7 gives -2), or else the setpiece's own position. CreateSwarms clears
	/// swarmCentre on the non-boss markers it uses, so after it runs this usually falls back to the
	/// transform.
	/// </summary>
	public Point GetCentre()
	{
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmCentre)
				{
					return new Point((int)swarmMarkersActual[cnt].transform.position.x, (int)swarmMarkersActual[cnt].transform.position.z);
				}
			}

		}
		return new Point((int)transform.position.x, (int)transform.position.z);
	}

	/// <summary>
	/// Gathers points from every entrance marker that is neither chasm nor wall. Null entries are
	/// skipped, a null array gives an empty list, and one marker may add several points.
	/// </summary>
	public List<Point> GetAllSpawnPositions()
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmEntrance == true
					&& swarmMarkersActual[cnt].IsChasm() == false && swarmMarkersActual[cnt].IsWall() == false)
				{
					newList.AddRange(swarmMarkersActual[cnt].GetSpawnPositions());
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Same filter as above, plus a distance test on the marker's own position: each axis must be
	/// within range and the sum of both offsets under 1.7 × range, which trims the square's
	/// corners. With range 10, offsets (9, 9) sum to 18 and fail against 17, while (9, 7) pass.
	/// </summary>
	public List<Point> GetAllSpawnPositions(Point centre, int range)
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmEntrance == true
					&& swarmMarkersActual[cnt].IsChasm() == false && swarmMarkersActual[cnt].IsWall() == false)
				{
					if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.x - centre.x) < range)
					{
						if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.z - centre.z) < range)
						{
							if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.z - centre.z) + Mathf.Abs(swarmMarkersActual[cnt].transform.position.x - centre.x) < range * 1.7f)
							{
								newList.AddRange(swarmMarkersActual[cnt].GetSpawnPositions());
							}
						}
					}
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Adds exactly one patrol point per qualifying marker, unlike the spawn queries, which add a
	/// marker's whole point list.
	/// </summary>
	public List<Point> GetAllPatrolPositions()
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmPatrolPoint == true
					&& swarmMarkersActual[cnt].IsChasm() == false && swarmMarkersActual[cnt].IsWall() == false)
				{
					newList.Add(swarmMarkersActual[cnt].GetPatrolPosition());
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Uses only the square test, without the 1.7 × range sum. With range 5, offsets (4.5, 4.5) are
	/// kept here, but the spawn query would drop them because 9 is not under 8.5.
	/// </summary>
	public List<Point> GetAllPatrolPositions(Point centre, int range)
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmPatrolPoint == true
					&& swarmMarkersActual[cnt].IsChasm() == false && swarmMarkersActual[cnt].IsWall() == false)
				{
					if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.x - centre.x) < range)
					{
						if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.z - centre.z) < range)
						{
							newList.Add(swarmMarkersActual[cnt].GetPatrolPosition());
						}
					}
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Takes every non-null marker that is chasm or wall, whether or not it is flagged as a swarm
	/// entrance.
	/// </summary>
	public List<Point> GetAllChasmSpawnPositions()
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null)
				{
					if (swarmMarkersActual[cnt].IsChasm() == true || swarmMarkersActual[cnt].IsWall() == true)
					{
						newList.AddRange(swarmMarkersActual[cnt].GetSpawnPositions());
					}
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Applies the same square and 1.7 × range diagonal test as the entrance-marker overload.
	/// </summary>
	public List<Point> GetAllChasmSpawnPositions(Point centre, int range)
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null)
				{
					if (swarmMarkersActual[cnt].IsChasm() == true || swarmMarkersActual[cnt].IsWall() == true)
					{
						if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.x - centre.x) < range)
						{
							if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.z - centre.z) < range)
							{
								if (Mathf.Abs(swarmMarkersActual[cnt].transform.position.z - centre.z) + Mathf.Abs(swarmMarkersActual[cnt].transform.position.x - centre.x) < range * 1.7f) {

									newList.AddRange(swarmMarkersActual[cnt].GetSpawnPositions());
								}
							}
						}
					}
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Expects every entry in the tenticle array to be non-null, since entries are read without a
	/// null check.
	/// </summary>
	public List<Point> GetAllTenticleSpawnPositions()
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersTenticlesActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersTenticlesActual.Length; cnt++)
			{
				newList.AddRange(swarmMarkersTenticlesActual[cnt].GetSpawnPositions());
			}
		}
		return newList;
	}

	/// <summary>
	/// Applies only the square range test, with each axis offset under range.
	/// </summary>
	public List<Point> GetAllTenticleSpawnPositions(Point centre, int range)
	{
		List<Point> newList = new List<Point>();
		if (swarmMarkersTenticlesActual != null)
		{
			for (int cnt = 0; cnt < swarmMarkersTenticlesActual.Length; cnt++)
			{
				if (Mathf.Abs(swarmMarkersTenticlesActual[cnt].transform.position.x - centre.x) < range)
				{
					if (Mathf.Abs(swarmMarkersTenticlesActual[cnt].transform.position.z - centre.z) < range)
					{
						newList.AddRange(swarmMarkersTenticlesActual[cnt].GetSpawnPositions());
					}
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// Rebuilds both marker lists and arrays from the direct children without touching segments,
	/// entrances or bounds. It is the only code that sets hasTenticleSwarmMarkers. Boss markers are
	/// not split off here, so a non-tenticle boss marker lands in swarmMarkersActual, where
	/// CreateSwarms skips it because its boss flag is set.
	/// </summary>
	public void CheckSwarmPositions()
	{
		if (swarmMarkers == null)
		{
			swarmMarkers = new List<LevelSwarmMarker>();
		}
		else
		{
			swarmMarkers.Clear();
		}

		if (swarmMarkersTenticles == null)
		{
			swarmMarkersTenticles = new List<LevelSwarmMarker>();
		}
		else
		{
			swarmMarkersTenticles.Clear();
		}
		hasTenticleSwarmMarkers = false;
		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				LevelSwarmMarker swarmMarker = child.GetComponent(typeof(LevelSwarmMarker)) as LevelSwarmMarker;
				if (swarmMarker != null)
				{
					if (swarmMarker.tenticleEntrance)
					{
						hasTenticleSwarmMarkers = true;
						swarmMarkersTenticles.Add(swarmMarker);
					}
					else
					{
						swarmMarkers.Add(swarmMarker);
					}
				}
			}
		}

		
		swarmMarkersTenticlesActual = swarmMarkersTenticles.ToArray();
		swarmMarkersActual = swarmMarkers.ToArray();
	}

	/// <summary>
	/// Editor rebuild of all derived data, done as ordered passes over the direct children. The
	/// first pass snaps children, sorts markers and measures bounds; the next passes build the tile
	/// grid, remove overlapping plain segments, and store each plain segment's eight neighbour
	/// tiles. The last passes collect usables, set layers and static flags, and cache static
	/// objects. Layers come from names, so the project needs Ground and NoLights layers.
	/// </summary>
	public void SnapSegments()
	{
		LayerMask groundLayer = LayerMask.NameToLayer("Ground");
		LayerMask noLightsLayer = LayerMask.NameToLayer("NoLights");
		if (segments == null)
		{
			segments = new List<LevelSegment>();
		}
		segments.Clear();

		if (swarmMarkers == null)
		{
			swarmMarkers = new List<LevelSwarmMarker>();
		}
		else
		{
			swarmMarkers.Clear();
		}

		if (swarmMarkersTenticles == null)
		{
			swarmMarkersTenticles = new List<LevelSwarmMarker>();
		}
		else
		{
			swarmMarkersTenticles.Clear();
		}

		// Sentinel extremes; any real child cell replaces them on the first comparison.
		minRow = 10000;
		maxRow = -10000;
		minCollumn = 10000;
		maxCollumn = -10000;

		// CalculateEntrances, called after this loop, clears and refills all entrance slots, so
		// its result replaces whatever this loop assigns.
		entranceTop = null;
		entranceBottom = null;
		entranceLeft = null;
		entranceRight = null;

		entranceTeleport = null;

		bossSwarmMaker = null;

		float horizontalOffset = 1.5f;
		float verticalOffset = 1.5f;

		levelSegments = new LevelSegment[0];
		usableObjects = new UsableObject[0];

		List<UsableObject> newUsableObjectList = new List<UsableObject>();

		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				LevelSegment childSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
				if (childSegment != null)
				{
					// Odd spans are centred on a cell middle (offset 1.5) and even spans on a cell
					// edge (offset 0); rowsSpan drives x and collumnsSpan drives z.
					if (childSegment.rowsSpan % 2 == 0)
					{
						horizontalOffset = 0;
					}
					else
					{
						horizontalOffset = 1.5f;
					}

					if (childSegment.collumnsSpan % 2 == 0)
					{
						verticalOffset = 0;
					}
					else
					{
						verticalOffset = 1.5f;
					}

					// Rounds to the nearest multiple of 3 shifted by the offset, with y forced to
					// 0. For a 1-wide span, x = 4.2 gives (4.2 - 1.5) / 3 = 0.9, which rounds to 1
					// and yields x = 4.5; for a 2-wide span, x = 4.2 gives 1.4, which rounds to 1
					// and yields x = 3.
					childSegment.transform.localPosition = new Vector3(Mathf.Round((child.localPosition.x - horizontalOffset) / 3f) * 3f + horizontalOffset,
																0,
																Mathf.Round((child.localPosition.z - verticalOffset) / 3f) * 3f + verticalOffset);

					segments.Add(childSegment);

					if (childSegment.isLevelEntrance)
					{
						Debug.Log("Add Entrance segment "+childSegment.name);
						if (childSegment.levelEntranceAlignment == Direction.Up)
						{
							if (entranceTop == null)
							{
								entranceTop = childSegment;
							}
							else
							{
								entranceTop2 = childSegment;
							}
						}
						else if (childSegment.levelEntranceAlignment == Direction.Down)
						{
							if (entranceBottom == null)
							{
								entranceBottom = childSegment;
							}
							else
							{
								entranceBottom2 = childSegment;
							}
						}
						else if (childSegment.levelEntranceAlignment == Direction.Left)
						{
							if (entranceLeft == null)
							{
								entranceLeft = childSegment;
							}
							else
							{
								entranceLeft2 = childSegment;
							}
						}
						else if (childSegment.levelEntranceAlignment == Direction.Right)
						{
							if (entranceRight == null)
							{
								entranceRight = childSegment;
							}
							else
							{
								entranceRight2 = childSegment;
							}
						}
						else
						{
							entranceTeleport = childSegment;
						}
					}

					// Segments that are also usable objects keep their layer here and are handled
					// in the usable pass. Walkable segments go on Ground and become static two
					// levels down. Any other segment root goes on NoLights, while only its direct
					// children go on Ground.
					if (child.GetComponent(typeof(UsableObject)) == null)
					{
						if (childSegment.centreTile == TileProperty.Walkable)
						{
							childSegment.gameObject.layer = (int)groundLayer;
							childSegment.gameObject.isStatic = true;
							for (int cnt1 = 0; cnt1 < childSegment.transform.childCount; cnt1++)
							{
								childSegment.transform.GetChild(cnt1).gameObject.isStatic = true;
								childSegment.transform.GetChild(cnt1).gameObject.layer = (int)groundLayer;

								for (int cnt2 = 0; cnt2 < childSegment.transform.GetChild(cnt1).childCount; cnt2++)
								{
									childSegment.transform.GetChild(cnt1).GetChild(cnt2).gameObject.isStatic = true;
									childSegment.transform.GetChild(cnt1).GetChild(cnt2).gameObject.layer = (int)groundLayer;
								}
							}
						}
						else
						{
							childSegment.gameObject.layer = (int)noLightsLayer;
							childSegment.gameObject.isStatic = true;
							for (int cnt1 = 0; cnt1 < childSegment.transform.childCount; cnt1++)
							{
								Transform child2 = childSegment.transform.GetChild(cnt1);
								child2.gameObject.isStatic = true;
								child2.gameObject.layer = (int)groundLayer;
							}
						}
					}
				}
				else
				{
					// Non-segment children are checked in turn as a usable, then a LevelObject,
					// then a swarm marker; only the first match is handled. Usables and
					// LevelObjects snap themselves.
					UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
					if (usableObject != null)
					{
						usableObject.SnapPosition();
					}
					else
					{
						LevelObject levelObject = child.GetComponent(typeof(LevelObject)) as LevelObject;
						if (levelObject != null)
						{
							levelObject.SnapPosition();
						}
						else
						{
							LevelSwarmMarker swarmMarker = child.GetComponent(typeof(LevelSwarmMarker)) as LevelSwarmMarker;
							if (swarmMarker != null)
							{
								if (swarmMarker.boss)
								{
									bossSwarmMaker = swarmMarker;
								}
								else if(swarmMarker.tenticleEntrance)
								{
									swarmMarkersTenticles.Add(swarmMarker);
								}
								else
								{
									swarmMarkers.Add(swarmMarker);
								}
							}
						}
					}

				}

				// The +3000 shift keeps the value positive so the int cast floors rather than
				// truncating toward zero. x = 4.5 gives 3004.5 / 3 = 1001.5, truncated to 1001,
				// then row 1; x = -1.5 gives 999.5, truncated to 999, then row -1, where a direct
				// (int)(-0.5) would give 0.
				int rowPosition = (int)((child.localPosition.x + 3000) / 3) - 1000;
				int collumnPosition = (int)((child.localPosition.z + 3000) / 3) - 1000;

				// Every direct child widens the bounds, not only segments, so a marker or prop
				// outside the segments enlarges rows and collumns.
				if (rowPosition < minRow)
				{
					minRow = rowPosition;
				}
				if (rowPosition > maxRow)
				{
					maxRow = rowPosition;
				}
				if (collumnPosition < minCollumn)
				{
					minCollumn = collumnPosition;
				}
				if (collumnPosition > maxCollumn)
				{
					maxCollumn = collumnPosition;
				}

				if (childSegment != null)
				{
					childSegment.rowX = rowPosition;
					childSegment.collumnZ = collumnPosition;
				}
			}
		}

		// CalculateEntrances must run after the child loop because its boss room types read the
		// bossSwarmMaker that loop just found.
		type = SetpieceType.Error;

		CalculateEntrances();

		collumns = maxCollumn - minCollumn + 1;
		rows = maxRow - minRow + 1;

		swarmMarkersActual = swarmMarkers.ToArray();
		swarmMarkersTenticlesActual = swarmMarkersTenticles.ToArray();

		// Every cell starts as Wall, so cells covered by no segment, and neighbours of edge
		// segments, read as Wall.
		TileProperty[,] finalTileProperty = new TileProperty[rows,collumns];
		for (int cnt = 0; cnt < rows; cnt++)
		{
			for (int cnt1 = 0; cnt1 < collumns; cnt1++)
			{
				finalTileProperty[cnt,cnt1] = TileProperty.Wall;
			}
		}

		int rowMod,collumnMod;

		for (int cnt = 0; cnt < segments.Count; cnt++)
		{
			rowMod = segments[cnt].rowX - minRow;
			collumnMod = segments[cnt].collumnZ - minCollumn;

			// A cell still holding Wall counts as free, so only an earlier segment with a non-Wall
			// centre is detected as an overlap. Only plain 1×1, non-entrance, non-special segments
			// are deleted; other overlapping segments are logged and still overwrite the cell.
			if (finalTileProperty[rowMod, collumnMod] != TileProperty.Wall)
			{
				Debug.LogError("Segment Overlap "+segments[cnt].name+"  row "+rowMod+" col "+collumnMod);
				if (segments[cnt].isSpecialSegment == false && segments[cnt].isLevelEntrance == false
					&& segments[cnt].rowsSpan == 1 && segments[cnt].collumnsSpan == 1)
				{
					// Removing the item shifts the list left; cnt-- makes the next iteration visit
					// the segment that moved into this index.
					DestroyImmediate(segments[cnt].gameObject);
					segments.RemoveAt(cnt);
					cnt--;
					continue;
				}
			}

			finalTileProperty[rowMod, collumnMod] = segments[cnt].centreTile;

			// A span of 2 also covers the cell before the anchor, and a span of 3 covers the cells
			// on both sides. Rows use rowMod±1 and columns use collumnMod±1, so the anchor sits at
			// the last cell of an even span.
			if (segments[cnt].rowsSpan == 2)
			{
				finalTileProperty[rowMod - 1, collumnMod] = segments[cnt].centreTile;
			}
			else if (segments[cnt].rowsSpan == 3)
			{
				finalTileProperty[rowMod - 1, collumnMod] = segments[cnt].centreTile;
				finalTileProperty[rowMod + 1, collumnMod] = segments[cnt].centreTile;
			}

			if (segments[cnt].collumnsSpan == 2)
			{
				finalTileProperty[rowMod, collumnMod - 1] = segments[cnt].centreTile;
			}
			else if (segments[cnt].collumnsSpan == 3)
			{
				finalTileProperty[rowMod, collumnMod - 1] = segments[cnt].centreTile;
				finalTileProperty[rowMod, collumnMod + 1] = segments[cnt].centreTile;
			}
		}

		// Second pass, run only after the grid is complete, so each segment sees all others
		// regardless of child order.
		for (int cnt = 0; cnt < segments.Count; cnt++)
		{
			TileProperty newUpperLeftTile = TileProperty.Wall;
			TileProperty newUpperTile = TileProperty.Wall;
			TileProperty newUpperRightTile = TileProperty.Wall;
			TileProperty newRightTile = TileProperty.Wall;
			TileProperty newLowerRightTile = TileProperty.Wall;
			TileProperty newLeftTile = TileProperty.Wall;
			TileProperty newLowerLeftTile = TileProperty.Wall;
			TileProperty newLowerTile = TileProperty.Wall;

			// Only plain 1×1 segments get real neighbours; entrances, special and multi-cell
			// segments keep all eight as Wall. Row +1 is right and column +1 is upper, so
			// lower-right is (row+1, col-1) and upper-left is (row-1, col+1); out-of-grid cells
			// stay Wall.
			if (segments[cnt].isLevelEntrance == false && 
				segments[cnt].rowsSpan == 1 && segments[cnt].collumnsSpan==1 && 
				segments[cnt].isSpecialSegment == false)
			{
				rowMod = segments[cnt].rowX - minRow;
				collumnMod = segments[cnt].collumnZ - minCollumn;

				if (collumnMod-1 >= 0 && collumnMod-1 < finalTileProperty.GetLength(1) && rowMod+1 >= 0 && rowMod+1 < finalTileProperty.GetLength(0))
				{
					newLowerRightTile = finalTileProperty[rowMod + 1, collumnMod - 1];
				}
				if (collumnMod >= 0 && collumnMod < finalTileProperty.GetLength(1) && rowMod + 1 >= 0 && rowMod + 1 < finalTileProperty.GetLength(0))
				{
					newRightTile = finalTileProperty[rowMod + 1, collumnMod];
				}
				if (collumnMod+1 >= 0 && collumnMod+1 < finalTileProperty.GetLength(1) && rowMod + 1 >= 0 && rowMod + 1 < finalTileProperty.GetLength(0))
				{
					newUpperRightTile = finalTileProperty[rowMod + 1, collumnMod + 1];
				}

				if (collumnMod-1 >= 0 && collumnMod-1 < finalTileProperty.GetLength(1) && rowMod >= 0 && rowMod < finalTileProperty.GetLength(0))
				{
					newLowerTile = finalTileProperty[rowMod, collumnMod - 1];
				}
				if (collumnMod-1 >= 0 && collumnMod-1 < finalTileProperty.GetLength(1) && rowMod-1 >= 0 && rowMod-1 < finalTileProperty.GetLength(0))
				{
					newLowerLeftTile = finalTileProperty[rowMod - 1, collumnMod - 1];
				}
				if (collumnMod >= 0 && collumnMod < finalTileProperty.GetLength(1) && rowMod-1 >= 0 && rowMod-1 < finalTileProperty.GetLength(0))
				{
					newLeftTile = finalTileProperty[rowMod - 1, collumnMod];
				}
				if (collumnMod+1 >= 0 && collumnMod+1 < finalTileProperty.GetLength(1) && rowMod-1 >= 0 && rowMod-1 < finalTileProperty.GetLength(0))
				{
					newUpperLeftTile = finalTileProperty[rowMod - 1, collumnMod + 1];
				}
				if (collumnMod+1 >= 0 && collumnMod+1 < finalTileProperty.GetLength(1) && rowMod >= 0 && rowMod < finalTileProperty.GetLength(0))
				{
					newUpperTile = finalTileProperty[rowMod, collumnMod + 1];
				}
			}

			// These are written for every segment, so non-plain ones are stamped with all-Wall
			// neighbours.
			segments[cnt].leftTile = newLeftTile;
			segments[cnt].rightTile = newRightTile;
			segments[cnt].upperTile = newUpperTile;
			segments[cnt].lowerTile = newLowerTile;
			segments[cnt].upperLeftTile = newUpperLeftTile;
			segments[cnt].upperRightTile = newUpperRightTile;
			segments[cnt].lowerRightTile = newLowerRightTile;
			segments[cnt].lowerLeftTile = newLowerLeftTile;
		}

		levelSegments = segments.ToArray();

		// Collects usables that are direct children or one level under a non-usable child. Each
		// goes on Ground and becomes non-static, and its direct children go on Ground.
		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				UsableObject usableObject = child.GetComponent<UsableObject>();
				if (usableObject != null)
				{
					newUsableObjectList.Add(usableObject);
					usableObject.gameObject.layer = (int)groundLayer;
					usableObject.gameObject.isStatic = false;
					if (usableObject.transform.childCount > 0)
					{
						for (int cnt1 = 0; cnt1 < usableObject.transform.childCount; cnt1++)
						{
							usableObject.transform.GetChild(cnt1).gameObject.layer = (int)groundLayer;
						}
					}
				}
				else if (child.transform.childCount > 0)
				{
					for (int cnt1 = 0; cnt1 < child.childCount; cnt1++)
					{
						usableObject = child.GetChild(cnt1).GetComponent<UsableObject>();
						if (usableObject != null)
						{
							usableObject.gameObject.layer = (int)groundLayer;
							usableObject.gameObject.isStatic = false;
							newUsableObjectList.Add(usableObject);
							if (usableObject.transform.childCount > 0)
							{
								for (int cnt2 = 0; cnt2 < usableObject.transform.childCount; cnt2++)
								{
									usableObject.transform.GetChild(cnt2).gameObject.layer = (int)groundLayer;
								}
							}
						}
					}
				}
			}
		}

		usableObjects = newUsableObjectList.ToArray();

		// Final layer pass over non-segment decoration; the branches run in priority order and
		// stop at the first match.
		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				LevelObject levelObject = child.GetComponent(typeof(LevelObject)) as LevelObject;
				// These lookups use GetComponentInChildren, so they also match the child itself or
				// any descendant, while the other lookups check the child only.
				LevelLavaBall lavaBall = child.GetComponentInChildren(typeof(LevelLavaBall)) as LevelLavaBall;
				BoulderTrap boulderTrap = child.GetComponentInChildren(typeof(BoulderTrap)) as BoulderTrap;
				ParticleEmitter childEmitter = child.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
				LevelSegment levelSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
				UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
				TriggerMaker triggerMaker = child.GetComponent(typeof(TriggerMaker)) as TriggerMaker;
				NotificationObject notificationObject = child.GetComponent(typeof(NotificationObject)) as NotificationObject;

				// True when any direct child sits on NoLights; such children, and children already
				// on NoLights, are left out of every branch below.
				bool noLights = false;
				if (child.childCount > 0)
				{
					for (int cnt1 = 0; cnt1 < child.childCount; cnt1++)
					{
						if (child.GetChild(cnt1).gameObject.layer == (int)noLightsLayer)
						{
							noLights = true;
						}
					}
				}

				// particleEmitter is the inherited Component property, so it refers to an emitter
				// on the setpiece's own object, not on this child. Plain rendered props go on
				// Ground and become static three levels down.
				if (particleEmitter == null && levelObject == null && notificationObject == null && triggerMaker == null
					&& boulderTrap == null && lavaBall == null && levelSegment == null
					&& usableObject == null && child.gameObject.layer != (int)noLightsLayer && child.renderer != null && noLights == false)
				{
					child.gameObject.layer = (int)groundLayer;
					MakeChildrenStatic(child);
				}
				else if (usableObject == null && boulderTrap == null && lavaBall == null && notificationObject == null && levelSegment == null
					&& child.gameObject.layer != (int)noLightsLayer && child.renderer != null && noLights == false)
				{
					child.gameObject.layer = (int)groundLayer;
					MakeChildrenStatic(child);
				}
				else if (levelSegment == null && child.gameObject.layer != (int)noLightsLayer && child.renderer != null && noLights == false)
				{
					child.gameObject.layer = (int)groundLayer;
					MakeChildrenSameLayer(child);
				}
				else if (child.gameObject.layer != (int)noLightsLayer && noLights == false)
				{
					child.gameObject.layer = (int)groundLayer;
					MakeChildrenSameLayer(child);
				}

				// Runs after the branches so objects that move or emit are made non-static even
				// where MakeChildrenStatic just marked them static.
				if (particleEmitter != null)
				{
					particleEmitter.gameObject.isStatic = false;
				}
				if (childEmitter != null)
				{
					childEmitter.gameObject.isStatic = false;
				}
				if (boulderTrap != null)
				{
					boulderTrap.gameObject.isStatic = false;
				}
				if (lavaBall != null)
				{
					lavaBall.gameObject.isStatic = false;
				}
			}
		}

		staticObjects = new GameObject[0];
		List<GameObject> staticObjectsList = new List<GameObject>();
		// Caches the static objects now so CombineStaticObjects can skip its own scan.
		LevelGenerator.FindAllStaticChildren(transform, ref staticObjectsList);
		staticObjects = staticObjectsList.ToArray();
	}

	/// <summary>
	/// Snaps each direct child's UsableObject and LevelObject; a child that carries both components
	/// snaps twice.
	/// </summary>
	public void SnapUsableObjects()
	{
		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
				if (usableObject != null)
				{
					usableObject.SnapPosition();
				}
				LevelObject levelObject = child.GetComponent(typeof(LevelObject)) as LevelObject;
				if (levelObject != null)
				{
					levelObject.SnapPosition();
				}
			}
		}
	}

	/// <summary>
	/// Runs the same restart steps as DetachUsableObjects for one cached usable, then tracks it so
	/// DestroySelf can remove it. The layer argument is not applied here; SnapSegments already set
	/// the usable's layers.
	/// </summary>
	protected void DetachUsableObject(UsableObject uO, LayerMask groundLayer, Map map)
	{
		if (uO != null)
		{
			if (IsBossSetpiece() && map != null)
			{
				map.RegisterBossLairDestroyable(uO);
			}

			uO.Restart();

			if (bossSwarmMaker != null)
			{
				uO.AddPotionChance();
			}

			usablesInstantiated.Add(uO);
		}
	}

	/// <summary>
	/// Restarts usables that are direct children or one level under another child, puts them and
	/// their direct children on Ground, and tracks them for DestroySelf. Only direct-child usables
	/// are registered with the map as boss-lair destroyables.
	/// </summary>
	public void DetachUsableObjects()
	{
		LayerMask groundLayer = LayerMask.NameToLayer("Ground");
		
		Map map = SingletonLoader.GetMap();

		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);

			UsableObject uO = child.GetComponent(typeof(UsableObject)) as UsableObject;
			if (uO != null)
			{
				if (uO.transform.childCount > 0)
				{
					for (int cnt1 = 0; cnt1 < uO.transform.childCount; cnt1++)
					{
						uO.transform.GetChild(cnt1).gameObject.layer = (int)groundLayer;
					}
				}

				if (IsBossSetpiece() && map != null)
				{
					map.RegisterBossLairDestroyable(uO);
				}

				uO.Restart();

				if (bossSwarmMaker != null)
				{
					uO.AddPotionChance();
				}

				uO.gameObject.layer = (int)groundLayer;
				usablesInstantiated.Add(uO);
			}
			else
			{
				if (child.transform.childCount > 0)
				{
					for (int cnt1 = 0; cnt1 < child.childCount; cnt1++)
					{
						UsableObject uO1 = child.GetChild(cnt1).GetComponent(typeof(UsableObject)) as UsableObject;
						if (uO1 != null)
						{
							if (uO1.transform.childCount > 0)
							{
								for (int cnt2 = 0; cnt2 < uO1.transform.childCount; cnt2++)
								{
									uO1.transform.GetChild(cnt2).gameObject.layer = (int)groundLayer;
								}
							}
							uO1.Restart();

							if (bossSwarmMaker != null)
							{
								uO1.AddPotionChance();
							}

							uO1.gameObject.layer = (int)groundLayer;
							usablesInstantiated.Add(uO1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the room with its local origin at grid cell (row, collumn), 3 world units per cell.
	/// </summary>
	public void Place(int row, int collumn, Map map, Transform attachToTransformGround, Transform attachToTransformNolights, 
		ref List<LevelSegment> primaryEntrances, ref List<LevelSegment> secondaryEntrances)
	{
		transform.position = new Vector3(row*3, 0, collumn*3);
		PlaceSegments(row, collumn, map, attachToTransformGround, attachToTransformNolights, ref primaryEntrances, ref secondaryEntrances);
	}

	/// <summary>
	/// A neighbour reached by moving in the given direction needs the opposite side open: Up needs
	/// entranceBottom, Left needs entranceRight. Other directions return false.
	/// </summary>
	public bool CanConnectTo(Direction entranceDirection)
	{
		if (entranceDirection == Direction.Up)
		{
			if (entranceBottom != null)
			{
				return true;
			}
		}
		else if (entranceDirection == Direction.Down)
		{
			if (entranceTop != null)
			{
				return true;
			}
		}
		else if (entranceDirection == Direction.Left)
		{
			if (entranceRight != null)
			{
				return true;
			}
		}
		else if (entranceDirection == Direction.Right)
		{
			if (entranceLeft != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rescans the direct children: it fills the entrance slots and records shopkeeper, exit, start
	/// and spike-trap facts, then maps them to a SetpieceType. Boss types read bossSwarmMaker as
	/// left by the last SnapSegments.
	/// </summary>
	public void CalculateEntrances()
	{
		entranceTop = null;
		entranceTop2 = null;
		entranceBottom = null;
		entranceBottom2 = null;
		entranceLeft = null;
		entranceRight = null;
		entranceLeft2 = null;
		entranceRight2 = null;
		entranceTeleport = null;

		bool shopKeeperInSetpiece = false;
		bool validEndUp = false;
		bool validEndDown = false;
		bool validEndLeft = false;
		bool validEndRight = false;
		bool validStart = false;
		Direction trapDirection = Direction.None;
		List<LevelSegment> newEntrances = new List<LevelSegment>();
		for (int cnt = 0; cnt < transform.childCount; cnt++)
		{
			Transform child = transform.GetChild(cnt);
			if (child.transform.parent == transform)
			{
				LevelSegment childSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
				if (childSegment != null)
				{
					if (childSegment.isLevelEntrance)
					{
						if (childSegment.isLevelEntrance)
						{
							if (childSegment.levelEntranceAlignment == Direction.Up)
							{
								if (entranceTop == null)
								{
									entranceTop = childSegment;
								}
								else
								{
									entranceTop2 = childSegment;
								}
							}
							else if (childSegment.levelEntranceAlignment == Direction.Down)
							{
								if (entranceBottom == null)
								{
									entranceBottom = childSegment;
								}
								else
								{
									entranceBottom2 = childSegment;
								}
							}
							else if (childSegment.levelEntranceAlignment == Direction.Left)
							{
								if (entranceLeft == null)
								{
									entranceLeft = childSegment;
								}
								else
								{
									entranceLeft2 = childSegment;
								}
							}
							else if (childSegment.levelEntranceAlignment == Direction.Right)
							{
								if (entranceRight == null)
								{
									entranceRight = childSegment;
								}
								else
								{
									entranceRight2 = childSegment;
								}
							}
							else
							{
								entranceTeleport = childSegment;
							}
						}
					}
				}
				else
				{
					// As a side effect, usables are snapped while scanning.
					UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
					if (usableObject != null)
					{
						usableObject.SnapPosition();
						ShopKeeper shopKeeper = child.GetComponent(typeof(ShopKeeper)) as ShopKeeper;
						if (shopKeeper != null)
						{
							shopKeeperInSetpiece = true;
							Debug.Log("Calculate " + shopKeeperInSetpiece);
						}
					}

					// Exit doors map to flags: ContinueDoor sets validEndUp, FinalDoor sets
					// validEndDown, and any other door type sets validEndLeft. An exit marker is
					// never also read as a start.
					TriggerMaker triggerMaker = child.GetComponent(typeof(TriggerMaker)) as TriggerMaker;
					if (triggerMaker != null)
					{
						if (triggerMaker.isLevelEnd)
						{
							if (triggerMaker.doorType == DoorType.ContinueDoor)
							{
								validEndUp = true;
							}
							else if (triggerMaker.doorType == DoorType.FinalDoor)
							{
								validEndDown = true;
							}
							else
							{
								validEndLeft = true;
							}
						}
						else if (triggerMaker.startPosition)
						{
							validStart = true;
						}
					}

					// The trap side comes from the sign of triggerOffset, with +x checked first,
					// then +z, -x and -z; offset (0, 0, -2) gives Down. With several gateways, the
					// last child decides, and an offset of zero leaves the previous value.
					SpikesGateway spikeGateway = child.GetComponent(typeof(SpikesGateway)) as SpikesGateway;
					if (spikeGateway != null)
					{
						if (spikeGateway.triggerOffset.x > 0)
							trapDirection = Direction.Right;
						else if (spikeGateway.triggerOffset.z > 0)
							trapDirection = Direction.Up;
						else if (spikeGateway.triggerOffset.x < 0)
							trapDirection = Direction.Left;
						else if (spikeGateway.triggerOffset.z < 0)
							trapDirection = Direction.Down;
					}
				}
			}
		}

		// The type is decided by the first entrance side present, checked in the order top,
		// bottom, right, left. A single top entrance with two bottom entrances is decided on the
		// bottom side. A second entrance on that side means a fork or U-bend. A room with
		// no entrances is NoEntrance.
		type = SetpieceType.Error;

		if (entranceTop != null && (entranceBottom2 == null || entranceTop2 != null))
		{
			if (entranceTop2 == null)
			{
				if (entranceBottom != null)
				{
					// Vertical boss rooms differ only for a trap facing Down; None, Up, Left and
					// Right all give RoomVerticalBoss.
					if (bossSwarmMaker != null)
					{
						if (trapDirection == Direction.None)
						{
							type = SetpieceType.RoomVerticalBoss;
						}
						else if(trapDirection == Direction.Up)
						{
							type = SetpieceType.RoomVerticalBoss;
						}
						else if (trapDirection == Direction.Down)
						{
							type = SetpieceType.RoomVerticalBossDown;
						}
						else
						{
							type = SetpieceType.RoomVerticalBoss;
						}
					}
					else
					{
						// With top and bottom open, a right entrance is checked first, so a room
						// open on all four sides becomes TJunctionRight.
						if (entranceRight != null)
						{
							type = SetpieceType.TJunctionRight;
						}
						else if (entranceLeft != null)
						{
							type = SetpieceType.TJunctionLeft;
						}
						else
						{
							if (shopKeeperInSetpiece)
							{
								type = SetpieceType.ShopKeeperVertical;
							}
							else
							{
								type = SetpieceType.RoomVertical;
							}
						}
					}
				}
				else if (entranceLeft != null)
				{
					if (entranceRight != null)
					{
						type = SetpieceType.TJunctionUp;
					}
					else
					{
						type = SetpieceType.LBendUpAndLeft;
					}
				}
				else if (entranceRight != null)
				{
					type = SetpieceType.LBendUpAndRight;
				}
				else if (validEndUp)
				{
					type = SetpieceType.FinishContinueUp;
				}
				else if (validEndLeft)
				{
					type = SetpieceType.FinishDoorUp;
				}
				else if (validEndDown)
				{
					type = SetpieceType.FinishFinalUp;
				}
				else if (validStart)
				{
					type = SetpieceType.StartUp;
				}
				else if (shopKeeperInSetpiece)
				{
					type = SetpieceType.ShopKeeperRoomUp;
				}
				else
				{
					type = SetpieceType.DeadEndUp;
				}
			}
			else
			{
				if (entranceBottom != null)
				{
					type = SetpieceType.ForkUp;
				}
				else
				{
					type = SetpieceType.UBendUp;
				}
			}
		}
		else if (entranceBottom != null)
		{
			if (entranceBottom2 == null)
			{
				if (entranceLeft != null)
				{
					if (entranceRight != null)
					{
						type = SetpieceType.TJunctionDown;
					}
					else
					{
						type = SetpieceType.LBendDownAndLeft;
					}
				}
				else if (entranceRight != null)
				{
					type = SetpieceType.LBendDownAndRight;
				}
				else
				{
					if (bossSwarmMaker != null)
					{
						type = SetpieceType.DeadEndDownBoss;
					}
					else
					{
						if (validEndUp)
						{
							type = SetpieceType.FinishContinueDown;
						}
						else if (validEndLeft)
						{
							type = SetpieceType.FinishDoorDown;
						}
						else if (validEndDown)
						{
							type = SetpieceType.FinishFinalDown;
						}
						else if (validStart)
						{
							type = SetpieceType.StartDown;
						}
						else if (shopKeeperInSetpiece)
						{
							type = SetpieceType.ShopKeeperRoomDown;
						}
						else
						{
							type = SetpieceType.DeadEndDown;
						}
					}
				}
			}
			else
			{
				if (entranceTop != null)
				{
					type = SetpieceType.ForkDown;
				}
				else
				{
					type = SetpieceType.UBendDown;
				}
			}
		}
		else if (entranceRight != null)
		{
			if (entranceRight2 == null)
			{
				if (entranceLeft != null)
				{
					// A horizontal boss room with a trap facing Up or Down matches none of these
					// branches, so type stays Error.
					if (bossSwarmMaker != null)
					{
						if (trapDirection == Direction.None)
						{
							type = SetpieceType.RoomHorizontalBoss;
						}
						else if (trapDirection == Direction.Left)
						{
							type = SetpieceType.RoomHorizontalBossLeft;
						}
						else if (trapDirection == Direction.Right)
						{
							type = SetpieceType.RoomHorizontalBossRight;
						}
					}
					else
					{
						if (shopKeeperInSetpiece)
						{
							type = SetpieceType.ShopKeeperHorizontal;
						}
						else
						{
							if (trapDirection == Direction.None)
							{
								type = SetpieceType.RoomHorizontal;
							}
							else if (trapDirection == Direction.Left)
							{
								type = SetpieceType.RoomHorizontalLeft;
							}
							else if (trapDirection == Direction.Right)
							{
								type = SetpieceType.RoomHorizontalRight;
							}
							else
							{
								type = SetpieceType.Error;
							}
						}
					}
				}
				else
				{
					if (validEndUp)
					{
						type = SetpieceType.FinishContinueRight;
					}
					else if (validEndLeft)
					{
						type = SetpieceType.FinishDoorRight;
					}
					else if (validEndDown)
					{
						type = SetpieceType.FinishFinalRight;
					}
					else if (validStart)
					{
						type = SetpieceType.StartRight;
					}
					else if (shopKeeperInSetpiece)
					{
						type = SetpieceType.ShopKeeperRoomRight;
					}
					else
					{
						type = SetpieceType.DeadEndRight;
					}
				}
			}
			else
			{
				if (entranceLeft != null)
				{
					type = SetpieceType.ForkRight;
				}
				else
				{
					type = SetpieceType.UBendRight;
				}
			}
		}
		else if (entranceLeft != null)
		{
			// A room whose only open side is left never checks for a boss or trap direction.
			if (entranceLeft2 == null)
			{
				if (validEndUp)
				{
					type = SetpieceType.FinishContinueLeft;
				}
				else if (validEndLeft)
				{
					type = SetpieceType.FinishDoorLeft;
				}
				else if (validEndDown)
				{
					type = SetpieceType.FinishFinalLeft;
				}
				else if (validStart)
				{
					type = SetpieceType.StartLeft;
				}
				else if (shopKeeperInSetpiece)
				{
					type = SetpieceType.ShopKeeperRoomLeft;
				}
				else
				{
					type = SetpieceType.DeadEndLeft;
				}
			}
			else
			{
				type = SetpieceType.UBendLeft;
			}
		}
		else
		{
			type = SetpieceType.NoEntrance;
		}
	}

	/// <summary>
	/// Replaces each plain 1×1 segment with a LevelSegmentManager segment that fits its neighbours.
	/// Nothing happens without a scene object named LevelSegmentManager. SnapSegments runs before
	/// the swap to refresh segments and bounds, and again after it to register the new children and
	/// recompute their neighbours.
	/// </summary>
	public void ResetPieces()
	{
		resetNextEditorUpdate = false;

		GameObject lsm = GameObject.Find("LevelSegmentManager");

		if(lsm != null)
		{
			LevelSegmentManager lsManager = (lsm.GetComponent(typeof(LevelSegmentManager))) as LevelSegmentManager;

			SnapSegments();

			// Rebuilds the tile grid the same way SnapSegments does, but without overlap removal,
			// since SnapSegments has just done that.
			TileProperty[,] finalTileProperty = new TileProperty[rows, collumns];
			for (int cnt = 0; cnt < rows; cnt++)
			{
				for (int cnt1 = 0; cnt1 < collumns; cnt1++)
				{
					finalTileProperty[cnt, cnt1] = TileProperty.Wall;
				}
			}

			int rowMod, collumnMod;
			for (int cnt = 0; cnt < segments.Count; cnt++)
			{
				rowMod = segments[cnt].rowX - minRow;
				collumnMod = segments[cnt].collumnZ - minCollumn;

				finalTileProperty[rowMod, collumnMod] = segments[cnt].centreTile;

				if (segments[cnt].rowsSpan == 2)
				{
					finalTileProperty[rowMod - 1, collumnMod] = segments[cnt].centreTile;
				}
				else if (segments[cnt].rowsSpan == 3)
				{
					finalTileProperty[rowMod - 1, collumnMod] = segments[cnt].centreTile;
					finalTileProperty[rowMod + 1, collumnMod] = segments[cnt].centreTile;
				}

				if (segments[cnt].collumnsSpan == 2)
				{
					finalTileProperty[rowMod, collumnMod - 1] = segments[cnt].centreTile;
				}
				else if (segments[cnt].collumnsSpan == 3)
				{
					finalTileProperty[rowMod, collumnMod - 1] = segments[cnt].centreTile;
					finalTileProperty[rowMod, collumnMod + 1] = segments[cnt].centreTile;
				}
			}

			List<LevelSegment> newList = new List<LevelSegment>();

			for (int cnt = 0; cnt < segments.Count; cnt++)
			{
				TileProperty newUpperLeftTile = TileProperty.Wall;
				TileProperty newUpperTile = TileProperty.Wall;
				TileProperty newUpperRightTile = TileProperty.Wall;
				TileProperty newRightTile = TileProperty.Wall;
				TileProperty newLowerRightTile = TileProperty.Wall;
				TileProperty newLeftTile = TileProperty.Wall;
				TileProperty newLowerLeftTile = TileProperty.Wall;
				TileProperty newLowerTile = TileProperty.Wall;


				if (segments[cnt].isLevelEntrance == false &&
					segments[cnt].rowsSpan == 1 && segments[cnt].collumnsSpan == 1 && 
					segments[cnt].isSpecialSegment == false)
				{
					Vector3 position = segments[cnt].transform.position;
					TileProperty tileType = segments[cnt].tileType;

					rowMod = segments[cnt].rowX - minRow;
					collumnMod = segments[cnt].collumnZ - minCollumn;
					TileProperty validTileType = segments[cnt].centreTile;

					if (collumnMod - 1 >= 0 && collumnMod - 1 < finalTileProperty.GetLength(1) && rowMod + 1 >= 0 && rowMod + 1 < finalTileProperty.GetLength(0))
					{
						newLowerRightTile = finalTileProperty[rowMod + 1, collumnMod - 1];
					}
					if (collumnMod >= 0 && collumnMod < finalTileProperty.GetLength(1) && rowMod + 1 >= 0 && rowMod + 1 < finalTileProperty.GetLength(0))
					{
						newRightTile = finalTileProperty[rowMod + 1, collumnMod];
					}
					if (collumnMod + 1 >= 0 && collumnMod + 1 < finalTileProperty.GetLength(1) && rowMod + 1 >= 0 && rowMod + 1 < finalTileProperty.GetLength(0))
					{
						newUpperRightTile = finalTileProperty[rowMod + 1, collumnMod + 1];
					}

					if (collumnMod - 1 >= 0 && collumnMod - 1 < finalTileProperty.GetLength(1) && rowMod >= 0 && rowMod < finalTileProperty.GetLength(0))
					{
						newLowerTile = finalTileProperty[rowMod, collumnMod - 1];
					}
					if (collumnMod - 1 >= 0 && collumnMod - 1 < finalTileProperty.GetLength(1) && rowMod - 1 >= 0 && rowMod - 1 < finalTileProperty.GetLength(0))
					{
						newLowerLeftTile = finalTileProperty[rowMod - 1, collumnMod - 1];
					}
					if (collumnMod >= 0 && collumnMod < finalTileProperty.GetLength(1) && rowMod - 1 >= 0 && rowMod - 1 < finalTileProperty.GetLength(0))
					{
						newLeftTile = finalTileProperty[rowMod - 1, collumnMod];
					}
					if (collumnMod + 1 >= 0 && collumnMod + 1 < finalTileProperty.GetLength(1) && rowMod - 1 >= 0 && rowMod - 1 < finalTileProperty.GetLength(0))
					{
						newUpperLeftTile = finalTileProperty[rowMod - 1, collumnMod + 1];
					}
					if (collumnMod + 1 >= 0 && collumnMod + 1 < finalTileProperty.GetLength(1) && rowMod >= 0 && rowMod < finalTileProperty.GetLength(0))
					{
						newUpperTile = finalTileProperty[rowMod, collumnMod + 1];
					}

					// Opens a corner when both edges beside it are walkable. If upper and left are
					// Walkable but upper-left is Wall, upper-left becomes Walkable so the
					// replacement mesh has no notch there.
					if (newUpperLeftTile != TileProperty.Walkable && newUpperTile == TileProperty.Walkable && newLeftTile == TileProperty.Walkable)
					{
						newUpperLeftTile = TileProperty.Walkable;
					}

					if (newLowerLeftTile != TileProperty.Walkable && newLowerTile == TileProperty.Walkable && newLeftTile == TileProperty.Walkable)
					{
						newLowerLeftTile = TileProperty.Walkable;
					}

					if (newUpperRightTile != TileProperty.Walkable && newUpperTile == TileProperty.Walkable && newRightTile == TileProperty.Walkable)
					{
						newUpperRightTile = TileProperty.Walkable;
					}

					if (newLowerRightTile != TileProperty.Walkable && newLowerTile == TileProperty.Walkable && newRightTile == TileProperty.Walkable)
					{
						newLowerRightTile = TileProperty.Walkable;
					}

					// A walkable centre between chasms on its left and right gets all four corners
					// as Chasm; this runs after the corner fill and overrides it.
					if (validTileType == TileProperty.Walkable && newLeftTile == TileProperty.Chasm && newRightTile == TileProperty.Chasm)
					{
						newLowerRightTile = TileProperty.Chasm;
						newLowerLeftTile = TileProperty.Chasm;
						newUpperLeftTile = TileProperty.Chasm;
						newUpperRightTile = TileProperty.Chasm;
					}
					
					// Random.Range with int bounds excludes the upper bound, so Crypt centre
					// variations 0 and 1 are redrawn as 0 or 1; other variation values are kept.
					if (levelType == LevelType.Crypt)
					{
						if (segments[cnt].variationCentre == 0 || segments[cnt].variationCentre == 1)
						{
							segments[cnt].variationCentre = UnityEngine.Random.Range(0, 2);
						}
					}

					// The false flag differs from RandomizeSegment's true; the result is parented
					// here and given the old segment's position, grid cell and all five
					// variations.
					LevelSegment newSegment = lsManager.GetApropriateSegment(levelType, false,
														segments[cnt].variationCentre, segments[cnt].variationUpper, segments[cnt].variationLower,
														segments[cnt].variationLeft, segments[cnt].variationRight, newUpperLeftTile, newUpperTile,
														newUpperRightTile, newRightTile, validTileType, newLeftTile, newLowerLeftTile,
														newLowerTile, newLowerRightTile);
					newSegment.isClone = true;
					newSegment.setpieceParent = this;

					newSegment.transform.parent = transform;
					newSegment.transform.position = position;
					newSegment.rowX = segments[cnt].rowX;
					newSegment.collumnZ = segments[cnt].collumnZ;
					newSegment.variationUpper = segments[cnt].variationUpper;
					newSegment.variationLower = segments[cnt].variationLower;
					newSegment.variationLeft = segments[cnt].variationLeft;
					newSegment.variationRight = segments[cnt].variationRight;
					newSegment.variationCentre = segments[cnt].variationCentre;

					newList.Add(newSegment);

					// The old segment is destroyed at once so the following SnapSegments sees only
					// the replacement.
					DestroyImmediate(segments[cnt].gameObject);
				}
			}

			SnapSegments();
		}
		else
		{
			Debug.LogError("Could not find Segment Manager ! ");
		}
	}

	public void AddRandomSegment(LevelSegment segment)
	{
		if(randomizeSegments == null)
		{
			randomizeSegments = new List<LevelSegment>();
		}
		randomizeSegments.Add(segment);
		Debug.Log(randomizeSegments.Count);
	}

	public void ClearRandomSegments()
	{
		randomizeSegments.Clear();
	}

	/// <summary>
	/// Swaps one segment for a manager segment that matches its stored neighbour tiles and
	/// variations. Those neighbours come from the last SnapSegments, so it should run first.
	/// Returns the new segment, or null when the segment is null or no object named
	/// LevelSegmentManager exists.
	/// </summary>
	public LevelSegment RandomizeSegment(LevelSegment segment)
	{
		randomizeSegmentNextEditorUpdate = false;
		GameObject lsm = GameObject.Find("LevelSegmentManager");

		if (lsm != null)
		{
			LevelSegmentManager lsManager = (lsm.GetComponent(typeof(LevelSegmentManager))) as LevelSegmentManager;
			
			
				if(segment != null)
				{
					TileProperty newUpperLeftTile = segment.upperLeftTile;
					TileProperty newUpperTile = segment.upperTile;
					TileProperty newUpperRightTile = segment.upperRightTile;
					TileProperty newRightTile = segment.rightTile;
					TileProperty newValidTileType = segment.centreTile;
					TileProperty newLeftTile = segment.leftTile;
					TileProperty newLowerLeftTile = segment.lowerLeftTile;
					TileProperty newLowerTile = segment.lowerTile;
					TileProperty newLowerRightTile = segment.lowerRightTile;

					LevelSegment newSegment = lsManager.GetApropriateSegment(levelType, true,
														segment.variationCentre, segment.variationUpper, segment.variationLower,
														segment.variationLeft, segment.variationRight, newUpperLeftTile, newUpperTile,
														newUpperRightTile, newRightTile, newValidTileType, newLeftTile, newLowerLeftTile,
														newLowerTile, newLowerRightTile);
					newSegment.isClone = true;
					newSegment.setpieceParent = this;

					newSegment.transform.parent = transform;
					newSegment.transform.position = segment.transform.position;
					newSegment.rowX = segment.rowX;
					newSegment.collumnZ = segment.collumnZ;
					newSegment.variationCentre = segment.variationCentre;
					newSegment.variationLeft = segment.variationLeft;
					newSegment.variationLower = segment.variationLower;
					newSegment.variationRight = segment.variationRight;
					newSegment.variationUpper = segment.variationUpper;

					DestroyImmediate(segment.gameObject);

					return newSegment;
				}
		}
		return null;
	}

	/// <summary>
	/// Positions the room so that its entrance opposite the other room's entrance lands one cell
	/// beyond it, then clears isLevelEntrance on that entrance so it is not reported as open. For
	/// an Up entrance at (10, 5) and our bottom entrance at (2, 0), posRow = 8 and posCol = 5 + 1 -
	/// 0 = 6, so our bottom entrance lands at (10, 6). The matching entrance slot must be set.
	/// </summary>
	public void Place(LevelSegment otherEntrance, Map map, Transform attachToTransformGround, Transform attachToTransformNolights, ref List<LevelSegment> primaryEntrances, ref List<LevelSegment> secondaryEntrances)
	{
		int posRow = otherEntrance.rowX;
		int posCol = otherEntrance.collumnZ;
		LevelSegment ourEntrance;
		if (otherEntrance.levelEntranceAlignment == Direction.Up)
		{
			ourEntrance = entranceBottom;
			posRow = otherEntrance.rowX - ourEntrance.rowX;
			posCol = otherEntrance.collumnZ + 1 - ourEntrance.collumnZ;
			ourEntrance.isLevelEntrance = false;
		}
		else if (otherEntrance.levelEntranceAlignment == Direction.Down)
		{
			ourEntrance = entranceTop;
			posRow = otherEntrance.rowX - ourEntrance.rowX;
			posCol = otherEntrance.collumnZ - 1 - ourEntrance.collumnZ;
			ourEntrance.isLevelEntrance = false;
		}
		else if (otherEntrance.levelEntranceAlignment == Direction.Left)
		{
			ourEntrance = entranceRight;
			posRow = otherEntrance.rowX - 1 - ourEntrance.rowX;
			posCol = otherEntrance.collumnZ - ourEntrance.collumnZ;
			ourEntrance.isLevelEntrance = false;
		}
		else if (otherEntrance.levelEntranceAlignment == Direction.Right)
		{
			ourEntrance = entranceLeft;
			posRow = otherEntrance.rowX + 1 - ourEntrance.rowX;
			posCol = otherEntrance.collumnZ - ourEntrance.collumnZ;
			ourEntrance.isLevelEntrance = false;
		}

		// World position is the grid cell times 3, matching Place(int, int).
		transform.position = new Vector3(posRow*3, 0, posCol*3);
		PlaceSegments(posRow, posCol, map, attachToTransformGround, attachToTransformNolights, ref primaryEntrances, ref secondaryEntrances);
	}

	/// <summary>
	/// Depends only on SnapSegments having found a boss marker.
	/// </summary>
	public bool IsBossSetpiece()
	{
		return bossSwarmMaker != null;
	}

	/// <summary>
	/// Adds the boss, then one swarm per non-boss swarmCentre marker, to the Director; nothing is
	/// added without a Director.
	/// </summary>
	public void CreateSwarms()
	{
		Director director = SingletonLoader.GetDirector();
		if (bossSwarmMaker != null && director != null)
		{
			director.AddBoss((int)bossSwarmMaker.transform.position.x, (int)bossSwarmMaker.transform.position.z, bossSwarmMaker.swarmRange, this, bossSwarmMaker.useUponLeaderDeath);
		}

		if(swarmMarkersActual != null && swarmMarkersActual.Length > 0 && director != null)
		{
			Point pos = new Point((int)transform.position.x, (int)transform.position.z);
			Map map = SingletonLoader.GetMap();
			for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
			{
				if (swarmMarkersActual[cnt] != null && swarmMarkersActual[cnt].swarmCentre == true && swarmMarkersActual[cnt].boss==false)
				{
		
					// Clearing the flag means a repeated call adds no duplicate swarm for this
					// marker, and GetCentre afterwards ignores it.
					swarmMarkersActual[cnt].swarmCentre = false;

					Swarm newSwarm;
					// Without an override, -1 is passed for both multipliers.
					if (swarmMarkersActual[cnt].overrideSwarmSize)
					{
						newSwarm = director.AddSwarm((int)swarmMarkersActual[cnt].transform.position.x,
														(int)swarmMarkersActual[cnt].transform.position.z,
														swarmMarkersActual[cnt].swarmRange,
														this, swarmMarkersActual[cnt].swarmMinionsMultiplier,
														swarmMarkersActual[cnt].swarmLeadersMultiplier,
														swarmMarkersActual[cnt].useUponLeaderDeath,
														hasTenticleSwarmMarkers, swarmMarkersActual[cnt].canLurk,
														swarmMarkersActual[cnt].swarmRetreatRangeMultiplier);
					}
					else
					{
						newSwarm = director.AddSwarm((int)swarmMarkersActual[cnt].transform.position.x,
														(int)swarmMarkersActual[cnt].transform.position.z,
														swarmMarkersActual[cnt].swarmRange,
														this, -1,-1,
														swarmMarkersActual[cnt].useUponLeaderDeath, hasTenticleSwarmMarkers,
														swarmMarkersActual[cnt].canLurk,
														swarmMarkersActual[cnt].swarmRetreatRangeMultiplier);
					}

					if (newSwarm != null)
					{
						// Triggered swarms cannot lurk and get a square map trigger at the swarm's
						// cell, with swarmTriggerRange for both extents.
						if (swarmMarkersActual[cnt].swarmTrigger)
						{
							newSwarm.canLurk = false;
							map.AddTrigger(newSwarm.row, newSwarm.collumn, new TriggerSwarm(newSwarm), swarmMarkersActual[cnt].swarmTriggerRange, swarmMarkersActual[cnt].swarmTriggerRange);
						}
					}
					else
					{
						Debug.LogError("Swarm Null WTF");
					}
				}	
			}
		}
	}

	/// <summary>
	/// Writes one cached segment into the map at its cell offset by (row, collumn). Tiles are
	/// written only where the map still reports a wall, so an earlier placement wins. tileType is
	/// used here, not centreTile, and only walkable segments mark their extra span cells.
	/// </summary>
	private void PlaceSegment(LevelSegment segment, int row, int collumn, ref List<LevelSegment> primaryEntrances, 
												ref List<LevelSegment> secondaryEntrances, Map map)
	{
		if (map.IsSectionWall(row + segment.rowX, collumn + segment.collumnZ) == true)
		{
			if (segment.tileType == TileProperty.Walkable)
			{
				map.MakeGroundSection(row + segment.rowX,
										collumn + segment.collumnZ);

				if (segment.rowsSpan == 2)
				{
					map.MakeGroundSection(row + segment.rowX - 1,
											collumn + segment.collumnZ);
				}
				else if (segment.rowsSpan == 3)
				{
					map.MakeGroundSection(row + segment.rowX - 1,
											collumn + segment.collumnZ);
					map.MakeGroundSection(row + segment.rowX + 1,
											collumn + segment.collumnZ);
				}

				if (segment.collumnsSpan == 2)
				{
					map.MakeGroundSection(row + segment.rowX,
											collumn + segment.collumnZ - 1);
				}
				else if (segment.collumnsSpan == 3)
				{
					map.MakeGroundSection(row + segment.rowX,
											collumn + segment.collumnZ - 1);
					map.MakeGroundSection(row + segment.rowX,
											collumn + segment.collumnZ + 1);
				}
			}
			else if (segment.tileType == TileProperty.Chasm)
			{
				map.MakeChasmSection(row + segment.rowX, collumn + segment.collumnZ);
			}
			else if (segment.tileType == TileProperty.Water)
			{
				segment.WobbleMesh();
				map.MakeWaterSection(row + segment.rowX, collumn + segment.collumnZ);
			}
		}

		//this makes sure that entrances are correct
		if (segment.isLevelEntrance)
		{
			// rowX and collumnZ become absolute map cells here, so placing the same segment twice
			// would add the offset twice.
			segment.rowX = row + segment.rowX;
			segment.collumnZ = collumn + segment.collumnZ;
			if (segment.isLevelEntrancePrimary)
			{
				primaryEntrances.Add(segment);
			}
			else
			{
				secondaryEntrances.Add(segment);
			}
		}
	}

	/// <summary>
	/// Fast path: when SnapSegments has cached levelSegments and a map is given, it uses the cached
	/// segments and usables. Fallback path: otherwise it walks the children directly, doing the
	/// same map writes plus layer setup, usable restarts and decoration layering.
	/// </summary>
	private void PlaceSegments(int row, int collumn, Map map, Transform attachToTransformGround, Transform attachToTransformNoLights, 
		ref List<LevelSegment> primaryEntrances, ref List<LevelSegment> secondaryEntrances)
	{
		LayerMask groundLayer = LayerMask.NameToLayer("Ground");
		LayerMask noLightsLayer = LayerMask.NameToLayer("NoLights");

		if (levelSegments != null && levelSegments.Length > 0)
		{
			if (map != null)
			{
				for (int cnt = 0; cnt < levelSegments.Length; cnt++)
				{
					PlaceSegment(levelSegments[cnt], row, collumn, ref primaryEntrances, ref secondaryEntrances, map);
				}

				if (usableObjects != null && usableObjects.Length > 0)
				{
					for (int cnt = 0; cnt < usableObjects.Length; cnt++)
					{
						DetachUsableObject(usableObjects[cnt], groundLayer, map);
					}
				}
			}
		}
		else
		{
			// Walks the children in order by cnt2; cnt only counts down from childCount + 1 as a
			// second bound and is never used as an index.
			for (int cnt = transform.childCount + 1, cnt2 = 0; cnt2 < transform.childCount && cnt >= 0; cnt2++)
			{
				cnt--;
				
				Transform child = transform.GetChild(cnt2);
				if (child.transform.parent == transform)
				{
					LevelSegment childSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
					if (childSegment != null)
					{
						if (map.IsSectionWall(row + childSegment.rowX, collumn + childSegment.collumnZ) == true)
						{
							if (childSegment.tileType == TileProperty.Walkable)
							{
								map.MakeGroundSection(row + childSegment.rowX, 
														collumn + childSegment.collumnZ);

								if (childSegment.rowsSpan == 2)
								{
									map.MakeGroundSection(row + childSegment.rowX - 1, 
															collumn + childSegment.collumnZ);
								}
								else if (childSegment.rowsSpan == 3)
								{
									map.MakeGroundSection(row + childSegment.rowX - 1, 
															collumn + childSegment.collumnZ);
									map.MakeGroundSection(row + childSegment.rowX + 1, 
															collumn + childSegment.collumnZ);
								}

								if (childSegment.collumnsSpan == 2)
								{
									map.MakeGroundSection(row + childSegment.rowX, 
															collumn + childSegment.collumnZ - 1);
								}
								else if (childSegment.collumnsSpan == 3)
								{
									map.MakeGroundSection(row + childSegment.rowX, 
															collumn + childSegment.collumnZ - 1);
									map.MakeGroundSection(row + childSegment.rowX, 
															collumn + childSegment.collumnZ + 1);
								}
							}
							else if (childSegment.tileType == TileProperty.Chasm)
							{
								map.MakeChasmSection(row + childSegment.rowX, collumn + childSegment.collumnZ);
							}
							else if(childSegment.tileType == TileProperty.Water)
							{
								childSegment.WobbleMesh();
								map.MakeWaterSection(row + childSegment.rowX, collumn + childSegment.collumnZ);
							}
						}

						// Same segment layering as SnapSegments, but only one level of children
						// deep.
						if (child.GetComponent(typeof(UsableObject)) == null)
						{
							if (childSegment.centreTile == TileProperty.Walkable)
							{
								childSegment.gameObject.layer = (int)groundLayer;
								childSegment.gameObject.isStatic = true;
								for (int cnt1 = 0; cnt1 < childSegment.transform.childCount; cnt1++)
								{
									childSegment.transform.GetChild(cnt1).gameObject.isStatic = true;
									childSegment.transform.GetChild(cnt1).gameObject.layer = (int)groundLayer;
								}
							}
							else
							{
								childSegment.gameObject.layer = (int)noLightsLayer;
								childSegment.gameObject.isStatic = true;
								for (int cnt1 = 0; cnt1 < childSegment.transform.childCount; cnt1++)
								{
									Transform child2 = childSegment.transform.GetChild(cnt1);
									child2.gameObject.isStatic = true;
									child2.gameObject.layer = (int)groundLayer;
								}
							}
						}

						//this makes sure that entrances are correct
						if (childSegment.isLevelEntrance)
						{
							childSegment.rowX = row + childSegment.rowX;
							childSegment.collumnZ = collumn + childSegment.collumnZ;
							if (childSegment.isLevelEntrancePrimary)
							{
								primaryEntrances.Add(childSegment);
							}
							else
							{
								secondaryEntrances.Add(childSegment);
							}
							// Entrance segments are forced onto Ground with static direct
							// children, even when their centre tile placed them on NoLights above.
							childSegment.gameObject.layer = (int)groundLayer;
							for (int cnt1 = 0; cnt1 < childSegment.transform.childCount; cnt1++)
							{
								childSegment.transform.GetChild(cnt1).gameObject.isStatic = true;
								childSegment.transform.GetChild(cnt1).gameObject.layer = (int)groundLayer;
							}
						}
					}
				}
			}

			// Restarts usables and tracks them for DestroySelf.
			DetachUsableObjects();
			
			// Direct-child usables were already restarted in DetachUsableObjects, so they are
			// restarted again here and, in a boss setpiece, get AddPotionChance a second time.
			for (int cnt = 0; cnt < transform.childCount; cnt++)
			{
				Transform child = transform.GetChild(cnt);
				if (child.transform.parent == transform)
				{

					UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
					if (usableObject != null)
					{
						usableObject.Restart();
						if (bossSwarmMaker != null)
						{
							usableObject.AddPotionChance();
						}
					}
				}
			}

			for (int cnt = 0; cnt < transform.childCount; cnt++)
			{
				Transform child = transform.GetChild(cnt);
				if (child.transform.parent == transform)
				{
					LevelObject levelObject = child.GetComponent(typeof(LevelObject)) as LevelObject;
					if (levelObject != null)
					{
						levelObject.gameObject.layer = (int)groundLayer;
					}
				}
			}

			// Same four-branch layer cascade as in SnapSegments, but it uses the LevelGenerator
			// singleton's helpers and checks only components on the child itself, not its
			// descendants.
			LevelGenerator lg = SingletonLoader.GetLevelGenerator();
			for (int cnt = 0; cnt < transform.childCount; cnt++)
			{
				Transform child = transform.GetChild(cnt);
				if (child.transform.parent == transform)
				{
					LevelObject levelObject = child.GetComponent(typeof(LevelObject)) as LevelObject;
					LevelLavaBall lavaBall = child.GetComponent(typeof(LevelLavaBall)) as LevelLavaBall;
					BoulderTrap boulderTrap = child.GetComponent(typeof(BoulderTrap)) as BoulderTrap;
					LevelSegment levelSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
					UsableObject usableObject = child.GetComponent(typeof(UsableObject)) as UsableObject;
					TriggerMaker triggerMaker = child.GetComponent(typeof(TriggerMaker)) as TriggerMaker;
					NotificationObject notificationObject = child.GetComponent(typeof(NotificationObject)) as NotificationObject;
					
					bool noLights = false;
					if (child.childCount > 0)
					{
						for (int cnt1 = 0; cnt1 < child.childCount; cnt1++)
						{
							if (child.GetChild(cnt1).gameObject.layer == noLightsLayer)
							{
								noLights = true;
							}
						}
					}

					if (particleEmitter == null && levelObject == null && notificationObject == null && triggerMaker == null
						&& boulderTrap == null && lavaBall == null && levelSegment == null
						&& usableObject == null && child.gameObject.layer != noLightsLayer && child.renderer != null && noLights == false)
					{
						child.gameObject.layer = (int)groundLayer;
						lg.MakeChildrenStatic(child);
					}
					else if (usableObject == null && boulderTrap == null && lavaBall == null && notificationObject == null && levelSegment == null
						&& child.gameObject.layer != noLightsLayer && child.renderer != null  && noLights==false)
					{
						child.gameObject.layer = (int)groundLayer;
						lg.MakeChildrenStatic(child);

					}
					else if (levelSegment == null && child.gameObject.layer != noLightsLayer && child.renderer != null && noLights == false)
					{
						child.gameObject.layer = (int)groundLayer;
						lg.MakeChildrenSameLayer(child);
					}
					else if(child.gameObject.layer != noLightsLayer && noLights==false)
					{
						child.gameObject.layer = (int)groundLayer;
						lg.MakeChildrenSameLayer(child);
					}
					
				}
			}
		}
	}

	/// <summary>
	/// For each direct-child segment with a MeshFilter, it asks the manager for the centre
	/// variation of its shared mesh; a negative answer leaves variationCentre unchanged.
	/// </summary>
	public void ResetCenterVariations()
	{
		GameObject lsm = GameObject.Find("LevelSegmentManager");

		if (lsm != null)
		{
			LevelSegmentManager lsManager = (lsm.GetComponent(typeof(LevelSegmentManager))) as LevelSegmentManager;
			for (int cnt = 0; cnt < transform.childCount; cnt++)
			{
				Transform child = transform.GetChild(cnt);
				if (child.transform.parent == transform)
				{
					LevelSegment childSegment = child.GetComponent(typeof(LevelSegment)) as LevelSegment;
					if (childSegment != null)
					{
						MeshFilter mF = childSegment.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
						if (mF != null)
						{
							Mesh m = mF.sharedMesh;
							int val = lsManager.GetCenterSegmentVariation(m);
							if (val >= 0)
							{
								childSegment.variationCentre = val;
							}
						}
					}
				}
			}
		}
		else
		{
			Debug.LogError("Where is the segment manager ?");
		}
	}

	/// <summary>
	/// Destroys tracked usables, segments, markers, entrance segments and finally this object,
	/// nulling each reference. Entrance segments are usually also in segments, so they are passed
	/// to DestroyObjectCompletely again.
	/// </summary>
	public void DestroySelf()
	{
		if (destroyed == false)
		{
			destroyed = true;
			if (usablesInstantiated != null)
			{
				for (int cnt = 0; cnt < usablesInstantiated.Count; cnt++)
				{
					if (usablesInstantiated[cnt] != null)
					{
						LevelGenerator.DestroyObjectCompletely(usablesInstantiated[cnt].transform);
						usablesInstantiated[cnt] = null;
					}
				}
				usablesInstantiated.Clear();
				usablesInstantiated = null;
			}
			
			if (segments != null)
			{
				for (int cnt = 0; cnt < segments.Count; cnt++)
				{
					if (segments[cnt] != null)
					{
						LevelGenerator.DestroyObjectCompletely(segments[cnt].transform);
						segments[cnt] = null;
					}
				}
				segments.Clear();
				segments = null;
			}
			if (swarmMarkers != null)
			{
				for (int cnt = 0; cnt < swarmMarkers.Count; cnt++)
				{
					if (swarmMarkers[cnt] != null)
					{
						LevelGenerator.DestroyObjectCompletely(swarmMarkers[cnt].transform);
						swarmMarkers[cnt] = null;
					}
				}
				swarmMarkers.Clear();
				swarmMarkers = null;
			}

			if (swarmMarkersTenticles != null)
			{
				for (int cnt = 0; cnt < swarmMarkersTenticles.Count; cnt++)
				{
					if (swarmMarkersTenticles[cnt] != null)
					{
						LevelGenerator.DestroyObjectCompletely(swarmMarkersTenticles[cnt].transform);
						swarmMarkersTenticles[cnt] = null;
					}
				}
				swarmMarkersTenticles.Clear();
				swarmMarkersTenticles = null;
			}

			if (swarmMarkersActual != null)
			{
				for (int cnt = 0; cnt < swarmMarkersActual.Length; cnt++)
				{
					if (swarmMarkersActual[cnt] != null)
					{

						LevelGenerator.DestroyObjectCompletely(swarmMarkersActual[cnt].transform);
						swarmMarkersActual[cnt] = null;
					}
				}	
			}
			swarmMarkersActual = null;

			if (swarmMarkersTenticlesActual != null)
			{
				for (int cnt = 0; cnt < swarmMarkersTenticlesActual.Length; cnt++)
				{
					if (swarmMarkersTenticlesActual[cnt] != null)
					{
						LevelGenerator.DestroyObjectCompletely(swarmMarkersTenticlesActual[cnt].transform);
						swarmMarkersTenticlesActual[cnt] = null;
					}
				}	
			}
			swarmMarkersTenticlesActual = null;


			if (bossSwarmMaker != null)
			{
				LevelGenerator.DestroyObjectCompletely(bossSwarmMaker.transform);
				bossSwarmMaker = null;
			}
			if (entranceTop != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceTop.transform);
				entranceTop = null;
			}
			if (entranceTop2 != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceTop2.transform);
				entranceTop2 = null;
			}
			if (entranceBottom != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceBottom.transform);
				entranceBottom = null;
			}
			if (entranceBottom2 != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceBottom2.transform);
				entranceBottom2 = null;
			}
			if (entranceLeft != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceLeft.transform);
				entranceLeft = null;
			}
			if (entranceLeft2 != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceLeft2.transform);
				entranceLeft2 = null;
			}
			if (entranceRight != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceRight.transform);
				entranceRight = null;
			}
			if (entranceRight2 != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceRight2.transform);
				entranceRight2 = null;
			}
			if (entranceTeleport != null)
			{
				LevelGenerator.DestroyObjectCompletely(entranceTeleport.transform);
				entranceTeleport = null;
			}
			LevelGenerator.DestroyObjectCompletely(transform);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Static-batches under this object using the cache from SnapSegments, or a fresh scan when the
	/// cache is null or empty, for example after Awake.
	/// </summary>
	public void CombineStaticObjects()
	{
		if (staticObjects == null || staticObjects.Length<1)
		{
			List<GameObject> staticObjectsList = new List<GameObject>();
			LevelGenerator.FindAllStaticChildren(transform, ref staticObjectsList);
			StaticBatchingUtility.Combine(staticObjectsList.ToArray(), gameObject);
		}
		else
		{
			StaticBatchingUtility.Combine(staticObjects, gameObject);
		}
	}

	/// <summary>
	/// Marks the parent static and its descendants three levels down, giving the descendants the
	/// parent's layer; deeper levels are untouched, and the parent's own layer is left to the
	/// caller.
	/// </summary>
	public void MakeChildrenStatic(Transform parent)
	{
		parent.gameObject.isStatic = true;

		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenStaticLayer1(parent.GetChild(cnt), parent.gameObject.layer);
		}
	}

	protected void MakeChildrenStaticLayer1(Transform parent, int layerMask)
	{
		parent.gameObject.isStatic = true;
		parent.gameObject.layer = layerMask;
		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenStaticLayer2(parent.GetChild(cnt), layerMask);
		}
	}

	protected void MakeChildrenStaticLayer2(Transform parent, int layerMask)
	{
		parent.gameObject.isStatic = true;
		parent.gameObject.layer = layerMask;
		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenStaticLayer3(parent.GetChild(cnt), layerMask);
		}
	}

	protected void MakeChildrenStaticLayer3(Transform parent, int layerMask)
	{
		parent.gameObject.isStatic = true;
		parent.gameObject.layer = layerMask;
	}

	/// <summary>
	/// Copies the parent's layer to descendants three levels down without changing any static
	/// flags.
	/// </summary>
	public void MakeChildrenSameLayer(Transform parent)
	{
		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenSameLayer1(parent.GetChild(cnt), parent.gameObject.layer);
		}
	}

	protected void MakeChildrenSameLayer1(Transform parent, int layerMask)
	{
		parent.gameObject.layer = layerMask;
		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenSameLayer2(parent.GetChild(cnt), layerMask);
		}
	}

	protected void MakeChildrenSameLayer2(Transform parent, int layerMask)
	{
		parent.gameObject.layer = layerMask;
		for (int cnt = 0; cnt < parent.childCount; cnt++)
		{
			MakeChildrenSameLayer3(parent.GetChild(cnt), layerMask);
		}
	}

	protected void MakeChildrenSameLayer3(Transform parent, int layerMask)
	{
		parent.gameObject.layer = layerMask;
	}
}
