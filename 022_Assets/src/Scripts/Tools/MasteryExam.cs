/*
 * Holds up to three slots of per-question results, plus the expected keywords, for one exam
 * content item. MasteryLevel fills slots 0 to 2 through UpdateAnswers and clears the slots it has
 * no attempts for. The keywords are set once from the content parameters when the exam is created.
 */
using System.Collections.Generic;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using UnityEngine;

namespace ApplicationUI
{
    public class MasteryExam
    {
        public MasteryExam(int contentID)
        {
            isDone = false;
            this.contentID = contentID;
        }

        /// <summary>
        /// Returns the same array as Answers1, the first slot.
        /// </summary>
        public bool[] Answers
        {
            get { return answers1; }
        }

        public bool[] Answers1
        {
            get { return answers1; }
        }

        public bool[] Answers2
        {
            get { return answers2; }
        }

        public bool[] Answers3
        {
            get { return answers3; }
        }

        public string[] Keywords
        {
            get { return keywords; }
        }

        public bool IsDone
        {
            get { return isDone; }
        }

        public int ContentID
        {
            get { return contentID; }
        }

        public void UpdateAnswers(int index, ProfileProgression.ExamResults examResults)
        {
            int[] examAnswers = examResults.Answers;
            int numAnswers = (examAnswers != null) ? examAnswers.Length : 0;
            // Done means the reported answer count equals the answer array length, and a null
            // array counts as zero answers. Each call overwrites this flag, so after several slots
            // are filled it reflects the last call only.
            isDone = examResults.AnswerCount == numAnswers;

            bool[] results = new bool[numAnswers];

            for (int i = 0; i < numAnswers; i++)
            {
                // An answer value of 0 maps to true and any other value maps to false. For answers
                // {0, 2, 0} the slot becomes {true, false, true}.
                results[i] = examAnswers[i] == 0;
            }

            switch (index)
            {
                case 0:
                    answers1 = results;
                    break;
                case 1:
                    answers2 = results;
                    break;
                case 2:
                    answers3 = results;
                    break;
                default:
                    // An out-of-range index only logs and changes no slot, but IsDone has already
                    // been updated above.
                    Debug.LogErrorFormat("Invalid answers index {0}.", index);
                    break;
            }
        }

        public void UpdateKeywords(ContentParameter[] parameters)
        {
            List<string> keywordList = new List<string>();
            int numParameters = (parameters != null) ? parameters.Length : 0;

            for (int i = 0; i < numParameters; i++)
            {
                // The parameter name must match exactly and case-sensitively, and all other
                // parameters are skipped.
                if (string.Equals(parameters[i].Name, "contentanswers"))
                {
                    object value = parameters[i].Value;

                    if (value is string[])
                    {
                        string[] strings = value as string[];

                        if (strings != null && strings.Length > 0)
                        {
                            // Only the first entry of an array value is used, so each matching
                            // parameter adds at most one keyword.
                            keywordList.Add(strings[0]);
                        }
                    }
                    else if (value is string)
                    {
                        keywordList.Add(value as string);
                    }
                }
            }

            // Replaces the previous keywords rather than appending to them.
            keywords = keywordList.ToArray();
        }

        public void ClearAnswers()
        {
            isDone = false;
            answers1 = new bool[0];
            answers2 = new bool[0];
            answers3 = new bool[0];
        }

        /// <summary>
        /// Resets one slot without touching IsDone, and an index outside 0 to 2 is silently
        /// ignored.
        /// </summary>
        public void ClearAnswers(int index)
        {
            switch (index)
            {
                case 0:
                    answers1 = new bool[0];
                    break;
                case 1:
                    answers2 = new bool[0];
                    break;
                case 2:
                    answers3 = new bool[0];
                    break;
            }
        }

        private bool[] answers1 = new bool[0];
        private bool[] answers2 = new bool[0];
        private bool[] answers3 = new bool[0];
        private bool isDone = false;
        private int contentID = -1;
        private string[] keywords = new string[0];
    }
}
