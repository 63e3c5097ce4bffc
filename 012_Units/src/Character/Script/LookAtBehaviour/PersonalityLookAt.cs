using UnityEngine;

namespace Character
{
    /// <summary>
    /// This is a specialised LookAt, there are bonus features that depends on a personality.
    /// </summary>
    [RequireComponent(typeof(Personality))]
    public class PersonalityLookAt : LookAt
    {
        private Personality personality;                                        // Attached personality.
        private Vector3 lookVelocity;                                           // Local velocity for position drag.
        private Vector3 lookPosition;                                           // Current drag position. Should be used for LookPosition call.
        private PointOfInterest target;                                         // Current target. Should be used only with call HasNewTarget.
        private float timer;                                                    // Timer for reaction triggering delay.

        private const float lookAtThreshold = 0.01f;

        protected override void Awake()
        {
            personality = GetComponent<Personality>();
            base.Awake();
        }

        /// <summary>
        /// Overrides the Update function to include the personality reaction time.
        /// </summary>
        protected override void Update()
        {
            // previousTarget and newTarget are saved so they can be restored while the reaction
            // delay has not yet run out.
            PointOfInterest prevTarget = this.previousTarget;                   // 'Cache'.
            PointOfInterest previousLastTarget = this.newTarget;                // 'Cache'.

            // Let's get the priority target.
            this.newTarget = POIController.Instance.GetPriorityPOI(transform.position, this);

            if (this.newTarget != null)
            {
                if (!this.newTarget.OverridePersonality)
                {
                    // The timer runs whenever a non-overriding target exists, even when that
                    // target has not changed.
                    this.timer += Time.deltaTime;
                    if (this.timer >= personality.ReactionDelay)
                    {
                        // Reset timer and proceed to regular update.
                        this.timer -= personality.ReactionDelay;

                        this.previousTarget = previousLastTarget;
                        TriggerLookAtResponses();
                    }
                    else
                    {
                        // [TRICKY] Stop any changes.
                        this.previousTarget = prevTarget;
                        // Undoes this frame's choice, so the target switch waits until the delay
                        // has passed.
                        this.newTarget = previousLastTarget;
                    }
                }
            }
            else
            {
                // Even if there's no target, output the response.
                TriggerLookAtResponses();
            }

            // A new target? Reassess the look at responses.
            if (this.HasNewTarget && this.newTarget != null &&
                Vector3.Distance(this.lookPosition, this.newTarget.transform.position) < PersonalityLookAt.lookAtThreshold)
            {
                // Update target, and trigger the responses.
                this.target = this.newTarget;
                TriggerResponse(ResponseType.LookAt);
            }
        }

        private void TriggerLookAtResponses()
        {
            // Give a NewTarget on an actual different target.
            if (!ReferenceEquals(this.previousTarget, this.newTarget))
            {
                if (this.newTarget != null)
                {
                    TriggerResponse(ResponseType.NewTarget);
                }
                else
                {
                    TriggerResponse(ResponseType.LostTarget);
                }
            }
        }

        /// <summary>
        /// Will output either pure position or a position with SmoothDamp, using a personality attributes.
        /// </summary>
        public override Vector3 LookPosition
        {
            get
            {
                // AnimationDrag is the SmoothDamp time; zero snaps straight to the base position.
                // Each read advances the smoothing by Time.deltaTime, so reading twice in a frame
                // moves it twice.
                if (this.personality.AnimationDrag != 0)
                {
                    this.lookPosition = Vector3.SmoothDamp(this.lookPosition, base.LookPosition, ref lookVelocity, 
                        this.personality.AnimationDrag);
                    return this.lookPosition;
                }
                else
                    return this.lookPosition = base.LookPosition;
            }
        }

        /// <summary>
        /// For dynamic use of the look at, returns whether the target has changed.
        /// </summary>
        public bool HasNewTarget
        {
            get
            {
                return this.target != newTarget;
            }
        }
    }
}
