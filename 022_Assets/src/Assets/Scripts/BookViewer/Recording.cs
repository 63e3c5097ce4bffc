using System.IO;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The reader's own recordings of a book's sentences, kept under the persistent data path by book name.
    /// </summary>
    public static class Recording
    {
        public static bool AnyRecordingExists(BookAsset book)
        {
            string folder = Path.Combine(Application.persistentDataPath, "Recordings", book.name);
            return Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0;
        }
    }
}
