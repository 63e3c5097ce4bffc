using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
    /// <summary>
    /// A speech balloon of the character that pops up with a text. (sprites of the text drawn as &lt;sprite=n&gt;)
    /// </summary>
    public class TextBalloon : MonoBehaviour
    {
        [SerializeField]
        private GameObject balloon;

        [SerializeField]
        private Text text;

        public void PopUpText(string message, float waitingTime)
        {
            StopAllCoroutines();
            StartCoroutine(PopUp(message, waitingTime));
        }

        public void CloseBalloon()
        {
            StopAllCoroutines();
            balloon.SetActive(false);
        }

        private IEnumerator PopUp(string message, float waitingTime)
        {
            if (waitingTime > 0f)
            {
                yield return new WaitForSeconds(waitingTime);
            }

            text.text = message;
            balloon.SetActive(true);
        }
    }
}
