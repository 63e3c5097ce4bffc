/*
 * Exercises the resource manager end to end: queries against the bundled database, replacing and
 * reloading it, filter rules, weighted random choice, reference-counted loading of resources and
 * bundles, external bundle sources, and the components that spawn resources into a scene.
 * ResourceScene resets the player and global parameters before each test, builds small in-memory
 * databases, and can point the persistent data folder elsewhere, restarting the database through
 * its private static methods so it is loaded from there. ResourceEventLog, TestReference and
 * TestBundleSource are test doubles: they record events, hold references, and serve or refuse
 * bundles while noting every bundle they are asked for. Most loading assertions run frames with
 * Engine.RunFrames or Engine.RunUntil, because requests, destruction and unloading finish on later
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// Clearing global parameters keeps values set by one test from changing what
        /// parameter-based rules match in the next.
        /// </summary>
        public static void Reset()
        {
            Boot.Fresh();
            GlobalParameters.Clear();
        }

        /// <summary>
        /// Builds rules from tags alone, so every given tag becomes a condition.
        /// </summary>
        public static ResourceFilterRules Tags(params string[] tags) { return ResourceFilterRules.CreateFromTags(tags); }

        /// <summary>
        /// Wraps one rule in a rule set; reversed and isGlobalParameter are passed straight through
        /// to ResourceFilterRule.
        /// </summary>
        public static ResourceFilterRules Rule(ResourceRuleTypes type, string text, bool reversed = false, bool isGlobalParameter = false)
        {
            return new ResourceFilterRules(new[] { new ResourceFilterRule(type, reversed, text, isGlobalParameter) });
        }

        /// <summary>
        /// Names are sorted so the assertions do not depend on the order in which the database
        /// returns resources.
        /// </summary>
        public static string[] Names(IEnumerable<Resource> resources) { return resources.Select(r => r.Name).OrderBy(n => n).ToArray(); }

        /// <summary>A fresh temporary folder.</summary>
        public static string TempFolder(string name)
        {
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each call names a
            // new folder.
            string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Runs the action with the persistent data folder elsewhere, then loads the app's own database again.</summary>
        public static void WithPersistentData(string folder, Action action)
        {
            // The previous value is kept so the finally block can put it back; if it was unset,
            // setting null removes the variable again.
            string previous = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            // Restarting before the variable changes means the action starts from the app's own
            // database; an action that needs the new folder restarts the database itself.
            RestartDatabase();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previous);
                // Runs even when the action throws, so later tests always get the database from
                // the app's own folder back.
                RestartDatabase();
            }
        }

        /// <summary>Loads the resource database anew, as its static constructor does when the app starts.</summary>
        public static void RestartDatabase()
        {
            // Unregistering before loading again matters: the load works on a freshly cleared
            // database state.
            Call(typeof(ResourceDatabase), "UnregisterLoadedDatabase");
            Call(typeof(ResourceDatabase), "LoadDatabase");
        }

        public static object Call(Type type, string method)
        {
            // Looks up a private static method by name and calls it with no target and no
            // arguments; a missing name gives a null MethodInfo, and the call then throws.
            return type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        /// <summary>A database of the given resources, each "bundle/asset path".</summary>
        public static ResourceDatabaseInfo Database(params string[] entries)
        {
            // The text before the first '/' is the bundle and the rest is the asset path, so
            // "animals/Assets/Remote/missing.png" becomes bundle "animals" with asset
            // "Assets/Remote/missing.png". Prefabs load as GameObject, everything else as
            // Texture2D or Sprite; every resource gets the tag "test" and no metadata. An entry
            // without '/' makes IndexOf return -1, and Substring then throws.
            return new ResourceDatabaseInfo(entries.GroupBy(e => e.Substring(0, e.IndexOf('/')))
                .Select(g => new ResourceBundleInfo(g.Key, g.Select(e => new ResourceInfo(e.Substring(e.IndexOf('/') + 1), e.EndsWith(".prefab") ? new[] { typeof(GameObject) } : new[] { typeof(Texture2D), typeof(Sprite) }, new[] { "test" }, new Dictionary<string, string>())).ToArray()))
                .ToArray());
        }
    }

    /// <summary>Test-only listener of the resource events.</summary>
    sealed class ResourceEventLog : IResourceEventsSubscriber
    {
        /// <summary>
        /// Events keeps the order in which notifications arrive, which the event-sequence
        /// assertions compare against.
        /// </summary>
        public readonly List<string> Events = new List<string>();
        public readonly List<float> Progress = new List<float>();

        public void OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, UnityEngine.Object spawnedObject) { Events.Add("loaded " + resource.Name); }
        /// <summary>
        /// Failures are logged with the parent object's name, as in "failed star at star", so the
        /// assertions can tell which spawner failed.
        /// </summary>
        public void OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent) { Events.Add("failed " + (resource != null ? resource.Name : "none") + " at " + parent.gameObject.name); }
        public void OnResourcesLoadingProgress(float progress) { Progress.Add(progress); }
        public void OnAllResourcesLoaded() { Events.Add("all loaded"); }
    }

    /// <summary>Test-only holder of resource references.</summary>
    sealed class TestReference : IResourceReference
    {
        public GameObject GameObject { get { return null; } }
        /// <summary>
        /// Takes its id from the object's hash code; GameObject is null because this holder lives
        /// outside any scene.
        /// </summary>
        public int InstanceID { get { return GetHashCode(); } }
    }

    /// <summary>
    /// Shares the "Engine" collection with the profile tests, so none of these run alongside them.
    /// </summary>
    [Collection("Engine")]
    public class ResourceDatabaseTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a fresh player and
        /// no global parameters.
        /// </summary>
        public ResourceDatabaseTests() { ResourceScene.Reset(); }

        [Fact]
        public void BundledDatabaseIsExtractedAndQueried()
        {
            // The bundled database has already been written out to its downloaded path by the time
            // any test runs.
            Assert.True(File.Exists(ResourceDatabase.DownloadedDatabasePath));
            // Lookups ignore case: "Animals" finds the bundle whose id is "animals", and the
            // upper-cased path below still finds cow.
            Assert.NotNull(ResourceDatabase.FindBundle("Animals"));
            Resource cow = ResourceDatabase.FindResource("ASSETS/resources/animals/farm/cow.png");
            Assert.Equal("cow", cow.Name);
            Assert.Equal("cow.png", cow.FileName);
            Assert.Equal(".png", cow.Extension);
            Assert.Equal("animals", cow.Bundle.AssetBundleID);
            // Metadata is read by key from the resource's entry; FindResourceWithFileName then
            // matches the file name with its extension.
            Assert.Equal("moo", cow.GetMetaData("sound"));
            Assert.Same(cow, ResourceDatabase.FindResourceWithName("cow"));
            Assert.Equal("moo", ResourceDatabase.FindResourceWithFileName("moo.wav").Name);
            Assert.Equal(new[] { "cow", "pig" }, ResourceScene.Names(ResourceDatabase.GetTaggedResources("FARM")));
            Assert.Equal(new[] { "cow", "lion", "pig" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(Sprite), ResourceScene.Tags("animal"))));
            // A reversed HasTag rule keeps the resources lacking the tag, so only textures without
            // "sound" remain.
            Assert.Equal(new[] { "clouds", "cow", "lion", "pig" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(Texture), ResourceScene.Rule(ResourceRuleTypes.HasTag, "sound", true))));
            Assert.Empty(ResourceDatabase.GetResources(typeof(Sprite), ResourceScene.Tags("animal"), true));
        }

        /// <summary>
        /// Mixed case on purpose, matching the lookups' case-insensitive paths.
        /// </summary>
        const string Cow = "Assets/Resources/Animals/Farm/cow.png";

        [Fact]
        public void DatabaseIsReplacedReloadedAndExtractedWhenTheBuildIsNewer()
        {
            string folder = ResourceScene.TempFolder("resource-data");
            ResourceScene.WithPersistentData(folder, () =>
            {
                // Inside the new folder there is no database file yet, so the restart writes the
                // bundled one there as "resourcedb.data".
                ResourceScene.RestartDatabase(); // first start: the bundled database is extracted
                string downloaded = Path.Combine(folder, "resourcedb.data");
                Assert.True(File.Exists(downloaded));
                Assert.NotNull(ResourceDatabase.FindResource(Cow));

                // Replacing swaps the database in memory at once: cow disappears and the one new
                // entry is found.
                ResourceDatabase.ReplaceDatabase(ResourceScene.Database("animals/Assets/Resources/Test/new.png"));
                Assert.Null(ResourceDatabase.FindResource(Cow));
                Assert.NotNull(ResourceDatabase.FindResource("Assets/Resources/Test/new.png"));
                // Reloading still yields only the new resource, so the replacement was also saved
                // to disk.
                ResourceDatabase.ReloadDatabase();
                Assert.Equal(new[] { "new" }, ResourceScene.Names(ResourceDatabase.GetTaggedResources("test")));

                ResourceScene.RestartDatabase(); // the saved database is newer than the build: kept
                Assert.NotNull(ResourceDatabase.FindResource("Assets/Resources/Test/new.png"));
                Assert.Null(ResourceDatabase.FindResource(Cow));

                // Backdating the saved file makes it older than the build, which is what makes the
                // restart below prefer the bundled database.
                File.SetLastWriteTimeUtc(downloaded, new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                ResourceScene.RestartDatabase(); // older than the build: the bundled one replaces it
                Assert.NotNull(ResourceDatabase.FindResource(Cow));
                Assert.Null(ResourceDatabase.FindResource("Assets/Resources/Test/new.png"));
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RulesMatchByTypeReversedAndThroughGlobalParameters()
        {
            Func<ResourceFilterRules, string[]> sprites = rules => ResourceScene.Names(ResourceDatabase.GetResources(typeof(Sprite), rules));
            Assert.Equal(new[] { "cow", "pig" }, sprites(ResourceScene.Rule(ResourceRuleTypes.HasTag, "FARM")));
            // Reversing the tag rule keeps every sprite without "farm", and the lower-case tag
            // matches the same as "FARM".
            Assert.Equal(new[] { "lion", "meadow", "sun", "sunny_day" }, sprites(ResourceScene.Rule(ResourceRuleTypes.HasTag, "farm", true)));
            // InGroup matches a whole folder either as a path or as its last folder name, ignoring
            // case, but never a partial folder name.
            Assert.Equal(new[] { "cow", "pig" }, sprites(ResourceScene.Rule(ResourceRuleTypes.InGroup, "Animals/Farm")));
            Assert.Equal(new[] { "cow", "pig" }, sprites(ResourceScene.Rule(ResourceRuleTypes.InGroup, "farm")));
            Assert.Empty(sprites(ResourceScene.Rule(ResourceRuleTypes.InGroup, "Anim"))); // whole folders only
            // NameContains also ignores case: "IG" matches only pig.
            Assert.Equal(new[] { "pig" }, sprites(ResourceScene.Rule(ResourceRuleTypes.NameContains, "IG")));
            Assert.Equal(new[] { "moo" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(AudioClip), ResourceScene.Rule(ResourceRuleTypes.FileNameContains, ".wav"))));
            Assert.Equal(new[] { "lion" }, sprites(ResourceScene.Rule(ResourceRuleTypes.PathContains, "/wild/")));
            // Rules in one set must all hold: tagged farm, and by the reversed second rule not
            // named with "cow", which leaves pig.
            var farmButNotCow = new ResourceFilterRules(new[] { new ResourceFilterRule(ResourceRuleTypes.HasTag, false, "farm"), new ResourceFilterRule(ResourceRuleTypes.NameContains, true, "cow") });
            Assert.Equal(new[] { "pig" }, sprites(farmButNotCow));

            // With isGlobalParameter set, the rule's text names a parameter whose values become
            // the tags; "{wild}" is replaced by the wild parameter's value, so kind stands for the
            // tags cow and lion.
            GlobalParameters.SetValues("kind", new[] { "cow", "{wild}" });
            GlobalParameters.SetValue("wild", "lion");
            Assert.Equal(new[] { "cow", "lion" }, sprites(ResourceScene.Rule(ResourceRuleTypes.HasTag, "kind", false, true)));
            Assert.Equal(new[] { "meadow", "pig", "sun", "sunny_day" }, sprites(ResourceScene.Rule(ResourceRuleTypes.HasTag, "kind", true, true)));
            // A parameter with no values matches nothing.
            Assert.Empty(sprites(ResourceScene.Rule(ResourceRuleTypes.HasTag, "nothing", false, true)));
            // EvaluateAllMatches counts the sprites that match, here cow and lion, giving 2.
            Assert.Equal(2, ResourceScene.Rule(ResourceRuleTypes.HasTag, "kind", false, true).EvaluateAllMatches(typeof(Sprite)));
        }

        [Fact]
        public void RandomChoicePrefersTheLeastReferencedAndLongestUnused()
        {
            ResourceFilterRules farm = ResourceScene.Tags("farm");
            Resource cow = ResourceDatabase.FindResource(Cow);
            var holder = new TestReference();
            // While a holder references cow, a random pick among the farm sprites never returns
            // it: ten picks all give pig.
            cow.AddReference(holder);
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal("pig", ResourceDatabase.GetRandomResource(typeof(Sprite), farm).Name);
            }
            cow.ReleaseReference(holder);

            // After a frame the pick just made is held back, so two picks in a row differ.
            Engine.RunFrames(1);
            Resource first = ResourceDatabase.GetRandomResource(typeof(Sprite), farm);
            Assert.NotSame(first, ResourceDatabase.GetRandomResource(typeof(Sprite), farm)); // the one just chosen waits

            // Without repeats, asking for 5 of 3 animals gives just the 3; with repeats allowed,
            // the full 5 come back.
            Assert.Equal(new[] { "cow", "lion", "pig" }, ResourceScene.Names(ResourceDatabase.GetRandomResources(typeof(Sprite), ResourceScene.Tags("animal"), 5, false)));
            Assert.Equal(5, ResourceDatabase.GetRandomResources(typeof(Sprite), ResourceScene.Tags("animal"), 5, true).Length);
            // With no match the random pick gives null instead of throwing.
            Assert.Null(ResourceDatabase.GetRandomResource(typeof(Sprite), ResourceScene.Tags("nothing")));

            // The one chosen first takes its weight along: the farm's two, just chosen and weighing nothing, follow in their order.
            Engine.RunFrames(1);
            ResourceDatabase.GetRandomResources(typeof(Sprite), farm, 2, false);
            // Lion, not chosen in this frame, comes first; then cow, which came before pig in the
            // farm picks just made.
            Assert.Equal(new[] { "lion", "cow" }, ResourceDatabase.GetRandomResources(typeof(Sprite), ResourceScene.Tags("animal"), 2, false).Select(r => r.Name));
        }

        [Fact]
        public void ReferencesKeepResourcesAndBundlesWithTheirDependenciesLoaded()
        {
            Resource cow = ResourceDatabase.FindResource(Cow);
            Resource pig = ResourceDatabase.FindResource("Assets/Resources/Animals/Farm/pig.png");
            ResourceBundle animals = cow.Bundle, scenery = ResourceDatabase.FindBundle("scenery");
            TestReference a = new TestReference(), b = new TestReference();
            cow.AddReference(a);
            cow.AddReference(b);
            // Two holders reference cow, so the first release below does not unload it.
            ResourceLoadRequest request = cow.LoadAsync(typeof(Sprite), false);
            Assert.True(cow.IsLoading);
            // RunUntil gives the request up to 10 frames to finish, and fails the test if it does
            // not.
            Assert.True(Engine.RunUntil(() => request.IsDone, 10));
            Assert.IsType<Sprite>(request.Asset);
            Assert.True(animals.IsLoaded);
            Assert.True(scenery.IsLoaded); // "animals: scenery" in the local dependency map
            // Once the asset is loaded, a new request for it is done at once.
            Assert.True(cow.LoadAsync(typeof(Sprite), false).IsDone); // loaded: done at once

            pig.AddReference(a);
            ResourceLoadRequest preloaded = pig.LoadAsync(typeof(Texture2D), true);
            // Pig's bundle is already loaded by cow's request, so this request finishes without
            // waiting a frame.
            Assert.True(preloaded.IsDone); // its bundle is loaded: done at once
            Assert.IsType<Texture2D>(preloaded.Asset);
            Resource lion = ResourceDatabase.FindResource("Assets/Resources/Animals/Wild/lion.png");
            lion.AddReference(a);
            ResourceLoadRequest aborted = lion.LoadAsync(typeof(Sprite), false);
            // After aborting, the request stays unfinished and lion stops loading, even across 3
            // frames.
            aborted.Abort();
            Engine.RunFrames(3);
            Assert.False(aborted.IsDone);
            Assert.False(lion.IsLoading);
            lion.ReleaseReference(a);

            cow.ReleaseReference(a);
            Assert.True(cow.IsLoaded);
            cow.ReleaseReference(b);
            Assert.False(cow.IsLoaded);
            // Unloading follows reference counts: cow unloads with its last holder, the bundle
            // only when pig, its last resource, lets go, and its dependency scenery goes with it.
            Assert.True(animals.IsLoaded); // the pig still holds it
            pig.ReleaseReference(a);
            Assert.False(animals.IsLoaded);
            Assert.False(scenery.IsLoaded);
            // Unity's overloaded == treats a destroyed object as null, which Assert.Null would not
            // see, so the asset's unloading is checked this way.
            Assert.True(request.Asset == null); // unloaded with its bundle
        }

        [Fact]
        public void ExternalSourcesServeBundlesInTheirOrderAndFailuresReachTheEvents()
        {
            string folder = ResourceScene.TempFolder("resource-sources");
            string bundlePath = Path.Combine(folder, "remote.bundle");
            // The bundle file lists a single asset, star, which the first source serves.
            File.WriteAllText(bundlePath, "asset: assets/remote/star.png\n");
            // Sources are asked in ascending Order, not registration order, so first (-5) is asked
            // before later (5) although it is registered after it.
            TestBundleSource later = new TestBundleSource(5, null), first = new TestBundleSource(-5, bundlePath);
            var log = new ResourceEventLog();
            ResourceScene.WithPersistentData(folder, () =>
            {
                ResourceDatabase.ReplaceDatabase(ResourceScene.Database("remote/Assets/Remote/star.png", "animals/Assets/Remote/missing.png", "animals/Assets/Remote/gone.prefab"));
                ResourceDatabase.RegisterExternalSource(later);
                ResourceDatabase.RegisterExternalSource(first);
                ResourceEventManager.Subscribe(log);
                try
                {
                    ResourceImageSprite star = ResourceImageSprite.SpawnSprite("star", ResourceScene.Rule(ResourceRuleTypes.NameContains, "star"), null);
                    Assert.True(Engine.RunUntil(() => star.IsDone, 10));
                    Assert.Equal("star", star.GetComponent<Image>().sprite.name);
                    Assert.Equal(new[] { "remote" }, first.Asked);
                    // The first source served the bundle, so the later one was never asked.
                    Assert.Empty(later.Asked);

                    ResourceDatabase.UnregisterExternalSource(first);
                    // With the serving source gone, respawning asks later, which returns null, so
                    // the load fails and the sprite stays empty.
                    star.Respawn();
                    Engine.RunFrames(3);
                    Assert.Equal(new[] { "remote" }, later.Asked); // asked, had none: no source has the bundle
                    Assert.Null(star.GetComponent<Image>().sprite);

                    ResourceImageSprite missing = ResourceImageSprite.SpawnSprite("missing", ResourceScene.Rule(ResourceRuleTypes.NameContains, "missing"), null);
                    Engine.RunFrames(3);
                    Assert.Null(missing.GetComponent<Image>().sprite); // in the database, not in its bundle
                    // Group prefabs spawn under the slot children, so the failure below is
                    // reported at "slot".
                    var slots = new GameObject("slots");
                    new GameObject("slot").transform.SetParent(slots.transform);
                    ResourcePrefabGroup.SpawnPrefabs(ResourceScene.Rule(ResourceRuleTypes.NameContains, "gone"), true, false, slots.transform);
                    Engine.RunFrames(3);
                    // Every spawn attempt, loaded or failed, is followed by "all loaded".
                    Assert.Equal(new[] { "loaded star", "all loaded", "failed star at star", "all loaded", "failed missing at missing", "all loaded", "failed gone at slot", "all loaded" }, log.Events);
                }
                finally
                {
                    // Unsubscribing and unregistering in finally keeps the log and the sources
                    // from reaching other tests.
                    ResourceEventManager.Unsubscribe(log);
                    ResourceDatabase.UnregisterExternalSource(later);
                    ResourceDatabase.UnregisterExternalSource(first);
                }
            });
            Directory.Delete(folder, true);
        }
    }

    /// <summary>Test-only external bundle source: serves one bundle file, if any, and records what it was asked.</summary>
    sealed class TestBundleSource : IExternalBundleSource
    {
        readonly string bundlePath;

        public TestBundleSource(int order, string bundlePath)
        {
            Order = order;
            this.bundlePath = bundlePath;
        }

        public readonly List<string> Asked = new List<string>();
        public int Order { get; private set; }

        /// <summary>
        /// No source-side dependencies are given.
        /// </summary>
        public string[] GetAssetBundleDependencies(string resourceBundleID) { return null; }

        public ResourceBundleLoadRequest LoadAssetBundle(ResourceBundle resourceBundle, string resourceBundleID, uint crc)
        {
            Asked.Add(resourceBundleID);
            // A source with no bundle answers null.
            if (bundlePath == null) return null;
            var request = new ResourceBundleLoadRequest(resourceBundle);
            // Loads the bundle from the file, passing on the crc it was asked with.
            request.StartLoadingBundle(bundlePath, crc);
            return request;
        }
    }

    [Collection("Engine")]
    public class ResourceComponentTests
    {
        /// <summary>
        /// Each test starts from a fresh player with no global parameters.
        /// </summary>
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
            // The texture for a bare material is held by ResourceMaterialTexture components, which
            // are destroyed below so their references go too.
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

            // All spawns load in parallel; the loop runs up to 20 frames until nothing is loading
            // any more.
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
            // The preloader holds a reference on each farm sprite, cow and pig.
            Assert.Equal(2, preloader.ReferencedResourceCount);
            AudioSource source = sound.GetComponent<AudioSource>();
            Assert.Equal("moo", source.clip.name);
            Assert.True(source.isPlaying);
            Assert.Equal(0.5f, source.volume);
            // A 2D sound gets a spatial blend of 0, and a sound at a point gets 1 and is placed at
            // that point.
            Assert.Equal(0f, source.spatialBlend);
            Assert.Equal(1f, pointSound.GetComponent<AudioSource>().spatialBlend);
            Assert.Equal(new Vector3(1f, 2f, 3f), pointSound.transform.position);
            Resource cow = ResourceDatabase.FindResource("Assets/Resources/Animals/Farm/cow.png");
            // The sounds use moo, not cow, so only the image and the preloader count toward cow.
            Assert.Equal(2, cow.ReferenceCount); // the image and the preloader

            // a sound plays its clip (a second) and goes; a preloader lets go when disabled
            Engine.RunFrames(40);
            // The == here is Unity's, true once a component has been destroyed.
            Assert.True(sound == null);
            Assert.True(pointSound == null);
            preloader.gameObject.SetActive(false);
            // Disabling the preloader drops its reference right away, leaving only the image's.
            Assert.Equal(1, cow.ReferenceCount);

            // destroyed components let go of their resources, and the bundles unload with the last one
            UnityEngine.Object.Destroy(imageObject);
            UnityEngine.Object.Destroy(spriteObject);
            UnityEngine.Object.Destroy(meshObject);
            UnityEngine.Object.Destroy(root);
            UnityEngine.Object.Destroy(camera);
            UnityEngine.Object.Destroy(slots);
            // These components' objects are not children of the objects destroyed above, so they
            // are found and destroyed on their own.
            foreach (var owner in UnityEngine.Object.FindObjectsOfType<ResourceMaterialTexture>()) UnityEngine.Object.Destroy(owner.gameObject);
            // Unity destroys objects at the end of the frame, so references are released only
            // after a frame has run.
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
            // The component sets the global parameter when it is added, so toy reads "block" at
            // once.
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
                // The name rule reads the global parameter toy, so it matches block; the prefab is
                // fitted into 2-unit bounds placed by their bottom.
                ResourcePrefab prefab = ResourcePrefab.SpawnPrefabWithBounds("toy", ResourceScene.Rule(ResourceRuleTypes.NameContains, "toy", false, true), holder.transform, 2f, ResourcePrefabSpawnBounds.Positioning.Bottom);
                Assert.True(Engine.RunUntil(() => prefab.IsDone, 20));

                GameObject toy = prefab.SpawnedObject;
                Assert.Equal("block(Clone)", toy.name);
                Assert.Equal(new Vector3(2f, 2f, 2f), toy.transform.localScale);
                Assert.Equal(new[] { "loaded block", "all loaded" }, log.Events);
                Assert.Equal(1f, log.Progress.Last());

                // Until the spawn effect plays, the holder is kept at zero scale.
                Assert.Equal(Vector3.zero, holder.transform.localScale);
                Assert.True(effect.CanPlayEffect);
                Assert.True(effect.PlaySpawnEffect(true));
                // A second play while the first is running is refused.
                Assert.False(effect.PlaySpawnEffect(true));
                Assert.True(Engine.RunUntil(() => finished.Count > 0, 60));
                // The finished callback gets the spawn flag that was passed to PlaySpawnEffect.
                Assert.Equal(new[] { true }, finished);
                Assert.Equal(Vector3.one, holder.transform.localScale);
                Bounds bounds = toy.GetComponent<Renderer>().bounds;
                Assert.Equal(4f, bounds.min.y, 3); // the stage is at 5, the 2-unit bounds' bottom at 4
                Assert.Equal(6f, bounds.max.y, 3);

                UnityEngine.Object.Destroy(parameter);
                // Destroying the parameter's object removes the parameter after a frame.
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
