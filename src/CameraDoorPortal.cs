/*
 * Runs the screen shown after the player enters a door. The glow, background, particles and title
 * change with the door type. The screen then walks through three phases (monster level, treasure
 * level, item level). In each phase the increase shown is fetched again every 0.0667 s, and a
 * click adds the value on display to GameController. On the second frame it fades in the music and
 * starts loading the scoring scene additively. That scene hands its root object to the static
 * RegisterStatsScreen. The static click flag and stats reference let either side trigger Continue,
 * which reveals the stats and destroys this screen, whichever of the click and the load finishes
 * last.
 */
using UnityEngine;
using System;

public class CameraDoorPortal : MonoBehaviour
{
	/// <summary>
	/// This is static so that the static RegisterStatsScreen can see whether the player clicked
	/// before the scoring scene registered.
	/// </summary>
	private static bool clickedContinue = false;

	private bool randomizingMonster = true;
	private bool randomizingTreasure = true;
	private bool randomizingItemLevel = true;
	/// <summary>
	/// Set once the async load has finished and a stats object has been registered. After that the
	/// load check is skipped.
	/// </summary>
	private bool finishedLoading = false;

	/// <summary>
	/// Keeps Continue from running twice, because Update and RegisterStatsScreen can both call it.
	/// </summary>
	private bool continueing = false;

	private AsyncOperation loadingStatsOperation;

	public Color normalDoorColor;
	public Color monsterDoorColor;
	public Color treasureDoorColor;
	public Color randomDoorColor;

	public Renderer doorGlowRenderer;
	private Material doorGlowMaterial;

	public Camera doorCamera;
	
	public ParticleEmitter particlesNormalDoor;
	public ParticleEmitter particlesMonsterDoor;
	public ParticleEmitter particlesRandomDoor;
	public ParticleEmitter particlesTreasureDoor;

	public SpriteText textMonsterLevelIncrease;
	public SpriteText textTreasureLevelIncrease;
	public SpriteText textItemsLevelIncrease;

	public SpriteText textMonsterLevel;
	public SpriteText textTreasureLevel;
	public SpriteText textItemsLevel;
	public SpriteText continueText;
	public Sprite doorTitle;

	private DoorType lastDoorType;

	private float counter;
	private int monsterIncrease;
	private int treasureIncrease;
	private int itemsIncrease;
	/// <summary>
	/// The monster phase ignores Fire1 on the very first Update.
	/// </summary>
	private bool firstFrame = true;
	private int frame = 0;
	protected Sound sound;

	void Awake()
	{
		// Static fields outlive the scene, so both are cleared here before the scoring scene can
		// register.
		statsCamera = null;
		LoaderText.DestroySelf();
		clickedContinue = false;

		sound = (Sound)FindObjectOfType(typeof(Sound));
	}

	void Start()
	{
		
		lastDoorType = GameController.GetLastDoorEntered();

		doorGlowMaterial = doorGlowRenderer.material;
		
		// Any door type other than the three named ones falls to the default branch. Each branch
		// also points the title sprite at a different pixel offset.
		switch (lastDoorType)
		{
		case DoorType.NormalDoor:
			doorGlowMaterial.SetColor("_TintColor", new Color(0.5f, 0.6f, 0.72f, 0.43f));
			doorCamera.backgroundColor = new Color(0.2f, 0.36f, 0.58f);
			particlesNormalDoor.emit = true;
			doorTitle.SetLowerLeftPixel(48, 492);
			break;
			
		case DoorType.MonsterDoor:
			doorGlowMaterial.SetColor("_TintColor", new Color(0.65f, 0.23f, 0.02f, 0.43f));
			doorCamera.backgroundColor = new Color(0.3f, 0f, 0f);
			particlesMonsterDoor.emit = true;
			doorTitle.SetLowerLeftPixel(48, 108);
			break;
			
		case DoorType.TreasureDoor:
			doorGlowMaterial.SetColor("_TintColor", new Color(0.7f, 0.62f, 0.4f, 0.43f));
			doorCamera.backgroundColor = new Color(0.5f, 0.35f, 0.05f);
			particlesTreasureDoor.emit = true;
			doorTitle.SetLowerLeftPixel(48, 236);
			break;
			
		default:
			doorGlowMaterial.SetColor("_TintColor", new Color(0.22f, 0.55f, 0.95f, 0.43f));
			doorCamera.backgroundColor = new Color(0.52f, 0.15f, 0.32f);
			particlesRandomDoor.emit = true;
			doorTitle.SetLowerLeftPixel(48, 364);
			break;
			
		}
			
		// These show the levels before any increase has been applied.
		textMonsterLevel.Text = "" + GameController.GetMonsterLevel();
		textTreasureLevel.Text = "" + GameController.GetTreasureLevel();
		textItemsLevel.Text = "" + GameController.GetItemDropsLevel();
	}

	private static GameObject statsCamera = null;

	/// <summary>
	/// Returns true when the stats should take over at once. That happens either because the player
	/// already clicked and a portal exists (it continues now), or because no portal exists at all.
	/// Otherwise it hides the stats object while the portal is up and returns false. If the player
	/// clicked but no portal is found, the code falls through to the check at the end and returns
	/// true.
	/// </summary>
	public static bool RegisterStatsScreen(GameObject statsObject)
	{
		statsCamera = statsObject;

		if (clickedContinue)
		{
			CameraDoorPortal ss = (CameraDoorPortal)FindObjectOfType(typeof(CameraDoorPortal));
			
			if (ss)
			{
				ss.Continue();
				return true;
			}
		}
		else if (FindObjectOfType(typeof(CameraDoorPortal)) != null)
		{
			statsCamera.SetActiveRecursively(false);
		}

		if (FindObjectOfType(typeof(CameraDoorPortal)) == null)
		{
			return true;
		}

		return false;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The phases run strictly in order (monster, treasure, items, then waiting for continue).
		// The else-if chain means a click that ends one phase cannot also end the next phase in
		// the same frame.
		if (randomizingMonster)
		{
			counter += Time.deltaTime;
			
			// Subtracting instead of resetting keeps the leftover time. For example, 0.07 becomes
			// 0.0033 toward the next tick.
			if (counter >= 0.0667f)
			{
				counter -= 0.0667f;
				
				monsterIncrease = 0;

				switch (lastDoorType)
				{
				case DoorType.NormalDoor:
					monsterIncrease = GameController.GetNormalDoorMonsterIncrease();
					break;
					
				case DoorType.MonsterDoor:
					monsterIncrease = GameController.GetMonsterDoorMonsterIncrease();
					break;
					
				case DoorType.TreasureDoor:
					monsterIncrease = GameController.GetTreasureDoorMonsterIncrease();
					break;
					
				default:
					monsterIncrease = GameController.GetRandomDoorMonsterIncrease();
					break;
				}

				// Monster increases above zero get the fire tag and zero or below get the ice tag.
				// The treasure and item phases use the opposite mapping.
				if (monsterIncrease > 0)
				{
					textMonsterLevelIncrease.Text = "<fire>" + monsterIncrease + "<>";
				}
				else
				{
					textMonsterLevelIncrease.Text = "<ice>" + monsterIncrease + "<>";
				}
			}

			if (!firstFrame)
			{
				// The value applied is whatever was last displayed. A click before the first tick
				// applies 0, because the field starts at 0.
				if (Input.GetButtonUp("Fire1"))
				{
					int monsterLevel = GameController.GetMonsterLevel();
					monsterLevel += monsterIncrease;
					GameController.SetMonsterLevel(monsterLevel);
					
					textMonsterLevel.Text = "" + GameController.GetMonsterLevel();

					randomizingMonster = false;
				}
			}
		}
		else if (randomizingTreasure)
		{
			counter += Time.deltaTime;
			
			if (counter >= 0.0667f)
			{
				counter -= 0.0667f;
				
				treasureIncrease = 0;
				switch (lastDoorType)
				{
				case DoorType.NormalDoor:
					treasureIncrease = GameController.GetNormalDoorTreasureIncrease();
					break;
					
				case DoorType.MonsterDoor:
					treasureIncrease = GameController.GetMonsterDoorTreasureIncrease();
					break;
					
				case DoorType.TreasureDoor:
					treasureIncrease = GameController.GetTreasureDoorTreasureIncrease();
					break;
					
				default:
					treasureIncrease = GameController.GetRandomDoorTreasureIncrease();
					break;
				}

				if (treasureIncrease > 0)
				{
					textTreasureLevelIncrease.Text = "<ice>" + treasureIncrease + "<>";
				}
				else
				{
					textTreasureLevelIncrease.Text = "<fire>" + treasureIncrease + "<>";
				}
			}
			
			if (Input.GetButtonUp("Fire1"))
			{
				int treasureLevel = GameController.GetTreasureLevel();
				treasureLevel += treasureIncrease;
				GameController.SetTreasureLevel(treasureLevel);
				
				textTreasureLevel.Text = "" + GameController.GetTreasureLevel();

				randomizingTreasure = false;
			}
		}
		else if (randomizingItemLevel)
		{
			counter += Time.deltaTime;
			
			if (counter >= 0.0667f)
			{
				counter -= 0.0667f;
				
				itemsIncrease = 0;
				switch (lastDoorType)
				{
				case DoorType.NormalDoor:
					itemsIncrease = GameController.GetNormalDoorItemsLevelIncrease();
					break;
					
				case DoorType.MonsterDoor:
					itemsIncrease = GameController.GetMonsterDoorItemsLevelIncrease();
					break;
					
				case DoorType.TreasureDoor:
					itemsIncrease = GameController.GetTreasureDoorItemsLevelIncrease();
					break;
					
				default:
					itemsIncrease = GameController.GetRandomDoorItemsLevelIncrease();
					break;
				}

				if (itemsIncrease > 0)
				{
					textItemsLevelIncrease.Text = "<ice>" + itemsIncrease + "<>";
				}
				else
				{
					textItemsLevelIncrease.Text = "<fire>" + itemsIncrease + "<>";
				}
			}
			
			// This phase reacts to the button press, while the other phases react to its release.
			if (Input.GetButtonDown("Fire1"))
			{
				int itemDropsLevel = GameController.GetItemDropsLevel();
				itemDropsLevel += itemsIncrease;
				GameController.SetItemDropsLevel(itemDropsLevel);
				
				textItemsLevel.Text = "" + GameController.GetItemDropsLevel();
				
				randomizingItemLevel = false;
			}
		}
		else if (!clickedContinue)
		{
			if (Input.GetButtonUp("Fire1"))
			{
				// If the stats object has not registered yet, only the click is remembered. The
				// load check below or RegisterStatsScreen finishes the switch later.
				if (statsCamera != null)
				{
					Continue();
					clickedContinue = true;
					return;
				}
			
				clickedContinue = true;
			}
		}
		
		if (!finishedLoading)
		{
			// loadingStatsOperation stays null until the second frame starts the load, so this
			// check does nothing before then.
			if (loadingStatsOperation != null)
			{
				if (loadingStatsOperation.isDone)
				{
					if (statsCamera != null)
					{
						finishedLoading = true;

						if (clickedContinue)
						{
							Continue();
							return;
						}
					}
				}
			}
		}
		
		// The continue prompt pulses with Math.Sin of three times the level time, and Abs keeps
		// the value non-negative.
		continueText.Alpha = Mathf.Abs(Math.Sin(Time.timeSinceLevelLoad*3f));

		firstFrame = false;

		//wait for 1 frame so anything that needs to do something in mobile has time to does it
		frame++;
		// frame equals 2 only once, so the music fade and the additive load each start exactly
		// once. The load is additive, so this screen stays up while the scoring scene arrives.
		if (frame == 2)
		{

			if (sound == null)
			{
				sound = (Sound)FindObjectOfType(typeof(Sound));
			}
			sound.FadeInMusic();

			loadingStatsOperation = Application.LoadLevelAdditiveAsync(Platform.ScoringScene);
		}
	}

	/// <summary>
	/// continueing is needed because Destroy only takes effect at the end of the frame. Without it,
	/// a second call in the same frame would toggle the objects again.
	/// </summary>
	private void Continue()
	{
		if (!continueing)
		{
			statsCamera.SetActiveRecursively(true);
			gameObject.SetActiveRecursively(false);

			continueing = true;

			Destroy(gameObject);
		}
	}
}
