using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Zooms a page's camera out for pages whose pictures and text are too wide for narrow books.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BookCameraZoomer : MonoBehaviour
    {
        public float narrowSize = 5f;
        public float wideSize = 6f;

        public void CameraZoomWide()
        {
            GetComponent<Camera>().orthographicSize = wideSize;
        }

        public void CameraZoomNarrow()
        {
            GetComponent<Camera>().orthographicSize = narrowSize;
        }
    }
}
