using UnityEngine;

/// <summary>
/// Pooled enemy that follows the heat map to the player and hurts the player on reaching them; it
/// wanders while there is no path.
/// </summary>
public class Zombie : Poolable, IEntity
{
    public Animator animator;
    public AudioSource deathAudioSource;
    public GameObject deathEffectPrefab;
    public WanderBehaviour wanderBehaviour;
    public int damageAmount = 100;
    /// <summary>
    /// Longest wait for the Die animation before the zombie goes back to the pool anyway.
    /// </summary>
    public float deathTime = 2f;
    /// <summary>
    /// Seconds between two hits, so a shield that takes the first hit gives the player time.
    /// </summary>
    public float hitInterval = 1f;

    private Moveable moveable;
    private MapGeneration map;
    private Tile currentMainTile;
    private int health = 100;
    private bool alive = true;
    private float deadTime = 0f;
    private float hitCooldown = 0f;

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
        wanderBehaviour.enabled = true;
        wanderBehaviour.Init();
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
        hitCooldown = 0f;
        wanderBehaviour.Reset();
    }

    void Update()
    {
        // After dying, the zombie goes back to the pool once the Die animation has played.
        if (!alive)
        {
            moveable.enabled = false;
            wanderBehaviour.enabled = false;
            deadTime += Time.deltaTime;
            bool dieFinished = animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("Die")
                && !animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
            if (dieFinished || deadTime > deathTime)
            {
                RemoveZombie();
            }
        }
    }

    void LateUpdate()
    {
        if (!alive || Player.Instance == null)
        {
            return;
        }
        currentMainTile = moveable.GetCurrentMainTile();
        if (currentMainTile == null)
        {
            return;
        }

        // Reaching the player means standing on their tile or walking into it.
        hitCooldown -= Time.deltaTime;
        Tile playerTile = Player.Instance.GetCurrentTile();
        if (hitCooldown <= 0f && playerTile != null
            && (playerTile == currentMainTile || moveable.CollidedWithList.Contains(playerTile)))
        {
            Player.Instance.Damage(damageAmount, moveable.GetActualDirection());
            hitCooldown = hitInterval;
        }

        // No path, on or off the heat map, gives null.
        Tile destinationTile = null;
        if (HeatMap.Instance != null)
        {
            destinationTile = HeatMap.Instance.GetCheapestNeighbourTile(currentMainTile.r, currentMainTile.c);
        }
        if (destinationTile == null)
        {
            if (!wanderBehaviour.enabled)
            {
                wanderBehaviour.Reset();
                wanderBehaviour.enabled = true;
            }
            SetRunning(true);
            return;
        }
        wanderBehaviour.enabled = false;
        SetRunning(true);
        if (map.GetTileAbove(currentMainTile) == destinationTile)
        {
            moveable.MoveUp();
        }
        else if (map.GetTileBelow(currentMainTile) == destinationTile)
        {
            moveable.MoveDown();
        }
        else if (map.GetTileToTheLeft(currentMainTile) == destinationTile)
        {
            moveable.MoveLeft();
        }
        else
        {
            moveable.MoveRight();
        }
    }

    private void SetRunning(bool running)
    {
        if (animator != null)
        {
            animator.SetBool("Running", running);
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
            GameAnalytics.GetInstance().zombiesDestroyed++;
            alive = false;
            moveable.Stop();
            SetRunning(false);
            if (animator != null)
            {
                animator.SetTrigger("Die");
            }
        }
    }

    private void RemoveZombie()
    {
        if (deathEffectPrefab != null)
        {
            GameObject deathEffect = Instantiate(deathEffectPrefab);
            deathEffect.transform.position = transform.position;
        }
        Remove();
    }

    /// <summary>
    /// Back to the zombie pool; a zombie already returned (say by a falling row) is left alone.
    /// </summary>
    public void Remove()
    {
        if (CheckedOut)
        {
            MapGeneration.Instance.zombiePool.Return(this);
        }
    }
}
