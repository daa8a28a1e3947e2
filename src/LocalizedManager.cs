using UnityEngine;

/// <summary>
/// Switches the game's language and re-localises the labels already in the scene.
/// </summary>
public class LocalizedManager
{
    private static LocalizedManager instance;

    public static LocalizedManager GetInstance()
    {
        if (instance == null)
        {
            instance = new LocalizedManager();
        }
        return instance;
    }

    /// <summary>
    /// Loads the given language and refreshes every LocalizedTextMesh, hidden screens included.
    /// Saving the choice is left to the caller.
    /// </summary>
    public void SwitchLanguage(LanguageCode code)
    {
        Language.SetLanguage(code);
        foreach (LocalizedTextMesh textMesh in Object.FindObjectsOfType<LocalizedTextMesh>(true))
        {
            textMesh.LocalizeTextMesh(textMesh.keyValue);
        }
    }
}
