/*
 * Turns pointer input into per-collider messages for objects on the two named UI layers,
 * raycasting from the camera into the scene on press, drag and release. A press or touch start
 * builds a Finger holding every collider the ray hit and sends each one FingerBegin; later frames
 * send FingerMove to those same colliders. Release sends FingerEnd to colliders still under the
 * pointer and FingerCancel to the rest. Dragging past a threshold with deselectOnDrag set cancels
 * early instead. Mouse and touch share the fingers list, and Start must run before Update so the
 * mask, camera and threshold are set.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Utility/Finger Manager")]
public class FingerManager : MonoBehaviour
{
    /// <summary>
    /// Active presses; each Finger keeps the colliders hit at its start, and entries are removed on
    /// release, touch end or a drag cancel.
    /// </summary>
    public List<Finger> fingers = new List<Finger>();

    public string layerMaskName = "UI";
    public string layerMaskName2 = "TopLayerUI";
    /// <summary>
    /// Bit mask with one bit for each of the two named layers, so raycasts only report colliders on
    /// those layers.
    /// </summary>
    LayerMask mask;

    /// <summary>
    /// Set on mouse press and cleared on release; it gates the per-frame drag handling. Only the
    /// desktop mouse branch sets it.
    /// </summary>
    bool mouseDragging;
    Vector3 startDragPosition;
    public bool deselectOnDrag;
    /// <summary>
    /// Pixel distance on either axis beyond which a drag cancels the press; Start overwrites the
    /// initial 35.
    /// </summary>
    private float deslectThreshold = 35f;

    Camera mainCamera;
    /// <summary>
    /// Limits a mouse release to one FingerEnd per frame, so only the first matching collider gets
    /// it and the others get FingerCancel.
    /// </summary>
    bool alreadyPressedThisFrame;

	
    // Use this for initialization
    void Start ()
    {
        int uiLayerIndex = LayerMask.NameToLayer(layerMaskName);
        int topLayerIndex = LayerMask.NameToLayer(layerMaskName2);
        // Example: if UI is layer 5 and TopLayerUI is layer 8, mask = 32 | 256 = 288.
        mask = (1 << uiLayerIndex) | (1 << topLayerIndex);

        // Prefers a Camera on this GameObject and otherwise falls back to the scene's main camera.
        if (camera != null)
        {
            mainCamera = camera;
        }
        else
        {
            mainCamera = Camera.main;
        }
        // Integer division scales the threshold to screen height, e.g. 1080 / 19 = 56 pixels.
        deslectThreshold = Screen.height / 19;
    }

    /// <summary>
    /// Keeps the pointer 14 pixels inside every screen edge before it is used for rays and
    /// messages. On an 800-wide screen, x = 2 becomes 14 and x = 795 becomes 786.
    /// </summary>
    Vector3 ClampMousePosition(Vector3 mousePos)
    {
        mousePos.x = Mathf.Clamp(mousePos.x, 14, Screen.width-14); // offsets for edges
        mousePos.y = Mathf.Clamp(mousePos.y, 14, Screen.height-14); // offsets for edges

        return mousePos;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Reset at the start of every frame so the one-FingerEnd limit applies per frame.
        alreadyPressedThisFrame = false;
        
        RaycastHit[] raycastHitArray;

        if (mouseDragging)
        {
            if (deselectOnDrag)
            {
                 // Movement is measured from the press position on each axis separately, not as a
                 // diagonal distance.
                 if (Mathf.Abs(Input.mousePosition.x - startDragPosition.x) > deslectThreshold ||
                     Mathf.Abs(Input.mousePosition.y - startDragPosition.y) > deslectThreshold)
                 {
                    for (var i = 0; i < fingers.Count; i++)
                    {
                        Finger f = fingers[i];

                        foreach (Collider collider in f.colliders)
                        {
                            if (collider == null)
                              continue;

                            GameObject go = collider.gameObject;
                            go.SendMessage("FingerCancel", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    // After the cancel messages the list is emptied, so the FingerMove loop below
                    // has nothing left to notify.
                    fingers.Clear();
                }
            }

            Ray ray = mainCamera.ScreenPointToRay(ClampMousePosition(Input.mousePosition));
            raycastHitArray = Physics.RaycastAll(ray, 1000, mask);

            // Sends the clamped pointer position every frame to each collider captured at press
            // time, whether or not it is still under the pointer.
            for (var i = 0; i < fingers.Count; i++)
            {
                Finger f = fingers[i];
                foreach (Collider collider in f.colliders)
                {
                    if (collider == null)
                      continue;

                    GameObject go = collider.gameObject;
                                           
                    go.SendMessage("FingerMove", ClampMousePosition(Input.mousePosition), SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // The mouse path runs only off iPhone and Android; those platforms use only the touch loop
        // below.
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.Android)
        {
            // A new Finger is added on each press, and every collider along the ray gets
            // FingerBegin, not just the nearest one.
            if (Input.GetButtonDown("Fire1"))
            {
                mouseDragging = true;
                startDragPosition = Input.mousePosition;

                Finger f = new Finger();
                Ray ray = mainCamera.ScreenPointToRay(ClampMousePosition(Input.mousePosition));
                raycastHitArray = Physics.RaycastAll(ray, 1000f, mask);
                foreach (RaycastHit hit in raycastHitArray)
                {
                    f.colliders.Add(hit.collider);
                    GameObject go = hit.collider.gameObject;
                    go.SendMessage("FingerBegin", ClampMousePosition(Input.mousePosition), SendMessageOptions.DontRequireReceiver);
                }
                fingers.Add(f);
            }
            else if (Input.GetButtonUp("Fire1"))
            {
                Ray ray = mainCamera.ScreenPointToRay(ClampMousePosition(Input.mousePosition));
                raycastHitArray = Physics.RaycastAll(ray, 1000, mask);

                mouseDragging = false;
                // No increment is needed: each pass moves the last Finger into slot i and drops
                // the last slot, so the list shrinks by one until it is empty. Order is not kept.
                for (var i = 0; i < fingers.Count; )
                {
                    Finger f = fingers[i];

                    foreach (Collider collider in f.colliders)
                    {
                        if (collider == null)
                            continue;

                        bool isInBounds = true;
                        foreach (RaycastHit hit in raycastHitArray)
                        {
                            // A collider counts as released on target only if the release ray hits
                            // it too; isInBounds stays true when it was missed or FingerEnd
                            // already went out this frame.
                            if (!alreadyPressedThisFrame && hit.collider == collider)
                            {
                                alreadyPressedThisFrame = true;
                                isInBounds = false;
                                GameObject go = collider.gameObject;
                               

                                go.SendMessage("FingerEnd", ClampMousePosition(Input.mousePosition), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        // A collider that did not get FingerEnd is told FingerCancel instead.
                        if (isInBounds)
                        {
                          

                            GameObject go = collider.gameObject;
                            go.SendMessage("FingerCancel", ClampMousePosition(Input.mousePosition), SendMessageOptions.DontRequireReceiver);
                            
                        }
                    }
                    fingers[i] = fingers[fingers.Count - 1];
                    fingers.RemoveAt(fingers.Count - 1);
                }
            }
        }

        // Touches are matched to Fingers by fingerId, so several touches can be tracked at once.
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                Finger f = new Finger();
                f.touch = t;

                // The start position is kept for this touch's own drag-threshold test.
                f.startPosition = t.position;
                
                Ray ray = mainCamera.ScreenPointToRay(t.position);
                raycastHitArray = Physics.RaycastAll(ray, 1000f, mask);
                
                foreach (RaycastHit hit in raycastHitArray)
                {
                    f.colliders.Add(hit.collider);
                    GameObject go = hit.collider.gameObject;
                    go.SendMessage("FingerBegin", t.position, SendMessageOptions.DontRequireReceiver);
                }
                fingers.Add(f);
            }
            else if (t.phase == TouchPhase.Moved)
            {
                Ray ray = mainCamera.ScreenPointToRay(ClampMousePosition(Input.mousePosition));
                raycastHitArray = Physics.RaycastAll(ray, 1000f, mask);

                for (var i = 0; i < fingers.Count; i++)
                {
                    Finger f = fingers[i];
                    // Only the Finger whose stored touch has this fingerId reacts to the move.
                    if (f.touch.fingerId == t.fingerId)
                    {
                        f.moved = true;
                        
                        // The same per-axis threshold as the mouse path, but measured per touch
                        // from its start position.
                        if (deselectOnDrag && (Mathf.Abs(t.position.x - f.startPosition.x) > deslectThreshold ||
                            Mathf.Abs(t.position.y - f.startPosition.y) > deslectThreshold))
                        {
                            foreach (Collider collider in f.colliders)
                            {
                                if (collider == null)
                                    continue;

                                GameObject go = collider.gameObject;
                                go.SendMessage("FingerCancel", SendMessageOptions.DontRequireReceiver);
                            }
                            // Decrementing i after the removal keeps the next Finger, which shifts
                            // down into slot i, from being skipped.
                            fingers.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            foreach (Collider collider in f.colliders)
                            {
                                if (collider == null)
                                    continue;

                                GameObject go = collider.gameObject;
                                // Stores the latest touch state on the Finger before FingerMove is
                                // sent.
                                f.touch = t;
                                go.SendMessage("FingerMove", t.position, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
            } else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                Ray ray = mainCamera.ScreenPointToRay(t.position);
                raycastHitArray = Physics.RaycastAll(ray, 1000f, mask);

                for (var i = 0; i < fingers.Count; )
                {
                    Finger f = fingers[i];
                    if (f.touch.fingerId == t.fingerId)
                    {
                        foreach (Collider collider in f.colliders)
                        {
                            if (collider == null)
                                continue;

                            f.touch = t;
                            bool isInBounds = true;
                            foreach (RaycastHit hit in raycastHitArray)
                            {
                                // Unlike the mouse path, every matching collider here gets
                                // FingerEnd, because there is no once-per-frame limit.
                                if (hit.collider == collider)
                                {
                                    isInBounds = false;
                                    GameObject go = collider.gameObject;
                                    go.SendMessage("FingerEnd", t.position, SendMessageOptions.DontRequireReceiver);
                                }
                            }
                            if (isInBounds)
                            {
                                GameObject go = collider.gameObject;
                                go.SendMessage("FingerCancel", t.position, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        // Swap-remove, as in the mouse path; i stays put so the Finger moved into
                        // slot i is checked next.
                        fingers[i] = fingers[fingers.Count - 1];
                        fingers.RemoveAt(fingers.Count - 1);
                    }
                    else
                    {
                        // i only advances past Fingers that belong to other touches.
                        i++;
                    }
                }
            }
        }
    }
}
