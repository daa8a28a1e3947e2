using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs on the seed-1 map (At(column, row)): spawn at (7, 1); rows 0-2 and 6 are open floor between
/// permanent walls in columns 0 and 14; rows 3 and 5 alternate floor (odd columns) and permanent
/// wall, with destructible walls at (5, 5) and (9, 5); row 4 is floor with destructible walls at
/// (6, 4) and (8, 4); column 7 is open up to row 9, column 3 up to row 13.
/// </summary>
public class RunTests : GameTest
{
    static MapGeneration Map { get { return MapGeneration.Instance; } }
    static Player Player { get { return Player.Instance; } }
    static Tile Here { get { return Player.Instance.GetCurrentTile(); } }

    static Tile At(int c, int r)
    {
        return Map.GetTileFromPosition(c, r);
    }

    /// <summary>
    /// Picks the first character and plays; the enemies are then cleared as a respawn clears them,
    /// so their wandering cannot block the routes below.
    /// </summary>
    void StartRun(int seed = 1)
    {
        Start(seed);
        Run("click Play\nclick CharacterPlay");
        Map.ClearAreaOfEnemies(Map.FirstRowIndex, Map.LastRowIndex + 1, 0, Map.Columns);
    }

    /// <summary>Borrows an item from its pool and sets it on the tile, as MapGeneration places items.</summary>
    static void Put(ObjectPool pool, Tile tile)
    {
        pool.Borrow().transform.position = tile.transform.position;
    }

    static Bomb PutBomb(int c, int r)
    {
        return Map.CreateKickableBomb(At(c, r), Bomb.BombType.BLACK).GetComponent<Bomb>();
    }

    static Tile TileOf(Bomb bomb)
    {
        return bomb.GetComponent<Moveable>().GetCurrentMainTile();
    }

    string Where { get { return host.Show(); } }

    [Fact]
    public void ChoosingACharacterStartsARunOnTheSpawnTile()
    {
        StartRun();

        Assert.Equal(MenuFlow.Screen.InGame, MenuFlow.Instance.GetCurrentScreen());
        Assert.Equal(26, Map.Rows);
        Assert.Equal(25, Map.LastRowIndex - Map.FirstRowIndex);
        Assert.All(Enumerable.Range(Map.FirstRowIndex, 26), r => Assert.Contains(Enumerable.Range(0, Map.Columns), c => At(c, r) != null));
        Assert.NotNull(Here);
        Assert.Same(Map.GetStartSpawnTile(), Here);
        List<string> hud = host.VisibleTexts();
        Assert.Contains("Distance: 0", hud);
        Assert.Contains("BestDistance: BEST 0", hud);
        Assert.Contains("Coins: 0", hud);
    }

    [Fact]
    public void KeysAndSwipesMoveThePlayerUntilAWallStopsIt()
    {
        StartRun();

        Run("key W 24");
        Assert.True(Here == At(7, 2), Where);
        // A swipe keeps the player running until the wall in column 0 stops it.
        Run("swipe left\nwait 240");
        Assert.True(Here == At(1, 2), Where);
        Assert.Equal(TileType.PERMANENT_WALL, At(0, 2).type);
        float x = Player.transform.position.x;
        Run("wait 30");
        Assert.Equal(x, Player.transform.position.x);
        Assert.Equal(Movement.MoveLeft, Player.GetComponent<Moveable>().MovementState);
    }

    [Fact]
    public void AHeldBombDestroysADestructibleWallAndSparesPermanentWalls()
    {
        StartRun();
        int walls = GameAnalytics.GetInstance().wallsDestroyed;

        // Round the permanent wall at (4, 3) to (4, 4), drop the bomb there, then step out of its
        // reach to (3, 5).
        Run("key A 96\nkey W 72\nkey D 24");
        Assert.True(Here == At(4, 4), Where);
        Run("key Space 28");
        Assert.True(Here.HasBomb(), Where);
        Run("key A 24\nkey W 24\nwait 120");

        Assert.True(At(6, 4).type == TileType.FLOOR, Where);
        Assert.Equal(walls + 1, GameAnalytics.GetInstance().wallsDestroyed);
        Assert.Equal(TileType.PERMANENT_WALL, At(4, 5).type);
        Assert.Equal(TileType.PERMANENT_WALL, At(4, 3).type);
        Assert.True(Player.Alive);
    }

    [Fact]
    public void WalkingIntoABombKicksItAway()
    {
        StartRun();
        Bomb bomb = PutBomb(7, 3); // unlit, two tiles up the player's column

        Run("key W 60\nwait 60");

        Assert.True(TileOf(bomb).r > 3, Where);
        Assert.Equal(7, TileOf(bomb).c);

        // The pool hands the same bomb back: kicked right against the wall in column 14, it stays
        // put rather than sliding on up, in its first kick's direction.
        bomb.Explode();
        Assert.Same(bomb, PutBomb(13, 2));
        Run("key S 24\nkey D 180\nwait 60");
        Assert.True(TileOf(bomb) == At(13, 2), Where);
    }

    [Fact]
    public void RowsFallBehindAndNewRowsComeAhead()
    {
        StartRun();
        Tile front = At(7, 0);

        Run("wait 250");
        Assert.False(front.existsInWorld);

        // Up column 3 to row 12: fewer than 15 rows are left ahead, so rows come ahead at once.
        Run("key A 96\nkey W 264\nwait 30");
        Assert.True(Here.r >= 11, Where);
        Assert.True(Map.LastRowIndex >= Here.r + Map.minRowsInFrontOfPlayer, Where);
        Assert.True(Map.FirstRowIndex >= 1);
        Assert.Equal(Map.FirstRowIndex + 25, Map.LastRowIndex);
        Assert.Null(At(7, 0));
        // At the script's own fall rate, rows start to fall faster than they land; moving the map
        // on a row at once recycles all those still falling.
        Map.fallRateSpeed = 0.2f;
        Run("wait 60");
        int first = Map.FirstRowIndex;
        Map.GenerateNewRows(1);
        Assert.Equal(first + 1, Map.FirstRowIndex);
        Assert.Equal(first + 26, Map.LastRowIndex);
    }

    [Fact]
    public void AsTheEdgeNearsTheCameraShakesAndThenTheFallingRowKillsThroughAShield()
    {
        StartRun();
        Player.AddShield();
        // The camera follows the player a row up, then shakes around that point and never drifts.
        Run("key W 24\nwait 120");
        Vector3 followed = Player.transform.position + host.Scene.CameraTrack.cameraPositionOffset;
        float radius = host.Scene.CameraShake.maxShakeAmount, farthest = 0f;
        for (int frame = 0; frame < 900 && Player.Alive; frame++)
        {
            Run("wait 1");
            Vector3 off = Camera.main.transform.position - followed;
            farthest = Mathf.Max(farthest, new Vector2(off.x, off.z).magnitude);
        }
        Assert.InRange(farthest, 0.01f, radius);
        Run("wait 120");
        Assert.False(Player.Alive);
        Assert.Equal(MenuFlow.Screen.Continue, MenuFlow.Instance.GetCurrentScreen());
    }

    [Fact]
    public void ACoinAndEachPowerUpIsCollected()
    {
        StartRun();
        Moveable moveable = Player.GetComponent<Moveable>();
        float speed = moveable.moveSpeed;
        Put(Map.coinPool, At(7, 2));
        Put(Map.shieldPool, At(7, 3));
        Put(Map.speedBoostPool, At(7, 4));
        Put(Map.superSizePool, At(7, 5));

        Run("key W 90");
        Assert.True(Here == At(7, 5), Where);
        Assert.Equal(1, Bank.GetInstance().GetCoinBalance());
        Assert.Contains("Coins: 1", host.VisibleTexts());
        Assert.True(moveable.moveSpeed > speed);

        // Standing on its own super-sized bomb: the shield takes the hit, the blast reaches a wall
        // 5 rows up that a normal bomb (3) would not.
        Run("hold 30");
        Assert.True(Here.HasBomb(), Where);
        Run("wait 150");
        Assert.True(Player.Alive, Where);
        Assert.False(Player.HasShield());
        Assert.Equal(TileType.FLOOR, At(7, 10).type);

        Run("wait 200");
        Assert.Equal(speed, moveable.moveSpeed);
    }

    [Fact]
    public void IsFreeFollowsTheMoversCollisionMask()
    {
        StartRun();
        Moveable player = Player.GetComponent<Moveable>();
        Tile floor = At(7, 3), wall = At(6, 3), crate = At(6, 4);

        // Each wall kind blocks the masks that hold its own flag.
        Assert.True(floor.IsFree(player));
        Assert.False(wall.IsFree(player));
        Assert.False(crate.IsFree(player));
        Assert.True(wall.IsFree(0, Collision.DestructableWall, null, false));
        Assert.False(crate.IsFree(0, Collision.DestructableWall, null, false));
        Assert.True(crate.IsFree(0, Collision.PermanentWall, null, false));

        // A bomb blocks a mask with Bomb in it, but never the bomb itself.
        Bomb bomb = PutBomb(7, 3);
        Assert.False(floor.IsFree(player));
        Assert.True(floor.IsFree(0, Collision.PermanentWall | Collision.DestructableWall, null, false));
        Assert.True(floor.IsFree(bomb.moveable));

        // The player's tile blocks a mask holding the player's collideType, not the player itself.
        Assert.False(Here.IsFree(Collision.Enemy, Collision.Player, null, false));
        Assert.True(Here.IsFree(Collision.Enemy, Collision.Enemy, null, false));
        Assert.True(Here.IsFree(player));

        // Once the front row has dropped its tiles are free for no one.
        Run("wait 250");
        Tile dropped = At(7, Map.FirstRowIndex);
        Assert.False(dropped.existsInWorld);
        Assert.False(dropped.IsFree(0, 0, null, false));
    }

    [Fact]
    public void ABlastStopsAtWallsAndSetsOffBombsInReach()
    {
        StartRun();
        // Around a bomb at (4, 4): unlit bombs behind the permanent wall above, behind the
        // destructible wall to the right (both within 3 tiles), and two tiles to the left.
        PutBomb(4, 6);
        PutBomb(7, 4);
        Bomb inReach = PutBomb(2, 4);

        Bomb lit = PutBomb(4, 4);
        lit.StartFuse();
        Run("wait 30");
        // Half a second in, the fuse has half a second less left.
        Assert.InRange(lit.TimeRemaining(), lit.fuseTime - 0.6f, lit.fuseTime - 0.4f);
        Run("wait 120");

        Assert.Equal(TileType.FLOOR, At(6, 4).type);
        Assert.True(At(4, 6).HasBomb(), Where);
        Assert.True(At(7, 4).HasBomb(), Where);
        Assert.False(At(2, 4).HasBomb(), Where);
        Assert.True(inReach.hasBeenRecycled); // set off, not pushed away
    }
}
