/*
 * Drives a character's Animator through named triggers and tracks what it is playing. Each frame,
 * Update advances two timers for random blinks and secondary idle moves, but only while the
 * character is idle. Idle status is set from outside through IsIdle, typically by
 * CharacterAnimationState when an Animator state is entered. Update then rebuilds a per-layer text
 * description of the current and next states. Public methods such as SayHello or CorrectAnswer
 * fire reaction triggers, picking one at random where a group of variants exists.
 */
using System.Text;
using UnityEngine;

namespace ApplicationUI
{
    public class CharacterAnimation : MonoBehaviour
    {
        private readonly static string TriggerBlink = "EyesBlink";
        /// <summary>
        /// Variant groups: one entry is picked uniformly at random each time the matching method
        /// runs.
        /// </summary>
        private readonly static string[] TriggerSecondaryIdle = { "TriggerIdle2", "TriggerIdle3" };
        private readonly static string TriggerHello = "TriggerHi";
        private readonly static string TriggerGetKey = "TriggerGetKey";

        private readonly static string[] TriggerFeelingGood = { "TriggerFeelingGreat", "TriggerHappy" };
        private readonly static string[] TriggerGoodChoice = { "TriggerGoodChoice1",  "TriggerGoodChoice2" };
        private readonly static string TriggerWrong = "TriggerNay";
        private readonly static string[] TriggerCorrect = { "TriggerNod", "TriggerClap" };
        
        private readonly static string TriggerRecording = "TriggerRecording";
        private readonly static string TriggerListening = "TriggerListening";

        /// <summary>
        /// Only names listed here can be shown readably in AnimationStateDescription; any other
        /// state appears as its hex hash.
        /// </summary>
        [SerializeField, Tooltip("Array of animation state names the names format should be same as Animator shortName (without layer name).")]
        private string[] animationStatePaths = null;

        [SerializeField]
        private Animator characterAnimator = null;

        [SerializeField]
        private bool blinkEnabled = true;
        [SerializeField]
        private float blinkFrequency = 1.0f;
        [SerializeField, Range(0f, 1f)]
        private float blinkProbabilityBase = 0.5f;
        [SerializeField, Range(0f, 1f)]
        private float blinkProbabilityIncrease = 0.15f;

        /// <summary>
        /// Current chance that a due blink check actually blinks. It starts at the base in Start,
        /// grows after each miss and resets after each blink.
        /// </summary>
        private float blinkProbability;
        private float blinkTimer;
        private float secondaryIdleTimer;
        /// <summary>
        /// While false, both the blink and secondary idle timers pause without resetting, so they
        /// resume where they stopped.
        /// </summary>
        private bool isIdle = true;

        [SerializeField]
        private float secondaryIdleFrequency = 5f;

        private string animationStateDescription = string.Empty;

        public bool BlinkEnabled { get { return blinkEnabled; } set { blinkEnabled = value; } }
        public float BlinkTimer { get { return blinkTimer; } }
        public float BlinkFrequency { get { return blinkFrequency; } set { blinkFrequency = value; } }
        public float BlinkProbability { get { return blinkProbability; } }
        public float BlinkProbabilityBase { get { return blinkProbabilityBase; } set { blinkProbabilityBase = value; } }
        public float BlinkProbabilityIncrease { get { return blinkProbabilityIncrease; } set { blinkProbabilityIncrease = value; } }
        public bool IsIdle { get { return isIdle; } set { isIdle = value; } }
        public float SecondaryIdleTimer { get { return secondaryIdleTimer; } }
        public float SecondaryIdleFrequency { get { return secondaryIdleFrequency; } }
        public Animator Animator { get { return characterAnimator; } }
        public string AnimationStateDescription { get { return animationStateDescription; } }

        private void Start()
        {
            blinkProbability = blinkProbabilityBase;
        }

        private void Update()
        {
            if (blinkEnabled && isIdle)
            {
                blinkTimer += Time.deltaTime;
                // The chance rises after each miss. For example, with base 0.5 and increase 0.15
                // it goes 0.5, 0.65, 0.8, 0.95, then clamps at 1.0, so a blink is certain by the
                // fifth check.
                if (blinkTimer >= blinkFrequency)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < blinkProbability)
                    {
                        blinkProbability = blinkProbabilityBase;
                        Blink();
                    }
                    else
                    {
                        blinkProbability += blinkProbabilityIncrease;
                        blinkProbability = Mathf.Clamp01(blinkProbability);
                    }
                    // Subtracting the interval rather than zeroing keeps the leftover time, so
                    // checks stay on a fixed cadence despite frame-time jitter.
                    blinkTimer -= blinkFrequency;
                }
            }

            if (isIdle)
            {
                secondaryIdleTimer += Time.deltaTime;

                if (secondaryIdleTimer >= secondaryIdleFrequency)
                {
                    SecondaryIdle();
                    secondaryIdleTimer -= secondaryIdleFrequency;
                }
            }

            UpdateStateDescription();
        }

        /// <summary>
        /// Animator exposes only hashes, so each configured name is hashed and compared in turn.
        /// This is a linear scan, repeated for every layer every frame.
        /// </summary>
        private string GetAnimationStateName(AnimatorStateInfo state)
        {
            int pathCount = animationStatePaths != null ? animationStatePaths.Length : 0;
            for (int pathIndex = 0; pathIndex < pathCount; ++pathIndex)
            {
                int pathHash = Animator.StringToHash(animationStatePaths[pathIndex]);
                if (pathHash == state.shortNameHash)
                {
                    return animationStatePaths[pathIndex];
                }
            }

            // Fallback when no name matches, formatted in uppercase hex with a 0x prefix.
            return string.Format("0x{0:X}", state.shortNameHash);
        }

        private void UpdateStateDescription()
        {
            // Each layer gets one line, "Layer: Current", with " -> Next" appended during a
            // transition. The Animator reports a next state whose fullPathHash is 0 when no
            // transition is running.
            StringBuilder builder = new StringBuilder();

            // Requires characterAnimator to be assigned; this runs every frame from Update.
            int layerCount = characterAnimator.layerCount;
            for (int layerIndex = 0; layerIndex < layerCount; ++layerIndex)
            {
                AnimatorStateInfo currentState = characterAnimator.GetCurrentAnimatorStateInfo(layerIndex);
                AnimatorStateInfo nextState = characterAnimator.GetNextAnimatorStateInfo(layerIndex);

                string stateDescription = string.Format("{0}: {1}", characterAnimator.GetLayerName(layerIndex), GetAnimationStateName(currentState));
                if (nextState.fullPathHash != 0 && currentState.fullPathHash != nextState.fullPathHash)
                {
                    stateDescription = string.Format("{0} -> {1}", stateDescription, GetAnimationStateName(nextState));
                }

                builder.AppendLine(stateDescription);
            }

            animationStateDescription = builder.ToString();
        }

        public void Blink()
        {
            characterAnimator.SetTrigger(TriggerBlink);
        }

        public void SecondaryIdle()
        {
            int randomCount = TriggerSecondaryIdle != null ? TriggerSecondaryIdle.Length : 0;
            if (randomCount > 0)
            {
                // The integer overload of Random.Range excludes its maximum, so the index stays
                // between 0 and randomCount - 1.
                string randomTrigger = TriggerSecondaryIdle[UnityEngine.Random.Range(0, randomCount)];
                characterAnimator.SetTrigger(randomTrigger);
            }
        }

        public void SayHello()
        {
            characterAnimator.SetTrigger(TriggerHello);
        }

        public void GetKey()
        {
            characterAnimator.SetTrigger(TriggerGetKey);
        }

        public void FeelingGood()
        {
            int randomCount = TriggerFeelingGood != null ? TriggerFeelingGood.Length : 0;
            if (randomCount > 0)
            {
                string randomTrigger = TriggerFeelingGood[UnityEngine.Random.Range(0, randomCount)];
                characterAnimator.SetTrigger(randomTrigger);
            }
        }

        public void GoodChoice()
        {
            int randomCount = TriggerGoodChoice != null ? TriggerGoodChoice.Length : 0;
            if (randomCount > 0)
            {
                string randomTrigger = TriggerGoodChoice[UnityEngine.Random.Range(0, randomCount)];
                characterAnimator.SetTrigger(randomTrigger);
            }
        }

        public void WrongAnswer()
        {
            characterAnimator.SetTrigger(TriggerWrong);
        }

        public void CorrectAnswer()
        {
            int randomCount = TriggerCorrect != null ? TriggerCorrect.Length : 0;
            if (randomCount > 0)
            {
                string randomTrigger = TriggerCorrect[UnityEngine.Random.Range(0, randomCount)];
                characterAnimator.SetTrigger(randomTrigger);
            }
        }

        public void SelectListening()
        {
            characterAnimator.SetTrigger(TriggerListening);
        }

        public void SelectRecording()
        {
            characterAnimator.SetTrigger(TriggerRecording);
        }
    }
}
