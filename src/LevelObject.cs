using UnityEngine;
using System;

/// <summary>
/// An object in a level that counts as an obstacle rather than an actual physics object or terrain
/// </summary>
[AddComponentMenu("Level Generation/Level Object")]

public class LevelObject : MonoBehaviour {
	/// <summary>
	/// Size of object in tiles
	/// </summary>
	public int tilesWide = 1;
	public int tilesDeep = 1;
	/// <summary>
	/// Tiles the object contains/occupies
	/// </summary>
	public TileProperty[] tiles;
	/// <summary>
	/// Prevent us from automatically snapping the position to the tile grid?
	/// </summary>
	public bool forcePosition;
	/// <summary>
	/// Resets the all tiles inside the LevelObject into the tileproperty
	/// </summary>
	public void ResetTiles (TileProperty tileproperty) {
		// Tiles are stored width-major, index = width * tilesDeep + depth, which is the order
		// Start reads them back in.
		tiles = new TileProperty[tilesWide * tilesDeep];
		int tileNumber = 0;
		for (int width = 0; width < tilesWide; width++) {
			for (int depth = 0; depth < tilesDeep; depth++) {
				tiles [tileNumber] = tileproperty;
				tileNumber++;
				if (tileNumber >= tiles.Length)
					return;
			}
		}
	}
	/// <summary>
	/// Snaps the object's position to the tile grid
	/// </summary>
	public void SnapPosition()
	{
		if (!forcePosition)
		{
			if (tilesDeep == 1 && tilesWide == 1)
			{
				// Rounding x - 0.5 and then adding 0.5 moves x to the nearest tile centre, for
				// example 2.2 gives round(1.7) + 0.5 = 2.5.
				transform.localPosition = new Vector3 (Mathf.Round (transform.localPosition.x - 0.5f) + 0.5f, transform.localPosition.y, Mathf.Round (transform.localPosition.z - 0.5f) + 0.5f);
			}
			else if (!forcePosition)
			{
				if (tilesWide % 2 == 1 && tilesDeep % 2 == 1)
				{
					transform.localPosition = new Vector3 (Mathf.Round (transform.localPosition.x - 0.5f) + 0.5f, transform.localPosition.y, Mathf.Round (transform.localPosition.z - 0.5f) + 0.5f);
				}
				if (tilesWide % 2 == 0 && tilesDeep % 2 == 1)
				{
					transform.localPosition = new Vector3 (Mathf.Round (transform.localPosition.x), transform.localPosition.y, Mathf.Round (transform.localPosition.z - 0.5f) + 0.5f);
				}
				if (tilesWide % 2 == 1 && tilesDeep % 2 == 0)
				{
					transform.localPosition = new Vector3 (Mathf.Round (transform.localPosition.x - 0.5f) + 0.5f, transform.localPosition.y, Mathf.Round (transform.localPosition.z));
				}
				if (tilesWide % 2 == 0 && tilesDeep % 2 == 0)
				{
					transform.localPosition = new Vector3 (Mathf.Round (transform.localPosition.x), transform.localPosition.y, Mathf.Round (transform.localPosition.z));
				}
			}
		}
	}
	void Start () {
		//sets the position of the object so it lines up with the tile grid
		Map map = SingletonLoader.GetMap ();
		if (!forcePosition)
		{
			if (tilesWide % 2 == 1 && tilesDeep % 2 == 1)
			{
				// Odd sizes sit on a tile centre and even sizes on a grid line. Floor is used
				// here, so 2.9 becomes 2.5, whereas SnapPosition would round it to 3.5.
				transform.localPosition = new Vector3 (Mathf.Floor (transform.localPosition.x) + 0.5f, transform.localPosition.y, Mathf.Floor (transform.localPosition.z) + 0.5f);
			}
			if (tilesWide % 2 == 0 && tilesDeep % 2 == 1)
			{
				transform.localPosition = new Vector3 (Mathf.Floor (transform.localPosition.x), transform.localPosition.y, Mathf.Floor (transform.localPosition.z) + 0.5f);
			}
			if (tilesWide % 2 == 1 && tilesDeep % 2 == 0)
			{
				transform.localPosition = new Vector3 (Mathf.Floor (transform.localPosition.x) + 0.5f, transform.localPosition.y, Mathf.Floor (transform.localPosition.z));
			}
			if (tilesWide % 2 == 0 && tilesDeep % 2 == 0)
			{
				transform.localPosition = new Vector3 (Mathf.Floor (transform.localPosition.x), transform.localPosition.y, Mathf.Floor (transform.localPosition.z));
			}
		}
		// Casting truncates toward zero, so a snapped 3.5 becomes tile 3. This reads the world
		// position, while snapping changed the local position.
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		int count = 0;
		//sets the tiles in the level generator for the object
		if (tiles != null && tiles.Length > 0)
		{
			// Offsets are centred on the snapped position: 3 wide gives -1..1 and 4 wide gives
			// -2..1, so even sizes reach one tile further in the negative direction.
			for (int width = -tilesWide/2; width < -tilesWide/2 + tilesWide; width++)
			{
				for (int depth = -tilesDeep/2; depth < -tilesDeep/2 + tilesDeep; depth++)
				{
					// If the tiles array is shorter than the footprint, the remaining covered
					// tiles are left unchanged on the map.
					if (count >= tiles.Length)
						return;
					// Unaffected leaves the map tile as it is.
					if (tiles [count] != TileProperty.Unaffected) {
						if (tiles [count] == TileProperty.Wall)
							map.MakeTileWall (x + width, z + depth);
						else if (tiles [count] == TileProperty.Unwalkable)
							map.MakeTileImpassable (x + width, z + depth);
					}
					count++;
				}
			}
		} else {
			// With no tile layout, only the object's own tile becomes a wall, whatever its size.
			map.MakeTileWall ((int)transform.position.x, (int)transform.position.z);
		}
	}
}
