/*
 * On pointer down, paints its own GameObject with the colour held by a ColorSelector, marks itself
 * painted, and passes itself to that ColorSelector's OnPaint. The ColorSelector comes from the
 * inspector or from a scene search for an object named ColorSelector. The Renderer is fetched on
 * first use and cached for both pointer painting and PaintColor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Exercise.Paint
{
    public class MouseObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Tooltip("This tells where the color is stored. If this is missing, the color painting won't work.")]
        [SerializeField]
        private ColorSelector colorHold;

        [Tooltip("This tells if the part have been painted or not.")]
        [SerializeField]
        private bool painted;

        // The renderer, will be created on demand.
        private Renderer holdRenderer;

        public bool PaintStatus
        {
            get
            {
                return painted;
            }
            set
            {
                painted = value;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // nothing here
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.colorHold == null)
            {
                // This fallback looks the object up by name; once it is found, the reference is
                // kept, so the search repeats only until it succeeds.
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
                    // Renderer.material gives this renderer its own material instance, so only
                    // this object's colour changes.
                    holdRenderer.material.color = colorHold.ColorValue;
                    // painted is set before OnPaint is called, so PaintStatus already reads true
                    // during that call.
                    this.painted = true;

                    //call the painting of the part
                    this.colorHold.OnPaint(this.gameObject);
                }
                catch (System.Exception e)
                {
                    // A missing Renderer surfaces here as an exception, which is logged instead of
                    // thrown.
                    Debug.LogError("MouseObject - OnPointerDown: " + e);
                }
            }
            else
            {
                Debug.LogError("MouseObject - OnPointerDown: You need to attach the ColorSelector, or this won't know where to get the color from.");
            }
           
        }

        /// <summary>
        /// Paint with a color
        /// </summary>
        /// <param name="color"></param>
        public void PaintColor(Color color)
        {
            // Unlike OnPointerDown, this path leaves painted unchanged and does not call the
            // ColorSelector.
            if (holdRenderer == null)
            {
                holdRenderer = this.gameObject.GetComponent<Renderer>();
            }
            holdRenderer.material.color = color;
        }
    }
}
