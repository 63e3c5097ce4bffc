/*
 * Records in PlayerPrefs whether the app has been played before; only the presence of one key
 * matters, not the value it holds.
 */
using UnityEngine;

namespace AppSystem
{
   public static class FirstPlayPersistence
   {
      private const string FirstPlayStatusKey = "AppSystem.FirstPlayOff";
      private const int FirstPlayStatusValue = 1;     
      public static void SetFirstPlayStatusOff()
      {
         bool needPlayerPrefSave = true;

         if (PlayerPrefs.HasKey(FirstPlayStatusKey))
         {
            int value = PlayerPrefs.GetInt(FirstPlayStatusKey);
            // The disk write is skipped when the key already holds the same value; SetInt still
            // runs either way.
            needPlayerPrefSave = (value != FirstPlayStatusValue);
         }

         PlayerPrefs.SetInt(FirstPlayStatusKey, FirstPlayStatusValue);

         if (needPlayerPrefSave)
         {
            PlayerPrefs.Save();
         }
      }

      public static void SetFirstPlayStatusOn()
      {
         if (PlayerPrefs.HasKey(FirstPlayStatusKey))
         {
            PlayerPrefs.DeleteKey(FirstPlayStatusKey);
            PlayerPrefs.Save();
         }
      }
                 

      /// <summary>
      /// Returns true only when the key is absent, so a key holding any integer means first play is
      /// over.
      /// </summary>
      public static bool GetFirstPlayStatus()
      {
         // when playing a game for the first time, we set IsFirstTimePlaying to true
         bool IsFirstTimePlaying = !PlayerPrefs.HasKey(FirstPlayStatusKey);
         return (IsFirstTimePlaying);
      }

   }
}
