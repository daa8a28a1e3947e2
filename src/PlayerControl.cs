using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries ControlLogic's commands out on the player's Moveable; a dead player ignores them.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Pooled bombs this player widened while super sized; each gets its normal distance back once
    /// it has gone off or been recycled, so a kicker borrowing it later gets a normal bomb.
    /// </summary>
    private List<Bomb> enlargedBombs = new List<Bomb>();

    private Moveable GetMoveable()
    {
        if (Player.Instance == null || !Player.Instance.Alive)
        {
            return null;
        }
        return Player.Instance.GetComponent<Moveable>();
    }

    private void Moved()
    {
        if (PlayerInputHistory.Instance != null)
        {
            PlayerInputHistory.Instance.hasMoved = true;
        }
    }

    public void MoveUp()
    {
        Moveable moveable = GetMoveable();
        if (moveable != null)
        {
            moveable.MoveUp();
            Moved();
        }
    }

    public void MoveDown()
    {
        Moveable moveable = GetMoveable();
        if (moveable != null)
        {
            moveable.MoveDown();
            Moved();
        }
    }

    public void MoveLeft()
    {
        Moveable moveable = GetMoveable();
        if (moveable != null)
        {
            moveable.MoveLeft();
            Moved();
        }
    }

    public void MoveRight()
    {
        Moveable moveable = GetMoveable();
        if (moveable != null)
        {
            moveable.MoveRight();
            Moved();
        }
    }

    public void Stop()
    {
        Moveable moveable = GetMoveable();
        if (moveable != null)
        {
            moveable.Stop();
        }
    }

    /// <summary>
    /// Puts a lit black bomb on the player's tile unless one is there already. While super sized
    /// the bomb's blast reaches further.
    /// </summary>
    public void DropBomb()
    {
        if (GetMoveable() == null)
        {
            return;
        }
        Tile tile = Player.Instance.GetCurrentTile();
        if (tile == null || tile.HasBomb())
        {
            return;
        }
        MapGeneration map = MapGeneration.Instance;
        Bomb bomb = map.CreateKickableBomb(tile, Bomb.BombType.BLACK).GetComponent<Bomb>();
        bomb.explosionDistance = map.BlackBombPrefab.GetComponent<Bomb>().explosionDistance;
        if (Player.Instance.IsSuperSized())
        {
            bomb.explosionDistance = Mathf.Max(bomb.explosionDistance, Player.Instance.GetSuperSizeDistance());
            bomb.hasBeenRecycled = false;
            enlargedBombs.Add(bomb);
        }
        bomb.StartFuse();
    }

    void Update()
    {
        for (int i = enlargedBombs.Count - 1; i >= 0; i--)
        {
            Bomb bomb = enlargedBombs[i];
            if (bomb.hasBeenRecycled || !bomb.gameObject.activeSelf)
            {
                RestoreBomb(bomb);
                enlargedBombs.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Gives every widened bomb its normal distance back (a new run recycles them all at once).
    /// </summary>
    public void RestoreBombs()
    {
        foreach (Bomb bomb in enlargedBombs)
        {
            RestoreBomb(bomb);
        }
        enlargedBombs.Clear();
    }

    private void RestoreBomb(Bomb bomb)
    {
        bomb.explosionDistance = MapGeneration.Instance.BlackBombPrefab.GetComponent<Bomb>().explosionDistance;
    }
}
