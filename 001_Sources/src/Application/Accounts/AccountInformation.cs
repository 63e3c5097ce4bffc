/*
 * Holds an account's id, email, admin role and admin rights, set once by the constructor and
 * exposed only through read-only properties. The static Equals compares two instances field by
 * field, matching the rights array element by element in order.
 */
using System;

namespace Accounts
{
    [Serializable]
    public class AccountInformation
    {
        private long id;
        private string email;
        private int adminRole;
        private string[] adminRights;

        public long ID
        {
            get
            {
                return id;
            }
        }

        public string Email
        {
            get
            {
                return email;
            }
        }

        public int AdminRole
        {
            get
            {
                return adminRole;
            }
        }

        /// <summary>
        /// Specific admin rights, overwrites the AdminRole.
        /// </summary>
        public string[] AdminRights
        {
            get
            {
                return adminRights;
            }
        }

        public AccountInformation(long id, string email, int adminRole, string[] adminRights)
        {
            this.id = id;
            this.email = email;
            this.adminRole = adminRole;
            // The rights array is stored as passed, without a copy, so the caller and this object
            // share it.
            this.adminRights = adminRights;
        }

        public static bool Equals(AccountInformation a, AccountInformation b)
        {
            // When both arguments are null this returns true before the null check below.
            if(System.Object.ReferenceEquals(a,b))
            {
                return true;
            }
            else if(a == null || b == null)
            {
                return false;
            }
            else if(a.id != b.id)
            {
                return false;
            }
            else if(!string.Equals(a.email, b.email))
            {
                return false;
            }
            else if(a.adminRole != b.adminRole)
            {
                return false;
            }
            else if(a.adminRights == null && b.adminRights == null)
            {
                return true;
            }
            else if(a.adminRights == null || b.adminRights == null)
            {
                // A null rights array and an empty one are not equal: null against new string[0]
                // returns false here.
                return false;
            }
            else if(a.adminRights.Length != b.adminRights.Length)
            {
                return false;
            }
            else
            {
                bool allRightsIdentical = true;
                // Order matters, so {"a","b"} against {"b","a"} fails at index 0.
                for(int i = 0; i < a.adminRights.Length; ++i)
                {
                    // string.Equals is an ordinal, case-sensitive comparison, and two null
                    // elements count as equal.
                    if(!string.Equals(a.adminRights[i], b.adminRights[i]))
                    {
                        allRightsIdentical = false;
                        break;
                    }
                }
                return allRightsIdentical;
            }
        }
    }
}
