/*
 * Builds and scrolls a vertical grid of tiles 15 columns wide. Load creates the object pools and
 * groups the level layouts by width, Init fills a ring buffer of 26 rows, and Update then drops
 * the oldest row at a timed interval and generates a new row at the far end, in the slot that row
 * frees. Each generated row is one row of a randomly picked layout. The layout's width sets a
 * corridor centred in the grid, and permanent walls fill the side columns on rows where the
 * corridor widens or narrows. Dropped tiles, enemies, bombs and items wait in falling lists until
 * their fall time passes, then go back to their pools. The player's row sets the drop interval and
 * the difficulty of the next layout, and it decides when UFO triggers fire; Load must run before
 * Init, because Init generates rows from the pools and width list that Load creates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * MapGeneration is tied to the current gameplay. It is responsible for generating obstacles in front of the player.  
 */
public class MapGeneration : MonoBehaviour
{
    /// <summary>
    /// Set in Load rather than Awake, so it stays unset until Load has run.
    /// </summary>
    public static MapGeneration Instance;

    /// <summary>
    /// These prefabs are templates. Load and CreateEnvironmentPools wrap them in object pools,
    /// except UFOPrefab, which is instantiated once. The floor and permanent wall pools use the
    /// environment's prefabs, not FloorPrefab and PermanentWallPrefab.
    /// </summary>
    public GameObject PermanentWallPrefab;

    public GameObject PermanentWallLightPrefab;

    public GameObject DestructableWallPrefab;
    public GameObject CoinWallPrefab;

    public GameObject FloorPrefab;

    public GameObject TurretPrefab;

    public GameObject KickerBlackPrefab;
    public GameObject KickerRedPrefab;

    public GameObject KickerOrangePrefab;
    public GameObject KickerYellowPrefab;

    public GameObject BlackBombPrefab;

    public GameObject RedBombPrefab;

    public GameObject OrangeBombPrefab;

    public GameObject YellowBombPrefab;

    public GameObject CoinPrefab;
    public GameObject RedCoinPrefab;

    public GameObject UFOPrefab;

    public GameObject BombInstaExplodePrefab;

    public GameObject BlockerPrefab;

    public GameObject ZombiePrefab;

    public GameObject ShieldPrefab;
    public GameObject SuperSizePrefab;
    public GameObject SpeedBoostPrefab;

    public GameObject TileExplosionSquarePrefab;
    public GameObject TileExplosionParticlePrefab;

    /// <summary>
    /// Probability from 0 to 1 that a COINS cell in a layout gets a coin. LoadObstacleSectionRow
    /// compares it with a uniform draw, so 0.2 gives a coin in about one such cell in five.
    /// </summary>
    public float coinDropOdds = 0.2f;

    /// <summary>
    /// Grid width. Together with rows it sizes the tiles ring buffer at 15 × 26 = 390 slots.
    /// </summary>
    private int columns = 15;
    /// <summary>
    /// Number of rows alive at once. Row numbers keep growing, and GetIndex wraps them with r %
    /// rows, so row 26 reuses the slot of row 0.
    /// </summary>
    private int rows = 26;

    /// <summary>
    /// Boundary of the previously generated row. It is compared with boundary to find the columns
    /// where the corridor changes width.
    /// </summary>
    private int oldBoundary = 0;
    /// <summary>
    /// Number of columns on each side that lie outside the corridor, computed as (columns -
    /// columnWidth) / 2, so widths 15, 11 and 7 give 0, 2 and 4.
    /// </summary>
    private int boundary = 0;

    private bool busyDroppingTiles = false;
    /// <summary>
    /// Seconds a dropped tile, entity, bomb or item keeps falling before ProcessRecycleRow returns
    /// it to its pool.
    /// </summary>
    public float fallTime = 3f;

    /// <summary>
    /// Absolute row number of the newest generated row. It starts at -1 so that the first
    /// GenerateProceduralRow call makes it 0.
    /// </summary>
    private int lastRowIndex = -1;
    /// <summary>
    /// Absolute row number of the oldest live row. GetIndex treats every row below it as gone.
    /// </summary>
    private int firstRowIndex = 0;

    private Tile spawnTile = null;

    private bool evenHorizontal = true;
    private bool evenVertical = false;

    [TooltipAttribute("The slowest the tiles will fall at (smaller numbers are faster)")]
    public float easyFallRateSpeed = 4;
    [TooltipAttribute("The fastest the tiles will fall at (smaller numbers are faster)")]
    public float hardFallRateSpeed = 0.4f;
    [TooltipAttribute("Controls fall speed over time. Smaller number, the longer it takes.")]
    public float fallRateSpeed = 0.2f;

    /// <summary>
    /// Ring buffer of live tiles, stored row by row at slot (r % rows) * columns + c. Cells outside
    /// the corridor stay null, so every lookup must expect null.
    /// </summary>
    private Tile[] tiles;

    /// <summary>
    /// Tiles of dropped rows that are still falling. Update nulls their ring slots on the next
    /// drop, but the tiles stay listed here until fallTime passes, so that they can be pooled.
    /// </summary>
    private List<Tile> fallingTiles = new List<Tile>();
    /// <summary>
    /// Entities, bombs and items that stood on dropped tiles and carry an EntityFall component.
    /// ProcessRecycleRow or RecycleRow drains each of these lists.
    /// </summary>
    private List<GameObject> fallingEntities = new List<GameObject>();
    private List<GameObject> fallingBombs = new List<GameObject>();
    private List<GameObject> fallingItems = new List<GameObject>();

    /// <summary>
    /// Layouts for each difficulty, keyed by the layout's column count. LoadObstaclesIntoLists
    /// fills them and GetRandomObstacleForColumnWidth reads them.
    /// </summary>
    private Dictionary<int, List<Obstacle>> startObstaclesByColumnSize = new Dictionary<int, List<Obstacle>>();
    private Dictionary<int, List<Obstacle>> easyObstaclesByColumnSize = new Dictionary<int, List<Obstacle>>();
    private Dictionary<int, List<Obstacle>> mediumObstaclesByColumnSize = new Dictionary<int, List<Obstacle>>();
    private Dictionary<int, List<Obstacle>> hardObstaclesByColumnSize = new Dictionary<int, List<Obstacle>>();

    /// <summary>
    /// Absolute row of the first PLAYER_SPAWN cell generated since Init. It is static and is also
    /// used to place the best-score banner relative to where the run began.
    /// </summary>
    [System.NonSerialized]
    public static int playerStartSpawnRow;

    /// <summary>
    /// Chooses which dictionary supplies the next layout. START supplies only the first layout
    /// after Init; after that, UpdateDifficulty sets it from the player's row, and it is left
    /// unchanged while that row is at or below EasyDifficultyThreshold.
    /// </summary>
    private Difficulty currentDifficulty = Difficulty.START;

    /// <summary>
    /// Pools for the static tile kinds. RecycleTile and SwapTileType choose among them by
    /// Tile.type.
    /// </summary>
    private ObjectPool floorPool;

    private ObjectPool permanentWallPool;

    private ObjectPool destructableWallPool;

    private ObjectPool permanentWallLightPool;

    private ObjectPool coinWallPool;

    /// <summary>
    /// Public pools for entities, items, bombs and effects. Load creates them and RecycleAll
    /// empties them together.
    /// </summary>
    public ObjectPool blockerPool;
    public ObjectPool shieldPool;
    public ObjectPool superSizePool;

    public ObjectPool speedBoostPool;

    public ObjectPool coinPool;

    public ObjectPool turretPool;

    public ObjectPool kickerBlackPool;
    public ObjectPool kickerRedPool;

    public ObjectPool kickerOrangePool;
    public ObjectPool kickerYellowPool;

    public ObjectPool zombiePool;

    /// <summary>
    /// One UFO instance, created in Load and reused. CheckUFOSpawn triggers it and RecycleAll
    /// cleans it.
    /// </summary>
    private GameObject ufo;

    public ObjectPool blackBombPool;

    public ObjectPool redBombPool;

    public ObjectPool orangeBombPool;

    public ObjectPool yellowBombPool;

    public ObjectPool explosionCubes;

    public ObjectPool explosionParticles;

    public ObjectPool bombInstaExplodePool;

    /// <summary>
    /// Maps an environment name to the floor and permanent wall prefabs that CreateEnvironmentPools
    /// uses.
    /// </summary>
    public Environments environments;

    /// <summary>
    /// Player rows that must be strictly exceeded for UpdateDifficulty to switch to EASY, MEDIUM
    /// and HARD. The checks run from HARD downward, so the largest exceeded threshold wins.
    /// </summary>
    public int EasyDifficultyThreshold;
    public int MediumDifficultyThreshold;
    public int HardDifficultyThreshold;

    /// <summary>
    /// The setter writes lastRowIndex directly. Changing it moves the upper edge of the row range
    /// that GetIndex accepts.
    /// </summary>
    public int LastRowIndex { get { return lastRowIndex; } set { lastRowIndex = value; } }

    public int Columns { get { return columns; } }
    public int Rows { get { return rows; } }

    /// <summary>
    /// TileCatchUpLogic forces the fastest drop interval while the newest row is fewer than this
    /// many rows above the player.
    /// </summary>
    public int minRowsInFrontOfPlayer = 15;
    public int maxRowsBehindPlayer = 10;

    /// <summary>
    /// Seconds since the last row drop. Update compares it with fallSpeed and resets it to 0 after
    /// each drop.
    /// </summary>
    private float currentEdgeTime = 0;

    /// <summary>
    /// Gate for all row dropping in Update. Init and Respawn set it to true.
    /// </summary>
    private bool enableDroppingRows = false;

    /// <summary>
    /// Current interval in seconds between row drops. UpdateFallRate recomputes it each frame, or
    /// TileCatchUpLogic forces it to 0.1; it starts at 0.
    /// </summary>
    private float fallSpeed = 0;

    private WorldEnvironement worldEnvironement;

    /*
     * Used to get fall rate for Player so that it follows
     * the tiles smoothly while they are fall.
     */
    public float GetFallRate()
    {
        return fallSpeed;
    }

    /// <summary>
    /// Calls ReturnAll on every pool that Load creates, resets the UFO, and empties the tile ring
    /// and the falling lists. The row counters are not touched here; Init resets those.
    /// </summary>
    public void RecycleAll()
    {
        kickerYellowPool.ReturnAll();
        kickerOrangePool.ReturnAll();
        kickerRedPool.ReturnAll();
        kickerBlackPool.ReturnAll();

        turretPool.ReturnAll();

        blackBombPool.ReturnAll();
        redBombPool.ReturnAll();
        orangeBombPool.ReturnAll();
        yellowBombPool.ReturnAll();

        //regular tiles

        destructableWallPool.ReturnAll();

        permanentWallPool.ReturnAll();

        permanentWallLightPool.ReturnAll();

        coinWallPool.ReturnAll();

        floorPool.ReturnAll();

        bombInstaExplodePool.ReturnAll();

        //items
        blockerPool.ReturnAll();

        zombiePool.ReturnAll();

        speedBoostPool.ReturnAll();

        shieldPool.ReturnAll();

        coinPool.ReturnAll();

        superSizePool.ReturnAll();

        explosionCubes.ReturnAll();

        explosionParticles.ReturnAll();

        // The UFO is not pooled, so it is reset through its own Clean call instead.
        ufo.GetComponent<UFO>().Clean();

        //dump stale references
        for (int i = 0; i < tiles.Length; i++)
        {
            // Nulls every slot, so that lookups cannot return tiles that have just gone back to
            // their pools.
            tiles[i] = null;
        }

        // The falling lists also hold objects that the pools have just taken back. Emptying the
        // lists keeps ProcessRecycleRow from handling those objects again.
        fallingEntities.Clear();
        fallingTiles.Clear();
        fallingBombs.Clear();
        fallingItems.Clear();
    }

    public int FirstRowIndex { get { return firstRowIndex; } }
    public bool EnableDroppingRows { get { return enableDroppingRows; } set { enableDroppingRows = value; } }

    // Use this for initialization
    /*
     * Load should be preferred over Unity's Awake() or Start() methods, because
     * this patter offers greater control over important instantiations.
     */
    public void Load(string environmentName)
    {
        Instance = this;
        // Possible corridor widths. GetProceduralColumnWidth picks one uniformly, so each width
        // needs layouts of exactly that column count in every difficulty dictionary that can be
        // reached.
        columnWidths = new List<int>() { 15, 11, 7 };
        // Must run before any row is generated, because GenerateProceduralRow draws its layouts
        // from the grouped dictionaries.
        LoadObstaclesIntoLists();
        rootGameObject = new GameObject("Root");

        // 390 slots, one for each cell of the live window. Absolute rows map into it by modulo.
        tiles = new Tile[columns * (rows)];

        worldEnvironement = environments.GetEnvironment(environmentName); ;

        // The floor and permanent wall pools depend on the chosen environment, so they are built
        // only after worldEnvironement has been resolved.
        CreateEnvironmentPools(worldEnvironement);

        coinWallPool = new ObjectPool(CoinWallPrefab, 1);

        turretPool = new ObjectPool(TurretPrefab, 10);

        kickerYellowPool = new ObjectPool(KickerYellowPrefab, 10);
        kickerOrangePool = new ObjectPool(KickerOrangePrefab, 10);
        kickerRedPool = new ObjectPool(KickerRedPrefab, 10);
        kickerBlackPool = new ObjectPool(KickerBlackPrefab, 10);


        blackBombPool = new ObjectPool(BlackBombPrefab, 1);

        redBombPool = new ObjectPool(RedBombPrefab, 10);

        orangeBombPool = new ObjectPool(OrangeBombPrefab, 10);

        yellowBombPool = new ObjectPool(YellowBombPrefab, 10);

        blockerPool = new ObjectPool(BlockerPrefab, 10);

        zombiePool = new ObjectPool(ZombiePrefab, 10);

        shieldPool = new ObjectPool(ShieldPrefab, 10);
        superSizePool = new ObjectPool(SuperSizePrefab, 10);

        speedBoostPool = new ObjectPool(SpeedBoostPrefab, 10);

        bombInstaExplodePool = new ObjectPool(BombInstaExplodePrefab, 10);

        coinPool = new ObjectPool(CoinPrefab, 10);

        // The coin prefab depends on the selected character. One specific character identifier
        // gets the red coin, and every other character gets the normal coin.
        if (GameAnalytics.GetInstance().selectedCharacter == "com.nortalio.blastblitz.Piggybank")
        {
            coinPool = new ObjectPool(RedCoinPrefab, 10);
        }
        else
        {
            coinPool = new ObjectPool(CoinPrefab, 10);
        }
        

        explosionCubes = new ObjectPool(TileExplosionSquarePrefab, 4);

        explosionParticles = new ObjectPool(TileExplosionParticlePrefab, 4);

        // The UFO is instantiated directly rather than borrowed from a pool, and is parented under
        // the pools' global root.
        ufo = Instantiate(UFOPrefab);
        ufo.transform.parent = ObjectPool.globalRoot.transform;
    }

    private void CreateEnvironmentPools(WorldEnvironement environment)
    {
        /*
         * Pools are created here so that the objects within the pools can be created using the 
         * appropriate materials. Just like the environmental objects, environmental materials must
         * be created with preloaded object pool.
         */
        floorPool = new ObjectPool(environment.FloorPrefab, 500);

        // Destructable walls and light walls use the shared prefabs in every environment. Only the
        // floor and the permanent wall come from the environment.
        destructableWallPool = new ObjectPool(DestructableWallPrefab, 100);

        permanentWallLightPool = new ObjectPool(PermanentWallLightPrefab, 50);

        permanentWallPool = new ObjectPool(environment.PermanentWallPrefab, 400);
    }

    /// <summary>
    /// Resets the generation state and builds rows 0 to 25 from scratch; Load must have run first.
    /// Because first is set, the first drop in Update only starts the fall of row 0 and generates
    /// no row.
    /// </summary>
    public void Init()
    {

        // UFO triggers from the previous run refer to rows that are about to be regenerated, so
        // they are discarded.
        listOfLoadedUFOSpawn.Clear();

        currentEdgeTime = 0;
        lastRowIndex = -1;
        firstRowIndex = 0;
        boundary = 0;
        busyDroppingTiles = false;
        evenHorizontal = true;
        evenVertical = false;

        currentDifficulty = Difficulty.START;

        // Cleared so that the first PLAYER_SPAWN cell of the new map becomes the spawn tile and
        // sets playerStartSpawnRow.
        startSpawnTile = null;

        // Row 0 forces a fresh width and layout choice in GenerateProceduralRow, so layout state
        // left from a previous run is discarded. The call raises lastRowIndex from -1 to 25 and
        // fills every ring slot once.
        InitGenerateMap();

        EnableDroppingRows = true;

        first = true;
    }

    /// <summary>
    /// Removes enemies and bombs in columns fromC to toC - 1 and rows fromR to toR - 1; both upper
    /// bounds are exclusive. Cells outside the live rows come back as null and are skipped.
    /// </summary>
    public void ClearAreaOfEnemies(int fromR, int toR, int fromC, int toC)
    {
        for (int c = fromC; c < toC; c++)
        {
            for (int r = fromR; r < toR; r++)
            {
                // GetTileFromPosition takes the column first and the row second.
                Tile tile = GetTileFromPosition(c, r);
                if (tile != null)
                {
                    // A tile holding the player never has its entity removed. A tile's bomb is
                    // only checked when this condition fails, so a bomb that shares a tile with a
                    // non-player entity stays.
                    if (tile.HasEntity() && !tile.HasPlayer())
                    {
                        GameObject entityO = tile.GetEntity();
                        IEntity entity = entityO.GetComponent<IEntity>();
                        if (entity != null)
                        {
                            entity.Remove();
                        }
                    }
                    else
                    {
                        if (tile.HasBomb())
                        {
                            Bomb bomb = tile.GetBomb();
                            IEntity entity = bomb.GetComponent<IEntity>();
                            if (entity != null)
                            {
                                entity.Remove();
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Only re-enables dropping; the row window and the timers keep their current values.
    /// </summary>
    public void Respawn()
    {
        EnableDroppingRows = true;
    }

    /// <summary>
    /// Scans from column 0 rightward and returns the first non-null slot. With a width-7 corridor
    /// and no transition walls, columns 0 to 3 are null, so it returns column 4. The loop has no
    /// other stop, so the row must be live and contain at least one tile.
    /// </summary>
    public Tile GetLeftMostTileForRow(int r)
    {
        Tile tile = null;

        int c = 0;
        while (tile == null)
        {
            int tileMapLocIt = GetIndex(r, c);
            tile = tiles[tileMapLocIt];
            c++;
        }

        return tile;
    }

    /// <summary>
    /// Same scan, starting at column 14 and moving leftward. With a width-11 corridor, columns 13
    /// and 14 are empty, so it returns column 12.
    /// </summary>
    public Tile GetRightMostTileForRow(int r)
    {
        Tile tile = null;

        int c = columns - 1; ;
        while (tile == null)
        {
            int tileMapLocIt = GetIndex(r, c);
            tile = tiles[tileMapLocIt];
            c--;
        }

        return tile;
    }



    /*
     * Fisher-Yates shuffle
     * to shuffle the obstacles loaded from json.
     * Obstacles are loaded from json as one list, and the
     * are separated into lists based on column width.
     * Then the column with is chosen at random and the obstacle is
     * chosen at random from the appropriate column width list.
     */
    private void ShuffleList(List<Obstacle> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Obstacle temp = list[i];
            // Range with int arguments excludes its maximum, so index i swaps with a uniformly
            // chosen position from i to Count - 1, which may be i itself.
            int randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    /*
     * Used to switch a current tile's type to another.
     * This is dynamically used to change currently existing tiles
     * to floor tiles.
     */
    public Tile SwapTileType(Tile tile, TileType type)
    {
        GameObject tileGameObject = null;
        Tile returnVal = null;
        // FLOOR is the only supported target type; any other type throws before anything is
        // borrowed.
        switch (type)
        {
            case TileType.FLOOR:
                tileGameObject = floorPool.Borrow(Vector3.zero, Quaternion.identity);
                break;
            default:
                throw new UnityException("Type swap not implemented");
        }

        if (tileGameObject != null)
        {
            // The new tile takes over the old tile's world position and grid coordinates, so
            // neighbour lookups find it in the same cell.
            tileGameObject.transform.position = tile.gameObject.transform.position;

            // objects tile from pool
            returnVal = tileGameObject.GetComponent<Tile>();
            returnVal.r = tile.r;
            returnVal.c = tile.c;
            returnVal.explosionDirtyFlag = true;
            // The old tile must be in the live range, because a -1 from GetIndex is not checked
            // before the slot is written.
            int index = GetIndex(tile.r, tile.c);
            tiles[index] = tileGameObject.GetComponent<Tile>();
        }

        // The replaced tile goes back to the pool for its own type. Only destructable walls and
        // coin walls can be replaced; any other source type throws, and by then the floor has
        // already been written into the ring.
        switch (tile.type)
        {
            case TileType.DESTRUCTABLE_WALL:
                destructableWallPool.Return(tile);
                break;
            case TileType.COIN_WALL:
                coinWallPool.Return(tile);
                break;
            default:
                throw new UnityException("Type swap not implemented");
        }

        return returnVal;
    }



    /*
     * The difficult is used to determine which obstacle to load as the player moves up the map.
     * Effectivley, is controls what obstacles can spawn as the player progresses. This slightly
     * increases that chance of running into futher obstacles, depending on the difficulty.
     */
    public void UpdateDifficulty()
    {
        Tile player = Player.Instance.GetCurrentTile();
        // A player who is not on any tile leaves the difficulty unchanged.
        if (player == null)
        {
            return;
        }
        int row = player.r;
        // Checked from the highest threshold to the lowest, with strict comparisons. With
        // thresholds 10, 30 and 60, row 45 gives MEDIUM and row 30 gives EASY.
        if (row > HardDifficultyThreshold)
        {
            currentDifficulty = Difficulty.HARD;
        }
        else if (row > MediumDifficultyThreshold)
        {
            currentDifficulty = Difficulty.MEDIUM;
        }
        else if (row > EasyDifficultyThreshold)
        {
            currentDifficulty = Difficulty.EASY;
        }
    }

    /// <summary>
    /// Generates one row for each ring slot, starting at row 0. It relies on lastRowIndex being -1,
    /// so that each row number is inside the live range when its tiles are stored.
    /// </summary>
    public void InitGenerateMap()
    {
        for (int row = 0; row < rows; row++)
        {
            GenerateProceduralRow(row);
        }
    }

    /// <summary>
    /// Uniform choice among columnWidths, so each of 15, 11 and 7 has a one-in-three chance.
    /// </summary>
    private int GetProceduralColumnWidth()
    {
        return columnWidths[UnityEngine.Random.Range(0, columnWidths.Count)];
    }

    /// <summary>
    /// Looks up the layouts of exactly this width for the given difficulty and picks one uniformly.
    /// A width with no entry leaves list null, so every width in columnWidths needs layouts in each
    /// difficulty that can be reached.
    /// </summary>
    private Obstacle GetRandomObstacleForColumnWidth(int width, Difficulty difficulty)
    {
        List<Obstacle> list = null;
        switch (difficulty)
        {
            case Difficulty.START:
                startObstaclesByColumnSize.TryGetValue(width, out list);
                break;
            case Difficulty.EASY:
                easyObstaclesByColumnSize.TryGetValue(width, out list);
                break;
            case Difficulty.MEDIUM:
                mediumObstaclesByColumnSize.TryGetValue(width, out list);
                break;
            case Difficulty.HARD:
                hardObstaclesByColumnSize.TryGetValue(width, out list);
                break;
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /*
     * A row is made up of obstacle blocks.
     */
    public void GenerateProceduralRow(int r)
    {
        // Incremented first, so that row r is already inside the live range of GetIndex when its
        // tiles are stored below.
        lastRowIndex++;

        // A new corridor width starts at row 0, or when the current layout has used up its rows,
        // that is, when rowBlockCounter has reached maxRowBlocks. Setting obstacleToLoad to null
        // forces a new layout of that width further down.
        if (rowBlockCounter >= maxRowBlocks || r == 0)
        {
            columnWidth = GetProceduralColumnWidth();
            rowBlockCounter = 0;
            if (r == 0)
            {
                // At row 0, boundary is set before it is copied to oldBoundary, so the first row
                // sees no width change and gets no transition walls.
                boundary = (columns - columnWidth) / 2;
            }
            obstacleToLoad = null;
        }

        oldBoundary = boundary;
        // For example, a width of 11 gives (15 - 11) / 2 = 2, so columns 2 to 12 belong to the
        // corridor.
        boundary = (columns - columnWidth) / 2;
        // Compared with maxRowBlocks on the next call. For a five-row layout, the fifth row leaves
        // the counter at 5, and the call after that picks a new width.
        rowBlockCounter++;


        if (obstacleToLoad == null)
        {
            // The layout's row count becomes maxRowBlocks, so the corridor width holds for exactly
            // that many rows before it can change.
            obstacleToLoad = GetRandomObstacleForColumnWidth(columnWidth, currentDifficulty);
            if (obstacleToLoad == null)
            {
                throw new UnityException("No obstacle found for column width " + columnWidth);
            }
            maxRowBlocks = obstacleToLoad.GetRows();
            obstacleRowToLoad = 0;
            obstacleColumnToLoad = 0;

            //hack get rid of start
            if (currentDifficulty == Difficulty.START)
            {
                // As a result, START layouts are only used for the first layout after Init. Every
                // later draw uses EASY or whatever level UpdateDifficulty has set.
                currentDifficulty = Difficulty.EASY;
            }
        }
        else if (obstacleRowToLoad == obstacleToLoad.GetRows())
        {
            // Reached when the cursor has run past the last row of the current layout while the
            // width is kept. A new layout of the same width is drawn, and both cursors restart at
            // 0.
            if (currentDifficulty == Difficulty.START)
            {
                currentDifficulty = Difficulty.EASY;
            }
            obstacleToLoad = GetRandomObstacleForColumnWidth(columnWidth, currentDifficulty);
            if (obstacleToLoad == null)
            {
                throw new UnityException("No obstacle found for column width" + columnWidth);
            }
            maxRowBlocks = obstacleToLoad.GetRows();
            obstacleRowToLoad = 0;
            obstacleColumnToLoad = 0;
        }

        GameObject tileObject;
        Tile tileRuntime;


        // Walks every column. Cells inside the corridor take their content from the layout; cells
        // outside stay null unless the corridor has just narrowed.
        for (int c = 0; c < columns; c++)
        {
            // Inside means boundary <= c < columns - boundary; for boundary 4, that is columns 4
            // to 10.
            if (c >= boundary && c < columns - boundary)
            {
                // The corridor has widened since the previous row, so the newly opened side
                // columns get permanent walls on this row. Going from width 7 to 15 gives
                // oldBoundary 4 and boundary 0, which walls off columns 0 to 3 and 11 to 14.
                if (boundary < oldBoundary)
                {
                    if ((c >= boundary && c < oldBoundary) || (c >= columns - oldBoundary && c < columns - boundary))
                    {
                        tileObject = permanentWallPool.Borrow(new Vector3(c, 0, r), new Quaternion());
                        tileRuntime = tileObject.GetComponent<Tile>();
                        tileRuntime.r = r;
                        tileRuntime.c = c;
                        tiles[GetIndex(r, c)] = tileRuntime;
                        // The layout column still advances past the walled cell, so the layout
                        // column index stays equal to c - boundary.
                        obstacleColumnToLoad++;
                        continue;
                    }
                }

                // The layout row and column come from the cursors, while r and c give the grid
                // cell the tile is placed in.
                LoadObstacleSectionRow(obstacleToLoad, r, c, obstacleRowToLoad, obstacleColumnToLoad);

                obstacleColumnToLoad++;
            }
            else
            {
                // The corridor has narrowed, so columns that were open on the previous row but now
                // lie outside get permanent walls. Going from width 15 to 7, columns 0 to 3 and 11
                // to 14 are walled on this row and left empty on the rows after it.
                if (boundary > oldBoundary)
                {
                    if ((c >= oldBoundary && c < boundary) || (c >= columns - boundary && c < columns - oldBoundary))
                    {
                        tileObject = permanentWallPool.Borrow(new Vector3(c, 0, r), new Quaternion());
                        tileRuntime = tileObject.GetComponent<Tile>();
                        tileRuntime.r = r;
                        tileRuntime.c = c;
                        tiles[GetIndex(r, c)] = tileRuntime;
                    }
                }

                // Resetting here makes the first corridor column after the left strip read the
                // layout from column 0.
                obstacleColumnToLoad = 0;

            }
        }

        // Moves the layout cursor to its next row, ready for the next call.
        obstacleColumnToLoad = 0;
        obstacleRowToLoad++;

        // Places the best-score banner on the row just past the stored best score, counted from
        // the spawn row. A best of 30 with spawn row 2 gives row 33; best scores of 20 or less get
        // no banner.
        if(GameAnalytics.GetInstance().bestScore > 20 && r == GameAnalytics.GetInstance().bestScore + 1 + MapGeneration.playerStartSpawnRow)
        {
            BestScoreBanner.Instance.SetBannerPosition(r);
            BestScoreBanner.Instance.ForceFadedIn();
        }
    }

    /// <summary>
    /// Rolls for at most one enemy or power-up at a position, using bands of 15 rows from
    /// GetDifficulty. Each else-if makes a fresh random draw, so the chance of a later branch only
    /// applies after the earlier roll has missed.
    /// </summary>
    private void GenerateItem(int r, int c, Vector3 position)
    {
        // For example, row 47 gives band 3, which is handled by the kicker-or-blocker branch
        // below.
        int difficulty = GetDifficulty(r);

        // Band 0, rows 0 to 14: a blocker on about 3% of calls, and nothing else.
        if (difficulty < 1)
        {
            if (UnityEngine.Random.Range(0f, 1f) >= 0.97f)
            {
                GameObject objec = blockerPool.Borrow();
                objec.transform.position = position;
                objec.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
        }
        else if (difficulty < 2)
        {
            // Band 1: 40% of calls go to a blocker roll at 5% and the other 60% to a turret roll
            // at 10%, which gives about 2% blockers and 6% turrets overall.
            if (UnityEngine.Random.Range(0f, 1f) < 0.4f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.95f)
                {
                    GameObject objec = blockerPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.90f)
                {
                    GameObject turret = turretPool.Borrow();
                    turret.transform.position = position;
                    turret.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }
        else if (difficulty < 4)
        {
            // Bands 2 and 3: 40% of calls try a yellow kicker at about 4% and the rest try a
            // blocker at about 2%. If that roll misses, a further draw above 0.99 gives either a
            // shield or a speed boost, with equal odds.
            if (UnityEngine.Random.Range(0f, 1f) < 0.4f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = kickerYellowPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.98f)
                {
                    GameObject objec = blockerPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
        }
        else if (difficulty < 5)
        {
            // Band 4: a zombie at about 6%; otherwise a power-up at about 1%, split evenly between
            // shield and speed boost.
            if (UnityEngine.Random.Range(0f, 1f) >= 0.94f)
            {
                GameObject objec = zombiePool.Borrow();
                objec.transform.position = position;
                objec.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    GameObject powerBy;
                    powerBy = shieldPool.Borrow();
                    powerBy.transform.position = position;
                }
                else
                {
                    GameObject powerBy;
                    powerBy = speedBoostPool.Borrow();
                    powerBy.transform.position = position;
                }
            }
        }
        else if (difficulty < 5)
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.4f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = turretPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.90f)
                {
                    GameObject objec = zombiePool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
        }
        else if (difficulty < 8)
        {
            // Bands 5 to 7: the first draw sends about a third of calls to a turret roll. A fresh
            // draw below 0.66 sends about 44% of all calls to a kicker roll, and the remaining 23%
            // or so try a zombie at about 10%.
            if (UnityEngine.Random.Range(0f, 1f) < 0.33f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = turretPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
            else if (UnityEngine.Random.Range(0f, 1f) < 0.66f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = kickerYellowPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.90f)
                {
                    GameObject objec = zombiePool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }
        else if (difficulty < 10)
        {
            // Bands 8 and 9 use one stored draw. Below 0.2 it tries a blocker at about 4%;
            // otherwise it tries a zombie at about 12%, with a rare power-up when that misses.
            float number = UnityEngine.Random.Range(0f, 1f);
            if (number < 0.2f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = blockerPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.88f)
                {
                    GameObject objec = zombiePool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
        }
        else if (difficulty < 13)
        {
            // Bands 10 to 12 split one stored draw into quarters: a turret roll, a kicker roll
            // with a rare power-up on a miss, and, for the remaining half, a zombie at about 10%.
            // From row 195 onward the band is 13 or more, so no branch matches and nothing is
            // placed.
            float glob = UnityEngine.Random.Range(0f, 1f);
            if (glob < 0.25f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = turretPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
            else if (glob < 0.50f)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.96f)
                {
                    GameObject objec = kickerYellowPool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else if (UnityEngine.Random.Range(0f, 1f) > 0.99)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        GameObject powerBy;
                        powerBy = shieldPool.Borrow();
                        powerBy.transform.position = position;
                    }
                    else
                    {
                        GameObject powerBy;
                        powerBy = speedBoostPool.Borrow();
                        powerBy.transform.position = position;
                    }
                }
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.90f)
                {
                    GameObject objec = zombiePool.Borrow();
                    objec.transform.position = position;
                    objec.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }
    }

    /// <summary>
    /// Maps a difficulty to an enemy code, with equal odds between two codes. Even difficulties
    /// give 0 or 1 and odd ones give 2 or 3, matching the labels beside each return.
    /// </summary>
    private int SpawnEnemyType(int difficulty)
    {
        if (difficulty % 2 == 0)
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.5)
            {
                return 0;//Kicker
            }
            else
            {
                return 1;//Turret
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.5)
            {
                return 2;//Blocker
            }
            else
            {
                return 3;//Zombie
            }
        }
    }

    /// <summary>
    /// Range with int arguments yields 0 to 4, so the chance is difficulty / 5: difficulty 2 gives
    /// 40%, 0 never spawns, and 5 or more always does.
    /// </summary>
    private bool ShouldSpawnThisRow(int difficulty)
    {
        if (UnityEngine.Random.Range(0, 5) < difficulty)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Even odds for every column; the difficulty argument does not change them.
    /// </summary>
    private bool ShouldSpawnThisColumn(int difficulty)
    {
        if (UnityEngine.Random.Range(0f, 1f) < 0.5)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Bands of 15 rows: rows 0 to 14 give 0, rows 15 to 29 give 1, and row 47 gives 3.
    /// </summary>
    private int GetDifficulty(int r)
    {
        return (Mathf.FloorToInt(r / 15f));
    }

    private float GenerateRange(int row)
    {
        return 0f;
    }

    /// <summary>
    /// Removes the oldest row at once instead of waiting for the drop timer. If something is
    /// already falling, everything in the falling lists is recycled; otherwise the row at
    /// firstRowIndex is gathered and recycled. In both cases firstRowIndex advances once the ring
    /// is full, which frees a slot for the next generated row.
    /// </summary>
    private void DropFrontRowInstantly()
    {
        // A non-empty fallingTiles list means Update has started dropping a row that is still in
        // the ring or just out of it.
        if (fallingTiles.Count > 0)
        {
            // RecycleRow pools tiles and entities without checking their fall timers, so they
            // vanish mid-fall. Bombs and items still wait for their own timers.
            RecycleRow(fallingTiles, fallingEntities, fallingBombs, fallingItems);
            busyDroppingTiles = false;
            // Once 26 rows have been generated this is always true, so the oldest row has to leave
            // the live range before GenerateNewRows writes the next row into its slot.
            if (lastRowIndex + 1 >= rows)
            {
                firstRowIndex++;
            }
        }
        else
        {
            // Nothing is falling, so the oldest row is collected here the same way
            // InitiateDropFrontRow collects it, but without starting any fall animation.
            for (int c = 0; c < columns; c++)
            {
                Tile tile = tiles[GetIndex(firstRowIndex, c)];

                if (tile != null)
                {
                    fallingTiles.Add(tile);

                    if (tile.GetEntity() != null && tile.GetEntity().GetComponent<EntityFall>() != null)
                    {
                        fallingEntities.Add(tile.GetEntity());
                    }

                    if (tile.GetBomb() != null && tile.GetBomb().GetComponent<EntityFall>() != null)
                    {
                        fallingBombs.Add(tile.GetBomb().gameObject);
                    }

                    if (tile.GetItem() != null && tile.GetItem().GetComponent<EntityFall>() != null)
                    {
                        fallingItems.Add(tile.GetItem());
                    }
                }

            }

            // The lists passed in are the shared falling lists. Bombs or items whose timers have
            // not expired stay in them and are finished later by ProcessRecycleRow.
            RecycleRow(fallingTiles, fallingEntities, fallingBombs, fallingItems);

            if (lastRowIndex + 1 >= rows)
            {
                firstRowIndex++;
            }
        }

    }

    /// <summary>
    /// Starts the fall animation for every tile of the oldest row. It registers those tiles, and
    /// each entity, bomb and item on them that can fall, in the falling lists. The ring slots stay
    /// filled; Update nulls them on its next drop.
    /// </summary>
    private void InitiateDropFrontRow()
    {
        for (int c = 0; c < columns; c++)
        {
            Tile tile = tiles[GetIndex(firstRowIndex, c)];

            if (tile != null)
            {
                tile.gameObject.GetComponent<TileFall>().Drop();

                fallingTiles.Add(tile);

                // Only objects with EntityFall are tracked, because ProcessRecycleRow reads their
                // drop time. Other objects on the tile are not collected here.
                if (tile.GetEntity() != null && tile.GetEntity().GetComponent<EntityFall>() != null)
                {
                    fallingEntities.Add(tile.GetEntity());
                }

                if (tile.GetBomb() != null && tile.GetBomb().GetComponent<EntityFall>() != null)
                {
                    fallingBombs.Add(tile.GetBomb().gameObject);
                }

                if (tile.GetItem() != null && tile.GetItem().GetComponent<EntityFall>() != null)
                {
                    fallingItems.Add(tile.GetItem());
                }
            }
        }
    }

    /// <summary>
    /// Returns every listed tile and entity to its pool at once and removes it from its list. Bombs
    /// and items are only removed once EntityFall reports a drop time above fallTime. Each list is
    /// walked backwards, so Remove does not shift entries that are still to be visited.
    /// </summary>
    private void RecycleRow(List<Tile> lastTileRow, List<GameObject> lastEntityRow, List<GameObject> lastBombRow, List<GameObject> lastItemRow)
    {
        for (int i = lastTileRow.Count - 1; i >= 0; i--)
        {
            Tile tile = lastTileRow[i];
            // The ring slot is cleared before recycling, so GetIndex no longer finds a pooled tile
            // there. A row already outside the live range gives -1; its slot now holds a newer row
            // and is left alone.
            int index = GetIndex(tile.r, tile.c);
            if (index != -1)
            {
                tiles[index] = null;
            }
            if (tile != null)
            {
                // RecycleTile also clears whatever the tile still holds before pooling it.
                RecycleTile(tile);
                lastTileRow.Remove(tile);
            }
        }

        for (int i = lastEntityRow.Count - 1; i >= 0; i--)
        {
            GameObject entity = lastEntityRow[i];

            // The entity is first detached from the tile it stands on, so that the recycled tile
            // keeps no reference to a pooled entity.
            Moveable moveable = entity.GetComponent<Moveable>();
            if (moveable != null && moveable.GetCurrentMainTile() != null)
            {
                moveable.GetCurrentMainTile().RemoveEntity(entity);
            }

            if (entity != null)
            {
                // The pool is chosen by component: turret, kicker by colour, blocker or zombie. An
                // entity of any other kind is dropped from the list without being pooled.
                if (entity.GetComponent<Turret>() != null)
                {
                    turretPool.Return(entity.GetComponent<Turret>());
                }
                else if (entity.GetComponent<Kicker>() != null)
                {
                    Kicker kicker = entity.GetComponent<Kicker>();
                    if (kicker.kickerType == Kicker.KickerType.RED)
                    {
                        kickerRedPool.Return(entity.GetComponent<Kicker>());
                    }
                    else if (kicker.kickerType == Kicker.KickerType.ORANGE)
                    {
                        kickerOrangePool.Return(entity.GetComponent<Kicker>());
                    }
                    else if (kicker.kickerType == Kicker.KickerType.YELLOW)
                    {
                        kickerYellowPool.Return(entity.GetComponent<Kicker>());
                    }
                    else if (kicker.kickerType == Kicker.KickerType.BLACK)
                    {
                        kickerBlackPool.Return(entity.GetComponent<Kicker>());
                    }
                }
                else if (entity.GetComponent<Blocker>() != null)
                {
                    blockerPool.Return(entity.GetComponent<Blocker>());
                }
                else if (entity.GetComponent<Zombie>() != null)
                {
                    zombiePool.Return(entity.GetComponent<Zombie>());
                }

                lastEntityRow.Remove(entity);
            }
        }

        for (int i = lastBombRow.Count - 1; i >= 0; i--)
        {
            GameObject bomb = lastBombRow[i];
            if (bomb != null)
            {
                // Bombs go through Bomb.Remove here instead of a direct pool call.
                if (bomb.GetComponent<EntityFall>().GetDropTime() > fallTime)
                {
                    if (bomb.GetComponent<Bomb>() != null)
                    {
                        bomb.GetComponent<Bomb>().Remove();
                    }

                    lastBombRow.Remove(bomb);
                }
            }
        }

        for (int i = lastItemRow.Count - 1; i >= 0; i--)
        {
            GameObject item = lastItemRow[i];
            if (item != null && item.GetComponent<EntityFall>().GetDropTime() > fallTime)
            {
                // The pool is chosen by which item component the object carries: shield, speed
                // boost, super size or coin.
                if (item.GetComponent<ShieldPowerUp>() != null)
                {
                    shieldPool.Return(item.GetComponent<ShieldPowerUp>());
                }

                if (item.GetComponent<SpeedPowerUp>() != null)
                {
                    speedBoostPool.Return(item.GetComponent<SpeedPowerUp>());
                }

                if (item.GetComponent<SuperSizePowerUp>() != null)
                {
                    superSizePool.Return(item.GetComponent<SuperSizePowerUp>());
                }

                if (item.GetComponent<Coin>() != null)
                {
                    coinPool.Return(item.GetComponent<Coin>());
                }

                lastItemRow.Remove(item);
            }
        }
    }

    /// <summary>
    /// Empties the tile with RemoveAll, then returns it to the pool for its type. A tile type with
    /// no pool listed here throws.
    /// </summary>
    private void RecycleTile(Tile tile)
    {
        tile.RemoveAll();
        switch (tile.type)
        {
            case TileType.FLOOR:
                floorPool.Return(tile);
                break;

            case TileType.DESTRUCTABLE_WALL:
                destructableWallPool.Return(tile);
                break;

            case TileType.PERMANENT_WALL_LIGHT:
                permanentWallLightPool.Return(tile);
                break;

            case TileType.PERMANENT_WALL:
                permanentWallPool.Return(tile);
                break;

            case TileType.COIN_WALL:
                coinWallPool.Return(tile);
                break;

            default:
                throw new UnityException("Tile Type is not valid");

        }
    }

    /// <summary>
    /// Uses the same pool choice as the entity loop in RecycleRow, but without detaching the entity
    /// from a tile. An entity of any other kind is left as it is.
    /// </summary>
    private void ReturnEntityGameObject(GameObject entity)
    {
        if (entity.GetComponent<Turret>() != null)
        {
            turretPool.Return(entity.GetComponent<Turret>());
        }
        else if (entity.GetComponent<Kicker>() != null)
        {
            Kicker kicker = entity.GetComponent<Kicker>();
            if (kicker.kickerType == Kicker.KickerType.RED)
            {
                kickerRedPool.Return(entity.GetComponent<Kicker>());
            }
            else if (kicker.kickerType == Kicker.KickerType.ORANGE)
            {
                kickerOrangePool.Return(entity.GetComponent<Kicker>());
            }
            else if (kicker.kickerType == Kicker.KickerType.YELLOW)
            {
                kickerYellowPool.Return(entity.GetComponent<Kicker>());
            }
            else if (kicker.kickerType == Kicker.KickerType.BLACK)
            {
                kickerBlackPool.Return(entity.GetComponent<Kicker>());
            }
        }
        else if (entity.GetComponent<Blocker>() != null)
        {
            blockerPool.Return(entity.GetComponent<Blocker>());
        }
        else if (entity.GetComponent<Zombie>() != null)
        {
            zombiePool.Return(entity.GetComponent<Zombie>());
        }
    }

    /// <summary>
    /// Called every in-game frame, even while dropping is disabled, so objects that are already
    /// falling still get pooled. Each list is scanned backwards, and an object leaves its list only
    /// once its timer exceeds fallTime.
    /// </summary>
    private void ProcessRecycleRow()
    {

        for (int i = fallingTiles.Count - 1; i >= 0; i--)
        {
            Tile tile = fallingTiles[i];
            if (tile != null)
            {
                // Tiles use the TileFall timer, while entities, bombs and items use the EntityFall
                // timer.
                if (tile.GetComponent<TileFall>().GetDropTime() > fallTime)
                {
                    RecycleTile(tile);
                    fallingTiles.Remove(tile);
                }
            }
        }

        for (int i = fallingEntities.Count - 1; i >= 0; i--)
        {
            GameObject entity = fallingEntities[i];

            if (entity != null)
            {
                if (entity.GetComponent<EntityFall>().GetDropTime() > fallTime)
                {
                    ReturnEntityGameObject(entity);
                    fallingEntities.Remove(entity);
                }
            }
        }

        for (int i = fallingBombs.Count - 1; i >= 0; i--)
        {
            GameObject bomb = fallingBombs[i];
            if (bomb != null)
            {
                if (bomb.GetComponent<EntityFall>().GetDropTime() > fallTime)
                {
                    if (bomb.GetComponent<Bomb>() != null)
                    {
                        bomb.GetComponent<Bomb>().Remove();
                    }

                    fallingBombs.Remove(bomb);
                }
            }
        }

        for (int i = fallingItems.Count - 1; i >= 0; i--)
        {
            GameObject item = fallingItems[i];
            if (item != null)
            {
                if (item.GetComponent<EntityFall>().GetDropTime() > fallTime)
                {
                    if (item.GetComponent<ShieldPowerUp>() != null)
                    {
                        shieldPool.Return(item.GetComponent<ShieldPowerUp>());
                    }

                    if (item.GetComponent<SpeedPowerUp>() != null)
                    {
                        speedBoostPool.Return(item.GetComponent<SpeedPowerUp>());
                    }

                    if (item.GetComponent<Coin>() != null)
                    {
                        coinPool.Return(item.GetComponent<Coin>());
                    }

                    if (item.GetComponent<SuperSizePowerUp>() != null)
                    {
                        superSizePool.Return(item.GetComponent<SuperSizePowerUp>());
                    }

                    fallingItems.Remove(item);
                }
            }
        }
    }

    /*
     * Obstacles are sorted based on column width.
     * This makes it easier to retrieve the appropriate column
     * width and then choose a random obstacle that spawns the 
     * random column widths.
     */
    private void OrganiseObstacles(List<Obstacle> obstacles, Dictionary<int, List<Obstacle>> sortedObstacesByColumnSize)
    {

        foreach (Obstacle obstacle in obstacles)
        {
            List<Obstacle> list;
            // Layouts are grouped by column count. The first layout of a width creates its list
            // and later ones are appended; duplicates are kept, which raises their chance of being
            // picked.
            if (!sortedObstacesByColumnSize.TryGetValue(obstacle.GetColumns(), out list))
            {
                list = new List<Obstacle>();
                list.Add(obstacle);
                sortedObstacesByColumnSize.Add(obstacle.GetColumns(), list);
            }
            else
            {
                list.Add(obstacle);
            }
        }
    }

    /// <summary>
    /// Source of the four difficulty layout lists that LoadObstaclesIntoLists reads.
    /// </summary>
    public MapList mapList;

    /// <summary>
    /// Groups each difficulty's layouts by width into that difficulty's dictionary. The
    /// dictionaries are not cleared here, so each call appends to the existing groups.
    /// </summary>
    private void LoadObstaclesIntoLists()
    {
        OrganiseObstacles(mapList.startObstacles, startObstaclesByColumnSize);
        OrganiseObstacles(mapList.easyObstacles, easyObstaclesByColumnSize);
        OrganiseObstacles(mapList.mediumObstacles, mediumObstaclesByColumnSize);
        OrganiseObstacles(mapList.hardObstacles, hardObstaclesByColumnSize);
    }

    /// <summary>
    /// First PLAYER_SPAWN tile generated since Init. Spawn cells in later layouts become ordinary
    /// floor.
    /// </summary>
    private Tile startSpawnTile = null;


    private GameObject rootGameObject;

    /// <summary>
    /// Rows built since the corridor width last changed; compared with maxRowBlocks.
    /// </summary>
    private int rowBlockCounter = 0;

    private int columnOffset = 0;

    /// <summary>
    /// Widths the corridor can take, set in Load.
    /// </summary>
    private List<int> columnWidths;

    /// <summary>
    /// Current corridor width in columns. It is kept until rowBlockCounter reaches maxRowBlocks.
    /// </summary>
    private int columnWidth;

    /// <summary>
    /// Layout being copied row by row into the map; null forces a new pick.
    /// </summary>
    private Obstacle obstacleToLoad;

    /// <summary>
    /// Layout row to copy next, counted from the bottom of the layout because
    /// LoadObstacleSectionRow flips the index.
    /// </summary>
    private int obstacleRowToLoad;

    /// <summary>
    /// Layout column for the next corridor cell; reset to 0 for each row.
    /// </summary>
    private int obstacleColumnToLoad;

    /// <summary>
    /// Creates the tile for grid cell (tlR, tlC) from one layout cell, plus any entity, item or
    /// bomb that the cell calls for. Every case except the three wall types places a floor tile,
    /// every case writes its tile into the ring, and the world position is (column, 0, row).
    /// </summary>
    private void LoadObstacleSectionRow(Obstacle obstacle, int tlR, int tlC, int r, int c)
    {
        // Layout rows are stored top row first, so the index is flipped. In a five-row layout, the
        // first generated row reads rowData[4] and the last reads rowData[0].
        r = ((obstacle.data.rowData.Length - 1) - r);
        switch (obstacle.data.rowData[r].columns[c])
        {
            case TileObstacleType.DESTRUCTABLE_WALL:
                GameObject tileObject;
                Tile tileRuntime;
                tileObject = destructableWallPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                int index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                break;

            case TileObstacleType.FLOOR:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                break;

            case TileObstacleType.PERMANENT_WALL:
                tileObject = permanentWallPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                break;

            case TileObstacleType.PERMANENT_WALL_LIGHT:
                tileObject = permanentWallLightPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                break;

            case TileObstacleType.PLAYER_SPAWN:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                // Only the first spawn cell since Init counts. Its row is stored in the static
                // playerStartSpawnRow, which the banner placement uses.
                if (startSpawnTile == null)
                {
                    startSpawnTile = tileRuntime;
                    playerStartSpawnRow = startSpawnTile.r;
                }
                break;

            case TileObstacleType.ENEMY_BLOCK:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject entity;
                // Enemies and items are only positioned on the tile here and rotated 180 degrees
                // about the vertical axis. This method does not link them to the tile object.
                entity = blockerPool.Borrow();
                entity.transform.position = tileRuntime.transform.position;
                entity.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_TURRET:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject Turret;
                Turret = turretPool.Borrow();
                Turret.transform.position = tileRuntime.transform.position;
                Turret.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_ZOMBIE:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject Zombie;
                Zombie = zombiePool.Borrow();
                Zombie.transform.position = tileRuntime.transform.position;
                Zombie.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_KICK_BLACK:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject KickBlack;
                KickBlack = kickerBlackPool.Borrow();
                KickBlack.transform.position = tileRuntime.transform.position;
                KickBlack.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_KICK_ORANGE:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject KickOrange;
                KickOrange = kickerOrangePool.Borrow();
                KickOrange.transform.position = tileRuntime.transform.position;
                KickOrange.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_KICK_RED:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject KickRed;
                KickRed = kickerRedPool.Borrow();
                KickRed.transform.position = tileRuntime.transform.position;
                KickRed.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ENEMY_KICK_YELLOW:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject KickYellow;
                KickYellow = kickerYellowPool.Borrow();
                KickYellow.transform.position = tileRuntime.transform.position;
                KickYellow.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.SHIELD:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject Shield;
                Shield = shieldPool.Borrow();
                Shield.transform.position = tileRuntime.transform.position;
                Shield.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.SUPER_SIZE:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject SuperSize;
                SuperSize = superSizePool.Borrow();
                SuperSize.transform.position = tileRuntime.transform.position;
                SuperSize.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.NORMAL_BOMB:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject BlackBomb;
                BlackBomb = blackBombPool.Borrow();
                // Bombs sit half a unit above the floor, the same height CreateKickableBomb uses.
                BlackBomb.transform.position = tileRuntime.transform.position + new Vector3(0, 0.5f, 0);
                BlackBomb.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.RED_BOMB:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject RedBomb;
                RedBomb = redBombPool.Borrow();
                RedBomb.transform.position = tileRuntime.transform.position + new Vector3(0, 0.5f, 0);
                RedBomb.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.ORANGE_BOMB:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject OrangeBomb;
                OrangeBomb = orangeBombPool.Borrow();
                OrangeBomb.transform.position = tileRuntime.transform.position + new Vector3(0, 0.5f, 0);
                OrangeBomb.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.YELLOW_BOMB:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject YellowBomb;
                YellowBomb = yellowBombPool.Borrow();
                YellowBomb.transform.position = tileRuntime.transform.position + new Vector3(0, 0.5f, 0);
                YellowBomb.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.SPEED_BOOST:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                GameObject Speed;
                Speed = speedBoostPool.Borrow();
                Speed.transform.position = tileRuntime.transform.position;
                Speed.transform.rotation = Quaternion.Euler(0, 180, 0);
                break;

            case TileObstacleType.COINS:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;

                // Each COINS cell makes its own draw, so each coin in a layout appears
                // independently of the others.
                if (UnityEngine.Random.Range(0f, 1f) < coinDropOdds)
                {
                    GameObject coin;
                    coin = coinPool.Borrow();
                    coin.transform.position = tileRuntime.transform.position;
                    coin.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                break;

            case TileObstacleType.UFO_TRIGGER:
                tileObject = floorPool.Borrow(new Vector3(tlC, 0, tlR), new Quaternion());
                tileRuntime = tileObject.GetComponent<Tile>();
                tileRuntime.r = tlR;
                tileRuntime.c = tlC;
                index = GetIndex(tileRuntime.r, tileRuntime.c);
                tiles[index] = tileRuntime;
                // Only the location is recorded here. CheckUFOSpawn triggers the UFO once the
                // player comes within 3 rows and 3 columns of it.
                listOfLoadedUFOSpawn.Add(new UFOSpawnLocation(tlR, tlC, UFOSpawnLocation.SpawnMeta.SET));
                break;
        }
    }

    /*
     * Calculates the index of a tile in the circular tile array.
     */
    public int GetIndex(int r, int c)
    {
        // For example, row 30, column 3 maps to (30 % 26) * 15 + 3 = 63, the slot that row 4 used
        // before the ring wrapped.
        int tileMapLocIt = (((r % rows)) * columns) + c;

        // Rows outside firstRowIndex to lastRowIndex, and columns outside 0 to 14, give -1. A
        // dropped row therefore no longer resolves to the slot that a newer row now occupies.
        if (r < firstRowIndex || c < 0 || c >= columns || r > lastRowIndex)
        {
            return -1;
        }
        return tileMapLocIt;
    }

    /// <summary>
    /// Above means the next higher row number. The result is null when that row is outside the live
    /// range, and also when the cell is an empty slot beside the corridor.
    /// </summary>
    public Tile GetTileAbove(Tile current)
    {
        int index = GetIndex(current.r + 1, current.c);
        if (index < 0 || index >= tiles.Length)
        {
            return null;
        }
        else
        {
            return tiles[index];
        }
    }

    /// <summary>
    /// True only for the four neighbours that share an edge; diagonal cells and the same cell give
    /// false. Each &amp;&amp; pair binds before the ||, so each line is one complete direction
    /// test.
    /// </summary>
    public bool DoesTileNeighbourTile(Tile tile, Tile otherTile)
    {
        if (tile.r == otherTile.r - 1 && tile.c == otherTile.c
            || (tile.r == otherTile.r + 1 && tile.c == otherTile.c)
            || (tile.c == otherTile.c - 1 && tile.r == otherTile.r)
            || (tile.c == otherTile.c + 1 && tile.r == otherTile.r))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Below means row r - 1, toward the oldest rows. Under the oldest live row the result is null.
    /// </summary>
    public Tile GetTileBelow(Tile current)
    {
        int index = GetIndex(current.r - 1, current.c);
        if (index < 0 || index >= tiles.Length)
        {
            return null;
        }
        else
        {
            return tiles[index];
        }
    }

    /// <summary>
    /// Column c - 1. At column 0 GetIndex rejects the -1 and this returns null, instead of reaching
    /// slot r * 15 - 1, which belongs to the previous row.
    /// </summary>
    public Tile GetTileToTheLeft(Tile current)
    {
        int index = GetIndex(current.r, current.c - 1);

        if (index < 0 || index >= tiles.Length)
        {
            return null;
        }
        else
        {
            return tiles[index];
        }
    }

    /// <summary>
    /// Column c + 1. At column 14 the result is null rather than the first cell of the next row.
    /// </summary>
    public Tile GetTileToTheRight(Tile current)
    {
        int index = GetIndex(current.r, current.c + 1);

        if (index < 0 || index >= tiles.Length)
        {
            return null;
        }
        else
        {
            return tiles[index];
        }
    }

    /// <summary>
    /// Takes world-style coordinates: x is the column and z is the row, matching the (c, 0, r)
    /// positions that tiles are placed at.
    /// </summary>
    public Tile GetTileFromPosition(int x, int z)
    {
        int index = GetIndex(z, x);
        if (index < 0 || index >= tiles.Length || z < FirstRowIndex || z > LastRowIndex)
        {
            return null;
        }
        return tiles[index];
    }

    /// <summary>
    /// Borrows a bomb of the given colour, places it at the tile's column and row half a unit up,
    /// and parents it to this map object. UpdateCurrentTiles then runs, so the bomb's Moveable
    /// picks up its tile from the new position.
    /// </summary>
    public GameObject CreateKickableBomb(Tile currentTile, Bomb.BombType bombType)
    {
        GameObject bomb = null;
        switch (bombType)
        {
            case Bomb.BombType.BLACK:
                bomb = blackBombPool.Borrow();
                break;
            case Bomb.BombType.RED:
                bomb = redBombPool.Borrow();
                break;
            case Bomb.BombType.ORANGE:
                bomb = orangeBombPool.Borrow();
                break;
            case Bomb.BombType.YELLOW:
                bomb = yellowBombPool.Borrow();
                break;
        }

        bomb.transform.position = new Vector3(currentTile.c, 0.5f, currentTile.r);
        bomb.transform.parent = gameObject.transform;
        bomb.GetComponent<Moveable>().UpdateCurrentTiles();
        return bomb;
    }

    /// <summary>
    /// Like CreateKickableBomb, but it borrows from the single insta-explode pool and does not call
    /// UpdateCurrentTiles.
    /// </summary>
    public GameObject CreateInstaExplodeBomb(Tile currentTile)
    {
        GameObject bomb = null;
        bomb = bombInstaExplodePool.Borrow();
        bomb.transform.position = new Vector3(currentTile.c, 0.5f, currentTile.r);
        bomb.transform.parent = gameObject.transform;

        return bomb;
    }

    /// <summary>
    /// Declared in ascending order. START only supplies the first layout after Init.
    /// </summary>
    public enum Difficulty { START, EASY, MEDIUM, HARD }

    /// <summary>
    /// Returns null until a PLAYER_SPAWN cell has been generated since Init.
    /// </summary>
    public Tile GetStartSpawnTile()
    {
        return startSpawnTile;
    }

    /// <summary>
    /// Skips ahead by the given count: each step removes the oldest row at once and generates the
    /// next one. The parameter hides the rows field, so the loop count is the argument while the
    /// called methods still use the 26-row field.
    /// </summary>
    public void GenerateNewRows(int rows)
    {
        for (int i = 0; i < rows; i++)
        {
            DropFrontRowInstantly();
            GenerateProceduralRow(lastRowIndex + 1);
        }
    }


    /// <summary>
    /// UFO trigger cells on live rows that have not fired yet. Entries are added during generation,
    /// pruned once their row drops out, and removed when they fire.
    /// </summary>
    private List<UFOSpawnLocation> listOfLoadedUFOSpawn = new List<UFOSpawnLocation>();

    /// <summary>
    /// Drops entries whose row is below firstRowIndex. Walking backwards keeps Remove from skipping
    /// entries.
    /// </summary>
    private void RemoveFallenSpawnPositions()
    {
        for (int i = listOfLoadedUFOSpawn.Count - 1; i >= 0; i--)
        {
            UFOSpawnLocation knownLocation = listOfLoadedUFOSpawn[i];
            if (FirstRowIndex > knownLocation.row)
            {
                listOfLoadedUFOSpawn.Remove(knownLocation);
            }
        }
    }

    /// <summary>
    /// Row limit for the first width. GenerateProceduralRow replaces it with the row count of each
    /// new layout.
    /// </summary>
    private int maxRowBlocks = 11;
    /// <summary>
    /// True from Init until the first drop in Update. That first drop only starts the fall of row
    /// 0, without generating a row.
    /// </summary>
    bool first = true;

    /// <summary>
    /// Numbers of rows ahead of and behind the player that ClearNearbyEnemies scans.
    /// </summary>
    private int rowsAheadToClean = 8;
    private int rowsBehindToClean = 8;

    /// <summary>
    /// Removes every entity found in a band of rows around the player, from 8 rows ahead down to 8
    /// rows behind, but never below firstRowIndex.
    /// </summary>
    private void ClearNearbyEnemies()
    {
        Tile tile = Player.Instance.GetCurrentTile();
        int r = tile.r;
        int c = tile.c;

        //lets clear enemies around the player.
        //enemies below the player have already been cleared
        int lowestRow = System.Math.Max(r - rowsBehindToClean, firstRowIndex);
        // Walks from the farthest row ahead down to the lowest row, which is clamped to
        // firstRowIndex so that dropped rows are not read.
        for (int y = r + rowsAheadToClean; y >= lowestRow; y--)
        {
            for (int x = 0; x < columns; x++)
            {
                // Both coordinates must differ, so every cell in the player's row and column is
                // skipped, not only the player's own cell.
                if (x != c && y != r)
                {
                    Tile layTile = tiles[GetIndex(y, x)];
                    if (layTile != null)
                    {
                        if (layTile.HasEntity())
                        {
                            IEntity enemy = layTile.GetEntity().GetComponent<IEntity>();
                            enemy.Remove();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame driver. Falling objects are recycled whenever the game screen is active, while row
    /// dropping also needs dropping enabled and the player on a tile. Once currentEdgeTime passes
    /// fallSpeed, the oldest row's slots are cleared, the window advances, a new row is generated
    /// and the next oldest row starts to fall.
    /// </summary>
    private void Update()
    {
        if (MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame)
        {
            return;
        }

        // Runs before the enable check, so objects that are already falling still complete while
        // dropping is paused.
        ProcessRecycleRow();

        if (!EnableDroppingRows || Player.Instance.GetCurrentTile() == null)
        {
            return;
        }

        currentEdgeTime += Time.deltaTime;

        // UpdateFallRate runs before TileCatchUpLogic and so sees the override flag from the
        // previous frame. When catch-up switches off, the normal rate returns one frame later.
        UpdateFallRate();

        TileCatchUpLogic();

        if (currentEdgeTime > fallSpeed)
        {
            if (!first)
            {
                // These slots hold the row that InitiateDropFrontRow started dropping on the
                // previous drop. Its tiles are still tracked in fallingTiles, so nulling the slots
                // only removes them from lookups.
                for (int i = 0; i < columns; i++)
                {
                    //Mark front row for clean
                    tiles[GetIndex(firstRowIndex, i)] = null;
                }

                // Moving firstRowIndex past the cleared row frees its slot, and lastRowIndex + 1
                // then maps to that same slot: with firstRowIndex 0 and lastRowIndex 25, row 26
                // goes to slot 0.
                if (lastRowIndex + 1 >= rows)
                {
                    firstRowIndex++;
                }
                GenerateProceduralRow(lastRowIndex + 1);
            }
            else
            {
                first = false;
            }

            // Starts the fall of the new oldest row, which the next drop then clears from the
            // ring.
            InitiateDropFrontRow();


            // Reset to 0 rather than reduced by fallSpeed, so at most one row drops per frame and
            // any leftover time is discarded.
            currentEdgeTime = 0f;

        }

        // Spawn cells on rows that have just left the window are pruned before CheckUFOSpawn reads
        // the list.
        RemoveFallenSpawnPositions();


        CheckUFOSpawn();


        // Difficulty is updated after generation, so a change only affects layouts drawn from the
        // next frame on.
        UpdateDifficulty();
    }

    /*
     * When the player falls to far behind, the player will lose.
     * This logic make sure that the player is never too far behind
     * to make it back up 
     */
    private void TileCatchUpLogic()
    {
        int r = Player.Instance.GetCurrentTile().r;


        // Example: with minRowsInFrontOfPlayer 15, a player on row 20 and a newest row of 34 gives
        // 35 > 34. Rows then drop every 0.1 seconds, each drop also generating a new row, until
        // the newest row is at least 15 above the player.
        if ((r + minRowsInFrontOfPlayer) > LastRowIndex)
        {
            fallSpeed = 0.1f;
            overridingFallSpeed = true;
        }
        else
        {
            overridingFallSpeed = false;
        }
    }

    /// <summary>
    /// Set by TileCatchUpLogic. While it is true, UpdateFallRate leaves fallSpeed at the forced
    /// 0.1.
    /// </summary>
    private bool overridingFallSpeed = false;

    /*
     * As the player moves up his fell rate increases
     */
    private void UpdateFallRate()
    {
        Tile current = Player.Instance.GetCurrentTile();
        if (current != null)
        {
            if (!overridingFallSpeed)
            {
                // With the default values easy 4, rate 0.2 and hard 0.4: row 0 gives 4 s, row 3
                // gives 4 - 0.2 × 9 = 2.2 s, row 4 gives 0.8 s, and from row 5 on the result falls
                // below 0.4 and is clamped.
                float speedCalc = easyFallRateSpeed - (fallRateSpeed * Mathf.Pow(current.r, 2));
                // Max clamps from below because a smaller interval is faster. Outside catch-up,
                // hardFallRateSpeed is the fastest interval possible.
                fallSpeed = Mathf.Max(speedCalc, hardFallRateSpeed);
            }
        }
    }


    /*
     * This logic is done at this point so that the ufo can 
     * spawn back from the correct fram.
     * (i.e. the entire ufo spawn occurs within one frame. 
     * This cannot be done in a coroutine because when transitioning into the second row
     * a new ufo spawn might occur before the coroutine is finished).
     */
    private void CheckUFOSpawn()
    {
        if (Player.Instance.GetCurrentTile() == null)
        {
            return;
        }

        //not a full distance to prevent ufo catching up to player
        int rowRange = 3;
        int columnRange = 3;

        // Each location is tested against a box of 3 rows and 3 columns around the player. A
        // player at row 20, column 7 and a location at row 22, column 9 have distances 2 and 2, so
        // that location fires.
        for (int i = 0; i < listOfLoadedUFOSpawn.Count; i++)
        {
            UFOSpawnLocation knownLocation = listOfLoadedUFOSpawn[i];

            int r = Player.Instance.GetCurrentTile().r;
            int c = Player.Instance.GetCurrentTile().c;

            int rowDistance = Mathf.Abs(knownLocation.row - r);
            int columnDistance = Mathf.Abs(knownLocation.column - c);

            if (!knownLocation.spawned)
            {
                if (rowDistance <= rowRange)
                {
                    if (columnDistance <= columnRange)
                    {
                        // UFOSpawnLocation is a class, so setting the flag and writing it back
                        // both act on the same object that Remove then takes out of the list.
                        knownLocation.spawned = true;
                        listOfLoadedUFOSpawn[i] = knownLocation;
                        ufo.GetComponent<UFO>().TriggerSequence();
                        listOfLoadedUFOSpawn.Remove(knownLocation);
                        // At most one UFO sequence starts per frame. Breaking also ends the loop
                        // right after the list has shrunk.
                        break;
                    }
                }
            }
        }
    }
}

/// <summary>
/// Mutable record of a grid cell marked as a UFO trigger, and of whether it has fired. Because it
/// is a class, a change made through one reference is seen through every list entry that refers to
/// it.
/// </summary>
public class UFOSpawnLocation
{
    public int row;
    public int column;
    public bool spawned = false;

    /// <summary>
    /// Stores the row and column; spawned keeps its default of false.
    /// </summary>
    public UFOSpawnLocation(int row, int column, SpawnMeta meta)
    {
        this.row = row;
        this.column = column;
    }

    public enum SpawnMeta
    {
        SET,
        ALERTED
    }

}
