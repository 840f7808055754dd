/*
 * After a press, fades the screen to black. At 0.5 s of clamped frame time it fades the music, and
 * after 1 s it loads the first level.
 */
using UnityEngine;

public class ContinueToAdventureButton : ButtonSimple
{
    public Fader fader;
    protected float fadeCounter = 0f;
    protected bool fading = false;
    public void Awake()
    {
        // Pressed is hooked up before base.Awake runs, so the base setup already sees the handler.
        ActivationMethod += new ButtonSimple.ActivationMethodDelegate(Pressed);
        base.Awake();
    }
    void Pressed()
    {
        fading = true;
        fadeCounter = 0f;
        fader.FadeToBlack();
    }
    protected override void Update()
    {
        base.Update();
        if(fading)
        {
            // Each frame adds at most 0.045 s, so a long frame cannot skip the music fade.
            t = Mathf.Clamp(Time.deltaTime, 0f, 0.045f);
            if(fadeCounter < 0.5f)
            {
                fadeCounter += t;
                if(fadeCounter >= 0.5f) sound.FadeMusic();
            }
            else
            {
                fadeCounter += t;
                if (fadeCounter > 1f) GameController.LoadFirstLevel();
            }
        }
    }
}
