/*
 * Wraps one asset bundle or one scene as an IAppState that the caller polls: the loading and
 * unloading methods return false until their work is done and are called again until they return
 * true. Bundle work goes to the DynamicBundleLoader instance and counts as done once the loader
 * stops loading. Scene work goes to this object's own AdditiveSceneLoader, which advances only
 * when ProcessSceneOperations is called during a poll. The flags keep progress between polls, and
 * OnStateUpdate lets KeepBundleLoaded remove or re-add the bundle while the state is active.
 */
using UnityEngine;
using Screens;

namespace AppSystem
{
   /*
    *  BundledScenesState implements the IAppState interface and 
    *  is a system state which loads and unloads one or more asset bundles.
    *  Each asset bundle is assumed to include one or more scenes. These
    *  scenes are then loaded when the bundle is loaded and unloaded when
    *  the bundle is unloaded.
    */
   public class BundledScenesState : IAppState
   {
      /// <summary>
      /// Set only in the constructor; true sends all work to the scene loader, false to the bundle
      /// loader.
      /// </summary>
      private bool isScene;
      /// <summary>
      /// Set on the first loading poll so later polls wait instead of issuing a second request.
      /// </summary>
      private bool loadRequestInitiated = false;
      private bool bundleIsLoaded = false;
      /// <summary>
      /// Stops OnStateUpdate from re-adding a bundle that OnStateUnloading has just removed;
      /// cleared when loading starts again.
      /// </summary>
      private bool stateIsUnloading = false;

      private string assetBundleOrSceneName = "";
      private bool keepBundleLoaded = true;
      private DynamicBundleLoader bundleLoader = null;
      private AdditiveSceneLoader sceneLoader = new AdditiveSceneLoader();

      public bool KeepBundleLoaded
      {
         get { return keepBundleLoaded; }
         set { keepBundleLoaded = value; }
      }

      private bool cancelStateChange = false;
      public bool CancelStateChange
      {
         get { return cancelStateChange; }
         set { cancelStateChange = value; }
      }

      public BundledScenesState(string name, bool isScene)
      {
         this.isScene = isScene;
         this.assetBundleOrSceneName = name;
         // The loader is read from DynamicBundleLoader.BundleLoaderInstance once, at construction.
         this.bundleLoader = DynamicBundleLoader.BundleLoaderInstance;
      }

      public virtual bool OnStateLoading()
      {
         stateIsUnloading = false;
         if (!loadRequestInitiated && !bundleIsLoaded )
         {
            if (!isScene)
            {
               bundleLoader.AddBundle(assetBundleOrSceneName);
            }
            else
            {
               sceneLoader.LoadSceneWithName(assetBundleOrSceneName);
            }
            loadRequestInitiated = true;
            return false;
         }
         else
         {
            if (!isScene)
            {
               // Completion is read from the loader's IsLoading flag, not from this bundle alone.
               if ((loadRequestInitiated || bundleIsLoaded) && 
                  !bundleLoader.IsLoading)
               {
                  loadRequestInitiated = false;
                  bundleIsLoaded = true;
                  return true;
               }
            }
            else
            {
               // Scenes advance only while this is polled, so the caller must keep calling until
               // AllScenesLoaded is true.
               sceneLoader.ProcessSceneOperations();
               return sceneLoader.AllScenesLoaded;
            }
         }
         return false;
      }

      public virtual void OnStateEnter()
      {
         // The scene branch never clears this flag, so clearing it here lets a later load cycle
         // issue its request again.
         loadRequestInitiated = false;

      }

      public virtual void OnStateUpdate()
      {
         // Test bundle unloading per state
         if ( ! isScene && ! stateIsUnloading ) 
         {  
            // Example: with KeepBundleLoaded false, the first update after loading removes the
            // bundle; setting it back to true re-adds it on the next update.
            if ( bundleIsLoaded && ! keepBundleLoaded )
            {
               bundleLoader.RemoveBundle( assetBundleOrSceneName );
               bundleIsLoaded = false;
            }
            else if (! bundleIsLoaded && keepBundleLoaded)  
            {
               bundleLoader.AddBundle( assetBundleOrSceneName );
               bundleIsLoaded = true;
            }
         }
      }

      public virtual bool OnStateUnloading()
      {
         stateIsUnloading = true;
         if( ! isScene )
         {
            // The removal takes one poll that returns false; later polls return true once the
            // loader stops loading.
            if( bundleIsLoaded)
            {
               bundleLoader.RemoveBundle( assetBundleOrSceneName );
               bundleIsLoaded = false;
               return false;
            }
            return ! bundleLoader.IsLoading;
         }
         else 
         {
            bundleIsLoaded = false;
            // Each poll repeats the unload request and one processing step until AnyScenesLoaded
            // turns false.
            if( sceneLoader.AnyScenesLoaded )
            {
               sceneLoader.UnloadAllScenes();
               sceneLoader.ProcessSceneOperations();
               return false;
            }
            return true;
         }
      }

      public virtual void OnStateCancel()
      {
      }

      public virtual void OnStateExit()
      {
      }
   }
}
