/*
 * Each time the animator enters the state this behaviour is attached to, it resets an int
 * parameter to 0. Then, with probability subStateProbability, it sets the parameter to a random
 * value from 1 to subStateCount. Transitions can read that value to choose a substate.
 */
using UnityEngine;

namespace Character
{
    public class SubStateRandomiser : StateMachineBehaviour
    {
        [SerializeField, Tooltip("The chance on each loop of the main state that a substate will be triggered.")]
        [Range(0f, 1f)]
        private float subStateProbability = 0.3f;
        [SerializeField, Tooltip("How many substates the randomiser has, corresponding to how many int values can be sent from it.")]
        private int subStateCount;
        [SerializeField, Tooltip("This string must match an int-parameter in the AnimatorController, that will be used to randomise substate transitions.")]
        private string subStateString = "IdleSubState";
        private int subStateHash;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The hash is computed on first entry and cached, with 0 serving as the
            // not-yet-computed marker.
            if (this.subStateHash == 0)
            {
                this.subStateHash = Animator.StringToHash(subStateString);
            }

            animator.SetInteger(this.subStateHash, 0);
            if (UnityEngine.Random.value < this.subStateProbability)
            {
                // The integer overload of Random.Range excludes its maximum, so adding 1 gives
                // 1..subStateCount. For example, a count of 3 yields 1, 2 or 3.
                int randomSubState = UnityEngine.Random.Range(1, this.subStateCount + 1);
                animator.SetInteger(this.subStateHash, randomSubState);
            }
        }
    } // SubStateRandomiser
} // Character namespace
