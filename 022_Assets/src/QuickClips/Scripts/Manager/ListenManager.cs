/*
 * Runs one content's listening session. PlayContent loads the content's questions, shows the
 * listen menu and loading, and switches to PLAYING. The Listen_State setter then plays the video
 * or pauses it and shows a question. GoBackMainMenu leaves the session. correctCount is the shared
 * index for both the video's time stamp and the question shown, so callers set CorrectCount before
 * changing the state.
 */
using UnityEngine;

namespace QuickClips
{
    public class ListenManager : MonoBehaviour
    {
        public enum ListenState
        {
            NONE,
            PLAYING,
            QUESTION
        }

        [SerializeField]
        private UIControl uiControl;
        [SerializeField]
        private VideoPanel videoPanel;
        [SerializeField]
        private QuestionPanel questionPanel;
        [SerializeField]
        private QuestListPanel questListPanel;

        private ListenState listenState = ListenState.NONE;
        private Question quest;
        private int correctCount;

        public int CorrectCount { get { return correctCount; } set { correctCount = value; } }

        public ListenState Listen_State
        {
            get { return listenState; }
            set
            {
                // Writing the current state again does nothing, so the video isn't restarted and
                // the question isn't shown twice.
                if (listenState == value)
                    return;

                listenState = value;
                if (listenState == ListenState.PLAYING)
                {
                    //Go on to the next question's time stamp
                    videoPanel.Playing(correctCount);
                    videoPanel.PlayVideo(true);
                }
                else if (listenState == ListenState.QUESTION)
                {
                    videoPanel.PlayVideo(false);
                    questionPanel.gameObject.SetActive(true);
                    // correctCount must stay below quest.Quests' length here.
                    questionPanel.ShowQuestion(quest.Quests[correctCount]);
                }
            }
        }

        private void Update()
        {
            // Checked every frame, so the loading hides as soon as the prepared video can play.
            if (listenState != ListenState.NONE && videoPanel.Video_Player.isPrepared)
                videoPanel.SetActiveLoading(false);
        }

        public void PlayContent(Content content)
        {
            quest = ContentDataBase.FindQuestDataByID(content.ID);
            // Without question data the menu and state stay as they were.
            if (quest == null)
            {
                Debug.LogWarning("No question data for content   id : " + content.ID);
                return;
            }

            correctCount = 0;
            uiControl.ShowListenMenu();
            questListPanel.IntiailzeList(quest.Quests);
            //Loading shows the intro clip until the content's video is ready
            videoPanel.SetActiveLoading(true);
            videoPanel.LoadVideo(quest);
            // Acts only if the state was not already PLAYING, because the setter ignores unchanged
            // values.
            Listen_State = ListenState.PLAYING;
        }

        public void GoBackMainMenu()
        {
            // Written to the field, not the setter, so no panel is switched. Being back at NONE
            // lets the next PlayContent's PLAYING take effect.
            listenState = ListenState.NONE;
            videoPanel.PlayVideo(false);
            uiControl.ShowMainMenu();
            FindObjectOfType<KeyManager>().SetKeyTexts();
        }
    }
}
