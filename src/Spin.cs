using UnityEngine;

public class Spin : MonoBehaviour {
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 60 degrees per second around each axis, whatever the frame rate.
		transform.Rotate (Time.deltaTime * 60, Time.deltaTime * 60, Time.deltaTime * 60);
	}
}
