// Stand-in for the app's backend server: the regional API: region info, app/init, user profiles, progress and
// exams, asset files served from the assets folder through signed download URLs, weather, logs and Kakao push.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public sealed partial class Server
    {
        void AddRegionalRoutes()
        {
            Route("GET", "regioninfo", Access.Anyone, call => new JsonObject
            {
                ["serverName"] = State.Text("serverName"), ["regionName"] = State.Text("regionName"), ["environment"] = State.Text("environment")
            });
            Route("GET", "app/init", Access.Anyone, call =>
            {
                string bundleId = call.Text("app");
                JsonNode app = State.Settings["apps"].AsArray().FirstOrDefault(a => a["bundleId"].GetValue<string>() == bundleId);
                if (app == null) throw new ApiError(404, "APP_NOT_SUPPORTED");
                if (call.Int("appVersion") < app["minVersion"].GetValue<int>()) throw new ApiError(400, "APP_VERSION_TOO_OLD");
                return new JsonObject { ["id"] = app["id"].GetValue<int>(), ["version"] = app["version"].GetValue<int>() };
            });

            Route("POST", "userprofiles/create", Access.Account, call =>
            {
                if (State.Profiles.Values.Count(p => p.AccountId == call.Account.Id) >= State.Setting("maxProfiles")) throw new ApiError(409, "PROFILE_LIMIT_EXHAUSTED");
                Profile profile = State.AddProfile(call.Account.Id);
                SetProfile(profile, call);
                return new JsonObject { ["profileId"] = profile.Id };
            });
            Route("DELETE", "userprofiles/delete", Access.Account, call =>
            {
                Profile profile = OwnProfile(call, "id");
                State.Profiles.Remove(profile.Id);
                State.Progresses.RemoveAll(p => p.ProfileId == profile.Id);
                State.Exams.RemoveAll(e => e.ProfileId == profile.Id);
                return null;
            });
            Route("GET", "userprofiles/list", Access.Account, call => new JsonObject
            {
                ["profiles"] = new JsonArray(State.Profiles.Values.Where(p => p.AccountId == call.Account.Id).Select(p => (JsonNode)ProfileJson(p)).ToArray())
            });
            Route("GET", "userprofiles/info", Access.Account, call => ProfileJson(OwnProfile(call, "id")));
            Route("POST", "userprofiles/info", Access.Account, call =>
            {
                SetProfile(OwnProfile(call, "id"), call);
                return null;
            });
            Route("GET", "userprofiles/tmp_progress", Access.Account, call => new JsonObject { ["tmpProgress"] = OwnProfile(call, "id").TmpProgress });
            Route("POST", "userprofiles/tmp_progress", Access.Account, call =>
            {
                OwnProfile(call, "profileId").TmpProgress = call.Text("tmpProgress");
                return null;
            });

            Route("GET", "userprogresses/list", Access.Account, call =>
            {
                Profile profile = OwnProfile(call, "profileId");
                long since = call.Number("lastUpdated");
                return new JsonObject
                {
                    ["progresses"] = new JsonArray(State.Progresses.Where(p => p.ProfileId == profile.Id && p.Updated >= since).Select(p => (JsonNode)new JsonObject
                    {
                        ["courseId"] = p.CourseId, ["learningPathIndex"] = p.LearningPathIndex, ["nodeId"] = p.NodeId,
                        ["contentsFinished"] = new JsonArray(p.ContentsFinished.Select(c => (JsonNode)c).ToArray()), ["version"] = p.Version
                    }).ToArray())
                };
            });
            Route("POST", "userprogresses/update", Access.Account, call =>
            {
                Profile profile = OwnProfile(call, "profileId");
                int course = call.Int("courseId"), path = call.Int("learningPathIndex"), node = call.Int("nodeId"), version = call.Int("version");
                Progress progress = State.Progresses.FirstOrDefault(p => p.ProfileId == profile.Id && p.CourseId == course && p.LearningPathIndex == path && p.NodeId == node);
                if (progress == null)
                {
                    progress = new Progress { ProfileId = profile.Id, CourseId = course, LearningPathIndex = path, NodeId = node, Version = version };
                    State.Progresses.Add(progress);
                }
                if (version < progress.Version) throw new ApiError(409, "PROGRESS_VERSION_OUTDATED");
                progress.Version = version;
                int content = call.Int("contentId");
                if (content > 0 && !progress.ContentsFinished.Contains(content)) progress.ContentsFinished.Add(content); // 0: the node only
                progress.Updated = call.Number("lastUpdated");
                return null;
            });
            Route("POST", "userprogresses/clear", Access.Account, call =>
            {
                Profile profile = OwnProfile(call, "profileId");
                int course = call.Int("courseId");
                State.Progresses.RemoveAll(p => p.ProfileId == profile.Id && p.CourseId == course);
                return null;
            });

            Route("GET", "userexams/list", Access.Account, call =>
            {
                Profile profile = OwnProfile(call, "profileId");
                DateTime since = FromUnix(call.Number("lastUpdated"));
                return new JsonObject
                {
                    ["exams"] = new JsonArray(State.Exams.Where(e => e.ProfileId == profile.Id && e.Created >= since).Select(e => (JsonNode)new JsonObject
                    {
                        ["courseId"] = e.CourseId, ["learningPathIndex"] = e.LearningPathIndex, ["examId"] = e.ExamId, ["created"] = Date(e.Created),
                        ["score"] = e.Score, ["answers"] = new JsonArray(e.Answers.Select(a => (JsonNode)a).ToArray())
                    }).ToArray())
                };
            });
            Route("POST", "userexams/add", Access.Account, call =>
            {
                var exam = new Exam
                {
                    ProfileId = OwnProfile(call, "profileId").Id, CourseId = call.Int("courseId"), LearningPathIndex = call.Int("learningPathIndex"),
                    ExamId = call.Int("examId"), Score = call.Int("score"), Answers = call.Body["answers"].AsArray().Select(a => a.GetValue<int>()).ToArray(),
                    Created = DateTime.UtcNow
                };
                State.Exams.Add(exam);
                return new JsonObject { ["created"] = Date(exam.Created) };
            });

            Route("GET", "assetfile/downloadurl", Access.Session, AssetDownloadUrl);
            Route("GET", "weather/info", Access.Account, call =>
            {
                JsonNode weather = State.Settings["weather"][call.Account.Country ?? ""];
                if (weather == null) throw new ApiError(404, "WEATHER_GET_ITEM_FAILED");
                return new JsonObject { ["weatherResult"] = weather.ToJsonString() }; // the weather as JSON text, as the app reads it
            });
            Route("POST", "log/write", Access.Account, call =>
            {
                State.Logs.Add(string.Format("{0} {1}: {2}", Date(DateTime.UtcNow), call.Account.Id, call.Text("log")));
                return null;
            });

            // Kakao push: the GET register acts on the session's device; the other forms name the device and push type.
            Route("POST", "kakao/push/register", Access.Account, call =>
            {
                string deviceId = call.Text("deviceId"), pushType = call.Text("pushType");
                State.Pushes.RemoveAll(p => p.AccountId == call.Account.Id && p.DeviceId == deviceId && p.PushType == pushType);
                var push = new PushRegistration { AccountId = call.Account.Id, DeviceId = deviceId, PushType = pushType, PushToken = call.Text("pushToken") };
                State.Pushes.Add(push);
                return RenewPush(push);
            });
            Route("GET", "kakao/push/register", Access.Account, call =>
            {
                var pushes = State.Pushes.Where(p => p.AccountId == call.Account.Id && p.DeviceId == call.Token.DeviceId).ToList();
                if (pushes.Count == 0) throw new ApiError(404, "NOT_FOUND");
                JsonObject result = null;
                foreach (PushRegistration push in pushes) result = RenewPush(push);
                return result;
            });
            Func<Call, JsonNode> deregister = call =>
            {
                string deviceId = call.Text("deviceId"), pushType = call.Text("pushType");
                State.Pushes.RemoveAll(p => p.AccountId == call.Account.Id && p.DeviceId == deviceId && p.PushType == pushType);
                return null;
            };
            Route("POST", "kakao/push/deregister", Access.Account, deregister);
            Route("GET", "kakao/push/deregister", Access.Account, deregister);
        }

        JsonObject RenewPush(PushRegistration push)
        {
            push.Expires = DateTime.UtcNow.AddDays(State.Setting("pushTokenExpireDays"));
            return new JsonObject { ["pushTokenExpireDay"] = State.Setting("pushTokenExpireDays") };
        }

        Profile OwnProfile(Call call, string idName)
        {
            Profile profile;
            if (!State.Profiles.TryGetValue(call.Int(idName), out profile) || profile.AccountId != call.Account.Id) throw new ApiError(404, "PROFILE_NOT_FOUND");
            return profile;
        }

        static void SetProfile(Profile profile, Call call)
        {
            profile.Name = call.Text("name");
            profile.YearOfBirth = call.Int("yearOfBirth");
            profile.Gender = call.Int("gender");
            profile.Avatar = call.Int("avatar");
        }

        static JsonObject ProfileJson(Profile p)
        {
            return new JsonObject { ["id"] = p.Id, ["name"] = p.Name, ["yearOfBirth"] = p.YearOfBirth, ["gender"] = p.Gender, ["avatar"] = p.Avatar };
        }

        /// <summary>
        /// The download info of an asset file: assets/&lt;id&gt;/&lt;version&gt;/&lt;platform&gt;/&lt;file&gt;, the latest version for 0,
        /// the shared files when the platform has none; the URL is signed and lasts an hour.
        /// </summary>
        JsonNode AssetDownloadUrl(Call call)
        {
            string folder = Path.Combine(State.AssetsFolder, call.Int("id").ToString());
            if (!Directory.Exists(folder)) throw new ApiError(404, "ASSET_FILE_NOT_FOUND");
            int version = call.Int("version");
            if (version == 0) version = LatestVersion(folder);

            string file = VersionFile(folder, version, call.Text("platform"));
            if (file == null) throw new ApiError(404, "ASSET_FILE_VERSION_NOT_FOUND");

            string path = Path.GetRelativePath(State.AssetsFolder, file).Replace('\\', '/');
            long expires = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            string url = BaseUrl + "files/" + path + "?exp=" + expires + "&sig=" + Sign(path + "?" + expires);
            return new JsonObject { ["url"] = url, ["method"] = "GET", ["mimeType"] = MimeType(file), ["exp"] = Date(FromUnix(expires)) };
        }

        /// <summary>The latest version of an asset file: the highest numbered folder in its folder, 0 when there is none.</summary>
        static int LatestVersion(string folder)
        {
            return Directory.GetDirectories(folder).Select(d => int.TryParse(Path.GetFileName(d), out int v) ? v : 0).DefaultIfEmpty(0).Max();
        }

        /// <summary>The file of an asset file's version for a platform, else its shared file; null when there is none.</summary>
        static string VersionFile(string folder, int version, string platform)
        {
            string platformFolder = Path.Combine(folder, version.ToString(), platform);
            if (!Directory.Exists(platformFolder)) platformFolder = Path.Combine(folder, version.ToString(), "shared");
            return Directory.Exists(platformFolder) ? Directory.GetFiles(platformFolder).OrderBy(f => f).FirstOrDefault() : null;
        }

        void ServeFile(HttpListenerContext context, string path)
        {
            path = Uri.UnescapeDataString(path);
            string expires = context.Request.QueryString["exp"];
            long until;
            string file = Path.GetFullPath(Path.Combine(State.AssetsFolder, path));
            if (expires == null || context.Request.QueryString["sig"] != Sign(path + "?" + expires) || !long.TryParse(expires, out until)
                || until < DateTimeOffset.UtcNow.ToUnixTimeSeconds() || !File.Exists(file))
            {
                WriteText(context.Response, 404, "Not found: files/" + path);
                return;
            }
            Write(context.Response, 200, MimeType(file), File.ReadAllBytes(file));
        }

        string Sign(string text)
        {
            return Convert.ToHexString(HMACSHA256.HashData(State.UrlSecret, Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        static string MimeType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt": return "text/plain";
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".mp4": return "video/mp4";
                default: return "application/octet-stream";
            }
        }
    }
}
