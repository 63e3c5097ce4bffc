/*
 * Records a course choice for the currently selected profile and writes that profile's bytes to
 * persistence at once. The profiles manager is fetched in Start, so SelectCourse must not be
 * called before Start has run. The course ID is set on the inspector or through CourseID.
 */
namespace ApplicationUI
{
    using Profiles;
    using UnityEngine;
    using UnityEngine.UI;

    // A button that is attached to a course.
    [AddComponentMenu("ApplicationUI/Level Select/Course Button")]
    public class CourseButton : MonoBehaviour
    {
        [SerializeField][Tooltip("ID of the course this button should select.")]
        private int courseID = 0;

        [SerializeField][Tooltip("Image displaying the course icon.")]
        private Image courseImage;

        private ProfilesManager profilesManager = null;

        public int CourseID
        {
            get
            {
                return courseID;
            }
            set
            {
                courseID = value;
            }
        }

        public Image CourseImage
        {
            get
            {
                return courseImage;
            }
            set
            {
                courseImage = value;
            }
        }

        private void Start()
        {
            profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
        }

        public void SelectCourse()
        {
            if (profilesManager.Selection.HasSelectedProfile)
            {
                int selectedProfile = profilesManager.Selection.SelectedProfile;
                // The ID is stored in its string form, so course 3 becomes "3". The whole profile
                // record is then serialised and written, not just the course field.
                profilesManager.Data.SetSelectedCourse(selectedProfile, courseID.ToString());
                ProfilesData.ProfileData data = profilesManager.Data.GetProfileData(selectedProfile);
                profilesManager.Persistence.WriteData(selectedProfile, data.ToBytes());
                Debug.LogFormat("Selected course {0} for profile {1}", courseID, selectedProfile);
            }
            else
            {
                // When no profile is selected, nothing is stored or written; only the error is
                // logged.
                Debug.LogErrorFormat("Can't select course {0}. No profile is selected.", courseID);
            }
        }
    }
}
