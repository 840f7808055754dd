/*
 * Forwards a click to the object's UsableObject, or to its SignPost only when no UsableObject was
 * found in Awake; with neither, Click logs an error.
 */
using UnityEngine;

public class Clickable : MonoBehaviour
{
    protected UsableObject usable;
    protected SignPost signPost;

    private void Awake()
    {
        usable = gameObject.GetComponent(typeof(UsableObject)) as UsableObject;
        if (usable == null)
        {
            signPost = gameObject.GetComponent(typeof(SignPost)) as SignPost;
        }
    }

    public void Click()
    {
        if (usable != null)
        {
            usable.UseForced();
        }
        else if (signPost != null)
        {
            signPost.UseForced();
        }
        else
        {
            Debug.LogError("No Usable Connected to " + name);
        }
    }
}
