/*
 * Animator state behaviour that, on entering its state, tells the CharacterAnimation on the same
 * GameObject whether this state counts as idle. This gates its blink and secondary-idle timers.
 */
using UnityEngine;

namespace QuickClips
{
    public class CharacterAnimationState : StateMachineBehaviour
    {
        [SerializeField] private bool isIdleState;

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            CharacterAnimation controller = animator.GetComponent<CharacterAnimation>();
            
            if(controller != null) controller.IsIdle = isIdleState;
            
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }
    }
}
