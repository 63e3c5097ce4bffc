// Stand-in for Unity's Camera: renders nothing; main is the first enabled camera tagged MainCamera; a fixed perspective maps viewport points
// (an orthographic camera, a view of its size).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        // A perspective view of 60 degrees over a 16:9 screen; the camera looks down its forward axis.
        const float FieldOfView = 60f, Aspect = 16f / 9f;

        /// <summary>The camera rendering now: none, as the stand-in renders nothing.</summary>
        public static Camera current { get { return null; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic) return new Vector3(0.5f + 0.5f * p.x / (orthographicSize * Aspect), 0.5f + 0.5f * p.y / orthographicSize, p.z);
            float h = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            return new Vector3(0.5f + 0.5f * p.x / (h * Aspect), 0.5f + 0.5f * p.y / h, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>The ray from the camera through a screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
            Vector3 through = ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, 1f));
            return new Ray(transform.position, through - transform.position);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            if (orthographic)
                return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2f * orthographicSize * Aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            float h = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * Aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * p;
        }

        /// <summary>The texture the camera renders into; null for the screen.</summary>
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }

        /// <summary>Renders the camera's view now: nothing is drawn.</summary>
        public void Render() { }

        /// <summary>A viewport point in the pixels of the camera's target (its texture, else the screen).</summary>
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
            return new Vector3(position.x * w, position.y * h, position.z);
        }

        /// <summary>An orthographic camera views a box orthographicSize high above and below its centre.</summary>
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>The camera's drawing order: higher depths draw over lower ones.</summary>
        public float depth { get; set; }

        /// <summary>The part of the target the camera draws to, in viewport units; its pixel size follows.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth { get { return (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width)); } }
        public int pixelHeight { get { return (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height)); } }
    }
}
