/*
 * Fills a parent-facing subject panel with a title image, one row per course, the selected child
 * profile and progress and medal statistics. Each time the object is enabled, Initialize picks the
 * title sprite and lays out every course row from SubjectIndex, then resolves a selected profile,
 * going to the profile selection screen when none can be found. Assigning StatisticsData redraws
 * the subject totals and each course row's completed, percent and medal figures. OnPopupShow
 * passes one course's figures to the ParentSubjectDetail singleton, and ScreenMove and ScreenBack
 * hand off to the shared screen navigation.
 */
using System;
using Accounts;
using AppSystem;
using Audio;
using LibraryContent;
using Localization;
using Profiles;
using UnityEngine;
using UnityEngine.UI;

namespace ApplicationUI
{
    /// <summary>
    /// Parent subject image and item.
    /// </summary>
    public class ParentSubject : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Title image instance.")]
        private Image topTitleImage = null;

        [SerializeField]
        [Tooltip("Progress text.")]
        private Text topProgress = null;

        [SerializeField]
        [Tooltip("Medal count text.")]
        private Text topMedalCount = null;

        [SerializeField]
        [Tooltip("Profile information main icon.")]
        private Image mainIcon = null;

        [SerializeField]
        [Tooltip("Name text.")]
        private Text myName = null;

        [SerializeField]
        [Tooltip("Year text.")]
        private Text year = null;

        [SerializeField]
        [Tooltip("Main character sprites.")]
        private Sprite[] mainSprites = null;

        /// <summary>
        /// Subject-level statistics whose children line up by position with the course rows in
        /// infomations. Null is shown as zero progress and zero medals.
        /// </summary>
        private ParentsStatistics.StatisticsData subjectStatistics = null;

        [SerializeField]
        [Tooltip("Color hightlight of content count.")]
        private Color contentCountColor = Color.white;

        /// <summary>
        /// One entry per course row. Its length bounds both row loops, and when SubjectIndex is 0,
        /// readIcons needs at least this many sprites.
        /// </summary>
        [SerializeField]
        [Tooltip("Information instances.")]
        private Infomation[] infomations = null;

        [SerializeField]
        [Tooltip("Title image sprites.")]
        private Sprite[] titleImages = null;

        [SerializeField]
        [Tooltip("Read icon sprites.")]
        private Sprite[] readIcons = null;

        /// <summary>
        /// Read by Initialize to index titleImages and to choose the row layout, so it takes effect
        /// on the next enable or Initialize call.
        /// </summary>
        public int SubjectIndex { get { return this.subjectIndex; } set { this.subjectIndex = value; } }

        public ParentsStatistics.StatisticsData StatisticsData
        {
            get { return this.subjectStatistics; }

            set
            {
                // Only a value different from the one already held causes a redraw; assigning the
                // same value again leaves the text as it is.
                if (this.subjectStatistics != value)
                {
                    this.subjectStatistics = value;
                    UpdateSubjectStatistics();
                }
            }
        }

        private int subjectIndex = 0;

        private void OnEnable()
        {
            Initialize();
        }

        public void Initialize()
        {
            // UI 타이틀 Image 설정
            topTitleImage.sprite = titleImages[SubjectIndex];

            var count = infomations.Length;
            for (var i = 0; i < count; i++)
            {
                // Subject 0 shows a read icon per row instead of the course label and number. Both
                // texts are still filled below, so they are correct whenever they are shown.
                if (SubjectIndex == 0)
                {
                    this.infomations[i].leftTextTop.gameObject.SetActive(false);
                    this.infomations[i].leftNumber.gameObject.SetActive(false);
                    this.infomations[i].leftImageIcon.gameObject.SetActive(true);
                    this.infomations[i].leftImageIcon.sprite = readIcons[i];
                }
                else
                {
                    this.infomations[i].leftTextTop.gameObject.SetActive(true);
                    this.infomations[i].leftNumber.gameObject.SetActive(true);
                    this.infomations[i].leftImageIcon.gameObject.SetActive(false);
                }

                this.infomations[i].leftTextTop.text = Localization.Localization.LT("COURSE");
                // Rows are numbered from one, so row index 0 displays "1".
                this.infomations[i].leftNumber.text = string.Format("{0}", (i + 1));
            }

            var profileNamer = ProfilesManager.GetProfileManager(Application.persistentDataPath);

            var selectedProfileData = GetSelectedProfileData(profileNamer);
            var selectedProfileIndex = profileNamer.Selection.SelectedProfile;

            // With no resolvable profile the screen moves to profile selection and returns early,
            // leaving the icon, name and year unchanged.
            if (selectedProfileData == null)
            {
                ScreenMove("screen_ParentProfileSelect");
                return;
            }

            // 선택한 프로파일 캐릭터로 변경
            this.mainIcon.sprite = this.mainSprites[selectedProfileData.CharacterIndex];
            this.myName.text = selectedProfileData.Name;
            this.year.text = selectedProfileData.AgeYears.ToString();
        }

        private ProfilesData.ProfileData GetSelectedProfileData(ProfilesManager profilesManager)
        {
            // Runs only when nothing is selected yet. It tries the persisted selection first, then
            // the first profile in the listing, and writes back whatever ends up selected, even if
            // that is still none.
            if (!profilesManager.Selection.HasSelectedProfile)
            {
                profilesManager.Selection.SelectProfile(profilesManager.Persistence.SelectedProfile);

                if (!profilesManager.Selection.HasSelectedProfile)
                {
                    foreach (var pIDn in profilesManager.Listing.Profiles)
                    {
                        profilesManager.Selection.SelectProfile(pIDn);
                        break;
                    }
                }

                profilesManager.Persistence.WriteSelectedProfile(profilesManager.Selection.SelectedProfile);
            }

            var selectedProfileIndex = profilesManager.Selection.SelectedProfile;
            // The profile data for the current selection. Initialize treats a null result as
            // having no profile.
            var result = profilesManager.Data.GetProfileData(selectedProfileIndex);

            return result;
        }

        public void OnPopupShow(int courseIndex)
        {
            ParentsStatistics.StatisticsData courseStatistics = null;
            if (this.subjectStatistics != null &&
                courseIndex < this.subjectStatistics.children.Length)
            {
                courseStatistics = this.subjectStatistics.children[courseIndex];
            }

            // Courses without statistics, whether missing or beyond the children array, pass zeros
            // to the detail popup.
            int medalCount = 0;
            int completedContentCount = 0;
            int contentCount = 0;
            int courseID = 0;
            if (courseStatistics != null)
            {
                medalCount = courseStatistics.medalCount;
                completedContentCount = courseStatistics.completedContentCount;
                contentCount = courseStatistics.contentCount;
                courseID = courseStatistics.id;
            }
            else
            {
                medalCount = 0;
                completedContentCount = 0;
                contentCount = 0;
                courseID = 0;
            }

            // The index and course ID are set on the popup before its Initialize call receives the
            // counts.
            ParentSubjectDetail.Instance.PopupIndex = courseIndex;
            ParentSubjectDetail.Instance.CourseID = courseID;

            ParentSubjectDetail.Instance.Initialize(medalCount, completedContentCount, contentCount);
        }

        public void ScreenMove(string screenID)
        {
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }

        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }

        private void UpdateSubjectStatistics()
        {
            if (this.subjectStatistics != null)
            {
                // Percentage is scaled by 100 and truncated; 0.456 becomes 45.6 and then 45, shown
                // as "45%".
                var percentInt = (int)(this.subjectStatistics.Percentage * 100.0f);
                this.topProgress.text = string.Format("{0}%", percentInt);
                // Pads to at least three digits: 7 shows as "007", while 1234 stays "1234".
                this.topMedalCount.text = string.Format("{0:000}", this.subjectStatistics.medalCount);
            }
            else
            {
                this.topProgress.text = "0%";
                this.topMedalCount.text = "000";
            }

            // A null row array simply skips the per-course update.
            var courseCount = infomations != null ? infomations.Length : 0;
            for (var courseIndex = 0; courseIndex < courseCount; courseIndex++)
            {
                ParentsStatistics.StatisticsData courseStatistics = null;
                if (this.subjectStatistics != null &&
                    courseIndex < this.subjectStatistics.children.Length)
                {
                    courseStatistics = this.subjectStatistics.children[courseIndex];
                }

                if (courseStatistics != null)
                {
                    // The highlight colour becomes an RGBA hex string for a rich-text tag. White
                    // with 3 of 10 done gives "<color=#FFFFFFFF>3</color>/10", so only the
                    // completed count is coloured.
                    var contentCountColorHTML = ColorUtility.ToHtmlStringRGBA(this.contentCountColor);
                    this.infomations[courseIndex].rightNumberProgress.text = string.Format(
                        "<color=#{0}>{1}</color>/{2}",
                        contentCountColorHTML,
                        courseStatistics.completedContentCount,
                        courseStatistics.contentCount
                        );
                    var percentInt = (int)(courseStatistics.Percentage * 100.0f);
                    this.infomations[courseIndex].rightProgress.text = string.Format("{0}%", percentInt);
                    var medalCount = courseStatistics.medalCount;
                    this.infomations[courseIndex].rightMedalCount.text = string.Format("{0:000}", medalCount);
                }
                else
                {
                    // Without course data the row shows a bare "0" with no total, and a warning is
                    // logged for each such row.
                    this.infomations[courseIndex].rightNumberProgress.text = "0";
                    this.infomations[courseIndex].rightProgress.text = "0%";
                    this.infomations[courseIndex].rightMedalCount.text = "000";

                    // No statistics.
                    Debug.LogWarningFormat("No statistics for course with index {0}", courseIndex);
                }
            }
        }

        /// <summary>
        /// Holds the UI references for one course row, serialized so they can be assigned in the
        /// inspector. The left side identifies the course and the right side shows its progress and
        /// medals.
        /// </summary>
        [Serializable]
        class Infomation
        {
            public Text leftTextTop = null;
            public Text leftNumber = null;
            public Text leftTextBottom = null;
            public Image leftImageIcon = null;
            public Text rightProgress = null;
            public Text rightNumberProgress = null;
            public Text rightMedalCount = null;
        }
    }
}
