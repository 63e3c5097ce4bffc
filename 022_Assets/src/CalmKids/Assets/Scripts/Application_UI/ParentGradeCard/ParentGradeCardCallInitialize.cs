/*
 * Graph action node that calls Initialize on the parent grade card read from its input port and
 * completes straight after.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Parent Grade Card. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentGradeCard/ParentGradeCard Initialize", "Calls the Initialize in Parent Grade Card.")]
    internal sealed class ParentGradeCardCallInitialize : ScriptAction
    {
        /// <summary>
        /// Parent Grade Card (API)
        /// </summary>
        [ScriptPort("parentGradeCard", "The Parent Grade Card.")]
        private InputPort<ApplicationUI.ParentGradeCard> parentGradeCard = new InputPort<ApplicationUI.ParentGradeCard>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentGradeCard parentGradeCardInstance = parentGradeCard.GetValue();

            // An unset port skips the call without logging.
            if (parentGradeCardInstance != null)
            {
                parentGradeCardInstance.Initialize();
            }


            // Completion happens here on every execution, immediately after Initialize returns or
            // is skipped.
            this.SetAsDone();
        }

        private void ParentGradeCardInstance_OnCircleAnimationFinished()
        {

            this.SetAsDone();
        }
    }
}
