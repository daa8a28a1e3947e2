using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One pooled grid cell at row r, column c. It holds at most one entity, one bomb and one item,
/// which register themselves through their Moveable, and it carries a blast from tile to tile.
/// </summary>
public class Tile : Poolable
{
    public int r;
    public int c;
    public TileType type;

    /// <summary>
    /// False once the tile has dropped (TileFall) or gone back to its pool.
    /// </summary>
    public bool existsInWorld = true;

    /// <summary>
    /// Set when a blast has drawn its effect on this tile; cleared at the end of every frame, so
    /// the blasts of one frame draw one effect per tile.
    /// </summary>
    public bool explosionDirtyFlag;
    public ExplosionFade explosionEffect;
    public bool expTest;

    private GameObject entity;
    private GameObject item;
    private Bomb bomb;

    public override void Init()
    {
        ResetState();
        existsInWorld = true;
        base.Init();
    }

    protected override void Clean()
    {
        ResetState();
        existsInWorld = false;
    }

    private void ResetState()
    {
        RemoveAll();
        explosionDirtyFlag = false;
        explosionEffect = null;
        expTest = false;
        TileFall tileFall = GetComponent<TileFall>();
        if (tileFall != null)
        {
            tileFall.Reset();
        }
    }

    void LateUpdate()
    {
        explosionDirtyFlag = false;
        // An effect that has faded back to its pool, or was borrowed again for another tile, is no
        // longer this tile's.
        if (explosionEffect != null && (!explosionEffect.CheckedOut
            || explosionEffect.transform.position.x != transform.position.x
            || explosionEffect.transform.position.z != transform.position.z))
        {
            explosionEffect = null;
        }
    }

    public GameObject GetEntity()
    {
        return entity;
    }

    public GameObject GetItem()
    {
        return item;
    }

    public Bomb GetBomb()
    {
        return bomb;
    }

    public bool HasEntity()
    {
        return entity != null;
    }

    public bool HasPlayer()
    {
        return entity != null && entity.GetComponent<Player>() != null;
    }

    public bool HasBomb()
    {
        return bomb != null;
    }

    public void AddEntity(GameObject newEntity)
    {
        entity = newEntity;
    }

    /// <summary>
    /// Only clears the slot when it holds the given entity, so one piece cannot unregister another.
    /// </summary>
    public void RemoveEntity(GameObject oldEntity)
    {
        if (entity == oldEntity)
        {
            entity = null;
        }
    }

    public void AddItem(GameObject newItem)
    {
        item = newItem;
    }

    public void RemoveItem(GameObject oldItem)
    {
        if (item == oldItem)
        {
            item = null;
        }
    }

    public void AddBomb(Bomb newBomb)
    {
        bomb = newBomb;
    }

    public void RemoveBomb(Bomb oldBomb)
    {
        if (bomb == oldBomb)
        {
            bomb = null;
        }
    }

    public void RemoveAll()
    {
        entity = null;
        item = null;
        bomb = null;
    }

    public bool IsFree(Moveable moveable)
    {
        return IsFree(moveable.collideType, moveable.collidesWith, moveable, false);
    }

    /// <summary>
    /// False when the tile has left the world, when its wall kind is in collidesWith, when it holds
    /// a bomb (not the mover's own) and Bomb is in collidesWith, or when it holds another entity
    /// whose Moveable.collideType is in collidesWith. The mover may be null.
    /// </summary>
    public bool IsFree(Collision collideType, Collision collidesWith, Moveable mover, bool flag)
    {
        if (!existsInWorld)
        {
            return false;
        }
        if ((GetWallCollision() & collidesWith) != 0)
        {
            return false;
        }
        GameObject moverObject = mover != null ? mover.gameObject : null;
        if (bomb != null && (collidesWith & Collision.Bomb) != 0 && bomb.gameObject != moverObject)
        {
            return false;
        }
        if (entity != null && entity != moverObject)
        {
            Moveable other = entity.GetComponent<Moveable>();
            if (other != null && (other.collideType & collidesWith) != 0)
            {
                return false;
            }
        }
        return true;
    }

    private Collision GetWallCollision()
    {
        switch (type)
        {
            case TileType.PERMANENT_WALL:
            case TileType.PERMANENT_WALL_LIGHT:
                return Collision.PermanentWall;
            case TileType.DESTRUCTABLE_WALL:
            case TileType.COIN_WALL:
                return Collision.DestructableWall;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Blasts this tile and spreads distance more tiles in the given direction (All = the four).
    /// Occupants are damaged through their Damageable (a bomb without one explodes). Permanent
    /// walls stop the blast; destructible and coin walls stop it and become floor. processed gets
    /// the tiles the blast passed through, all gets those and the walls it destroyed.
    /// </summary>
    public void Explosion(Direction direction, int distance, int damage, List<Tile> processed, List<Tile> all)
    {
        if (processed.Contains(this))
        {
            return;
        }
        processed.Add(this);
        all.Add(this);

        DamageOccupants(damage, direction);

        if (direction == Direction.All)
        {
            Spread(Direction.Up, distance, damage, processed, all);
            Spread(Direction.Down, distance, damage, processed, all);
            Spread(Direction.Left, distance, damage, processed, all);
            Spread(Direction.Right, distance, damage, processed, all);
        }
        else
        {
            Spread(direction, distance, damage, processed, all);
        }
    }

    private void Spread(Direction direction, int distance, int damage, List<Tile> processed, List<Tile> all)
    {
        if (distance <= 0)
        {
            return;
        }
        Tile next = GetNeighbour(direction);
        if (next == null || !next.existsInWorld)
        {
            return;
        }
        switch (next.type)
        {
            case TileType.PERMANENT_WALL:
            case TileType.PERMANENT_WALL_LIGHT:
                return;
            case TileType.DESTRUCTABLE_WALL:
            case TileType.COIN_WALL:
                next.DestroyWall(all);
                return;
            default:
                next.Explosion(direction, distance - 1, damage, processed, all);
                return;
        }
    }

    /// <summary>
    /// The wall stays in all (its effect is drawn where it stood) while a floor tile takes its
    /// place; a coin wall leaves a coin on that floor.
    /// </summary>
    private void DestroyWall(List<Tile> all)
    {
        all.Add(this);
        bool coinWall = type == TileType.COIN_WALL;
        MapGeneration map = MapGeneration.Instance;
        Tile floor = map.SwapTileType(this, TileType.FLOOR);
        GameAnalytics.GetInstance().wallsDestroyed++;
        if (coinWall && floor != null)
        {
            GameObject coin = map.coinPool.Borrow();
            coin.transform.position = floor.transform.position;
            coin.transform.rotation = Quaternion.Euler(0, 180, 0);
        }
    }

    private Tile GetNeighbour(Direction direction)
    {
        MapGeneration map = MapGeneration.Instance;
        switch (direction)
        {
            case Direction.Up:
                return map.GetTileAbove(this);
            case Direction.Down:
                return map.GetTileBelow(this);
            case Direction.Left:
                return map.GetTileToTheLeft(this);
            case Direction.Right:
                return map.GetTileToTheRight(this);
            default:
                return null;
        }
    }

    /// <summary>
    /// The occupants are read first, since a hit may take a piece off this tile.
    /// </summary>
    private void DamageOccupants(int damage, Direction direction)
    {
        GameObject hitEntity = entity;
        GameObject hitItem = item;
        Bomb hitBomb = bomb;
        if (hitEntity != null)
        {
            Damage(hitEntity, damage, direction);
        }
        if (hitItem != null)
        {
            Damage(hitItem, damage, direction);
        }
        if (hitBomb != null)
        {
            if (hitBomb.GetComponent<Damageable>() != null)
            {
                Damage(hitBomb.gameObject, damage, direction);
            }
            else
            {
                hitBomb.Explode();
            }
        }
    }

    private static void Damage(GameObject target, int damage, Direction direction)
    {
        Damageable damageable = target.GetComponent<Damageable>();
        if (damageable != null)
        {
            damageable.Damage(damage, direction);
        }
    }
}
