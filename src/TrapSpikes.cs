/*
 * Runs a spike trap that registers a trigger over its tiles. When used, it plays a 3.5-second
 * cycle from Update: the spikes dip and hold, thrust up while dealing one round of tile damage,
 * then retract. The trap cannot fire again until the whole countdown ends. Damage scales with the
 * hero's level.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Trap Spikes")]
public class TrapSpikes : Trap {
	
	public Transform spikes;
	
	protected float delay = 3.5f;
	
	protected float useDelay;
	
	protected float y = -1.95f;
	
	protected float yI;
	
	protected AttackObject attackObject = new AttackObject(-5);
	protected DamageObject damageObject = new DamageObject(5, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, false, 0, 0, 1,1,0,0,1,1, false);
	protected DamageObject damageObjectHero = new DamageObject(5, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, false, 0, 0, 1,1,0,0,1,1, false);
	protected bool ready = true;
	
	protected bool lifting;
	protected bool delaying;
	protected bool retracting;
	
	public float retractedY = -1.9f;
	
	protected float t = 0.033f;
	
	private int row;
	private int collumn;
	
	public override void Restart () {
		base.Restart();
		if (!gameObject.active) {
			return;
		}
		// Snaps the position to the nearest half tile: x 3.26 becomes round(6.52) * 0.5 = 3.5.
		x = Mathf.Round(transform.position.x*2) *0.5f;
		z = Mathf.Round(transform.position.z*2)*0.5f;
		map.AddTrigger((int)x, (int)z, new TriggerTrap(this), trapTiles);
		row = (int)x;
		collumn = (int)z;
		spikes.transform.localPosition = new Vector3(0, retractedY - 0.05f, 0);
		
		Hero h = SingletonLoader.GetHero();
		if (h != null) {
			int evalue = h.GetLevel();
			// Levels outside 0 to 50 fall back to 5. Level 10 gives 14 damage to other targets and
			// 4 + 6 = 10 to the hero.
			if (evalue < 0 || evalue > 50) {
				evalue = 5;
			}
			damageObject.damageNormal = 4 + (int)evalue; 
			damageObjectHero.damageNormal = 4 + (int)(evalue*0.6f); 
		}
	}
	
	
	public override bool Use () {
		
		if (ready) {
			base.Use();
			ready = false;
			delaying = true;
			retracting = false;
			lifting = false;
			yI = -0.2f;
			y = retractedY + 0.07f;
			
			useDelay = delay;
			sound.PlaySoundExplosion( usableSound.useOrSmashVariation, 0.4f);
		}
		// Returns false whether or not a cycle started.
		return false;
		
	}
	
	protected override void Update () {
		
		if (useDelay > 0 && !SceneController.isPaused) {
			
			// Frame time is clamped to 0.0667 s, so one long frame advances the countdown by at
			// most that much.
			t = Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
			useDelay -= t;
			if (useDelay <= 0) {
				ready = true;
				y = retractedY - 0.05f;
				yI = 0;
			} else if (delaying) {
				yI = (yI*(1-t*2) + (-1.8f - y) *t*2);
				y += yI*t;
				
				// With delay 3.5, the thrust fires when 2.3 s remain (1.2 s into the cycle) and
				// damages the tiles once. Retraction starts when 1.5 s remain.
				if (useDelay < delay-1.2f) {
					yI = 14;
					delaying = false;
					lifting = true;
					map.DamageTiles(x, z, trapTiles*0.5f, trapTiles*0.5f, damageObject, damageObjectHero, attackObject);
					sound.PlaySoundExplosion( usableSound.useOrSmash, 0.5f);
				}
			} else if (lifting) {
				y = Mathf.Clamp(y + yI*t, -3f, 0);
				if (y > -0.05f) {
					yI = (yI*(1f-t*2) + (-0.15f - y) * t*2);
				}
				if (useDelay < delay-2) {
					yI = -5;
					delaying = false;
					lifting = false;
					retracting = true;
				}
			} else if (retracting) {
				y = Mathf.Clamp(y + yI*t, -3f, 0);
				if (y < -0.5f) {
					yI =yI*(1f-t*3) + (retractedY - y) *t*1.6f;
				}
			}
			spikes.transform.localPosition = new Vector3(0, y, 0);
		}
	}
	
}
