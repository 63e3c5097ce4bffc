/*
 * A hidden MonoBehaviour that lasts across scene loads and runs queued work and receipt validation
 * on Unity's main thread. Other threads post actions through ExecuteOnMainThread. Purchased
 * products gathered by ValidatePurchasedProduct become validation requests once per frame in
 * Update: on Apple platforms one request uses the shared app receipt, and elsewhere each product
 * sends its own receipt. Update then runs the requests and clears the list. The validator must be
 * set before any product is queued, because Update calls it with no null check. The payment cache
 * is saved when the app loses focus, pauses or quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

namespace Payment
{

    class PaymentHelper : MonoBehaviour
    {
        /// <summary>
        /// Pending products are added without duplicates and drained on the next frame. Unlike
        /// executeQueue, this list is used without a lock.
        /// </summary>
        private List<Product> validateProductQueue = new List<Product>();
        /// <summary>
        /// Actions may come from any thread, so every Enqueue and Dequeue locks the queue itself.
        /// </summary>
        private Queue<Action> executeQueue = new Queue<Action>();

        private Payment payment = null;
        private ReceiptValidator receiptValidator = null;
        private ReceiptValidator.ValidateReceiptCallback validateCallback = null;
        private string appleAppReceipt = "";

        public void SetPayment(Payment payment)
        {
            this.payment = payment;
        }

        public void SetReceiptValidator(ReceiptValidator receiptValidator)
        {
            this.receiptValidator = receiptValidator;
        }

        public void SetValidateCallback(ReceiptValidator.ValidateReceiptCallback callback)
        {
            this.validateCallback = callback;
        }

        public void SetAppleAppReceipt(string receipt)
        {
            this.appleAppReceipt = receipt;
        }

        public void ExecuteOnMainThread(Action action)
        {
            lock (executeQueue)
            {
                executeQueue.Enqueue(action);
            }
        }

        public void ValidatePurchasedProduct(Product purchasedProduct)
        {
            if (!validateProductQueue.Contains(purchasedProduct))
                validateProductQueue.Add(purchasedProduct);
        }

        public static bool IsApple()
        {
            return (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.OSXPlayer ||
                    Application.platform == RuntimePlatform.tvOS);
        }

        void Update()
        {
            // Count is read outside the lock, but it is checked again before each dequeue, so
            // actions posted while this loop runs also execute this frame.
            while (executeQueue.Count > 0)
            {
                Action action;
                lock (executeQueue)
                {
                    action = executeQueue.Dequeue();
                }
                action();
            }

            // Example: with three queued products on iOS, one request carries three store-specific
            // ids; on Android the same three products give three separate requests.
            if (validateProductQueue.Count > 0)
            {
                if (IsApple())
                {
                    ValidateProductsOneReceipt(validateCallback);
                }
                else
                {
                    ValidateProductsSeparateReceipts(validateCallback);
                }
                receiptValidator.ExecuteValidationRequests();
                validateProductQueue.Clear();
            }
        }

        private void ValidateProductsOneReceipt(ReceiptValidator.ValidateReceiptCallback validateCallback)
        {
            string receipt = string.Copy(appleAppReceipt);
            var storeSpecificIDs = new List<string>(validateProductQueue.Count);
            for (int i = 0; i < validateProductQueue.Count; i++) {
                var p = validateProductQueue[i];
                storeSpecificIDs.Add(p.definition.storeSpecificId);
            }

            // With no app receipt nothing is submitted, yet Update still clears the list, so those
            // products are not retried.
            if (!string.IsNullOrEmpty(receipt)) {
                Debug.LogFormat ("submitting {0} products/transactions for validation", validateProductQueue.Count);
                receiptValidator.AddValidationRequest (receipt, validateCallback, storeSpecificIDs.ToArray());
            } else {
                Debug.LogFormat ("couldn't validate {0} products/transactions, no receipt available", validateProductQueue.Count);
            }
        }

        private void ValidateProductsSeparateReceipts(ReceiptValidator.ValidateReceiptCallback validateCallback)
        {
            Debug.LogFormat("submitting {0} products for validation", validateProductQueue.Count);

            for (int i = 0; i < validateProductQueue.Count; ++i)
            {
                // Each product sends its own receipt, and the id filter is null.
                receiptValidator.AddValidationRequest(validateProductQueue[i].receipt, validateCallback, (string[])null);
            }
        }

        void OnApplicationQuit()
        {
            // The validator is stopped and joined before the cache is saved.
            if (receiptValidator != null)
                receiptValidator.StopAndJoin();
            if (payment != null)
                payment.SaveCache();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Saving when focus is lost or the app pauses writes the cache whenever the app goes
            // to the background, not only on quit.
            if (!hasFocus) // going away
            {
                if (payment != null)
                {
                    payment.SaveCache();
                }
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus) // pausing
            {
                if (payment != null)
                {
                    payment.SaveCache();
                }
            }
        }

        #region factoryFunction
        public static PaymentHelper Create()
        {
            // DontDestroyOnLoad keeps the object across scene loads. HideAndDontSave hides it from
            // the hierarchy and keeps it out of saved scenes.
            GameObject go = new GameObject("__Payment_Helper");
            DontDestroyOnLoad(go);
            go.hideFlags = HideFlags.HideAndDontSave;

            var script = go.AddComponent<PaymentHelper>();

            return script;
        }
        #endregion // factoryFunction
    }

}
