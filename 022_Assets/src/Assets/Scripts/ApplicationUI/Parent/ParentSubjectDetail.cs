/*
 * Builds, fills and tears down a popup that shows one course's progress as columns of medals, plus
 * an exam popup listing per-keyword results. Start must run first: it creates the mastery data,
 * publishes Instance and hides the popup. Initialize looks up the course by CourseID, fills the
 * header, then creates one column item per course level and pads the row to three columns with
 * empty items. A medal click in a column goes through Instance to ExamChoice, which rebuilds the
 * exam rows via ExamShow and restyles every column's medals. OnClose destroys the columns, and the
 * deactivation it causes runs OnDisable, which destroys the exam rows.
 */
using System.Collections.Generic;
using Accounts;
using LibraryProgression;
using Localization;
using Profiles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ApplicationUI
{
    /// <summary>
    /// Parent subject popup.
    /// </summary>
    public class ParentSubjectDetail : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; column items reach this popup through it from their medal click handlers.
        /// If several instances start, the last one to run Start wins.
        /// </summary>
        public static ParentSubjectDetail Instance;

        [SerializeField]
        [Tooltip("Prefabs main scroll gameobject")]
        private GameObject pfMainScrollItem = null;

        [SerializeField]
        [Tooltip("Prefabs exam item gameobject")]
        private GameObject pfExamOX = null;

        /// <summary>
        /// ExamShow reads index 0 for no recorded answer, 1 for a true answer and 2 for a false
        /// one, so at least three sprites are needed.
        /// </summary>
        [SerializeField]
        [Tooltip("Image O or X")]
        private Sprite[] oxSprites = new Sprite[0];

        /// <summary>
        /// Index 0 marks an exam not done, 1 a done exam and 2 the medal just chosen in ExamChoice.
        /// </summary>
        [SerializeField]
        [Tooltip("Image step medal")]
        private Sprite[] medalSprites = new Sprite[0];

        [SerializeField]
        [Tooltip("Exam popup gameobject")]
        private GameObject examPopup = null;

        [SerializeField]
        [Tooltip("Scroll content main")]
        private GameObject mainScrollContent = null;

        [SerializeField]
        [Tooltip("Scroll content exam")]
        private GameObject examScrollContent = null;

        /// <summary>
        /// Two alternative header images; Initialize shows element 0 when the computed course index
        /// is below 5 and element 1 otherwise.
        /// </summary>
        [SerializeField]
        [Tooltip("Main icon image")]
        private Image[] mainImage = new Image[0];

        [SerializeField]
        [Tooltip("Main title text")]
        private Text mainTitle = null;

        [SerializeField]
        [Tooltip("Exam box image")]
        private Image examImage = null;

        [SerializeField]
        [Tooltip("Main medal count text")]
        private Text mainMedal = null;

        [SerializeField]
        [Tooltip("Main game count text")]
        private Text mainCount = null;

        [SerializeField]
        [Tooltip("Title text.")]
        private Text titleText = null;

        [SerializeField]
        [Tooltip("Title number text.")]
        private Text titleNumber = null;

        [SerializeField]
        [Tooltip("Keyword change color image.")]
        private Image detailTitle = null;

        [SerializeField]
        [Tooltip("Main title colors.")]
        private string[] mainTitleNames = null;

        /// <summary>
        /// Entries 0 to 4 belong to the first subject's five courses; entries 5 to 9 are shared by
        /// every other subject and are picked by course position.
        /// </summary>
        [SerializeField]
        [Tooltip("Placeholde image sprites.")]
        private Sprite[] titleTexture = null;

        [SerializeField]
        [Tooltip("Course number colors.")]
        private Sprite[] examSprites = null;

        [SerializeField]
        [Tooltip("Course colors.")]
        private Color[] courseColor = null;

        [SerializeField]
        [Tooltip("Course number colors.")]
        private Color[] courseNumberColor = null;

        [SerializeField]
        [Tooltip("Course colors.")]
        private Color[] detailCourseColors = null;

        /// <summary>
        /// Supplies SubjectIndex, which selects the exam sprite, main title and detail colors.
        /// </summary>
        [SerializeField]
        [Tooltip("ParentSubject Popup GameObject ")]
        private ParentSubject parentSubjectInstance = null;

        /// <summary>
        /// Created in Start; Initialize and ExamChoice dereference it, so they must not run before
        /// Start.
        /// </summary>
        private CurriculumMastery mastery = null;

        /// <summary>
        /// Rows of the exam popup; emptied and destroyed both in ExamShow before a rebuild and in
        /// OnDisable.
        /// </summary>
        private List<GameObject> oxLists = new List<GameObject>();
        /// <summary>
        /// One column per course level, added in level order; ExamChoice relies on position i
        /// matching course.Levels[i].
        /// </summary>
        private List<GameObject> pathLists = new List<GameObject>();
        /// <summary>
        /// Padding columns are kept apart so ExamChoice never looks up a level for them.
        /// </summary>
        private List<GameObject> pathEmptyLists = new List<GameObject>();

        public List<datailData> detailDatas = new List<datailData>();

        private int courseID = 0;

        public int CourseID { get { return this.courseID; } set { this.courseID = value; } }

        // Index of the course whose popup is shown.
        public int PopupIndex { get; set; }

        private void Start()
        {
            if (mastery == null)
            {
                mastery = new CurriculumMastery();
            }

            Instance = this;
            // Hides the exam popup before the popup itself is deactivated.
            ExamClose();
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every deactivation, including the one in OnClose, so each opening starts with no
        /// exam rows; columns are left to OnClose.
        /// </summary>
        private void OnDisable()
        {
            if (oxLists.Count > 0)
            {
                for (int i = 0, max = oxLists.Count; i < max; i++)
                {
                    Destroy(oxLists[i]);
                }
            }

            oxLists.Clear();
        }

        /// <summary>
        /// The three counts are only displayed; the course itself comes from CourseID. If no course
        /// matches, a notice is shown and the popup stays hidden. New columns are appended to
        /// pathLists, so earlier ones go away only through OnClose.
        /// </summary>
        public void Initialize(int medalCount, int mainCount, int mainMaxCount)
        {
            var course = this.mastery.GetCourseWithID(CourseID);
            if (course == null)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("COMING_SOON"));
                return;
            }

            int subCategory = parentSubjectInstance.SubjectIndex;

            // Pads to at least three digits: 7 becomes "007", 1234 stays "1234".
            mainMedal.text = string.Format("{0:000}", medalCount);
            // Rich text colors the current count: 3 and 10 give "<color=#0df1ff>3</color>/10".
            this.mainCount.text = string.Format("<color=#0df1ff>{0}</color>/{1}", mainCount, mainMaxCount);

            examImage.sprite = examSprites[subCategory];

            // main scroll item 生成
            var pathCount = course.Levels.Length;
            // Ends equal to the number of levels, or 0 when the course has none.
            var lastInstanced = 0;
            for (int pathIndex = 0; pathIndex < pathCount; pathIndex++)
            {
                GameObject main = Instantiate(pfMainScrollItem, mainScrollContent.transform);
                main.GetComponent<ParentSubjectDetailItem>().Initialize(pathIndex, course);
                pathLists.Add(main);

                lastInstanced = pathIndex + 1;
            }

            // Tops the row up to three columns: two levels get one empty item, five levels get
            // none.
            if (lastInstanced < 3)
            {
                for (var emptyColumnIndex = lastInstanced;
                    emptyColumnIndex < 3;
                    emptyColumnIndex++)
                {
                    GameObject main = Instantiate(pfMainScrollItem, mainScrollContent.transform);
                    main.GetComponent<ParentSubjectDetailItem>().EmptyInitialize();
                    pathEmptyLists.Add(main);
                }
            }

            // Treats each subject as five courses with CourseID counting from 1. Subject 0, course
            // 3 gives 2, so the first image shows titleTexture[2]. Subject 2, course 4 gives 13,
            // so count is 3: the second image shows titleTexture[8], the colors come from element
            // 3 and the number reads "4".
            int index = subCategory * 5 + (CourseID - 1);
            // Only the first subject's courses land here; this branch leaves the title text colors
            // and number untouched.
            if (index < 5)
            {
                mainImage[0].gameObject.SetActive(true);
                mainImage[1].gameObject.SetActive(false);

                mainImage[0].sprite = titleTexture[index];
            }
            else
            {
                int count = index % 5;

                mainImage[0].gameObject.SetActive(false);
                mainImage[1].gameObject.SetActive(true);

                mainImage[1].sprite = titleTexture[count + 5];
                titleText.color = courseColor[count];
                titleNumber.color = courseNumberColor[count];
                titleNumber.text = string.Format("{0}", count + 1);
            }

            mainTitle.text = mainTitleNames[subCategory];
            mainTitle.color = detailCourseColors[parentSubjectInstance.SubjectIndex];
            detailTitle.color = detailCourseColors[parentSubjectInstance.SubjectIndex];

            // exams 초기화
            ExamClose();
            OnShow();
        }

        public void OnSendEmail()
        {
        }

        /// <summary>
        /// Destroys the real and padding columns, then deactivates the popup, which triggers
        /// OnDisable to clear the exam rows.
        /// </summary>
        public void OnClose()
        {
            if (pathLists.Count > 0)
            {
                for (int i = 0, max = pathLists.Count; i < max; i++)
                {
                    Destroy(pathLists[i]);
                }
            }

            pathLists.Clear();

            if (pathEmptyLists.Count > 0)
            {
                for (int i = 0, max = pathEmptyLists.Count; i < max; i++)
                {
                    Destroy(pathEmptyLists[i]);
                }
            }

            pathEmptyLists.Clear();

            this.gameObject.SetActive(false);
        }

        public void OnShow()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Rebuilds the exam list with one row per keyword, each showing three attempts. A row past
        /// the end of an answer array gets the blank sprite: with 4 keywords and Answers1 {true,
        /// false}, the first column shows sprites 1, 2, 0, 0.
        /// </summary>
        public void ExamShow(MasteryExam exam)
        {
            if (oxLists.Count > 0)
            {
                for (int i = 0, max = oxLists.Count; i < max; i++)
                {
                    Destroy(oxLists[i]);
                }
            }

            oxLists.Clear();

            // Returns the exam list to its start position on every rebuild.
            examScrollContent.transform.localPosition = new Vector2(0, 0);

            var count = exam.Keywords.Length;
            for (int i = 0; i < count; i++)
            {
                var oxGo = Instantiate(this.pfExamOX, examScrollContent.transform);

                // The row prefab must contain children at "Title/Text", "Title", "1st/Answers",
                // "2nd/Answers" and "3rd/Answers"; Find returns null otherwise, and GetComponent
                // on that null throws.
                oxGo.transform.Find("Title/Text").GetComponent<Text>().text = string.Format("{0}", exam.Keywords[i]);
                oxGo.transform.Find("Title").GetComponent<Image>().color = detailCourseColors[parentSubjectInstance.SubjectIndex];

                if (i < exam.Answers1.Length)
                {
                    if (exam.Answers1[i])
                    {
                        oxGo.transform.Find("1st/Answers").GetComponent<Image>().sprite = oxSprites[1];
                    }
                    else
                    {
                        oxGo.transform.Find("1st/Answers").GetComponent<Image>().sprite = oxSprites[2];
                    }
                }
                else
                {
                    oxGo.transform.Find("1st/Answers").GetComponent<Image>().sprite = oxSprites[0];
                }

                if (i < exam.Answers2.Length)
                {
                    if (exam.Answers2[i])
                    {
                        oxGo.transform.Find("2nd/Answers").GetComponent<Image>().sprite = oxSprites[1];
                    }
                    else
                    {
                        oxGo.transform.Find("2nd/Answers").GetComponent<Image>().sprite = oxSprites[2];
                    }
                }
                else
                {
                    oxGo.transform.Find("2nd/Answers").GetComponent<Image>().sprite = oxSprites[0];
                }

                if (i < exam.Answers3.Length)
                {
                    if (exam.Answers3[i])
                    {
                        oxGo.transform.Find("3rd/Answers").GetComponent<Image>().sprite = oxSprites[1];
                    }
                    else
                    {
                        oxGo.transform.Find("3rd/Answers").GetComponent<Image>().sprite = oxSprites[2];
                    }
                }
                else
                {
                    oxGo.transform.Find("3rd/Answers").GetComponent<Image>().sprite = oxSprites[0];
                }

                this.oxLists.Add(oxGo);
            }

            this.examPopup.SetActive(true);
        }

        public void ExamClose()
        {
            examPopup.SetActive(false);
        }

        /// <summary>
        /// Called with the clicked column's medal list and the clicked medal's position. The exam
        /// rows are rebuilt first. Every column's medals are then reset to done or not done, so a
        /// highlight left in another column is cleared. Finally only the chosen medal gets the
        /// highlight sprite.
        /// </summary>
        public void ExamChoice(List<GameObject> medals, int number, MasteryExam exam)
        {
            ExamShow(exam);

            MasteryCourse course = this.mastery.GetCourseWithID(this.CourseID);

            var columnCount = pathLists.Count;
            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                ParentSubjectDetailItem item = pathLists[columnIndex].gameObject.GetComponent<ParentSubjectDetailItem>();

                // Uses the column's position as the level index, which holds because Initialize
                // adds columns in level order.
                var level = course.Levels[columnIndex];
                
                var medalCount = item.medalGameObjects.Count;
                var itemCourseExams = level.Exams;

                for (int medalIndex = 0; medalIndex < medalCount; medalIndex++)
                {
                    // Each column has exactly one medal per exam of its level, so medalIndex stays
                    // within Exams.
                    if (itemCourseExams[medalIndex].IsDone)
                    {
                        item.medalGameObjects[medalIndex].gameObject.GetComponent<Image>().sprite = medalSprites[1];
                        // Matches the column item's own setup: done exams get the ButtonSound
                        // component enabled, the rest disabled.
                        item.medalGameObjects[medalIndex].gameObject.GetComponent<ButtonSound>().enabled = true;
                    }
                    else
                    {
                        item.medalGameObjects[medalIndex].gameObject.GetComponent<Image>().sprite = medalSprites[0];
                        item.medalGameObjects[medalIndex].gameObject.GetComponent<ButtonSound>().enabled = false;
                    }
                }
            }

            var count = medals.Count;

            // Only the medal at position number changes; every other medal keeps the sprite set
            // above.
            for (int i = 0; i < count; i++)
            {
                if (i == number)
                {
                    medals[i].GetComponent<Image>().sprite = medalSprites[2];
                }
            }
        }

        public class datailData
        {
            public List<int> progress = new List<int>();

            public int mainMedalCount = 0;
            public int mainGameCount = 0;
        }
    }
}
