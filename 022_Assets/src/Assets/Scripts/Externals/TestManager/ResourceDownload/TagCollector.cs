using UnityEngine;
using System.Collections.Generic;

namespace Exercises.ResourceDownload
{
    /// <summary>
    ///     Summary:
    ///     Collect exercise tag data and return to downloader.
    public class TagCollector
    {
        const string exerciseTrigger = "exercise";

        List<TagData> tagDatabase = new List<TagData>();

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
        }

        void SetNewTag(ParameterData parameterInContent, string contentID)
        {
            string[] answers = parameterInContent.Answers;
            string[] types = parameterInContent.Types;

            TagData tag = new TagData();
            tag.contentID = contentID;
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
