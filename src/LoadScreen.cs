using UnityEngine;

/// <summary>
/// Loads an environment into MapGeneration before a run starts (Main.Load then builds the map).
/// </summary>
public class LoadScreen : MonoBehaviour
{
    public static LoadScreen Instance;

    public MapGeneration mapGeneration;

    string loadedEnvironment;
    string loadedCharacter;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A map left by an earlier run is recycled. The pools are built again only when the
    /// environment or the character (which picks the coin prefab) has changed.
    /// </summary>
    public void Load(string environment)
    {
        string character = GameAnalytics.GetInstance().selectedCharacter;
        if (loadedEnvironment != null)
        {
            mapGeneration.RecycleAll();
            if (loadedEnvironment == environment && loadedCharacter == character)
            {
                return;
            }
        }
        mapGeneration.Load(environment);
        loadedEnvironment = environment;
        loadedCharacter = character;
    }
}
