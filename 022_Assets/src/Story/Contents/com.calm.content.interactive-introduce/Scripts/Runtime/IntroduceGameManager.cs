/*
 * Runs a multi-stage game on a canvas. Start picks a background, builds one stage object per stage
 * data entry and starts the preloader. The preloader callback only raises a flag, and Update then
 * creates each stage's contents and one box per stage before StartPlaying reveals the first stage.
 * TouchBox drives progress through the StageClear coroutine. That coroutine brings in the next
 * stage, or on the last one plays the ending and reports the content finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LibraryContent;
using Audio;
namespace Introduce
{
    public class IntroduceGameManager : MonoBehaviour
    {
        public const string CHANNEL = "Master";

        [SerializeField] GameObject gameStage;                      // 게임 스테이지 프리팹
        [SerializeField] GameObject box;                            // 상자 프리팹
        [SerializeField] GameObject ui;                             // UI 게임 오브젝트
        [SerializeField] GameObject uiBox;                          // 연출에 쓰이는 상자
        [SerializeField] GameObject BoxClose;                       // 연출 마지막에 나오는 처음 상자
        [SerializeField] Transform boxParent;                       // 패럿 상자 저장하는 곳
        [SerializeField] GameObject effect;                         // 정답 누를 시 발생하는 터치 이펙트
        [SerializeField] Transform canvas;                          // 캔버스
        [SerializeField] Sprite[] BackgrpundPatternList;            // 배경 이미지 리스트
        [SerializeField] Image BackgrpundPattern;                   // 배경 (정답 판 부분)

        /// <summary>
        /// Index into stageObjects. Only StageClear advances it, and after the last stage it equals
        /// the array length.
        /// </summary>
        int currentStage = 0;
        AudioMaster audioMaster;

        /// <summary>
        /// Holds one box per stage, added in stage order by Update. TouchBox reads it from the end.
        /// </summary>
        List<GameObject> boxList = new List<GameObject>();

        IntroduceStageData[] stageData;
        /// <summary>
        /// Can be shorter than stageData when a prefab lacks IntroduceStage, so positions here need
        /// not match data indices.
        /// </summary>
        IntroduceStage[] stageObjects;

        IntroducePreloader preloader = new IntroducePreloader();      // 로딩 클래스
        /// <summary>
        /// Set by the preloader callback and consumed once by Update.
        /// </summary>
        bool preloadingDone = false;                                  // 로딩이 끝났는지

        /* 정답 터치 시 나오는 이펙트 */
        void Effect(Vector3 vector)
        {
            // Each clone gets its index so that Set can give it its own heading.
            for (int i = 0; i < 10; i++)
            {
                GameObject effectClone = Instantiate(effect, canvas);
                effectClone.GetComponent<IntroduceEffect>().Set(i, vector);
            }
        }

        /* 배경 (정답 판) 초기화 */
        void InitializeBackgrounds()
        {
            // With a null or empty list the background sprite is left as it is.
            int backgroundCount = BackgrpundPatternList != null ? BackgrpundPatternList.Length : 0;

            if (backgroundCount > 0)
            {
                // The integer overload excludes the upper bound, so the index is always within the
                // list.
                int randomBackgroundIndex = UnityEngine.Random.Range(0, backgroundCount);
                BackgrpundPattern.sprite = BackgrpundPatternList[randomBackgroundIndex];
            }
        }

        /* 스테이지(정답 판) 오브젝트 생성 */
        IntroduceStage[] InitializeStageObjects(IntroduceStageData[] stageData)
        {
            // Returns null, which leaves stageObjects null. Later code guards it through its
            // length checks.
            if (stageData == null || stageData.Length == 0)
            {
                Debug.LogError("No stage data available.");
                return null;
            }

            int stageCounter = stageData != null ? stageData.Length : 0;
            List<IntroduceStage> validStages = new List<IntroduceStage>();

            for (int i = 0; i < stageCounter; i++)
            {
                IntroduceStageData theStageData = stageData[i];

                GameObject stageObject = Instantiate(gameStage, canvas);
                IntroduceStage stage = stageObject.GetComponent<IntroduceStage>();
                if (stage == null)
                {
                    Destroy(stageObject);
                    Debug.LogError("Unexpected stage prefab. Missing IntroduceStage component.");
                    continue;
                }

                // 스테이지를 처리하는데 쓰일 수 있으니 리스트에 추가
                validStages.Add(stage);

                // Counting valid stages, not i, keeps a stage centred even when the first prefab
                // was discarded.
                bool isFirstValidStage = (validStages.Count == 1);
                if (isFirstValidStage)
                {
                    // 처음이면 중앙에 나오게 위치 조정
                    stageObject.transform.localPosition = Vector3.zero;
                }
                else
                {
                    // 처음이 아니면 움직일 준비 시켜둬야함
                    stageObject.transform.localPosition = new Vector3(1800, 0, 0);
                }

                // 스테이지를 초기화 (스크립트 관련)
                stage.IntroduceGameManager = this;
                // This is the data index, so it can differ from the stage's position in the
                // returned array.
                stage.StageIndex = i;
                stage.StageData = theStageData;
            }

            return validStages.ToArray();
        }

        void Awake()
        {
            // Single touch only while this content runs. OnDestroy turns multi-touch back on.
            Input.multiTouchEnabled = false;

            // Stays false until 0.5 s after StartPlaying.
            ContentApplication.IsContentFinishedLoading = false;
        }

        /* 시작부분 */
        void Start()
        {
            audioMaster = AudioMaster.GetAudioMaster();

            InitializeBackgrounds();
            stageData = IntroduceStartupParameters.CreateStageDataFromParameters();
            IntroduceStage[] validStages = InitializeStageObjects(stageData);

            // Subscribing before PreloadResources means a completion raised during that call is
            // still received.
            preloader.OnLoadingDone += Preloader_OnLoadingDone;
            preloader.PreloadResources(stageData, validStages, transform);
            stageObjects = validStages;
        }

        /* OnDestroy */
        void OnDestroy()
        {
            Input.multiTouchEnabled = true;
        }

        void Update()
        {
            if (preloadingDone)
            {
                // Reset first so the setup below runs only once.
                preloadingDone = false;

                int stageCounter = stageObjects != null ? stageObjects.Length : 0;
                for (int i = 0; i < stageCounter; i++)
                {
                    stageObjects[i].CreateStageObjects();
                    GameObject boxTransform = Instantiate(box, boxParent);
                    boxList.Add(boxTransform);
                }

                StartPlaying();
            }
        }

        /* 로딩이 끝났을시의 실행할 Callback */
        void Preloader_OnLoadingDone()
        {
            preloader.OnLoadingDone -= Preloader_OnLoadingDone;

            preloadingDone = true;
        }

        public void StartPlaying()
        {
            /* 시작 부분 소리 */
            PlayTagSound(preloader.GetIntroSoundTags());
            int stageCounter = stageObjects != null ? stageObjects.Length : 0;

            // Makes the UI the last sibling, so it is drawn after the stages created under the
            // canvas.
            UIsort();

            // 초기화 중지
            for (int i = 1; i < stageCounter; i++)
            {
                GameObject stage = stageObjects[i].gameObject;
                stage.SetActive(false);
            }

            // Looks up the loading object by name and hides its first child, if the object exists.
            GameObject waitTransform = GameObject.Find("WaitUntilLoaded(Clone)");
            if (waitTransform != null)
            {
                Transform wait = waitTransform.transform.GetChild(0);
                if (wait != null)
                {
                    wait.gameObject.SetActive(false);
                }
            }

            // The loading-finished flag is set half a second after play begins.
            StartCoroutine(DisableLoadingAfterDelay(0.5f));
        }

        IEnumerator DisableLoadingAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            ContentApplication.IsContentFinishedLoading = true;
        }
        /* 정답 판의 정답을 눌렀을시의 처리 */
        public void Answer(Vector3 vector)
        {
            Effect(vector);
        }

        /* 상자의 에니메이션 실행 */
        public void AppearBox()
        {
            uiBox.GetComponent<Animation>().Play("BoxAlpha1");
        }

        /* 상자 눌렀을시의 처리 */
        public void TouchBox()
        {
            // 정답 판을 완성했을 시
            if (stageObjects[currentStage].GetComponent<IntroduceStage>().Step == 4)
            {
                // 단어가 나오는 판 없애기
                stageObjects[currentStage].GetComponent<IntroduceStage>().TextBackAnimation(false);

                // 상자 에니메이션 실행
                int idx = boxList.Count - 1 - currentStage;
                if (idx >= 0 && idx < boxList.Count)
                {
                    boxList[idx].GetComponent<Animation>().Play("BoxImageChange");
                }
                // 정답 판 퇴장 시작
                StartCoroutine(StageClear());
            }
        }

        /* 스테이지가 퇴장하고 실행하는 부분 */
        public void MoveEnd()
        {
            // Steps back one because StageClear has already advanced currentStage before the
            // outgoing stage finishes.
            int idx = currentStage - 1;
            int count = stageObjects != null ? stageObjects.Length : 0;
            if (idx >= 0 && idx < count)
            {
                stageObjects[idx].gameObject.SetActive(false);
            }
        }

        /* UI 정렬 */
        void UIsort()
        {
            if (ui == null)
            {
                return;
            }

            ui.transform.SetAsLastSibling();
        }

        /* 태그로 사운드플레이어를 통해 소리 내기 */
        void PlayTagSound(string[] soundTags)
        {
            if (soundTags == null || soundTags.Length == 0)
            {
                Debug.LogError("PlayTagSound soundTags is null or empty.");
                return;
            }

            try
            {
                audioMaster.PlayResourceSound(soundTags, CHANNEL, false, 0, true);
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /* 정답 판 퇴장 부분 */
        IEnumerator StageClear()
        {
            bool finish = false;

            // The finished stage is cleared before the index moves on, so the next check looks at
            // the stage that follows.
            stageObjects[currentStage].ClearStage();
            currentStage += 1;

            int stageCount = stageObjects != null ? stageObjects.Length : 0;
            if (currentStage < stageCount)
            {
                // 다음 스테이지 초기화
                finish = false;
                // The next stage is enabled now but only moves in later, after the "again" sound.
                stageObjects[currentStage].gameObject.SetActive(true);
            }
            else
            {
                // 상자 터치 비활성화
                Destroy(uiBox.GetComponent<Button>());
                finish = true;
            }

            // Gives the cleared stage three seconds to leave before the ending or the next stage
            // begins.
            yield return new WaitForSeconds(3.0f);

            if (finish)
            {
                // 마지막에 상자 연출
                if (currentStage == stageCount)
                {
                    uiBox.GetComponent<Animation>().Play("BoxImageChange2");
                }
                PlayTagSound(preloader.GetEndSoundTags());

                // Waits four seconds so the end animation and sound can play before the container
                // is told to finish.
                yield return new WaitForSeconds(4.0f);

                // 컨테이너 종료 신호 보내기
                ContentApplication.ReportFinished();
            }
            else
            {
                // 이전 문제 탈출 연출
                PlayTagSound(preloader.GetAgainSoundTags());

                // After two seconds the next stage moves in and the box fades out.
                yield return new WaitForSeconds(2.0f);

                stageObjects[currentStage].GetComponent<IntroduceStage>().Move();
                uiBox.GetComponent<Animation>().Play("BoxAlpha0");
            }

            yield return 0;
        }
    }
}
