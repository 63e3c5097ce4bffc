/*
 * Builds JSON script definitions with a small fluent builder, hosts them in the scene and
 * activates a screen to check what the CalmScript UI nodes did to real Unity UI components.
 * ScriptDefinition collects nodes, flow links and data links in three lists, and its tails list
 * decides which nodes the next Then is linked from, so branches can be joined and a straight chain
 * needs no explicit Flow calls. The first test runs a script that branches on the first-play
 * status and then reads and writes Text, InputField, Image, Toggle and Selectable values, once for
 * each status. The second test finds the UI action types by reflection, chains them all with no
 * ports set, probes their outputs into Text children and expects default values and a run that
 * reaches the final marker node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using AppSystem;
using CalmScript;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Writes a script definition: nodes chained in flow order, with data links and probes.</summary>
    sealed class ScriptDefinition
    {
        /// <summary>
        /// Null properties are left out of the JSON, so a node built without ports or a flow link
        /// on the default output carries no key for them.
        /// </summary>
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        readonly List<object> nodes = new List<object>();
        readonly List<object> flow = new List<object>();
        readonly List<object> data = new List<object>();
        /// <summary>
        /// The (node id, output) pairs that the next Then links from; a null output means the
        /// default one, and an empty list gives the first Then no incoming flow.
        /// </summary>
        List<(string id, string output)> tails = new List<(string, string)>();

        public ScriptDefinition Node(string id, string type, IDictionary<string, object> ports = null)
        {
            // A type without a dot gets the CalmScript namespace, so "TextSetText" becomes
            // "CalmScript.TextSetText", while full names such as the screen event stay as written.
            nodes.Add(new { id, type = type.Contains('.') ? type : "CalmScript." + type, ports });
            return this;
        }

        public ScriptDefinition Flow(string from, string to, string output = null)
        {
            flow.Add(new { from, output, to });
            return this;
        }

        public ScriptDefinition Data(string from, string to, string input, string output = "result")
        {
            // The output defaults to "result", the port name used for single-output getters in
            // these tests.
            data.Add(new { from, output, to, input });
            return this;
        }

        /// <summary>The next node of <see cref="Then"/> follows these (on the given outputs, or the only one).</summary>
        public ScriptDefinition Tails(params string[] ids)
        {
            // Replaces the tails with the given ids on their default outputs; the first test uses
            // it to join the "welcome" and "back" branches into one next node.
            tails = ids.Select(id => (id, (string)null)).ToList();
            return this;
        }

        public ScriptDefinition Then(string id, string type, IDictionary<string, object> ports = null, params string[] outputs)
        {
            Node(id, type, ports);
            foreach (var tail in tails) Flow(tail.id, id, tail.output);
            // After linking, the new node is the only tail, or with outputs given (such as "true"
            // and "false") one tail per output, so the next node follows either branch.
            tails = outputs.Length == 0 ? new List<(string, string)> { (id, null) } : outputs.Select(o => (id, o)).ToList();
            return this;
        }

        /// <summary>Writes an output of a node into the Text at the probe path, next in the flow.</summary>
        public ScriptDefinition Probe(string id, string from, string probePath, string output = "result")
        {
            // The probe is a TextSetText whose "text" port names the target path, and the data
            // link feeds the probed output into its "text_2" port; being added by Then, it also
            // becomes the next tail.
            Then(id, "TextSetText", Ports("text", probePath)).Data(from, id, "text_2", output);
            return this;
        }

        public static Dictionary<string, object> Ports(params object[] namesAndValues)
        {
            var ports = new Dictionary<string, object>();
            // Reads the arguments as name, value pairs; a repeated name makes Dictionary.Add
            // throw.
            for (int i = 0; i < namesAndValues.Length; i += 2) ports.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return ports;
        }

        public override string ToString() { return JsonSerializer.Serialize(new { nodes, flow, data }, Options); }
    }

    [Collection("Engine")]
    public class CalmScriptUiTests
    {
        /// <summary>
        /// Contains a dot, so Node and Then keep it unprefixed.
        /// </summary>
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";

        public CalmScriptUiTests()
        {
            // Every test starts from a reset scene with two screens, so the first test can
            // activate a second screen and run the script again.
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            CalmScene.AddScreen("screen_B");
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        [Fact]
        public void ScreenActivationRunsTheFirstPlayBranchThroughTextImageToggleAndInputField()
        {
            // With first play on, the "true" output leads to the "welcome" node.
            FirstPlayPersistence.SetFirstPlayStatusOn();
            Transform canvas = new GameObject("Canvas", typeof(Canvas)).transform;
            Text title = MvvmScene.Child<Text>("Title", canvas), echo = MvvmScene.Child<Text>("Echo", canvas);
            MvvmScene.Child<Image>("Bar", canvas);
            Image copy = MvvmScene.Child<Image>("Copy", canvas);
            Toggle check = MvvmScene.Child<Toggle>("Check", canvas);
            InputField field = MvvmScene.Child<InputField>("Name", canvas);
            // "Welcome!" has eight characters, so this limit turns the title into "Welcome" when
            // it is copied into the field.
            field.characterLimit = 7;
            // Starts locked so that the unlock node, fed by the toggle's value, has a visible
            // effect.
            field.interactable = false;
            var edits = new List<string>();
            var flips = new List<bool>();
            // The listeners record every value change, which shows how many times each component
            // really changed over the two activations.
            field.onValueChanged.AddListener(edits.Add);
            check.onValueChanged.AddListener(flips.Add);

            // activated, then first, splits into welcome or back; both rejoin at readTitle, and
            // the chain goes on through the getter and setter pairs with data links.
            CalmScene.Host(new ScriptDefinition()
                .Node("activated", Activated)
                .Node("first", "AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceGetAction")
                .Node("welcome", "TextSetText", Ports("text", "Canvas/Title", "text_2", "Welcome!"))
                .Node("back", "TextSetText", Ports("text", "Canvas/Title", "text_2", "Welcome back"))
                .Flow("activated", "first").Flow("first", "welcome", "true").Flow("first", "back", "false")
                .Tails("welcome", "back")
                .Then("readTitle", "TextGetText", Ports("text", "Canvas/Title"))
                .Then("name", "InputFieldSetText", Ports("inputField", "Canvas/Name")).Data("readTitle", "name", "text")
                .Then("fill", "ImageSetFillAmount", Ports("image", "Canvas/Bar", "fillAmount", 0.25))
                .Then("readFill", "ImageGetFillAmount", Ports("image", "Canvas/Bar"))
                .Then("copyFill", "ImageSetFillAmount", Ports("image", "Canvas/Copy")).Data("readFill", "copyFill", "fillAmount")
                .Then("check", "ToggleSetIsOn", Ports("toggle", "Canvas/Check", "isOn", true))
                .Then("readCheck", "ToggleGetIsOn", Ports("toggle", "Canvas/Check"))
                .Then("unlock", "SelectableSetInteractable", Ports("selectable", "Canvas/Name")).Data("readCheck", "unlock", "interactable")
                .Then("readName", "InputFieldGetText", Ports("inputField", "Canvas/Name"))
                .Then("echo", "TextSetText", Ports("text", "Canvas/Echo")).Data("readName", "echo", "text_2")
                .ToString());

            CalmScene.Activate("screen_A");
            // Expected results of the first run: the title from the true branch, the field cut to
            // seven characters, the fill of 0.25 copied, the toggle turned on, the field unlocked
            // and its text echoed.
            Assert.Equal("Welcome!", title.text);
            Assert.Equal(new[] { "Welcome" }, edits);
            Assert.Equal(0.25f, copy.fillAmount);
            Assert.Equal(new[] { true }, flips);
            Assert.True(field.interactable);
            Assert.Equal("Welcome", echo.text);

            FirstPlayPersistence.SetFirstPlayStatusOff();
            // With the status off and another screen activated, the "false" branch writes "Welcome
            // back" instead.
            CalmScene.Activate("screen_B");
            Assert.Equal("Welcome back", title.text);
            // "Welcome back" cut to seven characters is "Welcome" again and the toggle is already
            // on, so neither listener records a second change.
            Assert.Single(edits);
            Assert.Single(flips);
        }

        [Fact]
        public void EveryUiNodeWithoutItsComponentLeavesTheDefaultAndEnds()
        {
            var probes = new GameObject("Probes").transform;
            Text marker = MvvmScene.Child<Text>("Marker", probes);
            // The chain starts at the activation event, so each UI node added below follows it in
            // flow order.
            var script = new ScriptDefinition().Then("activated", Activated);
            var expectations = new List<(Text text, string expected, string node)>();
            // Every ScriptAction whose node path lies under "Actions/UI/", sorted by name so the
            // chain order is the same on every run.
            Type[] nodes = typeof(ScriptAction).Assembly.GetTypes()
                .Where(t => typeof(ScriptAction).IsAssignableFrom(t) && t.GetCustomAttribute<ScriptNodeAttribute>()?.Path.StartsWith("Actions/UI/") == true)
                .OrderBy(t => t.Name).ToArray();
            foreach (Type node in nodes)
            {
                // Port fields are those marked with ScriptPortAttribute, whether public or not.
                FieldInfo[] ports = node.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(f => f.IsDefined(typeof(ScriptPortAttribute))).ToArray();
                // Each node joins the chain with no ports set; branch actions add both "true" and
                // "false" as tails, so the next node runs whichever way they go.
                script.Then(node.Name, node.FullName, null, typeof(BranchScriptAction).IsAssignableFrom(node) ? new[] { "true", "false" } : new string[0]);
                // The component type is the generic argument of the first InputPort field; nodes
                // without one or with a value-type one stay in the chain but get no probes.
                Type subject = ports.Select(f => f.FieldType).FirstOrDefault(t => t.Name.StartsWith("InputPort"))?.GetGenericArguments()[0];
                if (subject == null || subject.IsValueType) continue;
                foreach (FieldInfo output in ports.Where(f => f.FieldType.Name.StartsWith("OutputPort")))
                {
                    Type type = output.FieldType.GetGenericArguments()[0];
                    // A value-type output is expected as its default's text, such as "0" for an
                    // int or "False" for a bool; a reference output gives an empty text;
                    // InputFieldGetAsteriskChar is expected to give "*".
                    string expected = node.Name == "InputFieldGetAsteriskChar" ? "*" : type.IsValueType ? Activator.CreateInstance(type).ToString() : "";
                    expectations.Add((MvvmScene.Child<Text>(node.Name, probes), expected, node.Name));
                    script.Probe("probe " + node.Name, node.Name, "Probes/" + node.Name, output.Name);
                }
            }
            // Set last in the flow, so "ended" appears only if every node before it let the flow
            // go on.
            script.Then("marker", "TextSetText", Ports("text", "Probes/Marker", "text_2", "ended"));

            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            // Pins the number of UI nodes found, so adding or removing a node type makes this test
            // fail until the count is updated.
            Assert.Equal(251, nodes.Length);
            Assert.Equal("ended", marker.text);
            foreach (var probe in expectations) Assert.True(probe.expected == probe.text.text, probe.node + " gave " + probe.text.text);
        }
    }
}
