using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Databases;
using ResourceManager.Events;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>The resource manager's side of a test scene: a fresh player, and the app's data folders set aside.</summary>
    static class ResourceScene
    {
        public static void Reset()
        {
            Boot.Fresh();
            GlobalParameters.Clear();
        }

        public static ResourceFilterRules Tags(params string[] tags) { return ResourceFilterRules.CreateFromTags(tags); }

        public static ResourceFilterRules Rule(ResourceRuleTypes type, string text, bool reversed = false, bool isGlobalParameter = false)
        {
            return new ResourceFilterRules(new[] { new ResourceFilterRule(type, reversed, text, isGlobalParameter) });
        }

        public static string[] Names(IEnumerable<Resource> resources) { return resources.Select(r => r.Name).OrderBy(n => n).ToArray(); }

        /// <summary>A fresh temporary folder.</summary>
        public static string TempFolder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Runs the action with the persistent data folder elsewhere, then reloads the app's own database.</summary>
        public static void WithPersistentData(string folder, Action action)
        {
            string previous = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previous);
                ResourceDatabase.ReloadDatabase();
            }
        }

        /// <summary>Starts the resource database anew, as a new start of the app does.</summary>
        public static void RestartDatabase()
        {
            typeof(ResourceDatabase).TypeInitializer.Invoke(null, null);
        }

        /// <summary>A database of the given resources, each "bundle/asset path".</summary>
        public static ResourceDatabaseInfo Database(params string[] entries)
        {
            return new ResourceDatabaseInfo(entries.GroupBy(e => e.Substring(0, e.IndexOf('/')))
                .Select(g => new ResourceBundleInfo(g.Key, g.Select(e => new ResourceInfo(e.Substring(e.IndexOf('/') + 1), new[] { typeof(Texture2D), typeof(Sprite) }, new[] { "test" }, new Dictionary<string, string>())).ToArray()))
                .ToArray());
        }
    }

    /// <summary>Test-only listener of the resource events.</summary>
    sealed class ResourceEventLog : IResourceEventsSubscriber
    {
        public readonly List<string> Events = new List<string>();
        public readonly List<float> Progress = new List<float>();

        public void OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, UnityEngine.Object spawnedObject) { Events.Add("loaded " + resource.Name); }
        public void OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent) { Events.Add("failed " + (resource != null ? resource.Name : "none")); }
        public void OnResourcesLoadingProgress(float progress) { Progress.Add(progress); }
        public void OnAllResourcesLoaded() { Events.Add("all loaded"); }
    }

    /// <summary>Test-only holder of resource references.</summary>
    sealed class TestReference : IResourceReference
    {
        public GameObject GameObject { get { return null; } }
        public int InstanceID { get { return GetHashCode(); } }
    }

    [Collection("Engine")]
    public class ResourceDatabaseTests
    {
        public ResourceDatabaseTests() { ResourceScene.Reset(); }

        [Fact]
        public void BundledDatabaseIsExtractedAndQueried()
        {
            Assert.True(File.Exists(ResourceDatabase.DownloadedDatabasePath));
            Assert.NotNull(ResourceDatabase.FindBundle("Animals"));
            Resource cow = ResourceDatabase.FindResource("ASSETS/resources/animals/farm/cow.png");
            Assert.Equal("cow", cow.Name);
            Assert.Equal("cow.png", cow.FileName);
            Assert.Equal(".png", cow.Extension);
            Assert.Equal("animals", cow.Bundle.AssetBundleID);
            Assert.Equal("moo", cow.GetMetaData("sound"));
            Assert.Same(cow, ResourceDatabase.FindResourceWithName("cow"));
            Assert.Equal("moo", ResourceDatabase.FindResourceWithFileName("moo.wav").Name);
            Assert.Equal(new[] { "cow", "pig" }, ResourceScene.Names(ResourceDatabase.GetTaggedResources("FARM")));
            Assert.Equal(new[] { "cow", "lion", "pig" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(Sprite), ResourceScene.Tags("animal"))));
            Assert.Equal(new[] { "clouds", "cow", "lion", "pig" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(Texture), ResourceScene.Rule(ResourceRuleTypes.HasTag, "sound", true))));
            Assert.Empty(ResourceDatabase.GetResources(typeof(Sprite), ResourceScene.Tags("animal"), true));
        }
    }

    [Collection("Engine")]
    public class ResourceComponentTests
    {
        public ResourceComponentTests() { ResourceScene.Reset(); }

        [Fact]
        public void ComponentsSpawnTheirResourcesAndReleaseThem()
        {
            var imageObject = new GameObject("image", typeof(Image));
            Boot.Add(imageObject, typeof(ResourceImageSprite), ("rules", ResourceScene.Tags("cow")));
            var spriteObject = new GameObject("sprite", typeof(SpriteRenderer));
            Boot.Add(spriteObject, typeof(ResourceSprite), ("rules", ResourceScene.Tags("pig")));
            var meshObject = new GameObject("mesh", typeof(MeshRenderer));
            Boot.Add(meshObject, typeof(ResourceMaterial), ("rules", ResourceScene.Tags("ground")));
            var material = new Material(Graphic.defaultGraphicMaterial);
            ResourceMaterialTexture.SetMaterialTexture(material, "_MainTex", ResourceScene.Tags("clouds"));
            var root = new GameObject("root");
            ResourceRawImageTexture rawImage = ResourceRawImageTexture.SpawnTexture("raw", ResourceScene.Tags("clouds"), root.transform);
            var actor = new GameObject("actor", typeof(Animator));
            actor.transform.SetParent(root.transform);
            ResourceAnimatorController.SpawnController(ResourceScene.Tags("idle"), root.transform);
            var camera = new GameObject("camera", typeof(Skybox));
            ResourceSkybox.SpawnSkybox(camera.transform, ResourceScene.Tags("skybox"));
            ResourcePrefab prefab = ResourcePrefab.SpawnPrefab("toy", ResourceScene.Tags("toy"), root.transform);
            var slots = new GameObject("slots");
            new GameObject("slot 1").transform.SetParent(slots.transform);
            new GameObject("slot 2").transform.SetParent(slots.transform);
            ResourcePrefabGroup group = ResourcePrefabGroup.SpawnPrefabs(ResourceScene.Tags("toy"), true, false, slots.transform);
            ResourcePreloader preloader = ResourcePreloader.Preload("preloader", ResourceScene.Tags("farm"), root.transform, typeof(Sprite));
            ResourceSound sound = ResourceSound.Play2DSound(new[] { "cow" }, 0.5f);
            ResourceSound pointSound = ResourceSound.PlaySoundAtPoint(ResourceScene.Tags("cow"), new Vector3(1f, 2f, 3f));

            Assert.True(Engine.RunUntil(() => !ResourceStatus.IsLoading, 20));

            Assert.Equal("cow", imageObject.GetComponent<Image>().sprite.name);
            Assert.Equal("pig", spriteObject.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("grass", meshObject.GetComponent<MeshRenderer>().sharedMaterial.name);
            Assert.Equal("clouds", material.GetTexture(Shader.PropertyToID("_MainTex")).name);
            Assert.Equal("clouds", rawImage.GetComponent<RawImage>().texture.name);
            Assert.Equal("idle", actor.GetComponent<Animator>().runtimeAnimatorController.name);
            Assert.Equal("sky", camera.GetComponent<Skybox>().material.name);
            Assert.Same(prefab.transform, prefab.SpawnedObject.transform.parent);
            Assert.Equal(new[] { "ball(Clone)", "block(Clone)" }, group.SpawnedObjects.Select(o => o.name).OrderBy(n => n));
            Assert.True(ResourceDatabase.FindResource("Assets/Resources/Animals/Farm/cow.png").IsLoaded);
            Assert.Equal(2, preloader.ReferencedResourceCount);
            AudioSource source = sound.GetComponent<AudioSource>();
            Assert.Equal("moo", source.clip.name);
            Assert.True(source.isPlaying);
            Assert.Equal(0.5f, source.volume);
            Assert.Equal(0f, source.spatialBlend);
            Assert.Equal(1f, pointSound.GetComponent<AudioSource>().spatialBlend);
            Assert.Equal(new Vector3(1f, 2f, 3f), pointSound.transform.position);
            Resource cow = ResourceDatabase.FindResource("Assets/Resources/Animals/Farm/cow.png");
            Assert.Equal(2, cow.ReferenceCount); // the image and the preloader

            // a sound plays its clip (a second) and goes; a preloader lets go when disabled
            Engine.RunFrames(40);
            Assert.True(sound == null);
            Assert.True(pointSound == null);
            preloader.gameObject.SetActive(false);
            Assert.Equal(1, cow.ReferenceCount);

            // destroyed components let go of their resources, and the bundles unload with the last one
            UnityEngine.Object.Destroy(imageObject);
            UnityEngine.Object.Destroy(spriteObject);
            UnityEngine.Object.Destroy(meshObject);
            UnityEngine.Object.Destroy(root);
            UnityEngine.Object.Destroy(camera);
            UnityEngine.Object.Destroy(slots);
            foreach (var owner in UnityEngine.Object.FindObjectsOfType<ResourceMaterialTexture>()) UnityEngine.Object.Destroy(owner.gameObject);
            Engine.RunFrames(1);
            Assert.Equal(0, cow.ReferenceCount);
            Assert.False(cow.IsLoaded);
            Assert.False(ResourceDatabase.FindBundle("animals").IsLoaded);
            Assert.False(ResourceDatabase.FindBundle("scenery").IsLoaded);
        }

        [Fact]
        public void SpawnBoundsFitPrefabsAndTheSpawnEffectScalesThemIn()
        {
            var parameter = new GameObject("parameter");
            Boot.Add(parameter, typeof(ResourceSetGlobalParameterValue), ("parameterName", "toy"), ("parameterValue", "block"));
            Assert.Equal("block", GlobalParameters.Get("toy"));

            var stage = new GameObject("stage");
            stage.transform.position = new Vector3(0f, 5f, 0f);
            var holder = new GameObject("holder");
            holder.transform.SetParent(stage.transform, false);
            var particles = new GameObject("particles", typeof(ParticleSystem));
            particles.transform.SetParent(stage.transform, false);
            var effect = (ResourceSpawnEffect)Boot.Add(stage, typeof(ResourceSpawnEffect), ("resourceParent", holder.transform), ("particleEffectParent", particles.transform));
            var finished = new List<bool>();
            effect.OnFinishedPlayingEffect += spawn => finished.Add(spawn);
            var log = new ResourceEventLog();
            ResourceEventManager.Subscribe(log);
            try
            {
                ResourcePrefab prefab = ResourcePrefab.SpawnPrefabWithBounds("toy", ResourceScene.Rule(ResourceRuleTypes.NameContains, "toy", false, true), holder.transform, 2f, ResourcePrefabSpawnBounds.Positioning.Bottom);
                Assert.True(Engine.RunUntil(() => prefab.IsDone, 20));

                GameObject toy = prefab.SpawnedObject;
                Assert.Equal("block(Clone)", toy.name);
                Assert.Equal(new Vector3(2f, 2f, 2f), toy.transform.localScale);
                Assert.Equal(new[] { "loaded block", "all loaded" }, log.Events);
                Assert.Equal(1f, log.Progress.Last());

                Assert.Equal(Vector3.zero, holder.transform.localScale);
                Assert.True(effect.CanPlayEffect);
                Assert.True(effect.PlaySpawnEffect(true));
                Assert.False(effect.PlaySpawnEffect(true));
                Assert.True(particles.GetComponent<ParticleSystem>().isPlaying);
                Assert.True(Engine.RunUntil(() => finished.Count > 0, 60));
                Assert.Equal(new[] { true }, finished);
                Assert.Equal(Vector3.one, holder.transform.localScale);
                Bounds bounds = toy.GetComponent<Renderer>().bounds;
                Assert.Equal(4f, bounds.min.y, 3); // the stage is at 5, the 2-unit bounds' bottom at 4
                Assert.Equal(6f, bounds.max.y, 3);

                UnityEngine.Object.Destroy(parameter);
                Engine.RunFrames(1);
                Assert.False(GlobalParameters.ContainsKey("toy"));
            }
            finally
            {
                ResourceEventManager.Unsubscribe(log);
            }
        }
    }
}
