using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Calls the On Button Select in Language Select. (Node)
    /// </summary>
    [ScriptNode("Actions/LanguageSelect/LanguageSelect On Button Select", "Calls the On Button Select in Language Select.")]
    internal sealed class LanguageSelectCallOnButtonSelect : ScriptAction
    {
        /// <summary>
        /// Language Select (API)
        /// </summary>
        [ScriptPort("languageSelect", "The Language Select.")]
        private InputPort<ApplicationUI.LanguageSelect> languageSelect = new InputPort<ApplicationUI.LanguageSelect>();

        /// <summary>
        /// The index to call OnButtonSelect in Language Select.
        /// </summary>
        [ScriptPort("index", "The index.")]
        private InputPort<int> index = new InputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.LanguageSelect languageSelectInstance = languageSelect.GetValue();
            int indexInstance = index.GetValue();

            if (languageSelectInstance != null)
            {
                languageSelectInstance.OnButtonSelect(indexInstance);
            }


            this.SetAsDone();
        }
    }
}
