/*
 * Plays the intro clip or a quest's video and watches playback time to drive the quiz. Each frame
 * Update compares the player's time with the next question's timestamp and switches the parent
 * ListenManager to its question state. Once every question is done and the quest's end time is
 * reached, it grants reward keys or returns to the main menu. It then clears the quest so the
 * check stops.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections;

namespace QuickClips
{
    public class VideoPanel : MonoBehaviour
    {
        [SerializeField]
        private VideoPlayer vp;
        [SerializeField]
        private VideoClip introClips;

        private GameObject loadingPanel;
        private QuestionPanel questPanel;
        private RewardPanel rewardPanel;

        private Question quest;
        private bool isLoadedVideo = false;

        private int currentQuestCount;

        public VideoPlayer Video_Player { get { return vp; } }
        public int CurrentQuestCount { set { currentQuestCount = value; } }

        /// <summary>
        /// Pauses the player first, then looks up child panels named LoadingPanel, QuestionPanel
        /// and RewardPanel, which must exist.
        /// </summary>
        private void Start()
        {
            PlayVideo(false, false);
            loadingPanel = transform.Find("LoadingPanel").gameObject;
            questPanel = transform.Find("QuestionPanel").GetComponent<QuestionPanel>();
            rewardPanel = transform.Find("RewardPanel").GetComponent<RewardPanel>();
        }

        private void Update()
        {
            if (quest == null)
                return;

            if (currentQuestCount >= quest.Quests.Length)
            {
                // Keys are granted only when the content has never been played and the quest has a
                // reward. PlayOnce runs after this check, so a first play still counts as zero
                // here.
                if (quest.EndTime <= vp.time)
                {
                    if (ContentDataBase.userData.FindContentByID(quest.ID).PlayTimes == 0 &&
                        quest.RewardKeys > 0)
                    {
                        ContentDataBase.userData.KeyData.AddNewKeys(quest.RewardKeys);
                        rewardPanel.ShowReward(quest.RewardKeys);
                        StartCoroutine("RewardRoutine", 3f);
                    }
                    else
                    {
                        FindObjectOfType<ListenManager>().GoBackMainMenu();
                    }
                    ContentDataBase.userData.FindContentByID(quest.ID).PlayOnce();

                    quest = null;
                }
            }
            else
            {
                // The state is set again each frame while playback is past the timestamp, until
                // Playing advances the question count.
                if (quest.Quests[currentQuestCount].TimeStamp < vp.time)
                {
                    transform.parent.GetComponent<ListenManager>().Listen_State = ListenManager.ListenState.QUESTION;
                }
            }
        }

        IEnumerator RewardRoutine(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            rewardPanel.HideReward();
            FindObjectOfType<ListenManager>().GoBackMainMenu();
        }

        /// <summary>
        /// The quest and clip are set only once, until InitialVideo clears the flag; later calls
        /// just resume play.
        /// </summary>
        public void LoadVideo(Question quest)
        {
            if (!isLoadedVideo)
            {
                this.quest = quest;
                vp.clip = quest.Video_Clip;
                isLoadedVideo = true;
            }
            PlayVideo(true);
        }

        public void InitialVideo()
        {
            isLoadedVideo = false;
            vp.clip = introClips;
            PlayVideo(true, true);
        }

        public void Playing(int questCount)
        {
            currentQuestCount = questCount;
        }

        /// <summary>
        /// Acts only when the visibility changes; showing the loading panel also restarts the muted
        /// intro clip.
        /// </summary>
        public void SetActiveLoading(bool isLoading)
        {
            if (isLoading)
            {
                if (!loadingPanel.activeSelf)
                {
                    InitialVideo();
                    loadingPanel.SetActive(isLoading);
                }
            }
            else
            {
                if(loadingPanel.activeSelf)
                {
                    loadingPanel.SetActive(isLoading);
                }
            }
        }

        public void PlayVideo(bool on = true, bool muteSound = false)
        {
            if (on)
                vp.Play();
            else
                vp.Pause();

            vp.GetComponent<AudioSource>().mute = muteSound;
        }

        /// <summary>
        /// After the wait, sets the playing state again and ticks the next box in the quest list.
        /// </summary>
        public IEnumerator PlayVideoAfterWait(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            transform.parent.GetComponent<ListenManager>().Listen_State = ListenManager.ListenState.PLAYING;
            FindObjectOfType<QuestListPanel>().CheckBoxOn();
        }

        /// <summary>
        /// Moves the first target audio source to the video's current time so the two line up.
        /// </summary>
        public void MatchAudioSync()
        {
            vp.GetTargetAudioSource(0).time = (float)vp.time;
        }

        public void ResetData()
        {
            quest = null;
            questPanel.gameObject.SetActive(false);
        }
    }
}
