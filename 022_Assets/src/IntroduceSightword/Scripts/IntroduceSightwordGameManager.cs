/*
 * Runs one sightword lesson scene. Start builds a word object and a hidden sentence object for
 * each stage data entry, then starts the preloader. When the preloader's callback sets a flag,
 * Update creates the background, hides the loading screen and starts the intro. StartIntroduce
 * slides the words into place one at a time. StartAnimation then shows the character and text box
 * and unlocks the layout, after which Update calls each word's "TextAlarm" animation in turn on a
 * timer. The public methods StartSightword, RemoveSentence, DestroyWord and EndSightword update
 * the lists and the lock, and EndAnimation reports the lesson finished once EndSightword finds no
 * words left. Every frame the gyroscope tilts the camera slightly, and a tap that is not on a UI
 * element spawns a small effect.
 */
using Audio;
using LibraryContent;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Rules;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IntroduceSightword
{
    public class IntroduceSightwordGameManager : MonoBehaviour
    {
        /// <summary>
        /// Audio channel name passed to every AudioMaster play call in this class.
        /// </summary>
        private const string CHANNEL = "Master";
        private const float CAMERAANGLEMAXX = 0.1f;
        private const float CAMERAANGLEMAXY = 0.1f;
        /// <summary>
        /// Converts the gyroscope rotation rate into degrees added to the camera rotation each
        /// frame. For example, a rate of 2 on one axis changes that axis by 0.01 per frame.
        /// </summary>
        private const float SENSITIVITY = 0.005f;
        /// <summary>
        /// Seconds before the first word of a round is played; between words in the same round
        /// Update waits 2 seconds instead.
        /// </summary>
        private const float PLAYANITIMEMAX = 5f; //지정 시간이 지나면 단어들을 음성 재생, 하나의 단어 음성 length 만큼 기다려야함

        [SerializeField]
        private GameObject cameraGameobject;

        [SerializeField]
        private GameObject backgroundImageParent;

        [SerializeField]
        private GameObject sightwordParent; //단어 생성 오브젝트

        [SerializeField]
        private GameObject sightword; //단어 및 알파벳

        [SerializeField]
        private GameObject sentenceParent; //단어에 대한 회화가 붙을 오브젝트

        [SerializeField]
        private GameObject sentence; //단어에 대한 회화

        /// <summary>
        /// CreateEffect indexes this array from 0 to 8, so it needs nine prefabs, each with an
        /// IntroduceEffect component, for every effect style to work.
        /// </summary>
        [SerializeField]
        private GameObject[] effect;

        [SerializeField]
        private Transform effectTransform; //이펙트가 붙을 기본 부모

        [SerializeField]
        private GameObject bada; //카툰 캐릭터

        [SerializeField]
        private GameObject textBox;

        /// <summary>
        /// Its mainTexture is replaced in CreateStage with the texture of the randomly chosen
        /// background sprite.
        /// </summary>
        [SerializeField]
        private Material back;


        private AudioMaster audioMaster; //사운드 재생을 위한 오디오 마스터
        private AudioSource audioSource; //오디오 마스터로부터 재생 중인 사운드 클립에 대한 정보와 사운드의 일시정지 및 무음 등의 기능을 제어한다.

        /// <summary>
        /// Starts in stage data order; Update walks it by playAniCount, and DestroyWord shrinks it
        /// as words are answered.
        /// </summary>
        private List<IntroduceSightwordWord> sightwords = new List<IntroduceSightwordWord>(); //단어가 들어있는 리스트
        private List<IntroduceSightwordSentence> sentences = new List<IntroduceSightwordSentence>(); //회화가 들어있는 리스트

        private IntroduceSightwordPreloader preloader = new IntroduceSightwordPreloader();
        private IntroduceSightwordStageData[] stageData;

        /// <summary>
        /// Set by the preloader callback and consumed by Update, so stage creation runs inside the
        /// frame loop rather than inside the callback.
        /// </summary>
        private bool preloadingDone = false;

        /// <summary>
        /// playAni, playAniTimer and playAniCount drive the word cycle in Update; they are reset
        /// together by StartAnimation and EndSightword.
        /// </summary>
        private bool playAni = false;
        private float playAniTimer = PLAYANITIMEMAX; //PLAYANITIMEMAX 만큼 지난 후, 단어 하나하나의 음성을 순차적으로 재생하기 위한 타이머
        private int playAniCount = 0;

        /// <summary>
        /// Starts true, so the word cycle in Update stays idle until StartAnimation or EndSightword
        /// clears it; StartSightword sets it again.
        /// </summary>
        private bool lockLayout = true;

        private Camera camera;
        private Gyroscope gyro;
        /// <summary>
        /// xRotation and yRotation are accumulated Euler angles in degrees, each kept within ±0.1
        /// by Update.
        /// </summary>
        private float yRotation;
        private float xRotation;

        /// <summary>
        /// Holds the GameObject named "Canvas" found in Awake, not a size; CanvasSize and Canvas
        /// both read from it.
        /// </summary>
        private GameObject canvasSize;
        private float angle;

        public bool IsLockLayout
        {
            get { return lockLayout; }
        }

        //캔버스 사이즈를 벡터로 반환
        public Vector2 CanvasSize
        {
            // The canvas RectTransform's sizeDelta; StartIntroduce uses its x as the full width
            // available for laying out the words.
            get { return canvasSize.GetComponent<RectTransform>().sizeDelta; }
        }

        //캔버스를 반환
        public GameObject Canvas
        {
            get { return canvasSize; }
        }

        private void Awake()
        {
            // Input.multiTouchEnabled and the gyroscope are global input settings; OnDestroy puts
            // both back.
            Input.multiTouchEnabled = false;

            // will be set to true after first arrivals are taken
            ContentApplication.IsContentFinishedLoading = false;

            gyro = Input.gyro;
            gyro.enabled = true;

            camera = cameraGameobject.GetComponent<Camera>();
            camera.transform.rotation = Quaternion.Euler(0, 0, 0f);
            xRotation = 0f;
            yRotation = 0f;

            // GameObject.Find returns null when no active object has this name, and Update,
            // CanvasSize and StartIntroduce would then throw.
            canvasSize = GameObject.Find("Canvas");
        }

        //허공에서 사라졌을 때 자이로센서 작용 중지
        private void OnDestroy()
        {
            gyro.enabled = false;
            Input.multiTouchEnabled = true;
        }

        private void Start()
        {
            // With any of these references missing, Start returns before subscribing to the
            // preloader, so preloadingDone never becomes true and the stage never begins.
            if (sightword == null || sentence == null || sightwordParent == null)
            {
                return;
            }

            audioMaster = AudioMaster.GetAudioMaster();
            stageData = IntroduceSightwordStartupParameters.CreateStageDataFromParameters();

            // Subscribing before PreloadResources means the callback is in place even if loading
            // finishes during that call.
            preloader.OnLoadingDone += Preloader_OnLoadingDone;
            preloader.PreloadResources(stageData, transform);

            // create GameObjects for each given parameterWord and parameterSentence
            for (int i = 0; i < stageData.Length; i++)
            {
                GameObject tempObject = Instantiate(sightword, sightwordParent.transform) as GameObject;
                // Parks each new word far to the right; StartIntroduce later moves it into view.
                tempObject.transform.localPosition = new Vector3(2000f, 342f, 0);
                tempObject.GetComponent<IntroduceSightwordWord>().IntroduceSightwordGameManager = this;
                tempObject.GetComponent<IntroduceSightwordWord>().Initialize(stageData[i].ParameterWord);
                sightwords.Add(tempObject.GetComponent<IntroduceSightwordWord>());

                GameObject tempObject1 = Instantiate(sentence, sentenceParent.transform) as GameObject;
                tempObject1.GetComponent<IntroduceSightwordSentence>().IntroduceSightwordGameManager = this;
                tempObject1.GetComponent<IntroduceSightwordSentence>().Initialize(stageData[i].ParameterWord, stageData[i].ParameterSentence);
                sentences.Add(tempObject1.GetComponent<IntroduceSightwordSentence>());
                // Sentences start hidden; StartSightword finds the one currently shown by checking
                // activeSelf.
                sentences[i].gameObject.SetActive(false);

                // Each word is linked to the sentence built from the same stage entry. Index is
                // its position at creation and is not updated when earlier words are removed.
                sightwords[i].IntroduceSightwordSentence = sentences[i];
                sightwords[i].Index = i;
            }
        }

        void Update()
        {
            // start the layout after preloading (triggered by Preloader_OnLoadingDone callback)
            if (preloadingDone)
            {
                // Cleared first so the start sequence runs only once per callback.
                preloadingDone = false;

                // The background texture is set and the sound coroutines started before the
                // loading screen is hidden and the intro begins.
                CreateStage();
                RemoveLoadingScreen();
                StartPlaying();
            }

            // used for wrong answer
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                // ScreenToWorldPoint takes z as the distance from the camera. The world point is
                // then converted into the canvas's local space, and style 2 is spawned there for
                // 0.5 under effectTransform.
                Vector3 pos = Input.mousePosition;
                pos.z = Canvas.transform.position.z + 10f;
                Vector3 pos1 = canvasSize.transform.InverseTransformPoint(camera.ScreenToWorldPoint(pos));
                Effect(pos1, 2, null, 0.5f);
            }

            //조건 : 단어끼리 겹치지 않고, playAni가 true일 때
            if (playAni && sightwords.Count > 0 && !IsLockLayout)
            {
                playAniTimer -= Time.deltaTime;
                if (playAniTimer < 0f)
                {
                    sightwords[playAniCount].AnimationName("TextAlarm", 1f);
                    playAniCount++;
                    if (playAniCount == sightwords.Count)
                    {
                        playAniCount = 0;
                        playAniTimer = PLAYANITIMEMAX;
                    }
                    else
                    {
                        playAniTimer = 2f;
                    }
                }
            }

            // 캔버스를 회전 시키기 위한 변수 계산
            yRotation += -Input.gyro.rotationRateUnbiased.y * SENSITIVITY;
            xRotation += -Input.gyro.rotationRateUnbiased.x * SENSITIVITY;
            if (Mathf.Abs(xRotation) > 0.1f)
            {
                xRotation = Mathf.Clamp(xRotation, -0.1f, 0.1f);
            }

            if (Mathf.Abs(yRotation) > 0.1f)
            {
                yRotation = Mathf.Clamp(yRotation, -0.1f, 0.1f);
            }

            //카메라를 회전시킨다.
            camera.transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0f);
        }

        //단어를 누르면 레이아웃을 잠그고 현재 보이는 회화를 종료한다.
        public void StartSightword(int index)
        {
            // Locking stops the word cycle in Update. The loop ends only the first sentence found
            // active, which is at most one here because sentences are shown one at a time.
            lockLayout = true;
            for (int i = 0; i < sentences.Count; i++)
            {
                if (sentences[i].gameObject.activeSelf == true)
                {
                    sentences[i].Ending();
                    break;
                }
            }
        }

        //sentences 리스트 중 엔딩 마친 단어 삭제(Remove)
        public void RemoveSentence(IntroduceSightwordSentence sentence)
        {
            // List.Remove does nothing if the sentence is not in the list.
            sentences.Remove(sentence);
        }

        //회화가 끝난 후 리스트에 단어가 남아있는지 체크, 없을 시 end animation, 있을 시 단어 순차 재생
        public void EndSightword()
        {
            // Restarts the word cycle from word 0 after a full 5-second wait. With no words left,
            // the cycle condition in Update fails and the closing animation runs instead.
            lockLayout = false;
            playAni = true;
            playAniTimer = PLAYANITIMEMAX;
            playAniCount = 0;
            if (sightwords.Count == 0)
            {
                StartCoroutine(EndAnimation());
            }
        }

        //리스트에서 정답인 단어 삭제(Remove) 및 오브젝트 제거
        public void DestroyWord(GameObject word, float delay)
        {
            // The word leaves the list at once, so Update and EndSightword stop counting it, while
            // its GameObject is destroyed only after delay seconds.
            sightwords.Remove(word.GetComponent<IntroduceSightwordWord>());
            Destroy(word, delay);
        }

        //시작 도우미 음성 재생(Play)후 시작 애니메이션(intro animation) 재생
        private void StartPlaying()
        {
            PlayTagSound(preloader.GetIntroSoundTags());
            // The intro sound is started but not waited on; the intro coroutine begins 0.5 s later
            // regardless.
            StartCoroutine(StartIntroduce(0.5f));
        }

        // Creates the background
        private void CreateStage()
        {

            // load random background
            // get one random background image from database
            string[] bgTags = new string[] { "random", "background" };

            var bgRule = ResourceFilterRules.CreateFromTags(bgTags);

            // Requests one random sprite matching both tags. A rule built from that resource's
            // path is then used to spawn it as an image, so its texture can be copied into back
            // before the spawned object is destroyed immediately.
            ResourceManager.Resource[] imageResources = ResourceDatabase.GetRandomResources(typeof(Sprite), bgRule, 1, false, true);

            int resourceCount = imageResources != null ? imageResources.Length : 0;
            Debug.LogFormat("Preloaded background count: {0}", resourceCount);

            // spawn an image gameObject with the loaded image
            var rs = imageResources[0];

            // make a rule with specific path name
            var newRule = new ResourceFilterRule(ResourceRuleTypes.Path, false, rs.Path);
            var newRules = new ResourceFilterRules(new[] { newRule });

            // get background, take its texture and then destroy it immediately
            var backgroundImageSprite = ResourceImageSprite.SpawnSprite(
                "background", newRules, backgroundImageParent.transform, true);

            var targetImage = backgroundImageSprite.GetComponent<Image>();

            back.mainTexture = targetImage.sprite.texture;
            DestroyImmediate(backgroundImageSprite.gameObject);

            // Starts every word's and sentence's CreateWordSound coroutine. StartIntroduce later
            // reads each word's WordClip length to time the intro.
            for (int i = 0; i < sightwords.Count; i++)
            {
                StartCoroutine(sightwords[i].CreateWordSound());
            }
            for (int i = 0; i < sentences.Count; i++)
            {
                StartCoroutine(sentences[i].CreateWordSound());
            }
        }

        //정답 이펙트를 위한 함수, 이펙트를 생성하고 정답 음성을 재생, 파라미터 : 좌표, 부모 캔버스
        public void Answer(Vector3 vector, GameObject parent)
        {
            // Style 5 ignores the time argument: it scatters 13 particles with random first
            // arguments behind the other children of parent.
            Effect(vector, 5, parent);
        }

        public void PlayClipSound(AudioClip clip)
        {
            if (audioMaster != null && clip != null)
            {
                // audioSource keeps only the source of the most recent clip; nothing plays when
                // audioMaster or clip is null.
                audioSource = audioMaster.PlayAudioClip(clip, CHANNEL, false, 0f, false);
            }
        }

        public void Effect(Vector3 vector, int index, GameObject parent, float time = 1f)
        {
            // Runs as a coroutine because several effect styles stagger their spawns over time.
            StartCoroutine(CreateEffect(vector, index, parent, time));
        }

        //파라미터의 string 배열을 audioMaster에 넘겨줘 play 시킴
        private void PlayTagSound(string[] soundTags)
        {
            // A null or empty tag list is logged and ignored. Any exception thrown by AudioMaster
            // is logged rather than passed up, so the calling start sequence keeps going.
            if (soundTags == null || soundTags.Length == 0)
            {
                Debug.LogError("PlayTagSound soundTags is null or empty.");
                return;
            }

            try
            {
                audioMaster.PlayResourceSound(soundTags, CHANNEL, false, 0f, true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        //전처리가 끝났다면 다음 단계 진행
        private void Preloader_OnLoadingDone()
        {
            // Unsubscribing makes the callback one-shot, so Update's start sequence cannot be
            // triggered twice by this preloader.
            preloader.OnLoadingDone -= Preloader_OnLoadingDone;
            preloadingDone = true;
        }

        private void RemoveLoadingScreen()
        {
            // The loading screen is found by its clone name, and only its first child is hidden;
            // the object itself stays in the scene.
            var loadScreen = GameObject.Find("WaitUntilLoaded(Clone)");
            if (loadScreen != null)
            {
                var prefabBackground = loadScreen.transform.GetChild(0);
                if (prefabBackground != null)
                {
                    prefabBackground.gameObject.SetActive(false);
                }
            }
        }

        //인덱스에 따라 이펙트 오브젝트들을 시간과 간격에 맞춰 생성해낸다.
        private IEnumerator CreateEffect(Vector3 vector, int index, GameObject parent, float timeMax)
        {
            // Effects go under effectTransform unless a parent is given.
            Transform par = effectTransform;
            if (parent != null)
            {
                par = parent.transform;
            }
            switch (index)
            {
                case 0:
                    // Style 0 spawns two rings of ten effect[0] particles. The first-argument
                    // values are 0, 36, …, 324 for the first ring and, 0.2 s later, 18, 54, …, 342
                    // for the second. The second ring gets timeMax less the 0.2 s already waited.
                    for (int i = 0; i < 20; i += 2)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(i * 18, vector, timeMax, 1f);
                    }
                    yield return new WaitForSeconds(0.2f);
                    for (int i = 1; i < 20; i += 2)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(i * 18, vector, timeMax - 0.2f, 1f);
                    }
                    break;
                case 1:
                    // Style 1 adds one effect[1] at the centre, then builds the same two rings as
                    // style 0 with 0.4 instead of 1 as the last argument.
                    GameObject temps1 = Instantiate(effect[1], par) as GameObject;
                    temps1.GetComponent<IntroduceEffect>().Set(0, vector, timeMax, 1f);
                    for (int i = 0; i < 20; i += 2)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(i * 18, vector, timeMax, 0.4f);
                    }
                    yield return new WaitForSeconds(0.2f);
                    for (int i = 1; i < 20; i += 2)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(i * 18, vector, timeMax - 0.2f, 0.4f);
                    }
                    break;
                case 2:
                    // Style 2 spawns effect[2] through effect[6], 0.05 s apart, with first
                    // arguments 45, -30, -105, -180 and -255.
                    for (int i = 0; i < 5; i++)
                    {
                        GameObject temps = Instantiate(effect[2 + i], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(-i * 75 + 45, vector, timeMax, 1f);
                        yield return new WaitForSeconds(0.05f);
                    }
                    break;
                case 3:
                    for (int i = 0; i < 2; i++)
                    {
                        // SetAsFirstSibling puts these at the start of par's children, so later UI
                        // siblings draw over them. Style 4 repeats this with 0.5 as the last
                        // argument.
                        GameObject temps = Instantiate(effect[7 + i], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(0, vector, timeMax, 1f);
                        temps.transform.SetAsFirstSibling();
                    }
                    break;
                case 4:
                    for (int i = 0; i < 2; i++)
                    {
                        GameObject temps = Instantiate(effect[7 + i], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(0, vector, timeMax, 0.5f);
                        temps.transform.SetAsFirstSibling();
                    }
                    break;
                case 5:
                    for (int i = 0; i < 13; i++)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        // Random.Range with integers excludes the upper bound, so the first
                        // argument is 0–364. The last argument is 0.7–1.7 here, and style 6 halves
                        // it to 0.35–0.85.
                        temps.GetComponent<IntroduceEffect>().Set(UnityEngine.Random.Range(0, 365), vector, 1.2f, 0.7f + UnityEngine.Random.Range(0f, 1f));
                        temps.transform.SetAsFirstSibling();
                    }
                    break;
                case 6:
                    for (int i = 0; i < 13; i++)
                    {
                        GameObject temps = Instantiate(effect[0], par) as GameObject;
                        temps.GetComponent<IntroduceEffect>().Set(UnityEngine.Random.Range(0, 365), vector, 1.2f, (0.7f + UnityEngine.Random.Range(0f, 1f)) * 0.5f);
                        temps.transform.SetAsFirstSibling();
                    }
                    break;
            }
            yield return 0;
        }

        //튜토리얼 진행, 하나의 단어 음성이 재생될 때마다 다음 단어로 이동(오른쪽 -> 그 자리), 모든 단어의 음성을 재생 한 후 인형이 등장하여 깜짝 이벤트
        private IEnumerator StartIntroduce(float delay)
        {
            yield return new WaitForSeconds(delay);

            // creation of the menu is first thing to do, set now ready to migrate from menu
            ContentApplication.IsContentFinishedLoading = true;

            // size becomes the gap per word: canvas width minus a 150 left margin and all word
            // widths, divided by the word count. Example: width 1920 with words 300 and 200 wide
            // gives a gap of 635 and a startPos of 467.5. Their targets are x = -342.5 and 542.5,
            // leaving 467.5 on the left and 317.5 on the right. With no words the division gives a
            // non-finite value, but no loop uses it.
            float size = CanvasSize.x - 150f;
            float startPos = 0f;
            for (int i = 0; i < sightwords.Count; i++)
            {
                size -= sightwords[i].GetComponent<RectTransform>().sizeDelta.x;
            }
            size /= sightwords.Count;

            startPos = size / 2f + 150f;

            yield return new WaitForSeconds(2);

            for (int i = 0; i < sightwords.Count; i++)
            {
                // startPos is measured from the canvas's left edge; subtracting half the width
                // converts it to the canvas-centred local x.
                startPos += sightwords[i].GetComponent<RectTransform>().sizeDelta.x / 2f;
                var wordPos = new Vector3(startPos - CanvasSize.x / 2f, sightwords[i].transform.localPosition.y, sightwords[i].transform.localPosition.z);
                // The start x omits the half-width offset, so each word begins half the canvas
                // width plus 600 to the right of its target.
                sightwords[i].transform.localPosition = new Vector3(startPos + 600f, sightwords[i].transform.localPosition.y, sightwords[i].transform.localPosition.z);
                sightwords[i].IntroduceWord(wordPos);
                startPos += sightwords[i].GetComponent<RectTransform>().sizeDelta.x / 2f + size;
                // Waits for the word's clip plus 0.5 s, or just 0.5 s without a clip, before
                // introducing the next word.
                yield return new WaitForSeconds((sightwords[i].WordClip != null ? sightwords[i].WordClip.length : 0f) + 0.5f);
            }

            StartCoroutine(StartAnimation());
        }

        //깜짝 이벤트에서 사용되는 애니메이션, 인형이 등장하여 텍스트를 토해낸 후 인형이 사라지는 애니메이션
        private IEnumerator StartAnimation()
        {

            this.textBox.gameObject.SetActive(true);
            Animator badaAni = bada.GetComponent<Animator>();
            Animation textBox = this.textBox.GetComponent<Animation>();
            badaAni.gameObject.SetActive(true);

            Vector3 badaGoalPos = new Vector3(-0.69f, -1.86f, 5.94f);
            Vector3 badaStartPos = new Vector3(-5.28f, -1.86f, 5.94f);

            float time = 0f;
            float ratio = 0f;


            // Sequence: 2 s pause, a 0.4 s slide in, the text box grows, 4.6 s on screen, the text
            // box shrinks, the end trigger, a 1 s wait, a 0.4 s slide out, and finally the layout
            // is unlocked.
            yield return new WaitForSeconds(2f);

            bada.transform.localPosition = badaStartPos;
            badaAni.SetTrigger("startAnimation");

            while (time < 0.4f)
            {
                time += Time.deltaTime;
                // On the last frame ratio can exceed 1; Vector3.Lerp clamps it, and the exact goal
                // is then set after the loop.
                ratio = time / 0.4f;
                bada.transform.localPosition = Vector3.Lerp(badaStartPos, badaGoalPos, ratio);
                yield return null;
            }

            bada.transform.localPosition = badaGoalPos;

            yield return new WaitForSeconds(0.2f);

            textBox.Play("TextBoxSize");

            yield return new WaitForSeconds(4.6f);

            // Setting normalizedTime to 1 and speed to -1 plays the same clip backwards, shrinking
            // the text box.
            textBox["TextBoxSize"].normalizedTime = 1f;
            textBox["TextBoxSize"].speed = -1f;
            textBox.Play("TextBoxSize");

            yield return new WaitForSeconds(0.2f);

            // time is reset before the slide out so the second loop again runs from 0 to 0.4 s.
            time = 0f;
            badaAni.SetTrigger("endAnimation");
            yield return new WaitForSeconds(1f);

            while (time < 0.4f)
            {
                time += Time.deltaTime;
                ratio = time / 0.4f;
                bada.transform.localPosition = Vector3.Lerp(badaGoalPos, badaStartPos, ratio);
                yield return null;
            }

            bada.transform.localPosition = badaStartPos;
            badaAni.gameObject.SetActive(false);

            this.textBox.gameObject.SetActive(false);

            // tada - lets go!
            lockLayout = false;
            playAni = true;
            playAniTimer = PLAYANITIMEMAX;
            playAniCount = 0;
        }

        //튜토리얼 종료(End Animation)
        private IEnumerator EndAnimation()
        {
            Animator badaAni = bada.GetComponent<Animator>();
            Animation textBox = this.textBox.GetComponent<Animation>();

            float screenWidth = -Screen.width;

            Vector3 badaGoalPos = new Vector3(-0.69f, -1.86f, 5.94f);
            Vector3 badaStartPos = new Vector3(-5.28f, -1.86f, 5.94f);

            float time = 0f;
            float ratio = 0f;

            badaAni.gameObject.SetActive(true);
            textBox.gameObject.SetActive(true);


            // Replaces the text in the box's first child TextMesh with the closing message.
            textBox.transform.GetChild(0).GetComponent<TextMesh>().text = string.Format("Great job!\nThe lesson is complete.");


            bada.transform.localPosition = badaStartPos;
            badaAni.SetTrigger("startAnimation");

            while (time < 0.4f)
            {

                time += Time.deltaTime;
                ratio = time / 0.4f;
                bada.transform.localPosition = Vector3.Lerp(badaStartPos, badaGoalPos, ratio);
                yield return null;
            }

            bada.transform.localPosition = badaGoalPos;

            yield return new WaitForSeconds(0.2f);

            // StartAnimation left the clip's speed at -1, so both normalizedTime and speed are
            // reset here for a forward play.
            textBox["TextBoxSize"].normalizedTime = 0;
            textBox["TextBoxSize"].speed = 1;
            textBox.Play("TextBoxSize");

            yield return new WaitForSeconds(5f);

            // Called 5 s after the text box opens. The character and text box are left on screen
            // at this point.
            ContentApplication.ReportFinished();
        }
    }
}
