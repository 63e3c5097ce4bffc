/*
 * Keeps one lazily created, shared registry of points of interest and picks which one a character
 * should attend to. PointOfInterest components add and remove themselves as they start, enable,
 * disable or get destroyed. GetPriorityPOI rescans the whole list on each call and reads each
 * point's current weight, so fading weights take effect immediately.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Character
{
    public class POIController
    {
        private static POIController controller;
        private List<PointOfInterest> pois = new List<PointOfInterest>();

        public static POIController Instance
        {
            get
            {
                if (controller == null)
                {
                    controller = new POIController();
                }
                return controller;
            }
        }

        public void RegisterPOI(PointOfInterest poi)
        {
            if (!this.pois.Contains(poi))
            {
                this.pois.Add(poi);
            }
        }

        public void UnregisterPOI(PointOfInterest poi)
        {
            if (this.pois.Contains(poi))
            {
                this.pois.Remove(poi);
            }
        }

        /// <summary>
        /// Finds the heaviest and the nearest eligible point in one pass. The nearest one wins when
        /// its weight is at least the heaviest's, so equal weights are settled by proximity. For
        /// example, with A (weight 0.5, 10 units away) and B (weight 0.5, 2 units away), weightP is
        /// A, distanceP is B, and B is returned. Returns null when no point has a nonzero weight
        /// that this character is allowed to use.
        /// </summary>
        public PointOfInterest GetPriorityPOI(Vector3 worldPosition, LookAt character = null)
        {
            float distance = float.MaxValue;
            float weight = 0f;
            PointOfInterest weightP = null;
            PointOfInterest distanceP = null;
            for (int i = 0; i < this.pois.Count; i++)
            {
                float p = pois[i].CurrentWeight;
                // Points with zero weight, such as fully faded ones, never become candidates.
                if (p == 0)
                {
                    continue;
                }
                if (character != null && !this.pois[i].IsAllowed(character))
                {
                    continue;
                }

                float d = Vector3.Distance(worldPosition, this.pois[i].transform.position);
                // The comparison is strict, so among points of equal weight the first one in list
                // order keeps the weight slot.
                if (p > weight)
                {
                    weight = this.pois[i].CurrentWeight;
                    weightP = this.pois[i];
                }
                if (d < distance)
                {
                    distance = d;
                    distanceP = this.pois[i];
                }
            }
            if (distanceP != weightP && distanceP != null && distanceP.CurrentWeight >= weightP.CurrentWeight)
            {
                return distanceP;
            }
            return weightP;
        }
    } // POIController
} // Character namespace
