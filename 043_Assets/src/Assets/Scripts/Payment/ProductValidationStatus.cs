/*
 * Reports validation results; the last five names reuse earlier values, so they cannot be
 * distinguished from them.
 */
namespace Payment {
	public enum ProductValidationStatus {
		Unknown = 0,
		Invalid = 1,
		Purchased = 2,
		Cancelled = 3,
		SubscriptionActive = 4,
		SubscriptionExpired = 5,
		NoReceipt = Invalid,
		NotValidated = Unknown,
		Ok = SubscriptionActive,
		AlreadyOwned = Purchased,
		CanceledOrExpired = Cancelled
	}
}
