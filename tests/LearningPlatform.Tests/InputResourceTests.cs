/*
 * Checks how input objects work with resources. InputSounds plays sounds chosen by rules through
 * the audio master when the pointer goes down and when it clicks. CreateInputCollider, used by
 * InputResourceCollider, gives the input object a trigger copy of a resource's collider, scaled
 * 1.5 times, and replaces the input object's own colliders. A scripting node branches on
 * CreateInputCollider's result. The constructor clears the input scene, the global parameters and
 * the recorded values before each test.
 */
using System;
using System.Linq;
using InputModule;
using InputModule.ResourceManager;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class InputResourceTests
    {
        public InputResourceTests()
        {
            InputScene.Reset();
            GlobalParameters.Clear();
            RecordAction.Values.Clear();
        }

        [Fact]
        public void InputSoundsPlayTheirResourceSoundsThroughTheBusOnEachInputEvent()
        {
            // A mixer is installed first, so the sounds are routed to its "Effect" group.
            AudioScene.Master(AudioScene.Mixer());
            GameObject button = InputScene.Box("Button", Vector3.zero, Vector3.one);
            InputScene.Add<Pressable>(button);
            // The press rule selects by the "cow" tag and the click rule by a file name containing
            // "moo". Both are expected to resolve to the "moo" sound.
            InputScene.Add<InputSounds>(button, ("pointerDownSoundRules", ResourceScene.Tags("cow")),
                ("pointerClickSoundRules", ResourceScene.Rule(ResourceRuleTypes.FileNameContains, "moo")));
            Engine.Frame();

            InputScene.Down(Vector3.zero);
            AudioSource down = Audio.AudioMaster.GetAudioMaster().GetComponentInChildren<AudioSource>();
            Assert.True(AudioScene.Playing(down, "moo"));
            Assert.Equal("Effect", down.outputAudioMixerGroup.name);
            InputScene.Up(Vector3.zero);

            // the click's sound is played exclusively on the channel: the press's sound stops
            AudioSource click = Boot.Get<AudioSource>(InputResourceAudioCommunicator.GetAudioCommunicator(), "playAudioReturnValue");
            // The click plays on a new source. Because the channel is exclusive, the press's
            // source is destroyed, and Unity's overloaded == then reports it as null.
            Assert.NotSame(down, click);
            Assert.True(AudioScene.Playing(click, "moo"));
            Assert.True(down == null);
        }

        [Fact]
        public void InputResourceColliderGivesTheInputObjectATriggerColliderLargerThanTheSpawnedResources()
        {
            Resource ball = ResourceDatabase.FindResource("Assets/Resources/Animals/Toys/ball.prefab");
            ResourceLoadRequest request = ball.LoadAsync<GameObject>(false);
            // The ball prefab is loaded first, so the collider can be added to the loaded asset
            // before anything spawns from it.
            Assert.True(Engine.RunUntil(() => request.IsDone, 30));
            ((GameObject)request.Asset).AddComponent<SphereCollider>().radius = 0.5f; // the prefab as it is made
            var button = new GameObject("Button");
            InputScene.Add<Pressable>(button);
            InputScene.Add<InputResourceCollider>(button);

            ResourcePrefab prefab = ResourcePrefab.SpawnPrefab("toy", ResourceScene.Rule(ResourceRuleTypes.FileNameContains, "ball"), button.transform);
            Assert.True(Engine.RunUntil(() => prefab.IsDone, 30));

            SphereCollider input = button.GetComponent<SphereCollider>();
            // The ball's 0.5 radius times 1.5 gives the expected 0.75 trigger on the button.
            Assert.Equal(0.75f, input.radius);
            Assert.True(input.isTrigger);
            Assert.Single(prefab.GetComponentsInChildren<Collider>());
            // A ray at x = 0.7 passes outside the ball's 0.5 radius but inside the 0.75 trigger,
            // so the only thing it can hit is the input collider.
            Assert.True(Physics.Raycast(new Ray(new Vector3(0.7f, 0f, -10f), Vector3.forward), out RaycastHit hit, 100f));
            Assert.Same(input, hit.collider);
            // Removes the collider added to the loaded asset, so later loads of the ball start
            // without it.
            UnityEngine.Object.DestroyImmediate(((GameObject)request.Asset).GetComponent<SphereCollider>());
        }

        [Fact]
        public void EachColliderKindIsCopiedOneAndAHalfTimesLargerAsATriggerReplacingTheInputObjectsColliders()
        {
            // Each pair builds one collider kind and then checks the copy. The center or offset
            // stays as it was, and sizes and radii grow by 1.5: (1, 2, 1) becomes (1.5, 3, 1.5),
            // and a radius of 2 becomes 3.
            var kinds = new (Func<GameObject, Component> make, Action<GameObject> check)[]
            {
                (g => Set(g.AddComponent<BoxCollider>(), c => { c.center = Vector3.up; c.size = new Vector3(1f, 2f, 1f); }),
                    g => { var c = g.GetComponent<BoxCollider>(); Assert.Equal(Vector3.up, c.center); Assert.Equal(new Vector3(1.5f, 3f, 1.5f), c.size); }),
                (g => Set(g.AddComponent<CapsuleCollider>(), c => { c.center = Vector3.up; c.radius = 2f; }),
                    g => { var c = g.GetComponent<CapsuleCollider>(); Assert.Equal(Vector3.up, c.center); Assert.Equal(3f, c.radius); }),
                (g => Set(g.AddComponent<BoxCollider2D>(), c => { c.offset = Vector2.up; c.size = new Vector2(1f, 2f); }),
                    g => { var c = g.GetComponent<BoxCollider2D>(); Assert.Equal(Vector2.up, c.offset); Assert.Equal(new Vector2(1.5f, 3f), c.size); }),
                (g => Set(g.AddComponent<CircleCollider2D>(), c => { c.offset = Vector2.up; c.radius = 2f; }),
                    g => { var c = g.GetComponent<CircleCollider2D>(); Assert.Equal(Vector2.up, c.offset); Assert.Equal(3f, c.radius); }),
                (g => Set(g.AddComponent<CapsuleCollider2D>(), c => { c.offset = Vector2.up; c.size = new Vector2(1f, 2f); }),
                    g => { var c = g.GetComponent<CapsuleCollider2D>(); Assert.Equal(Vector2.up, c.offset); Assert.Equal(new Vector2(1.5f, 3f), c.size); }),
            };
            foreach (var kind in kinds)
            {
                var resource = new GameObject("Resource");
                kind.make(resource);
                // The input starts with both a 3D and a 2D collider. After the call exactly one
                // collider is left, which shows that both were replaced.
                var input = new GameObject("Input", typeof(BoxCollider), typeof(CircleCollider2D));

                Assert.True(InputResourceCollider.CreateInputCollider(resource, input));
                Engine.Frame();

                kind.check(input);
                Assert.True(IsTrigger(input.GetComponents<Component>().Single(c => c is Collider || c is Collider2D)));
                // The resource keeps its own single collider; copying does not move it.
                Assert.Single(resource.GetComponents<Component>(), c => c is Collider || c is Collider2D);
            }

            // a resource without a collider leaves a trigger box
            var plain = new GameObject("Plain");
            // A resource without a collider makes the call return false, and the input object is
            // still left with a trigger box.
            Assert.False(InputResourceCollider.CreateInputCollider(new GameObject("Empty"), plain));
            Assert.True(plain.GetComponent<BoxCollider>().isTrigger);
        }

        static T Set<T>(T collider, Action<T> set) { set(collider); return collider; }

        static bool IsTrigger(Component c) { return c is Collider c3 ? c3.isTrigger : ((Collider2D)c).isTrigger; }

        [Fact]
        public void CreateInputColliderNodeBranchesOnWhetherTheResourceHadAColliderToCopy()
        {
            // The nodes find these objects by name. A new CircleCollider2D has Unity's default
            // radius of 0.5, so the copy on Button is expected at 0.75.
            new GameObject("Ball", typeof(CircleCollider2D));
            new GameObject("Empty");
            GameObject button = new GameObject("Button");
            GameObject other = new GameObject("Other");
            CalmScene.AddScreen("screen_A");
            const string Node = "InputModule.ScriptingNodes.CreateInputColliderScriptAction";
            // Both collider nodes are chained. The ball node continues on its "true" output and
            // the empty node on its "false" output, and each branch then reaches the record
            // action.
            CalmScene.Host(new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("ball", Node, ScriptDefinition.Ports("spawnedResourceObject", "Ball", "inputObject", "Button"), "true")
                .Then("empty", Node, ScriptDefinition.Ports("spawnedResourceObject", "Empty", "inputObject", "Other"), "false")
                .Then("record", "LearningPlatform.Tests.RecordAction")
                .ToString());

            CalmScene.Activate("screen_A");

            Assert.Single(RecordAction.Values); // the flow went on from the true branch, then from the false one
            Assert.Equal(0.75f, button.GetComponent<CircleCollider2D>().radius);
            Assert.True(other.GetComponent<BoxCollider>().isTrigger);
        }
    }
}
