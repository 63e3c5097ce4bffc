/*
 * Writes the user's available key count from ContentDataBase into every key label, and is called
 * again after keys change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickClips
{
    public class KeyManager : MonoBehaviour
    {
        [SerializeField]
        private Text[] keyTexts;

        public void SetKeyTexts()
        {
            for (int i = 0; i < keyTexts.Length; i++)
                keyTexts[i].text = ContentDataBase.userData.KeyData.AbleKeys.ToString();
        }
    }
}
