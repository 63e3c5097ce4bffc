/*
 * Keeps a process-wide registry of loaded Unity asset bundles keyed by string ID, used to look
 * bundles up, list their scenes and unload them all together. CreateBundleID can normalize a name
 * before registering, so differently named book resource bundles share one key.
 */
namespace LibraryContent
{
   using System.Collections.Generic;
   using UnityEngine;

   public static class AssetBundleManager
   {
      /// <summary>
      /// Shared static state: one holder per ID, filled only by AddAssetBundle and emptied only by
      /// UnloadAllAssetBundles.
      /// </summary>
      private static Dictionary<string, AssetBundleHolder> assetBundles = new Dictionary<string, AssetBundleHolder>();

      public static string[] GetAllScenePaths()
      {
         List<string> scenePaths = new List<string>();

         foreach (AssetBundleHolder assetBundleHolder in assetBundles.Values)
         {
            AssetBundle assetBundle = assetBundleHolder.assetBundle;

            // Scene paths from all bundles are concatenated in dictionary enumeration order, and
            // duplicates are kept.
            scenePaths.AddRange(assetBundle.GetAllScenePaths());
         }

         return scenePaths.ToArray();
      }

      public static void AddAssetBundle(string id, AssetBundle bundle)
      {
         // A second bundle under an existing ID is ignored without notice, so the first
         // registration wins.
         if (!assetBundles.ContainsKey(id))
         {
            AssetBundleHolder assetBundleHolder = new AssetBundleHolder()
            {
               id = id,
               assetBundle = bundle
            };

            assetBundles.Add(id, assetBundleHolder);
         }
      }

      public static void UnloadAllAssetBundles()
      {
         foreach (AssetBundleHolder bundleHolder in assetBundles.Values)
         {
            // Passing true also unloads the objects already loaded from each bundle.
            bundleHolder.assetBundle.Unload(true);
         }
         assetBundles.Clear();
      }

      public static AssetBundle GetBundleByID(string id)
      {
         AssetBundle bundle = null;
         if (assetBundles.ContainsKey(id))
         {
            bundle = assetBundles[id].assetBundle;
         }
         return bundle;
      }

      public static string CreateBundleID(string input)
      {
         string output = input;

         // If this is a _book asset bundle we only want one output no matter
         // what dash-count and naming is used. 
         if (output.Contains("_book") && output.Contains("resources"))
         {
            // For example, "math_book-resources" becomes "bookResources". The match is
            // case-sensitive, and any other input is returned unchanged.
            output = "bookResources";
         }

         return output;
      }

      private class AssetBundleHolder
      {
         public string id;
         public AssetBundle assetBundle;
      }
   }
}
