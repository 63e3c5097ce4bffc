/*
 * Fills a parent-facing profile card and animates its per-subject progress circles. Initialize is
 * the entry point. It loads the current profile's subject statistics into circleValue,
 * subjectStatistics and the medal total, resets the circles and resolves which profile is
 * selected. It then either redirects to the profile selection screen or fills in icon, name, age,
 * gender, medal count and subscription text before starting the circle animations. Those
 * coroutines read the shared circleValue list later, and OnSubjectShow reads subjectStatistics. A
 * handler subscribed in Start and removed in OnDestroy refreshes the subscription text whenever
 * the account changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Localization;

namespace ApplicationUI
{
    public class ParentGradeCard : MonoBehaviour
    {
        /// <summary>
        /// UI pieces of one progress circle. Slot index i in circleClass is shown with entry i of
        /// circleValue and subjectStatistics.
        /// </summary>
        [System.Serializable]
        private class CircleClass
        {
            public Image circle;
            public Image medal;
            public Image title;
            public Text progress;
        }

        [Tooltip("Progression circles."), SerializeField]
        private CircleClass[] circleClass;

        [Tooltip("ParentSubject Popup GameObject "), SerializeField]
        private ParentSubject parentSubjectInstance;

        [Tooltip("ParentEdit Popup GameObject "), SerializeField]
        private ParentProfileEdit parentEditInstance;

        [Tooltip("Main icon sprites."), SerializeField]
        private Sprite[] mainIcons;

        [Tooltip("Main gender sprites."), SerializeField]
        private Sprite[] mainGenderIcons;

        [Tooltip("Main icon image."), SerializeField]
        private Image mainIcon;

        [Tooltip("Name text center object."), SerializeField]
        private GameObject nameCenter;

        [Tooltip("Name text field."), SerializeField]
        private Text mainName;

        [Tooltip("Age text field."), SerializeField]
        private Text mainAge;

        [Tooltip("Gender image."), SerializeField]
        private Image mainGender;

        [Tooltip("Medal Text."), SerializeField]
        private Text mainMedal;

        [Tooltip("Gender image."), SerializeField]
        private Text subscriptionText;

        /// <summary>
        /// Sum of medalCount over all loaded subjects, reset to zero at the start of every
        /// UpdateStatisticsData.
        /// </summary>
        private int totalMedalCount;

        /// <summary>
        /// Whole-number percentages per subject, appended by UpdateStatisticsData. Initialize
        /// clears it first; otherwise the circles would keep reading the older entries at the front
        /// of the list.
        /// </summary>
        private List<int> circleValue = new List<int>();

        /// <summary>
        /// Starts as an empty array so OnSubjectShow's length check works even before Initialize
        /// has run.
        /// </summary>
        private ParentsStatistics.StatisticsData[] subjectStatistics = new ParentsStatistics.StatisticsData[0];

        void Start()
        {
            var accountManager = Accounts.AccountManager.Instance();
            // Paired with the removal in OnDestroy so the account singleton stops calling into
            // this component once it is destroyed.
            accountManager.Authentication.OnAccountChanged += Authentication_OnAccountChanged;
        }

        void Authentication_OnAccountChanged(string email, bool offline)
        {
            UpdateSubscriptionStatus();
        }

        void OnDestroy()
        {
            var accountManager = Accounts.AccountManager.Instance();
            accountManager.Authentication.OnAccountChanged -= Authentication_OnAccountChanged;
        }

        private void UpdateStatisticsData()
        {
            totalMedalCount = 0;
            subjectStatistics = ParentsStatistics.GetStatisticsForCurrentProfile();

            // A null statistics result is treated as zero subjects, leaving the medal total at 0
            // and no percentages.
            int subjectStatisticsCount = subjectStatistics != null ? subjectStatistics.Length : 0;
            for (int i = 0; i < subjectStatisticsCount; ++i)
            {
                totalMedalCount += subjectStatistics[i].medalCount;

                // The cast truncates, so 0.456 becomes 45 and 0.999 becomes 99, which is short of
                // the 100 needed for a medal.
                int percentageValue = (int)(subjectStatistics[i].Percentage * 100.0f);
                circleValue.Add(percentageValue);
            }
        }

        public void Initialize()
        {
            circleValue.Clear();
            // Order matters: circleValue is cleared and refilled, and the circles are zeroed
            // before any animation reads them.
            UpdateStatisticsData();
            ResetStatisticsIndicators();

            Profiles.ProfilesManager profilesManager = Profiles.ProfilesManager.GetProfileManager(Application.persistentDataPath);
            Profiles.ProfilesData.ProfileData profileData = GetSelectedProfileData(profilesManager);

            int selectedProfile = profilesManager.Selection.SelectedProfile;

            // Without profile data the card is not filled; control moves to profile selection
            // instead.
            if(profileData == null)
            {
                ScreenMove("screen_ParentProfileSelect");
                return;
            }

            // If listing is empty then go to ProfileSelect screen.

            bool profilesEmpty = true;
            // The loop only checks whether the listing has any element; it stops at the first one.
            foreach (int profile in profilesManager.Listing.Profiles)
            {
                profilesEmpty = false;
                break;
            }

            if (profilesEmpty)
            {
                ScreenMove("screen_ParentProfileSelect");
                return;
            }

            SetProfileInformation(profileData);
            StartCoroutine(CircleAnimationStart());

            // Zero-padded to three digits, so 7 shows as "007"; totals over 999 show all their
            // digits.
            mainMedal.text = string.Format("{0:000}", totalMedalCount);
            UpdateSubscriptionStatus();

            // move mainName to middle
            nameCenter.transform.localPosition = new Vector3(0, 0.0f, 0.0f);
            // The name is centred by hand. Both objects are reset, the name is shifted right by
            // half its preferred width, and the parent is shifted left by that half-width minus
            // 30. For example, a width of 200 gives the name x=100 and the parent x=-70.
            mainName.transform.localPosition = new Vector3(0, 39.0f, 0.0f);
            var offset = mainName.preferredWidth / 2;
            mainName.transform.localPosition = new Vector3(offset, 39.0f, 0.0f);
            nameCenter.transform.localPosition = new Vector3(-(offset - 30), 0.0f, 0.0f);
        }

        /// <summary>
        /// Resolves the selection in a fallback chain: current selection, then the persisted one,
        /// then the first profile in the listing. Initialize checks the returned data for null.
        /// </summary>
        private Profiles.ProfilesData.ProfileData GetSelectedProfileData(Profiles.ProfilesManager profilesManager)
        {
            if (!profilesManager.Selection.HasSelectedProfile)
            {
                profilesManager.Selection.SelectProfile(profilesManager.Persistence.SelectedProfile);

                if (!profilesManager.Selection.HasSelectedProfile)
                {
                    foreach (int profile in profilesManager.Listing.Profiles)
                    {
                        profilesManager.Selection.SelectProfile(profile);
                        break;
                    }
                }

                // The persisted selection is rewritten only when nothing was selected on entry.
                profilesManager.Persistence.WriteSelectedProfile(profilesManager.Selection.SelectedProfile);
            }

            int selectedProfile = profilesManager.Selection.SelectedProfile;
            Profiles.ProfilesData.ProfileData profileData = profilesManager.Data.GetProfileData(selectedProfile);

            return profileData;
        }

        /// <summary>
        /// Shows the active text with the purchased course count as its format argument. It shows
        /// the inactive text when the count is zero or less, or when the account manager or its
        /// information is missing.
        /// </summary>
        private void UpdateSubscriptionStatus()
        {
            Accounts.AccountManager accountManager = Accounts.AccountManager.Instance();

            if (accountManager != null && accountManager.Information != null)
            {
                Accounts.SubscriptionInformation subscriptionInfo = accountManager.Information.SubscriptionInformation;
                Accounts.PurchasedCoursesInformation purchasedCourses = accountManager.Information.PurchasedCoursesInformation;

                int purchased = Account.PurchasedCourseCount(subscriptionInfo, purchasedCourses);

                if (purchased > 0)
                {
                    subscriptionText.text = string.Format(Localization.Localization.LT("SUBSCRIPTION_ACTIVE"), purchased);
                }
                else
                {
                    subscriptionText.text = Localization.Localization.LT("SUBSCRIPTION_INACTIVE");
                }
            }
            else
            {
                subscriptionText.text = Localization.Localization.LT("SUBSCRIPTION_INACTIVE");
            }
        }

        private void ResetStatisticsIndicators()
        {
            // Returns every circle to its empty state: zero fill, "0%", medal hidden and title
            // fully opaque. A prior MedalAnimation leaves the medal shown and the title dimmed.
            for (int i = 0, count = circleClass.Length; i < count; i++)
            {
                circleClass[i].circle.gameObject.SetActive(true);
                circleClass[i].title.gameObject.SetActive(true);
                circleClass[i].progress.gameObject.SetActive(true);

                circleClass[i].circle.fillAmount = 0.0f;
                circleClass[i].medal.gameObject.SetActive(false);

                circleClass[i].progress.text = "0%";
                circleClass[i].title.color = new Color(1f, 1f, 1f, 1f);
            }
        }

        private void SetProfileInformation(Profiles.ProfilesData.ProfileData profileData)
        {
            if (profileData != null)
            {
                // CharacterIndex indexes mainIcons directly and must be within its length. Gender
                // 0 picks the first gender sprite; any other value picks the second.
                mainIcon.sprite = mainIcons[profileData.CharacterIndex];
                mainName.text = profileData.Name;
                mainAge.text = profileData.AgeYears.ToString();
                mainGender.sprite = (profileData.Gender == 0) ? mainGenderIcons[0] : mainGenderIcons[1];
            }
            else
            {
                mainIcon.sprite = mainIcons[0];
                mainName.text = Localization.Localization.LT("NO_PROFILE_NAME");
                mainAge.text = Localization.Localization.LT("NO_PROFILE_AGE");
                mainGender.sprite = mainGenderIcons[0];
            }
        }

        public void OnAllStopAnimation()
        {
            // Stops the staggered starter, every circle coroutine and every medal coroutine, since
            // all of them run on this component.
            StopAllCoroutines();
        }

        private IEnumerator CircleAnimationStart()
        {
            for (int i = 0, count = circleClass.Length; i < count; ++i)
            {
                // The delay comes before each start, so circle i begins after roughly 0.2 × (i +
                // 1) seconds.
                yield return new WaitForSeconds(0.2f);
                StartCoroutine(CircleAnimation(i, circleClass.Length));
            }
        }

        /// <summary>
        /// Returns 0 for a non-positive maxValue instead of dividing. Otherwise the ratio is
        /// clamped to 0..1, so 150/100 gives 1.
        /// </summary>
        private static float SafeNormalize(int value, int maxValue)
        {
            float normalizedValue = 0;
            if(maxValue > 0)
            {
                normalizedValue = Mathf.Clamp01((float)value / maxValue);
            }
            return normalizedValue;
        }

        private IEnumerator CircleAnimation(int index, int length)
        {
            // Counts from 0 up to the stored percentage inclusive; a value of 45 gives 46 steps.
            // Circles with no matching entry in circleValue count only to 0.
            for (int i = 0, count = index < circleValue.Count ? circleValue[index] : 0; i <= count; ++i)
            {
                // The fill tracks the displayed number; 45 gives a fill of 0.45.
                var fillAmount = SafeNormalize(i, 100);
                circleClass[index].circle.fillAmount = fillAmount;
                circleClass[index].progress.text = string.Format("{0:0}%", i);

                // The medal coroutine starts when the count reaches 100, i.e. for percentages of
                // at least 100.
                if (SafeNormalize(i, 100) >= 1.0f)
                {
                    StartCoroutine(MedalAnimation(index));
                }
                // Each step waits at least 0.01 s, and in practice at least one frame.
                yield return new WaitForSeconds(0.01f);
            }
        }

        private IEnumerator MedalAnimation(int index)
        {
            // After a one-second pause the title is hidden and the medal starts from zero scale
            // with no rotation.
            yield return new WaitForSeconds(1.0f);

            var title = circleClass[index].title;
            var medal = circleClass[index].medal;

            title.gameObject.SetActive(false);
            medal.transform.localScale = Vector3.zero;
            medal.transform.localRotation = Quaternion.Euler(0, 0, 0);
            medal.gameObject.SetActive(true);

            // Over 36 steps the medal grows from scale 0 to 35/36 and turns 5° per step about Y.
            // The last step, i = 35, gives scale of about 0.97 and a rotation of 180°.
            for (int i = 0, count = 36; i < count; i++)
            {
                float scaleValue = (float)i / 36.0f;
                medal.transform.localScale = new Vector3(scaleValue, scaleValue, 1.0f);
                medal.transform.localRotation = Quaternion.Euler(0, (i + 1) * 5.0f, 0);
                yield return new WaitForSeconds(0.01f);
            }

            title.gameObject.SetActive(true);
            // The title reappears at 70% opacity over the finished medal.
            title.color = new Color(1f, 1f, 1f, 0.7f);
        }

        /// <summary>
        /// Passes the subject index and its statistics to the subject popup. Indexes past the
        /// loaded statistics pass null.
        /// </summary>
        public void OnSubjectShow(int index)
        {
            parentSubjectInstance.SubjectIndex = index;

            ParentsStatistics.StatisticsData statisticsData = null;
            if (index < subjectStatistics.Length)
            {
                statisticsData = subjectStatistics[index];
            }
            parentSubjectInstance.StatisticsData = statisticsData;
        }

        public void OnEditInitialize()
        {
            // The edit popup is set up in edit mode before the screen switch.
            parentEditInstance.Initialize(ParentProfileEdit.ProfileType.ProfileEdit);
            ScreenMove("screen_ParentProfileEdit");
        }

        public void OnAccountInitialize()
        {
            // The loading overlay is shown first and hidden on both paths. When network or backend
            // access is unavailable, a notice is shown and the screen does not change.
            CommonUI.Instance.OverlayLoading(flag: true, waitTime: 0f);
            if (!AppSystem.AppStateVariables.NetworkAccessAvailable || !AppSystem.AppStateVariables.BackendAccessAvailable)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("DNS_FAILURE"));
                CommonUI.Instance.OverlayLoading(flag: false, waitTime: 0f);
                return;
            }

            ScreenMove("screen_Account");
            CommonUI.Instance.OverlayLoading(flag: false, waitTime: 0f);
        }

        public void ScreenMove(string screenID)
        {
            // Without CommonUI or its navigation, the move is logged as an error and skipped.
            if (CommonUI.Instance == null || CommonUI.Instance.screenNavigation == null)
            {
                Debug.LogErrorFormat("Can't move to screen {0}, CommonUI instance missing.", screenID);
                return;
            }

            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }
    }
}
