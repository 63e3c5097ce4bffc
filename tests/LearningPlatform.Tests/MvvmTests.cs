/*
 * Declares PlayerChoice, a minimal view model the script-node tests also create by type name, and
 * MvvmScene helpers that build video players and child components. The tests then drive the MVVM
 * runtime directly: DataContext keys and change events, ActionRouter lookup, a View's data
 * bindings and event targets, VideoPlaybackViewModel controlling a named VideoPlayer, and the
 * reflection that separates actions from configuration methods.
 */
using System.Collections.Generic;
using System.Linq;
using MVVM;
using MVVM.Actions;
using MVVM.Data;
using MVVM.View;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Video.MVVM;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>A view model as the app writes them: [Data] with a non-public setter, an [Action] writing it.</summary>
    public sealed class PlayerChoice : MVVM.ViewModel.ViewModel
    {
        /// <summary>
        /// The attribute's first argument is a display name; the DataContext keys the value by the
        /// property name PlayerName.
        /// </summary>
        [Data("Player Name", "Name of the chosen video player.")]
        public string PlayerName { get; private set; }

        [Action("Choose", "Chooses the video player with the name.")]
        public void Choose(string name)
        {
            // The setter is private, so the value goes through the DataContext. The view test
            // shows this updates PlayerName and pushes the change to bound views.
            DataContext.SetValue("PlayerName", name);
        }
    }

    /// <summary>Scene set-up shared by the MVVM tests.</summary>
    static class MvvmScene
    {
        /// <summary>A VideoPlayer object holding a clip of 90 frames at 30 per second (3 s), as a scene holds it.</summary>
        public static VideoPlayer Player(string name)
        {
            // 90 frames at 30 per second give a 3 s clip, the source of the Length and FrameCount
            // values the tests expect.
            return Player(name, new VideoClip(640, 360, 90, 30));
        }

        /// <summary>A VideoPlayer object holding the clip (or none), not playing on awake.</summary>
        public static VideoPlayer Player(string name, VideoClip clip)
        {
            VideoPlayer player = new GameObject(name).AddComponent<VideoPlayer>();
            // The player starts only when a test or the view model tells it to.
            player.playOnAwake = false;
            player.clip = clip;
            return player;
        }

        /// <summary>
        /// With a null parent the object stays at the scene root. SetParent with false keeps the
        /// local position instead of the world one.
        /// </summary>
        public static T Child<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }

    [Collection("Engine")]
    public class MvvmTests
    {
        public MvvmTests()
        {
            Boot.Fresh();
        }

        /// <summary>
        /// SetVideoPlayerID raises a change for exactly these six names, in this order. The later
        /// assertions show that actions which leave the data unchanged raise nothing.
        /// </summary>
        [Fact]
        public void ViewModelDataIsKeyedByPropertyNameAndActionsByMethodName()
        {
            VideoPlayer player = MvvmScene.Player("Player");
            var viewModel = new VideoPlaybackViewModel();
            var changes = new List<string>();
            viewModel.DataContext.DataChanged += (context, name) => changes.Add(name);

            viewModel.SetVideoPlayerID("Player");
            Assert.Equal(new[] { "CanSetPlaybackSpeed", "CanSetTime", "CanStep", "Length", "FrameIndex", "FrameCount" }, changes);
            Assert.Equal(90, viewModel.FrameCount); // written through the internal setter
            Assert.True(viewModel.DataContext.TryGetValue("Length", out float length));
            Assert.Equal(3f, length);
            // -1 is the frame index before the player has been prepared.
            Assert.Equal(-1, viewModel.DataContext.GetValue<int>("FrameIndex"));
            Assert.False(viewModel.DataContext.TryGetValue("Frame Count", out int _)); // the data name is no key
            // A lookup must match both the key and the stored type; Length holds a float, so
            // asking for an int fails.
            Assert.False(viewModel.DataContext.TryGetValue("Length", out int _)); // nor another type

            changes.Clear();
            // SetLooping changes only the player, so the following UpdatePlayerState finds no data
            // that differs.
            viewModel.ActionRouter.InvokeAction("SetLooping", true);
            viewModel.ActionRouter.InvokeAction("UpdatePlayerState");
            Assert.True(player.isLooping);
            Assert.Empty(changes); // nothing differs

            Assert.True(viewModel.ActionRouter.HasAction("StepForward"));
            Assert.False(viewModel.ActionRouter.HasAction("Step Forward"));
            // Configuration methods are kept out of the action table even though they are public.
            Assert.False(viewModel.ActionRouter.HasAction("SetVideoPlayerID")); // a configuration method
            viewModel.ActionRouter.InvokeAction("Rewind");
            // Setting a name the view model has no data for is ignored: no change is raised and no
            // value is stored.
            viewModel.DataContext.SetValue("Volume", 1f);
            Assert.Empty(changes);
            Assert.False(viewModel.DataContext.HasValue("Volume"));
            Assert.Throws<KeyNotFoundException>(() => viewModel.DataContext.GetValue<float>("Volume"));
        }

        /// <summary>
        /// AddDataBinding writes the current value at once. The event target turns each text change
        /// on the field into Choose(text). After the View is destroyed, neither path reaches the
        /// view model or the label any more.
        /// </summary>
        [Fact]
        public void ViewPushesBoundDataAndRoutesEventsUntilItIsDestroyed()
        {
            var choice = new PlayerChoice();
            choice.Choose("Player A");
            Text label = MvvmScene.Child<Text>("Label");
            InputField field = MvvmScene.Child<InputField>("Field");
            View view = label.gameObject.AddComponent<View>();
            DataBindingStatic name = ReflectionUtility.ListAvailableStaticData(typeof(PlayerChoice)).Single();

            view.AddDataBinding(choice.DataContext, new DataBindingTarget(name, label, typeof(Text).GetProperty("text")));
            Assert.Equal("Player A", label.text);
            view.AttachEventTarget(ActionEventTargetBase.CreateEventTarget(choice.ActionRouter, "Choose", field.onValueChanged));
            field.text = "Player B";
            Assert.Equal("Player B", choice.PlayerName);
            Assert.Equal("Player B", label.text);

            Object.Destroy(view);
            // Object.Destroy takes effect at the end of the frame, so one frame must pass before
            // the view counts as gone.
            Engine.Frame();
            field.text = "Player C";
            Assert.Equal("Player B", choice.PlayerName);
            choice.Choose("Player D");
            Assert.Equal("Player B", label.text);
        }

        /// <summary>
        /// Prepare and Play act on the player, and UpdatePlayerState copies its state back into the
        /// data. Every data check therefore follows an update. Expected frame indices come from the
        /// 30 per second clip, for example 2.5 s times 30 gives 75.
        /// </summary>
        [Fact]
        public void VideoPlaybackViewModelDrivesThePlayerFoundByName()
        {
            VideoPlayer player = MvvmScene.Player("Intro Video");
            var viewModel = new VideoPlaybackViewModel();
            viewModel.SetVideoPlayerID("Intro Video");
            Assert.False(viewModel.IsPrepared);
            Assert.True(viewModel.CanStep); // the player's canStep, not whether it is prepared

            // Preparation completes over a frame, so a frame runs before the state is read.
            viewModel.InvokeAction("Prepare");
            Engine.Frame();
            viewModel.InvokeAction("UpdatePlayerState");
            Assert.True(viewModel.IsPrepared);
            Assert.Equal(0, viewModel.FrameIndex);

            viewModel.InvokeAction("Play");
            // 30 frames are expected to bring the clip to about one second, or frame 29 to 30.
            Engine.RunFrames(30);
            viewModel.InvokeAction("UpdatePlayerState");
            Assert.True(viewModel.IsPlaying);
            Assert.Equal(1f, viewModel.Time, 3);
            Assert.InRange(viewModel.FrameIndex, 29, 30);

            viewModel.InvokeAction("TogglePlay");
            // Set while paused, so the time stays at exactly 2.5 s.
            viewModel.InvokeAction("SetTime", 2.5f);
            viewModel.InvokeAction("UpdatePlayerState");
            Assert.False(viewModel.IsPlaying);
            Assert.Equal(2.5f, viewModel.Time);
            Assert.Equal(75, viewModel.FrameIndex);

            viewModel.InvokeAction("TogglePlay");
            Engine.RunFrames(20); // past the end, not looping
            viewModel.InvokeAction("UpdatePlayerState");
            Assert.False(viewModel.IsPlaying);
            Assert.Equal(3f, viewModel.Time);

            viewModel.InvokeAction("Stop");
            // After Stop the player is prepared again so that stepping works from frame 0; two
            // steps give frame 2.
            viewModel.InvokeAction("Prepare");
            Engine.Frame();
            viewModel.InvokeAction("StepForward");
            viewModel.InvokeAction("StepForward");
            viewModel.InvokeAction("UpdatePlayerState");
            Assert.Equal(2, viewModel.FrameIndex);
            Assert.True(viewModel.IsPrepared);

            Object.Destroy(player.gameObject);
            Engine.Frame();
            // The object with that name was destroyed, so no player is found and every data value
            // goes back to its default.
            viewModel.SetVideoPlayerID("Intro Video"); // gone: the data falls back to defaults
            Assert.Equal(0f, viewModel.Length);
            Assert.False(viewModel.CanStep);
        }

        /// <summary>
        /// Methods declared on the type itself, not inherited, that are visible and are not actions
        /// leave only SetVideoPlayerID. Actions are matched by a signature string made of the
        /// return type, the name and the parameter type names.
        /// </summary>
        [Fact]
        public void ConfigurationMethodsAreThePublicMethodsThatAreNoActions()
        {
            Assert.Equal(new[] { "SetVideoPlayerID" }, ReflectionUtility
                .GetMemberMethods(typeof(VideoPlaybackViewModel), ReflectionUtility.BaseClassAccess.Exclude, ReflectionUtility.VisibilityAccess.Visisble)
                .Select(m => m.Name));

            ActionBindingStatic[] actions = ReflectionUtility.ListAvailableStaticActions(typeof(VideoPlaybackViewModel));
            ActionBindingStatic setTime = ActionBindingStatic.GetActionMatchingString("Void SetTime(Single)", actions);
            // ActionName is the display name taken from the attribute, not the method name.
            Assert.Equal("Set Time", setTime.ActionName);
            Assert.Equal("time", ActionBindingRuntime.GetRuntimeActionBinding(typeof(VideoPlaybackViewModel), setTime).GetParameters().Single().Name);
            // The parameter type must match exactly, so Double finds nothing where the method
            // takes Single.
            Assert.Null(ActionBindingStatic.GetActionMatchingString("Void SetTime(Double)", actions));
        }
    }
}
