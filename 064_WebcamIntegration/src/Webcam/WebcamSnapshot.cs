using UnityEngine;

namespace Webcam
{
    /// <summary>
    /// Captures the live picture of a camera into a new Texture2D: whole, cropped around its centre to a size, or
    /// cropped around its centre to the largest part of an aspect ratio.
    /// </summary>
    public class WebcamSnapshot
    {
        /// <summary>
        /// The last captured picture, or null if there was no live picture to capture.
        /// </summary>
        public Texture2D Image { get; private set; }

        public void Capture(WebCamTexture texture)
        {
            if (texture == null)
            {
                Image = null;
                return;
            }

            CaptureRect(texture, 0, 0, texture.width, texture.height);
        }

        /// <summary>
        /// Captures the centre of the picture, of the size (at most the picture's).
        /// </summary>
        public void CaptureCropped(WebCamTexture texture, int width, int height)
        {
            if (texture == null)
            {
                Image = null;
                return;
            }

            width = Mathf.Clamp(width, 1, texture.width);
            height = Mathf.Clamp(height, 1, texture.height);
            CaptureRect(texture, (texture.width - width) / 2, (texture.height - height) / 2, width, height);
        }

        /// <summary>
        /// Captures the largest centre part of the picture whose width over height is the aspect ratio.
        /// </summary>
        public void CaptureAspectRatio(WebCamTexture texture, float widthOverHeight)
        {
            if (texture == null || widthOverHeight <= 0f)
            {
                Capture(texture);
                return;
            }

            int width = texture.width;
            int height = texture.height;
            if (width > height * widthOverHeight)
            {
                width = Mathf.RoundToInt(height * widthOverHeight);
            }
            else
            {
                height = Mathf.RoundToInt(width / widthOverHeight);
            }

            CaptureCropped(texture, width, height);
        }

        private void CaptureRect(WebCamTexture texture, int x, int y, int width, int height)
        {
            Texture2D image = new Texture2D(width, height);
            image.SetPixels(texture.GetPixels(x, y, width, height));
            image.Apply();
            Image = image;
        }
    }
}
