/*
 * Drives one sight word through the numbered step field. Initialize builds hidden letters and a
 * reset button. A touch enlarges and spreads the letters at the canvas center (step 1). Tapping
 * the letters in order plays the word twice and shows the sentence (step 3). In step 3 the word
 * can be dragged; on release it either settles onto the trigger it last entered and answers the
 * sentence (step 5), or eases back to its big layout. The game manager, the sentence and the
 * letters call into it, and the reset button rewinds step 3 to step 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ResourceManager.Rules;
using ResourceManager;

namespace IntroduceSightword
{
    public class IntroduceSightwordWord : MonoBehaviour
    {
        /// <summary>
        /// Share of the remaining distance, or font-size gap, that each GoBackWord frame closes;
        /// 100 units of distance shrink to under 0.1 after about 83 frames (0.92^83 ≈ 0.1).
        /// </summary>
        const float ANIMATIONSPEED = 0.08f;
        [SerializeField] private GameObject letters, resetButtonObject;
        private IntroduceSightwordGameManager gameManager;
        private IntroduceSightwordSentence sentence;
        private IntroduceSightwordStageData stageData;
        /// <summary>
        /// step: 0 idle, 1 letters tappable, 2 word sound playing, 3 draggable with sentence shown,
        /// 4 easing after release, 5 answered. letterCount is the index of the next letter that
        /// must be tapped.
        /// </summary>
        private int step, letterCount, touchCount = 8, index;
        private GameObject resetButton;
        /// <summary>
        /// Set to the canvas center once StartSightword ends; a drag released away from any trigger
        /// eases back here.
        /// </summary>
        Vector3 returnPos = Vector3.zero;
        Vector3 goalPos = Vector3.zero;
        private IntroduceSightwordLetter[] obj;
        private AudioClip wordClip;
        /// <summary>
        /// True while, in step 3, the word overlaps a trigger collider. GoBackWord reads it to
        /// choose between goalPos and returnPos.
        /// </summary>
        bool goal;
        /// <summary>
        /// Enlarged letter font size from StartSightword, which GoBackWord restores after a failed
        /// drop.
        /// </summary>
        float fontRatio;
        private Coroutine animationCoroutine;
        public IntroduceSightwordGameManager IntroduceSightwordGameManager { set { gameManager = value; } }
        public IntroduceSightwordSentence IntroduceSightwordSentence { set { this.sentence = value; } }
        public Vector3 GolePos { get { return goalPos; } set { goalPos = value; } }
        public AudioClip WordClip { get { return wordClip; } set { wordClip = value; } }
        /// <summary>
        /// Passed to the manager's StartSightword and the sentence's ShowSentence, so it must match
        /// this word's slot there.
        /// </summary>
        public int Index {
            get { return index; }
            set { index = value; }
        }
        public int Step {
            get { return step; }
            set { this.step = value; }
        }
        /// <summary>
        /// Initialize Word Object
        /// </summary>
        /// <param name="word">word name</param>
        public void Initialize(string word)
        {
            // The Text shows the whole word until the touch; the letters made below start
            // inactive.
            GetComponent<Text>().text = word;
            obj = MakeLetter(word);
            // The reset button is a sibling under the same parent, not a child, so OnDestroy
            // removes it explicitly.
            resetButton = Instantiate(this.resetButtonObject, transform.parent.transform);
            resetButton.GetComponent<Button>().onClick.AddListener(delegate { ResetLetter(); });
            step = 0;
        }
        /// <summary>
        /// Listener onEnable when word is touched
        /// </summary>
        public void TouchSightword()
        {
            // Only an idle word (step 0) reacts, and only while the manager has not locked the
            // layout.
            if (gameManager != null && !gameManager.IsLockLayout && step == 0)
            {
                // Cancels the TextAlarm attention animation started by intro, and the scale and
                // outline reset undo what it may have left.
                StopCoroutine(animationCoroutine);
                this.transform.localScale = Vector3.one;
                GetComponent<CalmUI.UITextOutline>().effectColor = Color.white;
                gameManager.StartSightword(index);
                StartCoroutine(StartSightword());
                // Clearing the Text leaves only the letter objects visible. SetAsLastSibling draws
                // the word and its reset button above the other words.
                GetComponent<Text>().text = string.Empty;
                this.transform.SetAsLastSibling();
                this.resetButton.transform.SetAsLastSibling();
            }
        }
        /// <summary>
        /// Run Animation of Word Introduce
        /// </summary>
        /// <param name="goalPos">end point of move</param>
        public void IntroduceWord(Vector3 goalPos) { StartCoroutine(intro(goalPos)); }
        /// <summary>
        /// Run specific animation as long as input time
        /// </summary>
        /// <param name="animationName">animation name</param>
        /// <param name="time">running time</param>
        public void AnimationName(string animationName, float time)
        {
            // The handle is kept so TouchSightword can stop this animation when the word is
            // touched.
            animationCoroutine = StartCoroutine(WordAnimation(animationName, time));
        }
        /// <summary>
        /// Listener onEnable when letter is touched
        /// </summary>
        /// <param name="index">number of letter index</param>
        /// <param name="clip">letter sound</param>
        public void TouchLetter(int index, AudioClip clip)
        {
            if (step == 1)
            {
                // Letters must be tapped left to right. For "the", the taps must be 0, 1 and 2,
                // with letterCount tracking the next expected one.
                if (index == letterCount)
                {
                    gameManager.Answer(Vector3.zero, obj[index].gameObject);
                    letterCount++;
                    gameManager.PlayClipSound(clip);
                    // A tapped letter turns blue-cyan, and the next letter turns white to mark it
                    // as the one to tap.
                    obj[index].GetComponent<Text>().color = new Color(0.114f, 0.71f, 0.835f);
                    obj[index].GetComponent<Animation>().Play("TextSizeUp");
                    // After the last letter, step 2 blocks further taps while PlayWordSound runs.
                    if (letterCount == obj.Length)
                    {
                        step = 2;
                        StartCoroutine(PlayWordSound());
                    }
                    else if (letterCount < obj.Length)
                    {
                        obj[letterCount].GetComponent<Text>().color = new Color(1f, 1f, 1f);
                    }
                }
                else
                {
                    if (index != letterCount)
                    {
                        // A wrong letter shakes, but not while one of its animations is still
                        // playing.
                        if (!obj[index].GetComponent<Animation>().isPlaying)
                        {
                            obj[index].TextShake();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Listener onEnable when reset button is touched
        /// </summary>
        public void ResetLetter()
        {
            // Only works in step 3, before a drag is released. It restores the tapping state of
            // StartSightword's end: all letters grey, the first white, and the sentence and button
            // hidden.
            if (step == 3)
            {
                step = 1;
                letterCount = 0;
                for (int i = 0; i < obj.Length; i++)
                {
                    obj[i].GetComponent<Text>().color = new Color(0.494f, 0.51f, 0.514f);
                }
                if (obj.Length > 0)
                {
                    obj[0].GetComponent<Text>().color = Color.white;
                }
                sentence.MaterialAlpha(0f);
                sentence.gameObject.SetActive(false);
                resetButton.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Make letter object by word length
        /// </summary>
        /// <param name="word">word name</param>
        /// <returns>letters</returns>
        IntroduceSightwordLetter[] MakeLetter(string word)
        {
            // Lays the letters out in a row centred on the word's origin, using each letter's
            // preferred width.
            int length = word.Length;
            float wordX = 0f;
            float letterX = 0f;
            IntroduceSightwordLetter[] obj = new IntroduceSightwordLetter[length];
            for (int i = 0; i < length; i++)
            {
                obj[i] = Instantiate(letters, this.transform).GetComponent<IntroduceSightwordLetter>();
                obj[i].Index = i;
                obj[i].SetParent = this;
                Text objText = obj[i].GetComponent<Text>();
                objText.text = word.Substring(i, 1);
                wordX += objText.preferredWidth;
            }
            if (obj.Length > 0)
            {
                // The first centre sits half the row width minus half its own width left of zero.
                // For widths 20, 30 and 10 (total 60) the centres come out at -20, 5 and 25,
                // spanning -30 to 30.
                letterX = -(wordX - obj[0].GetComponent<Text>().preferredWidth) / 2f;
                for (int i = 0; i < obj.Length; i++)
                {
                    obj[i].transform.localPosition = new Vector3(letterX, 0f, 0f);
                    obj[i].Letter = obj[i].GetComponent<Text>().text;
                    if (i < obj.Length - 1)
                    {
                        // Adjacent centres are half of one width plus half of the next apart.
                        letterX += (obj[i].GetComponent<Text>().preferredWidth + obj[i + 1].GetComponent<Text>().preferredWidth) / 2;
                    }
                    // SmallPosX saves this compact layout; dragging and a successful drop shrink
                    // the letters back to it.
                    obj[i].SmallPosX = obj[i].transform.localPosition;
                    obj[i].gameObject.SetActive(false);
                }
            }
            return obj;
        }
        
        public string[] GetWordSoundTags() {
            // Built from the Text's current content, so it yields the word only before
            // TouchSightword clears it.
            string[] tags = new string[]{this.GetComponent<Text>().text, "word", "introduce"};
            return tags;
        }
        
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (step == 3)
            {
                goal = false;
            }
        }
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (step == 3)
            {
                goal = true;
                // Stores the trigger's position in the parent's space, because GoBackWord moves
                // localPosition. Any 2D trigger counts, and the last one entered wins.
                Vector3 posCollision = transform.parent.transform.InverseTransformPoint(collision.transform.position);
                goalPos = posCollision;
            }
        } // 잠재 목표 지점으로 이동
        private void OnDestroy() {
            // Needed because the button is not parented under this object.
            DestroyImmediate(this.resetButton);
        }

        private void OnMouseUp()
        {
            if (step == 3)
            {
                // Step 4 stops further drags and releases while GoBackWord runs. On a hit, the
                // collider is turned off so no later trigger exit clears goal.
                step = 4;
                StartCoroutine(GoBackWord());
                if (goal)
                {
                    GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }
        private void OnMouseDrag()
        {
            if (step == 3)
            {
                // A depth of 100 sets the world point's distance from the main camera.
                Vector3 mPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f);
                this.transform.position = Camera.main.ScreenToWorldPoint(mPos);
                // Alpha is multiplied by 0.8 on every drag frame, so the reset button fades while
                // dragging.
                resetButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, resetButton.GetComponent<Image>().color.a * 0.8f);
                //글자 크기 줄이기
                for (int i = 0; i < obj.Length; i++)
                {
                    obj[i].transform.localPosition += (obj[i].SmallPosX - obj[i].transform.localPosition) * 0.15f;
                    // The int cast truncates each step. From size 200 the first step is -20, but
                    // movement stalls once the gap to 65 falls below about 6.7, e.g. 71 →
                    // (int)(-0.9) = 0.
                    obj[i].GetComponent<Text>().fontSize += ((int)((65f - obj[i].GetComponent<Text>().fontSize) * 0.15f));
                }
                //온트리거 범위
                SetColliderBoxSize();
            }
        }
        /// <summary>
        /// This method creates word sound and letter sound.
        /// </summary>
        public IEnumerator CreateWordSound() {
            string[] wordTags = this.GetWordSoundTags();
            ResourceFilterRules rules = ResourceManager.Rules.ResourceFilterRules.CreateFromTags(wordTags);
            // Only the first match is used; with no match, wordClip stays as it was.
            Resource[] resources = ResourceDatabase.GetResources(typeof(AudioClip), rules, true);
            Resource soundResource = null;
            if (resources != null && resources.Length > 0) {
                soundResource = resources[0];
            }
            if (soundResource != null) {
                soundResource.LoadAsync<AudioClip>(true);
                float loadTimeout = 0f;
                // Polls once per frame for up to one second of frame time, then logs and reads
                // MainAsset anyway.
                while (soundResource.IsLoading) {
                    loadTimeout += Time.deltaTime;
                    if (loadTimeout >= 1f) {
                        Debug.LogErrorFormat("Timed out loading word sound resource: {0}", soundResource.Path);
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                wordClip = soundResource.MainAsset as AudioClip;
            }
            for (int i = 0; i < obj.Length; i++) {
                // Each letter loads its own sound in a separate coroutine; they are not awaited.
                StartCoroutine(obj[i].CreateLetterSound());
            }
        }
        
        private void SetColliderBoxSize()
        {
            if (obj == null || obj.Length == 0) {
                return;
            }
            // Width is the first letter's width plus the distance from zero to the first and last
            // letter centres, which assumes the row is centred on the origin. Height comes from
            // the first letter alone.
            float width = obj[0].GetComponent<Text>().preferredWidth + Mathf.Abs(obj[0].transform.localPosition.x) + Mathf.Abs(obj[obj.Length - 1].transform.localPosition.x);
            float height = obj[0].GetComponent<Text>().preferredHeight;
            GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        }
        /// <summary>
        /// Coroutine of intro
        /// </summary>
        IEnumerator intro(Vector3 goalPos)
        {
            // Slides left 10 units per frame until past goalPos.x. Then speed rises 0.7 per frame:
            // it keeps moving left for about 14 frames, turns right, and snaps to goalPos once
            // past it, giving an overshoot-and-return motion.
            float speed = -10f;
            while (true)
            {
                this.transform.localPosition += new Vector3(speed, 0f, 0f);
                if (this.transform.localPosition.x < goalPos.x) break;
                yield return null;
            }
            while (true)
            {
                speed += 0.7f;
                this.transform.localPosition += new Vector3(speed, 0f, 0f);
                if (this.transform.localPosition.x > goalPos.x)
                {
                    this.transform.localPosition = goalPos;
                    break;
                }
                yield return null;
            }
            gameManager.PlayClipSound(wordClip);
            // Plays the attention animation for as long as the word clip lasts, or zero seconds
            // without a clip.
            AnimationName("TextAlarm", wordClip != null ? wordClip.length : 0f);
            yield return null;
        }
        /// <summary>
        /// Coroutine of sightword
        /// </summary>
        IEnumerator StartSightword()
        {
            int length = obj.Length;
            float timer = 0f;
            float timeMax = 0.3f;
            float ratio = 0f;
            float farX = 0f;
            float[] toPosX = new float[length];
            // Scales the word so it spans 70% of the canvas width. The font is 65 times that
            // ratio, capped at 290.
            float widthRatio = gameManager.CanvasSize.x * 0.7f / this.GetComponent<RectTransform>().sizeDelta.x;
            fontRatio = widthRatio * 65f;
            Vector3 pos = this.transform.localPosition;
            Vector3[] posX = new Vector3[length];
            if (fontRatio > 290f)
            {
                fontRatio = 290f;
            }
            for (int i = 0; i < length; i++)
            {
                float strWidth = obj[i].GetComponent<Text>().preferredWidth * widthRatio;
                if (farX < strWidth)
                {
                    farX = strWidth;
                }
            }
            if (farX > 240f)
            {
                farX = 240f;
            }
            for (int i = 0; i < length; i++)
            {
                obj[i].gameObject.SetActive(true);
                posX[i] = obj[i].transform.localPosition;
                // Even spacing of farX centred on zero. With three letters and farX 100, the
                // targets are -100, 0 and 100.
                toPosX[i] = i * farX - (farX / 2f * (length - 1));
            }
            while (true)
            {
                timer += Time.deltaTime;
                // Reaches 1 after 0.3 s; Lerp clamps, and the loop stops on the first frame past
                // 1.
                ratio = timer / timeMax;
                for (int i = 0; i < length; i++)
                {
                    obj[i].GetComponent<Text>().fontSize = (int)Mathf.Lerp(65f, fontRatio, ratio);
                    obj[i].transform.localPosition = Vector3.Lerp(posX[i], new Vector3(toPosX[i], 0f, 0f), ratio);
                    // The first letter fades from blue to white as the one to tap; the others fade
                    // to the grey that ResetLetter also uses.
                    if (i == 0)
                    {
                        float r = Mathf.Lerp(0.114f, 1f, ratio);
                        float g = Mathf.Lerp(0.71f, 1f, ratio);
                        float b = Mathf.Lerp(0.835f, 1f, ratio);
                        obj[i].GetComponent<Text>().color = new Color(r, g, b);
                    }
                    else
                    {
                        float r = Mathf.Lerp(0.114f, 0.494f, ratio);
                        float g = Mathf.Lerp(0.71f, 0.51f, ratio);
                        float b = Mathf.Lerp(0.835f, 0.514f, ratio);
                        obj[i].GetComponent<Text>().color = new Color(r, g, b);
                    }
                    obj[i].GetComponent<CalmUI.UITextOutline>().effectColor = new Color(1f, Mathf.Lerp(0.9882f, 0.8705f, ratio), 0f);
                }
                this.transform.localPosition = Vector3.Lerp(pos, Vector3.zero, ratio);
                if (ratio > 1f)
                {
                    break;
                }
                yield return null;
            }
            for (int i = 0; i < length; i++)
            {
                obj[i].GetComponent<Text>().fontSize = (int)Mathf.Lerp(65f, fontRatio, ratio);
                obj[i].transform.localPosition = new Vector3(toPosX[i], 0f, 0f);
                // BigPosX saves the spread layout, which GoBackWord restores when a drop misses.
                obj[i].BigPosX = obj[i].transform.localPosition;
            }
            transform.localPosition = Vector3.zero;
            returnPos = transform.localPosition;
            step = 1;
            yield return 0;
        }
        /// <summary>
        /// Coroutine of setting sentence after sound word
        /// </summary>
        IEnumerator PlayWordSound()
        {
            yield return new WaitForSeconds(0.7f);
            Vector3 pos = Vector3.zero;
            // The word clip plays twice, each followed by a 0.7 s gap.
            for (int i = 0; i < 2; i++)
            {
                gameManager.Effect(Vector3.zero, 5, this.gameObject, 0.5f);
                GetComponent<Animation>().Play("TextSizeUp");
                gameManager.PlayClipSound(wordClip);
                yield return new WaitForSeconds((wordClip != null ? wordClip.length : 0f) + 0.7f);
            }
            GetComponent<BoxCollider2D>().enabled = true;
            SetColliderBoxSize();
            // Places the reset button at the collider's top-right corner, relative to the word's
            // centre.
            pos = new Vector3(GetComponent<BoxCollider2D>().size.x / 2, GetComponent<BoxCollider2D>().size.y / 2, 0f);
            sentence.gameObject.SetActive(true);
            resetButton.transform.localPosition = pos;
            resetButton.gameObject.SetActive(true);
            StartCoroutine(sentence.ShowSentence(index));
            // Step 3 enables dragging, the trigger callbacks and the reset button.
            step = 3;
            yield return 0;
        }
        public IEnumerator WordAnimation(string animationName, float time)
        {
            Animation ani = this.GetComponent<Animation>();
            // Plays the clip forward, holds for time plus 0.1 s, then plays it in reverse from its
            // end to undo it.
            ani[animationName].normalizedTime = 0f;
            ani[animationName].speed = 1f;
            ani.Play(animationName);
            yield return new WaitForSeconds(time + 0.1f);
            ani[animationName].normalizedTime = 1f;
            ani[animationName].speed = -1f;
            ani.Play(animationName);
            yield return 0;
        }
        private IEnumerator GoBackWord()
        {
            Vector3 pos = goalPos;
            if (!goal)
            {
                pos = returnPos;
            }
            while (true)
            {
                // Each frame moves 8% of the remaining distance, giving an ease-out approach.
                this.transform.localPosition += (pos - this.transform.localPosition) * ANIMATIONSPEED;
                SetColliderBoxSize();
                if (goal)
                {
                    for (int i = 0; i < obj.Length; i++)
                    {
                        obj[i].transform.localPosition += (obj[i].SmallPosX - obj[i].transform.localPosition) * ANIMATIONSPEED;
                        obj[i].GetComponent<Text>().fontSize += ((int)((65f - obj[i].GetComponent<Text>().fontSize) * ANIMATIONSPEED));
                    }
                    // The 0.1 check comes before the 4-unit snap, so a snap finishes the move on
                    // the next frame. Finishing answers the sentence and asks the manager to
                    // destroy this word after 0.2 s.
                    if (Vector3.Distance(this.transform.localPosition, pos) < 0.1f)
                    {
                        this.transform.localPosition = pos;
                        step = 5;
                        sentence.Answer();
                        gameManager.DestroyWord(this.gameObject, 0.2f);
                        break;
                    }
                    if (Vector3.Distance(this.transform.localPosition, pos) < 4f)
                    {
                        this.transform.localPosition = pos;
                    }
                }
                else
                {
                    // On a miss, the reset button's alpha climbs back toward 1 and the letters
                    // return to their big layout and font.
                    resetButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, resetButton.GetComponent<Image>().color.a + ((1 - resetButton.GetComponent<Image>().color.a) * ANIMATIONSPEED));
                    for (int i = 0; i < obj.Length; i++)
                    {
                        obj[i].transform.localPosition += (obj[i].BigPosX - obj[i].transform.localPosition) * ANIMATIONSPEED;
                        obj[i].GetComponent<Text>().fontSize += ((int)((fontRatio - obj[i].GetComponent<Text>().fontSize) * ANIMATIONSPEED));
                    }
                    if (Vector3.Distance(transform.localPosition, pos) < 0.1f)
                    {
                        transform.localPosition = pos;
                        // Back in step 3, the word can be dragged again or reset.
                        step = 3;
                        break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            yield return 0;
        }
    } // 밑줄 그어진 단어 오브젝트
}
