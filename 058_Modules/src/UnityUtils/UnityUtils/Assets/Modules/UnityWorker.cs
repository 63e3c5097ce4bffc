/*
 * A hidden, persistent MonoBehaviour created at startup. It forwards Unity's focus, pause and quit
 * callbacks to AppEvents, and each frame it calls MainThreadScheduler.DoWork and then
 * TimedTasks.DoWork.
 */
using UnityEngine;

namespace Utils.Unity
{
    [AddComponentMenu("")]
    internal sealed class UnityWorker : MonoBehaviour
    {
        private static bool isQuitting = false;
        private static UnityWorker instance = null;

        private void OnApplicationFocus(bool focus)
        {
            AppEvents.OnApplicationFocus(focus);
        }
        private void OnApplicationPause(bool pause)
        {
            AppEvents.OnApplicationPause(pause);
        }
        private void OnApplicationQuit()
        {
            instance = null;
            // isQuitting is set before ApplicationQuit is raised, so a later OnDestroy does not
            // raise it a second time.
            if (!isQuitting)
            {
                isQuitting = true;
                AppEvents.OnApplicationQuit();
            }
        }
        private void OnDestroy()
        {
            instance = null;
            // If the worker is destroyed before any quit callback, that destruction is also
            // reported as ApplicationQuit.
            if (!isQuitting)
            {
                AppEvents.OnApplicationQuit();
            }
        }
        private void Update()
        {
            MainThreadScheduler.DoWork();
            TimedTasks.DoWork();
        }
        [RuntimeInitializeOnLoadMethod]
        private static void CreateOnLoad()
        {
            GameObject gameObject = new GameObject("__UNITY_WORKER__", typeof(UnityWorker));
            // The flags hide the object from the hierarchy and keep it from being saved or edited,
            // and DontDestroyOnLoad keeps it alive across scene loads.
            gameObject.hideFlags = HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.HideInHierarchy | HideFlags.DontUnloadUnusedAsset;
            DontDestroyOnLoad(gameObject);
            instance = gameObject.GetComponent<UnityWorker>();
        }
    }
}
