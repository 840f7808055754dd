/*
 * Drives the battle mage shown on the inventory screen. On setup it registers with the Map, and it
 * recolours the window's fire to match the projectile type. It ignores input. Update loops between
 * a random wait, an antic or victory clip, and a crossfade back to idle, with the victory flag
 * picking the clip set.
 */
using UnityEngine;

[AddComponentMenu("Characters/Battle Mage Inventory")]
public class BattleMageInventory : BattleMage {

	public bool victory;
	private int anticCounter;
	private float animationCounter;
	private float animationIdleCounter;
	private float animationTime = 2f;
	
	protected override void Awake () {
		Initialise ();
	}
	

	/// <summary>
	/// Runs only once because of the initialised flag. If the scene has no Map, only energy is set
	/// and the other references stay unassigned.
	/// </summary>
	public override void Initialise () {
		
		if (! initialised ) {
			initialised = true;
			energy = 1;
			map = (Map)FindObjectOfType ( typeof (Map) );
			
			if (map != null) {
				Map.SetInventoryHero (this);
				director = (Director)FindObjectOfType ( typeof (Director) );
				projectileController = (ProjectileController) FindObjectOfType (typeof (ProjectileController));
				transform.position = map.GetHeroStartPosition ();
				x = transform.position.x;
				z = transform.position.z;
				auraManager = (AuraManager)FindObjectOfType ( typeof (AuraManager) );
				attackVariation = -1;
			}
		}
	}
	


	/// <summary>
	/// Projectile types other than the four listed leave the window's fire colour unchanged.
	/// </summary>
	public override void CalculateGear () {
		
		CalculateGearDescription ();

		if (projectileType == ProjectileType.IceShard) {
			inventoryWindow.MakeFireBlue ();
		} else if (projectileType == ProjectileType.Fireball) {
			inventoryWindow.MakeFireRed ();
		} else if (projectileType == ProjectileType.Lightning) {
			inventoryWindow.MakeFireWhite ();
		} else if (projectileType == ProjectileType.MagicMissile) {
			inventoryWindow.MakeFirePurple ();
		}

	}


	public override bool ReplacePrimaryWeapon (Item item) {
		primaryWeapon.ReplaceItem (item);
		CalculateGear ();
		
		return true;
	}
	
	public override bool ReplaceSecondaryWeapon (Item item) {
		
		CalculateGear ();
		return true;
	}
	
	public override bool ReplaceAmulet (Item item) {
		
		CalculateGear ();
		return true;
	}
	
	public override bool ReplaceRing (Item item) {
		
		CalculateGear ();
		return true;
	}


	/// <summary>
	/// These empty overrides stop this hero from attacking, moving or reading the keyboard.
	/// </summary>
	public override void Attack (bool mustAttack, float xDirection, float zDirection) {}
	public override void Move (bool moving, float xDirection, float zDirection) {}

	protected override void CheckKeyboard () {}
	

	protected override void Update () {

		// Frame time is capped at 0.066 s, so one long frame cannot skip a whole wait or clip.
		t = Mathf.Clamp (Time.deltaTime, 0, 0.066f);

		
		if (animationIdleCounter <= 0) {
		
			animationCounter += t; 
			
			if (animationCounter > animationTime) {


				anticCounter ++;

				if (victory) {
					animation.CrossFade ("Victory1",0.2f);
					animation["Victory1"].speed = 0.6f;
					// The hold time is the clip's play time at its set speed, less 0.1 s so the
					// idle crossfade starts just before the clip ends. For example, a length of 3
					// at speed 0.6 gives 4.9 s.
					animationIdleCounter = animation["Victory1"].length / animation["Victory1"].speed - 0.1f;
					
					
				} else {

					// anticCounter is raised before this check, so the first antic is
					// InventoryAntic2 (counter 1), and after that the two alternate.
					if (anticCounter%2 ==0) {
						animation.CrossFade ("InventoryAntic1",0.2f);
						animationIdleCounter = animation["InventoryAntic1"].length / animation["InventoryAntic1"].speed -0.1f;
						Debug.Log ("1  animationIdleCounter " + animationIdleCounter);
					} else {
						animation.CrossFade ("InventoryAntic2",0.2f);
						animation["InventoryAntic2"].speed = 0.7f;
						animationIdleCounter = animation["InventoryAntic2"].length / animation["InventoryAntic2"].speed -0.1f;
						Debug.Log ("2  animationIdleCounter " + animationIdleCounter);
					}
				}
				
				// Random.value lies in [0, 1], so the timer restarts between -7 and -2. It must
				// then climb past 2, so the next clip starts 4 to 9 s after idle resumes.
				animationCounter = - Random.value * 5 - 2;
			}
		} else {
			animationIdleCounter -= t;
			
			if (animationIdleCounter <= 0) {
		
			if (victory) {
				animation["VictoryIdle"].speed = 0.8f;
				animation.CrossFade ("VictoryIdle",0.5f);
			} else {
				animation["Idle"].speed = 0.5f;
				animation.CrossFade ("Idle",0.5f);
			}
				
			}
		}
	}

	public void PlayVictoryAnimation () {
		animation.CrossFade ("Victory2",0.2f);
	}
	
}
