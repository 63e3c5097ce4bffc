// Stand-in for Unity's UserAuthorization: what the app asks the user to allow.
namespace UnityEngine
{
    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }
}
