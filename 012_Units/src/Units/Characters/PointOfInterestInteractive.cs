/*
 * Sets OverridePersonality on every enable, after the base class has registered the point with the
 * controller.
 */
using UnityEngine;

namespace Character
{
    public class PointOfInterestInteractive : PointOfInterest
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            this.OverridePersonality = true;
        }
    } // PointOfInterestInteractive
} // Character namespace
