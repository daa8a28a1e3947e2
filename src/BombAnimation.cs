/*
 * Blinks the bomb's fuse material between two colours, playing the audio clip each time it
 * switches on. At first it blinks at a steady fuseInterval. In the last panicPercentage of the
 * fuse it switches to Panic, where the interval shrinks from startFusePanicInterval to
 * endFusePanicInterval. Bomb calls StartFuseAnimation with the fuse length and Reset when it is
 * pooled.
 */
using UnityEngine;

public class BombAnimation : MonoBehaviour
{
    public enum BombAnimationState { FuseUnlit, FuseLit, Panic };

    public float fuseInterval = 0.5f;
    /// <summary>
    /// With a 2 s fuse, 0.3 means Panic starts after 1.4 s and lasts 0.6 s.
    /// </summary>
    public float panicPercentage = 0.3f;
    public float endFusePanicInterval = 0.0f;
    public float startFusePanicInterval = 0.2f;

    public Color fuseColourOn = Color.red;
    public Color fuseColourOff = Color.white;

    private float currentTime = 0f;
    private float currentIntervalTime = 0f;
    private float totalDuration;
    private float panicDuration;
    private float interval = 0.1f;
    private float panicInterval;

    private bool off = true;

    BombAnimationState bombAnimationState;
    public Material fuseMaterial;
    Material material;
    public Bomb bomb;
    public AudioSource audioSource;

    public void Awake()
    {
        var ren = GetComponent<MeshRenderer>();
        // Uses the second material slot of the MeshRenderer, so the renderer needs at least two
        // materials.
        material = ren.materials[1];
    }
    public void StartFuseAnimation(float totalDuration)
    {
        this.bombAnimationState = BombAnimationState.FuseLit;
        this.panicDuration = totalDuration * panicPercentage;
        this.totalDuration = totalDuration;
    }

    public void Reset()
    {
        currentTime = 0f;
        currentIntervalTime = 0f;
        bombAnimationState = BombAnimationState.FuseUnlit;
        material.SetColor("_Color", fuseColourOff);
        off = true;
    }

    public void SetFuseState(BombAnimationState state)
    {
        bombAnimationState = state;
    }

    void Update()
    {        
        if (bombAnimationState == BombAnimationState.FuseLit || bombAnimationState == BombAnimationState.Panic)
        {
            currentTime += Time.deltaTime;
            currentIntervalTime += Time.deltaTime;
        }

        if (bombAnimationState == BombAnimationState.FuseLit)
        {
            if (currentIntervalTime > fuseInterval)
            {
                currentIntervalTime = 0f;
                if (off)
                {
                    audioSource.Play();
                    material.SetColor("_Color", fuseColourOn);
                    off = false;
                }
                else
                {
                    material.SetColor("_Color", fuseColourOff);
                    off = true;
                }
            }

            // Once this is crossed, the Panic branch below runs in the same frame.
            if (currentTime > (totalDuration - panicDuration))
                bombAnimationState = BombAnimationState.Panic;
        }

        if (bombAnimationState == BombAnimationState.Panic)
        {
            // t counts up from the start of Panic, so t / panicDuration goes from 0 to 1. For
            // example, 0.3 s into a 0.6 s panic gives Lerp(0.2, 0, 0.5) = 0.1 s between blinks.
            float t = currentTime - (totalDuration - panicDuration);
            interval = Mathf.Lerp(startFusePanicInterval, endFusePanicInterval, t / panicDuration);
            if (currentIntervalTime > interval)
            {
                currentIntervalTime = 0f;
                if (off)
                {
                    audioSource.Play();
                    material.SetColor("_Color", fuseColourOn);
                    off = false;
                }
                else
                {
                    material.SetColor("_Color", fuseColourOff);
                    off = true;
                }
            }
        }
    }
}
