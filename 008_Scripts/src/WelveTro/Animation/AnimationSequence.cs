using UnityEngine;

namespace WelveTro.Animation
{
    /// <summary>
    /// The AnimationSequence class plays a sequence of animations.
    /// </summary>
    public class AnimationSequence : AnimationBase
    {
        /// <summary>
        /// The animations to play in a sequence.
        /// </summary>
        [Tooltip("The animations to play in a sequence.")]
        [SerializeField]
        private AnimationBase[] animations;

        private int currentIndex;

        /// <summary>
        /// Gets and sets the animations to play in a sequence.
        /// </summary>
        public AnimationBase[] Animations
        {
            get { return animations; }
            set { animations = value ?? new AnimationBase[0]; }
        }

        public override bool CanSetLength
        {
            get { return false; }
        }

        public override float Length
        {
            get
            {
                var length = 0f;
                for (var i = 0; i < animations.Length; ++i)
                {
                    length += animations[i].Length;
                }

                return length;
            }
            set { throw new System.NotSupportedException(); }
        }

        private void PlayNextAnimation()
        {
            if (currentIndex < animations.Length)
            {
                animations[currentIndex].Play();
                ++currentIndex;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            currentIndex = 0;
            PlayNextAnimation();
        }

        protected override void OnStop()
        {
            base.OnStop();

            // stop any animations that are still playing.
            for (var i = 0; i < animations.Length; ++i)
            {
                animations[i].Stop();
            }
        }

        protected override void UpdateAnimation(float normalizedTime)
        {
            // the animation playing is the one before currentIndex.
            if (!IsPlaying || currentIndex == 0 || animations[currentIndex - 1].IsPlaying)
            {
                return;
            }

            if (currentIndex < animations.Length)
            {
                PlayNextAnimation();
            }
            // reached end of the sequence.
            else
            {
                Stop();
            }
        }
    }
}
