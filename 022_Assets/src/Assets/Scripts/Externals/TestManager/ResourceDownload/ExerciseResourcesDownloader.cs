/*
 * Runs a one-time resource pick for a fixed course on the first frame. It collects the course's
 * tags, seeds a rule object with each distinct content id, then passes all the tags to it. The
 * seeding must come first, because shared resources are registered only for seeded ids.
 */
using System.Linq;
using UnityEngine;
using Exercises;

namespace Exercises.ResourceDownload
{
    class ExercieseResourcesDownloader : MonoBehaviour
    {
        bool isStart = false;

        // Update is called once per frame
        void Update()
        {
            // The flag limits this to the first Update call.
            if (!isStart)
            {
                isStart = true;
                DownloadExerciseResources("learn_to_read.prek2");
            }
        }


        /// <summary>
        /// Download resources of exercise in course.
        /// </summary>
        /// <param name="courseID">Course identity in downloadable.xml.</param>
        public void DownloadExerciseResources(string courseID)
        {
            // Only the empty string is rejected here, not null.
            if(courseID == string.Empty)
            {
                Debug.LogWarning("No courseID in DownloadExerciseResources");
                return;
            }

            TagCollector tagCollector = new TagCollector();
            tagCollector.CollectTagsByCourse(courseID);

            TagData[] tagData = tagCollector.TagDatabase;
            if (tagData == null)
            {
                return;
            }
            ExerciseTagRules tagRules = new ExerciseTagRules();
            // Distinct is required because seeding adds each id as a dictionary key, and a
            // duplicate key would throw.
            tagRules.InitializeContentType(tagData.Select(tag => tag.contentID).Distinct().ToArray());
            tagRules.PickoutDownloadDataByExercise(tagData);
        }
    }

}
