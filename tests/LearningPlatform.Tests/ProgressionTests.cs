/*
 * Tests per-profile progression and statistics against the server from BackendStandIn.
 * ProfileRecords fixes both storage folders once under the default persistent data path and wipes
 * caches and files between tests. ProgressionScene makes an account with one profile, sets its
 * session as the default and tears down in a fixed order. The progression tests add content,
 * report exams, reload from disk and merge progress the backend already holds, waiting with
 * UntilOnMainThread for the server state. The statistics tests check day, month, year and lifetime
 * counts, the saved file's layout and a file written by WriteStats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BackendAPI;
using BackendServer;
using LibraryProgression;
using LibraryStats;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Each profile's progression (035) and statistics (036), kept in the folders their managers fix at first use, as
    /// in the app, where persistentDataPath never changes: the tests use them first on the default folder (and so the
    /// favourites' manager (018), which fixes its folder the same way).
    /// </summary>
    static class ProfileRecords
    {
        /// <summary>
        /// Full paths resolved once; Clear deletes files directly in them.
        /// </summary>
        public static readonly string ProgressionFolder, StatsFolder;

        static ProfileRecords()
        {
            string previous = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            // The variable must be unset before the class constructors below run.
            // RunClassConstructor runs a static constructor at most once per type, so a manager
            // touched earlier keeps whatever folder it already fixed.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            RuntimeHelpers.RunClassConstructor(typeof(ProgressionManager).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(StatsManager).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Favourites.FavouritesManager).TypeHandle);
            // Computed while the variable is still unset, so these match the folders the managers
            // just fixed.
            ProgressionFolder = Path.Combine(Path.GetFullPath(Application.persistentDataPath), "user_progression");
            StatsFolder = Path.Combine(Path.GetFullPath(Application.persistentDataPath), "user_stats");
            // Restores the caller's setting for tests that depend on it.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previous);
        }

        /// <summary>No profile's progression or statistics, in memory or on disk.</summary>
        public static void Clear()
        {
            ProgressionManager.ClearCache();
            StatsManager.ClearCache();
            // Deletes only files; the folders themselves stay for the next test.
            foreach (string file in Directory.GetFiles(ProgressionFolder).Concat(Directory.GetFiles(StatsFolder))) File.Delete(file);
        }

        /// <summary>A fresh progression as the app gets it, synchronised with the backend as the app's loader (022) sets it.</summary>
        public static ProfileProgression Progression(long account, int profile)
        {
            ProfileProgression progression = ProgressionManager.GetProfileProgression(account, profile);
            // Every progression taken through here synchronises; one read back by
            // ProgressionManager has to be enabled on its own, as the first test does.
            progression.IsSynchronizationEnabled = true;
            return progression;
        }
    }

    /// <summary>The backend stand-in with an account that has a profile, its session the default one.</summary>
    sealed class ProgressionScene : IDisposable
    {
        /// <summary>
        /// A field initializer, so the server is running before the constructor body clears records
        /// and creates the account.
        /// </summary>
        public readonly Server Server = BackendStandIn.Start();
        public readonly Session Session;
        public readonly int ProfileId;

        public ProgressionScene()
        {
            ProfileRecords.Clear();
            Session = BackendStandIn.Account(Server, "noa@example.com");
            ProfileId = BackendStandIn.Done(UserProfiles.CreateProfile(Session, "Noa", 2019, UserProfiles.Gender.Female, 1)).Response.ID;
            // Synchronisation runs under whatever session is the default, which the merge test
            // later swaps out.
            Session.DefaultSession = Session;
        }

        /// <summary>The profile's progression, its backend callbacks on the main thread as the app's BackendCallbacksInvoker sets them.</summary>
        public ProfileProgression Progression()
        {
            // Set before the progression is taken, so its callbacks are queued for
            // Callbacks.InvokePending on the main thread instead of running on the server's side.
            Configuration.InvokeCallbacksOnMainThread = true;
            return ProfileRecords.Progression(AccountId, ProfileId);
        }

        public long AccountId { get { return Session.AccountId; } }

        public Progress[] ServerProgress(int course)
        {
            // A filtered copy of this profile's rows for one course, taken under the state's lock.
            lock (Server.State) return Server.State.Progresses.Where(p => p.ProfileId == ProfileId && p.CourseId == course).ToArray();
        }

        public void Dispose()
        {
            // The server stops first, so no new callback is queued. Pending ones then run here and
            // none spill into the next test, before the flag, the session and the files are reset.
            Server.Dispose();
            Callbacks.InvokePending();
            Configuration.InvokeCallbacksOnMainThread = false;
            Session.DefaultSession = null;
            ProfileRecords.Clear();
        }
    }

    [Collection("Engine")]
    public class ProgressionTests
    {
        [Fact]
        public void ProgressionAddsReportsExamsSavesReloadsAndSynchronisesWithTheBackend()
        {
            using (var scene = new ProgressionScene())
            {
                ProfileProgression progression = scene.Progression();
                Assert.Same(progression, ProgressionManager.GetProfileProgression(scene.AccountId, scene.ProfileId));
                // Enabling synchronisation starts a full sync; the date moving off MinValue shows
                // it finished.
                BackendStandIn.UntilOnMainThread(() => progression.LastFullSynchronizeDate > DateTime.MinValue);

                progression.AddProgression(11, 0, 0, 1001);
                // Three of the four answers are 0, and the results read 4 answers, 3 correct and
                // 3/4 = 0.75, the same 3 the server stores as the score.
                progression.ReportExamResults(11, 1, 1004, new[] { 0, 2, 0, 0 });
                Assert.True(progression.HasCompletedContent(11, 0, 0, 1001));
                Assert.False(progression.HasCompletedContent(11, 0, 0, 1002));
                // One finished content does not complete node 0.
                Assert.False(progression.HasCompletedNode(11, 0, 0));
                ProfileProgression.ExamResults exam = progression.GetExamResultsForContent(1004).Single();
                Assert.Equal((4, 3, 0.75f), (exam.AnswerCount, exam.CorrectCount, exam.CorrectPercentage));
                BackendStandIn.UntilOnMainThread(() => exam.HasSynchronized && progression.GetCourseProgression(11).HasSynchronized);
                Assert.Equal(new[] { 1001 }, scene.ServerProgress(11).Single().ContentsFinished);
                lock (scene.Server.State) Assert.Equal("1004: 3 of 0,2,0,0", scene.Server.State.Exams.Select(e => e.ExamId + ": " + e.Score + " of " + string.Join(",", e.Answers)).Single());

                // Reaching node 1 of the same path makes node 0 complete, including its content
                // 1002 that was never added.
                progression.AddProgression(11, 0, 1, 1003);
                Assert.True(progression.HasCompletedNode(11, 0, 0));
                Assert.True(progression.HasCompletedContent(11, 0, 0, 1002)); // a passed node counts all its contents
                BackendStandIn.UntilOnMainThread(() => progression.GetCourseProgression(11).HasSynchronized);
                // The node-1 row on the server lists only 1003, not the earlier node's content.
                Assert.Contains(scene.ServerProgress(11), p => p.NodeId == 1 && p.ContentsFinished.SequenceEqual(new[] { 1003 }));

                // The app restarts: the progression reads its file back.
                ProgressionManager.ClearCache();
                ProfileProgression reloaded = ProgressionManager.GetProfileProgression(scene.AccountId, scene.ProfileId);
                Assert.NotSame(progression, reloaded);
                // Path 0, node 1, content 1003, read back from the file.
                Assert.Equal("0/1: 1003", Where(reloaded.GetCourseProgression(11)));
                // The reloaded exam compares equal to the one taken before the cache was cleared,
                // and keeps its synchronised flag.
                Assert.Equal(exam, reloaded.GetExamResultsForLearningPath(11, 1).Single());
                Assert.True(reloaded.GetExamResults().Single().HasSynchronized);

                // Clearing a course starts a new version of its progression and clears it on the backend.
                DateTime saved = reloaded.LastFullSynchronizeDate;
                Assert.True(saved > DateTime.MinValue);
                reloaded.IsSynchronizationEnabled = true;
                // Enabling sync on the reloaded instance starts a new full sync, seen by the date
                // passing the saved one.
                BackendStandIn.UntilOnMainThread(() => reloaded.LastFullSynchronizeDate > saved);
                Assert.True(reloaded.RemoveProgression(11));
                // After this one clear the course is back at path 0, node 0 and its version is 2.
                Assert.Equal((0, 0, 2), (reloaded.GetCourseProgression(11).LearningPathIndex, reloaded.GetCourseProgression(11).NodeIndex, reloaded.GetCourseProgression(11).Version));
                BackendStandIn.UntilOnMainThread(() => scene.ServerProgress(11).Length == 0);
                // Clearing a course's progression leaves its exam result in place.
                Assert.Single(reloaded.GetExamResultsForCourse(11));
            }
        }

        [Fact]
        public void SynchronisationMergesTheBackendsProgressByVersionPathAndNodeAndRefusesAnotherAccountsSession()
        {
            using (var scene = new ProgressionScene())
            using (var log = new LogCapture())
            {
                // Another device reported the profile's progress: course 11 one path further, course 12 the node we are
                // at (no content: content 0), course 13 at an older version (it was cleared here since), and an exam.
                BackendStandIn.Done(UserProgresses.UpdateProgress(scene.Session, scene.ProfileId, DateTime.Now, 11, 1, 0, 1004, 1));
                BackendStandIn.Done(UserExams.AddExamResult(scene.Session, scene.ProfileId, 11, 1, 1004, 1, new[] { 1, 0 }));
                BackendStandIn.Done(UserProgresses.UpdateProgress(scene.Session, scene.ProfileId, DateTime.Now, 12, 0, 0, 0, 1));
                BackendStandIn.Done(UserProgresses.UpdateProgress(scene.Session, scene.ProfileId, DateTime.Now, 13, 0, 1, 0, 1));

                // Here, under another account's session, nothing is sent.
                Session.DefaultSession = BackendStandIn.Account(scene.Server, "other@example.com");
                ProfileProgression progression = scene.Progression();
                progression.AddProgression(11, 0, 0, 1001);
                progression.AddProgression(12, 0, 0, 1005);
                // Course 13 reaches node 2 and is then cleared, so locally it has a newer version
                // than the backend's row.
                progression.AddProgression(13, 0, 2);
                progression.RemoveProgression(13);
                // No full sync has run while the other account's session was the default.
                Assert.Equal(DateTime.MinValue, progression.LastFullSynchronizeDate);

                Session.DefaultSession = scene.Session;
                // With the profile's own session back, one call saves and merges in both
                // directions.
                progression.SaveAndSynchronize();
                BackendStandIn.UntilOnMainThread(() => progression.LastFullSynchronizeDate > DateTime.MinValue && progression.GetCourseProgression(12).HasSynchronized);

                ProfileProgression.CourseProgression ahead = progression.GetCourseProgression(11);
                Assert.Equal("1/0: 1004", Where(ahead)); // the backend's: further on
                // The backend's path 1 wins, and content 1001 from path 0 does not count at path
                // 1; node 1 of path 0 counts as completed.
                Assert.False(progression.HasCompletedContent(11, 1, 0, 1001));
                Assert.True(progression.HasCompletedNode(11, 0, 1));
                ProfileProgression.CourseProgression cleared = progression.GetCourseProgression(13);
                Assert.Equal((0, 0, 2), (cleared.LearningPathIndex, cleared.NodeIndex, cleared.Version)); // ours: a newer version
                // Both sides are at the same node, and the local content 1005 is kept rather than
                // the backend's content 0.
                Assert.Equal("0/0: 1005", Where(progression.GetCourseProgression(12)));
                Assert.Equal(new[] { 1005 }, scene.ServerProgress(12).Single().ContentsFinished); // ours, sent
                BackendStandIn.UntilOnMainThread(() => scene.ServerProgress(13).Length == 0); // our clear, sent
                // The exam only the backend had is merged in with its answers.
                Assert.Equal("1004: 1,0", progression.GetExamResults().Select(e => e.ContentID + ": " + string.Join(",", e.Answers)).Single());
                Assert.False(log.Has("Unable to")); // nothing went under the other account's session, which the backend would refuse
            }
        }

        /// <summary>
        /// Formats a course's position as "path/node: contents", e.g. "0/1: 1003".
        /// </summary>
        static string Where(ProfileProgression.CourseProgression course)
        {
            return course.LearningPathIndex + "/" + course.NodeIndex + ": " + string.Join(",", course.ContentCompleted);
        }
    }

    [Collection("Engine")]
    public class StatisticsTests
    {
        [Fact]
        public void ProfileStatisticsCountEntriesPerDayMonthYearAndLifetimeAndSaveTheirVersionedCompressedFile()
        {
            ProfileRecords.Clear();
            DateTime today = DateTime.Now;
            // The two numbers also name the saved file, profile_7_2.data, read at 449.
            ProfileStats stats = StatsManager.GetProfileStats(7, 2);
            Assert.Same(stats, StatsManager.GetProfileStats(7, 2));
            stats.AddStartEntry(1001);
            stats.AddTimeSpent(1001, TimeSpan.FromSeconds(61.2));
            // 61.2 seconds count as 61, so with the 8 added the total is 70.
            stats.AddTimeSpent(1001, 8);
            stats.AddCorrectEntry(1001);
            stats.AddCorrectEntry(1001);
            stats.AddIncorrectEntry(1001);
            stats.AddFinishEntry(1001);
            stats.AddStartEntry(1003);

            Assert.True(stats.GetContentDayStats(today.Year, today.Month, today.Day, 1001, out ProfileStats.ContentStatistics day));
            // In Figures order: 70 seconds, 1 start, 1 finish, 2 correct, 1 incorrect.
            Assert.Equal((70, 1, 1, 2, 1), Figures(day));
            Assert.True(stats.GetContentMonthStats(today.Year, today.Month, 1001, out ProfileStats.ContentStatistics month));
            Assert.True(stats.GetContentYearStats(today.Year, 1001, out ProfileStats.ContentStatistics year));
            Assert.True(stats.GetContentLifeTimeStats(1001, out ProfileStats.ContentStatistics lifetime));
            Assert.Equal(Figures(day), Figures(month));
            Assert.Equal(Figures(day), Figures(year));
            Assert.Equal(Figures(day), Figures(lifetime));
            // A content never recorded returns false rather than zero figures.
            Assert.False(stats.GetContentLifeTimeStats(1002, out _));
            Assert.Throws<ArgumentOutOfRangeException>(() => stats.AddTimeSpent(1001, -1));

            stats.Save();
            string file = Path.Combine(ProfileRecords.StatsFolder, "profile_7_2.data");
            byte[] bytes = File.ReadAllBytes(file);
            // The file starts with a four-byte version, 1, before the compressed body.
            Assert.Equal(1, BitConverter.ToInt32(bytes, 0));
            // The decompression stream starts after those four bytes.
            using (var data = Utils.Compression.CreateDecompressionStream(new MemoryStream(bytes, 4, bytes.Length - 4)))
            {
                var header = new byte[4];
                data.ReadExactly(header);
                // The decompressed data opens with the three ASCII characters the test expects.
                Assert.Equal("BPK", System.Text.Encoding.ASCII.GetString(header, 0, 3));
            }

            StatsManager.ClearCache();
            ProfileStats reloaded = StatsManager.GetProfileStats(7, 2);
            Assert.NotSame(stats, reloaded);
            Assert.True(reloaded.GetContentDayStats(today.Year, today.Month, today.Day, 1001, out ProfileStats.ContentStatistics read));
            Assert.Equal(Figures(day), Figures(read));
            Assert.True(reloaded.GetContentLifeTimeStats(1003, out ProfileStats.ContentStatistics other));
            // Content 1003 only had a start.
            Assert.Equal((0, 1, 0, 0, 0), Figures(other));

            Assert.True(reloaded.ClearDay(today.Year, today.Month, today.Day));
            // A second clear of the same day finds nothing and returns false.
            Assert.False(reloaded.ClearDay(today.Year, today.Month, today.Day));
            reloaded.Save();
            StatsManager.ClearCache();
            // Today was content 1001's only day, so after the clear is saved and reloaded it has
            // no lifetime figures.
            Assert.False(StatsManager.GetProfileStats(7, 2).GetContentLifeTimeStats(1001, out _));
            ProfileRecords.Clear();
        }

        [Fact]
        public void StatisticsOfEarlierDaysRollIntoTheirMonthYearAndTheLastTenYearsAndClearByPeriod()
        {
            ProfileRecords.Clear();
            // y is last year, so everything in the file falls before the current year.
            int y = DateTime.Now.Year - 1;
            // A file kept from earlier days: the last day of January, the first of February, the last of the year,
            // and a day eleven years ago.
            WriteStats(Path.Combine(ProfileRecords.StatsFolder, "profile_7_3.data"),
                ((y, 1, 31), 10), ((y, 2, 1), 20), ((y, 12, 31), 40), ((y - 10, 6, 15), 80));
            ProfileStats stats = StatsManager.GetProfileStats(7, 3);
            // Adds one second today, in year y + 1.
            stats.AddTimeSpent(1001, 1);

            Assert.Equal(10, Time(stats.GetContentDayStats(y, 1, 31, 1001, out ProfileStats.ContentStatistics s), s));
            Assert.False(stats.GetContentDayStats(y, 2, 2, 1001, out _));
            Assert.Equal(10, Time(stats.GetContentMonthStats(y, 1, 1001, out s), s));
            Assert.Equal(20, Time(stats.GetContentMonthStats(y, 2, 1001, out s), s));
            // Year y sums January's 10, February's 20 and December's 40, giving 70.
            Assert.Equal(70, Time(stats.GetContentYearStats(y, 1001, out s), s));
            Assert.Equal(1, Time(stats.GetContentYearStats(y + 1, 1001, out s), s));
            Assert.Equal(80, Time(stats.GetContentYearStats(y - 10, 1001, out s), s));
            // 71 is year y's 70 plus today's 1; the 80 from year y - 10 is left out.
            Assert.Equal(71, Time(stats.GetContentLifeTimeStats(1001, out s), s)); // the last ten years and this one

            Assert.True(stats.ClearMonth(y, 2));
            // Clearing February drops its 20 from the year, leaving 50.
            Assert.Equal(50, Time(stats.GetContentYearStats(y, 1001, out s), s));
            Assert.True(stats.ClearYear(y));
            Assert.False(stats.ClearYear(y));
            // With year y cleared, only today's second is left.
            Assert.Equal(1, Time(stats.GetContentLifeTimeStats(1001, out s), s));
            // Month 13 is out of range and throws instead of returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => stats.ClearMonth(y, 13));
            ProfileRecords.Clear();
        }

        /// <summary>
        /// The order every tuple assertion above uses: time, starts, finishes, correct, incorrect.
        /// </summary>
        static (int, int, int, int, int) Figures(ProfileStats.ContentStatistics s)
        {
            return (s.TimeSpent, s.StartCount, s.FinishCount, s.CorrectCount, s.IncorrectCount);
        }

        /// <summary>
        /// Yields -1 when the period is missing, so a missing period shows up as a readable
        /// mismatch.
        /// </summary>
        static int Time(bool found, ProfileStats.ContentStatistics s) { return found ? s.TimeSpent : -1; }

        // The statistics file's data as an earlier run wrote it: a day's contents under its key, year << 16 | month << 8 | day.
        class Day { Dictionary<int, Counts> contents = new Dictionary<int, Counts>(); public Day(int seconds) { contents[1001] = new Counts { timeSpent = seconds }; } }
        /// <summary>
        /// The counters one content holds for a day; WriteStats sets only timeSpent.
        /// </summary>
        struct Counts { public int timeSpent, startCount, finishCount, correctCount, incorrectCount; }
        /// <summary>
        /// lastSynchronize is left at its default.
        /// </summary>
        struct Data { public Dictionary<int, Day> days; public DateTime lastSynchronize; }

        static void WriteStats(string path, params ((int year, int month, int day) date, int seconds)[] days)
        {
            // Each key packs the date as y << 16 | month << 8 | day; 1 February gives y·65536 +
            // 2·256 + 1.
            var data = new Data { days = days.ToDictionary(d => d.date.year << 16 | d.date.month << 8 | d.date.day, d => new Day(d.seconds)) };
            using (var file = File.Create(path))
            {
                // The same four-byte version 1 that the first statistics test reads back.
                file.Write(BitConverter.GetBytes(1), 0, 4);
                // The compression stream is disposed inside the file's using, so its output is
                // complete before the file closes.
                using (var compressed = Utils.Compression.CreateCompressionStream(file)) Utils.BPack.Serialize(data, compressed, true);
            }
        }
    }
}
