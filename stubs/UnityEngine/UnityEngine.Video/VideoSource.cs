// Stand-in for Unity's VideoSource: where a VideoPlayer takes its content from.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }
}
