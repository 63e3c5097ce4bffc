/*
 * Switches between the main and listen menus by setting each Animator's "Visible" bool, and
 * toggles an animation debug view through the main menu Animator.
 */
using UnityEngine;

namespace QuickClips
{
    public class UIControl : MonoBehaviour
    {
        [SerializeField]
        private Animator mainMenuAnimator;
        [SerializeField]
        private Animator listenMenuAnimator;

        public void ShowListenMenu()
        {
            mainMenuAnimator.SetBool("Visible", false);
            listenMenuAnimator.SetBool("Visible", true);
        }

        public void ShowMainMenu()
        {
            mainMenuAnimator.SetBool("Visible", true);
            listenMenuAnimator.SetBool("Visible", false);
        }

        /// <summary>
        /// Showing the debug view also makes the main menu visible; hiding it leaves the main menu
        /// as it is.
        /// </summary>
        public void ShowAnimationDebug()
        {
            mainMenuAnimator.SetBool("Visible", true);
            mainMenuAnimator.SetBool("AnimationDebugVisible", true);
        }

        public void HideAnimationDebug()
        {
            mainMenuAnimator.SetBool("AnimationDebugVisible", false);
        }
    }
}
