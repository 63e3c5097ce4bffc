// Stand-in for Unity's Camera: renders nothing; main is the first enabled camera tagged MainCamera; a fixed perspective maps viewport points.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

        // A perspective view of 60 degrees over a 16:9 screen; the camera looks down its forward axis.
        const float FieldOfView = 60f, Aspect = 16f / 9f;

        /// <summary>The camera rendering now: none, as the stand-in renders nothing.</summary>
        public static Camera current { get { return null; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            return new Vector3(0.5f + 0.5f * p.x / (h * Aspect), 0.5f + 0.5f * p.y / h, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * Aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * p;
        }
    }
}
