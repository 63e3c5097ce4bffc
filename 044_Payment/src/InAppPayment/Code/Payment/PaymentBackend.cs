/*
 * Keeps a map from backend payment IDs to product IDs, so that a finished store purchase can be
 * matched to the backend payment it was started under. Purchase checks the Payment instance, the
 * account session, the platform and whether the product can be bought, then asks the backend to
 * start a payment. Only when that request succeeds does it record the mapping and start the store
 * purchase. GetPurchasePaymentID takes an entry out of the map and writes the rest to a JSON file,
 * and the static constructor loads the map from that same file.
 */
using BackendAPI;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Payment
{
    public static class PaymentBackend
    {
        private const string PersistentPaymentsPath = "Payment/transactions.json";

        /// <summary>
        /// Filled by the asynchronous callback in Purchase and drained by GetPurchasePaymentID. New
        /// entries exist in memory only until the next GetPurchasePaymentID call rewrites the file.
        /// </summary>
        private static Dictionary<long, string> startedPayments;

        static PaymentBackend()
        {
            startedPayments = new Dictionary<long, string>();
            startedPayments = LoadPayments();
        }

        /// <summary>
        /// Register a payment with the backend and then start the store purchase.
        /// </summary>
        /// <param name="productId">Product identifier</param>
        /// <param name="subscriptionType">Type of subscription, if one is to be purchased.</param>
        /// <param name="subscriptionPeriod">Length of the purchased subscription.</param>
        public static void Purchase(string productId, SubscriptionType subscriptionType, int subscriptionPeriod, int courseID = 0)
        {
            // An unsupported platform is only logged here. Execution goes on and reaches the
            // NotSupportedException below once the instance and session checks pass.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.tvOS)
            {
                Debug.LogErrorFormat("Backend purchasing not supported on: {0}", Application.platform);
            }

            Payment payment = Payment.Instance;
            if (payment == null)
            {
                Debug.LogErrorFormat("Can't purchase {0}, no Payment instance available.", productId);
                return;
            } else if (payment.IsError || !payment.StoreReady)
            {
                Debug.LogError("Can't purchase product because purchasing isn't initialized.");
                return;
            }

            Session session = Session.DefaultSession;
            if (session == null || !session.IsAccountSession)
            {
                Debug.LogErrorFormat("Can't purchase {0}, no account session.", productId);
                return;
            }

            OsType operatingSystem;
            PaymentServiceType paymentService;
            // Android pairs with Google Play. iPhone and tvOS both report OsType.iOS together with
            // the App Store.
            if (Application.platform == RuntimePlatform.Android)
            {
                operatingSystem = OsType.Android;
                paymentService = PaymentServiceType.GooglePlay;
            } else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
            {
                operatingSystem = OsType.iOS;
                paymentService = PaymentServiceType.AppleAppStore;
            } else
            {
                throw new NotSupportedException("Platform not supported.");
            }

            if (!payment.IsProductAvailableForPurchase(productId))
            {
                Debug.LogErrorFormat("Can't purchase {0}, not available for purchase.", productId);
                return;
            }

            string purchaseProductID = productId;
            BackendAPI.Payment.StartPayment(session, operatingSystem, paymentService, subscriptionType, subscriptionPeriod, courseID,
                (request, userData) =>
                {
                    if (request.IsSuccessful)
                    {
                        BackendAPI.Payment.PaymentInfo paymentInfo = request.Response;

                        Debug.LogFormat("Started Payment {0} with ID {1}",
                            purchaseProductID, paymentInfo.ID);

                        // The entry is recorded before payment.Purchase so the store result can be
                        // matched back to it. The indexer overwrites any existing entry with the
                        // same ID. A failed backend request never reaches the store.
                        startedPayments[paymentInfo.ID] = purchaseProductID;

                        payment.Purchase(purchaseProductID);
                    } else
                    {
                        Debug.LogFormat("Couldn't start payment: {0}", request.Error);
                    }
                }, null);
        }

        /// <summary>
        /// A linear scan returns the first entry whose product ID matches, in dictionary
        /// enumeration order. With {17:"gold"}, asking for "gold" returns 17 and empties the map,
        /// while asking for "silver" returns -1.
        /// </summary>
        public static long GetPurchasePaymentID(string productID)
        {
            long paymentID = -1;
            foreach (var pair in startedPayments)
            {
                if (string.Equals(pair.Value, productID))
                {
                    paymentID = pair.Key;
                    break;
                }
            }
            // When nothing matched, this is a Remove(-1), which does nothing unless -1 is stored.
            // The file is rewritten in either case.
            startedPayments.Remove(paymentID);
            SavePayments(startedPayments);
            return paymentID;
        }

        private static void SavePayments(Dictionary<long, string> payments)
        {
            // Resolves to persistentDataPath/Payment/transactions.json. The Payment folder is
            // created on the first save.
            string path = Path.Combine(Application.persistentDataPath, PersistentPaymentsPath);

            try
            {
                string directoryPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                string serializedDownloadData = JsonUtility.ToJson(payments);
                File.WriteAllText(path, serializedDownloadData);
            } catch (Exception exception)
            {
                Debug.LogErrorFormat("Couldn't save payments data: {0}", path);
                Debug.LogException(exception);
            }
        }

        private static Dictionary<long, string> LoadPayments()
        {
            string path = Path.Combine(Application.persistentDataPath, PersistentPaymentsPath);

            // On a first run there is no file yet, which yields an empty map.
            if (!File.Exists(path))
            {
                return new Dictionary<long, string>();
            }

            Dictionary<long, string> payments = null;
            try
            {
                string serializedDownloadData = File.ReadAllText(path);
                payments = JsonUtility.FromJson<Dictionary<long, string>>(serializedDownloadData);
            } catch (Exception exception)
            {
                Debug.LogErrorFormat("Couldn't load payments data: {0}", path);
                Debug.LogException(exception);
                payments = new Dictionary<long, string>();
            }
            return payments;
        }
    }
}
