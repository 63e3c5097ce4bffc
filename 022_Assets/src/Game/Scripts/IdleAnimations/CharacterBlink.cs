/*
 * Fires the animator's "Blink" trigger at random intervals. Start stamps the time and draws a
 * first interval, and Update checks the elapsed time each frame, blinking and drawing a new
 * interval once it is reached.
 */
using UnityEngine;

namespace Exercises
{
    public class CharacterBlink : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Character animator")]
        private Animator animator;

        private float lastBlinkTime;

        private float blinkInterval;

        [SerializeField]
        [Tooltip("Low interval between blinking.")]
        private float blinkIntervalLow = 4f;

        [SerializeField]
        [Tooltip("High interval between blinking.")]
        private float blinkIntervalHigh = 14f;
	
        void Start()
        {
            this.lastBlinkTime = Time.time;
            this.blinkInterval = NextBlinkInterval();
        }

        void Update()
        {
            float currentTime = Time.time;
            // Time is measured from the last blink, so with a 6 s interval and a blink at 10 s,
            // the next one fires on the first frame at or after 16 s.
            if (currentTime - this.lastBlinkTime >= this.blinkInterval)
            {
                this.BlinkEyes();
                this.blinkInterval = NextBlinkInterval();
                this.lastBlinkTime = currentTime;
            }
        }

        private void BlinkEyes()
        {
            // With no animator the blink is skipped, but Update still resets the timer.
            if (this.animator == null)
            {
                return;
            }

            this.animator.SetTrigger("Blink");
        }

        /// <summary>
        /// Defaults give a uniform draw between 4 and 14 seconds.
        /// </summary>
        private float NextBlinkInterval()
        {
            return Random.Range(this.blinkIntervalLow, this.blinkIntervalHigh);
        }
    }
}
