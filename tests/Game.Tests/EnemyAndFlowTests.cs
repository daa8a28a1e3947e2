/*
 * Drives the running game end to end through GameTest. Each test starts a seeded game with Play,
 * places enemies taken from MapGeneration's pools with Put, then steps the game with scripted Run
 * commands ("click", "key", "wait") and checks what results. The results checked are tile
 * coordinates via At, the MenuFlow screen, pool registries, singleton counters and the text view
 * from host.Show. The helpers DieOnOwnBomb and WalkUp bring a run to the continue screen or to a
 * given distance, and several tests chain them to reach game over and a new run. The last test
 * checks GridGraph alone, without a running game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies acting and dying, the continue/game-over flow and the best score. Seed 1 spawns the
/// player at column 7, row 1, with rows 0 and 2 open floor.
/// </summary>
public class EnemyAndFlowTests : GameTest
{
    /// <summary>
    /// These shortcuts read the singletons on every use, so after a respawn or a new run they give
    /// whatever map, player tile and screen the game has at that moment.
    /// </summary>
    MapGeneration Map { get { return MapGeneration.Instance; } }
    Tile PlayerTile { get { return Player.Instance.GetCurrentTile(); } }
    MenuFlow.Screen Screen { get { return MenuFlow.Instance.GetCurrentScreen(); } }

    /// <summary>
    /// Every game test below starts here: the seed fixes the map, and the two clicks go from the
    /// menus into a running game.
    /// </summary>
    void Play(int seed = 1)
    {
        Start(seed);
        Run("click Play\nclick CharacterPlay");
    }

    /// <summary>Borrows an enemy and stands it on a tile, as MapGeneration places one.</summary>
    T Put<T>(ObjectPool pool, int c, int r) where T : Component
    {
        // The enemy takes the tile's world position and a half turn about the vertical axis, and T
        // must be a component on the pool's objects for the returned value to be of use.
        GameObject go = pool.Borrow();
        go.transform.position = Map.GetTileFromPosition(c, r).transform.position;
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        return go.GetComponent<T>();
    }

    static string At(Component x)
    {
        // Needs a Moveable on the object, which bombs and enemies both have here; a main tile with
        // c 7 and r 1 gives "7,1", the string the assertions compare against.
        Tile t = x.GetComponent<Moveable>().GetCurrentMainTile();
        return t.c + "," + t.r;
    }

    void DieOnOwnBomb()
    {
        // A shield picked up on the way takes the first blast.
        for (int i = 0; i < 2 && Screen == MenuFlow.Screen.InGame; i++)
            Run("key Space 28\nwait 150");
        // Two Space presses at most; if the player still stands after both, the test fails here
        // rather than running on in the wrong screen.
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
    }

    /// <summary>
    /// One tile a key press towards the highest row the player can reach; enemies are cleared
    /// first, as a respawn clears them, since the walk is not about them.
    /// </summary>
    void WalkUp(int distance)
    {
        // The BFS below asks each tile whether it is free for this mover, so tiles it cannot enter
        // are never queued.
        Moveable mover = Player.Instance.GetComponent<Moveable>();
        // Each pass makes one move; the 300 cap ends a walk that cannot make progress, and the
        // assertion after the loop then fails with the current view.
        for (int i = 0; i < 300 && Screen == MenuFlow.Screen.InGame && Player.Instance.GetDistanceReached() < distance; i++)
        {
            // The whole map window, from the first row to one past the last and across every
            // column, is cleared before each step.
            Map.ClearAreaOfEnemies(Map.FirstRowIndex, Map.LastRowIndex + 1, 0, Map.Columns);
            // Breadth-first search from the player's tile; from maps each reached tile to the tile
            // it was reached from, with null marking the start.
            Tile start = PlayerTile, best = start;
            Dictionary<Tile, Tile> from = new Dictionary<Tile, Tile> { { start, null } };
            Queue<Tile> queue = new Queue<Tile>(from.Keys);
            while (queue.Count > 0)
            {
                Tile t = queue.Dequeue();
                // Only a strictly higher row replaces best, so among tiles on the highest
                // reachable row the first one dequeued, the nearest by steps, is kept.
                best = t.r > best.r ? t : best;
                foreach (Tile n in new[] { Map.GetTileAbove(t), Map.GetTileToTheLeft(t), Map.GetTileToTheRight(t), Map.GetTileBelow(t) })
                {
                    // Only free floor tiles above row FirstRowIndex + 1 are entered, and the
                    // ContainsKey check keeps any tile from being queued twice.
                    if (n != null && !from.ContainsKey(n) && n.type == TileType.FLOOR && n.r > Map.FirstRowIndex + 1 && n.IsFree(mover))
                    {
                        from[n] = t;
                        queue.Enqueue(n);
                    }
                }
            }
            // Walks back from best to the tile whose predecessor is the start; for start (7,1) and
            // best (7,4) reached through (7,2) and (7,3), this stops at (7,2), and W is pressed.
            Tile step = best;
            while (from[step] != null && from[step] != start)
                step = from[step];
            // W raises the row, S lowers it, A lowers the column and D raises it; when best is the
            // start itself, step equals start and D is pressed.
            Run("key " + (step.r > start.r ? "W" : step.r < start.r ? "S" : step.c < start.c ? "A" : "D") + " 24");
        }
        // host.Show() is the message on failure, so a stuck walk prints the game view.
        Assert.True(Player.Instance.GetDistanceReached() >= distance, host.Show());
    }

    [Fact]
    public void ABlockerWalksUpToThePlayerAndHaltsBesideIt()
    {
        Play();
        Blocker blocker = Put<Blocker>(Map.blockerPool, 2, 2);
        Blocker top = Put<Blocker>(Map.blockerPool, 4, Map.LastRowIndex);
        Run("wait 1");
        // A blast that does not kill knocks it a tile away; on the top row there is none above.
        Map.CreateInstaExplodeBomb(Map.GetTileFromPosition(3, 2));
        Map.CreateInstaExplodeBomb(Map.GetTileFromPosition(4, Map.LastRowIndex - 1));
        Run("wait 30");
        Assert.Equal("1,2", At(blocker));
        // Only the row is checked for the top blocker: it must still be on the last row.
        Assert.EndsWith("," + Map.LastRowIndex, At(top));
        Run("wait 240");
        // It stops where its next step would touch the player (7,1).
        Assert.Equal("5,1", At(blocker));
        Assert.True(Player.Instance.Alive);
    }

    [Fact]
    public void AKickerDropsABombAndKicksItDownAtThePlayer()
    {
        Play();
        Kicker kicker = Put<Kicker>(Map.kickerBlackPool, 7, 5);
        Run("wait 20");
        // Single fails the test unless exactly one black bomb is active, the one the kicker
        // dropped on its own tile.
        Bomb bomb = Map.blackBombPool.GetRegistryList().Select(p => (Bomb)p).Single(b => b.gameObject.activeSelf);
        Assert.Equal("7,5", At(bomb));
        Run("wait 35");
        // Jumped back off it, then walks into it.
        Assert.Equal("7,6", At(kicker));
        Run("wait 45");
        // The kick carried the bomb down column 7 to (7,2), next to the player at (7,1), whose
        // blast then ends the run.
        Assert.Equal("7,2", At(bomb));
        Run("wait 60");
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
    }

    [Fact]
    public void AKickerKicksABombBesideItOnlyWhenThePlayerIsOutOfItsLine()
    {
        Play();
        // With the map's own enemies gone, only the kickers placed below act.
        Map.ClearAreaOfEnemies(Map.FirstRowIndex, Map.LastRowIndex + 1, 0, Map.Columns);
        // Yellow kickers only chase, so a bomb moves only if it is kicked. The player is at (7, 1).
        bool Kicked(int kickerColumn, int kickerRow, int bombColumn, int bombRow)
        {
            Kicker kicker = Put<Kicker>(Map.kickerYellowPool, kickerColumn, kickerRow);
            Bomb bomb = Map.CreateKickableBomb(Map.GetTileFromPosition(bombColumn, bombRow), Bomb.BombType.BLACK).GetComponent<Bomb>();
            Run("wait 60");
            bool moved = At(bomb) != bombColumn + "," + bombRow;
            bomb.Remove();
            kicker.Remove();
            return moved;
        }
        Assert.False(Kicked(7, 6, 7, 5)); // down the player's column
        Assert.False(Kicked(3, 1, 4, 1)); // along the player's row
        Assert.True(Kicked(3, 0, 3, 1)); // up column 3, where nobody is
        // Once out of a bomb's line, a kicker seeks the player again.
        Kicker chaser = Put<Kicker>(Map.kickerYellowPool, 7, 6);
        Bomb seen = Map.CreateKickableBomb(Map.GetTileFromPosition(7, 5), Bomb.BombType.BLACK).GetComponent<Bomb>();
        Run("wait 30");
        seen.Remove();
        Run("wait 240");
        Assert.Equal("7,2", At(chaser));
    }

    [Fact]
    public void AKickerKilledMidKickComesBackFromItsPoolWithNoKickUnderWay()
    {
        Play();
        Kicker kicker = Put<Kicker>(Map.kickerBlackPool, 7, 5);
        // 20 steps is when the kicker of the previous test has just dropped its bomb, so a kick is
        // under way when the damage lands.
        Run("wait 20");
        Assert.NotEqual(Kicker.KickBehaviourState.None, kicker.kickState);
        kicker.Damage(100, Direction.Up);
        Run("wait 120");
        // Back in its pool: not checked out, its kick state reset to None and its moving animation
        // turned back on.
        Assert.False(kicker.CheckedOut);
        Assert.Equal(Kicker.KickBehaviourState.None, kicker.kickState);
        Assert.True(kicker.moveableAnimation.enabled);
    }

    [Fact]
    public void ATurretFiresDownItsColumnOnlyAtASeenPlayer()
    {
        Play();
        Put<Turret>(Map.turretPool, 7, 5);
        Put<Turret>(Map.turretPool, 3, 5);
        // Neither turret has fired yet after 230 steps: no touch bomb is active.
        Run("wait 230");
        Assert.DoesNotContain(Map.bombInstaExplodePool.GetRegistryList(), p => p.gameObject.activeSelf);
        Run("wait 60");
        // The touch bomb rolled down column 7 and burst on the player; column 3 saw no one.
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
        // The bombs flagged hasBeenRecycled are taken as the ones fired; the check on x relies on
        // a tile's x coordinate equalling its column, so 7 means the turret above the player
        // fired.
        List<Poolable> fired = Map.bombInstaExplodePool.GetRegistryList().Where(p => ((Bomb)p).hasBeenRecycled).ToList();
        Assert.Single(fired);
        Assert.Equal(7f, fired[0].transform.position.x);
    }

    [Fact]
    public void AZombieChasesThePlayerAndKillsIt()
    {
        Play();
        Zombie zombie = Put<Zombie>(Map.zombiePool, 2, 2);
        Run("wait 200");
        Assert.True(Player.Instance.Alive);
        Run("wait 120");
        // (6,1) is the tile left of the player at (7,1), where the zombie ends up when the player
        // dies.
        Assert.Equal("6,1", At(zombie));
        Assert.False(Player.Instance.Alive);
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
    }

    [Fact]
    public void TheUfoDropsSpikeBombsNearThePlayerThenLeaves()
    {
        Play();
        // Passing true to FindObjectsOfType includes inactive objects, so the UFO is found while
        // still hidden, and Single requires exactly one.
        UFO ufo = Object.FindObjectsOfType<UFO>(true).Single();
        Assert.False(ufo.gameObject.activeSelf);
        ufo.TriggerSequence();
        Run("wait 80");
        Assert.True(ufo.gameObject.activeSelf);
        Assert.DoesNotContain(Map.bombInstaExplodePool.GetRegistryList(), p => ((Bomb)p).hasBeenRecycled);
        Run("wait 200");
        List<Vector3> drops = Map.bombInstaExplodePool.GetRegistryList().Where(p => ((Bomb)p).hasBeenRecycled).Select(p => p.transform.position).ToList();
        Assert.Equal(3, drops.Count);
        // Each of the three drops lands within two tiles of the player at (7,1) on x and z, and
        // none on the player's own tile.
        Assert.All(drops, d => Assert.True(Mathf.Abs(d.x - 7) <= 2 && Mathf.Abs(d.z - 1) <= 2 && (d.x != 7 || d.z != 1)));
        Assert.False(ufo.gameObject.activeSelf);
    }

    [Fact]
    public void EachEnemyDiesToABlastAndGoesBackToItsPool()
    {
        Play();
        // The four enemies surround (7,7): the blocker above, the kicker to its left, the turret
        // to its right and the zombie below, so one blast there reaches them all.
        Component[] enemies =
        {
            Put<Blocker>(Map.blockerPool, 7, 8), Put<Kicker>(Map.kickerBlackPool, 6, 7),
            Put<Turret>(Map.turretPool, 8, 7), Put<Zombie>(Map.zombiePool, 7, 6),
        };
        Run("wait 1");
        Map.CreateInstaExplodeBomb(Map.GetTileFromPosition(7, 7));
        Run("wait 1");
        GameAnalytics stats = GameAnalytics.GetInstance();
        // A blocker takes half a blast: the first only knocks it back.
        Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { stats.blockerDestoryed, stats.blackKickerDestoryed, stats.turrentDestoryed, stats.zombiesDestroyed });
        Map.CreateInstaExplodeBomb(Map.GetTileFromPosition(7, 7));
        Run("wait 120");
        Assert.Equal(1, stats.blockerDestoryed);
        // Each enemy must be both checked in and inactive; e.name in the message shows which one
        // failed.
        Assert.All(enemies, e => Assert.False(e.GetComponent<Poolable>().CheckedOut || e.gameObject.activeSelf, e.name));
    }

    [Fact]
    public void FifteenCoinsBuyAContinueAfterThreeTwoOne()
    {
        Play();
        Bank.GetInstance().DepositCoins(15);
        DieOnOwnBomb();
        Run("click SpendCoins");
        // The continue takes all 15 coins, leaving 0.
        Assert.Equal(0, Bank.GetInstance().GetCoinBalance());
        Assert.Equal(MenuFlow.Screen.ContinueResume, Screen);
        Assert.Contains("ResumeCountdown: 3", host.Show());
        // After 100 steps the resume countdown shows 2; 190 more bring the game back to InGame.
        Run("wait 100");
        Assert.Contains("ResumeCountdown: 2", host.Show());
        Run("wait 90");
        Assert.Equal(MenuFlow.Screen.InGame, Screen);
        Assert.True(Player.Instance.Alive);
        // The resumed player stands on a floor tile free for its own Moveable.
        Assert.Equal(TileType.FLOOR, PlayerTile.type);
        Assert.True(PlayerTile.IsFree(Player.Instance.GetComponent<Moveable>()));
    }

    [Fact]
    public void AWatchedAdBuysAContinue()
    {
        Play();
        DieOnOwnBomb();
        // The countdown text is saved so the test can show it has not moved while the ad plays.
        string countdown = host.Scene.ContinueScreen.txtCountdown.text;
        Run("click AdContinue\nwait 170");
        // The ad plays (3 s) while the countdown waits; it covers the screen, so nothing can be
        // pressed a second time.
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
        Assert.Contains("buttons: \n", host.Show());
        // Execute answers "no button..." when the named button is not listed, which is how a
        // second press is shown to be impossible.
        Assert.StartsWith("no button", host.Execute("click AdContinue"));
        Assert.Equal(countdown, host.Scene.ContinueScreen.txtCountdown.text);
        Run("wait 20");
        Assert.Equal(MenuFlow.Screen.ContinueResume, Screen);
        Run("wait 190");
        Assert.Equal(MenuFlow.Screen.InGame, Screen);
        Assert.True(Player.Instance.Alive);
    }

    [Fact]
    public void TheContinueCountdownEndsOnGameOver()
    {
        Play();
        DieOnOwnBomb();
        // 300 steps bring the continue countdown to 5; 310 more run it out to the game over
        // screen.
        Run("wait 300");
        Assert.Contains("ContinueCountdown: 5", host.Show());
        Run("wait 310");
        string view = host.Show();
        Assert.Equal(MenuFlow.Screen.GameOver, Screen);
        Assert.Contains("CoinsToGoText: Coins to go: 100", view);
        Assert.Contains("GameOverGiftLabel: Free Gift", view);
        Assert.Contains("buttons: GameOverGift, AdForCoins, GameOverPlay, SharePhoto, GameOverHome", view);
    }

    [Fact]
    public void PlayAfterGameOverStartsANewRunAtTheSpawn()
    {
        Play();
        // The walk scrolls the map, so FirstRowIndex has moved past 0 by the time the player dies.
        WalkUp(3);
        Run("wait 300");
        DieOnOwnBomb();
        Assert.True(Map.FirstRowIndex > 0);
        // 610 is the 300 plus 310 steps the previous test needs for the countdown to reach game
        // over.
        Run("wait 610\nclick GameOverPlay");
        Assert.Equal(MenuFlow.Screen.InGame, Screen);
        // The new run starts the map again at row 0, with the player on the start spawn tile and
        // the distance back at 0.
        Assert.Equal(0, Map.FirstRowIndex);
        Assert.True(Player.Instance.Alive);
        Assert.Same(Map.GetStartSpawnTile(), PlayerTile);
        Assert.Contains("Distance: 0", host.Show());
    }

    [Fact]
    public void TheBestScoreRisesAndItsBannerFadesWhenPassed()
    {
        Play();
        WalkUp(3);
        Assert.Equal(3, GameAnalytics.GetInstance().bestScore);
        Assert.Contains("BestDistance: BEST 3", host.Show());
        WalkUp(22);
        // The best reached on the first run, read before dying, is the score the second run must
        // pass.
        int best = GameAnalytics.GetInstance().bestScore;
        DieOnOwnBomb();
        Run("wait 610\nclick GameOverPlay");
        MeshRenderer banner = host.Scene.BestScoreBanner.GetComponent<MeshRenderer>();
        // On the new run the best score banner shows until the player goes past it.
        Assert.True(banner.enabled);
        WalkUp(best + 1);
        Run("wait 40");
        // 40 steps after passing the old best, the banner's renderer has been turned off.
        Assert.False(banner.enabled);
        Assert.Contains("BestDistance: BEST " + GameAnalytics.GetInstance().bestScore, host.Show());
    }

    [Fact]
    public void TheContinueScreenNeedsFifteenCoinsAndAnAd()
    {
        Play();
        Bank.GetInstance().DepositCoins(14);
        DieOnOwnBomb();
        // With 14 coins, one short of the 15 a continue takes, the coin button is missing and only
        // the ad remains.
        Assert.Contains("buttons: AdContinue\n", host.Show());
        // No ad to show: game over at once.
        Services.AdNetwork.Available = false;
        Run("click AdContinue");
        Assert.Equal(MenuFlow.Screen.GameOver, Screen);
    }

    [Fact]
    public void AWalledOffEnemyGetsNoPathAndWanders()
    {
        Play();
        Zombie zombie = Put<Zombie>(Map.zombiePool, 1, 2);
        foreach (Tile t in new[] { Map.GetTileFromPosition(1, 1), Map.GetTileFromPosition(1, 3), Map.GetTileFromPosition(2, 2) })
            Map.CreateKickableBomb(t, Bomb.BombType.BLACK);
        Run("wait 30");
        Assert.Null(HeatMap.Instance.GetCheapestNeighbourTile(2, 1));
        Assert.True(zombie.wanderBehaviour.enabled);
        Assert.Equal("1,2", At(zombie));
        // Removing the bomb on (2,2) opens a way out, and after one step the heat map names that
        // tile and the zombie stops wandering.
        Map.GetTileFromPosition(2, 2).GetBomb().Remove();
        Run("wait 1");
        Assert.Same(Map.GetTileFromPosition(2, 2), HeatMap.Instance.GetCheapestNeighbourTile(2, 1));
        Assert.False(zombie.wanderBehaviour.enabled);
    }

    [Fact]
    public void GridGraphDistancesGoAroundDisabledNodes()
    {
        GridGraph graph = GridGraph.BuildGrid(3, 4);
        graph.Dijkstra(graph.nodes[0]);
        // 5 is 2 rows down plus 3 columns across, the distance from the first node to the last on
        // a grid of 3 rows with 4 nodes per row, as the width 4 given to GetIndex shows.
        Assert.Equal(5, graph.nodes[11].distance);
        // Walling off row 0 column 1 and row 1 column 1 sends the path to (0,2) down round row 2.
        graph.nodes[GridGraph.GetIndex(0, 1, 4)].enabled = false;
        graph.nodes[GridGraph.GetIndex(1, 1, 4)].enabled = false;
        graph.Dijkstra(graph.nodes[0]);
        // Node 1 keeps int.MaxValue, the value for a node the search never reaches.
        Assert.Equal(int.MaxValue, graph.nodes[1].distance);
        // Round the wall the path to (0,2) runs (1,0), (2,0), (2,1), (2,2), (1,2), (0,2): 6 steps.
        Assert.Equal(6, graph.nodes[GridGraph.GetIndex(0, 2, 4)].distance);
    }
}
