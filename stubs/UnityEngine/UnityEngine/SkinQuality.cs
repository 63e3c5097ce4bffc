// Stand-in for Unity's SkinQuality: how many bones may skin each vertex.
namespace UnityEngine
{
    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }
}
