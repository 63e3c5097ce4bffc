/*
 * Byte-backed enums for payment stores, operating systems and subscription tiers.
 */
namespace BackendAPI
{
    public enum PaymentServiceType : byte
    {
        /// <summary>
        /// There is no zero member, so the default value names no store.
        /// </summary>
        AppleAppStore = 1,
        GooglePlay = 2,
    }
    public enum OsType : byte
    {
        iOS = 1,
        Android = 2,
    }
    public enum SubscriptionType : byte
    {
        None = 0,
        Standard = 1,
        VIP = 2, 
    }
}
