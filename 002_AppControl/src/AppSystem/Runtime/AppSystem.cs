/*
 * A single MonoBehaviour owns the StateMachine, registers the splash and running states in Awake
 * and forwards Unity's Update to it every frame. Awake builds one BundledScenesState per
 * configured bundle path for each of these two states, or a single fallback scene state when the
 * list is null or empty, and then requests a non-nested change to the splash state. A second
 * instance destroys its own GameObject before registering anything. The component also switches
 * its own camera and event system on or off, disabling other active event systems when enabling
 * its own.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using AppSystem;
using Screens;

namespace AppSystem
{
    [AddComponentMenu("App System/App System")]
   public class AppSystem : MonoBehaviour
   {
      /// <summary>
      /// Each entry becomes a path under Bundles/System in streaming assets; a null or empty array
      /// makes the splash state load the fallback scene instead.
      /// </summary>
      [Tooltip("Array of bundles which must be loaded before changing to splash state.")]
      [SerializeField] private string[] splashAssetBundles = {"application_splash"};
      [SerializeField] [Tooltip("Array of bundles which must be loaded before changing to running state.")]
      private string[] mainAssetBundles = {"application_main"};
      [Tooltip("Array of asset bundles which should be bundled with app system.")]
      [SerializeField] private string[] bundleAssetBundles = { "" };
      [SerializeField] private GameObject appMainCamera;
      [SerializeField] private GameObject appEventSystem;

      // This class with its public properties is intended to be used beneath this class. I.e. its
      // interface to the module users. It's split out in another class for a cleaner separation of concerns.
      private StateMachine systemStates = new StateMachine();

      // Singleton pattern class accessor property.
      private static AppSystem singletonInstance = null;
      /// <summary>
      /// Null until the first instance runs Awake, and null again after that instance is destroyed.
      /// </summary>
      public static AppSystem Application { get { return singletonInstance; } }
      public StateMachine States {  get { return systemStates; } }
      public string[] SplashAssetBundles { get { return splashAssetBundles; } }
      public string[] MainAssetBundles { get { return mainAssetBundles; } }
      public string[] BundleAssetBundles { get { return bundleAssetBundles;  } }

      public void ToggleSystemCameraAndEventSystem(bool enable)
      {
         ToggleSystemCamera(enable);
         ToggleSystemEventSystem(enable);
      }

      public void ToggleSystemCamera(bool enable)
      {
         // A missing camera reference is ignored, and SetActive runs only when the active state
         // would change.
         if (appMainCamera != null)
         {
            if (appMainCamera.activeSelf != enable)
            {
               appMainCamera.SetActive(enable);
            }
         }
      }

      public void ToggleSystemEventSystem(bool enable)
      {
         // Always deactivate other event systems if trying to enable another event system.
         if (enable)
         {
            // There should be single event system in the app. This
            // loop ensures that there's only one if there is a new scene that
            // is loaded that also includes an event system.
            EventSystem[] eventSystems = FindObjectsOfType<EventSystem>();
            // Every other active EventSystem found is deactivated; if appEventSystem is null, none
            // of them matches it, so all are deactivated.
            for (int i = 0; i < eventSystems.Length; i++)
            {
               if (eventSystems[i].gameObject != appEventSystem)
               {
                  if (eventSystems[i].gameObject.activeSelf)
                  {
                     eventSystems[i].gameObject.SetActive(false);
                  }
               }
            }
         }

         if (appEventSystem != null)
         {
            if (appEventSystem.activeSelf != enable)
            {
               appEventSystem.SetActive(enable);
            }
         }
      }

      /// <summary>
      /// Used when a bundle list is empty; these states are built with isScene true, so the names
      /// are loaded as scenes.
      /// </summary>
      private static string FallbackSplashScene = "AppSystem.FallbackSplash";
      private static string FallbackMainScene = "AppSystem.FallbackMain";

      private void Awake()
      {
         // Ensure there is only one instance.
         if (singletonInstance == null)
         {
            singletonInstance = this;
         }
         else
         {
            Debug.LogFormat("Only one instance of AppSystem allowed. Destroying: {0}", this.gameObject.name);
            Destroy(this.gameObject);
            // Returning here keeps the duplicate from registering states or requesting a state
            // change.
            return;
         }

         int applicationSplashState = systemStates.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationSplash);
         int splashBundlesCount = (splashAssetBundles != null) ? splashAssetBundles.Length : 0;
         if (splashBundlesCount > 0)
         {
            for (int i = 0; i < splashBundlesCount; i++)
            {
               string fileOrBundlePath = CreateStreamingSystemAssetsPath(splashAssetBundles[i]);
               // All splash bundles register under one state id, so the splash state finishes
               // loading only when each of them reports done.
               BundledScenesState mainStateBundle = new BundledScenesState(fileOrBundlePath, false);
               systemStates.RegisterSystemState(applicationSplashState, mainStateBundle);
            }
         }
         else
         {
            BundledScenesState splashState = new BundledScenesState(FallbackSplashScene, true);
            systemStates.RegisterSystemState(applicationSplashState, splashState);
         }

         int applicationRunningState = systemStates.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationRunning);
         int mainBundlesCount = (mainAssetBundles != null) ? mainAssetBundles.Length : 0;
         if (mainBundlesCount > 0)
         {
            for (int i = 0; i < mainBundlesCount; i++)
            {
               string fileOrBundlePath = CreateStreamingSystemAssetsPath(mainAssetBundles[i]);
               BundledScenesState mainStateBundle = new BundledScenesState(fileOrBundlePath, false);
               // Running-state bundles are removed by OnStateUpdate right after loading, while
               // splash bundles keep the default and stay loaded.
               mainStateBundle.KeepBundleLoaded = false;
               systemStates.RegisterSystemState(applicationRunningState, mainStateBundle);
            }
         }
         else
         {
            BundledScenesState runningState = new BundledScenesState(FallbackMainScene, true);
            systemStates.RegisterSystemState(applicationRunningState, runningState);
         }

         // Initialize state machine with a splash state.
         systemStates.ChangeState(applicationSplashState, false);
      }

      void OnDestroy()
      {
         if (System.Object.ReferenceEquals(singletonInstance, this))
         {
            singletonInstance = null;
         }
      }

      void Update()
      {
         // All state loading, unloading and per-frame updates advance only through this call.
         systemStates.Update();
      }

      static string CreateStreamingSystemAssetsPath(string file)
      {
         string systemBundlesFolder = "Bundles/System";

         string localPath = Path.Combine(systemBundlesFolder, file);
         string assetsPath = CreateStreamingAssetsPath(localPath);
         return assetsPath;
      }

      public static string CreateStreamingAssetsPath(string localPath)
      {
         string assetsPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, localPath);

         if (!assetsPath.Contains("://"))
         {
            assetsPath = string.Format("file://{0}", assetsPath);
         }
         assetsPath = assetsPath.Replace('\\', '/');

         return assetsPath;
      }

   }
}
