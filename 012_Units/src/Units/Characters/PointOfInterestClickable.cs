/*
 * On a pointer click delivered by the EventSystem, forces this point to weightOnClick for a short
 * lifetime followed by its fade, so that it can outrank other points in GetPriorityPOI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Character
{
    public class PointOfInterestClickable : PointOfInterestInteractive, IPointerClickHandler
    {
        [SerializeField, Tooltip("The weight of this point of interest when clicked. Default: 1.")]
        [Range(0f, 1f)]
        private float weightOnClick = 1f;
        [SerializeField, Tooltip("What the lifeTime is forced to when the POI is clicked. Default: 0.5.")]
        [Range(0f, 30f)]
        private float lifeTimeAfterClick = 0.5f;
        [SerializeField, Tooltip("What the fade time is forced to when the POI is clicked. Default: 0.")]
        [Range(0f, 30f)]
        private float fadeTimeAfterClick;

        /// <summary>
        /// Each click restarts the timers from full, even when a previous click's lifetime has not
        /// yet run out.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            this.ForceValues(weightOnClick, this.lifeTimeAfterClick, this.fadeTimeAfterClick);
        }
    } // PointOfInterestClickable
} // Character namespace
