using UnityEngine;

/// <summary>
/// Post-processing routed to the cameras it is given (the renderer stand-in draws nothing).
/// </summary>
public class PostProcessFilter : MonoBehaviour
{
    public Camera primaryCamera;
    public Camera secondaryCamera;

    public void SetCameras(Camera primary, Camera secondary)
    {
        primaryCamera = primary;
        secondaryCamera = secondary;
    }
}
