using System;
using UnityEngine;

[Serializable]
public class ObstacleMapLayout
{
    private bool startHorizontal = true;
    private bool evenHorizontal = false;

    [Serializable]
    public struct RowData
    {
        public TileObstacleType[] columns;
    }

    public RowData[] rowData;

    public ObstacleMapLayout(int rows, int columns)
    {
        rowData = new RowData[rows];

        for (int i = 0; i < rows; i++)
        {
            if (startHorizontal)
            {
                evenHorizontal = true;
            }
            else
            {
                evenHorizontal = false;
            }
            rowData[i].columns = new TileObstacleType[columns];
            for (int j = 0; j < columns; j++)
            {
                if ((evenHorizontal && startHorizontal) || (j == 0) || (j == columns - 1))
                {
                    rowData[i].columns[j] = TileObstacleType.PERMANENT_WALL;
                }
                else
                {
                    rowData[i].columns[j] = TileObstacleType.FLOOR;
                }
                evenHorizontal = !evenHorizontal;
            }
            startHorizontal = !startHorizontal;
        }
    }

	#if UNITY_EDITOR
	public void Resize(int rows, int columns)
	{
		RowData[] oldData = rowData;
		RowData[] newData = new RowData[rows];
		for (int r = 0; r < rows; r++) 
		{
			newData[r].columns = new TileObstacleType[columns];
		}
		int oldRows = oldData.Length;
		int oldCols = oldData[0].columns.Length;
		for (int r = 0; r < rows; r++) 
		{
			for (int c = 0; c < columns; c++) 
			{
				TileObstacleType type = TileObstacleType.FLOOR;
				int oldR = (int) (oldRows / (float)rows * r);
				int oldC = (int) (oldCols / (float)columns * c);
				if (r < rows && c < columns) 
				{
					type = oldData[oldR].columns[oldC];
				}
				newData[r].columns[c] = type;
			}
		}
		rowData = newData;
	}
	#endif
}
