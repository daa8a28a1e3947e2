using UnityEngine;

/// <summary>
/// Flies over the player for a few seconds when a UFO trigger is reached and drops spike bombs on
/// free floor near the player, one every dropInterval seconds; then it hides again.
/// </summary>
public class UFO : MonoBehaviour
{
    public float height = 3f;
    public float followSpeed = 4f;
    /// <summary>
    /// Seconds above the player before the first drop, so the player can see it coming.
    /// </summary>
    public float hoverTime = 1.5f;
    public float dropInterval = 1f;
    public int bombCount = 3;
    /// <summary>
    /// Bombs land at most this many rows and columns from the player.
    /// </summary>
    public int dropRange = 2;

    private bool flying = false;
    private float nextDropTime;
    private int bombsDropped;

    void Start()
    {
        // Made hidden; a sequence triggered before the first frame keeps it shown.
        if (!flying)
        {
            gameObject.SetActive(false);
        }
    }

    public void TriggerSequence()
    {
        if (flying || Player.Instance == null)
        {
            return;
        }
        flying = true;
        bombsDropped = 0;
        nextDropTime = hoverTime;
        gameObject.SetActive(true);
        transform.position = Player.Instance.transform.position + new Vector3(0f, height, 5f);
    }

    /// <summary>
    /// Hidden and idle.
    /// </summary>
    public void Clean()
    {
        flying = false;
        bombsDropped = 0;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!flying || MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame)
        {
            return;
        }
        Tile playerTile = Player.Instance.GetCurrentTile();
        if (playerTile == null)
        {
            return;
        }
        Vector3 target = Player.Instance.transform.position + new Vector3(0f, height, 0f);
        transform.position = Vector3.Lerp(transform.position, target, Mathf.Min(1f, followSpeed * Time.deltaTime));

        nextDropTime -= Time.deltaTime;
        if (nextDropTime > 0f)
        {
            return;
        }
        if (bombsDropped >= bombCount)
        {
            Clean();
            return;
        }
        Tile tile = FindDropTile(playerTile);
        if (tile != null)
        {
            MapGeneration.Instance.CreateInstaExplodeBomb(tile);
        }
        bombsDropped++;
        nextDropTime = dropInterval;
    }

    /// <summary>
    /// A few random tries at a floor tile near the player, still in the world, holding nothing and
    /// not the player's own; null when none is found.
    /// </summary>
    private Tile FindDropTile(Tile playerTile)
    {
        for (int i = 0; i < 10; i++)
        {
            int r = playerTile.r + Random.Range(-dropRange, dropRange + 1);
            int c = playerTile.c + Random.Range(-dropRange, dropRange + 1);
            Tile tile = MapGeneration.Instance.GetTileFromPosition(c, r);
            if (tile != null && tile != playerTile && tile.type == TileType.FLOOR && tile.existsInWorld
                && !tile.HasBomb() && !tile.HasEntity() && tile.GetItem() == null)
            {
                return tile;
            }
        }
        return null;
    }
}
