/*
 * Checks the regional account features end to end against a fresh local server per test. It covers
 * user profiles with their temporary progress, learning progress and exam results kept per
 * profile, asset download info and file downloads, weather, and push token registration. Each test
 * signs into its own account through BackendStandIn.Account and asserts through the Ok helpers.
 * Some expected values are read from the server's State, so they follow its settings instead of
 * being repeated here.
 */
using System;
using System.IO;
using System.Linq;
using BackendAPI;
using Server = BackendServer.Server;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class BackendRegionalTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Finishes the request through Done, fails the test with the client's error code as the
        /// message if it did not succeed, and returns the typed response.
        /// </summary>
        static T Ok<T>(APIRequest<T> request)
        {
            Assert.True(BackendStandIn.Done(request).IsSuccessful, request.Error);
            return request.Response;
        }

        /// <summary>
        /// The same check for requests that carry no typed response.
        /// </summary>
        static void Ok(APIRequest request)
        {
            Assert.True(BackendStandIn.Done(request).IsSuccessful, request.Error);
        }

        [Fact]
        public void UserProfilesProgressAndExamsKeepEachProfilesRecords()
        {
            Session session = BackendStandIn.Account(server, "han@example.com");
            int mina = Ok(UserProfiles.CreateProfile(session, "Mina", 2017, UserProfiles.Gender.Female, 3)).ID;
            int joon = Ok(UserProfiles.CreateProfile(session, "Joon", 2015, UserProfiles.Gender.Male, 1)).ID;
            // Profiles are listed in the order they were created.
            Assert.Equal(new[] { "Mina", "Joon" }, Ok(UserProfiles.ListProfiles(session)).Select(p => p.Name).ToArray());

            // EditProfile replaces all four fields, and the tuple compare checks each of them at
            // once.
            Ok(UserProfiles.EditProfile(session, mina, "Mina K", 2016, UserProfiles.Gender.Female, 4));
            UserProfiles.UserProfile profile = Ok(UserProfiles.GetProfile(session, mina));
            Assert.Equal(("Mina K", 2016, UserProfiles.Gender.Female, 4), (profile.Name, profile.YearOfBirth, profile.Gender, profile.AvatarIndex));
            // The temporary progress is an opaque string that is stored and returned unchanged.
            Ok(UserProfiles.EditTmpProgress(session, mina, "{\"page\":3}"));
            Assert.Equal("{\"page\":3}", Ok(UserProfiles.GetTmpProgress(session, mina)).TmpProgress);
            Ok(UserProfiles.DeleteProfile(session, joon));
            Assert.Single(Ok(UserProfiles.ListProfiles(session)));
            // After the delete, one profile remains, and reading the deleted ID fails with
            // PROFILE_NOT_FOUND instead of returning an empty profile.
            Assert.Equal("PROFILE_NOT_FOUND", BackendStandIn.Done(UserProfiles.GetProfile(session, joon)).Error);

            DateTime now = DateTime.UtcNow;
            // Two updates for the same course, path and node with different finished contents
            // merge into a single record. Its ContentsFinished holds 11 then 12, in update order.
            Ok(UserProgresses.UpdateProgress(session, mina, now, 7, 0, 2, 11, 1));
            Ok(UserProgresses.UpdateProgress(session, mina, now, 7, 0, 2, 12, 1));
            UserProgresses.UserProgress progress = Ok(UserProgresses.ListProgress(session, mina, now.AddMinutes(-1))).Single();
            Assert.Equal((7, 0, 2, 1), (progress.CourseId, progress.LearningPathIndex, progress.NodeIndex, progress.Version));
            Assert.Equal(new[] { 11, 12 }, progress.ContentsFinished);
            // ListProgress returns records changed since the given time: one minute back finds the
            // record, one minute ahead finds none.
            Assert.Empty(Ok(UserProgresses.ListProgress(session, mina, now.AddMinutes(1))));
            // Clearing course 7 at version 1 removes the record entirely, so even a list since
            // DateTime.MinValue comes back empty.
            Ok(UserProgresses.ClearProgress(session, mina, now, 7, 1));
            Assert.Empty(Ok(UserProgresses.ListProgress(session, mina, DateTime.MinValue)));

            UserExams.UserExam added = Ok(UserExams.AddExamResult(session, mina, 7, 0, 5, 80, new[] { 1, 3, 2 }));
            // Created is compared in UTC with a minute of slack either side, so small clock
            // differences between client and server pass.
            Assert.InRange(added.Created.ToUniversalTime(), now.AddMinutes(-1), now.AddMinutes(1));
            UserExams.UserExam listed = Ok(UserExams.ListExamResults(session, mina, now.AddDays(-1))).Single();
            Assert.Equal((7, 5, 80), (listed.CourseId, listed.ExamId, listed.Score));
            // The answers come back in the order they were given, not sorted.
            Assert.Equal(new[] { 1, 3, 2 }, listed.Answers);

            // Another account sees none of them.
            Session other = BackendStandIn.Account(server, "oh@example.com");
            // A profile ID belongs to its account. Another account asking for it gets
            // PROFILE_NOT_FOUND, not an empty list.
            Assert.Equal("PROFILE_NOT_FOUND", BackendStandIn.Done(UserExams.ListExamResults(other, mina, DateTime.MinValue)).Error);
        }

        [Fact]
        public void AssetsAndWeatherAnswerTheAccount()
        {
            Session session = BackendStandIn.Account(server, "yoon@example.com");
            // Only the URL's prefix is fixed: the local server's files path for asset 1, followed
            // by a query string.
            Assets.AssetFileDownloadInfo info = Ok(Assets.GetFileDownloadInfo(session, AssetPlatform.Android, 1));
            Assert.StartsWith(server.BaseUrl + "files/1/1/shared/welcome.txt?", info.URL);
            Assert.Equal("text/plain", info.MimeType);

            // A unique directory that does not yet exist, so the download has to create it and
            // runs cannot collide.
            string path = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"), "welcome.txt");
            Ok(Assets.DownloadFile(session, AssetPlatform.Android, 1, 0, path));
            Assert.Equal("Welcome to the learning platform.\n", File.ReadAllText(path));
            string missing = Path.Combine(Path.GetDirectoryName(path), "missing.txt");
            // A failed download leaves no file behind.
            Assert.Equal("ASSET_FILE_NOT_FOUND", BackendStandIn.Done(Assets.DownloadFile(session, AssetPlatform.Android, 99, 0, missing)).Error);
            Assert.False(File.Exists(missing));

            // The weather result is the server's KR setting serialized to JSON, and it is compared
            // as text, so the formatting has to match exactly.
            Assert.Equal(server.State.Settings["weather"]["KR"].ToJsonString(), Ok(Weather.GetWeather(session)).WeatherResult);
        }

        [Fact]
        public void KakaoPushDeregisterRemovesTheNamedDevicesPush()
        {
            Session session = BackendStandIn.Account(server, "seo@example.com");
            // The reported expiry equals the server's pushTokenExpireDays setting.
            Assert.Equal(server.State.Setting("pushTokenExpireDays"), Ok(KakaoPush.KakaoPushRegisterAndKakaoServerUpdate(session, "tablet", "fcm", "token-1")).PushTokenExpireDay);
            // Deregistering by device name and push type removes this account's only push, leaving
            // the server's list empty.
            Ok(KakaoPush.KakaoPushDeregister(session, "tablet", "fcm"));
            Assert.Empty(server.State.Pushes);
        }
    }
}
