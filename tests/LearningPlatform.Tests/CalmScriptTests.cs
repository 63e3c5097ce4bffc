/*
 * Tests of the JSON-defined node scripts. CalmScene builds screens and a ScriptComponent that
 * holds the script text; activating a screen fires the script's screen-activated event, and the
 * test then runs a few frames. The node tests check the built-in first-play and screen-navigation
 * nodes; the rule tests use two test-only nodes, one recording its inputs into static fields and
 * one waiting frames, to check data links, constants read from text, a busy event, and what is
 * logged for broken scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppSystem;
using CalmScript;
using Screens;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Scene set-up shared by the CalmScript tests: screens and script hosts as a scene holds them.</summary>
    static class CalmScene
    {
        public static void Reset()
        {
            Boot.Fresh();
        }

        /// <summary>A BasicScreen with the given ID, registered with the ScreenManager when it awakes.</summary>
        public static void AddScreen(string id)
        {
            // The screen type is given by name and resolved at run time in the screens assembly.
            Boot.Add(new GameObject(id), "Screens.BasicScreen", ("uniqueScreenID", id));
        }

        /// <summary>A ScriptComponent holding the script definition, as the scene loader sets it up before Awake.</summary>
        public static ScriptComponent Host(string definition)
        {
            // The script text is set before the host wakes; the tests below find Script already
            // null on a load error right after this call.
            return (ScriptComponent)Boot.Add(new GameObject("Script Host"), typeof(ScriptComponent), ("scriptAsset", new TextAsset(definition) { name = "TestScript" }));
        }

        /// <summary>Activates a screen as the app does, and runs frames for the script to react.</summary>
        public static void Activate(string id, int frames = 3)
        {
            ScreenManager.Global.SetActiveScreen(id);
            Engine.RunFrames(frames);
        }
    }

    [Collection("Engine")]
    public class CalmScriptNodeTests
    {
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";

        /// <summary>
        /// xUnit makes an instance per test, so each test gets a fresh scene with three screens.
        /// </summary>
        public CalmScriptNodeTests()
        {
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            CalmScene.AddScreen("screen_B");
            CalmScene.AddScreen("screen_C");
        }

        [Fact]
        public void FirstPlayNodesBranchOnTheFlagAndSetIt()
        {
            // The flag is turned on first so the first activation takes the true branch.
            FirstPlayPersistence.SetFirstPlayStatusOn();
            CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": """ + Activated + @""" },
                    { ""id"": ""first"", ""type"": ""AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceGetAction"" },
                    { ""id"": ""off"", ""type"": ""AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceSetAction"", ""ports"": { ""firstPlayStatusPort"": ""false"" } },
                    { ""id"": ""on"", ""type"": ""AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceSetAction"", ""ports"": { ""firstPlayStatus"": true } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""first"" },
                    { ""from"": ""first"", ""output"": ""true"", ""to"": ""off"" },
                    { ""from"": ""first"", ""output"": ""false"", ""to"": ""on"" }
                ]
            }");

            // The flag is true, so the "off" node runs and turns it off.
            CalmScene.Activate("screen_A");
            Assert.False(FirstPlayPersistence.GetFirstPlayStatus());

            // Now false, so the "on" node runs and turns it back on.
            CalmScene.Activate("screen_B");
            Assert.True(FirstPlayPersistence.GetFirstPlayStatus());
        }

        [Fact]
        public void ScreensNodesActivateScreensAndGoBack()
        {
            // The flag gates the chain: the first activation turns it off, so the activations the
            // chain itself causes find it false, and the false output leads nowhere.
            FirstPlayPersistence.SetFirstPlayStatusOn();
            CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": """ + Activated + @""" },
                    { ""id"": ""first"", ""type"": ""AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceGetAction"" },
                    { ""id"": ""off"", ""type"": ""AppSystem.ScriptingNodes.Actions.FirstPlayPersistenceSetAction"", ""ports"": { ""firstPlayStatus"": ""false"" } },
                    { ""id"": ""toB"", ""type"": ""Screens.ScriptingNodes.ActivateScreenAction"", ""ports"": { ""screenID"": ""screen_B"" } },
                    { ""id"": ""back"", ""type"": ""Screens.ScriptingNodes.ActivatePreviousScreenAction"" },
                    { ""id"": ""toC"", ""type"": ""Screens.ScriptingNodes.ActivateScreenParameterAction"", ""ports"": { ""screenID"": ""screen_C"" } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""first"" },
                    { ""from"": ""first"", ""output"": ""true"", ""to"": ""off"" },
                    { ""from"": ""off"", ""to"": ""toB"" },
                    { ""from"": ""toB"", ""to"": ""back"" },
                    { ""from"": ""back"", ""to"": ""toC"" }
                ],
                ""data"": [ { ""from"": ""activated"", ""output"": ""screenIDPort"", ""to"": ""toC"", ""input"": ""parameter"" } ]
            }");

            CalmScene.Activate("screen_A");

            ScreenManager manager = ScreenManager.Global;
            // The data link gives the C node screen_A's ID as its parameter.
            Assert.Equal("screen_C", manager.CurrentActiveScreen.ScreenID);
            Assert.Equal("screen_A", manager.ScreenActivation.ActiveScreenParameter);
            // Four activations: A, then B, A again via the back node, then C.
            Assert.Equal(4, manager.ScreenActivation.Sequence); // A, then B, A again, C
            Assert.Equal("screen_A", manager.Stack.Pop().ID);
            Assert.Equal("", manager.Stack.Peek());
        }
    }

    /// <summary>Test-only node: records the value it gets and its typed constants, in flow order.</summary>
    [ScriptNode("Actions/Tests/Record", "Records its inputs.", OldClassFullName = "Tests.Record")]
    sealed class RecordAction : ScriptAction
    {
        /// <summary>
        /// Static, so records survive the node instance; the rule tests' constructor clears it.
        /// </summary>
        public static readonly List<object> Values = new List<object>();

        [AllowNull, ScriptPort("value", "The value to record.")]
        readonly InputPort<object> value = new InputPort<object>();

        [ScriptPort("kind", "An enum constant to record.")]
        readonly InputPort<LogType> kind = new InputPort<LogType>(LogType.Log);

        [ScriptPort("point", "A struct constant to record.")]
        readonly InputPort<Vector2> point = new InputPort<Vector2>();

        public static LogType Kind;
        public static Vector2 Point;

        protected override void OnExecuted()
        {
            Values.Add(value.GetValue());
            // The port is assigned directly, which relies on InputPort converting to its value
            // type.
            Kind = kind;
            Point = point;
            // Done within the same call, so the flow continues without waiting a frame.
            SetAsDone();
        }
    }

    /// <summary>Test-only latent node: ends from Update once it ran the given number of frames.</summary>
    [ScriptNode("Actions/Tests/Wait Frames", "Waits for frames.")]
    sealed class WaitFramesAction : ScriptAction
    {
        public static int Executions;

        [AllowOnlyPositive, ScriptPort("frames", "Frames to wait.")]
        readonly InputPort<int> frames = new InputPort<int>(1);

        /// <summary>
        /// Reset on each execution so a rerun waits the full count again.
        /// </summary>
        int waited;

        protected override void OnExecuted()
        {
            Executions++;
            waited = 0;
        }

        public override void Update(float dt)
        {
            // Counts Update calls after execution; with frames = 10 it ends on the tenth, and with
            // 1 on the first.
            if (++waited >= frames)
            {
                SetAsDone();
            }
        }
    }

    [Collection("Engine")]
    public class CalmScriptRuleTests
    {
        /// <summary>
        /// Opens the JSON with the screen-activated node and leaves the nodes array open for each
        /// test to complete.
        /// </summary>
        const string Head = @"{ ""nodes"": [ { ""id"": ""activated"", ""type"": ""Screens.ScriptingNodes.ScreenActivatedEvent"" },";

        public CalmScriptRuleTests()
        {
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            CalmScene.AddScreen("screen_B");
            // The test nodes keep their records in static fields, so they are cleared for every
            // test.
            RecordAction.Values.Clear();
            WaitFramesAction.Executions = 0;
        }

        [Fact]
        public void DataLinkReadsTheUpstreamOutputWhenTheNodeRuns()
        {
            CalmScene.Host(Head + @"
                { ""id"": ""record"", ""type"": ""LearningPlatform.Tests.RecordAction"" } ],
                ""flow"": [ { ""from"": ""activated"", ""to"": ""record"" } ],
                ""data"": [ { ""from"": ""activated"", ""output"": ""Screen ID"", ""to"": ""record"", ""input"": ""value"" } ] }");

            CalmScene.Activate("screen_A");
            CalmScene.Activate("screen_B");

            // Each activation records the ID of the screen it was fired for.
            Assert.Equal(new object[] { "screen_A", "screen_B" }, RecordAction.Values);
        }

        [Fact]
        public void EnumAndStructConstantsAreReadFromTheirText()
        {
            CalmScene.Host(Head + @"
                { ""id"": ""record"", ""type"": ""Tests.Record"", ""ports"": { ""kind"": ""Warning"", ""point"": { ""x"": 1.5, ""y"": -2 } } } ],
                ""flow"": [ { ""from"": ""activated"", ""to"": ""record"" } ] }");

            CalmScene.Activate("screen_A");

            Assert.Equal(LogType.Warning, RecordAction.Kind);
            Assert.Equal(new Vector2(1.5f, -2f), RecordAction.Point);
        }

        [Fact]
        public void BusyEventWaitsForItsFlowToEnd()
        {
            CalmScene.Host(Head + @"
                { ""id"": ""wait"", ""type"": ""LearningPlatform.Tests.WaitFramesAction"", ""ports"": { ""frames"": 10 } },
                { ""id"": ""record"", ""type"": ""LearningPlatform.Tests.RecordAction"" } ],
                ""flow"": [ { ""from"": ""activated"", ""to"": ""wait"" }, { ""from"": ""wait"", ""to"": ""record"" } ] }");

            // Each activation runs three frames, six in all, fewer than the ten the wait node
            // needs.
            CalmScene.Activate("screen_A");
            CalmScene.Activate("screen_B");
            // The second activation comes while the flow is still waiting, so the wait node has
            // run only once.
            Assert.Equal(1, WaitFramesAction.Executions);
            Assert.Empty(RecordAction.Values);

            // After 25 more frames the first flow finishes, the waiting event runs its flow, and
            // both reach the record node.
            Engine.RunFrames(25);
            Assert.Equal(2, WaitFramesAction.Executions);
            Assert.Equal(2, RecordAction.Values.Count);
        }

        [Fact]
        public void LoadErrorsStopTheScriptAndPortErrorsAreLogged()
        {
            const string Record = @"{ ""id"": ""record"", ""type"": ""LearningPlatform.Tests.RecordAction"" }";
            // Each broken script with text that must appear in a logged error: a duplicate node
            // id, a flow from an output the node lacks, a data link from a string output to a
            // Vector2 input, and an int port given text.
            var broken = new (string definition, string error)[]
            {
                (Head + @"{ ""id"": ""activated"", ""type"": ""Tests.Record"" } ] }", "Two nodes with id activated"),
                (Head + Record + @" ], ""flow"": [ { ""from"": ""activated"", ""output"": ""done"", ""to"": ""record"" } ] }", "no flow output done"),
                (Head + Record + @" ], ""data"": [ { ""from"": ""activated"", ""output"": ""Screen ID"", ""to"": ""record"", ""input"": ""point"" } ] }", "can't go to"),
                (Head + @"{ ""id"": ""wait"", ""type"": ""LearningPlatform.Tests.WaitFramesAction"", ""ports"": { ""frames"": ""many"" } } ] }", "port frames"),
            };
            using (var log = new LogCapture())
            {
                foreach (var (definition, error) in broken)
                {
                    // A load error leaves the host with no script.
                    Assert.Null(CalmScene.Host(definition).Script);
                    Assert.Contains(log.Texts(LogType.Error), t => t.Contains(error));
                }
            }

            using (var log = new LogCapture())
            {
                CalmScene.Host(Head + @"
                    { ""id"": ""set"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text_2"": ""Hello"" } },
                    { ""id"": ""missing"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Canvas/Missing"", ""text_2"": ""Hello"" } },
                    { ""id"": ""wait"", ""type"": ""LearningPlatform.Tests.WaitFramesAction"", ""ports"": { ""frames"": -1 } },
                    " + Record + @" ],
                    ""flow"": [ { ""from"": ""activated"", ""to"": ""missing"" }, { ""from"": ""missing"", ""to"": ""record"" } ] }");
                // The text before "node " is cut off, so only each warning's node and port part is
                // compared.
                Assert.Equal(new[] { "node set (Set Text Text): text: No value is set.", "node wait (Wait Frames): frames: The value must not be negative." },
                    log.Texts(LogType.Warning).Select(t => t.Substring(t.IndexOf("node "))));

                CalmScene.Activate("screen_A");
                // The missing scene object is reported as an error when the node runs.
                Assert.Contains(log.Texts(LogType.Error), t => t.Contains("no scene object Canvas/Missing"));
                // Even so the flow goes on to the record node, once.
                Assert.Single(RecordAction.Values);
            }
        }
    }
}
