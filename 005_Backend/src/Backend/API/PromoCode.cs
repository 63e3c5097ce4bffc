/*
 * Redeems a promo code on the accounts endpoint with one account-authenticated POST to
 * promocodes/activate and returns the resulting subscription and course state. Unlike the other
 * request builders here, a malformed code does not throw. After the session check, a code whose
 * length is not exactly PromoCodeLength is recorded as the request's error, and nothing is sent.
 */
using System;
using System.Collections.Generic;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
    public static class PromoCode
    {
        private const int PromoCodePriority = 60;
        /// <summary>
        /// The length must match exactly: a 9-character code goes ahead, while 8 or 10 characters
        /// end with INVALID_PROMOCODE_FORMAT.
        /// </summary>
        private const int PromoCodeLength = 9;

        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.AccountsEndpoint; }
        }

        #region API Methods

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PromoCodeActivationResult> ActivatePromoCode(Session session, string promoCode,
            APIRequest.RequestDoneDelegate<PromoCodeActivationResult> doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            // Only null throws; an empty string reaches the length check and fails there with
            // length 0.
            if (promoCode == null) throw new ArgumentNullException("promoCode");

            var request = new APIRequest<PromoCodeActivationResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            // This runs after CheckAccountSession, so a failed session check returns before the
            // format is looked at, and neither early return sets the priority.
            if (promoCode.Length != PromoCodeLength)
            {
                request.SetError("INVALID_PROMOCODE_FORMAT", null);
                return request;
            }

            request.Priority = PromoCodePriority;

            var body = new JsonObject();
            body.Add("msg", 0);
            body.Add("promoCode", promoCode);
            // The handler forwards the typed result to SetResponse and returns true without
            // checking any field.
            request.MakePostRequest<PromoCodeActivationResult>(APIEndpoint, "promocodes/activate", body, null,
                (req, InternalReq, response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }

        #endregion
        /// <summary>
        /// Same fields and accessors as Payment.PaymentResult, but a separate type. The dictionary
        /// is exposed by reference and is null in a default instance.
        /// </summary>
        public struct PromoCodeActivationResult
        {
            private SubscriptionType subscriptionType;
            private int subscriptionPeriodType;
            private DateTime standardSubscriptionExpiryDate;
            private DateTime vipSubscriptionExpiryDate;
            private int courseMid;
            private Dictionary<string, DateTime> purchasedCourses;

            public SubscriptionType SubscriptionType { get { return subscriptionType; } }
            public int SubscriptionPeriodType { get { return subscriptionPeriodType; } }
            public DateTime StandardSubscriptionExpiryDate { get { return standardSubscriptionExpiryDate; } }
            public DateTime VipSubscriptionExpiryDate { get { return vipSubscriptionExpiryDate; } }
            public int CourseMid { get { return courseMid; } }
            public Dictionary<string, DateTime> PurchasedCourses { get { return purchasedCourses; } }

            internal PromoCodeActivationResult(SubscriptionType subscriptionType, int subscriptionPeriodType,
                DateTime standardExpiryDate, DateTime vipExpiryDate, int courseMid,
                Dictionary<string, DateTime> purchasedCourses)
            {
                this.subscriptionType = subscriptionType;
                this.subscriptionPeriodType = subscriptionPeriodType;
                this.standardSubscriptionExpiryDate = standardExpiryDate;
                this.vipSubscriptionExpiryDate = vipExpiryDate;
                this.courseMid = courseMid;
                this.purchasedCourses = purchasedCourses;
            }
        }
    }
}
