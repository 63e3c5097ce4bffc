using UnityEngine;

namespace MVVM.View
{
    /// <summary>
    /// The scene-wide view: it holds the bindings that belong to no view object of their own (observed data,
    /// configuration bound to data) and the script nodes' event queues. It is made on first use, and anew once the
    /// scene's objects are gone.
    /// </summary>
    public static class GlobalSceneView
    {
        private static View globalSceneView;

        public static View GetOrCreateGlobalSceneView()
        {
            if (globalSceneView == null)
            {
                GameObject gameObject = new GameObject("GlobalSceneView");
                gameObject.hideFlags = HideFlags.HideInHierarchy;
                globalSceneView = gameObject.AddComponent<View>();
            }

            return globalSceneView;
        }
    }
}
