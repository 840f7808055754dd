/*
 * Picks tile-segment prefabs for one grid cell and assembles a game object from them.
 * GetApropriateSegment routes by LevelType to a per-level builder. The builder first chooses a
 * centre prefab from the cell's centre tile. For a Walkable, Water or Chasm centre it then chooses
 * up to four edge prefabs whose recorded neighbour tiles agree with the cell's neighbours, and
 * grafts copies of them under a copy of the centre. Every matcher fills and reads the single
 * scratch list appropriateSegments, which only the public entry point creates, so that call must
 * come first. The AddSegment methods grow the prefab arrays, and GetCenterSegmentVariation maps a
 * mesh back to an index in a centre array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds fifteen public prefab arrays, one for each pairing of level type (Crypt, Tundra, Dungeon)
/// with part (centre, top, bottom, left, right). Being public, they are serialized by Unity and
/// editable in the inspector. The matchers only ever read these arrays and hand back references
/// into them; copies are made with Instantiate by the per-level builders.
/// </summary>
[AddComponentMenu("Level Generation/Level Segment Manager")]
public class LevelSegmentManager : MonoBehaviour
{
    //List of Possible level segments to be generated according to previously calculated variations
    //Level Segments for the Crypt
    public LevelSegment[] cryptSegmentsCentre;
    /// <summary>
    /// In every centre array, a Wall, Water or Chasm centre takes the first entry whose centreTile
    /// matches. A Walkable centre gathers all Walkable entries and picks among them by variation.
    /// When nothing matches, element 0 is returned, so index 0 must hold a usable prefab and the
    /// array must not be empty.
    /// </summary>
    public LevelSegment[] tundraSegmentsCentre;
    /// <summary>
    /// Dungeon centre entries are filtered further by their own neighbour tiles when the centre is
    /// Walkable; see GetApropriateDungeonSegmentCentre.
    /// </summary>
    public LevelSegment[] dungeonSegmentsCentre; 

    /// <summary>
    /// Edge prefabs for the crypt. Each entry is matched on its centreTile and on the five
    /// neighbour tiles facing its side. Null entries are skipped by the matchers and dropped
    /// whenever an AddSegment method rebuilds the array.
    /// </summary>
    public LevelSegment[] cryptSegmentsTop;
    public LevelSegment[] cryptSegmentsBottom;
    public LevelSegment[] cryptSegmentsLeft;
    public LevelSegment[] cryptSegmentsRight;

    /// <summary>
    /// Tundra edge arrays, passed by ref to the shared GetApropriateSegment* matchers, which read
    /// them but never reassign them.
    /// </summary>
    public LevelSegment[] tundraSegmentsTop;
    public LevelSegment[] tundraSegmentsBottom;
    public LevelSegment[] tundraSegmentsLeft;
    public LevelSegment[] tundraSegmentsRight;

    /// <summary>
    /// Dungeon edge arrays, used through the same shared matchers, but only consulted for a given
    /// side when the dungeon builder's water rule allows it.
    /// </summary>
    public LevelSegment[] dungeonSegmentsTop;
    public LevelSegment[] dungeonSegmentsBottom;
    public LevelSegment[] dungeonSegmentsLeft;
    public LevelSegment[] dungeonSegmentsRight;

    /// <summary>
    /// Scratch list of candidates that every matcher clears at its start and refills. It is only a
    /// working buffer: each matcher returns a reference to a prefab from its array, so a later
    /// Clear does not affect a result already returned. It stays null until GetApropriateSegment
    /// runs.
    /// </summary>
    private List<LevelSegment> appropriateSegments;

    //Function will create/find and instantiate the appropriate segment according to variations calculated by TileGrid
    public LevelSegment GetApropriateSegment(LevelType type,bool random,int variationCentre,int variationUpper,int variationLower,int variationLeft,int variationRight,TileProperty upperLeft,TileProperty upper,TileProperty upperRight,
                                             TileProperty right,TileProperty centre,TileProperty left,TileProperty lowerLeft,TileProperty lower,TileProperty lowerRight)
    {
        // Created lazily here because the private matchers call Clear on it without a null check;
        // reaching them by any other route before this line has run would throw.
        if (appropriateSegments == null)
        {
            appropriateSegments = new List<LevelSegment>();
        }

        // Dispatches on level type; the three builders take the same arguments in the same order,
        // and the random flag is not passed on to any of them.
        if(type == LevelType.Crypt)
        {
            return GetApropriateCryptSegment(variationCentre,variationUpper,variationLower,variationLeft,variationRight,upperLeft,upper,upperRight,right,centre,left,lowerLeft,lower,lowerRight);
        }
        else if(type == LevelType.Tundra)
        {
            return GetApropriateTundraSegment(variationCentre,variationUpper,variationLower,variationLeft,variationRight,upperLeft,upper,upperRight,right,centre,left,lowerLeft,lower,lowerRight);
        }
        else if (type == LevelType.Dungeon)
        {
            return GetApropriateDungeonSegment(variationCentre, variationUpper, variationLower, variationLeft, variationRight, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
        }
            
        // Reached only for a LevelType outside the three handled values. It returns the crypt
        // centre prefab itself rather than an Instantiate copy, so a caller that edits the result
        // would be editing the asset reference.
        return cryptSegmentsCentre[0];
    }

    /// <summary>
    /// Builds a crypt cell using the crypt-specific matchers. For a Walkable, Water or Chasm centre
    /// it returns a fresh copy of the centre prefab with edge overlays grafted on and the eight
    /// neighbour tiles recorded. For any other centre it returns a bare copy. It returns null only
    /// when no centre prefab was found and the centre is not open.
    /// </summary>
    private LevelSegment GetApropriateCryptSegment(int variationCentre, int variationUpper, int variationLower, int variationLeft, int variationRight,TileProperty upperLeft, TileProperty upper, TileProperty upperRight, 
                                                   TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        LevelSegment centerSegment;
        // The centre is resolved before the branch because both branches instantiate it. For a
        // Walkable centre, variationCentre selects among the Walkable prefabs.
        centerSegment = GetApropriateCryptSegmentCentre(variationCentre,upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

        // Only open centres receive edge overlays; a Wall centre skips straight to the bare copy
        // in the else branch.
        if (centre == TileProperty.Walkable ||centre == TileProperty.Water || centre == TileProperty.Chasm)
        {
            // Instantiate on a component copies its whole GameObject and returns the copy's
            // LevelSegment. That copy is what gets returned, so the prefab arrays are never
            // modified by building a cell.
            LevelSegment nSegment = Instantiate(centerSegment) as LevelSegment;
           
            LevelSegment leftSegment;
            // Each edge matcher returns null when the neighbour on its side equals the centre,
            // since no border is needed there, or when no prefab matches. Its variation argument
            // chooses among several matches.
            leftSegment = GetApropriateCryptSegmentLeft(variationLeft,upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment rightSegment;
            rightSegment = GetApropriateCryptSegmentRight(variationRight,upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment topSegment;
            topSegment = GetApropriateCryptSegmentTop(variationUpper,upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment bottomSegment;
            bottomSegment = GetApropriateCryptSegmentBottom(variationLower,upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            if(leftSegment != null)
            {
                // The edge prefab is copied so that it can be parented; the prefab asset in the
                // array stays untouched.
                LevelSegment leftSegmentInstance = (Instantiate(leftSegment)) as LevelSegment;
                // Assigning transform.parent keeps the child's world position, so the next line is
                // needed to move it onto the centre copy's origin.
                leftSegmentInstance.transform.parent = nSegment.transform;
                // Zeroing the local position stacks the overlay exactly on the centre copy, so
                // edge prefabs must be authored around the same pivot as the centre prefabs.
                leftSegmentInstance.transform.localPosition = Vector3.zero;
                // DestroyImmediate on the component removes only the LevelSegment script from the
                // grafted copy. Its GameObject, with its mesh and other components, stays under
                // nSegment, which leaves nSegment as the only LevelSegment in the built hierarchy.
                DestroyImmediate(leftSegmentInstance);
            }
            if (rightSegment != null)
            {
                LevelSegment rightSegmentInstance = (Instantiate(rightSegment)) as LevelSegment;
                rightSegmentInstance.transform.parent = nSegment.transform;
                rightSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(rightSegmentInstance);
            }
            if (topSegment != null)
            {
                LevelSegment topSegmentInstance = (Instantiate(topSegment)) as LevelSegment;
                topSegmentInstance.transform.parent = nSegment.transform;
                topSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(topSegmentInstance);
            }
            if (bottomSegment != null)
            {
                LevelSegment bottomSegmentInstance = (Instantiate(bottomSegment)) as LevelSegment;
                bottomSegmentInstance.transform.parent = nSegment.transform;
                bottomSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(bottomSegmentInstance);
            }

            // Writes the cell's actual neighbourhood onto the built copy, overwriting the values
            // that came from the prefab. centreTile is not written, so it keeps the prefab's
            // value, which the matcher already required to equal centre.
            nSegment.upperTile = upper;
            nSegment.upperLeftTile = upperLeft;
            nSegment.upperRightTile = upperRight;
            nSegment.leftTile = left;
            nSegment.rightTile = right;
            nSegment.lowerLeftTile = lowerLeft;
            nSegment.lowerRightTile = lowerRight;
            nSegment.lowerTile = lower;
            
            // The returned copy is a new scene object owned by the caller.
            return nSegment;
        }
        else
        {
            // Wall centres land here: a plain copy of the centre prefab, with no overlays and no
            // neighbour tiles written.
            if (centerSegment != null)
            {
                LevelSegment nSegment = (Instantiate(centerSegment)) as LevelSegment;
                return nSegment;
            }
        }
        
        // Returned only when the centre is not open and the centre matcher yielded a null entry,
        // for example a null element 0 in the array.
        return null;
    }

    /// <summary>
    /// Same assembly as the crypt builder, but it reads the tundra arrays through the shared
    /// matchers and logs the name of each copy it produces.
    /// </summary>
    private LevelSegment GetApropriateTundraSegment(int variationCentre, int variationUpper, int variationLower, int variationLeft, int variationRight, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                               TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        LevelSegment centerSegment;
        // The generic centre matcher is given the tundra array by ref and applies the same
        // Wall/Water/Chasm first-hit and Walkable pick-by-variation rules as the crypt version.
        centerSegment = GetApropriateSegmentCentre(ref tundraSegmentsCentre, variationCentre, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

        if (centre == TileProperty.Walkable ||centre == TileProperty.Water || centre == TileProperty.Chasm)
        {
            LevelSegment nSegment = Instantiate(centerSegment) as LevelSegment;

            LevelSegment leftSegment;
            // Edge lookups run in the order left, right, top, bottom; each clears and reuses
            // appropriateSegments, so the order does not change any result.
            leftSegment = GetApropriateSegmentLeft(ref tundraSegmentsLeft, variationLeft, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment rightSegment;
            rightSegment = GetApropriateSegmentRight(ref tundraSegmentsRight, variationRight, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment topSegment;
            topSegment = GetApropriateSegmentTop(ref tundraSegmentsTop, variationUpper, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            LevelSegment bottomSegment;
            bottomSegment = GetApropriateSegmentBottom(ref tundraSegmentsBottom, variationLower, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

            // Grafting follows the same steps as in the crypt builder: copy, parent, snap to
            // origin, then strip the copy's LevelSegment script.
            if (leftSegment != null)
            {
                LevelSegment leftSegmentInstance = (Instantiate(leftSegment)) as LevelSegment;
                leftSegmentInstance.transform.parent = nSegment.transform;
                leftSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(leftSegmentInstance);
            }
            if (rightSegment != null)
            {
                LevelSegment rightSegmentInstance = (Instantiate(rightSegment)) as LevelSegment;
                rightSegmentInstance.transform.parent = nSegment.transform;
                rightSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(rightSegmentInstance);
            }
            if (topSegment != null)
            {
                LevelSegment topSegmentInstance = (Instantiate(topSegment)) as LevelSegment;
                topSegmentInstance.transform.parent = nSegment.transform;
                topSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(topSegmentInstance);
            }
            if (bottomSegment != null)
            {
                LevelSegment bottomSegmentInstance = (Instantiate(bottomSegment)) as LevelSegment;
                bottomSegmentInstance.transform.parent = nSegment.transform;
                bottomSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(bottomSegmentInstance);
            }

            // The built tundra cell records the eight neighbours it was matched against, just as
            // crypt cells do.
            nSegment.upperTile = upper;
            nSegment.upperLeftTile = upperLeft;
            nSegment.upperRightTile = upperRight;
            nSegment.leftTile = left;
            nSegment.rightTile = right;
            nSegment.lowerLeftTile = lowerLeft;
            nSegment.lowerRightTile = lowerRight;
            nSegment.lowerTile = lower;

            // Logs the copy's name, which Unity gives as the prefab's name followed by "(Clone)".
            if (nSegment != null)
            {
                Debug.Log("centerSegment instantiated : " + nSegment.name);
            }
            return nSegment;
        }
        else
        {
            // Non-open tundra centres get a bare copy, which is also logged.
            if (centerSegment != null)
            {
                LevelSegment nSegment = (Instantiate(centerSegment)) as LevelSegment;
                if (nSegment != null)
                {
                    Debug.Log("centerSegment instantiated : " + nSegment.name);
                }
                return nSegment;
            }
        }

        return null;
    }


    /// <summary>
    /// Builds a dungeon cell. It differs from the other two builders in two ways: the centre
    /// matcher also filters Walkable prefabs by their neighbour tiles, and edge overlays are only
    /// fetched toward water neighbours when variationCentre is greater than 1.
    /// </summary>
    private LevelSegment GetApropriateDungeonSegment(int variationCentre, int variationUpper, int variationLower, int variationLeft, int variationRight, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                               TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        LevelSegment centerSegment;
        // variationCentre reaches the dungeon centre matcher both as a selector and as a mode
        // switch. Above 1 it asks for a fully Walkable-surrounded prefab; at 1 or below it asks
        // for an exact match on the four orthogonal neighbours.
        centerSegment = GetApropriateDungeonSegmentCentre(ref dungeonSegmentsCentre,variationCentre, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);

        if (centre == TileProperty.Walkable || centre == TileProperty.Water || centre== TileProperty.Chasm)
        {
            LevelSegment nSegment = Instantiate(centerSegment) as LevelSegment;

            // The edges start as null so that any side skipped by the rules below simply gets no
            // overlay in the grafting step.
            LevelSegment leftSegment = null;
            LevelSegment rightSegment = null;
            LevelSegment topSegment = null;
            LevelSegment bottomSegment = null;

            // With variationCentre above 1, all four sides are looked up as in the other builders;
            // the edge matchers still return null wherever a neighbour equals the centre.
            if (variationCentre > 1)
            {  
                leftSegment = GetApropriateSegmentLeft(ref dungeonSegmentsLeft, variationLeft, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                    
                rightSegment = GetApropriateSegmentRight(ref dungeonSegmentsRight, variationRight, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                    
                topSegment = GetApropriateSegmentTop(ref dungeonSegmentsTop, variationUpper, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                
                bottomSegment = GetApropriateSegmentBottom(ref dungeonSegmentsBottom, variationLower, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                
            }
            else
            {
                // At variationCentre of 1 or below, a side whose neighbour is Water gets no
                // overlay. Example: variationCentre 0, left Water, right Wall and centre Walkable.
                // Only the right, top and bottom matchers are called, so the left side stays bare
                // even if dungeonSegmentsLeft holds a Water-left prefab.
                if(left != TileProperty.Water)
                {
                    leftSegment = GetApropriateSegmentLeft(ref dungeonSegmentsLeft, variationLeft, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                }

                if(right != TileProperty.Water)
                {
                    rightSegment = GetApropriateSegmentRight(ref dungeonSegmentsRight, variationRight, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                }

                if(lower != TileProperty.Water)
                {
                    bottomSegment = GetApropriateSegmentBottom(ref dungeonSegmentsBottom, variationLower, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                }

                // The top lookup comes last here, unlike the left-right-top-bottom order used in
                // the other branch; because each call is independent, the order has no effect.
                if(upper != TileProperty.Water)
                {
                    topSegment = GetApropriateSegmentTop(ref dungeonSegmentsTop, variationUpper, upperLeft, upper, upperRight, right, centre, left, lowerLeft, lower, lowerRight);
                }
                
            }


            // Overlays are grafted onto the centre copy with the same copy, parent, zero-position
            // and strip-script steps as in the other builders.
            if (leftSegment != null)
            {
                LevelSegment leftSegmentInstance = (Instantiate(leftSegment)) as LevelSegment;
                leftSegmentInstance.transform.parent = nSegment.transform;
                leftSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(leftSegmentInstance);
            }
            if (rightSegment != null)
            {
                LevelSegment rightSegmentInstance = (Instantiate(rightSegment)) as LevelSegment;
                rightSegmentInstance.transform.parent = nSegment.transform;
                rightSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(rightSegmentInstance);
            }
            if (topSegment != null)
            {
                LevelSegment topSegmentInstance = (Instantiate(topSegment)) as LevelSegment;
                topSegmentInstance.transform.parent = nSegment.transform;
                topSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(topSegmentInstance);
            }
            if (bottomSegment != null)
            {
                LevelSegment bottomSegmentInstance = (Instantiate(bottomSegment)) as LevelSegment;
                bottomSegmentInstance.transform.parent = nSegment.transform;
                bottomSegmentInstance.transform.localPosition = Vector3.zero;
                DestroyImmediate(bottomSegmentInstance);
            }

            // The neighbourhood is recorded on the dungeon copy the same way, whichever sides
            // actually received overlays.
            nSegment.upperTile = upper;
            nSegment.upperLeftTile = upperLeft;
            nSegment.upperRightTile = upperRight;
            nSegment.leftTile = left;
            nSegment.rightTile = right;
            nSegment.lowerLeftTile = lowerLeft;
            nSegment.lowerRightTile = lowerRight;
            nSegment.lowerTile = lower;

            return nSegment;
        }
        else
        {
            // Non-open dungeon centres get a bare copy, with no overlays and no neighbour tiles
            // written.
            if (centerSegment != null)
            {
                LevelSegment nSegment = (Instantiate(centerSegment)) as LevelSegment;
                return nSegment;
            }
        }

        return null;
    }


    /// <summary>
    /// Finds a crypt top-edge prefab for the cell. A candidate must share the cell's centre tile
    /// and agree with it on upperLeft, upper, upperRight, left and right. The three lower
    /// neighbours are ignored, so a top edge describes only the upper side and its corners.
    /// </summary>
    private LevelSegment GetApropriateCryptSegmentTop(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                      TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // If the upper neighbour is the same kind of tile as the centre, no boundary exists on
        // that side and no overlay is needed.
        if(upper == centre)
        {
            return null;
        }

        // The shared scratch list is emptied so that candidates from the previous matcher call do
        // not leak into this selection.
        appropriateSegments.Clear();

        for (int i = 0; i < cryptSegmentsTop.Length; i++)
        {
            // Null slots in the prefab array are skipped rather than treated as errors.
            if (cryptSegmentsTop[i] != null)
            {
                // The centre tile must match exactly, whatever its value.
                if (centre != cryptSegmentsTop[i].centreTile)
                {
                    continue;
                }
                // This group and the three that follow apply one rule per tile kind. Whenever the
                // cell's neighbour is Wall, Chasm, Water or Walkable, the prefab's recorded tile
                // at that position must be the same. A cell neighbour holding any other value puts
                // no constraint on that position.
                if (upperLeft == TileProperty.Wall && cryptSegmentsTop[i].upperLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && cryptSegmentsTop[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperRight == TileProperty.Wall && cryptSegmentsTop[i].upperRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && cryptSegmentsTop[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && cryptSegmentsTop[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                // Chasm neighbours must be mirrored by Chasm on the prefab at the same position.
                if (upperLeft == TileProperty.Chasm && cryptSegmentsTop[i].upperLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && cryptSegmentsTop[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperRight == TileProperty.Chasm && cryptSegmentsTop[i].upperRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && cryptSegmentsTop[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && cryptSegmentsTop[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                // Water neighbours must be mirrored by Water on the prefab at the same position.
                if (upperLeft == TileProperty.Water && cryptSegmentsTop[i].upperLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && cryptSegmentsTop[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperRight == TileProperty.Water && cryptSegmentsTop[i].upperRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && cryptSegmentsTop[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && cryptSegmentsTop[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                // Walkable neighbours must be mirrored by Walkable on the prefab at the same
                // position. Example: with upperLeft Wall, upper Wall, upperRight Walkable, left
                // Walkable and right Walkable, a prefab recorded as Wall, Wall, Walkable,
                // Walkable, Walkable passes, while one whose upperRightTile is Wall is rejected
                // here.
                if (upperLeft == TileProperty.Walkable && cryptSegmentsTop[i].upperLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && cryptSegmentsTop[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperRight == TileProperty.Walkable && cryptSegmentsTop[i].upperRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && cryptSegmentsTop[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && cryptSegmentsTop[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }

                // Candidates are added in array order, which is the order that the variation index
                // walks.
                appropriateSegments.Add(cryptSegmentsTop[i]);
            }
        }

        // A negative variation means random choice. The candidate names are logged first, and then
        // UnityEngine.Random.Range with integer bounds picks an index from 0 to Count-1.
        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for(int i=0;i < appropriateSegments.Count;i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            // A non-negative variation wraps around the candidates. Example: variation 7 with 3
            // candidates gives index 7 % 3 = 1, the second match. Negative values never reach
            // here, so the index cannot be negative.
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        // No match on this side yields null, and the builder then adds no overlay for it.
        return null;
    }

    /// <summary>
    /// Same top-edge rules as the crypt version, applied to whichever array the caller passes. The
    /// Tundra and Dungeon builders both use it.
    /// </summary>
    private LevelSegment GetApropriateSegmentTop(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                      TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // When the upper neighbour equals the centre, null is returned before the scratch list is
        // touched, so that list keeps the previous call's contents.
        if (upper == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {
            if (segmentsList[i] != null)
            {
                // Candidates are filtered on the centre tile first, then on the five upper-side
                // neighbours for each of the four tile kinds in turn.
                if (centre != segmentsList[i].centreTile)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Wall && segmentsList[i].upperLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && segmentsList[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperRight == TileProperty.Wall && segmentsList[i].upperRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && segmentsList[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && segmentsList[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Chasm && segmentsList[i].upperLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && segmentsList[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperRight == TileProperty.Chasm && segmentsList[i].upperRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && segmentsList[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && segmentsList[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Water && segmentsList[i].upperLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && segmentsList[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperRight == TileProperty.Water && segmentsList[i].upperRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && segmentsList[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && segmentsList[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Walkable && segmentsList[i].upperLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && segmentsList[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperRight == TileProperty.Walkable && segmentsList[i].upperRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && segmentsList[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && segmentsList[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }
                
                // Order of addition follows the passed array, so reordering an edge array in the
                // inspector changes which prefab a fixed variation selects.
                appropriateSegments.Add(segmentsList[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for(int i=0;i < appropriateSegments.Count;i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            // Random selection is uniform over the matching candidates only, not over the whole
            // array.
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            // Example: variation 4 with 2 matches gives index 0.
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    /// <summary>
    /// Finds a crypt bottom-edge prefab. It mirrors the top matcher but compares lowerLeft, lower,
    /// lowerRight, left and right, and ignores the three upper neighbours.
    /// </summary>
    private LevelSegment GetApropriateCryptSegmentBottom(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                      TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // A lower neighbour equal to the centre needs no bottom overlay.
        if (lower == centre )
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < cryptSegmentsBottom.Length; i++)
        {
            if (cryptSegmentsBottom[i] != null)
            {
                if (centre != cryptSegmentsBottom[i].centreTile)
                {
                    continue;
                }
                // Wall at each of the five lower-side positions must be matched by Wall on the
                // prefab; the Chasm, Water and Walkable groups below repeat the same rule for
                // their kinds.
                if (lowerLeft == TileProperty.Wall && cryptSegmentsBottom[i].lowerLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && cryptSegmentsBottom[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Wall && cryptSegmentsBottom[i].lowerRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && cryptSegmentsBottom[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && cryptSegmentsBottom[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Chasm && cryptSegmentsBottom[i].lowerLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && cryptSegmentsBottom[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Chasm && cryptSegmentsBottom[i].lowerRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && cryptSegmentsBottom[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && cryptSegmentsBottom[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Water && cryptSegmentsBottom[i].lowerLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && cryptSegmentsBottom[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Water && cryptSegmentsBottom[i].lowerRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && cryptSegmentsBottom[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && cryptSegmentsBottom[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Walkable && cryptSegmentsBottom[i].lowerLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && cryptSegmentsBottom[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Walkable && cryptSegmentsBottom[i].lowerRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && cryptSegmentsBottom[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && cryptSegmentsBottom[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }
                
                // Matching bottom prefabs are gathered in crypt-bottom array order.
                appropriateSegments.Add(cryptSegmentsBottom[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            // Example: variation 2 with 5 candidates gives index 2; with 2 candidates it gives
            // index 0.
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    /// <summary>
    /// Generic bottom-edge matcher over a caller-supplied array, with the same five positions and
    /// per-kind rules as the crypt bottom matcher.
    /// </summary>
    private LevelSegment GetApropriateSegmentBottom(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                      TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // Returns null early when the lower neighbour equals the centre, so the caller grafts
        // nothing below.
        if (lower == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {
            if (segmentsList[i] != null)
            {
                if (centre != segmentsList[i].centreTile)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Wall && segmentsList[i].lowerLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && segmentsList[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Wall && segmentsList[i].lowerRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && segmentsList[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && segmentsList[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Chasm && segmentsList[i].lowerLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && segmentsList[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Chasm && segmentsList[i].lowerRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && segmentsList[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && segmentsList[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Water && segmentsList[i].lowerLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && segmentsList[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Water && segmentsList[i].lowerRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && segmentsList[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && segmentsList[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Walkable && segmentsList[i].lowerLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && segmentsList[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Walkable && segmentsList[i].lowerRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && segmentsList[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && segmentsList[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }

                // Each survivor has passed all twenty neighbour checks plus the centre check.
                appropriateSegments.Add(segmentsList[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    
    /// <summary>
    /// Finds a crypt left-edge prefab. The positions compared are lowerLeft, lower, upperLeft, left
    /// and upper; the right-hand neighbours are not consulted.
    /// </summary>
    private LevelSegment GetApropriateCryptSegmentLeft(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                   TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // A left neighbour equal to the centre needs no left overlay.
        if (left == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < cryptSegmentsLeft.Length; i++)
        {
            if (cryptSegmentsLeft[i] != null)
            {
                if (centre != cryptSegmentsLeft[i].centreTile)
                {
                    continue;
                }
                // Checks within each tile kind run in the order lowerLeft, lower, upperLeft, left,
                // upper. Order does not affect the result, because any failed check skips the
                // candidate.
                if (lowerLeft == TileProperty.Wall && cryptSegmentsLeft[i].lowerLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && cryptSegmentsLeft[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Wall && cryptSegmentsLeft[i].upperLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && cryptSegmentsLeft[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && cryptSegmentsLeft[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Chasm && cryptSegmentsLeft[i].lowerLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && cryptSegmentsLeft[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Chasm && cryptSegmentsLeft[i].upperLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && cryptSegmentsLeft[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && cryptSegmentsLeft[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Water && cryptSegmentsLeft[i].lowerLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && cryptSegmentsLeft[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Water && cryptSegmentsLeft[i].upperLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && cryptSegmentsLeft[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && cryptSegmentsLeft[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Walkable && cryptSegmentsLeft[i].lowerLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && cryptSegmentsLeft[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Walkable && cryptSegmentsLeft[i].upperLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && cryptSegmentsLeft[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && cryptSegmentsLeft[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }
                
                // Survivors are added in crypt-left array order for the variation or random pick
                // below.
                appropriateSegments.Add(cryptSegmentsLeft[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    /// <summary>
    /// Generic left-edge matcher, comparing the same five positions as the crypt left matcher
    /// against the array it is given.
    /// </summary>
    private LevelSegment GetApropriateSegmentLeft(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                   TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // No overlay is needed when the left neighbour is the same kind as the centre.
        if (left == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {
            if (segmentsList[i] != null)
            {
                if (centre != segmentsList[i].centreTile)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Wall && segmentsList[i].lowerLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && segmentsList[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Wall && segmentsList[i].upperLeftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (left == TileProperty.Wall && segmentsList[i].leftTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && segmentsList[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Chasm && segmentsList[i].lowerLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && segmentsList[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Chasm && segmentsList[i].upperLeftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (left == TileProperty.Chasm && segmentsList[i].leftTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && segmentsList[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Water && segmentsList[i].lowerLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && segmentsList[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Water && segmentsList[i].upperLeftTile != TileProperty.Water)
                {
                    continue;
                }
                if (left == TileProperty.Water && segmentsList[i].leftTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && segmentsList[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerLeft == TileProperty.Walkable && segmentsList[i].lowerLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && segmentsList[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperLeft == TileProperty.Walkable && segmentsList[i].upperLeftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (left == TileProperty.Walkable && segmentsList[i].leftTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && segmentsList[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }
                
                // With no survivors, the method falls through to return null.
                appropriateSegments.Add(segmentsList[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    /// <summary>
    /// Finds a crypt right-edge prefab by comparing lowerRight, lower, upperRight, right and upper;
    /// the left-hand neighbours are not consulted.
    /// </summary>
    private LevelSegment GetApropriateCryptSegmentRight(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                        TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // A right neighbour equal to the centre needs no right overlay.
        if (right == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < cryptSegmentsRight.Length; i++)
        {
            if (cryptSegmentsRight[i] != null)
            {
                if (centre != cryptSegmentsRight[i].centreTile)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Wall && cryptSegmentsRight[i].lowerRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && cryptSegmentsRight[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperRight == TileProperty.Wall && cryptSegmentsRight[i].upperRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && cryptSegmentsRight[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && cryptSegmentsRight[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Chasm && cryptSegmentsRight[i].lowerRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && cryptSegmentsRight[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperRight == TileProperty.Chasm && cryptSegmentsRight[i].upperRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && cryptSegmentsRight[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && cryptSegmentsRight[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Water && cryptSegmentsRight[i].lowerRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && cryptSegmentsRight[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperRight == TileProperty.Water && cryptSegmentsRight[i].upperRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && cryptSegmentsRight[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && cryptSegmentsRight[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Walkable && cryptSegmentsRight[i].lowerRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && cryptSegmentsRight[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperRight == TileProperty.Walkable && cryptSegmentsRight[i].upperRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && cryptSegmentsRight[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && cryptSegmentsRight[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }
                
                // Crypt right candidates are collected in array order.
                appropriateSegments.Add(cryptSegmentsRight[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }

    /// <summary>
    /// Generic right-edge matcher, using the same five positions as the crypt right matcher against
    /// the supplied array.
    /// </summary>
    private LevelSegment GetApropriateSegmentRight(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                        TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        // Returns null when the right neighbour equals the centre, before the scratch list is
        // cleared.
        if (right == centre)
        {
            return null;
        }

        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {
            if (segmentsList[i] != null)
            {
                if (centre != segmentsList[i].centreTile)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Wall && segmentsList[i].lowerRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lower == TileProperty.Wall && segmentsList[i].lowerTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upperRight == TileProperty.Wall && segmentsList[i].upperRightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (right == TileProperty.Wall && segmentsList[i].rightTile != TileProperty.Wall)
                {
                    continue;
                }
                if (upper == TileProperty.Wall && segmentsList[i].upperTile != TileProperty.Wall)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Chasm && segmentsList[i].lowerRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lower == TileProperty.Chasm && segmentsList[i].lowerTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upperRight == TileProperty.Chasm && segmentsList[i].upperRightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (right == TileProperty.Chasm && segmentsList[i].rightTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (upper == TileProperty.Chasm && segmentsList[i].upperTile != TileProperty.Chasm)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Water && segmentsList[i].lowerRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (lower == TileProperty.Water && segmentsList[i].lowerTile != TileProperty.Water)
                {
                    continue;
                }
                if (upperRight == TileProperty.Water && segmentsList[i].upperRightTile != TileProperty.Water)
                {
                    continue;
                }
                if (right == TileProperty.Water && segmentsList[i].rightTile != TileProperty.Water)
                {
                    continue;
                }
                if (upper == TileProperty.Water && segmentsList[i].upperTile != TileProperty.Water)
                {
                    continue;
                }
                if (lowerRight == TileProperty.Walkable && segmentsList[i].lowerRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (lower == TileProperty.Walkable && segmentsList[i].lowerTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upperRight == TileProperty.Walkable && segmentsList[i].upperRightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (right == TileProperty.Walkable && segmentsList[i].rightTile != TileProperty.Walkable)
                {
                    continue;
                }
                if (upper == TileProperty.Walkable && segmentsList[i].upperTile != TileProperty.Walkable)
                {
                    continue;
                }

                // Candidates that passed every right-side check are collected for selection.
                appropriateSegments.Add(segmentsList[i]);
            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return null;
    }


     /// <summary>
     /// Chooses a crypt centre prefab from the centre tile alone; the eight neighbour arguments are
     /// accepted but never read.
     /// </summary>
     private LevelSegment GetApropriateCryptSegmentCentre(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                          TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
 
        appropriateSegments.Clear();

        for (int i = 0; i < cryptSegmentsCentre.Length; i++)
        {
           
            if (cryptSegmentsCentre[i] != null)
            {
                // Wall, Water and Chasm centres return the first prefab of that kind straight
                // away, so variation has no effect for them and later prefabs of the same kind are
                // never chosen.
                if (centre == TileProperty.Wall)
                {
                    if(cryptSegmentsCentre[i].centreTile == TileProperty.Wall)
                    {
                        return cryptSegmentsCentre[i];
                    }
                }
                else if(centre == TileProperty.Water)
                {
                    if (cryptSegmentsCentre[i].centreTile == TileProperty.Water)
                    {
                        return cryptSegmentsCentre[i];
                    }
                }
                else if (centre == TileProperty.Chasm)
                {
                    if (cryptSegmentsCentre[i].centreTile == TileProperty.Chasm)
                    {
                        return cryptSegmentsCentre[i];
                    }
                }
                else if(centre == TileProperty.Walkable)
                {
                    // Only Walkable centres build a candidate list, which lets variation choose
                    // among several walkable floor prefabs.
                    if (cryptSegmentsCentre[i].centreTile == TileProperty.Walkable)
                    {
                        appropriateSegments.Add(cryptSegmentsCentre[i]);
                    }
                    else
                    {
                        continue;
                    }
                }


            }
        }

        // A negative variation picks a Walkable prefab at random and logs every candidate's name.
        if (appropriateSegments.Count > 0 && variation < 0 )
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            // Example: three Walkable centre prefabs at array indices 0, 2 and 5 with variation 4
            // give candidate index 4 % 3 = 1, the prefab at array index 2.
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        // Fallback when nothing matched, such as a Wall cell with no Wall prefab in the array.
        // Element 0 is returned whatever its kind, and an empty array makes this index throw
        // IndexOutOfRangeException.
        return cryptSegmentsCentre[0];
    }

    /// <summary>
    /// Generic centre matcher used for tundra. Its selection rules and fallback to element 0 are
    /// the same as in the crypt version, but it reads the array passed by ref.
    /// </summary>
    private LevelSegment GetApropriateSegmentCentre(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                              TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {

        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {

            if (segmentsList[i] != null)
            {
                // Non-walkable centres end the scan at the first prefab of the same kind.
                if (centre == TileProperty.Wall)
                {
                    if (segmentsList[i].centreTile == TileProperty.Wall)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Water)
                {
                    if (segmentsList[i].centreTile == TileProperty.Water)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Chasm)
                {
                    if (segmentsList[i].centreTile == TileProperty.Chasm)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Walkable)
                {
                    if (segmentsList[i].centreTile == TileProperty.Walkable)
                    {
                        // Walkable prefabs are gathered in array order for the variation pick.
                        appropriateSegments.Add(segmentsList[i]);
                    }
                    else
                    {
                        continue;
                    }
                }


            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        // Returns element 0 of the supplied array when no prefab matched.
        return segmentsList[0];
    }

    /// <summary>
    /// Dungeon centre matcher. It is like the generic one, but Walkable prefabs must also fit a
    /// neighbour pattern whose form depends on variation.
    /// </summary>
    private LevelSegment GetApropriateDungeonSegmentCentre(ref LevelSegment[] segmentsList, int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                              TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        appropriateSegments.Clear();

        for (int i = 0; i < segmentsList.Length; i++)
        {

            if (segmentsList[i] != null)
            {
                if (centre == TileProperty.Wall)
                {
                    if (segmentsList[i].centreTile == TileProperty.Wall)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Water)
                {
                    if (segmentsList[i].centreTile == TileProperty.Water)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Chasm)
                {
                    if (segmentsList[i].centreTile == TileProperty.Chasm)
                    {
                        return segmentsList[i];
                    }
                }
                else if (centre == TileProperty.Walkable)
                {
                    if (segmentsList[i].centreTile == TileProperty.Walkable)
                    {
                        TileProperty targetTile = TileProperty.Walkable;

                        LevelSegment levSegment = segmentsList[i];

                        // Variation doubles as a mode switch here, using the same threshold as the
                        // dungeon builder's variationCentre > 1 branch.
                        if (variation > 1)
                        {
                            // Above 1, only prefabs whose eight recorded neighbours are all
                            // Walkable qualify, regardless of the cell's real neighbours. Among
                            // those, variation % count then picks one.
                            if (levSegment.upperRightTile == targetTile &&
                            levSegment.upperTile == targetTile &&
                            levSegment.upperLeftTile == targetTile &&
                            levSegment.leftTile == targetTile &&
                            levSegment.rightTile == targetTile &&
                            levSegment.lowerRightTile == targetTile &&
                            levSegment.lowerLeftTile == targetTile &&
                            levSegment.lowerTile == targetTile)
                            {
                                appropriateSegments.Add(segmentsList[i]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // At 1 or below, including negative values, a prefab qualifies only if
                            // its upper, left, lower and right tiles equal the cell's exactly; the
                            // diagonals are ignored. Example: a cell with upper Wall and left,
                            // lower and right Walkable accepts only prefabs recorded with exactly
                            // that pattern.
                            if (levSegment.upperTile != upper)
                            {
                                continue;
                            }
                            if(levSegment.leftTile != left)
                            {
                                continue;
                            }
                            if(levSegment.lowerTile != lower)
                            {
                                continue;
                            }
                            if(levSegment.rightTile != right)
                            {
                                continue;
                            }

                            appropriateSegments.Add(segmentsList[i]);
                        } 
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }

        // A negative variation uses the exact-pattern rule above and then picks a random match.
        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            // Example: variation 3 with 2 fully-Walkable-surrounded prefabs gives index 1.
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        // With no qualifying prefab, element 0 of the dungeon centre array is returned even though
        // its pattern did not match.
        return segmentsList[0];
    }

    /// <summary>
    /// Tundra-bound copy of the generic centre matcher: same rules, but it reads
    /// tundraSegmentsCentre directly instead of taking the array as an argument.
    /// </summary>
    private LevelSegment GetApropriateTundraSegmentCentre(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                      TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {

        appropriateSegments.Clear();

        for (int i = 0; i < tundraSegmentsCentre.Length; i++)
        {

            if (tundraSegmentsCentre[i] != null)
            {
                if (centre == TileProperty.Wall)
                {
                    if (tundraSegmentsCentre[i].centreTile == TileProperty.Wall)
                    {
                        return tundraSegmentsCentre[i];
                    }
                }
                else if (centre == TileProperty.Water)
                {
                    if (tundraSegmentsCentre[i].centreTile == TileProperty.Water)
                    {
                        return tundraSegmentsCentre[i];
                    }
                }
                else if (centre == TileProperty.Chasm)
                {
                    if (tundraSegmentsCentre[i].centreTile == TileProperty.Chasm)
                    {
                        return tundraSegmentsCentre[i];
                    }
                }
                else if (centre == TileProperty.Walkable)
                {
                    if (tundraSegmentsCentre[i].centreTile == TileProperty.Walkable)
                    {
                        appropriateSegments.Add(tundraSegmentsCentre[i]);
                    }
                    else
                    {
                        continue;
                    }
                }


            }
        }

        if (appropriateSegments.Count > 0 && variation < 0)
        {
            for (int i = 0; i < appropriateSegments.Count; i++)
            {
                Debug.Log(appropriateSegments[i].name);
            }
            return appropriateSegments[UnityEngine.Random.Range(0, appropriateSegments.Count)];
        }
        else if (appropriateSegments.Count > 0)
        {
            return appropriateSegments[variation % appropriateSegments.Count];
        }

        return tundraSegmentsCentre[0];
    }

    /// <summary>
    /// This overload with ten parameters ignores all of its arguments and returns the first crypt
    /// centre prefab itself, not a copy. The fourteen-parameter GetApropriateDungeonSegment above
    /// is a separate method chosen by argument count.
    /// </summary>
    private LevelSegment GetApropriateDungeonSegment(int variation, TileProperty upperLeft, TileProperty upper, TileProperty upperRight,
                                                     TileProperty right, TileProperty centre, TileProperty left, TileProperty lowerLeft, TileProperty lower, TileProperty lowerRight)
    {
        return cryptSegmentsCentre[0];
    }

    /// <summary>
    /// Registers a top-edge prefab for the given level type. A segment already in the array leaves
    /// it unchanged. Otherwise the array is rebuilt without nulls and with the new segment
    /// appended. A type outside the three handled values changes nothing but still logs.
    /// </summary>
    public void AddSegmentTop(LevelType type, LevelSegment segment)
    {
        // The count in this log line is always the crypt centre array's length, whatever type is
        // passed.
        Debug.Log("Add Segment Top " + this.name + " " + segment.name+" "+cryptSegmentsCentre.Length);

        if(type == LevelType.Crypt )
        {       
            // The search uses reference equality; a match writes the same reference back and
            // returns, so adding a segment twice does not duplicate it.
            for (int i = 0; i < cryptSegmentsTop.Length; i++)
            {
                if (cryptSegmentsTop[i] == segment)
                {
                    cryptSegmentsTop[i] = segment;
                    return;
                }
            }

            // Rebuilding compacts the array. Example: [A, null, B] plus C becomes [A, B, C], which
            // shifts the indices that variation values select for this side.
            List<LevelSegment> newTop = new List<LevelSegment>();

            for (int i = 0; i < cryptSegmentsTop.Length; i++)
            {
                if (cryptSegmentsTop[i] != null)
                {
                    newTop.Add(cryptSegmentsTop[i]);
                }
            }

            newTop.Add(segment);

            // The field now refers to a new array, so a reference to the old array held elsewhere
            // does not see the addition.
            cryptSegmentsTop = newTop.ToArray();
        }
        else if(type == LevelType.Dungeon)
        {
            // Dungeon top edges use the same presence check, compaction and append steps.
            for (int i = 0; i < dungeonSegmentsTop.Length; i++)
            {
                if (dungeonSegmentsTop[i] == segment)
                {
                    dungeonSegmentsTop[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newTop = new List<LevelSegment>();

            for (int i = 0; i < dungeonSegmentsTop.Length; i++)
            {
                if (dungeonSegmentsTop[i] != null)
                {
                    newTop.Add(dungeonSegmentsTop[i]);
                }
            }

            newTop.Add(segment);

            dungeonSegmentsTop = newTop.ToArray();
        }
        else if(type == LevelType.Tundra)
        {
            // Tundra top edges use the same steps.
            for (int i = 0; i < tundraSegmentsTop.Length; i++)
            {
                if (tundraSegmentsTop[i] == segment)
                {
                    tundraSegmentsTop[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newTop = new List<LevelSegment>();

            for (int i = 0; i < tundraSegmentsTop.Length; i++)
            {
                if (tundraSegmentsTop[i] != null)
                {
                    newTop.Add(tundraSegmentsTop[i]);
                }
            }

            newTop.Add(segment);

            tundraSegmentsTop = newTop.ToArray();
        }

        

        // Logs the crypt top array's length, whichever type was added to. This line is skipped
        // when the segment was already present, because that path returns early.
        Debug.Log("Added Segment " + this.name + " " + segment.name + " " + cryptSegmentsTop.Length);
    }

    /// <summary>
    /// Same presence check, compaction and append as AddSegmentTop, applied to the bottom-edge
    /// array of the given type.
    /// </summary>
    public void AddSegmentBottom(LevelType type,LevelSegment segment)
    {
        Debug.Log("Add Segment Bottom " + this.name + " " + segment.name + " " + cryptSegmentsBottom.Length);

        if (type == LevelType.Crypt)
        {
            for (int i = 0; i < cryptSegmentsBottom.Length; i++)
            {
                if (cryptSegmentsBottom[i] == segment)
                {
                    cryptSegmentsBottom[i] = segment;
                    return;
                }
            }

            // Example: [null, null] plus D becomes [D], removing the empty slots.
            List<LevelSegment> newBottom = new List<LevelSegment>();

            for (int i = 0; i < cryptSegmentsBottom.Length; i++)
            {
                if (cryptSegmentsBottom[i] != null)
                {
                    newBottom.Add(cryptSegmentsBottom[i]);
                }
            }

            newBottom.Add(segment);

            cryptSegmentsBottom = newBottom.ToArray();
        }
        else if (type == LevelType.Dungeon)
        {
            for (int i = 0; i < dungeonSegmentsBottom.Length; i++)
            {
                if (dungeonSegmentsBottom[i] == segment)
                {
                    dungeonSegmentsBottom[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newBottom = new List<LevelSegment>();

            for (int i = 0; i < dungeonSegmentsBottom.Length; i++)
            {
                if (dungeonSegmentsBottom[i] != null)
                {
                    newBottom.Add(dungeonSegmentsBottom[i]);
                }
            }

            newBottom.Add(segment);

            dungeonSegmentsBottom = newBottom.ToArray();
        }
        else if (type == LevelType.Tundra)
        {
            for (int i = 0; i < tundraSegmentsBottom.Length; i++)
            {
                if (tundraSegmentsBottom[i] == segment)
                {
                    tundraSegmentsBottom[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newBottom = new List<LevelSegment>();

            for (int i = 0; i < tundraSegmentsBottom.Length; i++)
            {
                if (tundraSegmentsBottom[i] != null)
                {
                    newBottom.Add(tundraSegmentsBottom[i]);
                }
            }

            newBottom.Add(segment);

            tundraSegmentsBottom = newBottom.ToArray();
        }



        // The count logged is the crypt bottom array's length for every type.
        Debug.Log("Added Segment " + this.name + " " + segment.name + " " + cryptSegmentsBottom.Length);
    }

    /// <summary>
    /// Registers a left-edge prefab, with the same presence check, compaction and append as the
    /// other AddSegment methods.
    /// </summary>
    public void AddSegmentLeft(LevelType type, LevelSegment segment)
    {
        Debug.Log("Add Segment Left " + this.name + " " + segment.name + " " + cryptSegmentsLeft.Length);
        if (type == LevelType.Crypt)
        {
            for (int i = 0; i < cryptSegmentsLeft.Length; i++)
            {
                if (cryptSegmentsLeft[i] == segment)
                {
                    cryptSegmentsLeft[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newLeft = new List<LevelSegment>();

            for (int i = 0; i < cryptSegmentsLeft.Length; i++)
            {
                if (cryptSegmentsLeft[i] != null)
                {
                    newLeft.Add(cryptSegmentsLeft[i]);
                }
            }

            newLeft.Add(segment);

            cryptSegmentsLeft = newLeft.ToArray();
        }
        else if (type == LevelType.Dungeon)
        {
            for (int i = 0; i < dungeonSegmentsLeft.Length; i++)
            {
                if (dungeonSegmentsLeft[i] == segment)
                {
                    dungeonSegmentsLeft[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newLeft = new List<LevelSegment>();

            for (int i = 0; i < dungeonSegmentsLeft.Length; i++)
            {
                if (dungeonSegmentsLeft[i] != null)
                {
                    newLeft.Add(dungeonSegmentsLeft[i]);
                }
            }

            newLeft.Add(segment);

            dungeonSegmentsLeft = newLeft.ToArray();
        }
        else if (type == LevelType.Tundra)
        {
            for (int i = 0; i < tundraSegmentsLeft.Length; i++)
            {
                if (tundraSegmentsLeft[i] == segment)
                {
                    tundraSegmentsLeft[i] = segment;
                    return;
                }
            }

            // The tundra branch stores its rebuilt list in tundraSegmentsLeft, the left array,
            // whatever the local variable's name.
            List<LevelSegment> newRight = new List<LevelSegment>();

            for (int i = 0; i < tundraSegmentsLeft.Length; i++)
            {
                if (tundraSegmentsLeft[i] != null)
                {
                    newRight.Add(tundraSegmentsLeft[i]);
                }
            }

            newRight.Add(segment);

            tundraSegmentsLeft = newRight.ToArray();
        }

        // Logs the crypt left array's length for every type, and only when the segment was newly
        // appended.
        Debug.Log("Added Segment " + this.name + " " + segment.name + " " + cryptSegmentsLeft.Length);
        
    }


    /// <summary>
    /// Registers a right-edge prefab for the given type using the shared add-or-keep pattern.
    /// </summary>
    public void AddSegmentRight(LevelType type, LevelSegment segment)
    {
        Debug.Log("Add Segment Right " + this.name + " " + segment.name + " " + cryptSegmentsRight.Length);
        if (type == LevelType.Crypt)
        {
            for (int i = 0; i < cryptSegmentsRight.Length; i++)
            {
                if (cryptSegmentsRight[i] == segment)
                {
                    cryptSegmentsRight[i] = segment;
                    return;
                }
            }

            // Nulls are dropped, existing order is kept, and the new segment goes last.
            List<LevelSegment> newRight = new List<LevelSegment>();

            for (int i = 0; i < cryptSegmentsRight.Length; i++)
            {
                if (cryptSegmentsRight[i] != null)
                {
                    newRight.Add(cryptSegmentsRight[i]);
                }
            }

            newRight.Add(segment);

            cryptSegmentsRight = newRight.ToArray();
        }
        else if (type == LevelType.Dungeon)
        {
            for (int i = 0; i < dungeonSegmentsRight.Length; i++)
            {
                if (dungeonSegmentsRight[i] == segment)
                {
                    dungeonSegmentsRight[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newRight = new List<LevelSegment>();

            for (int i = 0; i < dungeonSegmentsRight.Length; i++)
            {
                if (dungeonSegmentsRight[i] != null)
                {
                    newRight.Add(dungeonSegmentsRight[i]);
                }
            }

            newRight.Add(segment);

            dungeonSegmentsRight = newRight.ToArray();
        }
        else if (type == LevelType.Tundra)
        {
            for (int i = 0; i < tundraSegmentsRight.Length; i++)
            {
                if (tundraSegmentsRight[i] == segment)
                {
                    tundraSegmentsRight[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newRight = new List<LevelSegment>();

            for (int i = 0; i < tundraSegmentsRight.Length; i++)
            {
                if (tundraSegmentsRight[i] != null)
                {
                    newRight.Add(tundraSegmentsRight[i]);
                }
            }

            newRight.Add(segment);

            tundraSegmentsRight = newRight.ToArray();
        }


        Debug.Log("Added Segment " + this.name + " " + segment.name + " " + cryptSegmentsRight.Length);
    }

    /// <summary>
    /// Registers a centre prefab for the given type. Appending keeps element 0 in place unless
    /// element 0 was null, and element 0 is the fallback the centre matchers return.
    /// </summary>
    public void AddSegmentCentre(LevelType type, LevelSegment segment)
    {
        Debug.Log("Add Segment Centre " + this.name + " " + segment.name + " " + cryptSegmentsCentre.Length);
        if (type == LevelType.Crypt)
        {
            for (int i = 0; i < cryptSegmentsCentre.Length; i++)
            {
                if (cryptSegmentsCentre[i] == segment)
                {
                    cryptSegmentsCentre[i] = segment;
                    return;
                }
            }

            // Example: crypt centres [null, W] plus F become [W, F], making W the new fallback
            // element 0.
            List<LevelSegment> newCentre = new List<LevelSegment>();

            for (int i = 0; i < cryptSegmentsCentre.Length; i++)
            {
                if (cryptSegmentsCentre[i] != null)
                {
                    newCentre.Add(cryptSegmentsCentre[i]);
                }
            }

            newCentre.Add(segment);

            cryptSegmentsCentre = newCentre.ToArray();
        }
        else if (type == LevelType.Dungeon)
        {
            for (int i = 0; i < dungeonSegmentsCentre.Length; i++)
            {
                if (dungeonSegmentsCentre[i] == segment)
                {
                    dungeonSegmentsCentre[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newCentre = new List<LevelSegment>();

            for (int i = 0; i < dungeonSegmentsCentre.Length; i++)
            {
                if (dungeonSegmentsCentre[i] != null)
                {
                    newCentre.Add(dungeonSegmentsCentre[i]);
                }
            }

            newCentre.Add(segment);

            dungeonSegmentsCentre = newCentre.ToArray();
        }
        else if (type == LevelType.Tundra)
        {
            for (int i = 0; i < tundraSegmentsCentre.Length; i++)
            {
                if (tundraSegmentsCentre[i] == segment)
                {
                    tundraSegmentsCentre[i] = segment;
                    return;
                }
            }

            List<LevelSegment> newCentre = new List<LevelSegment>();

            for (int i = 0; i < tundraSegmentsCentre.Length; i++)
            {
                if (tundraSegmentsCentre[i] != null)
                {
                    newCentre.Add(tundraSegmentsCentre[i]);
                }
            }

            newCentre.Add(segment);

            tundraSegmentsCentre = newCentre.ToArray();
        }




        Debug.Log("Added Segment " + this.name + " " + segment.name + " " + cryptSegmentsCentre.Length);
    }

    /// <summary>
    /// Returns the index of the first centre prefab whose MeshFilter's shared mesh has the same
    /// name as mesh. It searches tundra, then crypt, then dungeon. The index is relative to
    /// whichever array matched, so a tundra hit hides a crypt or dungeon prefab with the same mesh
    /// name, and -1 means no match in any of the three.
    /// </summary>
    public int GetCenterSegmentVariation(Mesh mesh)
    {
        for(int i = 0;i < tundraSegmentsCentre.Length;i++)
        {
            if(tundraSegmentsCentre[i] != null)
            {
                // The generic GetComponent result is cast with as, so a prefab without a
                // MeshFilter gives null and is skipped.
                MeshFilter mF = (tundraSegmentsCentre[i].gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter);
                if(mF != null)
                {
                    // Logs every tundra comparison, not only the match, and reads sharedMesh.name
                    // without checking it for null.
                    Debug.Log(" mesh "+mesh.name+" tundraSegmentsCentre[i] "+mF.sharedMesh.name+"   i "+i);
                }
                
                // Comparison is by mesh name, not by reference, so two different meshes sharing a
                // name are treated as the same.
                if(mF != null && mF.sharedMesh.name == mesh.name)
                {
                    Debug.Log("******** Return mesh " + i + " mF.sharedMesh " + mF.sharedMesh.name  );
                    return i;
                }
            }
        }

        // The crypt search runs only when no tundra centre matched, and it does not log.
        for (int i = 0; i < cryptSegmentsCentre.Length; i++)
        {
            if (cryptSegmentsCentre[i] != null)
            {
                MeshFilter mF = (cryptSegmentsCentre[i].gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter);

                if (mF != null && mF.sharedMesh.name == mesh.name)
                {
                    return i;
                }
            }
        }

        // The dungeon search runs last; its index counts within dungeonSegmentsCentre, including
        // any null slots before it.
        for (int i = 0; i < dungeonSegmentsCentre.Length; i++)
        {
            if (dungeonSegmentsCentre[i] != null)
            {
                MeshFilter mF = (dungeonSegmentsCentre[i].gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter);

                if (mF != null && mF.sharedMesh.name == mesh.name)
                {
                    return i;
                }
            }
        }

        // -1 is returned when no centre prefab in any of the three arrays uses a mesh with that
        // name.
        return -1;
    
    }
 }
