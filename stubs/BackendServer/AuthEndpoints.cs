// Stand-in for the app's backend server: the authentication API (auth/*): account login with a password hash,
// refresh tokens per device, access tokens, API key sessions checked by their signature, device list and revoke.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public sealed partial class Server
    {
        void AddAuthRoutes()
        {
            Route("GET", "ping", Access.Anyone, call => new JsonObject());
            Route("POST", "auth/authenticate", Access.Anyone, Authenticate);
            Route("POST", "auth/reauthenticate", Access.Anyone, Reauthenticate);
            Route("POST", "auth/authenticatekey", Access.Anyone, AuthenticateKey);
            Route("GET", "auth/listdevices", Access.Account, call => new JsonObject
            {
                ["devices"] = new JsonArray(State.Devices.Where(d => d.AccountId == call.Account.Id).Select(d => (JsonNode)new JsonObject
                {
                    ["id"] = d.Id, ["name"] = d.Name, ["model"] = d.Model, ["ip"] = d.Ip,
                    ["created"] = Date(d.Created), ["lastUsed"] = Date(d.LastUsed), ["expires"] = Date(d.Expires)
                }).ToArray())
            });
            Route("POST", "auth/revokedevice", Access.Account, call =>
            {
                string deviceId = call.Text("deviceId");
                Device device = State.Devices.FirstOrDefault(d => d.AccountId == call.Account.Id && d.Id == deviceId);
                if (device == null) throw new ApiError(404, "NOT_FOUND");
                State.RevokeDevice(device);
                return null;
            });
            Route("POST", "auth/revokealldevices", Access.Account, call =>
            {
                foreach (Device device in State.Devices.Where(d => d.AccountId == call.Account.Id).ToList()) State.RevokeDevice(device);
                return null;
            });
        }

        JsonNode Authenticate(Call call)
        {
            Account account = State.FindAccount(call.Text("user"));
            if (account == null) throw new ApiError(401, "INVALID_LOGIN");
            if (account.Banned) throw new ApiError(403, "ACCOUNT_BANNED");
            DateTime now = DateTime.UtcNow;
            if (account.LockedUntil > now) throw new ApiError(403, "LOGIN_TIMEOUT", (long)Math.Ceiling((account.LockedUntil - now).TotalSeconds));
            if (account.PasswordHash != call.Text("pw"))
            {
                if (++account.FailedLogins >= State.Setting("maxLoginFailures"))
                {
                    account.FailedLogins = 0;
                    account.LockedUntil = now.AddMinutes(State.Setting("loginTimeoutMinutes"));
                }
                throw new ApiError(401, "INVALID_LOGIN");
            }
            account.FailedLogins = 0;
            if (!account.Verified) throw new ApiError(403, "EMAIL_NOT_VERIFIED");

            JsonArray wanted = call.Body["adminRights"] as JsonArray;
            if (wanted != null && wanted.Any(r => account.AdminRights == null || !account.AdminRights.Contains(r.GetValue<string>())))
            {
                throw new ApiError(403, "UNAUTHORIZED_ACCESS");
            }

            string deviceId = call.Text("deviceId");
            Device old = State.Devices.FirstOrDefault(d => d.AccountId == account.Id && d.Id == deviceId);
            if (old != null) State.RevokeDevice(old);
            var device = new Device
            {
                AccountId = account.Id, Id = deviceId, Name = call.Body["deviceName"]?.GetValue<string>(), Model = call.Body["deviceModel"]?.GetValue<string>(),
                Ip = call.Request.RemoteEndPoint.Address.ToString(), RefreshToken = ServerState.NewKey(32), Created = now, LastUsed = now,
                Expires = now.AddDays(State.Setting("refreshTokenDays"))
            };
            State.Devices.Add(device);
            account.LastLogin = now;
            account.LoginCount++;
            return new JsonObject { ["accountId"] = account.Id, ["refreshToken"] = device.RefreshToken, ["expire"] = Date(device.Expires) };
        }

        JsonNode Reauthenticate(Call call)
        {
            string token = call.Text("refreshToken");
            string deviceId = call.Text("deviceId");
            Device device = State.Devices.FirstOrDefault(d => d.RefreshToken == token && d.Id == deviceId && d.AccountId.ToString() == call.Text("user"));
            if (device == null || device.Expires < DateTime.UtcNow) throw new ApiError(401, "AUTH_INVALID");
            Account account = State.Accounts[device.AccountId];
            if (account.Banned) throw new ApiError(403, "ACCOUNT_BANNED");
            device.LastUsed = DateTime.UtcNow;
            device.Ip = call.Request.RemoteEndPoint.Address.ToString();
            return State.IssueAccessToken(account, deviceId);
        }

        /// <summary>An API key session: the signature is hex(HMAC-SHA256(secret, "solvovex#key:!:hex(date)#solvovex")).</summary>
        JsonNode AuthenticateKey(Call call)
        {
            string key = call.Text("key");
            JsonNode entry = State.Settings["apiKeys"].AsArray().FirstOrDefault(k => k["key"].GetValue<string>() == key);
            if (entry == null) throw new ApiError(401, "AUTH_INVALID");
            long date = call.Number("date");
            if (Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - date) > 300) throw new ApiError(401, "AUTH_REQUEST_EXPIRED");

            byte[] secret = Convert.FromBase64String(entry["secret"].GetValue<string>());
            byte[] signed = HMACSHA256.HashData(secret, Encoding.ASCII.GetBytes("solvovex#" + key + ":!:" + date.ToString("x") + "#solvovex"));
            if (!string.Equals(Convert.ToHexString(signed), call.Text("signature"), StringComparison.OrdinalIgnoreCase)) throw new ApiError(401, "AUTH_INVALID");
            return State.IssueAccessToken(null, call.Text("deviceId"));
        }
    }
}
