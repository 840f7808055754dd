/*
 * Slides an award sprite from its current local position to TargetPosition once DelayInSeconds has
 * passed, then snaps it in place and sets introDone. The owner must call PerformIntro every frame
 * until introDone is true. On the way in, a particle burst and a sound play once. Select and
 * Deselect switch the overlay object on and off, and IsSelected reads that same flag.
 */
using UnityEngine;

public class AwardSprite : Sprite
{
    public Sprite overlay;
    public bool introDone;
    public float lerpSpeed;
    public ParticleEmitter emitter;
    public float pitch;
    private bool hasEmitted = false;


    private float timer;
    private Vector3 targetPosition;
    private float delayInSeconds;


    public float Timer
    {
        get { return timer; }
    }

    public Vector3 TargetPosition
    {
        get { return targetPosition; }
        set { targetPosition = value; }
    }
    public float DelayInSeconds
    {
        get { return delayInSeconds; }
        set { delayInSeconds = value; }
    }


    protected override void Awake ()
    {
        base.Awake();
        introDone = false;
        timer = 0f;
    }
    public void PerformIntro ()
    {
        if (!introDone)
        {
            // Each frame adds at most 0.045 s toward the delay, so a 0.2 s hitch counts as only
            // 0.045 s.
            timer += Mathf.Clamp(Time.deltaTime, 0f, 0.045f);
            if (timer >= delayInSeconds)
            {
                // Lerp covers a fraction of the remaining gap each frame, so the sprite slows as
                // it nears the target and would never arrive exactly, which is why it is snapped
                // below.
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, Time.deltaTime * lerpSpeed);
                // A squared distance under 2 (about 1.41 units) counts as arrived.
                if ((transform.localPosition - targetPosition).sqrMagnitude < 2f)
                {
                    transform.localPosition = targetPosition;
                    introDone = true;
                }
                else if (!hasEmitted)
                {
                    // The burst fires inside a squared distance of 20 (about 4.47 units). If one
                    // frame jumps from beyond that band straight to under 2, the snap branch runs
                    // and the burst is skipped.
                    if ((transform.localPosition - targetPosition).sqrMagnitude < 20f)
                    {
                        emitter.Emit();
                        // The audio source is shared, so the last award to play sets it; a pitch
                        // of 1.5 gives volume 0.3.
                        StatsScreen.audioSource.volume = 0.2f * pitch;
                        StatsScreen.audioSource.pitch = pitch;
                        StatsScreen.audioSource.Play();
                        hasEmitted = true;
                    }
                }
            }
        }
    }
    public void Select ()
    {
        overlay.gameObject.SetActiveRecursively(true);
    }
    public void Deselect()
    {
        overlay.gameObject.SetActiveRecursively(false);
    }
    public bool IsSelected ()
    {
        return overlay.gameObject.active;
    }
}
