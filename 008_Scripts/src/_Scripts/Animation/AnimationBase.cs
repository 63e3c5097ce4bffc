/*
 * Runs a time-based tween each frame. Update first counts down the delay, then advances the timer,
 * turns it into 0..1 progress for the chosen style, eases that through the curve and passes the
 * result to the abstract UpdateAnimation(float) that subclasses implement. Play, Pause and Stop
 * switch between playing, paused and stopped and call the virtual OnStart, OnResumed, OnPaused and
 * OnStop hooks so subclasses can react. Once and PingPong finish when the timer reaches Length.
 * Loop and PingPongRepeat keep running and call OnAnimationRepeat each time the timer passes
 * another whole Length.
 */
using UnityEngine;
using UnityEngine.Events;

namespace WelveTro.Animation
{
    public abstract class AnimationBase : MonoBehaviour
    {
        /// <summary>
        /// Once clamps progress at 1. Loop wraps back to 0. PingPong goes out and back within one
        /// Length and then stops. PingPongRepeat keeps bouncing.
        /// </summary>
        public enum TweenStyle
        {
            Once,
            Loop,
            PingPong,
            PingPongRepeat
        }

        /// <summary>
        /// Subclasses receive the curve's output, not the raw progress, so keys outside 0..1 make
        /// the LerpUnclamped tweens overshoot their endpoints.
        /// </summary>
        [Tooltip("The animation curve.")]
        [SerializeField]
        AnimationCurve animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
        [Tooltip("If this animation should start playing on start.")]
        [SerializeField]
        bool playOnStart;
        [Tooltip("The animation tween style.")]
        [SerializeField]
        TweenStyle style;
        [Tooltip("The animation length in seconds.")]
        [SerializeField]
        float length = 1.0f;
        [Tooltip("The time in seconds before the animation starts.")]
        [SerializeField]
        float delay;
        [Tooltip("The event invoked when this animation has finished.")]
        [SerializeField]
        UnityEvent onFinished = new UnityEvent();

        /// <summary>
        /// The timer does not include the delay; iteration is the number of whole Lengths already
        /// passed, which the repeat styles use to detect a wrap.
        /// </summary>
        bool isPlaying;
        bool isPaused;
        int iteration;
        float timer;
        float delayTimer;

        #region Properties

        public bool PlayOnStart
        {
            get { return playOnStart; }
            set { playOnStart = value; }
        }

        public TweenStyle Style
        {
            get { return style; }
            set { style = value; }
        }

        public AnimationCurve AnimationCurve
        {
            get { return animationCurve; }
            set { animationCurve = value; }
        }

        /// <summary>
        /// Returns false in subclasses whose Length comes from elsewhere and whose Length setter
        /// throws.
        /// </summary>
        public virtual bool CanSetLength
        {
            get { return true; }
        }

        public virtual float Length
        {
            get { return length; }
            set { length = value; }
        }

        public float Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public UnityEvent OnFinished
        {
            get { return onFinished; }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        /// <summary>
        /// Setting this applies the pose at once, even while stopped or paused.
        /// </summary>
        public float Time
        {
            get { return timer; }
            set
            {
                timer = value;
                UpdateAnimation();
            }
        }

        /// <summary>
        /// Length 0 returns 0 so nothing divides by zero. Both ping-pong styles measure against
        /// half the length: with Length 2 and timer 1.5, PingPong(1.5, 1) = 0.5, so progress is 0.5
        /// on the way back.
        /// </summary>
        public float NormalizedTime
        {
            get
            {
                float length = Length;

                if (length == 0.0f)
                {
                    return 0.0f;
                }

                switch (style)
                {
                    case TweenStyle.Once:
                        return Mathf.Min(timer, length)/length;

                    case TweenStyle.Loop:
                        return Mathf.Repeat(timer, length)/length;

                    case TweenStyle.PingPong:
                    case TweenStyle.PingPongRepeat:
                        float halfLength = length*0.5f;

                        return Mathf.PingPong(timer, halfLength)/halfLength;
                    default:
                        return 0.0f;
                }
            }
            set
            {
                // For ping-pong styles the getter reads this timer against half the length, so
                // setting 0.5 reads back as 1.
                float normalizedTime = Mathf.Clamp01(value);
                timer = normalizedTime*Length;

                UpdateAnimation();
            }
        }

        #endregion

        protected void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            // If we have a delay, wait until the delay has passed to start playing.
            if (delayTimer < delay)
            {
                delayTimer += UnityEngine.Time.deltaTime;

                if (delayTimer < delay)
                {
                    return;
                }
            }

            float length = Length;

            timer += UnityEngine.Time.deltaTime;

            switch (style)
            {
                case TweenStyle.Once:
                case TweenStyle.PingPong:

                    // The finished event fires first. The final pose is then applied while the
                    // timer is still at or past Length: 1 for Once, back to 0 for PingPong. Stop
                    // then resets the timer without moving the object.
                    if (timer >= length)
                    {
                        OnAnimationFinished();

                        UpdateAnimation();
                        Stop();
                    }
                    break;

                case TweenStyle.Loop:

                case TweenStyle.PingPongRepeat:
                    // With Length 2 and a timer of 4.1, newIteration is 2, so a repeat is raised
                    // once when the timer passes 4.
                    int newIteration = Mathf.FloorToInt(timer/length);

                    // Did we pass the length multipler for the timer to be subject for anoter repeat or another two.
                    if (newIteration != iteration)
                    {
                        iteration = newIteration;
                        OnAnimationRepeat();
                    }

                    break;
            }

            // OnAnimationRepeat may call Stop, so isPlaying is checked again before writing a
            // pose.
            if (isPlaying)
            {
                UpdateAnimation();
            }
        }

        private void UpdateAnimation()
        {
            // Evaulate the normalized time on our animation curve to get the animation curve weighted normalized time.
            float normalizedTime = NormalizedTime;
            normalizedTime = animationCurve.Evaluate(NormalizedTime);
            UpdateAnimation(normalizedTime);
        }

        /// <summary>
        /// Play does nothing if already playing. It does not reset the timer, so the animation
        /// carries on from where Stop or Pause left it. It applies the pose at once so the first
        /// frame is correct.
        /// </summary>
        public void Play()
        {
            if (isPlaying)
            {
                return;
            }

            isPlaying = true;

            // Decide if the animation is starting or resuming from a paused state.
            if (isPaused)
            {
                isPaused = false;
                OnResumed();
            }
            else
            {
                OnStart();
            }

            UpdateAnimation();
        }

        /// <summary>
        /// Pause only acts while playing. The timers are kept, so a later Play resumes from the
        /// same point.
        /// </summary>
        public void Pause()
        {
            if (!isPlaying || isPaused)
            {
                return;
            }

            isPlaying = false;
            isPaused = true;

            OnPaused();
        }

        /// <summary>
        /// Stop works from both playing and paused. It clears the timer, delay and iteration but
        /// does not apply a pose, so the object stays where it was.
        /// </summary>
        public void Stop()
        {
            if (!isPlaying && !isPaused)
            {
                return;
            }

            timer = 0.0f;
            delayTimer = 0.0f;
            iteration = 0;
            isPlaying = false;
            isPaused = false;

            OnStop();
        }

        /// <summary>
        /// Even when already stopped, this applies the pose for timer 0, which is the curve
        /// evaluated at progress 0.
        /// </summary>
        public void StopAndReset()
        {
            Stop();
            UpdateAnimation();
        }

        // Methods to be implemented by child classes.

        #region State Handler Methods

        protected virtual void OnStart()
        {
        }

        protected virtual void OnPaused()
        {
        }

        protected virtual void OnResumed()
        {
        }

        protected virtual void OnStop()
        {
        }

        #endregion

        /// <summary>
        /// Only the Once and PingPong styles reach this method, from Update.
        /// </summary>
        protected virtual void OnAnimationFinished()
        {
            if (onFinished != null)
            {
                onFinished.Invoke();
            }
        }

        /// <summary>
        /// Called by the Loop and PingPongRepeat styles each time the timer passes another whole
        /// Length.
        /// </summary>
        protected virtual void OnAnimationRepeat()
        {
        }

        protected abstract void UpdateAnimation(float normalizedTime);
    }
}
