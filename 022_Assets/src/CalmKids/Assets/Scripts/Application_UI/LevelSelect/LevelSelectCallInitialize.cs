/*
 * Graph action node that calls Initialize on the level select supplied through its input port and
 * then completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Level Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/LevelSelect/LevelSelect Initialize", "Calls the Initialize in Level Select.")]
    internal sealed class LevelSelectCallInitialize : ScriptAction
    {
        /// <summary>
        /// Level Select (API)
        /// </summary>
        [ScriptPort("levelSelect", "The Level Select.")]
        private InputPort<ApplicationUI.LevelSelect> levelSelect = new InputPort<ApplicationUI.LevelSelect>();

        protected override void OnExecuted()
        {
            // The port is read each time the node executes.
            ApplicationUI.LevelSelect levelSelectInstance = levelSelect.GetValue();

            // An unset port skips Initialize without logging, and execution still moves on.
            if (levelSelectInstance != null)
            {
                levelSelectInstance.Initialize();
            }


            this.SetAsDone();
        }
    }
}
