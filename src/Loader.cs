/*
 * Runs a loading screen that loads the scene named by the static nextScene on top of the current
 * one. Awake picks the target scene; if there is no LoadingSprite, it loads that scene directly
 * and disables itself. OnPostRender counts rendered frames. On the first frame it destroys
 * materials and meshes that no renderer or mesh filter uses, plus every audio and animation clip.
 * From delayFrames onward it sets renderedOnce, and Update then starts the additive load once. The
 * loader stays until DestroyLoader or ResumeGame destroys its object.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// True while a Loader exists. DestroyLoader checks it before searching the scene, and
    /// ResumeGame and OnDestroy clear it.
    /// </summary>
    protected static bool hasInstance = false;
    /// <summary>
    /// Static, so the target can be set before this scene starts. The inspector value setNextScene
    /// fills it only when it is empty.
    /// </summary>
    public static string nextScene = string.Empty;
    public static string currentScene = string.Empty;

    public LoadingSprite loadingSprite;
    public string setNextScene = "TestRoom";
    /// <summary>
    /// Number of OnPostRender calls to wait before the load begins, so the loading screen can draw
    /// first.
    /// </summary>
    public int delayFrames = 2;

    private bool renderedOnce;
    public int frameCounter;

    private bool loaded;
    private bool setLoaded;
    private AsyncOperation loadingOperation;

    private void Awake()
    {
        P31Prefs.Synchronize();
        hasInstance = true;
        loadingOperation = null;
        if (nextScene == string.Empty && setNextScene != string.Empty)
        {
            nextScene = setNextScene;
        }

        if (loadingSprite == null)
        {
            loadingSprite = GetComponentInChildren(typeof(LoadingSprite)) as LoadingSprite;
        }

        if (loadingSprite == null)
        {
            // Falls back to a plain, non-additive load and disables the component, so Update does
            // not load the scene a second time.
            Application.LoadLevel(nextScene);
            enabled = false;
        }

        LoaderText.DestroySelf();
    }


    private void Start()
    {
        if (Platform.isDemo)
        {
            OpenClikPlugin.Show(OpenClikPlugin.AdType.Banner);
        }

        CroppingBars.Enable();
    }

    private void Update()
    {
        // loaded makes sure the additive load starts only once, on the first Update after
        // renderedOnce is set.
        if (renderedOnce && !loaded)
        {
            currentScene = nextScene;
            loaded = true;

            
            Application.LoadLevelAdditive(nextScene);
        }
        else if (loaded && loadingOperation != null)
        {
            if (loadingSprite != null && !setLoaded)
            {
                setLoaded = true;
                loadingSprite.SetProgress(0.01f);
            }
        }
        else
        {
            GameController.CheckScreenOrientation();
        }
    }

    private void OnPostRender()
    {
        frameCounter++;

        if (frameCounter >= delayFrames)
        {
            renderedOnce = true;
            
            SingletonLoader.Clear();
        }
        if (frameCounter == 2)
        {
            Object[] objects = FindObjectsOfType(typeof(Object)) as Object[];
            Debug.Log(objects.Length + " objects found. At End.");
            
        }
        // Runs once, on the first rendered frame. A material or mesh is kept if any renderer or
        // mesh filter references it, and assets whose names contain Cropping Bars are always kept.
        // Audio and animation clips are destroyed without any such check.
        if (frameCounter == 1)
        {

            Object[] objectsToDestroy = FindObjectsOfType(typeof(Object)) as Object[];

            Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
            Material[] materialsToSave = new Material[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                materialsToSave[i] = renderers[i].material;
            }
            Material[] listMaterials = FindObjectsOfType(typeof(Material)) as Material[];

            for (int i = 0; i < listMaterials.Length; i++)
            {
                bool destroy = true;
                // Compares each loaded material with every renderer's material; a single match is
                // enough to keep it.
                for (int j = 0; j < materialsToSave.Length; j++)
                {
                    if (listMaterials[i] == materialsToSave[j])
                    {
                        destroy = false;
                    }
                }
                if (destroy == true && listMaterials[i].name.Contains("Cropping Bars") == false)
                {
                    Destroy(listMaterials[i]);
                }
            }


            MeshFilter[] meshFilters = FindObjectsOfType(typeof(MeshFilter)) as MeshFilter[];

            Mesh[] meshsToSave = new Mesh[meshFilters.Length];
            for (int i = 0; i < meshFilters.Length; i++)
            {
                meshsToSave[i] = meshFilters[i].mesh;
            }

            Mesh[] listMeshes = FindObjectsOfType(typeof(Mesh)) as Mesh[];

            for (int i = 0; i < listMeshes.Length; i++)
            {
                bool destroy = true;
                for (int j = 0; j < meshsToSave.Length; j++)
                {
                    if (listMeshes[i] == meshsToSave[j])
                    {
                        destroy = false;
                    }
                }
                if (destroy == true && listMeshes[i].name.Contains("Cropping Bars") == false)
                {
                    Destroy(listMeshes[i]);
                }
            }

            AudioClip[] clips = FindObjectsOfType(typeof(AudioClip)) as AudioClip[];
            for (int i = 0; i < clips.Length; i++)
            {
                Destroy(clips[i]);
            }
            clips = null;
            AnimationClip[] animClips = FindObjectsOfType(typeof(AnimationClip)) as AnimationClip[];
            for (int i = 0; i < animClips.Length; i++)
            {
                Destroy(animClips[i]);
            }
            animClips = null;
        }
    }

    public void SetProgress(float m)
    {
        // Maps m from the range 0 to 1 onto 0.25 to 1; for example, m = 0.5 gives 0.25 + 0.375 =
        // 0.625.
        loadingSprite.SetProgress(0.25f + m*0.75f);
    }

    public void SetProgressText(string text)
    {
        loadingSprite.SetLoadingText(text);
    }

    /// <summary>
    /// Finds the scene's Loader and destroys it through ResumeGame. Does nothing when hasInstance
    /// is false.
    /// </summary>
    public static void DestroyLoader()
    {
        if (hasInstance)
        {
            Loader loader = FindObjectOfType(typeof(Loader)) as Loader;
            if (loader != null)
            {
                loader.ResumeGame();
            }
        }
    }
    public void ResumeGame()
    {
        if (hasInstance)
        {
            Destroy(gameObject);
        }
        hasInstance = false;
    }

    /// <summary>
    /// Hides the demo banner shown in Start and clears hasInstance, whatever caused the object to
    /// be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (Platform.isDemo)
        {
            OpenClikPlugin.Hide();
        }
        hasInstance = false;
    }
}
