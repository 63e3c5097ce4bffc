// Stand-in for the app's backend server: its state (accounts, devices and tokens, profiles, progress, exams,
// payments, push registrations, logs, mails sent) and its settings, read from its data folder. It ships no promo
// codes: a test's own call adds the codes it uses (AddPromoCode).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public sealed class Account
    {
        public long Id;
        public string Email;
        public string PasswordHash;
        public bool Verified;
        public string VerifyKey;
        public string PasswordResetKey;
        public bool Banned;
        public int Flags;
        public DateTime Created;
        public DateTime LastLogin;
        public int LoginCount;
        public int FailedLogins;
        public DateTime LockedUntil;
        public string Country, Continent, Lang, Tzone;
        public DateTime StandardExpiry = DateTime.MinValue;
        public DateTime VipExpiry = DateTime.MinValue;
        public Dictionary<string, DateTime> PurchasedCourses = new Dictionary<string, DateTime>();
        public int RecvPush = 1;
        public int AdminRole;
        public string[] AdminRights;
        public HashSet<string> UsedPromoCodes = new HashSet<string>();
    }

    /// <summary>An authenticated device: its refresh token.</summary>
    public sealed class Device
    {
        public long AccountId;
        public string Id, Name, Model, Ip, RefreshToken;
        public DateTime Created, LastUsed, Expires;
    }

    public sealed class AccessToken
    {
        public string Token;
        public long AccountId;
        public string DeviceId;
        public DateTime Expires;
    }

    public sealed class Profile
    {
        public int Id;
        public long AccountId;
        public string Name;
        public int YearOfBirth, Gender, Avatar;
        public string TmpProgress;
    }

    public sealed class Progress
    {
        public int ProfileId, CourseId, LearningPathIndex, NodeId, Version;
        public List<int> ContentsFinished = new List<int>();
        public long Updated;
    }

    public sealed class Exam
    {
        public int ProfileId, CourseId, LearningPathIndex, ExamId, Score;
        public int[] Answers;
        public DateTime Created;
    }

    public sealed class Payment
    {
        public long Id, AccountId;
        public JsonObject Order;
        public string ReceiptId, Status = "started";
    }

    public sealed class PushRegistration
    {
        public long AccountId;
        public string DeviceId, PushType, PushToken;
        public DateTime Expires;
    }

    public sealed class Mail
    {
        public string To, Subject;
        public long AccountId;
        public string Key;
    }

    public sealed class ServerState
    {
        public readonly JsonObject Settings;
        public readonly JsonArray PromoCodes = new JsonArray();
        public readonly string AssetsFolder;
        public readonly byte[] UrlSecret = RandomNumberGenerator.GetBytes(32);

        public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
        public readonly List<Device> Devices = new List<Device>();
        public readonly Dictionary<string, AccessToken> AccessTokens = new Dictionary<string, AccessToken>();
        public readonly Dictionary<int, Profile> Profiles = new Dictionary<int, Profile>();
        public readonly List<Progress> Progresses = new List<Progress>();
        public readonly List<Exam> Exams = new List<Exam>();
        public readonly Dictionary<long, Payment> Payments = new Dictionary<long, Payment>();
        public readonly List<PushRegistration> Pushes = new List<PushRegistration>();
        public readonly List<string> Logs = new List<string>();
        public readonly List<Mail> Outbox = new List<Mail>();
        public readonly Dictionary<string, int> PromoCodeUses = new Dictionary<string, int>();

        long nextAccountId = 1001;
        int nextProfileId = 1;
        long nextPaymentId = 1;

        public ServerState(string dataFolder, string assetsFolder)
        {
            Settings = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "server.json"))).AsObject();
            AssetsFolder = assetsFolder;
        }

        public int Setting(string name)
        {
            return Settings[name].GetValue<int>();
        }

        public string Text(string name)
        {
            return Settings[name].GetValue<string>();
        }

        /// <summary>Adds a promo code granting a subscription of the type (1 standard, 2 VIP) or a course, for the days.</summary>
        public void AddPromoCode(string code, int subscriptionType, int periodType, int days, int courseMid, int uses)
        {
            PromoCodes.Add(new JsonObject
            {
                ["code"] = code, ["subscriptionType"] = subscriptionType, ["subscriptionPeriodType"] = periodType, ["days"] = days,
                ["courseMid"] = courseMid, ["uses"] = uses
            });
        }

        public Account FindAccount(string email)
        {
            return Accounts.Values.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        public Account AddAccount(string email, string passwordHash, string lang)
        {
            var account = new Account
            {
                Id = nextAccountId++, Email = email, PasswordHash = passwordHash, VerifyKey = NewKey(16), Created = DateTime.UtcNow,
                Country = Text("country"), Continent = Text("continent"), Lang = lang ?? Text("lang"), Tzone = Text("tzone")
            };
            Accounts.Add(account.Id, account);
            Outbox.Add(new Mail { To = email, Subject = "verify account", AccountId = account.Id, Key = account.VerifyKey });
            return account;
        }

        public Profile AddProfile(long accountId)
        {
            var profile = new Profile { Id = nextProfileId++, AccountId = accountId };
            Profiles.Add(profile.Id, profile);
            return profile;
        }

        public Payment AddPayment(long accountId, JsonObject order)
        {
            var payment = new Payment { Id = nextPaymentId++, AccountId = accountId, Order = order };
            Payments.Add(payment.Id, payment);
            return payment;
        }

        public AccessToken FindAccessToken(string token)
        {
            AccessToken found;
            if (!AccessTokens.TryGetValue(token, out found) || found.Expires < DateTime.UtcNow) return null;
            return found;
        }

        /// <summary>
        /// Issues an access token. Its first dot-part is the base64url JSON of its claims, where the client reads
        /// them: the account id, expiry, country, admin role and rights, and the subscription expiry dates.
        /// </summary>
        public JsonObject IssueAccessToken(Account account, string deviceId)
        {
            DateTime expires = DateTime.UtcNow.AddMinutes(Setting("accessTokenMinutes"));
            var claims = new JsonObject { ["exp"] = Server.Date(expires) };
            if (account != null)
            {
                claims["accId"] = account.Id;
                claims["country"] = account.Country;
                if (account.AdminRole != 0)
                {
                    claims["admin"] = new JsonObject { ["role"] = account.AdminRole, ["rights"] = new JsonArray((account.AdminRights ?? new string[0]).Select(r => (JsonNode)r).ToArray()) };
                }
                claims["sub"] = new JsonObject { ["stdExp"] = Server.Date(account.StandardExpiry), ["vipExp"] = Server.Date(account.VipExpiry) };
            }

            string token = Base64Url(Encoding.UTF8.GetBytes(claims.ToJsonString())) + "." + NewKey(24);
            AccessTokens[token] = new AccessToken { Token = token, AccountId = account != null ? account.Id : 0, DeviceId = deviceId, Expires = expires };
            return new JsonObject { ["tokenType"] = "bearer", ["accessToken"] = token, ["expire"] = Server.Date(expires) };
        }

        /// <summary>Revokes a device's refresh token and the access tokens issued to it.</summary>
        public void RevokeDevice(Device device)
        {
            Devices.Remove(device);
            foreach (AccessToken token in AccessTokens.Values.Where(t => t.AccountId == device.AccountId && t.DeviceId == device.Id).ToList())
            {
                AccessTokens.Remove(token.Token);
            }
        }

        public static string NewKey(int bytes)
        {
            return Base64Url(RandomNumberGenerator.GetBytes(bytes));
        }

        public static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
