/*
 * Boots the app system and checks its state machine, scenes, bundles, event systems and first-play
 * flag through the public API. Each test that needs the running app calls BootToSplash, which
 * resets the engine with Boot.Fresh, builds the app and steps frames until the first state change
 * has finished. RecordingState is registered under state IDs so that the order of the machine's
 * callbacks can be asserted. All tests share the static AppSystem.Application, so they depend on
 * the fresh boot and on tests running one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using AppSystem;
using Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace LearningPlatform.Tests
{
    public class AppSystemTests
    {
        // A user state as 022's states register them on AppSystem.Application.States; it records the calls.
        class RecordingState : IAppState
        {
            /// <summary>
            /// Names of the lifecycle callbacks in the order the state machine calls them; updates
            /// are only counted, so they don't swamp the list.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public int LoadingCalls, Updates;
            public bool CancelStateChange { get; set; }
            /// <summary>
            /// Returns false on the first call and true from the second, so the machine must poll
            /// loading again before entering; the tests expect "loading", "loading", "enter".
            /// </summary>
            public bool OnStateLoading() { Calls.Add("loading"); return ++LoadingCalls > 1; }
            public void OnStateEnter() { Calls.Add("enter"); }
            public void OnStateUpdate() { Updates++; }
            public bool OnStateUnloading() { Calls.Add("unloading"); return true; }
            public void OnStateCancel() { Calls.Add("cancel"); }
            public void OnStateExit() { Calls.Add("exit"); }
        }

        static StateMachine States { get { return AppSystem.AppSystem.Application.States; } }
        /// <summary>
        /// ID the machine gave the built-in splash state, looked up again on each use because every
        /// boot builds new states.
        /// </summary>
        static int Splash { get { return States.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationSplash); } }

        static AppSystem.AppSystem BootToSplash()
        {
            Boot.Fresh();
            AppSystem.AppSystem app = Boot.App();
            // Fails the test if the boot-time change to the splash state is still pending after 20
            // frames.
            Assert.True(Engine.RunUntil(() => !States.StateChangeInProgress, 20));
            return app;
        }

        [Fact]
        public void ProgramStartLoadsTheSplashBundleAndEntersSplash()
        {
            BootToSplash();

            Assert.Equal(Splash, States.PeekTopState());
            // The splash scene must be the second scene loaded, next to the scene the app booted
            // in.
            Assert.Equal("ApplicationSplash", SceneManager.GetSceneAt(1).name);
            // Single also asserts that exactly one bundle is loaded at this point.
            string bundle = DynamicBundleLoader.BundleLoaderInstance.GetLoadedBundles().Single();
            Assert.EndsWith("StreamingAssets/Bundles/System/application_splash", bundle);
        }

        [Fact]
        public void EmptyBundleListsFallBackToTheFallbackScenes()
        {
            Boot.Fresh();
            // Empty bundle lists make the app load its built-in fallback scenes instead of
            // bundles.
            Boot.App(new string[0], new string[0]);
            Engine.RunUntil(() => !States.StateChangeInProgress, 20);
            Assert.True(SceneManager.GetSceneByName("AppSystem.FallbackSplash").isLoaded);

            // A non-nested change to the running state unloads the fallback splash and loads the
            // fallback main scene in its place.
            States.ChangeState(States.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationRunning), false);
            Engine.RunUntil(() => !States.StateChangeInProgress, 20);
            Assert.False(SceneManager.GetSceneByName("AppSystem.FallbackSplash").isLoaded);
            Assert.True(SceneManager.GetSceneByName("AppSystem.FallbackMain").isLoaded);
        }

        [Fact]
        public void UserStatesAreUniqueByName()
        {
            var states = new UserStates();
            int id = states.RegisterUserState("Storybook");
            Assert.Equal("Storybook", states.GetStateName(id));
            Assert.Equal(id, states.GetUserStateID("Storybook"));
            // Registering an existing name throws instead of handing out a second ID.
            Assert.Throws<System.InvalidOperationException>(() => states.RegisterUserState("Storybook"));
        }

        [Fact]
        public void NestedChangePushesAndNonNestedChangeUnloadsTheStackOneStateAFrame()
        {
            BootToSplash();
            var nested = new RecordingState();
            var next = new RecordingState();
            int nestedId = States.UserStates.RegisterUserState("NestedPlayback");
            int nextId = States.UserStates.RegisterUserState("NextContent");
            States.RegisterSystemState(nestedId, nested);
            States.RegisterSystemState(nextId, next);
            var splash = new RecordingState();
            // Registers a recorder under the splash ID, so the splash's updates and unloading can
            // be watched like the new states.
            States.RegisterSystemState(Splash, splash);

            // A nested change pushes the new state on top of the splash state without unloading
            // it.
            States.ChangeState(nestedId, true);
            Engine.RunUntil(() => !States.StateChangeInProgress, 10);
            Assert.Equal(new[] { "loading", "loading", "enter" }, nested.Calls);
            Assert.Equal(nestedId, States.PeekTopState());
            int nestedUpdates = nested.Updates, splashUpdates = splash.Updates;
            // Both stacked states are updated on every frame, so two frames add two updates to
            // each.
            Engine.RunFrames(2);
            Assert.Equal(nestedUpdates + 2, nested.Updates);
            Assert.Equal(splashUpdates + 2, splash.Updates);

            // A non-nested change unloads the whole stack, one state per frame, before the new
            // state starts loading.
            States.ChangeState(nextId, false);
            Engine.Frame();
            // Skip(3) passes over the three calls from entering, leaving only this frame's calls.
            Assert.Equal(new[] { "unloading", "exit" }, nested.Calls.Skip(3));
            Assert.Empty(next.Calls);
            Engine.Frame();
            Assert.Empty(next.Calls); // the splash state unloads on the next frame
            Engine.RunUntil(() => !States.StateChangeInProgress, 10);
            Assert.Equal(new[] { "loading", "loading", "enter" }, next.Calls);
            Assert.Equal(nextId, States.PeekTopState());
            Assert.False(SceneManager.GetSceneByName("ApplicationSplash").isLoaded);
        }

        [Fact]
        public void ASecondChangeWhilePendingIsRefusedAndACancelReturnsToThePreviousState()
        {
            BootToSplash();
            var first = new RecordingState();
            var second = new RecordingState();
            int firstId = States.UserStates.RegisterUserState("FirstOverlay");
            int secondId = States.UserStates.RegisterUserState("SecondOverlay");
            States.RegisterSystemState(firstId, first);
            States.RegisterSystemState(secondId, second);

            States.ChangeState(firstId, true);
            // Refused, because the first change is still in progress.
            States.ChangeState(secondId, true);
            // The cancel reaches the pending first change, which gets OnStateCancel and never
            // enters; the stack keeps the splash state on top.
            States.RequestCancelStateChange();
            Engine.RunUntil(() => !States.StateChangeInProgress, 10);

            Assert.Empty(second.Calls);
            Assert.Equal("cancel", first.Calls.First());
            Assert.DoesNotContain("enter", first.Calls);
            Assert.Equal(Splash, States.PeekTopState());
        }

        [Fact]
        public void TogglingTheSystemEventSystemTurnsOtherEventSystemsOff()
        {
            AppSystem.AppSystem app = BootToSplash();
            // Stands in for an event system that a loaded scene brings with it.
            var sceneEventSystem = new GameObject("Scene EventSystem", typeof(EventSystem));
            // The app's own camera and event system, fetched by name from the app.
            GameObject camera = Boot.Get<GameObject>(app, "appMainCamera");
            GameObject eventSystem = Boot.Get<GameObject>(app, "appEventSystem");

            // Turning the system objects off leaves other event systems as they were.
            app.ToggleSystemCameraAndEventSystem(false);
            Assert.False(camera.activeSelf);
            Assert.False(eventSystem.activeSelf);
            Assert.True(sceneEventSystem.activeSelf);

            // Turning them back on switches off every other EventSystem and makes the system one
            // current.
            app.ToggleSystemCameraAndEventSystem(true);
            Assert.True(camera.activeSelf);
            Assert.True(eventSystem.activeSelf);
            Assert.False(sceneEventSystem.activeSelf);
            Assert.Same(eventSystem.GetComponent<EventSystem>(), EventSystem.current);
        }

        [Fact]
        public void FirstPlayIsKeptInPlayerPrefsAcrossRuns()
        {
            FirstPlayPersistence.SetFirstPlayStatusOn();
            Assert.True(FirstPlayPersistence.GetFirstPlayStatus());

            FirstPlayPersistence.SetFirstPlayStatusOff();
            // Reloading between the set and the get makes the assertion depend on what PlayerPrefs
            // stored, not on a value held in memory.
            PlayerPrefs.Reload();
            Assert.False(FirstPlayPersistence.GetFirstPlayStatus());

            FirstPlayPersistence.SetFirstPlayStatusOn();
            PlayerPrefs.Reload();
            Assert.True(FirstPlayPersistence.GetFirstPlayStatus());
        }
    }
}
