/*
 * Static store, kept for the app's lifetime, holding the content list, the user's progress and the
 * question list. Loader components fill it: ContentObjectLoader calls AddContents with
 * initialization on, which applies the current userData to the contents, sorts them and sets
 * initailzed, the flag ClipListing polls. userData must therefore be set before that call, or
 * unlocks and play counts from it are not applied. Purchases and play counts update both the
 * Content objects and userData.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace QuickClips
{
    //Static class
    public static class ContentDataBase
    {
        public static List<Content> contentData = new List<Content>();
        public static UserData userData = new UserData();
        public static List<Question> questData = new List<Question>();

        /// <summary>
        /// Set only by AddContents when initailze is true; nothing here clears it again.
        /// </summary>
        public static bool initailzed = false;

        public static void AddNewKeys(int keys)
        {
            userData.KeyData.AddNewKeys(keys);
        }

        public static void SetUserData(UserData user)
        {
            userData = user;
        }

        /// <summary>
        /// Without reset the questions are appended, so loading twice keeps duplicate IDs;
        /// FindQuestDataByID then returns the first.
        /// </summary>
        public static void SetQuestionData(Question[] questions, bool reset = false)
        {
            if (reset) questData.Clear();
            for (int i = 0; i < questions.Length; i++)
                questData.Add(questions[i]);
        }

        /// <summary>
        /// Copies the list to an array on every call and returns the first match, or null when no
        /// ID matches.
        /// </summary>
        public static Question FindQuestDataByID(string id)
        {
            return Array.Find(questData.ToArray(), quest =>
            {
                return quest.ID == id;
            });
        }

        public static Content FindContentByID(string id)
        {
            return Array.Find(contentData.ToArray(), content =>
            {
                return content.ID == id;
            });
        }

        /// <summary>
        /// An unknown id returns false without spending a key. Otherwise one key is recorded
        /// against this content in userData, and unlocking succeeds only when that recorded count
        /// equals the content's cost.
        /// </summary>
        public static bool BuyContent(Content content)
        {
            if (FindContentByID(content.ID) == null)
            {
                Debug.LogWarning("No Content with id : " + content.ID);
                return false;
            }

            userData.UseOneKey(content.ID);
            return FindContentByID(content.ID).UnlockContent(userData.FindContentByID(content.ID).UsedKeys);
        }

        public static void AddContent(Content content)
        {
            contentData.Add(content);
        }

        public static void AddContentAt(Content content, int index)
        {
            contentData.Insert(index, content);
        }

        public static void AddContents(Content[] contents, bool reset = false, bool initailze = false)
        {
            if (reset) contentData.Clear();

            // Sorts the passed array in place. Without reset, only the appended block is ordered,
            // not the whole list.
            Array.Sort(contents, (a, b) =>
            {
                return a.SortingKey - b.SortingKey;
            });

            for (int i = 0; i < contents.Length ; i++)
                AddContent(contents[i]);

            // User data can unlock contents and change play counts, which changes SortingKey, so
            // the whole list is sorted again afterwards.
            if (initailze)
            {
                ApplyUserDataInContentData();
                contentData.Sort((a, b) =>
                {
                    return a.SortingKey - b.SortingKey;
                });
                initailzed = true;
            }
        }

        public static void ApplyUserDataInContentData()
        {
            //Check to unlock Contents by user datas
            for (int i = 0; i < userData.UserContents.Length; i++)
            {
                UserContent uContent = userData.UserContents[i];
                for (int j = 0; j < contentData.Count; j++)
                {
                    Content content = contentData[j];

                    // Unlocks when the recorded keys reach at least the cost. The break stops at
                    // the first content with this ID.
                    if (uContent.ContentID == content.ID && uContent.UsedKeys >= content.Keys)
                    {
                        content.State = Helper.ContentState.UNLOCKED;
                        //Assing Play times
                        content.PlayTimes = uContent.PlayTimes;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the union of contents matching any listed type or any listed difficulty, in
        /// database order. An empty array matches nothing on its side.
        /// </summary>
        public static Content[] GetContentsByTriggers(Helper.ContentType[] types, Helper.Difficult[] levels)
        {
            //This will be added conent data
            List<Content> boughtContents = new List<Content>();

            #region For LOOP
            for (int i = 0; i < contentData.Count; i++)
            {
                Content c = contentData[i];
                for (int j = 0; j < types.Length; j++)
                {
                    if (types[j] == c.ContentType)
                    {
                        boughtContents.Add(c);
                    }
                }
                for (int j = 0; j < levels.Length; j++)
                {
                    if (levels[j] == c.Difficult)
                    {
                        boughtContents.Add(c);
                    }
                }
            } 
            #endregion
            // A content matching both a type and a difficulty was added twice; this keeps its
            // first occurrence.
            RemoveDuplicatedData(ref boughtContents);
            return boughtContents.ToArray();
        }

        /// <summary>
        /// Content does not override Equals, so Contains compares references. This is quadratic in
        /// the list length.
        /// </summary>
        private static void RemoveDuplicatedData(ref List<Content> contents)
        {
            List<Content> removed = new List<Content>();
            for (int i = 0; i < contents.Count; i++)
            {
                Content c = contents[i];

                if (!removed.Contains(c))
                {
                    removed.Add(c);
                }
            }
            contents = removed;
        }

        public static void AddPlayTimeByID(string contentId)
        {
            // FindContentByID returns null for an unknown id, and calling AddPlayTime on it then
            // throws before userData is updated.
            FindContentByID(contentId).AddPlayTime();
            userData.AddPlayTimeByID(contentId);
        }

        /// <summary>
        /// Relocks every content but leaves each Content's PlayTimes as it is; userData's keys are
        /// reset with 10 and its per-content records cleared.
        /// </summary>
        public static void ResetData()
        {
            //Lock all contents
            for (int i = 0; i < contentData.Count; i++)
            {
                contentData[i].State = Helper.ContentState.LOCKED;
            }

            //Reset user data
            userData.ResetKeyData(10);
            userData.ResetUserContents();
        }
    }
}
