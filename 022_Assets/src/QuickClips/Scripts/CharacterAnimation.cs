/*
 * Plays a character's animations by setting Animator triggers, and while idle it fires random
 * blinks and periodic secondary idles on two timers. Update advances both timers only while isIdle
 * is true, a flag that CharacterAnimationState sets each time an Animator state is entered. Every
 * frame Update also rebuilds a text description of each layer's current and next state, which
 * DebugAnimations reads. The public action methods each set one trigger; where an array lists
 * alternatives, one is picked at random.
 */
using System.Text;
using UnityEngine;

namespace QuickClips
{
    public class CharacterAnimation : MonoBehaviour
    {
        /// <summary>
        /// These names go straight to Animator.SetTrigger, so they must match the controller's
        /// trigger parameter names exactly.
        /// </summary>
        private static readonly string TriggerBlink = "EyesBlink";
        private static readonly string TriggerHello = "TriggerHi";
        private static readonly string TriggerGetKey = "TriggerGetKey";
        private static readonly string TriggerWrong = "TriggerNay";
        private static readonly string TriggerRecording = "TriggerRecording";
        private static readonly string TriggerListening = "TriggerListening";
        /// <summary>
        /// Each array lists alternative triggers for one action, and the caller picks one uniformly
        /// at random.
        /// </summary>
        private static readonly string[] TriggerFeelingGood = { "TriggerFeelingGreat", "TriggerHappy" };
        private static readonly string[] TriggerGoodChoice = { "TriggerGoodChoice1", "TriggerGoodChoice2" };
        private static readonly string[] TriggerCorrect = { "TriggerNod", "TriggerClap" };
        private static readonly string[] TriggerSecondaryIdle = { "TriggerIdle2", "TriggerIdle3" };

        [SerializeField] private bool blinkEnabled = true;
        /// <summary>
        /// Seconds between blink checks, not between blinks; each check blinks only with the
        /// current blinkProbability.
        /// </summary>
        [SerializeField] private float blinkFrequency = 1f;
        /// <summary>
        /// Chance of a blink at a check right after the last blink. Each missed check adds
        /// blinkProbabilityIncrease, capped at 1.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float blinkProbabilityBase = 0.5f;
        [SerializeField, Range(0f, 1f)] private float blinkProbabilityIncrease = 0.15f;

        [SerializeField]
        [Tooltip("Array of animation state names the names format should be same as Animator shortName (without layer name).")]
        private string[] animationStatePaths;

        [SerializeField] private Animator characterAnimator;

        /// <summary>
        /// Current chance of blinking at the next check. It is reset to the base value whenever a
        /// blink fires.
        /// </summary>
        private float blinkProbability;
        private float blinkTimer;
        private bool isIdle = true;
        private string animationStateDescription = string.Empty;

        [SerializeField]
        private float secondaryIdleFrequency = 5f;
        private float secondaryIdleTimer;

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

        /// <summary>
        /// Seeds the escalating chance from the inspector base value before the first Update.
        /// </summary>
        private void Start ()
        {
            blinkProbability = blinkProbabilityBase;
        }

        private void Update ()
        {
            // Blinking is timed only while idle. Leaving an idle state pauses the timer rather
            // than resetting it.
            if (blinkEnabled && isIdle) {
                blinkTimer += Time.deltaTime;

                // With base 0.5 and increase 0.15, the chance used at successive missed checks is
                // 0.5, 0.65, 0.8, 0.95, then clamped to 1.0. A blink sets it back to 0.5.
                if (blinkTimer >= blinkFrequency) {
                    if (UnityEngine.Random.Range(0f, 1f) < blinkProbability) {
                        blinkProbability = blinkProbabilityBase;
                        Blink();
                    } else {
                        blinkProbability += blinkProbabilityIncrease;
                        blinkProbability = Mathf.Clamp01(blinkProbability);
                    }
                    // Subtracting instead of zeroing keeps leftover time so the schedule doesn't
                    // drift. Only one check runs per frame, even if several periods have passed.
                    blinkTimer -= blinkFrequency;
                }
            }

            // Secondary idles run even when blinking is disabled; only isIdle gates them.
            if (isIdle) {
                secondaryIdleTimer += Time.deltaTime;
                if (secondaryIdleTimer >= secondaryIdleFrequency) {
                    SecondaryIdle();
                    secondaryIdleTimer -= secondaryIdleFrequency;
                }
            }

            UpdateStateDescription();
        }

        /// <summary>
        /// Maps a state's short-name hash back to a readable name by hashing each configured name
        /// in turn. A null or empty list, or no match, gives the hash as "0x" plus uppercase hex
        /// digits.
        /// </summary>
        private string GetAnimationStateName (AnimatorStateInfo state)
        {
            for (int i = animationStatePaths?.Length ?? 0, index = 0; index < i; index++) {
                int hash = Animator.StringToHash(animationStatePaths[index]);
                if (hash == state.shortNameHash) {
                    return animationStatePaths[index];
                }
            }
            return string.Format("0x{0:X}", state.shortNameHash);
        }

        /// <summary>
        /// Builds one line per Animator layer, as "LayerName: State", adding "-&gt; NextState"
        /// while a transition is running. It allocates a new string every frame.
        /// </summary>
        private void UpdateStateDescription ()
        {
            var builder = new StringBuilder();
            for (int i = characterAnimator.layerCount, layer = 0; layer < i; layer++) {
                var state0 = characterAnimator.GetCurrentAnimatorStateInfo(layer);
                var state1 = characterAnimator.GetNextAnimatorStateInfo(layer);
                var s = string.Format("{0}: {1}", characterAnimator.GetLayerName(layer), GetAnimationStateName(state0));
                // A zero next-state hash means no transition is in progress. A transition back
                // into the same state adds no arrow.
                if (state1.fullPathHash != 0 && state0.fullPathHash != state1.fullPathHash) {
                    s = string.Format("{0} -> {1}", s, GetAnimationStateName(state1));
                }
                builder.AppendLine(s);
            }
            this.animationStateDescription = builder.ToString();
        }

        /// <summary>
        /// Sets the blink trigger directly and leaves blinkTimer and blinkProbability untouched,
        /// unlike a blink fired by Update.
        /// </summary>
        public void Blink ()
        {
            characterAnimator.SetTrigger(TriggerBlink);
        }

        public void SecondaryIdle ()
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to i-1.
            // An empty array sets no trigger.
            int i = TriggerSecondaryIdle?.Length ?? 0;
            if (i > 0) {
                string t = TriggerSecondaryIdle[Random.Range(0, i)];
                characterAnimator.SetTrigger(t);
            }
        }

        public void SayHello ()
        {
            characterAnimator.SetTrigger(TriggerHello);
        }

        public void GetKey ()
        {
            characterAnimator.SetTrigger(TriggerGetKey);
        }

        public void FeelingGood ()
        {
            int i = TriggerFeelingGood?.Length ?? 0;
            if (i > 0) {
                string t = TriggerFeelingGood[Random.Range(0, i)];
                characterAnimator.SetTrigger(t);
            }
        }

        public void GoodChoice ()
        {
            int i = TriggerGoodChoice?.Length ?? 0;
            if (i > 0) {
                string t = TriggerGoodChoice[Random.Range(0, i)];
                characterAnimator.SetTrigger(t);
            }
        }

        public void WrongAnswer ()
        {
            characterAnimator.SetTrigger(TriggerWrong);
        }

        public void CorrectAnswer ()
        {
            int i = TriggerCorrect?.Length ?? 0;
            if (i > 0) {
                string t = TriggerCorrect[Random.Range(0, i)];
                characterAnimator.SetTrigger(t);
            }
        }

        public void SelectListening ()
        {
            characterAnimator.SetTrigger(TriggerListening);
        }

        public void SelectRecording ()
        {
            characterAnimator.SetTrigger(TriggerRecording);
        }
    }
}
