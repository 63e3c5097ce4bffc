/*
 * Keeps per-day usage counters for one account profile, grouped by content ID, and stores them in
 * a per-profile file. Each Add method takes the current local day, copies that day's
 * ContentStatistics out of the nested dictionaries under syncObj, changes one field, writes the
 * copy back and marks the data dirty. Month, year and lifetime queries add up day entries with the
 * struct's + operator, and the Clear methods remove whole days. The constructor loads any saved
 * file, and Save writes a version header and then a compressed snapshot, but only when something
 * has changed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

using Utils;

namespace LibraryStats
{
    public sealed class ProfileStats
    {
        /// <summary>
        /// Written as the first four bytes of the save file by WriteHeader, ahead of the compressed
        /// payload.
        /// </summary>
        private const int DataVersion = 1;

        [Serializable]
        private class DayStatistics
        {
            private Dictionary<int, ContentStatistics> contents = new Dictionary<int, ContentStatistics>();

            public bool GetContentStatistics(int contentID, out ContentStatistics stats)
            {
                // Returns a copy because ContentStatistics is a struct. Changing that copy leaves
                // the stored entry as it was until UpdateContentStatistics stores it again.
                return contents.TryGetValue(contentID, out stats);
            }

            public void UpdateContentStatistics(int contentID, ContentStatistics stats)
            {
                // The indexer inserts or overwrites, so storing the same content ID twice replaces
                // the earlier entry.
                contents[contentID] = stats;
            }
        }

        [Serializable]
        public struct ContentStatistics
        {
            private int timeSpent;
            private int startCount;
            private int finishCount;
            private int correctCount;
            private int incorrectCount;

            public int TimeSpent
            {
                get { return timeSpent; }
                set { timeSpent = value; }
            }

            public int StartCount
            {
                get { return startCount; }
                set { startCount = value; }
            }

            public int FinishCount
            {
                get { return finishCount; }
                set { finishCount = value; }
            }

            public int CorrectCount
            {
                get { return correctCount; }
                set { correctCount = value; }
            }

            public int IncorrectCount
            {
                get { return incorrectCount; }
                set { incorrectCount = value; }
            }

            /// <summary>
            /// Adds field by field, which is how month, year and lifetime totals are built. For
            /// example, TimeSpent 30 plus TimeSpent 45 gives 75, and the other counters add the
            /// same way.
            /// </summary>
            public static ContentStatistics operator + (ContentStatistics a, ContentStatistics b)
            {
                return new ContentStatistics()
                {
                    timeSpent = a.timeSpent + b.timeSpent,
                    startCount = a.startCount + b.startCount,
                    finishCount = a.finishCount + b.finishCount,
                    correctCount = a.correctCount + b.correctCount,
                    incorrectCount = a.incorrectCount + b.incorrectCount
                };
            }
        }

        [Serializable]
        private struct StatsData
        {
            public Dictionary<int, DayStatistics> days;
            public DateTime lastSynchronize;
        }
            
        private readonly long accountID;
        public long AccountID { get { return accountID; } }

        private readonly int profileID;
        public int ProfileID { get { return profileID; } }

        private bool isSynchronizationEnabled;
        public bool IsSynchronizationEnabled
        {
            get { return isSynchronizationEnabled; }
            set { isSynchronizationEnabled = value; }
        }

        /// <summary>
        /// Set by every change and cleared only by Save, so Save skips writing when nothing changed
        /// since the last save.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Maps a packed day key from GetDayKey to that day's statistics. It is guarded by syncObj,
        /// and the constructor makes sure it is never null after loading.
        /// </summary>
        private Dictionary<int, DayStatistics> days;
        private DateTime lastSynchronizeDate = DateTime.MinValue;
        /// <summary>
        /// Lock shared by loading, every change, the day lookups and saving. Monitor locks are
        /// re-entrant, so methods that already hold it can call GetDayContentStatistics, which
        /// takes it again.
        /// </summary>
        private object syncObj = new object();

        internal ProfileStats(long accountID, int profileID)
        {
            this.accountID = accountID;
            this.profileID = profileID;
            // Load leaves days null when there is no file, no full header or a failed deserialize.
            // The next step then starts with an empty map in those cases.
            Load();

            if (days == null)
                days = new Dictionary<int, DayStatistics>();
        }

        private bool ReadHeader(Stream stream, out int dataVersion)
        {
            var buffer = new byte[sizeof(int)];
            // One Read call can return fewer bytes than asked for. A short read, such as from an
            // empty file, counts as a missing header.
            int numRead = stream.Read(buffer, 0, sizeof(int));
            dataVersion = 0;

            if (numRead != sizeof(int))
                return false;
            // BitConverter uses the machine's byte order, the same order WriteHeader uses.
            dataVersion = BitConverter.ToInt32(buffer, 0);
            return true;
        }

        private void WriteHeader(Stream stream)
        {
            var buffer = BitConverter.GetBytes(DataVersion);
            stream.Write(buffer, 0, sizeof(int));
        }

        private void Load()
        {
            string savePath = StatsManager.GetProfileStatsSavePath(accountID, profileID);
            if (!File.Exists(savePath))
                return;

            int dataVersion;
            StatsData loadData;
            using (var fileStream = File.OpenRead(savePath))
            {
                // The order must match Save: the raw four-byte header first, then the compressed
                // body read from the same stream.
                if (!ReadHeader(fileStream, out dataVersion))
                    return;
                using (var dataStream = Compression.CreateDecompressionStream(fileStream))
                {
                    if (!BPack.TryDeserialize(dataStream, out loadData))
                        return;
                    // Both fields are replaced together under the lock, so a reader never sees
                    // days from the file paired with the old synchronize date.
                    lock (syncObj)
                    {
                        days = loadData.days;
                        lastSynchronizeDate = loadData.lastSynchronize;
                    }
                }
            }
        }

        /// <summary>
        /// Takes no lock itself, so callers must already hold syncObj. With createIfNotFound false
        /// it returns null for a day that has no entries, and no day is added.
        /// </summary>
        private DayStatistics GetDayStatistics(int dayKey, bool createIfNotFound)
        {
            DayStatistics stats;
            if (!days.TryGetValue(dayKey, out stats))
            {
                if (createIfNotFound)
                {
                    stats = new DayStatistics();
                    days.Add(dayKey, stats);
                }
                else
                    stats = null;
            }
            return stats;
        }

        private bool GetDayContentStatistics(int dayKey, int contentID, out ContentStatistics contentStatistics)
        {
            // The lock covers only the lookup. The value handed out is a struct copy, so it stays
            // valid after the lock is released.
            lock (syncObj)
            {
                var dayStats = GetDayStatistics(dayKey, false);
                if (dayStats != null)
                    return dayStats.GetContentStatistics(contentID, out contentStatistics);
            }
            
            contentStatistics = default(ContentStatistics);
            return false;
        }

        private ContentStatistics GetDayContentStatistics(int dayKey, int contentID)
        {
            ContentStatistics item;
            if (GetDayContentStatistics(dayKey, contentID, out item))
                return item;

            // A day or content ID that is missing reads as all counters zero, which lets the Add
            // methods increment from zero.
            return default(ContentStatistics);
        }

        private void UpdateDayContentStatistics(int dayKey, int contentID, ContentStatistics contentStatistics)
        {
            // Creates the day when it is missing, so the first change on a new day adds its entry.
            // Callers hold syncObj around this call.
            GetDayStatistics(dayKey, true).UpdateContentStatistics(contentID, contentStatistics);
        }

        private static int GetCurrentDayKey()
        {
            var now = DateTime.Now;
            // Uses local time, so entries near midnight go to the local calendar day.
            return GetDayKey(now.Year, now.Month, now.Day);
        }

        private static int GetDayKey(int year, int month, int day)
        {
            // Packs year, month and day into separate bit fields: the day in the low 8 bits, the
            // month in the next 8 and the year above them. Month 3, day 7 gives low 16 bits
            // 0x0307. Keys therefore sort in date order, and fields cannot overlap, because month
            // is at most 12 and day at most 31.
            return (year << 16) | (month << 8) | day;
        }

        internal void Synchronize()
        {
            if (!isSynchronizationEnabled)
                return;
        }

        public void AddTimeSpent(int contentID, TimeSpan timeSpent)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");
            
            // Rounds partial seconds up, so 1.2 seconds counts as 2. Anything from 0 down to just
            // above -1 second becomes 0 and is ignored. From -1 second down, the result is
            // negative and is rejected by the overload below.
            int numSeconds = (int)Math.Ceiling(timeSpent.TotalSeconds);
            AddTimeSpent(contentID, numSeconds);
        }

        public void AddTimeSpent(int contentID, int timeSpent)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");
            if (timeSpent < 0)
                throw new ArgumentOutOfRangeException("timeSpent");

            // Zero time adds nothing, so it does not create an empty day entry or mark the data
            // dirty.
            if (timeSpent == 0)
                return;

            int dayKey = GetCurrentDayKey();
            lock (syncObj)
            {
                // Read, change and write back all happen under one lock, so two threads adding to
                // the same entry cannot lose one of the updates.
                var contentStats = GetDayContentStatistics(dayKey, contentID);
                contentStats.TimeSpent += timeSpent;
                UpdateDayContentStatistics(dayKey, contentID, contentStats);
                isDirty = true;
            }
        }

        public void AddStartEntry(int contentID)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");

            int dayKey = GetCurrentDayKey();
            lock (syncObj)
            {
                var contentStats = GetDayContentStatistics(dayKey, contentID);
                contentStats.StartCount++;
                UpdateDayContentStatistics(dayKey, contentID, contentStats);
                isDirty = true;
            }
        }

        public void AddFinishEntry(int contentID)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");

            int dayKey = GetCurrentDayKey();
            lock (syncObj)
            {
                var contentStats = GetDayContentStatistics(dayKey, contentID);
                contentStats.FinishCount++;
                UpdateDayContentStatistics(dayKey, contentID, contentStats);
                isDirty = true;
            }
        }

        public void AddCorrectEntry(int contentID)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");

            int dayKey = GetCurrentDayKey();
            lock (syncObj)
            {
                var contentStats = GetDayContentStatistics(dayKey, contentID);
                contentStats.CorrectCount++;
                UpdateDayContentStatistics(dayKey, contentID, contentStats);
                isDirty = true;
            }
        }

        public void AddIncorrectEntry(int contentID)
        {
            if (contentID <= 0)
                throw new ArgumentOutOfRangeException("contentID");
            
            int dayKey = GetCurrentDayKey();
            lock (syncObj)
            {
                var contentStats = GetDayContentStatistics(dayKey, contentID);
                contentStats.IncorrectCount++;
                UpdateDayContentStatistics(dayKey, contentID, contentStats);
                isDirty = true;
            }
        }

        public bool ClearDay(int year, int month, int day)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");
            if (month <= 0 || month > 12)
                throw new ArgumentOutOfRangeException("month");
            // Only the range 1–31 is checked, not the real length of the month. A date such as day
            // 31 of a 30-day month gives a key that is never stored, so the call returns false.
            if (day <= 0 || day > 31)
                throw new ArgumentOutOfRangeException("day");

            bool wasCleared;
            int dayKey = GetDayKey(year, month, day);
            lock (syncObj)
            {
                wasCleared = days.Remove(dayKey);
            }
            // Only an actual removal marks the data dirty, so clearing a day that has no entries
            // does not cause a save.
            if (wasCleared)
                isDirty = true;
            return wasCleared;
        }

        public bool ClearWeek(int year, int week)
        {
            var calendar = DateTimeFormatInfo.InvariantInfo.Calendar;
            bool wasCleared = false;
            for (int month = 1; month <= 12; month++)
            {
                int numDays = calendar.GetDaysInMonth(year, month);
                for (int day = 1; day <= numDays; day++)
                {
                    var dayDate = new DateTime(year, month, day);
                    // Tests every day of the year against the week number, using the
                    // first-full-week rule with Monday as the first day. Early January days before
                    // the first full week get the previous year's last week number (52 or 53), so
                    // asking for that week also clears those days.
                    if (calendar.GetWeekOfYear(dayDate, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) == week)
                        wasCleared |= ClearDay(year, month, day);
                }
            }
            return wasCleared;
        }

        public bool ClearMonth(int year, int month)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");
            if (month <= 0 || month > 12)
                throw new ArgumentOutOfRangeException("month");

            // The invariant Gregorian calendar gives the month's real length, including 29 days
            // for February in leap years.
            int numDays = DateTimeFormatInfo.InvariantInfo.Calendar.GetDaysInMonth(year, month);
            bool wasCleared = false;
            for (int day = 1; day <= numDays; day++)
                wasCleared |= ClearDay(year, month, day);

            return wasCleared;
        }

        public bool ClearYear(int year)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");

            bool wasCleared = false;
            for (int month = 1; month <= 12; month++)
                wasCleared |= ClearMonth(year, month);

            return wasCleared;
        }

        public bool GetContentDayStats(int year, int month, int day, int contentID, out ContentStatistics contentStats)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");
            if (month <= 0 || month > 12)
                throw new ArgumentOutOfRangeException("month");
            if (day <= 0 || day > 31)
                throw new ArgumentOutOfRangeException("day");

            int dayKey = GetDayKey(year, month, day);
            // The day arguments are checked here, but contentID is not. An ID that was never
            // recorded just returns false with zeroed statistics.
            return GetDayContentStatistics(dayKey, contentID, out contentStats);
        }

        public bool GetContentMonthStats(int year, int month, int contentID, out ContentStatistics contentStats)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");
            if (month <= 0 || month > 12)
                throw new ArgumentOutOfRangeException("month");

            int numDays = DateTimeFormatInfo.InvariantInfo.Calendar.GetDaysInMonth(year, month);

            bool foundDay = false;
            var sum = default(ContentStatistics);
            for (int day = 1; day <= numDays; day++)
            {
                int dayKey = GetDayKey(year, month, day);

                ContentStatistics dayStats;
                if (GetDayContentStatistics(dayKey, contentID, out dayStats))
                {
                    // True means at least one day had an entry for this content, even if its
                    // counters are zero. A month with no entries returns false and all-zero
                    // statistics.
                    foundDay = true;
                    sum += dayStats;
                }
            }
            contentStats = sum;
            return foundDay;
        }

        public bool GetContentYearStats(int year, int contentID, out ContentStatistics contentStats)
        {
            if (year <= 0)
                throw new ArgumentOutOfRangeException("year");

            // Adds up the twelve month totals. It returns true as soon as any month had at least
            // one day entry.
            bool foundMonth = false;
            var sum = default(ContentStatistics);
            for (int month = 1; month <= 12; month++)
            {
                ContentStatistics monthStats;
                if (GetContentMonthStats(year, month, contentID, out monthStats))
                {
                    foundMonth = true;
                    sum += monthStats;
                }
            }
            contentStats = sum;
            return foundMonth;
        }

        public bool GetContentLifeTimeStats(int contentID, out ContentStatistics contentStats)
        {
            bool foundYear = false;
            var sum = default(ContentStatistics);
            var now = DateTime.Now;
            // Covers only the current year and the ten years before it. Entries older than that
            // are not counted.
            int startYear = now.Year - 10;
            for (int year = startYear; year <= now.Year; year++)
            {
                ContentStatistics yearStats;
                if (GetContentYearStats(year, contentID, out yearStats))
                {
                    foundYear = true;
                    sum += yearStats;
                }
            }
            contentStats = sum;
            return foundYear;
        }
            
        public void Save()
        {
            if (!isDirty)
                return;

            // File.Create replaces any existing save file, and it opens before the lock is taken.
            using (var fileStream = File.Create(StatsManager.GetProfileStatsSavePath(accountID, profileID)))
            {
                lock (syncObj)
                {
                    var saveData = new StatsData()
                    {
                        days = days,
                        lastSynchronize = lastSynchronizeDate
                    };
                    // Writes the header uncompressed, before the compression stream wraps the
                    // file, which is the layout Load expects.
                    WriteHeader(fileStream);
                    // Disposing the compression stream ends the compressed payload before the file
                    // stream is closed.
                    using (var dataStream = Compression.CreateCompressionStream(fileStream))
                        BPack.Serialize(saveData, dataStream, serializePublicFields: true);
                }
            }

            // Cleared only after the write has completed. If an exception occurs earlier, the flag
            // stays set and a later Save tries again.
            isDirty = false;
        }
    }
}
