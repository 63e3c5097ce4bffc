using UnityEngine;

namespace Character
{
    /// <summary>
    /// This is a generic component that can be driven to apply noise to bones.
    /// It can either be in position or rotation.
    /// It is driven by an external component, usually LipNoise.
    /// </summary>
    public class NoiseTarget : MonoBehaviour
    {
        [SerializeField, Tooltip("The type of noise that will be applied: rotation, position, or combined (rotation and position at the same time).")]
        private NoiseType noiseType;                                                    // Current type of noise.
        [SerializeField, Tooltip("In case of rotation noise, this defines the axis of rotation.")]
        private Vector3 rotationAxis = Vector3.zero;                                    // Associated axis of rotation (0 to disable).
        [SerializeField, Tooltip("In case of position noise, this defines the axis for positional noise.")]
        private Vector3 positionAxis = Vector3.zero;                                    // Acossiated axis of positional noise (0 to disable).
        [SerializeField, Tooltip("Maximum rotation angle.")]
        private float maxAngle;                                                         // Maximum angle of rotation.
        [SerializeField, Tooltip("Minimum rotation angle.")]
        private float minAngle;                                                         // Minimum angle of rotation.
        [SerializeField, Tooltip("Minimum position noise to apply.")]
        private float minNoise;                                                         // Minimum position noise to apply.
        [SerializeField, Tooltip("Maximum position noise to apply.")]
        private float maxNoise;                                                         // Maximum position noise to apply.

        private Vector3 originalPosition;                                               // Cached original local position.
        private Quaternion originalRotation;                                            // Cached original local rotation.
        private float noise;                                                            // Current noise value.
        private float time;                                                             // Timer for lerping back to the original transform.

        public NoiseType NoiseType
        {
            get { return noiseType; }
        }

        // Set cached values.
        private void Awake()
        {
            originalPosition = transform.localPosition;
            originalRotation = transform.localRotation;
        }

        /// <summary>
        /// Sets transform accordingly to settings.
        /// </summary>
        public void DoUpdate()
        {
            if (time > 0)
            {
                time -= Time.deltaTime;
                if (noiseType != NoiseType.Position) transform.localRotation = Quaternion.Lerp(transform.localRotation, originalRotation, 1 - time);
                if (noiseType != NoiseType.Rotation) transform.localPosition = Vector3.Lerp(transform.localPosition, originalPosition, 1 - time);
            }
        }

        /// <summary>
        /// Applies a position noise according to a given loudness.
        /// </summary>
        public void ApplyPositionNoise(float loudness)
        {
            float velocity = 0;                                                         // Usefull for smoothdamping.
            noise = Mathf.SmoothDamp(noise, loudness, ref velocity, Mathf.PI * Time.deltaTime);                               // Sets the current normalized noise value.
            transform.localPosition = originalPosition + positionAxis * Mathf.Lerp(minNoise, maxNoise, noise);     // Set the final transform.
        }

        /// <summary>
        /// Applies a rotation noise according to a given loudness.
        /// </summary>
        public void ApplyRotationNoise(float loudness)
        {
            float velocity = 0;                                                         // Usefull for smoothdamping.
            noise = Mathf.SmoothDampAngle(noise, loudness, ref velocity, Mathf.PI * Time.deltaTime);                          // Sets the current normalized noise value.
            transform.localRotation = originalRotation * Quaternion.AngleAxis(Mathf.Lerp(minAngle, maxAngle, noise), rotationAxis);    // Set the final transform.
        }

        /// <summary>
        /// Resets the timer.
        /// </summary>
        public void Reset()
        {
            if (time <= 0)
                time = 1;
        }
    }
}
