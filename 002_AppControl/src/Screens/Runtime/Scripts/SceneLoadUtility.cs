/*
 * Queues every scene path in an asset bundle on an AdditiveSceneLoader; it only issues the
 * requests, and the loader's own processing must run afterwards to load the scenes.
 */
using UnityEngine;
using Screens;

namespace AppSystem
{
   public class SceneLoadUtility
   {
      public static void LoadScenesFromAssetBundle( AssetBundle bundle, AdditiveSceneLoader sceneLoader )
      {
         // A null bundle logs a warning and returns.
         if (bundle == null)
         {
            Debug.LogWarning("SceneLoadUtility: bundle == null");
            return;
         }
         if ( ! bundle.isStreamedSceneAssetBundle )
         {
            // A bundle without streamed scenes only logs; nothing is queued.
            Debug.LogWarningFormat("SceneLoadUtility: !isStreamedSceneAssetBundle", bundle.name);
         }
         else
         {
            string[] scenePaths = bundle.GetAllScenePaths();
            // A null path array is treated as empty, so no scenes are requested.
            int sceneCount = (scenePaths != null) ? scenePaths.Length : 0;
            for ( int i = 0; i < sceneCount; ++i )
            {
               string scenePath = scenePaths[i];
               Debug.LogFormat("SceneLoadUtility: LoadSceneWithName {0}", scenePath);
               sceneLoader.LoadSceneWithName( scenePath );
            }
         }
      }
   }
}
