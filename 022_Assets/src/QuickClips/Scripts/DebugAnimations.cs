/*
 * Feeds an animation debug panel. Every frame Update copies the CharacterAnimation's state text,
 * time to the next secondary idle and blink, and blink chance, and pushes the chosen playback
 * speed onto its Animator. It offers a fixed list of trigger names to fire raw, and a list built
 * by reflection of CharacterAnimation's public parameterless methods to call. Awake fills the
 * lists before any character is known, Start looks the character up and rebuilds them, and Trigger
 * retries the lookup if it is still missing.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace QuickClips
{
    public class DebugAnimations : MonoBehaviour
    {
        private CharacterAnimation characterAnimation;
        private Animator animationController;

        /// <summary>
        /// Hard-coded copy of the trigger names used by CharacterAnimation, except the blink
        /// trigger; it must match the Animator's parameters by hand.
        /// </summary>
        private List<string> triggers = new List<string>();
        private List<MethodInfo> methods = new List<MethodInfo>();
        private string currentAnimationState = string.Empty;
        /// <summary>
        /// Written to the Animator every frame, so any speed set elsewhere is overridden while this
        /// component runs.
        /// </summary>
        private float currentSpeed = 1f;

        private float nextIdleTime;
        private float nextBlinkTime;
        private float nextBlinkProbability;

        public List<string> Triggers { get { return triggers; } set { triggers = value; } }
        public List<MethodInfo> Methods { get { return methods; } set { methods = value; } }

        public string CurrentState { get { return currentAnimationState; } }
        public float CurrentSpeed { get { return currentSpeed; } set { currentSpeed = value; } }
        public float NextIdleTime { get { return nextIdleTime; } }
        public float NextBlinkTime { get { return nextBlinkTime; } }
        public float NextBlinkProbability { get { return nextBlinkProbability; } }

        private void Awake ()
        {
            // characterAnimation is still null here, so the method list stays empty until
            // FindAnimator rebuilds it in Start.
            CreateTriggersList();
            CreateMethodList();
        }

        private void Start ()
        {
            FindAnimator();
        }

        private void Update ()
        {
            if (animationController != null)
            {
                animationController.speed = currentSpeed;
                currentAnimationState = characterAnimation.AnimationStateDescription;
                // Seconds left until each timer fires; with frequency 5 and timer 3.2 this shows
                // 1.8. The value stands still while the character is not idle.
                nextIdleTime = characterAnimation.SecondaryIdleFrequency - characterAnimation.SecondaryIdleTimer;
                nextBlinkTime = characterAnimation.BlinkFrequency - characterAnimation.BlinkTimer;
                nextBlinkProbability = characterAnimation.BlinkProbability;
            }
        }

        /// <summary>
        /// The locals shadow the fields. The first CharacterAnimation that FindObjectOfType finds
        /// is used, and both fields are overwritten even when it is null.
        /// </summary>
        private void FindAnimator ()
        {
            Animator animationController = null;
            CharacterAnimation characterAnimation = FindObjectOfType<CharacterAnimation>();
            if(characterAnimation != null) animationController = characterAnimation.Animator;
            this.characterAnimation = characterAnimation;
            this.animationController = animationController;

            if(animationController != null)
            {
                Debug.LogFormat("Found character animator: {0}", animationController.gameObject.name);
                CreateTriggersList();
                CreateMethodList();
            }
            else
            {
                Debug.LogFormat("Couldn't find character animator.");
            }
        }

        private void CreateMethodList ()
        {
            methods.Clear();

            if (characterAnimation != null)
            {
                // DeclaredOnly leaves out inherited MonoBehaviour methods, so only
                // CharacterAnimation's own public instance methods such as Blink and SayHello
                // remain.
                var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
                var methodInfo = characterAnimation.GetType().GetMethods(flags);
                for (int i = methodInfo?.Length ?? 0, index = 0; index < i; index++)
                {
                    var m = methodInfo[index];
                    if(m.IsSpecialName) continue; // Skip property methods
                    var p = m.GetParameters();
                    if(p.Length > 0) continue; // Skip methods that require parameters
                    Debug.LogFormat(m.Name);
                    methods.Add(m);
                }
            }
        }

        private void CreateTriggersList ()
        {
            this.triggers.Clear();
            this.triggers.Add("TriggerIdle2");
            this.triggers.Add("TriggerIdle3");
            this.triggers.Add("TriggerHi");
            this.triggers.Add("TriggerGetKey");
            this.triggers.Add("TriggerFeelingGreat");
            this.triggers.Add("TriggerHappy");
            this.triggers.Add("TriggerGoodChoice1");
            this.triggers.Add("TriggerGoodChoice2");
            this.triggers.Add("TriggerListening");
            this.triggers.Add("TriggerRecording");
            this.triggers.Add("TriggerNay");
            this.triggers.Add("TriggerNod");
            this.triggers.Add("TriggerClap");
        }

        /// <summary>
        /// Looks the character up again if there is none yet, and returns without doing anything if
        /// it still can't be found.
        /// </summary>
        public void Trigger (string name)
        {
            if (animationController == null)
            {
                FindAnimator();
                if (animationController == null) return;
            }
            Debug.LogFormat("Trigger: {0}", name);
            animationController.SetTrigger(name);
        }

        /// <summary>
        /// Calls the method on the found CharacterAnimation with no arguments. If none was found,
        /// the target is null and reflection throws for these instance methods.
        /// </summary>
        public void Invoke (MethodInfo method)
        {
            method.Invoke(characterAnimation, null);
        }
    }
}
