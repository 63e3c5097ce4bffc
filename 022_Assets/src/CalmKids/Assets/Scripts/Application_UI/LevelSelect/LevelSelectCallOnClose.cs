/*
 * Graph action node that reads a level select from its input port and calls its OnClose, then
 * completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Close in Level Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/LevelSelect/LevelSelect On Close", "Calls the On Close in Level Select.")]
    internal sealed class LevelSelectCallOnClose : ScriptAction
    {
        /// <summary>
        /// Level Select (API)
        /// </summary>
        [ScriptPort("levelSelect", "The Level Select.")]
        private InputPort<ApplicationUI.LevelSelect> levelSelect = new InputPort<ApplicationUI.LevelSelect>();

        protected override void OnExecuted()
        {
            ApplicationUI.LevelSelect levelSelectInstance = levelSelect.GetValue();

            // Without an instance the close call is skipped silently.
            if (levelSelectInstance != null)
            {
                levelSelectInstance.OnClose();
            }


            // Runs on both paths, after OnClose returns when it was called.
            this.SetAsDone();
        }
    }
}
