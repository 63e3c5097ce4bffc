// Stand-in for Unity's SpringJoint2D: keeps its spring settings and the body it pulls; nothing is simulated.
namespace UnityEngine
{
    public sealed class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public float distance { get; set; } = 1f;
        public float frequency { get; set; } = 1f;
    }
}
