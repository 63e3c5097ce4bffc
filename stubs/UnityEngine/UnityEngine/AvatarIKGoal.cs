// Stand-in for Unity's AvatarIKGoal: the hands and feet that inverse kinematics can place.
namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot,
        RightFoot,
        LeftHand,
        RightHand
    }
}
