/*
 * Drives one stage of the introduce game: it builds the answer-board backgrounds and the word
 * card, then plays the entry, answer and exit sequences. CreateStageObjects must run after
 * StageData is set, because both creation steps and the text setup read it; it also fetches the
 * AudioMaster that SoundPlay needs. Move glides the stage to its parent's origin and reports back
 * through gameManager.MoveEnd. Answer plays effect bursts before the sentence voice, and
 * ClearStage animates everything out. Step is a shared progress value, set here to 0 while
 * building, 1 when built, 4 on answer and 5 on clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Rules;
using Audio;
namespace Introduce
{
    public class IntroduceStage : MonoBehaviour
    {
        public const string CHANNEL = "Master";

        [SerializeField] IntroduceCard cardManager;
        [SerializeField] IntroduceText textManager;
        [SerializeField] GameObject background;
        [SerializeField] GameObject TextBackground;
        [SerializeField] Transform cardParent;
        [SerializeField] GameObject frame;
        [SerializeField] AudioClip[] effectSound;

        IntroduceStageData stageData;
        int step = 0;
        IntroduceGameManager gameManager;
        AudioMaster audioMaster;
        AudioSource audioSource;
        int stageIndex = -1;
        List<RectTransform> backImage = new List<RectTransform>();
        /// <summary>
        /// Sizes for the effect backgrounds, chosen by the requested count: index 0 gives a single
        /// 1181x615 board, and index 1 gives two 512x512 boards.
        /// </summary>
        Vector2[] size = { new Vector2(1181, 615), new Vector2(512, 512) };

        public IntroduceGameManager IntroduceGameManager { set { gameManager = value; } }
        /// <summary>
        /// Looks up a direct child named BackgroundParent on every access; both the preloader and
        /// CreateBackgroundObjects place background sprites there.
        /// </summary>
        public Transform BackgroundParent { get { return transform.Find("BackgroundParent"); } }
        public Transform ImageParent { get { return cardParent; } }
        public int StageIndex { get { return stageIndex; } set { stageIndex = value; } }
        public IntroduceStageData StageData { get { return stageData; } set { stageData = value; } }
        public int Step { get { return step; } set { step = value; } }

        /// <summary>
        /// Step stays 0 while objects are being spawned and becomes 1 only after the text manager
        /// has the stage data.
        /// </summary>
        public void CreateStageObjects()
        {
            audioMaster = AudioMaster.GetAudioMaster();

            step = 0;

            CreateBackgroundObjects();
            CreateImageObjects();
            textManager.SetStageData(stageData);

            step = 1;
        }

        public void Move()
        {
            textManager.GetComponent<IntroduceText>().SetTextAlpha();

            StartCoroutine(MoveToZero());
        }

        public void Answer(Vector3 vector)
        {
            step = 4;

            StartCoroutine(EffectCreate(vector));
        }

        /* 단어 소리 */
        public void SoundPlay(AudioClip audioClip)
        {
            // Until CreateStageObjects has fetched the AudioMaster, this does nothing. Each call
            // replaces audioSource with the newest playback.
            if (audioMaster != null)
            {
                audioSource = audioMaster.PlayAudioClip(audioClip, CHANNEL, false, 0, false);
            }
        }

        /* 문장 판에 연출 */
        public void AppearBox()
        {
            gameManager.AppearBox();
        }


        /* 스테이지 퇴장할 시 */
        public void ClearStage()
        {
            step = 5;

            cardManager.CardClear();
            textManager.CardClear();

            background.GetComponent<Animation>().Play("BackClear");
        }

        /* 문장 판 나오고 들어오기 */
        public void TextBackAnimation(bool alpha)
        {
            if (alpha)
            {
                TextBackground.GetComponent<Animation>().Play("TextBack1");
            }
            else
            {
                TextBackground.GetComponent<Animation>().Play("TextBack0");
            }
        }

        public void TextBackMove(Vector3 vec3)
        {
            TextBackground.transform.localPosition += vec3;
        }

        public static bool IsUpper(char c)
        {
            // '@' and '[' are the characters just before 'A' and just after 'Z', so this is true
            // only for the ASCII capitals A to Z, unlike char.IsUpper.
            return '@' < c && '[' > c ? true : false;
        }

        /* 정답 판 누를 시 소리와 이펙트 재생 코루틴 */
        IEnumerator EffectCreate(Vector3 vector)
        {
            // Both clips are needed: the first plays on every burst, and the second plays once at
            // the start and sets the final wait.
            bool playEffectSound = effectSound != null && effectSound.Length > 1;

            if (playEffectSound)
            {
                SoundPlay(effectSound[0]);
                SoundPlay(effectSound[1]);
            }

            // Three bursts fire 0.25 s apart: the first at the tapped point, the second shifted
            // left by 34 to 54 and up by 19 to 39, and the third shifted right and up by the same
            // ranges, since integer Random.Range excludes its upper bound.
            gameManager.Answer(vector);
            yield return new WaitForSeconds(0.25f);

            if (playEffectSound)
            {
                SoundPlay(effectSound[0]);
            }
            gameManager.Answer(vector + new Vector3(-Random.Range(34, 55), Random.Range(19, 40), 0));
            yield return new WaitForSeconds(0.25f);

            if (playEffectSound)
            {
                SoundPlay(effectSound[0]);
            }
            gameManager.Answer(vector + new Vector3(Random.Range(34, 55), Random.Range(19, 40), 0));

            if (playEffectSound)
            {
                // The waits add up to the second clip's length, so the sentence starts as that
                // clip ends; for example, a 2 s clip gives 0.25 + 0.25 + 1.5 s. Without both
                // clips, the sentence follows the last burst at once.
                yield return new WaitForSeconds(effectSound[1].length - 0.5f);
            }

            // 문장 판의 문장 음성 재생
            textManager.PlaySentenceSound();

            yield return 0;
        }

        /* 정답 판 배경 초기화 (이펙트 이미지들 초기화) */
        void CreateBackgroundObjects()
        {
            string[] backgroundTags = stageData.GetBackgroundTags();
            ResourceFilterRules backgroundFilterRules = ResourceFilterRules.CreateFromTags(backgroundTags);

            int backgroundCount = 0;
            // Number, color and shape stages always ask for one background; keyword stages ask for
            // every match, clamped to two below. Any other type leaves the count at 0.
            switch (stageData.parameterType)
            {
                case "number":
                    backgroundCount = 1;
                    break;
                case "color":
                    backgroundCount = 1;
                    break;
                case "shape":
                    backgroundCount = 1;
                    break;
                case "keyword":
                    backgroundCount = backgroundFilterRules.EvaluateAllMatches(typeof(Sprite));
                    break;
            }

            backgroundCount = Mathf.Clamp(backgroundCount, 0, 2);

            Resource[] resources = ResourceDatabase.GetRandomResources(typeof(Sprite), backgroundFilterRules, backgroundCount,
                    false, true);

            int resourceCount = resources != null ? resources.Length : 0;

            Debug.LogFormat("Preloaded background count: {0}", resourceCount);

            Transform parent = BackgroundParent;
            for (int i = 0; i < resourceCount; i++)
            {
                Resource resource = resources[i];

                ResourceFilterRule filterRule = new ResourceFilterRule(ResourceRuleTypes.AnimalName, false, resource.Path);

                ResourceFilterRule[] filterRules = { filterRule };
                ResourceImageSprite sprite = ResourceImageSprite.SpawnSprite("background", new ResourceFilterRules(filterRules), parent, true);

                RectTransform backgroundTransform = sprite.GetComponent<RectTransform>();
                // Size follows the requested count, while placement below follows the returned
                // count. The frame is 25 units larger each way, for example 1206x640 around a
                // single board.
                int index = backgroundCount - 1;

                if (index >= 0 && index < size.Length)
                {
                    backgroundTransform.sizeDelta = size[index];
                }

                GameObject frameTransform = Instantiate(frame, backgroundTransform);
                RectTransform frameRectTransform = frameTransform.GetComponent<RectTransform>();
                if (index >= 0 && index < size.Length)
                {
                    frameRectTransform.sizeDelta = size[index] + new Vector2(25, 25);
                }

                backImage.Add(backgroundTransform);
            }

            // One board sits near the centre; two boards are set 500 apart and tilted in opposite
            // directions by 1.5 to 3.5 degrees. With no boards, nothing is placed.
            switch (resourceCount)
            {
                case 1:
                    backImage[0].transform.localPosition = new Vector3(0, 10, 0);
                    break;
                case 2:
                    backImage[0].transform.localPosition = new Vector3(250, -10, 0);
                    backImage[1].transform.localPosition = new Vector3(-250, 10, 0);

                    backImage[0].transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Random.Range(0f, 2f) - 1.5f));
                    backImage[1].transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 2f) + 1.5f));
                    break;
            }
        }

        /* 단어 판 초기화 */
        void CreateImageObjects()
        {
            string[] imageTags = stageData.GetImageTags();
            ResourceFilterRules imageFilterRules = ResourceFilterRules.CreateFromTags(imageTags);

            ResourceImageSprite sprite = ResourceImageSprite.SpawnSprite("image", imageFilterRules, cardParent, true);
            Image image = sprite.GetComponent<Image>();

            if (image != null)
            {
                image.preserveAspect = true;
            }

            RectTransform rt = sprite.GetComponent<RectTransform>();

            // A card wider than it is tall is treated as landscape: the card is rotated and the
            // image box set to 240x120. Otherwise it gets a 150x150 box, and preserveAspect keeps
            // the picture's proportions inside either box.
            if (rt.sizeDelta.x > rt.sizeDelta.y)
            {
                cardManager.CardRotation();
                sprite.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 120);
            }
            else
            {
                sprite.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
            }
        }

        /* 위치이동을 통한 퇴장 코루틴 */
        IEnumerator MoveToZero()
        {
            while (true)
            {
                // Each fixed step closes 8 percent of the remaining distance; for example,
                // starting from x = 500, about 75 steps pass before x drops below 1. The stop test
                // checks only x and y, but the snap also zeros z before gameManager.MoveEnd is
                // called.
                transform.localPosition += (Vector3.zero - transform.localPosition) * 0.08f;

                if (Mathf.Abs((transform.localPosition - Vector3.zero).x) < 1)
                {
                    if (Mathf.Abs((transform.localPosition - Vector3.zero).y) < 1)
                    {
                        transform.localPosition = Vector3.zero;

                        gameManager.MoveEnd();
                        break;
                    }
                }

                yield return new WaitForFixedUpdate();
            }

            yield return 0;
        }
    }

}
