/*
 * Scales this transform's local scale from scaleFrom to scaleTo, following the eased progress from
 * AnimationBase.
 */
using UnityEngine;

namespace WelveTro.Animation
{
    [AddComponentMenu("WelveTro/Animation/AnimationScale")]
    public class AnimationScale : AnimationBase
    {
        [Tooltip("The scale to animate from.")]
        [SerializeField]
        Vector3 scaleFrom = Vector3.zero;
        [Tooltip("The scale to animate to.")]
        [SerializeField]
        Vector3 scaleTo = Vector3.zero;

        public Vector3 ScaleFrom
        {
            get { return scaleFrom; }
            set { scaleFrom = value; }
        }

        public Vector3 ScaleTo
        {
            get { return scaleTo; }
            set { scaleTo = value; }
        }

        /// <summary>
        /// Both endpoints default to zero, so a component left unset shrinks the object to nothing.
        /// LerpUnclamped lets the curve overshoot.
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            transform.localScale = Vector3.LerpUnclamped(scaleFrom, scaleTo, normalizedTime);
        }
    }
}
