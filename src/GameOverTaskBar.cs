using UnityEngine;

public class GameOverTaskBar : MonoBehaviour 
{
    /// <summary>
    /// The UI animator
    /// </summary>
    public EMOpenCloseMotion panel;
    /// <summary>
    /// The instance of the UI
    /// </summary>
    public static GameOverTaskBar Instance;

    /// <summary>
    /// Set the instance to this object
    /// </summary>
    void Start()
    {
        // Set in Start, not Awake, so Instance is still null during other objects' Awake.
        Instance = this;
    }

    /// <summary>
    /// Show the UI
    /// </summary>
    public void Show()
    {
        panel.Open();
    }
    /// <summary>
    /// Hides the UI
    /// </summary>
    public void Hide()
    {
        panel.Close();
    }
    /// <summary>
    /// Continues to the game after the game over screen
    /// </summary>
    public void Play()
    {
        Hide();
        // Hides the bar first, then clears every game over row, then reloads the game.
        GameOverUI.Instance.HideAll();
        Main.Instance.Reload();
    }
}
