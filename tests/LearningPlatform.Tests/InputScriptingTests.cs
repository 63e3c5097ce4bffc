/*
 * Runs the input module's scripting nodes end to end. Each test builds a script with
 * ScriptDefinition, hosts it with CalmScene and wires input objects to the host. It then drives
 * touches through InputScene, runs Engine frames and reads what the script recorded.
 * LabelRecordAction is the probe: each run appends its label and either its value or its target's
 * position to one static list, which the test constructor clears along with the scene. The
 * LabelRecords extensions add these probe nodes to a script, after an event or after an action's
 * flow. Triggers and components are added and a frame is run before any stroke is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalmScript;
using InputModule;
using InputModule.Movement.Components;
using InputModule.ScriptingNodes;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Test-only node: records its label with its value, or with the position of its target object.</summary>
    [ScriptNode("Actions/Tests/Record Labelled", "Records its label and value.")]
    sealed class LabelRecordAction : ScriptAction
    {
        /// <summary>
        /// Static, so every record node in a test appends to the same list in run order. It is
        /// shared across tests, so the InputScriptingTests constructor clears it, and the Engine
        /// collection keeps these tests from running in parallel.
        /// </summary>
        public static readonly List<(string label, object value)> Records = new List<(string, object)>();

        /// <summary>
        /// Defaults to an empty string, so a record node whose label port is never set records the
        /// label "".
        /// </summary>
        [ScriptPort("label", "The label to record.")]
        readonly InputPort<string> label = new InputPort<string>("");

        /// <summary>
        /// Read only when target is not set. A node whose value port gets no data link records its
        /// default.
        /// </summary>
        [AllowNull, ScriptPort("value", "The value to record.")]
        readonly InputPort<object> value = new InputPort<object>();

        /// <summary>
        /// When set, the position is recorded in place of value, so RecordPosition nodes need no
        /// data link.
        /// </summary>
        [AllowNull, ScriptPort("target", "The object whose position to record.")]
        readonly InputPort<GameObject> target = new InputPort<GameObject>();

        protected override void OnExecuted()
        {
            // The position is a Vector3 stored as object, so tests cast it back, as in
            // (Vector3)LabelRecordAction.Value("dragStart").
            Records.Add((label.GetValue(), target.IsSet() ? target.GetValue().transform.position : value.GetValue()));
            SetAsDone();
        }

        /// <summary>
        /// Keeps run order and repeats, so a Drag event that fires twice gives two "Drag" entries.
        /// </summary>
        public static string[] Labels { get { return Records.Select(r => r.label).ToArray(); } }

        /// <summary>
        /// Returns the latest record with the label, not the first. Enumerable.Last throws
        /// InvalidOperationException when no record has that label, so a missing event fails the
        /// test here.
        /// </summary>
        public static object Value(string label) { return Records.Last(r => r.label == label).value; }
    }

    /// <summary>Label record nodes in the scripts that ScriptDefinition writes.</summary>
    static class LabelRecords
    {
        /// <summary>
        /// Full type name of LabelRecordAction, used as the node type string in scripts. It must
        /// change with that class's namespace or name.
        /// </summary>
        public const string Record = "LearningPlatform.Tests.LabelRecordAction";

        /// <summary>An event whose output goes to a record node with the event's label.</summary>
        public static ScriptDefinition Recorded(this ScriptDefinition script, string label, string eventType, string output, Dictionary<string, object> ports = null)
        {
            // For label "PointerDown" this adds an event node "PointerDown" and a record node
            // "rPointerDown" whose label port is "PointerDown", with flow from the first to the
            // second. Each label must be unique in the script, because it also names the nodes.
            script.Node(label, eventType, ports).Node("r" + label, Record, ScriptDefinition.Ports("label", label)).Flow(label, "r" + label);
            // A null output adds no data link, so the record node's value port stays unset. The
            // jump test uses this and links "rfinished" itself.
            return output == null ? script : script.Data(label, "r" + label, "value", output);
        }

        /// <summary>A record node with the label and the position of its target, next in the flow from the node.</summary>
        public static ScriptDefinition RecordPosition(this ScriptDefinition script, string from, string label, string target, string output = null)
        {
            // The target port gets the object's name path, such as "Toy", and the node is named
            // after its label. The output is handed to Flow unchanged and is null by default.
            return script.Node(label, Record, ScriptDefinition.Ports("label", label, "target", target)).Flow(from, label, output);
        }
    }

    [Collection("Engine")]
    public class InputScriptingTests
    {
        /// <summary>
        /// Prefix for event node type names, e.g. "PointerDown" becomes
        /// "InputModule.ScriptingNodes.PointerDownScriptEvent".
        /// </summary>
        const string Nodes = "InputModule.ScriptingNodes.";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a fresh scene and
        /// an empty record list.
        /// </summary>
        public InputScriptingTests()
        {
            InputScene.Reset();
            LabelRecordAction.Records.Clear();
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>
        /// Sets the trigger's EventReceivers field to a list holding only the host, so the events
        /// this trigger raises go to that script.
        /// </summary>
        static T Trigger<T>(GameObject go, ScriptComponent host) where T : Component
        {
            return InputScene.Add<T>(go, ("EventReceivers", new List<ScriptComponent> { host }));
        }

        [Fact]
        public void PointerDragAndDropEventNodesOccurFromTheirTriggers()
        {
            // Every event node's output goes to its own record node, so the labels show which
            // events fired and in what order.
            var script = new ScriptDefinition();
            foreach (string e in new[] { "PointerDown", "PointerUp", "PointerClick", "PointerEnter", "PointerExit" })
                script.Recorded(e, Nodes + e + "ScriptEvent", "objectOnPointer");
            foreach (string e in new[] { "BeginDrag", "Drag", "EndDrag" })
                script.Recorded(e, Nodes + e + "ScriptEvent", "draggedObject");
            script.Recorded("DroppedOn", Nodes + "DroppedOnScriptEvent", "droppedOn").Recorded("LiftedFrom", Nodes + "LiftedFromScriptEvent", "liftedFrom");
            script.Recorded("HoverEnter", Nodes + "HoverEnterScriptEvent", "hoveredOver").Recorded("HoverExit", Nodes + "HoverExitScriptEvent", "hoveredOver");
            // The script is built fully before hosting, because it is passed as the string
            // ToString gives.
            ScriptComponent host = CalmScene.Host(script.ToString());

            GameObject button = InputScene.Box("Button", new Vector3(-5f, 0f, 0f), Vector3.one);
            Trigger<PointerScriptEventTrigger>(button, host);
            // Shelf and Tray sit at z = 1, behind the toy at z = 0 as seen from the camera at z =
            // -10. Each is 2 units wide: Shelf spans x -1 to 1 and Tray spans x 3 to 5.
            GameObject shelf = InputScene.Box("Shelf", new Vector3(0f, 0f, 1f), new Vector3(2f, 2f, 0.5f));
            Trigger<DropScriptEventTrigger>(shelf, host);
            GameObject tray = InputScene.Box("Tray", new Vector3(4f, 0f, 1f), new Vector3(2f, 2f, 0.5f));
            Trigger<DropScriptEventTrigger>(tray, host);
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            Trigger<DragScriptEventTrigger>(toy, host);
            // One frame lets the new triggers start before any pointer event is sent.
            Engine.Frame();

            // A single point is a tap on the button; the pointer trigger's five events make up the
            // first five labels.
            InputScene.Stroke(new Vector3(-5f, 0f, 0f));
            // Drags the toy from over the shelf to x = 4, over the tray. This yields LiftedFrom
            // the shelf, hover events and DroppedOn the tray.
            InputScene.Stroke(Vector3.zero, new Vector3(0.5f, 0f, 0f), new Vector3(4f, 0f, 0f));
            // Runs three more frames so events that come after the release are recorded before the
            // checks.
            Engine.RunFrames(3);

            Assert.Equal(new[] { "PointerEnter", "PointerDown", "PointerUp", "PointerClick", "PointerExit" }, LabelRecordAction.Labels.Take(5));
            // Distinct drops the repeated Drag labels and OrderBy sorts them, so only which drag
            // and drop events fired is checked, not their order. The expected array is therefore
            // alphabetical.
            Assert.Equal(new[] { "BeginDrag", "Drag", "DroppedOn", "EndDrag", "HoverEnter", "HoverExit", "LiftedFrom" }, LabelRecordAction.Labels.Skip(5).Distinct().OrderBy(l => l));
            // Value gives the latest record for the label, here the GameObject from the event's
            // output port.
            Assert.Same(button, LabelRecordAction.Value("PointerClick"));
            Assert.Same(toy, LabelRecordAction.Value("EndDrag"));
            Assert.Same(shelf, LabelRecordAction.Value("LiftedFrom"));
            Assert.Same(tray, LabelRecordAction.Value("DroppedOn"));
        }

        [Fact]
        public void DrawAndTraceEventNodesOccurFromTheTraceTrigger()
        {
            // Draw and trace events all come from the one TraceScriptEventTrigger on the letter.
            var script = new ScriptDefinition();
            foreach (string e in new[] { "BeginDraw", "Draw", "EndDraw" })
                script.Recorded(e, Nodes + e + "ScriptEvent", "drawnOnObject");
            script.Recorded("TracePointHit", Nodes + "TracePointHitScriptEvent", "tracePoint").Recorded("TraceGroupDone", Nodes + "TraceGroupDoneScriptEvent", "traceGroup");
            script.Recorded("TracePointIsTraceable", Nodes + "TracePointIsTraceableScriptEvent", "traceable").Recorded("TraceEnd", Nodes + "TraceEndScriptEvent", "cause");
            script.Recorded("TraceSuccess", Nodes + "TraceSuccessScriptEvent", "tracedOnObject").Recorded("TraceFail", Nodes + "TraceFailScriptEvent", "tracedOnObject");
            // After the TraceFail record runs, this node resets the trace of the object named
            // "Letter", the board that InputTests.Letter creates.
            script.Node("reset", "InputModule.TraceableResetTrace", Ports("traceable", "Letter")).Flow("rTraceFail", "reset");
            ScriptComponent host = CalmScene.Host(script.ToString());
            // The points are 2 apart on a board whose front face is at z = -0.05. Started is 0.2
            // from p0, inside the 0.3 tolerance Letter gives a PathTraceable.
            Vector3 p0 = new Vector3(-2f, 0f, -0.05f), p1 = new Vector3(0f, 0f, -0.05f), p2 = new Vector3(2f, 0f, -0.05f), started = new Vector3(-1.8f, 0f, -0.05f);
            PathTraceable letter = InputTests.Letter<PathTraceable>(new[] { p0, p1, p2 });
            Trigger<TraceScriptEventTrigger>(letter.gameObject, host);
            Engine.Frame();

            // The stroke jumps from x = -1.8 to x = 2 in one move, so p1 is never under the
            // pointer and only two of three points are hit.
            InputScene.Stroke(p0, started, p2); // fails: the script resets the trace
            Engine.RunFrames(3);
            // Without the script's reset a failed trace still leaves IsCompleted true, as
            // PathTraceRestartsOutsideTheToleranceAndFailsBelowTheSuccessPercentage shows. False
            // here shows the reset node ran.
            Assert.False(letter.IsCompleted);
            // Passes over all three points, so this second attempt succeeds on the reset trace.
            InputScene.Stroke(p0, started, p1, p2);
            Engine.RunFrames(3);

            string[] labels = LabelRecordAction.Labels;
            Assert.Equal(new[] { "BeginDraw", "Draw", "EndDraw", "TraceEnd", "TraceFail", "TraceGroupDone", "TracePointHit", "TracePointIsTraceable", "TraceSuccess" }, labels.Distinct().OrderBy(l => l));
            // Array.IndexOf finds the first occurrence, so this checks that the first failure came
            // before the first success.
            Assert.True(Array.IndexOf(labels, "TraceFail") < Array.IndexOf(labels, "TraceSuccess"));
            // The latest TraceEnd came from the releasing pointer, so its cause is PointerUp.
            Assert.Equal(Traceable.TraceEndEventCause.PointerUp, LabelRecordAction.Value("TraceEnd"));
            Assert.True(letter.IsCompleted);
        }

        [Fact]
        public void InputComponentNodesGetSetAndUpdateTheWorldOriginalPlace()
        {
            // The parent sits at (0, 2, 0), turned 90 degrees about z, so the toy's local place
            // differs from its world place.
            var parent = new GameObject("Shelf");
            parent.transform.position = new Vector3(0f, 2f, 0f);
            parent.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            GameObject toy = InputScene.Box("Toy", new Vector3(1f, 2f, 0f), Vector3.one, parent.transform);
            InputScene.Add<Draggable>(toy);
            InputScene.Add<Pressable>(toy);
            // A frame lets the components start while the toy is at world (1, 2, 0). The toy is
            // then moved, so the original place is stale until the update nodes run.
            Engine.Frame();
            // World (3, 3, 0) lies (3, 1, 0) from the parent, which is local (1, -3, 0) after
            // undoing the parent's turn. The check at the end expects (3, 3, 0), the world value.
            toy.transform.position = new Vector3(3f, 3f, 0f);
            toy.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            // Both prefixes name the same namespace. The two names only show which nodes read and
            // which write.
            const string Get = "InputModule.ScriptingNodes.Actions.", Set = Get;
            // On screen activation the flow runs: update position, update rotation, get both,
            // record both, then set both. The data links feed the getters' outputs into the record
            // nodes. The records run before the set nodes, so they show the updated place, not (5,
            // 0, 1).
            var script = new ScriptDefinition()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("updatePosition", Set + "InputComponentUpdateOriginalPositionScriptAction", Ports("inputObject", "Shelf/Toy"))
                .Node("updateRotation", Set + "InputComponentUpdateOriginalRotationScriptAction", Ports("inputObject", "Shelf/Toy"))
                .Node("getPosition", Get + "InputComponentGetOriginalPositionScriptAction", Ports("inputObject", "Shelf/Toy"))
                .Node("getRotation", Get + "InputComponentGetOriginalRotationScriptAction", Ports("inputObject", "Shelf/Toy"))
                .Node("position", LabelRecords.Record, Ports("label", "position")).Node("rotation", LabelRecords.Record, Ports("label", "rotation"))
                .Node("setPosition", Set + "InputComponentSetOriginalPositionScriptAction", Ports("inputObject", "Shelf/Toy", "originalPosition", new { x = 5, y = 0, z = 1 }))
                .Node("setRotation", Set + "InputComponentSetOriginalRotationScriptAction", Ports("inputObject", "Shelf/Toy", "originalRotation", new { x = 0, y = 0, z = 0, w = 1 }))
                .Flow("activated", "updatePosition").Flow("updatePosition", "updateRotation").Flow("updateRotation", "getPosition").Flow("getPosition", "getRotation")
                .Flow("getRotation", "position").Flow("position", "rotation").Flow("rotation", "setPosition").Flow("setPosition", "setRotation")
                .Data("getPosition", "position", "value", "originalPosition").Data("getRotation", "rotation", "value", "originalRotation");
            // The screen must exist before the script is hosted and before Activate fires
            // ScreenActivatedEvent.
            CalmScene.AddScreen("screen_A");
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            // Matches the toy's world position at update time, not the local (1, -3, 0).
            InputScene.Near(new Vector3(3f, 3f, 0f), (Vector3)LabelRecordAction.Value("position"));
            // Compared by angle within 0.1 degree, since a rotation read back through a parent can
            // differ slightly in its components.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), (Quaternion)LabelRecordAction.Value("rotation")) < 0.1f);
            // Checks each InputComponent on the toy, so the set nodes must reach every one of
            // them, not only the first.
            foreach (InputComponent component in toy.GetComponents<InputComponent>())
            {
                Assert.Equal(new Vector3(5f, 0f, 1f), component.OriginalPosition);
                Assert.Equal(Quaternion.identity, component.OriginalRotation);
            }
        }

        [Fact]
        public void JumpNodesJumpBackToTheDragStartAndTheOriginalPlaceAndFinishedJumpsOccur()
        {
            GameObject toy = InputScene.Box("Toy", Vector3.zero, Vector3.one);
            InputScene.Add<Draggable>(toy);
            // Written with its namespace so that it names
            // InputModule.Movement.Components.TransformJumper.
            InputScene.Add<Movement.Components.TransformJumper>(toy);
            // The frog, 3 units above the toy, carries the InteractiveObjectJumper whose finished
            // jump the event node records.
            GameObject frog = InputScene.Box("Frog", new Vector3(0f, 3f, 0f), Vector3.one);
            InputScene.Add<Draggable>(frog);
            InputScene.Add<InteractiveObjectJumper>(frog);
            const string Actions = "InputModule.Movement.ScriptingNodes.Actions.";
            // On activation four jumps run in turn, each followed by a record of the toy's
            // position: to the drag start, to the original place, to the drag start again, then to
            // the original place again. The checks expect each record to see the toy at its jump's
            // end, so the flow out of a jump node comes after the jump is over.
            var script = new ScriptDefinition()
                .Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Node("toDragStart", Actions + "JumpToDragStartScriptAction", Ports("draggable", "Toy", "jumpHeight", 1, "jumpTime", 0.2))
                .Node("toOriginal", Actions + "JumpToOriginalPositionWithSpeedScriptAction", Ports("inputObject", "Toy", "jumpSpeedFactor", 4))
                .Node("toDragStartFast", Actions + "JumpToDragStartWithSpeedScriptAction", Ports("draggable", "Toy", "jumpSpeedFactor", 4))
                .Node("toOriginalSlowly", Actions + "JumpToOriginalPositionScriptAction", Ports("inputObject", "Toy", "jumpTime", 0.3))
                .Flow("activated", "toDragStart").RecordPosition("toDragStart", "dragStart", "Toy").Flow("dragStart", "toOriginal").RecordPosition("toOriginal", "original", "Toy")
                .Flow("original", "toDragStartFast").RecordPosition("toDragStartFast", "dragStartAgain", "Toy").Flow("dragStartAgain", "toOriginalSlowly").RecordPosition("toOriginalSlowly", "originalAgain", "Toy")
                .Recorded("finished", "InputModule.Movement.ScriptingNodes.Events.FinishedJumpScriptEvent", null)
                .Data("finished", "rfinished", "value", "endPosition");
            CalmScene.AddScreen("screen_A");
            ScriptComponent host = CalmScene.Host(script.ToString());
            // The trigger type is found by name in the assembly that holds TransformJumper. Its
            // eventReceivers field gets the host so finished jumps reach the script.
            Boot.Add(frog, typeof(Movement.Components.TransformJumper).Assembly.GetType("InputModule.Movement.ScriptingNodes.Components.JumpScriptEventTrigger"),
                ("eventReceivers", new List<ScriptComponent> { host }));
            Engine.Frame();

            // The first drag moves the toy from its original place at x = 0 to x = 2.
            InputScene.Stroke(Vector3.zero, new Vector3(0.5f, 0f, 0f), new Vector3(2f, 0f, 0f));
            // After this drag the toy ends at x = 4, so the recorded drag-start positions (x = 2)
            // differ from both the original place and where the toy rests.
            InputScene.Stroke(new Vector3(2f, 0f, 0f), new Vector3(2.5f, 0f, 0f), new Vector3(4f, 0f, 0f)); // the latest drag starts at x = 2
            // The frog is dropped on nothing, so its jumper returns it to (0, 3, 0), the
            // endPosition the finished event records.
            InputScene.Stroke(new Vector3(0f, 3f, 0f), new Vector3(0.5f, 3f, 0f), new Vector3(-3f, 3f, 0f)); // the frog jumps back
            // The script only starts here, and the records are read right after, so all four jumps
            // must finish within this call.
            CalmScene.Activate("screen_A", 60);

            // The finished label is left out because it is not the order of the jump records that
            // it shows.
            Assert.Equal(new[] { "dragStart", "original", "dragStartAgain", "originalAgain" }, LabelRecordAction.Labels.Where(l => l != "finished"));
            InputScene.Near(new Vector3(0f, 3f, 0f), (Vector3)LabelRecordAction.Value("finished"));
            InputScene.Near(new Vector3(2f, 0f, 0f), (Vector3)LabelRecordAction.Value("dragStart"));
            InputScene.Near(Vector3.zero, (Vector3)LabelRecordAction.Value("original"));
            InputScene.Near(new Vector3(2f, 0f, 0f), (Vector3)LabelRecordAction.Value("dragStartAgain"));
            InputScene.Near(Vector3.zero, (Vector3)LabelRecordAction.Value("originalAgain"));
        }
    }
}
