// The host's part: what Unity does with the boot scene. It creates the app's start object, AppSystem, with the
// camera and event system objects its fields point at, runs the engine stand-in's frames and prints the log.
using System;
using System.Reflection;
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

        Engine.RunFrames(frames);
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
