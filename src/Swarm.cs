/*
 * Runs one group of enemies anchored on a map cell, working from a level setpiece. Restart must
 * run after Awake: it wires up the director, hero and map, gathers points through Setup, and sets
 * the minion, leader and tentacle reserves still owed. Update then moves between idle, lurking,
 * swarming and retreating by comparing the hero's distance from the centre on a think timer, and
 * spends the reserves on spawn timers while swarming. Every spawn helper takes one from the
 * matching reserve, or adds one to Scoring.perMapEnemies when that reserve is empty, so the
 * per-map tally matches what was spawned or is still owed. Deaths and deactivations come back
 * through RemoveEnemy and EnemyDeactivates, which either refund the reserve or run the death
 * usable and the panic.
 */
using System.Collections.Generic;
using UnityEngine;

public class Swarm : MonoBehaviour
{
    /// <summary>
    /// Setup gathers points only while this is false, so a later Restart with a different setpiece
    /// keeps the points found the first time.
    /// </summary>
    private bool isSetup;

    /// <summary>
    /// Cell of the swarm; Restart copies it from its point. The fallback spawn offsets in Setup and
    /// the lurker range check in SpawnLurker are measured from these fields.
    /// </summary>
    public int row;
    public int collumn;

    /// <summary>
    /// Half-width in tiles of the square around the centre. Spawn and chasm points are gathered
    /// within range + 4, tentacle and patrol points within range, and Update scales its attack,
    /// lurk and retreat distances from it.
    /// </summary>
    public int range = 16;

    /// <summary>
    /// While swarming, the swarm retreats once the hero is more than (int)(range * multiplier + 10)
    /// rows or (int)(range * multiplier + 5) columns from the centre. With range 16 and 1.4 that is
    /// 32 rows or 27 columns.
    /// </summary>
    public float retreatRangeMultiplier = 1.4f;

    /// <summary>
    /// When set, SpawnMinion jitters around normal spawn points and needs map.IsEnemyVisible,
    /// instead of trying chasm points first.
    /// </summary>
    public bool groundSwarm;
    /// <summary>
    /// When set, minions spawned while no leader is alive, and all minions on Panic, get their
    /// health capped at half of max.
    /// </summary>
    public bool weakenMinionsWithoutLeaders;

    /// <summary>
    /// Lets an idle swarm switch to lurking once the hero is near; Restart clears it for trapped
    /// rooms.
    /// </summary>
    public bool canLurk = true;

    public Texture iconTexture;
    public Texture iconLockedTexture;

    /// <summary>
    /// In this class the prefabs are only read by the getters and by the experience cap in Restart;
    /// spawning goes through the spawn pools.
    /// </summary>
    public Enemy minionPrefab;
    public Enemy leaderPrefab;

    public int level = 1;
    public LevelType levelType = LevelType.Any;

    /// <summary>
    /// Pools handed to director.SpawnEnemy for minions and for leaders or nests.
    /// </summary>
    public EnemySpawnType minionSpawnPool;
    public EnemySpawnType leaderSpawnPool;

    /// <summary>
    /// Cap on live minions that Update's timer keeps; CallMoreMinions, HasRoomForMinions and
    /// ResurrectMinion allow extra above it.
    /// </summary>
    public int minionsCount = 6;
    /// <summary>
    /// Minions still owed. Each spawn takes one while it is positive, and a deactivated minion
    /// gives one back so it can be spawned again.
    /// </summary>
    public int reinforcementsCount = 6;
    [HideInInspector]
    public int maxCoinDeaths = 6;
    [HideInInspector]
    public int baseMaxCoinDeaths = 6;
    /// <summary>
    /// Cap on live leaders while swarming. A boss swarm setting it to 0 stops leader reinforcement
    /// in Update.
    /// </summary>
    public int leadersCount = 3;
    /// <summary>
    /// Leaders still owed. Restart adds leadersCount to it (or sets it for trapped rooms), and nest
    /// spawns and leader spawns take from it.
    /// </summary>
    public int reinforceLeaders;
    /// <summary>
    /// Chance per minion spawn, compared with Random.value, of a speed boost. 0 turns it off and 1
    /// boosts every spawn.
    /// </summary>
    public float speederChance;
    /// <summary>
    /// Cap on live tentacles. Restart limits it to Director.maxTenticles and to the number of
    /// tentacle spawn points, and zeroes it when the director has no tentacles.
    /// </summary>
    public int tentaclesCount = 3;

    /// <summary>
    /// When set, SpawnLeader spawns from the tentacle pool on chasm tiles among the tentacle points
    /// instead of using normal spawn points.
    /// </summary>
    public bool requiresWater;

    /// <summary>
    /// Tentacles still owed, filled by Restart to equal tentaclesCount.
    /// </summary>
    public int reinforceTentaclesCount;


    /// <summary>
    /// Snapshots of the reserves taken near the end of Restart; Replenish compares them with the
    /// current reserves to see how many were spent.
    /// </summary>
    protected int originalReinforcementsCount = 6;
    protected int originalReinforceLeaders;
    /// <summary>
    /// Experience still available from this swarm. Restart recomputes it, ClampExperience caps
    /// awards at it and RemoveExperience lowers it.
    /// </summary>
    private int maxExperience = 999999;
    /// <summary>
    /// Seconds between minion spawn attempts while swarming. The leader and tentacle rates below
    /// work the same way.
    /// </summary>
    public float minionReinforceRate = 0.3f;
    private float leaderReinforceRate = 0.25f;
    private float tentacleReinforceRate = 0.85f;

    /// <summary>
    /// Seconds between lurker spawn attempts. The counter starts at -1, so the first attempt comes
    /// after a little over 1.7 seconds of accumulated lurking time.
    /// </summary>
    private float lurkingRate = 0.7f;
    private float lurkingCounter = -1;

    /// <summary>
    /// Filled by Setup and indexed modulo its length by the spawn methods, so it must hold at least
    /// one point before any of them run.
    /// </summary>
    private Point[] spawnPoints;
    /// <summary>
    /// Replaced by Restart's point and passed to SpawnEnemy as its second point for most spawns.
    /// </summary>
    private Point startPoint = new Point(66, 66);

    /// <summary>
    /// Route points for members; GetNearestPatrolPosition and GetNextPatrolPosition index into it.
    /// </summary>
    private Point[] patrolPoints;

    /// <summary>
    /// Chasm points are tried first for non-ground minions and second for lurkers. Tentacle points
    /// serve tentacles and water leaders.
    /// </summary>
    private Point[] spawnPointsChasm;
    private Point[] spawnPointsTenticle;

    /// <summary>
    /// Seconds between the distance checks in Update.
    /// </summary>
    private float thinkRate = 2;

    /// <summary>
    /// Awake replaces bossText with the translation of bossTextCode when the code is longer than
    /// one character.
    /// </summary>
    public string bossText = "I AM A BOSS";
    public string bossTextCode = string.Empty;

    protected LevelSetpiece levelSetPiece;

    /// <summary>
    /// When set, Restart and Replenish place leaders straight away on the first spawn points, and
    /// SpawnLeader gets two extra passes.
    /// </summary>
    public bool nests;

    public bool isBossSwarm;

    /// <summary>
    /// Cell the swarm is measured from: spawn sorting, patrol fallbacks, GetRandomSpawnPoint's
    /// fallback and all of Update's hero distance checks.
    /// </summary>
    private Point centre = new Point(0, 0);

    /// <summary>
    /// Failed SpawnLeader passes allowed before a reserve leader is written off. From 2 the count
    /// falls 2, 1, 0, -1, so the fourth failure in a row writes one off, and so does each failure
    /// after that until a spawn resets it to 2.
    /// </summary>
    protected int patience = 2;

    /// <summary>
    /// Live members spawned by this swarm. Awake creates the lists and DestroySelf sets them to
    /// null.
    /// </summary>
    private List<Enemy> minions;
    private List<Enemy> leaders;
    private List<Enemy> tentacles;

    private Map map;

    /// <summary>
    /// World position of the centre cell, which is the cell plus 0.5 on each axis. The fallback
    /// spawns use it truncated back to a cell.
    /// </summary>
    private float x;
    private float z;

    private Director director;
    private float minionReinforceCounter;
    private float leaderReinforceCounter;
    private float tentacleReinforceCounter;
    /// <summary>
    /// Rotating indexes into the point arrays. They keep rising across calls, so successive spawns
    /// cycle through the points.
    /// </summary>
    private int spawnCounter;
    private int spawnCounterTenticles;
    /// <summary>
    /// Points claimed by nests. Restart adds to it without clearing it first; Replenish clears it
    /// before rebuilding.
    /// </summary>
    protected List<Point> nestPoints;
    private float thinkCounter;
    /// <summary>
    /// Behaviour states. DoNothing, Retreat, Attack and Lurk each leave at most one of the first
    /// three set. Update checks watchingStatue before them, so it freezes the others.
    /// </summary>
    private bool swarming;
    private bool retreating;
    private bool lurking;
    private bool watchingStatue;

    /// <summary>
    /// Object used once the swarm is exhausted. It is cleared only when Use returns true, so a
    /// refused use is tried again on later deaths.
    /// </summary>
    protected UsableObject useUponLeaderDeath;

    /// <summary>
    /// Set when a death usable was given or a statue is watched. It makes Restart budget leaders
    /// exactly and stops SpawnLeader's hidden-point fallback.
    /// </summary>
    protected bool inTrappedRoom;
    protected bool bossTextShown;

    private Hero hero;

    /// <summary>
    /// Frame time clamped to 0.0334 s, so a long frame cannot push the timers far past their
    /// thresholds.
    /// </summary>
    private float t;


    /// <summary>
    /// bossTextShown is set here and nowhere else, so each swarm shows its story notification at
    /// most once.
    /// </summary>
    public void ShowBossText()
    {
        if (isBossSwarm && !bossTextShown)
        {
            bossTextShown = true;
            Interface.ShowNotification(NotificationType.Story, bossText, 6);
        }
    }

    public Enemy GetMinionPrefab()
    {
        return minionPrefab;
    }

    public Enemy GetLeaderPrefab()
    {
        return leaderPrefab;
    }

    /// <summary>
    /// Manhattan distance on truncated coordinates. Ties keep the earlier point. If every point is
    /// 2000 or more away, index 0 is returned. The chosen index is written back for later
    /// GetNextPatrolPosition calls.
    /// </summary>
    public Point GetNearestPatrolPosition(float x, float z, ref int patrolIndex)
    {
        patrolIndex = 0;

        int minDist = 2000;
        for (int i = 0; i < patrolPoints.Length; i++)
        {
            int d = Mathf.Abs(patrolPoints[i].row - (int)x) + Mathf.Abs(patrolPoints[i].collumn - (int)z);

            if (d < minDist)
            {
                minDist = d;
                patrolIndex = i;
            }
        }

        return patrolPoints[patrolIndex];
    }

    /// <summary>
    /// Steps the caller's index by the direction and wraps at both ends. With 4 points, index 3
    /// with +1 becomes 0, and index 0 with -1 becomes 3.
    /// </summary>
    public Point GetNextPatrolPosition(ref int patrolIndex, int patrolDirection)
    {
        patrolIndex += patrolDirection;

        if (patrolIndex < 0)
            patrolIndex = patrolPoints.Length - 1;

        if (patrolIndex >= patrolPoints.Length)
            patrolIndex = 0;

        return patrolPoints[patrolIndex];
    }

    /// <summary>
    /// Prepares the swarm for a run at p. enemiesCount is the total budget, split here into minion
    /// and leader reserves. The GameObject ends inactive.
    /// </summary>
    public void Restart(Point p, LevelSetpiece sP, int enemiesCount, UsableObject useUponDeath)
    {
        director = SingletonLoader.GetDirector();

        this.useUponLeaderDeath = useUponDeath;
        // Any death usable marks a trapped room, which changes the leader budget below and the
        // delays on the first reinforcements.
        this.inTrappedRoom = useUponDeath != null;

        hero = SingletonLoader.GetHero();

        centre = p;
        if (sP != null)
        {
            // Chasm points are emptied on every Restart with a setpiece, but Setup refills them
            // only on its first run.
            this.spawnPointsChasm = new Point[0];

            if (sP != levelSetPiece)
            {
                this.levelSetPiece = sP;
                Setup();
            }
        }
        else
        {
            Debug.LogError("No SetPiece for Swarm! WTF");
        }


        // Minions get what is left after live and reserve leaders. With enemiesCount 20,
        // leadersCount 3 and an empty leader reserve, that is 17 minions. Outside trapped rooms
        // the reserve then grows to 3, giving 20 in total.
        reinforcementsCount = enemiesCount - leadersCount - reinforceLeaders;

        if (inTrappedRoom == false)
        {
            reinforceLeaders += leadersCount;
        }
        else
        {
            // Trapped rooms set the leader reserve to exactly leadersCount instead of adding to
            // it, and never lurk.
            reinforceLeaders = leadersCount;
            this.canLurk = false;
            enemiesCount = reinforcementsCount + reinforceLeaders;
        }

        // A swarm without leaders drops its leader reserve and tallies only minions.
        if (leadersCount <= 0)
        {
            reinforceLeaders = 0;
            enemiesCount = reinforcementsCount;
        }

        
        if (director.HasTentacles())
        {
            if (tentaclesCount > Director.maxTenticles)
                tentaclesCount = Director.maxTenticles;

            // Tentacles need tentacle points; they are capped at the number of points and tallied
            // on their own.
            if (spawnPointsTenticle != null && spawnPointsTenticle.Length > 0)
            {
                tentaclesCount = Mathf.Min(tentaclesCount, spawnPointsTenticle.Length);
                reinforceTentaclesCount = tentaclesCount;

                Scoring.perMapEnemies += reinforceTentaclesCount;
            }
            else
            {
                tentaclesCount = 0;
            }
        }
        else
        {
            tentaclesCount = 0;
        }

        // Snapshots are taken before the nest step, which may move leaders from the leader reserve
        // into minions.
        originalReinforcementsCount = reinforcementsCount;
        originalReinforceLeaders = reinforceLeaders;
        row = p.row;
        collumn = p.collumn;
        x = (float)p.row + 0.5f;
        z = (float)p.collumn + 0.5f;
        // Puts the transform on the centre of the cell.
        transform.position = new Vector3(x, 0, z);
        startPoint = p;
        map = SingletonLoader.GetMap();

        if (!inTrappedRoom)
        {
            // Start setpieces delay the first reinforcements. From -4 the minion timer needs more
            // than 4.3 s of swarming to pass 0.3. From 0.5 both timers pass their rates on the
            // first swarming frame.
            if (sP.type == SetpieceType.Start
                || sP.type == SetpieceType.StartDown
                || sP.type == SetpieceType.StartLeft
                || sP.type == SetpieceType.StartRight
                || sP.type == SetpieceType.StartUp)
            {
                minionReinforceCounter = -4;
                leaderReinforceCounter = -4;
            }
            else
            {
                minionReinforceCounter = 0.5f;
                leaderReinforceCounter = 0.5f;
            }
        }
        else
        {
            minionReinforceCounter = 0.5f;
            leaderReinforceCounter = 0.5f;
        }

        // Nests claim the first spawn points, one per reserve leader. If there are fewer points
        // than leaders, the leaders beyond them become minions instead.
        if (nests)
        {
            if (spawnPoints.Length > 0)
            {
                for (int i = 0; i < Mathf.Min(spawnPoints.Length, reinforceLeaders); i++)
                    nestPoints.Add(spawnPoints[i]);
            }

            if (nestPoints.Count < reinforceLeaders)
            {
                int diff = reinforceLeaders - nestPoints.Count;
                reinforceLeaders = nestPoints.Count;
                reinforcementsCount += diff;
            }

            // Counts nests plus reserve minions, rather than enemiesCount, once the reserves have
            // been adjusted to the nests.
            Scoring.perMapEnemies += nestPoints.Count + +reinforcementsCount;

            for (int i = 0; i < nestPoints.Count; i++)
            {
                // Each nest that spawns takes one from the leader reserve, so only failed nests
                // remain in reserve.
                AddNest(nestPoints[i]);
            }
            
        }
        else
        {
            Scoring.perMapEnemies += enemiesCount;
        }
        // Deactivates the GameObject, so Update does not run until the object is activated again.
        gameObject.active = false;

        maxExperience = 9999999;

        // Cap for the run: minion experience times (minionsCount + reserve + 10), plus leader
        // experience times (leadersCount + leader reserve). With 10 and 50 per enemy, 6 and 17
        // minions and 3 and 3 leaders, that is 330 + 300 = 630.
        int maxXP = 0;

        if (minionPrefab != null)
        {
            int exp = minionPrefab.CalculateExperience(this);
            maxXP += (exp * (minionsCount + reinforcementsCount + 10));
        }

        if (leaderPrefab != null)
        {
            int exp = leaderPrefab.CalculateExperience(this);
            maxXP += (exp * (leadersCount + reinforceLeaders));
        }

        maxExperience = maxXP;

        patience = 2;

        // Only the reserve is multiplied. For 6 live and 17 reserve minions: (int)(6 + 25.5) + 10
        // = 41.
        baseMaxCoinDeaths = maxCoinDeaths = (int)(minionsCount + reinforcementsCount * 1.5f) + 10;
    }

    /// <summary>
    /// True while minion deaths have not yet used up the coin budget.
    /// </summary>
    public bool AreThereCoinsLeft()
    {
        return maxCoinDeaths > 0;
    }

    /// <summary>
    /// Caps the value at the remaining budget, then truncates it. RemoveExperience has no lower
    /// bound, so the result can be negative once the budget has been overdrawn.
    /// </summary>
    public int ClampExperience(float experience)
    {

        if (experience > maxExperience)
            experience = maxExperience;

        return (int)experience;
    }

    /// <summary>
    /// A boss swarm's cap never shrinks.
    /// </summary>
    public void RemoveExperience(int xP)
    {
        if (!isBossSwarm)
            maxExperience -= xP;
    }

    /// <summary>
    /// Resets the swarm for another encounter. It goes idle, removes its live members, halves the
    /// coin budget and gives back a quarter of the spent reserves (rounded up), then rebuilds the
    /// nests.
    /// </summary>
    public void Replenish()
    {
        DoNothing();

        // Each pass deactivates the first member. The 200 cap bounds the loop if the list does not
        // shrink, and the Clear below removes whatever is left.
        int count = 200;
        while (minions.Count > 0 && count > 0)
        {
            minions[0].Deactivate();
            count--;
        }

        count = 200;
        while (leaders.Count > 0 && count > 0)
        {
            leaders[0].Deactivate();
            count--;
        }

        minions.Clear();
        leaders.Clear();

        // Halving compounds over repeated calls: 41, then 20, then 10.
        baseMaxCoinDeaths = (int)(baseMaxCoinDeaths * 0.5f);
        maxCoinDeaths = baseMaxCoinDeaths;

        if (!isBossSwarm)
        {
            // A quarter of what was spent, rounded up. For 17 original and 5 left, 12 * 0.25 = 3
            // minions come back. For 3 leaders all spent, 0.75 becomes 1. The locals hide the list
            // fields inside this block.
            int minions = (int)Mathf.Ceil((originalReinforcementsCount - reinforcementsCount) * 0.25f);
            int leaders = (int)Mathf.Ceil((originalReinforceLeaders - reinforceLeaders) * 0.25f);

            Scoring.perMapEnemies += minions;
            Scoring.perMapEnemies += leaders;

            reinforcementsCount += minions;
            reinforceLeaders += leaders;
        }

        if (nests)
        {
            nestPoints.Clear();

            if (spawnPoints.Length > 0)
            {
                for (int i = 0; i < Mathf.Min(spawnPoints.Length, reinforceLeaders); i++)
                    nestPoints.Add(spawnPoints[i]);
            }

            if (nestPoints.Count < reinforceLeaders)
            {
                int diff = reinforceLeaders - nestPoints.Count;
                reinforceLeaders = nestPoints.Count;
                reinforcementsCount += diff;

            }

            for (int i = 0; i < nestPoints.Count; i++)
            {
                AddNest(nestPoints[i]);
            }

        }

        // After a replenish the third failed leader pass in a row writes off a leader, instead of
        // the fourth.
        patience = 1;
    }

    /// <summary>
    /// Spawns a leader only where map.CanUseSpawnLocation allows. On success it takes one from the
    /// leader reserve, or tallies the leader as extra when the reserve is empty.
    /// </summary>
    protected bool AddLeader(Point spawnPoint)
    {
        if (map.CanUseSpawnLocation(spawnPoint))
        {
            Enemy l = director.SpawnEnemy(leaderSpawnPool, spawnPoint, startPoint, this, false);

            if (l != null)
            {

                if (reinforceLeaders > 0)
                    reinforceLeaders--;
                else
                    Scoring.perMapEnemies++;

                leaders.Add(l);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Places leaders when a swarm starts attacking. A boss swarm with exactly one leader spawns it
    /// on the centre cell if that tile is ground. Otherwise the reserve leaders go to the spawn
    /// points nearest the centre.
    /// </summary>
    protected bool AddLeadersForced()
    {

        if (isBossSwarm && (leadersCount == 1) && map.IsTileGround(x, z))
        {
            Point p = new Point((int)x, (int)z);
            
            Enemy l = director.SpawnEnemy(leaderSpawnPool, p, startPoint, this, true);

            if (l != null)
            {

                if (reinforceLeaders > 0)
                {
                    reinforceLeaders--;

                    // A single-leader boss keeps no reserve, so any leaders still owed are removed
                    // from the tally.
                    if (reinforceLeaders > 0)
                    {
                        Debug.LogError("Why reenforce Leaders when Only one leader?");
                        Scoring.perMapEnemies -= reinforceLeaders;
                        reinforceLeaders = 0;
                    }
                }
                else
                    Scoring.perMapEnemies++;

                leaders.Add(l);
                return true;
            }

            return false;
        }
        else
        {
            List<Point> tempSpawnPoints = new List<Point>();
            tempSpawnPoints.AddRange(spawnPoints);

            List<Point> sorted = new List<Point>();
            float d = 1000;
            int index = -1;

            int tSps = tempSpawnPoints.Count;
            //// SORT
            for (int s = 0; s < tSps; s++)
            {
                index = -1;
                d = 100;
                
                for (int tsp = 0; tsp < tempSpawnPoints.Count; tsp++)
                {
                    float di = Mathf.Abs(tempSpawnPoints[tsp].x - centre.x) + Mathf.Abs(tempSpawnPoints[tsp].z - centre.z);
                    if (di < d)
                    {
                        index = tsp;
                        d = di;
                    }
                }

                if (index >= 0)
                {
                    sorted.Add(tempSpawnPoints[index]);

                    tempSpawnPoints.RemoveAt(index);
                }
            }

            int pointIndex = 0;
            // Allows 1 + 2 × reserve attempts; for a reserve of 3 that is 7. A failed spawn still
            // advances pointIndex, so the next attempt uses another point.
            int count = 1+ reinforceLeaders*2;
            while (reinforceLeaders > 0 && count > 0)
            {
                count--;
                Point sp;

                // When there are fewer sorted points than leaders needed, the full spawn list is
                // cycled instead.
                if (sorted.Count >= reinforceLeaders)
                    sp = sorted[pointIndex % sorted.Count];
                else
                    sp = spawnPoints[pointIndex % spawnPoints.Length];
                
                pointIndex++;

                Enemy l = director.SpawnEnemy(leaderSpawnPool, sp, startPoint, this, true);

                if (l != null)
                {
                    if (reinforceLeaders > 0)
                    {
                        reinforceLeaders--;
                    }
                    else
                        Scoring.perMapEnemies++;

                    leaders.Add(l);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Serves both water leaders and tentacles. Either way the spawn goes into the tentacle list
    /// and counts against the tentacle reserve, not the leader ones.
    /// </summary>
    protected bool AddWaterLeader(Point spawnPoint)
    {
        Enemy l = director.SpawnEnemy(EnemySpawnType.Tentacles, spawnPoint, startPoint, this, true);

        if (l != null)
        {
            reinforceTentaclesCount--;
            tentacles.Add(l);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike AddLeader there is no map.CanUseSpawnLocation check, and true is passed to
    /// SpawnEnemy.
    /// </summary>
    protected bool AddNest(Point spawnPoint)
    {
        Enemy l = director.SpawnEnemy(leaderSpawnPool, spawnPoint, startPoint, this, true);

        if (l != null)
        {

            if (reinforceLeaders > 0)
                reinforceLeaders--;
            else
                Scoring.perMapEnemies++;

            leaders.Add(l);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Always starts from index 0, so the first usable point in the list is chosen each time.
    /// </summary>
    protected bool AddLeader()
    {
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            Point spawnPoint = spawnPoints[i % spawnPoints.Length];
            if (AddLeader(spawnPoint))
                return true;
        }

        return false;
    }

    /// <summary>
    /// A deactivated member goes back into its reserve so it can be spawned again; an enemy in
    /// neither list is ignored.
    /// </summary>
    public void EnemyDeactivates(Enemy enemy)
    {
        if (minions.Remove(enemy))
        {
            reinforcementsCount++;
        }
        else if (leaders.Remove(enemy))
        {
            reinforceLeaders++;
        }
    }

    public void TentacleDeactivates(Tentacle enemy)
    {
        if (tentacles.Remove(enemy))
        {
            reinforceTentaclesCount++;
        }
    }

    /// <summary>
    /// A death does not refund the reserve. It only removes the enemy and runs the matching death
    /// bookkeeping.
    /// </summary>
    public void RemoveEnemy(Enemy enemy)
    {
        if (minions.Remove(enemy))
        {
            MinionDeath();
        }
        else if (leaders.Remove(enemy))
        {
            LeaderDeath();
        }
    }

    public void RemoveTentacle(Tentacle enemy)
    {
        if (tentacles.Remove(enemy))
        {
            TentacleDeath();
        }
    }


    /// <summary>
    /// Collects spawn, chasm, tentacle and patrol points around the centre from the setpiece. It
    /// falls back to points built around the swarm's cell, and registers normal spawn points with
    /// the map.
    /// </summary>
    public void Setup()
    {
        if (map == null)
            map = SingletonLoader.GetMap();

        if (isSetup == false)
        {

            isSetup = true;
            if (levelSetPiece != null)
            {
                // Lists are copied into arrays only when non-empty, so an empty result leaves the
                // previous array, or null, in place.
                List<Point> temp = levelSetPiece.GetAllSpawnPositions(centre, range + 4);

                if (temp.Count > 0)
                {
                    spawnPoints = new Point[temp.Count];
                    for (int i = 0; i < temp.Count; i++)
                        spawnPoints[i] = temp[i];
                }

                List<Point> temp3 = levelSetPiece.GetAllChasmSpawnPositions(centre, range + 4);
                if (temp3.Count > 0)
                {
                    spawnPointsChasm = new Point[temp3.Count];
                    for (int i = 0; i < temp3.Count; i++)
                        spawnPointsChasm[i] = temp3[i];
                }


                List<Point> temp4 = levelSetPiece.GetAllTenticleSpawnPositions(centre, range);
                if (temp4.Count > 0)
                {
                    spawnPointsTenticle = new Point[temp4.Count];
                    for (int i = 0; i < temp4.Count; i++)
                        spawnPointsTenticle[i] = temp4[i];

                    // Random starting offset, so tentacle spawns do not always begin at the first
                    // point.
                    spawnCounterTenticles = Random.Range(0, spawnPointsTenticle.Length);
                }
                
                List<Point> temp2 = levelSetPiece.GetAllPatrolPositions(centre, range);
                
                // Without patrol markers the spawn points are copied. Without those as well, two
                // points 2 rows either side of the centre serve for patrol, and for spawning if
                // none exist.
                if (temp2.Count == 0)
                {
                    if (spawnPoints != null && spawnPoints.Length > 0)
                    {
                        patrolPoints = (Point[])spawnPoints.Clone();
                    }
                    else
                    {
                        Debug.LogWarning("Setpiece " + levelSetPiece.name + " has FAIL patrol swarm markers");
                        patrolPoints = new Point[2];
                        patrolPoints[0] = new Point(centre.row - 2, centre.collumn);
                        patrolPoints[1] = new Point(centre.row + 2, centre.collumn);

                        if (spawnPoints == null)
                        {
                            spawnPoints = new Point[2];
                            spawnPoints[0] = new Point(centre.row - 2, centre.collumn);
                            spawnPoints[1] = new Point(centre.row + 2, centre.collumn);
                        }
                    }
                }
                else
                {
                    patrolPoints = temp2.ToArray();
                }

                // Normal exit: the map learns the spawn points. The code below runs only without a
                // setpiece or without spawn points.
                if (spawnPoints != null && spawnPoints.Length > 0)
                {
                    map.AddSpawnPoints(spawnPoints);
                    return;
                }
            }
            else
            {
                Debug.LogError("How is there no setpiece??");
            }

            // Hard-coded offsets around row and collumn. These fallback points are not passed to
            // map.AddSpawnPoints.
            Debug.LogError("There were no swarm spawn points!");
            spawnPoints = new Point[31];
            spawnPoints[0] = new Point(row, collumn);
            spawnPoints[1] = new Point(row + 1, collumn);
            spawnPoints[2] = new Point(row - 1, collumn);
            spawnPoints[3] = new Point(row, collumn + 1);
            spawnPoints[4] = new Point(row, collumn - 1);
            spawnPoints[5] = new Point(row + 5, collumn);
            spawnPoints[6] = new Point(row - 6, collumn);
            spawnPoints[7] = new Point(row, collumn + 6);
            spawnPoints[8] = new Point(row, collumn - 6);
            spawnPoints[9] = new Point(row + 3, collumn);
            spawnPoints[10] = new Point(row - 3, collumn);
            spawnPoints[11] = new Point(row, collumn + 3);
            spawnPoints[12] = new Point(row, collumn - 3);
            spawnPoints[13] = new Point(row + 11, collumn);
            spawnPoints[14] = new Point(row - 11, collumn);
            spawnPoints[15] = new Point(row, collumn + 11);
            spawnPoints[16] = new Point(row, collumn - 11);
            spawnPoints[17] = new Point(row + 3, collumn - 1);
            spawnPoints[18] = new Point(row - 1, collumn - 3);
            spawnPoints[19] = new Point(row - 3, collumn - 3);
            spawnPoints[20] = new Point(row + 3, collumn + 3);
            spawnPoints[21] = new Point(row + 3, collumn - 3);
            spawnPoints[22] = new Point(row - 3, collumn + 2);
            spawnPoints[23] = new Point(row + 1, collumn + 1);
            spawnPoints[24] = new Point(row - 1, collumn - 1);
            spawnPoints[25] = new Point(row + 1, collumn - 1);
            spawnPoints[26] = new Point(row - 1, collumn + 1);
            spawnPoints[27] = new Point(row + 1, collumn + 3);
            spawnPoints[28] = new Point(row + 3, collumn + 1);
            spawnPoints[29] = new Point(row - 1, collumn + 3);
            spawnPoints[30] = new Point(row - 3, collumn + 1);
        }
    }

    /// <summary>
    /// Use may refuse; the usable is kept for the next death in that case.
    /// </summary>
    protected void UseUsableUponDeath()
    {
        bool used = useUponLeaderDeath.Use();

        if (used)
        {
            useUponLeaderDeath = null;
        }
    }

    private void MinionDeath()
    {
        // The usable fires only when no minion or leader is alive or owed.
        if (reinforceLeaders <= 0 && leaders.Count <= 0 && reinforcementsCount <= 0 && minions.Count <= 0 && useUponLeaderDeath != null)
        {
            UseUsableUponDeath();
        }

        // Every minion death spends one coin, whether or not the usable fired.
        maxCoinDeaths--;
    }

    /// <summary>
    /// The condition looks only at minions and leaders, so a tentacle death fires the usable only
    /// once those are all gone.
    /// </summary>
    private void TentacleDeath()
    {
        if (reinforceLeaders <= 0 && leaders.Count <= 0 && reinforcementsCount <= 0 && minions.Count <= 0 && useUponLeaderDeath != null)
        {
            UseUsableUponDeath();
        }
    }

    private void LeaderDeath()
    {
        // Nothing happens while leaders are still owed. Only the last leader, with an empty
        // reserve, triggers the usable, the boss flag and the panic.
        if (reinforceLeaders > 0)
        {
        }
        else if (leaders.Count == 0)
        {
            if (useUponLeaderDeath != null)
            {
                UseUsableUponDeath();

                if (isBossSwarm)
                {
                    // A boss with no leaders left stops Update from spawning more, and Attack then
                    // skips AddLeadersForced.
                    leadersCount = 0;
                }
            }

            Panic();
        }
    }

    /// <summary>
    /// Panics every live minion and optionally weakens it. With maxHealth 10, health 8 becomes 5,
    /// while health 3 stays 3.
    /// </summary>
    public void Panic()
    {
        for (int i = 0; i < minions.Count; i++)
        {
            minions[i].Panic();
        }

        if (weakenMinionsWithoutLeaders)
        {
            for (int i = 0; i < minions.Count; i++)
            {
                minions[i].health = Mathf.Min(minions[i].maxHealth / 2, minions[i].health);
            }
        }
    }

    /// <summary>
    /// Lists are created here, so Restart and every list-using method need Awake to have run first.
    /// </summary>
    void Awake()
    {
        minions = new List<Enemy>();
        leaders = new List<Enemy>();
        tentacles = new List<Enemy>();
        nestPoints = new List<Point>();

        if (bossTextCode.Length > 1)
            bossText = Language.Get(bossTextCode);
        else if (bossText.Length > 1 && isBossSwarm)
            Debug.LogError("Does not have a boss text code!");
    }

    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    public void SetEnemiesNotDeactivate()
    {
        for (int i = 0; i < minions.Count; i++)
        {
            if (minions[i] != null)
                minions[i].canDeactivateWhenOutsideView = false;
        }

        for (int i = 0; i < leaders.Count; i++)
        {
            if (leaders[i] != null)
                leaders[i].canDeactivateWhenOutsideView = false;
        }
    }

    /// <summary>
    /// Runs only while live minions are under both limits plus 5. With minionsCount 6 it spawns
    /// while fewer than 11 are alive, and then makes count attempts regardless of the limit. With
    /// an empty reserve, SpawnMinion tallies each extra spawn itself.
    /// </summary>
    public void CallMoreMinions(int count, int desiredMinions)
    {
        if (minions.Count - 5 < desiredMinions && minions.Count - 5 < minionsCount)
        {
            for (int i = 0; i < count; i++)
            {
                if (reinforcementsCount <= 0)
                {
                    int temp = reinforcementsCount;
                    SpawnMinion();

                    if (reinforcementsCount < temp)
                    {
                        Scoring.perMapEnemies += temp - reinforcementsCount;
                        reinforcementsCount = temp;

                    }
                }
                else
                    SpawnMinion();
            }
        }
    }

    /// <summary>
    /// The request is capped at leadersCount. At most count attempts are made, one per missing
    /// leader, and each SpawnLeader may fail.
    /// </summary>
    public void CallMoreLeaders(int count, int desiredLeaders)
    {
        if (desiredLeaders > leadersCount)
            desiredLeaders = leadersCount;

        if (leaders.Count < desiredLeaders)
        {
            int l = Mathf.Min(desiredLeaders - leaders.Count, count);
            for (int i = 0; i < l; i++)
            {
                SpawnLeader();
            }
        }
    }

    /// <summary>
    /// Minions are tried on chasm points first (8 tries), then on normal points (6 tries), then on
    /// the centre cell without a location check. Ground swarms instead try 8 jittered cells near
    /// normal points that need map.IsEnemyVisible, then the centre. Each spawn takes one from the
    /// reserve or is tallied as extra.
    /// </summary>
    public void SpawnMinion()
    {
        int tries = 0;
        spawnCounter++;
        if (!groundSwarm)
        {
            if (spawnPointsChasm != null && spawnPointsChasm.Length > 0)
            {
                while (tries < 8)
                {
                    if (map.CanUseChasmSpawnLocation(spawnPointsChasm[spawnCounter % spawnPointsChasm.Length]))
                    {
                        Enemy e = director.SpawnEnemy(minionSpawnPool, spawnPointsChasm[spawnCounter % spawnPointsChasm.Length], startPoint, this, true);

                        if (e != null)
                        {
                            minions.Add(e);

                            if (reinforcementsCount > 0)
                                reinforcementsCount--;
                            else
                                Scoring.perMapEnemies++;

                            if (weakenMinionsWithoutLeaders && leaders.Count == 0)
                                e.health = Mathf.Min(e.maxHealth / 2, e.health);

                            // The speed boost is 1.15 from chasm points, 1.2 from normal points
                            // and the centre, and 1.35 from jittered ground spawns.
                            if (Random.value < speederChance)
                                e.IncreaseSpeed(1.15f);

                            return;
                        }
                    }

                    tries++;
                    spawnCounter++;
                }
            }

            tries = 0;
            while (tries < 6)
            {
                if (map.CanUseSpawnLocation(spawnPoints[spawnCounter % spawnPoints.Length]))
                {
                    Enemy e = director.SpawnEnemy(minionSpawnPool, spawnPoints[spawnCounter % spawnPoints.Length], startPoint, this, false);

                    if (e != null)
                    {
                        minions.Add(e);

                        if (reinforcementsCount > 0)
                            reinforcementsCount--;
                        else
                            Scoring.perMapEnemies++;

                        if (weakenMinionsWithoutLeaders && leaders.Count == 0)
                            e.health = Mathf.Min(e.maxHealth / 2, e.health);

                        if (Random.value < speederChance)
                            e.IncreaseSpeed(1.2f);

                        return;
                    }
                }

                tries++;
                spawnCounter++;
            }

            Enemy en = director.SpawnEnemy(minionSpawnPool, new Point((int)x, (int)z), startPoint, this, false);

            if (en != null)
            {
                minions.Add(en);

                if (reinforcementsCount > 0)
                    reinforcementsCount--;
                else
                    Scoring.perMapEnemies++;

                if (weakenMinionsWithoutLeaders && leaders.Count == 0)
                    en.health = Mathf.Min(en.maxHealth / 2, en.health);

                if (Random.value < speederChance)
                    en.IncreaseSpeed(1.2f);
            }
        }
        else // Ground spawns
        {
            tries = 0;
            while (tries < 8)
            {
                Point p = spawnPoints[spawnCounter % spawnPoints.Length];

                // Random.Range with ints excludes its maximum, so each axis is offset by -2 to 2.
                Point pp = new Point(p.row + Random.Range(-2, 3), p.collumn + Random.Range(-2, 3));

                if (map.IsEnemyVisible(pp))
                {
                    Enemy e = director.SpawnEnemy(minionSpawnPool, pp, startPoint, this, true);

                    if (e != null)
                    {
                        minions.Add(e);

                        if (reinforcementsCount > 0)
                            reinforcementsCount--;
                        else
                            Scoring.perMapEnemies++;

                        if (weakenMinionsWithoutLeaders && leaders.Count == 0)
                            e.health = Mathf.Min(e.maxHealth / 2, e.health);

                        if (Random.value < speederChance)
                            e.IncreaseSpeed(1.35f);

                        return;
                    }
                }

                tries++;
                spawnCounter++;
            }

            tries = 0;

            Enemy en = director.SpawnEnemy(minionSpawnPool, new Point((int)x, (int)z), startPoint, this, false);

            if (en != null)
            {
                minions.Add(en);

                if (reinforcementsCount > 0)
                    reinforcementsCount--;
                else
                    Scoring.perMapEnemies++;

                if (weakenMinionsWithoutLeaders && leaders.Count == 0)
                    en.health = Mathf.Min(en.maxHealth / 2, en.health);

                if (Random.value < speederChance)
                    en.IncreaseSpeed(1.2f);
            }
        }
    }

    /// <summary>
    /// Walks the spawn points starting from spawnCounter. Nests start tries at -2 for two extra
    /// passes. When nothing spawns, a hidden point near the last one tried is used, outside nests
    /// and trapped rooms. After that, failures use up patience.
    /// </summary>
    private void SpawnLeader()
    {
        int tries = 0;
        if (nests)
            tries = -2;

        spawnCounter++;

        if (!requiresWater)
        {
            Point point = spawnPoints[spawnCounter % spawnPoints.Length];
            while (tries < spawnPoints.Length)
            {

                if (nests && !director.IsGreaterEnemyNearby(point))
                {
                    AddLeader(point);
                    patience = 2;
                }
                else if (map.CanUseSpawnLocation(point))
                {
                    AddLeader(point);
                    patience = 2;

                    return;
                }

                point = spawnPoints[spawnCounter % spawnPoints.Length];

                spawnCounter++;
                tries++;
            }

            if (!nests && !inTrappedRoom)
            {
                if (map.GetNearbyHiddenSpawnPoint(ref point))
                {
                    if (map.CanUseSpawnLocation(point))
                    {
                        AddLeader(point);
                        return;
                    }
                }
            }

            // Patience is used up: one leader is dropped from both the reserve and the tally, and
            // the usable is offered in case that leaves the swarm exhausted.
            if (patience < 0)
            {
                reinforceLeaders--;
                Scoring.perMapEnemies--;

                Debug.LogWarning("Could not Spawn Any leader");

                if (useUponLeaderDeath != null)
                    UseUsableUponDeath();
            }
            else
            {
                patience--;
            }
        }
        else
        {
            // Water leaders go to the first chasm tile among the tentacle points from the current
            // offset. The method returns after that attempt whether or not it spawned, and the
            // offset advances only on success.
            while (tries < spawnPointsTenticle.Length)
            {
                if (map.IsTileChasm(spawnPointsTenticle[(spawnCounterTenticles + tries) % spawnPointsTenticle.Length]))
                {
                    if(AddWaterLeader(spawnPointsTenticle[(spawnCounterTenticles + tries) % spawnPointsTenticle.Length]))
                        spawnCounterTenticles++;

                    return;
                }

                tries++;
            }
        }
    }

    /// <summary>
    /// Spawns at most one tentacle per call, on a chasm tile with no tentacles nearby. The rotation
    /// advances only on success.
    /// </summary>
    private void SpawnTentacle()
    {
        for (int i = 0; i < spawnPointsTenticle.Length; i++)
        {
            Point point = spawnPointsTenticle[(spawnCounterTenticles + i) % spawnPointsTenticle.Length];

            if (map.IsTileChasm(point))
            {
                if (!director.IsTentaclesNearby(point))
                {
                    if (AddWaterLeader(point))
                        spawnCounterTenticles++;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Square test: within 2.5 tiles of a live leader on both axes.
    /// </summary>
    protected bool IsLeaderNearby(Point point)
    {
        foreach (Enemy e in leaders)
        {
            if (Mathf.Abs(point.row - e.x) < 2.5f
                && Mathf.Abs(point.collumn - e.z) < 2.5f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Three tries on normal spawn points, then three on chasm points from a random start that are
    /// in the playable area and within range of the cell. Lurkers use their own spawn point instead
    /// of startPoint. The Length check keeps the modulo off an empty chasm array.
    /// </summary>
    private void SpawnLurker()
    {
        int tries = 0;
        spawnCounter++;
        while (tries < 3)
        {
            if (map.CanUseSpawnLocation(spawnPoints[spawnCounter % spawnPoints.Length]))
            {
                Enemy l = director.SpawnEnemy(minionSpawnPool, spawnPoints[spawnCounter % spawnPoints.Length], spawnPoints[spawnCounter % spawnPoints.Length], this, false);

                if (l != null)
                {
                    minions.Add(l);
                    reinforcementsCount--;
                    l.Lurk();

                    return;
                }
            }

            spawnCounter++;
            tries++;
        }

        tries = 0;

        int rand = Random.Range(0, spawnPointsChasm.Length);

        while (tries < 3 && spawnPointsChasm.Length > 0)
        {
            Point p = spawnPointsChasm[rand % spawnPointsChasm.Length];

            if (map.IsEnemyInPlayableArea(p.row, p.collumn) && Mathf.Abs(p.row - row) <= range && Mathf.Abs(p.collumn - collumn) < range)
            {
                Enemy l = director.SpawnEnemy(minionSpawnPool, p, p, this, true);

                if (l != null)
                {
                    minions.Add(l);
                    reinforcementsCount--;
                    l.Lurk();

                    return;
                }
            }

            rand++;
            tries++;
        }
    }

    /// <summary>
    /// Back to idle. Update then watches the hero again, to lurk when canLurk is set or to attack
    /// otherwise.
    /// </summary>
    protected void DoNothing()
    {
        retreating = false;
        swarming = false;
        lurking = false;
    }

    /// <summary>
    /// Tentacles retreat too, but Attack cancels the retreat only for minions and leaders.
    /// </summary>
    protected void Retreat()
    {
        for (int i = 0; i < minions.Count; i++)
        {
            minions[i].Retreat();
        }

        for (int i = 0; i < leaders.Count; i++)
        {
            leaders[i].Retreat();
        } 

        for (int i = 0; i < tentacles.Count; i++)
        {
            tentacles[i].Retreat();
        }

        retreating = true;
        swarming = false;
        lurking = false;
    }

    /// <summary>
    /// Freezes Update. It also counts as a trapped room, which stops SpawnLeader's hidden-point
    /// fallback.
    /// </summary>
    public void WatchStatue()
    {
        watchingStatue = true;
        inTrappedRoom = true;
    }

    /// <summary>
    /// Every reserve is written off, both the counts and the tally. The behaviour flags are left as
    /// they were, so Update resumes the state it had before.
    /// </summary>
    public void StopWatchingStatue()
    {
        if (reinforceLeaders > 0)
        {
            Scoring.perMapEnemies -= reinforceLeaders;
            reinforceLeaders = 0;
        }

        if (reinforcementsCount > 0)
        {
            Scoring.perMapEnemies -= reinforcementsCount;
            reinforcementsCount = 0;
        }

        if (reinforceTentaclesCount > 0)
        {
            Scoring.perMapEnemies -= reinforceTentaclesCount;
            reinforceTentaclesCount = 0;
        }

        watchingStatue = false;
    }

    public void Attack()
    {
        // Runs only on the change into swarming; calling it while already swarming does nothing.
        if (!swarming)
        {
            if (lurking)
            {
                // Lurkers give up hiding once the attack starts, and the hero is registered as
                // seen.
                Scoring.RegisterSeenByEnemy();

                for (int i = 0; i < minions.Count; i++)
                {
                    minions[i].CancelLurk();
                }
            }

            for (int i = 0; i < minions.Count; i++)
            {
                minions[i].CancelRetreat();
            }

            for (int i = 0; i < leaders.Count; i++)
            {
                leaders[i].CancelRetreat();
            }

            retreating = false;
            swarming = true;
            lurking = false;

            if (isBossSwarm)
            {
                if (leadersCount > 0)
                {
                    director.ActivateBosses();

                    // The first leader placed becomes the speaker. If none could be placed,
                    // leadersCount is zeroed so no more are attempted.
                    AddLeadersForced();

                    if (leaders.Count > 0)
                    {
                        leaders[0].isSpeaker = true;
                    }
                    else
                    {
                        leadersCount = 0;

                    }
                }
                else
                {
                    Debug.LogError("No Leaders in Boss Swarm... will fail");
                }
            }
            else
            {
                // Up to 3 × reserve AddLeader attempts, stopping once live leaders reach
                // leadersCount.
                int count = reinforceLeaders * 3;
                while (leaders.Count < leadersCount && reinforceLeaders > 0 && count > 0)
                {
                    AddLeader();
                    count--;
                }
            }
        }
    }

    public void Lurk()
    {
        retreating = false;
        swarming = false;
        lurking = true;
    }



    /// <summary>
    /// Passes the position to every live minion.
    /// </summary>
    public void AlertLurkers(float x, float z)
    {
        for (int i = 0; i < minions.Count; i++)
        {
            minions[i].AlertLurker(x, z);
        }
    }

    /// <summary>
    /// Extra minion outside the reserve: always tallied, and allowed only below minionsCount +
    /// extraMinions live.
    /// </summary>
    public bool ResurrectMinion(Point point, int extraMinions)
    {
        if (minions.Count < minionsCount + extraMinions)
        {

            Enemy e = director.SpawnEnemy(minionSpawnPool, point, startPoint, this, true);

            if (e != null)
            {
                minions.Add(e);
                Scoring.perMapEnemies++;

                return true;
            }
        }

        return false;
    }

    public void SpewMinion(float x, float z, float y, float xI, float yI, float zI)
    {
        // The cell is truncated for spawning, then the exact coordinates are kept on the point.
        // Spew takes the height as its second argument.
        Point point = new Point((int)x, (int)z);

        point.x = x;
        point.z = z;

        Enemy e = director.SpawnEnemy(minionSpawnPool, point, startPoint, this, true);

        if (e != null)
        {
            minions.Add(e);

            if (reinforcementsCount > 0)
                reinforcementsCount--;
            else
                Scoring.perMapEnemies++;

            e.Spew(x, y, z, xI, yI, zI);

            return;
        }
    }

    /// <summary>
    /// Spawned on the given cell with a random direction. It takes one from the reserve or is
    /// tallied.
    /// </summary>
    public void BirthMinion(Point point, float ySpeed)
    {
        Enemy e = director.SpawnEnemy(minionSpawnPool, point, startPoint, this, true);

        if (e != null)
        {
            minions.Add(e);

            if (reinforcementsCount > 0)
                reinforcementsCount--;
            else
                Scoring.perMapEnemies++;

            e.Birth(ySpeed, point, Direction.Random);

            return;
        }
    }

    /// <summary>
    /// Spreads count minions over directions 1 to 8 from a random start. With count 2, mul is 4 and
    /// side 0, so they get 1 and 5. With 3, mul is 2.8, giving (int)1, 3.8 and 6.6, which is 1, 3
    /// and 6. A count of 1 keeps mul 2.
    /// </summary>
    public void PopWithMinions(Point point, float ySpeed, int count)
    {
        int side = Random.Range(0, 9);

        float mul = 2;
        if (count == 2)
            mul = 4;
        else if (count == 3)
            mul = 2.8f;
        else if (count == 4)
            mul = 2f;
        else if (count == 5)
            mul = 1.5f;
        else if (count == 6)
            mul = 1.2f;
        else if (count > 6)
            mul = 1f;

        for (int i = 0; i < count; i++)
        {

            Enemy e = director.SpawnEnemy(minionSpawnPool, point, startPoint, this, true);

            if (e != null)
            {
                minions.Add(e);

                if (reinforcementsCount > 0)
                    reinforcementsCount--;
                else
                    Scoring.perMapEnemies++;

                // Launch speed varies between 0.9 and 1.1 times ySpeed.
                e.PopOut(ySpeed * 0.9f + ySpeed * Random.value * 0.2f, point, (Direction)((int)(1 + (side + mul * i) % 8)));
            }
        }
    }

    /// <summary>
    /// Uses the same direction spread as PopWithMinions, and sets every minion alight for 5 with
    /// the given explode flag.
    /// </summary>
    public void BirthMinionsOnFire(Point point, float ySpeed, int count, bool explodeOnDeath)
    {
        int side = Random.Range(0, 9);

        float mul = 2;
        if (count == 2)
            mul = 4;
        else if (count == 3)
            mul = 2.8f;
        else if (count == 4)
            mul = 2f;
        else if (count == 5)
            mul = 1.5f;
        else if (count == 6)
            mul = 1.2f;
        else if (count > 6)
            mul = 1f;

        for (int i = 0; i < count; i++)
        {
            Enemy e = director.SpawnEnemy(minionSpawnPool, point, startPoint, this, true);

            if (e != null)
            {
                minions.Add(e);

                if (reinforcementsCount > 0)
                    reinforcementsCount--;
                else
                    Scoring.perMapEnemies++;

                e.Birth(ySpeed, point, (Direction)((int)(1 + (side + mul * i) % 8)));
                e.CatchFire(5, explodeOnDeath);
            }
        }
    }

    /// <summary>
    /// Allows 5 minions beyond minionsCount.
    /// </summary>
    public bool HasRoomForMinions()
    {
        if (minionsCount + 5 > minions.Count)
            return true;

        return false;
    }

    public bool HasRoomForMinions(int extraMinions)
    {
        if (minionsCount + extraMinions > minions.Count)
            return true;

        return false;
    }

    public bool HasRoomForLeaders(int extraLeaders)
    {
        if (leadersCount + extraLeaders > leaders.Count)
            return true;

        return false;
    }

    /// <summary>
    /// Picks a random spawn point whose Manhattan distance from (x, z) is strictly between the two
    /// ranges, or returns the centre if none fits.
    /// </summary>
    public Point GetRandomSpawnPoint(float x, float z, float minRange, float maxRange)
    {
        List<Point> goodSpawnPoints = new List<Point>();

        for (int i = 0; i < spawnPoints.Length; i++)
        {
            float nx = spawnPoints[i].row - x;
            float nz = spawnPoints[i].collumn - z;

            float dist = Mathf.Abs(nx) + Mathf.Abs(nz);

            if (dist > minRange && dist < maxRange)
            {
                goodSpawnPoints.Add(spawnPoints[i]);
            }
        }

        if (goodSpawnPoints.Count > 0)
        {
            return goodSpawnPoints[Random.Range(0, goodSpawnPoints.Count)];
        }

        return centre;
    }

    /// <summary>
    /// State machine, checked in priority order: statue, swarming, retreating, lurking, idle with
    /// lurking allowed, idle.
    /// </summary>
    void Update()
    {
        t = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);

        if (watchingStatue)
        {

        }
        else if (swarming)
        {
            if (reinforcementsCount > 0)
            {
                // The timer runs only while a reserve remains. Subtracting the rate keeps the
                // remainder. A tick where the live cap is full is used up without a spawn.
                minionReinforceCounter += t;
                if (minionReinforceCounter > minionReinforceRate)
                {
                    minionReinforceCounter -= minionReinforceRate;

                    if (reinforcementsCount > 0 && minions.Count < minionsCount)
                        SpawnMinion();
                }
            }

            if (reinforceLeaders > 0)
            {
                leaderReinforceCounter += t;
                if (leaderReinforceCounter > leaderReinforceRate)
                {
                    leaderReinforceCounter -= leaderReinforceRate;
                    if (leaders.Count < leadersCount && reinforceLeaders > 0)
                    {
                        SpawnLeader();
                    }
                }
            }

            if (reinforceTentaclesCount > 0)
            {
                tentacleReinforceCounter += t;
                if (tentacleReinforceCounter > tentacleReinforceRate)
                {
                    tentacleReinforceCounter -= tentacleReinforceRate;
                    if (tentacles.Count < tentaclesCount)
                    {
                        SpawnTentacle();
                    }
                }
            }

            thinkCounter -= t;

            if (thinkCounter < 0)
            {
                thinkCounter = thinkRate;

                // Checked every thinkRate seconds. After a retreat the next check waits 5 to 9
                // seconds.
                if (Mathf.Abs((int)hero.x - centre.row) > (int)(range * retreatRangeMultiplier + 10) ||
                    Mathf.Abs((int)hero.z - centre.collumn) > (int)(range * retreatRangeMultiplier + 5))
                {
                    Retreat();
                    thinkCounter = 5.0f + Random.value * 4.0f;
                }
            }
        }
        else if (retreating)
        {
            thinkCounter -= t;

            if (thinkCounter < 0)
            {
                thinkCounter = thinkRate;

                // A retreating swarm attacks again once the hero is within (int)(range * 0.7) on
                // both axes, 11 for range 16. Beyond 25 on either axis it gives up and goes idle.
                if (Mathf.Abs((int)hero.x - centre.row) < (int)(range * 0.7f) &&
                    Mathf.Abs((int)hero.z - centre.collumn) < (int)(range * 0.7f))
                {
                    Attack();
                }
                else if (Mathf.Abs((int)hero.x - centre.row) > (int)(range * 1.6f) ||
                    Mathf.Abs((int)hero.z - centre.collumn) > (int)(range * 1.6f))
                {
                    DoNothing();
                }
            }
        }
        else if (lurking)
        {
            lurkingCounter += Mathf.Clamp(t, 0, 0.0667f);

            if (lurkingCounter > lurkingRate)
            {
                lurkingCounter -= lurkingRate;
                // Lurkers are spawned only while fewer than 3 minions are alive.
                if (minions.Count < 3 && reinforcementsCount > 0)
                {
                    SpawnLurker();
                }
            }
        }
        else if (canLurk)
        {
            thinkCounter -= t;

            if (thinkCounter < 0)
            {
                thinkCounter = thinkRate;

                // Starts lurking when the hero is within (int)(range * 1.1) on both axes, 17 for
                // range 16.
                if (Mathf.Abs((int)hero.x - centre.row) < (int)(range * 1.1f) &&
                    Mathf.Abs((int)hero.z - centre.collumn) < (int)(range * 1.1f))
                {
                    Lurk();
                }
            }
        }
        else
        {
            thinkCounter -= t;

            if (thinkCounter < 0)
            {
                // Without lurking the swarm checks every 0.44 s and attacks within range on both
                // axes.
                thinkCounter = thinkRate * 0.22f;

                if (Mathf.Abs((int)hero.x - centre.row) < (int)(range * 1f) &&
                    Mathf.Abs((int)hero.z - centre.collumn) < (int)(range * 1f))
                {
                    Attack();
                }
            }
        }
    }

    /// <summary>
    /// Kills every live tracked member by zeroing its health and calling Death. Members already at
    /// 0 health are skipped.
    /// </summary>
    public void KillAll()
    {
        if (minions != null)
        {
            for (int i = 0; i < minions.Count; i++)
            {
                if (minions[i].health > 0)
                {
                    minions[i].health = 0;

                    minions[i].Death();
                }
            }
        }

        if (leaders != null)
        {
            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i].health > 0)
                {
                    leaders[i].health = 0;

                    leaders[i].Death();
                }
            }
        }

        if (tentacles != null)
        {
            for (int i = 0; i < tentacles.Count; i++)
            {
                if (tentacles[i].health > 0)
                {
                    tentacles[i].health = 0;

                    tentacles[i].Death();
                }
            }
        }
    }

    /// <summary>
    /// Drops every reference held by the swarm. Afterwards only methods that null-check the lists,
    /// such as KillAll, can be called.
    /// </summary>
    public void DestroySelf()
    {
        map = null;
        levelSetPiece = null;

        if (minions != null)
        {
            for (int i = 0; i < minions.Count; i++)
            {
                if (minions[i] != null)
                    minions[i] = null;
            }

            minions.Clear();
            minions = null;
        }

        if (leaders != null)
        {
            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i] != null)
                    leaders[i] = null;
            }

            leaders.Clear();
            leaders = null;
        }

        if (tentacles != null)
        {
            for (int i = 0; i < tentacles.Count; i++)
            {
                if (tentacles[i] != null)
                    tentacles[i] = null;
            }

            tentacles.Clear();
            tentacles = null;
        }

        minionPrefab = null;
        leaderPrefab = null;
        director = null;

        hero = null;
    }

    /// <summary>
    /// Live tracked members only; reserves are not counted.
    /// </summary>
    public int GetMinionsCount()
    {
        return minions.Count;
    }

    public int GetLeadersCount()
    {
        return leaders.Count;
    }
}
