// Stand-in for Unity IAP's store interfaces: the listener the app implements, the controller and extensions the
// store hands it, the configuration builder and the reasons a store gives for failing.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreConfiguration
    {
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type, IDs ids)> products = new List<(string, ProductType, IDs)>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The modules are ignored here, unlike in Unity, where they supply the stores the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>The store's configuration: the stand-in store keeps no app receipt.</summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)new StandInStore.Configuration();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add((id, type, storeIDs));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects the listener to the stand-in store, which answers at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            new StandInStore(listener, builder).Initialize();
        }
    }
}
