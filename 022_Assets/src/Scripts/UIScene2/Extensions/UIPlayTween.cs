using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// Plays tween animations on an object based on the Button.OnClick event being triggered. Only works if there is
    /// a Button object on the same game object.
    /// </summary>
    public class UIPlayTween : InteractableBase
    {
        /// <summary>
        /// The target that should have tween components attached to it.
        /// </summary>
        public GameObject target;

        /// <summary>
        /// To enable playing or other selected tween method if component has tweens as children.
        /// </summary>
        public bool includeChildren;

        /// <summary>
        /// Is the tween method is selected by group id.
        /// </summary>
        public bool useGroup;

        /// <summary>
        /// The group id for tween to match to if use group is checked and not match to a group then will not play.
        /// </summary>
        public int group;

        /// <summary>
        /// Describes the method by which the tweens will be controlled.
        /// </summary>
        public TweenBase.TweenDirection direction = TweenBase.TweenDirection.Forward;

        /// <summary>
        /// What to do with the tween when the button is pressed.
        /// </summary>
        public override void OnButtonClick()
        {
            TweenBase[] selectedTweens = GetSelectedTweens();

            foreach (TweenBase t in selectedTweens)
            {
                switch (direction)
                {
                    case TweenBase.TweenDirection.Reverse:
                        t.ResetAndPlay(false);
                        break;
                    case TweenBase.TweenDirection.Toggle:
                        t.Toggle();
                        break;
                    case TweenBase.TweenDirection.Forward:
                        t.ResetAndPlay(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Has the selected tween stop where its current is when its called.
        /// </summary>
        public void Stop()
        {
            TweenBase[] selectedTweens = GetSelectedTweens();

            foreach (TweenBase t in selectedTweens)
            {
                t.NormalizedTime = (direction == TweenBase.TweenDirection.Reverse) ? 1 : 0;
                t.enabled = false;
            }
        }

        /// <summary>
        /// Return the tweens that where selected to run.
        /// </summary>
        /// <returns>Array of tweens those that where selected.</returns>
        public TweenBase[] GetSelectedTweens()
        {
            // are there any values assigned before use gameobject its atteached to
            GameObject tweenToPlay = (target != null) ? target : gameObject;
            Predicate<TweenBase> tweenInGroup;

            if (useGroup)
            {
                tweenInGroup = (t => t.group == group);
            }
            else
            {
                tweenInGroup = (t => true);
            }

            // use children or use just single tween and return either tween array or just one
            return (includeChildren) ? tweenToPlay.GetComponentsInChildren<TweenBase>(t => tweenInGroup(t)) : tweenToPlay.GetComponents<TweenBase>(t => tweenInGroup(t));
        }
    }
}
