/*
 * Runs the MVVM script nodes end to end. Each test builds a ScriptDefinition graph of nodes, flow
 * links and data links, and hosts it on a ScriptComponent under a shared host object. It then
 * activates screen_A so that the flow starting at the activation event node runs, and checks the
 * scene objects the graph touched. The constructor resets the engine and registers screen_A, so
 * each test starts from the same scene. Players and views must exist before Run, because the nodes
 * find them by object name. Objects made through Own sit under the host and count as the script's
 * own, while objects made elsewhere are refused as scene references.
 */
using System.Collections.Generic;
using CalmScript;
using MVVM.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel, so they can share
    /// the engine state that Boot.Fresh resets.
    /// </summary>
    [Collection("Engine")]
    public class MvvmScriptNodeTests
    {
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";
        /// <summary>
        /// Namespace prefix joined with a node class name to give the node type, as in Nodes +
        /// "ViewModelCreateNode".
        /// </summary>
        const string Nodes = "MVVM.ScriptNodes.";
        const string Playback = "Video.MVVM.VideoPlaybackViewModel";
        /// <summary>
        /// Names PlayerChoice, the test view model declared beside the MVVM tests, so the script
        /// can create it by type name.
        /// </summary>
        const string Choice = "LearningPlatform.Tests.PlayerChoice";
        /// <summary>
        /// A configuration port name: the part after "config-" names the configuration method and
        /// the part after the colon names its parameter. The load-failure test shows that a wrong
        /// parameter name is rejected.
        /// </summary>
        const string SetPlayer = "config-SetVideoPlayerID:playerID";

        /// <summary>
        /// Parent of the ScriptComponent and of every object made by Own; bind nodes accept views
        /// found under it.
        /// </summary>
        readonly GameObject host;

        public MvvmScriptNodeTests()
        {
            Boot.Fresh();
            host = new GameObject("Script Host");
            // Registered here so that Run can activate it; activation is what fires the script's
            // activation event node.
            CalmScene.AddScreen("screen_A");
        }

        /// <summary>
        /// Takes alternating names and values, so Ports("viewModelType", Playback, SetPlayer,
        /// "Player A") gives two ports.
        /// </summary>
        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>A component on a child of the script's host, as the script's own objects are.</summary>
        T Own<T>(string name) where T : Component { return MvvmScene.Child<T>(name, host.transform); }

        /// <summary>Hosts the script as the scene does, runs the flow of the screen's activation and a few frames.</summary>
        ScriptComponent Run(ScriptDefinition script)
        {
            // The definition is turned into text through ToString and handed to the component as a
            // TextAsset in its scriptAsset field, the way a scene asset would supply it.
            var component = (ScriptComponent)Boot.Add(host, typeof(ScriptComponent), ("scriptAsset", new TextAsset(script.ToString()) { name = "MvvmScript" }));
            // Starts the flow chain that begins with the Activated node; graphs without that node
            // only get loaded.
            CalmScene.Activate("screen_A");
            return component;
        }

        /// <summary>
        /// One view model is created on Player A and played, then retargeted to B by the configure
        /// node and to C by the configure-single node, with a play after each. All three players
        /// end up playing because each play reached the player that was current at that moment.
        /// </summary>
        [Fact]
        public void CreateConfigureAndConfigureSingleSetTheVideoPlayerEachPlays()
        {
            VideoPlayer a = MvvmScene.Player("Player A"), b = MvvmScene.Player("Player B"), c = MvvmScene.Player("Player C");

            // Each Data call reads as (source node, target node, target port, source port). Every
            // execute and configure node here takes the single view model from the create node's
            // viewModel output.
            Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, SetPlayer, "Player A"))
                .Then("playA", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Play()"))
                .Then("configure", Nodes + "ViewModelConfigureNode", Ports(SetPlayer, "Player B"))
                .Then("playB", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Play()"))
                .Then("single", Nodes + "ViewModelConfigureSingleNode", Ports("configuration", "Void SetVideoPlayerID(System.String)", SetPlayer, "Player C"))
                .Then("playC", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Play()"))
                .Data("create", "playA", "viewModel", "viewModel").Data("create", "configure", "viewModel", "viewModel")
                .Data("create", "playB", "viewModel", "viewModel").Data("create", "single", "viewModel", "viewModel")
                .Data("create", "playC", "viewModel", "viewModel"));

            Assert.True(a.isPlaying && b.isPlaying && c.isPlaying);
        }

        /// <summary>
        /// Choosing A happens before the bind, so the view model stays on A until chooseB changes
        /// PlayerName. The bind then re-invokes SetVideoPlayerID with "Player B", so TogglePlay
        /// starts B and leaves A stopped.
        /// </summary>
        [Fact]
        public void ConfigureBindDataReinvokesTheConfigurationWhenTheBoundDataChanges()
        {
            VideoPlayer a = MvvmScene.Player("Player A"), b = MvvmScene.Player("Player B");

            // The bind node has two view model inputs: bindViewModel receives the data source
            // (choice), and configureViewModel receives the view model whose configuration is
            // re-run (playback).
            Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("choice", Nodes + "ViewModelCreateNode", Ports("viewModelType", Choice))
                .Then("playback", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, SetPlayer, "Player A"))
                .Then("chooseA", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Choose(System.String)", "args-0", "Player A"))
                .Then("bind", Nodes + "ViewModelConfigureBindNode", Ports(SetPlayer, "System.String PlayerName"))
                .Then("chooseB", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Choose(System.String)", "args-0", "Player B"))
                .Then("play", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void TogglePlay()"))
                .Data("choice", "chooseA", "viewModel", "viewModel").Data("choice", "chooseB", "viewModel", "viewModel")
                .Data("choice", "bind", "bindViewModel", "viewModel").Data("playback", "bind", "configureViewModel", "viewModel")
                .Data("playback", "play", "viewModel", "viewModel"));

            Assert.False(a.isPlaying);
            Assert.True(b.isPlaying);
        }

        /// <summary>
        /// The port names a parameter "id", but SetVideoPlayerID's parameter is playerID. Loading
        /// the script is expected to fail and log an error that names both the node and the port.
        /// </summary>
        [Fact]
        public void ScriptNamingAPortTheNodeDoesNotMakeFailsToLoad()
        {
            ScriptComponent script = null;
            // The graph has no activation node, so the failure can only come from loading, not
            // from running.
            string[] errors = LogCapture.Errors(() => script = Run(new ScriptDefinition()
                .Node("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, "config-SetVideoPlayerID:id", "Player"))));

            // A failed load leaves the component without a script.
            Assert.Null(script.Script);
            Assert.Contains(errors, e => e.Contains("create") && e.Contains("config-SetVideoPlayerID:id"));
        }

        /// <summary>
        /// The loop node has no action port value of its own. Its action comes through a data link
        /// from the actions node's action-SetLooping output, and args-0 supplies true as the first
        /// argument.
        /// </summary>
        [Fact]
        public void ExecuteActionTakesTheActionFromTheActionsNodeAndItsArguments()
        {
            VideoPlayer player = MvvmScene.Player("Player");

            Run(new ScriptDefinition()
                .Node("actions", Nodes + "ViewModelActionsNode", Ports("viewModelType", Playback))
                .Node("activated", Activated).Tails("activated")
                .Then("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, SetPlayer, "Player"))
                .Then("loop", Nodes + "ViewModelExecuteActionNode", Ports("args-0", true))
                .Data("actions", "loop", "action", "action-SetLooping").Data("create", "loop", "viewModel", "viewModel"));

            Assert.True(player.isLooping);
        }

        [Fact]
        public void BindDataMakesTheViewPropertyFollowTheViewModel()
        {
            // Made under the host, so the bind node may target it.
            Text label = Own<Text>("Name Text");

            // The view names the Text by its object's path and class, as the Inspector shows a reference to a component.
            Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("choice", Nodes + "ViewModelCreateNode", Ports("viewModelType", Choice))
                .Then("bind", Nodes + "ViewBindDataNode", Ports("view", "Name Text (Text)", "data-text", "System.String PlayerName"))
                .Then("choose", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Choose(System.String)", "args-0", "Bea"))
                .Data("choice", "bind", "viewModel", "viewModel").Data("choice", "choose", "viewModel", "viewModel"));

            Assert.Equal("Bea", label.text);
        }

        [Fact]
        public void BindActionsMakesAViewEventInvokeTheAction()
        {
            VideoPlayer player = MvvmScene.Player("Player");
            // Made under the host, so its binding is accepted.
            Toggle loop = Own<Toggle>("Loop");
            // Made with no parent, outside the host, so binding it must log an error.
            Toggle stranger = MvvmScene.Child<Toggle>("Stranger");
            string[] errors = LogCapture.Errors(() => Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, SetPlayer, "Player"))
                .Then("bind", Nodes + "ViewBindActionsNode", Ports("view", "Loop", "action-onValueChanged", "Void SetLooping(Boolean)"))
                .Then("bindStranger", Nodes + "ViewBindActionsNode", Ports("view", "Stranger"))
                .Data("create", "bind", "viewModel", "viewModel").Data("create", "bindStranger", "viewModel", "viewModel")));

            // Raises the Toggle's onValueChanged with true, which the binding turns into
            // SetLooping(true).
            loop.isOn = true;
            Assert.True(player.isLooping);
            Assert.Contains(errors, e => e.Contains("scene reference not allowed")); // a view outside the script's object
        }

        /// <summary>
        /// Binding the trigger continues its own flow to the done node, which proves the bind ran.
        /// A later change on the toggle starts a second flow at the observed-event node. That flow
        /// branches on view type and event name along its "true" output, then shows the event's
        /// name and first argument.
        /// </summary>
        [Fact]
        public void EventTriggerSendsTheViewEventToObservedEventExecuted()
        {
            Toggle mute = Own<Toggle>("Mute");
            Text bound = Own<Text>("Bound"), name = Own<Text>("Event"), value = Own<Text>("Value");

            Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("trigger", Nodes + "ViewBindEventTriggerNode", Ports("view", "Mute", "event", "onValueChanged"))
                .Then("done", "TextSetText", Ports("text", "Bound", "text_2", "bound"))
                .Node("executed", Nodes + "ObservedEventExecutedNode").Tails("executed")
                .Then("compare", Nodes + "EventNameBranchNode", Ports("viewType", "UnityEngine.UI.Toggle", "eventNameB", "onValueChanged"), "true")
                .Then("showName", "TextSetText", Ports("text", "Event"))
                .Then("showValue", "TextSetText", Ports("text", "Value"))
                .Data("executed", "compare", "eventNameA", "eventName").Data("executed", "showName", "text_2", "eventName")
                .Data("executed", "showValue", "text_2", "argumentOnePort"));
            Assert.Equal("bound", bound.text);

            mute.isOn = true;
            // The observed-event flow is given three frames to run before its texts are read.
            Engine.RunFrames(3);
            Assert.Equal("onValueChanged", name.text);
            Assert.Equal("True", value.text);
        }

        /// <summary>
        /// The observe node watches IsPlaying, named by the data node's data-IsPlaying output. Play
        /// followed by UpdatePlayerState refreshes IsPlaying to true. That raises the changed
        /// event, which passes the name comparison and writes the value as text.
        /// </summary>
        [Fact]
        public void ObserveDataSendsTheChangesToObservedDataChanged()
        {
            MvvmScene.Player("Player");
            Text value = Own<Text>("Value");

            Run(new ScriptDefinition()
                .Node("data", Nodes + "ViewModelDataNode", Ports("viewModelType", Playback))
                .Node("activated", Activated).Tails("activated")
                .Then("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", Playback, SetPlayer, "Player"))
                .Then("observe", Nodes + "ObserveDataNode")
                .Then("play", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void Play()"))
                .Then("update", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void UpdatePlayerState()"))
                .Node("changed", Nodes + "ObserveDataChangedNode").Tails("changed")
                .Then("compare", Nodes + "DataNameBranchNode", Ports("viewModelType", Playback), "true")
                .Then("show", "TextSetText", Ports("text", "Value"))
                .Data("create", "observe", "viewModel", "viewModel").Data("data", "observe", "data", "data-IsPlaying")
                .Data("create", "play", "viewModel", "viewModel").Data("create", "update", "viewModel", "viewModel")
                .Data("changed", "compare", "dataNameA", "dataName").Data("data", "compare", "dataNameB", "data-IsPlaying")
                .Data("changed", "show", "text_2", "dataValue"));
            // The data-changed flow is given three frames to run before the text is read.
            Engine.RunFrames(3);

            Assert.Equal("True", value.text);
        }

        /// <summary>
        /// Values written through the GameObject payload node and through the view model payload
        /// node are read back by the matching getters. An id that was never set reads as empty
        /// text.
        /// </summary>
        [Fact]
        public void PayloadNodesSetAndGetPayloadOnObjects()
        {
            var entry = new GameObject("Entry");
            // Parented without keeping world position; placed under the host so the payload nodes
            // can find it by name.
            entry.transform.SetParent(host.transform, false);
            Text byObject = Own<Text>("By Object"), byBehaviour = Own<Text>("By Behaviour"), byPayload = Own<Text>("By Payload");

            Run(new ScriptDefinition()
                .Node("activated", Activated).Tails("activated")
                .Then("set", Nodes + "GameObjectCallSetPayload", Ports("gameObject", "Entry", "id", "ProfileID", "data", "7"))
                .Then("getObject", Nodes + "GameObjectCallGetPayload", Ports("gameObject", "Entry", "id", "ProfileID"))
                .Then("showObject", "TextSetText", Ports("text", "By Object"))
                .Then("setPayload", Nodes + "ViewModelPayloadCallSetPayload", Ports("viewModelPayload", "Entry", "id", "Name", "data", "Bea"))
                .Then("getBehaviour", Nodes + "MonoBehaviourCallGetPayload", Ports("monoBehaviour", "Entry", "id", "Name"))
                .Then("showBehaviour", "TextSetText", Ports("text", "By Behaviour"))
                .Then("getPayload", Nodes + "ViewModelPayloadCallGetPayload", Ports("viewModelPayload", "Entry", "id", "Missing"))
                .Then("showPayload", "TextSetText", Ports("text", "By Payload"))
                .Data("getObject", "showObject", "text_2").Data("getBehaviour", "showBehaviour", "text_2")
                .Data("getPayload", "showPayload", "text_2"));

            Assert.Equal("7", byObject.text);
            Assert.Equal("Bea", byBehaviour.text);
            // Missing was never set, so the getter's result is shown as an empty string.
            Assert.Equal("", byPayload.text);
            // The value written by the script is visible through PayloadHelper on the same
            // GameObject.
            Assert.Equal("7", PayloadHelper.GetPayload(entry, "ProfileID"));
        }
    }
}
