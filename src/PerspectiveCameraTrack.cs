/*
 * Follows a target with a perspective camera: the position eases toward the target plus offset at
 * a rate scaled by frame time. The camera height eases toward zoomOutHeight when the target moved
 * since the last frame and toward zoomInHeight otherwise.
 */
using UnityEngine;
using System;

public class PerspectiveCameraTrack : MonoBehaviour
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

		/// <summary>
		/// Jumps straight to the target without easing; target must be set.
		/// </summary>
		public void SnapFocus()
		{
				transform.position = target.transform.position + cameraPositionOffset;
				oldPosition = transform.position;

		}
	
		// Update is called once per frame
		void Update ()
		{
				if (target != null) 
				{
						Vector3 newPosition = Vector3.Lerp(transform.position,
			                                  target.transform.position + cameraPositionOffset,
			                                  panLerp * Time.deltaTime);
			





						if ((oldPosition - target.transform.position).magnitude > 0) 
						{	
								currentHeight = Mathf.Lerp(currentHeight, zoomOutHeight, zoomSpeed* Time.deltaTime);
						}
						else 
						{
								currentHeight = Mathf.Lerp(currentHeight, zoomInHeight, zoomSpeed* Time.deltaTime);
						}



						// The eased height replaces y, so cameraPositionOffset.y has no effect
						// here.
						newPosition.y = currentHeight;
			
						transform.position = newPosition;



						oldPosition = target.transform.position;



				}

		}
}
