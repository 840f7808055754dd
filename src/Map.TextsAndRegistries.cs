/*
 * Spawns pooled world objects (swag sacks, coins and floating texts), keeps the lists of enemies,
 * usable objects and pickupables that proximity queries scan, and reads and edits the tile grid,
 * often in sections of 3x3 tiles. Pools are fixed arrays searched for their first inactive entry;
 * when none is free, the spawn does nothing or returns null. Several methods share scratch fields
 * such as xDiff, zDiff, dist, angle and attempts, so their values mean something only inside the
 * call that set them. SetupTiles must run before any tile method. DestroyPickupables empties every
 * pool, after which the spawners here find nothing to reuse.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class Map : MonoBehaviour
{
	public void MakeSwagSackNearby(int row, int collumn, float x, float z, ref Direction startDirection)
	{
		// When no sack is free the method returns without changing startDirection.
		SwagSack swagSack = FindInactiveSwagSack();
		
		if (swagSack != null)
		{
			// Two passes of nine tries each: first a short throw close to the drop point, then a
			// longer throw from further out. Random (17) wraps to Up, as in MakePotionNearby, so
			// nine steps try nine of the sixteen directions.
			attempts = 0;
			
			while (attempts < 9)
			{
				if (CheckIfDirectionIsOpen(x, z, startDirection, 1, 3))
				{
					angle = GetRadianAngle(startDirection);
					Vector2 result = Math.Point2OnCircle(angle, 3 + Random.value * 0.3f);
					
					// The start point is nudged 0.06 along the throw vector, which is also passed
					// as the velocity; the second pass uses 0.7, so its sack starts further from
					// (x, z).
					swagSack.Restart(x + result.x * 0.06f, z + result.y * 0.06f, result.x, result.y, 10.23f);
					
					// Chooses the item from the static pickup count: while it is 0 the sack gets a
					// weapon; a BattleMage at count 1 gets a secondary weapon; every other case
					// gets GetNextItem.
					if (SwagSack.swagSacksPickedUp < 1)
					{
						swagSack.SetItem(GetNextWeapon());
					}
					else
						if (heroType == HeroType.BattleMage && SwagSack.swagSacksPickedUp < 2)
						{
							swagSack.SetItem(GetNextSecondayWeapon());
						}
						else
						{
							swagSack.SetItem(GetNextItem());
						}
					
					
					// Stepping past the used direction through the ref parameter makes the next
					// call start on the following direction, so successive drops spread around the
					// point.
					startDirection = startDirection + 1;
					
					if (startDirection >= Direction.Random)
					{
						startDirection = Direction.Up;
					}
					
					return;
				}
				
				attempts++;
				
				startDirection = startDirection + 1;
				
				if (startDirection >= Direction.Random)
				{
					startDirection = Direction.Up;
				}
			}
			
			// Reached only when all nine short throws failed; if the nine longer ones also fail,
			// the sack stays inactive and startDirection has moved eighteen steps.
			attempts = 0;
			
			while (attempts < 9)
			{
				if (CheckIfDirectionIsOpen(x, z, startDirection, 3, 4))
				{
					angle = GetRadianAngle(startDirection);
					Vector2 result = Math.Point2OnCircle(angle, 3.5f + Random.value * 0.3f);
					
					swagSack.Restart(x + result.x * 0.7f, z + result.y * 0.7f, result.x, result.y, 10.23f);
					
					if (SwagSack.swagSacksPickedUp < 1)
					{
						swagSack.SetItem(GetNextWeapon());
					}
					else
						if (heroType == HeroType.BattleMage && SwagSack.swagSacksPickedUp < 2)
						{
							swagSack.SetItem(GetNextSecondayWeapon());
						}
						else
						{
							swagSack.SetItem(GetNextItem());
						}
					
					startDirection = startDirection + 1;
					
					if (startDirection >= Direction.Random)
					{
						startDirection = Direction.Up;
					}
					
					return;
				}
				
				attempts++;
				
				startDirection = startDirection + 1;
				
				if (startDirection >= Direction.Random)
				{
					startDirection = Direction.Up;
				}
			}
		}
	}
	
	
	public void MakeCoin(float x, float z, CoinWorth worth)
	{
		// FindInactiveCoin picks from the pool for this worth, and the cast expects what it
		// returns to be a Coin.
		Coin coin = (Coin)FindInactiveCoin(worth);
		
		if (coin != null)
		{
			// Zero velocity makes the coin appear in place rather than being thrown like a swag
			// sack.
			coin.Restart(x, z, 0, 0, 10.23f);
			coin.SetCoinWorth(worth);
		}
	}
	
	public Material GetWaterMaterial()
	{
		return waterSharedMaterial;
	}

	/// <summary>
	/// Linear scan that returns the first pooled text whose GameObject is inactive, or null when
	/// all are in use.
	/// </summary>
	private DamageText FindInactiveDamageText()
	{
		for (int i = 0; i < damageTexts.Length; i++)
		{
			if (!damageTexts[i].gameObject.active)
			{			
				return damageTexts[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null when texts are switched off or the pool is exhausted, so callers that keep the
	/// result must check it before calling UpdateDamageText.
	/// </summary>
	public DamageText MakeDamageText(string text, float x, float y, float z, Color color)
	{
		if (showDamageTexts)
		{		
			DamageText damageText = FindInactiveDamageText();
			
			if (damageText != null)
			{		
				damageText.Restart(text, x, y, z, color);
				return damageText;
			}
		}
		
		return null;
	}
	
	public DamageText MakeLevelUpText(string text, float x, float y, float z, Color color)
	{
		if (showDamageTexts)
		{		
			DamageText damageText = FindInactiveDamageText();
			
			if (damageText != null)
			{		
				// Same as MakeDamageText, but passes 0.3 as an extra Restart argument.
				damageText.Restart(text, x, y, z, color, 0.3f);
				return damageText;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Throttled: a new text is taken only when more than 0.5 s have passed since the last one was
	/// spawned; inside that window the same text is moved to (x, y, z) and restarted.
	/// lastCriticalTime is not updated on reuse, so hits at 1.0, 1.3 and 1.6 s give a new text at
	/// 1.0, a restart at 1.3 and another new text at 1.6.
	/// </summary>
	public void MakeCriticalText(float x, float y, float z)
	{
		if (showDamageTexts)
		{			
			if (Time.time - lastCriticalTime > 0.5f)
			{
				criticalText = FindInactiveDamageText();
				
				if (criticalText != null)
				{			
					criticalText.Restart(criticalString, x, y, z, new Color(0f, 0.4f, 0.8f, 1), 0.012f, 0.012f, 0.012f);
					// Set only when a text was found, so an exhausted pool is tried again on the
					// next call.
					lastCriticalTime = Time.time;
				}
			}
			else
			{
				if (criticalText != null)
				{
					criticalText.Restart(x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	/// <summary>
	/// Same throttle as MakeCriticalText, with its own timer and text field.
	/// </summary>
	public void MakePanicText(float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastPanicTime > 0.5f)
			{
				panicText = FindInactiveDamageText();
				
				if (panicText != null)
				{		
					panicText.Restart(panicString, x, y, z, new Color(0.2f, 0.8f, 0.2f, 1), 0.012f, 0.012f, 0.012f);
					lastPanicTime = Time.time;
				}
			}
			else
			{
				if (panicText != null)
				{	
					panicText.Restart(x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	public void MakeTastyText(float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastTastyTime > 0.5f)
			{					
				tastyText = FindInactiveDamageText();
				
				if (tastyText != null)
				{	
					tastyText.Restart(tastyString, x, y, z, new Color(0.3f, 0.6f, 0f, 1), 0.013f, 0.013f, 0.013f);
					lastTastyTime = Time.time;
				}
			}
			else
			{
				if (tastyText != null)
				{	
					tastyText.Restart(x, y, z, 0.013f, 0.013f, 0.013f);
				}
			}
		}
	}
	
	
	
	public void MakeVampirismText(int extraHealth, float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastVampirismTime > 0.5f)
			{					
				vampirismText = FindInactiveDamageText();
				
				if (vampirismText != null)
				{	
					// Vampirism uses two entry points: RestartVampiric starts the text with
					// extraHealth, and ContinueVampiric is handed each later amount inside the 0.5
					// s window.
					vampirismText.RestartVampiric(extraHealth, x, y, z, new Color(0f, 0.7f, 1, 1), 0.012f, 0.012f, 0.012f);
					lastVampirismTime = Time.time;
				}
			}
			else
			{
				if (vampirismText != null)
				{	
					vampirismText.ContinueVampiric(extraHealth, x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	public void MakeShatterText(float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastShatterTime > 0.5f)
			{			
				shatterText = FindInactiveDamageText();
				
				if (shatterText != null)
				{
					shatterText.Restart(shatterString, x, y, z, new Color(0.7f, 0.7f, 0.7f, 1), 0.012f, 0.012f, 0.012f);
					lastShatterTime = Time.time;
				}
			}
			else
			{
				if (shatterText != null)
				{
					shatterText.Restart(x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	public void MakeStunText(float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastStunTime > 0.5f)
			{					
				stunText = FindInactiveDamageText();
				
				if (stunText != null)
				{
					stunText.Restart(stunString, x, y, z, new Color(0.7f, 0.7f, 0.7f, 1), 0.012f, 0.012f, 0.012f);
					lastStunTime = Time.time;
				}
			}
			else
			{
				if (stunText != null)
				{
					stunText.Restart(x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	public void MakeWeakenText(float x, float y, float z)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastWeakenTime > 0.5f)
			{									
				weakenText = FindInactiveDamageText();
				
				if (weakenText != null)
				{
					weakenText.Restart(weakenString, x, y, z, new Color(0.45f, 0f, 0.65f, 1), 0.012f, 0.012f, 0.012f);
					lastWeakenTime = Time.time;
				}
			}
			else
			{
				if (weakenText != null)
				{
					weakenText.Restart(x, y, z, 0.012f, 0.012f, 0.012f);
				}
			}
		}
	}
	
	public DamageText MakeDamageText(int damage, float x, float y, float z, Color color)
	{
		if (showDamageTexts)
		{
			DamageText damageText = FindInactiveDamageText();
			
			if (damageText != null)
			{
				damageText.Restart(damage, x, y, z, color);
				return damageText;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Shares lastPickupTime and pickupText with the string overload but uses a 0.6 s window. The
	/// time is stored before the pool search, so if no text is free, pickupText becomes null and
	/// later calls in that window show nothing.
	/// </summary>
	public void MakePickupText(int damage, float x, float y, float z, Color color)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastPickupTime > 0.6f)
			{
				lastPickupTime = Time.time;
				pickupText = FindInactiveDamageText();
				
				if (pickupText != null)
				{		
					pickupText.Restart(damage, x, y, z, color);
				}
			}
			else
			{
				if (pickupText != null)
				{	
					// Inside the window only the value and colour change; the text keeps its
					// position.
					pickupText.Restart(damage, color);
				}
			}
		}
	}
	
	public void MakePickupText(string damage, float x, float y, float z, Color color)
	{
		if (showDamageTexts)
		{		
			if (Time.time - lastPickupTime > 0.5f)
			{
				lastPickupTime = Time.time;
				pickupText = FindInactiveDamageText();
				
				if (pickupText != null)
				{		
					pickupText.Restart(damage, x, y, z, color);
				}
			}
			else
			{
				if (pickupText != null)
				{	
					pickupText.Restart(damage, color);
				}
			}
		}
	}
	
	/// <summary>
	/// Only touches a text that is still active, so a text returned earlier by MakeDamageText that
	/// has since gone inactive is left alone.
	/// </summary>
	public void UpdateDamageText(DamageText damageText, int damage, Color color)
	{
		if (damageText.gameObject.active)
		{
			damageText.Restart(damage, color);
		}
	}
	
	
	
	private SwagSack FindInactiveSwagSack()
	{
		for (int i = 0; i < swagSacks.Length; i++)
		{
			if (!swagSacks[i].gameObject.active)
			{			
				return swagSacks[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Unlike MakeSwagSackNearby, throws at the given angle without checking whether the direction
	/// is open, and always fills the sack with GetNextItem.
	/// </summary>
	public void MakeSwagSack(float x, float z, float radianAngle)
	{
		SwagSack swagSack = FindInactiveSwagSack();
		
		if (swagSack != null)
		{
			Vector2 result = Math.Point2OnCircle(radianAngle, 3 + Random.value * 0.3f);
			swagSack.Restart(x + result.x * 0.06f, z + result.y * 0.06f, result.x, result.y, 10.23f);
			swagSack.SetItem(GetNextItem());
		}
	}
	
	
	/// <summary>
	/// dist holds the squared distance, compared with range squared. height = clamp(dist / range² ×
	/// 5, 1, 5) divides the push: with range 4, an enemy 2 away gives 4 / 16 × 5 = 1.25, so its
	/// impulse is divided by 1.25. Enemies within about 0.45 × range get the whole impulse, and
	/// those near the edge get about a fifth of it. height is also passed on to Knock.
	/// </summary>
	public void KnockEnemies(AttackObject attackObject, float x, float z, float range, float xI, float zI)
	{
		for (int i = 0; i < enemies.Count; i++)
		{
			xDiff = enemies[i].x - x;
			zDiff = enemies[i].z - z;
			
			dist = xDiff * xDiff + zDiff * zDiff;
			
			if (dist < range * range && enemies[i].gameObject.active)
			{
				float height = Mathf.Clamp(dist / (range * range) * 5, 1, 5);
				
				enemies[i].Knock(1, attackObject, xI / height, zI / height, 0, height, -1000);
				effectsController.MakeSlimeParticles(enemies[i].x, enemies[i].z, 10);
			}
		}
	}
	
	
	
	
	
	/// <summary>
	/// The enemy is always added and true is always returned; the caps only stop the two counters
	/// from rising past them.
	/// </summary>
	public bool AddEnemy(Enemy enemy)
	{
		if (enemy.hasBones && enemiesWithBonesCount < maxEnemiesWithBones)
		{
			enemiesWithBonesCount++;
		}
		else if (enemiesWithoutBonesCount < maxEnemiesWithoutBones)
		{
			enemiesWithoutBonesCount++;
		}	
		
		enemies.Add(enemy);
		
		
		return true;
	}
	
	/// <summary>
	/// Counters fall only when the enemy was really in the list, so a second removal changes
	/// nothing.
	/// </summary>
	public bool RemoveEnemy(Enemy enemy)
	{
		if (enemies.Remove(enemy))
		{
			if (enemy.hasBones)
			{
				enemiesWithBonesCount--;
			}
			else
			{
				enemiesWithoutBonesCount--;
			}
			
			return true;
		}
		
		return false;
	}
	
	public bool AddGreaterEnemy(Enemy greaterEnemy)
	{
		greaterEnemies.Add(greaterEnemy);
		return true;
	}
	
	public bool RemoveGreaterEnemy(Enemy greaterEnemy)
	{
		if (greaterEnemies.Remove(greaterEnemy))
		{
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// usableObjectsLength mirrors usableObjects.Count and must be refreshed on every add or
	/// remove, because CheckUsableObjects loops up to it.
	/// </summary>
	public bool AddUsableObject(UsableObject usable)
	{
		usableObjects.Add(usable);
		usableObjectsLength = usableObjects.Count;
		return true;
	}
	
	public bool RemoveUsableObject(UsableObject usable)
	{
		if (usableObjects.Remove(usable))
		{
			usableObjectsLength = usableObjects.Count;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Uses every usable object near (x, z) that lies roughly in the facing direction useAngle (in
	/// degrees) and whose Use returns true, and returns whether any was used. The single ±360 step
	/// folds useAngle into -180..180 only when it is at most one extra turn out.
	/// </summary>
	public bool CheckUsableObjects(float x, float z, float useAngle)
	{
		bool usableObjectFound = false;
		
		if (useAngle > 180f)
		{
			useAngle -= 360f;
		}
		else if (useAngle < -180f)
		{
			useAngle += 360f;
		}
		
		for (int i = 0; i < usableObjectsLength; i++)
		{	
			currentUsableObject = usableObjects[i];
			
			xDiff = currentUsableObject.x - x;
			
			// Reach is 2 plus the object's radius. dist holds 0.75 of its square, so the circle
			// test passes within about 0.87 × radius, while the box test before it uses the full
			// radius.
			radius = 2 + currentUsableObject.radius;
			dist = radius * radius * 0.75f;
			
			if (Mathf.Abs(xDiff) < radius)
			{
				zDiff = currentUsableObject.z - z;
				
				if (Mathf.Abs(zDiff) < radius)
				{
					if (zDiff * zDiff + xDiff * xDiff < dist)
					{
						// Converted to degrees and shifted by 90, then wrapped to within 180 of
						// useAngle so the comparison goes the short way round.
						angle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
						
						if (angle - useAngle > 180)
						{
							angle -= 360;
						}
						else if (angle - useAngle < -180)
						{
							angle += 360;
						}
						
						// The allowed cone widens for close objects: factor = clamp(dist / squared
						// distance × 0.7, 1, 3). For an object of radius 1, dist is 6.75; at
						// squared distance 6.75 the factor is 1 (±55°), and at squared distance 1
						// it is 3 (±165°).
						if (Mathf.Abs(angle - useAngle) < 55 * Mathf.Clamp(dist / (zDiff * zDiff + xDiff * xDiff) * 0.7f, 1, 3))
						{						
							if (currentUsableObject.Use())
							{							
								// The loop bound is the field usableObjectsLength, read on every
								// pass. If Use removed the object through RemoveUsableObject, the
								// next object shifts into index i, and stepping back makes the
								// loop check it.
								i--;
								usableObjectFound = true;
							}
						}
					}
				}
			}
		}
		
		return usableObjectFound;
	}
	
	/// <summary>
	/// Returns the nearest object passing IsXperiaUsable that lies on the ground plane within range
	/// and within arc degrees of direction, or null. The dot product equals the cosine of the angle
	/// only when direction is a horizontal unit vector.
	/// </summary>
	public UsableObject FindXperiaUsableObject(float x, float z, Vector3 direction, float arc, float range)
	{
		Vector3 heroPos = new Vector3(x, 0, z);
		UsableObject bestUsableObject = null;
		float bestSqrDist = 0;
		
		foreach (UsableObject usableObject in usableObjects)
		{
			if (usableObject.IsXperiaUsable())
			{
				Vector3 usablePos = new Vector3(usableObject.x, 0, usableObject.z);
				Vector3 heroToUsable = usablePos - heroPos;
				if (heroToUsable.sqrMagnitude < range * range)
				{
					float dot = Vector3.Dot(heroToUsable.normalized, direction);
					
					if (dot > Mathf.Cos(Mathf.Deg2Rad * arc))
					{
						if (bestUsableObject == null || bestSqrDist > heroToUsable.sqrMagnitude)
						{
							bestUsableObject = usableObject;
							bestSqrDist = heroToUsable.sqrMagnitude;
						}
					}
				}
			}
		}
		
		return bestUsableObject;	
	}
	
	/// <summary>
	/// Picks the object whose bearing is closest to useAngle, within arc degrees, and writes its
	/// position to targetX and targetZ; both are left untouched when nothing is found. Range is
	/// tested as a square box on x and z, so corners up to about 1.41 × range away also qualify. No
	/// object is used.
	/// </summary>
	public bool CheckForUsableObjectsInRange(float x, float z, float useAngle, float arc, float range, ref float targetX, ref float targetZ)
	{
		if (useAngle > 180f)
		{
			useAngle -= 360f;
		}
		else if (useAngle < -180f)
		{
			useAngle += 360f;
		}
		
		bool usableObjectFound = false;
		
		sqrRange = range * range;
		
		// Starting the best angle at arc makes arc the acceptance limit; each hit then narrows it.
		float bestAngle = arc;
		
		foreach (UsableObject usableObject in usableObjects)
		{	
			xDiff = usableObject.x - x;
			
			if (Mathf.Abs(xDiff) < range)
			{
				zDiff = usableObject.z - z;
				
				if (Mathf.Abs(zDiff) < range)
				{
					angle = Math.GetAngle(-xDiff, zDiff) / Mathf.PI * 180 - 90;
					
					float diff = angle - useAngle;
					
					if (diff > 180)
					{
						diff -= 360;
					}
					else if (diff < -180)
					{
						diff += 360;
					}
					
					if (Mathf.Abs(diff) < bestAngle)
					{
						bestAngle = Mathf.Abs(diff);
						targetX = usableObject.x;
						targetZ = usableObject.z;
						usableObjectFound = true;
					}
				}
			}
		}
		
		return usableObjectFound;
	}
	
	
	
	
	
	
	public bool AddPickupable(Pickupable pickupable)
	{
		pickupables.Add(pickupable);
		return true;
	}
	
	public bool RemovePickupable(Pickupable pickupable)
	{
		if (pickupables.Remove(pickupable))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Pickupables within radius are picked up, and those inside the suckRadius box are pulled
	/// toward (x, z). Dividing the offset by the squared distance gives a pull of 20 × t /
	/// distance, for example 10 × t at distance 2, so closer items are drawn harder.
	/// </summary>
	public void CheckPickupables(float x, float z, float radius, float suckRadius)
	{
		for (int i = 0; i < pickupables.Count; i++)
		{		
			xDiff = pickupables[i].x - x;
			
			if (Mathf.Abs(xDiff) < suckRadius)
			{
				zDiff = pickupables[i].z - z;
				
				if (Mathf.Abs(zDiff) < suckRadius)
				{
					sqrDist = xDiff * xDiff + zDiff * zDiff;
					
					if (sqrDist < radius * radius)
					{
						// pickup
						pickupables[i].Pickup();				
					}
					else
					{
						pickupables[i].Suck(-xDiff/sqrDist * 20 * t, -zDiff/sqrDist * 20 * t);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every pickupable within about 11 units (squared distance under 122) is drawn toward (x, z)
	/// at a constant 12 × t, and those inside radius are picked up.
	/// </summary>
	public void SuckPickupables(float x, float z, float radius)
	{
		AdjustAmbientColor(new Color(1f, 1f, 0.9f, 1), t * 1);
		
		suckCounter -= t;
		
		if (suckCounter <= 0)
		{
			// Adding the period instead of resetting keeps the ring rate at one per 0.1333 s even
			// when t overshoots.
			suckCounter += 0.1333f;
			
			effectsController.MakeLineParticlesRing(x, 0.6f, z, 4, Vector3.zero, -9, 0.15f + Random.value * 0.05f, 0.3f, 2, new Color(0.4f, 0.4f, 0.3f, 0.5f));
		}
		
		for (int i = 0; i < pickupables.Count; i++)
		{		
			xDiff = pickupables[i].x - x;
			zDiff = pickupables[i].z - z;
			
			sqrDist = xDiff * xDiff + zDiff * zDiff;
				
			if (sqrDist < radius * radius)
			{
				// pickup
				pickupables[i].Pickup();				
			}
			else
				if (sqrDist < 122f)
				{			
					dist = Mathf.Sqrt(sqrDist);	
					pickupables[i].Suck(-xDiff/dist * 12 * t, -zDiff/dist * 12 * t);
				}
		}
	}
	
	/// <summary>
	/// Lets callers without a Map reference query it through SingletonLoader; returns false when no
	/// map is loaded.
	/// </summary>
	public static bool CheckForPotionStatic(float radius, PotionType type)
	{
		Map map = SingletonLoader.GetMap();
		
		if (map != null)
		{
			return map.CheckForPotion(radius, type);
		}
		
		return false;
	}
	
	/// <summary>
	/// Measures from the hero's transform in full 3D, including height, and returns true on the
	/// first potion of the type inside radius.
	/// </summary>
	public bool CheckForPotion(float radius, PotionType type)
	{
		foreach (Pickupable pickupable in pickupables)
		{
			if (pickupable is Potion && ((Potion)pickupable).potionType == type)
			{
				float sqrDist;
				
				Vector3 result;
	            
	            result = hero.transform.position - pickupable.transform.position;
	            
	            sqrDist = result.sqrMagnitude;
	            
	            if (sqrDist < radius * radius)
	            {
	            	return true;
	            }
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Registers the trigger on a range × range square of tiles around the given tile. A range of 3
	/// covers rows row-1..row+1, while an even range such as 4 covers row-2..row+1. There is no
	/// bounds check, so a square crossing the grid edge throws IndexOutOfRangeException.
	/// </summary>
	public void AddTrigger(int triggerRow, int triggerCollumn, Trigger trigger, int range)
	{
		for (int i = triggerRow - range/2; i < triggerRow - range/2 + range; i++)
		{
			for (int k = triggerCollumn - range/2; k < triggerCollumn -range/2 + range; k++)
			{
				tiles[i, k].AddTrigger(trigger);
			}
		}
	}
	
	/// <summary>
	/// Clears all triggers from each tile in the rows × collumns block, which is centred the same
	/// way as in AddTrigger.
	/// </summary>
	public void ClearTrigger(int triggerRow, int triggerCollumn, int rows, int collumns)
	{
		for (int i = triggerRow - rows/2; i < triggerRow - rows/2 + rows; i++)
		{
			for (int k = triggerCollumn - collumns/2; k < triggerCollumn - collumns/2 + collumns; k++)
			{
				tiles[i, k].ClearTriggers();
			}
		}
	}
	
	public void AddTrigger(int triggerRow, int triggerCollumn, Trigger trigger, int rows, int collumns)
	{
		for (int i = triggerRow - rows/2; i < triggerRow - rows/2 + rows; i++)
		{
			for (int k = triggerCollumn - collumns/2; k < triggerCollumn - collumns/2 + collumns; k++)
			{
				tiles[i, k].AddTrigger(trigger);
			}
		}
	}
	
	/// <summary>
	/// Probes points at distance range around (x, z), alternating sides and widening by π/9 each
	/// step: the start angle, then +20°, -40°, +60°, and so on up to -160°. Returns the first
	/// ground tile hit, with coordinates truncated to ints, or (-1, -1) when all nine probes miss.
	/// </summary>
	public Point FindNearbyGround(float x, float z, float range, float startAngleRadians)
	{
		int direction = -1;
		
		for (int i = 0; i < 9; i++)
		{
			Vector2 result = Math.Point2OnCircle(startAngleRadians + i * Mathf.PI/9 * direction, range);
			
			if (IsTileGround(x + result.x, z + result.y))
			{
				return new Point((int)(x + result.x), (int)(z + result.y));
			}
			
			direction *= -1;
		}
		
		return new Point(-1, -1);
	}
	
	public bool IsGroundSectionWall(int row, int collumn)
	{
		// The bounds check converts section coordinates to tiles, so a section whose last tile
		// row*3+2 or collumn*3+2 is beyond the grid returns false.
		if (row < 0 || row * 3 + 2 >= tileRows || collumn < 0 || collumn * 3 + 2 >= tileCollumns)
		{
			return false;
		}
		
		// True only when all nine tiles of the section are walls.
		for (int r = row * 3; r <row * 3 + 3; r++)
		{
			for (int c = collumn * 3; c < collumn * 3 + 3; c++)
			{				
				if (!tiles[r, c].wall)
				{
					return false;
				}
			}
		}
		
		return true;
	}



	public Tile[,] GetTiles()
	{
		return tiles;
	}


	/// <summary>
	/// Section (row, col) covers tiles row*3..row*3+2 by col*3..col*3+2; there is no bounds check
	/// here.
	/// </summary>
	public void MakeGroundSection(int row, int col)
	{
		for (int r = row * 3; r < row * 3 + 3; r++)
		{
			for (int c = col * 3; c < col * 3 + 3; c++)
			{
				tiles[r, c].MakeGround();
			}
		}
	}
	
	/// <summary>
	/// The loop bounds cover one tile, the section's first at (row*3, col*3), so the result is that
	/// tile's wall flag alone.
	/// </summary>
	public bool IsSectionWall(int row, int col)
	{
		for (int r = row * 3; r < row * 3 + 1; r++)
		{
			for (int c = col * 3; c < col * 3 + 1; c++)
			{
				if (!tiles[r, c].wall)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	
	public void MakeChasmSection(int row, int col)
	{
		for (int r = row * 3; r < row * 3 + 3; r++)
		{
			for (int c = col * 3; c < col * 3 + 3; c++)
			{
				tiles[r, c].MakePit();
			}
		}
	}

	public void MakeWaterSection(int row, int col)
	{
		for (int r = row * 3; r < row * 3 + 3; r++)
		{
			for (int c = col * 3; c < col * 3 + 3; c++)
			{
				tiles[r, c].MakeWater();
			}
		}
	}
	
	/// <summary>
	/// The &gt; 0 guard returns false for row or column 0 as well as for negatives; there is no
	/// upper bound check.
	/// </summary>
	public bool IsTileWater(int row, int col)
	{
		if (row > 0 && col > 0)
		{
			return tiles[row, col].water;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Coordinates are truncated to tile indices, so 4.7 reads tile 4; values between 0 and 1 pass
	/// the guard and read index 0.
	/// </summary>
	public bool IsTileUsable(float row, float col)
	{
		if (row > 0 && col > 0)
		{
			return tiles[(int)row, (int)col].usable;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// A chasm is a tile that is neither ground, nor wall, nor walkable.
	/// </summary>
	public bool IsTileChasm(int row, int col)
	{
		if (row > 0 && col > 0)
		{
			return (!tiles[row, col].ground && !tiles[row, col].wall && !tiles[row, col].walkable);
		}
		
		return false;
	}
	
	/// <summary>
	/// Unlike the int overload, this one has no bounds guard.
	/// </summary>
	public bool IsTileChasm(Point p)
	{
		return (!tiles[p.row, p.collumn].ground && !tiles[p.row, p.collumn].wall && !tiles[p.row, p.collumn].walkable);
	}
	
	/// <summary>
	/// A wall tile marked walkable does not count as a wall here.
	/// </summary>
	public bool IsTileWall(int row, int col)
	{
		if (row > 0 && col > 0)
		{
			return (tiles[row, col].wall && !tiles[row, col].walkable);
		}
		
		return false;
	}
	
	public bool IsTileWall(Point p)
	{
		if (p.row > 0 && p.collumn > 0)
		{
			return (tiles[p.row, p.collumn].wall && !tiles[p.row, p.collumn].walkable);
		}
		
		return false;
	}
	
	public void MakeTileGround(int row, int col)
	{
		tiles[row, col].MakeGround();
	}
	
	public void MakeTileWall(int row, int col)
	{
		tiles[row, col].MakeWall();
	}
	
	/// <summary>
	/// Blocks the tile and drops any usable link, but leaves its ground and wall flags as they
	/// were.
	/// </summary>
	public void MakeTileImpassable(int row, int col)
	{
		tiles[row, col].walkable = false;
		tiles[row, col].usable = false;
		tiles[row, col].usableObject = null;
		tiles[row, col].occupied = true;
	}
	
	/// <summary>
	/// Clears ground, wall and walkable so that IsTileChasm reports true; occupied is left
	/// unchanged.
	/// </summary>
	public void MakeTileChasm(int row, int col)
	{
		tiles[row, col].walkable = false;
		
		tiles[row, col].ground = false;
		tiles[row, col].wall = false;
		
		tiles[row, col].usable = false;
		tiles[row, col].usableObject = null;
	}
	
	/// <summary>
	/// A usable tile is also marked occupied and not walkable.
	/// </summary>
	public void MakeTileUsable(int row, int col, UsableObject usableObject)
	{
		tiles[row, col].walkable = false;
		tiles[row, col].usable = true;
		tiles[row, col].occupied = true;
		tiles[row, col].usableObject = usableObject;
	}
	
	/// <summary>
	/// Replaces the whole grid with fresh Tile objects, so any triggers or tile states from the
	/// previous grid are lost.
	/// </summary>
	public void SetupTiles(int rows, int collumns)
	{
		tileRows = rows;
		tileCollumns = collumns;
		
		tiles = new Tile[tileRows, tileCollumns];
		
		for (int i = 0; i < tileRows; i++)
		{
			for (int j = 0; j < tileCollumns; j++)
			{
				tiles[i,j] = new Tile();
			}
		}
		
		// Logs the last row index, which is rows - 1.
		Debug.Log("Tiles " + tiles.GetUpperBound(0));
	}
	
	/// <summary>
	/// For each pool, destroys the live entries and then swaps in an empty array, so later searches
	/// such as FindInactiveSwagSack and FindInactiveDamageText find nothing and their spawners do
	/// nothing. Damage texts are removed with Unity's Destroy on their GameObject rather than with
	/// DestroySelf.
	/// </summary>
	public void DestroyPickupables()
	{
		for (int i = 0; i < coinsGold.Length; i++)
		{
			if (coinsGold[i] != null)
			{
				coinsGold[i].DestroySelf();			
			}
		}
		
		coinsGold = new Coin[0];
		
		for (int i = 0; i < coinsBronze.Length; i++)
		{
			if (coinsBronze[i] != null)
			{
				coinsBronze[i].DestroySelf();			
			}
		}
		
		coinsBronze = new Coin[0];
		
		for (int i = 0; i < coinsGreen.Length; i++)
		{
			if (coinsGreen[i] != null)
			{
				coinsGreen[i].DestroySelf();			
			}
		}
		
		coinsGreen = new Coin[0];

		for (int i = 0; i < coinsSilver.Length; i++)
		{
			if (coinsSilver[i] != null)
			{
				coinsSilver[i].DestroySelf();			
			}
		}
		
		coinsSilver = new Coin[0];
		
		for (int i = 0; i < coinsBlue.Length; i++)
		{
			if (coinsBlue[i] != null)
			{
				coinsBlue[i].DestroySelf();			
			}
		}
		
		coinsBlue = new Coin[0];
		
		for (int i = 0; i < potionsHealth.Length; i++)
		{
			if (potionsHealth[i] != null)
			{
				potionsHealth[i].DestroySelf();			
			}
		}
		
		potionsHealth = new Potion[0];
		
		for (int i = 0; i < potionsEnergy.Length; i++)
		{
			if (potionsEnergy[i] != null)
			{
				potionsEnergy[i].DestroySelf();			
			}
		}
		
		potionsEnergy = new Potion[0];

		for (int i = 0; i < potionsExperience.Length; i++)
		{
			if (potionsExperience[i] != null)
			{
				potionsExperience[i].DestroySelf();			
			}
		}
		
		potionsExperience = new Potion[0];
		
		for (int i = 0; i < potionsDamage.Length; i++)
		{
			if (potionsDamage[i] != null)
			{
				potionsDamage[i].DestroySelf();			
			}
		}
		
		potionsDamage = new Potion[0];
		for (int i = 0; i < potionsCrazy.Length; i++)
		{
			if (potionsCrazy[i] != null)
			{
				potionsCrazy[i].DestroySelf();			
			}
		}
		
		potionsCrazy = new Potion[0];
		
		for (int i = 0; i < swagSacks.Length; i++)
		{
			if (swagSacks[i] != null)
			{
				swagSacks[i].DestroySelf();			
			}
		}
		
		swagSacks = new SwagSack[0];
		
		for (int i = 0; i < damageTexts.Length; i++)
		{
			if (damageTexts[i] != null)
			{
				Destroy(damageTexts[i].gameObject);			
			}
		}
		
		damageTexts = new DamageText[0];

	}
	
	/// <summary>
	/// Drops the controller and hero references, destroys the two hero lights if present, and then
	/// destroys the map's own GameObject; Unity carries out Destroy at the end of the frame.
	/// </summary>
	public void DestroySelf()
	{
		hero = null;
		
		effectsController = null;
				
		sceneController = null;
		
		contentController = null;
		
		if (heroLightEnemies != null)
		{
			Destroy(heroLightEnemies.gameObject);
		}

		if (heroLightGround != null)
		{
			Destroy(heroLightGround.gameObject);
		}
		
		Destroy(gameObject);
	}
}
