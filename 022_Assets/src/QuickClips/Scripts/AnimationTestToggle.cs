/*
 * Shows or hides the animation debug view on a UIControl from one boolean. Start applies the
 * serialized value. Toggle flips it and applies it again, so the first Toggle shows the opposite
 * of the inspector setting.
 */
using UnityEngine;

namespace QuickClips
{
    public class AnimationTestToggle : MonoBehaviour
    {
        [SerializeField] private bool toggleState;
        [SerializeField] private UIControl uiControl;

        private void Start ()
        {
            ApplyState(toggleState);
        }

        private void ApplyState (bool state)
        {
            if (state)
            {
                uiControl.ShowAnimationDebug();
            }
            else
            {
                uiControl.HideAnimationDebug();
            }
        }

        public void Toggle ()
        {
            toggleState = !toggleState;
            ApplyState(toggleState);
        }
    }
}
