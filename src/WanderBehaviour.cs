using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// While enabled, walks its Moveable in a random free direction and picks a new one when it is
/// blocked or has walked for a while. The host enables it when it has no path and disables it to
/// take over again.
/// </summary>
public class WanderBehaviour : MonoBehaviour
{
    public float minWalkTime = 1f;
    public float maxWalkTime = 3f;

    private Moveable moveable;
    private MapGeneration map;
    private Direction direction = Direction.None;
    private float walkTimeLeft = 0f;

    public void Init()
    {
        moveable = GetComponent<Moveable>();
        map = MapGeneration.Instance;
        Reset();
    }

    /// <summary>
    /// Forgets the current direction, so the next update picks a new one.
    /// </summary>
    public void Reset()
    {
        direction = Direction.None;
        walkTimeLeft = 0f;
    }

    void Update()
    {
        if (moveable == null || map == null)
        {
            Init();
        }
        Tile tile = moveable.GetCurrentMainTile();
        if (tile == null || map == null)
        {
            return;
        }

        walkTimeLeft -= Time.deltaTime;
        if (direction == Direction.None || walkTimeLeft <= 0f || moveable.CollidedWithList.Count > 0
            || !IsOpen(GetNeighbour(tile, direction)))
        {
            PickDirection(tile);
        }

        switch (direction)
        {
            case Direction.Up:
                moveable.MoveUp();
                break;
            case Direction.Down:
                moveable.MoveDown();
                break;
            case Direction.Left:
                moveable.MoveLeft();
                break;
            case Direction.Right:
                moveable.MoveRight();
                break;
            default:
                moveable.Stop();
                break;
        }
    }

    private void PickDirection(Tile tile)
    {
        List<Direction> open = new List<Direction>();
        foreach (Direction d in new Direction[] { Direction.Up, Direction.Down, Direction.Left, Direction.Right })
        {
            if (IsOpen(GetNeighbour(tile, d)))
            {
                open.Add(d);
            }
        }
        direction = open.Count > 0 ? open[Random.Range(0, open.Count)] : Direction.None;
        walkTimeLeft = Random.Range(minWalkTime, maxWalkTime);
    }

    private Tile GetNeighbour(Tile tile, Direction d)
    {
        switch (d)
        {
            case Direction.Up:
                return map.GetTileAbove(tile);
            case Direction.Down:
                return map.GetTileBelow(tile);
            case Direction.Left:
                return map.GetTileToTheLeft(tile);
            case Direction.Right:
                return map.GetTileToTheRight(tile);
        }
        return null;
    }

    /// <summary>
    /// Only tiles still in the world count, so a wanderer never walks onto a falling row.
    /// </summary>
    private bool IsOpen(Tile tile)
    {
        return tile != null && tile.existsInWorld && tile.IsFree(moveable);
    }
}
