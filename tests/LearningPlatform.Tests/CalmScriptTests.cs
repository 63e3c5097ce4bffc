using System;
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
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;

        public static void Reset()
        {
            Engine.Reset();
            typeof(ScreenManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>A BasicScreen with the given ID, registered with the ScreenManager when it awakes.</summary>
        public static void AddScreen(string id)
        {
            var go = new GameObject(id);
            go.SetActive(false);
            Component screen = go.AddComponent(typeof(ScreenManager).Assembly.GetType("Screens.BasicScreen"));
            screen.GetType().GetField("uniqueScreenID", Fields).SetValue(screen, id);
            go.SetActive(true);
        }

        /// <summary>A ScriptComponent holding the script definition, as the scene loader sets it up before Awake.</summary>
        public static ScriptComponent Host(string definition)
        {
            var go = new GameObject("Script Host");
            go.SetActive(false);
            var host = go.AddComponent<ScriptComponent>();
            typeof(ScriptComponent).GetField("scriptAsset", Fields).SetValue(host, new TextAsset(definition) { name = "TestScript" });
            go.SetActive(true);
            return host;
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

            CalmScene.Activate("screen_A");
            Assert.False(FirstPlayPersistence.GetFirstPlayStatus());

            CalmScene.Activate("screen_B");
            Assert.True(FirstPlayPersistence.GetFirstPlayStatus());
        }
    }
}
