/*
 * On-screen button prompts: a static instance builds one text-and-icon pair per prefab, and
 * callers show, hide or reword a pair by its XperiaButton index. After each single-tip change
 * SortTips lines the visible pairs up leftward from startingOffset, and a global hidden flag
 * suppresses them all without losing which are meant to be visible. On OUYA the camera is resized
 * first and the offset rescaled to match.
 */
using UnityEngine;

/// <summary>
/// Not used: xperiaButtonPrefabs and tips are indexed by XperiaButton (XperiaButton.cs), so the
/// prefabs follow its order, Start = 0 to Circle = 7.
/// </summary>
public enum XperiaControlTipsButton {
    Left,
    Right,
    Up,
    Down,
    Square,
    Triangle,
    Cross,
    Circle,
    Select,
    Start
}

public class XperiaControlTips : MonoBehaviour {

    // inner class to control sprite/text pairs
    class Tip {
        Sprite button;
        SpriteText message;
        Vector2 textSpacing;
        public bool visible;

        public Tip(Sprite buttonInstance, SpriteText messageInstance, Vector2 spacing) {
            button = buttonInstance;
            message = messageInstance;
            textSpacing = spacing;
            visible = false;

            PositionButton();
        }

        // keep the button close to the text
        void PositionButton() {
            // Places the icon at textSpacing, shifted left by the text's rendered width.
            Vector3 buttonPos = textSpacing;
            buttonPos.x = -message.ActualSize.x;
            button.transform.localPosition = buttonPos;
        }

        public string tipMessage {
            get {
                return message.text;
            }
            set {
                message.text = value;
                message.Redraw();
                PositionButton();
            }
        }

        public GameObject gameObject {
            get {
                return (message != null) ? message.gameObject : null;
            }
        }

        /// <summary>
        /// Horizontal space taken: text width plus spacing plus the icon's scaled width; zero if
        /// either part is missing.
        /// </summary>
        public float width {
            get {
                if (message == null || button == null)
                    return 0;
                else
                    return message.ActualSize.x + textSpacing.x + button.width * button.transform.localScale.x;
            }
        }
    }

    // instance of XperiaTip to look up
    static XperiaControlTips _instance = null;

    public static XperiaControlTips instance { get{ return _instance; } }

    public GameObject[] xperiaButtonPrefabs;

    public GameObject xperiaTextPrefab;

    public Vector3 startingOffset = Vector3.zero;

    public float tipSpacing = 10;

    public Vector2 textSpacing = Vector2.zero;

    public float orthoSizeOUYA = 350;

    Tip[] tips = null;

    /// <summary>
    /// Global suppression set by SetControlTipsVisible; tips keep their visible flag while it is
    /// set.
    /// </summary>
    bool hidden = false;

    /// <summary>
    /// Does nothing before an instance exists; otherwise activates exactly the tips marked visible
    /// when not hidden and deactivates all others.
    /// </summary>
    public static void SetControlTipsVisible(bool visible) {
        if (_instance == null)
            return;
        _instance.hidden = !visible;
        foreach (Tip tip in _instance.tips) {
            if (tip.visible && !_instance.hidden)
                tip.gameObject.SetActiveRecursively(true);
            else
                tip.gameObject.SetActiveRecursively(false);
        }
    }

    void Awake() {
        // The previous instance's component is destroyed and this one becomes the static lookup.
        if (_instance != null)
            Destroy(_instance);
        _instance = this;

        hidden = false;

        if (Platform.currentPlatform == PlatformType.OUYA) {
            // Keeps the offset's distance from the right and bottom edges under the new
            // orthographic size: half the visible width is aspect * orthoSizeOUYA, so at 16:9 with
            // 350 it is about 622.2, and an old x of 400 (27 in from the 427 half-width of the
            // virtual 854 screen) becomes about 595.2.
            startingOffset.x = 0.5f * Screen.width / (float)Screen.height * (2 * orthoSizeOUYA) - (Platform.screenWidth / 2 - startingOffset.x);
            startingOffset.y = -orthoSizeOUYA + (camera.orthographicSize + startingOffset.y);
            camera.orthographicSize = orthoSizeOUYA;
        }

        tips = new Tip[xperiaButtonPrefabs.Length];

        // One text instance per button prefab, with the icon parented under it so they activate
        // together; each pair starts inactive and not visible.
        for (int i = 0; i < xperiaButtonPrefabs.Length; ++i) {
            GameObject spriteTextInstance = (GameObject)Instantiate(xperiaTextPrefab);
            spriteTextInstance.transform.parent = transform;
            SpriteText spriteText = spriteTextInstance.GetComponent<SpriteText>();

            GameObject buttonInstance = (GameObject)Instantiate(xperiaButtonPrefabs[i]);
            buttonInstance.transform.parent = spriteTextInstance.transform;
            Sprite button = buttonInstance.GetComponent<Sprite>();

            tips[i] = new Tip(button, spriteText, textSpacing);
            tips[i].gameObject.SetActiveRecursively(false);
        }

        SortTips();
    }

    public void ShowTip(XperiaButton tipType, string tipMessage) {
        if ((int)tipType >= 0 && (int)tipType < tips.Length) {
            // Out-of-range indices are ignored, and an already visible tip with the same text is
            // left alone, so repeated calls neither redraw nor re-sort.
            if (tips[(int)tipType].tipMessage != tipMessage || !tips[(int)tipType].visible) {
                tips[(int)tipType].tipMessage = tipMessage;
                tips[(int)tipType].visible = true;
                // While hidden, the tip is only marked visible and appears later through
                // SetControlTipsVisible(true).
                if (!hidden && tips[(int)tipType].gameObject != null)
                    tips[(int)tipType].gameObject.SetActiveRecursively(true);
                SortTips();
            }
        }
    }

    /// <summary>
    /// Clears every tip without re-sorting, since none remain visible.
    /// </summary>
    public void HideAllTips() {
        foreach (Tip tip in tips) {
            if (tip.gameObject != null)
                tip.gameObject.SetActiveRecursively(false);
            tip.visible = false;
        }
    }

    public void HideTip(XperiaButton tipType) {
        if ((int)tipType >= 0 && (int)tipType < tips.Length) {
            tips[(int)tipType].visible = false;
            if (tips[(int)tipType].gameObject != null)
                tips[(int)tipType].gameObject.SetActiveRecursively(false);
            SortTips();
        }
    }

    public void HideTip(XperiaButton tipType, string tipMessage) {
        // Hides only if the tip still shows this text, so a tip reworded by another caller stays
        // up.
        if ((int)tipType >= 0 && (int)tipType < tips.Length && 
            tips[(int)tipType].tipMessage == tipMessage) {
            tips[(int)tipType].visible = false;
            if (tips[(int)tipType].gameObject != null)
                tips[(int)tipType].gameObject.SetActiveRecursively(false);
            SortTips();
        }
    }

    // keep all the visible tips lined up together
    void SortTips() {
        Vector3 tipOffset = startingOffset;
        // Walks from the highest index down, so that tip sits at startingOffset and lower indices
        // extend leftwards: with tipSpacing 10 and a first tip 100 wide, the next visible one
        // lands 110 to the left.
        for (int i = tips.Length - 1; i >= 0; --i) {
            if (tips[i].visible && tips[i].gameObject != null) {
                tips[i].gameObject.transform.localPosition = tipOffset;
                tipOffset.x -= tipSpacing + tips[i].width;
            }
        }
    }

    void OnDestroy() {
        // on destory clear if the thing existing is this one
        if (_instance == this)
            _instance = null;
    }
}
