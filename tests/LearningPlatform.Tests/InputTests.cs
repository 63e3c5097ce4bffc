/*
 * Holds the shared scene helpers and the tests of the message bus and the input components.
 * InputScene sets up a camera, an EventSystem and boxes with colliders, and turns world points
 * into touches sent through the EventSystem, running a frame after each. BusRecorder registers a
 * user on the bus and keeps every message it gets on one channel. MessageBusTests checks user and
 * channel rules and broadcasting. InputTests drives presses, drags, drops, drawing and tracing,
 * and checks the InputEvents messages and the components' results. Letter builds traceables for
 * both this file and the scripting tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaldeVio;
using InputModule;
using InputModule.Movement.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Scene set-up shared by the input tests: a main camera with a physics raycaster looking down +z from
    /// z = -10, an EventSystem, and boxes with colliders; the pointer is a touch sent through the EventSystem.</summary>
    static class InputScene
    {
        public static void Reset()
        {
            // Boot.Fresh comes first, then a new camera and EventSystem are made, so each test
            // gets its own pair.
            Boot.Fresh();
            // The MainCamera tag is what lets Camera.main, used by Screen, find this camera.
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(PhysicsRaycaster)) { tag = "MainCamera" };
            // At z = -10 the camera looks toward +z, so boxes with larger z lie behind those with
            // smaller z along a pointer ray.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            // One frame lets the EventSystem and raycaster start before objects are added.
            Engine.Frame();
        }

        /// <summary>An object with a box collider of the size, its components added with their serialized fields set.</summary>
        public static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
        {
            var go = new GameObject(name, typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = size;
            // The parent is set before the position, so the given position is a world position
            // even under a turned parent, as in Shelf/Toy.
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go;
        }

        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            // Boot.Add sets each named field on the new component, such as ("tolerance", 0.3f) for
            // a PathTraceable.
            return (T)Boot.Add(go, typeof(T), fields);
        }

        /// <summary>
        /// WorldToScreenPoint returns a Vector3 whose z is depth; the conversion to Vector2 drops
        /// it.
        /// </summary>
        static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        /// <summary>Asserts that two points are within the tolerance, by default a thousandth of a unit.</summary>
        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            // The distance must be strictly less than the tolerance. The message shows both points
            // on failure.
            Assert.True((expected - actual).magnitude < tolerance, string.Format("Expected {0}, got {1}", expected, actual));
        }

        /// <summary>
        /// Each pointer step runs one frame afterward, so components react before the next step is
        /// sent.
        /// </summary>
        public static void Down(Vector3 world) { EventSystem.current.PointerDown(Screen(world)); Engine.Frame(); }
        public static void Move(Vector3 world) { EventSystem.current.PointerMove(Screen(world)); Engine.Frame(); }
        public static void Up(Vector3 world) { EventSystem.current.PointerUp(Screen(world)); Engine.Frame(); }

        /// <summary>Presses at the first point, moves through the others and releases at the last.</summary>
        public static void Stroke(params Vector3[] points)
        {
            // Needs at least one point; an empty call throws at points[0]. One point gives a tap:
            // down then up at the same place with no move.
            Down(points[0]);
            foreach (Vector3 p in points.Skip(1)) Move(p);
            Up(points[points.Length - 1]);
        }
    }

    /// <summary>A user of the message bus that records what it receives on a channel.</summary>
    sealed class BusRecorder : IComChannelListener, IDisposable
    {
        readonly ComUser user;
        /// <summary>
        /// The message is the boxed int ID or the string name, whichever overload the bus called.
        /// </summary>
        public readonly List<(ComUser sender, object message, object[] args)> Received = new List<(ComUser, object, object[])>();

        public BusRecorder(string name, string channel)
        {
            // Registers first, because listening needs the user. The channel name is matched
            // case-insensitively, as MessageBusTests shows.
            user = Communicator.RegisterUser(name, this);
            Communicator.ListenToChannel(user, channel);
        }

        public ComUser User { get { return user; } }

        /// <summary>
        /// Casts every message to InputEventType, so a message sent by name would throw
        /// InvalidCastException. It is only used on the InputEvents channel.
        /// </summary>
        public InputEventType[] InputEvents { get { return Received.Select(r => (InputEventType)r.message).ToArray(); } }

        /// <summary>
        /// Gives the latest message of the type. Enumerable.Last throws when none arrived, which
        /// fails the test at that call.
        /// </summary>
        public object[] ArgsOf(InputEventType type) { return Received.Last(r => (InputEventType)r.message == type).args; }

        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args) { Received.Add((sender, messageID, args)); }
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args) { Received.Add((sender, messageName, args)); }

        /// <summary>
        /// Lets each test wrap the recorder in using, so its user leaves the bus before the next
        /// test.
        /// </summary>
        public void Dispose() { Communicator.UnregisterUser(user); }
    }

    /// <summary>A class the bus sets up when it starts, as the app's [CommunicationInitializer] classes are.</summary>
    [CommunicationInitializer]
    static class BusInitializedUser
    {
        /// <summary>
        /// Set once by the static constructor, with no listener, because it only shows that
        /// initializer classes are set up.
        /// </summary>
        public static readonly ComUser User;

        static BusInitializedUser() { User = Communicator.RegisterUser("Initialized User", null); }
    }

    [Collection("Engine")]
    public class MessageBusTests
    {
        [Fact]
        public void UsersReceiveBroadcastsOnTheirChannelsUntilTheyUnregister()
        {
            Boot.Fresh();
            Engine.Frame();
            // The lookup uses a lower-case name, so this also checks that user names match
            // case-insensitively.
            Assert.Same(BusInitializedUser.User, Communicator.FindUserByName("initialized user"));

            using (var alice = new BusRecorder("Alice", "Toys"))
            using (var bob = new BusRecorder("Bob", "toys"))
            {
                Assert.Null(Communicator.RegisterUser("ALICE", null)); // names are case-insensitive and taken
                // Asked for with a third casing, the channel is still the same one both users
                // joined.
                ComChannel toys = Communicator.FindOrCreateChannel("TOYS");
                Assert.Same(toys, Communicator.FindChannel("toys"));
                // The channel lists users in the order they started listening.
                Assert.Equal(new[] { alice.User, bob.User }, toys.Users);

                // A broadcast reaches the other users but not the sender, so Bob gets 7 with args
                // ("ball", 3) and Alice does not.
                toys.Broadcast(alice.User, 7, "ball", 3);
                toys.Broadcast(bob.User, "named", 1.5f);
                Assert.Equal(new object[] { 7 }, bob.Received.Select(r => r.message));
                Assert.Equal(new object[] { "ball", 3 }, bob.Received[0].args);
                Assert.Same(alice.User, bob.Received[0].sender);
                Assert.Equal(new object[] { "named" }, alice.Received.Select(r => r.message));

                // Returns true because Bob was listening; the 8 sent next does not reach him.
                Assert.True(Communicator.UnlistenToChannel(bob.User, "toys"));
                toys.Broadcast(alice.User, 8);
                Communicator.ListenToChannel(bob.User, toys);
                // Bob listens again and is then unregistered, so the 9 does not reach him either.
                Assert.True(Communicator.UnregisterUser(bob.User));
                toys.Broadcast(alice.User, 9);
                // Bob holds only the first message, 7.
                Assert.Single(bob.Received);
                Assert.Null(Communicator.FindUserByName("Bob"));
                // Unregistering also takes the user off the channel's list.
                Assert.Equal(new[] { alice.User }, toys.Users);
            }
        }
    }

    [Collection("Engine")]
    public class InputTests
    {
        /// <summary>
        /// Only the scene is reset here; bus recorders are disposed by each test's using block.
        /// </summary>
        public InputTests()
        {
            InputScene.Reset();
        }

        /// <summary>
        /// The short name hash of the current state on layer 0, compared with Animator.StringToHash
        /// of the state name.
        /// </summary>
        static int State(GameObject go) { return go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash; }

        [Fact]
        public void PressSendsPointerEventsToTheBusAndPlaysTheAnimatorStates()
        {
            GameObject button = InputScene.Box("Button", Vector3.zero, Vector3.one);
            InputScene.Add<Pressable>(button);
            InputScene.Add<InputAnimator>(button);
            // The controller has only these two states, so the PointerUp state cannot play.
            button.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(new[] { "PointerDown", "PointerClick" });
            Engine.Frame();

            using (var bus = new BusRecorder("Press Test", "InputEvents"))
            {
                // (0.3, 0.3) lies inside the unit box, whose half size is 0.5.
                InputScene.Down(new Vector3(0.3f, 0.3f, 0f));
                Assert.Equal(Animator.StringToHash("PointerDown"), State(button));
                InputScene.Up(new Vector3(0.3f, 0.3f, 0f));
                // The tap two units to the right, off the button, is what makes the button's
                // PointerExit.
                InputScene.Stroke(new Vector3(2f, 0f, 0f)); // beside the button

                Assert.Equal(new[] { InputEventType.PointerEnter, InputEventType.PointerDown, InputEventType.PointerUp, InputEventType.PointerClick, InputEventType.PointerExit }, bus.InputEvents);
                // Every message comes from the bus user named "Input", not from the object that
                // was pressed.
                Assert.All(bus.Received, r => Assert.Equal("Input", r.sender.Name));
                object[] click = bus.ArgsOf(InputEventType.PointerClick);
                // The click args hold the pressed object first and the PointerEventData second;
                // pointerId 0 is the single touch InputScene sends.
                Assert.Same(button, click[0]);
                Assert.Equal(0, ((PointerEventData)click[1]).pointerId);
                Assert.Equal(Animator.StringToHash("PointerClick"), State(button)); // states the controller lacks don't play
            }
        }

        [Fact]
        public void DragMovesTheObjectAndItsJumperReturnsItToTheDragStart()
        {
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            InputScene.Add<Draggable>(toy);
            var jumper = InputScene.Add<InteractiveObjectJumper>(toy);
            var finished = new List<(GameObject, Vector3, Vector3)>();
            // The handler gets the object landed on, the jump's start and its end.
            jumper.OnFinishedInteractiveJump += (target, start, end) => finished.Add((target, start, end));
            Engine.Frame();

            using (var bus = new BusRecorder("Drag Test", "InputEvents"))
            {
                InputScene.Down(Vector3.zero);
                InputScene.Move(new Vector3(0.5f, 0f, 0f));
                InputScene.Move(new Vector3(2f, 1f, 0f));
                // The toy follows the pointer during the drag, with no offset from where it was
                // grabbed at its centre.
                InputScene.Near(new Vector3(2f, 1f, 0f), toy.transform.position);
                InputScene.Up(new Vector3(2f, 1f, 0f));

                Assert.Equal(new[] { InputEventType.BeginDrag, InputEventType.Drag, InputEventType.Drag, InputEventType.EndDrag }, bus.InputEvents);
                // The second EndDrag arg is what the object was dropped on, null when nothing took
                // it.
                Assert.Null(bus.ArgsOf(InputEventType.EndDrag)[1]); // dropped on nothing
                // RunUntil runs up to 60 frames and reports whether the condition became true.
                Assert.True(Engine.RunUntil(() => finished.Count > 0, 60));
                var (target, start, end) = finished.Single();
                // With no Droppable, the jump returns the toy from where it was released, (2, 1,
                // 0), to its drag start at the origin, and the target is null.
                Assert.Null(target);
                InputScene.Near(new Vector3(2f, 1f, 0f), start);
                InputScene.Near(Vector3.zero, end);
                InputScene.Near(Vector3.zero, toy.transform.position);
            }
        }

        [Fact]
        public void DropOnADroppableHoversDropsAndJumpsOntoIt()
        {
            // The tray at z = 1 is behind the toy at z = 0, so a ray from the camera through the
            // toy can reach the tray.
            GameObject tray = InputScene.Box("Tray", new Vector3(3f, 0f, 1f), new Vector3(2f, 2f, 0.5f));
            InputScene.Add<Droppable>(tray);
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            InputScene.Add<Draggable>(toy);
            var jumper = InputScene.Add<InteractiveObjectJumper>(toy);
            GameObject landedOn = null;
            jumper.OnFinishedInteractiveJump += (target, start, end) => landedOn = target;
            Engine.Frame();

            using (var bus = new BusRecorder("Drop Test", "InputEvents"))
            {
                // The release at (3, 0.5, 0) lies inside the tray's span of x 2 to 4 and y -1 to
                // 1.
                InputScene.Stroke(Vector3.zero, new Vector3(0.5f, 0f, 0f), new Vector3(3f, 0.5f, 0f));
                // An extra frame lets events that follow the release, such as HoverExit, reach the
                // bus.
                Engine.Frame();

                // HoverEnter comes before EndDrag; Drop and HoverExit come after it.
                Assert.Equal(new[] { InputEventType.BeginDrag, InputEventType.Drag, InputEventType.Drag, InputEventType.HoverEnter, InputEventType.EndDrag, InputEventType.Drop, InputEventType.HoverExit },
                    bus.InputEvents);
                Assert.Equal(new object[] { toy, tray }, bus.ArgsOf(InputEventType.Drop));
                Assert.Same(tray, bus.ArgsOf(InputEventType.EndDrag)[1]);
                Assert.True(Engine.RunUntil(() => landedOn != null, 60));
                Assert.Same(tray, landedOn);
                // The jump lands the toy on the tray's own position, (3, 0, 1), so its z changes
                // too.
                InputScene.Near(tray.transform.position, toy.transform.position);
            }
        }

        [Fact]
        public void DrawAddsTheTouchedPointsOfTheSurfaceToAPen()
        {
            // The board is 0.1 thick at z = 0, so its front face is at z = -0.05, where the stroke
            // points lie.
            GameObject board = InputScene.Box("Board", Vector3.zero, new Vector3(10f, 10f, 0.1f));
            InputScene.Add<Drawable>(board);
            Engine.Frame();

            using (var bus = new BusRecorder("Draw Test", "InputEvents"))
            {
                // A press at x = -1, moves to the origin and to (1, 1), and a release at (1, 1).
                InputScene.Stroke(new Vector3(-1f, 0f, -0.05f), new Vector3(0f, 0f, -0.05f), new Vector3(1f, 1f, -0.05f));

                // The Drawable makes a child named Pen with a LineRenderer that the drawing goes
                // into.
                LineRenderer pen = board.transform.Find("Pen").GetComponent<LineRenderer>();
                // Two positions, the two moved-through points; the pressed point (-1, 0) is not
                // among them.
                Assert.Equal(2, pen.positionCount);
                InputScene.Near(new Vector3(0f, 0f, -0.05f), pen.GetPosition(0));
                InputScene.Near(new Vector3(1f, 1f, -0.05f), pen.GetPosition(1));
                Assert.Equal(new[] { InputEventType.BeginDraw, InputEventType.Draw, InputEventType.Draw, InputEventType.EndDraw }, bus.InputEvents);
                Assert.Same(board, bus.ArgsOf(InputEventType.EndDraw)[0]);
            }
        }

        /// <summary>A traceable on a board with one trace group per array of trace point positions.</summary>
        internal static T Letter<T>(params Vector3[][] groups) where T : Traceable
        {
            // Named Letter, the name the scripting test's reset node uses to find this traceable.
            GameObject board = InputScene.Box("Letter", Vector3.zero, new Vector3(10f, 10f, 0.1f));
            // Only a PathTraceable gets a tolerance of 0.3; other traceables get no fields set.
            var traceable = InputScene.Add<T>(board, typeof(T) == typeof(PathTraceable) ? new[] { ("tolerance", (object)0.3f) } : new (string, object)[0]);
            for (int g = 0; g < groups.Length; g++)
            {
                // Groups are children of the board in array order, so the first array is group 0.
                var group = new GameObject("Group " + g, typeof(TraceGroup));
                group.transform.SetParent(board.transform);
                for (int i = 0; i < groups[g].Length; i++)
                    InputScene.Add<TracePoint>(InputScene.Box("Point " + g + "." + i, groups[g][i], new Vector3(0.3f, 0.3f, 0.3f), group.transform));
            }
            // One frame lets the traceable and its groups start, so the caller can stroke at once.
            Engine.Frame();
            return traceable;
        }

        /// <summary>
        /// Three points 2 apart along x on the board's front face at z = -0.05.
        /// </summary>
        static readonly Vector3 P0 = new Vector3(-2f, 0f, -0.05f), P1 = new Vector3(0f, 0f, -0.05f), P2 = new Vector3(2f, 0f, -0.05f);
        /// <summary>
        /// 0.2 from P0 along the path, inside the 0.3 tolerance.
        /// </summary>
        static readonly Vector3 Started = new Vector3(-1.8f, 0f, -0.05f);

        static InputEventType[] TraceEvents(BusRecorder bus)
        {
            // Relies on the trace event values being at or after TracePointHit in InputEventType's
            // order.
            return bus.InputEvents.Where(e => e >= InputEventType.TracePointHit).ToArray();
        }

        [Fact]
        public void PathTraceSucceedsWhenThePathIsFollowedThroughItsPoints()
        {
            PathTraceable letter = Letter<PathTraceable>(new[] { P0, P1, P2 });

            using (var bus = new BusRecorder("Path Trace Test", "InputEvents"))
            {
                // (-1, 0.2, 0) is 0.2 off the line from P0 to P1, inside the 0.3 tolerance, so the
                // trace goes on.
                InputScene.Stroke(P0, Started, new Vector3(-1f, 0.2f, 0f), P1, P2);

                Assert.Equal(new[] { InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TraceGroupDone, InputEventType.TraceSuccess, InputEventType.TraceEnd },
                    TraceEvents(bus));
                Assert.Equal(Traceable.TraceEndEventCause.PointerUp, bus.ArgsOf(InputEventType.TraceEnd)[1]);
                Assert.True(letter.IsCompleted);
                LineRenderer pen = letter.transform.Find("Pen").GetComponent<LineRenderer>();
                // The trace also draws a pen line, whose last point is the release point P2.
                InputScene.Near(P2, pen.GetPosition(pen.positionCount - 1));
            }
        }

        [Fact]
        public void PathTraceRestartsOutsideTheToleranceAndFailsBelowTheSuccessPercentage()
        {
            PathTraceable letter = Letter<PathTraceable>(new[] { P0, P1, P2 });

            using (var bus = new BusRecorder("Trace Rules Test", "InputEvents"))
            {
                // Starting beside the first point restarts the group and traces nothing.
                InputScene.Stroke(P1, P2);
                Assert.Equal(new[] { InputEventType.TraceEnd }, TraceEvents(bus));

                // Leaving the tolerance restarts the group: its points are traceable again.
                bus.Received.Clear();
                // (-1, 0.5, 0) is 0.5 off the path, beyond the 0.3 tolerance, so after P0 is hit
                // the group restarts.
                InputScene.Stroke(P0, Started, new Vector3(-1f, 0.5f, 0f), P1, P2);
                Assert.Equal(new[] { InputEventType.TracePointHit, InputEventType.TraceEnd }, TraceEvents(bus));
                Assert.Equal(Traceable.TraceEndEventCause.RestartTraceGroup, bus.ArgsOf(InputEventType.TraceEnd)[1]);
                Assert.All(letter.GetTracePoints(), p => Assert.True(p.GetComponent<TracePoint>().IsTraceable));

                // Skipping the middle point clears two thirds of the points, less than the 80 percent needed.
                bus.Received.Clear();
                // The move jumps from x = -1.8 to x = 2, so P1 is never under the pointer and only
                // P0 and P2 are hit.
                InputScene.Stroke(P0, Started, P2);
                Assert.Equal(new[] { InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TraceGroupDone, InputEventType.TraceFail, InputEventType.TraceEnd }, TraceEvents(bus));
                // A failed trace still counts as completed here, since nothing resets it.
                Assert.True(letter.IsCompleted);
            }
        }

        [Fact]
        public void DotToDotTraceHitsPointsInOrderGroupAfterGroup()
        {
            Vector3 b0 = new Vector3(-2f, 2f, -0.05f), b1 = new Vector3(2f, 2f, -0.05f);
            // Two groups: the three P points, then b0 and b1 two units higher.
            DotToDotTraceable letter = Letter<DotToDotTraceable>(new[] { P0, P1, P2 }, new[] { b0, b1 });

            using (var bus = new BusRecorder("Dot Trace Test", "InputEvents"))
            {
                // P2 is passed before P1 and b1 before b0. The assertion below shows those early
                // passes hit nothing, so each point counts only in its group's order and group 1
                // only after group 0 is done.
                InputScene.Stroke(P0, Started, P2, P1, P2, b1, b0, b1);

                Assert.Equal(new[] { InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TraceGroupDone,
                    InputEventType.TracePointHit, InputEventType.TracePointHit, InputEventType.TraceGroupDone, InputEventType.TraceSuccess, InputEventType.TraceEnd }, TraceEvents(bus));
                Assert.Equal(new[] { "Point 0.0", "Point 0.1", "Point 0.2", "Point 1.0", "Point 1.1" },
                    bus.Received.Where(r => (InputEventType)r.message == InputEventType.TracePointHit).Select(r => ((GameObject)r.args[1]).name));
                Assert.True(letter.IsCompleted);
            }
        }

        [Fact]
        public void DraggingAPressableSwallowsItsClickAndACancelledDragSnapsBack()
        {
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            InputScene.Add<Pressable>(toy);
            Draggable draggable = InputScene.Add<Draggable>(toy);
            Engine.Frame();

            using (var bus = new BusRecorder("Drag Rules Test", "InputEvents"))
            {
                // Moving 0.2 and then 0.4 turns the press into a drag, so the release sends no
                // PointerClick.
                InputScene.Stroke(Vector3.zero, new Vector3(0.2f, 0f, 0f), new Vector3(0.4f, 0f, 0f));
                Assert.DoesNotContain(InputEventType.PointerClick, bus.InputEvents);
                // A tap where the toy now rests, with no move, is a click.
                InputScene.Stroke(new Vector3(0.4f, 0f, 0f));
                Assert.Contains(InputEventType.PointerClick, bus.InputEvents);

                // A drop by code ends the drag where it is; the release that follows ends nothing more.
                bus.Received.Clear();
                InputScene.Down(new Vector3(0.4f, 0f, 0f));
                InputScene.Move(new Vector3(2f, 0f, 0f));
                // Drop returns true while a drag is on and ends it.
                Assert.True(draggable.Drop());
                Assert.False(draggable.IsDragging);
                // The move after the drop leaves the toy at x = 2, and the release sends no second
                // EndDrag.
                InputScene.Move(new Vector3(3f, 0f, 0f));
                InputScene.Up(new Vector3(3f, 0f, 0f));
                Assert.Single(bus.InputEvents, e => e == InputEventType.EndDrag);
                InputScene.Near(new Vector3(2f, 0f, 0f), toy.transform.position);
                // The drag start is (0.4, 0, 0), where the toy was pressed for this drag, not its
                // first place at the origin.
                draggable.SnapToDragStartPosition();
                InputScene.Near(new Vector3(0.4f, 0f, 0f), toy.transform.position);
                // With no drag on, Drop returns false.
                Assert.False(draggable.Drop());
            }
        }

        [Fact]
        public void OnlyAnEnabledDroppableBelowTheDraggedObjectTakesHoverAndDrop()
        {
            GameObject closed = InputScene.Box("Closed Tray", new Vector3(-3f, 0f, 1f), new Vector3(2f, 2f, 0.5f));
            // Disabled, the closed tray neither takes hover nor drop, even with the toy released
            // right over it at x = -3.
            InputScene.Add<Droppable>(closed).enabled = false;
            GameObject tray = InputScene.Box("Tray", new Vector3(3f, 0f, 1f), new Vector3(2f, 2f, 0.5f));
            InputScene.Add<Droppable>(tray);
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            InputScene.Add<Draggable>(toy);
            Engine.Frame();

            using (var bus = new BusRecorder("Drop Rules Test", "InputEvents"))
            {
                // The drag passes over the tray at x = 3, leaves it for (0, 3, 0) and is released
                // over the closed tray.
                InputScene.Stroke(Vector3.zero, new Vector3(0.5f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(0f, 3f, 0f), new Vector3(-3f, 0f, 0f));
                Engine.Frame();

                // The filter keeps drop and hover events. Only one enter and exit pair shows, so
                // the closed tray never took hover.
                Assert.Equal(new[] { InputEventType.HoverEnter, InputEventType.HoverExit }, bus.InputEvents.Where(e => e >= InputEventType.Drop && e <= InputEventType.HoverExit));
                Assert.All(bus.Received.Where(r => (InputEventType)r.message == InputEventType.HoverEnter), r => Assert.Same(tray, r.args[1]));
                // Released over the disabled tray, the drop target is null.
                Assert.Null(bus.ArgsOf(InputEventType.EndDrag)[1]);
            }
        }
    }
}
