/*
 * Each test resets and starts the static engine, so the worker object exists before any test body
 * runs. Jobs scheduled from another thread wait for the next Engine.Frame and then run on the
 * test's thread. Timed tasks are checked frame by frame against intervals counted in
 * Engine.FrameTime. Focus, pause and quit handlers are checked in the order they are raised.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Utils.Unity;
using Xunit;

/// <summary>
/// The "Engine" collection stops xUnit from running these tests in parallel with the other classes
/// that drive the same static engine.
/// </summary>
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
        // The other thread has finished, but its job is only queued: it waits for a frame.
        Assert.Equal(0, ranOn);

        Engine.Frame();
        Assert.Equal(mainThread, ranOn);

        int runs = 0;
        Action again = null;
        again = () => { if (++runs < 3) MainThreadScheduler.Schedule(again); }; // a job that schedules itself runs in the next frame
        MainThreadScheduler.Schedule(again);
        Engine.Frame();
        // Only the first call runs in this frame. The copy it schedules waits for the next frame,
        // so runs is 1, not 3.
        Assert.Equal(1, runs);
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
        // Frame by frame: once is due at 2 frame times, so it runs in frame 2 and then stops.
        // aborting runs every frame and is dropped by its throw on the third call. runs is due
        // every 2 frames, so it reaches 1, 2 and 3 in frames 2, 4 and 6.
        Assert.Equal(new[] { (0, 1, 0), (1, 2, 1), (1, 3, 1), (1, 3, 2), (1, 3, 2), (1, 3, 3) }, counts);
        // Of the three tasks added, only the repeating one is still scheduled.
        Assert.Equal(others + 1, TimedTasks.TaskCount);

        TimedTasks.Unschedule(task);
        Engine.RunFrames(4);
        // Four more frames after unscheduling add no run, and the count is back to the app's own
        // tasks.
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
        // Losing focus raises focus False and then pause True, before quit. The handlers are
        // removed in finally so a failure can't leave them on the static events.
        Assert.Equal(new[] { "focus False", "pause True", "quit" }, seen);
    }
}
