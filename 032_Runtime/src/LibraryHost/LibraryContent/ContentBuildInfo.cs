/*
 * Exposes the content build date, which the static constructor loads once when the class is first
 * used. In the Editor it is the current time, while a player reads it from a JSON text asset in
 * Resources.
 */
namespace LibraryContent
{
   using System;
   using UnityEngine;
   using Utils;

   public static class ContentBuildInfo
   {
      internal const string InfoAssetName = "_ContentBuildInfo_";
      internal const string InfoFileName = InfoAssetName + ".json";

      private static Info info;

      /// <summary>The date and time when the library content has been built.</summary>
      public static DateTime BuildDate
      {
         get { return info.buildDate; }
      }

      static ContentBuildInfo()
      {
         LoadBuildInfo();
      }

      private static void LoadBuildInfo()
      {
         if (Application.isEditor)
         {
            // Assume the current time in the Unity Editor.
            info = new Info()
            {
               buildDate = DateTime.Now
            };
         }
         else
         {
            // Resources.Load takes the asset name without the extension that InfoFileName carries.
            TextAsset assetLoader = Resources.Load<TextAsset>(InfoAssetName);
            if (assetLoader == null)
            {
               // With no asset, info keeps its default value, so BuildDate returns
               // default(DateTime).
               return;
            }
            Json.TryDeserialize(assetLoader.text, false, out info);
            Resources.UnloadAsset(assetLoader);
         }
      }

      [Serializable]
      internal struct Info
      {
         public DateTime buildDate;
      }
   }
}
