/*
 * Handles purchases against the accounts endpoint. StartPayment asks the server for a payment id,
 * FinishPayment submits a store receipt for a payment id, and ListPayment fetches the account's
 * subscription and course state. All three share one priority and the same sequence: throw on bad
 * arguments, create the request, return early if the account session check fails, then send.
 * StartPayment turns the raw JSON into PaymentInfo itself, while the other two pass the typed
 * response straight to SetResponse. PaymentInfo.ID is a long, the same type FinishPayment takes as
 * paymentId.
 */
using System;
using System.Collections.Generic;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
    public static class Payment
    {
        private const int PaymentPriority = 70;

        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.AccountsEndpoint; }
        }

        #region API Methods

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentInfo> StartPayment(Session session, OsType osType,
            PaymentServiceType paymentService, SubscriptionType subscriptionType,
            int subscriptionPeriod, 
            APIRequest.RequestDoneDelegate<PaymentInfo> doneAction = null, object userData = null)
        {
            // Shorthand for a subscription-only purchase that fixes courseMid at 0, so
            // subscriptionPeriod must be nonzero. For example, a period of 0 here makes both
            // values 0, and the full overload throws ArgumentException.
            return StartPayment(session, osType, paymentService, subscriptionType, subscriptionPeriod, 0, doneAction, userData);
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentInfo> StartPayment(Session session, OsType osType,
            PaymentServiceType paymentService, SubscriptionType subscriptionType,
            int subscriptionPeriod, int courseMid,
            APIRequest.RequestDoneDelegate<PaymentInfo> doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            // Enum.IsDefined rejects integers cast to the enum that match no named member, so an
            // out-of-range cast value throws here instead of being sent.
            if (!Enum.IsDefined(typeof(OsType), osType)) throw new ArgumentException("The operating system type is not defined.", "osType");
            if (!Enum.IsDefined(typeof(PaymentServiceType), paymentService)) throw new ArgumentException("The payment service type is not defined.", "paymentService");
            if (!Enum.IsDefined(typeof(SubscriptionType), subscriptionType)) throw new ArgumentException("The subscription type is not defined.", "subscriptionType");
            // Only the case where both are zero is rejected. A negative period or courseMid
            // passes, and both may be nonzero. The exception names subscriptionPeriod even when
            // courseMid is also zero.
            if (subscriptionPeriod == 0 && courseMid == 0) throw new ArgumentException("The one of subscription period and course mid must be bigger than zero.", "subscriptionPeriod");

            var request = new APIRequest<PaymentInfo>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = PaymentPriority;

            var body = new JsonObject();
            // msg is the literal 0 here and in FinishPayment, unlike Logs, which sends a MsgType
            // value.
            body.Add("msg", 0);
            // Every field is always included, so a subscription purchase still sends courseMid 0
            // and a course purchase sends subscriptionPeriod 0.
            body.Add("osType", osType);
            body.Add("paymentService", paymentService);
            body.Add("subscriptionType", subscriptionType);
            body.Add("subscriptionPeriod", subscriptionPeriod);
            body.Add("courseMid", courseMid);

            ((APIRequest)request).MakePostRequest<JsonObject>(APIEndpoint, "payment/start", body, null,
                (req, InternalReq, response) =>
                {
                    // The call goes through the non-generic APIRequest base, so this handler gets
                    // a raw JsonObject and must build the PaymentInfo result from it by hand.
                    long id = 0;
                    if (response.TryGet<long>("paymentId", out id))
                    {
                        // Example: a response holding paymentId 42 yields a PaymentInfo with ID
                        // 42. A response without that key, or one whose value TryGet cannot read
                        // as a long, goes to SetInvalidResponse instead.
                        PaymentInfo info = new PaymentInfo(id);
                        request.SetResponse(info);
                    }
                    else
                    {
                        request.SetInvalidResponse();
                    }
                    // True is returned in both branches; success or failure is recorded only
                    // through SetResponse or SetInvalidResponse.
                    return true;
                });
            return request;
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentResult> FinishPayment (Session session, 
            long paymentId, string receiptId, string receipt,
            APIRequest.RequestDoneDelegate<PaymentResult> doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            // Zero is accepted; only negative ids throw.
            if (paymentId < 0) throw new ArgumentOutOfRangeException("paymentId");
            if (receiptId == null) throw new ArgumentNullException("receiptId");
            if (receiptId.Length == 0) throw new ArgumentException("The receipt ID cannot be empty.", "receiptId");
            if (receipt == null) throw new ArgumentNullException("receipt");
            if (receipt.Length == 0) throw new ArgumentException("The receipt cannot be empty.", "receipt");

            var request = new APIRequest<PaymentResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = PaymentPriority;

            var body = new JsonObject();
            body.Add("msg", 0);
            body.Add("paymentId", paymentId);
            body.Add("receiptId", receiptId);
            body.Add("receipt", receipt);
            // The handler forwards the already-typed PaymentResult without checking any field.
            request.MakePostRequest<PaymentResult>(APIEndpoint, "payment/finish", body, null,
                (req, InternalReq, response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentResult> ListPayment (Session session,
            APIRequest.RequestDoneDelegate<PaymentResult> doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");

            var request = new APIRequest<PaymentResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = PaymentPriority;

            // GET with no body; the result has the same PaymentResult shape that FinishPayment
            // returns.
            request.MakeGetRequest<PaymentResult>(APIEndpoint, "payment/list", null,
                (req, internalReq, response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }

        #endregion
        /// <summary>
        /// The constructor is internal, so outside this assembly an instance comes only from a
        /// request result or as a default with ID 0.
        /// </summary>
        [Serializable]
        public struct PaymentInfo
        {
            private long id;

            public long ID { get { return id; } }

            internal PaymentInfo(long id)
            {
                this.id = id;
            }
        }
        /// <summary>
        /// PurchasedCourses returns the stored Dictionary itself, so changes made through it show
        /// up in this value. In a default instance the dictionary is null and both dates are
        /// DateTime.MinValue.
        /// </summary>
        [Serializable]
        public struct PaymentResult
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

            /// <summary>
            /// Parameter names differ from the fields: standardExpiryDate and vipExpiryDate fill
            /// the two ...SubscriptionExpiryDate fields.
            /// </summary>
            internal PaymentResult(SubscriptionType subscriptionType, int subscriptionPeriodType,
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
