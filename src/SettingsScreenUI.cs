using UnityEngine;

/// <summary>
/// Settings screen (audio toggle, language, credits, back).
/// </summary>
public class SettingsScreenUI : BasicScreenUI
{
    /// <summary>
    /// From the settings screen, back goes to the start screen; from a screen opened from settings
    /// (language, credits), back goes to settings.
    /// </summary>
    public void Back()
    {
        if (MenuFlow.Instance.GetCurrentScreen() == MenuFlow.Screen.Settings)
        {
            MenuFlow.Instance.ShowStartScreen();
        }
        else
        {
            MenuFlow.Instance.ShowSettingsScreen();
        }
    }
}
