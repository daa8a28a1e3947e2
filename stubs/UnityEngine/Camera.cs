// Stand-in for the Unity engine's Camera, Ray, RaycastHit, Collider and Physics: a plain top-down projection, no physics scene.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public class Collider : Component
    {
    }

    public static class Physics
    {
        /// <summary>There is no physics scene: nothing is ever hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineLoop.FindAll<Camera>(false))
                {
                    if (c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>Top-down: the camera looks down the y axis; x maps to viewport x, z to viewport y.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(0.5f + (position.x - c.x) / (2f * halfWidth),
                0.5f + (position.z - c.z) / (2f * halfHeight),
                c.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            Vector3 origin = new Vector3(c.x + (position.x / Screen.width - 0.5f) * 2f * halfWidth,
                c.y,
                c.z + (position.y / Screen.height - 0.5f) * 2f * halfHeight);
            return new Ray(origin, Vector3.down);
        }
    }
}
