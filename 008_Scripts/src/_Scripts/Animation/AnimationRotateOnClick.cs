/*
 * Spins the object about one local axis when it is clicked, then eases it back to a set angle.
 * Each click adds speed to currentRotation, capped at maxRotationPerSecond, and sets isPlaying.
 * Update then lowers the speed by falloffSpeed per second while turning the transform by it. Once
 * the speed is no longer above returnThreshold, Update instead steps the chosen Euler angle at
 * returnThreshold degrees per second in the click direction. When it lands within one frame's step
 * of returnTargetRotation, it snaps there and clears isPlaying.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelveTro.Animation
{
    [AddComponentMenu("WelveTro/Animation/AnimationRotateOnClick")]
    public class AnimationRotateOnClick : MonoBehaviour, IPointerClickHandler
    {
        public enum RotationAxis
        {
            X,
            Y,
            Z
        }

        [Tooltip("The angle to rotate for each click.")]
        [SerializeField]
        float rotationPerClick = 90.0f;
        [Tooltip("The maximum rotation speed in angles per second.")]
        [SerializeField]
        float maxRotationPerSecond = 360.0f;
        [Tooltip("The rotation falloff speed.")]
        [SerializeField]
        float falloffSpeed = 90.0f;
        [Tooltip("Rotation to returnTargetRotation")]
        [SerializeField]
        private float returnTargetRotation;
        [Tooltip("A reduced angle")]
        [SerializeField]
        float returnThreshold = 45.0f;
        [Tooltip("Axis of rotation.")]
        [SerializeField]
        RotationAxis axis;
        

        /// <summary>
        /// Signed spin speed in degrees per second; in the spin phase its sign is replaced each
        /// frame by the sign of rotationPerClick.
        /// </summary>
        float currentRotation;
        /// <summary>
        /// Set by a click and cleared only when the return phase reaches its target; while false,
        /// Update does nothing.
        /// </summary>
        bool isPlaying;

        public float RotationPerClick
        {
            get { return rotationPerClick; }
            set { rotationPerClick = value; }
        }

        public float MaxRotationPerSecond
        {
            get { return maxRotationPerSecond; }
            set { maxRotationPerSecond = value; }
        }

        public float Falloff
        {
            get { return falloffSpeed; }
            set { falloffSpeed = value; }
        }

        public float ReturnThreshold
        {
            get { return returnThreshold; }
            set { returnThreshold = value; }
        }

        public float ReturnTargetRotation
        {
            get { return returnTargetRotation; }
            set { returnTargetRotation = value; }
        }

        public RotationAxis Axis
        {
            get { return axis; }
            set { axis = value; }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            isPlaying = true;

            // Make sure we don't exceed the maximum rotation per second.
            float speed = Mathf.Abs(currentRotation);
            // Adds one click's worth of speed to the current magnitude. With defaults, one click
            // from rest gives 90, and a click during the return phase, where currentRotation is
            // 45, gives 135; clicks never push the speed past 360.
            speed = Mathf.Clamp(speed + Mathf.Abs(rotationPerClick), 0.0f, maxRotationPerSecond);

            // Mathf.Sign returns 1 for zero, so the first click from rest yields a positive speed;
            // Update then applies the direction of rotationPerClick.
            currentRotation = speed*Mathf.Sign(currentRotation);
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            // Save the current direction of the rotation.
            float direction = Mathf.Sign(rotationPerClick);

            // Clamp the speed as to not exceed the maximum rotation per second.
            float speed = Mathf.Abs(currentRotation);
            // With defaults, a speed of 90 loses 90 per second, so it falls to 45 after about half
            // a second and the return phase takes over.
            speed = Mathf.Clamp(speed - falloffSpeed*Time.deltaTime, 0.0f, maxRotationPerSecond);

            if (speed > returnThreshold)
            {
                currentRotation = speed*direction;

                // Apply the current rotation every frame.
                switch (axis)
                {
                    case RotationAxis.X:
                        // transform.Rotate works in local space by default, so the spin is about
                        // the object's own axis and scales with frame time.
                        transform.Rotate(Vector3.right*currentRotation*Time.deltaTime);
                        break;
                    case RotationAxis.Y:
                        transform.Rotate(Vector3.up*currentRotation*Time.deltaTime);
                        break;
                    case RotationAxis.Z:
                        transform.Rotate(Vector3.forward*currentRotation*Time.deltaTime);
                        break;
                }
            }
            /* return to target */
            else
            {
                /* get current rotation */
                float rotation = 0.0f;
                switch(axis)
                {
                    case RotationAxis.X:
                        // Euler angles read back in the range 0 to 360, which is why the stepped
                        // value is wrapped with Mathf.Repeat before the target check.
                        rotation = transform.localEulerAngles.x;
                        break;
                    case RotationAxis.Y:
                        rotation = transform.localEulerAngles.y;
                        break;
                    case RotationAxis.Z:
                        rotation = transform.localEulerAngles.z;
                        break;
                }

                /* return if not aready on return target */
                if (Mathf.Approximately (returnTargetRotation, rotation) == false)
                {
                    /* set to fixed speed */
                    currentRotation = returnThreshold;

                    // At 60 frames per second with a threshold of 45, each step is 0.75 degrees,
                    // which is also the half-width of the window that ends the return.
                    float delta = returnThreshold * UnityEngine.Time.deltaTime;
                    
                    /* check rotation direction */
                    if (direction > 0f)
                    {
                        /* positive */
                        rotation += delta;
                    }
                    else if (direction < 0f)
                    {
                        /* negative */
                        rotation -= delta;
                    }

                    /* clamp rotation */
                    rotation = Mathf.Repeat(rotation, 360.0f);

                    /* if on return target */
                    if (rotation >= (returnTargetRotation - delta) && rotation <= (returnTargetRotation + delta))
                    {
                        // Snapping to the exact target and clearing isPlaying stops all further
                        // updates until the next click.
                        currentRotation = 0.0f;
                        rotation = returnTargetRotation;
                        isPlaying = false;
                    }
                    
                    /* assign rotation */
                    switch(axis)
                    {
                        case RotationAxis.X:
                            // Only the selected component is replaced; the other two are copied
                            // from the current Euler angles so they stay unchanged.
                            transform.localEulerAngles = new Vector3(rotation, transform.localEulerAngles.y, transform.localEulerAngles.z);
                            break;
                        case RotationAxis.Y:
                            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, rotation, transform.localEulerAngles.z);
                            break;
                        case RotationAxis.Z:
                            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, rotation);
                            break;
                    }

                    
                }
            }
        }
    }
}
