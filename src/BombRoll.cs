/*
 * Spins the render object about the axis that matches the Moveable's current direction, so a
 * moving bomb appears to roll.
 */
using UnityEngine;

public class BombRoll : MonoBehaviour {
    public Moveable moveable;
    public GameObject render;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (moveable == null)
        {
            return;
        }
        // totalSteps is 1 / (moveSpeed * deltaTime), and each frame turns 180 / totalSteps
        // degrees. For example, speed 5 with dt 0.02 gives 10 steps and 18 degrees per frame.
        float totalSteps = 1.0f / (moveable.moveSpeed * Time.deltaTime);
        float rotationStep = (float)(360.0f / totalSteps / 2.0f);

        switch (moveable.MovementState)
        {
            case Movement.MoveUp:
                render.transform.Rotate(Vector3.right, rotationStep);
                break;
            case Movement.MoveDown:
                render.transform.Rotate(Vector3.left, rotationStep);
                break;
            case Movement.MoveLeft:
                render.transform.Rotate(Vector3.forward, rotationStep);
                break;
            case Movement.MoveRight:
                render.transform.Rotate(Vector3.back, rotationStep);
                break;
        }
	}
}
