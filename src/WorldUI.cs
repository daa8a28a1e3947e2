using UnityEngine;
using UnityEngine.UI;

public class WorldUI : MonoBehaviour
{
    public static WorldUI Instance;

    /// <summary>
    /// The last instance to wake replaces Instance, and nothing clears it.
    /// </summary>
    private void Awake() {
        Instance = this;
    }

    // Update is called once per frame
    void Update() {

    }
}
