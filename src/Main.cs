using UnityEngine;

/// <summary>
/// The game's start: Awake loads the saved settings, Start shows the start screen. Load starts a
/// run on the loaded environment, Reload starts a new one, Respawn brings the player back after a
/// continue.
/// </summary>
public class Main : MonoBehaviour
{
    public enum ControlScheme
    {
        TOUCH,
        KEYBOARD
    }

    public static Main Instance;

    /// <summary>
    /// Set by the host: keyboard keys or touches.
    /// </summary>
    public ControlScheme controlScheme;

    public MapGeneration mapGeneration;
    public HeatMap heatMap;
    public GameObject player;
    public ControlLogic controlLogic;
    public Gestures gestures;
    public MapController mapController;
    public OrthographicCameraTrack orthographicCamera;
    public PerspectiveCameraTrack perspectiveCamera;
    public CameraShake cameraShake;

    /// <summary>
    /// Heat map size: odd, and wider than the map, so a node off the map gives no path.
    /// </summary>
    public int heatMapRows = 21;
    public int heatMapColumns = 29;

    /// <summary>
    /// A respawn lands at least this many rows ahead of the falling edge.
    /// </summary>
    public int respawnRowsAheadOfEdge = 4;
    /// <summary>
    /// Enemies this many tiles around the respawn tile are removed.
    /// </summary>
    public int respawnClearRadius = 3;

    ShopItem selectedCharacter;

    void Awake()
    {
        Instance = this;
        // Reachable before an environment is loaded; an empty map answers every tile query with
        // null.
        if (MapGeneration.Instance == null)
        {
            MapGeneration.Instance = mapGeneration;
        }
        if (ObjectPool.globalRoot == null)
        {
            ObjectPool.globalRoot = new GameObject("Pool root");
        }
        GameAnalytics analytics = GameAnalytics.GetInstance();
        LocalizedManager.GetInstance().SwitchLanguage(analytics.lastLanguage);
        AudioListener.volume = analytics.audioOn ? 1 : 0;
        // The shake reads the run's state, so it runs only during runs.
        cameraShake.enabled = false;
    }

    void Start()
    {
        MenuFlow.Instance.ShowStartScreen();
    }

    public void SetSelectedCharacter(ShopItem item)
    {
        selectedCharacter = item;
    }

    /// <summary>
    /// Starts a run on the environment LoadScreen has loaded.
    /// </summary>
    public void Load()
    {
        GameObject playerObject = GetPlayerObject();
        Moveable playerMoveable = playerObject.GetComponent<Moveable>();

        // The banner is placed again while the new map is generated.
        if (BestScoreBanner.Instance != null)
        {
            BestScoreBanner.Instance.ForceFadedOut();
        }
        mapGeneration.Init();

        Player.Instance.ResetForRun();
        PlaceOnTile(playerMoveable, mapGeneration.GetStartSpawnTile());

        heatMap.Load(heatMapRows, heatMapColumns, playerObject);
        mapController.playerMove = playerMoveable;

        orthographicCamera.target = playerObject;
        perspectiveCamera.target = playerObject;
        perspectiveCamera.SnapFocus();
        cameraShake.enabled = true;

        controlLogic.enabled = true;
        gestures.enabled = true;
        gestures.ClearAll();

        InGameUI.Instance.Reset();
        MenuFlow.Instance.ShowInGameScreen();
    }

    /// <summary>
    /// Recycles the map and starts a new run.
    /// </summary>
    public void Reload()
    {
        mapGeneration.RecycleAll();
        Load();
    }

    /// <summary>
    /// Brings the player back on a free floor tile ahead of the falling edge (where it died, when
    /// that is far enough ahead), clears the enemies around it and lets the rows fall again.
    /// </summary>
    public void Respawn()
    {
        GameObject playerObject = GetPlayerObject();
        Moveable playerMoveable = playerObject.GetComponent<Moveable>();
        Tile deathTile = Player.Instance.GetCurrentTile();

        Player.Instance.Revive();

        int fromRow = mapGeneration.FirstRowIndex + respawnRowsAheadOfEdge;
        if (deathTile != null && deathTile.r > fromRow)
        {
            fromRow = deathTile.r;
        }
        Tile tile = FindFreeFloorTile(playerMoveable, fromRow);
        if (tile == null)
        {
            tile = FindFreeFloorTile(playerMoveable, mapGeneration.FirstRowIndex + 1);
        }
        if (tile != null)
        {
            PlaceOnTile(playerMoveable, tile);
            mapGeneration.ClearAreaOfEnemies(tile.r - respawnClearRadius, tile.r + respawnClearRadius + 1,
                tile.c - respawnClearRadius, tile.c + respawnClearRadius + 1);
        }

        perspectiveCamera.SnapFocus();
        gestures.ClearAll();
        mapGeneration.Respawn();
    }

    GameObject GetPlayerObject()
    {
        if (player == null)
        {
            player = Player.Instance.gameObject;
        }
        return player;
    }

    /// <summary>
    /// The first free floor tile from the given row forwards, searched from the middle column
    /// outwards.
    /// </summary>
    Tile FindFreeFloorTile(Moveable moveable, int fromRow)
    {
        int columns = mapGeneration.Columns;
        for (int r = Mathf.Max(fromRow, mapGeneration.FirstRowIndex); r <= mapGeneration.LastRowIndex; r++)
        {
            for (int i = 0; i < columns; i++)
            {
                // 0, +1, -1, +2, -2 ... around the middle.
                int offset = (i + 1) / 2;
                int c = columns / 2 + (i % 2 == 1 ? offset : -offset);
                Tile tile = mapGeneration.GetTileFromPosition(c, r);
                if (tile != null && tile.type == TileType.FLOOR && tile.IsFree(moveable))
                {
                    return tile;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the moveable off its tile, puts it on the given one and registers it there.
    /// </summary>
    void PlaceOnTile(Moveable moveable, Tile tile)
    {
        // Only its own registration is removed: after a recycle the old tile may be in use again.
        Tile old = moveable.GetCurrentMainTile();
        if (old != null && old.GetEntity() == moveable.gameObject)
        {
            old.RemoveEntity(moveable.gameObject);
        }
        moveable.Reset();
        moveable.transform.position = tile.transform.position;
        moveable.UpdateCurrentTiles();
    }
}
