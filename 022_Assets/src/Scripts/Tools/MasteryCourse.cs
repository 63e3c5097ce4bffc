/*
 * Groups the mastery levels of one course under its ID and name. UpdateProgress passes the course
 * ID along with the progression because each level looks up exam results by course.
 */
using LibraryProgression;

namespace ApplicationUI
{
    public class MasteryCourse
    {
        public MasteryCourse(int courseID, string courseName, MasteryLevel[] levels)
        {
            this.courseID = courseID;
            this.courseName = courseName;
            this.levels = levels;
        }

        public int CourseID
        {
            get { return courseID; }
        }

        public string CourseName
        {
            get { return courseName; }
        }

        public MasteryLevel[] Levels
        {
            get { return levels; }
        }

        public void UpdateProgress(ProfileProgression profileProgression)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                // Levels are updated in array order, and each one recomputes its own counts
                // independently.
                levels[i].UpdateProgress(courseID, profileProgression);
            }
        }

        private int courseID;
        private string courseName = string.Empty;
        private MasteryLevel[] levels;
    }
}
