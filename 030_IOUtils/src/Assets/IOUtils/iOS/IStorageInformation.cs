/*
 * Contract resolved by IOUtils; the first concrete implementing class found is created through its
 * parameterless constructor.
 */
using UnityEngine;

namespace IOUtils
{
  public interface IStorageInformation
  {
    ulong GetFreeBytes(string path);
    ulong GetTotalBytes(string path);
    string GetPictureMediaDirectory();
    void SaveImageToCameraRoll(string path);
  }
}
