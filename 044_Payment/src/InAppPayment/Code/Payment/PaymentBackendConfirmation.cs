using BackendAPI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Payment
{
    /// <summary>
    /// Confirms a validated purchase by finishing its payment on the backend: the store purchase is
    /// confirmed once the backend has taken the receipt.
    /// </summary>
    public class PaymentBackendConfirmation : IPurchaseConfirmation
    {
        /// <summary>
        /// Creates the app's Payment at start, with its receipt security and the backend confirmation,
        /// and initializes the store.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void CreatePayment()
        {
            if (Payment.Instance != null)
            {
                return;
            }

            var security = new Security.PaymentSecurity(Application.identifier, null, null);
            var payment = new Payment(new PaymentBackendConfirmation(), security);
            payment.InitStore(null);
        }

        public bool ConfirmPurchase(Payment payment, Product purchasedProduct)
        {
            string productId = purchasedProduct.definition.id;

            Session session = Session.DefaultSession;
            if (session == null || !session.IsAccountSession)
            {
                Debug.LogErrorFormat("Can't finish payment of {0}, no account session.", productId);
                return false;
            }

            long paymentID = PaymentBackend.GetPurchasePaymentID(productId);
            if (paymentID < 0)
            {
                Debug.LogErrorFormat("Can't finish payment of {0}, no payment was started for it.", productId);
                return false;
            }

            BackendAPI.Payment.FinishPayment(session, paymentID, purchasedProduct.transactionID, purchasedProduct.receipt,
                (request, userData) =>
                {
                    if (request.IsSuccessful)
                    {
                        Debug.LogFormat("Finished Payment {0} with ID {1}", productId, paymentID);
                        payment.ConfirmProductPurchase(purchasedProduct);
                    } else
                    {
                        Debug.LogFormat("Couldn't finish payment: {0}", request.Error);
                    }
                }, null);

            // The store purchase stays pending until the backend has finished the payment.
            return false;
        }
    }
}
