// Stand-in for Unity's CollisionDetectionMode: how a rigid body's collisions are found.
namespace UnityEngine
{
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }
}
