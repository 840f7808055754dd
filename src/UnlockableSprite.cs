/*
 * Selectable icon button with selected and locked overlays. Selection is tracked in static fields
 * shared by every instance, so selecting one deselects the previous one, and currentIndex holds
 * the index of the last sprite selected.
 */
using UnityEngine;

// a version of ButtonSimple which has numerous associated states

public class UnlockableSprite : ButtonSimple
{
    static public int currentIndex = -1;
    public delegate void UnlockableSelected( );

    public UnlockableSelected unlockableSelected;

	static UnlockableSprite lastSelected;

	// public vars
    public bool unlocked;
	public GameObject selectedOverlay;
	public GameObject lockedOverlay;

	static Shader spriteShader;

	// private vars
	bool isSelected;
	int index = -1;

	public override void Awake()
	{
		base.Awake();
		// The shader is looked up once and cached for all instances.
		if(spriteShader == null) { spriteShader = Shader.Find("iPhone/Transparent/Vertex Color"); }
	}	

	public override void FingerBegin()
	{
		sound.PlaySoundEffect(soundTouch, 0.4f);
	}

    public override void FingerCancel()
    {

    }

    public override void FingerEnd()
    {
        // Only a release that the list's drag logic still counts as a click selects the sprite.
        if (UnlockController.isClick)
        {
            if (lastSelected != null)
            {
                lastSelected.Select(false);
            }
            Select(true);

            sound.PlaySoundEffect(soundClick, 0.4f);
        }
    }
	
    public void Select(bool sel)
    {
        selectedOverlay.SetActiveRecursively(sel);
        isSelected = sel;

        if (isSelected)
        {
            currentIndex = index;
            lastSelected = this;
            // Invoked without a null check, so the delegate must be assigned before any selection.
            unlockableSelected();
        }
    }
    public void SetProperties( int i, Texture texture )
	{
		index = i;

		// Each sprite gets its own material, so ChangeTexture affects only this icon.
		renderer.material = new Material(spriteShader);
		renderer.material.color = new Color(0.5f, 0.5f, 0.5f);
		renderer.material.mainTexture = texture;
		GetComponent<Sprite>().Setup();
	}

	public void HideOverlays()
	{
		selectedOverlay.active = false;
		// The locked overlay is hidden only for unlocked sprites; a locked sprite keeps it.
		if(unlocked)
		{
			lockedOverlay.active = false;
		}
	}

	public void Unlock()
	{
		Debug.Log( "Unlock  Sprite " + name);
		unlocked = true;
		lockedOverlay.active = false;
	}

	public void Lock()
	{
		Debug.Log( "Lock  Sprite " + name);
		unlocked = false;
		lockedOverlay.active = true;
	}

	public void ChangeTexture( Texture texture )
	{
		renderer.material.mainTexture = texture;
	}

	void OnEnable()
	{
		HideOverlays();
	}
}
