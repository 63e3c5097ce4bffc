/*
 * Names the outcomes of store initialization, purchase and restore.
 */
namespace Payment {
	public enum PaymentEvents {
		Unknown = 0,
		InitializeSuccessful = 1,
		InitializeFailed = 2,
		PurchaseSuccessful = 3,
		PurchaseFailed = 4,
		RestoreSuccessful = 5,
		RestoreFailed = 6,
	}
}
