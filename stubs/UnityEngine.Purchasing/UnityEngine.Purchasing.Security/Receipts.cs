// Stand-in for Unity IAP's validated receipts: what a store's receipt says of one purchase, and the exception a
// receipt that fails its check raises.
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Unlike Unity's IPurchaseReceipt, this interface has no purchaseDate; only GooglePlayReceipt
    /// carries one.
    /// </summary>
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public enum GooglePurchaseState
    {
        Purchased = 0,
        Cancelled = 1,
        Refunded = 2
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            this.purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime subscriptionExpirationDate { get; private set; }
        public DateTime cancellationDate { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }
}
