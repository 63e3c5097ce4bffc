namespace ApplicationUI
{
    using LibraryContent;
    using LibraryContent.Database;
    using UnityEngine;

    // The level select menu ("screen_LevelSelectMenu"): its course button is set to the course the home menu's
    // learning path button chose, and selects it for the profile.
    public class LevelSelect : MonoBehaviour
    {
        [SerializeField][Tooltip("Button selecting the chosen course.")]
        private CourseButton courseButton = null;

        public void Initialize()
        {
            Course[] courses = ContentApplication.ContentDatabase.GetAllCourses();
            int index = PlayerPrefs.GetInt("LearningLibrary.UI.SelectedCourse", 0);

            if (index < courses.Length)
            {
                courseButton.CourseID = courses[index].ID;
            }
            else
            {
                Debug.LogErrorFormat("No course with index {0}", index);
            }
        }

        public void OnClose()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }
    }
}
