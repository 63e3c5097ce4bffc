using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalmScript;
using ResourceManager;
using ResourceManager.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class ResourceScriptTests
    {
        const string Nodes = "ResourceManager.ScriptingNodes.";
        const string Cow = @"{ ""rules"": [ { ""ruleType"": 0, ""reversed"": false, ""filterText"": ""cow"", ""isGlobalParameter"": false } ] }";

        public ResourceScriptTests()
        {
            ResourceScene.Reset();
            CalmScene.AddScreen("screen_A");
            RecordAction.Values.Clear();
        }

        /// <summary>A node of the resource manager's (a short type name) or any other node (a full one), with its port constants.</summary>
        static string Node(string id, string type, string ports = null)
        {
            return string.Format(@"{{ ""id"": ""{0}"", ""type"": ""{1}""{2} }}", id, type.Contains('.') ? type : Nodes + type, ports == null ? "" : @", ""ports"": { " + ports + " }");
        }

        static string Record(string id) { return Node(id, typeof(RecordAction).FullName); }

        /// <summary>Flow links through the nodes in order; a node marked "?" goes on by its "true" output.</summary>
        static IEnumerable<string> Sequence(params string[] ids)
        {
            for (int i = 0; i + 1 < ids.Length; i++)
            {
                string output = ids[i].EndsWith("?") ? @", ""output"": ""true""" : "";
                yield return string.Format(@"{{ ""from"": ""{0}"", ""to"": ""{1}""{2} }}", ids[i].TrimEnd('?'), ids[i + 1].TrimEnd('?'), output);
            }
        }

        static string Data(string from, string output, string to, string input = "value")
        {
            return string.Format(@"{{ ""from"": ""{0}"", ""output"": ""{1}"", ""to"": ""{2}"", ""input"": ""{3}"" }}", from, output, to, input);
        }

        static ScriptComponent Host(IEnumerable<string> nodes, IEnumerable<string> flow, IEnumerable<string> data)
        {
            return CalmScene.Host("{ \"nodes\": [" + string.Join(",", nodes) + "], \"flow\": [" + string.Join(",", flow) + "], \"data\": [" + string.Join(",", data) + "] }");
        }

        [Fact]
        public void GlobalParameterAndFilterRuleNodesReadRulesThroughTheCodec()
        {
            Host(new[]
            {
                Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent"),
                Node("wild", "GlobalParametersCallSetValue", @"""key"": ""wild"", ""value"": ""lion"""),
                Node("kind", "GlobalParametersCallSetValues", @"""key"": ""kind"", ""values"": [ ""{wild}"", ""cow"" ]"),
                Node("get", "GlobalParametersCallGet", @"""key"": ""kind"""), Record("r1"),
                Node("values", "GlobalParametersCallGetValues", @"""key"": ""kind"""), Record("r2"),
                Node("expanded", "GlobalParametersCallGetExpanded", @"""key"": ""kind"""), Record("r3"),
                Node("expandedValues", "GlobalParametersCallGetExpandedValues", @"""key"": ""kind"""), Record("r4"),
                Node("contains", "GlobalParametersCallContainsKey", @"""key"": ""kind"""),
                Node("count", "GlobalParametersGetParameterCount"), Record("r5"),
                Node("keys", "GlobalParametersGetParameterKeys"), Record("r6"),
                Node("rules", "ResourceFilterRulesCreate", @"""rules"": [ { ""ruleType"": 0, ""reversed"": false, ""filterText"": ""kind"", ""isGlobalParameter"": true } ]"),
                Node("matches", "ResourceFilterRulesEvaluateAllMatches", @"""type"": ""UnityEngine.Sprite"""), Record("r7"),
                Node("rule", "ResourceFilterRuleCreate", @"""ruleType"": ""HasTag"", ""reversed"": true, ""filterText"": ""farm"""), Record("r8"),
                Node("tags", "ResourceFilterRulesCallCreateFromTags", @"""tags"": [ ""farm"" ]"),
                Node("farm", "ResourceFilterRulesEvaluateAllMatches", @"""type"": ""UnityEngine.Sprite"""), Record("r9"),
                Node("wilds", "ResourceFilterRulesEvaluateAllMatches", @"""type"": ""UnityEngine.Sprite"", ""rules"": { ""rules"": [ { ""ruleType"": 4, ""reversed"": false, ""filterText"": ""wild"", ""isGlobalParameter"": false } ] }"), Record("r10"),
                Node("remove", "GlobalParametersCallRemove", @"""key"": ""wild"""),
                Node("unexpanded", "GlobalParametersCallGetExpanded", @"""key"": ""kind"""), Record("r11"),
                Node("clear", "GlobalParametersCallClear"),
                Node("none", "GlobalParametersGetParameterCount"), Record("r12"),
            },
            Sequence("activated", "wild", "kind", "get", "r1", "values", "r2", "expanded", "r3", "expandedValues", "r4", "contains?", "count", "r5", "keys", "r6",
                "rules", "matches?", "r7", "rule", "r8", "tags", "farm?", "r9", "wilds?", "r10", "remove?", "unexpanded", "r11", "clear", "none", "r12"),
            new[]
            {
                Data("get", "result", "r1"), Data("values", "result", "r2"), Data("expanded", "result", "r3"), Data("expandedValues", "result", "r4"),
                Data("count", "parameterCount", "r5"), Data("keys", "parameterKeys", "r6"),
                Data("rules", "result", "matches", "rules"), Data("matches", "count", "r7"), Data("rule", "result", "r8"),
                Data("tags", "result", "farm", "rules"), Data("farm", "count", "r9"), Data("wilds", "count", "r10"),
                Data("unexpanded", "result", "r11"), Data("none", "parameterCount", "r12"),
            });

            CalmScene.Activate("screen_A");

            object[] values = RecordAction.Values.ToArray();
            Assert.Equal(12, values.Length);
            Assert.Equal("{wild}", values[0]);
            Assert.Equal(new[] { "{wild}", "cow" }, values[1]);
            Assert.Equal("lion", values[2]);
            Assert.Equal(new[] { "lion", "cow" }, values[3]);
            Assert.Equal(2, values[4]);
            Assert.Equal(new[] { "wild", "kind" }, values[5]);
            Assert.Equal(2, values[6]); // cow and lion
            var rule = (ResourceManager.Rules.ResourceFilterRule)values[7];
            Assert.Equal("farm", rule.FilterText);
            Assert.True(rule.IsMatch(ResourceDatabase.FindResourceWithName("lion")));
            Assert.Equal(2, values[8]); // cow and pig
            Assert.Equal(1, values[9]); // lion
            Assert.Equal("{wild}", values[10]); // no such parameter any more
            Assert.Equal(0, values[11]);
        }

        [Fact]
        public void SpawnerResourceAndStatusNodesSpawnAndDescribeResources()
        {
            var stage = new GameObject("stage");
            new GameObject("camera", typeof(Skybox)).transform.SetParent(stage.transform);
            var slots = new GameObject("slots");
            slots.transform.SetParent(stage.transform);
            new GameObject("slot").transform.SetParent(slots.transform);
            Host(new[]
            {
                Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent"),
                Node("image", "ResourceImageSpriteCallSpawnSprite", @"""name"": ""image"", ""parent"": ""stage"", ""rules"": " + Cow),
                Node("sprite", "ResourceSpriteCallSpawnSprite", @"""name"": ""sprite"", ""parent"": ""stage"", ""rules"": " + Cow),
                Node("sky", "ResourceSkyboxCallSpawnSkybox", @"""parent"": ""stage/camera"", ""rules"": { ""rules"": [ { ""ruleType"": 0, ""filterText"": ""skybox"" } ] }"),
                Node("group", "ResourcePrefabGroupCallSpawnPrefabs", @"""parent"": ""stage/slots"", ""mixedPrefabs"": false, ""allowDuplicates"": false, ""rules"": { ""rules"": [ { ""ruleType"": 0, ""filterText"": ""toy"" } ] }"),
                Node("preload", "ResourcePreloaderCallPreload", @"""name"": ""preload"", ""parent"": ""stage"", ""assetType"": ""UnityEngine.AudioClip"", ""maximumCount"": 0, ""rules"": { ""rules"": [ { ""ruleType"": 0, ""filterText"": ""cow"" } ] }"),
                Node("sound", "ResourceSoundCallPlay2DSound0", @"""tags"": [ ""cow"" ]"),
                Node("loading", "ResourceStatusGetIsLoading"),
                Node("wait", "ResourceStatusWaitForLoading"),
                Node("progress", "ResourceStatusGetLoadingProgress"), Record("r1"),
                Node("name", "ResourceGetName"), Record("r2"),
                Node("path", "ResourceGetPath"), Record("r3"),
                Node("file", "ResourceGetFileName"), Record("r4"),
                Node("extension", "ResourceGetExtension"), Record("r5"),
                Node("tags", "ResourceGetTags"), Record("r6"),
                Node("loaded", "ResourceGetIsLoaded"), Record("r7"),
                Node("isLoading", "ResourceGetIsLoading"), Record("r8"),
                Node("hasTag", "ResourceCallHasTag", @"""tagName"": ""FARM"""),
                Node("inGroup", "ResourceCallIsInGroup", @"""groupName"": ""Animals/Farm"""),
                Node("hasMeta", "ResourceCallHasMetaData", @"""propertyName"": ""sound"""),
                Node("meta", "ResourceCallGetMetaData", @"""propertyName"": ""sound"""), Record("r9"),
                Node("soundName", "ResourceGetName"), Record("r10"),
            },
            Sequence("activated", "image", "sprite", "sky", "group", "preload", "sound", "loading?", "wait", "progress", "r1", "name", "r2", "path", "r3", "file", "r4",
                "extension", "r5", "tags", "r6", "loaded", "r7", "isLoading", "r8", "hasTag?", "inGroup?", "hasMeta?", "meta?", "r9", "soundName", "r10"),
            new[]
            {
                Data("progress", "loadingProgress", "r1"),
                Data("image", "resource", "name", "resource"), Data("name", "name", "r2"),
                Data("image", "resource", "path", "resource"), Data("path", "path", "r3"),
                Data("image", "resource", "file", "resource"), Data("file", "fileName", "r4"),
                Data("image", "resource", "extension", "resource"), Data("extension", "extension", "r5"),
                Data("image", "resource", "tags", "resource"), Data("tags", "tags", "r6"),
                Data("image", "resource", "loaded", "resource"), Data("loaded", "isLoaded", "r7"),
                Data("image", "resource", "isLoading", "resource"), Data("isLoading", "isLoading", "r8"),
                Data("image", "resource", "hasTag", "resource"), Data("image", "resource", "inGroup", "resource"),
                Data("image", "resource", "hasMeta", "resource"), Data("image", "resource", "meta", "resource"), Data("meta", "metaValue", "r9"),
                Data("sound", "resource", "soundName", "resource"), Data("soundName", "name", "r10"),
            });

            CalmScene.Activate("screen_A", 10);

            Assert.Equal(new object[] { 1f, "cow", "Assets/Resources/Animals/Farm/cow.png", "cow.png", ".png", new[] { "animal", "farm", "cow" }, true, false, "moo", "moo" }, RecordAction.Values);
            Assert.Equal("cow", stage.transform.Find("image").GetComponent<Image>().sprite.name);
            Assert.Equal("cow", stage.transform.Find("sprite").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("sky", stage.transform.Find("camera").GetComponent<Skybox>().material.name);
            Assert.Single(slots.GetComponent<ResourcePrefabGroup>().SpawnedObjects);
            Assert.True(ResourceDatabase.FindResourceWithName("moo").IsLoaded);
        }

        [Fact]
        public void EventNodesHearTheTriggerAndPlayTheSpawnEffect()
        {
            var stage = new GameObject("stage");
            var holder = new GameObject("holder");
            holder.transform.SetParent(stage.transform);
            var particles = new GameObject("particles", typeof(ParticleSystem));
            particles.transform.SetParent(stage.transform);
            Boot.Add(stage, typeof(ResourceSpawnEffect), ("resourceParent", holder.transform), ("particleEffectParent", particles.transform));
            ScriptComponent host = Host(new[]
            {
                Node("loaded", "OnResourceLoadedScriptEvent", @"""filterType"": ""UnityEngine.Sprite"""), Record("r1"),
                Node("failed", "OnResourceFailedToLoadScriptEvent"), Record("r2"),
                Node("progress", "OnResourcesLoadingProgressScriptEvent"), Record("r3"),
                Node("all", "OnAllResourcesLoadedScriptEvent"),
                Node("canPlay", "ResourceSpawnEffectGetCanPlayEffect", @"""resource"": ""stage"""),
                Node("play", "ResourceSpawnEffectCallPlaySpawnEffect", @"""resource"": ""stage"", ""spawn"": true"),
                Node("r4", typeof(RecordAction).FullName, @"""value"": ""played"""),
            },
            Sequence("loaded", "r1").Concat(Sequence("failed", "r2")).Concat(Sequence("progress", "r3")).Concat(Sequence("all", "canPlay?", "play?", "r4")),
            new[] { Data("loaded", "spawnedObject", "r1"), Data("failed", "resource", "r2"), Data("progress", "progress", "r3") });
            Type trigger = typeof(ResourceDatabase).Assembly.GetType("ResourceManager.ScriptingNodes.ResourceEventTrigger");
            Type entry = trigger.GetNestedType("EventEntry", BindingFlags.NonPublic);
            var receivers = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entry));
            object receiver = Activator.CreateInstance(entry, true);
            entry.GetField("obj").SetValue(receiver, host);
            receivers.Add(receiver);
            Boot.Add(new GameObject("trigger"), trigger, ("receiverMode", Enum.ToObject(trigger.GetNestedType("ReceiverMode", BindingFlags.NonPublic), 3)), ("eventReceivers", receivers));

            ResourceImageSprite.SpawnSprite("cow", ResourceScene.Tags("cow"), holder.transform);
            ResourceImageSprite.SpawnSprite("none", ResourceScene.Tags("nothing"), holder.transform);
            Engine.RunFrames(60);

            Assert.Contains(RecordAction.Values, v => v is Sprite sprite && sprite.name == "cow");
            Assert.Contains(null, RecordAction.Values); // nothing matched: no resource failed
            Assert.Equal(1f, RecordAction.Values.OfType<float>().Last());
            Assert.Equal("played", RecordAction.Values.Last());
            Assert.Equal(Vector3.one, holder.transform.localScale);
        }
    }
}
