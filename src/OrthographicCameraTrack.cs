/*
 * Follows a target with an orthographic camera, panning a fixed fraction of the remaining gap each
 * frame (5% by default). It eases the orthographic size toward zoomOutHeight while the target
 * moves and toward zoomInHeight while it is still.
 */
using UnityEngine;
using System;

public class OrthographicCameraTrack : MonoBehaviour
{
		[NonSerialized]
		public GameObject target;
		public Vector3 cameraPositionOffset;
		public float panLerp = 0.05f;
		private Vector3 updatedPosition;
		private Vector3 oldPosition;
		public float zoomSpeed = 0.1f;
		public float zoomOutHeight;
		public float zoomInHeight;

		private float currentHeight;

		private Camera camera;

		// Use this for initialization
		void Start ()
		{
				currentHeight = zoomInHeight;
				camera = GetComponent<Camera>();
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (target != null) 
				{
						transform.position = Vector3.Lerp(transform.position,
			                                  target.transform.position + cameraPositionOffset, panLerp);
			





						// Any change in target position since the last frame counts as moving, so
						// even a tiny step starts zooming out.
						if ((oldPosition - target.transform.position).magnitude > 0) 
						{	
								camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoomOutHeight, zoomSpeed * Time.deltaTime);
						}
						else 
						{
								camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoomInHeight, zoomSpeed * Time.deltaTime);
						}



						oldPosition = target.transform.position;



				}

		}
}
