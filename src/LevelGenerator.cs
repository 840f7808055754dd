/*
 * Builds a level by chaining setpieces onto a tile Map, then later tears it down. It can also
 * rebuild the same layout from indexes saved per hero type in P31Prefs, and it reconciles chests
 * with saved open counts. GenerateLevel either places setpieces already present in the scene or
 * starts a recursive chain. In that chain, PlaceNextPiece picks a setpiece type from a
 * per-LevelType sequence keyed on setpiecesCount, AddNewSetpiece resolves a concrete index,
 * LoadSetpiece loads it, and PlaceSetpiece attaches it at an open entrance and calls
 * PlaceNextPiece again. The chain ends in FinishPlacingPieces, which sets the end and hero
 * positions, thins and reopens chests, saves the index list and resumes the scene build. The
 * primary entrance list, the static chest counters and the static exit door type are shared across
 * these steps, and teardown runs one setpiece per frame in Update after DestroyLevel.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Lives on a scene object; Awake allocates its lists, and Update does work only once DestroyLevel
/// has started teardown.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
	/// <summary>
	/// Static, so the value left by one generation is still set for the next one.
	/// GetConnectableType reads it to choose between continue and final exit pieces, and both
	/// SetExitDoorType and several PlaceNextPiece branches assign it.
	/// </summary>
	public static DoorType exitRoomDoorType = DoorType.ContinueDoor;

	/// <summary>
	/// Parent transforms handed to every setpiece's Place call. GenerateLevel detaches both from
	/// any parent, and teardown destroys both only after every setpiece is gone.
	/// </summary>
	public CombineChildren combineChildrenUtility;
	public CombineChildren combineChildrenNoLights;

	/// <summary>
	/// Chooses how LoadSetpiece gets a setpiece. False loads a scene of the setpiece's name
	/// additively. True loads a LevelSetpiece prefab from Resources and places it at once, which
	/// continues the chain.
	/// </summary>
	public bool loadFromResources = false;

	/// <summary>
	/// Names the Resources subfolder that setpiece prefabs are loaded from, and is what
	/// GetLevelType returns. It is separate from levelType, which selects the piece sequence.
	/// </summary>
	public LevelType tilesetLevelType = LevelType.Crypt;

	/// <summary>
	/// Counts of opened normal and secret chests, shared by all instances. CalculateChests reloads
	/// them from the per-hero saved values and opens that many chests, and SaveChestsOpen writes
	/// them back.
	/// </summary>
	protected static int usedChests = 0;
	protected static int usedChestSecret = 0;

    /// <summary>
    /// Tile map being filled. It is assigned only inside GenerateLevel, so MakeGroundSection,
    /// MakePillar, FinishPlacingPieces and AddTextures need GenerateLevel to have run first.
    /// </summary>
    Map map;
	LevelSetpiecesManager setPiecesManager;

	SetpieceInfo currentPieceInfo = null;
	/// <summary>
	/// The open doorway the next placed piece attaches to. It is null for the first piece, which
	/// PlaceSetpiece places at a fixed position instead.
	/// </summary>
	LevelSegment currentEntrance = null;
    /// <summary>
    /// Most recently instantiated setpiece. Every sequence places a Finish piece just before
    /// FinishPlacingPieces, which puts the end room relative to this piece.
    /// </summary>
    LevelSetpiece currentPiece;

    /// <summary>
    /// Reset to the origin for each fresh generation, then set to each placed piece's centre; it is
    /// passed by reference through AddNewSetpiece.
    /// </summary>
    Point centerPoint = new Point(0,0);

	/// <summary>
	/// Open doorways that later pieces can attach to, filled by each piece's Place call.
	/// GetConnectableType samples them and SetCurrentEntrance removes the one that gets used.
	/// Secondary entrances are only passed through to Place in this class.
	/// </summary>
	List<LevelSegment> primaryEntrances = new List<LevelSegment>();
	List<LevelSegment> secondaryEntrances = new List<LevelSegment>();

	/// <summary>
	/// Makes GenerateLevel do its work at most once per instance.
	/// </summary>
	bool generatedLevel = false;
	/// <summary>
	/// Selects the PlaceNextPiece sequence and the CombineLevel time par. It is set from the type
	/// argument only on the generated path of GenerateLevel.
	/// </summary>
	LevelType levelType = LevelType.None;
	/// <summary>
	/// Position in the current sequence: each PlaceNextPiece switch dispatches on it, and the
	/// method increments it on exit. On the Resources path, LoadSetpiece also increments it before
	/// the nested PlaceNextPiece call, so on the way down the chain each placed piece advances it
	/// by one.
	/// </summary>
	protected int setpiecesCount = 0;
	/// <summary>
	/// Every placed setpiece, kept so Update can destroy them one per frame.
	/// </summary>
	List<LevelSetpiece> setPieces;
	/// <summary>
	/// Chests registered through RegisterChest. CalculateChests removes and disables some of them
	/// and opens others to match the saved counts.
	/// </summary>
	List<Chest> chests;

	/// <summary>
	/// Pairs of info and prefab lists that PlaceSetpieces matches against each other by type.
	/// </summary>
	List<SetpieceInfo> setPieceInfos;
	List<LevelSetpiece> setPiecePrefabs;

	/// <summary>
	/// Setpiece indexes in placement order. The list is loaded from the saved generation, extended
	/// with each newly chosen index, and saved by FinishPlacingPieces so the same level can be
	/// rebuilt.
	/// </summary>
	protected List<int> setpieceIndexes;

	/// <summary>
	/// Type returned by the latest GetConnectableType call; SetpieceType.None when no connectable
	/// type was found.
	/// </summary>
	SetpieceType currentType;

	/// <summary>
	/// Allocates every list up front so they exist before GenerateLevel runs. GenerateLevel later
	/// replaces setpieceIndexes with the loaded list.
	/// </summary>
	void Awake()
	{
		setPieces = new List<LevelSetpiece>();
		chests = new List<Chest>();
		setPieceInfos = new List<SetpieceInfo>();
		setPiecePrefabs = new List<LevelSetpiece>();
		setpieceIndexes = new List<int>();
	}

    /// <summary>
    /// Teardown state: DestroyLevel sets the flag, and destroyingSelfIndex walks setPieces one
    /// entry per frame.
    /// </summary>
    bool destroyingSelf = false;
    int destroyingSelfIndex = 0;

	/// <summary>
	/// Spreads teardown over frames. Each frame destroys the setpiece at destroyingSelfIndex and
	/// unloads unused assets. Once the index passes the end, it clears the list, destroys both
	/// combine objects and then this object. With three setpieces, the first three frames destroy
	/// indexes 0 to 2 and the fourth frame finishes.
	/// </summary>
	void Update()
	{
		if( destroyingSelf )
		{
			if( setPieces != null )
			{
				if( setPieces.Count > destroyingSelfIndex )
				{
					if( setPieces[destroyingSelfIndex] != null )
					{
						setPieces[destroyingSelfIndex].DestroySelf();
						// Nulling the slot keeps the same setpiece from being destroyed twice.
						setPieces[destroyingSelfIndex] = null;
					}
					Resources.UnloadUnusedAssets();
				}
				else
				{
					setPieces.Clear();
					setPieces = null;
					// Clearing the flag stops further teardown work in Update while the queued
					// Object.Destroy calls take effect at the end of the frame.
					destroyingSelf = false;

                    combineChildrenNoLights.DestroySelf();
                    combineChildrenUtility.DestroySelf();

					if( combineChildrenNoLights != null )
						Object.Destroy(combineChildrenNoLights.gameObject);
					if( combineChildrenUtility != null )
						Object.Destroy(combineChildrenUtility.gameObject);

					combineChildrenNoLights = null;
					combineChildrenUtility = null;

					Object.Destroy(gameObject);
				}
			}

			// Advances even when the slot was already null, so a null slot still costs one frame.
			destroyingSelfIndex++;
		}
	}

	public LevelType GetLevelType()
	{
		return tilesetLevelType;
	}

	/// <summary>
	/// Reads the mesh vertices and classifies each of the four corners of the centre tile from the
	/// three neighbours around that corner. A corner flag becomes true as soon as any one of those
	/// three neighbours is not water. If only rightTile is ground, isRightEmpty and isBottomEmpty
	/// become true and the other two stay false.
	/// </summary>
	public static void WobbleMesh( ref Mesh mesh, Transform tR, Vector3 centre,
                                    TileProperty upperLeftTile, 
                                    TileProperty upperTile, 
                                    TileProperty upperRightTile,
                                    TileProperty leftTile,
                                    TileProperty centreTile,
                                    TileProperty rightTile,
                                    TileProperty lowerLeftTile,
                                    TileProperty lowerTile,
                                    TileProperty lowerRightTile )
	{
		// Prepares the program's own Math lookup tables; System.Math has no such method.
		Math.SetupLookupTables();

		Vector3[] vertices = mesh.vertices;

		// origin is upperleftTile
		bool isSourceEmpty = false;
        bool isRightEmpty = false;
        bool isLeftEmpty = false;
        bool isBottomEmpty = false;

        if( upperLeftTile != TileProperty.Water || upperTile != TileProperty.Water || leftTile != TileProperty.Water )
		{
			isSourceEmpty = true;
		}

        if( upperTile != TileProperty.Water || rightTile != TileProperty.Water || upperRightTile != TileProperty.Water )
        {
			isRightEmpty = true;
        }

		if( lowerRightTile != TileProperty.Water || lowerTile != TileProperty.Water || rightTile != TileProperty.Water )
        {
			isBottomEmpty = true;
        }

		if( lowerLeftTile != TileProperty.Water || lowerTile != TileProperty.Water || leftTile != TileProperty.Water )
        {
			isLeftEmpty = true;
        }
	}

	/// <summary>
	/// Converts one ground section from wall to ground. A section that is not a wall is left
	/// unchanged, so calling this twice on one section changes it only once.
	/// </summary>
	protected void MakeGroundSection( int gridRow, int gridCollumn )
	{
		if( map.IsGroundSectionWall( gridRow, gridCollumn) )
		{
			map.MakeGroundSection( gridRow, gridCollumn);
		}
	}

	/// <summary>
	/// Works on a grid at half resolution: cell (r, c) covers the four ground sections from (2r,
	/// 2c) to (2r+1, 2c+1). Only the top-left section is tested. If it is a wall, the whole block
	/// is made ground, with each section still checked on its own. For gridRow 3 and gridCollumn 5,
	/// that is rows 6 and 7 and columns 10 and 11.
	/// </summary>
	protected void MakeFourGroundSections( int gridRow, int gridCollumn )
	{
		
		if( map.IsGroundSectionWall( gridRow * 2, gridCollumn * 2) )
		{
			for( int i = gridRow * 2; i < gridRow * 2 + 2; i++ )
			{
				for( int j = gridCollumn * 2; j < gridCollumn * 2 + 2; j++ )
				{
					MakeGroundSection( i, j );
				}
			}
		}		
	}

	/// <summary>
	/// Maps a coarse cell to a tile at three tiles per cell plus an offset; gridRow 2 with
	/// gridRowOffset 1 gives tile row 7.
	/// </summary>
	protected void MakePillar( int gridRow, int gridRowOffset, int gridCollumn, int gridCollumnOffset )
	{
		map.MakeTileWall( gridRow * 3 + gridRowOffset, gridCollumn * 3 + gridCollumnOffset );
	}

	/// <summary>
	/// Starts level building once; later calls return without doing anything. It either places
	/// every setpiece already in the scene, or starts the recursive placement chain for the given
	/// type.
	/// </summary>
	public void GenerateLevel( Map map, LevelType type, int stage )
	{
		if( !generatedLevel )
		{
			generatedLevel = true;

			Debug.Log("Generate Level " + type + "  doortype " + exitRoomDoorType);

			this.map = map;

			// Resets only the normal-chest counter here; CalculateChests reloads both counters
			// from saved values at the end of the chain.
			usedChests = 0;

			// 200 by 200 coarse cells at three tiles each gives a 600 by 600 tile grid, the same
			// three-tile scale MakePillar uses.
			int levelRowCount = 200;
			int levelCollumnCount = 200;

			map.SetupTiles( levelRowCount * 3, levelCollumnCount * 3 );

			// Detaches both combine objects from their parents before any setpiece is placed with
			// them.
			if( combineChildrenNoLights.transform.parent != null )
			{
				combineChildrenNoLights.transform.parent = null;
			}

			if( combineChildrenUtility.transform.parent != null )
			{
				combineChildrenUtility.transform.parent = null;
			}

			// The manager is found by the exact object name LevelSetPieceManager, so the scene
			// must contain an object with that name.
			GameObject LevelSetPieceManagerGO = GameObject.Find( "LevelSetPieceManager" );

			setPiecesManager = LevelSetPieceManagerGO.GetComponent( typeof( LevelSetpiecesManager ) ) as LevelSetpiecesManager;

			// Local setpieces are already in the scene. Each index is fetched until GetSetpiece
			// returns null, then activated and placed where it stands. This path saves nothing and
			// does not call FinishPlacingPieces.
			if( setPiecesManager.HasLocalSetpieces() )
			{
				for( int collumn = 0; setPiecesManager.GetSetpiece( collumn ) != null; collumn ++ )
				{
					LevelSetpiece tileSet = setPiecesManager.GetSetpiece( collumn );
					tileSet.gameObject.SetActiveRecursively(true);

					PlaceLocalSetpiece( tileSet );
				}

				// Uses the levelType field, not the type argument; only the other branch assigns
				// type to the field.
				SetExitDoorType( levelType );
			}
			else
			{
				// Fresh entrance lists, so no doorways carry over into this generation.
				primaryEntrances = new List<LevelSegment>();
				secondaryEntrances = new List<LevelSegment>();

				// Empty unless a saved generation is being rebuilt. AddNewSetpiece replays these
				// indexes in order before it chooses new ones.
				setpieceIndexes = LoadPreviousGeneration();

				centerPoint = new Point(0,0);

				int index = 0;
				int setpieceIndex = -1;
				if( setpieceIndexes.Count > index )
				{
					setpieceIndex = setpieceIndexes[index];
				}
				currentType = SetpieceType.None;

				levelType = type;
				// Enters the chain with setpiecesCount at its current value, normally 0, which
				// selects the Start piece.
				PlaceNextPiece( levelType );
			}
		}
	}

	/// <summary>
	/// Final step of every sequence. Sets the end room two units back along z from the last piece
	/// and puts the hero at a fixed world position. It then thins and reopens chests, saves the
	/// setpiece indexes under the current hero type, frees unused assets and hands control back to
	/// the scene controller. Save has to come after the whole chain so that every chosen index is
	/// already in setpieceIndexes.
	/// </summary>
	public void FinishPlacingPieces()
	{
		map.SetEndRoomPosition( currentPiece.transform.position - Vector3.forward * 2f );

		Point heroPoint = new Point( 80, 22, true );
		map.SetHeroStartPosition( new Vector3( 240f, 0f, 63f ), false );

        CalculateChests();

        Save(setpieceIndexes);

		Resources.UnloadUnusedAssets();

		SceneController sceneController = SingletonLoader.GetSceneController();
		sceneController.ContinueSceneBuild();
	}

    /// <summary>
    /// One step of a per-type state machine keyed on setpiecesCount. Each case asks for a
    /// connectable type and adds a piece, and the case after the Finish piece calls
    /// FinishPlacingPieces. For unknown types, and for counts with no case in any type but
    /// RandomIncrediblyLong, the only effect is the increment at the end. currentIndex captures the
    /// count on entry and is the position AddNewSetpiece looks up in setpieceIndexes.
    /// </summary>
    public void PlaceNextPiece( LevelType type )
    {
        int currentIndex = setpiecesCount;
		if( primaryEntrances.Count > 0 )
		{
		string debug = string.Empty;
		for( int i = 0; i < primaryEntrances.Count; i ++ )
		{
			debug += " " + primaryEntrances[i].levelEntranceAlignment + " ";
		}
		}
		// Shortest sequence: Start, then Finish, then completion at count 2. exitRoomDoorType is
		// not assigned in this branch, so the Finish variant follows the static's current value.
		if( type == LevelType.TestRoom )
		{
	        switch( setpiecesCount )
	        {
				// Start
				case 0:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 1:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				// Creation
				case 2:
				{
					FinishPlacingPieces();
					break;
				}
			}
		}
		else if( type == LevelType.RandomTiny )
		{
			// Start, Straight, ShopKeeper, Finish. Like TestRoom, it keeps whatever exit door type
			// is already set.
			switch( setpiecesCount )
			{
				// Start
				case 0:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 1:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 2:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 3:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
			}
		}
		else if( type == LevelType.RandomTinyShop)
		{
			// Start, ShopKeeper, Finish, with the exit door type left as it is.
			switch( setpiecesCount )
			{
				// Start
				case 0:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 1:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				case 2:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
					AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
				// Creation
				case 3:
				{
					FinishPlacingPieces();
					break;
				}
			}
		}
		else if( type == LevelType.RandomSmall )
        {
            // Forces a continue exit before any piece is chosen, so the Finish step maps to a
            // FinishContinue type.
            exitRoomDoorType = DoorType.ContinueDoor;

	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
            		// Random.Range(0, 2) gives 0 or 1. On 0 a T-junction is tried, and if one
            		// connects, the count is bumped so case 2's extra straight is skipped: Start,
            		// TJunction, ShopKeeper, Finish. A failed attempt, or a 1, places a straight
            		// and case 2 adds another: Start, Straight, Straight, ShopKeeper, Finish.
            		int continueStraightOrJunction = UnityEngine.Random.Range(0, 2);
	                
	                if( continueStraightOrJunction == 0 )
	                {
						currentType = GetConnectableType( ref primaryEntrances, SetpieceType.TJunction );
						if(currentType == SetpieceType.None)
						{
							currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
						}
						else
						{
							setpiecesCount++;
						}
                		AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                }
	                else
	                {
						currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                		AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                }

	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 4:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 5:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomSmaller )
        {
            // Start, Straight, ShopKeeper, Finish with a continue exit.
            exitRoomDoorType = DoorType.ContinueDoor;

	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomMiniBoss0 )
        {
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }


	            case 1:
	            {
            		// Range(0, 3) gives 0, 1 or 2, so a straight is taken one time in three and a
            		// T-junction is tried two times in three. A failed T-junction falls back to a
            		// straight without skipping any later case.
            		int continueTJunction = UnityEngine.Random.Range(0, 3);
	                
	                if( continueTJunction == 0 )
	                {
						currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                		AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                }
	                else
	                {
						currentType = GetConnectableType( ref primaryEntrances, SetpieceType.TJunction );
						if(currentType == SetpieceType.None)
						{
							currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
						}

                		AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                }

	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 4:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				// Creation
				case 5:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomMiniBoss1 )
        {
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 2:
	            {
					// The T-junction here comes after the boss room; when none connects, a
					// straight takes its place.
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.TJunction );
						if(currentType == SetpieceType.None)
						{
							currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
						}
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 4:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				// Creation
				case 5:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomMiniBossSmallShopless )
        {
	        // No shop in this sequence: Start, Straight, Boss, Finish.
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomMiniBossShop )
        {
	        // Start, ShopKeeper, Boss, Finish, with the exit door type left as it is.
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.DungeonMiniBoss0 )
        {
	        // The boss follows the start directly, then Straight, ShopKeeper and Finish.
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 4:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 5:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomBossTJunction )
        {
			// Boss sequences set the final-door exit before the switch, so their Finish step maps
			// to a FinishFinal type.
			exitRoomDoorType = DoorType.FinalDoor;

	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
            		// When no T-junction connects, the shop is placed now and the count is bumped
            		// so case 2 does not add a second shop. The result is Start, ShopKeeper, Boss,
            		// Finish instead of Start, TJunction, ShopKeeper, Boss, Finish.
            		currentType = GetConnectableType( ref primaryEntrances, SetpieceType.TJunction );
					if(currentType == SetpieceType.None)
					{
    					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
						setpiecesCount++;
					}
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 4:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 5:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomBossShopless )
        {
			// Start, Straight, Boss, Finish with a final-door exit.
			exitRoomDoorType = DoorType.FinalDoor;

	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		else if( type == LevelType.RandomBoss )
        {
			// Start, ShopKeeper, Boss, Finish with a final-door exit.
			exitRoomDoorType = DoorType.FinalDoor;

	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.ShopKeeper );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 3:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 4:
				{
					FinishPlacingPieces();
					break;
				}
	        }
		}
		 else if( type == LevelType.RandomIncrediblyLong )
		 {
		 	Debug.LogError(" TESTING PIECES!!");
	        // Counts 1 to 11 fall to the default straight, 12 to 20 alternate boss and straight,
	        // 21 places the finish and 22 completes the level. The error-level log repeats on
	        // every step of this sequence.
	        switch( setpiecesCount )
	        {
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	            case 12:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	             case 13:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				case 14:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	             case 15:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 16:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				case 17:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	             case 18:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

	             case 19:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 20:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				case 21:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
				// Creation
				case 22:
				{
					FinishPlacingPieces();
					break;
				}

				default:
				{
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Straight );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
					break;
				}
	        }
		}
		else if( type == LevelType.TestBoss )
		{
			// Start, Boss, Finish with a final-door exit, completed at count 3.
			exitRoomDoorType = DoorType.FinalDoor;
	        switch( setpiecesCount )
	        {
			
	            // Start
	            case 0:
	            {
                    currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Start );
                    AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 1:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Boss );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }
	            case 2:
	            {
					currentType = GetConnectableType( ref primaryEntrances, SetpieceType.Finish );
                	AddNewSetpiece( currentType, ref primaryEntrances, ref secondaryEntrances, ref setpieceIndexes, ref currentIndex, ref centerPoint );
	                break;
	            }

				// Creation
				case 3:
				{
					FinishPlacingPieces();
					break;
				}
			}
		}

		// On the additive-scene path, LoadSetpiece does not touch the count, so this increment is
		// what advances the sequence. On the Resources path, it also runs in each frame of the
		// recursion as the nested calls return.
		setpiecesCount ++;
    }

	/// <summary>
	/// The five boss-type levels listed get the final door; every other type, None included, gets
	/// the continue door.
	/// </summary>
	protected void SetExitDoorType( LevelType type )
	{
		switch( type )
		{
			case LevelType.DungeonLevelBoss:
			case LevelType.RandomBossTJunction:
			case LevelType.RandomBoss:
			case LevelType.RandomBossShopless:
			case LevelType.TestBoss:
			{
				exitRoomDoorType = DoorType.FinalDoor;
				break;
			}

			default:
			{
				exitRoomDoorType = DoorType.ContinueDoor;
				break;
			}
		}
	}

	/// <summary>
	/// Registers the time par for the level type. RandomBoss gets 7. TestBoss, RandomBossShopless,
	/// RandomBossTJunction, RandomMiniBoss0, RandomMiniBoss1 and DungeonMiniBoss0 get 8.
	/// RandomSmall, RandomTiny and TestRoom get 5, 4 and 3, and any other type gets 6. It then
	/// destroys the setpiece manager, so it must run after all placement that uses
	/// setPiecesManager.
	/// </summary>
	public void CombineLevel()
	{
		if(levelType == LevelType.RandomBoss)
		{
			Scoring.RegisterLevelTimePar(7f);
		}
		else if(levelType == LevelType.TestBoss)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.RandomBossShopless)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.RandomBossTJunction)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.RandomMiniBoss0)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.RandomMiniBoss1)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.DungeonMiniBoss0)
		{
			Scoring.RegisterLevelTimePar(8f);
		}
		else if(levelType == LevelType.RandomSmall)
		{
			Scoring.RegisterLevelTimePar(5f);
		}
		else if(levelType == LevelType.RandomTiny)
		{
			Scoring.RegisterLevelTimePar(4f);
		}
		else if(levelType == LevelType.TestRoom)
		{
			Scoring.RegisterLevelTimePar(3f);
		}
		else
			Scoring.RegisterLevelTimePar(6f);

	    setPiecesManager.DestroySelf();
	}

	public void PlaceSetpieces()
	{
		// For each stored setpiece info, finds the first prefab in setPiecePrefabs whose type
		// matches.
		for( int j = 0; j < setPieceInfos.Count; j++ )
		{
			LevelSetpiece currentPiecePrefab = null;

			for( int i = 0; i < setPiecePrefabs.Count; i++ )
			{
				if( setPiecePrefabs[i].type == setPieceInfos[j].type )
				{
					currentPiecePrefab = setPiecePrefabs[i];
					break;
				}
			}

		}
	}

	/// <summary>
	/// Places one setpiece and continues the chain. From the second piece on (setpiecesCount above
	/// 1), an open primary entrance the prefab can connect to is taken and removed. The piece
	/// attaches there, or at fixed position (100, 50) when currentEntrance is null. After placement
	/// it creates its swarms, combines its static objects, is recorded for teardown, and
	/// PlaceNextPiece runs; a null prefab goes straight to the next step.
	/// </summary>
	public void PlaceSetpiece( LevelSetpiece currentPiecePrefab )
	{		
		if( currentPiecePrefab != null )
		{

			if(setpiecesCount > 1)
			{
				SetCurrentEntrance( ref primaryEntrances, currentPiecePrefab );
			}

            currentPiece = Instantiate( currentPiecePrefab ) as LevelSetpiece;
            centerPoint = currentPiece.GetCentre();

			if( currentEntrance == null )
			{
				currentPiece.Place( 100, 50, map, combineChildrenUtility.transform, combineChildrenNoLights.transform, ref primaryEntrances, ref secondaryEntrances );
			}
			else
			{
				currentPiece.Place( currentEntrance, map, combineChildrenUtility.transform, combineChildrenNoLights.transform, ref primaryEntrances, ref secondaryEntrances );
			}

            currentPiece.CreateSwarms();

			currentPiece.CombineStaticObjects();

			setPieces.Add( currentPiece );

            // Because of this recursive call, the rest of the level is built inside this call, so
            // the call stack grows with the number of pieces.
            PlaceNextPiece(levelType);
		}
		else
		{
			PlaceNextPiece(levelType);
		}
	}

	/// <summary>
	/// Places a setpiece that is already in the scene at its own position. It is unparented first,
	/// and its world x and z are divided by three and rounded to the nearest tile, so x 151 gives
	/// tile 50. No further piece is chained from here.
	/// </summary>
	public void PlaceLocalSetpiece( LevelSetpiece currentPiece )
	{
		
		if( currentPiece != null )
		{
            centerPoint = currentPiece.GetCentre();
			currentPiece.transform.parent = null;
			currentPiece.Place(	(int)Mathf.Round(currentPiece.transform.position.x / 3f),
								(int)Mathf.Round(currentPiece.transform.position.z / 3f),
								map, 
								combineChildrenUtility.transform,
								combineChildrenNoLights.transform,
								ref primaryEntrances,
								ref secondaryEntrances );

            currentPiece.CreateSwarms();

			currentPiece.CombineStaticObjects();

			setPieces.Add( currentPiece );
		}
	}



	/// <summary>
	/// Without loadFromResources, the setpiece scene named by the info is loaded additively and
	/// nothing more happens here; a null info loads nothing. With it, the prefab is loaded from
	/// Setpieces/&lt;tileset&gt;/&lt;name&gt;, the count is advanced and the piece is placed, which
	/// continues the chain. If the prefab is not found, only an error is logged, so the chain stops
	/// at this step.
	/// </summary>
	protected void LoadSetpiece( SetpieceInfo info )
	{
		if( !loadFromResources )
		{
			if( info != null )
			{
				Debug.Log( "Load setpiece " + info.name  );
				Application.LoadLevelAdditive( info.name );
			}
		}
		// Loading setpiece from Resources
		else
		{
			string path = "Setpieces/" + tilesetLevelType + "/" + info.name;
			LevelSetpiece prefab = Resources.Load(path, typeof(LevelSetpiece)) as LevelSetpiece;
			if( prefab != null )
			{
				setpiecesCount ++;

				PlaceSetpiece( prefab );

				prefab  = null;
			}
			else
				Debug.LogError("Could not load setpiece " + path );
		}
	}
    
	/// <summary>
	/// Resolves which concrete setpiece to load for a type. Position 0 replays saved entry 0 if
	/// there is one; otherwise it asks the manager for a piece of that type and records the index.
	/// Later positions need at least one open primary entrance. They replay
	/// setpieceIndexes[currentIndex] when the saved list reaches that far, and otherwise choose a
	/// piece and append its index. A negative index is logged and not recorded, but the returned
	/// info is still loaded.
	/// </summary>
	protected void AddNewSetpiece( SetpieceType currentType, 
									ref List<LevelSegment> primaryEntrances, 
									ref List<LevelSegment> secondaryEntrances, 
									ref List<int> setpieceIndexes, 
									ref int currentIndex, 
									ref Point centerPoint )
	{
		int setpieceIndex = -1;
		if( currentIndex == 0 )
		{
			// When replaying, the piece comes from the saved index alone, so currentType does not
			// affect the choice.
			if( setpieceIndexes.Count > 0 )
			{
				setpieceIndex = setpieceIndexes[0];
				currentPieceInfo = setPiecesManager.GetPieceInfo( ref setpieceIndex );
			}
			else
			{
				currentPieceInfo = setPiecesManager.GetSetpieceInfoOfType( currentType, ref setpieceIndex );
				if( setpieceIndex >= 0 )
				{
					setpieceIndexes.Add( setpieceIndex );
				}
				else
				{
					Debug.LogError("Negative Setpiece Index - Oh Noety! " + currentType );
				}
			}
            LoadSetpiece( currentPieceInfo );
		}
		else
		{
			if( primaryEntrances.Count > 0 )
			{
				if( setpieceIndexes.Count > currentIndex )
				{
					setpieceIndex = setpieceIndexes[currentIndex];
					currentPieceInfo = setPiecesManager.GetPieceInfo( ref setpieceIndex);
				}
				else
				{
					currentPieceInfo = setPiecesManager.GetSetpieceInfoOfType( currentType, ref setpieceIndex );
					if( setpieceIndex >= 0 )
					{
						setpieceIndexes.Add( setpieceIndex );
					}
					else
					{
						Debug.LogError("Negative Setpiece Index - Oh Noety! " + currentType );
					}
				}

	            LoadSetpiece( currentPieceInfo );
			}
			else
			{
				Debug.LogError("No entrances - Oh Noety!" );
			}
		}

		// The increment lands in the caller's local copy; the next step recomputes currentIndex
		// from setpiecesCount.
		currentIndex++;
	}

    /// <summary>
    /// Start asks the manager with no direction, a fixed position value of 66 and zero entrances.
    /// Any other type needs an open primary entrance and picks one at random. Finish is decided
    /// here: the result names the direction opposite the entrance alignment, in the continue or
    /// final variant given by exitRoomDoorType. An Up entrance with a continue door gives
    /// FinishContinueDown, and any alignment other than Up, Down or Right gives the Right variant.
    /// No entrances, or an unhandled door type, yields None.
    /// </summary>
    protected SetpieceType GetConnectableType( ref List<LevelSegment> primaryEntrances, SetpieceType type )
    {
		if( type == SetpieceType.Start )
		{
			return setPiecesManager.GetConnectableType( Direction.None, 66f, type, 0, setpiecesCount );
		}
		else if( primaryEntrances.Count > 0 )
		{
			// Use a different algorithm to tack on the exit!
			if( type == SetpieceType.Finish )
			{
				// The random entrance is used only to read its alignment; SetCurrentEntrance later
				// picks the entrance the piece actually attaches to.
				int index = Random.Range( 0, primaryEntrances.Count );

				Direction alignment = primaryEntrances[index].levelEntranceAlignment;

				if( exitRoomDoorType == DoorType.ContinueDoor )
					{
						if( alignment == Direction.Up )
						{
							return SetpieceType.FinishContinueDown;
						}
						else if( alignment == Direction.Down )
						{

							return SetpieceType.FinishContinueUp;
						}
						else if( alignment == Direction.Right )
						{
							return SetpieceType.FinishContinueLeft;
						}
						else
						{
							return SetpieceType.FinishContinueRight;
						}
					}
					else if( exitRoomDoorType == DoorType.FinalDoor )
					{
						if( alignment == Direction.Up )
						{
							return SetpieceType.FinishFinalDown;
						}
						else if( alignment == Direction.Down )
						{
							return SetpieceType.FinishFinalUp;
						}
						else if( alignment == Direction.Right )
						{
							return SetpieceType.FinishFinalLeft;
						}
						else
						{
							return SetpieceType.FinishFinalRight;
						}
					}
			}
			else
			{
				// Non-finish types pass the chosen entrance's alignment, its world x position and
				// the number of open entrances to the manager.
				LevelSegment entrance = primaryEntrances[Random.Range( 0, primaryEntrances.Count )];

				return setPiecesManager.GetConnectableType( 
																	entrance.levelEntranceAlignment,
																	entrance.transform.position.x,
																	type,
																	primaryEntrances.Count,
																	setpiecesCount );
			}
		}
		else
		{
			Debug.LogError("No entrances - Oh Noety!" );
		}

		return SetpieceType.None;
    }

    /// <summary>
    /// Chooses the entrance the next piece attaches to and removes it from the open list. When
    /// there are several, the first one in list order that the prefab can connect to is used. A
    /// single entrance is taken without a connection check. If none fits, currentEntrance is set to
    /// null and an error is logged, so PlaceSetpiece falls back to its fixed position.
    /// </summary>
    protected void SetCurrentEntrance( ref List<LevelSegment> primaryEntrances, LevelSetpiece currentPiecePrefab  )
    {
    	if( primaryEntrances.Count > 0 )
    	{
    		
    		if(primaryEntrances.Count > 1)
    		{
				for( int i = 0; i < primaryEntrances.Count; i ++ )
				{						
					if( currentPiecePrefab.CanConnectTo( primaryEntrances[i].levelEntranceAlignment ) )
					{
	    				currentEntrance = primaryEntrances[i];
						primaryEntrances.RemoveAt( i );
	    				return;
	    			}
				}
			}
			else
			{
	    		currentEntrance = primaryEntrances[0];
				primaryEntrances.RemoveAt( 0 );
	    		return;
			}
    	}
    	currentEntrance = null;
    	Debug.LogError("Could not find connectable entrance!! Entrances Count = " + primaryEntrances.Count );
    }

    /// <summary>
    /// Collects static GameObjects from parent down through four levels of descendants, with each
    /// numbered helper handling one depth. FindAllStaticChildren4 does not recurse, so objects
    /// deeper than the fourth level are never visited. Results are appended to the list the caller
    /// supplies.
    /// </summary>
    public static void FindAllStaticChildren( Transform parent, ref List<GameObject> returnList )
    {
        // check if it's static
        if( parent.gameObject.isStatic )
        {
            returnList.Add(parent.gameObject);
        }

        for( int i= 0; i < parent.childCount; i ++ )
        {
            FindAllStaticChildren1( parent.GetChild(i), ref returnList);
        }
    }

    public static void FindAllStaticChildren1( Transform parent, ref List<GameObject> returnList )
    {
        // check if it's static
        if( parent.gameObject.isStatic )
        {
            returnList.Add(parent.gameObject);
        }

        for( int i= 0; i < parent.childCount; i ++ )
        {
            FindAllStaticChildren2( parent.GetChild(i), ref returnList);
        }
    }

    public static void FindAllStaticChildren2( Transform parent, ref List<GameObject> returnList )
    {
        // check if it's static
        if( parent.gameObject.isStatic )
        {
            returnList.Add(parent.gameObject);
        }

        for( int i= 0; i < parent.childCount; i ++ )
        {
            FindAllStaticChildren3( parent.GetChild(i), ref returnList);
        }
    }

    public static void FindAllStaticChildren3( Transform parent, ref List<GameObject> returnList )
    {
        // check if it's static
        if( parent.gameObject.isStatic )
        {
            returnList.Add(parent.gameObject);
        }

        for( int i= 0; i < parent.childCount; i ++ )
        {
            FindAllStaticChildren4( parent.GetChild(i), ref returnList);
        }
    }

    public static void FindAllStaticChildren4( Transform parent, ref List<GameObject> returnList )
    {
        // check if it's static
        if( parent.gameObject.isStatic )
        {
            returnList.Add(parent.gameObject);
        }
    }
    
	/// <summary>
	/// Marks parent static, then does the same for its children, grandchildren and
	/// great-grandchildren and gives those descendants the parent's layer. The parent's own layer
	/// is left as it is, and deeper objects are not touched.
	/// </summary>
	public void MakeChildrenStatic( Transform parent )
	{
        parent.gameObject.isStatic = true;

        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenStaticLayer1( parent.GetChild(i), parent.gameObject.layer );
        }
	}

    protected void MakeChildrenStaticLayer1( Transform parent, int layerMask )
    {
        parent.gameObject.isStatic = true;
        parent.gameObject.layer = layerMask;

        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenStaticLayer2( parent.GetChild(i), layerMask );
        }
    }

    protected void MakeChildrenStaticLayer2( Transform parent, int layerMask )
    {
        parent.gameObject.isStatic = true;
        parent.gameObject.layer = layerMask;

        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenStaticLayer3( parent.GetChild(i), layerMask );
        }
    }

    protected void MakeChildrenStaticLayer3( Transform parent, int layerMask )
    {
        parent.gameObject.isStatic = true;
        parent.gameObject.layer = layerMask;
    }

	/// <summary>
	/// Copies parent's layer to descendants down to three levels without changing static flags;
	/// parent itself is not changed.
	/// </summary>
	public void MakeChildrenSameLayer( Transform parent )
	{
        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenSameLayer1( parent.GetChild(i), parent.gameObject.layer );
        }
	}

    protected void MakeChildrenSameLayer1( Transform parent, int layerMask )
    {
        parent.gameObject.layer = layerMask;

        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenSameLayer2( parent.GetChild(i), layerMask );
        }
    }

    protected void MakeChildrenSameLayer2( Transform parent, int layerMask )
    {
        parent.gameObject.layer = layerMask;

        for( int i= 0; i < parent.childCount; i ++ )
        {
            MakeChildrenSameLayer3( parent.GetChild(i), layerMask );
        }
    }

    protected void MakeChildrenSameLayer3( Transform parent, int layerMask )
    {
        parent.gameObject.layer = layerMask;
    }

	/// <summary>
	/// Returns the saved setpiece index list, or an empty list when
	/// GameController.generateSavedLevel is off. A per-hero count that reads -1 means the per-hero
	/// keys are absent, and the older unsuffixed keys are used instead. Entries missing from either
	/// set read as -1. A per-hero count of 0 logs an error and returns an empty list.
	/// </summary>
	protected static List<int> LoadPreviousGeneration()
	{
		List<int> returnList = new List<int>();

		if( GameController.generateSavedLevel )
		{
			int setPiecesCount = P31Prefs.GetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString(), -1 );
			// After ClearPreviousGeneration both counts are -1, so this fallback loop runs zero
			// times and the list comes back empty.
			if( setPiecesCount < 0 )
			{
				// Compatibility with save games from before per-hero saves - forgiving because lose nothing
				setPiecesCount = P31Prefs.GetInt( "LevelGenerator_SetpiecesCount" );

				for( int i = 0; i < setPiecesCount; i++ )
				{
					returnList.Add( P31Prefs.GetInt( "LevelGenerator_Setpiece_" + i, -1 ) );
				}
			}
			else
			{
				setPiecesCount = P31Prefs.GetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString() );

				if( setPiecesCount > 0 )
				{
					for( int i = 0; i < setPiecesCount; i++ )
					{
						returnList.Add( P31Prefs.GetInt( "LevelGenerator_Setpiece_" + Map.heroType.ToString() + "_" + i, -1 ) );
					}
				}
				else
				{
					Debug.LogError("No Generated Level Found!");
				}
			}
		}
		else
		{
			Debug.Log("No Generated Level ");
		}

		return returnList;
	}

	/// <summary>
	/// Resets both the legacy keys and the current hero's keys. Setpiece counts become -1, which
	/// LoadPreviousGeneration treats as absent, chest counters become 0 and the saved level name
	/// becomes empty; the in-memory chest counters are zeroed too. Individual setpiece entries stay
	/// stored but are not read while the counts are -1.
	/// </summary>
	public static void ClearPreviousGeneration()
	{
		P31Prefs.SetInt( "LevelGenerator_ChestsOpened", 0 );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret", 0 );

		P31Prefs.SetInt( "LevelGenerator_SetpiecesCount", -1);
		P31Prefs.SetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString(), -1 );

		P31Prefs.SetString("LevelGenerator_LevelName_" + Map.heroType.ToString(), string.Empty );

		P31Prefs.SetInt( "LevelGenerator_ChestsOpened_" + Map.heroType.ToString(), 0 );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret_" + Map.heroType.ToString(), 0 );
		usedChestSecret = 0;
		usedChests = 0;
	}

	/// <summary>
	/// Copies the unsuffixed save into the current hero's keys: the count, each setpiece index
	/// (missing entries as -1), the level name and both chest counters. It then zeroes the
	/// unsuffixed chest counters. The copy loop reads the per-hero count that was just written.
	/// </summary>
	public static void CorrectOldSaves()
	{
		Debug.LogError("Correct old Saves Level Generator!" );
		P31Prefs.SetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString(), P31Prefs.GetInt( "LevelGenerator_SetpiecesCount") );

		int setPieceCount = 0;

		setPieceCount = P31Prefs.GetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString(), 0 );

		for( int i = 0; i < setPieceCount; i++ )
		{
			P31Prefs.SetInt( "LevelGenerator_Setpiece_" + Map.heroType.ToString() + "_" + i , P31Prefs.GetInt( "LevelGenerator_Setpiece_" + i, -1 ) );
		}

		P31Prefs.SetString( "LevelGenerator_LevelName_" + Map.heroType.ToString(), P31Prefs.GetString("LevelGenerator_LevelName" ) );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpened_" + Map.heroType.ToString(), P31Prefs.GetInt( "LevelGenerator_ChestsOpened" ) );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret_" + Map.heroType.ToString(), P31Prefs.GetInt( "LevelGenerator_ChestsOpenedSecret" ) );

		P31Prefs.SetInt( "LevelGenerator_ChestsOpened", 0 );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret", 0 );
	}

	/// <summary>
	/// Zeroes the normal and secret chest counters in the legacy keys, in the current hero's keys
	/// and in memory; setpiece data is kept.
	/// </summary>
	public static void ClearSavedChests()
	{
		P31Prefs.SetInt( "LevelGenerator_ChestsOpened", 0 );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpened_" + Map.heroType.ToString(), 0 );

		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret", 0 );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret_" + Map.heroType.ToString(), 0 );

		usedChestSecret = 0;
		usedChests = 0;
	}

	/// <summary>
	/// Only the in-memory count changes; SaveChestsOpen writes it under the current hero.
	/// </summary>
	public static void IncreaseChestsOpen()
	{
		usedChests ++;
	}

	public static void IncreaseSecretChestsOpen()
	{
		usedChestSecret ++;
	}

	public static void SaveChestsOpen()
	{	
		P31Prefs.SetInt( "LevelGenerator_ChestsOpened_" + Map.heroType.ToString(), usedChests );
		P31Prefs.SetInt( "LevelGenerator_ChestsOpenedSecret_" + Map.heroType.ToString(), usedChestSecret );
	}

	/// <summary>
	/// Writes the current scene name, the index count and each index under keys suffixed with the
	/// hero type, then calls GameController.SaveProgress. Entries left past the new count by a
	/// longer earlier save stay stored but are not read, because LoadPreviousGeneration stops at
	/// the count.
	/// </summary>
	public static void Save(List<int> setpieceIndexes)
	{
		P31Prefs.SetString("LevelGenerator_LevelName_" + Map.heroType.ToString(), Loader.currentScene );

		P31Prefs.SetInt( "LevelGenerator_SetpiecesCount_" + Map.heroType.ToString(), setpieceIndexes.Count );
		for( int i = 0; i < setpieceIndexes.Count; i++ )
		{
			P31Prefs.SetInt( "LevelGenerator_Setpiece_" + Map.heroType.ToString() + "_" + i , setpieceIndexes[i] );
		}

		GameController.SaveProgress();
	}
    
	/// <summary>
	/// Starts the frame-by-frame teardown in Update; enabling the component makes Update run.
	/// </summary>
	public void DestroyLevel()
	{
	    enabled = true;
	    destroyingSelf = true;
	}

    /// <summary>
    /// Tears down one object; a null transform is ignored. It sends DestroySelf without requiring a
    /// receiver and calls DestroySelf on its Sprite component. It destroys its mesh, MeshFilter and
    /// each renderer material immediately, then queues the renderer and the GameObject for
    /// destruction at the end of the frame.
    /// </summary>
    protected static void DestroyTransform( Transform destroyTransform )
    {
        if( destroyTransform != null )
        {
			destroyTransform.SendMessage("DestroySelf", SendMessageOptions.DontRequireReceiver );
	        Sprite sprite = destroyTransform.GetComponent<Sprite>();
	        if( sprite != null )
	        {
	            sprite.DestroySelf();
	        }

	        MeshFilter meshFilter = destroyTransform.GetComponent<MeshFilter>();
	        if( meshFilter != null )
	        {
	            if( meshFilter.mesh != null )
	            {
	                Object.DestroyImmediate(meshFilter.mesh);
	                meshFilter.mesh = null;
	            }

	            Object.DestroyImmediate( meshFilter );
	        }
	        
	        // destroy the materials here
	        if( destroyTransform.renderer != null )
	        {
	            Material[] materials = destroyTransform.renderer.materials;
	            
	            for( int k = 0; k < materials.Length; k ++ )
	            {
	                Object.DestroyImmediate( materials[k] );
	            }
	            
	            Object.Destroy( destroyTransform.renderer );
	        }

	        Object.Destroy( destroyTransform.gameObject );
    	}
    }

    /// <summary>
    /// Runs DestroyTransform on parent and on four levels of descendants, children before their
    /// parent. Anything deeper is not passed through DestroyTransform and goes only when its
    /// ancestor's GameObject is destroyed.
    /// </summary>
    public static void DestroyObjectCompletely( Transform parent )
    {
        for( int i= 0; i < parent.childCount; i ++ )
        {
            DestroyParentAndChildren1( parent.GetChild(i) );
        }

        DestroyTransform( parent );
    }


    protected static void DestroyParentAndChildren1( Transform parent )
    {
        for( int i= 0; i < parent.childCount; i ++ )
        {
            DestroyParentAndChildren2( parent.GetChild(i) );
        }

        DestroyTransform( parent );
    }

    protected static void DestroyParentAndChildren2( Transform parent )
    {
        for( int i= 0; i < parent.childCount; i ++ )
        {
            DestroyParentAndChildren3( parent.GetChild(i) );
        }

        DestroyTransform( parent );
    }

    protected static void DestroyParentAndChildren3( Transform parent )
    {
        for( int i= 0; i < parent.childCount; i ++ )
        {
            DestroyTransform( parent.GetChild(i) );
        }

        DestroyTransform( parent );
    }

    public static void DestroyMesh( Mesh mesh )
    {
        Object.Destroy( mesh );
    }

    public static void DestroyAnyObject( Object o )
    {
        Object.Destroy( o );
    }

    /// <summary>
    /// Registers every material of every renderer under the setpiece, children included, with the
    /// map as a shared material, and registers its main texture as a saved texture.
    /// </summary>
    protected void AddTextures( LevelSetpiece setPiece )
    {
        Component[] components = setPiece.gameObject.GetComponentsInChildren( typeof( Renderer ) );

        for( int i = 0; i < components.Length; i ++ )
        {
            Renderer renderer = components[i] as Renderer;
            if( renderer != null )
            {
                for( int j = 0; j < renderer.materials.Length; j ++ )
                {
                    map.AddSharedMaterial( renderer.materials[j] );
                    map.AddSavedTexture( renderer.materials[j].mainTexture );
                }
            }
            else
            {
                Debug.LogError("Fail? How?");
            }
        }
    }

    /// <summary>
    /// Adds a chest once; registering the same chest again is ignored.
    /// </summary>
    public void RegisterChest( Chest chest )
    {
        if( !chests.Contains( chest ) )
        {
            chests.Add( chest );
        }
    }

    /// <summary>
    /// First disables some optional chests. Each chest with a spawn chance below 1 adds its miss
    /// chance, times 0.75 with the FindMoreItems perk, and the sum is rounded down. Chances 0.5,
    /// 0.5 and 0.75 sum to 1.75, so one chest is disabled; with the perk the sum is 1.3125, still
    /// one. Then the saved open counts for the current hero are reloaded, and that many
    /// still-unused normal and secret chests are opened.
    /// </summary>
    protected void CalculateChests()
    {
        float sensitiveChestAmount = ContentController.IsUnlocked( PerkType.FindMoreItems ) ? 0.75f : 1f;

        float returnNumber = 0f;

        for( int i = 0; i < chests.Count; i ++ )
        {
            if( chests[i].chanceToSpawn < 1f )
            {
                returnNumber += (1f - chests[i].chanceToSpawn) * sensitiveChestAmount;
            }
        }

        int amountToDisable = (int)Mathf.Floor( returnNumber );

        if( amountToDisable > 0 )
        {
            // Each pass builds a weighted list in which a chest appears once per whole step below
            // ten times its miss chance. Chance 0.5 gives 5 entries, and 0.75 gives 3 because 2.5
            // is exceeded at k = 2. The picked chest is removed from chests, so it cannot be
            // picked again and is skipped when chests are opened below.
            for( int i = 0; i < amountToDisable; i ++ )
            {
                // Basically working out statistically which chests are to disable
                List<Chest> chanceList = new List<Chest>();
                for( int j = 0; j < chests.Count; j ++ )
                {
                    if( chests[j] != null && chests[j].chanceToSpawn < 1f )
                    {
                        for( int k = 0; k < ( 1f - chests[j].chanceToSpawn ) * 10f; k ++ )
                        {
                            chanceList.Add( chests[j] );
                        }
                    }
                }

                // now we have a list of elements to disable!
                int chancy = UnityEngine.Random.Range( 0, chanceList.Count );
                Chest disableThisOne = chanceList[ chancy ];
                chests.Remove( disableThisOne );
                disableThisOne.DisableChest();
            }
        }

        // NOW WE DEAL WITH THE OPENING OF CHESTS.

        usedChests = P31Prefs.GetInt( "LevelGenerator_ChestsOpened_" + Map.heroType.ToString(), 0 );
        usedChestSecret = P31Prefs.GetInt( "LevelGenerator_ChestsOpenedSecret_" + Map.heroType.ToString(), 0 );

        // The counters now hold the saved per-hero values, replacing whatever was counted in
        // memory before.
        if( usedChests > 0 || usedChestSecret > 0 )
        {
            Debug.Log("Opening Chests");
            List<Chest> normalChests = new List<Chest>();
            List<Chest> secretChests = new List<Chest>();

            // Only chests not yet used go into the two lists, in registration order.
            for( int i = 0; i < chests.Count; i ++ )
            {
                if( chests[i] != null && !chests[i].IsUsed() )
                {
                	if(chests[i].secret)
                	{
                    	secretChests.Add( chests[i] );
                    }
                    else
                    {
                    	normalChests.Add( chests[i] );
                    }
                }
            }

            // Opens the first chests in list order, never more than exist: 4 saved openings with 3
            // normal chests opens all 3.
            for( int i = 0; i < Mathf.Min( normalChests.Count, usedChests ); i ++ )
            {
                normalChests[i].OpenChest();
            }

            for( int i = 0; i < Mathf.Min( secretChests.Count, usedChestSecret ); i ++ )
            {
                secretChests[i].OpenChest();
            }
        }
    }
}
