/*
 * Loading panel that reports its render size and camera from the nearest parent Canvas, found on
 * first use and then cached.
 */
using UnityEngine;

namespace Acronym
{
    public class Panel_Loading : Panel_Base, IRenderTextureClient
    {
        private Canvas canvas;
        private RectTransform rectTransform;

        /// <summary>
        /// Looks up the parent Canvas only while the cached reference is null.
        /// </summary>
        private Canvas Canvas
        {
            get
            {
                if (canvas == null)
                {
                    canvas = GetComponentInParent<Canvas>();
                }

                return canvas;
            }
        }

        /// <summary>
        /// This is the Canvas's RectTransform, not the panel's own.
        /// </summary>
        private RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = Canvas.GetComponent<RectTransform>();
                }

                return rectTransform;
            }
        }

        /// <summary>
        /// The cast truncates, so a canvas width of 1079.6 reports 1079.
        /// </summary>
        int IRenderTextureClient.Width { get { return (int)RectTransform.rect.width; } }

        int IRenderTextureClient.Height { get { return (int)RectTransform.rect.height; } }

        Camera IRenderTextureClient.Camera { get { return Canvas.worldCamera; } }
    }
}
