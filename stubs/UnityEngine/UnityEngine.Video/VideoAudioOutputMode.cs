// Stand-in for Unity's VideoAudioOutputMode: where a VideoPlayer sends its audio (the stand-in plays none).
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }
}
