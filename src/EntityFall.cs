using UnityEngine;

/// <summary>
/// Makes an entity, bomb or item fall once the tile under it has dropped or is gone: it stops
/// moving and sinks. A player that falls dies, shield or not.
/// </summary>
public class EntityFall : MonoBehaviour
{
    public float fallAcceleration = 10f;

    private bool dropped = false;
    private float dropTime = 0f;
    private float startY;
    private bool hadTile = false;
    private Moveable stoppedMoveable;

    public bool HasDropped()
    {
        return dropped;
    }

    /// <summary>
    /// Seconds since the fall started; 0 while it has not.
    /// </summary>
    public float GetDropTime()
    {
        return dropped ? dropTime : 0f;
    }

    /// <summary>
    /// Back on its feet: called when the object is pooled or revived. A Moveable stopped by the fall
    /// is enabled again.
    /// </summary>
    public void Reset()
    {
        dropped = false;
        dropTime = 0f;
        hadTile = false;
        if (stoppedMoveable != null)
        {
            stoppedMoveable.enabled = true;
            stoppedMoveable = null;
        }
    }

    void Update()
    {
        if (dropped)
        {
            dropTime += Time.deltaTime;
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, startY - 0.5f * fallAcceleration * dropTime * dropTime, position.z);
            return;
        }
        // Rows only drop during a run; between runs the map may be recycled under the player.
        MapGeneration map = MapGeneration.Instance;
        if (map == null || (MenuFlow.Instance != null && MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame))
        {
            return;
        }
        // The tile is looked up from the position, as Moveable does, so a stale tile from an
        // earlier use of a pooled object is never read.
        Tile tile = map.GetTileFromPosition(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
        if ((tile == null && hadTile) || (tile != null && !tile.existsInWorld))
        {
            Drop();
            return;
        }
        hadTile = tile != null;
    }

    private void Drop()
    {
        dropped = true;
        dropTime = 0f;
        startY = transform.position.y;
        Moveable moveable = GetComponent<Moveable>();
        if (moveable != null && moveable.enabled)
        {
            moveable.Stop();
            moveable.enabled = false;
            stoppedMoveable = moveable;
        }
        Player player = GetComponent<Player>();
        if (player != null)
        {
            player.Fall();
        }
    }
}
