/*
 * Loads the host's content compatibility version once, from a JSON text asset in Resources, when
 * the class is first used. If the asset is missing or the JSON can't be parsed, the default
 * configuration is kept, and CompatibilityVersion then reads 0.
 */
namespace LibraryContent
{
   using System;
   using UnityEngine;
   using Utils;

   public static class ContentCompatibility
   {
      internal const string HostConfigurationName = "content_host_config";

      private static HostConfiguration hostConfig;

      public static int CompatibilityVersion
      {
         get { return hostConfig.CompatibilityVersion; }
      }

      static ContentCompatibility()
      {
         LoadHostConfig();
      }

      private static void LoadHostConfig()
      {
         hostConfig = default(HostConfiguration);

         TextAsset assetLoader = Resources.Load<TextAsset>(HostConfigurationName);
         if (assetLoader != null)
         {
            if (Json.TryDeserialize(assetLoader.text, false, out hostConfig))
            {
               Debug.LogFormat("ContentCompatibilityVersion = {0}", hostConfig.CompatibilityVersion);
            }
            else
            {
               // Reset so that the result doesn't depend on whatever the failed parse left in the
               // out value.
               hostConfig = default(HostConfiguration);
            }
            // The text asset is needed only for parsing, so it is released right away.
            Resources.UnloadAsset(assetLoader);
            assetLoader = null;
         }
      }

      [Serializable]
      internal struct HostConfiguration
      {
         private int compatibilityVersion;

         public int CompatibilityVersion
         {
            get { return compatibilityVersion; }
         }

         public HostConfiguration(int compatibilityVersion)
         {
            this.compatibilityVersion = compatibilityVersion;
         }
      }
   }
}
