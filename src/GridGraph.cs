/*
 * Builds a rows by columns grid graph in two passes: every node is created first, in row-major
 * order, so its list index equals GetIndex of its row and column; then each node is linked to its
 * neighbours, and the list goes to the Graph base with the grid size.
 */
using System.Collections.Generic;

/// <summary>
/// A rows x columns grid of nodes, each joined to its orthogonal neighbours by edges of length 1.
/// Node index = row * columns + column.
/// </summary>
public class GridGraph : Graph
{
    private int rows;
    private int columns;

    public int Rows { get { return rows; } }
    public int Columns { get { return columns; } }

    private GridGraph(List<Node> nodes, int rows, int columns) : base(nodes)
    {
        this.rows = rows;
        this.columns = columns;
    }

    /// <summary>
    /// For example, row 1, column 2 in a 4-column grid gives index 2 + 1 * 4 = 6.
    /// </summary>
    public static int GetIndex(int row, int column, int columns)
    {
        return row * columns + column;
    }

    public static GridGraph BuildGrid(int rows, int columns)
    {
        List<Node> nodes = new List<Node>(rows * columns);
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                nodes.Add(new Node(row + "_" + column));
            }
        }
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                Node node = nodes[GetIndex(row, column, columns)];
                // Only the right and lower neighbours are taken, so each adjacent pair is joined
                // once; the last column and row link nothing outward.
                if (column + 1 < columns)
                {
                    new Edge(node, nodes[GetIndex(row, column + 1, columns)], 1);
                }
                if (row + 1 < rows)
                {
                    new Edge(node, nodes[GetIndex(row + 1, column, columns)], 1);
                }
            }
        }
        return new GridGraph(nodes, rows, columns);
    }
}
