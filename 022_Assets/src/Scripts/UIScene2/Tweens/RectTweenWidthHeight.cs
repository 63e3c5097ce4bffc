/*
 * Resizes its RectTransform by lerping sizeDelta between two sizes. With stretched anchors,
 * sizeDelta is an offset from the anchor rectangle rather than a full width and height.
 */
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Tweens the width and height of its RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTweenWidthHeight : TweenBase
    {
        public Vector2 from;
        public Vector2 to;

        private RectTransform RectTransform { get { return (RectTransform)transform; } }

        public override void SetFromToCurrentValue()
        {
            from = RectTransform.sizeDelta;
        }

        protected override void Apply(float factor)
        {
            RectTransform.sizeDelta = Vector2.Lerp(from, to, factor);
        }
    }
}
