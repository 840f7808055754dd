/*
 * Marks a map position for a swarm and works out the tiles where its members appear. IsTenticle,
 * IsChasm and IsWall read the tile under the marker from the map and store the answers in the
 * public entrance flags. The map is fetched from SingletonLoader on first need and kept in map.
 * GetSpawnPositions reads and sets those same flags and lays a rows by collumns grid centred on
 * the marker tile, then filters it by entrance kind. The first usable tile fixes
 * chasmEntranceJumpingDirection, and later calls keep that direction. DestroySelf drops the held
 * references.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Level Generation/Level Swarm Marker")]
public class LevelSwarmMarker: MonoBehaviour {
	
	public int swarmTriggerRange = 8; // how far away the hero can be to trigger the swarm

	public bool swarmCentre;
	public bool swarmTrigger;
	public bool overrideSwarmSize;
	public float swarmMinionsMultiplier = 1f;
	public float swarmLeadersMultiplier = 1f;
	public float swarmRetreatRangeMultiplier = 1f;
	
	
	public bool chasmEntrance;
	public bool wallEntrance;
	public bool swarmEntrance = true;
	public bool tenticleEntrance;
	public bool canLurk = true;
	public int rows = 1;
	public int collumns = 1;
	
	public bool swarmPatrolPoint;
	public int swarmRange = 25;
	
	// jump in this direction when at a chasm
	public Direction chasmEntranceJumpingDirection;
	
	public bool isMaggotSwarm;
	public bool boss;
	
	public UsableObject useUponLeaderDeath;
	
	private Map map;
	
	/// <summary>
	/// Once tenticleEntrance is false it stays false, and this returns false without touching the
	/// map. When it is true, it is checked against the tile under the truncated position and
	/// cleared if that tile is not water, so this check can only narrow the flag.
	/// </summary>
	public bool IsTenticle(){
		if (!tenticleEntrance){
			return tenticleEntrance;
		}
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		if (map == null){
			map = SingletonLoader.GetMap();
		}
		tenticleEntrance = tenticleEntrance && map.IsTileWater(x, z);
		return tenticleEntrance;
	}
	/// <summary>
	/// A tentacle marker is never a chasm. A true chasmEntrance is returned as it is; otherwise the
	/// tile is looked up on every call, so only a true result is effectively kept.
	/// </summary>
	public bool IsChasm(){
		if (tenticleEntrance){
			return false;
		}
		if (chasmEntrance){
return chasmEntrance;
}
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		if (map == null){
			map = SingletonLoader.GetMap();
		}
		chasmEntrance = map.IsTileChasm(x, z);
		return chasmEntrance;
	}
	/// <summary>
	/// Works the same way as IsChasm, for wall tiles.
	/// </summary>
	public bool IsWall(){
		if (tenticleEntrance){
			return false;
		}
		if (wallEntrance){
return wallEntrance;
}
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		if (map == null){
			map = SingletonLoader.GetMap();
		}
		wallEntrance = map.IsTileWall(x, z);
		return wallEntrance;
	}
	
	public Point GetPatrolPosition(){
		// The int cast truncates toward zero, so x 4.9 gives tile 4 and x -0.5 gives tile 0.
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		return new Point(x, z);
	}
	
	/// <summary>
	/// i runs from -rows/2 up to but not including -rows/2 + rows, so rows 3 gives -1..1 and rows 4
	/// gives -2..1; collumns does the same on z. A rows or collumns of 0 or less gives no
	/// positions.
	/// </summary>
	public List<Point> GetSpawnPositions(){
		List<Point> points = new List<Point>();
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		
		if (map == null){
			map = SingletonLoader.GetMap();
		}
		// This branch is tested before the tentacle one, so a marker on a chasm or wall tile takes
		// it even when tenticleEntrance is set. It also switches on chasmEntrance or wallEntrance
		// to match the tile.
		if (chasmEntrance || wallEntrance || map.IsTileChasm(x, z) || map.IsTileWall(x, z)){
			if (map.IsTileChasm(x, z)){
				chasmEntrance = true;
			}
			if (map.IsTileWall(x, z)){
				wallEntrance = true;
			}
			for(int i = -rows/2; i < -rows / 2 + rows; i++){
				for(int j = -collumns/2; j < -collumns / 2 + collumns; j++){
					// Only non-ground tiles qualify. The first one with a ground neighbour fixes
					// the direction, tried in the order Up (z+1), Down (z-1), Right (x+1), Left
					// (x-1). After that a tile is added only if ground lies in that same
					// direction, and this also holds on later calls.
					if (!map.IsTileGround(x+i, z+j)){
						if (chasmEntranceJumpingDirection == Direction.None){
							if (map.IsTileGround(x+i, z+j+1)){
								chasmEntranceJumpingDirection = Direction.Up;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i, z+j-1)){
								chasmEntranceJumpingDirection = Direction.Down;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i+1, z+j)){
								chasmEntranceJumpingDirection = Direction.Right;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i-1, z+j)){
								chasmEntranceJumpingDirection = Direction.Left;
								points.Add(new Point(x+i, z+j));
							}
						} else if (chasmEntranceJumpingDirection == Direction.Up && map.IsTileGround(x+i, z+j+1)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Down && map.IsTileGround(x+i, z+j-1)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Right && map.IsTileGround(x+i+1, z+j)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Left && map.IsTileGround(x+i-1, z+j)){
							points.Add(new Point(x+i, z+j));
						}
					}
				}
			}
		} else if (tenticleEntrance){
			for(int i = -rows/2; i < -rows / 2 + rows; i++){
				for(int j = -collumns/2; j < -collumns / 2 + collumns; j++){
					// Only water tiles qualify, and points.Count<1 stops after the first one is
					// added, so this branch returns at most one position.
					if (map.IsTileWater(x+i, z+j) && points.Count<1){
						if (chasmEntranceJumpingDirection == Direction.None){
							if (map.IsTileGround(x+i, z+j+1)){
								chasmEntranceJumpingDirection = Direction.Up;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i, z+j-1)){
								chasmEntranceJumpingDirection = Direction.Down;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i+1, z+j)){
								chasmEntranceJumpingDirection = Direction.Right;
								points.Add(new Point(x+i, z+j));
							} else if (map.IsTileGround(x+i-1, z+j)){
								chasmEntranceJumpingDirection = Direction.Left;
								points.Add(new Point(x+i, z+j));
							}
						} else if (chasmEntranceJumpingDirection == Direction.Up && map.IsTileGround(x+i, z+j+1)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Down && map.IsTileGround(x+i, z+j-1)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Right && map.IsTileGround(x+i+1, z+j)){
							points.Add(new Point(x+i, z+j));
						} else if (chasmEntranceJumpingDirection == Direction.Left && map.IsTileGround(x+i-1, z+j)){
							points.Add(new Point(x+i, z+j));
						}
					}
				}
			}
		} else {
			// A plain marker returns every tile of the grid: rows 2 and collumns 2 at tile (5, 7)
			// gives (4,6), (4,7), (5,6) and (5,7).
			for(int i = -rows/2; i < -rows / 2 + rows; i++){
				for(int j = -collumns/2; j < -collumns / 2 + collumns; j++){
					points.Add(new Point(x+i, z+j));
				}
			}
		}
		return points;
	}
	
	
/// <summary>
/// Only clears the map and useUponLeaderDeath references; the component itself stays.
/// </summary>
public void DestroySelf(){
map = null;
useUponLeaderDeath = null;
}
}
