using UnityEngine;

/// <summary>
/// Lets a tile drop off the map: Drop takes it out of the world and it sinks from then on.
/// MapGeneration pools it once GetDropTime passes its fallTime.
/// </summary>
public class TileFall : MonoBehaviour
{
    public float fallAcceleration = 10f;

    private bool dropped = false;
    private float dropTime = 0f;
    private float startY;

    public void Drop()
    {
        if (dropped)
        {
            return;
        }
        dropped = true;
        dropTime = 0f;
        startY = transform.position.y;
        Tile tile = GetComponent<Tile>();
        if (tile != null)
        {
            tile.existsInWorld = false;
        }
    }

    /// <summary>
    /// Seconds since Drop; 0 while the tile has not dropped.
    /// </summary>
    public float GetDropTime()
    {
        return dropped ? dropTime : 0f;
    }

    /// <summary>
    /// Called by Tile when the tile is borrowed or pooled, so a reused tile starts in place.
    /// </summary>
    public void Reset()
    {
        dropped = false;
        dropTime = 0f;
    }

    void Update()
    {
        if (!dropped)
        {
            return;
        }
        dropTime += Time.deltaTime;
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x, startY - 0.5f * fallAcceleration * dropTime * dropTime, position.z);
    }
}
