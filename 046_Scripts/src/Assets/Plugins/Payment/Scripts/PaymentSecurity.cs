/*
 * Checks store purchase receipts against a CrossPlatformValidator built once in the constructor
 * from a bundle identifier and optional Google Play and Apple key data, then turns the parsed
 * receipts into per-product statuses. Each public method runs the same path: reject a null or
 * empty receipt, wrap raw Apple payloads with PrepareReceipt, parse through ValidateReceipt, and
 * match receipts to product IDs. On Apple platforms ValidateReceipt keeps a one-entry cache keyed
 * by a SHA1 hex digest of the prepared receipt, so repeated calls with the same receipt skip
 * re-validation. The cache fields and the static SHA1 instance are shared state, so calls must not
 * overlap.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.Purchasing.Security;


namespace Payment.Security
{
	public class PaymentSecurity : IPaymentSecurity
	{
		// source: http://stackoverflow.com/questions/623104/byte-to-hex-string/624379#624379
		static private SHA1Managed sha1 = new SHA1Managed();
		/// <summary>
		/// Lookup table indexed by a 4-bit value from 0 to 15, used by BytesToHex to emit lowercase
		/// hex digits.
		/// </summary>
		const string HexChars = "0123456789abcdef";

		private byte[] googlePlayData = null;
		private byte[] appleData = null;
		private string bundleIdentifier = null;

		private byte[] GooglePlayKey { get { return googlePlayData; } }
		private byte[] AppleKey { get { return appleData; } }
		private CrossPlatformValidator validator = null;

		// optimization to avoid receipt validation more than once per product
		private string cachedReceiptHash = null;
		/// <summary>
		/// Paired with cachedReceiptHash: both are written together only after a successful
		/// Validate, so a throwing validation leaves the previous pair intact. Callers get this
		/// same array instance back on a cache hit.
		/// </summary>
		private IPurchaseReceipt[] cachedReceipts = null;

		/// <summary>
		/// Only bundleIdentifier is null-checked; the key arrays go to the validator as given. A
		/// null identifier throws before any field is set.
		/// </summary>
		public PaymentSecurity(string bundleIdentifier, byte[] googlePlayPublicKey, byte[] appleRootCert)
		{
			if (bundleIdentifier == null)
				throw new ArgumentNullException("bundleIdentifier");

			// assign all variables needed
			this.bundleIdentifier = bundleIdentifier;
			this.googlePlayData = googlePlayPublicKey;
			this.appleData = appleRootCert;

			this.validator = new CrossPlatformValidator(GooglePlayKey, AppleKey, bundleIdentifier);
		}

		/// <summary>
		/// Callers check for null or empty first, because receipt[0] would throw on an empty
		/// string. On Apple platforms a receipt that does not start with '{' is treated as a raw
		/// payload X and becomes {"Store":"AppleAppStore","Payload":"X"}. Receipts already in JSON
		/// form, and all receipts on other platforms, pass through unchanged.
		/// </summary>
		private String PrepareReceipt(string receipt)
		{
			// apple requires a specific format in iOS 7.0+ devices
			if (Application.platform == RuntimePlatform.IPhonePlayer
				|| Application.platform == RuntimePlatform.OSXPlayer
				|| Application.platform == RuntimePlatform.tvOS)
			{
				if (receipt[0] != '{')
				{
					receipt = string.Format("{{\"Store\":\"AppleAppStore\",\"Payload\":\"{0}\"}}", receipt);
				}
			}
			return receipt;
		}

		/// <summary>
		/// On non-Apple platforms every call validates afresh. On Apple platforms the hash is
		/// computed before validation, compared with the last stored hash, and the stored receipts
		/// are returned when they are equal.
		/// </summary>
		private IPurchaseReceipt[] ValidateReceipt(string receipt)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.tvOS) {
				string newHash = GenerateHash(receipt);
				if (cachedReceiptHash != null) {
					if (string.Equals(cachedReceiptHash, newHash)) {
						return cachedReceipts;
					}
				}
				IPurchaseReceipt[] validatedReceipts = validator.Validate(receipt);
				cachedReceiptHash = newHash;
				cachedReceipts = validatedReceipts;
				return validatedReceipts;
			} else {
				return validator.Validate(receipt);
			}
		}

		/// <summary>
		/// Returns NoReceipt for an empty receipt or any exception, and NotValidated when no parsed
		/// receipt carries productID. Otherwise the base status depends on productType: Ok for
		/// Subscription, AlreadyOwned for every other type. Store-specific checks can then
		/// overwrite it.
		/// </summary>
		public ProductValidationStatus ValidateProductReceipt(string productID, UnityEngine.Purchasing.ProductType productType, string receipt)
		{

			if (string.IsNullOrEmpty(receipt))
				return ProductValidationStatus.NoReceipt;

			ProductValidationStatus status = ProductValidationStatus.NotValidated;

			receipt = PrepareReceipt(receipt);

			try
			{
				IPurchaseReceipt[] validatedReceipts = ValidateReceipt(receipt);
				for (var i = 0; i < validatedReceipts.Length; i++)
				{
					// Several receipts may share a product ID. The loop stops at the first match
					// left at Ok or AlreadyOwned. A match downgraded to a failure status keeps the
					// loop going, so a later matching receipt overwrites it.
					if (string.Compare(validatedReceipts[i].productID, productID) == 0)
					{
						// elevate status to Ok for subscriptions
						if (productType == UnityEngine.Purchasing.ProductType.Subscription)
						{
							status = ProductValidationStatus.Ok;
						}
						else
						{
							status = ProductValidationStatus.AlreadyOwned;
						}

						// Determine if google play receipt was cancelled or refunded
						GooglePlayReceipt googleReceipt = validatedReceipts[i] as GooglePlayReceipt;
						if (googleReceipt != null)
						{
							if (googleReceipt.purchaseState == GooglePurchaseState.Cancelled
								|| googleReceipt.purchaseState == GooglePurchaseState.Refunded)
							{
								status = ProductValidationStatus.CanceledOrExpired;
							}
						}

						// Determine if apple store receipt is subscription and if it's still valid
						AppleInAppPurchaseReceipt appleReceipt = validatedReceipts[i] as AppleInAppPurchaseReceipt;
						if (appleReceipt != null)
						{
							if (productType == UnityEngine.Purchasing.ProductType.Subscription)
							{
								DateTime expirationDate = appleReceipt.subscriptionExpirationDate;
								if (DateTime.Compare(expirationDate.ToLocalTime(), DateTime.Now) < 0)
								{
									Debug.LogFormat("subscription with transaction id {0} expired at: {1}", appleReceipt.transactionID, expirationDate.ToLocalTime());
									status = ProductValidationStatus.SubscriptionExpired;
								}
							}

							// The cancellation check runs after the expiration check and wins when
							// both apply. It also runs for non-subscription Apple purchases, so a
							// past cancellation gives CanceledOrExpired whatever the type.
							DateTime cancellationDate = appleReceipt.cancellationDate;
							if (cancellationDate != System.DateTime.MinValue) // this is the value given by the Unity API - so, let's stick with it
							{
								if (DateTime.Compare(cancellationDate.ToLocalTime(), DateTime.Now) < 0)
								{
									Debug.LogFormat("subscription with transaction id {0} was canceled at: {1}", appleReceipt.transactionID, cancellationDate.ToLocalTime());
									status = ProductValidationStatus.CanceledOrExpired;
								}
							}
						}

						if (status == ProductValidationStatus.Ok || status == ProductValidationStatus.AlreadyOwned)
						{
							Debug.LogFormat("purchase with transaction id {0} has status {1}", validatedReceipts[i].transactionID, status);
							break; // assume validation result already known
						}
					}
				}
			}
			catch (FormatException)
			{
				status = ProductValidationStatus.NoReceipt;
			}
			catch (IAPSecurityException)
			{
				status = ProductValidationStatus.NoReceipt;
			}
            catch (Exception e)
            {
				Debug.LogErrorFormat("exception when validating {0} receipt: {1}", productID, receipt);
				Debug.LogException(e);
				status = ProductValidationStatus.NoReceipt;
            }
			return status;
		}

		/// <summary>
		/// Fills result in place. result starts at NotValidated for every slot and is indexed in
		/// parallel with storeSpecificProductIDs and productTypes, so productTypes must be at least
		/// as long as the ID array. Only the first index whose ID matches a receipt is written,
		/// because of the break after the assignment.
		/// </summary>
		public void ValidateProductsInReceipt(string[] storeSpecificProductIDs, UnityEngine.Purchasing.ProductType[] productTypes, string receipt, ProductValidationStatus[] result)
		{
			for (var i = 0; i < result.Length; ++i)
				result[i] = ProductValidationStatus.NotValidated;

			if (string.IsNullOrEmpty(receipt)) {
				return;
			}

			List<String> hasInvalidReceiptOnce = new List<String> ();
			receipt = PrepareReceipt(receipt);
			try
			{
				IPurchaseReceipt[] validatedReceipts = ValidateReceipt(receipt);
				for (var j = 0; j < validatedReceipts.Length; j++)
				{
					// The list collects product IDs that already reached Ok or AlreadyOwned, so
					// later receipts for the same product cannot overwrite a good status. A
					// product whose receipt failed stays open, and a later receipt can still set
					// it.
					if (hasInvalidReceiptOnce.Contains(validatedReceipts[j].productID)) {
						continue;
					}
					for (var i = 0; i < storeSpecificProductIDs.Length; ++i)
					{
						string productID = storeSpecificProductIDs[i];
						UnityEngine.Purchasing.ProductType productType = productTypes[i];

						if (string.Compare(validatedReceipts[j].productID, productID) == 0)
						{
							// default status
							ProductValidationStatus status = ProductValidationStatus.NoReceipt;

							// elevate status to Ok for subscriptions
							if (productType == UnityEngine.Purchasing.ProductType.Subscription)
							{
								status = ProductValidationStatus.Ok;
							}
							else
							{
								status = ProductValidationStatus.AlreadyOwned;
							}

							// Determine if google play receipt was cancelled or refunded
							GooglePlayReceipt googleReceipt = validatedReceipts[j] as GooglePlayReceipt;
							if (googleReceipt != null)
							{
								if (googleReceipt.purchaseState == GooglePurchaseState.Cancelled
									|| googleReceipt.purchaseState == GooglePurchaseState.Refunded)
								{
									status = ProductValidationStatus.CanceledOrExpired;
								}
							}

							// Determine if apple store receipt is subscription and if it's still valid
							AppleInAppPurchaseReceipt appleReceipt = validatedReceipts[j] as AppleInAppPurchaseReceipt;
							if (appleReceipt != null)
							{
								if (productType == UnityEngine.Purchasing.ProductType.Subscription)
								{
									DateTime expirationDate = appleReceipt.subscriptionExpirationDate;
									if (DateTime.Compare(expirationDate.ToLocalTime(), DateTime.Now) < 0)
									{
										Debug.LogFormat("subscription with transaction id {0} expired at: {1}", appleReceipt.transactionID, expirationDate.ToLocalTime());
										status = ProductValidationStatus.SubscriptionExpired;
									}
								}

								DateTime cancellationDate = appleReceipt.cancellationDate;
								if (cancellationDate != System.DateTime.MinValue) // this is the value given by the Unity API - so, let's stick with it
								{
									if (DateTime.Compare(cancellationDate.ToLocalTime(), DateTime.Now) < 0)
									{
										Debug.LogFormat("subscription with transaction id {0} was canceled at: {1}", appleReceipt.transactionID, cancellationDate.ToLocalTime());
										status = ProductValidationStatus.CanceledOrExpired;
									}
								}
							}
							// The slot takes this receipt's final status. For example, with two
							// receipts for one subscription where the first has expired, result[i]
							// is SubscriptionExpired after the first and Ok after the second, and
							// the ID is then locked.
							result[i] = status;
							if (status == ProductValidationStatus.Ok || status == ProductValidationStatus.AlreadyOwned)
							{
								hasInvalidReceiptOnce.Add(productID);
								Debug.LogFormat("purchase with transaction id {0} has status {1}", validatedReceipts[j].transactionID, status);
							}
							break; // assume validation result already known
						}
					}
				}
			}
			catch (FormatException e)
			{
				// Format and security failures reset every slot to NoReceipt. The general catch
				// below only logs and leaves result as it was filled up to the point of failure.
				for (var i = 0; i < result.Length; i++)
					result[i] = ProductValidationStatus.NoReceipt;
				Debug.LogErrorFormat("exception when validating {0} products, receipt: {1}", storeSpecificProductIDs.Length, receipt);
				Debug.LogException(e);
			}
			catch (IAPSecurityException e)
			{
				for (var i = 0; i < result.Length; i++)
					result[i] = ProductValidationStatus.NoReceipt;
				//because it needs the investigate the cause (e.g hackers) we drew the attention of the dev by pasting the exception instead of the stacktrace at the console
				Debug.LogException(e);
			}
            catch (Exception e)
            {
				Debug.LogErrorFormat("exception when validating {0} products, receipt: {1}", storeSpecificProductIDs.Length, receipt);
				Debug.LogException(e);
            }
        }

		/// <summary>
		/// Collects distinct product IDs with a currently valid purchase. A Google receipt counts
		/// only in the Purchased state. An Apple receipt counts unless its expiration date or
		/// cancellation date is set (not MinValue) and lies in the past. A receipt of any other
		/// type never counts.
		/// </summary>
		public void ValidateProductsInReceipt(string receipt, out string[] validPurchasesStoreID)
		{
			List<String> result = new List<string>();

			if (string.IsNullOrEmpty(receipt))
			{
				validPurchasesStoreID = result.ToArray();
				return;
			}

			String prepareReceipt = PrepareReceipt(receipt);
			try
			{
				IPurchaseReceipt[] validatedReceipts = ValidateReceipt(prepareReceipt);
				for (int index  = 0; index < validatedReceipts.Length; index ++)
				{
					var validatedReceipt = validatedReceipts[index];
					// This only skips IDs already accepted. A product whose first receipt was
					// rejected can still be added by a later receipt.
					if (result.Contains(validatedReceipt.productID))
						continue;
					bool isValidPurchase = false;
					GooglePlayReceipt googleReceipt = validatedReceipt as GooglePlayReceipt;
					if (googleReceipt != null)
					{
						GooglePurchaseState googlePurchaseState = googleReceipt.purchaseState;
						isValidPurchase = googlePurchaseState == GooglePurchaseState.Purchased;
					}

					AppleInAppPurchaseReceipt appleReceipt = validatedReceipt as AppleInAppPurchaseReceipt;
					if (appleReceipt != null)
					{
						DateTime expirationDate = appleReceipt.subscriptionExpirationDate;
						if (expirationDate != DateTime.MinValue && DateTime.Compare(expirationDate.ToLocalTime(), DateTime.Now) < 0)
							continue;
						DateTime cancellationDate = appleReceipt.cancellationDate;
						if (cancellationDate != System.DateTime.MinValue && DateTime.Compare(cancellationDate.ToLocalTime(), DateTime.Now) < 0)
							continue;
						isValidPurchase = true;
					}
					if (isValidPurchase)
						result.Add(validatedReceipt.productID);
				}
			}
			catch (FormatException e)
			{
				// Every failure empties the list, so the out array is empty rather than partial,
				// just as for an empty receipt.
				result.Clear();
				Debug.LogException(e);
			}
			catch (IAPSecurityException e)
			{
				result.Clear();
				Debug.LogException(e);
			}
			catch (Exception e)
			{
				result.Clear();
				Debug.LogErrorFormat("exception when validating receipt: {0}", receipt);
				Debug.LogException(e);
			}
			validPurchasesStoreID = result.ToArray();
		}

		// SHA1 handy method to rapidly compare two receipts
		static private string GenerateHash(string receipt)
		{
			// The hash covers the prepared receipt, so a raw Apple payload and its wrapped JSON
			// form hash the same once PrepareReceipt has run.
			byte[] receiptBytes = UTF8Encoding.UTF8.GetBytes(receipt);

			// NOTE: not thread safe
			byte[] hashBytes = sha1.ComputeHash(receiptBytes, 0, receiptBytes.Length);

			return BytesToHex(hashBytes);
		}

		// Taken from:
		// http://stackoverflow.com/questions/623104/byte-to-hex-string/624379#624379
		static private string BytesToHex(byte[] bytes)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes");

			// Each byte yields two characters, so a 20-byte SHA1 digest gives a 40-character
			// string.
			char[] chars = new char[bytes.Length * 2];
			int i = 0;
			int j = 0;
			while (i<bytes.Length)
			{
				// The high nibble is written first. For example, byte 0xA7 gives 0xA7 >> 4 = 10,
				// which is 'a', then 0xA7 & 0x0F = 7, which is '7', producing "a7".
				byte @byte = bytes[i++];
				chars[j++] = HexChars[@byte >> 4];
				chars[j++] = HexChars[@byte & 0x0F];
			}

			return new string(chars);
		}
    }
}
