/*
 * A one-time buff shrine. Restart registers a trigger area and sizes the use radius, and
 * activation shows two orbiting trails and a particle emitter. Use, if the hero is close enough,
 * applies the Life or Energy bonus, plays effects and removes the shrine from the map's usable
 * objects. After use, Update lifts the trails upward ever faster until it disables the component.
 */
using UnityEngine;

public class Shrine: Trap
{
	public ParticleEmitter emitter;
	public Color color;
	
	private Vector3 pos;
	
	protected Hero hero;
	protected float spiralCounter = 0;
	protected float usedCounter = 0;
	public Transform spiral1;
	public Transform spiral2;
	public ShrineType shrineType;
	protected Clickable clickable = null;
	private float t = 0.0334f;
	
	protected override void Awake()
	{
		base.Awake();
		
		// The trails start hidden; ActivateObject shows them.
		spiral1.gameObject.SetActiveRecursively(false);
		spiral2.gameObject.SetActiveRecursively(false);
		TrailRenderer s1Renderer = spiral1.GetComponent<TrailRenderer>();
		if(s1Renderer != null)
		{
			s1Renderer.enabled = true;
		}
		TrailRenderer s2Renderer = spiral2.GetComponent<TrailRenderer>();
		if(s2Renderer != null)
		{
			s2Renderer.enabled = true;
		}
		hero = SingletonLoader.GetHero();
		
		// Use destroys the Clickable added here.
		clickable = gameObject.AddComponent(typeof(Clickable)) as Clickable;
	}
	
	protected virtual void ShrineEffect()
	{
		if(shrineType == ShrineType.Life)
		{
			hero.health = hero.maxHealth;
			hero.AddExperienceBonus(25, false);
			hero.AddHealthRegenerationBonus(25, false);
			effectsController.MakeLineParticles(x, 1f, z, 1.2f, new Vector3(0, 1, 0), 8, 0.45f, 2, 24, new Color(0.8f, 0.4f, 0, 1), new Vector3(0, -1.5f, 0));
			Interface.ShowNotification(NotificationType.Alert, "2X " + Language.Get("NOTIFICATION LIFESHRINE"), true);
		}
		else if(shrineType == ShrineType.Energy)
		{
			hero.health = hero.maxHealth;
			// The value returned by AddDamageBonus becomes the multiplier shown in the
			// notification, whereas the Life notification always shows 2X.
			int bonus = hero.AddDamageBonus(30, false);
			hero.AddEnergyGenerationBonus(25, false);
			effectsController.MakeLineParticles(x, 1f, z, 1.2f, new Vector3(0, 1, 0), 8, 0.45f, 2, 24, new Color(0, 0.4f, 0.6f, 1), new Vector3(0, -1.5f, 0));
			Interface.ShowNotification(NotificationType.Alert, bonus + "X " + Language.Get("NOTIFICATION ENERGYSHRINE"), true);
		}
	}
	
	public override void Restart()
	{
		pos = transform.position;
		x = pos.x;
		z = pos.z;
		
		// The trigger uses the unsnapped position and is two tiles larger than the footprint in
		// each dimension.
		map.AddTrigger((int)pos.x, (int)pos.z, new TriggerTrap(this), tilesDeep + 2, tilesWide + 2);
		
		SnapPosition();
		OccupyTiles();
		used = false;
		gameObject.SetActiveRecursively(true);
		
		if(SingletonLoader.GetHero() == null)
		{
			enabled = false;
		}
		// For example, a 2 by 3 footprint gives a radius of 5.5. Use tests the hero's x and z
		// distances against it separately, so the range is a square rather than a circle.
		radius = Mathf.Max(tilesWide, tilesDeep) + 2.5f;
	}
	
	protected override void ActivateObject()
	{
		base.ActivateObject();
		
		spiral1.gameObject.SetActiveRecursively(true);
		spiral2.gameObject.SetActiveRecursively(true);
		
		emitter.emit = true;
	}
	
	public override void DeactivateObject()
	{
		base.DeactivateObject();
		
		spiral1.gameObject.SetActiveRecursively(false);
		spiral2.gameObject.SetActiveRecursively(false);
		
		emitter.emit = false;
		emitter.ClearParticles();
	}
	
	protected override void PlaySound()
	{
		if(usableSound != null&& usableSound.useOrSmash != null)
			sound.PlaySoundEffect(usableSound.useOrSmash, 0.75f);
	}
	
	public override bool Use()
	{
		float dx = hero.x - x;
		float dz = hero.z - z;
		// The used flag refuses a second use. Once used, the emitter is turned off and hidden
		// because the shrine is spent.
		if(!used && Mathf.Abs(dx) < radius && Mathf.Abs(dz) < radius)
		{
			ShrineEffect();
			
			PlaySound();
			emitter.emit = false;
			emitter.enabled = false;
			usedCounter = 0;
			emitter.gameObject.active = false;
			effectsController.MakeEnemyAttackEffect(x, 1f, z, 0.5f, transform.eulerAngles.y, 1.23f, new Color(1f, 0.7f, 0.2f), EffectType.BashRing);
			effectsController.MakeHolyParticles(x, 1f, z, 1.5f, Vector3.up * 4, 20, color);
			map.RemoveUsableObject(this);
			if(clickable != null)
			{
				Destroy(clickable);
			}
			used = true;
			PlaySound();
			return true;
		}
		return false;
	}
	
	protected override void Update()
	{
		base.Update();
		if(activated)
		{
			t = Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
			
			if(!used)
			{
				spiralCounter += t;
				
				// The two trails sit at opposite points of a unit circle, turning at 7 radians per
				// second, about 1.1 turns. Their heights swing in opposite directions by 0.6
				// around 1.75.
				Vector2 c = Math.Point2OnCircle(spiralCounter * 7, 1);
				float s = Math.Sin(spiralCounter * 0.33f);
				spiral1.gameObject.active = true;
				spiral2.gameObject.active = true;
				spiral1.transform.position = new Vector3(x + c.x, 1.75f + s * 0.6f, z + c.y);
				spiral2.transform.position = new Vector3(x - c.x, 1.75f - s * 0.6f, z - c.y);
			}
			else
			{
				spiralCounter += t;
				// usedCounter grows by 2 per second plus half its own value per second, so the
				// rise speeds up. At 4 units the component disables itself.
				usedCounter += t * 2 + usedCounter * t * 0.5f;
				if(usedCounter < 4)
				{
					Vector2 c = Math.Point2OnCircle(spiralCounter * 7, 1);
					float s = Math.Sin(spiralCounter * 0.33f);
					spiral1.transform.position = new Vector3(x + c.x, 1.75f + s * 0.6f + usedCounter, z + c.y);
					spiral2.transform.position = new Vector3(x - c.x, 1.75f - s * 0.6f + usedCounter, z - c.y);
				}
				else
				{
					enabled = false;
				}
			}
		}
	}
	
	public override void DestroySelf()
	{
		hero = null;
		base.DestroySelf();
	}
}
