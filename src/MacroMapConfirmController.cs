/*
 * Runs the level-confirm dialog as a pair of timed fades. Show(true) hides the objects in
 * toBeDeactivated, switches on the frame, buttons and extra sprites, and starts a fade-in.
 * Show(false) brings those objects back, re-enables the map icons through the map controller, and
 * starts a fade-out. Update moves the frame, question text and extra sprites together and uses the
 * question's alpha to decide when a fade ends; the frame is only switched off once the fade-out
 * completes. Hide skips the fades and switches everything off immediately.
 */
using UnityEngine;

public class MacroMapConfirmController : MonoBehaviour
{
	public float fadeTime = 0.3f;
	public Sprite frame;
	public GameObject[] toBeDeactivated;
	public ButtonSimple confirm;
	public GameObject topLayerCamera;
	public ButtonSimple buttonBack;
	public SpriteText question;
	
	public bool isShowing;
	
	public Sprite[] otherSprites;
	public SpriteText[] otherSpriteTexts;
	public ButtonSimple[] otherButtons;
	
	bool fadeIn;
	bool fadeOut;
	
	MacroMapController macroMap;
	
	void Awake()
	{
		fadeIn = false;
		fadeOut = false;
		// This is found once here because Show(false) calls ReactivateMapIcons on it.
		macroMap = FindObjectOfType(typeof(MacroMapController)) as MacroMapController;
	}
	
	public void SetOtherSpritesAlpha(float a)
	{
		for (int i = 0; i < otherSprites.Length; i++) {
			if (otherSprites[i] != null) {
				// Extra sprites keep a half-grey tint; only their alpha changes.
				otherSprites[i].SetColor(new Color(0.5f,0.5f,0.5f,a));
			}
		}
	
		for (int i = 0; i < otherSpriteTexts.Length; i++) {
			if (otherSpriteTexts[i] != null) {
				otherSpriteTexts[i].Alpha = a;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Skipped if Show(true) already ran before Start, so an early show is not reset to
		// invisible.
		if(!fadeIn)
		{
			SetOtherSpritesAlpha(0f);
			
			frame.SetColor(new Color(0.5f,0.5f,0.5f,0f));
			question.Alpha = 0f;
			confirm.Disappear();
			frame.gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(fadeIn)
		{
			float a = frame.color.a;
			// Each frame adds deltaTime / fadeTime, so with the default 0.3 a full fade takes
			// about 0.3 seconds.
			frame.SetColor(new Color(0.5f,0.5f,0.5f,a + Time.deltaTime / fadeTime));
			question.Alpha += Time.deltaTime / fadeTime;
			
			SetOtherSpritesAlpha(a + Time.deltaTime / fadeTime);

			// The question text's alpha, not the frame's, ends the fade; both are then snapped to
			// exactly 1.
			if(question.Alpha >= 1f)
			{
				question.Alpha = 1f;
				frame.SetColor(new Color(0.5f,0.5f,0.5f,1f));
				fadeIn = false;
			}
		}
		else if(fadeOut)
		{
			float a = frame.color.a;
			frame.SetColor(new Color(0.5f,0.5f,0.5f,a - Time.deltaTime / fadeTime));
			question.Alpha -= Time.deltaTime / fadeTime;
			
			// Extra sprites are driven from the frame's alpha but fall 1.1 times faster, so they
			// reach zero slightly before the frame does.
			SetOtherSpritesAlpha(a - Time.deltaTime / fadeTime * 1.1f);
			
			if(question.Alpha <= 0f)
			{
				question.Alpha = 0f;
				frame.SetColor(new Color(0.5f,0.5f,0.5f,0f));
				fadeOut = false;
				// The frame is deactivated only after it is fully transparent.
				frame.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void Show(bool show)
	{
		if(show)
		{
			foreach(GameObject go in toBeDeactivated)
			{
				if(go != null)
					go.SetActiveRecursively(false);
			}
			
			buttonBack.gameObject.SetActiveRecursively(true);
			confirm.gameObject.SetActiveRecursively(true);
			
			buttonBack.Appear();
			confirm.Appear();
			
			frame.gameObject.SetActiveRecursively(true);
			fadeIn = true;
			fadeOut = false;
			
	        for (int i = 0; i < otherButtons.Length; i++) {
	            if (otherButtons[i] != null) {
	                otherButtons[i].Appear();
	            }
	        }
	
			for(int i = 0; i < otherSprites.Length; i++)
			{
				if(otherSprites[i] != null)
				{
					otherSprites[i].gameObject.SetActiveRecursively(true);
				}
			}
	
			for(int i = 0; i < otherSpriteTexts.Length; i++)
			{
				if(otherSpriteTexts[i] != null)
				{
					otherSpriteTexts[i].gameObject.SetActiveRecursively(true);
				}
			}
		}
		else
		{
			foreach(GameObject go in toBeDeactivated)
			{
				if(go != null)
					go.SetActiveRecursively(true);
			}
	
	        for (int i = 0; i < otherButtons.Length; i++) {
	            if (otherButtons[i] != null) {
	                otherButtons[i].Disappear();
	            }
	        }
	
			macroMap.ReactivateMapIcons();
			
			buttonBack.Disappear();
			confirm.Disappear();
			
			fadeOut = true;
		}
		
		isShowing = show;
	}
	
	public void Hide()
	{
		// Cancels any fade in progress and turns everything off at once, without restoring
		// toBeDeactivated or touching the map icons.
		question.Alpha = 0f;
		frame.SetColor(new Color(0.5f,0.5f,0.5f,0f));
		fadeOut = false;
		fadeIn = false;
		
		buttonBack.gameObject.SetActiveRecursively(false);
		confirm.gameObject.SetActiveRecursively(false);
		frame.gameObject.SetActiveRecursively(false);
		
		for(int i = 0; i < otherSprites.Length; i++)
		{
			if(otherSprites[i] != null)
			{
				otherSprites[i].gameObject.SetActiveRecursively(false);
			}
		}

		for(int i = 0; i < otherSpriteTexts.Length; i++)
		{
			if(otherSpriteTexts[i] != null)
			{
				otherSpriteTexts[i].gameObject.SetActiveRecursively(false);
			}
		}
		
        for (int i = 0; i < otherButtons.Length; i++) {
            if (otherButtons[i] != null) {
                otherButtons[i].gameObject.SetActiveRecursively(false);
            }
        }
	}
}
