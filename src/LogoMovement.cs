/*
 * Rocks the object around each axis by a sine of unscaled time, so it keeps moving while
 * Time.timeScale is zero.
 */
using UnityEngine;

public class LogoMovement : MonoBehaviour 
{
    public float xStrength = 1;
    public float yStrengh = 1;
    public float zStrength = 1;

    public float xSpeed = 1;
    public float ySpeed = 1;
    public float zSpeed = 1;

    void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The absolute rotation is overwritten each frame, so with xStrength 1 and xSpeed 1 the x
        // angle swings between -1 and 1 degree about every 6.28 seconds.
        transform.rotation = Quaternion.Euler(Mathf.Sin(Time.unscaledTime*xSpeed)*xStrength,Mathf.Sin(Time.unscaledTime*ySpeed)*yStrengh,Mathf.Sin(Time.unscaledTime*zSpeed)*zStrength);

	}
}
