/*
 * Drives the skill-point shop: a draggable vertical list of weapons, trinkets, perks and skins
 * beside a hero model that the player spins by dragging. Start builds the list through
 * SetupUnlockables, which also computes the scroll limit maxY. RunScrolling then handles both
 * drags each frame, and the two drags share lastWorldPos. Purchases and refunds all change
 * PlayerData.playerSkills and are pushed to goldText, so the counter animates. Skin rows call
 * AssignHeroTexture, which saves the choice per hero type and re-skins the hero; IsSkinEquipped
 * reads the same saved keys back.
 */
using UnityEngine;

public class PerkController : UnlockController
{	
	public Hero hero;
	public ParticleEmitter heroParticles;

	public UnlockableSkinObject unlockableSkinPrefab;

	protected MenuEffectsController effectsController;
	
	public Fader heroFader;
	protected Rect heroScrollArea;
	protected bool heroScrollHeld;
	protected float heroFinalVelocity;
	protected float heroAngle;

	/// <summary>
	/// Largest scroller localPosition.y the list may rest at; SetupUnlockables overwrites it from
	/// the row count.
	/// </summary>
	protected float maxY = 500; 
	
	/// <summary>
	/// Time.time of the last large particle burst; AssignHeroTexture skips its effects within 0.3 s
	/// of it.
	/// </summary>
	float perkTime;
	
	protected override void Awake()
	{
		macroMapController = FindObjectOfType(typeof(MacroMapController)) as MacroMapController;
		if(macroMapController != null)
		{
			cam = macroMapController.camera;
		}
		cam = Camera.mainCamera;
		
		// Japanese text is shrunk to 88% and the wrap width widened by the inverse, so lines still
		// fill the same width on screen.
		if(Language.CurrentLanguage() == LanguageCode.JA)
		{
			description.transform.localScale *= 0.88f;
			description.wrapWidth /= 0.88f;
		}
	}
	
	protected override void CheckInitialTip()
	{
		bool showTip = P31Prefs.GetInt("PlayerHelp_HasShownPerksTip", -1) < 0 ;
		showTip = false;
		
		if(showTip)
		{
			tipPanelInitial.Appear();
		}
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		scrollArea = new Rect(0, 0, Screen.width * 0.5f, Screen.height);

		SetupUnlockables();
				
		foreach(GameObject g in toBeActivated)
		{
			if(g != null)
			{
				g.SetActiveRecursively(false);
			}
		}
		
		goldText.SetStartGold(PlayerData.playerSkills);
		
		// Right half of the screen, from 40% to 92% of its height in screen pixels, where a drag
		// spins the hero instead of scrolling the list.
		heroScrollArea = new Rect(Screen.width * 0.5f, Screen.height * 0.4f, Screen.width * 0.5f, Screen.height * 0.52f);
		effectsController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;

		heroAngle = hero.transform.eulerAngles.y;
		
		macroMapController.RegisterPerkController(this);

		hero.ResetEmmisiveColor();
		
		tipPanelInitial.SetText("HERE YOU CAN PURCHASE NEW SKILLS AND PERKS. <gold>THESE WILL BENEFIT YOUR QUEST GREATLY.<>");
	}
	
	public override void ShowUnlockables(bool show)
	{
		base.ShowUnlockables(show);
		
		if(show)
		{
			heroFader.FadeToClear();
			heroParticles.Emit(130);
			perkTime = Time.time;

			effectsController.MakeRing(hero.transform.position + Vector3.up * 100, 4, 0.8f);

			CheckInitialTip();
			
			description.Text = Language.Get("PERKS BUY TIP1") + "\n<physical>" + Language.Get("PERKS BUY TIP2") + "<>"; 
		}
		else
		{
			tipPanelInitial.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// True as soon as one entry is still locked, costs no more than the current skill points, and
	/// either needs no adventure (a negative requirement) or has that adventure completed for the
	/// current hero type.
	/// </summary>
	public override bool HasLockedUnlockables()
	{
		for(int i = 0; i < unlockables.Length; i++)
		{
			if(unlockables[i] != null && !unlockables[i].Unlocked())
			{
				if(unlockables[i].GetUnlockCost() <= PlayerData.playerSkills)
				{
					if(unlockables[i].GetRequiredAdventure() < 0 || GameController.IsAdventureCompleted(Map.heroType, unlockables[i].GetRequiredAdventure()))
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	protected override void SetupUnlockables()
	{
		// Weapons, then trinkets, then perks are packed into one array; an entry's index here
		// fixes both its row position and the index passed to its row.
		unlockableMonos = new MonoBehaviour[unlockableWeapons.Length + unlockableTrinkets.Length + unlockablePerks.Length];
		
		for(int i = 0; i < unlockableWeapons.Length; i++)
		{
			unlockableMonos[i] = unlockableWeapons[i];
		}
		
		for(int i = 0; i < unlockableTrinkets.Length; i++)
		{
			unlockableMonos[unlockableWeapons.Length + i] = unlockableTrinkets[i];
		}
		
		for(int i = 0; i < unlockablePerks.Length; i++)
		{
			unlockableMonos[unlockableWeapons.Length + unlockableTrinkets.Length + i] = unlockablePerks[i];
		}


		int l = unlockableMonos.Length;
		unlockables = new Unlockable[l];
		unlockableObjects = new UnlockableObject[l];
		for(int i = 0; i < l; i++)
		{				
			// A null slot gets no row object but still reserves its 150-unit gap, and it leaves
			// null entries in unlockables and unlockableObjects.
			if(unlockableMonos[i] != null)
			{
				// Entries whose object name contains SKIN, in any letter case, get the
				// UnlockableSkinObject prefab, whose tap equips the skin.
				if(unlockableMonos[i].name.ToUpper().Contains("SKIN"))
				{
					unlockableObjects[i] = (UnlockableObject)Instantiate(unlockableSkinPrefab);
				}
				else
				{
					unlockableObjects[i] = (UnlockableObject)Instantiate(unlockableObjectPrefab);
				}
				unlockableObjects[i].transform.parent = scroller.transform;
				// Rows step down 150 units each: row 0 sits at y 80, row 1 at -70 and row 2 at
				// -220.
				unlockableObjects[i].transform.localPosition = new Vector3(-225, 80 - 150 * i, 3);
				
				unlockables[i] = (Unlockable)unlockableMonos[i];
				
				unlockables[i].LoadUnlocked();
				
				// Only entries with an icon texture are passed to SetProperties on their row.
				if(unlockables[i] != null && unlockables[i].GetTexture() != null)
				{
					unlockableObjects[i].SetProperties(unlockables[i], this, i);
				}
			}
		}
		
		// Three rows fit without scrolling. Beyond that, the limit grows by 150 per extra row,
		// minus a per-platform margin; for example, 6 rows on the default platform give 3 * 150 -
		// 82 = 368.
		if(l > 3)
		{
			switch(Platform.currentPlatform)
			{
				case PlatformType.XperiaPlay:
				case PlatformType.OUYA:
					maxY = (l - 3) * 150 - 52;
					break;
				case PlatformType.iPhone:
				case PlatformType.AndroidPhone:
					maxY = (l - 3) * 150 - 62;
					break;
				default:
					maxY = (l - 3) * 150 - 82;
					break;
			}
		}
		else
		{
			maxY = 0;
		}
	}

	protected override void RunScrolling()
	{
		// Clamping deltaTime to 0.066 s stops one long frame from producing a huge velocity or
		// damping step.
		deltaTime = Mathf.Clamp(Time.deltaTime, 0, 0.066f);
		
		if(Input.GetButtonDown("Fire1"))
		{
			if(scrollArea.Contains(Input.mousePosition))
			{
				scrollHeld = true;
				// The mouse is projected onto the scroller's depth plane, so drag distances use
				// the same units as the scroller's translation.
				lastWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
				startDragPosition = oldDragPosition = lastWorldPos;
			}
			
			if(heroScrollArea.Contains(Input.mousePosition))
			{
				heroScrollHeld = true;
				heroFinalVelocity = 0;
				lastWorldPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
			}
		}
		else if(Input.GetButtonUp("Fire1"))
		{
			if(scrollHeld)
			{
				scrollHeld = false;
				// Clearing the samples means each new drag builds its speed from scratch;
				// finalVelocity keeps its last average, and that carries on as the fling.
				scrollVelocity[0] = scrollVelocity[1] = scrollVelocity[2] = 0;
			}
			
			if(heroScrollHeld)
			{
				heroScrollHeld = false;
			}
		}
		else if(scrollHeld)
		{
			// This branch comes before the hero branch, so a held list ignores hero dragging.
			Vector3 position = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
			float amount = position.y - lastWorldPos.y;
			float diff = oldDragPosition.y - startDragPosition.y;
			
			scrollVelocity[0] = scrollVelocity[1];
			scrollVelocity[1] = scrollVelocity[2];
			// Velocity is the average of the last three per-frame drag speeds, in units per
			// second, which smooths out jittery touch samples.
			scrollVelocity[2] = amount / deltaTime;
			
			finalVelocity = (scrollVelocity[0] + scrollVelocity[1] + scrollVelocity[2])/3;
			oldDragPosition = position;
			
			// Until the drag has moved 8.5 units from its start, the touch still counts as a click
			// and the list stays put. UnlockableSprite.FingerEnd reads isClick to decide whether a
			// release selects a row.
			if(Mathf.Abs(diff) < 8.5f)
			{
				UnlockController.isClick = true;
			}
			else
			{
				tipPanelInitial.Disappear();
				bouncingArrow.Disappear();
				scroller.transform.Translate(0, amount, 0);
				UnlockController.isClick = false;
			}
			lastWorldPos = position;
		}
		else if(heroScrollHeld)
		{
			Vector3 position = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, scroller.transform.position.z - cam.transform.position.z));
			
			float amount = position.x - lastWorldPos.x;

			// Dragging right lowers the spin speed, so the hero turns the other way; the speed is
			// in degrees per frame and is applied at the end of the method.
			heroFinalVelocity -= amount * Time.deltaTime * 5;

			lastWorldPos = position;
		}

		if(!scrollHeld)
		{
			if(scrollToSelected)
			{
				UnlockableObject u = GetSelectedUnlockable();
				if(u != null)
				{	
					// Auto-scroll aims at the selected row. A row y of -370 is negated to 370 and
					// clamped into 0..maxY, and the gap from the scroller's current y, times 6,
					// becomes the velocity. This is recomputed every frame until a drag starts.
					finalVelocity = 6 * (Mathf.Clamp(-u.transform.localPosition.y, 0, maxY) - scroller.transform.localPosition.y);
				}
			}

			//adjust Menu
			if(finalVelocity != 0)
			{
				scroller.transform.Translate(0, finalVelocity * deltaTime, 0);
				
				// The damping rate is deltaTime * 6, raised fivefold when the list is past an end
				// and still moving outward. At the 0.066 s clamp that gives 1.98, so Lerp stops
				// the list at once, against 0.396 normally.
				finalVelocity = Mathf.Lerp(finalVelocity, 0, deltaTime * 6 * ((scroller.transform.localPosition.y<0 && finalVelocity<0) || (scroller.transform.localPosition.y > maxY  && finalVelocity > 0) ? 5 : 1));
				
				if(Mathf.Abs(finalVelocity) < 0.5f)
				{
					finalVelocity = 0;
				}
			}
			else if(scroller.transform.localPosition.y < 0) //clamp
			{
				// With no velocity left, an overshoot eases back to the nearest bound at the same
				// rate.
				scroller.transform.localPosition = new Vector3(0, Mathf.Lerp(scroller.transform.localPosition.y, 0, deltaTime * 6), 0);
			}
			else if(scroller.transform.localPosition.y > maxY)
			{
				scroller.transform.localPosition = new Vector3(0, Mathf.Lerp(scroller.transform.localPosition.y, maxY, deltaTime * 6), 0);
			}
		}
		else
		{
			scrollToSelected = false;
		}
		
		//adjust Hero
		if(heroFinalVelocity != 0)
		{
			heroFinalVelocity = Mathf.Lerp(heroFinalVelocity, 0, deltaTime * 6);
		}
		hero.transform.Rotate(0, heroFinalVelocity, 0);
	}
	
	public override void AssignHeroTexture(Texture texture, SkinType skinType)
	{
		// This is read before the save below changes it, so tapping the already equipped skin does
		// not fire the particle burst again.
		bool wasEquipped = IsSkinEquipped(skinType);
		
		for(int i = 0; i < unlockableObjects.Length; i++)
		{
			// Every row is unequipped first; the tapped skin row then sets its own label back to
			// equipped.
			unlockableObjects[i].UnEquip();
		}
		
		if(skinType == SkinType.SkinBattleMage_Standard || skinType == SkinType.SkinBladeMaster_Standard || skinType == SkinType.SkinDarkRanger_Standard)
		{
			// Saved_Hero_Skin marks that a choice exists, and Hero_Skin holds the SkinType name;
			// both keys are per hero type.
			P31Prefs.SetInt("Saved_Hero_Skin_" + Map.heroType, 1);  
			P31Prefs.SetString("Hero_Skin_"+ Map.heroType, skinType.ToString());
		}
		else
		{
			P31Prefs.SetInt("Saved_Hero_Skin_" + Map.heroType, 1);  
			P31Prefs.SetString("Hero_Skin_"+ Map.heroType, skinType.ToString());
		}
		
		if(texture != null)
		{
			hero.AssignNewHeroMaterial(texture);
		}
		
		// Within 0.3 s of the last burst, such as right after ShowUnlockables, no effects are
		// spawned.
		if(Time.time - perkTime > 0.3f)
		{
			if(!wasEquipped)
			{
				heroParticles.Emit(130);
				perkTime = Time.time;
			}
			effectsController.MakeRing(hero.transform.position + Vector3.up * 100, 4, 0.4f);
		}
	}
	
	public override bool IsSkinEquipped(SkinType type)
	{
		// With no saved choice, the three standard skins count as equipped.
		if(P31Prefs.GetInt("Saved_Hero_Skin_" + Map.heroType, -1) < 0)
		{
			if(type == SkinType.SkinDarkRanger_Standard || type == SkinType.SkinBladeMaster_Standard || type == SkinType.SkinBattleMage_Standard)
			{
				return true;
			}
		}
		else if(type.ToString() == P31Prefs.GetString("Hero_Skin_"+ Map.heroType))
		{
			return true;
		}
		return false;
	}
	
	public override void FailedUnlock(int index, int gold)
	{
		description.Text = Language.Get("NOT ENOUGH SKILL POINTS") + ".\n<physical>" + Language.Get("NOT ENOUGH SKILL POINTS HELP") + ".<>";

		if(!Platform.usesGamepad)
		{
			for(int i = 0; i < unlockableObjects.Length; i++)
			{
				unlockableObjects[i].Unselect();
			}
		}
	}
	
	public override bool CanAfford(int amount)
	{
		return PlayerData.playerSkills >= amount;
	}
	
	public override void AddGold()
	{
		PlayerData.playerSkills += 5;
		goldText.SetGold(PlayerData.playerSkills);
	}
	
	public override void RemoveGold()
	{
		// A refund takes 2 points and is floored at zero, while AddGold grants 5.
		PlayerData.playerSkills -= 2;

		if(PlayerData.playerSkills < 0)
		{
			PlayerData.playerSkills = 0;
		}
		goldText.SetGold(PlayerData.playerSkills);
	}
	
	protected override void SetInitialGold()
	{
		goldText.SetStartGold(PlayerData.playerSkills);
	}
	
	protected override void AlterGold(int amount)
	{
		// A negative balance is only logged, not reverted, so callers must check CanAfford first.
		PlayerData.playerSkills -= amount;
		
		if(PlayerData.playerSkills < 0)
		{
			Debug.LogError("Bad Purchase, negative Skills!");
		}
		
		goldText.SetGold(PlayerData.playerSkills);
		
		tipPanelInitial.Disappear();
		// Any purchase marks the perks tip as shown.
		P31Prefs.SetInt("PlayerHelp_HasShownPerksTip", 1);
	}
}
