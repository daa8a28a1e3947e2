using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public Transform camTransform;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float maxShakeAmount = 0.7f;

    private float shakeMultiplier;

    private Vector3 originalPos;

    public AudioSource rumbleAudio;
    void Start() {
        if (camTransform == null) {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
        originalPos = camTransform.localPosition;
    }

    /// <summary>
    /// Starts the rumble silent until the first LateUpdate sets its volume.
    /// </summary>
    void OnEnable() {
        rumbleAudio.volume = 0;
    }
    void OnDisable() {
        rumbleAudio.Stop();
    }
    void Update() {

    }

    /// <summary>
    /// Runs after every Update, so the shake is added after other scripts have placed the camera's
    /// parent this frame. Each shake starts from the rest position taken at Start, so shakes never
    /// add up.
    /// </summary>
    void LateUpdate() {
        shakeMultiplier = WarningIndicator.Instance.GetWarningLevel();
        rumbleAudio.volume = shakeMultiplier;
        // The shake radius scales with the warning level. For example, a level of 0.5 with a
        // maximum of 0.7 gives 0.35.
        camTransform.localPosition = originalPos + (Random.insideUnitSphere * (maxShakeAmount * shakeMultiplier));
    }
}
