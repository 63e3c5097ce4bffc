/*
 * Moves its RectTransform's anchored position linearly between two points. SetFromToCurrentValue
 * takes the current position as the start and keeps 'to'.
 */
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Tweens the anchored position of its RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTweenPosition : TweenBase
    {
        public Vector2 from;
        public Vector2 to;

        private RectTransform RectTransform { get { return (RectTransform)transform; } }

        public override void SetFromToCurrentValue()
        {
            from = RectTransform.anchoredPosition;
        }

        protected override void Apply(float factor)
        {
            // For example, from (0,0) to (100,50) at factor 0.4 gives (40,20).
            RectTransform.anchoredPosition = Vector2.Lerp(from, to, factor);
        }
    }
}
