// Stand-in only, no Unity IAP counterpart: the app store behind Unity IAP, as a Google Play store with no payment
// method. It lists the app's products from their definitions (the product ID as title, no description, no price),
// declines every purchase and restores nothing. A receipt exists only when a test's own call grants one
// (GrantReceipt); a product holding one is owned: buying or restoring it hands the receipt to the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly Dictionary<string, string> granted = new Dictionary<string, string>();
        static readonly List<string> pending = new List<string>();

        /// <summary>Test-only: the store holds this receipt for the product (its store specific ID).</summary>
        public static void GrantReceipt(string storeSpecificId, string receipt)
        {
            lock (granted) granted[storeSpecificId] = receipt;
        }

        /// <summary>The store specific IDs of the purchases handed to the app and not yet confirmed.</summary>
        public static string[] PendingPurchases
        {
            get { lock (granted) return pending.ToArray(); }
        }

        /// <summary>Forgets granted receipts and pending purchases: a store as new.</summary>
        public static void Reset()
        {
            lock (granted)
            {
                granted.Clear();
                pending.Clear();
            }
        }

        readonly IStoreListener listener;
        readonly ProductCollection collection;

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            collection = new ProductCollection(builder.products.Select(p =>
            {
                string storeId;
                if (!p.ids.byStore.TryGetValue(GooglePlay.Name, out storeId)) storeId = p.id;
                var product = new Product(new ProductDefinition(p.id, storeId, p.type), new ProductMetadata(p.id, "", ""), true);
                Own(product);
                return product;
            }));
        }

        internal void Initialize()
        {
            if (collection.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else listener.OnInitialized(this, this);
        }

        static void Own(Product product)
        {
            string receipt;
            lock (granted) granted.TryGetValue(product.definition.storeSpecificId, out receipt);
            product.receipt = receipt;
            product.transactionID = receipt == null ? null : TransactionID(receipt);
        }

        static string TransactionID(string receipt)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(receipt))
                {
                    JsonElement id;
                    return document.RootElement.TryGetProperty("TransactionID", out id) ? id.GetString() : null;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(string productId)
        {
            Product product = collection.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, productId, ProductType.Consumable), new ProductMetadata("", "", ""), false), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            Own(product);
            if (product.hasReceipt) Deliver(product);
            else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            lock (granted) pending.Remove(product.definition.storeSpecificId);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product product in collection.all)
            {
                Own(product);
                if (product.hasReceipt) Deliver(product);
            }
            callback(true);
        }

        void Deliver(Product product)
        {
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
            {
                lock (granted) if (!pending.Contains(product.definition.storeSpecificId)) pending.Add(product.definition.storeSpecificId);
            }
        }

        internal sealed class Configuration : IAppleConfiguration
        {
            public string appReceipt { get { return ""; } }
        }
    }
}
