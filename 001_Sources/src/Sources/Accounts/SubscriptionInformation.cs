/*
 * Immutable pair of subscription type and expiry date, with a static Equals that treats two
 * records as equal when both fields match.
 */
namespace Accounts
{
    using System;

    using BackendAPI;

    [Serializable]
    public class SubscriptionInformation
    {
        private SubscriptionType type;

        private DateTime expireDate = DateTime.MinValue;

        public SubscriptionType Type { get { return type; } }

        public DateTime ExpireDate { get { return expireDate; } }

        public SubscriptionInformation(SubscriptionType type, DateTime expireDate)
        {
            this.type = type;
            this.expireDate = expireDate;
        }

        /// <summary>
        /// Returns true for the same reference or two nulls; DateTime.Equals compares ticks only,
        /// so dates that differ only in Kind count as equal.
        /// </summary>
        public static bool Equals(SubscriptionInformation a, SubscriptionInformation b)
        {
            // Check for same instance
            if (object.ReferenceEquals(a, b)) return true;

            // Check for nulls
            if (a == null || b == null) return false;

            // Check account subscription

            // Expiration date
            if (!DateTime.Equals(a.expireDate, b.expireDate)) return false;

            // Subscription type
            if (a.type != b.type) return false;

            return true;
        }
    }
}
