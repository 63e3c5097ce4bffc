// Stand-in for Unity's VideoAspectRatio: how a VideoPlayer would fit its frames to the target (kept only).
namespace UnityEngine.Video
{
    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitVertically = 1,
        FitHorizontally = 2,
        FitInside = 3,
        FitOutside = 4,
        Stretch = 5
    }
}
