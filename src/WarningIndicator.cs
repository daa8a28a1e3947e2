using UnityEngine;

/// <summary>
/// How close the falling edge is to the player, from 0 (far or not in a run) to 1 (the player is
/// on the front row, the next to fall).
/// </summary>
public class WarningIndicator : MonoBehaviour
{
    public static WarningIndicator Instance;

    /// <summary>
    /// The level starts to rise when the edge is this many rows behind the player.
    /// </summary>
    public float warningRows = 5f;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// For example, with warningRows 5 and the player 2 rows ahead of the front row the level is
    /// 1 - 2/5 = 0.6.
    /// </summary>
    public float GetWarningLevel()
    {
        if (MenuFlow.Instance == null || MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame
            || Player.Instance == null || MapGeneration.Instance == null)
        {
            return 0f;
        }
        Tile tile = Player.Instance.GetCurrentTile();
        if (tile == null)
        {
            return 0f;
        }
        int rowsAhead = tile.r - MapGeneration.Instance.FirstRowIndex;
        return Mathf.Clamp01(1f - rowsAhead / warningRows);
    }
}
