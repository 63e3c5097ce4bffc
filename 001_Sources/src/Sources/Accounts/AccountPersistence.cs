/*
 * Keeps the account, subscription, purchased-courses and auto-login records in memory and mirrors
 * each one to its own JSON file under the directory given to the constructor. The internal Set
 * methods compare the new value with the stored one through that record type's static Equals and
 * store it. Only when the value differs do they write the file and raise the matching event. The
 * Load methods go the other way: they read a file and replace the field without comparing or
 * writing, and they raise the event every time. All file access goes through the two static
 * generic helpers, which log I/O exceptions instead of throwing them.
 */
using BackendAPI;

namespace Accounts
{
    using System;
    using System.IO;

    using UnityEngine;

    using Utils;

    public class AccountPersistence
    {
        /// <summary>
        /// This is called when <see cref="AccountInformation"/> changed.
        /// </summary>
        public event AccountInformationChanged OnAccountInformationChanged
        {
            add { onAccountInformationChanged += value; }
            remove { onAccountInformationChanged -= value; }
        }

        /// <summary>
        /// This is called when <see cref="SubscriptionInformation"/> changed.
        /// </summary>
        public event SubscriptionInformationChanged OnSubscriptionInformationChanged
        {
            add { onSubscriptionInformationChanged += value; }
            remove { onSubscriptionInformationChanged -= value; }
        }

        /// <summary>
        /// This is called when <see cref="PurchasedCoursesInformation"/> changed.
        /// </summary>
        public event PurchasedCoursesInformationChanged OnPurchasedCoursesInformationChanged
        {
            add { onPurchasedCoursesInformationChanged += value; }
            remove { onPurchasedCoursesInformationChanged -= value; }
        }

        /// <summary>
        /// This is called when <see cref="AutoLoginInformation"/> changed.
        /// </summary>
        public event AutoLoginInformationChanged OnAutoLoginInformationChanged
        {
            add { onAutoLoginInformationChanged += value; }
            remove { onAutoLoginInformationChanged -= value; }
        }

        /// <summary>
        /// Each file name is combined with persistentDataPath, and each record type has its own
        /// file; HaveAutoLoginData tests whether the auto-login file is present.
        /// </summary>
        private static readonly string AccountInformationFile = "AccountManager.AccountInformation.json";

        private static readonly string SubscriptionInformationFile = "AccountManager.SubscriptionInformation.json";

        private static readonly string PurchasedCoursesInformationFile = "AccountManager.PurchasedCoursesInformation.json";

        private static readonly string AutoLoginFile = "AccountManager.AutoLogin.json";

        /// <summary>
        /// Used as the initial subscription and by ClearInformation; because it is static, every
        /// instance starts from the same object, and the ReferenceEquals check in
        /// SubscriptionInformation.Equals makes resetting to it a no-op when it is already stored.
        /// </summary>
        private static SubscriptionInformation DefaultAccountSubscription = new SubscriptionInformation(SubscriptionType.None, DateTime.MinValue);

        private AccountInformation accountInformation;

        private SubscriptionInformation accountSubscription = DefaultAccountSubscription;

        private PurchasedCoursesInformation accountCourses;

        private AutoLoginInformation autoLogin;

        public AccountInformation AccountInformation { get { return accountInformation; } }

        public SubscriptionInformation SubscriptionInformation { get { return accountSubscription; } }

        public PurchasedCoursesInformation PurchasedCoursesInformation { get { return accountCourses; } }

        public AutoLoginInformation AutoLoginInformation { get { return autoLogin; } }

        public delegate void AccountInformationChanged();

        public delegate void SubscriptionInformationChanged();

        public delegate void PurchasedCoursesInformationChanged();

        public delegate void AutoLoginInformationChanged();

        /// <summary>
        /// Each backing delegate starts as an empty anonymous method, so the Set and Load methods
        /// invoke it directly; removing every subscriber still leaves that empty method in place.
        /// </summary>
        private AccountInformationChanged onAccountInformationChanged = delegate { };

        private SubscriptionInformationChanged onSubscriptionInformationChanged = delegate { };

        private PurchasedCoursesInformationChanged onPurchasedCoursesInformationChanged = delegate { };

        private AutoLoginInformationChanged onAutoLoginInformationChanged = delegate { };

        /// <summary>
        /// Directory holding all four files, set once by the constructor.
        /// </summary>
        private string persistentDataPath = string.Empty;

        public AccountPersistence(string persistentDataPath)
        {
            this.persistentDataPath = persistentDataPath;
        }

        /// <summary>
        /// Check if the the file with auto loggin data exists.
        /// </summary>
        /// <returns><c>true</c>, if the file with auto loggin data exists, <c>false</c> otherwise.</returns>
        public bool HaveAutoLoginData()
        {
            // Looks only at the disk, not at the AutoLoginInformation currently held in memory.
            return File.Exists(Path.Combine(persistentDataPath, AutoLoginFile));
        }

        /// <summary>
        /// If auto login data exists, deletes the file that contains this data from the disk.
        /// </summary>
        public void ClearAutoLoginData()
        {
            // Only the file is deleted; the in-memory autoLogin field and
            // OnAutoLoginInformationChanged are left untouched, and a failed delete is logged
            // rather than thrown.
            string filePath = Path.Combine(persistentDataPath, AutoLoginFile);
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void SetAccountInformation(AccountInformation accountInformation)
        {
            // Equality is taken before assigning, so an equal but distinct instance still replaces
            // the stored reference while skipping the save and the event; null against non-null
            // counts as a change.
            bool changed = !Accounts.AccountInformation.Equals(this.accountInformation, accountInformation);

            this.accountInformation = accountInformation;

            if (changed)
            {
                // Saving comes before the event, so the file already holds the new value when
                // handlers run.
                SaveAccountData();
                onAccountInformationChanged();
            }
        }

        internal void SetSubscriptionInformation(SubscriptionInformation subscriptionInformation)
        {
            bool changed = !Accounts.SubscriptionInformation.Equals(accountSubscription, subscriptionInformation);

            accountSubscription = subscriptionInformation;

            if (changed)
            {
                SaveSubscriptionData();
                onSubscriptionInformationChanged();
            }
        }

        internal void SetPurchasedCoursesInformation(PurchasedCoursesInformation purchasedCoursesInformation)
        {
            bool changed = !Accounts.PurchasedCoursesInformation.Equals(accountCourses, purchasedCoursesInformation);

            accountCourses = purchasedCoursesInformation;

            if (changed)
            {
                SaveCourseData();
                onPurchasedCoursesInformationChanged();
            }
        }

        /// <summary>
        /// Builds a fresh record, in which Update drops dates already expired, and routes it
        /// through SetPurchasedCoursesInformation so that a result equal to the stored one is
        /// neither saved nor announced.
        /// </summary>
        internal void UpdatePurchasedCourses(System.Collections.Generic.Dictionary<string, DateTime> courses)
        {
            PurchasedCoursesInformation newInformation = new PurchasedCoursesInformation();
            newInformation.Update(courses);
            SetPurchasedCoursesInformation(newInformation);
        }

        internal void SetAutoLoginInformation(AutoLoginInformation autoLoginInformation)
        {
            bool changed = !Accounts.AutoLoginInformation.Equals(autoLogin, autoLoginInformation);

            autoLogin = autoLoginInformation;

            if (changed)
            {
                SaveAutoLoginData();
                onAutoLoginInformationChanged();
            }
        }

        /// <summary>
        /// Clears all the stored account and purchased courses information.
        /// Also resets the subscription information to the default value.
        /// </summary>
        internal void ClearInformation()
        {
            // Reseting account information
            SetAccountInformation(null);

            // Reseting account courses information
            SetPurchasedCoursesInformation(null);

            // Reseting subscription information
            SetSubscriptionInformation(DefaultAccountSubscription);
        }

        /// <summary>
        /// Restores account data only when the saved file belongs to the given email, compared
        /// ordinally and case-sensitively; a missing, unreadable or mismatched file returns false
        /// and leaves the field as it was.
        /// </summary>
        internal bool LoadAccountData(string email)
        {
            var accountInformation = LoadOfflineData<AccountInformation>(persistentDataPath, AccountInformationFile);

            if (accountInformation == null || !string.Equals(accountInformation.Email, email))
                return false;

            // Assigned directly rather than through SetAccountInformation, so nothing is rewritten
            // to disk and the event fires even when the value is unchanged.
            this.accountInformation = accountInformation;
            onAccountInformationChanged();
            return true;
        }

        internal void LoadSubscriptionData()
        {
            var subscriptionInformation = LoadOfflineData<SubscriptionInformation>(persistentDataPath, SubscriptionInformationFile);

            // Whatever LoadOfflineData yields replaces the field, including null when reading
            // throws, and the event is raised regardless.
            accountSubscription = subscriptionInformation;
            onSubscriptionInformationChanged();
        }

        internal void LoadCourseData()
        {
            var purchasedCoursesInformation = LoadOfflineData<PurchasedCoursesInformation>(persistentDataPath, PurchasedCoursesInformationFile);

            accountCourses = purchasedCoursesInformation;
            onPurchasedCoursesInformationChanged();
        }

        /// <summary>
        /// Same pattern as LoadSubscriptionData: the field is replaced and the event raised
        /// unconditionally.
        /// </summary>
        internal void LoadAutoLoginData()
        {
            var autoLoginInformation = LoadOfflineData<AutoLoginInformation>(persistentDataPath, AutoLoginFile);

            autoLogin = autoLoginInformation;
            onAutoLoginInformationChanged();
        }

        private void SaveAccountData()
        {
            SaveOfflineData(accountInformation, persistentDataPath, AccountInformationFile);
        }

        private void SaveSubscriptionData()
        {
            SaveOfflineData(accountSubscription, persistentDataPath, SubscriptionInformationFile);
        }

        private void SaveCourseData()
        {
            SaveOfflineData(accountCourses, persistentDataPath, PurchasedCoursesInformationFile);
        }

        private void SaveAutoLoginData()
        {
            SaveOfflineData(autoLogin, persistentDataPath, AutoLoginFile);
        }

        /// <summary>
        /// Serialization runs outside the try, so only write errors are caught; WriteAllText
        /// replaces any previous content, and a failed write is only logged, so callers never learn
        /// of it.
        /// </summary>
        private static void SaveOfflineData<DataType>(DataType data, string persistentDataPath, string fileName)
        {
            string filePath = Path.Combine(persistentDataPath, fileName);
            string json = Json.Serialize(data, false);

            try
            {
                File.WriteAllText(filePath, json);
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Returns default(DataType), which is null for the record classes, when reading throws; a
        /// missing file skips the read and passes the empty string to TryDeserialize.
        /// </summary>
        private static DataType LoadOfflineData<DataType>(string persistentDataPath, string fileName)
        {
            string filePath = Path.Combine(persistentDataPath, fileName);
            string json = string.Empty;

            try
            {
                if (File.Exists(filePath))
                    json = File.ReadAllText(filePath);
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                return default(DataType);
            }

            DataType data = default(DataType);

            // The bool result is ignored; data is returned as TryDeserialize left it, starting
            // from default(DataType).
            Json.TryDeserialize(json, out data, false);

            return data;
        }
    }
}
