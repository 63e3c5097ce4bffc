/*
 * Wraps Unity IAP as a single-instance purchasing front end. It keeps receipts, product types and
 * store-specific ID mappings in three caches, so purchase status can be worked out before the
 * store connects. The constructor loads the caches and validates cached receipts right away: on
 * Apple platforms the single cached app receipt, elsewhere every per-product receipt. InitStore
 * merges configured and extra product definitions and starts store initialization once.
 * OnInitialized refreshes the caches and resubmits receipts; store readiness is then signalled by
 * that request's validation callback, unless there is nothing to validate. ProcessPurchase leaves
 * purchases pending until the validator calls back, and results reach listeners through the
 * PaymentCommunicator.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Payment
{
    /// <summary>
    /// Acts as the Unity IAP store listener handed to UnityPurchasing.Initialize; the static
    /// instance slot allows only one object to exist.
    /// </summary>
    public class Payment : IStoreListener
    {
        /// <summary>
        /// Signature of purchase result callbacks: on success error is empty, and on failure it
        /// holds the store's failure reason or "InvalidReceipt".
        /// </summary>
        public delegate void PurchaseFinished(bool successful, string productID, string error);

        /// <summary>
        /// Set by the constructor and never cleared, so any second construction throws for the rest
        /// of the process.
        /// </summary>
        private static Payment instance = null;

        public static Payment Instance { get { return instance; } }

        /// <summary>
        /// Guards InitStore so it runs once; it is set only after UnityPurchasing.Initialize has
        /// been called, so an exception before that still allows a retry.
        /// </summary>
        private bool storeInitializeStarted = false;
        /// <summary>
        /// True once at least one product ID is known from cache or configuration; it does not mean
        /// the store has connected.
        /// </summary>
        private bool isInitialized = false;
        public bool IsReady { get { return isInitialized; } }

        /// <summary>
        /// Gates purchase, restore and metadata queries; set only when the store has connected and
        /// any startup receipt validation has finished.
        /// </summary>
        private bool storeIsInitialized = false;
        public bool StoreReady { get { return storeIsInitialized; } }

        /// <summary>
        /// Set when store initialization fails and never reset, so store-gated methods keep
        /// refusing afterwards.
        /// </summary>
        private bool isError = false;
        /// <summary>
        /// While true, the validation callback whose request ID equals receiptsRequestID completes
        /// initialization; callbacks of other requests, such as the constructor's, only update
        /// product status.
        /// </summary>
        private bool initWaitingForReceipts = false;
        private uint receiptsRequestID = 0;
        /// <summary>
        /// Last app receipt read from the Apple configuration; it is also cached under the
        /// "appleAppReceipt" key.
        /// </summary>
        private string appleAppReceipt = "";

        private IStoreController storeController = null;
        private IExtensionProvider extensionProvider = null;
        private PaymentCommunicator communicator = null;
        /// <summary>
        /// Known product IDs, seeded from the configuration cache; InitStore adds only IDs not
        /// already present.
        /// </summary>
        private List<string> productList = new List<string>();
        /// <summary>
        /// Validated status per product ID, filled only by validation callbacks, so a product with
        /// no result has no entry and reads as Unknown.
        /// </summary>
        private Dictionary<string, ProductValidationStatus> productStatus = new Dictionary<string, ProductValidationStatus>();

        /// <summary>
        /// Receipt per product ID, plus the Apple app receipt under the "appleAppReceipt" key.
        /// </summary>
        private PaymentProductCache<string> productReceiptCache = new PaymentProductCache<string>("payment.receipts");
        /// <summary>
        /// Maps store-specific IDs back to product IDs; validator results arrive as store-specific
        /// IDs and are turned into products through this map.
        /// </summary>
        private PaymentProductCache<string> productStoreSpecificCache = new PaymentProductCache<string>("payment.storespecific");
        /// <summary>
        /// Product type per product ID; it decides between Purchased and SubscriptionActive and
        /// seeds productList at startup.
        /// </summary>
        private PaymentProductCache<ProductType> productConfigurationCache = new PaymentProductCache<ProductType>("payment.config");
        /// <summary>
        /// Optional hook asked whether a validated purchase may be confirmed to the store; when
        /// null every validated purchase is confirmed.
        /// </summary>
        private IPurchaseConfirmation purchaseConfirmation = null;
        private IPaymentSecurity paymentSecurity = null;
        private ReceiptValidator receiptValidator = null;
        private PaymentHelper paymentHelper = null;

        /// <summary>
        /// Subscriptions are kept on the communicator, which invokes them from SendEvent only for
        /// PurchaseSuccessful and PurchaseFailed events.
        /// </summary>
        public event PurchaseFinished OnPurchaseFinished
        {
            add
            {
                if (communicator != null)
                {
                    communicator.OnPurchaseFinished += value;
                }
                else
                {
                    Debug.LogError("Couldn't add event callback, no communicator instance.");
                }
            }
            remove
            {
                if (communicator != null)
                {
                    communicator.OnPurchaseFinished -= value;
                }
                else
                {
                    Debug.LogError("Couldn't remove event callback, no communicator instance.");
                }
            }
        }

        public bool IsError { get { return isError; } }

        /// <summary>
        /// Order matters here: the helper and validator must exist before cached receipts are
        /// validated, and the caches must be loaded before productList is seeded. The validation
        /// request started here is not stored in receiptsRequestID, so it only fills productStatus
        /// and never marks the store ready.
        /// </summary>
        public Payment(IPurchaseConfirmation purchaseConfirmation, IPaymentSecurity paymentSecurity)
        {
            if (instance != null)
                throw new Exception("Only one instance of Payment is allowed.");

            instance = this;

            this.purchaseConfirmation = purchaseConfirmation;
            this.paymentSecurity = paymentSecurity;

            // The helper gets a back reference to this object before the validator is built around
            // it.
            paymentHelper = PaymentHelper.Create();
            paymentHelper.SetPayment(this);

            receiptValidator = new ReceiptValidator(paymentHelper, paymentSecurity);
            paymentHelper.SetReceiptValidator(receiptValidator);
            // PurchaseReceiptValidateCallback is the handler the helper calls with a request ID, a
            // receipt and the store-specific IDs it validated.
            paymentHelper.SetValidateCallback(PurchaseReceiptValidateCallback);

            communicator = new PaymentCommunicator(this);

            Profiler.BeginSample("Payment.LoadCache");
            productReceiptCache.Load();
            productStoreSpecificCache.Load();
            productConfigurationCache.Load();
            Profiler.EndSample();

            // Products seen in earlier sessions are known before InitStore runs, so GetProducts
            // and GetProductType answer without the store.
            productList.AddRange(productConfigurationCache.GetStoredIDs());

            if (PaymentHelper.IsApple())
            {
                ValidateAppleAppReceipt();
            }
            else
            {
                ValidateProductReceipts();
            }

            // IsReady is already true here only when the configuration cache held at least one
            // product; an empty cache leaves it false until InitStore.
            isInitialized = (productList.Count > 0);
        }

        /// <summary>
        /// Runs once after construction; later calls log an error and return. The two suffix
        /// parameters are only checked so that a deprecation warning can be logged, and they have
        /// no other effect.
        /// </summary>
        public void InitStore(ProductDefinition[] extraProducts, string appleStoreSuffixID = "", string googlePlaySuffixID = "")
        {
            if (storeInitializeStarted)
            {
                Debug.LogError("Store is already initialized or initializing, this can only be done once.");
                return;
            }

            if(!String.IsNullOrEmpty(appleStoreSuffixID) || !String.IsNullOrEmpty(googlePlaySuffixID))
            {
                Debug.LogWarningFormat("Deprecated parameters: appleStoreSuffixID and googlePlaySuffixID is deprecated, please use the storeSpecificId field in ProductDefinition instead.");
            }

            ConfigurationBuilder builder;

            var productDefinitionList = new List<ProductDefinition>();

            {
                // Definitions from every local configuration asset are gathered; null asset arrays
                // and null product arrays are skipped.
                LocalProductConfiguration[] configurations = LocalProductConfiguration.LoadAllProductConfigurations();
                if (configurations != null)
                {
                    for (int i = 0; i < configurations.Length; i++)
                    {
                        ProductDefinition[] products = configurations[i].Products;
                        if (products != null)
                        {
                            productDefinitionList.AddRange(products);
                        }
                    }
                }
                // Dropping the reference before UnloadUnusedAssets lets the configuration assets
                // be released, since only their product definitions are kept.
                configurations = null;
            }
            Resources.UnloadUnusedAssets();

            if (extraProducts != null)
            {
                productDefinitionList.AddRange(extraProducts);
            }

            // Capacity becomes the larger of the two counts. With 3 cached IDs and 5 definitions
            // it is 5; if only 2 of those are already cached, the list ends with 6 entries and
            // grows past it.
            productList.Capacity = Mathf.Max( productList.Count, productDefinitionList.Count );
            for (int i = 0; i < productDefinitionList.Count; ++i)
            {
                var product = productDefinitionList[i];

                // Skipping known IDs keeps productList free of duplicates when a definition was
                // cached earlier or appears in two configurations.
                if (!productList.Contains(product.id))
                {
                    productList.Add(product.id);
                }

                // Cache entries are overwritten for every definition, so a later definition with
                // the same ID or store-specific ID wins.
                productConfigurationCache.Set(product.id, product.type);
                productStoreSpecificCache.Set(product.storeSpecificId, product.id);
            }

            // IsReady becomes true even when no definitions were found.
            isInitialized = true;

            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // The current app receipt is cached right away so that a later session's constructor
            // can validate it before the store connects.
            if (PaymentHelper.IsApple())
            {
                appleAppReceipt = builder.Configure<IAppleConfiguration>().appReceipt;
                productReceiptCache.Set("appleAppReceipt", appleAppReceipt);
                paymentHelper.SetAppleAppReceipt(appleAppReceipt);
            }

            for (int i = 0; i < productDefinitionList.Count; ++i)
            {
                var pdef = productDefinitionList[i];
                var ids = new IDs();
                // One store-specific ID is registered for both Google Play and the Apple App
                // Store.
                ids.Add(pdef.storeSpecificId, new string[]{ GooglePlay.Name, AppleAppStore.Name });
                builder.AddProduct(pdef.id, pdef.type, ids);
            }
            // The result arrives asynchronously through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize (this, builder);

            storeInitializeStarted = true;
        }

        /// <summary>
        /// Only starts the purchase; the outcome comes back through ProcessPurchase or
        /// OnPurchaseFailed and then as communicator events.
        /// </summary>
        public void Purchase(string productId)
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't purchase product because purchasing isn't initialized.");
                return;
            }

            storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// Restore results are only broadcast as RestoreSuccessful or RestoreFailed events and do
        /// not reach OnPurchaseFinished subscribers.
        /// </summary>
        public void Restore()
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't restore purchases because purchasing isn't initialized.");
                return;
            }

            extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
                PaymentEvents evt = (result ? PaymentEvents.RestoreSuccessful : PaymentEvents.RestoreFailed);
                communicator.SendEvent(evt);
            });
        }

        public string[] GetProducts() { return productList.ToArray(); }

        /// <summary>
        /// Answers from the configuration cache, so it works before the store connects for any
        /// product defined in this or an earlier session.
        /// </summary>
        public ProductType GetProductType(string productID)
        {
            ProductType prodType = ProductType.NonConsumable;
            productConfigurationCache.Get(productID, out prodType);
            return prodType;
        }

        /// <summary>
        /// Metadata queries need the connected store and return an empty string when it is not
        /// ready or does not know the ID; only the price query logs the unknown-ID case.
        /// </summary>
        public string GetProductTitle(string productID)
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't get product title because purchasing isn't initialized.");
                return "";
            }

            Product p = storeController.products.WithID(productID);
            if (p == null)
            {
                return "";
            }
            return p.metadata.localizedTitle;
        }

        public string GetProductDescription(string productID)
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't get product desription because purchasing isn't initialized.");
                return "";
            }

            Product p = storeController.products.WithID(productID);
            if (p == null)
            {
                return "";
            }
            return p.metadata.localizedDescription;
        }

        public string GetProductPrice(string productID)
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't get product price because purchasing isn't initialized.");
                return String.Empty;
            }

            Product p = storeController.products.WithID(productID);
            if (p == null)
            {
                Debug.LogError("Can't get a product with the ID: " + productID);
                return String.Empty;
            }

            return p.metadata.localizedPriceString;
        }

        /// <summary>
        /// Returns false both when the store is not ready and when the product is unknown or not
        /// available.
        /// </summary>
        public bool IsProductAvailableForPurchase(string productID)
        {
            if (IsError || !StoreReady)
            {
                Debug.LogError("Can't get product availability status because purchasing isn't initialized.");
                return false;
            }

            Product p = storeController.products.WithID(productID);
            if (p == null)
            {
                return false;
            }

            return p.availableToPurchase;
        }

        /// <summary>
        /// Reads only the validated status map, so it reflects what the validator has returned
        /// since startup and works without the store.
        /// </summary>
        public bool IsProductPurchased(string productID)
        {
            ProductValidationStatus checkStatus = ProductValidationStatus.Unknown;
            productStatus.TryGetValue(productID, out checkStatus);

            bool ret = false;

            if (checkStatus == ProductValidationStatus.Purchased ||
                checkStatus == ProductValidationStatus.SubscriptionActive)
            {
                ret = true;
            }
            else if (Application.isEditor && checkStatus == ProductValidationStatus.Unknown)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Prefers the live receipt from the store controller and falls back to the cache when the
        /// store has not connected or the product has no receipt. On Apple platforms the fallback
        /// is the app receipt, which is shared by all products.
        /// </summary>
        public string GetProductReceipt(string productID)
        {
            string receipt = null;
            bool shouldUseCache = false;

            if(storeController != null)
            {
                var product = storeController.products.WithID(productID);
                if(product != null && product.hasReceipt)
                {
                    receipt = product.receipt;
                }
                else
                {
                    shouldUseCache = true;
                }
            }
            else
            {
                shouldUseCache = true;
            }

            if(shouldUseCache)
            {
                if (PaymentHelper.IsApple())
                {
                    productReceiptCache.Get("appleAppReceipt", out receipt);
                }
                else
                {
                    productReceiptCache.Get(productID, out receipt);
                }
            }

            return receipt;
        }

        /// <summary>
        /// Returns null until the store controller exists, or when the controller does not know the
        /// product.
        /// </summary>
        public string GetProductTransactionID(string productID)
        {
            string transactionID = null;
            if(storeController != null)
            {
                var product = storeController.products.WithID(productID);
                if(product != null)
                {
                    transactionID = product.transactionID;
                }
            }

            return transactionID;
        }

        /// <summary>
        /// Public path for confirming a purchase left pending, for example when the confirmation
        /// hook returned false or threw. Returns false without confirming while the store is not
        /// ready or after an init error.
        /// </summary>
        public bool ConfirmProductPurchase(Product product)
        {
            if (IsError || !StoreReady)
            {
                return false;
            }
            else
            {
                Debug.LogFormat("Confirm product purchase: {0} {1}",
                                product.definition.id, product.transactionID);
                storeController.ConfirmPendingPurchase(product);
                return true;
            }
        }

        #region IStoreListener
        /// <summary>
        /// Stores the controller and refreshes all three caches from the store's product list. It
        /// then resubmits receipts and records that request's ID. InitializeSuccessful is sent here
        /// only when nothing was submitted, which happens on Apple platforms with an empty app
        /// receipt; otherwise the validation callback sends it.
        /// </summary>
        void IStoreListener.OnInitialized (IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            extensionProvider = extensions;

            var isApple = PaymentHelper.IsApple();
            if (isApple)
            {
                Profiler.BeginSample("Payment.CollectAppleReceipt");
                // A fresh builder is used only to read the current app receipt from the Apple
                // configuration.
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                appleAppReceipt = builder.Configure<IAppleConfiguration>().appReceipt;
                productReceiptCache.Set("appleAppReceipt", appleAppReceipt);
                paymentHelper.SetAppleAppReceipt(appleAppReceipt);
                Profiler.EndSample();
            }

            Profiler.BeginSample("Payment.CollectProductReceipts");
            var products = controller.products.all;
            foreach (Product product in products)
            {
                // Products without a receipt keep whatever receipt the cache already held.
                if(product.hasReceipt)
                {
                    productReceiptCache.Set(product.definition.id, product.receipt);
                }
                productConfigurationCache.Set(product.definition.id, product.definition.type);
                productStoreSpecificCache.Set(product.definition.storeSpecificId, product.definition.id);
            }
            Profiler.EndSample();

            Profiler.BeginSample("Payment.SubmitValidateReceipts");
            // This second validation uses receipts just refreshed from the store, and it is the
            // request that initialization waits for.
            if (isApple)
            {
                if(!String.IsNullOrEmpty(appleAppReceipt))
                {
                    receiptsRequestID = ValidateAppleAppReceipt();
                    initWaitingForReceipts = true;
                }
            }
            else
            {
                receiptsRequestID = ValidateProductReceipts();
                initWaitingForReceipts = true;
            }
            Profiler.EndSample();

            if(!initWaitingForReceipts)
            {
                isInitialized = true;
                storeIsInitialized = true;
                communicator.SendEvent(PaymentEvents.InitializeSuccessful);
            }
        }

        /// <summary>
        /// Handles validator results for purchases made in this session. Each store-specific ID
        /// that maps to a known product and type updates that product's receipt and status and
        /// sends PurchaseSuccessful. Each such product is then offered for confirmation to the
        /// store at most once.
        /// </summary>
        private void PurchaseReceiptValidateCallback(uint id, string receipt, string[] storeSpecificIDs)
        {
            var confirmPurchaseList = new List<string>();

            Profiler.BeginSample("Payment.ProcessValidatedPurchases");
            for (int i=0; i<storeSpecificIDs.Length; i++)
            {
                string productID = "";
                ProductType productType = ProductType.Consumable;

                // Both lookups must succeed; a store-specific ID missing from either cache is
                // skipped without any event.
                if(!productStoreSpecificCache.Get(storeSpecificIDs[i], out productID))
                {
                    continue;
                }

                if(!productConfigurationCache.Get(productID, out productType))
                {
                    continue;
                }

                productReceiptCache.Set(productID, receipt);

                if(productType == ProductType.Subscription)
                {
                    productStatus[productID] = ProductValidationStatus.SubscriptionActive;
                }
                else
                {
                    productStatus[productID] = ProductValidationStatus.Purchased;
                }
                Debug.LogFormat("{0} ({1}) product has status: {2}", productID, storeSpecificIDs[i], productStatus[productID]);

                // One product can be reached through several store-specific IDs; an event is sent
                // for each ID, but the list keeps a single confirmation per product.
                if (!confirmPurchaseList.Contains(productID)) confirmPurchaseList.Add(productID);
                communicator.SendEvent(PaymentEvents.PurchaseSuccessful, productID);
            }
            Profiler.EndSample();

            Profiler.BeginSample("Payment.ConfirmValidatedPurchases");
            for (int i=0; i<confirmPurchaseList.Count; ++i)
            {
                Product product = storeController.products.WithID(confirmPurchaseList[i]);
                // Products the store does not know, or that have no receipt, are not confirmed and
                // stay pending.
                if (product != null && product.hasReceipt)
                {
                    bool consume = true;

                    // A hook that returns false or throws leaves the purchase pending, to be
                    // finished later through ConfirmProductPurchase.
                    if (purchaseConfirmation != null)
                    {
                        try {
                            consume = purchaseConfirmation.ConfirmPurchase(this, product);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogFormat("Exception when confirming purchase: {0}", confirmPurchaseList[i]);
                            Debug.LogException(ex);

                            consume = false;
                        }
                    }

                    if (consume)
                    {
                        Debug.LogFormat("Confirm product purchase: {0} {1}",
                                                    product.definition.id, product.transactionID);
                        storeController.ConfirmPendingPurchase(product);
                    }
                }
            }
            Profiler.EndSample();
        }

        void IStoreListener.OnInitializeFailed (InitializationFailureReason error)
        {
            // The flag is permanent, so every store-gated method refuses from here on.
            isError = true;
            communicator.SendEvent(PaymentEvents.InitializeFailed, error.ToString());
        }
        /// <summary>
        /// Always returns Pending, so the store keeps the transaction open until
        /// ConfirmPendingPurchase is called after validation. A purchase without a receipt is
        /// reported as failed with "InvalidReceipt" and is still left pending.
        /// </summary>
        PurchaseProcessingResult IStoreListener.ProcessPurchase (PurchaseEventArgs e)
        {
            if(e.purchasedProduct.hasReceipt)
            {
                if(PaymentHelper.IsApple())
                {
                    // The app receipt is re-read and cached so the helper validates against the
                    // latest copy.
                    Profiler.BeginSample("Payment.CollectAppleReceipt");
                    ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                    appleAppReceipt = builder.Configure<IAppleConfiguration>().appReceipt;
                    productReceiptCache.Set("appleAppReceipt", appleAppReceipt);
                    paymentHelper.SetAppleAppReceipt(appleAppReceipt);
                    Profiler.EndSample();
                }
                paymentHelper.ValidatePurchasedProduct(e.purchasedProduct);
            }
            else
            {
                communicator.SendEvent(PaymentEvents.PurchaseFailed, e.purchasedProduct.definition.id, "InvalidReceipt");
            }

            return PurchaseProcessingResult.Pending;
        }
        void IStoreListener.OnPurchaseFailed (Product item, PurchaseFailureReason r)
        {
            // The failure reason is passed as its enum name in the error argument.
            communicator.SendEvent(PaymentEvents.PurchaseFailed, item.definition.id, r.ToString());
        }
        #endregion // IStoreListener

        #region Receipt
        /// <summary>
        /// Submits every cached receipt as one request and runs the queue. The callback maps the
        /// returned store-specific IDs to products and records status and receipt for each. Returns
        /// the request ID so that OnInitialized can recognise its own completion.
        /// </summary>
        private uint ValidateProductReceipts()
        {
            uint validationRequestID;

            var validateReceipts = new List<string>();
            productReceiptCache.ExecuteForAll((string id, string receipt) => {
                validateReceipts.Add(receipt);
            });

            Debug.LogFormat("submitting {0} receipts for validation.", validateReceipts.Count);

            validationRequestID = receiptValidator.AddValidationRequest(validateReceipts.ToArray(), (requestID, receipts, storeSpecificIDs) => {
                if(storeSpecificIDs != null)
                {
                    for (int i=0; i<storeSpecificIDs.Length; i++)
                    {
                        string productID = "";
                        ProductType productType = ProductType.Consumable;

                        if(!productStoreSpecificCache.Get(storeSpecificIDs[i], out productID))
                        {
                            continue;
                        }

                        if(!productConfigurationCache.Get(productID, out productType))
                        {
                            continue;
                        }

                        ProductValidationStatus status = ProductValidationStatus.Unknown;
                        if(productType == ProductType.Subscription)
                        {
                            status = ProductValidationStatus.SubscriptionActive;
                        }
                        else
                        {
                            status = ProductValidationStatus.Purchased;
                        }
                        productStatus[productID] = status;

                        Debug.LogFormat("{0} ({1}) product has status: {2}", productID, storeSpecificIDs[i], status);

                        // Takes the receipt at the same position as the store-specific ID, which
                        // relies on the validator returning both arrays in step.
                        productReceiptCache.Set(productID, receipts[i]);
                    }
                }

                // Only the request recorded by OnInitialized marks the store ready; the
                // constructor's request finds initWaitingForReceipts false or a different ID and
                // changes neither flag.
                if (initWaitingForReceipts && requestID == receiptsRequestID)
                {
                    isInitialized = true;
                    storeIsInitialized = true;
                    initWaitingForReceipts = false;
                    receiptsRequestID = 0;
                    communicator.SendEvent(PaymentEvents.InitializeSuccessful);
                }
            });

            receiptValidator.ExecuteValidationRequests();
            return validationRequestID;
        }

        /// <summary>
        /// Validates the single cached app receipt. Unlike the per-product path, its callback
        /// updates status only and leaves the receipt cache untouched. Returns 0 and starts nothing
        /// when no app receipt is cached.
        /// </summary>
        private uint ValidateAppleAppReceipt()
        {
            string appleAppReceipt = "";
            // The local reads the cached copy rather than the field; OnInitialized caches the
            // fresh receipt just before calling this, so the fresh one is sent.
            productReceiptCache.Get("appleAppReceipt", out appleAppReceipt);

            uint validationRequestID = 0;
            if (!String.IsNullOrEmpty(appleAppReceipt))
            {
                validationRequestID = receiptValidator.AddValidationRequest(appleAppReceipt, (requestID, receipt, storeSpecificIDs) => {
                    if(storeSpecificIDs != null)
                    {
                        for (int i=0; i<storeSpecificIDs.Length; i++)
                        {
                            string productID = "";
                            ProductType productType = ProductType.Consumable;

                            if(!productStoreSpecificCache.Get(storeSpecificIDs[i], out productID))
                            {
                                continue;
                            }

                            if(!productConfigurationCache.Get(productID, out productType))
                            {
                                continue;
                            }

                            ProductValidationStatus status = ProductValidationStatus.Unknown;
                            if(productType == ProductType.Subscription)
                            {
                                status = ProductValidationStatus.SubscriptionActive;
                            }
                            else
                            {
                                status = ProductValidationStatus.Purchased;
                            }
                            productStatus[productID] = status;
                            Debug.LogFormat("{0} ({1}) product has status: {2}", productID, storeSpecificIDs[i], status);
                        }
                    }

                    // Completes initialization the same way as the per-product path, under the
                    // same request-ID match.
                    if (initWaitingForReceipts && requestID == receiptsRequestID)
                    {
                        isInitialized = true;
                        storeIsInitialized = true;
                        initWaitingForReceipts = false;
                        receiptsRequestID = 0;
                        communicator.SendEvent(PaymentEvents.InitializeSuccessful);
                    }
                }, (string[])null);

                receiptValidator.ExecuteValidationRequests();
            }

            return validationRequestID;
        }
        #endregion // Receipt

        /// <summary>
        /// Writes out the three caches that the constructor loads on the next run.
        /// </summary>
        internal void SaveCache()
        {
            Profiler.BeginSample("Payment.SaveCache");
            productReceiptCache.Save();
            productStoreSpecificCache.Save();
            productConfigurationCache.Save();
            Profiler.EndSample();
        }
    }

}
