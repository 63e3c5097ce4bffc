using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Utils.Unity;
using Utils.Unity.ScreenDistribution;
using Xunit;

[Collection("Engine")]
public class UnityUtilsTests
{
    public UnityUtilsTests()
    {
        Engine.Reset();
        Engine.Start();
    }

    [Fact]
    public void WorkerStartsAtLoadAndRunsJobsQueuedFromOtherThreads()
    {
        Assert.NotNull(GameObject.Find("__UNITY_WORKER__"));
        int mainThread = Environment.CurrentManagedThreadId, ranOn = 0;
        var other = new Thread(() => MainThreadScheduler.Schedule(() => ranOn = Environment.CurrentManagedThreadId));
        other.Start();
        other.Join();
        Assert.Equal(0, ranOn);

        Engine.Frame();
        Assert.Equal(mainThread, ranOn);
    }

    [Fact]
    public void TimedTasksRunOnceOrEachIntervalUntilAbortedOrUnscheduled()
    {
        int once = 0, aborting = 0, runs = 0, others = TimedTasks.TaskCount; // the app's own, as the statistics' synchronisation
        TimedTasks.Schedule(() => once++, false, 2 * Engine.FrameTime);
        TimedTasks.Schedule(() => { if (++aborting == 3) throw new AbortTimedTaskException(); }, true, Engine.FrameTime);
        TimedTasks.Task task = TimedTasks.Schedule(() => runs++, true, 2 * Engine.FrameTime);
        var counts = new List<(int, int, int)>();
        for (int i = 0; i < 6; i++)
        {
            Engine.Frame();
            counts.Add((once, aborting, runs));
        }
        Assert.Equal(new[] { (0, 1, 0), (1, 2, 1), (1, 3, 1), (1, 3, 2), (1, 3, 2), (1, 3, 3) }, counts);
        Assert.Equal(others + 1, TimedTasks.TaskCount);

        TimedTasks.Unschedule(task);
        Engine.RunFrames(4);
        Assert.Equal(3, runs);
        Assert.Equal(others, TimedTasks.TaskCount);
    }

    [Fact]
    public void AppEventsReportFocusPauseAndQuit()
    {
        var seen = new List<string>();
        Action<bool> focus = f => seen.Add("focus " + f), pause = p => seen.Add("pause " + p);
        Action quit = () => seen.Add("quit");
        AppEvents.ApplicationFocus += focus;
        AppEvents.ApplicationPause += pause;
        AppEvents.ApplicationQuit += quit;
        try
        {
            Engine.SetFocus(false);
            Engine.Quit();
        }
        finally
        {
            AppEvents.ApplicationFocus -= focus;
            AppEvents.ApplicationPause -= pause;
            AppEvents.ApplicationQuit -= quit;
        }
        Assert.Equal(new[] { "focus False", "pause True", "quit" }, seen);
    }

    [Fact]
    public void ScreenDistributionSpacesTransformsAndCollidersEvenly()
    {
        var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        camera.tag = "MainCamera";

        var transforms = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            transforms[i] = new GameObject("Item").transform;
            transforms[i].position = new Vector3(0.1f * i, 1f, 10f);
        }
        ScreenDistribution.DistributeEvenlyOnScreen(transforms, camera);
        for (int i = 0; i < 3; i++)
        {
            Vector3 p = camera.WorldToViewportPoint(transforms[i].position);
            Assert.Equal(0.25f * (i + 1), p.x, 4);
            Assert.Equal(camera.WorldToViewportPoint(new Vector3(0f, 1f, 10f)).y, p.y, 4);
        }

        float[] widths = { 1f, 2f, 1f };
        var colliders = new Collider[3];
        for (int i = 0; i < 3; i++)
        {
            var box = new GameObject("Box").AddComponent<BoxCollider>();
            box.center = new Vector3(0.5f, 0f, 0f);
            box.size = new Vector3(widths[i], 1f, 0f);
            box.transform.position = new Vector3(i, 0f, 10f);
            colliders[i] = box;
        }
        ScreenDistribution.DistributeEvenlyOnScreen(colliders);
        float left = 0f;
        var gaps = new List<float>();
        foreach (Collider c in colliders)
        {
            gaps.Add(camera.WorldToViewportPoint(c.bounds.center - c.bounds.extents).x - left);
            left = camera.WorldToViewportPoint(c.bounds.center + c.bounds.extents).x;
        }
        gaps.Add(1f - left);
        Assert.All(gaps, gap => Assert.Equal(gaps[0], gap, 4));
    }
}
