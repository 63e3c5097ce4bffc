/*
 * Runs CalmScript graphs built with ScriptDefinition on screen_A and checks the resource manager's
 * scripting nodes by the values they pass to RecordAction. Each graph starts from a
 * screen-activation or resource event node and chains further nodes with Then. Data links one
 * node's output to another's input. Every Record node appends its input to RecordAction.Values, so
 * a test reads its results in chain order. The constructor resets the resources, adds the screen
 * and clears the recorded values before each test.
 */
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
        /// <summary>
        /// Type-name prefix of the resource scripting nodes.
        /// </summary>
        const string Nodes = "ResourceManager.ScriptingNodes.";
        /// <summary>
        /// Type name of the recording node; its value input is what lands in RecordAction.Values.
        /// </summary>
        const string Record = "LearningPlatform.Tests.RecordAction";

        public ResourceScriptTests()
        {
            ResourceScene.Reset();
            CalmScene.AddScreen("screen_A");
            RecordAction.Values.Clear();
        }

        /// <summary>
        /// Names and values alternate, as in Ports("key", "kind").
        /// </summary>
        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>Filter rules of one rule, as a script's port holds them.</summary>
        static object Rules(int ruleType, string filterText)
        {
            // One rule with the given type number and text, not reversed and not read from a
            // global parameter.
            return new { rules = new[] { new { ruleType, reversed = false, filterText, isGlobalParameter = false } } };
        }

        [Fact]
        public void GlobalParameterAndFilterRuleNodesReadRulesThroughTheCodec()
        {
            // Sets wild to lion and kind to "{wild}" and cow, reads kind back raw and expanded,
            // then filters, removes and clears.
            CalmScene.Host(new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("wild", Nodes + "GlobalParametersCallSetValue", Ports("key", "wild", "value", "lion"))
                .Then("kind", Nodes + "GlobalParametersCallSetValues", Ports("key", "kind", "values", new[] { "{wild}", "cow" }))
                .Then("get", Nodes + "GlobalParametersCallGet", Ports("key", "kind")).Then("r1", Record).Data("get", "r1", "value")
                .Then("values", Nodes + "GlobalParametersCallGetValues", Ports("key", "kind")).Then("r2", Record).Data("values", "r2", "value")
                .Then("expanded", Nodes + "GlobalParametersCallGetExpanded", Ports("key", "kind")).Then("r3", Record).Data("expanded", "r3", "value")
                .Then("expandedValues", Nodes + "GlobalParametersCallGetExpandedValues", Ports("key", "kind")).Then("r4", Record).Data("expandedValues", "r4", "value")
                .Then("contains", Nodes + "GlobalParametersCallContainsKey", Ports("key", "kind"), "true")
                .Then("count", Nodes + "GlobalParametersGetParameterCount").Then("r5", Record).Data("count", "r5", "value", "parameterCount")
                .Then("keys", Nodes + "GlobalParametersGetParameterKeys").Then("r6", Record).Data("keys", "r6", "value", "parameterKeys")
                .Then("rules", Nodes + "ResourceFilterRulesCreate", Ports("rules", new[] { new { ruleType = 0, reversed = false, filterText = "kind", isGlobalParameter = true } }))
                .Then("matches", Nodes + "ResourceFilterRulesEvaluateAllMatches", Ports("type", "UnityEngine.Sprite"), "true").Data("rules", "matches", "rules")
                .Then("r7", Record).Data("matches", "r7", "value", "count")
                .Then("rule", Nodes + "ResourceFilterRuleCreate", Ports("ruleType", "HasTag", "reversed", true, "filterText", "farm")).Then("r8", Record).Data("rule", "r8", "value")
                .Then("tags", Nodes + "ResourceFilterRulesCallCreateFromTags", Ports("tags", new[] { "farm" }))
                .Then("farm", Nodes + "ResourceFilterRulesEvaluateAllMatches", Ports("type", "UnityEngine.Sprite"), "true").Data("tags", "farm", "rules")
                .Then("r9", Record).Data("farm", "r9", "value", "count")
                .Then("wilds", Nodes + "ResourceFilterRulesEvaluateAllMatches", Ports("type", "UnityEngine.Sprite", "rules", Rules(4, "wild")), "true")
                .Then("r10", Record).Data("wilds", "r10", "value", "count")
                .Then("remove", Nodes + "GlobalParametersCallRemove", Ports("key", "wild"), "true")
                .Then("unexpanded", Nodes + "GlobalParametersCallGetExpanded", Ports("key", "kind")).Then("r11", Record).Data("unexpanded", "r11", "value")
                .Then("clear", Nodes + "GlobalParametersCallClear")
                .Then("none", Nodes + "GlobalParametersGetParameterCount").Then("r12", Record).Data("none", "r12", "value", "parameterCount")
                .ToString());

            CalmScene.Activate("screen_A");

            object[] values = RecordAction.Values.ToArray();
            // Twelve Record nodes, r1 to r12, so twelve values.
            Assert.Equal(12, values.Length);
            // Plain reads return the stored text; the expanded reads replace {wild} with lion.
            Assert.Equal("{wild}", values[0]);
            Assert.Equal(new[] { "{wild}", "cow" }, values[1]);
            Assert.Equal("lion", values[2]);
            Assert.Equal(new[] { "lion", "cow" }, values[3]);
            Assert.Equal(2, values[4]);
            Assert.Equal(new[] { "wild", "kind" }, values[5]);
            Assert.Equal(2, values[6]); // cow and lion
            // The HasTag rule is reversed, so lion, a resource without the farm tag, matches it.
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
            // The stage holds a camera with a Skybox and a slots object with one slot; nodes name
            // their parents by paths such as stage/camera.
            var stage = new GameObject("stage");
            new GameObject("camera", typeof(Skybox)).transform.SetParent(stage.transform);
            var slots = new GameObject("slots");
            slots.transform.SetParent(stage.transform);
            new GameObject("slot").transform.SetParent(slots.transform);
            var script = new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("image", Nodes + "ResourceImageSpriteCallSpawnSprite", Ports("name", "image", "parent", "stage", "rules", Rules(0, "cow")))
                .Then("sprite", Nodes + "ResourceSpriteCallSpawnSprite", Ports("name", "sprite", "parent", "stage", "rules", Rules(0, "cow")))
                .Then("sky", Nodes + "ResourceSkyboxCallSpawnSkybox", Ports("parent", "stage/camera", "rules", Rules(0, "skybox")))
                .Then("group", Nodes + "ResourcePrefabGroupCallSpawnPrefabs", Ports("parent", "stage/slots", "mixedPrefabs", false, "allowDuplicates", false, "rules", Rules(0, "toy")))
                .Then("preload", Nodes + "ResourcePreloaderCallPreload", Ports("name", "preload", "parent", "stage", "assetType", "UnityEngine.AudioClip", "maximumCount", 0, "rules", Rules(0, "cow")))
                .Then("sound", Nodes + "ResourceSoundCallPlay2DSound0", Ports("tags", new[] { "cow" }))
                .Then("loading", Nodes + "ResourceStatusGetIsLoading", null, "true")
                .Then("wait", Nodes + "ResourceStatusWaitForLoading")
                .Then("progress", Nodes + "ResourceStatusGetLoadingProgress").Then("r1", Record).Data("progress", "r1", "value", "loadingProgress");
            // Each read takes the image node's resource and passes one named output on to a Record
            // node.
            var reads = new (string id, string node, string output)[]
            {
                ("name", "ResourceGetName", "name"), ("path", "ResourceGetPath", "path"), ("file", "ResourceGetFileName", "fileName"), ("extension", "ResourceGetExtension", "extension"),
                ("tags", "ResourceGetTags", "tags"), ("loaded", "ResourceGetIsLoaded", "isLoaded"), ("isLoading", "ResourceGetIsLoading", "isLoading"),
            };
            // The seven reads take r2 to r8 after r1's loading progress, so the metadata record
            // that follows is r9.
            for (int i = 0; i < reads.Length; i++)
            {
                script.Then(reads[i].id, Nodes + reads[i].node).Data("image", reads[i].id, "resource", "resource")
                    .Then("r" + (i + 2), Record).Data(reads[i].id, "r" + (i + 2), "value", reads[i].output);
            }
            script.Then("hasTag", Nodes + "ResourceCallHasTag", Ports("tagName", "FARM"), "true").Data("image", "hasTag", "resource", "resource")
                .Then("inGroup", Nodes + "ResourceCallIsInGroup", Ports("groupName", "Animals/Farm"), "true").Data("image", "inGroup", "resource", "resource")
                .Then("hasMeta", Nodes + "ResourceCallHasMetaData", Ports("propertyName", "sound"), "true").Data("image", "hasMeta", "resource", "resource")
                .Then("meta", Nodes + "ResourceCallGetMetaData", Ports("propertyName", "sound"), "true").Data("image", "meta", "resource", "resource")
                .Then("r9", Record).Data("meta", "r9", "value", "metaValue")
                .Then("soundName", Nodes + "ResourceGetName").Data("sound", "soundName", "resource", "resource")
                .Then("r10", Record).Data("soundName", "r10", "value", "name");
            CalmScene.Host(script.ToString());

            // Activates the screen, passing 10 as the second argument.
            CalmScene.Activate("screen_A", 10);

            // The ten values in chain order: the loading progress, the cow image's name, path,
            // file name, extension, tags, loaded and loading flags, its sound metadata, and the
            // name of the resource behind the played sound.
            Assert.Equal(new object[] { 1f, "cow", "Assets/Resources/Animals/Farm/cow.png", "cow.png", ".png", new[] { "animal", "farm", "cow" }, true, false, "moo", "moo" }, RecordAction.Values);
            Assert.Equal("cow", stage.transform.Find("image").GetComponent<Image>().sprite.name);
            Assert.Equal("cow", stage.transform.Find("sprite").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("sky", stage.transform.Find("camera").GetComponent<Skybox>().material.name);
            // The prefab group gets one spawned object, with duplicates off and one slot under
            // slots.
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
            // The spawn effect on stage uses holder as the resource parent and the particle system
            // as the effect parent.
            Boot.Add(stage, typeof(ResourceSpawnEffect), ("resourceParent", holder.transform), ("particleEffectParent", particles.transform));
            // Four event chains, each begun with Node and Tails and ending in a Record node; the
            // all-loaded chain checks and plays the spawn effect on stage before recording
            // "played".
            ScriptComponent host = CalmScene.Host(new ScriptDefinition()
                .Node("loaded", Nodes + "OnResourceLoadedScriptEvent", Ports("filterType", "UnityEngine.Sprite")).Tails("loaded")
                .Then("r1", Record).Data("loaded", "r1", "value", "spawnedObject")
                .Node("failed", Nodes + "OnResourceFailedToLoadScriptEvent").Tails("failed")
                .Then("r2", Record).Data("failed", "r2", "value", "resource")
                .Node("progress", Nodes + "OnResourcesLoadingProgressScriptEvent").Tails("progress")
                .Then("r3", Record).Data("progress", "r3", "value", "progress")
                .Node("all", Nodes + "OnAllResourcesLoadedScriptEvent").Tails("all")
                .Then("canPlay", Nodes + "ResourceSpawnEffectGetCanPlayEffect", Ports("resource", "stage"), "true")
                .Then("play", Nodes + "ResourceSpawnEffectCallPlaySpawnEffect", Ports("resource", "stage", "spawn", true), "true")
                .Then("r4", Record, Ports("value", "played"))
                .ToString());
            // The trigger and its entry types are not public, so the receiver list is built by
            // reflection with the script host as its one receiver.
            Type trigger = typeof(ResourceDatabase).Assembly.GetType("ResourceManager.ScriptingNodes.ResourceEventTrigger");
            Type entry = trigger.GetNestedType("EventEntry", BindingFlags.NonPublic);
            var receivers = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entry));
            object receiver = Activator.CreateInstance(entry, true);
            entry.GetField("obj").SetValue(receiver, host);
            receivers.Add(receiver);
            Boot.Add(new GameObject("trigger"), trigger, ("receiverMode", Enum.ToObject(trigger.GetNestedType("ReceiverMode", BindingFlags.NonPublic), 3)), ("eventReceivers", receivers));

            // The cow tag finds a sprite; the nothing tag finds none.
            ResourceImageSprite.SpawnSprite("cow", ResourceScene.Tags("cow"), holder.transform);
            ResourceImageSprite.SpawnSprite("none", ResourceScene.Tags("nothing"), holder.transform);
            Engine.RunFrames(60);

            // The loaded event's spawned object, a cow sprite, was recorded.
            Assert.Contains(RecordAction.Values, v => v is Sprite sprite && sprite.name == "cow");
            Assert.Contains(null, RecordAction.Values); // nothing matched: no resource failed
            // The last progress recorded is 1.
            Assert.Equal(1f, RecordAction.Values.OfType<float>().Last());
            // The all-loaded chain ran last and recorded "played".
            Assert.Equal("played", RecordAction.Values.Last());
            // After the spawn effect has played, the holder's scale is back to one.
            Assert.Equal(Vector3.one, holder.transform.localScale);
        }
    }
}
