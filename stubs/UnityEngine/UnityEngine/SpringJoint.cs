// Stand-in for Unity's SpringJoint: keeps its spring settings and the body it pulls; nothing is simulated.
namespace UnityEngine
{
    public class SpringJoint : Component
    {
        public Vector3 anchor { get; set; }
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float maxDistance { get; set; }
        public Rigidbody connectedBody { get; set; }
    }
}
