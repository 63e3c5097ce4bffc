/*
 * Asset keeping the user's key counts and a record per content. Records are found by content ID
 * and created on the first lookup, so UseOneKey and AddPlayTimeByID work for any ID. A key is
 * spent only while AbleKeys is above zero.
 */
using System;
using UnityEngine;

namespace QuickClips
{
    public class UserData : ScriptableObject
    {
        [SerializeField] private KeyData keyData = new KeyData();
        [SerializeField] private UserContent[] userContents = new UserContent[0];

        public KeyData KeyData { get { return keyData; } }
        public UserContent[] UserContents { get { return userContents; } }

        //The user's data of a content, added when the content has none yet
        public UserContent FindContentByID(string id)
        {
            UserContent content = Array.Find(userContents, c => c.ContentID == id);
            if (content == null)
            {
                content = new UserContent(id);
                // Array.Resize puts a one-longer copy into userContents, so an array taken from
                // UserContents earlier doesn't get the new record.
                Array.Resize(ref userContents, userContents.Length + 1);
                userContents[userContents.Length - 1] = content;
            }
            return content;
        }

        public void UseOneKey(string id)
        {
            // With no key left, neither the key counts nor the content's record change.
            if (keyData.AbleKeys <= 0)
            {
                Debug.LogWarning("No key left for content   id : " + id);
                return;
            }

            keyData.UseOneKey();
            FindContentByID(id).AddUsekey();
        }

        public void AddPlayTimeByID(string id)
        {
            FindContentByID(id).PlayOnce();
        }

        /// <summary>
        /// For example, ResetKeyData(5) leaves AllKeys 5, UsedKeys 0, AbleKeys 5.
        /// </summary>
        public void ResetKeyData(int keys)
        {
            keyData.AllKeys = keys;
            keyData.UsedKeys = 0;
            keyData.AbleKeys = keys;
        }

        public void ResetUserContents()
        {
            // Later lookups create each content's record again through new UserContent(id).
            userContents = new UserContent[0];
        }
    }
}
