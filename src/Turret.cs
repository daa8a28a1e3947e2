using UnityEngine;

/// <summary>
/// Pooled enemy that stands still and, every few seconds, rolls a touch bomb down its column when it
/// sees the player there. One hit destroys it.
/// </summary>
public class Turret : Poolable, IEntity
{
    public Animator animator;
    public AudioSource fireAudioSource;
    public AudioSource deathAudioSource;
    public GameObject deathEffectPrefab;
    public float fireInterval = 3f;
    public int sightRange = 10;
    /// <summary>
    /// Longest wait for the Die animation before the turret goes back to the pool anyway.
    /// </summary>
    public float deathTime = 2f;

    private Moveable moveable;
    private MapGeneration map;
    private DetectPlayer.GetNextTile BelowTile;
    private Moveable firedBomb;
    private float cooldown;
    private int health = 100;
    private bool alive = true;
    private float deadTime = 0f;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Runs on Start and on every reuse from the pool.
    /// </summary>
    public override void Init()
    {
        moveable = GetComponent<Moveable>();
        map = MapGeneration.Instance;
        BelowTile = map.GetTileBelow;
        cooldown = fireInterval;
        base.Init();
    }

    protected override void Clean()
    {
        GetComponent<Moveable>().RemoveAll();
        GetComponent<Moveable>().enabled = true;
        GetComponent<EntityFall>().Reset();
        Reset();
    }

    public void Reset()
    {
        alive = true;
        health = 100;
        deadTime = 0f;
        firedBomb = null;
    }

    void Update()
    {
        if (!alive)
        {
            moveable.enabled = false;
            deadTime += Time.deltaTime;
            bool dieFinished = animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("Die")
                && !animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
            if (dieFinished || deadTime > deathTime)
            {
                RemoveTurret();
            }
            return;
        }

        StopFiredBombOnHit();

        Tile tile = moveable.GetCurrentMainTile();
        if (tile == null)
        {
            return;
        }
        cooldown -= Time.deltaTime;
        if (cooldown <= 0f && DetectPlayer.IsComponentVisible(BelowTile, tile, typeof(Player), sightRange))
        {
            Fire(tile);
            cooldown = fireInterval;
        }
    }

    /// <summary>
    /// The touch bomb starts on the tile below and rolls down; on the player's own tile it stays
    /// put, so it bursts at once.
    /// </summary>
    private void Fire(Tile tile)
    {
        Tile below = map.GetTileBelow(tile);
        if (below == null || below.HasBomb())
        {
            return;
        }
        GameObject bomb = map.CreateInstaExplodeBomb(below);
        Moveable bombMoveable = bomb.GetComponent<Moveable>();
        bombMoveable.UpdateCurrentTiles();
        if (below != Player.Instance.GetCurrentTile())
        {
            bombMoveable.MoveDown();
            firedBomb = bombMoveable;
        }
        if (fireAudioSource != null)
        {
            AudioSource.PlayClipAtPoint(fireAudioSource.clip, transform.position);
        }
    }

    /// <summary>
    /// A rolling touch bomb comes to rest on the first thing it hits, which sets it off.
    /// </summary>
    private void StopFiredBombOnHit()
    {
        if (firedBomb == null)
        {
            return;
        }
        if (!firedBomb.gameObject.activeSelf || firedBomb.MovementState == Movement.Stopped)
        {
            firedBomb = null;
        }
        else if (firedBomb.CollidedWithList.Count > 0)
        {
            firedBomb.Stop();
            firedBomb = null;
        }
    }

    public void Damage(int amount, Direction direction)
    {
        if (!alive)
        {
            return;
        }
        health -= amount;
        if (health <= 0)
        {
            if (deathAudioSource != null)
            {
                AudioSource.PlayClipAtPoint(deathAudioSource.clip, transform.position);
            }
            GameAnalytics.GetInstance().turrentDestoryed++;
            alive = false;
            if (animator != null)
            {
                animator.SetTrigger("Die");
            }
        }
    }

    private void RemoveTurret()
    {
        if (deathEffectPrefab != null)
        {
            GameObject deathEffect = Instantiate(deathEffectPrefab);
            deathEffect.transform.position = transform.position;
        }
        Remove();
    }

    /// <summary>
    /// Back to the turret pool; a turret already returned (say by a falling row) is left alone.
    /// </summary>
    public void Remove()
    {
        if (CheckedOut)
        {
            map.turretPool.Return(this);
        }
    }
}
