/*
 * Keeps a grid of distance values centred on the player's current tile, and answers which
 * orthogonal neighbour of a map tile lies nearest to or farthest from the player. Load builds the
 * grid graph and SetSource attaches the player's Moveable. From then on, Update runs
 * RebuildNodeObstacles every frame: it lays the grid over the map around the player, marks each
 * node as free, blocked or off-map, and runs Dijkstra from the centre node. The neighbour queries
 * turn a map tile into a node through its offset from the player, compare the four neighbours'
 * distance values, and turn the chosen node back into a map tile. Each conversion uses the
 * player's tile at the time of the call, so results match the distance values only while that tile
 * is the one used in the last rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeatMap : MonoBehaviour
{
    private GridGraph graph;

    private GameObject source;

    private int currentTop = 10;
    private int rows;
    private int currentBottom;
    private int toleranceBeforeRebuild;

    private MapGeneration map;
    private Moveable playerMoveable;

    /// <summary>
    /// Assigned by Load, so it refers to the most recently loaded heat map.
    /// </summary>
    public static HeatMap Instance;

    /// <summary>
    /// Becomes true at the end of Load and gates Update, so no rebuild is attempted before a graph
    /// exists.
    /// </summary>
    private bool loaded = false;
    public HeatMap()
    {

    }

    public void Load(int rows, int columns)
    {
        // Odd sizes give a single centre node for the player's tile. For example, 5 columns put
        // the player at column (5-1)/2 = 2, with two columns on each side. Zero and even sizes
        // throw here, before any field is set.
        if (!IsOdd(rows) || !IsOdd(columns))
        {
            throw new UnityException("HeatMap rows and columns must be an odd number");
        }
        this.rows = rows;
        graph = GridGraph.BuildGrid(rows, columns);
        // MapGeneration.Instance is read only here, so the map generator must already exist when
        // Load runs.
        map = MapGeneration.Instance;
        Instance = this;
        loaded = true;
    }

    public void Load(int rows, int columns, GameObject source)
    {
        Load(rows, columns);
        // SetSource triggers a rebuild straight away, so distances are available before the first
        // Update.
        SetSource(source);
        Instance = this;
    }

    public bool IsOdd(int value)
    {
        // In C#, -3 % 2 is -1, so negative odd values also pass this test.
        return value % 2 != 0;
    }

    public GridGraph GetGraph()
    {
        return graph;
    }

    readonly List<HeatmapNodeDebug> nodeDebugList = new List<HeatmapNodeDebug>();

    public void SetSource(GameObject source)
    {
        this.source = source;
        playerMoveable = source.GetComponent<Moveable>();
        RebuildNodeObstacles();
    }

    public GameObject GetSource()
    {
        return source;
    }

    /// <summary>
    /// Inverts the row-major layout noted below. For example, index 17 in a 5-column graph gives
    /// row 3, column 2.
    /// </summary>
    void GetNodeRowColumnFromIndex(int index, out int row, out int column)
    {
        // index = row * columns + column
        row = index / graph.Columns;
        column = index % graph.Columns;
    }

    /// <summary>
    /// Looks at the four orthogonal neighbours of the given map tile and returns the map tile of
    /// the one with the smallest distance. It returns null when the player has no tile, or when
    /// every neighbour falls outside the grid.
    /// </summary>
    public Tile GetCheapestNeighbourTile(int tileRow, int tileColumn)
    {
        if (playerMoveable == null || playerMoveable.GetCurrentMainTile() == null)
        {
            return null;
        }

        int sourceRow = playerMoveable.GetCurrentMainTile().r;
        int sourceColumn = playerMoveable.GetCurrentMainTile().c;

        // The indices are kept alongside the nodes because the winner must be converted back to
        // node row and column before mapping to a tile.
        int indexNodeTop = GetNodeIndex(tileRow + 1, tileColumn);
        int indexNodeBottom = GetNodeIndex(tileRow - 1, tileColumn);
        int indexNodeLeft = GetNodeIndex(tileRow, tileColumn - 1);
        int indexNodeRight = GetNodeIndex(tileRow, tileColumn + 1);

        Node nodeTop = GetNode(tileRow + 1, tileColumn);
        Node nodeBottom = GetNode(tileRow - 1, tileColumn);
        Node nodeLeft = GetNode(tileRow, tileColumn - 1);
        Node nodeRight = GetNode(tileRow, tileColumn + 1);

        int smallest = int.MaxValue;

        Node selectedNode = null;
        Tile selectedTile = null;

        int tileRowNew = 0;
        int tileColumnNew = 0;

        int newTileRow = 0;
        int newTileColumn = 0;



        // The comparison is strict, so on equal distances the first candidate in the order top,
        // bottom, left, right wins. Top here means tileRow + 1.
        if (nodeTop != null && nodeTop.distance < smallest)
        {
            smallest = nodeTop.distance;
            selectedNode = nodeTop;
            GetNodeRowColumnFromIndex(indexNodeTop, out tileRowNew, out tileColumnNew);
        }
        if (nodeBottom != null && nodeBottom.distance < smallest)
        {
            smallest = nodeBottom.distance;
            selectedNode = nodeBottom;
            GetNodeRowColumnFromIndex(indexNodeBottom, out tileRowNew, out tileColumnNew);
        }
        if (nodeLeft != null && nodeLeft.distance < smallest)
        {
            smallest = nodeLeft.distance;
            selectedNode = nodeLeft;
            GetNodeRowColumnFromIndex(indexNodeLeft, out tileRowNew, out tileColumnNew);
        }
        if (nodeRight != null && nodeRight.distance < smallest)
        {
            smallest = nodeRight.distance;
            selectedNode = nodeRight;
            GetNodeRowColumnFromIndex(indexNodeRight, out tileRowNew, out tileColumnNew);
        }

        // No neighbour was selected, so there is no tile to give.
        if (selectedNode == null)
        {
            return null;
        }
        // The node position goes back to map coordinates around the player's tile.
        // GetTileFromPosition takes the column first, then the row.
        MapNodeToTile(tileRowNew, tileColumnNew, sourceRow, sourceColumn, out newTileRow, out newTileColumn);
        selectedTile = map.GetTileFromPosition(newTileColumn, newTileRow);

        return selectedTile;
    }

    /// <summary>
    /// Mirror of GetCheapestNeighbourTile that keeps the largest distance instead. The running
    /// value starts at int.MinValue, so any neighbour inside the grid can win. Ties again go to the
    /// earliest in top, bottom, left, right order.
    /// </summary>
    public Tile GetMostExpensiveNeighbourTile(int tileRow, int tileColumn)
    {
        if (playerMoveable == null || playerMoveable.GetCurrentMainTile() == null)
        {
            return null;
        }

        int sourceRow = playerMoveable.GetCurrentMainTile().r;
        int sourceColumn = playerMoveable.GetCurrentMainTile().c;

        int indexNodeTop = GetNodeIndex(tileRow + 1, tileColumn);
        int indexNodeBottom = GetNodeIndex(tileRow - 1, tileColumn);
        int indexNodeLeft = GetNodeIndex(tileRow, tileColumn - 1);
        int indexNodeRight = GetNodeIndex(tileRow, tileColumn + 1);

        Node nodeTop = GetNode(tileRow + 1, tileColumn);
        Node nodeBottom = GetNode(tileRow - 1, tileColumn);
        Node nodeLeft = GetNode(tileRow, tileColumn - 1);
        Node nodeRight = GetNode(tileRow, tileColumn + 1);

        int smallest = int.MinValue;

        Node selectedNode = null;
        Tile selectedTile = null;

        int tileRowNew = 0;
        int tileColumnNew = 0;

        int newTileRow = 0;
        int newTileColumn = 0;



        if (nodeTop != null && nodeTop.distance > smallest)
        {
            smallest = nodeTop.distance;
            selectedNode = nodeTop;
            GetNodeRowColumnFromIndex(indexNodeTop, out tileRowNew, out tileColumnNew);
        }
        if (nodeBottom != null && nodeBottom.distance > smallest)
        {
            smallest = nodeBottom.distance;
            selectedNode = nodeBottom;
            GetNodeRowColumnFromIndex(indexNodeBottom, out tileRowNew, out tileColumnNew);
        }
        if (nodeLeft != null && nodeLeft.distance > smallest)
        {
            smallest = nodeLeft.distance;
            selectedNode = nodeLeft;
            GetNodeRowColumnFromIndex(indexNodeLeft, out tileRowNew, out tileColumnNew);
        }
        if (nodeRight != null && nodeRight.distance > smallest)
        {
            smallest = nodeRight.distance;
            selectedNode = nodeRight;
            GetNodeRowColumnFromIndex(indexNodeRight, out tileRowNew, out tileColumnNew);
        }

        // No neighbour was selected, so there is no tile to give.
        if (selectedNode == null)
        {
            return null;
        }
        MapNodeToTile(tileRowNew, tileColumnNew, sourceRow, sourceColumn, out newTileRow, out newTileColumn);
        selectedTile = map.GetTileFromPosition(newTileColumn, newTileRow);

        return selectedTile;
    }

    /// <summary>
    /// Same selection as GetCheapestNeighbourTile, but it returns the node itself with no tile
    /// mapping. playerMoveable is read directly here, so SetSource must have run first.
    /// </summary>
    public Node GetCheapestNeighbourNode(int tileRow, int tileColumn)
    {
        if (playerMoveable.GetCurrentMainTile() == null)
        {
            return null;
        }

        Node nodeTop = GetNode(tileRow + 1, tileColumn);
        Node nodeBottom = GetNode(tileRow - 1, tileColumn);
        Node nodeLeft = GetNode(tileRow, tileColumn - 1);
        Node nodeRight = GetNode(tileRow, tileColumn + 1);


        int smallest = int.MaxValue;

        Node selectedNode = null;

        if (nodeTop != null && nodeTop.distance < smallest)
        {
            smallest = nodeTop.distance;
            selectedNode = nodeTop;
        }
        if (nodeBottom != null && nodeBottom.distance < smallest)
        {
            smallest = nodeBottom.distance;
            selectedNode = nodeBottom;
        }
        if (nodeLeft != null && nodeLeft.distance < smallest)
        {
            smallest = nodeLeft.distance;
            selectedNode = nodeLeft;
        }
        if (nodeRight != null && nodeRight.distance < smallest)
        {
            smallest = nodeRight.distance;
            selectedNode = nodeRight;
        }

        return selectedNode;
    }

    /// <summary>
    /// Converts a map tile to a graph index through its offset from the player. For example, with a
    /// 5x5 grid and the player at r=10, c=20, tile (11, 20) gives node row 2+1 = 3 and column 2. It
    /// returns -1 when the offset leaves the grid.
    /// </summary>
    private int GetNodeIndex(int tileRow, int tileColumn)
    {
        int deltaRow = tileRow - playerMoveable.GetCurrentMainTile().r;
        int deltaColumn = tileColumn - playerMoveable.GetCurrentMainTile().c;
        int nodeRow = ((graph.Rows - 1) / 2) + deltaRow;
        int nodeColumn = ((graph.Columns - 1) / 2) + deltaColumn;

        if (nodeRow >= graph.Rows || nodeRow < 0 || nodeColumn >= graph.Columns || nodeColumn < 0)
        {
            return -1;
        }
        else
        {
            return GridGraph.GetIndex(nodeRow, nodeColumn, graph.Columns);
        }
    }

    /// <summary>
    /// Uses the same offset arithmetic as GetNodeIndex, but returns null outside the grid, which
    /// the neighbour queries treat as no candidate.
    /// </summary>
    public Node GetNode(int tileRow, int tileColumn)
    {
        int deltaRow = tileRow - playerMoveable.GetCurrentMainTile().r;
        int deltaColumn = tileColumn - playerMoveable.GetCurrentMainTile().c;
        int nodeRow = ((graph.Rows - 1) / 2) + deltaRow;
        int nodeColumn = ((graph.Columns - 1) / 2) + deltaColumn;

        if (nodeRow >= graph.Rows || nodeRow < 0 || nodeColumn >= graph.Columns || nodeColumn < 0)
        {
            return null;
        }
        else
        {
            int index = GridGraph.GetIndex(nodeRow, nodeColumn, graph.Columns);
            return graph.nodes[index];
        }
    }

    /// <summary>
    /// The centre node always stands for the player's tile, because each rebuild lays the grid
    /// around that tile.
    /// </summary>
    private Node GetNodeFromSource()
    {
        int sourceRow = playerMoveable.GetCurrentMainTile().r;
        int sourceColumn = playerMoveable.GetCurrentMainTile().c;
        return graph.nodes[GridGraph.GetIndex((graph.Rows - 1) / 2, (graph.Columns - 1) / 2, graph.Columns)];
    }

    /// <summary>
    /// Inverse of the offset in GetNode. Continuing the example, node (3, 2) with centre (10, 20)
    /// gives column 20-2+2 = 20 and row 10-2+3 = 11.
    /// </summary>
    private void MapNodeToTile(int nodeRow, int nodeColumn, int tileRowCentre, int tileColumnCentre,
        out int tileRow, out int tileColumn)
    {
        tileColumn = tileColumnCentre - (graph.Columns - 1) / 2 + nodeColumn;
        tileRow = tileRowCentre - (graph.Rows - 1) / 2 + nodeRow;
    }

    /// <summary>
    /// Both early exits leave costs and distances as they were after the previous rebuild.
    /// </summary>
    public void RebuildNodeObstacles()
    {
        if (!playerMoveable.enabled)
        {
            return;
        }
        if (playerMoveable.GetCurrentMainTile() == null)
        {
            return;
        }
        int sourceRow = playerMoveable.GetCurrentMainTile().r;
        int sourceColumn = playerMoveable.GetCurrentMainTile().c;

        // This number is cast to Collision and passed as the second argument of each IsFree check
        // below.
        int wantedCollisions = 118;

        for (int row = 0; row < graph.Rows; row++)
        {
            for (int column = 0; column < graph.Columns; column++)
            {
                int newTileRow = 0;
                int newTileColumn = 0;

                // Each node is shifted so that the centre node lands on the player's tile.
                MapNodeToTile(row, column, sourceRow, sourceColumn, out newTileRow, out newTileColumn);
                Tile tile = map.GetTileFromPosition(newTileColumn, newTileRow);

                //if tile is null, outside map, so must be an obstacle for pathfinding
                if (tile == null)
                {
                    // Map positions that return no tile are disabled with cost 10.
                    graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].addCost = 10;
                    graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].enabled = false;

                }
                else
                {
                    if (tile.IsFree(Collision.EnemyPathfinding, (Collision)wantedCollisions, null, true))
                    {
                        // Free tiles are re-enabled on every pass, so a tile that has cleared
                        // since the last frame becomes walkable again.
                        graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].addCost = 0;
                        graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].enabled = true;
                    }
                    else
                    {
                        // The player's own tile is excluded here, so when it is not free its node
                        // keeps whatever values it held before. Other blocked tiles are disabled
                        // with cost 5.
                        if (!tile.IsFree(Collision.EnemyPathfinding, (Collision)wantedCollisions, null, true) && tile != playerMoveable.GetCurrentMainTile())
                        {
                            graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].addCost = 5;
                            graph.nodes[GridGraph.GetIndex(row, column, graph.Columns)].enabled = false;
                        }
                    }
                }
            }
        }
        // Dijkstra runs only after every node's cost and enabled flag is set, and always from the
        // centre node.
        graph.Dijkstra(GetNodeFromSource());
    }

    public void Update()
    {
        // Rebuilds every frame. The two-argument Load sets loaded without a source, so SetSource
        // must follow it before the next frame.
        if(loaded)
            RebuildNodeObstacles();
    }
}
