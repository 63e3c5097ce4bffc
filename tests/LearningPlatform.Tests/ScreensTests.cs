/*
 * Tests the screen system: screen activation on ScreenManager.Global and its back stack, loading a
 * screen's bundle before activating the screen, bundles registered per screen ID by
 * RegisterScreenBundles, reference-counted bundle load requests in DynamicBundleLoader, and
 * SceneLoadUtility loading the scenes of a streamed-scene bundle. The constructor resets the
 * player with Boot.Fresh before each test. Bundle files are text files written into a per-instance
 * temporary folder, one "scene:" line per scene, and Dispose deletes that folder. ScreenBundle
 * also hooks SceneManager.sceneLoaded so that a screen object exists once its scene has loaded.
 */
using System;
using System.IO;
using System.Linq;
using AppSystem;
using Screens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace LearningPlatform.Tests
{
    public class ScreensTests : IDisposable
    {
        /// <summary>
        /// Every bundle file written here goes under this folder, so one recursive delete in
        /// Dispose removes them all.
        /// </summary>
        readonly string bundleFolder = ResourceScene.TempFolder("screens");

        public ScreensTests()
        {
            // xUnit constructs the class anew for every Fact, so this reset runs before each test.
            Boot.Fresh();
        }

        public void Dispose() { Directory.Delete(bundleFolder, true); }

        /// <summary>
        /// Builds an AnimatedScreen whose shown content is a separate GameObject carrying an
        /// Animator. The test reads the animator's screens_Show and screens_Hide booleans to see
        /// whether the manager showed or hid the screen.
        /// </summary>
        static Animator AnimatedScreen(string id)
        {
            var content = new GameObject(id + " content");
            Animator animator = content.AddComponent<Animator>();
            // The controller declares both parameter names that the test later reads with GetBool.
            animator.runtimeAnimatorController = new RuntimeAnimatorController(
                new AnimatorControllerParameter { name = "screens_Show" }, new AnimatorControllerParameter { name = "screens_Hide" });
            // The screen component sits on its own GameObject named by the id, and its
            // screenObject is the content object, not the object that holds the component.
            Boot.Add(new GameObject(id), "Screens.AnimatedScreen", ("uniqueScreenID", id), ("screenObject", content));
            return animator;
        }

        // A screen bundle whose scene holds a BasicScreen: when the scene loads, its screen awakes, as in a player.
        string ScreenBundle(string id)
        {
            // The file names one scene whose file name equals the id, so the loaded scene's name
            // matches the id checked in the handler below.
            string path = Path.Combine(bundleFolder, id);
            File.WriteAllText(path, "scene: Assets/Screens/" + id + ".unity\n");
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = null;
            // The local is declared as null first so the lambda can unsubscribe itself. It reacts
            // only to the scene named by the id, removes itself on that first load, and then adds
            // the screen. Scenes with other names leave it subscribed.
            onLoaded = (scene, mode) => { if (scene.name == id) { SceneManager.sceneLoaded -= onLoaded; AppScene.Screen(id); } };
            SceneManager.sceneLoaded += onLoaded;
            return path;
        }

        [Fact]
        public void SetActiveScreenShowsOneScreenAndThePreviousScreenComesBackFromTheStack()
        {
            // home is a plain screen whose activeSelf shows whether it is visible. menu is
            // animated, so its visibility is read from the animator's booleans.
            GameObject home = AppScene.Screen("home");
            Animator menu = AnimatedScreen("menu");
            ScreenManager screens = ScreenManager.Global;

            screens.SetActiveScreen("home");
            Assert.True(home.activeSelf);
            // The second argument becomes the activation parameter, and activating menu pushes
            // home onto the stack.
            screens.SetActiveScreen("menu", "from home");
            Assert.False(home.activeSelf);
            Assert.True(menu.GetBool("screens_Show"));
            Assert.False(menu.GetBool("screens_Hide"));
            Assert.Equal("home", screens.Stack.Peek());
            Assert.Equal("from home", screens.ScreenActivation.ActiveScreenParameter);

            // Pops home back: home is active again and menu gets screens_Hide set.
            screens.SetPreviousScreen();
            Assert.True(home.activeSelf);
            Assert.True(menu.GetBool("screens_Hide"));
            Assert.Equal("home", screens.CurrentActiveScreen.ScreenID);
            // Once home has been popped, the stack's top reads string.Empty.
            Assert.Equal(string.Empty, screens.Stack.Peek());
            screens.SetPreviousScreen(); // an empty stack leaves the screen as it is
            Assert.Equal("home", screens.CurrentActiveScreen.ScreenID);
        }

        [Fact]
        public void LoadScreenLoadsTheBundleBeforeActivatingItsScreen()
        {
            string bundle = ScreenBundle("shop");
            // 7 is passed as the activation parameter. The call returns before the bundle's scene
            // has loaded, so the manager is left waiting with no active screen.
            ScreenManager.Global.LoadScreen(bundle, "shop", 7);
            Assert.True(ScreenManager.Global.WaitingToActivateScreen);
            Assert.Null(ScreenManager.Global.CurrentActiveScreen);

            // Runs up to 20 frames. The screen exists only after the scene loads and the
            // sceneLoaded handler adds it, and then the waiting flag clears.
            Assert.True(Engine.RunUntil(() => !ScreenManager.Global.WaitingToActivateScreen, 20));
            Assert.Equal("shop", ScreenManager.Global.CurrentActiveScreen.ScreenID);
            Assert.True(ScreenManager.Global.CurrentActiveScreen.ScreenObject.activeSelf);
            Assert.Equal(7, ScreenManager.Global.ScreenActivation.ActiveScreenParameter);
        }

        [Fact]
        public void RegisteredScreenBundlesAreLoadedWhenAnUnknownScreenIsActivated()
        {
            // The entry type is a non-public nested type, so the test builds its one-element array
            // by reflection and fills the screenID and bundlePath fields.
            Type entryType = typeof(RegisterScreenBundles).GetNestedType("ScreenBundle", System.Reflection.BindingFlags.NonPublic);
            Array entries = Array.CreateInstance(entryType, 1);
            object entry = Activator.CreateInstance(entryType, true);
            Boot.Set(entry, "screenID", "garden");
            Boot.Set(entry, "bundlePath", ScreenBundle("garden"));
            entries.SetValue(entry, 0);
            Boot.Add(new GameObject("Register"), typeof(RegisterScreenBundles), ("registerBundles", entries));
            // The registration is checked only after one frame has run on the new component.
            Engine.Frame();

            Assert.Equal(Path.Combine(bundleFolder, "garden"), ScreenManager.Global.Register.GetBundlesForScreen("garden").Single());
            // garden is not a known screen yet. The register supplies its bundle, and the screen
            // appears once the bundle's scene has loaded.
            ScreenManager.Global.SetActiveScreen("garden");
            Assert.True(Engine.RunUntil(() => ScreenManager.Global.CurrentActiveScreen != null, 20));
            Assert.Equal("garden", ScreenManager.Global.CurrentActiveScreen.ScreenID);
        }

        [Fact]
        public void LoadRequestsHoldTheirBundlesByReferenceCount()
        {
            DynamicBundleLoader loader = DynamicBundleLoader.BundleLoaderInstance;
            string[] main = { "Bundles/System/application_main" };
            var first = Boot.Add(new GameObject("First request"), "Screens.AssetBundleLoadRequest", ("assetBundles", main));
            var second = Boot.Add(new GameObject("Second request"), "Screens.AssetBundleLoadRequest", ("assetBundles", main));
            // Both requests name the same bundle, yet the loader holds only one loaded copy of it.
            Assert.True(Engine.RunUntil(() => loader.GetLoadedBundles().Length == 1 && !loader.IsLoading, 20));
            Assert.True(SceneManager.GetSceneByName("ApplicationMain").isLoaded);

            // Disabling one request releases its hold. The other request still holds the bundle,
            // so the bundle stays loaded.
            first.gameObject.SetActive(false);
            Engine.RunFrames(3);
            Assert.Single(loader.GetLoadedBundles());

            // Once the last holder is gone, the bundle is unloaded together with its scene
            // ApplicationMain.
            second.gameObject.SetActive(false);
            Engine.RunFrames(3);
            Assert.Empty(loader.GetLoadedBundles());
            Assert.False(SceneManager.GetSceneByName("ApplicationMain").isLoaded);
        }

        [Fact]
        public void SceneLoadUtilityLoadsTheScenesOfAStreamedSceneBundle()
        {
            string path = Path.Combine(bundleFolder, "lessons");
            // Two "scene:" lines, so the loader gets two scenes to load additively.
            File.WriteAllText(path, "scene: Assets/Lessons/Intro.unity\nscene: Assets/Lessons/Outro.unity\n");
            var sceneLoader = new AdditiveSceneLoader();

            SceneLoadUtility.LoadScenesFromAssetBundle(AssetBundle.LoadFromFile(path), sceneLoader);
            Engine.Frame();
            // The check comes after one frame, when ProcessSceneOperations is called so that
            // AllScenesLoaded reflects the finished loads.
            sceneLoader.ProcessSceneOperations();

            Assert.True(sceneLoader.AllScenesLoaded);
            Assert.True(SceneManager.GetSceneByName("Intro").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Outro").isLoaded);
        }
    }
}
