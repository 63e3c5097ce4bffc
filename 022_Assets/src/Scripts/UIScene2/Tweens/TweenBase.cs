/*
 * Drives a value by a normalized time from 0 to 1: subclasses supply Apply, which sets the value
 * for a factor, and SetFromToCurrentValue. While the component is enabled, Update moves the time
 * by the frame's share of the duration, toward 1 or toward 0 depending on direction. At the end it
 * disables itself and invokes onFinishedEvent. PlayForward, PlayReverse and Toggle only set the
 * direction and enable, so play continues from the current time; ResetAndPlay first jumps to the
 * matching end.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// A value animated from 'from' to 'to' over its duration while the component is enabled; played forward or in
    /// reverse, it stops (disables itself) and raises onFinishedEvent at the end.
    /// </summary>
    public abstract class TweenBase : MonoBehaviour
    {
        public enum TweenDirection
        {
            Forward,
            Reverse,
            Toggle
        }

        public int group;
        public float duration = 1f;
        public UnityEvent onFinishedEvent = new UnityEvent();

        private float normalizedTime;
        private TweenDirection direction = TweenDirection.Forward;

        public TweenDirection Direction { get { return direction; } }

        public float NormalizedTime
        {
            get { return normalizedTime; }
            // Setting the time applies it at once, clamped to the range 0 to 1.
            set { Sample(value); }
        }

        public void PlayForward()
        {
            direction = TweenDirection.Forward;
            enabled = true;
        }

        public void PlayReverse()
        {
            direction = TweenDirection.Reverse;
            enabled = true;
        }

        public void ResetAndPlay(bool forward = true)
        {
            Sample(forward ? 0f : 1f);

            if (forward)
            {
                PlayForward();
            }
            else
            {
                PlayReverse();
            }
        }

        public void Toggle()
        {
            if (direction == TweenDirection.Forward)
            {
                PlayReverse();
            }
            else
            {
                PlayForward();
            }
        }

        public void Sample(float time)
        {
            normalizedTime = Mathf.Clamp01(time);
            Apply(normalizedTime);
        }

        /// <summary>
        /// Starts the tween from the value its target has now.
        /// </summary>
        public abstract void SetFromToCurrentValue();

        protected abstract void Apply(float factor);

        protected virtual void Update()
        {
            // For example, a duration of 2 at 0.02 seconds per frame steps by 0.01; a duration of
            // zero or less finishes in one frame.
            float step = (duration > 0f) ? Time.deltaTime / duration : 1f;
            // The Toggle value, used as a direction, plays forward.
            bool forward = (direction != TweenDirection.Reverse);

            Sample(normalizedTime + (forward ? step : -step));

            if ((forward && normalizedTime >= 1f) || (!forward && normalizedTime <= 0f))
            {
                enabled = false;
                onFinishedEvent.Invoke();
            }
        }
    }
}
