/*
 * Tests the base class for backend request nodes in the scripting graph. PingScriptAction builds a
 * ping request from its endpoint input. Run hosts a graph on a screen that starts the ping when
 * the screen activates and records what the success, failure and done outputs produce, with the
 * failure fed the request's error.
 */
using System;
using System.Collections.Generic;
using BackendAPI;
using BackendAPI.ScriptingNodes;
using BackendServer;
using CalmScript;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>A request node as the app's node libraries subclass the request base: pings an endpoint.</summary>
    [ScriptNode("Actions/Backend/Ping", "Pings a backend endpoint.")]
    class PingScriptAction : APIRequestScriptAction<int>
    {
        /// <summary>
        /// "endpoint" is the port name the graph JSON sets under "ports".
        /// </summary>
        [ScriptPort("endpoint", "The endpoint's URL.")]
        InputPort<string> endpoint = new InputPort<string>();

        protected override APIRequest ExecuteRequest()
        {
            // Only builds and returns the request; the base class runs it and fires the outputs.
            return Backend.Ping(endpoint.GetValue());
        }
    }

    [Collection("Engine")]
    public class BackendScriptingTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        static List<object> Run(string endpoint)
        {
            // The recorded values are a shared static list, so they are cleared before each graph
            // runs.
            RecordAction.Values.Clear();
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            // The endpoint is put into the JSON as it is. The data link passes ping's "error"
            // output into the failure recorder's "value".
            CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": ""Screens.ScriptingNodes.ScreenActivatedEvent"" },
                    { ""id"": ""ping"", ""type"": ""LearningPlatform.Tests.PingScriptAction"", ""ports"": { ""endpoint"": """ + endpoint + @""" } },
                    { ""id"": ""success"", ""type"": ""LearningPlatform.Tests.RecordAction"", ""ports"": { ""value"": ""success"" } },
                    { ""id"": ""failure"", ""type"": ""LearningPlatform.Tests.RecordAction"" },
                    { ""id"": ""done"", ""type"": ""LearningPlatform.Tests.RecordAction"", ""ports"": { ""value"": ""done"" } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""ping"" },
                    { ""from"": ""ping"", ""output"": ""onSuccess"", ""to"": ""success"" },
                    { ""from"": ""ping"", ""output"": ""onFailure"", ""to"": ""failure"" },
                    { ""from"": ""ping"", ""output"": ""done"", ""to"": ""done"" }
                ],
                ""data"": [ { ""from"": ""ping"", ""output"": ""error"", ""to"": ""failure"", ""input"": ""value"" } ]
            }");

            CalmScene.Activate("screen_A", 1);
            // Runs frames until "done" is recorded, so the returned list also shows whether
            // success or failure came first.
            Boot.FramesUntil(() => RecordAction.Values.Contains("done"));
            return RecordAction.Values;
        }

        [Fact]
        public void RequestNodeRunsItsRequestAndTriggersSuccessOrFailureBeforeDone()
        {
            Assert.Equal(new[] { "success", "done" }, Run(server.BaseUrl));
            // A port where nothing listens makes the request fail with the connect-failure code.
            Assert.Equal(new[] { "WEBREQUEST_CONNECT_FAILURE", "done" }, Run("http://localhost:" + BackendStandIn.ClosedPort() + "/"));
        }
    }
}
