/*
 * A pooled bomb that registers itself on a map tile, counts down a fuse once StartFuse is called,
 * and then blows up through Tile.Explosion. Each tile hit gets a fading cube and a particle burst.
 * A kickable bomb rolls when kicked through its Moveable. An explode-on-touch bomb goes off when
 * kicked, or on any frame its Moveable reports Stopped. Update keeps currentTile matched to the
 * rounded world position, so the blast starts where the bomb came to rest. dirtyFlag stops a
 * second explosion until Reset, and Remove returns the bomb to the pool that matches its behaviour
 * and colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : Poolable, IEntity
{
    public enum BombBehaviour
    {
        KICKABLE, EXPLODE_ON_TOUCH
    }

    public enum BombType { BLACK, RED, ORANGE, YELLOW }
    
    /// <summary>
    /// The fuse length in seconds; StartFuse copies it into currentFuseTime.
    /// </summary>
    public float fuseTime = 2.0f;
    public int damageAmount = 100;
    /// <summary>
    /// Passed to Tile.Explosion as the reach of the blast.
    /// </summary>
    public int explosionDistance = 4;
    
    protected MapGeneration map;
    protected Tile currentTile;
    
    public GameObject TileExplosionParticlePrefab;
    public GameObject TileExplosionSquarePrefab;

    public AudioSource audioSource;
    public EntityFall entityFall;
	public Moveable moveable;

    public BombBehaviour bombBehaviour = BombBehaviour.KICKABLE;
    public BombType bombType = BombType.BLACK;

    /// <summary>
    /// Counts down from fuseTime while the fuse is lit. It is 0 when unlit or after Reset, and
    /// TimeRemaining returns it.
    /// </summary>
    protected float currentFuseTime = 0.0f;
    protected bool fuseLit = false;
    /// <summary>
    /// Set at the start of Explode and cleared only in Reset.
    /// </summary>
    protected bool dirtyFlag = false;

    protected Quaternion startRotation;
    
    public GameObject bombModel;

    public BombAnimation bombAnimation;
    
    /// <summary>
    /// Set to true once Remove has handed the bomb back to a pool.
    /// </summary>
    public bool hasBeenRecycled;

    public float TimeRemaining()
    {
        return currentFuseTime;
    }

    /// <summary>
    /// Resets every part of the bomb and then disables the components, so an idle bomb in the pool
    /// runs no Update; Init turns them back on.
    /// </summary>
    protected override void Clean()
    {
        GetComponent<EntityFall>().Reset();
        GetComponent<Bomb>().Reset();
        if (GetComponent<BombAnimation>() != null)
        {
            GetComponent<BombAnimation>().Reset();
        }
        GetComponent<Moveable>().RemoveAll();
        GetComponent<Moveable>().Stop();
        GetComponent<Moveable>().Reset();
        
        bombModel.transform.rotation = Quaternion.identity;

        this.enabled = false;
        moveable.enabled = false;
        entityFall.enabled = false;
        if (bombAnimation != null)
        {
            bombAnimation.enabled = false;
        }
    }

    public override void Init()
    {
        this.enabled = true;
        moveable.enabled = true;
        entityFall.enabled = true;
        if (bombAnimation != null)
        {
            bombAnimation.enabled = true;
        }
        base.Init();
    }

    /// <summary>
    /// A bomb with no tile yet takes the tile under its rounded x/z position and adds itself there.
    /// </summary>
    void Start()
    {
        map = MapGeneration.Instance;
        startRotation = transform.rotation;
        if (currentTile == null)
        {
            currentTile = map.GetTileFromPosition(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
            currentTile.AddBomb(this);
        }
    }

    void Update()
    {
        // A bomb that has fallen off the map shows an unlit fuse; Explode also refuses to run for
        // it.
        if (entityFall.HasDropped() && bombAnimation != null)
        {
            bombAnimation.SetFuseState(BombAnimation.BombAnimationState.FuseUnlit);
        }
        UpdateCurrentTiles();

        // An explode-on-touch bomb goes off on any frame its Moveable is Stopped, and dirtyFlag
        // makes later frames do nothing.
        if (bombBehaviour == BombBehaviour.EXPLODE_ON_TOUCH && moveable.MovementState == Movement.Stopped)
        {
            Explode();
        }
        else
        {
            if (fuseLit)
            {
                // Each frame takes off its frame time, and the bomb explodes on the first frame
                // the count drops below zero. With a 2 s fuse at 60 fps that is about 120 frames.
                currentFuseTime -= Time.deltaTime;
                if (currentFuseTime < 0.0f)
                {
                    fuseLit = false;
                    Explode();
                }
            }
        }
	}
    
    public bool IsDirty()
    {
        return dirtyFlag;
    }

    /// <summary>
    /// A shared static helper that returns a particle object to the map's explosion particle pool.
    /// </summary>
    public static void ReturnBombParticle(Poolable bombParticle)
    {
        MapGeneration.Instance.explosionParticles.Return(bombParticle);
    }

    /// <summary>
    /// An explode-on-touch bomb explodes instead of moving. For a kickable bomb, only the four
    /// plain directions start a roll.
    /// </summary>
    public void Kick(Direction direction)
    {
        if (bombBehaviour == BombBehaviour.EXPLODE_ON_TOUCH)
        {
            Explode();
            return;
        }
        Moveable moveable = GetComponent<Moveable>();
        switch(direction)
        {
            case Direction.Left:
                moveable.MoveLeft();
                break;
            case Direction.Right:
                moveable.MoveRight();
                break;
            case Direction.Up:
                moveable.MoveUp();
                break;
            case Direction.Down:
                moveable.MoveDown();
                break;
        }
    }

	/// <summary>
	/// Does nothing once the bomb has exploded or fallen. Because dirtyFlag is set before the blast
	/// spreads, any call made again during the blast returns at once.
	/// </summary>
	public void Explode()
    {        
        if (dirtyFlag || entityFall.HasDropped())
        {
            return;
        }
		dirtyFlag = true;
        List<Tile> processedTiles = new List<Tile>();
        List<Tile> allTiles = new List<Tile>();

        currentTile.RemoveItem(gameObject);
        // Tile.Explosion fills the two lists with the tiles the blast reached; both lists are
        // walked below to place effects.
        currentTile.Explosion(Direction.All, explosionDistance, damageAmount, processedTiles, allTiles);


        // A tile whose explosionDirtyFlag is already set gets no new effect. Otherwise, any fade
        // cube still on the tile is returned first, and a new cube and particle burst are placed.
        if (!currentTile.explosionDirtyFlag)
        {
            if (currentTile.explosionEffect != null)
            {
                currentTile.explosionEffect.InstantDestroy();
            }
            GameObject obj = MapGeneration.Instance.explosionCubes.Borrow();
            // The cube is lifted 0.1 units above the tile position.
            obj.transform.position = currentTile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
            currentTile.explosionEffect = obj.GetComponent<ExplosionFade>();

            GameObject particles = MapGeneration.Instance.explosionParticles.Borrow();
            particles.transform.position = currentTile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
            // A -90 degree turn about x points the particle system's forward axis upward.
            particles.transform.rotation = Quaternion.Euler(-90, 0, 0);
            particles.GetComponent<ParticleSystem>().Play();
            currentTile.explosionDirtyFlag = true;

        }
        foreach (var tile in processedTiles)
        {
        
            if (!tile.explosionDirtyFlag)
            {
                if (tile.explosionEffect != null || tile.expTest == true)
                {
                    tile.explosionEffect.InstantDestroy();
                }
                GameObject obj = MapGeneration.Instance.explosionCubes.Borrow();
                obj.transform.position = tile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
                tile.explosionEffect = obj.GetComponent<ExplosionFade>();
                
                GameObject particles = MapGeneration.Instance.explosionParticles.Borrow();
                particles.transform.position = tile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
                particles.transform.rotation = Quaternion.Euler(-90, 0, 0);
                particles.GetComponent<ParticleSystem>().Play();
                tile.explosionDirtyFlag = true;
            }
        }
        
        // allTiles may share tiles with processedTiles; explosionDirtyFlag stops a tile getting
        // two effects.
        foreach (var tile in allTiles)
        {
            
            if (!tile.explosionDirtyFlag)
            {
                if (tile.explosionEffect != null || tile.expTest == true)
                {
                    tile.explosionEffect.InstantDestroy();
                }
                GameObject obj = MapGeneration.Instance.explosionCubes.Borrow();
                obj.transform.position = tile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
                tile.explosionEffect = obj.GetComponent<ExplosionFade>();
                
                GameObject particles = MapGeneration.Instance.explosionParticles.Borrow();
                particles.transform.position = tile.gameObject.transform.position + new Vector3(0, 0.1f, 0);
                particles.transform.rotation = Quaternion.Euler(-90, 0, 0);
                particles.GetComponent<ParticleSystem>().Play();
                tile.explosionDirtyFlag = true;
            }
        }
        
        

        if (audioSource != null)
        {
            // PlayClipAtPoint uses its own temporary source, so the sound keeps playing after the
            // bomb is pooled.
            AudioSource.PlayClipAtPoint(audioSource.clip, transform.position);
        }

        Remove();
	}

    /// <summary>
    /// Restarts the countdown from the full fuseTime, even if the fuse is already lit, and starts
    /// the blinking over the same length.
    /// </summary>
    public void StartFuse()
    {
        fuseLit = true;
        currentFuseTime = fuseTime;
        if (bombAnimation != null)
        {
            bombAnimation.StartFuseAnimation(currentFuseTime);
        }
    }
    
    /// <summary>
    /// Virtual so that SpikeBomb can put back its own behaviour; this base version always puts back
    /// KICKABLE.
    /// </summary>
    public virtual void Reset()
    {
        fuseLit = false;
        currentFuseTime = 0.0f;
        dirtyFlag = false;
        bombBehaviour = BombBehaviour.KICKABLE;
        transform.rotation = startRotation;
        if (bombAnimation != null)
        {
            bombAnimation.Reset();
        }
    }

    /// <summary>
    /// Rounds the world x/z to a tile. When the position is off the map (null tile), the last tile
    /// is kept. Only the bomb's own reference changes; the tile's bomb registration is left as it
    /// is.
    /// </summary>
    public void UpdateCurrentTiles()
    {
        Tile tile = map.GetTileFromPosition(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
        if (tile != currentTile && tile != null)
        {
            currentTile = tile;
        }
    }

    /// <summary>
    /// Unregisters the bomb from its tile, then picks a pool. Explode-on-touch bombs all go to the
    /// insta-explode pool whatever their colour, and kickable bombs go to the pool for their
    /// colour.
    /// </summary>
    public void Remove()
    {
        hasBeenRecycled = true;
        if (currentTile != null)
        {
            currentTile.RemoveBomb(this);
        }
        if (bombBehaviour == BombBehaviour.EXPLODE_ON_TOUCH)
        {
            map.bombInstaExplodePool.Return(this);
        }
        else if (bombBehaviour == BombBehaviour.KICKABLE)
        {
            if (bombType == BombType.BLACK)
            {
                map.blackBombPool.Return(this);
            }
            else if (bombType == BombType.RED)
            {
                map.redBombPool.Return(this);
            }
            else if (bombType == BombType.ORANGE)
            {
                map.orangeBombPool.Return(this);
            }
            else if (bombType == BombType.YELLOW)
            {
                map.yellowBombPool.Return(this);
            }
        }
    }
}
