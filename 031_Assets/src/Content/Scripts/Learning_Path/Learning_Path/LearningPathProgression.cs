using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using Accounts;
using BackendAPI;

namespace LearningPath
{
    /// <summary>
    /// Main controller of learning path that provides learning path data list, course and progress information.
    /// Selecting learning path segment level, calculate ui states based on progress, on prepare learning path ui appearance
    /// and buttons.
    /// </summary>
    [AddComponentMenu("Learning Path/Learning Path Progression")]
    public class LearningPathProgression : MonoBehaviour
    {
        /// <summary>
        /// Name of this path. Required for progression.
        /// </summary>
        [SerializeField, Tooltip("Name of this path. Required for progression.")]
        private string pathName = string.Empty;

        /// <summary>
        /// List of path segments.
        /// </summary>
        [SerializeField, Tooltip("List of path segments.")]
        private LearningPath[] pathSegments;

        /// <summary>
        /// Learning path node buttons.
        /// </summary>
        [SerializeField, Tooltip("Learning path node buttons.")]
        private ILearningPathButton[] nodeButtons;

        /// <summary>
        /// Camera controller, set this field to make camera pan to unlocked button.
        /// </summary>
        [SerializeField, Tooltip("Camera controller, set this field to make camera pan to unlocked button.")]
        private LearningPathCameraController cameraController;

        /// <summary>
        /// Override the account purchase lock.
        /// </summary>
        [SerializeField, Tooltip("Override the account purchase lock.")]
        private bool overrideAccountLock = false;

        /// <summary>
        /// Course icon image.
        /// </summary>
        [SerializeField, Tooltip("Course icon image.")]
        private Image courseIconImage;

        /// <summary>
        /// Course that this learning path displays.
        /// </summary>
        private Course course;

        /// <summary>
        /// Preloaded levels of learning path.
        /// </summary>
        private LearningPathLevel[] levels;

        /// <summary>
        /// Optained profile progression.
        /// </summary>
        private ProfileProgression profileProgression;
        
        /// <summary>
        /// Loader that receives progression infomation.
        /// </summary>
        private LearningPathProgressionLoader progressionLoader;

        /// <summary>
        /// Selected level.
        /// </summary>
        private int selectedLevel = 0;

        /// <summary>
        /// Selected button.
        /// </summary>
        private ILearningPathButton selectedButton;

        private int cameraPanUnlockLocation = 1;


        /// <summary>
        /// Readonly name of this path.
        /// </summary>
        public string PathName
        {
            get { return pathName; }
            set { pathName = value; }
        }

        /// <summary>
        /// Readonly property for learning path segments.
        /// </summary>
        public LearningPath[] PathSegments
        {
            get { return pathSegments; }
        }

        /// <summary>
        /// Readonly property for course this learning path displays.
        /// </summary>
        public Course Course
        {
            get { return course; }
        }

        /// <summary>
        /// Test if can move to previous level.
        /// </summary>
        public bool CanMovePreviousLevel
        {
            get { return selectedLevel > 0; }
        }

        /// <summary>
        /// Test if can move to next level.
        /// </summary>
        public bool CanMoveNextLevel
        {
            get { return levels != null && selectedLevel < levels.Length - 1; }
        }

        /// <summary>
        /// Level that is selected.
        /// </summary>
        public int SelectLevel
        {
            get { return selectedLevel; }
        }

        /// <summary>
        /// Update learning path progress
        /// </summary>
        public void UpdateLearningPathProgress()
        {
            if (course == null)
            {
                Debug.LogWarningFormat(gameObject, "No learning course.");
                return;
            }
            
            int unlockedNodeCount = 0;
            cameraPanUnlockLocation = 0;
            ILearningPathButton previousPathButton = null;
            int nodeButtonCount = nodeButtons != null ? nodeButtons.Length : 0;

            for (int i = 0; i < nodeButtonCount; ++i)
            {
                if (previousPathButton == null && selectedLevel > 0)    // checkes for next level controls, ignore on first button
                {
                    if (!AccountHasSubscription() && Course != null && !IsCourseIndividuallyUnlocked(Course.ID))
                    {
                        LearningPathHelper helper = FindObjectOfType<LearningPathHelper>();
                        if (helper != null && helper.PopupPanel != null)
                        {
                            helper.PopupPanel.OpenPopup();
                        }
                        break;
                    }
                    else
                        if (!levels[selectedLevel - 1].IsLevelCompleted(profileProgression))
                        break;
                }

                if (previousPathButton != null)                         // isn't first button
                {
                    if (!previousPathButton.IsButtonCompleted(profileProgression))  // previous button not completed, break the loop
                    {
                        break;
                    }

                    if (!AccountHasSubscription())
                    {
                        if (selectedLevel > 0 || i > 1)
                        {
                            if (Course != null && !IsCourseIndividuallyUnlocked(Course.ID))
                            {
                                LearningPathHelper helper = FindObjectOfType<LearningPathHelper>();
                                if (helper != null && helper.PopupPanel != null)
                                {
                                    helper.PopupPanel.OpenPopup();
                                }
                                break;
                            }
                        }
                    }
                }
                unlockedNodeCount += 1;                             // unlock a single node
                previousPathButton = nodeButtons[i];
                nodeButtons[i].UpdateCompletedStatus(profileProgression);
            }

            cameraPanUnlockLocation = Mathf.Clamp(unlockedNodeCount, 0, nodeButtonCount - 1);
           
            UnlockNodeButtons(unlockedNodeCount);
        }

        private bool IsCourseIndividuallyUnlocked(int courseID)
        {
            AccountManager accountManager = AccountManager.Instance();
            if (accountManager == null)
            {
                return false;
            }
            PurchasedCoursesInformation purchasedCoursesInformation = accountManager.Information.PurchasedCoursesInformation;
            if (purchasedCoursesInformation == null || purchasedCoursesInformation.PurchasedCourses == null)
            {
                return false;
            }
            bool unlocked = false;
            DateTime unlockDate = DateTime.MinValue;

            if (purchasedCoursesInformation.PurchasedCourses.TryGetValue(courseID.ToString(), out unlockDate))
            {
                unlocked = DateTime.UtcNow <= unlockDate;  
                Debug.LogFormat("Course {0} is unlocked: {1} ({2})", courseID, unlocked, unlockDate);
            }
            else
            {
                Debug.LogFormat("No unlock record of {0}.", courseID);
            }
            return unlocked;
        }
        /// <summary>
        /// Move next level.
        /// </summary>
        public void MoveNextLevel()
        {
            if (CanMoveNextLevel)
            {
                selectedLevel += 1;
                MapDataLoader mapLoader = FindObjectOfType<MapDataLoader>();
                if (mapLoader != null)
                {
                    mapLoader.LoadCourse(course.ID, selectedLevel);
                }
                SetContentFromLevel(levels[selectedLevel]);
                UpdateLearningPathProgress();
                PanCameraToHighestUnlockedContent();
            }
        }

        /// <summary>
        /// Move to previous level.
        /// </summary>
        public void MovePreviousLevel()
        {
            if (CanMovePreviousLevel)
            {
                selectedLevel -= 1;
                MapDataLoader mapLoader = FindObjectOfType<MapDataLoader>();
                if (mapLoader != null)
                {
                    mapLoader.LoadCourse(course.ID, selectedLevel);
                }
                SetContentFromLevel(levels[selectedLevel]);
                UpdateLearningPathProgress();
                PanCameraToHighestUnlockedContent();
            }
        }

        /// <summary>
        /// Move to level in sequence.
        /// </summary>
        /// <param name="level">The level of learning path to be navigated to</param>
        public void MoveToLevel(int level)
        {
            selectedLevel = level;
            MapDataLoader mapLoader = FindObjectOfType<MapDataLoader>();
            if (mapLoader != null)
            {
                mapLoader.LoadCourse(course.ID, selectedLevel);
            }
            SetContentFromLevel(levels[selectedLevel]);
            UpdateLearningPathProgress();
            PanCameraToHighestUnlockedContent();
        }

        /// <summary>
        /// Unlock node buttons, certain amount from first button.
        /// </summary>
        /// <param name="progress"></param>
        private void UnlockNodeButtons(int progress)
        {
            int nodeButtonCount = nodeButtons != null ? nodeButtons.Length : 0;

            // normal button
            for (int i = 0; i < nodeButtonCount; ++i)
            {
                ILearningPathButton button = nodeButtons[i];
                ButtonState buttonState = (i < progress) ? ButtonState.Unlocked : ButtonState.Locked;
                button.SetButtonState(buttonState);

                // found first selected button
                if (selectedButton != button && i == progress - 1)
                {
                    SelectButton(button);
                }
            }
        }

        /// <summary>
        /// Select a content from course progression.
        /// </summary>
        /// <param name="button">Button that's been selected</param>
        private void SelectButton(ILearningPathButton button)
        {
            LearningPathHelper helper = FindObjectOfType<LearningPathHelper>();

            // selecting button clicked efect on button in content panel if specified
            if (helper.ButtonsEffect != null)
            {
                helper.ContentsPanel.SetButtonEffect(helper.ButtonsEffect);
                helper.ButtonsEffect.OnButtonClick(button);
            }

            if (button.IsMultipleContent())
            {
                helper.ContentsPanel.ChangeContentNode(button.CourseID, button.Content, button.NodeIndexInCourse);
            }
            else
            {
                helper.ContentsPanel.ChangeContentNode(-1, null, -1);
            }

            LearningPathCameraController cameraController = helper.CameraController;
            if (cameraController != null)
            {
                Bounds bounds = button.GetVisibleBounds();
                cameraController.TargetPosition = bounds.center;
            }

            selectedButton = button;
        }

        /// <summary>
        /// Create levels from course.
        /// </summary>
        /// <param name="course"></param>
        /// <returns></returns>
        private LearningPathLevel[] CreateLevelsFromCourse(Course course)
        {
            List<LearningPathLevel> levelList = new List<LearningPathLevel>();
            int nodeIndexStart = 0;
            foreach(LibraryContent.Database.LearningPath level in course.LearningPaths)
            {
                LearningPathLevel pathLevel = new LearningPathLevel();
                pathLevel.Course = course;
                Content[] levelContents = level.Contents;
                int levelContentCount = levelContents.Length;
                pathLevel.LevelIndex = levelList.Count;
                pathLevel.NodeIndexStart = nodeIndexStart;
                pathLevel.Contents = new Content[levelContentCount];
                Array.Copy(levelContents, 0, pathLevel.Contents, 0, levelContentCount);

                pathLevel.PrepareContentNodes(level, nodeButtons);

                levelList.Add(pathLevel);
                nodeIndexStart += level.NodeCount;
            }
            return levelList.ToArray();
        }

        /// <summary>
        /// Set buttons from level.
        /// </summary>
        /// <param name="level"></param>
        private void SetContentFromLevel(LearningPathLevel level)
        {
            Content[][] contentNodes = level.ContentNodes;
            int nodeIndexStart = level.NodeIndexStart;
            int mapNodeCount = contentNodes != null ? contentNodes.Length : 0;
            int nodeButtonCount = nodeButtons != null ? nodeButtons.Length : 0;

            for (int i = 0; i < nodeButtonCount; ++i)
            {
                ILearningPathButton button = nodeButtons[i];
                button.SetLearningPathIndex(level.LevelIndex);
                button.SetNodeIndex(i);
                button.SetNodeIndexInCourse(nodeIndexStart + i);
                button.SetCourseID(level.Course.ID);

                // button has associated content
                if (i < contentNodes.Length && contentNodes[i].Length > 0)
                {
                    Content[] nodeContents = contentNodes[i];
                    if(button.IsMultipleContent())
                    {
                        button.SetContent(nodeContents);
                    }
                    else
                    {
                        button.SetContent(nodeContents[0]);
                    }
                }
            }

            if (nodeButtonCount != mapNodeCount)
            {
                Debug.LogWarningFormat("Content node count in level doesn't match path button count ({0} / {1}).", mapNodeCount, nodeButtonCount);
            }
        }

        /// <summary>
        /// Pan the camera to highest unlocked content.
        /// </summary>
        public void PanCameraToHighestUnlockedContent()
        {
            if(cameraController == null)
            {
                return;
            }

            if(cameraPanUnlockLocation == -1)
            {
                return;
            }

            if(nodeButtons != null && nodeButtons.Length > cameraPanUnlockLocation)
            {
                Bounds bounds = nodeButtons[cameraPanUnlockLocation].GetVisibleBounds();
                cameraController.TargetPosition = bounds.center;
            }
        }

        /// <summary>
        /// Set profile progression.
        /// </summary>
        /// <param name="profileProgression"></param>
        public void SetProfileProgression(ProfileProgression profileProgression)
        {
            this.profileProgression = profileProgression;

            LearningPathHelper helper = FindObjectOfType<LearningPathHelper>();
            if (helper != null && helper.ContentsPanel != null)
            {
                helper.ContentsPanel.UpdateCompleteStatus(profileProgression);
            }

            // update selected level
            selectedLevel = SelectLevelFromProgress();
            Debug.LogFormat("Selected level {0} based on progress.", selectedLevel);
            if (selectedLevel >= 0 && selectedLevel < levels.Length)
            {
                MapDataLoader mapLoader = FindObjectOfType<MapDataLoader>();
                if (mapLoader != null)
                {
                    mapLoader.LoadCourse(course.ID, selectedLevel);
                }
                SetContentFromLevel(levels[selectedLevel]);
            }
        }

        /// <summary>
        /// Set selected path segments. Retrieve button instances for progress. (use editor action to do this)
        /// </summary>
        /// <param name="pathSegments"></param>
        public void SetPathSegments(LearningPath[] pathSegments)
        {
            // equal, no operation
            if (this.pathSegments == pathSegments)
                return;

            this.pathSegments = pathSegments;
            CollectButtonsFromPathSegments();
        }

        /// <summary>
        /// Set course.
        /// </summary>
        /// <param name="course"></param>
        public void SetCourse(Course course)
        {
            // equal, no operation
            if (this.course == course)
                return;

            this.course = course;     // set course
            levels = CreateLevelsFromCourse(course);    // create levels based on course
            Debug.LogFormat("Created {0} levels for course {1}", levels.Length, course.ID);
            UpdateCourseIcon();
            progressionLoader.Reload();

            PanCameraToHighestUnlockedContent();
        }

        private void UpdateCourseIcon()
        {
            if (courseIconImage != null && course != null)
            {
                IconManager iconManager = ContentApplication.IconManager;
                bool isDefaultIcon = false;
                Sprite icon = iconManager.GetIconSync(course, out isDefaultIcon);
                courseIconImage.sprite = icon;

                // if didn't get the icon immediately get from async
                if (icon == null || isDefaultIcon)
                {
                    if (course.HasIcon)
                    {
                        iconManager.GetIconAsync(course, (iconCourse, iconSprite, resultIconIsDefault) =>
                        {
                            if (courseIconImage != null)
                                courseIconImage.sprite = iconSprite;

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Select path level from progression.
        /// </summary>
        /// <returns></returns>
        private int SelectLevelFromProgress()
        {
            int targetLevel = 0;

            // find tier that we need to at
            for (int i = 0; i < levels.Length; ++i)
            {
                // find the path not finished
                if (!levels[i].IsLevelCompleted(profileProgression))
                    break;

                // count through paths
                targetLevel += 1;
            }

            return Mathf.Clamp(targetLevel, 0, levels.Length - 1);
        }

        /// <summary>
        /// Unsubscribe button events
        /// </summary>
        private void UnsubscribeButtonEvents()
        {
            int buttonCount = nodeButtons != null ? nodeButtons.Length : 0;
            for (int i = 0; i < buttonCount; ++i)
            {
                ILearningPathButton button = nodeButtons[i];
                if (button.IsMultipleContent())
                {
                    button.UnsubscribeOnPressed(SelectButton);
                }
            }
        }

        /// <summary>
        /// Subscribe button events
        /// </summary>
        private void SubscribeButtonEvents()
        {
            // subscribe node button events
            int buttonCount = nodeButtons != null ? nodeButtons.Length : 0;
            for (int i = 0; i < buttonCount; ++i)
            {
                ILearningPathButton button = nodeButtons[i];
                if (button.IsMultipleContent())
                {
                    button.SubscribeOnPressed(SelectButton);
                }
            }
        }

        /// <summary>
        /// Call to collect nodes
        /// </summary>
        private void CollectButtonsFromPathSegments()
        {
            // unsubscribe if there are old buttons
            UnsubscribeButtonEvents();

            // combine node segments
            int segmentCount = pathSegments != null ? pathSegments.Length : 0;
            List<ILearningPathButton> nodeButtonList = new List<ILearningPathButton>();
            for (int i = 0; i < segmentCount; ++i)
            {
                LearningPath pathSegment = pathSegments[i];
                if (pathSegment == null || pathSegment.Buttons == null)
                    continue;

                nodeButtonList.AddRange(pathSegment.Buttons);
            }
            nodeButtons = nodeButtonList.ToArray();

            // subscribe events
            SubscribeButtonEvents();
        }

        /// <summary>
        /// Check if the account has subscription.
        /// </summary>
        /// <returns></returns>
        private bool AccountHasSubscription()
        {
            if (overrideAccountLock)
            {
                return true;
            }
            else
            {
                bool subscriptionValid = false;

                AccountManager accountManager = AccountManager.Instance();
                if (accountManager != null && accountManager.Information.SubscriptionInformation != null)
                {
                    SubscriptionInformation subscriptionInformation = accountManager.Information.SubscriptionInformation;
                    subscriptionValid = subscriptionInformation.Type != SubscriptionType.None &&
                        DateTime.Now < subscriptionInformation.ExpireDate;
                }

                return subscriptionValid;
            }
        }

        private void OnEnable()
        {
            progressionLoader = new LearningPathProgressionLoader(this);
            CollectButtonsFromPathSegments();
        }
        private void Update()
        {
            progressionLoader.ReloadIfProfileChanged();
            if (progressionLoader.HasProgressUpdated)
            {
                progressionLoader.Reload();
            }
        }
    }
}
