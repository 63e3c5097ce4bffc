// Stand-in for Unity's Rigidbody2D: keeps its settings; nothing is simulated, so a force added moves nothing.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;

        public void AddForce(Vector2 force) { }
    }
}
