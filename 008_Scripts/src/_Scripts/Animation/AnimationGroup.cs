/*
 * Passes the group's start, pause, resume and stop events on to each child animation in array
 * order, so the children follow the group's state. The group's own eased progress drives nothing.
 * When the group's timer finishes in a non-repeating style, Stop is passed on as well, even to
 * children that have not finished.
 */
using UnityEngine;

namespace WelveTro.Animation
{
    // Plays child animations at the same time and stops when they all have finished.
    public class AnimationGroup : AnimationBase
    {
        [Tooltip("The child animations of this group.")]
        [SerializeField]
        AnimationBase[] children;

        public AnimationBase[] Children
        {
            get { return children; }
            // A null array is replaced with an empty one so the loops below never dereference
            // null.
            set { children = value ?? new AnimationBase[0]; }
        }

        protected override void OnStart()
        {
            base.OnStart();

            for (int i = 0; i < children.Length; ++i)
            {
                children[i].Play();
            }
        }

        protected override void OnPaused()
        {
            base.OnPaused();

            for (int i = 0; i < children.Length; ++i)
            {
                children[i].Pause();
            }
        }

        /// <summary>
        /// Calls Play on each child. This resumes paused children and also restarts children that
        /// were stopped meanwhile.
        /// </summary>
        protected override void OnResumed()
        {
            base.OnResumed();

            for (int i = 0; i < children.Length; ++i)
            {
                children[i].Play();
            }
        }

        /// <summary>
        /// Also reached when the group finishes by its own Length, because Update calls Stop.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            for (int i = 0; i < children.Length; ++i)
            {
                children[i].Stop();
            }
        }

        protected override void UpdateAnimation(float normalizedTime)
        {
        }
    }
}
