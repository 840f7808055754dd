using UnityEngine;

/* Represents an boulder trap type. */
[AddComponentMenu("Level Generation/Boulder Trap")]
public class BoulderTrap : TriggerMakerController
{
    // boulder trap mechanism: a trigger that can have a cutscene associated with it
    //  that spawns a massive boulder to roll in a direction and eventually stop
    // can also be damaged by the boulder


    public Transform tiggerObject; // the small rock that causes the boulder to spawn

    /// <summary>
    /// Set on trigger and cleared only by Reset, so the callback does nothing until then, even
    /// after the boulder has stopped.
    /// </summary>
    protected bool used; // prevents a re-trigger or new trigger to occur while rolling

    protected bool stopped; // did it roll and then stop (which activates different behavior)

    protected float counter; // continuous counter

    protected float xI; // since i dont use rigidbody, we can record the x-intertia
    protected float zI; // since i dont use rigidbody, we can record the z-intertia
    protected float yI; // since i dont use rigidbody, we can record the y-intertia

    /// <summary>
    /// Recomputed each frame from xI and zI so the wall check can shorten this frame's step without
    /// changing the stored speed.
    /// </summary>
    protected float xIT; // x-intertia for this time step (xI * t where t= delta time)
    protected float zIT; // z-intertia for this times tep (zI * t where t= delta time)

    protected float x; // actually position of the boulder x
    protected float y; // actually position of the boulder y
    protected float z; // actually position of the boulder z

    protected SceneController sceneController; // cutsceneController
    protected EffectsController effectrsController; // effect controller

    public bool doCutscene; // play a cutscene when triggered
    public float cutsceneLength = 2.5f; // length of the cutscene
    public float yHeight = 0.8f; // height of the boulder so it fits inside the terrain and is touchable

    public BoulderSound sound; // sound effects for the boulder
    protected AudioSource rollSound; // rolling sound
    protected Vector3 startPos; // to reset xzy position of the boulder trap mecahnisnm
    protected Vector3 triggerStartPos; // to reset position of the boulder piece that is stationary

    protected float delay = 1.0f; // how long it takes to delay before the boulder rolls after the cutscene
    public UsableObject useObjectWhenNear; // when the boulder trap is near an object to use, mark it used
    protected float useCounter;
    protected bool usedObject;

    protected float radius = 3.12f; // radius of the boulder

    protected Map map; // map singleton
    protected Sound soundScript; // sound singleton

    /* Called on game init. */
    protected void Awake()
    {
        // register this boulder with the map
        map = SingletonLoader.GetMap();
        // Registered in Awake rather than Start so the map knows the boulder before any Start
        // runs.
        map.RegisterBoulder(this);

        soundScript = SingletonLoader.GetSound();
    }

    /* Called on game init. */
    protected override void Start()
    {
        usedObject = false;
        renderer.enabled = false;
        // Tile coordinates come from truncating world position, so one world unit is one tile; for
        // example x = 12.9 gives row 12.
        int r1 = (int)tiggerObject.position.x;
        int c1 = (int)tiggerObject.position.z;
        map = SingletonLoader.GetMap();
        if (map != null)
        {
            // Cleared before adding because Reset calls Start again; Tile.AddTrigger also skips a
            // callback it already holds.
            map.ClearTrigger(r1, c1, triggerRows, triggerCollumns);
            map.AddTrigger(r1, c1, new TriggerCallback(this), triggerRows, triggerCollumns);
        }
        startPos = transform.position;
        triggerStartPos = tiggerObject.position;

        x = transform.position.x;
        z = transform.position.z;
        // Start places the boulder 6 above rest height and CallBack 5 above, so both drop it in
        // from above.
        y = yHeight + 6;

        // Update stays off until the trigger fires.
        enabled = false;

        sceneController = SingletonLoader.GetSceneController();
        effectrsController = SingletonLoader.GetEffectsController();
        // Reset calls Start again, so the audio source is only added once.
        if (rollSound == null)
        {
            rollSound = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            rollSound.volume = Sound.volumeEffects;
            rollSound.rolloffMode = AudioRolloffMode.Linear;
            rollSound.maxDistance = 10000;
            rollSound.loop = true;
        }
        rollSound.Stop();
        used = false;
    }

    /* Resets the trap to its initial state. */
    public override void Reset()
    {
        int r2 = (int)tiggerObject.position.x;
        int c2 = (int)tiggerObject.position.z;
        transform.position = startPos;
        tiggerObject.position = triggerStartPos;
        // The walled square is ceil(2 * 3.12) = 7 tiles wide, offsets -3 to +3, matching the
        // square Stop makes.
        int mapWidth = (int)Mathf.Ceil(radius * 2);
        // The walls are only undone if the boulder rolled and stopped; they are cleared around
        // the trigger object's position, the same centre Stop uses.
        if (used && stopped)
        {
            for (int r = -(mapWidth / 2); r < -(mapWidth / 2) + mapWidth; r++)
            {
                for (int c = -(mapWidth / 2); c < -(mapWidth / 2) + mapWidth; c++)
                {
                    map.MakeTileGround(r2 + r, c2 + c);
                }
            }
        }
        xI = 0;
        zI = 0;
        doCutscene = false;
        used = false;
        // Start is run again to re-register the trigger and put the trap back in its disabled
        // state.
        Start();
    }

    /* Called when triggered. */
    public override bool CallBack()
    {
        if (!used)
        {
            int r3 = (int)transform.position.x;
            int c3 = (int)transform.position.z;

            renderer.enabled = true;
            gameObject.active = true;

            x = transform.position.x;
            z = transform.position.z;
            y = yHeight + 5;
            yI = 12.0f;
            enabled = true;
            used = true;
            stopped = false;

            if (doCutscene && sceneController != null)
            {
                // This overwrites the inspector value, so every cutscene lasts 3.5 seconds with
                // 1.75 passed as the second argument.
                cutsceneLength = 3.5f;
                float cutsceneTime = cutsceneLength / 2.0f;
                sceneController.StartCutscene(cutsceneLength, cutsceneTime, transform);
            }
            else
            {
                Debug.LogError("Cannot go to cutscene");
            }
            bool ret = false;
            // With xI and zI at 0 after Reset, directions are tried in the order +x, -x, +z, -z.
            ret = BounceOffOfWalls(r3, c3);

            if (ret)
            {
                soundScript.PlaySoundEffect(sound.release, 1.0f);
                rollSound.clip = sound.rollLoop;
                rollSound.Play();
            }
            else
            {
                // With no open direction the boulder is hidden at once, but used stays true, so
                // the trap cannot fire again before Reset.
                gameObject.active = false;
            }

            tiggerObject.transform.localPosition = new Vector3(0, 0, 0); // remove boulder trap switch

            renderer.enabled = true;
        }
        return true;
    }

    /* Picks a new direction of motion along open ground away from walls. */
    protected bool BounceOffOfWalls(int row, int col)
    {
        // A direction is open only if tiles 2, 4 and 7 away on that axis are all ground. The sign
        // check stops a turn back toward the side it came from.
        if (xI >= 0 && map.IsTileGround(row + 7, col) && map.IsTileGround(row + 4, col) && map.IsTileGround(row + 2, col))
        {
            xI = 4.0f;
            zI = 0;
            // Each new direction also gives a small upward push, which makes the bounce.
            yI = 5.0f;
            return true;
        }
        else if (xI <= 0 && map.IsTileGround(row - 7, col) && map.IsTileGround(row - 4, col) && map.IsTileGround(row - 2, col))
        {
            xI = -4.0f;
            zI = 0;
            yI = 5.0f;
            return true;
        }
        else if (zI >= 0 && map.IsTileGround(row, col + 7) && map.IsTileGround(row, col + 4) && map.IsTileGround(row, col + 2))
        {
            xI = 0;
            zI = 4.0f;
            yI = 5.0f;
            return true;
        }
        else if (zI <= 0 && map.IsTileGround(row, col - 7) && map.IsTileGround(row, col - 4) && map.IsTileGround(row, col - 2))
        {
            xI = 0;
            zI = -4.0f;
            yI = 5.0f;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walls off a 7 by 7 square around the trigger's tile, then kills inside a reach one unit
    /// larger than the rolling reach.
    /// </summary>
    protected virtual void Stop()
    {
        stopped = true;
        rollSound.Stop();
        // The square centres on the trigger object, which CallBack moved to the boulder's local
        // origin.
        int r = (int)tiggerObject.position.x;
        int c = (int)tiggerObject.position.z;
        int tileWidth = (int)Mathf.Ceil(radius * 2);
        for (int i = -(tileWidth / 2); i < -(tileWidth / 2) + tileWidth; i++)
        {
            for (int j = -(tileWidth / 2); j < -(tileWidth / 2) + tileWidth; j++)
            {
                map.MakeTileWall(r + i, c + j);
            }
        }
        map.Kill(x, z, (float)radius + 1, true, true);
    }

    /* Called every frame. */
    protected override void Update()
    {
        if (used && !stopped && !SceneController.isPaused)
        {
            // Clamped to about one 30 fps frame so a long frame cannot push the boulder through a
            // wall.
            t = Mathf.Clamp(Time.deltaTime, 0f, 0.0334f);
            xIT = xI * t;
            zIT = zI * t;

            bool redirected = false;

            // bounce off walls and keep moving the same speed
            if (map.ConstrainVelocityToWallsOnly(ref xIT, ref zIT, x, z, radius, ref redirected))
            {
                // shake the screen
                map.ShakeX(xI * 2, 12.0f);
                map.ShakeY(zI * 2, 12.0f);
                // bounce off wall
                x += xIT;
                z += zIT;

                // pick a new direction
                if (!BounceOffOfWalls((int)x, (int)z))
                {
                    // well that did not work, stop
                    Stop(); // stop in the thing
                }
                soundScript.PlaySoundExplosion(sound.hitTerrain, 0.7f);
            }
            else
            {
                x += xIT;
                z += zIT;
            }

            if (y > yHeight)
            {
                // Gravity is 60 units per second squared. Falling with yI = 12, a hit below -12
                // bounces back up at 60% speed; slower hits rest on the ground.
                yI -= ((60) * t);
                y += yI * t;
                if (y <= yHeight) // hit the ground
                {
                    if (yI < -12)
                    {
                        yI *= -.6f; // bounce
                        y = yHeight + yI * t;
                    }
                    else
                    {
                        y = yHeight; // rest on ground
                        yI = 0; // rest on ground
                    }
                    soundScript.PlaySoundExplosion(sound.hitTerrain, 0.5f);
                    map.ShakeY(5, 12.0f);
                }
            }

            transform.position = new Vector3(x, y, z);
            // The spin axis is at right angles to the travel direction, so the boulder looks as if
            // it rolls.
            transform.Rotate(zI * 33 * t, 0, -xI * 33 * t);

            if (map.Kill(x, z, (float)radius, true, true))
            {
                // can be used to attack and kill enemies
                soundScript.PlaySoundExplosion(sound.squashes, 0.7f);
            }

            if (!usedObject)
            {
                useCounter += t;
                // The distance check runs about six times a second, and any leftover time carries
                // over to the next check.
                if (useCounter > .167f)
                {
                    useCounter -= .167f;

                    if (useObjectWhenNear != null)
                    {
                        float dX = useObjectWhenNear.x - x;
                        float dZ = useObjectWhenNear.z - z;
                        // This is a 32 by 32 square around the object, not a circle. The object is
                        // only used once until Start clears usedObject.
                        if (Mathf.Abs(dX) < 16 && Mathf.Abs(dZ) < 16)
                        {
                            usedObject = true;
                            useObjectWhenNear.Use();
                        }
                    }
                }
            }
        }
    }
}
