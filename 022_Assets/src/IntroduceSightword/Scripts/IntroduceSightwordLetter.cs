/*
 * Represents one letter of a sightword: it stores data set by the parent word, forwards touches to
 * that parent with its index and clip, shakes sideways along a curve, and loads its clip by tag
 * search as a coroutine. The parent must be assigned before TouchLetter, and the clip is only
 * available once CreateLetterSound has run.
 */
using ResourceManager;
using ResourceManager.Rules;
using System.Collections;
using UnityEngine;

namespace IntroduceSightword
{
    public class IntroduceSightwordLetter : MonoBehaviour
    {
        [SerializeField]
        private float animationTime;

        [SerializeField]
        private AnimationCurve animationCurve;

        private IntroduceSightwordWord parent;

        private string letter = string.Empty;
        /// <summary>
        /// Stays -1 until the parent word assigns it.
        /// </summary>
        private int index = -1;

        private Vector3 smallPosX = Vector3.zero;
        private Vector3 bigPosX = Vector3.zero;

        private AudioClip letterClip;

        /// <summary>
        /// Set while a shake runs, so a second call cannot start an overlapping one.
        /// </summary>
        private bool isAnimation = false;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public string Letter
        {
            get { return letter; }
            set { letter = value; }
        }

        public Vector3 SmallPosX
        {
            get { return smallPosX; }
            set { smallPosX = value; }
        }

        public Vector3 BigPosX
        {
            get { return bigPosX; }
            set { bigPosX = value; }
        }

        public AudioClip LetterClip
        {
            get { return letterClip; }
            set { letterClip = value; }
        }

        public IntroduceSightwordWord SetParent
        {
            set { parent = value; }
        }

        public void TouchLetter()
        {
            parent.TouchLetter(index, letterClip);
        }

        public string[] GetLetterSoundTags()
        {
            string[] soundTags = new string[] { letter, "name", "characterpip" };
            return soundTags;
        }

        public void TextShake()
        {
            // An overlapping shake would record an already offset position as its rest point.
            if (!isAnimation)
            {
                isAnimation = true;
                StartCoroutine(TextShakeAnimation());
            }
        }

        private IEnumerator TextShakeAnimation()
        {
            float time = 0f;
            float ratio = 0f;

            // Offsets are applied to this saved start, not added up, so they never drift.
            Vector3 localPos = transform.localPosition;
            while (time < animationTime)
            {
                time += Time.deltaTime;
                // With animationTime 0.5, after 0.2 s ratio is 0.4; the last frame can push it
                // slightly past 1.
                ratio = time / animationTime;
                var posX = animationCurve.Evaluate(ratio);
                transform.localPosition = new Vector3(localPos.x + posX, localPos.y, localPos.z);
                yield return null;
            }
            // Restores the start, because the curve's last value may not be zero.
            transform.localPosition = localPos;
            isAnimation = false;

            yield return null;
        }
        // Creates a sound for the letter

        public IEnumerator CreateLetterSound()
        {
            string[] wordTags = GetLetterSoundTags();

            // get resource and load using generic method
            ResourceFilterRules rules = ResourceFilterRules.CreateFromTags(wordTags);


            // with this version resources have to be specific 
            var soundResources = ResourceDatabase.GetResources(typeof(AudioClip), rules, true);

            ResourceManager.Resource soundResource = null;
            if (soundResources != null && soundResources.Length > 0)
            {
                // Only the first matching clip is used.
                soundResource = soundResources[0];
            }

            if (soundResource != null)
            {
                soundResource.LoadAsync<AudioClip>(true);

                float loadTimeout = 0f;
                while (soundResource.IsLoading)
                {
                    loadTimeout += Time.deltaTime;

                    // Gives up after about one second of accumulated frame time.
                    if (loadTimeout >= 1f)
                    {
                        Debug.LogErrorFormat("Timed out loading word sound resource: {0}", soundResource.Path);
                        break;
                    }

                    yield return new WaitForEndOfFrame();
                }

                // Also reached after a timeout; if nothing matched, letterClip keeps its earlier
                // value.
                letterClip = (AudioClip)soundResource.MainAsset;
            }
        }
    }
}
