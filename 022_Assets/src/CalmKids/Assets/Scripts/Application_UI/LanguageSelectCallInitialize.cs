/*
 * Graph action node, declared in the CalmScript namespace, that reads a language select from its
 * input port and runs its Initialize when one is present.
 */
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Calls the Initialize in Language Select. (Node)
    /// </summary>
    [ScriptNode("Actions/LanguageSelect/LanguageSelect Initialize", "Calls the Initialize in Language Select.")]
    internal sealed class LanguageSelectCallInitialize : ScriptAction
    {
        /// <summary>
        /// Language Select (API)
        /// </summary>
        [ScriptPort("languageSelect", "The Language Select.")]
        private InputPort<ApplicationUI.LanguageSelect> languageSelect = new InputPort<ApplicationUI.LanguageSelect>();

        protected override void OnExecuted()
        {
            ApplicationUI.LanguageSelect languageSelectInstance = languageSelect.GetValue();

            if (languageSelectInstance != null)
            {
                languageSelectInstance.Initialize();
            }


            // Completes on both paths, so an empty port only skips the call.
            this.SetAsDone();
        }
    }
}
