/*
 * Holds the purchased course IDs with their end dates; Update rebuilds the set wholesale and
 * IsPurchased queries it. Update leaves out dates that passed at least a whole day ago. The static
 * Equals lets AccountPersistence detect whether a rebuilt set differs from the stored one.
 */
namespace Accounts
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    [Serializable]
    public class PurchasedCoursesInformation
    {
        // Contains all the currently purchased courses.
        // The keys are course IDs and the value is the finish date for that course].
        public Dictionary<string, DateTime> PurchasedCourses
        {
            get { return purchasedCourses; }
        }

        private Dictionary<string, DateTime> purchasedCourses = new Dictionary<string, DateTime>();

        internal bool Update(Dictionary<string, DateTime> purchasedCoursesToUpdate)
        {
            // Null or empty input clears the map and returns whether anything was removed;
            // otherwise the result is always true, even when the new contents match the old.
            if (purchasedCoursesToUpdate == null || purchasedCoursesToUpdate.Count == 0)
            {
                Debug.LogFormat("The new dictionary of courses was empty, clearing purchased courses.");
                bool changed = purchasedCourses != null && purchasedCourses.Count > 0;
                purchasedCourses.Clear();
                return changed;
            }

            purchasedCourses.Clear();

            foreach (var kvp in purchasedCoursesToUpdate)
            {
                Debug.LogFormat("Updating purchased courses: {0}", kvp.Key);
                // Expired entries are logged as errors and skipped rather than stored.
                if (IsExpired(kvp.Value))
                {
                    Debug.LogErrorFormat("Key {0} is expired : {1}", kvp.Key, kvp.Value);
                }
                else
                {
                    purchasedCourses.Add(kvp.Key, kvp.Value);
                }
            }
            return true;
        }

        private bool IsExpired(DateTime expiredDate)
        {
            // TimeSpan.Days truncates toward zero, so a date must lie at least 24 hours in the
            // past to count as expired: 12 hours ago gives Days 0 and the entry is kept, while 30
            // hours ago gives -1 and it is dropped.
            return expiredDate.Subtract(DateTime.UtcNow).Days < 0;
        }

        internal bool IsPurchased(string courseID)
        {
            if (string.IsNullOrEmpty(courseID))
            {
                Debug.LogError("courseID is null or empty.");
                return false;
            }

            return purchasedCourses.ContainsKey(courseID);
        }

        public static bool Equals(PurchasedCoursesInformation a, PurchasedCoursesInformation b)
        {
            // Check for same instance
            if (object.ReferenceEquals(a, b)) return true;

            // Check for nulls
            if (a == null || b == null) return false;

            // Purchased courses equality

            // Check count
            if (a.purchasedCourses.Count != b.purchasedCourses.Count) return false;

            // Check items
            bool dictionaryEquality = true;
            // The counts match and dictionary keys are unique, so finding every key of a in b with
            // an equal value proves both hold the same entries; DateTime.Equals compares ticks
            // only and ignores Kind.
            foreach (KeyValuePair<string, DateTime> aItem in a.purchasedCourses)
            {
                DateTime bValue = default(DateTime);
                if (!b.purchasedCourses.TryGetValue(aItem.Key, out bValue))
                {
                    dictionaryEquality = false;
                    break;
                }
                if (!DateTime.Equals(aItem.Value, bValue))
                {
                    dictionaryEquality = false;
                    break;
                }
            }
            if (!dictionaryEquality) return false;

            return true;
        }
    }
}
