/*
 * Plays show and hide animations for a key reward. The key count is stored when the panel is shown
 * and is written to the label only when SetKeyText is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickClips
{
    public class RewardPanel : MonoBehaviour
    {
        [SerializeField]
        private Text keyText;

        private int currentKeys = 0;

        public void ShowReward(int keyCount)
        {
            GetComponent<Animator>().SetTrigger("show");
            currentKeys = keyCount;
        }

        public void HideReward()
        {
            GetComponent<Animator>().SetTrigger("hide");
        }

        public void SetKeyText()
        {
            keyText.text = currentKeys.ToString();
        }

    }
}
