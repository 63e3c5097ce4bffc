/*
 * Mirrors the Animator into CharacterAnimation: on entering a state carrying this behaviour, sets
 * IsIdle from the configured flag, pausing or resuming idle blinks and secondary moves.
 */
using UnityEngine;

namespace ApplicationUI
{
    public class CharacterAnimationState : StateMachineBehaviour
    {
        [SerializeField]
        private bool isIdleState = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            CharacterAnimation characterAnimation = animator.GetComponent<CharacterAnimation>();
            if (characterAnimation != null)
            {
                characterAnimation.IsIdle = isIdleState;
            }

            base.OnStateEnter(animator, stateInfo, layerIndex);
        }
    }
}
