/*
 * Declares the receipt checks a store backend supplies: it validates single products or lists
 * products and reports the store product IDs found valid in a receipt.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Payment {
	public interface IPaymentSecurity {
		ProductValidationStatus ValidateProductReceipt(string productID, ProductType productType, string receipt);
		void ValidateProductsInReceipt(string[] storeSpecificProductIDs, ProductType[] productTypes, string receipt, ProductValidationStatus[] result);
		void ValidateProductsInReceipt(string receipt, out string[] validPurchasesStoreID);
	}
}
