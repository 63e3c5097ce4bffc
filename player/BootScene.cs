// The host's part: the objects of the boot scene that live beside AppSystem and never unload, as the scene holds them.
using UnityEngine;
using UnityEngine.Video;

public static class BootScene
{
    /// <summary>
    /// Creates the backend start with its configuration asset (holding the configuration given), content playback,
    /// the progression loader, the backend's callbacks, the cache settings, the loading screens, and the splash
    /// scene's intro video: no intro video is shipped, so its player has no clip.
    /// </summary>
    public static void Create(TextAsset backendConfiguration)
    {
        var backend = new GameObject("Backend");
        backend.SetActive(false);
        var configuration = ScriptableObject.CreateInstance<LearningLibrary.BackendRuntimeConfiguration>();
        configuration.ConfigurationAsset = backendConfiguration;
        Program.SetField(backend.AddComponent<LearningLibrary.BackendInitialization>(), "runtimeConfiguration", configuration);
        backend.AddComponent<BackendAPI.BackendCallbacksInvoker>();
        backend.SetActive(true);

        new GameObject("Content Playback", typeof(LearningLibrary.ContentPlayback), typeof(LearningLibrary.ProgressionLoader), typeof(LearningLibrary.StorageSettingsInitialization));

        var loadingScreens = new GameObject("System Loading Screen");
        loadingScreens.SetActive(false);
        var loading = loadingScreens.AddComponent<LearningLibrary.SystemLoadingScreen>();
        Program.SetField(loading, "loadingScreen", new GameObject("Loading Screen"));
        Program.SetField(loading, "overlayLoadingScreen", new GameObject("Overlay Loading Screen"));
        loadingScreens.SetActive(true);

        var intro = new GameObject("Intro Video");
        intro.SetActive(false);
        Program.SetField(intro.AddComponent<LearningLibrary.IntroVideo>(), "videoPlayer", intro.AddComponent<VideoPlayer>());
        intro.SetActive(true);
    }
}
