using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Turns off a start attached sparkle based on internal object after random time has passed.
    /// </summary>
    public class UIRandomSparkle : UIButtonBase
    {
        /// <summary>
        /// Sparkle game object that is control not this game object, to start with.
        /// </summary>
        public GameObject sparkle;

        /// <summary>
        /// Time at which sparkles is turned back on.
        /// </summary>
        private float nextSparkleTime;

        /// <summary>
        /// Time at which sparkles turn off.
        /// </summary>
        private float sparkleOffTime;

        /// <summary>
        /// The min amount of time in second that the object sparkles should be off for.
        /// </summary>
        public float minTime = 15;

        /// <summary>
        /// The max amount of time in second that the object sparkles should be off for.
        /// </summary>
        public float maxTime = 20;

        /// <summary>
        /// Amount of time before sparkle resumes running again.
        /// </summary>
        public float sparkleDuration = 1.0f;

        /// <summary>
        /// Resets sparkle timer as this object is renabled.
        /// </summary>
        private void OnEnable()
        {
            if (TurnOffForVideoCapture.VideoCaptureMode)
            {
                enabled = false;
                return;
            }
            nextSparkleTime = Time.time + UnityEngine.Random.Range(minTime, maxTime);
            sparkleOffTime = nextSparkleTime + sparkleDuration;
        }

        /// <summary>
        /// Start turn off sparkle to have a common state at start of objects lifetime
        /// </summary>
        private void Start()
        {
            if (TurnOffForVideoCapture.VideoCaptureMode)
            {
                return;
            }
            if (sparkle)
            {
                sparkle.SetActive(false);
            }
        }

        /// <summary>
        /// Runs the time check against internal timer and turns on or off sparkle game object while updateing internal
        /// timer logic.
        /// </summary>
        private void Update()
        {
            if (TurnOffForVideoCapture.VideoCaptureMode)
            {
                return;
            }
            if (Time.time > nextSparkleTime && sparkle.activeInHierarchy == false)
            {
                sparkle.SetActive(true);
                nextSparkleTime = Time.time + UnityEngine.Random.Range(minTime, maxTime) + sparkleDuration;
                sparkleOffTime = Time.time + sparkleDuration;
            }
            else if (Time.time > sparkleOffTime && sparkle.activeInHierarchy == true)
            {
                sparkle.SetActive(false);
            }
        }

        /// <summary>
        /// Stops the sparkle timer when the button is clicked.
        /// </summary>
        public override void OnButtonClick()
        {
            enabled = false;
        }
    }
}
