using UnityEngine;

namespace Character
{
    /// <summary>
    /// This is a base for creating reaction system, aka an agent will react to stimulus, especially though IK and animation response.
    /// In this case, the base is a simple look at behaviour, the agent will look around and be drawn when he has an eye on a target.
    /// There are multiple way to proceed. For example a more user reactive scripts would require an update to GetPriorityPoint.
    /// </summary>
    public class LookAt : ResponseBehaviour
    {
        [SerializeField, Tooltip("At lower than this distance, the weights are decreased, to avoid ugly behaviours. Default: 4.")]
        private float distance = 4;                                     // Distance below which the weights are attenuated.
        [SerializeField, Range(0, 1), Tooltip("Default body weight for look at behaviour. Default: 0.5.")]
        private float bodyWeight = 0.5f;                                // Body default weight for look at.
        [SerializeField, Range(0, 1), Tooltip("Default head weight for look at behaviour. Default: 1.")]
        private float headWeight = 1;                                   // Head default weight for look at.
        [SerializeField, Range(0, 1), Tooltip("Default eyes weight for look at behaviour. Default: 1.")]
        private float eyesWeight = 1;                                   // Eyes default weight for look at.
        [SerializeField, Range(0, 1), Tooltip("Default upper body clamping for look at behaviour. Default: 0.25.")]
        private float clampWeight = 0.25f;                              // Clamp default weight for look at.
        protected PointOfInterest newTarget;                            // Current target.
        protected PointOfInterest previousTarget;                       // Target on the previous frame.
        private float weight = 1;                                       // Local weight.

        private Animator animator;                                      // The animator for onAnimatorIK.

        protected override void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Do regular update checks.
        /// </summary>
        protected virtual void Update()
        {
            previousTarget = newTarget;                                 // Cache old target.
            newTarget = POIController.Instance.GetPriorityPOI(transform.position, this);	// Get new target.

            if (!ReferenceEquals(previousTarget, newTarget))            // A new target is here.
            {
                if (newTarget != null)                                  // This is a new target.
                {
                    TriggerResponse(ResponseType.NewTarget);
                }
                else                                                    // No target.
                {
                    TriggerResponse(ResponseType.LostTarget);
                }
            }
        }

        protected virtual void OnAnimatorIK(int layerIndex)
        {
            // Get both state infos.
            var currentStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
            var nextStateInfo = animator.GetNextAnimatorStateInfo(layerIndex);

            // Get a weights on the distance factor.
            float distanceWeight = 1;
            if (distance != 0)
            {
                distanceWeight = Vector3.Distance(animator.rootPosition, LookPosition) / distance;
                distanceWeight = Mathf.Clamp01(distanceWeight);
            }

            // Check if states have been banned  or enabled.
            bool hasNext = ValidStateHash(nextStateInfo.shortNameHash);
            bool hasCurrent = ValidStateHash(currentStateInfo.shortNameHash);

            if (animator.IsInTransition(layerIndex))                // There is a transition in process.
            {
                // Get transition relative datas.
                var transition = animator.GetAnimatorTransitionInfo(layerIndex);

                if (!hasCurrent && hasNext)         // Next state is valid.
                {
                    weight = transition.normalizedTime;
                }

                if (hasCurrent && !hasNext)        // Now state is valid.
                {
                    weight = 1 - transition.normalizedTime;
                }

                if (hasCurrent && hasNext)            // Both are valid.
                {
                    weight = 1;
                }

                if (distanceWeight < 1)       // We're close up, distance factor is used.
                {
                    weight *= distanceWeight;
                }

                // Applies weights.
                animator.SetLookAtWeight(weight, bodyWeight * weight, headWeight * weight, eyesWeight * weight, clampWeight * weight);
                // Set look at target.
                animator.SetLookAtPosition(LookPosition);
            }
            else if (hasCurrent)                                     // State is valid.
            {
                if (weight < 1)
                {
                    weight += Time.deltaTime;
                }
                weight = Mathf.Clamp01(weight);

                if (distanceWeight < 1)                             // We're close up, distance factor is used.
                {
                    animator.SetLookAtWeight(weight, bodyWeight * distanceWeight, headWeight * distanceWeight, eyesWeight * distanceWeight, clampWeight * distanceWeight);
                }
                else
                {
                    // Applies weights.
                    animator.SetLookAtWeight(weight, bodyWeight, headWeight, eyesWeight, clampWeight);
                }
                // Set look at target.
                animator.SetLookAtPosition(LookPosition);
            }
        }

        private void OnDrawGizmos()
        {
            if (newTarget != null)
            {
                Gizmos.DrawWireSphere(LookPosition, 0.5f);
            }
        }

        public virtual Vector3 LookPosition
        {
            get
            {
                if (newTarget == null)
                    return transform.position;
                else
                    return newTarget.transform.position;
            }
        }
    }
}
