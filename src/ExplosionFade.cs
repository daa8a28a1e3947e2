/*
 * Fades a pooled explosion cube's material from its starting colour to black over FADE_TIME
 * seconds and then returns the cube to explosionCubes. InstantDestroy returns it early, and Clean
 * restores the colour so the cube can be reused.
 */
using UnityEngine;

public class ExplosionFade : Poolable
{
    public float FADE_TIME = 2.0f;
    private float currentFade = 0.0f;

    private Color startColour;
    private Color endColour;
    public Material material;

	void Start ()
    {
        startColour = material.GetColor("_Color");
    }

    public void InstantDestroy()
    {
        MapGeneration.Instance.explosionCubes.Return(this);
    }

    protected override void Clean()
    {
        Reset();
    }

    public void Reset()
    {
        currentFade = 0.0f;
        material.SetColor("_Color", startColour);
    }

	// Update is called once per frame
	void Update ()
    {
	    if (currentFade < FADE_TIME)
        {
            currentFade += Time.deltaTime;
        }
        else
        {
            MapGeneration.Instance.explosionCubes.Return(this);
            return;
        }
        // The colour is a linear blend toward black; at 1 s of a 2 s fade it is halfway there.
        material.SetColor("_Color", Color.Lerp(startColour, Color.black, currentFade / FADE_TIME));
	}
}
