// Stand-in for Unity's Rigidbody: keeps the values set on it; the stand-in simulates no physics.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 velocity { get; set; }
    }
}
