/*
 * Walks a straight line of tiles with a GetNextTile delegate to find a component or a bomb within
 * range. The walk stops at the map edge (a null tile) or at the first tile that is not floor.
 */
using UnityEngine;
using System;

class DetectPlayer
{
    public delegate Tile GetNextTile(Tile tile);
    private static GetNextTile CheckNextTileDelegate;

    /// <summary>
    /// Starts at the tile after start, so start itself is never checked; maxRange 1 looks only at
    /// the next tile. Each tile's entity and item are checked, and its bomb too when Bomb is the
    /// type asked for.
    /// </summary>
    public static bool IsComponentVisible (GetNextTile nextTile, Tile start, Type componentType, int maxRange = 1)
    {
        int distance = 0;
        if (start == null)
        {
            return false;
        }
        Tile detectedTile = nextTile(start);
        while (detectedTile != null && distance < maxRange && detectedTile.type == TileType.FLOOR)
        {
            GameObject obj = detectedTile.GetEntity();
            if (obj != null && obj.GetComponent(componentType) != null)
            {

                return true;
            }

            obj = detectedTile.GetItem();
            if (obj != null && obj.GetComponent(componentType) != null)
            {
                return true;
            }

            if (detectedTile.GetBomb() && typeof(Bomb) == componentType)
            {
                return true;
            }
            detectedTile = nextTile(detectedTile);
            distance++;
        }
        return false;
    }

    /// <summary>
    /// Returns the remaining fuse of the nearest bomb in the line through the out value, or -1 when
    /// start is null or no bomb is found.
    /// </summary>
    public static bool IsBombVisible(GetNextTile nextTile, Tile start, out float bombTimeRemaining, int maxRange = 1)
    {
        int distance = 0;
        if (start == null)
        {
            bombTimeRemaining = -1.0f;
            return false;
        }
        Tile detectedTile = nextTile(start);
        while (detectedTile != null && distance < maxRange && detectedTile.type == TileType.FLOOR)
        {
            if (detectedTile.GetBomb())
            {
                bombTimeRemaining = detectedTile.GetBomb().GetComponent<Bomb>().TimeRemaining();
                return true;
            }
            detectedTile = nextTile(detectedTile);
            distance++;
        }
        bombTimeRemaining = -1.0f;
        return false;
    }
}
