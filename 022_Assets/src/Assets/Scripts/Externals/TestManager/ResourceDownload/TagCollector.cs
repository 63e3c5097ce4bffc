/*
 * Builds a flat list of tag entries for one course's exercises. CollectTagsByCourse looks the
 * course up in the content database and walks every activity in each learning path. It merges the
 * answer and type parameters of activities with the same type name into one ParameterData. After
 * repeats are removed, each merged exercise that has answers becomes tag entries, which
 * TagDatabase hands out as an array. Each collection call discards the entries of the previous
 * one.
 */
using UnityEngine;
using System.Collections.Generic;
using LibraryContent;
using LibraryContent.Database;

namespace Exercises.ResourceDownload
{
    /// <summary>
    ///     Summary:
    ///     Collect exercise tag data and return to downloader.
    public class TagCollector
    {
        /// <summary>
        /// Prefix of every generated exercise id.
        /// </summary>
        const string exerciseTrigger = "exercise";

        List<TagData> tagDatabase = new List<TagData>();

        /// <summary>
        /// Returns null, with a warning, when nothing has been collected. Otherwise it returns a
        /// new array copied from the list.
        /// </summary>
        public TagData[] TagDatabase
        {
            get
            {
                if(tagDatabase.Count == 0)
                {
                    Debug.LogWarning("No tag data in database");
                    return null;
                }

                return tagDatabase.ToArray();
            }
        }

        public void CollectTagsByCourse(string courseID)
        {
            // Cleared first, so an unknown course leaves the database empty rather than holding
            // the previous course's tags.
            tagDatabase.Clear();

            Course course = ContentApplication.ContentDatabase.GetCourseByLegacyID(courseID);
            if (course == null)
            {
                Debug.LogWarning("No course in content database : " + courseID);
                return;
            }

            //Parameters of the course's exercises, gathered per exercise id (ex. exercise_fill_paint)
            Dictionary<string, ParameterData> exercises = new Dictionary<string, ParameterData>();
            foreach (var path in course.LearningPaths)
            {
                foreach (Content content in path.Contents)
                {
                    if (content.MediaType != MediaType.Activity)
                    {
                        continue;
                    }

                    // Lowercases the type name and turns spaces into underscores, so type name
                    // "Fill Paint" gives "exercise_fill_paint". Activities sharing a type name, in
                    // any path, share one entry.
                    string exerciseID = exerciseTrigger + "_" + content.TypeName.ToLowerInvariant().Replace(' ', '_');
                    if (!exercises.ContainsKey(exerciseID))
                    {
                        exercises.Add(exerciseID, new ParameterData());
                    }
                    // A missing parameter yields null, which AddAnswers and AddTypes ignore.
                    exercises[exerciseID].AddAnswers(GetParameterStrings(content, "contentanswers"));
                    exercises[exerciseID].AddTypes(GetParameterStrings(content, "contenttype"));
                }
            }

            foreach (var exercise in exercises)
            {
                exercise.Value.RemoveDuplicatedValue();
                // Exercises where none of the activities carried answers produce no tags.
                if (exercise.Value.Answers != null)
                {
                    SetNewTag(exercise.Value, exercise.Key);
                }
            }
        }

        /// <summary>
        /// Returns the value of the first parameter whose name matches exactly. A string[] value is
        /// passed through as is, and any other value becomes a one-element array of its ToString
        /// text. Returns null when no parameter has that name, and also when Parameters is null.
        /// </summary>
        static string[] GetParameterStrings(Content content, string name)
        {
            ContentParameter[] parameters = content.Parameters ?? new ContentParameter[0];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Name == name)
                {
                    return parameters[i].Value as string[] ?? new string[] { parameters[i].Value.ToString() };
                }
            }
            return null;
        }

        void SetNewTag(ParameterData parameterInContent, string contentID)
        {
            string[] answers = parameterInContent.Answers;
            string[] types = parameterInContent.Types;

            TagData tag = new TagData();
            tag.contentID = contentID;
            // Adds one entry per answer, with answer set to that answer. After the inner loop,
            // type holds the last element of types, or is left unset when types is null.
            for (int i = 0; i < answers.Length; i++)
            {
                tag.answer = answers[i];
                if (types != null)
                {
                    for (int j = 0; j < types.Length; j++)
                    {
                        tag.type = types[j];
                    }
                }
                tagDatabase.Add(tag);
            }
        }
    }

}
