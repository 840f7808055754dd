/*
 * Sets up the hero, the shop items and the pooled pickups for a loaded map, destroys map content
 * again, eases ambient and hero lighting back toward stored values each frame, and answers
 * grid-based collision and damage queries. The setup methods share the map's hero reference, and
 * several fetch it from SingletonLoader while it is still null. Collision queries index the tiles
 * grid by truncating world x and z to integers, so each tile covers one unit square. Damage and
 * usable checks share scratch fields such as xNew, xDiff, zDiff and sqrDist, so those values only
 * mean something within a single call.
 */
using UnityEngine;

public partial class Map : MonoBehaviour {
	/// <summary>
	/// Caches the controllers, then either reactivates an existing hero or additively loads the
	/// scene for heroType. If no hero exists and heroType matches none of the three branches,
	/// nothing is loaded. In the load case hero stays null here, which is why PlaceHero,
	/// ForceHeroLevel and CollectItems fetch it again when it is null.
	/// </summary>
	public void SpawnHero(){
		cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;
		contentController = SingletonLoader.GetContentController();
		sceneController = SingletonLoader.GetSceneController();
		projectileController = SingletonLoader.GetProjectileController();
		hero = SingletonLoader.GetHero();
		if(hero == null){
			if(heroType == HeroType.BladeMaster){
				Application.LoadLevelAdditive("HeroBladeMaster");
			} else if(heroType == HeroType.DarkRanger) {
				Application.LoadLevelAdditive("HeroDarkRanger");
			} else if(heroType == HeroType.BattleMage){
				Application.LoadLevelAdditive("HeroBattleMage");
			}
		}else{
			hero.Reactivate();
			Debug.Log("What Again !");
		}
	}
	/// <summary>
	/// Only acts when forceProgressLevels is set. It fetches the hero if needed and does nothing if
	/// none is found.
	/// </summary>
	public void ForceHeroLevel(){
		//Force levelling
		if(forceProgressLevels){
			if(hero == null){
				hero = SingletonLoader.GetHero();
			}
			if(hero != null){
				hero.SetLevel(forceHeroLevel);
			}
		}
	}
	/// <summary>
	/// Builds the map's three shop lists from the content controller. Prices come from the hero's
	/// expendable gold plus a bonus that grows with the square of the item drops level.
	/// </summary>
	public void CollectItems(){
		//Get items to sell
		if(hero == null){
			hero = SingletonLoader.GetHero();
		}
		//Force experience
		if(hero != null && forceHeroLevel > 0){
			Debug.Log("Force Hero progress, level == "+forceHeroLevel);
			hero.SetLevel(forceHeroLevel);
		}
		if(hero != null){
			ContentController contentController = SingletonLoader.GetContentController();
			// Example: with 100 expendable gold and item drops level 3, inventoryGold is 100 +
			// 3*3*8 = 172.
			int inventoryGold = hero.GetExpendableGold() + GameController.GetItemDropsLevel()*GameController.GetItemDropsLevel()*8;
			// Continuing the example, 172 - 30 = 142 and 142^0.35 is about 5.67, so inventoryLevel
			// is 1 + 5 = 6. The Max with 0.1 keeps the base positive when gold is 30 or less,
			// which gives level 1.
			int inventoryLevel = 1 + (int)Mathf.Pow(Mathf.Max(inventoryGold-30, 0.1f), 0.35f);
			// The level is capped at the item drops level, so in the example 6 becomes 3.
			if(inventoryLevel > GameController.GetItemDropsLevel()){
				inventoryLevel = GameController.GetItemDropsLevel();
			}
			cheapItems = contentController.GetCheapItems(heroType);
			for(int i = 0; i < cheapItems.Length; i++){
				// Cheap items share one gold budget and sit one level above the capped inventory
				// level.
				cheapItems[i].SetupValuesAtCost(inventoryGold , inventoryLevel + 1);
				cheapItems[i].NewDescription();
			}
			
			// Uses the same formula with 15 instead of 8, for 100 + 9*15 = 235 in the example. It
			// only feeds the upper end of the special item prices below.
			int complexInventoryGold = hero.GetExpendableGold() + GameController.GetItemDropsLevel()*GameController.GetItemDropsLevel()*15;
			items = contentController.GetItems(heroType);
			for(int i = 0; i < items.Length; i++){
				// Regular items are set from the item drops level alone, not from gold.
				items[i].SetupValuesAtLevel(GameController.GetItemDropsLevel());
				items[i].NewDescription();
			}
			specialItems = contentController.GetSpecialItems(heroType);
			for(int i = 0; i < specialItems.Length; i++){
				// The cost blends two budgets by index i over n items: (inventoryGold + 50) scaled
				// by (8 - i)/n, plus a larger treasure-boosted budget scaled by i/n. Each later
				// entry also gets one more level. With n = 4 and i = 0 the cost is
				// 2*(inventoryGold + 50) at drops level + 1.
				specialItems[i].SetupValuesAtCost(
					(int)((float)(inventoryGold + 50)*(8-i)/specialItems.Length + (complexInventoryGold + GameController.GetTreasureLevel()*GameController.GetTreasureLevel()*5 + 250)*((float)i/specialItems.Length)), 
					GameController.GetItemDropsLevel() + 1 + i);
				specialItems[i].NewDescription();
			}
			// The respawn shard is kept apart from the three lists. GetSoulShard returns it, and
			// HasItem does not check it.
			soulShardItem = contentController.GetRespawnShard();
		}else{
			Debug.LogError("No Hero ! No Inventory");
		}
		// Ankhs are set up, and minDeathsToAnkh is reset to 6, whether or not a hero was found.
		for(int i = 0; i < ankhs.Length; i++){
			ankhs[i].Setup();
		}
		minDeathsToAnkh = 6;
		// Frees assets that are no longer referenced and forces a collection after the item lists
		// are rebuilt.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	public Item GetSoulShard(){ return soulShardItem; }
	/// <summary>
	/// Matches by reference across the three shop arrays and skips null arrays, so it returns false
	/// before CollectItems has run.
	/// </summary>
	public bool HasItem(Item item){
		if(cheapItems != null){
			for(int i = 0; i < cheapItems.Length; i ++){
				if(cheapItems[i] == item){ return true; }
			}
		}
		if(items != null){
			for(int i = 0; i < items.Length; i ++){
				if(items[i] == item){ return true; }
			}
		}
		if(specialItems != null){
			for(int i = 0; i < specialItems.Length; i ++){
				if(specialItems[i] == item){ return true; }
			}
		}
		return false;
	}
	/// <summary>
	/// Parents the two hero lights and the shadow to the hero at fixed height offsets, so they
	/// follow it. The shadow is turned 90 degrees about x. This method does not fetch the hero, so
	/// an earlier call must already have set it.
	/// </summary>
	public void FinishHeroSetup(){
		//Place Hero
		if(hero != null){
			heroLightEnemies.transform.position = hero.transform.position + Vector3.up*4;
			heroLightEnemies.transform.parent = hero.transform;
			heroLightGround.transform.position = hero.transform.position + Vector3.up*heroGroundHeight;
			heroLightGround.transform.parent = hero.transform;
			shadow.transform.position = hero.transform.position + Vector3.up*0.09f;		
			shadow.transform.parent = hero.transform;
			shadow.transform.eulerAngles = new Vector3(90,0,0);
			hero.AssignShadowObject(shadow);
		}else{
			Debug.LogError("There is no hero! map load fail ");
		}
	}
	/// <summary>
	/// Uses the projectileController cached in SpawnHero, so SpawnHero must run first.
	/// </summary>
	public void AssignTrapProjectile(){
		if(trapProjectilePrefab != null){
			projectileController.AddTrapProjectile(trapProjectilePrefab);
		}else{
			Debug.LogError("Map trapProjectilePrefab is null!");
		}
	}
	/// <summary>
	/// Copies heroStart into the hero's logical x and z, forces the logical y to 0, and moves the
	/// transform to the full heroStart position. It then turns the hero to heroYEuler and registers
	/// this map with it.
	/// </summary>
	public void PlaceHero(){
		if(hero == null){
			hero = SingletonLoader.GetHero();
		}
		if(hero != null){
			hero.x = heroStart.x;
			hero.z = heroStart.z;
			hero.y = 0;
			hero.transform.position = heroStart;
			hero.SetAngle(heroYEuler);
			hero.RegisterMap(this);
		}
	}
	public void InstantiateDirector(){
		Debug.Log("Instantiate Director");
		director = SingletonLoader.GetDirector();		
	}
	/// <summary>
	/// Does nothing without a hero. Otherwise it fills the effects pools and deactivates every
	/// pooled coin, potion, swag sack, ankh, magic ring and damage text so they start hidden. Most
	/// entries are hidden before Setup, while magic rings and damage texts are set up first and
	/// hidden afterwards.
	/// </summary>
	public void FillEffectsPools(){
		if(hero != null){
			//Sets effectsController
			effectsController = SingletonLoader.GetEffectsController();
			if(effectsController != null){
				effectsController.FillEffectsPools();
			}
			for (int i = 0; i < coinsGold.Length; i++) {
				coinsGold[i].gameObject.SetActiveRecursively(false);
				coinsGold[i].Setup();
			}
			for (int i = 0; i < coinsBronze.Length; i++) {
				coinsBronze[i].gameObject.SetActiveRecursively(false);
				coinsBronze[i].Setup();
			}
			for (int i = 0; i < coinsGreen.Length; i++) {
				coinsGreen[i].gameObject.SetActiveRecursively(false);
				coinsGreen[i].Setup();
			}
			for (int i = 0; i < coinsSilver.Length; i++) {
				coinsSilver[i].gameObject.SetActiveRecursively(false);
				coinsSilver[i].Setup();
			}
			for (int i = 0; i < coinsBlue.Length; i++) {
				coinsBlue[i].gameObject.SetActiveRecursively(false);
				coinsBlue[i].Setup();
			}
			//Potions Setup
			for (int i = 0; i < potionsHealth.Length; i++) {
				potionsHealth[i].gameObject.SetActiveRecursively(false);
				potionsHealth[i].Setup();
			}
			for (int i = 0; i < potionsEnergy.Length; i++) {
				potionsEnergy[i].gameObject.SetActiveRecursively(false);
				potionsEnergy[i].Setup();
			}
			for (int i = 0; i < potionsExperience.Length; i++) {
				potionsExperience[i].gameObject.SetActiveRecursively(false);
				potionsExperience[i].Setup();
			}
			for (int i = 0; i < potionsDamage.Length; i++) {
				potionsDamage[i].gameObject.SetActiveRecursively(false);
				potionsDamage[i].Setup();
			}
			for (int i = 0; i < potionsCrazy.Length; i++) {
				potionsCrazy[i].gameObject.SetActiveRecursively(false);
				potionsCrazy[i].Setup();
			}
			for (int i = 0; i < swagSacks.Length; i++) {
				swagSacks[i].gameObject.SetActiveRecursively(false);
				swagSacks[i].Setup();
			}
			// Ankhs only get hidden here, because CollectItems runs their Setup.
			for (int i = 0; i < ankhs.Length; i++) {
				ankhs[i].gameObject.SetActiveRecursively(false);
			}
			for (int i = 0; i < magicRings.Length; i++) {
				magicRings[i].Setup();				
				magicRings[i].gameObject.SetActiveRecursively(false);
			}
			for (int i = 0; i < damageTexts.Length; i++) {
				damageTexts[i].SetupTextSheet();
				damageTexts[i].name = "Damage Text "+i;
				damageTexts[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	/// <summary>
	/// Walks the grid as tileCollumns by tileCollumns, so the grid is treated as square, and skips
	/// null cells. Afterwards tiles is a 0 by 0 array, so any collision query throws until the grid
	/// is rebuilt.
	/// </summary>
	public void DestroyTiles(){
		for(int x = 0; x < tileCollumns; x++){
			for(int z = 0; z < tileCollumns; z++){
				if(tiles[x,z] != null){
					tiles[x,z].DestroySelf();
				}
			}
		}
		tiles = new Tile[0,0];
		
		savedMaterials.Clear();
		savedTextures.Clear();
	}
	/// <summary>
	/// Destroys and empties each list of registered objects.
	/// </summary>
	public void DestroyArrays(){
		for(int i = 0; i < enemies.Count; i++){
			enemies[i].DestroySelf();
		}
		// Both enemy counters are reset together with the enemy list.
		enemiesWithBonesCount = enemiesWithoutBonesCount = 0;
		enemies.Clear();
		for(int i = 0; i < greaterEnemies.Count; i++){
			greaterEnemies[i].DestroySelf();
		}			
		greaterEnemies.Clear();
		for(int i = 0; i < pickupables.Count; i ++){
			pickupables[i].DestroySelf();
		}
		pickupables.Clear();
		for(int i = 0; i < usableObjects.Count; i++){
			usableObjects[i].DestroySelf();
		}
		// Setting usableObjectsLength to 0 makes the usable damage loops see no entries.
		usableObjectsLength = 0;
		usableObjects.Clear();
		for(int i = 0; i < traps.Count; i++){
			if(traps[i] != null){
				traps[i].DestroySelf();
			}
		}
		// Boulder traps are destroyed through their GameObject rather than DestroySelf.
		for(int i = 0; i < boulderTraps.Count; i++){
			if(boulderTraps[i] != null){
				Destroy(boulderTraps[i].gameObject);
			}
		}
		boulderTraps.Clear();
		traps.Clear();
		for(int i = 0; i < lairDestroyables.Count; i++){
			if(lairDestroyables[i] != null){
				lairDestroyables[i].DestroySelf();
			}
		}
		lairDestroyables.Clear();
		// Triggers are only nulled and cleared, never destroyed.
		for(int i = 0; i < triggers.Count; i++){
			triggers[i] = null;
		}
		triggers.Clear();
	}
	/// <summary>
	/// Each registration list here is later destroyed and emptied by DestroyArrays.
	/// </summary>
	public void RegisterBoulder(BoulderTrap trap){
		boulderTraps.Add(trap);
	}
	public void RegisterTrap(UsableObject trap){
		traps.Add(trap);
	}
	public void RegisterBossLairDestroyable(UsableObject destroyable){
		lairDestroyables.Add(destroyable);
	}
	
	void LateUpdate(){
		// Frame time is capped at 0.0667 s, so the blend factors t*5 and t*3 stay at or below
		// about 0.33 and 0.2. A long frame therefore cannot push a value past its target. At 60
		// fps, t*5 is about 0.083, so the ambient color closes about 8% of the remaining gap each
		// frame.
		t = Mathf.Clamp(Time.deltaTime, 0,0.0667f);
		//Ambient light effect
		if(!ambientColorCorrectingDelay){
			if(ambientColorCorrecting){
				ambientColor = ambientColor*(1-t*5) + ambientColorOriginal*t*5;
				// Once every channel is within 0.02 of the original, the color snaps to it and
				// correcting stops.
				if(Mathf.Abs(ambientColorOriginal.r - ambientColor.r) < 0.02f && Mathf.Abs(ambientColorOriginal.g - ambientColor.g) < 0.02f && Mathf.Abs(ambientColorOriginal.b - ambientColor.b) < 0.02f){
					ambientColor = ambientColorOriginal;
					ambientColorCorrecting = false;
				}
				RenderSettings.ambientLight = ambientColor;
			}
			if(heroLightCorrecting){
				// Both hero lights ease toward their stored range, intensity and color at rate
				// t*3.
				heroLightGround.range = heroLightGround.range*(1-t*3) + heroLightGroundRange*t*3;
				heroLightGround.intensity = heroLightGround.intensity*(1-t*3) + heroLightGroundIntensity*t*3;
				heroLightGround.color = heroLightGround.color*(1-t*3) + heroLightGroundColor*t*3;

				heroLightEnemies.range = heroLightEnemies.range*(1-t*3) + heroLightEnemiesRange*t*3;
				heroLightEnemies.intensity = heroLightEnemies.intensity*(1-t*3) + heroLightEnemiesIntensity*t*3;
				heroLightEnemies.color = heroLightEnemies.color*(1-t*3) + heroLightEnemiesColor*t*3;
				//Stop Correcting
				if(	Mathf.Abs(heroLightGround.color.r - heroLightGroundColor.r) < 0.02f && 
					Mathf.Abs(heroLightGround.color.g - heroLightGroundColor.g) < 0.02f && 
					Mathf.Abs(heroLightGround.color.b - heroLightGroundColor.b) < 0.02f &&
					Mathf.Abs(heroLightEnemies.color.r - heroLightEnemiesColor.r) < 0.02f && 
					Mathf.Abs(heroLightEnemies.color.g - heroLightEnemiesColor.g) < 0.05f && 
					Mathf.Abs(heroLightEnemies.color.b - heroLightEnemiesColor.b) < 0.05f &&
					Mathf.Abs(heroLightGround.intensity - heroLightGroundIntensity) < 0.01f && 
					Mathf.Abs(heroLightGround.range - heroLightGroundRange) < 0.01f
				){
					// The snap only happens once the listed checks pass. Enemy-light green and
					// blue use a looser 0.05 tolerance, and enemy-light intensity and range are
					// not tested but are set along with the rest.
					heroLightGround.color = heroLightGroundColor;
					heroLightGround.range = heroLightGroundRange;
					heroLightGround.intensity = heroLightGroundIntensity;
					
					heroLightEnemies.color = heroLightEnemiesColor;
					heroLightEnemies.range = heroLightEnemiesRange;
					heroLightEnemies.intensity = heroLightEnemiesIntensity;
					heroLightCorrecting = false;
				}
			}
		}else{
			ambientColorCorrectingDelay = false;
		}
	}

	/// <summary>
	/// The first caller wins, and later calls are ignored unless forced. This overload leaves
	/// heroYEuler unchanged, while the next one also sets it.
	/// </summary>
	public void SetHeroStartPosition(Vector3 pos, bool forced){
		if(!setHeroPosition || forced){
			heroStart = pos;
			setHeroPosition = true;
		}
	}
	public void SetHeroStartPosition(Vector3 pos, float eulerY, bool forced){
		if(!setHeroPosition || forced){
			heroStart = pos;
			heroYEuler = eulerY;
			setHeroPosition = true;
		}
	}
	public Vector3 GetHeroStartPosition(){ return heroStart; }	
	
	public Hero GetHero(){
		return hero;
	}
	
	public LevelType GetLevelType(){ return levelType; }
	
	/// <summary>
	/// heroInventory is static, so it is shared by all Map instances.
	/// </summary>
	public static Hero GetInventoryHero(){ return heroInventory; }
	public static void SetInventoryHero(Hero h){ heroInventory = h; }
	//Collisions with walls
	public bool CheckProjectileCollisionsWithWalls(float x, float z, ref float xSpeed, ref float zSpeed, float radius){
		xNew = x + xSpeed;
		zNew = z + zSpeed;
		rowNew = (int)xNew;
		collumnNew = (int)zNew;
		if(xSpeed < 0 && tiles[(int)(xNew - radius), collumnNew].wall){
			// Example: x = 5.5, xSpeed = -0.6, radius 0.2 gives xNew 4.9 with its edge at 4.7 in
			// tile 4. If that tile is a wall, xNew becomes 4 + 1 + 0.2 = 5.2 and xSpeed becomes
			// -0.3.
			xNew = ((int)(xNew - radius)) + 1 + radius;
			xSpeed = xNew - x;
			return true;
		}
		if(xSpeed > 0 && tiles[(int)(xNew + radius), collumnNew].wall){
			// Moving in positive x, the center stops one radius short of the lower bound of the
			// blocking tile.
			xNew = ((int)(xNew + radius)) - radius;
			xSpeed = xNew - x;
			return true;
		}
		if(zSpeed < 0 && tiles[rowNew,(int)(zNew - radius)].wall){
			zNew = ((int)(zNew - radius)) + 1 + radius;
			zSpeed = zNew - z;
			return true;
		}
		if(zSpeed > 0 && tiles[rowNew,(int)(zNew + radius)].wall){
			zNew = ((int)(zNew + radius)) - radius;
			zSpeed = zNew - z;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Tests only the tile the point lands in, and acts when that tile is not a wall. It clamps the
	/// first nonzero axis, x before z, to the edge of that tile it crosses into. Example: x = 5.2
	/// and xSpeed = -0.5 give rowNew 4, so xNew becomes 5 and xSpeed becomes -0.2.
	/// </summary>
	public bool CheckProjectileCollisionsWithWalls(float x, float z, ref float xSpeed, ref float zSpeed){
		xNew = x + xSpeed;
		zNew = z + zSpeed;
		rowNew = (int)xNew;
		collumnNew = (int)zNew;
		if(xSpeed < 0 && !tiles[rowNew,collumnNew].wall){
			xNew = (rowNew+1);
			xSpeed = xNew - x;
			return true;
		}
		if(xSpeed > 0 && !tiles[rowNew, collumnNew].wall){
			xNew = rowNew;
			xSpeed = xNew - x;
			return true;
		}
		if(zSpeed < 0 && !tiles[rowNew, collumnNew].wall){
			zNew = collumnNew+1;
			zSpeed = zNew - z;
			return true;
		}
		if(zSpeed > 0 && !tiles[rowNew, collumnNew].wall){
			zNew = collumnNew;
			zSpeed = zNew - z;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns true when the tile under the point is not a wall, the same polarity as the overload
	/// above.
	/// </summary>
	public bool CheckProjectileCollisionsWithWalls(float x, float z){
		if(!tiles[(int)x, (int)z].wall){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Uses the same leading-edge probe as the radius overload, but triggers the usable on the
	/// first matching tile and leaves the speeds unchanged.
	/// </summary>
	public bool CheckProjectileCollisionsWithUsables(float x, float z, float xSpeed, float zSpeed, float radius){
		xNew = x + xSpeed;
		zNew = z + zSpeed;
		rowNew = (int)xNew;
		collumnNew = (int)zNew;
		if(xSpeed < 0 && tiles[(int)(xNew - radius), collumnNew].usable){
			tiles[(int)(xNew - radius), collumnNew].UseUsableObject();
			return true;
		}
		if(xSpeed > 0 && tiles[(int)(xNew + radius), collumnNew].usable){
			tiles[(int)(xNew + radius), collumnNew].UseUsableObject();
			return true;
		}
		if(zSpeed < 0 && tiles[rowNew,(int)(zNew - radius)].usable){
			tiles[rowNew,(int)(zNew - radius)].UseUsableObject();
			return true;
		}
		if(zSpeed > 0 && tiles[rowNew, (int)(zNew + radius)].usable){
			tiles[rowNew, (int)(zNew + radius)].UseUsableObject();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Measures each usable against its closest point on the segment. A usable is hit inside a
	/// 3-unit box whose squared distance is under 7, about 2.65 units. Any hit makes the result
	/// true.
	/// </summary>
	public bool CheckUsablesLineDamage(float x, float z, float xDist, float zDist, float radius){
		bool returnBool = false;
		Vector2 linePointA = new Vector2(x, z);
		Vector2 linePointB = new Vector2(x + xDist, z + zDist);
		for(int i = 0; i < usableObjectsLength; i ++){
			currentUsableObject = usableObjects[i];
			Vector2 curUsableVec  = new Vector2(currentUsableObject.x, currentUsableObject.z);
			Vector2 closestPoint = GetClosestPoint(linePointA, linePointB, curUsableVec, true);
			xDiff = currentUsableObject.x - closestPoint.x;
			if(Mathf.Abs(xDiff) < 3){
				zDiff = currentUsableObject.z - closestPoint.y;
				if(Mathf.Abs(zDiff) < 3
					&& zDiff*zDiff + xDiff*xDiff < 7
					&& currentUsableObject.Use()){
					// When Use succeeds, i steps back so the same index is read again on the next
					// pass.
					i--;
					returnBool = true;
				}
			}
		}
		return returnBool;
	}
	/// <summary>
	/// Calls Use on every registered usable, whatever its position.
	/// </summary>
	public bool CheckUsablesDamage(){
		bool returnBool = false;
		for(int i = 0; i < usableObjectsLength; i ++){
			currentUsableObject = usableObjects[i];
			if(currentUsableObject.Use()){
				i--;
				returnBool = true;
			}
		}
		return returnBool;
	}
	public bool CheckUsablesAreaDamage(float x, float z, float radius){
		bool returnBool = false;
		for(int i = 0; i < usableObjectsLength; i ++){
			currentUsableObject = usableObjects[i];
			xDiff = currentUsableObject.x - x;
			if(Mathf.Abs(xDiff) < 3){
				zDiff = currentUsableObject.z - z;
				if(Mathf.Abs(zDiff) < 3
					&& zDiff*zDiff + xDiff*xDiff < 7 
					&& currentUsableObject.Use()){
					i--;
					returnBool = true;
				}
			}
		}
		return returnBool;
	}
	public void MakeLightEffect(float x, float z, float radius, Color color){
		lightEffect.Flash(x,z, color, radius);
	}
	/// <summary>
	/// Linear search by reference that returns -1 when the enemy is not registered.
	/// </summary>
	public int GetEnemyId(Enemy enemy){
		for(int i = 0; i < enemies.Count; i ++){
			if(enemies[i] == enemy){
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Hits active, non-invulnerable enemies whose distance to the closest point on the segment is
	/// under their radius plus r. It then tests the hero with a fixed radius of 0.2 and targetUnit,
	/// and finally usables at 0.7 of the radius. Only unit hits affect the result.
	/// </summary>
	public bool DamageLine(DamageObject damageObject, AttackObject attackObject, float x, float z, float angle, float xI, float zI, float xDist, float zDist, float r, bool hurtHero, bool useObjects, Unit targetUnit){
		bool returnBool = false;
		Vector2 linePointA = new Vector2(x, z);
		Vector2 linePointB = new Vector2(x + xDist, z + zDist);
		radius = r;
		for(int i = 0; i < enemies.Count; i ++){
			if(enemies[i].gameObject.active && !enemies[i].invulnerable){
				Vector2 curEnemyVec  = new Vector2(enemies[i].x, enemies[i].z);
				Vector2 closestPoint = GetClosestPoint(linePointA, linePointB, curEnemyVec, true);
				enemyRadius = (enemies[i].radius + radius);
				xDiff = enemies[i].x - closestPoint.x;
				if(Mathf.Abs(xDiff) < enemyRadius){
					zDiff = enemies[i].z - closestPoint.y;
					if(Mathf.Abs(zDiff) < enemyRadius){
						sqrDist = xDiff*xDiff + zDiff*zDiff;
						// sqrDist > 0 skips a unit lying exactly on the line.
						if(sqrDist > 0 && sqrDist < enemyRadius*enemyRadius){
							if(enemies[i].Damage(x,z, xDiff, zDiff, radius, 0,0, angle, damageObject, attackObject, 1)){
								// A true result from Damage steps i back, so the same index is
								// read again.
								i--;
							}
							returnBool = true;
						}
					}
				}
			}
		}
		// When hurtHero is true the hero is dereferenced, so it must be set.
		if(hurtHero && !hero.invulnerable){
			Vector2 curHeroVec  = new Vector2(hero.x, hero.z);
			Vector2 closestPoint = GetClosestPoint(linePointA, linePointB, curHeroVec, true);
			enemyRadius =(0.2f + radius);
			xDiff = hero.x - closestPoint.x;
			if(Mathf.Abs(xDiff) < enemyRadius){
				zDiff = hero.z - closestPoint.y;
				if(Mathf.Abs(zDiff) < enemyRadius){
					sqrDist = xDiff*xDiff + zDiff*zDiff;
					if(sqrDist > 0 && sqrDist < enemyRadius*enemyRadius){
						// The last argument scales by distance. With r 0.3 the limit is 0.5, and
						// xDiff 0.2 with zDiff 0.1 gives 1 - 0.5*0.3/0.5 = 0.7.
						if(hero.Damage(x,z, xI, zI, radius, xI, zI, angle, damageObject, attackObject, (1 - 0.5f*(Mathf.Abs(xDiff) + Mathf.Abs(zDiff))/enemyRadius))){
						}
						returnBool = true;
					}
				}
			}
		}
		if(targetUnit != null && !targetUnit.invulnerable){
			Vector2 curHeroVec  = new Vector2(targetUnit.x, targetUnit.z);
			Vector2 closestPoint = GetClosestPoint(linePointA, linePointB, curHeroVec, true);
			enemyRadius = (targetUnit.radius + radius);
			xDiff = targetUnit.x - closestPoint.x;
			if(Mathf.Abs(xDiff) < enemyRadius){
				zDiff = targetUnit.z - closestPoint.y;
				if(Mathf.Abs(zDiff) < enemyRadius){
					sqrDist = xDiff*xDiff + zDiff*zDiff;
					if(sqrDist > 0 && sqrDist < enemyRadius*enemyRadius){
						if(targetUnit.Damage(x,z, xI, zI, radius, xI, zI, angle, damageObject, attackObject, (1 - 0.5f*(Mathf.Abs(xDiff) + Mathf.Abs(zDiff))/enemyRadius))){
						}
						returnBool = true;
					}
				}
			}
		}
		if(useObjects){
			CheckUsablesLineDamage(x, z, xDist, zDist, radius*0.7f);
		}
		return returnBool;
	}
	/// <summary>
	/// Picks the effect colors by the first matching damage kind, in the order ice, fire or DOT,
	/// ethereal, poison, slow, weaken, then a default. showEffect needs the effectsController that
	/// FillEffectsPools sets.
	/// </summary>
	public bool DamageArea(DamageObject damageObject, AttackObject attackObject, float x, float z, float radius, bool showEffect, bool useObjects){
		if(showEffect){
			if(damageObject.damageIce > 0){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(0,0.6f,1,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0,0.6f,1,0.5f), new Color(0,0.1f,1,0.5f), 0.33f, radius*0.4f );
			}else if(damageObject.damageFire > 0 || damageObject.damageDOT > 0){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(1,0.3f,0.0f,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(1,0.5f,0.0f,0.5f), new Color(1,0.0f,0,0.5f), 0.33f, radius*0.4f );
			}else if(damageObject.damageEthereal > 0){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(0.5f,0,1f,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0.5f,0,1,0.5f), new Color(0.5f,0.0f,0,0.5f), 0.33f, radius*0.4f );
			}else if(damageObject.damagePoison > 0){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(0.0f,1,0,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0.4f,1,0.4f,0.5f), new Color(0,0.6f,0,0.5f), 0.33f, radius*0.4f );
			}else if(damageObject.slowM != 1){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(0,0.6f,1,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0,0.6f,1,0.5f), new Color(0,0,1,0.5f), 0.33f, radius*0.4f );
			}else if(damageObject.weakenChance != 0){
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(0.5f,0,1,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(0.5f,0,1,0.5f), new Color(0,0,1,0.5f), 0.33f, radius*0.4f );
			}else{
				effectsController.MakeGroundDamage(x, z, Random.value*360, radius*0.8f, new Color(1,0.85f,0.0f,0.5f));
				effectsController.MakeSparkRing(x, 0, z, new Color(1,0.85f,0.0f,0.5f), new Color(1,0.35f,0,0.5f), 0.33f, radius*0.4f );
			}
		}
		bool returnBool = false;
		// Uses the same circle test as DamageLine, but against the center point instead of a
		// segment.
		for(int i = 0; i < enemies.Count; i ++){
			if(enemies[i].gameObject.active && !enemies[i].invulnerable){
				enemyRadius = enemies[i].radius + radius;
				xDiff = enemies[i].x - x;
				if(Mathf.Abs(xDiff) < enemyRadius){
					zDiff = enemies[i].z - z;
					if(Mathf.Abs(zDiff) < enemyRadius){
						sqrDist = xDiff*xDiff + zDiff*zDiff;
						if(sqrDist > 0 && sqrDist < enemyRadius*enemyRadius){
							dist = Mathf.Sqrt(sqrDist);
							float distancePower = dist/enemyRadius;
							int curDam = (int)Mathf.Ceil(damageObject.damage*distancePower);
							// The scale (enemyRadius - dist)/enemyRadius is near 1 at the center
							// and 0 at the edge. Example: limit 2 and dist 0.5 give a scale of
							// 0.75 and a radius argument of 0.25.
							if(enemies[i].Damage(x,z, xDiff, zDiff, dist/enemyRadius, 0,0,0, damageObject, attackObject, (enemyRadius - dist)/enemyRadius)){
								i--;
							}
							returnBool = true;
						}
					}
				}
			}
		}
		if(useObjects){
			// Usable hits do not affect the returned value.
			CheckUsablesAreaDamage(x, z, radius*0.7f);
		}
		return returnBool;
	} 
}
