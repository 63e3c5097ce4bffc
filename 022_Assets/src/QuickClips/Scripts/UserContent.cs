/*
 * Serializable per-content user progress keyed by content ID: keys spent toward unlocking it and
 * times played. PlayOnce and AddUsekey each add one. ContentDataBase compares UsedKeys with the
 * content's key cost to decide unlocks.
 */
using UnityEngine;

namespace QuickClips
{
    [System.Serializable]
    public class UserContent
    {
        [SerializeField] private string contentId;
        [SerializeField] private int usedKeys;
        [SerializeField] private int playTimes;

        public string ContentID { get { return contentId; } }
        public int UsedKeys { get { return usedKeys; } set { usedKeys = value; } }
        public int PlayTimes { get { return playTimes; } }

        public UserContent(string id)
        {
            contentId = id;
        }

        public void PlayOnce()
        {
            playTimes += 1;
        }

        public void AddUsekey()
        {
            usedKeys += 1;
        }
    }
}
