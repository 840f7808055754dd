using UnityEngine;

// Represents a tile on the map that is either a wall or open and walkable.
public class Tile
{
    // Is this cube walkable or not?
    public bool walkable = false;

    // Is this cube a wall or not?
    public bool wall = true;

    // Is this cube ground or not? If neither wall nor ground it is PIT!
    public bool ground = true;

    // trigger associated with this thing
    public Trigger trigger = null;

    // can use something on this tile
    public bool usable = false;

    public UsableObject usableObject = null;

    /// <summary>
    /// Built by AddTrigger one slot at a time and set back to null by ClearTriggers; hasTrigger
    /// tells whether it holds any.
    /// </summary>
    public Trigger[] triggers;

    public bool hasTrigger = false;

    public int roomId = -1;

    public bool water;

    // Flag signifying a spot on the ground is occupied (such as an enemy, building, resource node).
    public bool occupied;

    // Default tile is a wall and empty with no trigger and is not walkable.
    public Tile()
    {
        trigger = null;
        usable = false;
        usableObject = null;
        walkable = false;
        wall = true;
        // Unlike the field default of true, this sets ground to false, so a default tile is a wall
        // and not ground.
        ground = false;
        hasTrigger = false;
        triggers = null;
        water = false;
        // Walls count as occupied; the other constructors set occupied to !wall.
        occupied = true;
    }

    public Tile(bool walkable1, bool wall1, bool ground1)
    {
        trigger = null;
        usableObject = null;
        walkable = walkable1;
        wall = wall1;
        ground = ground1;
        usable = false;
        water = false;
        occupied = !wall;
    }

    public Tile(bool walkable1, bool wall1, bool ground1, int roomId1)
    {
        trigger = null;
        usableObject = null;
        walkable = walkable1;
        wall = wall1;
        ground = ground1;
        roomId = roomId1;
        usable = false;
        water = false;
        occupied = !wall;
    }

    public void MakeGround()
    {
        walkable = true;
        wall = false;
        ground = true;
        usable = false;
        usableObject = null;
        water = false;
        occupied = false;
    }

    public void MakeWall()
    {
        walkable = false;
        wall = true;
        ground = false;
        usable = false;
        usableObject = null;
        water = false;
        occupied = true;
    }

    public void MakePit()
    {
        walkable = false;
        wall = false;
        ground = false;
        usable = false;
        usableObject = null;
        // Water is not cleared here, so a water tile turned into a pit keeps water set to true.
        occupied = false;
    }

    public void MakeWater()
    {
        walkable = false;
        wall = false;
        ground = false;
        usable = false;
        usableObject = null;
        water = true;
        occupied = false;
    }

    // is it open?
    public bool IsOpen()
    {
        // A tile holding a usable object is not open, even when it is walkable.
        return walkable && !usable;
    }

    public void SetTrigger(Trigger trigger1)
    {
        trigger = trigger1;
    }

    public void SetRoomId(int roomId1)
    {
        roomId = roomId1;
    }

    public void UseUsableObject()
    {
        // The tile keeps its usable object if Use returns false, so it can be tried again.
        if (usableObject != null && usableObject.Use())
        {
            usable = false;
            usableObject = null;
        }
    }

    public void ClearTriggers()
    {
        hasTrigger = false;
        triggers = null;
    }

    public void AddTrigger(Trigger trigger)
    {
        hasTrigger = true;
        if (triggers == null)
        {
            triggers = new Trigger[1];
            triggers[0] = trigger;
        }
        else
        {
            for (int i = 0; i < triggers.Length; i++)
            {
                // Casting to object compares references, so any overloaded equality on Trigger is
                // ignored.
                if ((object)triggers[i] == (object)trigger) // already added, dont add
                {
                    return;
                }
            }

            // The array grows by exactly one each time, so adding n triggers copies O(n²) elements
            // in all.
            Trigger[] newTrigs = new Trigger[triggers.Length + 1];
            for (int i = 0; i < triggers.Length; i++)
            {
                newTrigs[i] = triggers[i];
            }
            triggers = newTrigs;
            triggers[triggers.Length - 1] = trigger;
        }
    }

    public void DestroySelf()
    {
        if (triggers != null)
        {
            for (int i = 0; i < triggers.Length; i++)
            {
                if (triggers[i] != null)
                {
                    triggers[i].DestroySelf();
                    triggers[i] = null;
                }
            }
        }
        if (trigger != null)
        {
            trigger.DestroySelf();
        }
        trigger = null;
        usableObject = null;
    }

    /* Called when outputted to a string. */
    public override string ToString()
    {
        // Wall is checked first, so a wall that has a trigger or usable object still reports as a
        // wall.
        if (wall)
        {
            return "Tile Wall";
        }
        if (water)
        {
            return "Tile Water";
        }
        else if (usable)
        {
            return "Tile Usable";
        }
        else if (trigger != null)
        {
            return "Tile Has Trigger";
        }
        else if (ground)
        {
            return "Tile Open Ground";
        }
        return "Tile Open Something";
    }
}
