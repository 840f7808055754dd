/*
 * Drives a full-screen tint's alpha between opaque and clear over fadeTime seconds, and sends the
 * inverse alpha to the cropping bars. When fading is true, counter runs down toward clear; when it
 * is false, counter runs up toward black. Awake picks the starting direction from the material's
 * current alpha. While the screen is dark the on-screen control tips stay hidden, and they are
 * shown again once a fade to clear finishes.
 */
using UnityEngine;

public class Fader : MonoBehaviour
{
    public Material material;
    private bool fading = true;
    private float counter = 1f;
    public float fadeTime = 0.5f;
    public Color color = Color.black;

    public void FadeToClear ()
    {
        fading = true;
        counter = fadeTime;
        color.a = 1f;
        // Update stops once the object has deactivated itself after a fade to clear, so both
        // public fades reactivate it first.
        gameObject.active = true;
        material.SetColor("_TintColor", color);
        XperiaControlTips.SetControlTipsVisible(false);
    }
    public void FadeToBlack ()
    {
        fading = false;
        counter = 0f;
        color.a = 0f;
        gameObject.active = true;
        material.SetColor("_TintColor", color);
        XperiaControlTips.SetControlTipsVisible(false);
    }
    void Awake ()
    {
        // Reading renderer.material here gives this object its own material, so the tint changes
        // do not touch the shared asset.
        material = renderer.material;
        
        float alpha = material.GetColor("_TintColor").a;
        // A material that starts more than 0.4 opaque fades in from black; any other material
        // starts clear and stays that way.
        if(alpha > 0.4f)
        {
            fading = true;
            counter = fadeTime;
            color.a = 1f;
        }
        else
        {
            fading = false;
            counter = 0f;
            color.a = 0f;
        }
        material.SetColor("_TintColor", color);
        XperiaControlTips.SetControlTipsVisible(false);
    }
    void Update ()
    {
        if(fading && counter > 0f)
        {
            counter -= Time.deltaTime;
            if (counter <= 0f)
            {
                counter = 0f;
                // This deactivation ends the fade to clear. It also stops Update until FadeToClear
                // or FadeToBlack reactivates the object.
                gameObject.active = false;
                XperiaControlTips.SetControlTipsVisible(true);
            }
            // With fadeTime 0.5 and counter 0.25, alpha is 0.5 and the cropping bars get 1 - 0.5 =
            // 0.5.
            color.a = counter / fadeTime;
            material.SetColor("_TintColor", color);
            CroppingBars.SetFadeAlpha(1f - color.a);
        }
        else if(!fading && counter < fadeTime)
        {
            counter += Time.deltaTime;
            if (counter >= fadeTime) counter = fadeTime;
            color.a = Mathf.Clamp(counter / fadeTime, 0f, 1f);
            material.SetColor("_TintColor", color);
            CroppingBars.SetFadeAlpha(1f - color.a);
        }
    }
}
