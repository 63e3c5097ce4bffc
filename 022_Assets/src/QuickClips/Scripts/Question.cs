/*
 * Serializable data for a video quiz: a clip and URL, a start and end time, a key reward, and
 * Answer entries, each with accepted answer strings, a timestamp and two display texts.
 * ContentDataBase stores these and looks them up by ID.
 */
using UnityEngine.Video;
using UnityEngine;

namespace QuickClips
{
    [System.Serializable]
    public class Question
    {
        [System.Serializable]
        public struct Answer
        {
            [SerializeField] private string[] answers;
            [SerializeField] private float timeStamp;
            //qustion text on view
            [SerializeField] private string questionText;
            [SerializeField] private string questViewText;

            public string[] Answers { get { return answers; } set { answers = null; answers = new string[value.Length]; answers = value; } }
            /// <summary>
            /// Stored as a float and widened to double on read, matching the double StartTime and
            /// EndTime.
            /// </summary>
            public double TimeStamp { get { return timeStamp; } }
            public string QuestionText { get { return questionText; } }
            public string QuestViewText { get { return questViewText; } }
        }

        [SerializeField] private string id;
        [SerializeField] private string videoURL;
        [SerializeField] private VideoClip videoClip;

        [SerializeField] private double startTime;
        [SerializeField] private double endTime;

        [SerializeField] private int rewardKeys;

        [SerializeField] private Answer[] quests;

        public string ID { get { return id; } }
        public double StartTime { get { return startTime; } }
        public double EndTime { get { return endTime; } }
        public VideoClip Video_Clip { get { return videoClip; } }
        public int RewardKeys { get { return rewardKeys; } }
        public Answer[] Quests { get { return quests; } }
    }
}
