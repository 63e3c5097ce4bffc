/*
 * Drives a loading screen that cycles character panels by cross-fading them, draws a scrolling
 * progress bar with a marker that follows a 0 to 1 progress value, and fades a back button in and
 * out. Callers report progress through SetProgress and SetText. Update hides the bar and shows a
 * random message once both report completion, and shows the bar again otherwise. OnEnable
 * reshuffles the characters and resets progress each time the screen opens, and OnDisable hides
 * the back button at once.
 */
using System;
using AppSystem;
using UnityEngine;
using UnityEngine.UI;
using LibraryContent;

namespace ApplicationUI
{
    public class LoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// The marker sits at -590 + BarWidth * progress, which runs from -590 at 0 to 590 at 1.
        /// </summary>
        const float BarWidth = 1180; 
        /// <summary>
        /// Seconds each character stays in the front slot before the rotation in Update.
        /// </summary>
        const float ShowCharacterTime = 7;
        /// <summary>
        /// Each frame an alpha moves ShowCharacterSpeed * deltaTime of its remaining distance to
        /// the target, so at 60 fps it moves about 10% of the way per frame.
        /// </summary>
        const float ShowCharacterSpeed = 6;

        #region Exposed properties

        [SerializeField]
        [Tooltip("LoadingScreen Characters.")]
        GameObject[] characters;

        [SerializeField]
        [Tooltip("Downloading progree text")]
        Text progressText;

        [SerializeField]
        [Tooltip("Downloading progree Bar Pattern")]
        GameObject progressBarPattern;

        [SerializeField]
        [Tooltip("Downloading progree Ecco")]
        GameObject progressEcco;

        [SerializeField]
        [Tooltip("Downloading progree Bar")]
        GameObject progressBar;

        [SerializeField]
        [Tooltip("Back button")]
        GameObject backButton;

        #endregion

        #region Private

        Image backButtonImage;

        float progress    = 0f;
        float showTime    = 0;
        float barAnimationOffset  = 0f;
        float elapsedTime = 0f;

        bool isIndexDone       = false;
        bool isProgressDone    = false;

        /// <summary>
        /// backAlpha is the shown alpha, and Update moves it toward backAlphaTarget. backEnabled
        /// decides whether a click on the back button does anything.
        /// </summary>
        float backAlpha        = 0f;
        float backAlphaTarget  = 0f;
        bool backEnabled = false;

        /// <summary>
        /// Start runs after the first OnEnable. The button begins with whatever alpha its Image
        /// already has, and it is clickable only if that alpha is above zero.
        /// </summary>
        void Start()
        {
            if (backButton != null)
            {
                Button backButtonElem = backButton.GetComponent<Button>();

                if (backButtonElem != null)
                {
                    backButtonElem.onClick.AddListener(LoadingBackButton);
                }

                backButtonImage = backButton.GetComponent<Image>();

                if (backButtonImage != null)
                {
                    backAlpha       = backButtonImage.color.a;
                    backAlphaTarget = backButtonImage.color.a;
                    backEnabled     = backButtonImage.color.a > 0f;
                }
            }
        }

        void OnEnable()
        {
            // Swaps each slot with a random slot, so every opening starts with a different
            // character in slot 0.
            for (int i = 0; i < characters.Length; i++)
            {
                SwapGameobject(ref characters[i], ref characters[UnityEngine.Random.Range(0, characters.Length)]);
            }

            for (int i = 0; i < characters.Length; i++)
            {
                // Only slot 0 is fully visible at first, and all other characters start
                // transparent.
                float _alpha = i == 0 ? 1f : 0f;
                SetAlpha(i, _alpha);
            }

            showTime = ShowCharacterTime;

            SetProgress(0f);

            // Reset here as well, because SetProgress returns before touching isProgressDone when
            // a bar reference is missing.
            isIndexDone = false;
            isProgressDone = false;

            progressBar.SetActive(true);

            // Passing false has no effect, since only true triggers the exit handling.
            SetErrorState(false);
        }

        void OnDisable()
        {
            backEnabled = false;
            backAlpha = 0f;
            backAlphaTarget = 0f;

            if (backButtonImage != null)
            {
                var col = backButtonImage.color;
                col.a = 0f;
                backButtonImage.color = col;
            }
        }

        void Update()
        {
            if (showTime > 0)
            {
                showTime -= Time.deltaTime;

                for (int i = 0; i < characters.Length; i++)
                {
                    Image image = characters[i].GetComponent<Image>();
                    // Slot 0 fades toward opaque and all other slots fade toward transparent.
                    float _alpha = i == 0 ? (image.color.a + (1f - image.color.a) * ShowCharacterSpeed * Time.deltaTime) : (image.color.a + (0f - image.color.a) * ShowCharacterSpeed * Time.deltaTime);
                    SetAlpha(i, _alpha);
                }
            }
            else
            {
                // The adjacent swaps move the first entry to the end and shift the rest down one
                // slot, for example [A,B,C] becomes [B,C,A], so B fades in during the next cycle.
                for (int i = 0; i < characters.Length - 1; i++)
                {
                    SwapGameobject(ref characters[i], ref characters[i + 1]);
                }

                showTime = ShowCharacterTime;
            }

            if (isProgressDone && isIndexDone)
            {
                // Checking activeSelf keeps HideProgressBar from choosing a new random message
                // every frame.
                if (progressBar.activeSelf)
                    HideProgressBar();
            }
            else
            {
                if (!progressBar.activeSelf)
                    DisplayProgressBar();
            }

            // The offset becomes more negative over time, which scrolls the pattern texture.
            barAnimationOffset = -1f * elapsedTime * 0.7f;

            RawImage image2 = progressBarPattern.GetComponent<RawImage>();
            // The UV width grows with the bar, so the pattern keeps its scale and does not
            // stretch. At progress 0.5 the width is 590 / 103, about 5.7 repeats.
            image2.uvRect = new Rect(barAnimationOffset, 0f, (BarWidth * progress) / 103f, 1f);

            elapsedTime += Time.deltaTime;

            // Once the alpha is within 0.001 of its target, the colour is left alone.
            if (backButtonImage != null && Mathf.Abs(backAlpha - backAlphaTarget) > 0.001f)
            {
                // MoveTowards by deltaTime makes a full fade from 0 to 1 take one second.
                backAlpha = Mathf.MoveTowards(backAlpha, backAlphaTarget, Time.deltaTime);
                var col = backButtonImage.color;
                col.a = backAlpha;
                backButtonImage.color = col;
            }
        }

        void DisplayProgressBar()
        {
            progressBar.SetActive(true);
            progressText.transform.localPosition = new Vector3(0, 0f, 0f);
        }

        void HideProgressBar()
        {
            progressBar.SetActive(false);
            progressText.text = DownloadDoneText[UnityEngine.Random.Range(0, DownloadDoneText.Length)];
            // The text moves up 73 units while the bar is hidden, and DisplayProgressBar puts it
            // back at the centre.
            progressText.transform.localPosition = new Vector3(0, 73f, 0f);
        }

        void SwapGameobject(ref GameObject A, ref GameObject B)
        {
            GameObject temp = A;
            A = B;
            B = temp;
        }

        void SetAlpha(int index, float alpha)
        {
            characters[index].GetComponent<Image>().color = new Color(1, 1, 1, alpha);
            // Children 0 and 1 must carry Text components, and they use the same alpha so the
            // labels fade together with the image.
            characters[index].transform.GetChild(0).GetComponent<Text>().color = new Color(0.102f, 0.345f, 0.592f, alpha);
            characters[index].transform.GetChild(1).GetComponent<Text>().color = new Color(0.776f, 0.976f, 1f, alpha);
        }

        string[] DownloadDoneText      = new string[] {
            "Content loading...",
            "Soon ready to play!",
            "Are you ready?"
        };

        #endregion

        public void SetText(int index, int length)
        {
            if (progressText == null)
            {
                Debug.LogWarning("There is not Text");
                return;
            }

            // Loading counts as done when index equals length. In that case the text is left
            // unchanged until HideProgressBar replaces it.
            isIndexDone = (index == length);

            if(!isIndexDone)
            {
                progressText.text = "Downloading...";
            }

        }

        public void SetProgress(float value)
        {
            if (progressBarPattern == null)
            {
                Debug.LogWarning("There is not ProgressBar");
                return;
            }
            if (progressEcco == null)
            {
                Debug.LogWarning("There is not progressEcco");
                return;
            }

            // For example, a value of 0.25 gives a bar 295 units wide and a marker at -295.
            progress = Mathf.Clamp01(value);

            progressBarPattern.GetComponent<RectTransform>().sizeDelta = new Vector2(BarWidth * progress, 16);
            progressEcco.transform.localPosition = new Vector3(-590f + (BarWidth * progress) , -172f, 0f);


            // This uses the unclamped value, and any value of 1 or more counts as done.
            isProgressDone = value >= 1f;
        }

        /// <summary>
        /// Only the target is set here, and Update performs the fade.
        /// </summary>
        public void ShowBack() 
        {
            backEnabled     = true;
            backAlphaTarget = 1f;
        }

        public void HideBack()
        {
            backEnabled     = false;
            backAlphaTarget = 0f;
        }

        public void SetErrorState(bool error)
        {
            if (error)
            {
                ErrorStateBackButton();
            }
        }

        public void ErrorStateBackButton() 
        {
            var stateMachine = AppSystem.AppSystem.Application.States;

            // Cancels a state change that is in progress, and otherwise asks to exit the content.
            if (stateMachine.StateChangeInProgress)
            {
                stateMachine.RequestCancelStateChange();
            }
            else
            {
                ContentPlaybackRequest.IssueContentExitRequest();
            }
        }

        void LoadingBackButton()
        {
            // Clicks are ignored after HideBack or OnDisable, even while the button is still
            // fading out.
            if (!backEnabled) return;

            ContentPlaybackRequest.IssueContentExitRequest();
        }
    }
}
