using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LibraryContent
{
    /// <summary>
    /// Class handling the local account independent persistent progression of the learning library activities.
    /// </summary>
    public class LocalProgressionData : IProgressionPersistence
    {
        // Version marker written in front of the stored progression data.
        private const int SerializationVersion = 1;

        private int accountID = -1;
        private int profileID = -1;
        
        private Dictionary<ProgressionKey, ProgressionEntry> progressionEntries = 
                new Dictionary<ProgressionKey, ProgressionEntry>();


        /// <summary>Represents the user account id to store the data for.</summary>
        public int AccountID
        {
            get { return this.accountID; }
            set
            {
                if (this.accountID == value)
                    return;
                
                this.accountID = value;
                this.profileID = -1;
                this.LoadProgressionData();
            }
        }
        
        /// <summary>Represents the profile id to store the data for.</summary>
        public int ProfileID
        {
            get { return this.profileID; }
            set
            {
                if (this.profileID == value)
                    return;
                
                this.profileID = value;
                this.LoadProgressionData();
            }
        }
        

        /// <summary>
        /// Load all de-serialized progression data for the active account and profile from the local storage.
        /// </summary>
        public void LoadProgressionData()
        {
            this.progressionEntries.Clear();
            if (this.accountID == -1 || this.profileID == -1)
                return;

            // Get the serialized data from the local storage.
            string key = PersistentKeyForProfile(this.accountID, this.profileID);
            if (!PlayerPrefs.HasKey(key))
                return;
            string serializedText = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(serializedText))
                return;

            // De-serialize the entries.
            using (MemoryStream memory = new MemoryStream(Convert.FromBase64String(serializedText)))
            {
                BinaryReader reader = new BinaryReader(memory);
                if (reader.ReadInt32() != SerializationVersion)
                    return;

                int entryCount = reader.ReadInt32();
                for (int i = 0; i < entryCount; i++)
                {
                    ProgressionKey entryKey = new ProgressionKey();
                    entryKey.CourseID = ReadNullableString(reader);
                    entryKey.ContentIndex = reader.ReadInt32();
                    entryKey.ContentID = ReadNullableString(reader);

                    ProgressionEntry entry = new ProgressionEntry();
                    entry.Key = entryKey;
                    entry.Performance = reader.ReadSingle();
                    entry.Progression = reader.ReadInt32();
                    entry.MaxProgression = reader.ReadInt32();
                    entry.PlayTime = reader.ReadSingle();
                    entry.ContentLength = reader.ReadSingle();
                    entry.Count = reader.ReadInt32();

                    this.progressionEntries[entryKey] = entry;
                }
            }
        }

        /// <summary>
        /// Save all progression data for the active account and profile to the persistent local storage.
        /// </summary>
        public void SaveProgressionData()
        {
            if (this.profileID == -1)
                return;

            // Serialize the data.
            byte[] serializedData = null;
            using (MemoryStream memory = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(memory);
                writer.Write(SerializationVersion);
                writer.Write(this.progressionEntries.Count);
                foreach (KeyValuePair<ProgressionKey, ProgressionEntry> pair in this.progressionEntries)
                {
                    WriteNullableString(writer, pair.Key.CourseID);
                    writer.Write(pair.Key.ContentIndex);
                    WriteNullableString(writer, pair.Key.ContentID);

                    ProgressionEntry entry = pair.Value;
                    writer.Write(entry.Performance);
                    writer.Write(entry.Progression);
                    writer.Write(entry.MaxProgression);
                    writer.Write(entry.PlayTime);
                    writer.Write(entry.ContentLength);
                    writer.Write(entry.Count);
                }
                writer.Flush();
                serializedData = memory.ToArray();
            }
            string serializedText = Convert.ToBase64String(serializedData);
            
            // Store it.
            PlayerPrefs.SetString(PersistentKeyForProfile(this.accountID, this.profileID), serializedText);
            PlayerPrefs.Save();
        }


        /// <summary>Report the time and performance of a content in a course.</summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <param name="performance">Performance rating of the content playback (e.g. test score).</param>
        /// <param name="progression">Progression index of the content playback (e.g. which step the user has reached in the content).</param>
        /// <param name="maxProgression">Maximum allowed progression index (e.g. the last step available in the content).</param>
        /// <param name="time">Time in seconds consumed to consume the content (e.g. total play time).</param>
        /// <param name="length">Reported content length in seconds.</param>
        public void ReportCourseContentStatistics(string courseID, int contentIndex, string contentID, 
                float performance, int progression, int maxProgression, float time, float length)
        {
            ProgressionKey key = new ProgressionKey { CourseID = courseID, ContentIndex = contentIndex, ContentID = contentID };
            this.ReportContentStatistics(key, performance, progression, maxProgression, time, length);
        }

        /// <summary>Report the time and performance of a content.</summary>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <param name="performance">Performance rating of the content playback (e.g. test score).</param>
        /// <param name="progression">Progression index of the content playback (e.g. which step the user has reached in the content).</param>
        /// <param name="maxProgression">Maximum allowed progression index (e.g. the last step available in the content).</param>
        /// <param name="time">Time in seconds consumed to consume the content (e.g. total play time).</param>
        /// <param name="length">Reported content length in seconds.</param>
        public void ReportContentStatistics(string contentID, float performance, int progression, int maxProgression, 
                float time, float length)
        {
            ProgressionKey key = new ProgressionKey { ContentID = contentID };
            this.ReportContentStatistics(key, performance, progression, maxProgression, time, length);
        }

        
        /// <summary>
        /// Get the number of times the content has been played comparing the latest results.
        /// </summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The paly count or <code>0</code> if never played.</returns>
        public int GetContentPlayCount(string courseID, int contentIndex, string contentID)
        {
            int count = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                count = entry.Count;

            return count;
        }
        
        /// <summary>
        /// Get the last known performance of a content.
        /// </summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The performance rating or <code>0</code> if empty or unknown.</returns>
        public float GetContentPerformance(string courseID, int contentIndex, string contentID)
        {
            float performance = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                performance = entry.Performance;

            return performance;
        }
        
        /// <summary>
        /// Get the progression value of a content.
        /// </summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The progression or <code>0</code> if unknown.</returns>
        public int GetContentProgression(string courseID, int contentIndex, string contentID)
        {
            int value = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                value = entry.Progression;

            return value;
        }
        
        /// <summary>
        /// Get the the maximum progression value.
        /// </summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The max progression value or <code>0</code> if no progression at all or unknown.</returns>
        public int GetContentMaxProgression(string courseID, int contentIndex, string contentID)
        {
            int count = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                count = entry.MaxProgression;

            return count;
        }

        /// <summary>
        /// Get the total play time in seconds.
        /// This is accumulated through plays of this account.
        /// </summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The total play time.</returns>
        public float GetContentPlayTime(string courseID, int contentIndex, string contentID)
        {
            float time = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                time = entry.PlayTime;

            return time;
        }

        /// <summary>Get the length (playback time in seconds).</summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The content length in seconds or <code>0</code> if unknown.</returns>
        public float GetContentLength(string courseID, int contentIndex, string contentID)
        {
            float length = 0;
            ProgressionEntry entry = this.GetEntryForContent(courseID, contentIndex, contentID);
            if (entry != null)
                length = entry.ContentLength;

            return length;
        }


        /// <summary>Get an array of the most popular content based on activity time.</summary>
        /// <returns>Array of all progress data, sorted from lowest to highest.</returns>
        public ProgressionEntry[] GetMostPopularContentByTime()
        {
            List<ProgressionEntry> list = new List<ProgressionEntry>(this.progressionEntries.Values);
            list.Sort((ProgressionEntry a, ProgressionEntry b) =>
                {
                    return a.PlayTime.CompareTo(b.PlayTime);
                });
            return list.ToArray();
        }

        /// <summary>Get an array of the most popular content based on play count.</summary>
        /// <returns>Array of all progress data, sorted from lowest to highest.</returns>
        public ProgressionEntry[] GetMostPopularContentByCount()
        {
            List<ProgressionEntry> list = new List<ProgressionEntry>(this.progressionEntries.Values);
            list.Sort((ProgressionEntry a, ProgressionEntry b) =>
                {
                    return a.Count.CompareTo(b.Count);
                });
            return list.ToArray();
        }


        /// <summary>Build the local storage key for the progression data of a profile.</summary>
        /// <param name="account">Account ID.</param>
        /// <param name="profile">Profile ID.</param>
        /// <returns>Storage key.</returns>
        private static string PersistentKeyForProfile(int account, int profile)
        {
            return string.Format("learningpath.progression.{0}.{1}", account, profile);
        }

        /// <summary>Find the stored entry of a content.</summary>
        /// <param name="courseID">Course ID.</param>
        /// <param name="contentIndex">Content index under the course.</param>
        /// <param name="contentID">Content ID which should still match the course.</param>
        /// <returns>The entry or <code>null</code> if none is stored.</returns>
        private ProgressionEntry GetEntryForContent(string courseID, int contentIndex, string contentID)
        {
            ProgressionKey key = new ProgressionKey { CourseID = courseID, ContentIndex = contentIndex, ContentID = contentID };
            ProgressionEntry entry = null;
            this.progressionEntries.TryGetValue(key, out entry);
            return entry;
        }

        /// <summary>Store the statistics of a content playback under the given key.</summary>
        private void ReportContentStatistics(ProgressionKey key, float performance, int progression, int maxProgression,
                float time, float length)
        {
            ProgressionEntry entry = null;
            if (!this.progressionEntries.TryGetValue(key, out entry))
            {
                entry = new ProgressionEntry();
                entry.Key = key;
                this.progressionEntries[key] = entry;
            }

            entry.Count += 1;
            entry.ContentLength = length;
            entry.PlayTime += time;
            entry.Progression = progression;
            entry.MaxProgression = maxProgression;
            entry.Performance = performance;
        }

        private static void WriteNullableString(BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
                writer.Write(value);
        }

        private static string ReadNullableString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }
        

        /// <summary>
        /// Entry for an single content playback.
        /// </summary>
        [Serializable]
        public class ProgressionEntry
        {
            [SerializeField, Tooltip("Unique identifier for the progression entry.")]
            private ProgressionKey progressionKey;
            
            [SerializeField, Tooltip("Performance rating / score.")]
            private float performance;
            
            [SerializeField, Tooltip("Progression value.")]
            private int progression;
            
            [SerializeField, Tooltip("Maximum progression value.")]
            private int maxProgression;
            
            [SerializeField, Tooltip("Play time in seconds.")]
            private float playTime;
            
            [SerializeField, Tooltip("Length in seconds.")]
            private float contentLength;
            
            [SerializeField, Tooltip("Total number of plays.")]
            private int count;
            
            
            public ProgressionKey Key { get { return this.progressionKey; } set { this.progressionKey = value; } }
            public float Performance { get { return this.performance; } set { this.performance = value; } }
            public int Progression { get { return this.progression; } set { this.progression = value; } }
            public int MaxProgression { get { return this.maxProgression; } set { this.maxProgression = value; } }
            public float PlayTime { get { return this.playTime; } set { this.playTime = value; } }
            public float ContentLength { get { return this.contentLength; } set { this.contentLength = value; } }
            public int Count { get { return this.count; } set { this.count = value; } }
            

            public ProgressionEntry()
            {
                this.performance = 0;
                this.progression = 0;
                this.maxProgression = 1;
                this.playTime = 0;
                this.contentLength = 0;
            }
        }
    }
}
