using UnityEngine;

/// <summary>
/// The player's state during a run: life, distance reached and the power-ups picked up.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance;

    public Animator animator;

    private Moveable moveable;
    private EntityFall entityFall;
    private bool alive = true;
    /// <summary>
    /// Highest row stood on this run; int.MinValue until the player has a tile.
    /// </summary>
    private int highestRow = int.MinValue;
    private bool shield = false;
    private float speedTimeLeft = 0f;
    private float superSizeTimeLeft = 0f;
    private int superSizeDistance = 0;

    public bool Alive { get { return alive; } }

    void Awake()
    {
        Instance = this;
        moveable = GetComponent<Moveable>();
        entityFall = GetComponent<EntityFall>();
    }

    public Tile GetCurrentTile()
    {
        return moveable.GetCurrentMainTile();
    }

    /// <summary>
    /// Rows climbed above the spawn row. For example, a spawn on row 3 and a highest row of 10
    /// give 7.
    /// </summary>
    public int GetDistanceReached()
    {
        if (highestRow == int.MinValue)
        {
            return 0;
        }
        return Mathf.Max(0, highestRow - MapGeneration.playerStartSpawnRow);
    }

    void Update()
    {
        if (!alive)
        {
            return;
        }
        Tile tile = GetCurrentTile();
        if (tile == null)
        {
            return;
        }

        if (tile.r > highestRow)
        {
            highestRow = tile.r;
        }
        // The best score rises as soon as the run passes it.
        int distance = GetDistanceReached();
        if (distance > GameAnalytics.GetInstance().bestScore)
        {
            GameAnalytics.GetInstance().bestScore = distance;
        }

        PickUpItem(tile);
        UpdatePowerUps();
    }

    /// <summary>
    /// Collects the item on the player's tile: the tile's item slot is cleared and the item applies
    /// its effect and goes back to its pool.
    /// </summary>
    private void PickUpItem(Tile tile)
    {
        GameObject item = tile.GetItem();
        if (item == null)
        {
            return;
        }
        tile.RemoveItem(item);

        Coin coin = item.GetComponent<Coin>();
        ShieldPowerUp shieldPowerUp = item.GetComponent<ShieldPowerUp>();
        SpeedPowerUp speedPowerUp = item.GetComponent<SpeedPowerUp>();
        SuperSizePowerUp superSizePowerUp = item.GetComponent<SuperSizePowerUp>();
        if (coin != null)
        {
            coin.PickUp(this);
        }
        else if (shieldPowerUp != null)
        {
            shieldPowerUp.PickUp(this);
        }
        else if (speedPowerUp != null)
        {
            speedPowerUp.PickUp(this);
        }
        else if (superSizePowerUp != null)
        {
            superSizePowerUp.PickUp(this);
        }
    }

    private void UpdatePowerUps()
    {
        if (speedTimeLeft > 0f)
        {
            speedTimeLeft -= Time.deltaTime;
            if (speedTimeLeft <= 0f)
            {
                moveable.ResetDefaults();
            }
        }
        if (superSizeTimeLeft > 0f)
        {
            superSizeTimeLeft -= Time.deltaTime;
        }
    }

    public void AddShield()
    {
        shield = true;
    }

    public bool HasShield()
    {
        return shield;
    }

    /// <summary>
    /// Multiplies the normal move speed for duration seconds; a second boost restarts the time
    /// rather than stacking.
    /// </summary>
    public void SpeedUp(float multiplier, float duration)
    {
        moveable.ResetDefaults();
        moveable.moveSpeed *= multiplier;
        speedTimeLeft = duration;
    }

    public void SuperSize(int explosionDistance, float duration)
    {
        superSizeDistance = explosionDistance;
        superSizeTimeLeft = duration;
    }

    public bool IsSuperSized()
    {
        return superSizeTimeLeft > 0f;
    }

    public int GetSuperSizeDistance()
    {
        return superSizeDistance;
    }

    /// <summary>
    /// A blast kills the player unless a shield is up; the shield absorbs one hit.
    /// </summary>
    public void Damage(int damageAmount, Direction direction)
    {
        if (!alive)
        {
            return;
        }
        if (shield)
        {
            shield = false;
            return;
        }
        Die();
    }

    /// <summary>
    /// Called when the player's tile has dropped: the player dies, shield or not.
    /// </summary>
    public void Fall()
    {
        if (!alive)
        {
            return;
        }
        Die();
    }

    private void Die()
    {
        alive = false;
        moveable.Stop();
        moveable.enabled = false;
        if (animator != null)
        {
            animator.SetTrigger("Die");
        }
        MenuFlow.Instance.ShowContinueScreen();
    }

    /// <summary>
    /// Alive again after a continue, before Main places the player; power-ups are kept.
    /// </summary>
    public void Revive()
    {
        alive = true;
        moveable.enabled = true;
        moveable.Stop();
        if (entityFall != null)
        {
            entityFall.Reset();
        }
    }

    /// <summary>
    /// Clears everything a run leaves behind: life, distance and power-ups.
    /// </summary>
    public void ResetForRun()
    {
        Revive();
        highestRow = int.MinValue;
        shield = false;
        if (speedTimeLeft > 0f)
        {
            moveable.ResetDefaults();
        }
        speedTimeLeft = 0f;
        superSizeTimeLeft = 0f;
        PlayerControl control = FindObjectOfType<PlayerControl>();
        if (control != null)
        {
            control.RestoreBombs();
        }
    }
}
