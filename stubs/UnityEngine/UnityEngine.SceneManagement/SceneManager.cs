// Stand-in for Unity's SceneManager. Scenes aren't written here: loading one records it and raises the events,
// and it holds no objects. The player starts in the boot scene.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<Scene> scenes = new List<Scene>();
        static Scene active;
        static int nextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { Clear(); }

        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneAt(int index) { return scenes[index]; }
        public static Scene GetSceneByName(string name) { return scenes.FirstOrDefault(s => s.name == name || s.path == name); }

        /// <summary>Loads the scene in place of the loaded ones at the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Any non-empty name loads here, even a name no scene has; Unity loads only scenes in
            // the build settings and logs an error for other names.
            if (string.IsNullOrEmpty(sceneName)) return null;
            return new AsyncOperation(() => Load(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.isLoaded) return null;
            return new AsyncOperation(() => Unload(scene));
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyLoadedSceneObjects();
                foreach (Scene s in scenes.ToArray()) Unload(s);
            }
            var scene = new Scene(nextHandle++, Path.GetFileNameWithoutExtension(sceneName), sceneName);
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            Debug.LogFormat("SceneManager: loaded scene {0} ({1})", scene.name, mode);
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>
        /// No sceneUnloaded or activeSceneChanged event is raised here, unlike Unity, which raises
        /// both when they apply.
        /// </summary>
        static void Unload(Scene scene)
        {
            scenes.RemoveAll(s => s.handle == scene.handle);
            if (active.handle == scene.handle) active = scenes.FirstOrDefault();
        }

        internal static void Clear()
        {
            scenes.Clear();
            active = new Scene(nextHandle++, "Boot", "Assets/Scenes/Boot.unity");
            scenes.Add(active);
        }

        internal static bool IsLoaded(int handle) { return scenes.Any(s => s.handle == handle); }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
