// this is a selection of spikes that act twice. Initially they rise up from the ground poking player.
// after time they sink down and create a passable section through the level that leads to new areas.

using UnityEngine;

[AddComponentMenu("Usable Objects/Trap Gateway")]
public class SpikesGateway: Trap {
	
	/// <summary>
	/// Only its local Y is animated. Restart puts it at -160 when lowered and -1 when raised, and
	/// Update moves it up to 0 or down to -300.
	/// </summary>
	public Transform spikes;
	public Vector3 triggerOffset;
	
	public bool startActivated;
	
	public int triggerWidth = 3;
	public int triggerHeight = 3;
	public int trapTilesWidth = 3;
	public int trapTilesHeight = 1;
	public bool closeAgain = true;
	
	
	protected float y = -1.95f;
	protected float yI;
	/// <summary>
	/// Replaced on each moving frame by Time.deltaTime, clamped to 0.0667.
	/// </summary>
	protected float t = 0.0334f;
	protected AttackObject attackObject = new AttackObject(-5);
	protected DamageObject damageObject = new DamageObject(999, 0, 0, 0, 0, 0, 0f, 0f, 1f, 1f, 0f, 0f, 0f, false, 0f, 0f, 1f, 1f, 0f, 0f, 1f, 1f, false);
	protected bool moving;
	
	protected override void Awake(){
		base.Awake();
		map.RegisterTrap(this);
	}
	
	public override void Restart(){
		// Snaps to the nearest half unit: 3.3 becomes round(6.6) * 0.5 = 3.5, and the int casts
		// below truncate that to tile 3.
		x = Mathf.Round(transform.position.x*2)*0.5f;
		z = Mathf.Round(transform.position.z*2)*0.5f;
		
		if (startActivated == false){
			spikes.localPosition = new Vector3(0, -160, 0);
			
			int mapX = (int)x;
			int mapZ = (int)z;
			// Covers mapX - w/2 through mapX - w/2 + w - 1, so width 3 at tile 10 covers 9..11 and
			// width 4 covers 8..11; height works the same on z.
			for(int i = mapX - trapTilesWidth/2; i < mapX - trapTilesWidth/2 + trapTilesWidth; i++){
				for(int j = mapZ - trapTilesHeight/2; j < mapZ - trapTilesHeight/2 + trapTilesHeight; j++){
					map.MakeTileGround(i, j);
				}
			}
		} else {
			spikes.localPosition = new Vector3(0, -1, 0);
			
			int mapX = (int)x;
			int mapZ = (int)z;
			for(int i = mapX - trapTilesWidth/2; i < mapX - trapTilesWidth/2 + trapTilesWidth; i++){
				for(int j = mapZ - trapTilesHeight/2; j < mapZ - trapTilesHeight/2 + trapTilesHeight; j++){
					map.MakeTileImpassable(i, j);
				}
			}
		}
		
		
		
		// Comes after the tile loop, because the end tiles it walls lie inside that span and the
		// loop would overwrite them.
		MakeSideWalls();
		
		map.AddTrigger((int) (triggerOffset.x+x), (int) (triggerOffset.z+z), new TriggerTrap(this), triggerWidth, triggerHeight);
		
		used = false;
	}
	
	/// <summary>
	/// Walls the two end tiles of the longer axis on the centre row or column, matching the loop
	/// bounds: width 3 at x 10 walls 9 and 11, and width 4 walls 8 and 11. Equal sizes use the
	/// vertical branch.
	/// </summary>
	protected void MakeSideWalls(){
		if (trapTilesWidth > trapTilesHeight){
			map.MakeTileWall((int)x-trapTilesWidth/2, (int)z);
			if (trapTilesWidth%2==0){
				map.MakeTileWall((int)x+trapTilesWidth/2-1, (int)z);
			} else {
				map.MakeTileWall((int)x+trapTilesWidth/2, (int)z);
			}
		} else {
			map.MakeTileWall((int)x, (int)z-trapTilesHeight/2);
			if (trapTilesHeight%2==0){
				map.MakeTileWall((int)x, (int)z+trapTilesHeight/2-1);
			} else {
				map.MakeTileWall((int)x, (int)z+trapTilesHeight/2);
			}
		}
	}
	
	public override bool Use(){
			// Acts only while unused; triggers during or after a move just return true.
			if (used == false){
			used = true;
			int mapX = (int)x;
			int mapZ = (int)z;
			moving = true;
			
			if (startActivated == false){
				
				for(int i = mapX - trapTilesWidth/2; i < mapX - trapTilesWidth/2 + trapTilesWidth; i++){
					for(int j = mapZ - trapTilesHeight/2; j < mapZ - trapTilesHeight/2 + trapTilesHeight; j++){
						map.MakeTileImpassable(i, j);
					}
				}
				// The spikes rise from -160 at 400 per second, reaching the top in about 0.4 s,
				// while the tiles are blocked and damage is applied at once.
				yI = 400;
				y = -160;
				// Damage covers half the trigger size around the trap centre, not around
				// triggerOffset.
				map.DamageTiles(x, z, triggerWidth*0.5f, triggerHeight*0.5f, damageObject, damageObject, attackObject);
				PlaySound();
			} else {
				yI = -150;
				PlaySound();
				y = 0;
			}
			
		}
		return true;
	}
	
	protected override void Update(){
		if (moving){
			t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
			if (startActivated == false){
				y = Mathf.Clamp(y + (yI*t), -300, 0);
				// The spikes stop within 0.05 of the top. With closeAgain false, the trap re-arms
				// as raised so the next trigger lowers it; with closeAgain true it stays used
				// until Restart.
				if (y > -0.05f){
					y = 0;
					yI = 0;
					moving = false;
					if (closeAgain == false){
						startActivated = true;
						used = false;
					}
				}
				spikes.transform.localPosition = new Vector3(0, y, 0);
			} else {
				y = Mathf.Clamp(y + (yI*t), -300, 0);
				// The fall speeds up by 90 per second, so from 0 it passes -159.5 after about 0.85
				// s (150t + 45t² = 159.5).
				yI -= 90*t;
				if (y < -159.5f){
					y = -300;
					yI = 0;
					moving = false;
					int mapX = (int)x;
					int mapZ = (int)z;
					
					// With closeAgain, the trap re-arms as lowered so the next trigger raises it;
					// otherwise it stays used.
					if (closeAgain){
						startActivated = false;
						used = false;
					}
						
					for(int i = mapX - trapTilesWidth/2; i < mapX - trapTilesWidth/2 + trapTilesWidth; i++){
						for(int j = mapZ - trapTilesHeight/2; j < mapZ - trapTilesHeight/2 + trapTilesHeight; j++){
							map.MakeTileGround(i, j);
						}
					}
					MakeSideWalls();
				}
				spikes.transform.localPosition = new Vector3(0, y, 0);
			}
			
		}
	}
}
