using UnityEngine;

namespace Character
{
    /// <summary>
    /// As simple example of how a StateMachineBehaviour might help on setting up an agent behaviour.
    /// In this case, it will randomise the animation speed of a character idle state.
    /// </summary>
    public class StateRandomiser : StateMachineBehaviour
    {
        [Tooltip("Base speed used for the state, with a random value added between 0 and 1. Default: 0.75.")]
        [SerializeField]
        private float baseSpeed = 0.75f;                    // Minimum speed assign.

        private float startingSpeed;                        // Cached speed on state enter.
        private bool randomised;                            // If the state has been randomised or not.

        /// <summary>
        /// Called when the state is entered.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Perform this only on the first frame of a state.
            if (!randomised)
            {
                this.startingSpeed = animator.speed;            // Cached speed.
                animator.Play(stateInfo.shortNameHash, layerIndex, Random.value);   // Randomises the starting transition point.
                animator.speed = this.baseSpeed + Random.value; // Sets the new speed.
                this.randomised = true;                         // Mark the state as done.
            }
        }

        /// <summary>
        /// Called on each update of the state.
        /// Simply comes back to the 'unrandomised' state when updating, because we wait for a new randomisation on
        /// state enter.
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            randomised = false;
        }

        /// <summary>
        /// Called when the state is exited.
        /// Simply resets the speed.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = this.startingSpeed;
        }
    }
}
