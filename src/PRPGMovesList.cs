/*
 * Lists the hero's unlocked perks in stacked panels, each with a background, text and icon at the
 * same index across the four arrays. Awake records the first panel's height and the gap to the
 * second. Showing the list fills one panel per perk, up to the backgrounds count, and re-centres
 * them vertically. Hiding the list deactivates every panel set and the resume button.
 */
using UnityEngine;

public class PRPGMovesList : Control 
{
	protected Hero hero;
	protected Perk[] perks;
	
    /*
     * Grouped in 'collections' of 4, they are used to enable or disable (each panels stuff)
     */
	public Panel[] panels;
	public Sprite[] backgrounds;
	public SpriteText[] texts;
	public Sprite[] icons;

	public Button resumeButton;
	
	private float topPanelY;
	private float verticalPanelSpacing;
	
	protected override void Awake()
	{
		base.Awake();
		
		// With fewer than two panels, the top position and spacing stay 0 and only an error is
		// logged.
		if(panels.Length >= 2) // temporary error checking to make sure this has been set-up correctly
		{
			topPanelY = panels[0].transform.position.y;
			verticalPanelSpacing = panels[1].transform.position.y - panels[0].transform.position.y;
		}
		else
		{
			Debug.LogError("Should be 2+ panels in the moves list");
		}
		
		hero = SingletonLoader.GetHero();
		
		IsVisible = false;
	}
	
	public override void Process(InterfaceRoot root)
	{
		base.Process(root);
	}
	
	public override bool IsVisible
	{
		get { return base.IsVisible; }
		set
		{
			base.IsVisible = value;
			if(value)
			{
				// Update perks, and then their graphics and text
				perks = hero.GetUnlockedPerks();

				// Shifts the stack by half the unused slots. For example, 4 panels, 2 perks and
				// spacing -0.5 give -0.5, so the two perks sit one slot lower and appear centred.
				float startOffset = (panels.Length - perks.Length) * verticalPanelSpacing * 0.5f;
				
				int numPanelControlsToShow = Mathf.Min(perks.Length, backgrounds.Length);
				// Panels past the perk count are not changed here; only the hide branch
				// deactivates them.
				for(int i = 0; i < numPanelControlsToShow; i++)
				{
					backgrounds[i].gameObject.SetActiveRecursively(true);
					texts[i].gameObject.SetActiveRecursively(true);
					icons[i].gameObject.SetActiveRecursively(true);
					panels[i].gameObject.SetActiveRecursively(true);
					
					icons[i].renderer.sharedMaterial.mainTexture = perks[i].PerkGetTexture();
					
					texts[i].Text = perks[i].PerkGetUnlockableDescription();
					panels[i].transform.position = new Vector3(panels[i].transform.position.x, topPanelY + startOffset + verticalPanelSpacing * i, panels[i].transform.position.z);
				}
				
				resumeButton.Alpha = 1.0f;
				resumeButton.IsEnabled = true;
				resumeButton.gameObject.SetActiveRecursively(true);
			}
			else
			{
				// Indexes texts, panels and icons by the backgrounds length, so each of those
				// arrays must be at least that long.
				for(int i = 0; i < backgrounds.Length; i++)
				{
					backgrounds[i].gameObject.SetActiveRecursively(false);
					texts[i].gameObject.SetActiveRecursively(false);
					panels[i].gameObject.SetActiveRecursively(false);
					icons[i].gameObject.SetActiveRecursively(false);
				}
				resumeButton.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public override void DestroySelf()
	{
		base.DestroySelf();
	}
}
