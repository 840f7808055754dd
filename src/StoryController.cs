/*
 * Places wounded knight NPCs that tell story lines in a level. Each knight registers itself
 * through RegisterKnight, which also spawns a fixed pool of inactive animated NPCs. SetupKnights
 * then thins the list by spacing and by the number of stories, calls Setup on the knights that
 * remain, and GetNextStory hands out the lines. The static Setup clears the list and loads the
 * level named by loadStoriesLevelName additively when no StoryController exists yet. The knight
 * list, story index and counters are static and shared, so Initialize, Reset and DestroySelf reset
 * them between levels.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryController : MonoBehaviour
{
    public string[] stories;

    protected Animation[] NPCs;
    public Animation NPCPrefab;
    private bool spawnedNPCs;

    private static List<WoundedKnight> knights;
    private static int storyIndex = -1;

    public static string loadStoriesLevelName = string.Empty;

    public static int maxKnights = 2;
    /// <summary>
    /// Number of registered knights with forceStory set; the trimming in SetupKnights keeps at
    /// least one more knight than this.
    /// </summary>
    private static int storiedKnights = 0;

    public string[] storyCodes;

    private void Awake()
    {
        storyIndex = -1;

        // Saves the current knight limit and stories level name in preferences, keyed by hero
        // type.
        P31Prefs.SetInt("LevelSettings_MaxKnights_" + Map.heroType.ToString(), maxKnights);
        P31Prefs.SetString("LevelSettings_StoriesName_" + Map.heroType.ToString(), loadStoriesLevelName);

        if (storyCodes.Length > 0)
        {
            // When the current language is 0, the platform language is switched in before the
            // story codes are looked up.
            if (Language.CurrentLanguage() == 0)
            {
                Language.SwitchLanguage(Platform.language);
            }

            stories = new string[storyCodes.Length];
            for (int i = 0; i < storyCodes.Length; i++)
            {
                stories[i] = Language.Get(storyCodes[i]);
            }
        }
    }

    public static void Reset()
    {
        storyIndex = -1;
    }

    /// <summary>
    /// Returns the first NPC whose object is inactive, or null when all are in use. SpawnKnights
    /// must run first, because it is the only place NPCs is created.
    /// </summary>
    public Animation GetKnightAnimator()
    {
        for (int i = 0; i < NPCs.Length; i++)
        {
            if (NPCs[i].gameObject.active == false)
            {
                return NPCs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Creates maxKnights hidden NPC copies once per instance and plays their rest and stand
    /// animations at half speed where those exist. Only the root object and its direct children are
    /// moved to the Enemies layer.
    /// </summary>
    public void SpawnKnights()
    {
        if (spawnedNPCs == false)
        {
            NPCs = new Animation[maxKnights];

            for (int i = 0; i < maxKnights; i++)
            {
                NPCs[i] = Instantiate(NPCPrefab) as Animation;

                NPCs[i].gameObject.SetActiveRecursively(false);

                if (NPCs[i]["RestIdle"] != null)
                    NPCs[i]["RestIdle"].speed = 0.5f;
                if (NPCs[i]["RestTalk"] != null)
                    NPCs[i]["RestTalk"].speed = 0.5f;
                if (NPCs[i]["StandIdle"] != null)
                    NPCs[i]["StandIdle"].speed = 0.5f;
                if (NPCs[i]["StandTalk"] != null)
                    NPCs[i]["StandTalk"].speed = 0.5f;

                NPCs[i].gameObject.layer = LayerMask.NameToLayer("Enemies");
                for (int j = 0; j < NPCs[i].transform.childCount; j++)
                {
                    NPCs[i].transform.GetChild(j).gameObject.layer = LayerMask.NameToLayer("Enemies");
                }
            }

            spawnedNPCs = true;
        }
    }

    public void RegisterKnight(WoundedKnight knight)
    {
        if (knights == null)
        {
            Initialize();
        }

        knights.Add(knight);

        // Appends the list size after adding, so the third knight registered gets " 3" added to
        // its name.
        knight.name = knight.name + " " + knights.Count;

        if (knight.forceStory == true)
        {
            storiedKnights += 1;
        }

        SpawnKnights();
    }

    /// <summary>
    /// With stories, the shared index cycles through them: with three stories, calls return indices
    /// 0, 1, 2, 0. Without stories, the first call picks a random start from 0 to 11 and later
    /// calls add one. The index is mapped onto six built-in lines by % 6, so a start of 7 gives the
    /// second line.
    /// </summary>
    public string GetNextStory()
    {
        if (stories != null && stories.Length > 0)
        {
            storyIndex++;
            return stories[storyIndex% stories.Length];
        }
        else
        {
            if (storyIndex >= 0)
            {
                storyIndex++;
            }
            else
            {
                storyIndex = Random.Range(0, 12);
            }

            switch (storyIndex% 6)
            {
                case 0:
                    return "THOSE MONSTERS WERE TOO STRONG";
                case 1:
                    return "I BARELY MANAGED TO GET OUT ALIVE";
                case 2:
                    return "ONLY A FOOL OR A HERO WOULD CONTINUE";
                case 3:
                    return "THIS PLACE IS OVERRUN, GET OUT WHILE YOU STILL CAN!";
                case 4:
                    return "IF NOONE CAN CHALLENGE THESE BEASTS, I FEAR THAT EVERYONE IS DOOMED";
                default:
                    return "THERE WERE JUST TOO MANY OF THEM";
            }
        }
    }

    /// <summary>
    /// Measures distance as the larger of the x and z gaps, truncated to int, and returns the
    /// distance to the closest other knight. With no other knight it returns the starting value
    /// 1000.
    /// </summary>
    protected static int GetNearestKnightDistance(int fromKnightId)
    {
        int minDist = 1000;

        for (int i = 0; i < knights.Count; i++)
        {
            if (i != fromKnightId)
            {
                int countDiffX = (int)Mathf.Abs(knights[i].x - knights[fromKnightId].x);
                int countDiffY = (int)Mathf.Abs(knights[i].z - knights[fromKnightId].z);

                int dist = Mathf.Max(countDiffX, countDiffY);

                minDist = Mathf.Min(minDist, dist);
            }
        }
        return minDist;
    }
    
    public void SetupKnights()
    {
        int iter = 0;
        if (maxKnights <= 0)
        {
            for (int i = 0;i < knights.Count-1; i--, i++)
            {
                knights[i].DestroySelf();
                knights.RemoveAt(i);
            }
        }
        else if (stories != null && stories.Length > 0)
        {
            if (knights.Count > 1)
            {
                // Swaps each knight with a random position, which varies which knights survive the
                // thinning below.
                for (int i = 0; i < knights.Count; i++)
                {
                    WoundedKnight temp = knights[i];
                    int newIndex = Random.Range(0, knights.Count);
                    knights[i] = knights[newIndex];
                    knights[newIndex] = temp;
                }

                // Removes knights closer than 20 units to a neighbour, or closer than 27 when at
                // most one knight is allowed. forceStory knights are kept unless maxKnights is at
                // most 1, and removing one lowers storiedKnights to match. i-- makes the loop
                // check the element that shifted into the removed slot.
                for (int i = 0; i < knights.Count-1; i++)
                {
                    int nearestNeighborDistance = GetNearestKnightDistance(i);

                    if ((maxKnights >= 2 && nearestNeighborDistance < 20) || 
                        (maxKnights <= 1 && nearestNeighborDistance < 27))
                    {
                        if (knights[i].forceStory == false || maxKnights <= 1)
                        {
                            if (knights[i].forceStory == true)
                            {
                                storiedKnights -= 1;
                            }
                            knights[i].DestroySelf();
                            knights.RemoveAt(i);
                            i--;
                        }
                    }
                }

            }

            // Removes random non-forced knights until the count is at most max(storiedKnights + 1,
            // min(stories, max(3, 0.4 × stories))). With 10 stories and one forced knight, the
            // limit is max(2, 4) = 4. iter stops after 20 attempts, because a pick that lands on a
            // forced knight removes nothing.
            while (knights.Count > Mathf.Max(storiedKnights + 1, Mathf.Clamp(stories.Length, 0, Mathf.Max(3, stories.Length*0.4f))) &&
                   iter < 20)
            {
                int index = Random.Range(0, knights.Count);

                if (knights[index] != null && knights[index].forceStory == false)
                {
                    knights[index].DestroySelf();
                    knights.RemoveAt(index);
                }

                iter++;
            }
        }
        else
        {
            if (knights != null)
            {
                while (knights.Count > 0)
                {
                    knights[0].DestroySelf();
                    knights.RemoveAt(0);
                }
            }
        }

        for (int i = 0; i < knights.Count; i++)
        {
            if (knights[i] != null)
            {
                knights[i].Setup();
            }
        }
    }

    /// <summary>
    /// Clears any existing knights, then loads the stories level additively only when no
    /// StoryController is present. It clears the name afterwards so the level is loaded once.
    /// </summary>
    public static void Setup()
    {
        Initialize();
        Debug.Log("Setting Up Story " + loadStoriesLevelName);

        if (SingletonLoader.GetStoryController() == null)
        {
            if (loadStoriesLevelName != null && loadStoriesLevelName.Length > 0 && loadStoriesLevelName != " ")
            {
                Application.LoadLevelAdditive(loadStoriesLevelName);
                loadStoriesLevelName = string.Empty;
            }
        }
    }

    /// <summary>
    /// Destroys and clears existing knights, or creates the list if it does not exist, and resets
    /// the forced-knight count.
    /// </summary>
    public static void Initialize()
    {
        if (knights != null)
        {
            for (int i = 0; i < knights.Count; i++)
            {
                if (knights[i] != null)
                {
                    knights[i].DestroySelf();
                }
            }
            knights.Clear();
        }
        else
        {
            knights = new List<WoundedKnight>();
        }

        storiedKnights = 0;
    }

    /// <summary>
    /// Destroys the knights, the NPC objects and their Animation components, resets the story index
    /// and destroys this object. Clearing the level name first keeps Setup from loading that level
    /// again.
    /// </summary>
    public void DestroySelf()
    {
        loadStoriesLevelName = string.Empty;
        if (knights != null)
        {
            for (int i = 0; i < knights.Count; i++)
            {
                if (knights[i] != null)
                {
                    knights[i].DestroySelf();

                    knights[i] = null;
                }
            }
            knights.Clear();

        }

        if (NPCs != null)
        {
            for (int i = 0; i < NPCs.Length; i++)
            {
                if (NPCs[i] != null)
                {
                    Destroy(NPCs[i].gameObject);
                    Destroy(NPCs[i]);
                }
            }
        }

        NPCPrefab = null;
        Reset();
        Destroy(gameObject);
    }
}
