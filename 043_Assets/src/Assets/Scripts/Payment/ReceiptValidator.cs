/*
 * Runs receipt validation on one background thread, in the order the requests were queued. Callers
 * add requests, which get an ID and wait in a locked queue. The worker only sees them once
 * ExecuteValidationRequests releases the semaphore by the number added since its last call. For
 * each semaphore count the worker takes one request, asks IPaymentSecurity which store product IDs
 * in the receipt are valid, and hands the callback to PaymentHelper.ExecuteOnMainThread.
 * StopAndJoin ends the worker, and the next added request starts a new one.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Threading;

namespace Payment {

	/// <summary>
	/// Thread safe, sequential operation receipt validator.
	/// Doesn't really give any promises when the validation takes place, but guarantees that the validate request is called before allowing any more requests.
	/// </summary>
	internal class ReceiptValidator {

		/// <summary>
		/// Static, so IDs run on across all validator instances; as a uint it wraps from 4294967295
		/// back to 0.
		/// </summary>
		private static uint UniqueRequestCounter = 0u;

		// max amount of simultaneous validation requests
		// this aids in keeping the memory footprint cosnstant, so we shouldn't overflow memory if someone tries to request a ridiculous amount of validations.
		private const int MAX_VALIDATION_REQUESTS = 1024;

		/// <summary>
		/// Each subclass takes its ID from the shared counter when it is constructed, and Execute
		/// runs on the worker thread.
		/// </summary>
		private abstract class ValidateRequest {
			public uint RequestID {
				get {
					return this.requestID;
				}
			}

			protected uint requestID = 0u;

			protected ValidateRequest() { }

			public abstract void Execute(PaymentHelper paymentHelper, IPaymentSecurity paymentSecurity);
		}

		private class ReceiptValidateRequest : ValidateRequest {
			private ValidateReceiptCallback onFinishedCallback;

			public string Receipt {
				get {
					return this.receipt;
				}
			}

			private string receipt = null;
			private List<string> includeProducts = null;

			public ReceiptValidateRequest(string receipt, string[] includeProducts, ValidateReceiptCallback onFinished) {
				this.requestID = ReceiptValidator.UniqueRequestCounter++;

				// string.Copy throws on a null receipt, so a null receipt fails here on the
				// caller's thread rather than on the worker.
				this.receipt = string.Copy(receipt);

				this.onFinishedCallback = onFinished;

				// A null filter lets every valid product through, while an empty array lets none
				// through; the values are copied so later changes to the caller's array have no
				// effect.
				if (includeProducts != null) {
					this.includeProducts = new List<string>();
					this.includeProducts.AddRange(includeProducts);
				}
			}

			/// <summary>
			/// With no IPaymentSecurity the callback still fires, with an empty product list.
			/// </summary>
			public override void Execute(PaymentHelper paymentHelper, IPaymentSecurity paymentSecurity) {
				string[] validProducts = null;
				if (paymentSecurity != null) {
					paymentSecurity.ValidateProductsInReceipt(this.receipt, out validProducts);
				}
				if (validProducts == null) {
					validProducts = new string[0];
				}


				if (this.onFinishedCallback != null) {
					List<string> validProductsList = new List<string>();
					// The result keeps validator order and drops IDs missing from the filter:
					// valid {a, b, c} with filter {b, x} gives {b}.
					if (this.includeProducts != null) {
						for (int i = 0; i < validProducts.Length; ++i) {
							if (this.includeProducts.Contains(validProducts[i])) {
								validProductsList.Add(validProducts[i]);
							}
						}
					} else {
						validProductsList.AddRange(validProducts);
					}

					paymentHelper.ExecuteOnMainThread(() => {
						this.onFinishedCallback(this.requestID, this.receipt, validProductsList.ToArray());
					});
				}
			}
		}

		private class ReceiptsValidateRequest : ValidateRequest {
			private ValidateReceiptsCallback onFinishedCallback;

			private string[] receipts = null;

			public ReceiptsValidateRequest(string[] receipts, ValidateReceiptsCallback onFinished) {
				this.requestID = ReceiptValidator.UniqueRequestCounter++;

				// The array is kept by reference, so changes the caller makes before the request
				// runs are seen.
				this.receipts = receipts;

				this.onFinishedCallback = onFinished;
			}

			/// <summary>
			/// Receipts with no valid products are left out and products are concatenated with
			/// duplicates kept: r1 gives {a}, r2 gives {}, r3 gives {a, b}, so the callback gets
			/// receipts {r1, r3} and products {a, a, b}.
			/// </summary>
			public override void Execute(PaymentHelper paymentHelper, IPaymentSecurity paymentSecurity) {
				List<string> validProductsInReceipts = new List<string>();
				List<string> validReceipts = new List<string>();
				if (paymentSecurity != null && this.receipts != null) {
					for (int i = 0; i < this.receipts.Length; i++) {
						string[] validProducts;
						paymentSecurity.ValidateProductsInReceipt(receipts[i], out validProducts);
						if (validProducts != null && validProducts.Length > 0) {
							validProductsInReceipts.AddRange(validProducts);
							validReceipts.Add(receipts[i]);
						}
					}
				}

				if (this.onFinishedCallback != null) {
					paymentHelper.ExecuteOnMainThread(() => {
						this.onFinishedCallback(this.requestID, validReceipts.ToArray(), validProductsInReceipts.ToArray());
					});
				}
			}
		}

		public delegate void ValidateCallback(uint id, string receipt, string[] products, string[] storeSpecificProducts, ProductValidationStatus[] result);
		public delegate void ValidateReceiptCallback(uint id, string receipt, string[] validStoreSpecificProductsInReceipt);
		public delegate void ValidateReceiptsCallback(uint id, string[] receipts, string[] validStoreSpecificProductsInReceipts);

		private Thread validatorThread = null;

		// used to stop the validator thread...
		private Semaphore stopThreadSemaphore = new Semaphore(0, 1);

		// ... while this is used to trigger the receipt validation.
		private Semaphore validateReceiptSemaphore = new Semaphore(0, MAX_VALIDATION_REQUESTS);

		/// <summary>
		/// Requests queued but not yet announced to the worker; they stay idle until
		/// ExecuteValidationRequests.
		/// </summary>
		private int submittedCount = 0;

		private Queue<ValidateRequest> validationQueue = new Queue<ValidateRequest>(MAX_VALIDATION_REQUESTS);

		private PaymentHelper paymentHelper = null;
		private IPaymentSecurity paymentSecurity = null;

		public ReceiptValidator(PaymentHelper paymentHelper, IPaymentSecurity paymentSecurity) {
			this.paymentHelper = paymentHelper;
			this.paymentSecurity = paymentSecurity;
		}

		private void InitThread() {
			if (this.validatorThread != null) return;
			ThreadStart threadProc = new ThreadStart(this.ValidatorThreadProc);
			this.validatorThread = new Thread(threadProc);
			this.validatorThread.Name = "ReceiptValidator";
			this.validatorThread.Priority = System.Threading.ThreadPriority.BelowNormal;
			this.validatorThread.Start();
		}

		private void ValidatorThreadProc() {
			while (true) {
				try {
					// The 50 ms wait lets the stop semaphore be checked about that often when
					// idle, or after each finished request; requests still queued at stop are left
					// unprocessed.
					if (this.validateReceiptSemaphore.WaitOne(50)) {
						this.DoValidationRequest();
					}
					if (this.stopThreadSemaphore.WaitOne(0)) return;
				} catch (ThreadAbortException e) {
					// ask nicely to die, don't log
					return;
				} catch (System.Exception e) {
					// A throwing request is logged and dropped, its callback never fires, and the
					// loop goes on with the next one.
					Debug.LogException(e);
				}
			}
		}

		/// <summary>
		/// Called only after a semaphore count is taken, and each count matches one enqueued
		/// request, so the queue is not empty here.
		/// </summary>
		private void DoValidationRequest() {
			ValidateRequest request;
			lock (this.validationQueue) {
				request = this.validationQueue.Dequeue();
			}

			request.Execute(this.paymentHelper, this.paymentSecurity);
		}

		public void StopAndJoin() {
			if (this.validatorThread == null) return;

			try {
				// A second call before the worker takes the first signal overflows the semaphore
				// and only logs.
				this.stopThreadSemaphore.Release();
			} catch (SemaphoreFullException e) {
				Debug.LogError("Can't stop thread, it has already been stopped.");
			}

			// Blocks the caller until the worker sees the stop signal, which can take up to one
			// request plus 50 ms.
			this.validatorThread.Join();

			this.validatorThread = null;
		}

		/// <summary>
		/// Starts the worker if it is not running; when the queue already holds 1024 requests the
		/// request is dropped, an error is logged and 0 is returned.
		/// </summary>
		public uint AddValidationRequest(string[] receipts, ValidateReceiptsCallback callback) {
			if (this.validatorThread == null) InitThread();
			uint result = 0u;
			if (this.validationQueue.Count < ReceiptValidator.MAX_VALIDATION_REQUESTS) {
				ReceiptsValidateRequest request = new ReceiptsValidateRequest(receipts, callback);
				result = request.RequestID;

				lock (this.validationQueue) {
					this.validationQueue.Enqueue(request);
				}

				this.submittedCount += 1;
			} else {
				Debug.LogErrorFormat("Can't validate receipt, too many simultaneous validation requests! Limit: {0}", ReceiptValidator.MAX_VALIDATION_REQUESTS);
			}
			return result;
		}

		/// <summary>
		/// Same flow for a single receipt, with an optional product filter.
		/// </summary>
		public uint AddValidationRequest(string receipt, ValidateReceiptCallback callback, string[] includeProducts = null) {
			if (this.validatorThread == null) InitThread();
			uint result = 0u;
			if (this.validationQueue.Count < ReceiptValidator.MAX_VALIDATION_REQUESTS) {
				ReceiptValidateRequest request = new ReceiptValidateRequest(receipt, includeProducts, callback);
				result = request.RequestID;

				lock (this.validationQueue) {
					this.validationQueue.Enqueue(request);
				}

				this.submittedCount += 1;
			} else {
				Debug.LogErrorFormat("Can't validate receipt, too many simultaneous validation requests! Limit: {0}", ReceiptValidator.MAX_VALIDATION_REQUESTS);
			}
			return result;
		}

		public void ExecuteValidationRequests() {
			if (this.submittedCount > 0) {
				// The semaphore grows by exactly the number queued since the last call, so the
				// worker wakes once for each of them.
				this.validateReceiptSemaphore.Release(this.submittedCount);
				this.submittedCount = 0;
			}
		}
	}
}
