/*
 * Forwards storage-size queries, the picture media directory lookup and camera-roll saving to an
 * IStorageInformation implementation. The implementation is found by reflection on first use and
 * cached in a shared static field. Each method first resolves that field if it is still null, then
 * calls it inside a try/catch. Failures are logged with Debug.LogException rather than thrown, so
 * callers get 0, an empty string or nothing.
 */
using UnityEngine;

namespace IOUtils
{
  public static class IOUtils
  {
    /// <summary>
    /// Shared by all four methods; if no implementation is found it stays null, so every later call
    /// repeats the full assembly scan.
    /// </summary>
    private static IStorageInformation storageInformation;

    public static ulong GetFreeBytes(string path)
    {
      if (storageInformation == null) {
        storageInformation = ReflectionHelper.FindImplementation<IStorageInformation>();
      }
      // 0 is returned both when the lookup fails and when the call throws, so callers cannot tell
      // an error from a full or empty volume.
      ulong result = 0;
      if (storageInformation != null) {
        try {
          result = storageInformation.GetFreeBytes(path);
        } catch (System.Exception e) {
          Debug.LogException(e);
        }
      } else {
        // Missing implementation is only logged, so execution continues and 0 is returned.
        Debug.LogException(new System.NotSupportedException("Couldn't find IStorageInformation."));
      }
      return result;
    }

    public static ulong GetTotalBytes(string path)
    {
      if (storageInformation == null) {
        storageInformation = ReflectionHelper.FindImplementation<IStorageInformation>();
      }
      ulong result = 0;
      if (storageInformation != null) {
        try {
          result = storageInformation.GetTotalBytes(path);
        } catch (System.Exception e) {
          Debug.LogException(e);
        }
      } else {
        Debug.LogException(new System.NotSupportedException("Couldn't find IStorageInformation."));
      }
      return result;
    }

    public static string GetPictureMediaDirectory()
    {
      if (storageInformation == null) {
        storageInformation = ReflectionHelper.FindImplementation<IStorageInformation>();
      }
      // Empty string is the fallback for both a missing implementation and a thrown exception.
      var result = string.Empty;
      if (storageInformation != null) {
        try {
          result = storageInformation.GetPictureMediaDirectory();
        } catch (System.Exception e) {
          Debug.LogException(e);
        }
      } else {
        Debug.LogException(new System.NotSupportedException("Couldn't find IStorageInformation."));
      }
      return result;
    }

    public static void SaveImageToCameraRoll(string path)
    {
      if (storageInformation == null) {
        storageInformation = ReflectionHelper.FindImplementation<IStorageInformation>();
      }
      // With no return value, a failed save is visible only in the log.
      if (storageInformation != null) {
        try {
          storageInformation.SaveImageToCameraRoll(path);
        } catch (System.Exception e) {
          Debug.LogException(e);
        }
      } else {
        Debug.LogException(new System.NotSupportedException("Couldn't find IStorageInformation."));
      }
    }
  }
}
