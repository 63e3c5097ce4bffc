namespace Movement.Components
{
    using UnityEngine;

    /// <summary>
    /// A movement animator.
    /// </summary>
    [AddComponentMenu("Movement/Movement Animator")]
    public class MovementAnimator : MonoBehaviour
    {
        /// <summary>
        /// The animator to operate on. Optional, if not set it will attempt to find in children.
        /// </summary>
        [Tooltip("The animator to operate on. Optional, if not set it will attempt to find in children.")]
        [SerializeField]
        private Animator animator = null;

        /// <summary>
        /// The ground mover. Optional, if not set it will attempt to find on the same object.
        /// </summary>
        [Tooltip("The ground mover. Optional, if not set it will attempt to find on the same object.")]
        [SerializeField]
        private GroundMover groundMover = null;

        /// <summary>
        /// If the ground mover is recollected each time the parent changes for this object.
        /// </summary>
        [Tooltip("If the ground mover is recollected each time the parent changes for this object.")]
        [SerializeField]
        private bool recollectGroundMover = true;

        /// <summary>
        /// If running is allowed.
        /// </summary>
        [Tooltip("If running is allowed.")]
        [SerializeField]
        private bool allowRun = true;

        /// <summary>
        /// The minimum walk speed. No movement animation will be performed under this speed.
        /// </summary>
        [Tooltip("The minimum walk speed. No movement animation will be performed under this speed.")]
        [SerializeField]
        private float minWalkSpeed = 0.1f;

        /// <summary>
        /// The minimum run speed. Speed below will trigger walking and speed above will trigger running.
        /// </summary>
        [Tooltip("The minimum run speed. Speed below will trigger walking and speed above will trigger running.")]
        [SerializeField]
        private float minRunSpeed = 2.0f;

        /// <summary>
        /// This time (in seconds) specify how long the unit must keep a certain speed (walk or running) to switch over. Protects against fast switching.
        /// </summary>
        [Tooltip("This time (in seconds) specify how long the unit must keep a certain speed (walk or running) to switch over. Protects against fast switching.")]
        [SerializeField]
        private float safeTime = 0.6f;

        /// <summary>
        /// The bool parameter for walking in the animation controller.
        /// </summary>
        [Tooltip("The bool parameter for walking in the animation controller.")]
        [SerializeField]
        private string walkBoolParameter = "IsWalking";

        /// <summary>
        /// The bool parameter for running in the animation controller.
        /// </summary>
        [Tooltip("The bool parameter for running in the animation controller.")]
        [SerializeField]
        private string runBoolParameter = "IsRunning";

        /// <summary>
        /// The base speed for the walk animation. The speed that the unit will move in when no animation speed scaling is required.
        /// </summary>
        [Tooltip("The base speed for the walk animation. The speed that the unit will move in when no animation speed scaling is required.")]
        [SerializeField]
        private float walkBaseSpeed = 1.0f;

        /// <summary>
        /// The base speed for the run animation. The speed that the unit will move in when no animation speed scaling is required.
        /// </summary>
        [Tooltip("The base speed for the run animation. The speed that the unit will move in when no animation speed scaling is required.")]
        [SerializeField]
        private float runBaseSpeed = 3.0f;

        /// <summary>
        /// Use if the animator is set up with a single node for moving containing a blendtree for walking and running animations.
        /// </summary>
        [Tooltip("Use if the animator is set up with a single node for moving containing a blendtree for walking and running animations.")]
        [SerializeField]
        private bool useBlending = false;

        /// <summary>
        /// The float parameter for blending in the animation controller.
        /// </summary>
        [Tooltip("The float parameter for blending in the animation controller.")]
        [SerializeField]
        private string blendFloatParameter = "WalkRunBlend";

        /// <summary>
        /// The time blending between walk and run takes.
        /// </summary>
        [Tooltip("The time blending between walk and run takes.")]
        [SerializeField]
        private float blendTime = 1.0f;

        /// <summary>
        /// Maximum animation speed allowed.
        /// </summary>
        [Tooltip("Maximum animation speed allowed.")]
        [SerializeField]
        private float maxAnimationSpeed = 2.5f;

        private float blendValue = 0.0f;
        private bool isBlending = false;

        private bool wasWalking = false;
        private bool wasRunning = false;
        private float speedKeptTimer = 0.0f;

        /// <summary>
        /// This starts at the world origin until the first LateUpdate stores a real position.
        /// </summary>
        private Vector3 lastPosition = Vector3.zero;

        private Transform lastParent = null;

        private void Start()
        {
            // Attempt to setup automatically
            if (this.animator == null)
            {
                // This search includes this object itself before its children.
                this.animator = this.GetComponentInChildren<Animator>();
            }

            if (this.groundMover == null)
            {
                this.groundMover = this.GetComponentInParent<GroundMover>();
            }

            // This is the baseline for the parent-change check in LateUpdate, so the first frame
            // does not trigger a needless lookup.
            this.lastParent = this.transform.parent;
        }

        /// <summary>
        /// LateUpdate runs after all Update calls, so movement applied by other scripts this frame
        /// is already in the transform position.
        /// </summary>
        private void LateUpdate()
        {
            // Without an Animator nothing is driven. lastPosition is also left untouched.
            if (this.animator == null)
            {
                return;
            }

            if (this.recollectGroundMover)
            {
                Transform parent = this.transform.parent;
                // A reparent can move this object under a different GroundMover, so the cached one
                // is looked up again only when the parent reference changes.
                if (this.lastParent != parent)
                {
                    this.lastParent = parent;
                    // GetComponentInParent also checks this object itself. With no parent left,
                    // only this object is searched.
                    this.groundMover = this.GetComponentInParent<GroundMover>();
                }
            }

            float deltaTime = Time.deltaTime;

            // Use distance
            Vector3 midPoint = this.transform.position - this.lastPosition;

            // Stored every frame, even when airborne, so the next frame measures only that frame's
            // movement and not everything since the last grounded frame.
            this.lastPosition = this.transform.position;

            float midPointMagnitude = midPoint.magnitude;
            if (midPointMagnitude > 0.0f)
            {
                midPoint /= midPointMagnitude;
            }

            // Speed in units per second from this frame's displacement. For example, moving 0.05
            // in a 0.02 s frame gives 2.5, which is at or above minRunSpeed (2.0), so the run path
            // applies.
            float spd = midPointMagnitude / deltaTime;

            // Start animations
            if (this.groundMover != null && this.groundMover.IsOnGround)
            {
                if (this.useBlending)
                {
                    if (spd >= this.minWalkSpeed)
                    {
                        // In blending mode the walk bool stays on for both walking and running.
                        // Running is expressed only through the blend float, and the run bool is
                        // never set here.
                        this.animator.SetBool(this.walkBoolParameter, true);
                        this.wasWalking = true;

                        if (spd >= this.minRunSpeed)
                        {
                            // A blend toward run starts only when not already fully at 1.0.
                            // isBlending keeps it going across frames until it completes.
                            if (this.blendValue < 1.0f && !this.isBlending)
                            {
                                this.isBlending = true;
                            }

                            if (this.isBlending)
                            {
                                if (this.blendValue >= 1.0f)
                                {
                                    this.isBlending = false;
                                    this.blendValue = 1.0f;
                                }
                                else
                                {
                                    // With blendTime 1.0 at 60 fps this adds about 0.0167 per
                                    // frame, so a full blend takes about 60 frames. The value can
                                    // pass 1.0 by up to one step; the next frame snaps it to 1.0
                                    // and ends the blend.
                                    this.blendValue += Time.deltaTime * (1.0f / this.blendTime);

                                    // Mathf.Lerp clamps its t to 0..1, so an overshoot here never
                                    // reaches the animator parameter.
                                    this.animator.SetFloat(this.blendFloatParameter, Mathf.Lerp(0.0f, 1.0f, this.blendValue));
                                }
                            }

                            // Set run speed
                            this.animator.speed = Mathf.Clamp(spd / this.runBaseSpeed, 0.0f, this.maxAnimationSpeed);
                        }
                        else if (spd < this.minRunSpeed)
                        {
                            // This is the reverse blend toward walk. It starts only if some run
                            // blend remains.
                            if (this.blendValue > 0.0f && !this.isBlending)
                            {
                                this.isBlending = true;
                            }

                            if (this.isBlending)
                            {
                                if (this.blendValue <= 0.0f)
                                {
                                    this.isBlending = false;
                                    this.blendValue = 0.0f;
                                }
                                else
                                {
                                    this.blendValue -= Time.deltaTime * (1.0f / this.blendTime);

                                    this.animator.SetFloat(this.blendFloatParameter, Mathf.Lerp(0.0f, 1.0f, this.blendValue));
                                }
                            }

                            // Set walk speed
                            this.animator.speed = Mathf.Clamp(spd / this.walkBaseSpeed, 0.0f, this.maxAnimationSpeed);
                        }
                    }
                    else
                    {
                        // Only got run at the end
                        if (this.blendValue > 0.0f)
                        {
                            // This decays even when isBlending is false and is not floored at
                            // zero. The sent value stays in 0..1 because Mathf.Lerp clamps.
                            this.blendValue -= Time.deltaTime * (1.0f / this.blendTime);

                            this.animator.SetFloat(this.blendFloatParameter, Mathf.Lerp(0.0f, 1.0f, this.blendValue));
                        }

                        this.animator.SetBool(this.walkBoolParameter, false);
                        this.animator.speed = 1.0f;
                    }
                }
                else
                {
                    if (spd >= this.minWalkSpeed)
                    {
                        if (this.allowRun)
                        {
                            if (this.wasWalking)
                            {
                                if (spd >= this.minRunSpeed)
                                {
                                    // This is hysteresis. The timer grows only while speed stays
                                    // at or above minRunSpeed, and the else branch resets it. The
                                    // speed must hold for more than safeTime without a break. With
                                    // 0.6 s at 60 fps that is about 37 frames.
                                    this.speedKeptTimer += deltaTime;
                                    if (this.speedKeptTimer > this.safeTime)
                                    {
                                        // Switch to running
                                        this.wasRunning = true;
                                        this.wasWalking = false;
                                        this.speedKeptTimer = 0.0f;

                                        // On the switch frame the speed is reset to 1, and run
                                        // speed scaling resumes on the next frame.
                                        this.animator.speed = 1.0f;
                                        this.animator.SetBool(this.runBoolParameter, true);
                                        this.animator.SetBool(this.walkBoolParameter, false);
                                    }
                                }
                                else
                                {
                                    this.speedKeptTimer = 0.0f;

                                    // Set walk speed
                                    this.animator.speed = spd / this.walkBaseSpeed;
                                }
                            }
                            else if (this.wasRunning)
                            {
                                // Mirrors the walk-to-run case. Speed must stay below minRunSpeed
                                // for more than safeTime before switching back.
                                if (spd < this.minRunSpeed)
                                {
                                    // Switch to walk?
                                    this.speedKeptTimer += deltaTime;
                                    if (this.speedKeptTimer > this.safeTime)
                                    {
                                        // Switch to walking
                                        this.wasRunning = false;
                                        this.wasWalking = true;
                                        this.speedKeptTimer = 0.0f;

                                        this.animator.speed = 1.0f;
                                        this.animator.SetBool(this.runBoolParameter, false);
                                        this.animator.SetBool(this.walkBoolParameter, true);
                                    }
                                }
                                else
                                {
                                    this.speedKeptTimer = 0.0f;

                                    // Set run speed
                                    this.animator.speed = spd / this.runBaseSpeed;
                                }
                            }
                            else
                            {
                                // Reset counter
                                this.speedKeptTimer = 0.0f;

                                // Not walking or running
                                if (spd >= this.minRunSpeed)
                                {
                                    // Start running
                                    this.wasRunning = true;
                                    // From idle there is no safe time. A first frame at run speed
                                    // goes straight to running.
                                    this.animator.SetBool(this.runBoolParameter, true);
                                }
                                else
                                {
                                    // Start walking (normally not the case)
                                    this.wasWalking = true;
                                    this.animator.SetBool(this.walkBoolParameter, true);
                                }
                            }
                        }
                        else
                        {
                            // With running disabled, every speed at or above minWalkSpeed drives
                            // the walk animation, and only its playback speed changes.
                            if (!this.wasWalking)
                            {
                                this.wasWalking = true;
                                this.animator.SetBool(this.walkBoolParameter, true);
                            }

                            // Set walk speed
                            this.animator.speed = spd / this.walkBaseSpeed;
                        }
                    }
                    else
                    {
                        // The speed and bools are reset only on the transition out of walking or
                        // running, so the animator is not written every idle frame.
                        if (this.wasWalking || this.wasRunning)
                        {
                            // Reset animation speed
                            this.animator.speed = 1.0f;
                        }

                        if (this.wasWalking)
                        {
                            this.wasWalking = false;
                            this.animator.SetBool(this.walkBoolParameter, false);
                        }

                        if (this.wasRunning)
                        {
                            this.wasRunning = false;
                            this.animator.SetBool(this.runBoolParameter, false);
                        }
                    }
                }
            }
            else
            {
                // Not grounded

                if (this.wasWalking || this.wasRunning)
                {
                    // Reset animation speed
                    this.animator.speed = 1.0f;
                }

                if (this.wasWalking)
                {
                    this.wasWalking = false;
                    this.animator.SetBool(this.walkBoolParameter, false);
                }

                if (this.wasRunning)
                {
                    this.wasRunning = false;
                    this.animator.SetBool(this.runBoolParameter, false);
                }
            }
        }

        /// <summary>
        /// Updates the position of this movement animator. Helpful when teleporting.
        /// </summary>
        /// <param name="position">The position to update with.</param>
        public void UpdatePosition(Vector3 position)
        {
            // Call this after moving the object by a teleport so the jump is not read as one frame
            // of very high speed.
            this.lastPosition = position;
        }
    }
}
