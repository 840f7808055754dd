/*
 * Provides the map's helpers for pausing and restoring enemies, finding the end-room tile, picking
 * items, testing distances from the hero, placing hidden spawns, and choosing and striking enemy
 * targets within an arc. Nearly every test measures against the hero's x and z. StopAllEnemies and
 * DisableAllEnemies each clear their list before filling it, so the matching resume or re-enable
 * call restores only what the latest call recorded. Many methods write shared map fields (xDiff,
 * zDiff, sqrDist, angle, heroX, heroZ) instead of locals, so after a call those fields hold values
 * for the last unit examined.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Map : MonoBehaviour
{
	/// <summary>
	/// Makes the hero vulnerable again and tells each regular enemy to cancel its idle state;
	/// greaterEnemies are not touched.
	/// </summary>
	public void StopEnemiesIdle(){
		hero.invulnerable = false;	
		for(int a = 0; a < enemies.Count; a++){
			enemies[a].CancelIdle();
		}
	}
	
	/// <summary>
	/// Deactivates every active regular and greater enemy together with its children, and records
	/// them so ResumeAllEnemies brings back exactly these. Enemies that were already inactive are
	/// not recorded and stay inactive on resume.
	/// </summary>
	public void StopAllEnemies(){
		stoppedEnemies.Clear();
		for(int a = 0; a < enemies.Count; a++){
			if(enemies[a].gameObject.active){
				stoppedEnemies.Add(enemies[a]);
				enemies[a].gameObject.SetActiveRecursively(false);
			}
		}
		for(int a = 0; a < greaterEnemies.Count; a++){
			if(greaterEnemies[a].gameObject.active){
				stoppedEnemies.Add(greaterEnemies[a]);
				greaterEnemies[a].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Hands each recorded enemy to its own Resume rather than reactivating it here, skipping null
	/// entries, then empties the list so a second call does nothing.
	/// </summary>
	public void ResumeAllEnemies(){
		if(stoppedEnemies != null){
			for(int a = 0; a < stoppedEnemies.Count; a++){
				if(stoppedEnemies[a] != null){
					stoppedEnemies[a].Resume();
				}
			}
			stoppedEnemies.Clear();
		}
	}
	
	/// <summary>
	/// Unlike StopAllEnemies, leaves the objects active and only switches off each active regular
	/// enemy's component, which in Unity stops its Update calls; greater enemies are not included.
	/// </summary>
	public void DisableAllEnemies(){
		disabledEnemies.Clear();
		for(int a = 0; a < enemies.Count; a++){
			if(enemies[a].gameObject.active){
				disabledEnemies.Add(enemies[a]);
				enemies[a].enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Re-enables the components recorded by the latest DisableAllEnemies, skipping null entries,
	/// then clears the list.
	/// </summary>
	public void ReenableAllEnemies(){
		if(disabledEnemies != null){
			for(int a = 0; a < disabledEnemies.Count; a++){
				if(disabledEnemies[a] != null){
					disabledEnemies[a].enabled = true;
				}
			}
			disabledEnemies.Clear();
		}
	}
	
	/// <summary>
	/// Static entry point that delegates to the loaded map; with no map it falls back to 50 units
	/// along world forward from the hero's position, which needs the static hero to be set.
	/// </summary>
	public static UnityEngine.Vector3 GetEndRoomPositionStatic(){
		Map map = SingletonLoader.GetMap();
		
		if(map != null){
			return map.GetEndRoomPosition();
		}
		
		return hero.transform.position + Vector3.forward*50;
	}
	
	/// <summary>
	/// Returns endRoomPosition when its own tile is ground; otherwise it searches growing squares
	/// around that position for a ground tile and, failing that, returns the original position.
	/// </summary>
	public Vector3 GetEndRoomPosition(){
		if(IsTileGround(endRoomPosition.x, endRoomPosition.z) == true){
				return endRoomPosition;
		}
		// Each pass scans offsets from -size to size-1 on both axes, so size 2 tries -2..1. Inner
		// tiles are rescanned on every larger pass, and the first hit in x-then-z order wins,
		// which is not always the nearest one. Sizes run from 2 to 28.
		for(int size = 2; size < 29; size++){
			for(int x = -size; x < size; x++){
				// Only coordinates above 1 are tried, which keeps the search off the first two
				// rows and columns: endRoomPosition.x 2 with offset -1 gives 1 and is skipped.
				if(endRoomPosition.x + x > 1){
					for(int z = -size; z < size; z++){
						if(endRoomPosition.z + z > 1){
							if(IsTileGround(endRoomPosition.x + x, endRoomPosition.z + z) == true){
								// The found position gets y 0, whereas the direct hit above keeps
								// endRoomPosition's own y.
								return new Vector3(endRoomPosition.x + x,0,endRoomPosition.z + z);
							}
						}
					}
				}
			}
		}
		
		return endRoomPosition;
	}
	
	/// <summary>
	/// Sets both the hero's x/z fields and its transform, because the distance checks in this file
	/// read hero.x and hero.z rather than the transform.
	/// </summary>
	public void MoveHeroToEnd(){
		Vector3 endpos = GetEndRoomPosition();
		
		hero.x = endpos.x;
		hero.z = endpos.z;
		
		hero.transform.position = endpos;
	}
	
	public void AddHealth(){
		hero.health = hero.maxHealth;
	}
	
	public void GiveHeroRandomItem(){
		hero.GetRandomItem();
	}
	
	public void SetEndRoomPosition(Vector3 position){
		endRoomPosition = position;
	}
	
	public HeroType GetHeroType(){
		return heroType;
	}

	/// <summary>
	/// Blends the stored colour toward newColor by m (0 keeps it, 1 replaces it, 0.25 moves a
	/// quarter of the way) and applies the result to the scene's ambient light at once.
	/// </summary>
	public void AdjustAmbientColor(Color newColor, float m){
		ambientColorCorrectingDelay = true;
		ambientColorCorrecting = true;
		
		ambientColor = ambientColor*(1 - m) + newColor*m;
		RenderSettings.ambientLight = ambientColor;
	}
	
	/// <summary>
	/// Draws a random slot and, while that slot is null, redraws up to twice the array length. It
	/// can still return null if every draw hits an empty slot, and it returns null for an empty
	/// array.
	/// </summary>
	public Item GetRandomItem(){	
		if(items.Length > 0){
			int r = UnityEngine.Random.Range(0, items.Length);
			
			for(int a = 0, length = items.Length; items[r] == null && a < length*2; a++){
				r = UnityEngine.Random.Range(0, length);				
			}
			return items[r];
		}
		
		return null;
	}
	
	/// <summary>
	/// The heroType parameter hides the map's field of the same name, so the caller's value is
	/// tested. Compatible primary and secondary weapons are collected and one is chosen uniformly,
	/// or null is returned when none qualify.
	/// </summary>
	public Item GetRandomWeapon(HeroType heroType){	
		List<Item> potentialItems = new List<Item>();
		if(items.Length > 0){
			for(int a = 0; a < items.Length; a++){
				if(Inventory.IsCompatible(items[a].heroType, heroType)){
					if(items[a].itemType == ItemType.PrimaryWeapon || items[a].itemType == ItemType.SecondaryWeapon){
						potentialItems.Add(items[a]);
					}
				}
			}
		}
		
		if(potentialItems.Count > 0){
			return potentialItems[UnityEngine.Random.Range(0, potentialItems.Count)];
		}
		
		return null;
	}
	
	/// <summary>
	/// Starts at id modulo the length, so the same id maps to the same slot: id 13 with 10 items
	/// gives slot 3. If that slot is empty or incompatible, it redraws random slots, up to 2×length
	/// tries.
	/// </summary>
	public Item GetNormalItem(HeroType heroType, int id){	
		if(items.Length > 0){
			int index = id%items.Length;
			int a = 0;
			int length = items.Length;
		
			for(; (items[index] == null || Inventory.IsCompatible(items[index].heroType, heroType) == false) && a < length*2; a++){
				index = UnityEngine.Random.Range(0, length);
			}
			
			// a only reaches length*2 when every try failed, so that case returns null rather than
			// the last unusable slot.
			if(a < length*2){
				return items[index];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// No fallback here: the slot at id modulo the length is returned only when it is present and
	/// compatible, otherwise null.
	/// </summary>
	public Item GetSpecialItem(HeroType heroType, int id){	
		if(specialItems.Length > 0){
			int index = id%specialItems.Length;
			
			if(specialItems[index] != null && Inventory.IsCompatible(specialItems[index].heroType, heroType) == true){
				return specialItems[index];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Same slot rule as GetSpecialItem, applied to cheapItems.
	/// </summary>
	public Item GetCheapItem(HeroType heroType, int id){	
		if(cheapItems.Length > 0){
			int index = id%cheapItems.Length;
			
			if(cheapItems[index] != null && Inventory.IsCompatible(cheapItems[index].heroType, heroType) == true){
				return cheapItems[index];
			}
		}

		return null;
	}

	/// <summary>
	/// Moves the shared itemIndex cursor one slot forward with wrap-around and returns that entry;
	/// GetNextWeapon and GetNextSecondayWeapon advance the same cursor.
	/// </summary>
	public Item GetNextItem(){
		Debug.Log("Get Next Item " + itemIndex + "  length " + items.Length);
		if(items.Length > 0){
			itemIndex++;
			itemIndex = itemIndex%items.Length;
			return items[itemIndex];
		}
		return null;
	}
	
	/// <summary>
	/// Advances the cursor for at most one full lap and stops at the first primary weapon, or also
	/// at a secondary weapon when the map's own hero type is BladeMaster or DarkRanger.
	/// </summary>
	public Item GetNextWeapon(){
		int start = itemIndex;
		for(int a = 0; a < items.Length; a++){
			itemIndex++;
			itemIndex = itemIndex%items.Length;
			
			if(items[itemIndex].itemType == ItemType.PrimaryWeapon){
				return items[itemIndex];
			}else if((heroType == HeroType.BladeMaster || heroType == HeroType.DarkRanger)){
				if(items[itemIndex].itemType == ItemType.SecondaryWeapon){
					return items[itemIndex];
				}
			}
		}
		
		// If the lap found nothing, the cursor is restored and moved one step, so the caller gets
		// the next item whatever its type; an empty array skips the lap and yields null.
		itemIndex = start;
		if(items.Length > 0){
			itemIndex++;
			itemIndex = itemIndex%items.Length;
			return items[itemIndex];
		}
		return null;
	}
	
	/// <summary>
	/// Same lap-and-fallback scheme as GetNextWeapon, matching only secondary weapons regardless of
	/// hero type.
	/// </summary>
	public Item GetNextSecondayWeapon(){
		int start = itemIndex;
		for(int a = 0; a < items.Length; a++){
			itemIndex++;
			itemIndex = itemIndex%items.Length;
			
			if(items[itemIndex].itemType == ItemType.SecondaryWeapon){
				return items[itemIndex];
			}
		}
		
		itemIndex = start;
		if(items.Length > 0){
			itemIndex++;
			itemIndex = itemIndex%items.Length;
			return items[itemIndex];
		}
		return null;
	}

	/// <summary>
	/// Uses a box that depends on the side: where dz &lt; 4 it needs |dx| &lt; 10 and dz &gt; -7,
	/// and further ahead |dx| &lt; 12 and |dz| &lt; 13. A point 11 to the side and 2 ahead is not
	/// visible; 11 to the side and 6 ahead is.
	/// </summary>
	public bool IsEnemyVisible(float x, float z){
		if(z-hero.z<4){///this makes the spawn visibility circle closer
			if(Mathf.Abs(x-hero.x) < 10 && z-hero.z > -7){
				return true;
			}
		return false;
		
		}else if(Mathf.Abs(x-hero.x) < 12 && Mathf.Abs(z-hero.z) < 13){
			return true;
		}
		return false;	
	}
	
	/// <summary>
	/// Uses a single box, |dx| &lt; 10 and |dz| &lt; 13, without the split on z that the float
	/// overload applies.
	/// </summary>
	public bool IsEnemyVisible(Point p){
		
		if(Mathf.Abs(p.row-hero.x) < 10 && Mathf.Abs(p.collumn-hero.z) < 13){
			return true;
		}
		return false;	
	}
	
	/// <summary>
	/// linearDist gets the Manhattan distance |dx| + |dz| on every call, even when the result is
	/// false, and the point is playable below 30: dx 12 and dz 17 give 29, which is inside.
	/// </summary>
	public bool IsObjectInPlayableArea(float x, float z, ref float linearDist){
			
		xDiff = Mathf.Abs(x-hero.x);
		zDiff = Mathf.Abs(z-hero.z);
		
		linearDist = xDiff + zDiff;
		if(linearDist < 30){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reports linearDist the same way but tests a box: dx 11, dz 15 passes with linearDist 26,
	/// although it would fail IsObjectInNearbyArea.
	/// </summary>
	public bool IsObjectInNearlyVisible(float x, float z, ref float linearDist){
		
		xDiff = Mathf.Abs(x-hero.x);
		zDiff = Mathf.Abs(z-hero.z);
		
		linearDist = xDiff + zDiff;
		if(zDiff < 16 && xDiff < 12){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same Manhattan measure as IsObjectInPlayableArea with the tighter limit of 20.
	/// </summary>
	public bool IsObjectInNearbyArea(float x, float z, ref float linearDist){
		
		xDiff = Mathf.Abs(x-hero.x);
		zDiff = Mathf.Abs(z-hero.z);
		
		linearDist = xDiff + zDiff;
		if(linearDist < 20){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Square of half-width 19 around the hero, strict on both axes; the int overload below applies
	/// the same test.
	/// </summary>
	public bool IsEnemyInPlayableArea(float x, float z){
		
		if(Mathf.Abs(x-hero.x) < 19 && Mathf.Abs(z-hero.z) < 19){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Fills heroTile with the hero's tile and min and max with the exclusive bounds of the
	/// playable area around it, 19 tiles each way as in IsEnemyInPlayableArea: a trigger
	/// strictly inside them lies in the playable area.
	/// </summary>
	public void GetTriggerArea(ref Point min, ref Point max, ref Point heroTile){
		// The casts truncate toward zero, so a hero at x 5.9 is on tile row 5.
		heroTile = new Point((int)hero.x, (int)hero.z);
		min = new Point(heroTile.row - 19, heroTile.collumn - 19);
		max = new Point(heroTile.row + 19, heroTile.collumn + 19);
	}
	
	/// <summary>
	/// Returns the larger of |dx| and |dz|, truncated: dx 3.7 and dz -2 give 3.
	/// </summary>
	public int GetHeroMaxBoxDistance(float x, float z){
		return (int)Mathf.Max(Mathf.Abs(x-hero.x), Mathf.Abs(z-hero.z));
	}
	
	/// <summary>
	/// Asymmetric box: within 14 to either side, and from 12 behind to 19 ahead in z.
	/// </summary>
	public bool IsKnightVisible(float x, float z){
		if(Mathf.Abs(x-hero.x) < 14 && z-hero.z < 19 && z-hero.z > -12){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Negates a larger box than IsKnightVisible, so a point 15 to the side, with z in range, makes
	/// both IsKnightVisible and IsKnightInVisible return false.
	/// </summary>
	public bool IsKnightInVisible(float x, float z){
		if(Mathf.Abs(x-hero.x) < 16 && z-hero.z < 22 && z-hero.z > -13){
			return false;
		}
		return true;
	}
	
	public bool IsEnemyInPlayableArea(int x, int z){
		if(Mathf.Abs(x-hero.x) < 19 && Mathf.Abs(z-hero.z) < 19){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Creates the list on first use and drops any point whose x and z are both within 2 of a point
	/// already kept. Points accepted earlier from the same array count too, so of two points 1
	/// apart only the first is added.
	/// </summary>
	public void AddSpawnPoints(Point[] points){
		if(spawnPoints == null){
			spawnPoints = new List<Point>();
		}
		
		for(int a = 0; a < points.Length; a++){
			bool goodPoint = true;
			for(int b = 0; b < spawnPoints.Count; b++){
				if(Mathf.Abs(spawnPoints[b].x-points[a].x) < 2){
					if(Mathf.Abs(spawnPoints[b].z-points[a].z) < 2){
						goodPoint = false;
						break;
					}
				}
			}
			if(goodPoint){
				spawnPoints.Add(points[a]);
			}
		}
	}
	
	/// <summary>
	/// Returns the first listed point that is 13 to 21 tiles to either side in x, and in z either
	/// 13 to 19 behind or 15 to 29 ahead. Because both axes must fall in their bands, a point
	/// straight ahead never qualifies. On false, spawnPoint keeps its value.
	/// </summary>
	public bool GetNearbyHiddenSpawnPoint(ref Point spawnPoint){
		float hx = hero.x;
		float hz = hero.z;
			
		for(int a = 0; a < spawnPoints.Count; a++){
			if(spawnPoints[a].x - hx > -21 && spawnPoints[a].x - hx < -13 || spawnPoints[a].x - hx < 21 && spawnPoints[a].x - hx > 13){
				if(spawnPoints[a].z - hz > -19 && spawnPoints[a].z - hz < -13 || spawnPoints[a].z - hz < 29 && spawnPoints[a].z - hz > 15){
					Debug.Log("Return good spanwpoint ");
					spawnPoint = spawnPoints[a];
					return true;
				}
			}
		}
		
		return false;
	}
		
	public bool AdjustSpawnLocationToTheLeft(ref Point spawnPoint){
		for(int a = 0; a < 14; a++){
			if(tiles[heroX + 11, heroZ + a].walkable){
				spawnPoint.row = heroX + 11;
				spawnPoint.collumn = heroZ + a;
				return true;
			}
		}
		for(int a = -1; a > -12; a--){
			if(tiles[heroX + 11, heroZ + a].walkable){
				spawnPoint.row = heroX + 11;
				spawnPoint.collumn = heroZ + a;
				return true;
			}
		}
		
		return false;
	}
	
	public bool AdjustSpawnLocationToTheRight(ref Point spawnPoint){
		for(int a = 0; a < 14; a++){
			if(tiles[heroX - 11, heroZ + a].walkable){
				spawnPoint.row = heroX - 11;
				spawnPoint.collumn = heroZ + a;
				return true;
			}
		}
		for(int a = -1; a > -12; a--){
			if(tiles[heroX - 11, heroZ + a].walkable){
				spawnPoint.row = heroX - 11;
				spawnPoint.collumn = heroZ + a;
				return true;
			}
		}
		
		return false;
	}
	
	public bool AdjustSpawnLocationToTheBottom(ref Point spawnPoint){
		for(int a = 0; a < 11; a++){
			if(tiles[heroX + a, heroZ + 14].walkable){
				spawnPoint.row = heroX + a;
				spawnPoint.collumn = heroZ + 14;
				return true;
			}
		}
		for(int a = -1; a > -11; a--){
			if(tiles[heroX + a, heroZ + 14].walkable){
				spawnPoint.row = heroX + a;
				spawnPoint.collumn = heroZ + 14;
				return true;
			}
		}
		
		return false;
	}
	
	public bool AdjustSpawnLocationToTheTop(ref Point spawnPoint){
		for(int a = 0; a < 11; a++){
			if(tiles[heroX + a, heroZ - 12].walkable){
				spawnPoint.row = heroX + a;
				spawnPoint.collumn = heroZ - 12;
				return true;
			}
		}
		for(int a = -1; a > -11; a--){
			if(tiles[heroX + a, heroZ - 12].walkable){
				spawnPoint.row = heroX + a;
				spawnPoint.collumn = heroZ - 12;
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A chasm spawn needs the reverse of a normal one: the tile must be inside the visible region
	/// and not ground.
	/// </summary>
	public bool CanUseChasmSpawnLocation(Point spawnPoint){
		// row and collumn are passed as numbers, so the float overload with its split box is
		// called, not the Point overload.
		if(IsEnemyVisible(spawnPoint.row, spawnPoint.collumn)){
			if(!tiles[spawnPoint.row, spawnPoint.collumn].ground ){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Accepts the point only if it is hidden and walkable; nothing is moved.
	/// </summary>
	public bool CanUseSpawnLocation(Point spawnPoint){
		if(IsEnemyVisible(spawnPoint.row, spawnPoint.collumn) == false){
			if(tiles[spawnPoint.row, spawnPoint.collumn].walkable){
				return true;
			}
		}
		return false;
	}
		
	/// <summary>
	/// Keeps spawnPoint if it is hidden and walkable. Otherwise it walks the 136-entry offset table
	/// spawnPositions around the hero's truncated tile, starting after the entry used last time,
	/// and takes the first walkable tile. Table entries are tested only for walkability.
	/// </summary>
	public bool AdjustSpawnLocation(ref Point spawnPoint){
		if(IsEnemyVisible(spawnPoint.x, spawnPoint.z) == false){
			if(tiles[(int)spawnPoint.x, (int)spawnPoint.z].walkable){
				return true;
			}
		}
		heroX = (int)hero.x; 
		heroZ = (int)hero.z;
		
		attempts = 0;
		spawnPositionIndex = (spawnPositionIndex + 1)%136;
		// The index advances before the first test, so each call moves at least one entry. If
		// nothing is walkable, the loop stops after 136 steps and false is returned with
		// spawnPoint unchanged.
		while(tiles[heroX+spawnPositions[spawnPositionIndex].row, heroZ+spawnPositions[spawnPositionIndex].collumn].walkable == false && attempts < 136){
			spawnPositionIndex = (spawnPositionIndex + 1)%136;
			attempts++;
		}
		
		if(attempts < 136){
			spawnPoint.row = ( heroX+spawnPositions[spawnPositionIndex].row);
			// x and z are kept in step with row and collumn because the first check reads x and z.
			spawnPoint.x = spawnPoint.row;
			
			spawnPoint.collumn = ( heroZ+spawnPositions[spawnPositionIndex].collumn);
			spawnPoint.z = spawnPoint.collumn;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A point that is already hidden is accepted without a walkability check. Otherwise the larger
	/// component of hero minus point picks which side scan runs first: diffX 8, diffZ -3 tries
	/// Right, then Bottom, then Top, and finally Left.
	/// </summary>
	public bool AdjustSpawnLocationNearest(ref Point spawnPoint){
		if(IsEnemyVisible(spawnPoint.x, spawnPoint.z) == false){
			return true;
		}
		// Cached here because the side scans read heroX and heroZ.
		heroX = (int)hero.x; 
		heroZ = (int)hero.z;
		
		diffX = (heroX-spawnPoint.x);
		diffZ = (heroZ-spawnPoint.z);

		
		
		// Ties between |diffX| and |diffZ| go to the z branch.
		if(Mathf.Abs(diffX) > Mathf.Abs(diffZ)){
			if(diffX > 0){//points left
				if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
					return true;
				}else{				
					if(diffZ > 0){//points up
						if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
							return true;
						}
					}else{//points down
						if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
							return true;
						}
					}
				}
				if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
					return true;
				}
			}else{//points right
				if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
					return true;
				}else{				
					if(diffZ > 0){//points up
						if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
							return true;
						}
					}else{//points down
						if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
							return true;
						}
					}
				}
				if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
					return true;
				}
			}
		}else{
			if(diffZ > 0){//points up
				if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
					return true;
				}else{
					if(diffX > 0){//points left
						if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
							return true;
						}
					}else{//points right
						if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
							return true;
						}
					}
				}
				if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
					return true;
				}
			}else{//points down
				if(AdjustSpawnLocationToTheBottom(ref spawnPoint)){
					return true;
				}else{
					if(diffX > 0){//points left
						if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
							return true;
						}
					}else{//points right
						if(AdjustSpawnLocationToTheLeft(ref spawnPoint)){
							return true;
						}else if(AdjustSpawnLocationToTheRight(ref spawnPoint)){
							return true;
						}
					}
				}
				if(AdjustSpawnLocationToTheTop(ref spawnPoint)){
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The parameter named sqrRange holds a plain range and is squared on entry. Each in-range
	/// enemy is scored by squared distance plus half its angle offset, and the lowest score wins.
	/// Every enemy inside the arc is slowed, picked or not. An enemy in range but outside the arc
	/// and within half the squared range sets otherNearbyEnemies, which is only ever set to true
	/// here.
	/// </summary>
	public bool GetTargetEnemy(float x, float z,  ref float xTarget, ref float zTarget, ref float attackAngle, ref float distance, float arc, float sqrRange, ref bool otherNearbyEnemies){				
		sqrRange *= sqrRange;
		
		float sqr = sqrRange;
		// The starting score caps acceptance: range 3 and arc 40 give a cap of 9 + 20 = 29, so an
		// enemy at squared distance 8 and 10° off scores 13 and qualifies.
		float value = sqrRange + arc*0.5f;
		float angleTemp = 0;
		int target = -1;
				
		for(int b = 0; b < enemies.Count; b++){
			if(enemies[b].gameObject.active && enemies[b].invulnerable == false){
				xDiff = enemies[b].x-x;
				zDiff = enemies[b].z-z;
				sqrDist = xDiff*xDiff + zDiff*zDiff;
				if(sqrDist < sqrRange){
					
					// GetAngle's result is scaled by 180/pi and shifted by -90 to compare with
					// attackAngle. The wrap below keeps the gap within ±180: angle 170 against
					// -170 becomes -190, a 20° gap.
					angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
					
					if(angle - attackAngle > 180){
						angle -= 360;
					}else if(angle - attackAngle < -180){
						angle += 360;
					}
					if(Mathf.Abs(angle - attackAngle) < arc){
						enemies[b].SlowDown(0.1f);
						if(sqrDist + Mathf.Abs(angle - attackAngle)*0.5f < value){
							value = sqrDist + Mathf.Abs(angle - attackAngle)*0.5f;
							target = b;
							
							angleTemp = angle;
							sqr = sqrDist;
						}
					}else if(sqrDist < sqrRange*0.5f){
						otherNearbyEnemies = true;
					}
				}
			}
		}
		
		// On success attackAngle becomes the target's exact bearing and distance the unsquared
		// distance.
		if(target >= 0){
			attackAngle = angleTemp;
			distance = Mathf.Sqrt(sqr);

			xTarget = enemies[target].x;
			zTarget = enemies[target].z;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Also returns the chosen Unit. It neither slows enemies nor reports nearby ones, weights the
	/// angle offset by 0.8, and starts from a lower cap: range 3 and arc 40 give 4.5 + 20 = 24.5.
	/// </summary>
	public bool GetTargetEnemy(float x, float z, ref float xTarget, ref float zTarget, ref float attackAngle, ref float distance, float arc, float sqrRange, ref Unit targetUnit){
		sqrRange *= sqrRange;
		
		float sqr = sqrRange;
		float value = sqrRange*0.5f + arc*0.5f;
		float angleTemp = 0;
		int target = -1;
				
		for(int b = 0; b < enemies.Count; b++){
			if(enemies[b].gameObject.active && enemies[b].invulnerable == false){
				xDiff = enemies[b].x-x;
				zDiff = enemies[b].z-z;
				sqrDist = xDiff*xDiff + zDiff*zDiff;
				if(sqrDist < sqrRange){
					
					angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
					
					if(angle - attackAngle > 180){
						angle -= 360;
					}else if(angle - attackAngle < -180){
						angle += 360;
					}

					if(Mathf.Abs(angle - attackAngle) < arc){
						if(sqrDist + Mathf.Abs(angle - attackAngle)*0.8f < value){
							value = sqrDist + Mathf.Abs(angle - attackAngle)*0.8f;
							target = b;
							
							angleTemp = angle;
							sqr = sqrDist;
						}
					}
				}
			}
		}
		
		if(target >= 0){
			attackAngle = angleTemp;
			distance = Mathf.Sqrt(sqr);

			xTarget = enemies[target].x;
			zTarget = enemies[target].z;
			targetUnit  = enemies[target];
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Chooses the active usable object in range whose bearing is closest to attackAngle; distance
	/// does not affect the score. The starting minAngle of arc bounds the offset, and attackAngle
	/// is overwritten on success.
	/// </summary>
	public bool GetTargetUsable(float x, float z, ref float xTarget, ref float zTarget, ref float attackAngle, float arc, float sqrRange){
		sqrRange *= sqrRange;
		
		float minAngle = arc;
		float angleDiff = 0;
		float angleTemp = 0;
		int target = -1;
		
		usableObjectsLength = usableObjects.Count;
		
		for(int b = 0; b < usableObjectsLength; b++){
			currentUsableObject = usableObjects[b];
			if(currentUsableObject.gameObject.active){
				xDiff = currentUsableObject.x-x;
				zDiff = currentUsableObject.z-z;
				sqrDist = xDiff*xDiff + zDiff*zDiff;
				if(sqrDist < sqrRange){
					angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
					
					if(angle - attackAngle > 180){
						angle -= 360;
					}else if(angle - attackAngle < -180){
						angle += 360;
					}
					
					angleDiff = Mathf.Abs(angle - attackAngle);
					if(angleDiff < arc){
						if(angleDiff < minAngle){
							minAngle = angleDiff;
							target = b;
							angleTemp = angle;
						}
					}
				}
			}
		}
		
		if(target >= 0 && target < usableObjectsLength){
			currentUsableObject = usableObjects[target];
			
			xTarget = currentUsableObject.x;
			zTarget = currentUsableObject.z;
			attackAngle = angleTemp;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Nearest active, vulnerable enemy in range regardless of direction; sqrRange is squared on
	/// entry, and every enemy in range is slowed.
	/// </summary>
	public bool GetTargetEnemy(float x, float z, ref float xTarget, ref float zTarget, float sqrRange){
		sqrRange *= sqrRange;
		
		float sqr = sqrRange;
		int target = -1;
				
		for(int b = 0; b < enemies.Count; b++){
			if(enemies[b].gameObject.active && enemies[b].invulnerable == false){
				xDiff = enemies[b].x-x;
				zDiff = enemies[b].z-z;
				sqrDist = xDiff*xDiff + zDiff*zDiff;
				if(sqrDist < sqrRange){
					
					enemies[b].SlowDown(0.1f);
					if(sqrDist < sqr){
						sqr = sqrDist;
						target = b;
					}
				}
			}
		}
		
		if(target >= 0){
			xTarget = enemies[target].x;
			zTarget = enemies[target].z;
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// No range parameter: the limit is squared distance 200, about 14.1 units. attackAngle is
	/// wrapped once, which covers inputs up to ±540. An enemy exactly at (x, z) is excluded by
	/// sqrDist &gt; 0.
	/// </summary>
	public Unit FindEnemy(float x, float z, float attackAngle, float arc){
				
		if(attackAngle > 180){
			attackAngle -= 360;
		}else if(attackAngle < -180){
			attackAngle += 360;
		}
		
		float sqr = 200;
		int target = -1;
				
		for(int a = 0; a < enemies.Count; a++){
			if(!enemies[a].invulnerable && enemies[a].gameObject.active ){
				xDiff = enemies[a].x-x;
				zDiff = enemies[a].z-z;
				
				angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
				
				if(angle - attackAngle > 180){
					angle -= 360;
				}else if(angle - attackAngle < -180){
					angle += 360;
				}
				
				if(Mathf.Abs(angle - attackAngle) < arc){
					
					xDiff = enemies[a].x-x;
					zDiff = enemies[a].z-z;
					
					sqrDist = xDiff*xDiff + zDiff*zDiff;
					if(sqrDist < sqr && sqrDist > 0){
						sqr = sqrDist;
						target = a;
					}
				}
			}
		}
		
		if(target >= 0){
			return enemies[target];
		}
		return null;
	}
	
	/// <summary>
	/// Indices in alreadyStruck are positions in enemies, so they match only while that list is
	/// unchanged; this overload does not pre-wrap attackAngle.
	/// </summary>
	public Unit FindEnemy(float x, float z, float attackAngle, float arc, List<int> alreadyStruck){
		float sqr = 200;
		int target = -1;
				
		for(int a = 0; a < enemies.Count; a++){
			if(!alreadyStruck.Contains(a)){
				if(!enemies[a].invulnerable && enemies[a].gameObject.active ){
					xDiff = enemies[a].x-x;
					zDiff = enemies[a].z-z;
					
					angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
					
					if(angle - attackAngle > 180){
						angle -= 360;
					}else if(angle - attackAngle < -180){
						angle += 360;
					}
					
					if(Mathf.Abs(angle - attackAngle) < arc){
						dist = xDiff*xDiff + zDiff*zDiff;
						if(dist < sqr && dist > 0){
							sqr = dist;
							target = a;
						}
					}
				}
			}
		}
		
		if(target >= 0){
			return enemies[target];
		}
		return null;
	}
	
	/// <summary>
	/// Hits every active, vulnerable enemy in range whose bearing falls inside a widened arc. The
	/// arc is multiplied by sqrRange/sqrDist × 0.7, clamped to 1..3: with range 2, an enemy at
	/// distance 1 gets 2.8 times the arc and one at 1.8 gets 1 times.
	/// </summary>
	public bool BladeMasterAttack(DamageObject damageObject, AttackObject attackObject, float x, float z, float range, float xI, float zI, float knockBack, float attackAngle,float arc, EffectType effectType){
		hasHit = false;
		sqrRange = range*range;
		
		for(int d = 0; d < enemies.Count; d++){
			if(enemies[d].invulnerable == false){
				xDiff = enemies[d].x-x;
				zDiff = enemies[d].z-z;
				sqrDist = xDiff*xDiff + zDiff*zDiff;
				if(sqrDist < sqrRange && sqrDist > 0){
					if(enemies[d].gameObject.active ){
						
						angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
						
						if(angle - attackAngle > 180){
							angle -= 360;
						}else if(angle - attackAngle < -180){
							angle += 360;
						}
						
						if (Mathf.Abs(angle - attackAngle) < arc*Mathf.Clamp(sqrRange / sqrDist * 0.7f, 1, 3)){
							hasHit = true;
							// ratio runs from 0 at the attacker to 1 at the edge of range by
							// squared distance, and (1 - ratio) scales both the knockback along
							// the bearing and the inherited motion xI, zI.
							float ratio = Mathf.Clamp(sqrDist / sqrRange, 0, 1);
							
							if(effectType != 0){
								effectsController.MakePoofSplashEffect(enemies[d].x, 1.2f, enemies[d].z, 0.25f, attackAngle, 0.45f, new Color(0.8f,0.7f,0), effectType);
							}
							
							effectsController.MakeSparkFireParticles(new Vector3(enemies[d].x, 0.6f, enemies[d].z), 8);
							
							// Converts the bearing back to radians to get the unit vector that
							// steers both the particles and the knock.
							Vector2 p = Math.Point2OnCircle(angle* (float)Math.pi / 180, 1);
							
							effectsController.MakeSlimeParticles(enemies[d].x, enemies[d].y + 0.5f, enemies[d].z, enemies[d].radius, new Vector3(xI* 0.1f + p.x*4, 3,zI* 0.1f + p.y*4), 0.1f + UnityEngine.Random.value*0.2f, 4, enemies[d].bloodColor);
							
							// When Knock returns true, d is decremented so the loop visits index d
							// again, as needed if that enemy has left the list and the next one
							// has shifted into its slot.
							if(enemies[d].Knock(damageObject, attackObject, p.x*knockBack*(1 - ratio) + xI*(1 - ratio), p.y*knockBack*(1 - ratio) + zI*(1 - ratio), Mathf.Clamp(damageObject.knockBack - 0.1f, 0, 1)*15, ratio, angle)){
								d--;
							}
						}
					}
				}
			}
		}
		
		return hasHit;
	}
	
	
	/// <summary>
	/// Hits targetUnit only if it is vulnerable, strictly in range, not exactly at (x, z), and
	/// within the arc. ratio is five times the squared-distance fraction, clamped to 1..5: at half
	/// range it is 1.25, so the push is xI/1.25.
	/// </summary>
	public bool EnemyAttack(int damage, AttackObject attackObject, float shake, float x, float z, float range, float xI, float zI, float attackAngle, float arc, EffectType effectType, Unit targetUnit){
		hasHit = false;
		sqrRange = range*range;
			
		if(targetUnit.invulnerable == false){
			xDiff = targetUnit.x-x;
			zDiff = targetUnit.z-z;
			
			dist = xDiff*xDiff + zDiff*zDiff;
			if(dist < sqrRange && dist > 0){
				angle = (Math.GetAngle(-xDiff, zDiff))/(float)Math.pi*180 - 90;
				
				if(angle - attackAngle > 180){
					angle -= 360;
				}else if(angle - attackAngle < -180){
					angle += 360;
				}
				
				if (Mathf.Abs(angle - attackAngle) < arc){
					hasHit = true;
					float ratio = Mathf.Clamp(dist / (range*range)*5, 1, 5);
					
					targetUnit.Knock(damage, attackObject, xI/ratio, zI/ratio, 0, ratio, angle);
					
					if(effectType != 0){
						effectsController.MakeEnemyAttackEffect(targetUnit.x, 1.2f, targetUnit.z, 0.6f, attackAngle, 0.2f + shake*0.5f, new Color(1,1,1), effectType);
					}
					
					// Shake happens only for positive values; the effect is skipped when
					// effectType is its zero value.
					if(shake > 0){
						cameraController.ShakeX(shake, shake);
					}
				}
			}
		}
		
		return hasHit;
	}
	
	/// <summary>
	/// Damage falls off linearly with distance and is rounded up: 10 damage at half the radius
	/// deals 5, and at 95% of the radius still deals 1.
	/// </summary>
	public bool EnemyAttack(int damage, AttackObject attackObject, float shake, float x, float z, float radius, float force, EffectType effectType, Unit targetUnit){
		hasHit = false;
		sqrRange = radius*radius;
			
		if(targetUnit.invulnerable == false){
			xDiff = targetUnit.x-x;
			zDiff = targetUnit.z-z;
			
			sqrDist = xDiff*xDiff + zDiff*zDiff;
			
			if(sqrDist < sqrRange && sqrDist > 0){
				
				dist = Mathf.Sqrt(sqrDist);
				
				hasHit = true;
				float ratio = 1 - dist / radius;
				
				// The knock direction is the unit offset toward the target, and the shared angle
				// field is passed as it stands, since this overload computes no bearing.
				targetUnit.Knock((int)Mathf.Ceil(damage*ratio), attackObject, Mathf.Clamp(xDiff/dist, -10, 10), Mathf.Clamp(zDiff/dist, -10, 10), 0, ratio, angle);
						
				// The raw offset is scaled by force/dist, clamped to 0.1..force: force 2 at
				// distance 4 gives 0.5, a push of 2 units along the offset.
				targetUnit.Push(xDiff*Mathf.Clamp(force/dist, 0.1f, force), zDiff*Mathf.Clamp(force/dist, 0.1f, force));
				
				if(effectType != 0){
					effectsController.MakeEnemyAttackEffect(targetUnit.x, 1.2f, hero.z, 0.6f, 0, 0.2f + shake*0.5f, new Color(1,1,1), effectType);
				}
				
				if(shake > 0){
					cameraController.ShakeX(shake, shake);
				}
			}
		}
		
		return hasHit;
	}
}
