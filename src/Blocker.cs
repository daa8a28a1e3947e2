/*
 * An enemy that walks one tile at a time toward the heat map's cheapest neighbour and stops
 * whenever its next step would be next to the player. When the heat map has no step to offer, it
 * hands control to its WanderBehaviour instead. LateUpdate chooses between Moving and Blocking
 * each frame. Update runs a knock-back after a non-lethal hit and watches the death animation
 * after a lethal one. Damage decides which of the two happens. The pool calls Clean, which in turn
 * calls Reset, so a reused Blocker starts alive with full health in the Moving state.
 */
using UnityEngine;

public class Blocker : Poolable, IEntity
{
    public Animator animator;
    private HeatMap heatmap;
    private Moveable moveable;
    private MapGeneration map;
    public MoveableAnimation moveableAnimation;
    public AudioSource deathAudioSource;
    private Tile currentMainTile;
    /// <summary>
    /// LateUpdate recomputes this every frame, except while it is PushedBack; it returns to Moving
    /// only through Reset or LateUpdate.
    /// </summary>
    private BlockState blockState = BlockState.Moving;
    private bool shieldEnabled = false;
    private Direction directionPushedBack;
    private Tile startPushBackTile;
    private Tile endPushBackTile;
    private DetectPlayer.GetNextTile BelowTile;
    private DetectPlayer.GetNextTile AboveTile;
    private DetectPlayer.GetNextTile LeftTile;
    private DetectPlayer.GetNextTile RightTile;
    private float currentBlockTime;
    private float currentMoveTime;
    public float pushBackTime;
    private float currentPushBackTime;
    private Direction pushBackDirection;
    /// <summary>
    /// Wraps a Moveable jump that takes a duration; PushBack reads true as still jumping and false
    /// as finished.
    /// </summary>
    private delegate bool PushedBack(float time);
    private PushedBack PushedAbove;
    private PushedBack PushedBelow;
    private PushedBack PushedLeft;
    private PushedBack PushedRight;
    /// <summary>
    /// Damage points this at one of the four jump delegates, chosen by the hit direction, just
    /// before Update starts calling it.
    /// </summary>
    private PushedBack CurrentPushed;
    private Collision collidesWith = Collision.Player | Collision.PermanentWall
            | Collision.DestructableWall | Collision.Turret | Collision.Bomb;
    public WanderBehaviour wanderBehaviour;  
    public GameObject deathEffectPrefab;

    /// <summary>
    /// Damage takes away half of each hit, so two hits of 100 bring 100 down to 0 and kill.
    /// </summary>
    private int health = 100;
    private bool alive = true;
    private float blockTime = 2.0f;
    private float moveTime = 2.0f;
    public float coinDropChance = 0.5f;

    public string debug;
    private bool moveDuringBlock;

    private enum BlockState { Blocking, Moving, PushedBack };

    /// <summary>
    /// Binds the jump delegates to this object's Moveable before Init. Damage and PushBack depend
    /// on them, so a hit that lands before Start has run would find no delegate.
    /// </summary>
    void Start()
    {
        heatmap = HeatMap.Instance;
        moveable = GetComponent<Moveable>();
        map = MapGeneration.Instance;
        BelowTile = new DetectPlayer.GetNextTile(map.GetTileBelow);
        AboveTile = new DetectPlayer.GetNextTile(map.GetTileAbove);
        LeftTile = new DetectPlayer.GetNextTile(map.GetTileToTheLeft);
        RightTile = new DetectPlayer.GetNextTile(map.GetTileToTheRight);
        PushedAbove = new PushedBack(this.moveable.JumpUp);
        PushedBelow = new PushedBack(this.moveable.JumpDown);
        PushedLeft = new PushedBack(this.moveable.JumpLeft);
        PushedRight = new PushedBack(this.moveable.JumpRight);
        Init();
    }

    

    /// <summary>
    /// Turns wandering back on for a fresh or reused Blocker, then lets Poolable finish its own
    /// Init.
    /// </summary>
    public override void Init()
    {
        wanderBehaviour.enabled = true;
        wanderBehaviour.Init();
        base.Init();
    }

    /// <summary>
    /// Clears queued movement, re-enables the Moveable that dying turned off, and resets falling
    /// and this Blocker's own fields so a pooled instance comes back clean.
    /// </summary>
    protected override void Clean()
    {
        GetComponent<Moveable>().RemoveAll();
        GetComponent<Moveable>().enabled = true;
        GetComponent<EntityFall>().Reset();
        GetComponent<Blocker>().Reset();
    }

    /// <summary>
    /// While dead, this holds the Moveable still. It removes the Blocker only once the base layer
    /// is in "Die", not mid-transition, and normalizedTime has reached 1, meaning the clip has
    /// played once.
    /// </summary>
    public void Update()
    {
        if(!alive)
        {
            moveable.enabled = false;
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Die") && !animator.IsInTransition(0))
            {
                if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    RemoveBlocker();
            }
            return;
        }
        // While the Moveable is disabled the last known tile is kept, so later code still has a
        // position.
        if (moveable.enabled)
        {
            currentMainTile = moveable.GetCurrentMainTile();
        }
        if (currentMainTile == null)
        {
            return;
        }

        // The knock-back is run only here, because LateUpdate returns early for PushedBack.
        if (blockState == BlockState.PushedBack) {
            PushBack();
        }
        debug = blockState.ToString();
    }

    /// <summary>
    /// Each frame this advances the chosen jump with pushBackTime. While it runs, the movement
    /// animation is switched off. When the jump reports done, the state becomes Blocking, and the
    /// next LateUpdate picks Moving or Blocking again.
    /// </summary>
    private void PushBack()
    {
        if (CurrentPushed(this.pushBackTime))
        {
            moveableAnimation.enabled = false;
        }
        else
        {
            blockState = BlockState.Blocking;
            moveableAnimation.enabled = true;
        }
    }

    /// <summary>
    /// Works out the direction by comparing the destination with each of the four neighbours of the
    /// current tile. A null or non-adjacent destination stops the Blocker and clears Running.
    /// </summary>
    private void Move(Tile destinationTile)
    {
        // If the step would land on the tile of the heat map source, this returns without starting
        // a move or changing the animation.
        if (destinationTile == heatmap.GetSource().GetComponent<Moveable>().GetCurrentMainTile())
        {
            return;
        }
        if (destinationTile != null)
        {
            if (map.GetTileAbove(currentMainTile) == destinationTile)
            {
                EnableRunningAnimations();
                moveable.MoveUp();
            }
            else if (map.GetTileBelow(currentMainTile) == destinationTile)
            {
                EnableRunningAnimations();
                moveable.MoveDown();
            }
            else if (map.GetTileToTheLeft(currentMainTile) == destinationTile)
            {
                EnableRunningAnimations();
                moveable.MoveLeft();
            }
            else if (map.GetTileToTheRight(currentMainTile) == destinationTile)
            {
                EnableRunningAnimations();
                moveable.MoveRight();
            }
            else
            {
                animator.SetBool("Running", false);
                moveable.Stop();
            }
        }
        else
        {
            animator.SetBool("Running", false);
            moveable.Stop();
        }
    }

    /// <summary>
    /// Takes the absolute row and column differences from the player's tile as max minus min, so
    /// diagonals count. For example, tile (3,5) with the player on (4,4) gives dy 1 and dx 1, which
    /// is true; the same tile also gives true.
    /// </summary>
    private bool IsTileNextToPlayer(Tile tile)
    {
        int dy = Mathf.Max(tile.r, Player.Instance.GetCurrentTile().r)
            - Mathf.Min(tile.r, Player.Instance.GetCurrentTile().r);
        int dx = Mathf.Max(tile.c, Player.Instance.GetCurrentTile().c)
            - Mathf.Min(tile.c, Player.Instance.GetCurrentTile().c);

        if (dy <= 1 && dx <= 1)
            return true;

        return false;
    }

    /// <summary>
    /// Runs after Update, so a knock-back or death started this frame is already in place before a
    /// move is chosen.
    /// </summary>
    void LateUpdate()
    {
        if(!alive)
        {
            return;
        }
        currentMainTile = moveable.GetCurrentMainTile();
        if (currentMainTile == null)
        {
            return;
        }

        // Gets the neighbour with the lowest heat map cost, or null when there is none. Null hands
        // movement over to wandering.
        Tile destinationTile = heatmap.GetCheapestNeighbourTile(currentMainTile.r, currentMainTile.c);
        if (destinationTile == null)
        {
            wanderBehaviour.enabled = true;
            return;
        }
        wanderBehaviour.enabled = false;
        // A knock-back set by a hit is left for Update to run; it ends in Blocking.
        if (blockState == BlockState.PushedBack)
        {
            return;
        }
        // Blocking whenever the next step is next to the player.
        if (IsTileNextToPlayer(destinationTile))
        {
            blockState = BlockState.Blocking;
        }
        else
        {
            blockState = BlockState.Moving;
        }
        // Blocking holds the Blocker in place with Running off until the player moves out of
        // reach.
        if (blockState == BlockState.Blocking)
        {
            animator.SetBool("Running", false);
            moveable.Stop();
        }
        else if (blockState == BlockState.Moving)
        {
            this.Move(destinationTile);
        }
	}
    
    private void EnableRunningAnimations()
    {
        animator.SetBool("Running", true);
    }

    private void DisableRunningAnimations()
    {
        animator.SetBool("Running", false);
    }

    /// <summary>
    /// Called from Clean when the Blocker goes back to the pool. It puts back the living state, 100
    /// health, zeroed timers and Moving, and turns the movement animation back on that a knock-back
    /// may have left off.
    /// </summary>
    public void Reset()
    {
        alive = true;
        health = 100;

        currentBlockTime = 0.0f;
        currentMoveTime = 0.0f;
        currentPushBackTime = 0.0f;
        blockState = BlockState.Moving;
        moveableAnimation.enabled = true;
        wanderBehaviour.Reset();
    }

    /// <summary>
    /// The death effect is created with Instantiate, not taken from a pool, and placed at the
    /// Blocker's position before the Blocker is returned.
    /// </summary>
    private void RemoveBlocker()
    {
        if (deathEffectPrefab != null)
        {
            GameObject deathEffect = (GameObject)Instantiate(deathEffectPrefab);
            deathEffect.transform.position = transform.position;
        }
        Remove();
    }

    /// <summary>
    /// Hits after death are ignored. A lethal hit starts the Die animation, and Update removes the
    /// Blocker later. A non-lethal hit queues a one-tile knock-back in the given direction.
    /// </summary>
    public void Damage(int amount, Direction direction)
    {
        if (!alive)
            return;

        health -= (amount / 2);
        if (health <= 0)
        {
            if (deathAudioSource != null)
            {
                // PlayClipAtPoint plays on a separate temporary source, so the sound is not cut
                // off when this object goes back to the pool.
                AudioSource.PlayClipAtPoint(deathAudioSource.clip, transform.position);
            }
            // Random.Range(0,1) below coinDropChance; at 0.5 about half of kills drop a coin, and
            // only when a current tile is known.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < coinDropChance && currentMainTile != null)
            {
                GameObject obj = MapGeneration.Instance.coinPool.Borrow();
                obj.transform.position = currentMainTile.transform.position;
                obj.transform.rotation = Quaternion.Euler(0, 180f, 0f);
            }
            GameAnalytics.GetInstance().blockerDestoryed++;
            alive = false;
            
            animator.SetTrigger("Die");
        }
        else
        {
            // The start tile and end tile are recorded from the tile the Blocker stands on now.
            // The knock-back itself is carried out by PushBack on the following frames.
            blockState = BlockState.PushedBack;
            startPushBackTile = moveable.GetCurrentMainTile();

            switch (direction)
            {
                case Direction.Left:
                    endPushBackTile = map.GetTileToTheLeft(startPushBackTile);
                    CurrentPushed = PushedLeft;
                    directionPushedBack = Direction.Left;
                    break;
                case Direction.Right:
                    endPushBackTile = map.GetTileToTheRight(startPushBackTile);
                    CurrentPushed = PushedRight;
                    directionPushedBack = Direction.Right;
                    break;
                case Direction.Up:
                    endPushBackTile = map.GetTileAbove(startPushBackTile);
                    CurrentPushed = PushedAbove;
                    directionPushedBack = Direction.Up;
                    break;
                case Direction.Down:
                    endPushBackTile = map.GetTileBelow(startPushBackTile);
                    CurrentPushed = PushedBelow;
                    directionPushedBack = Direction.Down;
                    break;
            }
        }
    }

    /// <summary>
    /// Puts the Blocker back in the map's blocker pool; Clean runs as part of that.
    /// </summary>
    public void Remove()
    {
        map.blockerPool.Return(this);
    }
}
