// The host's part: what Unity does with the boot scene. It creates the app's start object, AppSystem, with the
// camera and event system objects its fields point at, and the objects the boot scene holds beside it, runs the engine
// stand-in's frames in real time and prints the log.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 120;

        var camera = new GameObject("App System Camera", typeof(Camera));
        camera.tag = "MainCamera";
        var eventSystem = new GameObject("App System EventSystem", typeof(EventSystem));

        var appObject = new GameObject("App System");
        appObject.SetActive(false);
        var app = appObject.AddComponent<AppSystem.AppSystem>();
        SetField(app, "appMainCamera", camera);
        SetField(app, "appEventSystem", eventSystem);
        appObject.SetActive(true);

        // The boot scene's objects that never unload: the backend start with its configuration asset, content
        // playback, the progression loader, the backend's callbacks, the cache settings and the loading screens.
        var backend = new GameObject("Backend");
        backend.SetActive(false);
        var configuration = ScriptableObject.CreateInstance<LearningLibrary.BackendRuntimeConfiguration>();
        configuration.ConfigurationAsset = Resources.Load<TextAsset>("Backend/Development");
        SetField(backend.AddComponent<LearningLibrary.BackendInitialization>(), "runtimeConfiguration", configuration);
        backend.AddComponent<BackendAPI.BackendCallbacksInvoker>();
        backend.SetActive(true);
        new GameObject("Content Playback", typeof(LearningLibrary.ContentPlayback), typeof(LearningLibrary.ProgressionLoader), typeof(LearningLibrary.StorageSettingsInitialization));
        var loadingScreens = new GameObject("System Loading Screen");
        loadingScreens.SetActive(false);
        var loading = loadingScreens.AddComponent<LearningLibrary.SystemLoadingScreen>();
        SetField(loading, "loadingScreen", new GameObject("Loading Screen"));
        SetField(loading, "overlayLoadingScreen", new GameObject("Overlay Loading Screen"));
        loadingScreens.SetActive(true);

        // The splash scene's intro video: no intro video is shipped, so its player has no clip.
        var intro = new GameObject("Intro Video");
        intro.SetActive(false);
        SetField(intro.AddComponent<LearningLibrary.IntroVideo>(), "videoPlayer", intro.AddComponent<VideoPlayer>());
        intro.SetActive(true);

        // Frames at the engine's pace, so that the backend's answers come in between them as on a device.
        var clock = Stopwatch.StartNew();
        for (int i = 1; i <= frames; i++)
        {
            Engine.Frame();
            int ahead = (int)(i * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        Engine.Quit();

        int state = AppSystem.AppSystem.Application.States.PeekTopState();
        Console.WriteLine("AppSystem state after {0} frames: {1}", frames, AppSystem.AppSystem.Application.States.UserStates.GetStateName(state));
        return 0;
    }

    // The boot scene holds these references as serialized fields; the scene loader sets them before Awake.
    static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
