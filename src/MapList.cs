/*
 * Reads obstacle blocks from Resources/Obstacles.json in Awake. JsonUtility fills the serializable
 * ObstacleFile and ObstacleData classes, and Fill turns each entry into a new Obstacle in the list
 * of the same difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The obstacle blocks MapGeneration builds the map from, one list per difficulty, read in Awake
/// from Resources/Obstacles.json. Every list holds blocks of widths 15, 11 and 7; rows are
/// stored top row first.
/// </summary>
public class MapList : MonoBehaviour
{
    public List<Obstacle> startObstacles = new List<Obstacle>();
    public List<Obstacle> easyObstacles = new List<Obstacle>();
    public List<Obstacle> mediumObstacles = new List<Obstacle>();
    public List<Obstacle> hardObstacles = new List<Obstacle>();

    [Serializable]
    public class ObstacleData
    {
        public ObstacleMapLayout.RowData[] rowData;
    }

    [Serializable]
    public class ObstacleFile
    {
        public List<ObstacleData> startObstacles;
        public List<ObstacleData> easyObstacles;
        public List<ObstacleData> mediumObstacles;
        public List<ObstacleData> hardObstacles;
    }

    void Awake()
    {
        TextAsset asset = Resources.Load<TextAsset>("Obstacles");
        if (asset == null)
        {
            // Without the file no list can be filled, so Awake stops here.
            throw new UnityException("Resources/Obstacles.json is missing");
        }
        ObstacleFile file = JsonUtility.FromJson<ObstacleFile>(asset.text);
        Fill(startObstacles, file.startObstacles);
        Fill(easyObstacles, file.easyObstacles);
        Fill(mediumObstacles, file.mediumObstacles);
        Fill(hardObstacles, file.hardObstacles);
    }

    private static void Fill(List<Obstacle> obstacles, List<ObstacleData> data)
    {
        // Clearing first leaves the list holding only the file's blocks.
        obstacles.Clear();
        foreach (ObstacleData entry in data)
        {
            Obstacle obstacle = ScriptableObject.CreateInstance<Obstacle>();
            // The width comes from the first row, so every row should have as many columns; an
            // entry with no rows fails here.
            obstacle.Init(entry.rowData.Length, entry.rowData[0].columns.Length);
            for (int r = 0; r < entry.rowData.Length; r++)
            {
                // The array is assigned, not copied, so the Obstacle shares the array read from
                // JSON.
                obstacle.data.rowData[r].columns = entry.rowData[r].columns;
            }
            obstacles.Add(obstacle);
        }
    }
}
