/*
 * Fading overwrite-confirmation dialog. Show(true) hides the listed buttons, shows the confirm
 * button and starts a fade-in; Show(false) hides the confirm button and starts a fade-out, and
 * Update steps whichever fade is running each frame. While it is shown, aura selection is
 * disabled.
 */
using UnityEngine;

public class ConfirmController : MonoBehaviour {
	
	public Sprite frame;
	public ButtonSimple[] toBeDeactivated;
	public ButtonSimple confirm;
	public GameObject topLayerCamera;
	public SpriteText question;
	public bool isShowing = false;
	
	private bool fadeIn = false;
  	private bool fadeOut = false;
	public float fadeTime = 0.3f;
	
	private void Awake() {
	    fadeIn = false;
	  	fadeOut = false;
	}
	
	// Use this for initialization
	void Start () {
	    frame.SetColor(new Color(0.5f,0.5f,0.5f,0.0f));
		question.Text = "are you sure?\nthis will overwrite current quest progress!";
		question.Alpha = 0.0f;
		
		confirm.Disappear();
		frame.gameObject.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(fadeIn){
	      // Alpha rises by deltaTime / fadeTime each frame: with fadeTime 0.3 at 60 fps that is
	      // about 0.056, so roughly 18 frames.
	      frame.SetColor(new Color(0.5f,0.5f,0.5f,frame.color.a+(Time.deltaTime/fadeTime)));
		  question.Alpha += (Time.deltaTime/fadeTime);
	      if(question.Alpha >= 1){
		    question.Alpha = 1;
	        frame.SetColor(new Color(0.5f,0.5f,0.5f,1));
	        fadeIn = false;
	      }
	    }else if(fadeOut){
	      frame.SetColor(new Color(0.5f,0.5f,0.5f,frame.color.a-(Time.deltaTime/fadeTime)));
		  question.Alpha -= (Time.deltaTime/fadeTime);
	      // The fade-out ends by clamping both alphas to zero and deactivating the frame, which
	      // Show(true) reactivates.
	      if(question.Alpha <= 0){
		    question.Alpha = 0;
	        frame.SetColor(new Color(0.5f,0.5f,0.5f,0));
	        fadeOut = false;
			frame.gameObject.SetActiveRecursively(false);
	      }
	    }
	}
	
	public void Show(bool show) {
	    topLayerCamera.SetActiveRecursively(show);
	    if (show) {
			foreach (ButtonSimple buttonSimple in toBeDeactivated) {
				// Null entries in the editor array are skipped.
				if (buttonSimple != null) {
					buttonSimple.Disappear();
				}
			}
			
			confirm.Appear();
			frame.gameObject.SetActiveRecursively(true);
			fadeIn = true;
			fadeOut = false;
		} else {
			confirm.Disappear();
			fadeOut = true;
	    }
		isShowing = show;
		AuraSelection.canSelect = !show;
	}
}
