/*
 * Acts as a colour source. On pointer down it copies the colour of its own material into the
 * ColorSelector's ColorValue, which MouseObject reads when it paints. The ColorSelector comes from
 * the inspector or from a scene search for an object named ColorSelector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Exercise.Paint
{
    public class StoreColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Tooltip("This points to where the color is stored. If this is missing, it will not be possible to paint anything.")]
        [SerializeField]
        private ColorSelector colorHold;
        /// <summary>
        /// Cached on the first pointer down.
        /// </summary>
        private Renderer holdRenderer;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.colorHold == null)
            {
                var go = GameObject.Find("ColorSelector");
                if (go != null)
                {
                    colorHold = go.GetComponent<ColorSelector>();
                }
            }

            if (colorHold != null)
            {
                try
                {
                    if (holdRenderer == null)
                    {
                        holdRenderer = this.gameObject.GetComponent<Renderer>();
                    }
                    // Reading material here also creates a per-renderer material instance. With no
                    // Renderer, the null reference is caught and logged below.
                    colorHold.ColorValue = holdRenderer.material.color;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("StoreColor - OnPointerDown: " + e);
                }
            }
            else
            {
                Debug.LogError("StoreColor - OnPointerDown: You need to attach the ColorSelector, or this won't know where to store the color.");
            }
        } // end of OnPointerDown

        public void OnPointerUp(PointerEventData eventData)
        {
            // nothing here
        }
    }
}
