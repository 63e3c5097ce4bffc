// Stand-in for Unity's VideoTimeSource: the clock a VideoPlayer follows; the audio clock runs in real time,
// game time follows Time.deltaTime.
namespace UnityEngine.Video
{
    public enum VideoTimeSource
    {
        AudioDSPTimeSource = 0,
        GameTimeSource = 1
    }
}
