/*
 * Drives a follow camera that keeps a fixed offset from a target transform, adds a spring-damped
 * shake, moves closer and higher when wall tiles sit behind the hero, flies along an arc to focus
 * targets during cutscenes, and fades a black full-screen overlay up or down. Public methods such
 * as Enable, FocusOn, Shake, FadeIn and FadeOut mostly just set flags and counters. LateUpdate
 * then advances every effect each frame from those fields. Most state is static, so all instances
 * share it and it outlives any one of them. Hero, map and sound references are fetched through
 * SingletonLoader when they are null.
 */
using UnityEngine;
using System;

public class CameraController : MonoBehaviour {
    /// <summary>
    /// The transform the camera follows and looks at. FocusOn points it at other targets, so it
    /// need not be the hero's.
    /// </summary>
    public static Transform heroTransform = null;
    public Renderer fadeRenderer;
    protected static bool fadingIn = false;
    protected static bool finished = false;
    protected static bool fadingOut = false;
    protected static Material fadeMaterial = null;
    protected static GameObject fadeObject = null;
    protected Hero hero;
    protected SceneController sceneController;

    /// <summary>
    /// Overlay opacity, written into the _TintColor alpha. 1 shows the black overlay at full alpha
    /// and 0 makes it clear.
    /// </summary>
    protected static float alpha = 0f;

    /// <summary>
    /// The last computed follow position and gaze point. FocusOn copies them as the starting points
    /// of the next transition.
    /// </summary>
    protected static Vector3 targetPosition = Vector3.zero;
    protected static Vector3 lookAtPosition = Vector3.zero;

    /// <summary>
    /// While set, LateUpdate flies along an arc toward the target instead of snapping to it, and it
    /// skips the wall offset.
    /// </summary>
    protected static bool transitioning;
    protected static float transitionCounter = 3f;
    protected static float transitionTime = 3f;
    protected static Vector3 moveFromPoint = Vector3.zero;
    protected static Vector3 lookAtFromPoint = Vector3.zero;

    /// <summary>
    /// Counts time since FocusOn. Once it passes cutsceneTime, the camera starts a focus back onto
    /// the hero.
    /// </summary>
    protected static float cutsceneCounter = 3f;
    protected static float cutsceneTime = 9f;

    /// <summary>
    /// An eased extra distance that pulls the camera toward the target when walls are behind the
    /// hero. The tile checks in LateUpdate set it.
    /// </summary>
    protected static float wallOffset = 0f;
    protected static bool offsettingForVisibility = false;
   
    /// <summary>
    /// The follow offset from the target: 9 units above and 5.35 units behind along z.
    /// </summary>
    protected Vector3 cameraOffset = new Vector3(0f, 9.0f, -5.35f);
    protected Vector3 cameraAngle;


    protected float shakeAmountY = 0f;
    protected float shakeOffsetY = 0f; //Hah! Our shake offset involves an offset of an offset! We're positioning our positioning!
    protected float shakeOffsetYI = 0f; //Hah! Our shake offset involves an offset of an offset! We're positioning our positioning!
    protected float shakeOffsetYTarget = 0f;
    protected float shakeYCounter = 0f;
    protected float shakeYSpeed = 3f;
    protected float shakeAmountX = 0f;
    protected float shakeOffsetX = 0f;
    protected float shakeOffsetXI = 0f; //Hah! Our shake offset involves an offset of an offset! We're positioning our positioning!
    protected float shakeOffsetXTarget = 0f;
    protected float shakeXCounter = 0f;
    protected float shakeXSpeed = 3f;
    protected float moveOffsetX = 0f;
    /// <summary>
    /// LateUpdate tracks and shakes only while this is true and a target transform exists. Enable
    /// sets it and Disable clears it.
    /// </summary>
    protected bool following = false;



    protected Map map;
	protected Sound sound;

    // Use this for initialization
    void Awake() {
        // The scene starts fully black and outside any transition. A later fade-out clears the
        // overlay.
        transitioning = false;

        cameraAngle = transform.eulerAngles;

        fadeRenderer.gameObject.active = true;
        finished = false;
        alpha = 1f;
        fadeRenderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, alpha));
        // Stored in static fields, and the fades in LateUpdate write through fadeMaterial and
        // fadeObject rather than through the renderer.
        fadeMaterial = fadeRenderer.material;
        fadeObject = fadeRenderer.gameObject;

        // A fixed starting position, used until LateUpdate first places the camera relative to a
        // target.
        transform.position = new Vector3(247f, 28f, 50f);

        sceneController = FindObjectOfType(typeof(SceneController)) as SceneController;
        map = FindObjectOfType(typeof(Map)) as Map;
		sound = FindObjectOfType(typeof(Sound)) as Sound;
        if (camera != null) {
            camera.nearClipPlane = 1.2f;
        }
        if (fadeObject != null) {
            // Places the overlay 3 units along local forward. The near clip plane set above is
            // 1.2.
            fadeObject.transform.localPosition = Vector3.forward * 3f;
        }
        FixUpFieldOfView();
    }

    /// <summary>
    /// Treats the current fieldOfView as a horizontal angle for a 640x480 layout (height/width
    /// 0.75) and converts it to the vertical angle that keeps that horizontal span on this screen.
    /// The two steps reduce to tan(new/2) = tan(old/2) * (height/width) / 0.75. Example: 60 on a
    /// 1280x720 screen gives 0.577 * 0.5625 / 0.75 ≈ 0.433, so about 46.8 degrees. On a 4:3 screen
    /// the value is unchanged.
    /// </summary>
    protected void FixUpFieldOfView()
    {
        float hFOVrad = camera.fieldOfView * Mathf.PI / 180f;
        float aspectRatioOfTemplate = 0.75f; //480f/640f;
        float vFOVrad = 2 * Mathf.Atan(Mathf.Tan(hFOVrad * 0.5f) / aspectRatioOfTemplate);

        float aspectRatioOfTarget = (float)Screen.height / (float)Screen.width;
        float correctedVFOVrad = 2 * Mathf.Atan(Mathf.Tan(vFOVrad * 0.5f) * aspectRatioOfTarget);
        float correctedVFOV = correctedVFOVrad * 180f / Mathf.PI;
        camera.fieldOfView = correctedVFOV;

        // Child cameras receive the same corrected angle.
        for (int i = 0; i < transform.GetChildCount(); i++) {
            Transform child = transform.GetChild(i);
            if (child.GetComponent<Camera>()) {
                child.GetComponent<Camera>().fieldOfView = correctedVFOV;
            } 
        }

    }

    public Camera GetCamera() {
        return camera;
    }

    /// <summary>
    /// Starts a cinematic move. The given transform becomes the followed target, and the current
    /// follow and gaze points become the start of an arc lasting transitionLength. Once focusTime
    /// passes, LateUpdate flies back to the hero. The hero is fetched first because LateUpdate
    /// compares the target against the hero's transform to end the cutscene.
    /// </summary>
    public void FocusOn(Transform bossTransform, float transitionLength, float focusTime) {
        if (hero == null) {
            hero = SingletonLoader.GetHero();
            map = SingletonLoader.GetMap();
            heroTransform = hero.transform;
        }
        transitioning = true;
        transitionCounter = 0f;
        transitionTime = transitionLength;
        moveFromPoint = targetPosition;
        cutsceneCounter = 0f;
        heroTransform = bossTransform;
        lookAtFromPoint = lookAtPosition;
        cutsceneTime = focusTime;
        SceneController.ResetTime();
    }

    /// <summary>
    /// Raises the overlay alpha toward 1 over the following frames. Clearing fadingOutFromDeath
    /// stops a pending death fade from starting the main music. fadingOut is left set, but fadingIn
    /// is checked first in LateUpdate.
    /// </summary>
    public void FadeIn() {
        if (hero == null) {
            hero = SingletonLoader.GetHero();
            if (map == null) {
                map = SingletonLoader.GetMap();
            }
            if (hero != null) {
                heroTransform = hero.transform;
            }
        }
        fadeObject.active = true;
        fadingIn = true;
		fadingOutFromDeath = false;
        transitioning = false;
        fadeRenderer.gameObject.active = true;
    }

    /// <summary>
    /// The highest-priority fade. LateUpdate raises alpha by at least 0.0334 per frame, so it
    /// reaches 1 from 0 within 30 frames and then clears all three fade flags.
    /// </summary>
    public void FinishLevel() {
        fadeObject.active = true;
        finished = true;
    }

    /// <summary>
    /// Lowers alpha toward 0 from its current value and hides the overlay once it gets there. It
    /// also cancels any focus transition, so the camera follows the target directly.
    /// </summary>
    public void FadeOut() {
        fadingOut = true;
        if (hero == null) {
            hero = SingletonLoader.GetHero();
            if (map == null) {
                map = SingletonLoader.GetMap();
            }
            if (hero != null) {
                heroTransform = hero.transform;
            }
        }
        transitioning = false;
    }

    /// <summary>
    /// Works like FadeOut, but first sets alpha to 0.5 and shows the overlay at once, so the fade
    /// starts half-clear.
    /// </summary>
    public void FadeOutFromBlack() {
        fadingOut = true;
        if (hero == null) {
            hero = SingletonLoader.GetHero();
            if (map == null) {
                map = SingletonLoader.GetMap();
            }
            if (hero != null) {
                heroTransform = hero.transform;
            }
        }
        transitioning = false;
		alpha = 0.5f;
		fadeMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, alpha));
		fadeObject.gameObject.active = true;
    }

	protected static bool fadingOutFromDeath = false;
	/// <summary>
	/// Lowers alpha like FadeOut. When alpha reaches 0, LateUpdate asks Sound to play the main
	/// music and clears the death flag. Unlike FadeOut, it leaves transitioning and the hero
	/// references alone.
	/// </summary>
	public void FadeOutFromDeath() {
		fadingOut = true;
		fadingOutFromDeath = true;
	}

    /// <summary>
    /// Restarts the shake on both axes. Amplitude is |amount| * 0.15, clamped to 0.2..2, with a
    /// random sign: Random.Range(0, 2) returns 0 or 1, giving -1 or +1. Speed is speed * 2 plus 6
    /// times the sign of amount, clamped to ±23. A random kick of amount * 0.2 is added to the
    /// spring velocity. Example: amount 10 and speed 4 give amplitude ±1.5, speed 14 and a kick of
    /// ±2, which moves an offset at rest by ±0.4 at once. Kicks add to existing motion rather than
    /// replacing it.
    /// </summary>
    public void Shake(float amount, float speed) {

        shakeAmountY = Mathf.Clamp(Mathf.Abs(amount) * 0.15f, 0.2f, 2f) * ((UnityEngine.Random.Range(0, 2) * 2) - 1);
        shakeYCounter = 0f;
        shakeYSpeed = Mathf.Clamp((speed * 2f) + (Mathf.Sign(amount) * 6f), -23f, 23f);
        shakeOffsetYI += amount * ((UnityEngine.Random.Range(0, 2) * 2) - 1) * 0.2f;
        shakeOffsetY += shakeOffsetYI * 0.2f;

        shakeAmountX = Mathf.Clamp(Mathf.Abs(amount) * 0.15f, 0.2f, 2f) * ((UnityEngine.Random.Range(0, 2) * 2) - 1);
        shakeXCounter = 0f;
        shakeXSpeed = Mathf.Clamp((speed * 2f) + (Mathf.Sign(amount) * 6f), -23f, 23f);
        shakeOffsetXI += amount * ((UnityEngine.Random.Range(0, 2) * 2) - 1) * 0.2f;
        shakeOffsetX += shakeOffsetXI * 0.2f;

        XperiaPlay.Vibrate();
    }

    /// <summary>
    /// The same as Shake, but on the vertical axis alone.
    /// </summary>
    public void ShakeY(float amount, float speed) {
        shakeAmountY = Mathf.Clamp(Mathf.Abs(amount) * 0.15f, 0.2f, 2f) * ((UnityEngine.Random.Range(0, 2) * 2) - 1);
        shakeYCounter = 0f;
        shakeYSpeed = Mathf.Clamp((speed * 2f) + (Mathf.Sign(amount) * 6f), -23f, 23f);
        shakeOffsetYI += amount * ((UnityEngine.Random.Range(0, 2) * 2) - 1) * 0.2f;
        shakeOffsetY += shakeOffsetYI * 0.2f;

        XperiaPlay.Vibrate();
    }

    /// <summary>
    /// The same as Shake, but on the horizontal axis alone.
    /// </summary>
    public void ShakeX(float amount, float speed) {

        shakeAmountX = Mathf.Clamp(Mathf.Abs(amount) * 0.15f, 0.2f, 2f) * ((UnityEngine.Random.Range(0, 2) * 2) - 1);
        shakeXCounter = 0f;
        shakeXSpeed = Mathf.Clamp((speed * 2f) + (Mathf.Sign(amount) * 6f), -23f, 23f);
        shakeOffsetXI += amount * ((UnityEngine.Random.Range(0, 2) * 2) - 1) * 0.2f;
        shakeOffsetX += shakeOffsetXI * 0.2f;

        XperiaPlay.Vibrate();
    }

    /// <summary>
    /// Resumes following. The hero and target are fetched if no hero is cached.
    /// </summary>
    public void Enable() {
        enabled = true;
        following = true;
        if (hero == null) {
            hero = SingletonLoader.GetHero();
            if (map == null) {
                map = SingletonLoader.GetMap();
            }
            if (hero != null) {
                heroTransform = hero.transform;
            }
        }
    }

    /// <summary>
    /// Stops LateUpdate and drops the target and hero. Enable must be called before the camera
    /// follows again.
    /// </summary>
    public void Disable() {
        enabled = false;
        heroTransform = null;
        hero = null;
        following = false;
    }

    // Update is called once per frame
    void LateUpdate() {

        // Each frame runs in this order: shake springs, then either the follow with wall offset or
        // the transition arc, then the overlay fade. The fade runs even when there is no target.
        if (heroTransform != null && following) {
            // The frame step is capped at 0.0454 s. With that cap, 1 - sinF * 10 in the spring
            // below stays above 0.5, so the damping factors never turn negative on a slow frame.
            float sinF = Mathf.Clamp(Time.deltaTime, 0f, 0.0454f);

            if (shakeAmountY != 0f) {	//We're shaking around a little bit, man 
                // The amplitude shrinks by the fraction sinF and then steps toward zero by sinF.
                // It stops at exactly zero, which switches this branch off. Example: 1.5 at sinF
                // 0.0167 becomes 1.5 * 0.9833 - 0.0167 ≈ 1.458.
                shakeAmountY *= 1f - sinF;

                if (shakeAmountY > 0f) {
                    shakeAmountY -= sinF;
                    if (shakeAmountY <= 0f) {
                        shakeAmountY = 0f;
                    }
                } else if (shakeAmountY < 0f) {
                    shakeAmountY += sinF;
                    if (shakeAmountY >= 0f) {
                        shakeAmountY = 0f;
                    }
                }

                // Speed drops by 3 per second, so the oscillation slows and can reverse direction.
                // The target is sin(counter) * amplitude * 10, which is 0 on the frame the
                // amplitude reaches zero.
                shakeYSpeed -= sinF * 3f;
                shakeYCounter += sinF * shakeYSpeed;
                shakeOffsetYTarget = (float)Math.Sin((double)shakeYCounter) * shakeAmountY * 10f;
            }
            if (shakeAmountX != 0f) {	//We're shaking around a little bit, man 					
                shakeAmountX *= 1f - sinF;

                if (shakeAmountX > 0f) {
                    shakeAmountX -= sinF;
                    if (shakeAmountX <= 0f) {
                        shakeAmountX = 0f;
                    }
                } else if (shakeAmountX < 0f) {
                    shakeAmountX += sinF;
                    if (shakeAmountX >= 0f) {
                        shakeAmountX = 0f;
                    }
                }

                shakeXSpeed -= sinF * 3f;
                shakeXCounter += sinF * shakeXSpeed;
                shakeOffsetXTarget = (float)Math.Sin((double)shakeXCounter) * shakeAmountX * 10f;
            }
            // Spring step: the velocity term is damped by 1 - 10 * sinF and pulled toward the
            // target by 25 * sinF times the gap. The offset is damped by 1 - 3 * sinF and advanced
            // by the velocity times sinF. This runs every frame, so offsets settle back once the
            // targets return to 0.
            shakeOffsetXI = (shakeOffsetXI * (1f - sinF * 10f)) + ((shakeOffsetXTarget - shakeOffsetX) * sinF * 25f);
            shakeOffsetYI = (shakeOffsetYI * (1f - sinF * 10f)) + ((shakeOffsetYTarget - shakeOffsetY) * sinF * 25f);
            shakeOffsetY = (shakeOffsetY * (1f - sinF * 3f)) + (shakeOffsetYI * sinF);
			shakeOffsetX = (shakeOffsetX * (1f - sinF * 3f)) + (shakeOffsetXI * sinF);

            if (!transitioning) { //Not in the middle of a cinematic camera!

                // Reads tiles behind the hero along -z and eases wallOffset toward a goal at rate
                // 2 * sinF per frame. Walls at 3.5, 2.5 and 1.5 give a goal of 2.4. Walls at 3.5
                // and 2.5 only give 1.6. Walls at 3.5 and 4.5 but not 2.5 give 0.8. Any other case
                // gives 0.
                if (map.IsTileWall((int)hero.x, (int)(hero.z - 3.5f))) { //Doing a wall offset
                    if (map.IsTileWall((int)hero.x, (int)(hero.z - 2.5f))) {
                        if (map.IsTileWall((int)hero.x, (int)(hero.z - 1.5f))) {
                            // Offset by 3 more
                            wallOffset = wallOffset * (1f - sinF * 2f) + 2.4f * sinF * 2f;
                        } else {
                            //Offset by 2 for sure 
                            wallOffset = wallOffset * (1f - sinF * 2f) + 1.6f * sinF * 2f;
                        }
                    } else if (map.IsTileWall((int)hero.x, (int)(hero.z - 4.5f))) {
                        // offset by 1
                        wallOffset = wallOffset * (1f - sinF * 2f) + 0.8f * sinF * 2f;
                    } else {
                        wallOffset = wallOffset * (1f - sinF * 2f);
                    }
                } else {
                    wallOffset = wallOffset * (1f - sinF * 2f);
                }

                
                // wallOffset moves the camera toward the target along z and lifts it by half as
                // much. Example: wallOffset 2.4 gives an offset of 10.2 up and 2.95 behind,
                // instead of 9 and 5.35.
                targetPosition = heroTransform.position + new Vector3(shakeOffsetX + moveOffsetX, cameraOffset.y + shakeOffsetY + (wallOffset * 0.5f), cameraOffset.z + wallOffset);
                transform.position = targetPosition;
                // The gaze aims 1 unit above the target's origin.
                lookAtPosition = heroTransform.position + (Vector3.up * 1f);
                transform.LookAt(lookAtPosition);
            } else {

                // During a transition the wall offset is left out, and this value is used only as
                // the end point of the arc.
                targetPosition = heroTransform.position + new Vector3(shakeOffsetX + moveOffsetX, cameraOffset.y + shakeOffsetY, cameraOffset.z);

                lookAtPosition = heroTransform.position + (Vector3.up * 1f);
                transitionCounter += sinF;
                // Progress runs from 0 to 1 and is clamped past 1. The transition ends only if the
                // target is the hero's transform, so a focus on another target holds there until
                // cutsceneTime passes. A zero transitionTime gives infinity here, which is clamped
                // to 1.
                float dif = transitionCounter / transitionTime;
                if (dif > 1f) {
                    dif = 1f;
                    // check to see if it is actually the hero we're transitioning to.
                    if (hero!= null) {
                        if (heroTransform == hero.transform) {
                            transitioning = false;
                            //we're zoomed into the hero so we're no longer in a cutscene
                            if (sceneController.IsInCutscene()) {
                                sceneController.StopCutscene();
                            }
                        }
}
                    else {
                        Debug.LogError("No Hero, who will save us?");
                    }
                }
                // Position blends linearly from the start point, with an upward bulge of 3 *
                // sin(dif * π) that peaks at the midpoint. The gaze blends by sqrt(dif), so it
                // turns faster than the camera moves. Example: at dif 0.25 the camera is a quarter
                // of the way and 2.12 units up, but the gaze is already halfway.
                float yDif = (float)Math.Sin(dif * Mathf.PI);
                transform.position = moveFromPoint * (1f - dif) + targetPosition * dif + yDif * Vector3.up * 3f;
                float rDif = Mathf.Sqrt(dif);
                transform.LookAt(lookAtFromPoint * (1f - rDif) + lookAtPosition * rDif);

                // After cutsceneTime, a FocusOn back to the hero starts with a 2 s arc. FocusOn
                // resets cutsceneCounter, and when the hero is found, the 2 s arc ends the
                // transition before the new 2.4 s limit, so the hand-back does not repeat.
                cutsceneCounter += sinF;
                if (cutsceneCounter > cutsceneTime) {
                    if (hero == null) {
                        hero = SingletonLoader.GetHero();
                    }
                    if (hero != null) {
                        heroTransform = hero.transform;
                    }

                        Debug.Log("Focus on hero ");
                        FocusOn(heroTransform, 2f, 2.4f);
                }
            }
        } else {
            //So, are we tracking the hero? get hero
            hero = SingletonLoader.GetHero();
            // With no target, or while not following, the hero is looked up every frame. following
            // is left unchanged, so this alone does not resume tracking.
            if (hero != null) {
                heroTransform = hero.transform;
            }
        }

			
        // All fading stuff! Woo woo woo woo.
        if (finished) {
            // The 0.0334 lower bound keeps this fade advancing even when deltaTime is 0.
            alpha += Mathf.Clamp(Time.deltaTime, 0.0334f, 0.0667f);
            if (alpha >= 1f) {
                alpha = 1f;
                finished = false;
                fadingIn = false;
				fadingOut = false;
            }
            fadeMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, alpha));
        } else if (fadingIn) {
            // Fade-in speed follows deltaTime, capped at 0.0667 per frame.
            alpha += Mathf.Clamp(Time.deltaTime, 0, 0.0667f);
            
            if (alpha >= 1f) {
                alpha = 1f;
                fadingIn = false;
            }

            fadeMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, alpha));
        } else if (fadingOut) {

            // Dividing by timeScale turns the scaled deltaTime back into real time, so the fade
            // keeps its pace in slow motion. Example: timeScale 0.5 and deltaTime 0.01 remove
            // 0.02. A zero timeScale skips the division.
            if (Time.timeScale > 0f) {
                alpha -= Mathf.Clamp(Time.deltaTime / Time.timeScale, 0f, 0.0667f);
            } else {
                alpha -= Mathf.Clamp(Time.deltaTime, 0f, 0.0667f);
            }

            if (alpha <= 0f) {
                alpha = 0f;
                // At 0 the overlay object is deactivated, so it stops drawing until a fade shows
                // it again.
                fadeObject.active = false;
                fadingOut = false;
				if(fadingOutFromDeath) {
					if(sound == null) {
						sound = SingletonLoader.GetSound();
					}
					if(sound != null) {
						sound.PlayMainMusic();
					}
					fadingOutFromDeath = false;
				}
                fadeRenderer.gameObject.active = false;
            }
            fadeMaterial.SetColor("_TintColor", new Color(0f, 0f, 0f, alpha));
        }
    }

    public void SetInactive() {

        // Deactivates this object and all of its children, including child cameras and the overlay
        // if they are children.
        gameObject.SetActiveRecursively(false);
    }

    public void Reactivate() {
        gameObject.SetActiveRecursively(true);
    }

    public void DestroyFade() {
        // Destroys the overlay object, drops the cached references and disables the component, so
        // LateUpdate stops. fadeObject, fadeMaterial and heroTransform are static, so clearing
        // them affects every instance.
        GameObject.Destroy(fadeObject);
        sceneController = null;
        fadeRenderer = null;
        hero = null;
        heroTransform = null;
        fadeMaterial = null;
        fadeObject = null;
        enabled = false;
        hero = null;
    }

    public void DestroySelf() {
        hero = null;
        // Destroys the whole camera object. Static state such as alpha, the fade flags and the
        // transition fields stays as it was.
        GameObject.Destroy(gameObject);
    }

}
