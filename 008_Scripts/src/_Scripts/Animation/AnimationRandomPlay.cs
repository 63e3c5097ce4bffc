/*
 * Uses the base timer as a clock to trigger other animations at random intervals, without
 * animating any property of its own. Each update compares Time with nextPlayTime. When that time
 * is reached, it plays one animation or all of them, depending on the selection method. It then
 * either schedules the next play one interval later or, if waitForAnimationFinish is set, waits
 * until none of the animations is playing and counts the interval from that moment. Stopping this
 * component stops every animation it controls.
 */
using UnityEngine;

namespace WelveTro.Animation
{
    public class AnimationRandomPlay : AnimationBase
    {
        public enum SelectionMethod
        {
            Random,
            Sequence,
            All
        }

        [Tooltip("The selection method for animations to play.")]
        [SerializeField]
        SelectionMethod selectionMethod;
        [Tooltip("The animations to randomly play.")]
        [SerializeField]
        AnimationBase[] animations;
        [Tooltip("The minimum interval between random play.")]
        [SerializeField]
        float intervalMinimum = 5.0f;
        [Tooltip("The maximum interval between random play.")]
        [SerializeField]
        float intervalMaximum = 15.0f;
        [Tooltip("If we should wait for played animations to finish before starting counting down for the next animation play.")]
        [SerializeField]
        bool waitForAnimationFinish = true;

        float nextPlayTime;
        /// <summary>
        /// Starts at -1, meaning nothing has played yet. Both Random and Sequence use it.
        /// </summary>
        int lastPlayedIndex = -1;
        bool isWaitingForAnimationFinish;

        public SelectionMethod Method
        {
            get { return selectionMethod; }
            set { selectionMethod = value; }
        }

        public AnimationBase[] Animations
        {
            get { return animations; }
            set { animations = value ?? new AnimationBase[0]; }
        }

        public float IntervalMinimum
        {
            get { return intervalMinimum; }
            set { intervalMinimum = value; }
        }

        public float IntervalMaximum
        {
            get { return intervalMaximum; }
            set { intervalMaximum = value; }
        }

        public bool WaitForAnimationFinish
        {
            get { return waitForAnimationFinish; }
            set { waitForAnimationFinish = value; }
        }

        /// <summary>
        /// Float Random.Range, so both intervalMinimum and intervalMaximum can be returned.
        /// </summary>
        private float GetRandomInterval()
        {
            return Random.Range(intervalMinimum, intervalMaximum);
        }

        /// <summary>
        /// Only IsPlaying is checked, so a paused animation counts as finished.
        /// </summary>
        private bool IsPlayingAnyAnimation()
        {
            bool playingAnimation = false;

            for (int i = 0; i < animations.Length; ++i)
            {
                if (animations[i].IsPlaying)
                {
                    playingAnimation = true;
                    break;
                }
            }

            return playingAnimation;
        }

        private void PlayAnimation()
        {
            if (animations.Length == 0)
            {
                return;
            }

            // With a single animation the selection method is skipped, and lastPlayedIndex is left
            // unchanged.
            if (animations.Length == 1)
            {
                animations[0].Play();
                return;
            }

            switch (selectionMethod)
            {
                case SelectionMethod.Random:

                    // To avoid playing the same animation twice in a row, we roll the random between 0 and num animations - 1,
                    // and then for any number that is higher or equal to the last played index, we just increment it by one.
                    if (lastPlayedIndex == -1)
                    {
                        // On the first pick every index is possible.
                        lastPlayedIndex = Random.Range(0, animations.Length);
                    }
                    else
                    {
                        // The integer Random.Range excludes its upper bound. With 4 animations and
                        // last index 2, the roll is 0..2; a 2 is bumped to 3, so the result is 0,
                        // 1 or 3, each equally likely.
                        int newIndex = Random.Range(0, animations.Length - 1);

                        if (newIndex >= lastPlayedIndex)
                        {
                            newIndex++;
                        }

                        lastPlayedIndex = newIndex;
                    }

                    animations[lastPlayedIndex].Play();
                    break;

                case SelectionMethod.Sequence:
                    // From -1 the first pick is index 0. With 3 animations the order is 0, 1, 2,
                    // 0. After Random picks, the sequence continues after the last random index.
                    lastPlayedIndex = ++lastPlayedIndex%animations.Length;
                    animations[lastPlayedIndex].Play();
                    break;

                case SelectionMethod.All:

                    for (int i = 0; i < animations.Length; ++i)
                    {
                        animations[i].Play();
                    }
                    break;
            }
        }

        #region State Handler Methods

        /// <summary>
        /// The first play happens one random interval after the base timer's current value, which
        /// Stop resets to 0.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            nextPlayTime = GetRandomInterval();
            isWaitingForAnimationFinish = false;
        }

        protected override void OnStop()
        {
            base.OnStop();

            isWaitingForAnimationFinish = false;

            for (int i = 0; i < animations.Length; ++i)
            {
                animations[i].Stop();
            }
        }

        #endregion

        /// <summary>
        /// Time is the base timer, so nextPlayTime is measured in that timer's seconds. The
        /// curve-eased progress passed in is not used.
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            float time = Time;

            // Do we have a played animation and are waiting for it to finish before we start counting down again?
            if (isWaitingForAnimationFinish)
            {
                if (IsPlayingAnyAnimation())
                {
                    return;
                }

                isWaitingForAnimationFinish = false;
                // When waiting for the finish, the next interval is counted from the frame on
                // which the last animation stopped playing.
                nextPlayTime = time + GetRandomInterval();
            }

            // Did we pass the time for the next random animation?
            if (time >= nextPlayTime)
            {
                PlayAnimation();

                if (waitForAnimationFinish)
                {
                    isWaitingForAnimationFinish = true;
                    return;
                }

                // The interval is added to the previous target rather than to the current time. If
                // one frame jumps past several targets, the following frames play once each until
                // the schedule catches up.
                nextPlayTime += GetRandomInterval();
            }
        }
    }
}
