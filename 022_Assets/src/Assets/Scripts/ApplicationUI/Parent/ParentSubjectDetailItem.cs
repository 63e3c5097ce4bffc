/*
 * Fills one month column of the detail popup. Initialize refreshes the course's progress for the
 * signed-in account's selected profile, labels the column, sizes a progress bar from completed and
 * total content, and creates one medal button per exam of that level. A medal click goes to
 * OnExam, which finds that medal's position and hands the column's medal list to
 * ParentSubjectDetail.Instance.ExamChoice. EmptyInitialize only blanks a padding column and
 * creates no medals.
 */
using System;
using System.Collections.Generic;
using Accounts;
using Profiles;
using LibraryProgression;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ApplicationUI
{
    /// <summary>
    /// Parent subject detail item
    /// </summary>
    public class ParentSubjectDetailItem : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Prefabs medal gameobject")]
        private GameObject pfMedal = null;

        [SerializeField]
        [Tooltip("Title name")]
        private Text pathName = null;

        [SerializeField]
        [Tooltip("Data Progress percent")]
        private Text perText = null;

        [SerializeField]
        [Tooltip("Progress data with UI scale change.")]
        private RectTransform progress = null;

        [SerializeField]
        [Tooltip("Progress UI background.")]
        private GameObject progressBG = null;

        [SerializeField]
        [Tooltip("Progress image.")]
        private Sprite[] progressSprite = new Sprite[0];

        [SerializeField]
        [Tooltip("Medal image.")]
        private Sprite[] medalSprites = new Sprite[0];

        [SerializeField]
        [Tooltip("Medal grid.")]
        private GameObject medalGrid = null;

        /// <summary>
        /// Bar width for any partial progress scales up to 585; a fully completed level jumps to
        /// the wider 610.
        /// </summary>
        private float progressMax = 585f;
        private int progressFinishMax = 610;

        private MasteryCourse masteryCourse = null;

        /// <summary>
        /// Public so ParentSubjectDetail.ExamChoice can restyle these medals; their order matches
        /// the level's Exams array.
        /// </summary>
        [HideInInspector]
        public List<GameObject> medalGameObjects = new List<GameObject>();

        public void EmptyInitialize()
        {
            pathName.text = string.Empty;
            progressBG.SetActive(false);
        }

        /// <summary>
        /// level is a zero-based index into masteryCourse.Levels.
        /// </summary>
        public void Initialize(int level, MasteryCourse masteryCourse)
        {
            progressBG.SetActive(true);
            var accountManager = AccountManager.Instance();
            var profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            ProfileProgression profileProgression = null;
            // Progression is looked up only when an account and a selected profile exist;
            // otherwise null is passed to UpdateProgress.
            if (accountManager != null &&
                accountManager.Information.AccountInformation != null &&
                profilesManager.Selection.HasSelectedProfile)
            {
                profileProgression = ProgressionManager.GetProfileProgression(
                    accountManager.Information.AccountInformation.ID,
                    profilesManager.Selection.SelectedProfile
                    );
            }

            masteryCourse.UpdateProgress(profileProgression);

            this.masteryCourse = masteryCourse;

            // Zero-based level 0 is shown as "Month 1".
            pathName.text = string.Format("Month {0}", level + 1);

            var contentCount = this.masteryCourse.Levels[level].ContentCount;
            var completedContentCount = this.masteryCourse.Levels[level].CompletedContentCount;

            // Example: 3 of 8 contents done gives 0.375, a bar width of 219.375 and the label
            // "37%".
            float per = (float)completedContentCount / (float)contentCount;

            float progressPer = progressMax * per;
            // Reached only at full completion, where the bar takes the wider finished width.
            if (progressPer >= progressMax)
            {
                // modifing UI rectTransform
                progressPer = progressFinishMax;
            }

            progress.sizeDelta = new Vector2(progressPer, 30f);

            if (completedContentCount >= contentCount)
            {
                progress.gameObject.GetComponent<Image>().sprite = progressSprite[1];
            }
            else
            {
                progress.gameObject.GetComponent<Image>().sprite = progressSprite[0];
            }

            // The cast truncates, so 0.999 shows "99%" rather than rounding up.
            perText.text = string.Format("{0:0}%", (int)(per * 100));

            var levelExams = this.masteryCourse.Levels[level].Exams;
            var medalCount = levelExams.Length;
            for (var medalIndex = 0; medalIndex < medalCount; medalIndex++)
            {
                GameObject medal = Instantiate(pfMedal, medalGrid.transform);

                // A for loop variable is shared by every closure made in the loop, so without this
                // copy every listener would see the final value, medalCount.
                var index = medalIndex;
                medal.GetComponent<ButtonSound>().onClick.AddListener(() => OnExam(level, index, medal, levelExams[index]));

                if (levelExams[index].IsDone)
                {
                    medal.GetComponent<Image>().sprite = medalSprites[1];
                    medal.GetComponent<ButtonSound>().enabled = true;
                }
                else
                {
                    medal.GetComponent<Image>().sprite = medalSprites[0];
                    medal.GetComponent<ButtonSound>().enabled = false;
                }

                medalGameObjects.Add(medal);
            }
        }

        /// <summary>
        /// pathLevel and index are not used here; the position is found by comparing go against
        /// each medal. If go is not found, number stays 0.
        /// </summary>
        public void OnExam(int pathLevel, int index, GameObject go, MasteryExam exam)
        {
            int number = 0;
            int count = this.medalGameObjects.Count;
            for (int i = 0; i < count; i++)
            {
                if (go == this.medalGameObjects[i])
                {
                    number = i;
                }
            }

            ParentSubjectDetail.Instance.ExamChoice(this.medalGameObjects, number, exam);
        }
    }
}
