// Stand-in for Unity's Slider: a value between minValue and maxValue, telling onValueChanged when it changes (also
// when a new minimum or maximum moves it); the handle is not moved on screen.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float current;
        float min;
        float max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value { get { return current; } set { Set(value); } }
        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }
        /// <summary>Values are rounded to whole numbers.</summary>
        public bool wholeNumbers { get; set; }

        void Set(float input)
        {
            input = Mathf.Clamp(wholeNumbers ? Mathf.Round(input) : input, min, max);
            if (input == current) return;
            current = input;
            onValueChanged?.Invoke(current);
        }
    }
}
