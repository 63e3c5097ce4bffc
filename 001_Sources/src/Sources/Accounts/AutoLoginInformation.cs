/*
 * Serializable record of automatic-login data: an email, a password hash, admin rights and whether
 * the login is external. Only Email can change after construction. The static Equals compares
 * every field, so AccountPersistence can tell whether a new value needs saving.
 */
namespace Accounts
{
    using System;

    [Serializable]
    public class AutoLoginInformation
    {
        private string email = string.Empty;

        private string passwordHash = string.Empty;

        private string[] adminRights;

        private bool externalLogin;

        public string Email
        {
            get
            {
                return email;
            }

            set
            {
                email = value;
            }
        }

        public string PasswordHash { get { return passwordHash; } }

        public string[] AdminRights { get { return adminRights; } }

        public bool ExternalLogin { get { return externalLogin; } }

        public AutoLoginInformation(string email, string passwordHash, string[] adminRights, bool external)
        {
            this.email = email;
            this.passwordHash = passwordHash;
            this.adminRights = adminRights;
            this.externalLogin = external;
        }

        /// <summary>
        /// Builds an entry with an empty email and hash and no admin rights, keeping only the
        /// external flag.
        /// </summary>
        public AutoLoginInformation(bool external)
        {
            this.email = string.Empty;
            this.passwordHash = string.Empty; ;
            this.adminRights = null;
            this.externalLogin = external;
        }

        /// <summary>
        /// Strings are compared with the static string.Equals, which is ordinal and case-sensitive,
        /// so null and empty strings differ.
        /// </summary>
        public static bool Equals(AutoLoginInformation a, AutoLoginInformation b)
        {
            // Check for same instance
            if (object.ReferenceEquals(a, b)) return true;

            // Check for nulls
            if (a == null || b == null) return false;

            // Check each field for equality

            // Check for email 
            if (!string.Equals(a.email, b.email)) return false;

            // Check for external login
            if (a.externalLogin != b.externalLogin) return false;

            // Check for password hash 
            if (!string.Equals(a.passwordHash, b.passwordHash)) return false;

            // Check for admin tights
            if (a.adminRights == null && b.adminRights == null) return true;
            // Rights are compared position by position, so the same rights in another order are
            // unequal; two null arrays count as equal, while a null and an empty array do not.
            if (a.adminRights == null || b.adminRights == null) return false;
            if (a.adminRights.Length != b.adminRights.Length) return false;

            bool rightEquality = true;
            for (int i = 0; i < a.adminRights.Length; i++)
            {
                if (!string.Equals(a.adminRights[i], b.adminRights[i]))
                {
                    rightEquality = false;
                    break;
                }
            }

            if (!rightEquality) return false;

            return true;
        }
    }
}
