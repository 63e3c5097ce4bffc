/*
 * Lets a backend accept or reject a purchased store product.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Payment {
	public interface IPurchaseConfirmation {
		bool ConfirmPurchase(Payment payment, UnityEngine.Purchasing.Product purchasedProduct);
	}
}
