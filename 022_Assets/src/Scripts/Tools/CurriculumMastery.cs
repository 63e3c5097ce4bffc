/*
 * Builds a tree of MasteryCourse, MasteryLevel, MasteryNode and MasteryContent objects, keyed by
 * course ID, from every course the content database returns, then pushes a player's progression
 * down through it. Construction and ReloadCourses rebuild the whole map with fresh objects. Any
 * progress applied earlier is dropped, so LoadProgression has to be called again after a reload.
 */
using System.Collections.Generic;
using LibraryProgression;
using LibraryContent;
using LibraryContent.Database;

namespace ApplicationUI
{
    public class CurriculumMastery
    {
        public CurriculumMastery()
        {
            ReloadCourses();
        }

        public void ReloadCourses()
        {
            CreateMasteryCourses();
        }

        public void LoadProgression(ProfileProgression profileProgression)
        {
            // Each course forwards the same progression to its levels. A null progression makes
            // the levels report zero completed content and clear their exam answers.
            foreach (MasteryCourse masteryCourse in masteryCourses.Values)
            {
                masteryCourse.UpdateProgress(profileProgression);
            }
        }

        private void CreateMasteryCourses()
        {
            masteryCourses.Clear();

            ContentDatabase contentDatabase = ContentApplication.ContentDatabase;
            Course[] courses = contentDatabase.GetAllCourses();

            for (int i = 0; i < courses.Length; i++)
            {
                MasteryCourse course = CreateMasteryCourse(contentDatabase, courses[i]);
                // Indexing instead of Add means a repeated course ID replaces the earlier course
                // rather than throwing.
                masteryCourses[course.CourseID] = course;
            }
        }

        private MasteryCourse CreateMasteryCourse(ContentDatabase contentDatabase, Course course)
        {
            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            MasteryLevel[] masteryLevels = new MasteryLevel[learningPaths.Length];

            for (int i = 0; i < learningPaths.Length; i++)
            {
                LibraryContent.Database.LearningPath learningPath = learningPaths[i];
                string levelName = learningPath.Name;

                if (string.IsNullOrEmpty(levelName))
                {
                    // Unnamed paths get a one-based fallback, so the first path of a course named
                    // "Algebra" becomes "Algebra - Level 1".
                    levelName = string.Format("{0} - Level {1}", course.Name, i + 1);
                }

                masteryLevels[i] = new MasteryLevel(learningPath, levelName);
            }

            MasteryCourse masteryCourse = new MasteryCourse(course.ID, course.Name, masteryLevels);
            return masteryCourse;
        }

        public MasteryCourse GetCourseWithID(int courseID)
        {
            MasteryCourse result = null;
            // A miss leaves result null, so an unknown ID returns null.
            masteryCourses.TryGetValue(courseID, out result);
            return result;
        }

        /// <summary>
        /// Initialised here so it exists before the constructor calls ReloadCourses.
        /// </summary>
        private Dictionary<int, MasteryCourse> masteryCourses = new Dictionary<int, MasteryCourse>();
    }
}
