using UnityEngine;

/// <summary>
/// Handles all pickupable items
/// </summary>
[AddComponentMenu("Pickupable/Pickupable")]
public class Pickupable : MonoBehaviour
{
	
	protected Map map;
	
	// Sounds
	protected EffectsController effectsController;
	/// <summary>
	/// Starts at about one 30 fps frame. Update then resets it each frame to the frame time clamped
	/// between 0 and 0.066.
	/// </summary>
	protected float t = 0.0334f;	
	protected float yI;
	protected float xI;
	protected float zI;
	protected float xIT;
	protected float zIT;
	public float y;
	public float x;
	public float z;
	protected Hero hero;
	public float xEuler;
	public float zEuler;
	protected float yEuler;
	/// <summary>
	/// Rate for effects; RunEffects here does nothing and this value is not read.
	/// </summary>
	protected float effectsRate = 0.13334f;
	protected bool added;
	protected float ground;
	public float effectsVolume = 0.5f;
	protected float effectsCounter;
	public float lifeTime = 6;
	/// <summary>
	/// Counts down from lifeTime. The first 0.5 is the grow-in, and the last 3 is the fade-out.
	/// </summary>
	protected float life = 6;
	protected float xScale;
	protected float yScale;
	protected float zScale = 1;
	protected int bounces;
	protected float m = 1;
	protected bool moving;
	public PickupableType type;
	protected Sound sound;
	public PickupableSound pickupableSound;
	protected float xDiff;
	protected float zDiff;
	protected float dist;
	protected float sqrDist;
	protected float suckCounter;
	protected float suckXI;
	protected float suckZI;
	
	
	public virtual void Setup()
	{
		effectsController = SingletonLoader.GetEffectsController();
		map = SingletonLoader.GetMap();
		hero = SingletonLoader.GetHero();
		if ( sound == null )
			sound = SingletonLoader.GetSound();
	}
		
		
	protected virtual void Awake()
	{
		// Get our sound controls
		map = SingletonLoader.GetMap();
		effectsController = SingletonLoader.GetEffectsController();
		sound = SingletonLoader.GetSound();

		// Only look up the hero once a map exists
		if ( map != null )
			hero = SingletonLoader.GetHero();
		
		// Save scales
		xScale = transform.localScale.x;
		yScale = transform.localScale.y;
		zScale = transform.localScale.z;
		
		// Turn ourself off
		gameObject.SetActiveRecursively(false);

		// Random suck counter so they don't all get sucked at the same time
		suckCounter = Random.value * 0.2f;
	}
	
	
	
	// This allows us to restart an item
	public virtual void Restart(float x1, float z1, float xI1, float zI1, float yI1 )
	{
		// In case this is called before we load map
		if (map == null)
			map = SingletonLoader.GetMap();
		
		// Moving
		moving = true;
		
		// Save values
		x = x1;
		z = z1;
		// Items always drop from height 0.5, whatever the caller passes.
		y = 0.5f;
		zI = zI1;
		xI = xI1;
		yI = yI1;
		
		// Turn us on
		gameObject.SetActiveRecursively(true);
		
		// Position this pickupable
		transform.position = new Vector3(x, y, z);
		
		// Get random euler angle
		yEuler = Random.value * 360;
		
		// Rotate it
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
		
		// Waiting for added
		added = false;
		
		// How long we last
		life = lifeTime;
		
		// Set scale
		transform.localScale = new Vector3(xScale * 0.01f, yScale * 0.01f, zScale * 0.01f);
				
		// No bounces
		bounces = 0;
		
		// New suck counter
		suckCounter = Random.value * 0.2f;
		// One Update runs now so position, scale and lifetime advance on the frame of the restart.
		Update();
	}
	
	
	
	protected virtual void RunEffects()
	{
	
	}
	
	
	public virtual void Pickup()
	{
		PlaySound(SoundType.Pickup);
		Deactivate();
	}
	
	
	/// <summary>
	/// The push is added to the current velocity, so repeated calls add up.
	/// </summary>
	public virtual void Suck(float xII, float zII)
	{
		moving = true;
		xI += xII;
		zI += zII;
	}
	
	
	
	public virtual void SuckTo(float toX, float toZ)
	{
		// suckCounter throttles pulls. Each pull waits about 0.03 per unit of distance, so items
		// farther away are pulled less often; items out of range retry after 0.2.
		suckCounter -= t;
		
		if ( suckCounter < 0 )
		{
			// Calculate diff
			xDiff = toX - x;
			zDiff = toZ - z;

			// In range
			if ( Mathf.Abs(xDiff) < 10 && Mathf.Abs(zDiff) < 10 )
				{
				// Calculate distance
				dist = Mathf.Sqrt(xDiff * xDiff + zDiff * zDiff);
			
				// Just move towards player
				if ( dist > 0 )
				{
					// The pull has a strength of 8 per second along the unit direction to the
					// target, whatever the distance.
					xI += xDiff * t / dist * 8;
					zI += zDiff * t / dist * 8;
					suckCounter += 0.03f * dist;
				}
			
				// Suck
				moving = true;
				
			}		
			else
			{
				// Not in range
				suckCounter += 0.2f;
			}
		
		}
	}
	
	
	
	public virtual void Deactivate()
	{
		// Removed from the map first, then hidden. This is also used when lifetime ends.
		map.RemovePickupable(this);
		gameObject.SetActiveRecursively(false);
		
	}
	
	
	
	/// <summary>
	/// Plays a sound
	/// </summary>
	/// <param name='soundType'>
	/// Pickup or drop
	/// </param>
	protected virtual void PlaySound(SoundType soundType)
	{
		if ( pickupableSound != null )
		{
			if ( soundType == SoundType.Drop )
				sound.PlaySoundEffect(pickupableSound.drop, 0.7f);		
			else if ( soundType == SoundType.Pickup )
				sound.PlaySoundEffect(pickupableSound.pickup, 0.4f);			
		}
	}

	protected virtual void PlaySound(SoundType soundType, float v)
	{
		if ( pickupableSound != null )
		{
			if ( soundType == SoundType.Drop )
				sound.PlaySoundEffect(pickupableSound.drop, v);		
			else if ( soundType == SoundType.Pickup )
				sound.PlaySoundEffect(pickupableSound.pickup, v);
		}
	}


	
	protected void ReduceLife()
	{
		// Grow in size for .5 seconds
		if ( life > lifeTime - 0.5f )
		{
			// Reduce life
			life -= t;
			
			// Figure out scale		
			if ( life <= lifeTime - 0.5f )
			{
				m = 1;  // Full scale		
			}
			else
			{
				// Scale is only written while m > 0. m = 0 at the very start is skipped, so the 1%
				// scale from Restart stays.
				m = 1 - (life - (lifeTime - 0.5f)) * 2;
			}
		
			// Save position
			if ( m > 0 )		
				transform.localScale = new Vector3(xScale * m, yScale * m, zScale * m);	
		}
		else
		{	
			// Reduce life
			life -= t;
		
			// Fades out over the last 3 of life. For example, life 1.5 gives m = 0.5.
			if ( life <= 3 )
			{
				if ( life <= 0 )
				{
					// Turn off
					Deactivate();
				}
				else
				{
					m = life / 3;
					transform.localScale = new Vector3(xScale * m, yScale * m, zScale * m);
				}
			}
		}
	}
	
	protected virtual void Update()
	{
		// Make sure we don't have a really large or really small t
		t = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		

		// Move in the air
		if ( y > ground || yI != 0)
		{
			// Move based on time
			y += yI * t;
			
			// Reduce jump in Y
			yI -= 23 * t;
			
			// Did we hit the ground
			if ( y <= ground && yI <= 0 )
			{
				// Record how many times it has bounced
				bounces++;

				// Play sfx
				PlaySound(SoundType.Drop, Mathf.Clamp((-yI - 3.5f) * effectsVolume, 0, effectsVolume));
				
				// If it has bounced less than 2 times, we allow it to bounce
				if ( bounces < 2 )
				{
					// Invert yI
					if ( yI < -2.5f )
					{
						yI *= -.4f;
					}
					else
					{
						yI = 0;
					}
				}
				else
				{
					// Else it stops moving vertical
					yI = 0;
				}
				
				y = ground;
				
				// Apply some friction
				xI *= 0.8f;
				zI *= 0.8f;
				
				// Add this pickupable so hero can't jump over it
				if ( added == false )
				{
					// Registered once, on the first landing. Full scale is set here, which
					// overrides the grow-in.
					map.AddPickupable(this);
					transform.localScale = new Vector3(xScale, yScale, zScale);
					added = true;
				}
			}
		
			// Expensive line...could cache moving calculations but Add method would need to separate
			xIT = xI * t;
			zIT = zI * t;
			// The wall check may shorten the step before it is applied.
			map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
			
			// Add new location
			x += xIT;
			z += zIT;
		
			// Reduce amount of movement with time
			xI *= 1 - t * 2;
			zI *= 1 - t * 2;
		}
		else if ( moving )
		{
			// We are moving, but on the ground

			// Expensive line...could cache moving calculations but Add method would need to separate
			xIT = xI * t;
			zIT = zI * t;
			map.ConstrainBonusesVelocityToWalls(ref xIT, ref zIT, x, z, 0.43f);
			
			// Add new location
			x += xIT;
			z += zIT;
	
			// Reduce amount of movement with time
			xI *= 1 - t * 5;
			zI *= 1 - t * 5;
			
			// Run effects
			RunEffects();

			// Stop moving
			if ( Mathf.Abs(xI) < 0.01f && Mathf.Abs(zI) < 0.01f )
			{
				// Stop
				xI = 0;
				zI = 0;
				
				// No longer moving
				moving = false;
			}
		}
	
		
		
		// Reduce life
		ReduceLife();
		
	
		// Save my position
		transform.position = new Vector3(x, y, z);
		
		
		// Rotate pickupable
		yEuler += t * 360;
		
		// Save Euler along y axits
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
	}
	
	
	/// <summary>
	/// Destroys self.
	/// </summary>
	public virtual void DestroySelf()
	{
		// Remove references
		effectsController = null;
		// References are dropped before destroying, so later calls on a stale instance see null.
		map = null;
		hero = null;
		pickupableSound = null;
		
		if(gameObject != null)
		{
			Destroy(gameObject);
			
			if(this != null)
			{
				Destroy(this);
			}
		}
	}
}
