/*
 * Drives a pooled grid enemy. It walks toward the player along a heat map and wanders when the map
 * offers no neighbour. It backs away from bombs it can see and pushes bombs on the tiles next to
 * it. When flagged as a kicker, it also drops its own bomb and kicks it at the player. Each
 * LateUpdate re-decides the high-level state: IdleBehaviour picks Seeking, Fleeing or Wandering,
 * the seek, wander, kick and flee steps then run in that order, and KickBehaviour sets the state
 * back to Idle whenever no drop-and-kick sequence is under way. That sequence is held in kickState
 * and moves one phase step per frame, gated on Animator state names: DropBomb first, then JumpBack
 * and MoveInto, or FallOff when the bomb leaves the tile at once. On death, Update waits for the
 * Die animation and returns the object to the pool for its colour, and Clean with Reset make it
 * ready for reuse.
 */
using UnityEngine;
using System;

/// <summary>
/// Moveable is fetched in Start and carries every step, stop and jump, so Unity adds one whenever
/// this component is added.
/// </summary>
[RequireComponent(typeof(Moveable))]
public class Kicker : Poolable, IEntity {

    /// <summary>
    /// The colour picks the bomb type created in DropBomb, the pool Remove returns to and the
    /// analytics counter Damage raises.
    /// </summary>
    public enum KickerType {
        RED,
        ORANGE,
        YELLOW,
        BLACK,
    }

    /// <summary>
    /// Phase of one drop-and-kick sequence; None means no sequence is under way, and the switch in
    /// KickBehaviour runs one phase method per frame.
    /// </summary>
    public enum KickBehaviourState {
        None,
        DropBomb,
        JumpBack,
        MoveInto,
        FallOff
    }

    /// <summary>
    /// High-level AI state; KickBehaviour sets it back to Idle whenever kickState is None, and
    /// IdleBehaviour re-chooses it at the start of the next LateUpdate, so only Kicking lasts
    /// across frames.
    /// </summary>
    public enum KickerState {
        Seeking,
        Kicking,
        Fleeing,
        Wandering,
        Idle
    }

    /// <summary>
    /// Range handed to the player visibility scans in KickBehaviour; a player further away along
    /// the row or column does not start a kick.
    /// </summary>
    public int kickRange = 10;
    public KickerType kickerType;
    public Animator animator;
    public GameObject BombPrefab;
    private HeatMap heatmap;
    private Moveable moveable;
    private MapGeneration map;
    public MoveableAnimation moveableAnimation;
    private Tile currentMainTile;
    /// <summary>
    /// Only when true does KickBehaviour run the cooldown and the drop-and-kick sequence; other
    /// instances still seek, wander, flee and push neighbouring bombs.
    /// </summary>
    public bool kicker = false;
    /// <summary>
    /// Seconds since the current drop began; it drives the ease onto the tile centre in DropBomb
    /// and is cleared when DropBomb hands over.
    /// </summary>
    private float dropBombTime = 0f;
    /// <summary>
    /// Seconds left before another kick may start; set to kickCooldownTime in KickBomb and set
    /// again when the bomb is actually created.
    /// </summary>
    private float currentKickCooldown = 0f;
    private bool canKick = false;
    /// <summary>
    /// Things that block the kicker's retreat tiles in KickBehaviour and its jump targets in the
    /// JumpBack helpers; IsKickBlocked writes the same set inline.
    /// </summary>
    private Collision collidesWith = Collision.Player | Collision.PermanentWall | Collision.DestructableWall | Collision.Turret | Collision.Bomb;
    public float kickCooldownTime = 5f;
    /// <summary>
    /// Duration handed to every Moveable jump call in the JumpBack helpers and FallOff.
    /// </summary>
    public float jumpTime = 2f;
    public KickBehaviourState kickState = KickBehaviourState.None;
    public KickerState kickerState = KickerState.Wandering;
    /// <summary>
    /// Direction the bomb is to be sent, toward the seen player; JumpBack jumps to the opposite
    /// side first and MoveInto then walks along this direction.
    /// </summary>
    private Direction kickTo = Direction.None;
    /// <summary>
    /// Tile the bomb was dropped on; JumpBack compares the current tile with it to tell when a jump
    /// has landed, and takes its neighbours as jump targets.
    /// </summary>
    private Tile kickStartTile;
    private Bomb justKicked;
    /// <summary>
    /// Seconds spent in MoveInto; cleared whenever a sequence ends.
    /// </summary>
    private float currentActionTime = 0f;

    /// <summary>
    /// Upper limit on MoveInto: after one second of walking in the kick direction the sequence ends
    /// even if nothing blocked it.
    /// </summary>
    private const float actionTime = 1f;
    /// <summary>
    /// Keeps the DropBomb trigger from being set more than once per drop.
    /// </summary>
    private bool animationDropBombTriggered = false;
    public AudioSource dropBombAudioSource;
    public AudioSource deathAudioSource;
    /// <summary>
    /// Lets DropBomb create the bomb only once per sequence; cleared when DropBomb moves on to
    /// FallOff or JumpBack.
    /// </summary>
    private bool bombDropped = false;

    public WanderBehaviour wanderBehaviour;

    /// <summary>
    /// Starts at 100; Damage subtracts from it, and death begins at zero or below.
    /// </summary>
    private int health = 100;
    /// <summary>
    /// Cleared by Damage on death; while false, LateUpdate does nothing and Update only waits for
    /// the death animation.
    /// </summary>
    private bool alive = true;
    /// <summary>
    /// Probability from 0 to 1, compared with a uniform roll on death; 0.1 gives roughly one coin
    /// in ten deaths.
    /// </summary>
    public float coinDropChance = 0.1f;

    public GameObject deathEffectPrefab;

    /// <summary>
    /// Neighbour lookups bound to the map's methods in Start, so DetectPlayer scans and flee tests
    /// can walk in a fixed direction; they stay null until Start runs.
    /// </summary>
    private DetectPlayer.GetNextTile BelowTile;
    private DetectPlayer.GetNextTile AboveTile;
    private DetectPlayer.GetNextTile LeftTile;
    private DetectPlayer.GetNextTile RightTile;

    /// <summary>
    /// Caches the singletons and binds the direction delegates before Init, so both the map and the
    /// heat map must exist when this object starts.
    /// </summary>
    private void Start() {
        heatmap = HeatMap.Instance;
        moveable = GetComponent<Moveable>();
        map = MapGeneration.Instance;
        kickState = KickBehaviourState.None;

        BelowTile = map.GetTileBelow;
        AboveTile = map.GetTileAbove;
        LeftTile = map.GetTileToTheLeft;
        RightTile = map.GetTileToTheRight;


        Init();
    }

    /// <summary>
    /// Animator parameter hashes; they are zero until Init runs, so the running-animation helpers
    /// should not be used before it.
    /// </summary>
    int nagivatingHash = 0;
    int runningHash = 0;

    /// <summary>
    /// Sets the kicker loose in Wandering, with the wander component switched on and freshly
    /// initialised; Start calls it once the delegates are bound.
    /// </summary>
    public override void Init() {
        nagivatingHash = Animator.StringToHash("Navigating");
        runningHash = Animator.StringToHash("Running");

        wanderBehaviour.enabled = true;
        wanderBehaviour.Init();

        kickerState = KickerState.Wandering;
        base.Init();
    }

    /// <summary>
    /// Prepares a pooled instance for reuse: calls RemoveAll on the Moveable and switches it back
    /// on, since Update disables it while dead, resets the fall component and then clears this
    /// component's per-life fields through Reset.
    /// </summary>
    protected override void Clean() {
        GetComponent<Moveable>().RemoveAll();
        GetComponent<Moveable>().enabled = true;
        GetComponent<EntityFall>().Reset();
        GetComponent<Kicker>().Reset();
    }

    /// <summary>
    /// Sets both Navigating and Running through the hashes cached in Init; DisableRunningAnimations
    /// clears the same pair.
    /// </summary>
    private void EnableRunningAnimations() {
        animator.SetBool(nagivatingHash, true);
        animator.SetBool(runningHash, true);
    }

    private void DisableRunningAnimations() {
        animator.SetBool(nagivatingHash, false);
        animator.SetBool(runningHash, false);
    }

    /// <summary>
    /// Ends a life: spawns the optional death effect at the current position, then hands the object
    /// back to its pool through Remove.
    /// </summary>
    private void RemoveChaser() {

        if ( deathEffectPrefab != null ) {
            GameObject effect = Instantiate(deathEffectPrefab);
            effect.transform.position = transform.position;
        }

        Remove();
    }

    /// <summary>
    /// While dead, movement is frozen and the object is removed only once the Die state has played
    /// through: in that state, outside any transition, with normalizedTime at 1 or more, which is
    /// one full play.
    /// </summary>
    private void Update() {

        if(!alive){
            moveable.enabled = false;
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("Die")){
                if(!animator.IsInTransition(0)){
                    if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f){
                        RemoveChaser();
                    }
                }
            }

            return;
        }

        // The tile is refreshed here only while Moveable is enabled; CheckValid refreshes it again
        // before any AI runs.
        if ( moveable.enabled) {
            currentMainTile = moveable.GetCurrentMainTile();
        }

        if (currentMainTile == null ) {
            return;
        }
    }

    /// <summary>
    /// Gate for LateUpdate: refreshes currentMainTile and fails when dead or off the grid, so every
    /// behaviour after it can use currentMainTile directly.
    /// </summary>
    private bool CheckValid() {

        if ( !alive ) {
            return false;
        }

        currentMainTile = moveable.GetCurrentMainTile();

        if (currentMainTile == null ) {
            return false;
        }

        return true;

    }
    /// <summary>
    /// Checks all four directions from one tile, passed as both tiles, and discards the direction
    /// and time.
    /// </summary>
    private bool WithinBombRange(Tile tile) {
        Direction bombDirection = Direction.None;
        float bombTimeRemaining = -1f;
        return WithinBombRange(tile, tile, out bombDirection, out bombTimeRemaining);
    }

    /// <summary>
    /// Scans up to 6 tiles in each of the four directions, first from secondaryTile and then from
    /// tile, and returns true when any scan sees a bomb. Each hit overwrites bombDir, so the last
    /// hit wins in the order Down, Up, Left, Right, with tile after secondaryTile. For example,
    /// bombs both below and to the right of tile give Right. bombTimeRemaining keeps whatever the
    /// final call wrote, which is the rightward scan from tile.
    /// </summary>
    private bool WithinBombRange(Tile tile, Tile secondaryTile, out Direction bombDirection, out float bombTimeRemaining) {
        bool canSeeBomb = false;
        bool canSeeBombAbove = false;
        bool canSeeBombToLeft = false;
        bool canSeeBombToRight = false;

        Direction bombDir = Direction.None;

        bombTimeRemaining = -1;

        if ( DetectPlayer.IsBombVisible(BelowTile, secondaryTile, out bombTimeRemaining, 6)) {
            canSeeBomb = true;
            bombDir = Direction.Down;

        }

        if (DetectPlayer.IsBombVisible(AboveTile, secondaryTile, out bombTimeRemaining, 6)) {
            canSeeBombAbove = true;
            bombDir = Direction.Up;
        }

        if (DetectPlayer.IsBombVisible(LeftTile, secondaryTile, out bombTimeRemaining, 6)) {
            canSeeBombToLeft = true;
            bombDir = Direction.Left;
        }

        if (DetectPlayer.IsBombVisible(RightTile, secondaryTile, out bombTimeRemaining, 6)) {
            canSeeBombToRight = true;
            bombDir = Direction.Right;
        }

        if (DetectPlayer.IsBombVisible(BelowTile, tile, out bombTimeRemaining, 6)) {
            canSeeBomb = true;
            bombDir = Direction.Down;

        }

        if (DetectPlayer.IsBombVisible(AboveTile, tile, out bombTimeRemaining, 6)) {
            canSeeBombAbove = true;
            bombDir = Direction.Up;
        }

        if (DetectPlayer.IsBombVisible(LeftTile, tile, out bombTimeRemaining, 6)) {
            canSeeBombToLeft = true;
            bombDir = Direction.Left;
        }

        if (DetectPlayer.IsBombVisible(RightTile, tile, out bombTimeRemaining, 6)) {
            canSeeBombToRight = true;
            bombDir = Direction.Right;
        }

        bombDirection = bombDir;

        return canSeeBomb || canSeeBombAbove || canSeeBombToLeft || canSeeBombToRight;
    }

    /// <summary>
    /// A direction counts as good only if the neighbours of both the main and the secondary tile in
    /// that direction exist, are free for this moveable and are not in sight of a bomb themselves;
    /// bombTimeRemaining is always returned as -1.
    /// </summary>
    private bool IsGoodFleePath(DetectPlayer.GetNextTile nextTile, out float bombTimeRemaining) {
        Direction bombDirection = Direction.None;
        bombTimeRemaining = -1f;

        Tile moveableSecondaryTile = moveable.GetCurrentSecondaryTile();

        if (currentMainTile == null || moveableSecondaryTile == null) {
            return false;
        }

        if(nextTile(moveableSecondaryTile) == null){
            return false;
        }

        if(nextTile(currentMainTile) == null){
            return false;
        }

        if (nextTile(currentMainTile).IsFree(moveable)
            && !WithinBombRange(nextTile(currentMainTile))
            && nextTile(moveable.GetCurrentSecondaryTile()).IsFree(moveable)
            && !WithinBombRange(nextTile(moveable.GetCurrentSecondaryTile()))) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For a bomb seen below: step left out of its column if that is good, else right, and only if
    /// neither side is good run straight up; the tile above is not tested.
    /// </summary>
    private Direction GetBestFleeUpPath() {
        float bombTimeRemaining = -1;

        Direction direction = Direction.None;

        float bestTimeRemaining = float.MaxValue;


        if (!IsGoodFleePath(LeftTile, out bombTimeRemaining)) {
            bestTimeRemaining = bombTimeRemaining;

            direction = Direction.Left;

            if (!IsGoodFleePath(RightTile, out bombTimeRemaining)) {
                direction = Direction.Up;
            } else {
                direction = Direction.Right;
            }

        } else {
            direction = Direction.Left;
        }

        return direction;
    }

    /// <summary>
    /// Mirror of the up case for a bomb seen above: left, then right, otherwise straight down.
    /// </summary>
    private Direction GetBestFleeDownPath() {
        float bombTimeRemaining = -1;

        Direction direction = Direction.None;

        float bestTimeRemaining = float.MaxValue;


        if (!IsGoodFleePath(LeftTile, out bombTimeRemaining)) {
            bestTimeRemaining = bombTimeRemaining;

            direction = Direction.Left;

            if (!IsGoodFleePath(RightTile, out bombTimeRemaining)) {
                direction = Direction.Down;
            } else {
                direction = Direction.Right;
            }
        } else {
            direction = Direction.Left;
        }

        return direction;
    }

    /// <summary>
    /// For a bomb seen to the right: prefer up, then down, otherwise straight left, again without
    /// testing the tile to the left.
    /// </summary>
    private Direction GetBestFleeLeftPath() {
        float bombTimeRemaining = -1;

        Direction direction = Direction.None;

        float bestTimeRemaining = float.MaxValue;

        if (!IsGoodFleePath(AboveTile, out bombTimeRemaining)) {
            bestTimeRemaining = bombTimeRemaining;

            if (!IsGoodFleePath(BelowTile, out bombTimeRemaining)) {
                direction = Direction.Left;
            } else {
                direction = Direction.Down;
            }

        } else {
            direction = Direction.Up;
        }

        return direction;
    }

    /// <summary>
    /// For a bomb seen to the left: up, then down, otherwise straight right.
    /// </summary>
    private Direction GetBestFleeRightPath() {
        float bombTimeRemaining = -1;

        Direction direction = Direction.None;

        float bestTimeRemaining = float.MaxValue;

        if (!IsGoodFleePath(AboveTile, out bombTimeRemaining)) {
            bestTimeRemaining = bombTimeRemaining;

            if (!IsGoodFleePath(BelowTile, out bombTimeRemaining)) {
                direction = Direction.Right;
            } else {
                direction = Direction.Down;
            }

        } else {
            direction = Direction.Up;
        }

        return direction;
    }

    /// <summary>
    /// Turns the side the bomb was seen on into an escape away from it; for example, a bomb above
    /// (Up) leads to GetBestFleeDownPath, and any other direction, such as None, gives None.
    /// </summary>
    private Direction GetBestFleePath(Direction bombDirection) {
        switch (bombDirection) {

            case Direction.Up:
                return GetBestFleeDownPath();
            case Direction.Down:
                return GetBestFleeUpPath();
            case Direction.Left:
                return GetBestFleeRightPath();
            case Direction.Right:
                return GetBestFleeLeftPath();

        }
        return Direction.None;
    }

    /// <summary>
    /// Follows the heat map one tile at a time. The cheapest neighbour is stepped onto only if it
    /// is directly above, below, left or right and not in sight of a bomb, tested in that order.
    /// Nothing moves while a drop-and-kick sequence is under way.
    /// </summary>
    private void SeekBehaviour() {
        if (kickerState == KickerState.Seeking) {

            Tile nextTile = heatmap.GetCheapestNeighbourTile(currentMainTile.r, currentMainTile.c);

            // Player was lost
            if ( nextTile == null ) {
                kickerState = KickerState.Wandering;
                wanderBehaviour.Reset();
                wanderBehaviour.enabled = true;
                return;
            }

            if (kickState == KickBehaviourState.None) {
                if (map.GetTileAbove(currentMainTile) == nextTile && !WithinBombRange(map.GetTileAbove(currentMainTile))) {
                    EnableRunningAnimations();
                    moveable.MoveUp();
                } else if (map.GetTileBelow(currentMainTile) == nextTile && !WithinBombRange(map.GetTileBelow(currentMainTile))) {
                    EnableRunningAnimations();
                    moveable.MoveDown();
                } else if (map.GetTileToTheLeft(currentMainTile) == nextTile && !WithinBombRange(map.GetTileToTheLeft(currentMainTile))) {
                    EnableRunningAnimations();
                    moveable.MoveLeft();
                } else if (map.GetTileToTheRight(currentMainTile) == nextTile && !WithinBombRange(map.GetTileToTheRight(currentMainTile))) {
                    EnableRunningAnimations();
                    moveable.MoveRight();
                } else {
                    // A cheapest tile that is in bomb sight, or that is no direct neighbour,
                    // leaves the kicker standing still for this frame.
                    DisableRunningAnimations();
                    moveable.Stop();
                }
            }
        }

    }

    /// <summary>
    /// kickingBomb is set when TryKickNeighbourBomb starts a push; kickAnimationStarted records
    /// that the kick state has been entered, so the wait can tell "not started yet" apart from
    /// "finished".
    /// </summary>
    private bool kickAnimationStarted = false;
    private bool kickingBomb = false;

    /// <summary>
    /// Returns true from the start of a push until the Animator has entered and then left the kick
    /// state. Before the state is seen it keeps returning true; once seen, it returns whether the
    /// state is still current. LateUpdate skips all AI during that time.
    /// </summary>
    private bool IsKickingAnimationPlaying() {
        if(!kickingBomb){
            return false;
        }

        if ( animator.GetCurrentAnimatorStateInfo(0).IsName("kick")){
            kickAnimationStarted = true;
        }

        if ( !kickAnimationStarted ) {
            return true;
        }


        return animator.GetCurrentAnimatorStateInfo(0).IsName("kick");
    }

    /// <summary>
    /// With a cheapest heat-map neighbour, it flees if that tile or the secondary tile is in sight
    /// of a bomb and seeks otherwise; with no neighbour it wanders.
    /// </summary>
    private void IdleBehaviour() {
        if ( kickerState == KickerState.Idle ) {
            if ( heatmap.GetCheapestNeighbourNode(currentMainTile.r, currentMainTile.c) != null ) {

                Tile cheapestTile = heatmap.GetCheapestNeighbourTile(currentMainTile.r, currentMainTile.c);
                Direction bombDirection;
                float bombTimeRemaining;
                if ( WithinBombRange(cheapestTile, moveable.GetCurrentSecondaryTile(), out bombDirection, out bombTimeRemaining) ) {
                    kickerState = KickerState.Fleeing;
                } else {
                    kickerState = KickerState.Seeking;
                }

            } else {
                kickerState = KickerState.Wandering;
            }
        }
    }

    /// <summary>
    /// Set by JumpBack when the jump could not go opposite the kick; on landing, JumpBack then ends
    /// the sequence instead of going on to MoveInto.
    /// </summary>
    private bool aborted = false;

    /// <summary>
    /// Hands control between this script and the wander component. As soon as the heat map offers a
    /// neighbour while wandering, the component is switched off and seeking starts, and in every
    /// other state it is kept off. Here Reset runs only when the component is being switched back
    /// on.
    /// </summary>
    private void WanderBehaviour() {
        if ( kickerState == KickerState.Wandering ) {
            if ( heatmap.GetCheapestNeighbourTile(currentMainTile.r, currentMainTile.c) != null ) {
                wanderBehaviour.enabled = false;
                kickerState = KickerState.Seeking;
                return;
            }

            if ( !wanderBehaviour.enabled ) {
                wanderBehaviour.Reset();
                wanderBehaviour.enabled = true;
            }


        } else {
            wanderBehaviour.enabled = false;
        }
    }

    /// <summary>
    /// This runs only on kickers flagged "kicker"; the others only go back to Idle. The cooldown
    /// counts down to 0, and a new drop-and-kick can start only at exactly 0 and only while
    /// seeking with no sequence active.
    /// </summary>
    private void KickBehaviour() {
        if ( kicker ) {
            #region cooldown
            currentKickCooldown -= Time.deltaTime;
            if (currentKickCooldown < 0) {
                // Clamping to 0 is what makes the exact comparison below dependable for a float
                // that is counted down by frame time.
                currentKickCooldown = 0;
            }

            if (currentKickCooldown == 0) {
                canKick = true;
            } else {
                canKick = false;
            }
            #endregion

            #region kick
            if (canKick) {
                if (kickState == KickBehaviourState.None && kickerState == KickerState.Seeking) {
                    // The tile opposite the player must exist. At least one tile the kicker could
                    // retreat to, opposite or to either side, must be free for an Enemy, which
                    // matches the first three jump targets JumpBack tries.
                    Tile tileBelow = map.GetTileBelow(currentMainTile);
                    Tile tileAbove = map.GetTileAbove(currentMainTile);
                    Tile tileLeft = map.GetTileToTheLeft(currentMainTile);
                    Tile tileRight = map.GetTileToTheRight(currentMainTile);

                    // A player seen upward within kickRange means the bomb goes up. The four
                    // checks are not chained, so when the player is seen in more than one
                    // direction each KickBomb call overwrites kickTo, and the last one wins in the
                    // order Up, Down, Left, Right.
                    if ( DetectPlayer.IsComponentVisible(AboveTile, currentMainTile, typeof(Player), kickRange) && tileBelow != null) {
                        if ((tileBelow != null && tileBelow.IsFree(Collision.Enemy, collidesWith, null, false)) || ((tileLeft != null && tileLeft.IsFree(Collision.Enemy, collidesWith, null, false)) || (tileRight != null && tileRight.IsFree(Collision.Enemy, collidesWith, null, false)))) {
                            KickBomb(Direction.Up);
                        }
                    }
                    if (DetectPlayer.IsComponentVisible(BelowTile, currentMainTile, typeof(Player), kickRange) && tileAbove != null) {
                        if ((tileAbove != null && tileAbove.IsFree(Collision.Enemy, collidesWith, null, false)) || ((tileLeft != null && tileLeft.IsFree(Collision.Enemy, collidesWith, null, false)) || (tileRight != null && tileRight.IsFree(Collision.Enemy, collidesWith, null, false)))) {
                            KickBomb(Direction.Down);
                        }
                    }
                    if (DetectPlayer.IsComponentVisible(LeftTile, currentMainTile, typeof(Player), kickRange) && tileRight != null) {
                        if ((tileAbove != null && tileAbove.IsFree(Collision.Enemy, collidesWith, null, false)) || ((tileBelow != null && tileBelow.IsFree(Collision.Enemy, collidesWith, null, false)) || (tileRight != null && tileRight.IsFree(Collision.Enemy, collidesWith, null, false)))) {
                            KickBomb(Direction.Left);
                        }
                    }
                    if (DetectPlayer.IsComponentVisible(RightTile, currentMainTile, typeof(Player), kickRange) && tileLeft != null) {
                        if ((tileAbove != null && tileAbove.IsFree(Collision.Enemy, collidesWith, null, false)) || ((tileBelow != null && tileBelow.IsFree(Collision.Enemy, collidesWith, null, false)) || (tileLeft != null && tileLeft.IsFree(Collision.Enemy, collidesWith, null, false)))) {
                            KickBomb(Direction.Right);
                        }
                    }
                }
            }
            #endregion

            // A KickBomb call above has just set DropBomb, so the drop starts in the same frame;
            // with no sequence the state drops to Idle for IdleBehaviour to re-decide next frame.
            switch (kickState) {
                case KickBehaviourState.DropBomb:
                    DropBomb();
                    break;
                case KickBehaviourState.JumpBack:
                    JumpBack();
                    break;
                case KickBehaviourState.MoveInto:
                    MoveInto();
                    break;
                case KickBehaviourState.FallOff:
                    FallOff();
                    break;
                case KickBehaviourState.None:
                    kickState = KickBehaviourState.None;
                    kickerState = KickerState.Idle;
                    break;
            }
        } else {
            // A kicker without the drop-and-kick goes back to Idle each frame as well, so it does
            // not stay in Fleeing.
            kickerState = KickerState.Idle;
        }
    }

    private Direction fleeDirection = Direction.None;

    /// <summary>
    /// LateUpdate calls this both before and after the other behaviours. When no sequence is under
    /// way and a bomb is in sight of the main or secondary tile, it moves toward the escape
    /// GetBestFleePath picks, switches the wander component off and marks Fleeing. With no bomb
    /// seen it changes nothing.
    /// </summary>
    private void FleeBehaviour() {
        if ( kickState == KickBehaviourState.None ) {

            Direction bombDirection;
            float bombTimeRemaining;

            if (WithinBombRange(currentMainTile, moveable.GetCurrentSecondaryTile(), out bombDirection, out bombTimeRemaining)) {


                switch (GetBestFleePath(bombDirection)) {
                    case Direction.Down:
                        moveable.MoveDown();
                        break;
                    case Direction.Up:
                        moveable.MoveUp();
                        break;
                    case Direction.Left:
                        moveable.MoveLeft();
                        break;
                    case Direction.Right:
                        moveable.MoveRight();
                        break;
                    case Direction.None:
                        animator.SetBool("Running", false);
                        moveable.Stop();
                        break;
                }

                wanderBehaviour.enabled = false;
                kickerState = KickerState.Fleeing;
                // Set after the move so the run animation plays while fleeing; the stopped check
                // at the end of LateUpdate clears it if Moveable ended the frame stopped.
                EnableRunningAnimations();
            }
        }
    }

    /// <summary>
    /// All AI runs here, in a fixed order. Pushing a neighbouring bomb comes first: once a push
    /// starts, the rest of the frame is skipped, and the following frames wait on the kick
    /// animation.
    /// </summary>
    private void LateUpdate() {

        if (!CheckValid()) {
            return;
        }

        if (IsKickingAnimationPlaying()) {
            return;
        }
        kickAnimationStarted = false;


        // If no push starts, the flee check runs before the state machine, so a visible bomb is
        // reacted to first.
        if(!TryKickNeighbourBomb()){

            FleeBehaviour();
            kickingBomb = false;

        }else{
            kickingBomb = true;
            return;
        }

        // Order matters: IdleBehaviour decides the state that seeking and wandering act on, and
        // KickBehaviour may start a sequence from Seeking and otherwise resets to Idle. The final
        // FleeBehaviour call can then set Fleeing over that.
        IdleBehaviour();
        SeekBehaviour();
        WanderBehaviour();
        KickBehaviour();
        FleeBehaviour();

        // Running flags set by any behaviour above are cleared when Moveable ended the frame
        // stopped.
        if (moveable.MovementState == Movement.Stopped) {
            DisableRunningAnimations();
        }
    }



    /// <summary>
    /// Starts a push of a bomb on a directly adjacent tile by walking toward it, provided the tile
    /// beyond the bomb exists and is free for a bomb. Directions are tried in the order above,
    /// below, left, right, and only the first one that passes is considered; if the player rules
    /// refuse it, no other direction is tried that frame. It does nothing while the state is
    /// Kicking.
    /// </summary>
    private bool TryKickNeighbourBomb() {
        if (kickerState == KickerState.Kicking) {
            return false;
        }
        // Blocking set used to test the tile the bomb would be pushed onto.
        Collision collidable = (Collision)0x7FFFFFF7;

        Tile tileAbove = map.GetTileAbove(currentMainTile);
        Tile tileBelow = map.GetTileBelow(currentMainTile);
        Tile tileToTheLeft = map.GetTileToTheLeft(currentMainTile);
        Tile tileToTheRight = map.GetTileToTheRight(currentMainTile);

        // Player.Instance must exist here. With no player tile (falling or jumping), nobody is in
        // the path.
        Tile playerTile = Player.Instance.GetCurrentTile();

        bool localDidKickBomb = false;

        if (tileAbove != null && tileAbove.HasBomb() && map.GetTileAbove(tileAbove) != null && map.GetTileAbove(tileAbove).IsFree(Collision.Bomb, collidable, null, false)) {
            // A bomb next to the player's tile, or in the player's column, is left alone.
            if (playerTile != null && map.DoesTileNeighbourTile(tileAbove, playerTile)) {
                // Dont kick if player is close
            }else if(tileAbove.HasBomb() && playerTile != null && tileAbove.c == playerTile.c){
                // Dont kick if player is in path
            }else{
                localDidKickBomb = true;
                EnableRunningAnimations();
                // The kicker walks up toward the bomb; LateUpdate then sets kickingBomb and waits
                // for the kick animation.
                moveable.MoveUp();
            }
        } else if (tileBelow != null && tileBelow.HasBomb() && map.GetTileBelow(tileBelow) != null && map.GetTileBelow(tileBelow).IsFree(Collision.Bomb, collidable, null, false)) {
            // Same rules as above for the bomb below: it is not kicked when it sits next to the
            // player or in the player's column.
            if (playerTile != null && map.DoesTileNeighbourTile(tileBelow, playerTile)) {
                // Dont kick if player is close
            }else if(tileBelow.HasBomb() && playerTile != null && tileBelow.c == playerTile.c){
                // Dont kick if player is in path
            }else{
                localDidKickBomb = true;
                EnableRunningAnimations();
                moveable.MoveDown();
            }
        } else if (tileToTheLeft != null && tileToTheLeft.HasBomb() && map.GetTileToTheLeft(tileToTheLeft) != null && map.GetTileToTheLeft(tileToTheLeft).IsFree(Collision.Bomb, collidable, null, false)) {
            // For horizontal pushes, a bomb in the same row as the player is also left alone.
            if (playerTile != null && map.DoesTileNeighbourTile(tileToTheLeft, playerTile)) {
                // Dont kick if player is close
            }else if(tileToTheLeft.HasBomb() && playerTile != null && tileToTheLeft.r == playerTile.r){
                // Dont kick if player is in path
            }else{
                localDidKickBomb = true;
                EnableRunningAnimations();
                moveable.MoveLeft();
            }
        } else if (tileToTheRight != null && tileToTheRight.HasBomb() && map.GetTileToTheRight(tileToTheRight) != null && map.GetTileToTheRight(tileToTheRight).IsFree(Collision.Bomb, collidable, null, false)) {
            if (playerTile != null && map.DoesTileNeighbourTile(tileToTheRight, playerTile)) {
                // Dont kick if player is close
            }else if(tileToTheRight.HasBomb() && playerTile != null && tileToTheRight.r == playerTile.r){
                // Dont kick if player is in path
            }else{
                localDidKickBomb = true;
                EnableRunningAnimations();
                moveable.MoveRight();
            }
        }

        return localDidKickBomb;
    }

    /// <summary>
    /// Starts a sequence: restarts the cooldown, enters DropBomb and Kicking, and records the
    /// direction, which DropBomb leaves alone for the later phases.
    /// </summary>
    private void KickBomb(Direction kickTo) {
        currentKickCooldown = kickCooldownTime;
        kickState = KickBehaviourState.DropBomb;
        kickerState = KickerState.Kicking;
        this.kickTo = kickTo;
    }

    /// <summary>
    /// Jumps only onto an existing tile that is free of the collidesWith set, and not while the
    /// jump-off animation is already playing; returns whether the jump was issued.
    /// </summary>
    private bool JumpBackLeft(Tile left) {
        if (left != null && left.IsFree(Collision.Enemy, collidesWith, moveable, false)) {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff")) {
                animator.SetBool("Navigating", true);
                moveable.JumpLeft(jumpTime);
                return true;
            }
        }
        return false;
    }

    private bool JumpBackRight(Tile right) {
        if (right != null && right.IsFree(Collision.Enemy, collidesWith, moveable, false)) {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff")) {
                animator.SetBool("Navigating", true);
                moveable.JumpRight(jumpTime);
                return true;
            }
        }
        return false;
    }

    private bool JumpBackAbove(Tile above) {
        if (above != null && above.IsFree(Collision.Enemy, collidesWith, moveable, false)) {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff")) {
                animator.SetBool("Navigating", true);
                moveable.JumpUp(jumpTime);
                return true;
            }
        }
        return false;
    }

    private bool JumpBackBelow(Tile below) {
        if (below != null && below.IsFree(Collision.Enemy, collidesWith, moveable, false)) {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff")) {
                animator.SetBool("Navigating", true);
                // Unlike the other three helpers, this one reports what JumpDown returned, so a
                // refused jump counts as a failure.
                if (moveable.JumpDown(jumpTime)) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs each frame of the JumpBack phase. The jump has landed once the kicker stands on a tile
    /// other than kickStartTile and neither the bomb nor the jump-off animation is playing. At that
    /// point kickStartTile takes the landing tile and the sequence goes on to MoveInto, or ends if
    /// aborted. Until then it keeps trying to jump away from the bomb.
    /// </summary>
    private void JumpBack() {

        if (kickStartTile != moveable.GetCurrentMainTile()) {
            if ( !animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff") && !animator.GetCurrentAnimatorStateInfo(0).IsName("bomb") ) {
                kickStartTile = moveable.GetCurrentMainTile();

                if (!aborted) {
                    kickState = KickBehaviourState.MoveInto;
                } else {
                    kickState = KickBehaviourState.None;
                    kickerState = KickerState.Idle;
                    EnableRunningAnimations();
                    aborted = false;
                }

                return;
            }
        }

        Tile tileAbove = map.GetTileAbove(kickStartTile);
        Tile tileBelow = map.GetTileBelow(kickStartTile);
        Tile tileToTheLeft = map.GetTileToTheLeft(kickStartTile);
        Tile tileToTheRight = map.GetTileToTheRight(kickStartTile);


        // First choice is the tile opposite kickTo, so the bomb lies between the kicker and the
        // player; for example, kickTo Up tries the tile below. If that fails while the bomb
        // animation is still on, the jump goes to either side or forward past the start tile, and
        // aborted makes the sequence end without a kick.
        switch (kickTo) {
            case Direction.Up:
                if (JumpBackBelow(tileBelow)) {
                } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("bomb")) {
                    aborted = true;
                    if (!JumpBackLeft(tileToTheLeft)) {
                        if (!JumpBackRight(tileToTheRight)) {
                            if (!JumpBackAbove(tileAbove)) {
                            }
                        }
                    }
                }
                break;
            case Direction.Down:
                if (JumpBackAbove(tileAbove)) {
                } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("bomb")) {
                    aborted = true;
                    if (!JumpBackLeft(tileToTheLeft)) {
                        if (!JumpBackRight(tileToTheRight)) {
                            if (!JumpBackBelow(tileBelow)) {
                            }
                        }
                    }
                }
                break;
            case Direction.Left:
                if (JumpBackRight(tileToTheRight)) {
                } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("bomb")) {
                    aborted = true;
                    if (!JumpBackAbove(tileAbove)) {
                        if (!JumpBackBelow(tileBelow)) {
                            if (!JumpBackLeft(tileToTheLeft)) {
                            }
                        }
                    }
                }
                break;
            case Direction.Right:
                if (JumpBackLeft(tileToTheLeft)) {
                } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("bomb")) {
                    aborted = true;
                    if (!JumpBackAbove(tileAbove)) {
                        if (!JumpBackBelow(tileBelow)) {
                            if (!JumpBackRight(tileToTheRight)) {
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Used when the bomb left the kicker's tile at once. While the bomb or jump-off animation is
    /// playing, or a transition is under way, it sets Navigating and calls JumpOff each frame. Once
    /// none of these holds, the sequence ends and the state returns to Idle.
    /// </summary>
    private void FallOff() {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("bombjumpoff")) {
            if ( !animator.GetCurrentAnimatorStateInfo(0).IsName("bomb") && !animator.IsInTransition(0)) {
                kickStartTile = moveable.GetCurrentMainTile();
                kickState = KickBehaviourState.None;
                kickerState = KickerState.Idle;
                return;
            }
        }

        animator.SetBool("Navigating", true);
        moveable.JumpOff(jumpTime);


    }

    /// <summary>
    /// Ends a sequence the same way MoveInto does when it is blocked or its time runs out.
    /// </summary>
    private void AbortBombKick() {
        currentActionTime = 0;
        kickState = KickBehaviourState.None;
        kickerState = KickerState.Idle;
    }

    /// <summary>
    /// A kick is possible only if the neighbour in that direction exists and the tile after it is
    /// free for a bomb, given players, walls, turrets and bombs. For example, after jumping back
    /// below a bomb with kickTo Up, next is the bomb's tile, and the tile above it must be free.
    /// </summary>
    private bool IsKickBlocked(DetectPlayer.GetNextTile nextMethod) {

        Tile next = nextMethod(currentMainTile);

        if (next != null) {

            if (nextMethod(next).IsFree(Collision.Bomb, Collision.Player | Collision.PermanentWall | Collision.DestructableWall | Collision.Turret | Collision.Bomb, null, false)) {
                return false;
            }else{
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks toward kickTo, back onto the bomb's side, each frame for up to actionTime seconds,
    /// which is about 60 calls at 60 frames a second. The sequence ends on the first frame the kick
    /// is blocked, or when the time runs out.
    /// </summary>
    private void MoveInto() {
        currentActionTime += Time.deltaTime;

        bool blocked = false;

        if (currentActionTime < actionTime) {
            switch (kickTo) {
                case Direction.Up:
                    if (!IsKickBlocked(AboveTile)) {
                        moveable.MoveUp();
                    } else {
                        blocked = true;
                    }
                    break;
                case Direction.Down:
                    if (!IsKickBlocked(BelowTile)) {
                        moveable.MoveDown();
                    } else {
                        blocked = true;
                    }
                    break;
                case Direction.Left:
                    if (!IsKickBlocked(LeftTile)) {
                        moveable.MoveLeft();
                    } else {
                        blocked = true;
                    }
                    break;
                case Direction.Right:
                    if (!IsKickBlocked(RightTile)) {
                        moveable.MoveRight();
                    } else {
                        blocked = true;
                    }
                    break;
            }


            if (blocked) {
                currentActionTime = 0;
                kickState = KickBehaviourState.None;
                kickerState = KickerState.Idle;

            }

        } else {
            currentActionTime = 0;
            kickState = KickBehaviourState.None;
            kickerState = KickerState.Idle;

        }

    }

    /// <summary>
    /// Exponential ease-in: returns b at t = 0 and b + c at t = d, growing as 2^(10(t/d − 1)). With
    /// b = 0, c = 1 and d = 1 it gives about 0.03 at t = 0.5 and 0.5 at t = 0.9. The t == 0 case is
    /// written out because the formula alone gives b + c/1024 there.
    /// </summary>
    public static float ExpoEaseIn(float t, float b, float c, float d) {
        return (t == 0) ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
    }

    /// <summary>
    /// Ignored once dead. At zero health or below it may drop a coin, counts the kill for this
    /// colour, plays the death clip and starts the Die animation; Update completes the removal
    /// after that animation.
    /// </summary>
    public void Damage(int amount, Direction direction) {

        if ( !alive ) {
            return;
        }

        health -= amount;

        if ( health <= 0 ) {

            // Coin
            if ( UnityEngine.Random.Range(0f, 1f) < coinDropChance && currentMainTile != null ) {
                // Reached for roughly coinDropChance of deaths, about one in ten at 0.1, and only
                // when the kicker has a tile; the coin is borrowed from the map's pool and placed
                // on that tile.
                GameObject coin = MapGeneration.Instance.coinPool.Borrow();
                coin.transform.position = currentMainTile.transform.position;
                coin.transform.rotation = Quaternion.Euler(0, 180, 0);
            }


            switch (kickerType) {
                case KickerType.BLACK:
                    GameAnalytics.GetInstance().blackKickerDestoryed++;

                    if (GameAnalytics.GetInstance().blackKickerDestoryed == 50) {
                    }

                    break;
                case KickerType.YELLOW:
                    GameAnalytics.GetInstance().yellowKickerDestoryed++;

                    if (GameAnalytics.GetInstance().yellowKickerDestoryed == 50) {
                    }
                    break;
                case KickerType.ORANGE:
                    GameAnalytics.GetInstance().orangeKickerDestroyed++;

                    if (GameAnalytics.GetInstance().orangeKickerDestroyed == 50) {
                    }
                    break;
                case KickerType.RED:
                    GameAnalytics.GetInstance().redKickerDestroyed++;
                    if (GameAnalytics.GetInstance().redKickerDestroyed == 50) {
                    }
                    break;
            }

            // PlayClipAtPoint plays from a temporary object at this position, so the sound is not
            // cut off when this object is pooled.
            AudioSource.PlayClipAtPoint(deathAudioSource.clip, transform.position);
            alive = false;

            // With alive false, LateUpdate stops and Update waits for the Die state before
            // removal.
            animator.SetTrigger("Die");
        }
    }

    /// <summary>
    /// Restores per-life fields after death. kickerState, the cooldown and kickStartTile are not
    /// touched here; Init sets the state back to Wandering.
    /// </summary>
    public void Reset() {
        alive = true;
        health = 100;
        // A kicker that died mid-sequence starts its next life with none under way.
        kickState = KickBehaviourState.None;
        bombDropped = false;
        animationDropBombTriggered = false;
        dropBombTime = 0f;
        currentActionTime = 0f;
        kickingBomb = false;
        kickAnimationStarted = false;
        aborted = false;
        // DropBomb switches the animation component off, so a life that ended mid-drop would
        // otherwise start with it off.
        moveableAnimation.enabled = true;
        wanderBehaviour.Reset();
    }

    //Important, must set: kickTo
    public void DropBomb() {


        // Abandons the sequence if the kicker is off the grid.
        if (moveable.GetCurrentMainTile() == null) {
            kickState = KickBehaviourState.None;
            kickerState = KickerState.Idle;
            return;
        }

        // The animation component is off and movement is stopped so the kicker can be slid onto
        // the tile centre by hand.
        moveableAnimation.enabled = false;
        moveable.Stop();

        dropBombTime = dropBombTime + Time.deltaTime;
        // The lerp fraction is ExpoEaseIn(dropBombTime, 0, 1, 1). It is about 0.001 on the first
        // frame at 60 fps, 0.5 at 0.9 s and 1 at 1 s, and Vector3.Lerp clamps anything above that,
        // so the kicker settles on the tile centre within a second.
        gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, moveable.GetCurrentMainTile().transform.position, ExpoEaseIn(dropBombTime, 0f, 1f, 1f));

        // Runs once per sequence: creates the kickable bomb of this kicker's colour on its tile,
        // lights the fuse, restarts the cooldown from this moment and records kickStartTile.
        if (!bombDropped) {

            if ( dropBombAudioSource != null ) {
                AudioSource.PlayClipAtPoint(dropBombAudioSource.clip, transform.position);
            }

            GameObject bomb = null;

            if ( kickerType == KickerType.BLACK ) {
                bomb = map.CreateKickableBomb(currentMainTile, Bomb.BombType.BLACK);
            } else if ( kickerType == KickerType.RED) {
                bomb = map.CreateKickableBomb(currentMainTile, Bomb.BombType.RED);
            } else if ( kickerType == KickerType.ORANGE) {
                bomb = map.CreateKickableBomb(currentMainTile, Bomb.BombType.ORANGE);
            } else if ( kickerType == KickerType.YELLOW ) {
                bomb = map.CreateKickableBomb(currentMainTile, Bomb.BombType.YELLOW);
            }

            bomb.GetComponent<Bomb>().StartFuse();

            currentKickCooldown = kickCooldownTime;

            kickStartTile = moveable.GetCurrentMainTile();

            bombDropped = true;

            bomb.GetComponent<Moveable>().UpdateCurrentTiles();



        }

        // Dropped bomb off instantly
        if ( !currentMainTile.HasBomb() && bombDropped ) {
            // Flags are cleared for the next drop before handing over to FallOff.
            moveableAnimation.enabled = true;
            animationDropBombTriggered = false;
            currentActionTime = 0;
            dropBombTime = 0;
            bombDropped = false;
            kickState = KickBehaviourState.FallOff;
            return;
        }


        // Clearing Running and Navigating lets the Animator leave movement. The DropBomb trigger
        // is then set once, and JumpBack follows only after the bomb state has played past its end
        // outside a transition.
        if ( !animator.GetCurrentAnimatorStateInfo(0).IsName("bomb") ) {
            animator.SetBool("Running", false);
            animator.SetBool("Navigating", false);
        }

        if ( !animator.GetBool("Running") && !animator.GetBool("Navigating") && !animationDropBombTriggered) {
            animationDropBombTriggered = true;
            animator.SetTrigger("DropBomb");
        }

        if ( animator.GetCurrentAnimatorStateInfo(0).IsName("bomb")) {


            // normalizedTime above 1 means the bomb clip has completed a full play.
            if ( animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f && !animator.IsInTransition(0)) {
                animationDropBombTriggered = false;
                moveableAnimation.enabled = true;
                kickState = KickBehaviourState.JumpBack;
                dropBombTime = 0;
                bombDropped = false;
            }
        }
    }

    /// <summary>
    /// Returns this object to the pool that matches its colour.
    /// </summary>
    public void Remove() {

        switch (kickerType) {
            case KickerType.BLACK:
                map.kickerBlackPool.Return(this, null);
                break;
            case KickerType.ORANGE:
                map.kickerOrangePool.Return(this, null);
                break;
            case KickerType.RED:
                map.kickerRedPool.Return(this, null);
                break;
            case KickerType.YELLOW:
                map.kickerYellowPool.Return(this, null);
                break;
        }
    }
}
