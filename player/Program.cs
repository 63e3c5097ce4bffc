// The host's part: what Unity does with the boot scene. It creates the app's start object, AppSystem, with the
// camera and event system objects its fields point at, and the objects the boot scene holds beside it, runs the engine
// stand-in's frames in real time and prints the log.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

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

        BootScene.Create(Resources.Load<TextAsset>("Backend/Development"));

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
    internal static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
