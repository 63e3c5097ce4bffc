// Stand-in for the app's backend server: the accounts API (account/*, promocodes/activate, payment/*): register
// with a verification key sent by mail (kept in the outbox), password change and reset, account info, the promo
// codes a test added. A store receipt can't be verified here, so a payment is never paid.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public sealed partial class Server
    {
        void AddAccountRoutes()
        {
            Route("GET", "account/isemailused", Access.Session, call => new JsonObject { ["isUsed"] = State.FindAccount(call.Text("email")) != null });
            Route("POST", "account/register", Access.Session, call =>
            {
                string email = call.Text("user");
                if (!email.Contains("@")) throw new ApiError(400, "ACCOUNT_EMAIL_INVALID");
                if (State.FindAccount(email) != null) throw new ApiError(409, "ACCOUNT_EMAIL_USED");
                string lang = (call.Request.Headers["Accept-Language"] ?? "").Split(',')[0].Trim();
                State.AddAccount(email, call.Text("pw"), lang.Length == 5 ? lang : null);
                return null;
            });
            Route("POST", "account/verify/account", Access.Session, call =>
            {
                Account account;
                if (!State.Accounts.TryGetValue(call.Number("id"), out account) || account.VerifyKey == null || account.VerifyKey != call.Text("key"))
                {
                    throw new ApiError(400, "AUTH_INVALID");
                }
                account.Verified = true;
                account.VerifyKey = null;
                return null;
            });
            Route("POST", "account/forgot/password", Access.Session, call =>
            {
                Account account = State.FindAccount(call.Text("user"));
                if (account != null)
                {
                    account.PasswordResetKey = ServerState.NewKey(16);
                    State.Outbox.Add(new Mail { To = account.Email, Subject = "reset password", AccountId = account.Id, Key = account.PasswordResetKey });
                }
                return null;
            });
            Route("POST", "account/verify/passwordchange", Access.Session, call =>
            {
                Account account = State.FindAccount(call.Text("user"));
                if (account == null || account.PasswordResetKey == null || account.PasswordResetKey != call.Text("key")) throw new ApiError(400, "AUTH_INVALID");
                account.PasswordHash = call.Text("pw");
                account.PasswordResetKey = null;
                account.LockedUntil = DateTime.MinValue;
                return null;
            });
            Route("POST", "account/modify/password", Access.Account, call =>
            {
                if (call.Account.PasswordHash != call.Text("oldpw")) throw new ApiError(400, "ACCOUNT_PASSWD_INVALID");
                call.Account.PasswordHash = call.Text("pw");
                return null;
            });
            Route("GET", "account/info", Access.Account, call => AccountInfo(call.Account));
            Route("POST", "account/info", Access.Account, call =>
            {
                string lang = call.Text("lang"), tzone = call.Text("tzone");
                if (lang.Length != 5 || tzone.Length != 5) throw new ApiError(400, "SYS_PARAMS_NOT_ENOUGH");
                call.Account.Lang = lang;
                call.Account.Tzone = tzone;
                return null;
            });
            Route("POST", "promocodes/activate", Access.Account, ActivatePromoCode);
            Route("POST", "payment/start", Access.Account, call =>
            {
                if (call.Int("subscriptionPeriod") == 0 && call.Int("courseMid") == 0) throw new ApiError(400, "SYS_PARAMS_NOT_ENOUGH");
                return new JsonObject { ["paymentId"] = State.AddPayment(call.Account.Id, call.Body).Id };
            });
            Route("POST", "payment/finish", Access.Account, call =>
            {
                Payment payment;
                if (!State.Payments.TryGetValue(call.Number("paymentId"), out payment) || payment.AccountId != call.Account.Id) throw new ApiError(404, "NOT_FOUND");
                payment.ReceiptId = call.Text("receiptId");
                payment.Status = "unpaid";
                JsonObject result = Subscription(call.Account, 0, 0);
                result["courseMid"] = payment.Order["courseMid"]?.DeepClone();
                return result;
            });
            Route("GET", "payment/list", Access.Account, call => Subscription(call.Account, ActiveSubscription(call.Account), 0));
        }

        static JsonObject AccountInfo(Account account)
        {
            return new JsonObject
            {
                ["id"] = account.Id, ["email"] = account.Email, ["flags"] = account.Flags, ["created"] = Date(account.Created),
                ["lastLogin"] = Date(account.LastLogin), ["loginCount"] = account.LoginCount, ["country"] = account.Country,
                ["continent"] = account.Continent, ["lang"] = account.Lang, ["tzone"] = account.Tzone,
                ["standardSubscriptionExpiryDate"] = Date(account.StandardExpiry), ["vipSubscriptionExpiryDate"] = Date(account.VipExpiry),
                ["purchasedCourses"] = Courses(account), ["recvPush"] = account.RecvPush
            };
        }

        static JsonObject Courses(Account account)
        {
            var courses = new JsonObject();
            foreach (var course in account.PurchasedCourses) courses[course.Key] = Date(course.Value);
            return courses;
        }

        static int ActiveSubscription(Account account)
        {
            DateTime now = DateTime.UtcNow;
            return account.VipExpiry > now ? 2 : account.StandardExpiry > now ? 1 : 0;
        }

        /// <summary>A subscription result: what the call granted, and the account's expiry dates and courses.</summary>
        static JsonObject Subscription(Account account, int subscriptionType, int periodType)
        {
            return new JsonObject
            {
                ["subscriptionType"] = subscriptionType, ["subscriptionPeriodType"] = periodType, ["courseMid"] = 0,
                ["standardSubscriptionExpiryDate"] = Date(account.StandardExpiry), ["vipSubscriptionExpiryDate"] = Date(account.VipExpiry),
                ["purchasedCourses"] = Courses(account)
            };
        }

        JsonNode ActivatePromoCode(Call call)
        {
            string code = call.Text("promoCode").ToUpperInvariant();
            JsonNode promo = State.PromoCodes.FirstOrDefault(p => p["code"].GetValue<string>() == code);
            if (promo == null) throw new ApiError(404, "PROMOCODE_NOT_FOUND");
            int uses;
            State.PromoCodeUses.TryGetValue(code, out uses);
            if (uses >= promo["uses"].GetValue<int>() || call.Account.UsedPromoCodes.Contains(code)) throw new ApiError(409, "PROMOCODE_ALREADY_USED");
            State.PromoCodeUses[code] = uses + 1;
            call.Account.UsedPromoCodes.Add(code);

            DateTime now = DateTime.UtcNow;
            TimeSpan period = TimeSpan.FromDays(promo["days"].GetValue<int>());
            int type = promo["subscriptionType"].GetValue<int>();
            if (type == 1) call.Account.StandardExpiry = (call.Account.StandardExpiry > now ? call.Account.StandardExpiry : now) + period;
            if (type == 2) call.Account.VipExpiry = (call.Account.VipExpiry > now ? call.Account.VipExpiry : now) + period;
            int course = promo["courseMid"].GetValue<int>();
            if (course != 0)
            {
                DateTime current;
                call.Account.PurchasedCourses.TryGetValue(course.ToString(), out current);
                call.Account.PurchasedCourses[course.ToString()] = (current > now ? current : now) + period;
            }

            JsonObject result = Subscription(call.Account, type, promo["subscriptionPeriodType"].GetValue<int>());
            result["courseMid"] = course;
            return result;
        }
    }
}
