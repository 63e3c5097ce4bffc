using UnityEngine;

namespace Movement.Components
{
    /// <summary>
    /// Keeps its object on the ground. Every frame it casts a ray down from a step height above the object onto the ground layers:
    /// the object falls onto the ground it finds, or steps up onto it. On landing the object bounces back up with its bouncyness.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Movement/Ground Mover")]
    public class GroundMover : MonoBehaviour
    {
        private const float MinBounceSpeed = 0.5f;

        [Tooltip("If the object is kept on the ground.")]
        [SerializeField]
        private bool isActive = true;

        [Tooltip("The layers that are ground.")]
        [SerializeField]
        private LayerMask groundLayers = Physics.DefaultRaycastLayers;

        [Tooltip("The part of its falling speed the object bounces back up with when it lands. 0 lands without a bounce.")]
        [SerializeField]
        [Range(0f, 1f)]
        private float bouncyness = 0f;

        [Tooltip("How high above the object ground is still stepped up onto.")]
        [SerializeField]
        private float stepHeight = 0.5f;

        [Tooltip("The gravity the object falls with.")]
        [SerializeField]
        private float gravity = 9.81f;

        private bool isOnGround = false;
        private float fallSpeed = 0f;

        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                fallSpeed = 0f;
                if (!isActive) isOnGround = false;
            }
        }

        public bool IsOnGround => isOnGround;

        public float Bouncyness
        {
            get => bouncyness;
            set => bouncyness = Mathf.Clamp01(value);
        }

        public LayerMask GroundLayers
        {
            get => groundLayers;
            set => groundLayers = value;
        }

        /// <summary>
        /// Moves the object to the position at once, onto the ground below it if there is any.
        /// </summary>
        public void Warp(Vector3 position)
        {
            fallSpeed = 0f;
            isOnGround = false;
            if (isActive && FindGround(position, out float groundHeight) && position.y >= groundHeight - stepHeight)
            {
                position.y = groundHeight;
                isOnGround = true;
            }

            transform.position = position;
        }

        private bool FindGround(Vector3 position, out float groundHeight)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(position + Vector3.up * stepHeight, Vector3.down), out hit, Mathf.Infinity, groundLayers))
            {
                groundHeight = hit.point.y;
                return true;
            }

            groundHeight = 0f;
            return false;
        }

        private void LateUpdate()
        {
            if (!isActive)
            {
                return;
            }

            float dt = Time.deltaTime;
            Vector3 position = transform.position;
            bool groundFound = FindGround(position, out float groundHeight);

            fallSpeed += gravity * dt;
            position.y -= fallSpeed * dt;

            if (groundFound && position.y <= groundHeight)
            {
                // Landed: bounce back up with a part of the falling speed, or stay on the ground.
                position.y = groundHeight;
                fallSpeed = -fallSpeed * bouncyness;
                if (-fallSpeed < MinBounceSpeed) fallSpeed = 0f;
                isOnGround = fallSpeed == 0f;
            }
            else
            {
                isOnGround = false;
            }

            transform.position = position;
        }
    }
}
