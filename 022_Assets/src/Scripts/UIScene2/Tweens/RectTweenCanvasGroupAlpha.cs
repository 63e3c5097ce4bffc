/*
 * Fades its CanvasGroup's alpha linearly from 'from' to 'to'; with the defaults it goes from 0 to
 * fully opaque.
 */
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Tweens the alpha of its CanvasGroup.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class RectTweenCanvasGroupAlpha : TweenBase
    {
        public float from;
        public float to = 1f;

        public float Value { get { return GetComponent<CanvasGroup>().alpha; } }

        public override void SetFromToCurrentValue()
        {
            from = Value;
        }

        protected override void Apply(float factor)
        {
            // With the defaults, factor 0.5 gives alpha 0.5.
            GetComponent<CanvasGroup>().alpha = Mathf.Lerp(from, to, factor);
        }
    }
}
