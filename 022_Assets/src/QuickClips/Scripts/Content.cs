/*
 * Serializable record of one clip: id, title, image, mark, key cost, type, difficulty, lock state
 * and play count, plus runtime-only layout and sorting fields. SortingKey turns mark, play count,
 * lock state and cost into a rank that ContentDataBase sorts by, lowest first. UnlockContent
 * switches a locked clip to unlocked once the keys the user spent on it equal its cost.
 */
using UnityEngine;

namespace QuickClips
{
    [System.Serializable]
    public class Content
    {
        #region Variables
        [SerializeField] private string id;
        [SerializeField] private string titlename;
        [SerializeField] private Sprite clipImage;
        [SerializeField] private string mark;
        [SerializeField] private int keys;
        [SerializeField] private Helper.ContentType contentType; //song
        [SerializeField] private Helper.Difficult difficult;
        [SerializeField] private Helper.ContentState state; //locked
        [SerializeField] private int playTimes;

        /// <summary>
        /// Not serialized; ClipListing sets it each time it lays out buttons.
        /// </summary>
        private bool isBig; //The size of button
        /// <summary>
        /// Holds only the last value computed by SortingKey, which is recomputed on every read.
        /// </summary>
        private int sortingKey; //Sorting key of content it's used for arrange contents
        private string fileName;

        private int listeningID;
        private int speakingID;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor leaves mark, keys and playTimes at their defaults, so such content
        /// starts with zero cost and no plays.
        /// </summary>
        public Content (string id, string titlename, Sprite clipImage,
            Helper.ContentType contentType, Helper.Difficult difficult, Helper.ContentState state = Helper.ContentState.LOCKED)
        {
            this.id = id;
            this.titlename = titlename;
            this.clipImage = clipImage;
            this.contentType = contentType;
            this.difficult = difficult;
            this.state = state;
        }
        #endregion

        #region Properties
        public string ID { get { return id; } set { id = value; } }
        public string TitleName { get { return titlename; } set { titlename = value; } }
        public Sprite ClipImage { get { return clipImage; } set { clipImage = value; } }
        public string Mark { get { return mark; } set { mark = value; } }
        /// <summary>
        /// Read-only key cost; it can be set only through serialized data.
        /// </summary>
        public int Keys { get { return keys; } }
        public Helper.ContentType ContentType { get { return contentType; } set { contentType = value; } }
        public Helper.Difficult Difficult { get { return difficult; } set { difficult = value; } }
        public Helper.ContentState State { get { return state; } set { state = value; } }
        public int PlayTimes { get { return playTimes; } set { playTimes = value; } }
        /// <summary>
        /// Rank 0 for any mark other than the empty string, including null; 1 for unlocked and
        /// never played; 2 plus the cost for locked (cost 3 gives 5); 100 for unlocked and already
        /// played.
        /// </summary>
        public int SortingKey
        {
            get
            {
                bool hasMark = mark != string.Empty ? true : false;
                bool isNotPlayed = playTimes == 0 ? true : false;
                bool isLocked = this.state == Helper.ContentState.LOCKED ? true : false;

                if (hasMark)
                    sortingKey = 0;
                else if (isNotPlayed && !isLocked)
                    sortingKey = 1;
                else if (isLocked)
                    sortingKey = 2 + keys;
                else
                    sortingKey = 100;

                return sortingKey;
            }
        }
        public bool IsBig { get { return isBig; } set { isBig = value;  } }
        #endregion

        #region Functions
        public void AddPlayTime()
        {
            playTimes += 1;
        }

        /// <summary>
        /// Returns true only when the count equals the cost exactly, and unlocks if still locked. A
        /// smaller or larger count returns false and leaves the state unchanged; for cost 3, only
        /// the third spent key succeeds.
        /// </summary>
        public bool UnlockContent(int userKeyCount)
        {
            if (this.keys == userKeyCount)
            {
                if (this.state == Helper.ContentState.LOCKED)
                    state = Helper.ContentState.UNLOCKED;
                else
                    Debug.Log("Already unlocked content   id : " + id);
                return true;
            }
            return false;
        } 
        #endregion
    }
}
