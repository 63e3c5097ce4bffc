/*
 * Tweens the color of the Graphic on the same GameObject from colorFrom to colorTo, following the
 * eased progress from AnimationBase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelveTro.Animation
{
    [RequireComponent(typeof (Graphic))]
    [AddComponentMenu("WelveTro/Animation/AnimationColor")]
    public class AnimationColor : AnimationBase
    {
        [Tooltip("The color to animate from.")]
        [SerializeField]
        Color colorFrom = Color.white;
        [Tooltip("The color to animate to.")]
        [SerializeField]
        Color colorTo = Color.white;
        Graphic graphic;

        public Color ColorFrom
        {
            get { return colorFrom; }
            set { colorFrom = value; }
        }

        public Color ColorTo
        {
            get { return colorTo; }
            set { colorTo = value; }
        }

        /// <summary>
        /// RequireComponent makes sure a Graphic is present to cache.
        /// </summary>
        protected void Awake()
        {
            graphic = GetComponent<Graphic>();
        }

        /// <summary>
        /// Color.Lerp clamps t to 0..1, so curve overshoot is cut off, unlike the position,
        /// rotation and scale tweens.
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            graphic.color = Color.Lerp(colorFrom, colorTo, normalizedTime);
        }
    }
}
