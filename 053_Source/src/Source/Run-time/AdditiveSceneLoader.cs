/*
 * Loads and unloads Unity scenes additively by name and tracks each pending async operation until
 * it finishes. LoadSceneWithName and UnloadSceneWithName start operations and queue them in
 * asyncOperations. ProcessSceneOperations must be called repeatedly to poll them: it moves
 * finished loads into loadedScenes, drops finished unloads and recomputes LoadingProgress. A scene
 * counts as loaded, and so can be unloaded, only after a poll has seen its load complete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Screens
{
    public class AdditiveSceneLoader
    {
        /// <summary>
        /// Progress as of the last ProcessSceneOperations call: the average over pending
        /// operations, or 1 or 0 when none are pending.
        /// </summary>
        private float progress;
        /// <summary>
        /// Each finished load adds its name once, so loading the same scene twice adds the name
        /// twice.
        /// </summary>
        private List<string> loadedScenes = new List<string>();
        /// <summary>
        /// Pending load and unload operations; each stays here until a poll sees IsDone.
        /// </summary>
        private List<SceneAsyncOperation> asyncOperations = new List<SceneAsyncOperation>();

        public bool AllScenesLoaded
        {
            get
            {
                // False while idle with no scene loaded, because at least one finished load is
                // required.
                return (loadedScenes.Count > 0) && (asyncOperations.Count == 0);
            }
        }

        public float LoadingProgress
        {
            get
            {
                return progress;
            }
        }

        public bool AnyScenesLoaded
        {
            get
            {
                // Also true while any load or unload is still pending, even before a load has
                // finished.
                return (loadedScenes.Count > 0) || (asyncOperations.Count != 0);
            }
        }

        public SceneLoadOperation LoadSceneWithName(string sceneName)
        {
            SceneLoadOperation operation = null;

            // Additive mode keeps the scenes already open. A null result is logged and null is
            // returned, so callers must check it.
            AsyncOperation loadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (loadOperation != null)
            {
                // Activation is allowed at once, so the scene activates as soon as it finishes
                // loading; Activate and ActivateWhenDone matter only if this flag is later
                // cleared.
                loadOperation.allowSceneActivation = true;
                
                operation = new SceneLoadOperation(sceneName, loadOperation);
                asyncOperations.Add(operation);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Screens: Can't load scene: {0}", sceneName);
            }

            return operation;
        }

        public void UnloadSceneWithName(string sceneName)
        {
            // Scenes still loading are not in loadedScenes yet, so asking to unload them here does
            // nothing.
            if (loadedScenes.Contains(sceneName) == false)
            {
                return;
            }

            AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(sceneName);
            if (unloadOperation != null)
            {
                SceneUnloadOperation operation = new SceneUnloadOperation(sceneName, unloadOperation);
                asyncOperations.Add(operation);
            }

            // The name is removed even when Unity returned no unload operation, so the scene stops
            // being tracked either way.
            loadedScenes.Remove(sceneName);
        }

        public void UnloadAllScenes()
        {
            int count = loadedScenes.Count;
            // A copy is needed because UnloadSceneWithName removes names from loadedScenes while
            // this loop runs.
            var sceneNames = new string[count];
            loadedScenes.CopyTo(sceneNames);

            for (int i = 0; i < count; i++)
            {
                UnloadSceneWithName(sceneNames[i]);
            }
        }

        public void ProcessSceneOperations()
        {
            // This local shadows the field, which is written only after the loop.
            float progress = 0;
            int asyncCount = asyncOperations.Count;

            for (int i = 0; i < asyncCount; i++)
            {
                SceneAsyncOperation operation = asyncOperations[i];
                progress += operation.Operation.progress;

                if (operation.IsDone == true)
                {
                    if (operation is SceneLoadOperation)
                    {
                        SceneLoadOperation loadOperation = operation as SceneLoadOperation;
                        UnityEngine.Debug.LogFormat("Screens: Scene finished loading: {0}", loadOperation.Name);
                        loadedScenes.Add(loadOperation.Name);
                    }
                    else if (operation is SceneUnloadOperation)
                    {
                        UnityEngine.Debug.LogFormat("Screens: Scene finished unloading: {0}", operation.Name);
                    }

                    // Stepping i back makes the loop check the element that shifts into this slot;
                    // for example, with three pending and the first done, index 0 is checked again
                    // and now holds the former second operation.
                    asyncOperations.RemoveAt(i--);
                    asyncCount--;
                }
            }

            this.progress = (loadedScenes.Count > 0) ? 1.0f : 0.0f;

            if (asyncCount > 0)
            {
                // Example: two pending operations at 0.4 and 0.6 give a sum of 1.0 over a count of
                // 2, so progress is 0.5.
                this.progress = progress / asyncCount;
            }
        }
    }

    /// <summary>
    /// Pairs a scene name with the Unity AsyncOperation that drives its load or unload.
    /// </summary>
    public class SceneAsyncOperation
    {
        protected string name;
        protected AsyncOperation operation;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public AsyncOperation Operation
        {
            get
            {
                return operation;
            }
        }

        public bool IsDone
        {
            get
            {
                return (operation != null) && (operation.isDone == true);
            }
        }

        public bool IsReady
        {
            get
            {
                // Unity holds progress at 0.9 while a finished load waits for activation, so
                // IsReady means only activation remains.
                return (operation != null) && (operation.progress >= 0.9f);
            }
        }

        public SceneAsyncOperation(string name, AsyncOperation operation)
        {
            this.name = name;
            this.operation = operation;
        }
    }

    public class SceneLoadOperation : SceneAsyncOperation
    {
        public SceneLoadOperation(string name, AsyncOperation operation)
            : base(name, operation)
        { }

        /// <summary>
        /// Coroutine that waits frame by frame until the load reaches 0.9, then allows activation
        /// and waits until the operation completes.
        /// </summary>
        public System.Collections.IEnumerator ActivateWhenDone()
        {
            while (operation.progress < 0.9f)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            operation.allowSceneActivation = true;

            while (operation.isDone == false)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Non-blocking form: returns false when there is no operation or loading is below 0.9;
        /// otherwise it allows activation and returns true.
        /// </summary>
        public bool Activate()
        {
            if ((operation == null) || (operation.progress < 0.9f))
            {
                return false;
            }

            operation.allowSceneActivation = true;
            return true;
        }
    }

    /// <summary>
    /// Lets ProcessSceneOperations log a finished unload without adding its name to loadedScenes.
    /// </summary>
    public class SceneUnloadOperation : SceneAsyncOperation
    {
        public SceneUnloadOperation(string name, AsyncOperation operation)
            : base(name, operation)
        { }
    }
}
