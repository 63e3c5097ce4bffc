/*
 * Rotates this transform's local rotation from rotateFrom to rotateTo, following the eased
 * progress from AnimationBase.
 */
using UnityEngine;

namespace WelveTro.Animation
{
    [AddComponentMenu("WelveTro/Animation/AnimationRotation")]
    public class AnimationRotation : AnimationBase
    {
        [Tooltip("The euler angles to rotate from.")]
        [SerializeField]
        Vector3 rotateFrom = Vector3.zero;
        [Tooltip("The euler angles to rotate to.")]
        [SerializeField]
        Vector3 rotateTo = Vector3.zero;

        public Vector3 RotateFrom
        {
            get { return rotateFrom; }
            set { rotateFrom = value; }
        }

        public Vector3 RotateTo
        {
            get { return rotateTo; }
            set { rotateTo = value; }
        }

        /// <summary>
        /// Euler angles are interpolated per axis before conversion, so going from 0 to 360 on one
        /// axis gives a full turn rather than no movement.
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            Vector3 eulerAngles = Vector3.LerpUnclamped(rotateFrom, rotateTo, normalizedTime);
            transform.localRotation = Quaternion.Euler(eulerAngles);
        }
    }
}
