using UnityEngine;

/// <summary>
/// A short scale pop: the transform grows to popScale and back over duration seconds. Each Play
/// starts it again.
/// </summary>
public class TextMeshAnimateScale : MonoBehaviour
{
    public float duration = 0.3f;
    public float popScale = 1.3f;

    Vector3 baseScale;
    float time;
    bool playing = false;

    void Awake()
    {
        baseScale = transform.localScale;
    }

    public void Play()
    {
        time = 0;
        playing = true;
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        // Unscaled, so the pop finishes while the game is paused.
        time += Time.unscaledDeltaTime;
        if (time >= duration)
        {
            playing = false;
            transform.localScale = baseScale;
            return;
        }
        float grow = (popScale - 1f) * Mathf.Sin(Mathf.PI * time / duration);
        transform.localScale = baseScale * (1f + grow);
    }
}
