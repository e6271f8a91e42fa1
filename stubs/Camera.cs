// Stand-in for UnityEngine's Camera (renders nothing; a 60-degree perspective for the screen-point maths).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>
        /// This is a fixed value, unlike Unity's fieldOfView, which can be set.
        /// </summary>
        const float fieldOfView = 60f;

        // The first enabled camera tagged MainCamera, else the first enabled camera; null when there is none.
        public static Camera main
        {
            // Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
            // falls back to any enabled camera.
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled) continue;
                    if (c.gameObject != null && c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>
        /// This always gives main; in Unity, Camera.current is the camera that is rendering at the
        /// moment.
        /// </summary>
        public static Camera current { get { return main; } }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
            }
        }

        float HalfHeight { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }
        float Aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        // Screen pixels from the bottom left; z is the distance along the view direction.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Rect p = pixelRect;
            float z = Math.Abs(local.z) < 1E-06f ? 1E-06f : local.z;
            float nx = local.x / (z * HalfHeight * Aspect);
            float ny = local.y / (z * HalfHeight);
            return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
            float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
            Vector3 local = new Vector3(nx * position.z * HalfHeight * Aspect, ny * position.z * HalfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
