namespace ApplicationUI
{
    using UnityEngine;
    using UnityEngine.UI;

    // The language choice: a button per language sets the app's language through the settings, as ParentOption's
    // language does, and the mark shows on the current one.
    public class LanguageSelect : MonoBehaviour
    {
        [SerializeField][Tooltip("Language code of each button.")]
        private string[] languageChoices = new string[0];

        [SerializeField][Tooltip("Selection mark of each button.")]
        private Image[] selectImages = new Image[0];

        public void Initialize()
        {
            string currentLanguage = Settings.PersistentSettings.Instance().GetLanguage();

            for (int i = 0; i < selectImages.Length; i++)
            {
                bool active = i < languageChoices.Length && string.Equals(languageChoices[i], currentLanguage, System.StringComparison.InvariantCultureIgnoreCase);
                selectImages[i].gameObject.SetActive(active);
            }
        }

        public void OnButtonSelect(int index)
        {
            Settings.PersistentSettings.Instance().SetLanguage(languageChoices[index]);
            Initialize();
        }
    }
}
