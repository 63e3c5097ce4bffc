/*
 * While the point is being dragged, it holds weightOnDrag with a zero lifetime and zero fade,
 * which Update treats as holding indefinitely. When the drag ends, the after-drag weight and
 * timers replace these values. With the default weightAfterDrag of 0, the point drops out of
 * GetPriorityPOI as soon as it is released.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Character
{
    public class PointOfInterestDraggable : PointOfInterestInteractive, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField, Tooltip("The weight of this point of interest while dragged. Default: 1.")]
        [Range(0f, 1f)]
        private float weightOnDrag = 1f;
        [SerializeField, Tooltip("The weight of this point of interest when it's no longer dragged. Default: 0.")]
        [Range(0f, 1f)]
        private float weightAfterDrag;
        [SerializeField, Tooltip("What the lifeTime is forced to after the POI is no longer being dragged. Default: 0.")]
        [Range(0f, 30f)]
        private float lifeTimeAfterDrag;
        [SerializeField, Tooltip("What the fadeTime is forced to after the POI is no longer being dragged. Default: 0.")]
        [Range(0f, 30f)]
        private float fadeTimeAfterDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            this.ForceValues(this.weightOnDrag, 0f, 0f);
        }

        /// <summary>
        /// This is left empty, but implementing IDragHandler is what lets the EventSystem deliver
        /// the begin-drag and end-drag events.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this.ForceValues(this.weightAfterDrag, this.lifeTimeAfterDrag, this.fadeTimeAfterDrag);
        }
    } // PointOfInterestDraggable
} // Character namespace
