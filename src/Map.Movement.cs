using UnityEngine;
using System;  //Used for Array class

public partial class Map : MonoBehaviour  //Handles Instantiates the LevelData, as well as dealing with obstacles 
{
    // Find closest point on a Line to another point in 2D space, return result.
    protected Vector2 GetClosestPoint(Vector2 A, Vector2 B, Vector2 P, bool segmentClamp)
    {
        // Projects P onto the line through A and B. The result is A + AB*t with t =
        // dot(AP,AB)/|AB|^2; for A=(0,0), B=(4,0), P=(1,3) this gives t=0.25 and the point (1,0).
        var AP = P - A;       //Vector from A to P   
        var AB = B - A;       //Vector from A to B

        // This is the squared length of AB, so no sqrt is taken. If A equals B it is zero and the
        // division below gives NaN or infinity.
        float magnitude = (AB.x * AB.x) + (AB.y * AB.y);  //Calculates Shortcut Magnitude
        float product = (AP.x * AB.x) + (AP.y * AB.y);  //Calculates Dot Product

        float distance = product / magnitude;  //The dot product of a and b divided by the square of the magnitude of b

        //Used to stop the rail collider from extending past the range of the rail GameObject, as well as the player from falling off
	 	if(segmentClamp){
		
	    	// Clamping t to the range 0..1 keeps the result between A and B. Without it the point
	    	// can land anywhere on the infinite line.
	    	if(distance < 0)
	      		distance = 0;
	    	else if(distance > 1)
	      		distance = 1;
		}//End Segment Clamping

		//Calculates Closet Point on the Line to wach walker
		Vector2 Closest = A + (AB * distance);
		return Closest;  //Returns Closest Walker Vector
		
	}//Ends GetClosestPoint

	// Partial 2: Collider Components
	// Performs a series of Collider movements on Greater Enemies to push them away from each other
	public void ConstrainGreaterEnemyVelocityToOthers(ref float xSpeed, ref float zSpeed, float x, float z, float greaterEnemyRadius, GreaterEnemy self){
		
		// The tests below are run against the proposed position, not the current one. If no other
		// enemy is touched, the adjusted values keep the unchanged proposed move.
		xNew = xAdjusted = x + xSpeed; zNew = zAdjusted = z + zSpeed;  //Applied speed to avatar 
		
		for(int i=0;i<greaterEnemies.Count;i++){ //Loop through all greaterEnemies 
			otherGreaterEnemy = greaterEnemies[i];  //Cache current other greater enemy to reference
			// The caller is skipped by comparing positions, so self is never used for this. Any
			// other enemy standing at exactly the same x and z is skipped too.
			if(otherGreaterEnemy.x == x && otherGreaterEnemy.z == z) //Test and skip if hitting self
				continue;
			
			// This is the sum of both radii, the minimum centre distance allowed before a push
			// happens.
			enemyRadius = otherGreaterEnemy.radius + greaterEnemyRadius; //Calculate greaterEnemy distance from self
			// The cheap per-axis tests run before the squared distance, so most far enemies are
			// rejected without any multiplications.
			xDiff = otherGreaterEnemy.x - xNew;  //Shortcuts for faster calculations use
			
			//Check if close
			if(Mathf.Abs(xDiff) < enemyRadius){
				
				zDiff = otherGreaterEnemy.z - zNew;  //Find diff
				
				//Check if distance is equal to sum of our two radii
				if(Mathf.Abs(zDiff) < enemyRadius){
					//Find magnitude of test point difference
					sqrDist = (xDiff * xDiff) + (zDiff * zDiff);
					if (sqrDist < (enemyRadius * enemyRadius)) 
					{//If actually closer - do sqrt and normalise
						// The sqrt is only taken once the point is known to be inside the circle.
						dist =  Mathf.Sqrt(sqrDist);  
						// A distance of zero would divide by zero. In that case the proposed
						// position is left unchanged.
						if(dist > 0){
							// Places the point on the circle of combined radius around the other
							// enemy, along the line from that enemy. Later enemies in the loop
							// overwrite earlier ones, so only the last overlap wins.
							xAdjusted = otherGreaterEnemy.x - (xDiff/dist) * enemyRadius;  //Normalise x and z
							zAdjusted = otherGreaterEnemy.z - (zDiff/dist) * enemyRadius;  //Distance from greater enemy	
						}//End check Distance above 0
					}//End Check of sqr distance is less than the two radiuses squared
				}//End check of Z distance
			}//End Check of X Distance
		}//End Enemies Loop
		
		//Leave results
		xSpeed = xAdjusted - x; zSpeed = zAdjusted - z;
	}

	//Partial 2: Collider Components
	//Used to Push player away from enemies too that they don't have to constantly press the reverse button to get away.
	public bool ConstrainHeroVelocity(ref float xSpeed, ref float zSpeed, float x, float z, float r){
		
		// Pushing the hero is tested against the position after the move, so the hero slides off
		// enemies rather than stopping.
		xNew = xAdjusted = x + xSpeed; zNew = zAdjusted = z + zSpeed;  //Applies speed values to avatars
		
		//Left to do the loop for Greater Enemies only, as there are so few
		for(int i=0;i<greaterEnemies.Count;i++){ //Loops through greater enemies
			// 0.4 is the hero's radius used here; the r parameter is only passed on to the wall
			// test.
			enemyRadius = greaterEnemies[i].radius + 0.4f; //Set greaterEnemy distance from our avatar
			xDiff = greaterEnemies[i].x - xNew;  //Test shortcut against excess sqrt calculations
			if(Mathf.Abs(xDiff) < enemyRadius){
				zDiff = greaterEnemies[i].z - zNew;  //Find z distance from focused greaterEnemy
				if(Mathf.Abs(zDiff) < enemyRadius){
					sqrDist = (xDiff * xDiff) + (zDiff * zDiff);
					if (sqrDist < (enemyRadius * enemyRadius)) 
					{
						//Calculated square distance is equal to greaterEnemy distance from Hero
						dist = Mathf.Sqrt(sqrDist);  //Do the sqrt distance over the distance that we'll be normalising
						//Normalises the distance between the other enemy x and z avatars and our avatars.
						xAdjusted = greaterEnemies[i].x - (xDiff/dist) * enemyRadius;
						// There is no guard for dist of zero here, unlike the enemy version.
						zAdjusted = greaterEnemies[i].z - (zDiff/dist) * enemyRadius;
					}//End check on if closer
				}//End check of z distance
			}//End check of x distance
		}//End for greaterEnemies loop
		
		// Triggers fire only when the integer tile under the pushed position changes. Standing
		// still on a tile does not fire them again each frame.
		if((int)xAdjusted != heroRow || (int)zAdjusted != heroCollumn)
		{
			// The tile is taken from the position before the wall constraint below is applied.
			heroRow = (int)xAdjusted;
			heroCollumn = (int)zAdjusted;
			// Both the flag and a non-null array are needed before indexing the triggers.
			if(tiles[heroRow,heroCollumn].hasTrigger && tiles[heroRow,heroCollumn].triggers != null){
				for(int i=0;i<tiles[heroRow,heroCollumn].triggers.Length;i++)
					tiles[heroRow,heroCollumn].triggers[i].Activate(director);//Activates it!
			}
		}
		
		// Enemy pushing is applied first and wall constraint second, so walls have the final say
		// over the hero's move.
		xSpeed = xAdjusted - x; zSpeed = zAdjusted - z;
		// Returns true from the always-true wall overload below.
		return ConstrainVelocityToWalls(ref xSpeed,ref zSpeed,x,z,r);
		
	}//Ends ConstrainHeroVelocity
	
	//Partial 2: Collider Components
	//Use this to constrain the Hero from walking into certain tiles, as well as constraining Villiains and the like. (Not used for Projectiles)
	public bool ConstrainVelocityToWalls(ref float xSpeed,ref float zSpeed, float x, float z, float r)
	{
		
		// These are shared fields rather than locals, so calls from different places overwrite
		// each other's values.
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		// Each axis is checked on its own. The x test uses the new column and the z test uses the
		// new row, so a diagonal corner touch can be missed.
		if(xSpeed < 0)
		{
			if((int)(xNew - radius) < 0 || !tiles[(int)(xNew - radius),collumnNew].walkable)
			{
				// Snaps the left edge to the right side of the blocking tile. With radius 0.3 and
				// xNew 4.1, the edge is at tile 3, giving 4 + 0.3 = 4.3.
				xNew = (((int)(xNew - radius)) + 1) + radius;
			}//End check of non-walkable tiles
		}//End Horizontal speed less than 0 check
		
		if(xSpeed > 0)
		{
			// Going out of bounds counts as blocked, so the walker stays inside the grid.
			if((int)(xNew + radius) >= tileRows || !tiles[(int)(xNew + radius),collumnNew].walkable)
			{
				// Snaps the right edge to the left side of the blocking tile. With radius 0.3 and
				// xNew 5.9, the edge is at tile 6, giving 5.7.
				xNew = (int)(xNew + radius) - radius;
			}//End check of unwalkable tiles
		}//End Horizontal Speed above 0  Check
		
		//Test Vertical speed, simialr as above
		if(zSpeed < 0)
		{
			if((int)(zNew - radius) < 0 || !tiles[rowNew,(int)(zNew - radius)].walkable)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
			}//End check of new z speed value
		}//End Vertical speed below 0 check
		
		if(zSpeed > 0)
		{
			if((int)(zNew + radius) >= tileCollumns || !tiles[rowNew,(int)(zNew + radius)].walkable)
			{
				zNew = ((int)(zNew + radius)) - radius;
			}//End check of tiles to see if they are walkable
		}//End zSpeed above 0 check
		
		// The speeds become whatever is left of the move after clamping.
		xSpeed = xNew - x; zSpeed = zNew - z;
		return true;  //Does return a value by default, so we don't have to do any extra work in a lot of places.
	}//End ConstrainVelocityToWalls

    //Partial 2: Collider Components
    //Constrains Characters from walking through walls.  Works by comparing new x and z values to walkable x and z values in map to calculate a new speed.
    public bool ConstrainVelocityToWalls(ref float xSpeed, ref float zSpeed, float x, float z, float r, ref bool hit){
        // Same as the overload above, but it also reports contacts through hit.
        radius = r; row = (int)x; collumn = (int)z; //Where walker is on Map
		
		//New current Map Values
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
			
		if(xSpeed < 0){ //Going Left
			if((int)(xNew - radius) < 0 || !tiles[(int)(xNew - radius),collumnNew].walkable){
				
				xNew = ((int)(xNew - radius) + 1) + radius; //Recalculate X
				// hit is only ever set to true here, never cleared, so the caller must reset it
				// before each call.
				hit = true;  //Struck the wall, do effects
			}
		}
		
		if(xSpeed > 0) //Going Right
			if((int)(xNew + radius) >= tileRows || !tiles[(int)(xNew + radius),collumnNew].walkable){
				
				xNew = (int)(xNew + radius) - radius;
				hit = true;
			}
						
		if(zSpeed < 0){ //Going Up
			if((int)(zNew - radius) < 0 || !tiles[rowNew,(int)(zNew - radius)].walkable)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
				hit = true;  //Hit wall
			}
		}
			
		if(zSpeed > 0) //Going Down
			if((int)(zNew + radius) >= tileCollumns || !tiles[rowNew,(int)(zNew + radius)].walkable)
			{
				zNew = ((int)(zNew + radius)) - radius;
				hit = true;
			}
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		
		// Returns the caller's flag, which may still be true from an earlier call.
		return hit;
	}

    //Partial 2: Collider Components
    public bool ConstrainVelocityToAir(ref float xSpeed, ref float zSpeed, float x, float z, float r, ref bool hit){
        // Same as the walls version, but it blocks on occupied tiles instead of non-walkable ones.
        radius = r; row = (int)x; collumn = (int)z;
		
		//New current Map Values
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
			
		if(xSpeed < 0){ //Wants to move Left
			if((int)(xNew - radius) < 0 || tiles[(int)(xNew - radius),collumnNew].occupied)
			{
				xNew = (((int)(xNew - radius)) + 1) + radius;
				hit = true; //Hit Wall
			}
		}
		
		if(xSpeed > 0) //Right
			if((int)(xNew + radius) >= tileRows || tiles[(int)(xNew + radius),collumnNew].occupied)
			{
				xNew = (int)(xNew + radius) - radius;
				hit = true;
			}			
						
		if(zSpeed < 0){
			if((int)(zNew - radius) < 0 || tiles[rowNew,(int)(zNew - radius)].occupied)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
				hit = true;
			}
		}
			
		if(zSpeed > 0)
			if((int)(zNew + radius) >= tileCollumns || tiles[rowNew,(int)(zNew + radius)].occupied)
			{
				zNew = ((int)(zNew + radius)) - radius;
				hit = true;
			}			
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		
		return hit;
	}
    // Partial 2:Collider Components
    public bool ConstrainVelocityToWallsOnly(ref float xSpeed, ref float zSpeed, float x, float z, float r, ref bool hit){
        // This version blocks only on wall tiles, so non-walkable floor such as water does not
        // stop movement.
        radius = r; row = (int)x; collumn = (int)z;
		
		//New current Map Values
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
			
		if(xSpeed < 0){ //Wants to move Left
			if((int)(xNew - radius) < 0 || tiles[(int)(xNew - radius),collumnNew].wall)
			{
				xNew = (((int)(xNew - radius)) + 1) + radius;
				hit = true; //Hit Wall
			}
		}
		
		if(xSpeed > 0) //Right
			if((int)(xNew + radius) >= tileRows || tiles[(int)(xNew + radius),collumnNew].wall)
			{
				xNew = (int)(xNew + radius) - radius;
				hit = true;
			}			
						
		if(zSpeed < 0){
			if((int)(zNew - radius) < 0 || tiles[rowNew,(int)(zNew - radius)].wall)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
				hit = true;
			}
		}
			
		if(zSpeed > 0)
			if((int)(zNew + radius) >= tileCollumns || tiles[rowNew,(int)(zNew + radius)].wall)
			{
				zNew = ((int)(zNew + radius)) - radius;
				hit = true;
			}			
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		
		return hit;
	}
	//Partial 2: Collider Components
	//Use this to constrain the Hero from walking into certain tiles, as well as constraining Enemies and the like. (Not used for Projectiles)
	public bool ConstrainVelocityToAir(ref float xSpeed, ref float zSpeed, float x, float z, float r)
	{
		
		// This is the occupied-tile version without the hit flag; it always returns true.
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		if(xSpeed < 0)
		{
			if((int)(xNew - radius) < 0 || tiles[(int)(xNew - radius),collumnNew].occupied)
			{
				xNew = (((int)(xNew - radius)) + 1) + radius;
			}//End check of occupied tiles
		}//End Horizontal speed less than 0 check
		
		if(xSpeed > 0)
		{
			if((int)(xNew + radius) >= tileRows || tiles[(int)(xNew + radius),collumnNew].occupied)
			{
				xNew = (int)(xNew + radius) - radius;
			}//End check of occupied tiles
		}//End Horizontal Speed above 0  Check
		
		//Test Vertical speed, simialr as above
		if(zSpeed < 0)
		{
			if((int)(zNew -radius) < 0 || tiles[rowNew,(int)(zNew - radius)].occupied)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
			}//End check of new z speed value
		}//End Vertical speed below 0 check
		
		if(zSpeed > 0)
		{
			if((int)(zNew + radius) >= tileCollumns || tiles[rowNew,(int)(zNew + radius)].occupied)
			{
				zNew = ((int)(zNew + radius)) - radius;
			}//End check of tiles to see if they are occupied
		}//End zSpeed above 0 check
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		return true;  //Does return a value by default, so we don't have to do any extra work in a lot of places.
	}//End ConstrainVelocityToAir
	
	/// <summary>
	/// Pushes a standing point out of non-walkable tiles without using any speed. Row and column in
	/// point are kept in step with x and z whenever a push happens.
	/// </summary>
	public void ConstrainPointToGround(ref Point point, float r){
		
		radius = r;
		row = point.row;
		collumn = point.collumn;
		
		xNew = point.x; zNew = point.z;

		// Both x sides are tested in turn. If the point fits between two blocked tiles the right
		// push wins, because it runs last.
		if((int)(xNew - radius) < 0 || !tiles[(int)(xNew - radius),collumn].walkable){
			xNew = (((int)(xNew - radius)) + 1) + radius;
			point.row = (int)xNew; point.x = xNew;
		}
		
		if((int)(xNew + radius) >= tileRows || !tiles[(int)(xNew + radius),collumn].walkable){
			xNew = (int)(xNew + radius) - radius;
			point.row = (int)xNew; point.x = xNew;
		}
		
		//Test Vertical speed, simialr as above
		if((int)(zNew - radius) < 0 || !tiles[row,(int)(zNew - radius)].walkable){
			zNew = (((int)(zNew - radius)) + 1) + radius;
			point.collumn = (int)zNew; point.z = zNew;
		}
		
		if((int)(zNew + radius) >= tileCollumns || !tiles[row,(int)(zNew + radius)].walkable){
			zNew = ((int)(zNew + radius)) - radius;
			point.collumn = (int)zNew; point.z = zNew;
		}
	}

	//Partial 2: Collider Components
	//Constrains points to the ground
	public bool ConstrainPointToGround(ref float x, ref float z, float r){
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		bool coliding = false;

		// The radius is assumed smaller than one tile, because only the immediate neighbour tiles
		// are checked.
		if((int)(x - radius) < 0 || !tiles[(int)(x - radius),collumn].walkable){
			x = (((int)(x - radius)) + 1) + radius; coliding = true;
		}
		
		if((int)(x + radius) >= tileRows || !tiles[(int)(x + radius),collumn].walkable){
			x = (int)(x + radius) - radius;
			coliding = true;
		}//End X Collider Switch
		
		//Test Vertical speed, simialr as above
		if((int)(z - radius) < 0 || !tiles[row,(int)(z - radius)].walkable){
			z = (((int)(z - radius)) + 1) + radius;
			coliding = true;
		}//End Top Collider v Collider Switch
		
		if((int)(z + radius) >= tileCollumns || !tiles[row,(int)(z + radius)].walkable){
			z = ((int)(z + radius)) - radius;
			coliding = true;
		}//End Bottom Collider V Collider Switch
		
		return coliding;
	}
	/// <summary>
	/// Keeps a point off wall tiles only, so open floor and water both count as free.
	/// </summary>
	public bool ConstrainPointToOpen(ref float x, ref float z, float r){
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		bool coliding = false;

		if((int)(x - radius) < 0 || tiles[(int)(x - radius),collumn].wall){
			x = (((int)(x - radius)) + 1) + radius; coliding = true;
		}
		
		if((int)(x + radius) >= tileRows || tiles[(int)(x + radius),collumn].wall){
			x = (int)(x + radius) - radius;
			coliding = true;
		}//End X Collider Switch
		
		//Test Vertical speed, simialr as above
		if((int)(z - radius) < 0 || tiles[row,(int)(z - radius)].wall ) {
			z = (((int)(z - radius)) + 1) + radius;
			coliding = true;
		}//End Top Collider v Collider Switch
		
		if((int)(z + radius) >= tileCollumns || tiles[row,(int)(z + radius)].wall){
			z = ((int)(z + radius)) - radius;
			coliding = true;
		}//End Bottom Collider V Collider Switch
		
		return coliding;
	}

    /// <summary>
    /// There is no bounds check here. A point within radius of the map edge indexes outside the
    /// tiles array.
    /// </summary>
    public bool IsPointOnGround(float x, float z, float r) {

        radius = r;
        row = (int)x;
        collumn = (int)z;

        // Right
        if (tiles[(int)(x + radius), collumn].walkable) return true;
        // Left
        if (tiles[(int)(x - radius), collumn].walkable) return true;
        // Top
        if (tiles[row, (int)(z - radius)].walkable) return true;
        // Bottom
        if (tiles[row, (int)(z + radius)].walkable) return true;

        // Returns true if any one of the four edge points is walkable, so a point only partly over
        // ground still counts.
        return false;
    }

	/// <summary>
	/// Keeps a point inside water tiles, the reverse of the ground test.
	/// </summary>
	public bool ConstrainPointToWater(ref float x, ref float z, float r){
		
		radius = r;
		row = (int)x;
		collumn = (int)z;

		bool coliding = false;

		if((int)(x - radius) < 0 || !tiles[(int)(x - radius),collumn].water){
			x = (((int)(x - radius)) + 1) + radius; coliding = true;
		}
		
		if((int)(x + radius) >= tileRows || !tiles[(int)(x + radius),collumn].water){
			x = (int)(x + radius) - radius;
			coliding = true;
		}//End X Collider Switch
		
		//Test Vertical speed, simialr as above
		if((int)(z - radius) < 0 || !tiles[row,(int)(z - radius)].water){
			z = (((int)(z - radius)) + 1) + radius;
			coliding = true;
		}//End Top Collider v Collider Switch
		
		if((int)(z + radius) >= tileCollumns || !tiles[row,(int)(z + radius)].water){
			z = ((int)(z + radius)) - radius;
			coliding = true;
		}//End Bottom Collider V Collider Switch
		
		return coliding;
	}

	//Partial 2: Collider Components
	//Constrains points away from walls
	public bool ConstrainPointToWalls(ref float x, ref float z, float r){

		radius = r;
		row = (int)x;
		collumn = (int)z;

		bool coliding = false;

		if((int)(x - radius) < 0 || tiles[(int)(x - radius),collumn].wall){
			x = (((int)(x - radius)) + 1) + radius; coliding = true;
		}
		
		if((int)(x + radius) >= tileRows || tiles[(int)(x + radius),collumn].wall){
			x = (int)(x + radius) - radius;
			coliding = true;
		}//End X Collider Switch
		
		//Test Vertical speed, simialr as above
		if((int)(z - radius) < 0 || tiles[row,(int)(z - radius)].wall){
			z = (((int)(z - radius)) + 1) + radius;
			coliding = true;
		}//End Top Collider v Collider Switch
		
		if((int)(z + radius) >= tileCollumns || tiles[row,(int)(z + radius)].wall){
			z = ((int)(z + radius)) - radius;
			coliding = true;
		}//End Bottom Collider V Collider Switch
		
		return coliding;
	}
	/// <summary>
	/// Like the overload above, but it first escapes a point whose centre is already inside a wall,
	/// using the move xI/zI to choose a direction.
	/// </summary>
	public bool ConstrainPointToWalls(ref float x, ref float z,float xI, float zI, float r){
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		bool coliding = false;
		
		//Enters wall - check speed and adjust to likely spot
		if(tiles[row,collumn].wall)
		{
			// 10 is larger than any one-tile gap, so the first open x side found always sets the
			// measure.
			float measuredValue = 10;
			float newX = x, newZ = z;
			bool xSide = true;
			bool found = false;
			
			// Neighbour indexes are not bounds checked, so a wall tile on the map edge will index
			// outside the array.
			if(xI > 0 && !tiles[row+1,collumn].wall){ //GOING RIGHT
				newX = row + 1 + r;
				measuredValue = newX - x;
				found = true;
			}else if(!tiles[row-1,collumn].wall){
				newX = row - r;
				measuredValue = x - newX;
				found = true;
			}
			
			if(zI > 0 && !tiles[row,collumn+1].wall){
				newZ = collumn + 1 + r;
				// z wins only if its escape is shorter than the x escape. If no x side was found,
				// the 10 lets z win.
				if(newZ - z < measuredValue)
					xSide = false;
				found = true;
			}else if(!tiles[row,collumn-1].wall){
				newZ = collumn - r;
				if(z - newZ < measuredValue)
					xSide = false;
				found = true;
			}
			
			// When found is true this returns straight away and skips the edge tests below.
			if(found){
				//Found a route out
				Debug.Log ("Found Hole To Walls ... on X Side "+xSide+"  ... x == "+x+" newx "+newX+"  z == "+z+" newz "+newZ);
				if(xSide)
					x = newX;
				else
					z = newZ;
				
				return true; //Return with new coordinates
			}
			
		}
	
		// These edge tests have no bounds checks, unlike the other point constraints.
		if(tiles[(int)(x - radius),collumn].wall){
			x = (((int)(x - radius)) + 1) + radius;
			 coliding = true;
		}
		
		if(tiles[(int)(x + radius),collumn].wall){
			x = (int)(x + radius) - radius;
			coliding = true;
		}//End X Collider Switch
		
		if(tiles[row,(int)(z - radius)].wall){
			z = (((int)(z - radius)) + 1) + radius;
			coliding = true;
		}//End Top Collider v Collider Switch
		
		if(tiles[row,(int)(z + radius)].wall){
			z = ((int)(z + radius)) - radius;
			coliding = true;
		}//End Bottom Collider V Collider Switch
		
		return coliding;
	}	
	
	//Partial 2: Collider Components
	//Use this to constrain the Hero from walking into certain tiles, as well as constraining Enemies and the like. (Not used for Projectiles)
	public bool ConstrainVelocityToWalls(ref float xSpeed,ref float zSpeed, float x, float z, float r, ref bool xConstrained, ref bool zConstrained,ref float xConstrainedAmount, ref float zConstrainedAmount)
	{
		
		// This overload also reports which axis was clamped and by how much it was corrected.
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		if(xSpeed < 0)
		{
			if((int)(xNew - radius) < 0 || !tiles[(int)(xNew - radius),collumnNew].walkable)
			{
				xNew = (((int)(xNew - radius)) + 1) + radius;
				xConstrained = true;
				// The amount is the clamped position minus the unclamped target, so it is positive
				// when pushed right or down. For example, 4.3 minus 4.1 gives 0.2.
				xConstrainedAmount = xNew - (x+xSpeed); //Absolute Location of Constrained Point - X (After Speed minus x) //MATH -> Abs X - x + xSpeed
			}//End check of non-walkable tiles
		}//End Horizontal speed less than 0 check
		
		if(xSpeed > 0)
		{
			if((int)(xNew + radius) >= tileRows || !tiles[(int)(xNew + radius),collumnNew].walkable)
			{
				xNew = (int)(xNew + radius) - radius;
				xConstrained = true;
				xConstrainedAmount = xNew - (x+xSpeed); //Absolute Location of Constrained Point
			}//End check of unwalkable tiles
		}//End Horizontal Speed above 0  Check
		
		//Test Vertical speed, simialr as above
		if(zSpeed < 0)
		{
			if((int)(zNew - radius) < 0 || !tiles[rowNew,(int)(zNew - radius)].walkable)
			{
				zNew = (((int)(zNew - radius)) + 1) + radius;
				zConstrained = true;
				zConstrainedAmount = zNew - (z+zSpeed); //Absolute Location of Constrained Point
			}//End check of new z speed value
		}//End Vertical speed below 0 check
		
		if(zSpeed > 0)
		{
			if((int)(zNew + radius) >= tileCollumns || !tiles[rowNew,(int)(zNew + radius)].walkable)
			{
				zNew = ((int)(zNew + radius)) - radius;
				zConstrained = true;
				zConstrainedAmount = zNew - (z+zSpeed); //Absolute Location of Constrained Point
			}//End check of tiles to see if they are walkable
		}//End zSpeed above 0 check
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		return true;  //Does return a value by default, so we don't have to do any extra work in a lot of places.
	}//End ConstrainVelocityToWalls
	
	//Partial 2: Collider Components
	//Used for rail bonuses and other non speed dependant items
	public bool ConstrainBonusesVelocityToWalls(ref float xSpeed, ref float zSpeed, float x, float z, float r){
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeed; zNew = z + zSpeed;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		if(xSpeed < 0){
			// The tile is only tested when the leading edge enters a new row, so an item already
			// overlapping a blocked tile is not pushed back.
			rowNew = (int)(xNew - radius);
			if(rowNew != row){
				if(rowNew < 0 || !tiles[rowNew,collumnNew].walkable)
				{
					xNew = (((int)(xNew - radius)) + 1) + radius;
				}//End check of non-walkable tiles
			}
		}//End Horizontal speed less than 0 check
		else if(xSpeed > 0)
		{
			// else-if means only one x direction is tested, which is the same for either branch,
			// since the speed sign picks it.
			rowNew = (int)(xNew + radius);
			if(rowNew != row){
				if(rowNew >= tileRows || !tiles[rowNew,collumnNew].walkable)
				{
					xNew = (int)(xNew + radius) - radius;
				}//End check of unwalkable tiles
			}
		}//End Horizontal Speed above 0  Check
		
		rowNew = (int)xNew;
		//Test Vertical speed, simialr as above
		if(zSpeed < 0)
		{
			collumnNew = (int)(zNew - radius);
			if(collumnNew != collumn){
				// rowNew here is the centre row after the x step. So z is tested
				// in the row the item ends up in.
				if(collumnNew < 0 || !tiles[rowNew,collumnNew].walkable)
				{
					zNew = (((int)(zNew - radius)) + 1) + radius;
				}//End check of new z speed value
			}
		}//End Vertical speed below 0 check
		else if(zSpeed > 0)
		{
			collumnNew = (int)(zNew + radius);
			if(collumnNew != collumn){
				if(collumnNew >= tileCollumns || !tiles[rowNew,collumnNew].walkable)
				{
					zNew = ((int)(zNew + radius)) - radius;
				}//End check of tiles to see if they are walkable
			}
		}//End zSpeed above 0 check
		
		xSpeed = xNew - x; zSpeed = zNew - z;
		return true;  //Does return a value by default, so we don't have to do any extra work in a lot of places.
	}
	

	
	/// <summary>
	/// xSpeedI/zSpeedI is this frame's move and xSpeed/zSpeed is the stored velocity. The direction
	/// is taken from the velocity but the position from the move.
	/// </summary>
	public bool BounceOffOfTheWalls(ref float xSpeedI, ref float xSpeed, ref float zSpeedI, ref float zSpeed, float x, float z, float r){
		//MODIFIED TO THE BONE FOR PARABOLAS !!! Don't expect it to work for normal projectiles
		
		//Behaves as ConstrainVelocityToWalls, but returns true/false if contacted anything (xAdjusted and zxAdjusted should be ignored)
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeedI; zNew = z + zSpeedI;
		// rowNew and collumnNew are set here but the tile tests below use the old row and column.
		rowNew = (int)xNew; collumnNew = (int)zNew;
		bool bounce = false;
		
		if(xSpeed < 0)
		if(tiles[(int)(xNew - radius),collumn].wall)
		{
			// The 0.03 gap keeps the projectile just off the wall so the next frame does not
			// detect the same wall again. There is no bounds check, so the map edge must be wall.
			xNew = (((int)(xNew - radius)) + 1) + radius + 0.03f;
			xSpeed = xSpeed * -1;
			// The frame move is rewritten so that adding it to x lands on the snapped position.
			xSpeedI = (xNew - x);
			bounce = true;
		}
		
		if(xSpeed > 0)
		if(tiles[(int)(xNew + radius),collumn].wall)
		{
			xNew = (((int)(xNew + radius))) - 0.03f - radius;
			xSpeed = xSpeed * -1;
			xSpeedI = (xNew - x);
			bounce = true;
		}
		
		//Test Vertical speed, simialr as above
		if(zSpeed < 0)
		if(tiles[row,(int)(zNew - radius)].wall)
		{
			zNew = (((int)(zNew - radius)) + 1) + radius + 0.03f;
			zSpeed = zSpeed * -1;
			zSpeedI = (zNew - z);
			bounce = true;
		}
		
		if(zSpeed > 0)
		if(tiles[row,(int)(zNew + radius)].wall)
		{
			zNew = (((int)(zNew + radius))) - 0.03f - radius;
			zSpeed = zSpeed * -1;
			zSpeedI = (zNew - z);
			bounce = true;
		}
		
		return bounce;
	}//End BounceOffOfTheWalls

	
	//Partial 2: Collider Components
	public bool BounceOffOfTheWallsandRails(ref float xSpeedI, ref float xSpeed, ref float zSpeedI, ref float zSpeed, float x, float z, float r){
		
		//Behaves as ConstrainVelocityToWalls, but returns true/false if contacted anything (xAdjusted and zxAdjusted should be ignored)
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		// Bounce only triggers when the centre changes tile, so edge overlap inside the same tile
		// is ignored.
		bounced = false;
		
		//Returns New Map Coordinates
		xNew = x + xSpeedI; zNew = z + zSpeedI;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		if(rowNew != row){
			if(xSpeedI < 0)
			{
				if((int)(xNew - radius) < 0 || !tiles[(int)(xNew - radius),collumnNew].walkable)
				{
					// The move is mirrored: the object moves back by the same amount rather than
					// into the wall, and the stored velocity is flipped.
					xNew = x - xSpeedI;
					xSpeed = xSpeed * -1;
					bounced = true;
				}
			}
			
			if(xSpeedI > 0)
			{
				if((int)(xNew + radius) >= tileRows || !tiles[(int)(xNew + radius),collumnNew].walkable)
				{
					xNew = x - xSpeedI;
					xSpeed = xSpeed * -1;
					bounced = true;
				}
			}
		}
		
		//Test Vertical speed, simialr as above
		if(collumnNew != collumn)
		{
			if(zSpeedI < 0)
			{
				if((int)(zNew - radius) < 0 || !tiles[rowNew,(int)(zNew - radius)].walkable)
				{
					zNew = z - zSpeedI;
					zSpeed = zSpeed * -1;
					bounced = true;
				}
			}
			
			if(zSpeedI > 0)
			{
				if((int)(zNew + radius) >= tileCollumns || !tiles[rowNew,(int)(zNew + radius)].walkable)
				{
					zNew = z - zSpeedI;
					zSpeed = zSpeed * -1;
					bounced = true;
				}
			}
		}
		
		// The move is rebuilt from the result, so for a bounced axis it becomes the negated
		// original move.
		xSpeedI = xNew - x; zSpeedI = zNew - z;
		return bounced;
	}//End BounceOffOfTheWallsandRails
	
	/// <summary>
	/// Same as the rails version, but it treats wall and ground tiles as solid, so an object
	/// bounces inside a pit.
	/// </summary>
	public bool BounceOffOfThePitWalls(ref float xSpeedI, ref float xSpeed, ref float zSpeedI, ref float zSpeed, float x, float z, float r){
		//MODIFIED TO THE BONE FOR PARABOLAS !!! Don't expect it to work for normal projectiles
		
		//Behaves as ConstrainVelocityToWalls, but returns true/false if contacted anything (xAdjusted and zxAdjusted should be ignored)
		
		radius = r;
		row = (int)x;
		collumn = (int)z;
		
		//Returns New Map Coordinates
		xNew = x + xSpeedI; zNew = z + zSpeedI;
		rowNew = (int)xNew; collumnNew = (int)zNew;
		
		bounced = false;
		
		if(rowNew != row){
			if(xSpeedI < 0)
			{
				if((int)(xNew - radius) < 0 || tiles[(int)(xNew - radius),collumnNew].wall || tiles[(int)(xNew - radius),collumnNew].ground)
				{
					xNew = x - xSpeedI;
					xSpeed = xSpeed * -1;
					bounced = true;
				}
			}
			
			if(xSpeedI > 0)
			{
				if((int)(xNew + radius) >= tileRows || tiles[(int)(xNew + radius),collumnNew].wall || tiles[(int)(xNew + radius),collumnNew].ground)
				{
					xNew = x - xSpeedI;
					xSpeed = xSpeed * -1;
					bounced = true;
				}
			}
		}
		
		//Test Vertical speed, simialr as above
		if(collumnNew != collumn)
		{
			if(zSpeedI < 0)
			{
				if((int)(zNew - radius) < 0 || tiles[rowNew,(int)(zNew - radius)].wall || tiles[rowNew,(int)(zNew - radius)].ground)
				{
					zNew = z - zSpeedI;
					zSpeed = zSpeed * -1;
					bounced = true;
				}
			}
			
			if(zSpeedI > 0)
			{
				if((int)(zNew + radius) >= tileCollumns || tiles[rowNew,(int)(zNew + radius)].wall || tiles[rowNew,(int)(zNew + radius)].ground)
				{
					zNew = z - zSpeedI;
					zSpeed = zSpeed * -1;
					bounced = true;
				}
			}
		}
		
		xSpeedI = xNew - x; zSpeedI = zNew - z;
		return bounced;
	}//End BounceOffOfThePitWalls
	
	
	//Partial 2: Swarm Mechanics, Used to Compensate for Formations Collidng with Dungeon Walls and Characters forcing weird angles
	public void CalculateGreaterEnemiesMotion(ref float xI, ref float zI, float x, float z, float radius){
		
		//Used character specified object Hero and Enemies to find swarm speed.
		for(int i=0;i<enemies.Count;i++){
			
			// Only active heavy enemies push in this version, and the weight is not applied.
			if(enemies[i].gameObject.active && enemies[i].isHeavy){
				
				xSwarmDiff = enemies[i].x - x; zSwarmDiff = enemies[i].z - z;
				//Sum of the diff max value for swarm is 1.4f, so comparison at or less then 1.3 is artifical
				if( xSwarmDiff != 0 || zSwarmDiff != 0){
					// This is a cheap distance estimate: the Manhattan distance times 0.7. For
					// diffs of (1,1) it gives 1.4.
					float dist = (Mathf.Abs(xSwarmDiff) + Mathf.Abs(zSwarmDiff)) * 0.7f;
					float range = enemies[i].radius + radius;
					if( dist < range ){
						// The push is against the offset, scaled by overlap. range/dist is clamped
						// to at most 6, so a near-touching neighbour pushes at most 0.6 times the
						// offset.
						xI = xI - (xSwarmDiff * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.1f);
						zI = zI - (zSwarmDiff * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.1f);
					}//End Swarm Distance Measurements Switch...
				}
			}//End testing against an activated enemy
		}//End For Enemies Loop	
	}


	//Partial 2: Swarm Mechanics, Used to Compensate for Formations Collidng with Dungeon Walls and Characters forcing weird angles
	public void CalculateSwarmMotion(ref float xI, ref float zI, float x, float z, float radius){
		
		//Used character specified object Hero and Enemies to find swarm speed.
		for(int i=0;i<enemies.Count;i++){
			
			// The caller is included in this enemy loop, but its zero offset is skipped by the
			// check below.
			if(enemies[i].gameObject.active){
				
				xSwarmDiff = enemies[i].x - x; zSwarmDiff = enemies[i].z - z;
				
				//Sum of the diff max value for swarm is 1.4f, so comparison at or less then 1.3 is artifical
				if( xSwarmDiff != 0 || zSwarmDiff != 0)
				{
					float dist = (Mathf.Abs(xSwarmDiff) + Mathf.Abs(zSwarmDiff)) * 0.7f;
					float range = enemies[i].radius + radius;
					
					if( dist < range ){
								// The neighbour's weight scales the push, so heavier neighbours
								// shove harder.
								xI = xI - ((xSwarmDiff) * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.1f * enemies[i].weight);
								zI = zI - ((zSwarmDiff) * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.1f * enemies[i].weight);
						}//End Swarm Distance Measurements Switch...
					}
				}//End testing against an activated enemy
		}
		
		// The hero is treated as radius 0.4, the same value used in ConstrainHeroVelocity, and
		// pushes with half the enemy factor (0.05).
		xSwarmDiff = hero.x - x; zSwarmDiff = hero.z - z;
			
		//Sum of the diff max value for swarm is 1.4f, so comparison at or less then 1.3 is artifical
		if( xSwarmDiff != 0 || zSwarmDiff != 0){

			float dist = (Mathf.Abs(xSwarmDiff) + Mathf.Abs(zSwarmDiff)) * 0.7f;
			float range = 0.4f + radius;
			if( dist < range){
				xI = xI - ((xSwarmDiff) * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.05f);
				zI = zI - ((zSwarmDiff) * Mathf.Clamp(range/dist, 0.0f, 6.0f) * 0.05f);
			}//End Swarm Distance Measurements Switch...
		}
	}
	
	//Function called by red faded tiles, (those that turn the walk back to normal if pressed)
	public void FadedColor(){

		// Turning correction off keeps the faded ambient from being blended back.
		ambientColorCorrecting = false;
		var fadedAmb = new Color(0.2F, 0.2F, 0.2F, 0.5f);
		RenderSettings.ambientLight = ambientColor = fadedAmb;

	}//End Method
	
	public void UnFadedColor(){

		ambientColorCorrecting = true;
		// The ambient starts from black with correction on, so it can be blended toward
		// ambientColorOriginal elsewhere.
		RenderSettings.ambientLight = ambientColor = Color.black;

	}//End Method
	
	public void FadeFromStart(){

		RenderSettings.ambientLight = ambientColor = Color.black;
		ambientColorCorrecting = true;

	}
	
	public void AlterHeroLighting(Color heroSkinColor, Color heroEmmisionColor){
		hero.ChangeSkinLighting(heroSkinColor, heroEmmisionColor);
	}
	
	public void AlterAmbience(Color ambientLightColor, Color groundLightColor, float groundLightIntensity, float groundLightRange,
		Color enemiesLightColor, float enemiesLightIntensity, float enemiesLightRange){
		ambientColorOriginal = ambientLightColor;
		ambientColorCorrecting = true;
		
		// Black means keep the current colour, so pure black cannot be set through this method.
		if(enemiesLightColor != Color.black)
			heroLightEnemiesColor = enemiesLightColor;
		
		if(groundLightColor != Color.black)
			heroLightGroundColor = groundLightColor;
		
		// A negative value means keep the current value of the light.
		if(groundLightIntensity >= 0)
			heroLightGroundIntensity = groundLightIntensity;
		else
			heroLightGroundIntensity = heroLightGround.intensity;
		
		if(groundLightRange >= 0)
			heroLightGroundRange = groundLightRange;
		else
			heroLightGroundRange = heroLightGround.range;
		
		if(enemiesLightIntensity >= 0)
			heroLightEnemiesIntensity = enemiesLightIntensity;
		else
			heroLightEnemiesIntensity = heroLightEnemies.intensity;
		
		if(enemiesLightRange >= 0)
			heroLightEnemiesRange = enemiesLightRange;
		else
			heroLightEnemiesRange = heroLightEnemies.range;
		
		// This only stores targets; heroLightCorrecting flags them to be applied elsewhere.
		heroLightCorrecting = true;
	}

    public void ReviveHero()
    {
		// The hero is placed before Revive and before the swarms restart, so the restarted enemies
		// see the new position.
		PlaceHero();	
		hero.Revive();
		SceneController.SlowTimeTo(1f);
        director.RestartSwarms();
        projectileController.CancelProjectiles();		
		
		// Restart traps
        for (int i = 0; i < traps.Count ; i++)
			traps[i].Restart();	
  
		// Restart boulder traps
		for (int i = 0; i < boulderTraps.Count; i++)
			boulderTraps[i].Reset();
        
		// Restart lair destroyables
		for (int i = 0; i < lairDestroyables.Count; i++)
			if(lairDestroyables[i] != null)
				lairDestroyables[i].Restart();
		
		// Remove items and special weapons from level
		for (int i = 60, j = 0; pickupables.Count > j && i > 0; i--) {
            if (pickupables[j].type != PickupableType.Item)
                pickupables[j].Deactivate();
            else
                j++;
        }
    }
	
	/// <summary>
	/// Only direct children are marked, not deeper levels, despite the name.
	/// </summary>
	protected static void DontDestroyOnLoadRecursively(Transform objectTransform){
		DontDestroyOnLoad(objectTransform.gameObject);
		for ( int i=0; i<objectTransform.childCount; i++){
			DontDestroyOnLoad(objectTransform.GetChild(i).gameObject);
		}
	}
	
	public void StartEnemiesIdle(float duration){
		// The hero is made invulnerable while enemies idle. Nothing here turns this back off.
		hero.invulnerable = true;
		for(int i=0; i<enemies.Count; i++){
			enemies[i].Idle(duration);
		}
	}
}
