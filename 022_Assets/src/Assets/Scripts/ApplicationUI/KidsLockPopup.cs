using UnityEngine;
using UnityEngine.UI;

using Localization;

namespace ApplicationUI
{
    /// <summary>
    /// Parental gate before the account screen: a number given in words is entered digit by digit on the number buttons.
    /// Only the whole number entered right opens the account screen; a wrong digit starts a new challenge.
    /// </summary>
    public class KidsLockPopup : MonoBehaviour
    {
        [SerializeField, Tooltip("Challenge text, the number to enter in words.")]
        private Text challengeText;

        [SerializeField, Tooltip("Entered digits text.")]
        private Text answerText;

        [SerializeField, Tooltip("Digits of the number to enter.")]
        private int challengeLength = 3;

        /// <summary>
        /// The digits to enter.
        /// </summary>
        private int[] challenge;

        /// <summary>
        /// Count of the digits entered right.
        /// </summary>
        private int entered;

        private bool challengeDone;

        /// <summary>
        /// Whether the challenge was done.
        /// </summary>
        public bool ChallengeDone
        {
            get { return challengeDone; }
            set { challengeDone = value; }
        }

        private void OnEnable()
        {
            ResetChallenge();
        }

        /// <summary>
        /// A new number to enter.
        /// </summary>
        public void ResetChallenge()
        {
            challengeDone = false;
            entered = 0;
            challenge = new int[challengeLength];
            string[] words = new string[challengeLength];
            for (int i = 0; i < challengeLength; ++i)
            {
                challenge[i] = Random.Range(0, 10);
                words[i] = ("KIDS_LOCK_NUMBER_" + challenge[i]).LT();
            }
            if (challengeText != null)
            {
                challengeText.text = string.Format("KIDS_LOCK_CHALLENGE".LT(), string.Join(", ", words));
            }
            if (answerText != null)
            {
                answerText.text = string.Empty;
            }
        }

        /// <summary>
        /// A number button pressed.
        /// </summary>
        /// <param name="textNumObj">The button's object holding its number text.</param>
        public void OnButtonNumberCheck(GameObject textNumObj)
        {
            if (challengeDone || textNumObj == null)
            {
                return;
            }
            Text numberText = textNumObj.GetComponentInChildren<Text>();
            int number;
            if (numberText == null || !int.TryParse(numberText.text, out number))
            {
                return;
            }
            if (number != challenge[entered])
            {
                ResetChallenge();
                return;
            }
            ++entered;
            if (answerText != null)
            {
                answerText.text = new string('*', entered);
            }
            if (entered == challenge.Length)
            {
                challengeDone = true;
                gameObject.SetActive(false);
                CommonUI.Instance.screenNavigation.ButtonMoveBundleAccount();
            }
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        public void OnClose()
        {
            gameObject.SetActive(false);
        }
    }
}
