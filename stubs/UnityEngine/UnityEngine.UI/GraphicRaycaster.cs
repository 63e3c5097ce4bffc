// Stand-in for Unity's GraphicRaycaster: on a canvas, finds the canvas's graphics under a pointer, the one drawn on
// top (deepest) first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>The canvas's camera; none for an overlay canvas.</summary>
        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null)) return null;
                return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera camera = eventCamera;
            var hits = new List<Graphic>();
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
                if (graphic.depth != -1 && graphic.Raycast(eventData.position, camera)) hits.Add(graphic);
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (Graphic graphic in hits)
                resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, depth = graphic.depth, screenPosition = eventData.position });
        }
    }
}
