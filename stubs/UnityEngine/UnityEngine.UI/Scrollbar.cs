// Stand-in for Unity's Scrollbar: a value from 0 to 1, telling onValueChanged when it changes; the handle is not moved
// on screen.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float current;
        float handleSize = 0.2f;
        int steps;

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>
        /// Unlike Unity, which clamps the value to 0..1 and snaps it to numberOfSteps, this stub
        /// stores any value as given.
        /// </summary>
        public float value { get { return current; } set { Set(value, true); } }
        public float size { get { return handleSize; } set { handleSize = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return steps; } set { steps = value; } }

        void Set(float input, bool sendCallback)
        {
            if (input == current) return;
            current = input;
            if (sendCallback) onValueChanged?.Invoke(current);
        }

        public void SetDirection(Direction direction, bool includeRectLayouts) { this.direction = direction; }
    }
}
