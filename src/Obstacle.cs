/*
 * Stores an obstacle grid in a ScriptableObject; Init must build it first, and GetColumns reads
 * the width of row zero.
 */
using UnityEngine;

public class Obstacle : ScriptableObject
{
    [SerializeField]
    public ObstacleMapLayout data;
    public Obstacle(int size) 
    {
    }

    public void Init(int rows, int columns)
    {
        data = new ObstacleMapLayout(rows, columns);
    }

    public int GetRows()
    {
        return data.rowData.Length;
    }

    public int GetColumns()
    {
        return data.rowData[0].columns.Length;
    }
}
