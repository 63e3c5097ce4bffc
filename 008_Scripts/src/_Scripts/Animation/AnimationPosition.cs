/*
 * Moves this transform from positionFrom to positionTo, following the eased progress from
 * AnimationBase, in world or local space.
 */
using UnityEngine;

namespace WelveTro.Animation
{
    [AddComponentMenu("WelveTro/Animation/AnimationPosition")]
    public class AnimationPosition : AnimationBase
    {
        [Tooltip("The position to animate from.")]
        [SerializeField]
        Vector3 positionFrom = Vector3.zero;
        [Tooltip("The position to animate to.")]
        [SerializeField]
        Vector3 positionTo = Vector3.zero;
        [Tooltip("If the world position should be animated (otherwise the local position is animated).")]
        [SerializeField]
        bool worldPosition;

        /// <summary>
        /// Read on every update, so changing it in the middle of a tween switches space from the
        /// next frame on.
        /// </summary>
        public bool WorldPosition
        {
            get { return worldPosition; }
            set { worldPosition = value; }
        }

        public Vector3 PositionFrom
        {
            get { return positionFrom; }
            set { positionFrom = value; }
        }

        public Vector3 PositionTo
        {
            get { return positionTo; }
            set { positionTo = value; }
        }

        /// <summary>
        /// LerpUnclamped lets curve values beyond 0..1 overshoot: a value of 1.2 between (0,0,0)
        /// and (10,0,0) gives (12,0,0).
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            if (worldPosition)
            {
                transform.position = Vector3.LerpUnclamped(positionFrom, positionTo, normalizedTime);
            }
            else
            {
                transform.localPosition = Vector3.LerpUnclamped(positionFrom, positionTo, normalizedTime);
            }
        }
    }
}
